/*
 * Lets the user create a new project from a name and type entered in the control, by button or by
 * the Return key. On success it clears the name, refreshes the project list, writes the call
 * lists, shows the projects screen, refreshes the recordings views and switches to the recordings
 * screen. An empty name or a failed creation instead starts a timed notice on the main window. Its
 * resources are reloaded from an OEM file every time it becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TORBENIX.Gui._1Projects
{
    /// <summary>
    /// Interaktionslogik für ProjectBox.xaml
    /// </summary>
    public partial class ProjectBox : UserControl
	{
        public ProjectBox()
		{
			this.InitializeComponent();
		}

        #region Events

        public void NewProject()
        {
            // && short-circuits, so an empty name never reaches CreateProject; both failure cases
            // fall into the else branch.
            if (this.NewProjectName.Text.Length > 0 && Session.Instance.CreateProject(this.NewProjectName.Text, this.NewProjectType.Text))
            {
                this.NewProjectName.Text = "";
                // The main window's cursor is set to the arrow for the steps below and restored at
                // the end.
                Cursor prev = Session.Instance.GetMainWindow().Cursor;
                Session.Instance.GetMainWindow().Cursor = Cursors.Arrow;
                // The list is disabled here; its asynchronous refresh enables it again once the
                // new items are filled in, and while it is disabled a selection change opens no
                // project.
                Session.Instance.GetMainWindow().UcProjects.projectListBox.IsEnabled = false;
                Session.Instance.GetMainWindow().UcProjects.projectListBox.RefreshProjectList();
                Session.Instance.GetProject().WriteCalllistsToDiskAndMemory();
                Session.Instance.Main.UcProjects.VisibilityChanged(Visibility.Visible);
                // Null arguments make the handler run as if the selection had changed.
                Session.Instance.GetMainWindow().UcRecordings.recordingsList.ListBox_SelectionChanged(null, null);
                Session.Instance.GetMainWindow().UcRecordings.RefreshGui();
                Session.Instance.GetGuiUControl().ChangeUControl(GuiUControl.UCNav.REC);
                Session.Instance.GetMainWindow().Cursor = prev;
            } else {
                // Shown both for an empty name and when CreateProject returns false.
                Session.Instance.GetMainWindow().timedProjectNameIsExistingLbl.BeginTimedToggle();
            }
        }

        #endregion

        private void ButtonNewProject_Click(object sender, RoutedEventArgs e)
        {
            this.NewProject();
        }

        private void NewProjectName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                NewProject();
            }
        }
        
        private void CB_disableProjectMgr_Checked(object sender, RoutedEventArgs e)
        {
            Session.Instance.GetMainWindow().UcProjects.VisibilityChanged(Visibility.Visible);
            // Shows the projects control and hides this box; a later VisibilityChanged(Visible)
            // without a valid project makes the box visible again.
            this.Visibility = Visibility.Collapsed;
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Reloaded on every show, unlike the about box, so resource changes made while the
                // box was visible are discarded.
                this.Resources = OemResources.Load(string.Format("{0}UserFiles\\oem\\ProjectsProjectBox.AML", AppDomain.CurrentDomain.BaseDirectory));
            }
        }        
    }
}
