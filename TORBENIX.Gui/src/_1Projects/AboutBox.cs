/*
 * Backs an about panel that shows a product's licence state and customer id, icons for other
 * installed products, and buttons that move to other screens. The first time the control becomes
 * visible, its resources are replaced from an OEM file in the application directory, and a flag
 * stops later reloads. A click on a text block flips the boolean resource HD3_LicViewableAdvanced,
 * so that click relies on the loaded resources holding that key. The displayed values are filled
 * only when RefreshProjectAboutBox is called from outside.
 */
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
        /// <summary>
        /// Set after the first OEM resource load, so later visibility changes keep the loaded and
        /// possibly toggled resources instead of reloading them.
        /// </summary>
        private bool _oemLoaded;

        public AboutBox()
		{
			this.InitializeComponent();
		}

        private void InitOemBrowser()
        {
            // The path is built by plain concatenation onto BaseDirectory; any exception from
            // Navigate is logged as a warning instead of being thrown.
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
            // Goes through the session's main window to open the product manager.
            Session.Instance.GetMainWindow().OpenProductManager();
        }

        private void BTN_openLegalsWnd_Click(object sender, RoutedEventArgs e)
        {
            // Switches the session's shared navigation control to the LEGAL screen.
            Session.Instance.GetGuiUControl().ChangeUControl(GuiUControl.UCNav.LEGAL);
        }

        private void BTN_externalCode_Click(object sender, RoutedEventArgs e)
        {
            // Switches the shared navigation control to the EXTERNALCODE screen.
            Session.Instance.GetGuiUControl().ChangeUControl(GuiUControl.UCNav.EXTERNALCODE);
        }
        


        

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        #region RefreshProjectAboutBox Methods

        /// <summary>
        /// Shows the studio's licence state and customer id, and which other products are installed.
        /// </summary>
        public void RefreshProjectAboutBox()
        {
            // Called before LicenseState is read, so a check made here is reflected in the state
            // shown.
            PlhSystem.ProductHd3.CheckLicenseStateIfNeeded();
            ProductState state = PlhSystem.ProductHd3.LicenseState;
            // Three-way choice: Registered and Trial each get their own text, and any other state
            // shows the not-registered text.
            HD3_LicState.Text = state == ProductState.Registered ? ML.Product_registered
                : state == ProductState.Trial ? ML.Product_in_trial_mode : ML.Product_not_registered;
            int customerId = PlhSystem.ProductHd3.GetRegisteredCustomerId();
            // Only a positive id is shown; 0 or a negative value leaves the field empty.
            HD3_LicId.Text = customerId > 0 ? customerId.ToString() : "";
            // Collapsed rather than Hidden, so the icon of a product that is not installed takes
            // no space.
            ImgCompress.Visibility = PlhSystem.ProductComp2.IsInstalled ? Visibility.Visible : Visibility.Collapsed;
            ImgTrueCover.Visibility = PlhSystem.ProductTC.IsInstalled ? Visibility.Visible : Visibility.Collapsed;
            ImgRecodeHd3.Visibility = PlhSystem.ProductR.IsInstalled ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The OEM resource file is loaded when the control first becomes visible.
            if (this.IsVisible && !_oemLoaded)
            {
                // Assigning Resources as a whole drops every earlier entry, so the toggle key
                // below exists only if this file supplies it.
                this.Resources = OemResources.Load(string.Format("{0}UserFiles\\oem\\ProjectsAboutBox.AML", AppDomain.CurrentDomain.BaseDirectory));
                _oemLoaded = true;
            }
        }

        private void PNL_oem_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only clicks whose original source is the text block itself toggle; clicks bubbled up
            // from its child elements are ignored.
            if (e.OriginalSource == sender)
            {
                // The unboxing cast throws if the resource is missing or is not a bool.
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
