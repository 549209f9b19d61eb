using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORBENIX.Gui._1Projects
{
    /// <summary>
    /// Interaktionslogik für ProjectAboutBox.xaml
    /// </summary>
    public partial class AboutBox : UserControl
	{
        public AboutBox()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// Loads oem.html from UserFiles/oem under the application base directory. Failures are
        /// logged as warnings only.
        /// </summary>
        private void InitOemBrowser()
        {
            try
            {
                // display local file
                oemBrowser.Navigate(string.Format("file:///{0}", AppDomain.CurrentDomain.BaseDirectory + "UserFiles/oem/oem.html"));
            }
            catch (Exception e)
            {
                Log.Warn("maybe no browser informations available", e);
            }
        }

        private void BTN_openProdMngrWnd_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void BTN_openLegalsWnd_Click(object sender, RoutedEventArgs e)
        {
            Session.Instance.GetGuiUControl().ChangeUControl(GuiUControl.UCNav.LEGAL);
        }

        private void BTN_externalCode_Click(object sender, RoutedEventArgs e)
        {
            Session.Instance.GetGuiUControl().ChangeUControl(GuiUControl.UCNav.EXTERNALCODE);
        }
        


        

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        #region RefreshProjectAboutBox Methods

        public void RefreshProjectAboutBox()
        {
        }

        #endregion

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time the control becomes visible, the OEM resource file is loaded, unless the
            // current source path contains "projects\aboutbox".
            if (this.IsVisible && (Resources.Source == null || Resources.Source.LocalPath.ToLower().Contains("projects\\aboutbox") == false))
            {
                this.Resources.Source = new Uri(string.Format("{0}UserFiles\\oem\\ProjectsAboutBox.AML", AppDomain.CurrentDomain.BaseDirectory), UriKind.Absolute);
            }
        }

        private void PNL_oem_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only clicks on the label itself toggle; clicks on a child element do not.
            if (e.OriginalSource == sender)
            {
                // The cast requires a boolean resource, which the XAML declares as False.
                // Replacing the value reaches every DynamicResource user.
                if ((bool) this.Resources["HD3_LicViewableAdvanced"])
                {
                    this.Resources["HD3_LicViewableAdvanced"] = false;
                }
                else
                {
                    this.Resources["HD3_LicViewableAdvanced"] = true;
                }
            }
        }
    }
}
