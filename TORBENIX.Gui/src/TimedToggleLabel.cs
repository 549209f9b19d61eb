/*
 * Keeps the label visible for three seconds after the last BeginTimedToggle call: each call shows
 * it and restarts a UI-thread timer, whose tick stops the timer and collapses the label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TORBENIX.Gui
{
    /// <summary>
    /// A label that BeginTimedToggle shows for a few seconds, then hides again.
    /// </summary>
    public class TimedToggleLabel : Label
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };

        public TimedToggleLabel()
        {
            Visibility = Visibility.Collapsed;
            _timer.Tick += (s, e) =>
            {
                _timer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        public void BeginTimedToggle()
        {
            Visibility = Visibility.Visible;
            // Stopping before starting resets the countdown, so repeated calls extend the wait.
            _timer.Stop();
            _timer.Start();
        }
    }
}
