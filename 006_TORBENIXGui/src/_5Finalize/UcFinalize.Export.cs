using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TORBENIX.Basics;
using TORBENIX.Function;
using TORBENIX.Projects;

namespace TORBENIX.Authoring.WriterInterface
{
    /// <summary>
    /// A disc writer the export screen burns and erases through (WriterInterfaces, WriterFunction
    /// of the authoring part).
    /// </summary>
    public abstract class WriterBase
    {
    }
}

// Namespaces the export screen imports; their types live with the parts that use them.
namespace TORBENIX.Controls { }
namespace TORBENIX.GlobalEvents { }
namespace TORBENIX.Tools.Dialogs { }
namespace TORBENIX.Gui.Templates.Dialogs { }

namespace TORBENIX.Gui._5Finalize
{
    /// <summary>
    /// The export screen's jobs: each start button runs its export job through the Scheduler on
    /// the open project's recordings and shows the job's progress; the quick export repeats the
    /// last export.
    /// </summary>
    public partial class UcFinalize
    {
        /// <summary>Job class of each export type.</summary>
        private static readonly Dictionary<Util.ExportType, string> ExportJobs = new Dictionary<Util.ExportType, string>
        {
            { Util.ExportType.TS, "FunctionCutTs" },
            { Util.ExportType.M2TS, "FunctionCutM2ts" },
            { Util.ExportType.MPEGELEMENT, "FunctionCutDemux" },
            { Util.ExportType.MPEGPS, "FunctionCutMpegPs" },
            { Util.ExportType.RECODE, "FunctionRecode" },
            { Util.ExportType.DEVICE, "FunctionCutDevice" },
            { Util.ExportType.DEVICETECHNIPORT, "FunctionCutTechnisat" },
            { Util.ExportType.HDDISK, "FunctionAuthorBd" },
            { Util.ExportType.DVDDISK, "FunctionAuthorDvd" },
        };

        private int _jobId;

        /// <summary>Shows what an export would take: the project's recordings.</summary>
        public void Refresh()
        {
            InfoStack.Children.Clear();
            foreach (VideoTrack track in ExportTracks())
                InfoStack.Children.Add(new TextBlock { Text = track.GuiRecordingName });
        }

        /// <summary>The selected recordings, else all recordings of the open project.</summary>
        private static List<VideoTrack> ExportTracks()
        {
            if (Context.SelectedRecordings.Count > 0)
                return Context.SelectedRecordings.ToList();
            Project project = Session.Instance.GetProject();
            return project.VideoTracks != null ? project.VideoTracks.ToList() : new List<VideoTrack>();
        }

        private static long SplitSizeBytes(ComboBox box)
        {
            long mb;
            return long.TryParse(box.Text, out mb) ? mb * 1024 * 1024 : 0L;
        }

        /// <summary>
        /// Starts the export job on the recordings and remembers it as the quick export.
        /// </summary>
        private void StartExport(Util.ExportType type, Button button, long splitSize, params object[] parameter)
        {
            ErrStack.Children.Clear();
            List<VideoTrack> tracks = ExportTracks();
            if (tracks.Count == 0 || (_writerTimer != null && _writerTimer.IsEnabled))
            {
                ErrStack.Children.Add(new TextBlock { Text = tracks.Count == 0 ? "No recordings to export." : "An export is running." });
                return;
            }
            if (Context.SelectedRecordings.Count == 0)
                Context.SelectedRecordings.AddRange(tracks);

            var quick = new QuickExportSettingList { List = new List<QuickExportSetting>() };
            quick.List.Add(new QuickExportSetting { Type = type.ToString(), SplitSize = splitSize, MpegPsAsMp4Only = RB_mpegps_Mp4Only.IsChecked == true });
            SaveQuickExport.Save(quick);

            CurStartBtnForEnterKey = button;
            button.IsEnabled = false;
            _jobId = Scheduler.Start(ExportJobs[type], null, job => ExportFinished(button, (ITorbenixProcess)job), parameter);
            if (_writerTimer == null)
            {
                _writerTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                _writerTimer.Tick += (s, e) => ShowJobProgress();
            }
            _writerTimer.Start();
        }

        private void ShowJobProgress()
        {
            double percent = Scheduler.Progress(_jobId) * 100;
            ExportFunctionSetting.Text = Scheduler.StatusMsg(_jobId) + " " + percent.ToString("0") + " %";
            AppResource.AppHandler.HWindow.ShowProgress(Scheduler.ProcessName(_jobId), percent);
        }

        private void ExportFinished(Button button, ITorbenixProcess job)
        {
            _writerTimer.Stop();
            button.IsEnabled = true;
            AppResource.AppHandler.HWindow.ShowProgress(null, 0);
            ExportFunctionSetting.Text = job.Status() + ": " + job.StatusMsg();
            (job.Status() == TorbenixProcessStatus.Done ? InfoStack : ErrStack).Children.Add(new TextBlock { Text = job.Status() + " " + job.StatusMsg() });
        }

        private void ExportFunctionStartBtn_TS_Click(object sender, RoutedEventArgs e)
        {
            long split = SplitSizeBytes(CB_ts_splitting);
            StartExport(Util.ExportType.TS, (Button)sender, split, split);
        }

        private void ExportFunctionStartBtn_M2TS_Click(object sender, RoutedEventArgs e)
        {
            long split = SplitSizeBytes(CB_m2ts_splitting);
            StartExport(Util.ExportType.M2TS, (Button)sender, split, split);
        }

        private void ExportFunctionStartBtn_MPEGElement_Click(object sender, RoutedEventArgs e)
        {
            StartExport(Util.ExportType.MPEGELEMENT, (Button)sender, 0L);
        }

        private void ExportFunctionStartBtn_MPEGPS_Click(object sender, RoutedEventArgs e)
        {
            StartExport(Util.ExportType.MPEGPS, (Button)sender, 0L);
        }

        private void ExportFunctionStartBtn_Recode_Click(object sender, RoutedEventArgs e)
        {
            StartExport(Util.ExportType.RECODE, (Button)sender, 0L);
        }

        private void ExportFunctionStartBtn_Device_Click(object sender, RoutedEventArgs e)
        {
            StartExport(Util.ExportType.DEVICE, (Button)sender, 0L);
        }

        /// <summary>Export to the Technisat receiver, its USB drive or a local folder.</summary>
        private void ExportFunctionStartBtn_DeviceTechniport_Click(object sender, RoutedEventArgs e)
        {
            TechnisatExportMode mode = RB_deviceTechniport_exportTypeDevice.IsChecked == true ? TechnisatExportMode.Mediaport
                : RB_deviceTechniport_exportTypeUsb.IsChecked == true ? TechnisatExportMode.HDD : TechnisatExportMode.File;
            StartExport(Util.ExportType.DEVICETECHNIPORT, (Button)sender, 0L, mode);
        }

        private void ExportFunctionStartBtn_HdDisk_Click(object sender, RoutedEventArgs e)
        {
            StartExport(Util.ExportType.HDDISK, (Button)sender, 0L);
        }

        private void ExportFunctionStartBtn_DvdDisk_Click(object sender, RoutedEventArgs e)
        {
            StartExport(Util.ExportType.DVDDISK, (Button)sender, 0L);
        }

        /// <summary>Repeats the last export (SaveQuickExport) on the recordings.</summary>
        private void BTN_quickExport_Click(object sender, RoutedEventArgs e)
        {
            QuickExportSettingList saved = SaveQuickExport.Load();
            QuickExportSetting last = saved == null || saved.List == null ? null : saved.List.FirstOrDefault();
            Util.ExportType type;
            if (last == null || !Enum.TryParse(last.Type, out type) || !ExportJobs.ContainsKey(type))
            {
                ErrStack.Children.Clear();
                ErrStack.Children.Add(new TextBlock { Text = "No export to repeat yet." });
                return;
            }
            if (type == Util.ExportType.TS || type == Util.ExportType.M2TS)
                StartExport(type, (Button)sender, last.SplitSize, last.SplitSize);
            else if (type == Util.ExportType.DEVICETECHNIPORT)
                StartExport(type, (Button)sender, 0L, TechnisatExportMode.File);
            else
                StartExport(type, (Button)sender, 0L);
        }
    }
}
