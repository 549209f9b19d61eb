/*
 * Shows one recording's picture, name and format text. SetActiveRecording picks the track; until
 * one is picked, the open project's recording is shown. VisibilityChanged drops the picture while
 * the screen is hidden and reloads it when it is shown again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TORBENIX.Projects;

namespace TORBENIX.Gui._2Recordings
{
    /// <summary>
    /// Preview of a recording: its picture, name and format information.
    /// </summary>
    public partial class Preview : UserControl
    {
        private VideoTrack _track;

        public Preview()
        {
            InitializeComponent();
        }

        /// <summary>The picture is only held while the screen is shown.</summary>
        public void VisibilityChanged(Visibility v)
        {
            if (v == Visibility.Visible)
                SetChanges();
            else
                IMG_preview.Source = null;
        }

        public void SetActiveRecording(VideoTrack track)
        {
            _track = track;
            SetChanges();
        }

        /// <summary>Shows the recording's current picture and information (also after edits).</summary>
        public void SetChanges()
        {
            // Callers may be on worker threads, so the method runs itself again synchronously on
            // the UI thread, which owns the controls.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(SetChanges));
                return;
            }
            VideoTrack track = _track ?? Session.Instance.GetProject().Recording;
            if (track == null)
            {
                TB_name.Text = "";
                TB_info.Text = "";
                IMG_preview.Source = null;
                return;
            }
            try
            {
                TB_name.Text = track.GuiRecordingName;
                TB_info.Text = track.VideoTrackInfo;
                // When the track has no preview picture, its first image is shown instead.
                IMG_preview.Source = track.PreviewImageAsBitmap ?? track.FirstImageAsBitmap;
            }
            catch (Exception e)
            {
                // Any failure is only logged as a warning; fields set before it keep their new
                // values.
                Log.Warn("Preview.SetChanges", e);
            }
        }
    }
}
