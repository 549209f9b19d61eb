/*
 * Shows toast-style windows for received records, stacked upward from the bottom-right corner of
 * the primary screen's working area. The static ShowNotification picks or creates a window, fills
 * it through SetupWithRecord, and keeps open windows in a shared static list that OnClosed prunes.
 * Once the record's transfer has succeeded, a timer fades the window out through
 * CloseNotification. Moving the mouse over the window cancels the countdown and the fade, and
 * leaving the window restarts the countdown. Windows also close when their record is removed from
 * history or a matching forbidden notification arrives.
 */
using CyraDor.Model;
using CyraDor.View.UserControls;
using CyraDor.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;

namespace CyraDor.View
{
    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow : Window
    {
        /// <summary>
        /// The record being shown. CreateNotificationWindow also compares its Token so that mirror
        /// records with the same token share one window.
        /// </summary>
        private CyraDor.ViewModel.Record record;

        /// <summary>
        /// Timer responsible for auto-closing the window after AutoCloseInterval has elapsed. 
        /// </summary>
        private DispatcherTimer autoCloseCountDown;

        /// <summary>
        /// How long until auto-closing.
        /// </summary>
        private TimeSpan AutoCloseInterval = TimeSpan.FromSeconds(10);

        /// <summary>
        /// A flag preventing to call <see cref="CloseNotification"/> multiple times while 
        /// a fade-out animation is being played. 
        /// </summary>
        private bool animatingFadeOut = false;

        public NotificationWindow()
        {
            InitializeComponent();

            // a timer responsible for closing the window after AutoCloseInterval
            this.autoCloseCountDown = new DispatcherTimer();
            this.autoCloseCountDown.Interval = AutoCloseInterval;
            this.autoCloseCountDown.Tick += autoCloseCountDown_Tick;
            // These handlers are attached to shared objects and are detached in OnClosed, so a
            // closed window stops receiving their events.
            AppViewModel.Current.TransmissionCenter.History.RecordRemoved += History_RecordRemoved;

            NotificationCenter.Default.AddListener<ForbiddenEventArgs>("ForbiddenNotification", OnForbiddenNotification);
        }

        private void History_RecordRemoved(object sender, RecordEventArgs e)
        {
            // Only the removal of this window's own record closes it. The timer is stopped first
            // so it cannot tick afterwards.
            if (record != null && e != null && e.Record == record)
            {
                autoCloseCountDown.Stop();
                CloseNotification(this);
            }
        }

        private void autoCloseCountDown_Tick(object sender, EventArgs e)
        {
            autoCloseCountDown.Stop();
            CloseNotification(this);
        }

        /// <summary>
        /// Can be called again on a reused window. The handler on the previous record is detached
        /// before a new one is attached, so the window listens to one record at a time. The content
        /// control is chosen by record type; any other type leaves the previous child in place.
        /// </summary>
        public void SetupWithRecord(CyraDor.ViewModel.Record record)
        {
            if (this.record != null)
            {
                this.record.PropertyChanged -= record_PropertyChanged;
            }
            this.record = record;
            this.DataContext = record;

            if (record.Type == RecordType.Text)
            {
                ReceiveTextControl control = new ReceiveTextControl();
                control.DataContext = record;
                this.RootBorder.Child = control;

            }
            else if (record.Type == RecordType.File)
            {
                ReceiveFileControl control = new ReceiveFileControl();
                control.DataContext = record;
                this.RootBorder.Child = control;

            }
            else if (record.Type == RecordType.Mirror)
            {
                ReceiveMirrorControl control = new ReceiveMirrorControl();
                control.DataContext = record;
                this.RootBorder.Child = control;
            }
            // The countdown starts only after the transfer has succeeded. Until then, the window
            // waits for a TransferState change.
            if (record.TransferState == TransferState.Success)
            {
                RestartCountDown();
            }
            else
            {
                record.PropertyChanged += record_PropertyChanged;
            }
        }

        void record_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("TransferState")
                && record.TransferState == TransferState.Success)
            {
                RestartCountDown();
            }
        }


        #region Timer
        /// <summary>
        /// Restarts countdown. This method is invoked when the transfer has succeeded or when the mouse leaves the window.
        /// </summary>
        private void RestartCountDown()
        {
            // Stopping before starting resets the interval, so the full 10 seconds count again
            // from now.
            autoCloseCountDown.Stop();
            autoCloseCountDown.Start();
        }
        /// <summary>
        /// Stops countdown, cancels a running fade-out and restores full opacity.
        /// </summary>
        private void StopCountDown()
        {
            autoCloseCountDown.Stop();
            // Clearing the flag makes a fade already in progress skip its Close when it completes.
            // The new opacity animation also replaces the fade on the same property.
            animatingFadeOut = false;
            DoubleAnimation opacityAnimation = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0.5)));

            BeginAnimation(Window.OpacityProperty, opacityAnimation);
        }
        #endregion

        #region override
        protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Runs on every mouse move over the window, so hovering keeps the notification fully
            // visible.
            StopCountDown();
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            RestartCountDown();
        }

        protected override void OnClosed(EventArgs e)
        {
            if (record != null)
            {
                record.PropertyChanged -= record_PropertyChanged;
            }
            base.OnClosed(e);
            // Removing the window from the shared list keeps later stacking and
            // CloseAllNotifications from touching it.
            windows.Remove(this);

            NotificationCenter.Default.RemoveListener(this);
            AppViewModel.Current.TransmissionCenter.History.RecordRemoved -= History_RecordRemoved;
        }

        #endregion

        private void IconButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes every open notification and turns the notification setting off, saving it so
            // it stays off.
            CloseAllNotifications();
            AppViewModel.Current.Settings.ShowNotifyWindow = false;
            AppViewModel.Current.Settings.SaveSetting();
            StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.CloseMirrorNotify, "桌面右下角更改");
        }

        private void OnForbiddenNotification(object sender, ForbiddenEventArgs e)
        {
            // Only mirror records with app info are checked. When the package name matches the one
            // in the event, the window closes at once, without fading.
            var record = this.record as MirrorRecord;
            if (record != null && record.AppInfo != null)
            {
                if (record.AppInfo.PackageName.Equals(e.PackageName))
                {
                    this.Close();
                }
            }
        }

        #region static
        /// <summary>
        /// Open notification windows, oldest first. ShowNotification creates the list on first use.
        /// </summary>
        private static List<NotificationWindow> windows;
        /// <summary>
        /// The size used for placement before the window is shown and its real desired size is
        /// known.
        /// </summary>
        private static System.Windows.Size defaultDesiredSize = new System.Windows.Size(440, 206);
        /// <summary>
        /// Shows a notification window for the given received record.
        /// </summary>
        public static NotificationWindow ShowNotification(CyraDor.ViewModel.Record record)
        {
            if (windows == null)
            {
                windows = new List<NotificationWindow>();
            }
            // Only received records get a notification; any other record returns null.
            if (record.Direction == Direction.Receive)
            {
                NotificationWindow window = CreateNotificationWindow(record);
                window.SetupWithRecord(record);
                // A reused mirror window is already in the list, so it keeps its place and only
                // its content is updated.
                if (!windows.Contains(window))
                {
                    Rectangle screenRect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                    // Example: with a working area ending at 1920 by 1040, the window first opens
                    // at (1480, 834). After Show, its top is corrected by its measured height, and
                    // each older window is lifted by that height.
                    window.Left = screenRect.Right - defaultDesiredSize.Width;
                    window.Top = screenRect.Bottom - defaultDesiredSize.Height;
                    window.Show();
                    //re-position monitor
                    window.Top = screenRect.Bottom - window.DesiredSize.Height;
                    foreach (var w in windows)
                    {
                        w.Top -= window.DesiredSize.Height;
                    }
                    //close 
                    for (int i = windows.Count - 1; i >= 0; i--)
                    {
                        // Walking backward, any window pushed above 80 from the top starts fading.
                        // It leaves the list only when the fade ends and Close runs OnClosed.
                        NotificationWindow w = windows[i];
                        if (w.Top < 80)
                            CloseNotification(w);
                    }
                    windows.Add(window);
                }
                return window;
            }
            return null;
        }
        public static void CloseNotification(NotificationWindow window)
        {
            if (window.animatingFadeOut)
            {
                return;
            }
            window.animatingFadeOut = true;
            DoubleAnimation opacityAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(1)));
            opacityAnimation.Completed += delegate
            {
                // StopCountDown clears the flag when the mouse returns, so a cancelled fade does
                // not close the window.
                if (window.animatingFadeOut)
                {
                    window.Close();
                }
            };

            window.BeginAnimation(Window.OpacityProperty, opacityAnimation);
        }

        private static void CloseAllNotifications()
        {
            // Iterates backward because each Close runs OnClosed, which removes that window from
            // the list.
            for (int i = windows.Count - 1; i >= 0; i--)
            {
                NotificationWindow w = windows[i];
                w.Close();
            }
        }

        private static NotificationWindow CreateNotificationWindow(CyraDor.ViewModel.Record record)
        {
            // A mirror record reuses the open window whose record has the same Token; any other
            // record gets a new window.
            MirrorRecord mirrorRecord = record as MirrorRecord;
            if (mirrorRecord != null)
            {
                foreach (var window in windows)
                {
                    MirrorRecord windowRecord = window.record as MirrorRecord;
                    if (windowRecord != null && windowRecord.Token == mirrorRecord.Token)
                    {
                        return window;
                    }
                }
            }
            NotificationWindow ret = new NotificationWindow();
            return ret;
        }
        #endregion
    }
}
