/*
 * Hosts the projects screen, made of a current-project box, a new-project box, the project list
 * and an about box. VisibilityChanged chooses which parts show from the requested visibility and
 * from whether the session has a valid project. It shows the title only when the navigation's
 * active screen is the projects screen, and it refreshes the about box on Visible. It runs with
 * Visible when the control loads, and other controls call it after project changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace TORBENIX.Gui._1Projects
{
    /// <summary>
    /// Interaktionslogik für UcProjects.xaml
    /// </summary>
    public partial class UcProjects : UserControl
    {
        public UcProjects()
        {
            this.InitializeComponent();
            
			// The first layout choice is made on Loaded, not in the constructor.
			this.Loaded += new RoutedEventHandler(UserControl_Loaded);
        }
        
        /// <summary>
        /// With a valid project, Visible shows the current-project box and list and hides the
        /// new-project box. Otherwise only the new-project box is shown. Any other value collapses
        /// everything; Visible shows this control again.
        /// </summary>
        public void VisibilityChanged(Visibility v)
        {
            if (v == Visibility.Visible)
            {
                this.Visibility = Visibility.Visible;
                if (Session.Instance.GetProject().IsValid())
                {
                    this.projectBoxCur.Visibility = Visibility.Visible;
                    this.projectBox.Visibility = Visibility.Collapsed;
                    this.projectListBox.Visibility = Visibility.Visible;
                }
                else
                {
                    // Makes the new-project box visible again, even if it had collapsed itself
                    // through its checkbox.
                    this.ProjectBoxDecition();
                    this.projectBoxCur.Visibility = Visibility.Collapsed;
                    this.projectListBox.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
                this.projectBoxCur.Visibility = Visibility.Collapsed;
                this.projectBox.Visibility = Visibility.Collapsed;
                this.projectListBox.Visibility = Visibility.Collapsed;
            }


            // Checked for both visibilities, so the title follows the active screen even while
            // everything else is hidden.
            if (Session.Instance.GetGuiUControl().ActiveScreen() == GuiUControl.UCNav.PROJ)
            {
                this.Title.Visibility = Visibility.Visible;
                this.Title.Text = (string)Application.Current.FindResource("Projects");
            }
            else
            {
                this.Title.Visibility = Visibility.Collapsed;
            }
            
            // The about box is refreshed last and only on Visible.
            if(v == Visibility.Visible)
                this.aboutBox.RefreshProjectAboutBox();
        }




        private void ProjectBoxDecition()
        {
            this.projectBox.Visibility = Visibility.Visible;
        }




        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.VisibilityChanged(Visibility.Visible);
        }
        
        private void BTN_EnableProjectMode_Click(object sender, RoutedEventArgs e)
        {
            // Shows the new-project box without changing the other parts.
            this.projectBox.Visibility = Visibility.Visible;
        }        
    }
}
