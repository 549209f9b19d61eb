using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TORBENIX.Gui._1Projects;
using TORBENIX.Gui._2Recordings;
using TORBENIX.Gui._5Finalize;

namespace TORBENIX.Gui
{
    /// <summary>
    /// Navigation host of the main window: shows one screen at a time (projects, recordings,
    /// export, legal texts, external code) and tells the screens when they are shown or hidden.
    /// </summary>
    public partial class GuiUControl : UserControl
    {
        public enum UCNav
        {
            PROJ,
            REC,
            LEGAL,
            EXTERNALCODE,
            FINALIZE
        }

        private UCNav _active = UCNav.PROJ;

        public UcProjects UcProjects { get; private set; }
        public UcRecordings UcRecordings { get; private set; }
        public UcFinalize UcFinalize { get; private set; }

        public GuiUControl()
        {
            // The screens reach this host through the session while they are built (UcRecordings'
            // loading overlay lies on LayoutRoot), so it registers first and builds them after its view.
            Session.Instance.SetGuiUControl(this);
            InitializeComponent();

            UcProjects = new UcProjects();
            UcRecordings = new UcRecordings { Visibility = Visibility.Collapsed };
            UcFinalize = new UcFinalize { Visibility = Visibility.Collapsed };
            ScreenHost.Children.Add(UcProjects);
            ScreenHost.Children.Add(UcRecordings);
            ScreenHost.Children.Add(UcFinalize);

            LegalText.Text = ReadUserFile("legal.txt");
            ExternalCodeText.Text = ReadUserFile("externalcode.txt");
            NavProj.IsChecked = true;
        }

        /// <summary>Text of a file in UserFiles beside the program, empty when it is missing.</summary>
        private static string ReadUserFile(string name)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserFiles", name);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public UCNav ActiveScreen()
        {
            return _active;
        }

        public void ChangeUControl(UCNav nav)
        {
            UCNav previous = _active;
            _active = nav;

            UcProjects.Visibility = nav == UCNav.PROJ ? Visibility.Visible : Visibility.Collapsed;
            UcRecordings.Visibility = nav == UCNav.REC ? Visibility.Visible : Visibility.Collapsed;
            UcFinalize.Visibility = nav == UCNav.FINALIZE ? Visibility.Visible : Visibility.Collapsed;
            LegalScreen.Visibility = nav == UCNav.LEGAL ? Visibility.Visible : Visibility.Collapsed;
            ExternalCodeScreen.Visibility = nav == UCNav.EXTERNALCODE ? Visibility.Visible : Visibility.Collapsed;
            NavProj.IsChecked = nav == UCNav.PROJ;
            NavRec.IsChecked = nav == UCNav.REC;
            NavFinalize.IsChecked = nav == UCNav.FINALIZE;

            if (nav == UCNav.PROJ)
                UcProjects.VisibilityChanged(Visibility.Visible);
            if (previous == UCNav.REC && nav != UCNav.REC)
                UcRecordings.VisibilityChanged(Visibility.Collapsed);
            if (nav == UCNav.REC)
            {
                UcRecordings.VisibilityChanged(Visibility.Visible);
                UcRecordings.DoVisibilityChange();
            }
            if (nav == UCNav.FINALIZE)
                UcFinalize.Refresh();
        }

        private void Nav_Click(object sender, RoutedEventArgs e)
        {
            ChangeUControl((UCNav)Enum.Parse(typeof(UCNav), (string)((FrameworkElement)sender).Tag));
        }
    }
}
