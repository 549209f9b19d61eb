/*
 * Runs the export page of the open project. Choosing an export type in the list shows its settings
 * panel. The recode panel saves its settings into the user's recode profiles. Each start button
 * copies the project's recordings into Context.SelectedRecordings, saves a one-entry quick-export
 * record and starts, through Scheduler, the job class mapped to the export type. A 500 ms
 * DispatcherTimer polls the current job's progress until the job's completion callback stops it,
 * re-enables the button and posts the result. A successful DVD authoring with compression turned
 * on then starts a compression job on the same button and timer. _jobId is shared, so each new job
 * replaces the one being shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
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

        /// <summary>
        /// Id returned by the latest Scheduler.Start, for either an export or a compression job;
        /// ShowJobProgress reads it on every timer tick.
        /// </summary>
        private int _jobId;

        /// <summary>
        /// Sets up the page: the _None panel shown, the recode panel's choices filled.
        /// </summary>
        private void SetupExportPage()
        {
            // A call with null arguments makes the panels match the current list selection, which
            // is the _None panel when nothing is selected.
            ListBox_SelectionChanged(null, null);
            CB_recode_profileFileFormat.ItemsSource = Enum.GetValues(typeof(RecodeProfileSetting.FILE_FORMAT));
            // Fixed quality choices, stored as InternProfileMode; when none is selected, 4 is
            // saved.
            CB_recode_profileQuality.ItemsSource = new[] { 1, 2, 4, 5, 6 };
            CB_recode_profileDataRate.ItemsSource = Enum.GetValues(typeof(RecodeProfileSetting.DATARATE_MODE));
            CB_recode_profile.DisplayMemberPath = "ProfileName";
            // AudioOnly is left out of the codec choices.
            CB_recode_codec.ItemsSource = Enum.GetValues(typeof(RecodeProfileSetting.CODEC_TYPE)).Cast<RecodeProfileSetting.CODEC_TYPE>()
                .Where(c => c != RecodeProfileSetting.CODEC_TYPE.AudioOnly).ToList();
            CB_recode_codec.SelectedIndex = 0;
        }

        /// <summary>
        /// Shows the panel of the export type chosen in the list (the item's Tag names it), the _None panel
        /// while none is chosen.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = ListBox.SelectedItem as ListBoxItem;
            // The panel name is built from the item's Tag, so Tag "TS" selects
            // "ExportFunctionDetailsPanel_TS".
            string panel = "ExportFunctionDetailsPanel_" + (item == null ? "None" : item.Tag);
            // Every Grid beside the _None panel is toggled, so only the one whose Name matches is
            // shown; if no name matches, all are collapsed.
            foreach (Grid grid in ((Grid)ExportFunctionDetailsPanel_None.Parent).Children.OfType<Grid>())
                grid.Visibility = grid.Name == panel ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>The recode profiles the studio brings and the user's (SaveRecodeProfile).</summary>
        private static IEnumerable<RecodeProfileSetting> RecodeProfiles()
        {
            // The studio's built-in profiles come first, so a name lookup with FirstOrDefault
            // prefers a built-in profile over a user profile of the same name.
            return SaveRecodeProfileInternal.Load().List.Concat(SaveRecodeProfile.Load().List);
        }

        /// <summary>Offers the recode profiles of the codec chosen.</summary>
        private void CB_recode_codec_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Profiles without CoreValues are never offered, and none match while no codec is
            // selected.
            CB_recode_profile.ItemsSource = RecodeProfiles().Where(p => p.CoreValues != null &&
                p.CoreValues.CodecType.Equals(CB_recode_codec.SelectedItem)).ToList();
            CB_recode_profile.SelectedIndex = 0;
        }

        private static int Number(TextBox box)
        {
            int value;
            // Empty or non-numeric text gives 0, so blank crop or resolution fields are saved as
            // 0.
            return int.TryParse(box.Text, out value) ? value : 0;
        }

        /// <summary>
        /// Saves the recode panel's settings (SaveRecodeProfile) into the user's profile chosen, or into a new
        /// profile of the codec chosen.
        /// </summary>
        private void BTN_recodeSetProfile_Click(object sender, RoutedEventArgs e)
        {
            var codec = (RecodeProfileSetting.CODEC_TYPE)CB_recode_codec.SelectedItem;
            RecodeProfileSettingList saved = SaveRecodeProfile.Load();
            // The match is by reference, not by name: a profile is updated only when the selected
            // item is the same object as one in this loaded list; otherwise a new profile is
            // added.
            RecodeProfileSetting p = saved.List.FirstOrDefault(x => (object)x == CB_recode_profile.SelectedItem);
            // A new profile takes the selected codec, and its name counts on from the saved list,
            // so codec X with two saved profiles gives "X 3".
            if (p == null)
                saved.List.Add(p = new RecodeProfileSetting { ProfileName = codec + " " + (saved.List.Count + 1), IsDeletable = true,
                    CoreValues = new RecodeProfileSetting.CoreValueSettings { CodecType = codec } });
            // Empty combo boxes fall back to MP4 here, to quality 4 and to the MANUAL data rate
            // further down.
            p.FileFormat = CB_recode_profileFileFormat.SelectedItem as RecodeProfileSetting.FILE_FORMAT? ?? RecodeProfileSetting.FILE_FORMAT.MP4;
            p.CropTop = Number(TB_recode_profileCropTop);
            p.CropBottom = Number(TB_recode_profileCropBottom);
            p.CropLeft = Number(TB_recode_profileCropLeft);
            p.CropRight = Number(TB_recode_profileCropRight);
            p.UseAutoCrop = CB_recode_profileCropAuto.IsChecked == true;
            p.ResolutionX = Number(TB_recode_profileResolutionX);
            p.ResolutionY = Number(TB_recode_profileResolutionY);
            p.KeepRatio = CB_recode_profileResolutionKeepAspectRatio.IsChecked == true;
            p.KeepResolution = CB_recode_profileResolutionKeepResolution.IsChecked == true;
            // The quality radio button selects CQT; anything else selects VBR.
            p.EncodingMode = RB_codingModeQuality.IsChecked == true ? RecodeProfileSetting.ENCODING_MODE.CQT : RecodeProfileSetting.ENCODING_MODE.VBR;
            p.CoreValues.InternProfileMode = CB_recode_profileQuality.SelectedItem as int? ?? 4;
            p.DataRateMode = CB_recode_profileDataRate.SelectedItem as RecodeProfileSetting.DATARATE_MODE? ?? RecodeProfileSetting.DATARATE_MODE.MANUAL;
            p.DataRateManValue = Number(TB_recode_profileDataRateMan);
            p.CoreValues.DontExceedOriginalDataRate = CB_recode_profileDataRateDontExceedOriginal.IsChecked == true;
            // The slider value is truncated to an int.
            p.CalculationDepth = (int)SL_recode_profileCalculationDepth.Value;
            SaveRecodeProfile.Save(saved);
            // The profile list is filled again so a new profile appears; selecting p takes effect
            // only if the refilled list holds this same object.
            CB_recode_codec_SelectionChanged(null, null);
            CB_recode_profile.SelectedItem = p;
        }

        /// <summary>Shows what an export would take: the project's recordings.</summary>
        public void Refresh()
        {
            // The stack is rebuilt from scratch, which also removes the finish messages that
            // ExportFinished placed in it.
            InfoStack.Children.Clear();
            foreach (VideoTrack track in ExportTracks())
                InfoStack.Children.Add(new TextBlock { Text = track.GuiRecordingName });
        }

        /// <summary>The recordings of the open project.</summary>
        private static List<VideoTrack> ExportTracks()
        {
            Project project = Session.Instance.GetProject();
            // A project without a track list yields an empty list, which StartExport refuses.
            return project.VideoTracks != null ? project.VideoTracks.ToList() : new List<VideoTrack>();
        }

        private static long SplitSizeBytes(ComboBox box)
        {
            long mb;
            // The text is read as megabytes: "700" gives 700 * 1024 * 1024 = 734003200 bytes.
            // Empty or non-numeric text gives 0.
            return long.TryParse(box.Text, out mb) ? mb * 1024 * 1024 : 0L;
        }

        /// <summary>
        /// Starts the export job on the recordings and remembers it as the quick export.
        /// </summary>
        private void StartExport(Util.ExportType type, Button button, long splitSize, params object[] parameter)
        {
            ErrStack.Children.Clear();
            List<VideoTrack> tracks = ExportTracks();
            // A running timer means a job is still in progress, because only ExportFinished stops
            // it.
            if (tracks.Count == 0 || (_writerTimer != null && _writerTimer.IsEnabled))
            {
                ErrStack.Children.Add(new TextBlock { Text = tracks.Count == 0 ? "No recordings to export." : "An export is running." });
                return;
            }
            // The job works on all of the project's recordings; CompressDvd later uses the first
            // of them.
            Context.SelectedRecordings.Clear();
            Context.SelectedRecordings.AddRange(tracks);

            // The record holds just this one export, replacing the last one saved. RecodeProf is
            // the name of the first profile among the parameters, or null when there is none.
            var quick = new QuickExportSettingList { List = new List<QuickExportSetting>() };
            quick.List.Add(new QuickExportSetting { Type = type.ToString(), SplitSize = splitSize, MpegPsAsMp4Only = RB_mpegps_Mp4Only.IsChecked == true,
                UseCompressSd = CB_sddisk_useCompress.IsChecked == true, RecodeProf = parameter.OfType<RecodeProfileSetting>().Select(p => p.ProfileName).FirstOrDefault() });
            SaveQuickExport.Save(quick);

            CurStartBtnForEnterKey = button;
            // The button stays disabled until ExportFinished turns it back on.
            button.IsEnabled = false;
            // MPEG-PS with the MP4-only option runs "FunctionCutMp4"; every other type is looked
            // up in ExportJobs, where a missing type throws KeyNotFoundException.
            string className = type == Util.ExportType.MPEGPS && RB_mpegps_Mp4Only.IsChecked == true ? "FunctionCutMp4" : ExportJobs[type];
            _jobId = Scheduler.Start(className, null, job => ExportFinished(type, button, (ITorbenixProcess)job), parameter);
            // The timer is created once and reused by every later export and compression job.
            if (_writerTimer == null)
            {
                _writerTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                _writerTimer.Tick += (s, e) => ShowJobProgress();
            }
            _writerTimer.Start();
        }

        private void ShowJobProgress()
        {
            // The rate is multiplied by 100, so a rate of 0.42 is shown as "42 %".
            double percent = Scheduler.ProgressRate(_jobId) * 100;
            ExportFunctionSetting.Text = Scheduler.StatusMsg(_jobId) + " " + percent.ToString("0") + " %";
            AppResource.AppHandler.HWindow.ShowProgress(Scheduler.ProcessName(_jobId), percent);
        }

        private void ExportFinished(Util.ExportType type, Button button, ITorbenixProcess job)
        {
            // Stopping the timer also clears the guard that StartExport checks.
            _writerTimer.Stop();
            button.IsEnabled = true;
            // A null name with 0 clears the main window's progress display.
            AppResource.AppHandler.HWindow.ShowProgress(null, 0);
            ExportFunctionSetting.Text = job.Status() + ": " + job.StatusMsg();
            (job.Status() == TorbenixProcessStatus.Done ? InfoStack : ErrStack).Children.Add(new TextBlock { Text = job.Status() + " " + job.StatusMsg() });
            // Compression follows only a successful DVD authoring with compression checked, and
            // the job's return value is taken as the disc folder.
            if (type == Util.ExportType.DVDDISK && CB_sddisk_useCompress.IsChecked == true && job.Status() == TorbenixProcessStatus.Done)
                CompressDvd((string)job.ReturnValue(), button);
        }

        /// <summary>
        /// Shrinks the authored disc to the size chosen (MB) with FunctionCompressDvd (Compress32): its VIDEO_TS
        /// is moved aside and shrunk back into the disc folder, which is the first recording's export folder
        /// for that job.
        /// </summary>
        private void CompressDvd(string disc, Button button)
        {
            int size;
            // The target size in MB comes from the combo box text; unparsable text leaves it at 0.
            int.TryParse(CB_sddisk_sizeCompress.Text, out size);
            // For a disc folder "out", this gives "out\VIDEO_TS" and "out\VIDEO_TS_authored".
            string videoTs = Path.Combine(disc, "VIDEO_TS"), authored = videoTs + "_authored";
            Directory.Move(videoTs, authored);
            Directory.CreateDirectory(videoTs);
            VideoTrack first = Context.SelectedRecordings[0];
            // The new, empty VIDEO_TS folder is set as the first recording's IncludePath for the
            // compression job, and the callback sets it back to null whatever the outcome.
            first.IncludePath = videoTs;
            // ExportFinished has just re-enabled the button, so it is disabled again for the
            // second job.
            button.IsEnabled = false;
            _jobId = Scheduler.Start("FunctionCompressDvd", null, job =>
            {
                first.IncludePath = null;
                if (((ITorbenixProcess)job).Status() == TorbenixProcessStatus.Done)
                    Directory.Delete(authored, true);
                // NONE keeps the finish handler from starting another compression.
                ExportFinished(Util.ExportType.NONE, button, (ITorbenixProcess)job);
            }, authored, size);
            // The timer is restarted because ExportFinished stopped it, and _jobId now points at
            // the compression job.
            _writerTimer.Start();
        }

        private void ExportFunctionStartBtn_TS_Click(object sender, RoutedEventArgs e)
        {
            long split = SplitSizeBytes(CB_ts_splitting);
            // The split size goes into the quick-export record and is also the job's parameter.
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

        /// <summary>Recodes after the profile chosen in the recode panel.</summary>
        private void ExportFunctionStartBtn_Recode_Click(object sender, RoutedEventArgs e)
        {
            // With no profile selected, null is passed and the quick-export record gets no profile
            // name.
            StartExport(Util.ExportType.RECODE, (Button)sender, 0L, CB_recode_profile.SelectedItem);
        }

        private void ExportFunctionStartBtn_Device_Click(object sender, RoutedEventArgs e)
        {
            StartExport(Util.ExportType.DEVICE, (Button)sender, 0L);
        }

        /// <summary>Export to the Technisat receiver, its USB drive or a local folder.</summary>
        private void ExportFunctionStartBtn_DeviceTechniport_Click(object sender, RoutedEventArgs e)
        {
            // The device option maps to Mediaport and the USB option to HDD; anything else maps to
            // File.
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
            // Only the first saved entry is repeated.
            QuickExportSetting last = saved == null || saved.List == null ? null : saved.List.FirstOrDefault();
            Util.ExportType type;
            // Type names that fail to parse, or types with no job class such as NONE, are refused.
            if (last == null || !Enum.TryParse(last.Type, out type) || !ExportJobs.ContainsKey(type))
            {
                ErrStack.Children.Clear();
                ErrStack.Children.Add(new TextBlock { Text = "No export to repeat yet." });
                return;
            }
            // The saved options are put back on the controls because StartExport and
            // ExportFinished read them from there.
            RB_mpegps_Mp4Only.IsChecked = last.MpegPsAsMp4Only;
            CB_sddisk_useCompress.IsChecked = last.UseCompressSd;
            // TS and M2TS reuse the saved split size. Technisat always repeats in File mode.
            // Recode looks the profile up by name, built-in profiles first, and passes null if it
            // is gone. The quick export's own button is the one disabled while the job runs.
            if (type == Util.ExportType.TS || type == Util.ExportType.M2TS)
                StartExport(type, (Button)sender, last.SplitSize, last.SplitSize);
            else if (type == Util.ExportType.DEVICETECHNIPORT)
                StartExport(type, (Button)sender, 0L, TechnisatExportMode.File);
            else if (type == Util.ExportType.RECODE)
                StartExport(type, (Button)sender, 0L, RecodeProfiles().FirstOrDefault(p => p.ProfileName == last.RecodeProf));
            else
                StartExport(type, (Button)sender, 0L);
        }
    }
}
