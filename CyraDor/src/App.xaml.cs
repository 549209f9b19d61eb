/*
 * Starts the WPF program, signing the user in under the first command-line argument or else the
 * Windows user name, and shutting down with a message box if that sign-in throws. After sign-in it
 * builds the device list from the push client, loads the transfer history, shows the widget if the
 * setting asks for it, creates the main window and the tray icon, and only then subscribes to new
 * transfer records. The handlers for setting changes and new records queue their work on the
 * dispatcher. On exit it disposes the tray icon and logs out when a user id is set.
 */
using CyraDor.View;
using CyraDor.ViewModel;
using MDPush;
using System;
using System.ComponentModel;
using System.Windows;

namespace CyraDor
{
    public delegate void UIInvoker();

    /// <summary>
    /// The program's start: the push client, the view models, the sign-in, the history, the widget,
    /// the main window with its tray icon, and the notices of received items, in that order.
    /// The user id is the first command-line argument, else the Windows user name.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Kept so that OnExit can dispose it; it stays null if startup stops before
        /// CreateNotifyIcon runs.
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon;
        /// <summary>
        /// Null while no widget is open; ShowWidget and the settings handler share it so that at
        /// most one widget window exists.
        /// </summary>
        private WidgetWindow widgetWindow;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var client = MDPushClient.DefaultClient;
            var appViewModel = new AppViewModel();

            string userId = e.Args.Length > 0 ? e.Args[0] : Environment.UserName;
            try
            {
                appViewModel.Me.Login(userId);
            }
            catch (Exception ex)
            {
                MessageBox.Show("无法登录：" + ex.Message, appViewModel.AppName);
                // Shutdown does not end OnStartup itself, so the return is needed to keep the
                // later steps from running after a failed sign-in.
                Shutdown();
                return;
            }

            appViewModel.Devices = new DevicesViewModel(client.Devices);
            appViewModel.TransmissionCenter.LoadHistory();

            appViewModel.WidgetViewModel = new WidgetViewModel();
            if (appViewModel.Settings.ShowWinget)
            {
                ShowWidget();
            }
            appViewModel.Settings.PropertyChanged += Settings_PropertyChanged;

            var mainWindow = new MainWindow();
            // Registered as the application's main window, so ShowMainWindow and the tray menu's
            // settings item can reach it.
            MainWindow = mainWindow;
            mainWindow.Closing += MainWindow_Closing;
            CreateNotifyIcon();
            mainWindow.Show();

            // Subscribed last, so no notice appears before the main window and the tray icon
            // exist.
            appViewModel.TransmissionCenter.NewRecord += TransmissionCenter_NewRecord;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (notifyIcon != null)
            {
                notifyIcon.Dispose();
            }
            if (AppViewModel.Current != null && AppViewModel.Current.Me.Id != null)
            {
                AppViewModel.Current.Me.Logout();
            }
            base.OnExit(e);
        }

        /// <summary>
        /// A received item gets a notice while Settings.ShowNotifyWindow is on.
        /// </summary>
        private void TransmissionCenter_NewRecord(object sender, RecordEventArgs e)
        {
            // Queued on the dispatcher, so the setting is read and the notice window is created on
            // the UI thread, whichever thread raises the event.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (AppViewModel.Current.Settings.ShowNotifyWindow)
                {
                    NotificationWindow.ShowNotification(e.Record);
                }
            }));
        }

        /// <summary>
        /// Closing the main panel hides it to the tray when Settings.MinToNotifyIcon is on, else
        /// ends the program.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            if (AppViewModel.Current.Settings.MinToNotifyIcon)
            {
                // Cancelling the close keeps the window object alive, so ShowMainWindow can show
                // it again from the tray.
                e.Cancel = true;
                MainWindow.Hide();
            }
            else
            {
                // Shutdown ends the program even while the widget window is still open.
                Shutdown();
            }
        }

        /// <summary>
        /// The widget follows Settings.ShowWinget (its menu and the settings window change it).
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ShowWinget")
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (AppViewModel.Current.Settings.ShowWinget)
                    {
                        ShowWidget();
                    }
                    else if (widgetWindow != null)
                    {
                        widgetWindow.Close();
                        // A closed WPF window cannot be shown again, so clearing the field lets
                        // ShowWidget build a new one next time.
                        widgetWindow = null;
                    }
                }));
            }
        }

        private void ShowWidget()
        {
            // Startup and the settings handler can both call this method; the null check keeps a
            // second widget window from being made.
            if (widgetWindow == null)
            {
                widgetWindow = new WidgetWindow();
                widgetWindow.Show();
            }
        }

        private void CreateNotifyIcon()
        {
            notifyIcon = new System.Windows.Forms.NotifyIcon();
            var iconStream = GetResourceStream(new Uri("pack://application:,,,/src/Resources/app.ico")).Stream;
            notifyIcon.Icon = new System.Drawing.Icon(iconStream);
            notifyIcon.Text = AppViewModel.Current.AppName;
            notifyIcon.DoubleClick += (sender, e) => ShowMainWindow();
            var menu = new System.Windows.Forms.ContextMenuStrip();
            menu.Items.Add("打开主界面", null, (sender, e) => ShowMainWindow());
            // The main window is passed as the command's parameter.
            menu.Items.Add("设置", null, (sender, e) => ((System.Windows.Input.ICommand)new SettingWindowCommand()).Execute(MainWindow));
            menu.Items.Add("退出", null, (sender, e) => Shutdown());
            notifyIcon.ContextMenuStrip = menu;
            notifyIcon.Visible = true;
        }

        private void ShowMainWindow()
        {
            MainWindow.Show();
            MainWindow.Activate();
            // Restores the window if it was minimized, after showing it and bringing it to the
            // front.
            MainWindow.WindowState = WindowState.Normal;
        }
    }
}
