using System;
using System.Windows;
using System.Windows.Controls;
using TORBENIX.Projects;

namespace TORBENIX.Gui._1Projects
{
    /// <summary>
    /// Interaktionslogik für ProjectBoxCur.xaml
    /// </summary>
    public partial class ProjectBoxCur : UserControl
	{
        public ProjectBoxCur()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// After closing, the project base's own dvsproject.ini is opened.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Session.Instance.Close();
            Session.Instance.OpenProject(Session.Instance.GetApplicationBase().GetProjectBase().DirectoryPath + "\\dvsproject.ini");

            Session.Instance.GetMainWindow().UcProjects.projectListBox.RefreshProjectList();
            Session.Instance.Main.UcProjects.VisibilityChanged(Visibility.Visible);
            Session.Instance.GetMainWindow().UcRecordings.recordingsList.ListBox_SelectionChanged(null, null);
            Session.Instance.GetMainWindow().UcRecordings.RefreshGui();
        }

        public void Save_Click(object sender, RoutedEventArgs e)
        {
            // Writes the current project's call lists to disk.
            Session.Instance.GetProject().WriteCalllistsToDiskAndMemory();
        }

        /// <summary>
        /// The project directory is copied into the parent of the project base file's directory,
        /// the project is closed and the copy opened. The list is then refreshed, and the previous
        /// directory's content is cloned into the copy before saving.
        /// </summary>
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            // Read before Close; CloneProjectDirectory uses it at the end.
            string prevPath = Session.Instance.GetProject().GetDirectoryPath();
            // Copied while the project is still open.
            string copyPath = Session.Instance.GetProject().CopyProjectDirTo(
                new System.IO.DirectoryInfo(Session.Instance.GetProject().GetProjectBase().FilePath).Parent.FullName
            );
            Session.Instance.Close();
            Session.Instance.OpenProject(copyPath);
            Session.Instance.GetMainWindow().UcProjects.projectListBox.RefreshProjectList();
            Session.Instance.Main.UcProjects.projectListBox.OpenProject(Session.Instance.GetProject().name);
            Session.Instance.Main.UcRecordings.RefreshGui();
            Session.Instance.GetProject().GetProjectCopy().CloneProjectDirectory(prevPath);
            Session.Instance.GetProject().WriteCalllistsToDiskAndMemory();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                this.Resources = OemResources.Load(string.Format("{0}UserFiles\\oem\\ProjectsProjectBoxCur.AML", AppDomain.CurrentDomain.BaseDirectory));
            }
        }
    }
}
