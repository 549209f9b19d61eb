/*
 * Shows one project's details; the text blocks are filled whenever DataContext changes to a
 * Project, and any other DataContext leaves them unchanged.
 */
using System;
using System.Windows.Controls;
using TORBENIX.Projects;

namespace TORBENIX.Gui._1Projects
{
    /// <summary>
    /// Interaktionslogik für ProjectListBoxItem.xaml
    /// </summary>
    public partial class ProjectListBoxItem : UserControl
	{
        private bool _isSelected;

        public ProjectListBoxItem()
		{
			this.InitializeComponent();

            // The content is refreshed on each DataContext change, not once at construction.
            this.DataContextChanged += this.content_DependencyPropertyChanged;
		}
        
        private void content_DependencyPropertyChanged(object d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            Project project = this.DataContext as Project;
            if (project == null)
                return;
            TB_LastChanged.Text = project.lastChanged;
            TB_NameAndClipCount.Text = string.Format("{0}, {1}", project.name, project.clipCount);
            TB_XmlFilePath.Text = project.xmlFilePath;
            TB_MoviesFolder.Text = project.moviesFolderPath;
            TB_SnapshotsFolder.Text = project.snapshotsFolderPath;
            // Two-way choices: any BusinessDesign other than Clip shows Record Design, and any
            // VersioningDesign other than AutoVersioning shows EDL Version Creation.
            TB_BusinessDesign.Text = project.bDesign == BusinessDesign.Clip ? "Clip Design" : "Record Design";
            TB_VersioningDesign.Text = project.vDesign == VersioningDesign.AutoVersioning ? "Auto Versioning" : "EDL Version Creation";
            // -1 or less shows "no"; 0 and up show the number, e.g. 500 shows "500".
            TB_DiskQuota.Text = project.diskquota > -1L ? Convert.ToString(project.diskquota) : "no";
            // A quota of exactly 0 also disables the design and quota text blocks.
            if (project.diskquota == 0L)
            {
                TB_BusinessDesign.IsEnabled = false;
                TB_VersioningDesign.IsEnabled = false;
                TB_DiskQuota.IsEnabled = false;
            }
        }
    }
}
