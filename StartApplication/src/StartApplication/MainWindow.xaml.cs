using System;
using System.Windows;
using System.Windows.Threading;
using TORBENIX.Basics;
using System.IO;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace StartApplication
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        DispatcherTimer timerCheck = new DispatcherTimer();
        string _productVersion = string.Empty;

        public MainWindow()
        {
            // Relative path, so the file is looked up in the current working directory; a missing
            // file still yields a FileInfo whose last-write time is a fixed placeholder.
            FileInfo fileInfo = new FileInfo(@"TORBENIX-Studio HD.exe");
            string prodName = "TORBENIX-Studio HD 3";
            prodName = "TORBENIX-Studio SD";
            // The stamp is the exe's UTC write time in the current culture's text format; the main
            // program must store the same string under ProductVersion for the check to match.
            if (fileInfo != null) _productVersion = fileInfo.LastWriteTimeUtc.ToString();

            // Warns only when the runtime looks like 4.5 or later and Skins.dll sits beside the
            // launcher; answering No opens the vendor site and closes.
            if (IsDotNet45() && System.IO.File.Exists("Skins.dll") && MessageBox.Show(String.Format("Bitte die neueste Version von der Homepage installieren.\n" +
                ("Diese Version des {0} läuft nur bis .net Version 4.0." + "\nAuf Ihrem System ist Version 4.5 oder höher installiert." +
                "\n\nBitte installieren Sie das " + "{0} über die Website www.software-vendor.example neu, damit die Programmversion für 4.5 oder neuer installiert wird." +
                "\n\nMöchten Sie dennoch versuchen das Programm auszuführen?"), prodName), String.Format("{0}: Falsche .net Version installiert", prodName),
                    MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
            {
                System.Diagnostics.Process.Start("www.software-vendor.example");
                Dispatcher.BeginInvoke(new Action(Close));
            }
            // Close is queued until the window has been shown (a window closed inside its
            // constructor cannot be shown by StartupUri), so the rest of the constructor still runs.
            if (!GetCheckState())
            {
                StartMainProc();
                // wenn keine Änderung, dann sofort starten
                Dispatcher.BeginInvoke(new Action(Close));
            }

            InitializeComponent();
            full.Visibility = Visibility.Hidden;
            fullSd.Visibility = Visibility.Visible;
            //Build a BitmapFrame object to specify a primary and secondary image source.
            IconBitmapDecoder ibd = new IconBitmapDecoder(new Uri(@"pack://application:,,,/StartApplication;component/resources/SD1.ico", UriKind.RelativeOrAbsolute),
                BitmapCreateOptions.None, BitmapCacheOption.Default);

            //Get the primary icon in the IconBitmapDecoder
            this.Icon = ibd.Frames[0];

            // Any UI culture name containing "de" keeps the German texts from the XAML; all others
            // get English.
            if (!System.Threading.Thread.CurrentThread.CurrentUICulture.ToString().Contains("de"))
            {
                headline.Text = "Firsttime-Startup-Check (after update)";
                BTN_start.Content = "Click here to start";
                hint.Text = "Trouble with starting? Click here.";
            }

            timerCheck.Tick += new EventHandler(timerCheck_Tick);
            // Polls every 100 ms once the user has started the main program.
            timerCheck.Interval = new TimeSpan(0, 0, 0, 0, 100);
        }

        public void StartMainProc()
        {
            try
            {
                System.Diagnostics.Process.Start(@"TORBENIX-Studio HD.exe");
            }
            catch (Exception) { };
        }

        /// <summary>
        /// returns true if it's the firsttime the new release starts
        /// </summary>
        /// <returns></returns>
        public bool GetCheckState()
        {
            bool ret = false;
            // Reads the version stamp from the current user's hive; a missing key or value gives
            // null, which never equals the stamp and so counts as a first start.
            RegistryHelper regHelper = new RegistryHelper(Registry.CurrentUser, @"SOFTWARE\Zenvobex\TORBENIX-Studio SD", RegistryRights.ExecuteKey);
            // Vergleich des Assemblydatums mit dem Datum in der Registry
            ret = (regHelper.Read("ProductVersion") == _productVersion ? false : true);
            return ret;
        }

        void timerCheck_Tick(object sender, EventArgs e)
        {
            // Closes as soon as the main program has written the matching stamp; otherwise keeps
            // polling indefinitely.
            if (!GetCheckState())
            {
                // Programm schließen, sobald die Version in der Registry eingetragen ist
                Close();
            }
        }

        private void TextBlock_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // forum entry
            System.Diagnostics.Process.Start(@"http://forum.software-vendor.example/viewtopic.php?f=29&t=5834");
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hiding the button prevents a second click from starting the main program again while
            // the timer waits.
            BTN_start.Visibility = Visibility.Hidden;
            timerCheck.Start();
            StartMainProc();
        }

        public static Boolean IsDotNet45()
        {
            // 4.5 and later replace the 4.0 runtime in place, keeping Major 4 but with a build
            // revision above 17000, which distinguishes them from plain 4.0.
            return (Environment.Version.Major == 4 && Environment.Version.Revision > 17000);
        }
    }
}
