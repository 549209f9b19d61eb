using System.Windows;
using System.Windows.Controls;
using TORBENIX.Projects;

namespace TORBENIX.Gui._2Recordings
{
    /// <summary>
    /// The project's recordings; the selected one becomes the project's recording and is shown by
    /// the recording screen. Chunk recordings and media server downloads are added from here.
    /// </summary>
    public partial class RecordingsList : UserControl
    {
        private bool _settingSelection;

        public RecordingsList()
        {
            InitializeComponent();
        }

        public void InitDeviceList(EditableCollection listItems)
        {
            _settingSelection = true;
            ListBox.ItemsSource = listItems;
            _settingSelection = false;
        }

        public void Update(EditableCollection listItems)
        {
            VideoTrack selected = ListBox.SelectedItem as VideoTrack;
            _settingSelection = true;
            ListBox.ItemsSource = listItems;
            ListBox.SelectedItem = selected;
            _settingSelection = false;
        }

        public void SetActiveRecording(VideoTrack track)
        {
            _settingSelection = true;
            ListBox.SelectedItem = track;
            _settingSelection = false;
        }

        /// <summary>
        /// Makes the selected recording the project's recording and shows it; called with nulls
        /// to show the project's current recording again.
        /// </summary>
        public void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_settingSelection)
                return;
            Project project = Session.Instance.GetProject();
            VideoTrack track = ListBox.SelectedItem as VideoTrack;
            if (track != null && project.IsValid())
                project.Recording = track;
            UcRecordings screen = Session.Instance.GetGuiUControl().UcRecordings;
            if (screen != null)
                screen.RefreshGui(true);
        }

        private void BTN_openChunks_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenDialogChunks { Owner = Window.GetWindow(this) };
            dlg.ShowDialog();
            if (dlg.usedRecInfo.RecFiles != null && dlg.usedRecInfo.RecFiles.Length > 0)
            {
                ProjectManager.AddVideoTracks(dlg.usedRecInfo.RecFiles);
                Session.Instance.GetGuiUControl().UcRecordings.ReInitGui();
            }
        }

        private void BTN_openUpnp_Click(object sender, RoutedEventArgs e)
        {
            new OpenDialogUpnp { Owner = Window.GetWindow(this) }.ShowDialog();
        }
    }
}
