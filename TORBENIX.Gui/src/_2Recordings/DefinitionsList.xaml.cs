/*
 * Fills the edit list from the open project's recording and opens the automatic chapter dialog,
 * then refreshes the recording screen through the session's navigation host.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TORBENIX.Projects;

namespace TORBENIX.Gui._2Recordings
{
    /// <summary>
    /// The edit list of the project's recording: its chapters, cuts and errors.
    /// </summary>
    public partial class DefinitionsList : UserControl
    {
        public DefinitionsList()
        {
            InitializeComponent();
        }

        /// <summary>Fills the list from the recording, then runs changed (the preview's refresh).</summary>
        public void SetDefinitionsList(ThreadStart changed)
        {
            var items = new List<object>();
            // With no project open, GetProject returns an empty invalid project; when Recording is
            // null, the list stays empty.
            VideoTrack track = Session.Instance.GetProject().Recording;
            if (track != null)
            {
                // Chapters come first, then cuts, then errors, each in its own list's order; a
                // null list is skipped.
                if (track.ChapterList != null) items.AddRange(track.ChapterList);
                if (track.CutList != null) items.AddRange(track.CutList);
                if (track.ErrorList != null) items.AddRange(track.ErrorList);
            }
            // Each call assigns a new list, so the control rebinds to it.
            EditList.ItemsSource = items;
            if (changed != null)
                changed();
        }

        public Selector GetEditListListBox()
        {
            return EditList;
        }

        private void BTN_autoChapters_Click(object sender, RoutedEventArgs e)
        {
            new ChapterAutoWnd { Owner = Window.GetWindow(this) }.ShowDialog();
            // The dialog is modal, so this refresh runs only after it closes.
            Session.Instance.GetGuiUControl().UcRecordings.RefreshGui(true);
        }
    }
}
