using System.Windows;
using System.Windows.Controls;

namespace TORBENIX.Gui._2Recordings
{
    /// <summary>
    /// The recording's time line: how much was played and where editing starts (percent).
    /// </summary>
    public partial class Timeline : UserControl
    {
        private int _editStart;

        public Timeline()
        {
            InitializeComponent();
        }

        public void ResetPlayedPercentage()
        {
            PlayedBar.Value = 0;
        }

        public void SetEditStart(int percent)
        {
            _editStart = percent;
            AdjutSizes();
        }

        /// <summary>Places the edit start marker for the current width.</summary>
        public void AdjutSizes()
        {
            Canvas.SetLeft(EditStartMarker, TimelineRoot.ActualWidth * _editStart / 100.0);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjutSizes();
        }
    }
}
