/*
 * Runs the recordings screen by pointing the recordings list, timeline, definitions and preview
 * player at the project's active or last video track. SetActiveRecording acts only while the
 * control is visible. For a track that is still waiting on items or on indexing, it starts a
 * background thread that polls every 500 ms. If the project's last track is unchanged when that
 * wait ends, the thread calls SetActiveRecording again on the UI thread. ReInitGui rebuilds the
 * device list on load, on a file drop and before a project is opened; RefreshGui updates it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace TORBENIX.Gui._2Recordings
{
    /// <summary>
    /// Interaktionslogik für UcRecordings.xaml
    /// </summary>
    public partial class UcRecordings : UserControl
	{
        /// <summary>
        /// Loading window placed on the navigation control's layout root; its text shows the
        /// waiting count while analysis runs.
        /// </summary>
        private Gui._0BaseGuis.LoadingWnd loading;
        /// <summary>
        /// Time of the last mouse move or mouse up over the control.
        /// </summary>
        DateTime _lastNavigation = DateTime.Now;

        public UcRecordings()
		{
			this.InitializeComponent();
            // Built in the constructor, so the session's navigation control must already exist
            // when this control is created.
            loading = new TORBENIX.Gui._0BaseGuis.LoadingWnd(Session.Instance.GetGuiUControl().LayoutRoot);

            Loaded += new RoutedEventHandler(UserControl_Loaded);
            this.MouseMove += UcRecordings_MouseMove;

            // Dropped files become clips of the current project.
            this.Drop += new DragEventHandler(UserControl_Drop);
        }

        /// <summary>
        /// Either value is passed to the preview player unchanged.
        /// </summary>
        public void VisibilityChanged(Visibility v)
        {
            if (v == Visibility.Visible)
            {
                previewPlayer.VisibilityChanged(v);

            }
            else
            {
                previewPlayer.VisibilityChanged(v);
                
            }
        }

        /// <summary>
        /// Diese Methode setzt die Current Rec
        /// und aktualisiert alle Unter Controls
        /// </summary>
        /// <param name="vTrack"></param>
        public void SetActiveRecording(Projects.VideoTrack vTrack)
        {
            // While the control is hidden the call does nothing; an exception from either branch
            // is logged, not thrown.
            if (this.IsVisible)
            {
                try
                {
                    if (vTrack != null)
                    {
                        this.SetValidActiveRecording(vTrack);
                    }
                    else
                    {
                        // Only a null track reaches this branch.
                        this.SetInvalidActiveRecording(vTrack);
                    }
                }
                catch (Exception e1)
                {
                    Log.Error("UcRecordings.SetActiveRecoding Exception", e1);
                }
            }
        }
        private void SetValidActiveRecording(Projects.VideoTrack vTrack)
        {
            // Read once and used by both checks. With items waiting, output kind filefolder or
            // filefolderaoi and the track not analysed, a thread waits for analysis. Otherwise an
            // unindexed track waits for the indexer, and only when neither applies is the timeline
            // shown here. Example: 2 waiting items and kind filefolder on an unanalysed track lead
            // to WaitForAnalyseAndReload.
            List<Projects.Wait> waiting = vTrack.GetWaitWaitingFilteredBy();

            // "recording"
            if (vTrack != null && waiting.Count == 0 && vTrack.recording == Projects.VideoTrack.RecordingType.Yes.ToString())
            {
                // A track still marked Yes with an empty waiting list is switched to No and saved;
                // the enum names are compared as strings.
                vTrack.recording = Projects.VideoTrack.RecordingType.No.ToString();
                vTrack.WriteVideoToDisk();
            }

            // "isAnalysed"
            if (vTrack != null && waiting.Count > 0 && (vTrack.GetProject().GetProjectBase().Parameter.outputkind == "filefolder" || vTrack.GetProject().GetProjectBase().Parameter.outputkind == "filefolderaoi") && !vTrack.isAnalysed)
            {
                (new System.Threading.Thread(this.WaitForAnalyseAndReload)).Start();
            }
            // "isIndexed"
            else if (vTrack != null && vTrack.isIndexed == false)
            {
                (new System.Threading.Thread(this.WaitForIndexerAndReload)).Start();
            }
            // default...
            else
            {
                // ...you can see the timeline
                timeline.Visibility = Visibility.Visible;

                // and maybe the definition list
                definitions.Visibility = Session.Instance.GetProject().bDesign == BusinessDesign.Full ? Visibility.Visible : Visibility.Collapsed;
            }             

            // images and information
            definitions.SetDefinitionsList(new System.Threading.ThreadStart(previewPlayer.SetChanges));


            // timeline
            timeline.ResetPlayedPercentage();
            // The edit start goes back to 0 before the sizes are adjusted.
            timeline.SetEditStart(0);
            timeline.AdjutSizes();
            

            // definitions list
            definitions.GetEditListListBox().SelectedItem = null;
            
            
            // The layout is updated after the edit-list selection is cleared.
            definitions.UpdateLayout();
        }
        private void SetInvalidActiveRecording(Projects.VideoTrack vTrack)
        {
            if (vTrack != null && vTrack.GetWaitWaitingFilteredBy().Count == 0 && vTrack.recording == Projects.VideoTrack.RecordingType.Yes.ToString())
            {
                vTrack.recording = Projects.VideoTrack.RecordingType.No.ToString();
                vTrack.WriteVideoToDisk();
            }

            // The timeline and definitions are hidden, then reset in the same way as in the valid
            // branch.
            timeline.Visibility = Visibility.Collapsed;
            definitions.Visibility = Visibility.Collapsed;

            // timeline
            timeline.ResetPlayedPercentage();
            timeline.SetEditStart(0);
            timeline.AdjutSizes();

            // definitions list
            definitions.GetEditListListBox().SelectedItem = null;
            definitions.UpdateLayout();
        }
        private void WaitForIndexerAndReload()
        {
            // Captured before the wait and compared afterwards, so a track added meanwhile cancels
            // the reload.
            Projects.VideoTrack waitForTrack = Session.Instance.GetProject().GetLastVideoTrackOrDummy();

            // Polls every 500 ms with no time limit.
            while (Session.Instance.GetProject().PublicIsIndexerRunning())
            {
                System.Threading.Thread.Sleep(500);
            }

            // verify there is no newer track already
            if (waitForTrack == Session.Instance.GetProject().GetLastVideoTrackOrDummy())
            {
                // Invoke blocks this thread until the UI thread has run the reload.
                Session.Instance.GetMainWindow().UcRecordings.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate()
                {
                    // reload
                    Session.Instance.GetMainWindow().UcRecordings.SetActiveRecording(waitForTrack);
                }));
            }
        }
        private void WaitForAnalyseAndReload()
        {
            // get Track
            Projects.VideoTrack waitForTrack = Session.Instance.GetProject().GetLastVideoTrackOrDummy();

            // The count is read before the loop, so 0 skips the loop. Example: with 3 waiting the
            // text is 3 plus the "waiting items" resource; at 1 it is the "waiting item" resource.
            int waiting = waitForTrack.GetWaitWaitingFilteredBy().Count;
            for (; waiting !=  0; )
            {
                Session.Instance.GetMainWindow().UcRecordings.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate()
                {
                    // The lambda captures waiting; Invoke is synchronous, so it shows the count of
                    // the current pass.
                    loading.SetText(waiting.ToString() + " " + 
                        (
                            waiting == 1
                                ? (string)Application.Current.FindResource("waiting item")
                                : (string)Application.Current.FindResource("waiting items")
                        )
                    );
                }));
                System.Threading.Thread.Sleep(500);
                waiting = waitForTrack.GetWaitWaitingFilteredBy().Count;
            }

            // A further 500 ms pause after the count reaches 0, before the last-track check.
            System.Threading.Thread.Sleep(500);

            // verify there is no newer track already
            if (waitForTrack == Session.Instance.GetProject().GetLastVideoTrackOrDummy())
            {
                Session.Instance.GetMainWindow().UcRecordings.Dispatcher.Invoke(new System.Threading.ThreadStart(delegate() {
                    // reload
                    Session.Instance.GetMainWindow().UcRecordings.SetActiveRecording(waitForTrack);
                }));
            }
        }
        
        public void DoVisibilityChange()
        {
            // Uses the last track, where ReInitGui and RefreshGui use the active one.
            Session.Instance.GetMainWindow().UcRecordings.SetActiveRecording(
                Session.Instance.GetProject().GetLastVideoTrackOrDummy()
            );
        }
        

        

        public void ReInitGui()
        {
            // foreach clip: Add it to the current listbox

            EditableCollection listItems = Session.Instance.GetProject().GetListDevices();
            // Full design and every other design take the same steps: the device list is rebuilt,
            // then the list and this control are set to the active track.
            if (Session.Instance.GetProject().bDesign == BusinessDesign.Full)
            {
                this.recordingsList.InitDeviceList(listItems);
                this.recordingsList.SetActiveRecording(Session.Instance.GetProject().GetActiveVideoTrackOrDummy());
            }
            else
            {
                this.recordingsList.InitDeviceList(listItems);
                this.recordingsList.SetActiveRecording(Session.Instance.GetProject().GetActiveVideoTrackOrDummy());
            }
            this.SetActiveRecording(Session.Instance.GetProject().GetActiveVideoTrackOrDummy());
        }
        public void RefreshGui()
        {
            this.RefreshGui(false);
        }
        /// <summary>
        /// The device list is rebuilt only in some cases, never with omitRecList. &amp;&amp; binds
        /// tighter than ||, so it is rebuilt when the list is collapsed or when definitions are Visible.
        /// </summary>
        public void RefreshGui(bool omitRecList)
        {
            EditableCollection listItems = Session.Instance.GetProject().GetListDevices();
            // Example: with the list visible and definitions Collapsed, the list is not rebuilt;
            // with the list visible and definitions Visible, it is rebuilt.
            if (!omitRecList && (recordingsList.Visibility == Visibility.Collapsed || definitions.Visibility != Visibility.Collapsed && definitions.Visibility != Visibility.Hidden))
            {
                this.recordingsList.Update(listItems);
            }
            this.recordingsList.SetActiveRecording(Session.Instance.GetProject().GetActiveVideoTrackOrDummy());
            this.SetActiveRecording(Session.Instance.GetProject().GetActiveVideoTrackOrDummy());
            // The preview player gets the last track, while the list and this control get the
            // active one.
            this.previewPlayer.SetActiveRecording(Session.Instance.GetProject().GetLastVideoTrackOrDummy());
        }
        
        
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.ReInitGui();
        }

        /// <summary>
        /// Non-file drops are ignored. Every dropped path is added as a clip except files named
        /// exactly "dvsproject.ini", and that comparison is case-sensitive. The screen then shows
        /// the project's recordings again.
        /// </summary>
        public void UserControl_Drop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null)
                return;

            foreach (string file in files)
            {
                if (new System.IO.FileInfo(file).Name != "dvsproject.ini")
                    Session.Instance.GetProject().AddClip(file);
            }
            // Rebuilt once after all dropped files, not once per file.
            this.ReInitGui();
        }

        void UcRecordings_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this._lastNavigation = DateTime.Now;
        }
        void Grid_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this._lastNavigation = DateTime.Now;
        }

        void UcRecordings_MouseMove_OLD(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this._lastNavigation = DateTime.Now;

            // Schnitt ranleeren zeigen
            if (this.previewPlayer.Visibility == Visibility.Visible &&
                this.recordingsList.Visibility == Visibility.Collapsed)
            {
                // Set only when the preview player is visible and the recordings list is
                // collapsed.
                Session.Instance.getState().ShowEditlistOverlayOnly = true;
            }
        }
    }
}
