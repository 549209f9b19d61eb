using System;
using System.Windows;
using System.Windows.Threading;
using TORBENIX.Basics;
using TORBENIX.Gui._0BaseGuis;
using TORBENIX.Gui._1Projects;
using TORBENIX.Gui._2Recordings;
using TORBENIX.Gui._5Finalize;
using TORBENIX.Projects;

namespace TORBENIX.Gui._1Main
{
    /// <summary>
    /// The studio's main window: the navigation host with its screens, the output line and job
    /// progress, and the product manager and proxy dialogs. It answers the project model's
    /// requests (GuiWorkerInterface) on the UI thread.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>How often the licence key request (PasswordCallWindow) was shown.</summary>
        public int passwordTime;

        private readonly DispatcherTimer _workerRequestTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };

        public UcProjects UcProjects { get { return guiUControl.UcProjects; } }
        public UcRecordings UcRecordings { get { return guiUControl.UcRecordings; } }
        public UcFinalize UcFinalize { get { return guiUControl.UcFinalize; } }

        public MainWindow()
        {
            Session.Instance.Main = this;
            InitializeComponent();

            Helper.OutputTextChanged += text => Dispatcher.BeginInvoke(new Action(() => OutputText.Text = text));
            Helper.ActionRequested += (action, argument) => Dispatcher.BeginInvoke(new Action(() =>
            {
                if (action == "OnFunctionFailed")
                    MessageBox.Show(this, "The job could not be done (the cutting engine could not be loaded). " + argument, Title);
            }));
            AppResource.AppHandler.HWindow.ProgressChanged += (text, percent) => Dispatcher.BeginInvoke(new Action(() => ShowProgress(text, percent)));
            PlhSystem.LicenseStateChanged += (s, e) => Dispatcher.BeginInvoke(new Action(() => Title = LicenceTitle()));
            _workerRequestTimer.Tick += WorkerRequestTimer_Tick;
            _workerRequestTimer.Start();
            Title = LicenceTitle();
            Loaded += (s, e) => UcProjects.projectListBox.RefreshProjectList();
        }

        private static string LicenceTitle()
        {
            return "TORBENIX-Studio HD" + (PlhSystem.ProductHd3.LicenseIsValid ? "" : " (" + ML.Product_not_registered + ")");
        }

        private void ShowProgress(string text, double percent)
        {
            JobProgress.Visibility = text == null ? Visibility.Collapsed : Visibility.Visible;
            JobProgress.Value = percent;
            if (text != null)
                OutputText.Text = text;
        }

        /// <summary>
        /// A worker of the project model waits (GuiWorkerInterface.WaitForResult) until the UI
        /// has shown its message and set the answer. The worker sets Status before the message, so
        /// a request is answered only once its message is there; requests without one (the loading
        /// window's, the merge progress) wait for no answer. The message is taken before it is
        /// shown, so a tick while the message box is open does not show it again.
        /// </summary>
        private void WorkerRequestTimer_Tick(object sender, EventArgs e)
        {
            string text = GuiWorkerInterface.MsgText;
            if (GuiWorkerInterface.Status != GuiWorkerInterface.StatusEnum.Request || string.IsNullOrEmpty(text))
                return;
            GuiWorkerInterface.MsgText = null;
            GuiWorkerInterface.LastResult = MessageBox.Show(this, text, GuiWorkerInterface.DialogTitle ?? Title, GuiWorkerInterface.MsgButtons);
            GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Response;
        }

        /// <summary>
        /// Opens the product manager; while the studio is not registered, closing it leads on to
        /// the key request (PasswordCallWindow).
        /// </summary>
        public void OpenProductManager()
        {
            var wnd = new ProductManagerWnd { Owner = this };
            if (!PlhSystem.ProductHd3.LicenseIsValid)
                wnd.SetWindowToBeReOpened(this);
            wnd.Show();
        }

        private void BTN_productManager_Click(object sender, RoutedEventArgs e)
        {
            OpenProductManager();
        }

        private void BTN_proxy_Click(object sender, RoutedEventArgs e)
        {
            new ProxyWnd { Owner = this }.ShowDialog();
        }
    }
}
