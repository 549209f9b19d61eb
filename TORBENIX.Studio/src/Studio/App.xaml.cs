using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using TORBENIX.Basics;
using TORBENIX.Function;
using TORBENIX.Gui;
using TORBENIX.Gui._1Main;
using TORBENIX.Projects;
using TORBENIX.TS;

namespace TORBENIX.Studio
{
    /// <summary>
    /// The studio's start: logging, the session the screens reach everything through, the hooks
    /// the lower parts call back through, the main window, and the version stamp the launcher
    /// (StartApplication) waits for.
    /// </summary>
    public partial class StudioApp : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Util.IsApplicationAlive = true;
            TORBENIX.Basics.Log.Setup();
            new Session();

            AppResource.AppHandler.IWindow = new WindowFactory();
            ProjectManager.RunAnalyserQuickStep = RunAnalyserQuickStep;
            ProjectManager.CamcorderMergeFunc = FunctionMergeCamcorderRecordingsHelper.ExecuteMerge;
            ProjectManager.ShowTranscodeRecodeInfo = () => Dispatcher.BeginInvoke(new Action(() =>
                MessageBox.Show(MainWindow, "Some recordings have to be transcoded before they can be edited.", "TORBENIX-Studio HD")));

            global::App.Ext.VideoController = new global::App.VideoController();
            global::App.Ext.Settings = new global::App.RecordingSettings();
            global::App.Ext.Settings.Set(SettingsCmdRec.RecordingsFolder2, Path.Combine(Settings.DataFolder, "Recordings"));
            global::App.Ext.Settings.Set(SettingsCmdRec.UpnpDownloadFolder, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + Path.DirectorySeparatorChar);

            var main = new MainWindow();
            MainWindow = main;
            TORBENIX.GuiBasics.Dialog._mainWindow = main;
            Util.MainWindowDispatcher = main.Dispatcher;
            Util.MainWindowHwnd = new WindowInteropHelper(main).EnsureHandle();
            main.Show();

            WriteProductVersion();
            if (new GuiPreferences().ShowProductManangerWnd)
                main.OpenProductManager();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Util.IsApplicationAlive = false;
            Scheduler.CancelAll();
            base.OnExit(e);
        }

        /// <summary>
        /// Quick analysis of a recording taken in: its streams, types, languages, PTS and duration
        /// are read from the file, then a recording with video gets a format scan; the recording
        /// counts as analysed when the scan is done.
        /// </summary>
        private static void RunAnalyserQuickStep(VideoTrack track)
        {
            PmtTrackReader.ReadRecording(track);
            if (track.LastPts == null)
                return;
            track.IsAnalysing = true;
            Context.SelectedRecordings.Clear();
            Context.SelectedRecordings.Add(track);
            Scheduler.Start("FunctionFormatScan", job =>
            {
                track.IsAnalysing = false;
                track.Scanned = ((ITorbenixProcess)job).Status() == TorbenixProcessStatus.Done;
            }, null, false);
        }

        /// <summary>
        /// The launcher waits until ProductVersion holds this exe's write time (UTC, as text).
        /// </summary>
        private static void WriteProductVersion()
        {
            string stamp = new FileInfo(Assembly.GetExecutingAssembly().Location).LastWriteTimeUtc.ToString();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Zenvobex\TORBENIX-Studio SD"))
                key.SetValue("ProductVersion", stamp);
        }
    }
}
