/*
 * Models one recording as a transport-stream video track: XmlSerializer attributes persist its
 * stream data, track lists, cut, error, format and chapter lists, while XmlIgnore members hold
 * runtime state that drives list and icon display. The CutList is the central shared state,
 * because it decides IsRenamed, the size calculations, the netto/brutto time mapping and the
 * cleanup passes. CleanUpCutPoints has to run in its own order: it rebuilds the first audio
 * track's play times, merges overlapping cut and silence areas, derives FormatList and ErrorList
 * from the cuts, and then moves chapters onto the netto timeline.
 * SaveRecodingInfoInRecordingMetadata copies the track's current values into RecordingMetadata and
 * saves it, and Save, Load and Clone handle persistence and copying.
 */
using System;
using System.IO;
using TORBENIX.Basics;
using TORBENIX.Projects;
using System.Text;
using System.Drawing;
using TORBENIX.Languages;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using TORBENIX.Converter;


namespace TORBENIX.Projects
{
    [XmlRoot]
    public partial class VideoTrack : Track, IComparable
    {
        /// <summary>
        /// Built lazily by recalcDefinitionList the first time DefinitionList is read while this is
        /// null, and rebuilt whenever SaveRecodingInfoInRecordingMetadata changes a metadata value.
        /// </summary>
        private List<object> _definitionList;
        /// <summary>
        /// Caches of decoded WPF bitmaps, typed as object and cast back to BitmapSource by their
        /// getters; once filled, the getters reuse them.
        /// </summary>
        private object _firstImageAsBitmap;
        private object _previewImageAsBitmap;
        /// <summary>
        /// Shared by every instance and filled once by LoadIcons; GuiFormatImg reads positions 0 to
        /// 3, so the icon folder must yield at least four loadable images in the order
        /// Directory.GetFiles returns them.
        /// </summary>
        [XmlIgnore]
        private static List<object> FormatIcons;
        /// <summary>
        /// Public fields with XmlElement, so XmlSerializer writes them alongside the properties;
        /// Clone does not copy them.
        /// </summary>
        [XmlElement]
        public string UpnpUrl;
        [XmlElement]
        public string UpnpDestFilename;
        [XmlElement]
        public string UpnpName;
        [XmlElement]
        public long UpnpSize;
        /// <summary>
        /// Source for both PreviewImage (returned as a clone) and PreviewImageAsBitmap (re-encoded
        /// as JPEG).
        /// </summary>
        private Image _previewImage;
        private string _fingerPrint;
        [XmlIgnore]
        private RecordingMetadata _recordingMetadata;
        /// <summary>
        /// Backing fields for the serialized properties below; the getters and setters pass values
        /// through without checks.
        /// </summary>
        private bool _isPartOfMultiVideo;
        private PacketSize _packetSize;
        private string _version;
        private string _name;
        private string _key;
        private string _title;
        private string _description;
        private string _externalDataSrc;
        private string _externalDataId;
        private int _externalDataSeasonId;
        private int _externalDataEpisodeId;
        private bool _scanned;
        private bool _scannedAd;
        private bool _scannedError;
        private bool _filtergraphOpen;
        private long _size;
        private long _pcrPid;
        private long _pmtPID;
        private long _pmtProgramNr;
        private long _firstSyncByte;
        private bool _hasPAT;
        private double _duration;
        private bool _isSourceMissing;
        private Resolution _resolution;
        private FramesPerSecond _fps;
        private AspectRatio _ar;
        private long _keyFrameInterval;
        private AudioTrackList _audioTracks;
        private OtherTrackList _otherTracks;
        private StringCollection _fileSegments;
        private CutList _cutList;
        private CutList _cutByAudioSilenceList;
        private AudioSilenceList _audioSilenceList;
        private ErrorList _errorList;
        private VideoFormatList _formatList;
        private ChapterList _chapterList;
        private ChapterList _camcorderFileOffsetList;
        private int _autoChapterInterval;
        private int _autoChapterAmount;
        private TimestampToPositionDictionary _timestampsToPositions;
        private byte[] _patData;
        private byte[] _pmtData;
        /// <summary>
        /// Presentation and program clock timestamps; Clone copies only the two PCR values, so
        /// FirstPts and LastPts stay at their defaults in a copy.
        /// </summary>
        private Timestamp _firstPts;
        private Timestamp _lastPts;
        private Timestamp _firstPcr;
        private Timestamp _lastPcr;
        private Dictionary<long, byte> _pidPesStreamId;
        private bool _onlyGopPts;
        private string[] aspectString;

        #region enum MultipleVideoTrackEnum : int
        public enum MultipleVideoTrackEnum : int
        {
            No          = 0,
            Found       = 1,
            TrackSplit  = 2
        }
        #endregion

        /// <summary>
        /// Both flags are serialized and carried over by Clone; nothing in this class reads them.
        /// </summary>
        public bool AudioWasSortedByPmt { get; set; }
        public bool AudioWasSortedByPid { get; set; }
        /// <summary>
        /// Runtime busy flags, not serialized; ShowProgress, StateProgressFormat, IsEnabled and
        /// HasInvalidScramblingFlags each combine a different subset of them.
        /// </summary>
        [XmlIgnore]
        public bool IsTransfering { get; set; }
        [XmlIgnore]
        public bool IsMergingBinary { get; set; }
        [XmlIgnore]
        public bool IsConvertingToTsByRecode { get; set; }
        [XmlIgnore]
        public bool IsConvertingToTS { get; set; }
        [XmlIgnore]
        public bool IsAnalysing { get; set; }
        [XmlIgnore]
        public bool IsFormatScaning { get; set; }
        [XmlIgnore]
        public bool IsErrorScaning { get; set; }
        #region HasInvalidScramblingFlags
        /// <summary>
        /// The first flagged track found yields true; while analysing, transferring or converting
        /// to TS the result is false whatever the tracks report.
        /// </summary>
        [XmlIgnore]
        public bool HasInvalidScramblingFlags
        {
            get 
            {
                if (this.IsAnalysing || this.IsTransfering || this.IsConvertingToTS)
                    return false;

                if (this.AudioTracks != null)
                {
                    foreach (AudioTrack audioTrack in this.AudioTracks)
                    {
                        if (audioTrack.HasInvalidScramblingFlags)
                            return true;
                    }
                }
                if (this.OtherTracks != null)
                {
                    foreach (OtherTrack otherTrack in this.OtherTracks)
                    {
                        if (otherTrack.HasInvalidScramblingFlags)
                            return true;
                    }
                }
                // Cut areas can hold their own audio or other track, and those are checked too, so
                // a flag on a track reachable only through a cut area still counts.
                if (this.CutList != null)
                {
                    for (int i = 0; i < this.CutList.Count; i++)
                    {
                        CutArea tmpCut = this.CutList[i];
                        if (tmpCut.AudioTrack != null && tmpCut.AudioTrack.HasInvalidScramblingFlags)
                            return true;
                        if (tmpCut.OtherTrack != null && tmpCut.OtherTrack.HasInvalidScramblingFlags)
                            return true;
                    }
                }
                return false;
            }
        }
        #endregion
        #region ShowError
        /// <summary>
        /// Depends only on IsSourceMissing, which UpdateFileSize sets when the file at FilePath is
        /// absent.
        /// </summary>
        [XmlIgnore]
        public bool ShowError
        {
            get
            {
                return this.IsSourceMissing;
            }
        }
        #endregion
        #region ShowProgress
        /// <summary>
        /// Format scanning and recode conversion do not count here, so those flags alone never show
        /// a progress bar.
        /// </summary>
        [XmlIgnore]
        public bool ShowProgress
        {
            get
            {
                return this.IsTransfering || this.IsMergingBinary || this.IsConvertingToTS || this.IsAnalysing || this.IsErrorScaning;
            }
        }
        #endregion
        [XmlIgnore]
        public int StateProgress { get; set; }
        /// <summary>
        /// Only the first set flag in the order transfer, merge, convert, analyse, scan decides the
        /// text; StateProgress is formatted with "N0" in the current culture, e.g. 12345 gives
        /// "12,345" under en-US, and "?" is returned when none of the five flags is set.
        /// </summary>
        [XmlIgnore]
        public string StateProgressFormat
        {
            get 
            {
                if (this.IsTransfering)
                    return string.Format(Localizer.GetString("videoTracks.progress.Transfering"), this.StateProgress.ToString("N0"));

                if (this.IsMergingBinary)
                    return string.Format(Localizer.GetString("videoTracks.progress.Merging"), this.StateProgress.ToString("N0"));

                if (this.IsConvertingToTS)
                    return string.Format(Localizer.GetString("videoTracks.progress.Converting"), this.StateProgress.ToString("N0"));

                if (this.IsAnalysing)
                    return string.Format(Localizer.GetString("videoTracks.progress.Analysing"), this.StateProgress.ToString("N0"));

                if (this.IsErrorScaning)
                    return string.Format(Localizer.GetString("videoTracks.progress.Scanning"), this.StateProgress.ToString("N0"));

                return "?";
            }
        }
        public bool RequiresGuiRebuild { get; set; }
        [XmlIgnore]
        public string GuiSubInfo
        {
            get 
            {
                if (string.IsNullOrEmpty(VideoTrack.LogLastTime))
                    return "-";
                return VideoTrack.LogLastTime;
            }
        }
        #region IsEnabled
        /// <summary>
        /// Unlike ShowProgress, transferring does not disable the track, while an open filter
        /// graph, a recode import or any non-empty TranscodedSourceFile does.
        /// </summary>
        [XmlIgnore]
        public bool IsEnabled
        {
            get
            {
                return (!this.IsRecodeImportConvert && !this.IsMergingBinary 
                        && !this.IsConvertingToTS && !this.IsAnalysing && !this.FiltergrapOpen && string.IsNullOrEmpty(this.TranscodedSourceFile));
            }
        }
        #endregion
        [XmlIgnore]
        public bool IsRecodeImportOrHasFingerPrint { get; set; }
        [XmlIgnore]
        public bool IsRecodeImportConvert { get; set; }
        #region DefinitionList
        /// <summary>
        /// Assigning null through the setter forces recalcDefinitionList on the next read.
        /// </summary>
        [XmlIgnore]
        public List<object> DefinitionList
        {
            get
            {
                if (this._definitionList == null)
                    this.recalcDefinitionList();

                return this._definitionList;
            }
            set
            {
                this._definitionList = value;
            }
        }
        #region recalcDefinitionList()
        /// <summary>
        /// Each call replaces the list, and it stays empty when Name is null or empty; the name is
        /// upper-cased and split on spaces with empty entries dropped, e.g. "My  Film 1080p"
        /// becomes ["MY","FILM","1080P"], and every VideoDefinition whose WasFound accepts those
        /// words is added in the order of ValidVideoDefinitions.
        /// </summary>
        private void recalcDefinitionList()
        {
            this._definitionList = new List<object>();

            if (string.IsNullOrEmpty(this.Name))
                return;

            // ToUpper uses the current culture, so the words passed to WasFound can differ between
            // cultures for some letters.
            string uCaseName = this.Name.ToUpper();
            string[] uCaseNames = uCaseName.Split(new char[]{ ' ' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (VideoDefinition videoDefinition in VideoDefinition.ValidVideoDefinitions)
            {
                if (videoDefinition.WasFound(uCaseNames))
                    this._definitionList.Add(videoDefinition);
            }
        }
        #endregion
        #endregion
        #region FirstImageAsBitmap
        /// <summary>
        /// Loads the file 00000000.jpg from FolderPathTumb; FileMode.Open throws when that file is
        /// absent, the exception leaves the getter, and because nothing was cached the next read
        /// tries again.
        /// </summary>
        [XmlIgnore]
        public BitmapSource FirstImageAsBitmap
        {
            get
            {
                if (this._firstImageAsBitmap == null)
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.StreamSource = new FileStream(this.FolderPathTumb + @"\00000000.jpg", FileMode.Open);
                    bmp.EndInit();
                    this._firstImageAsBitmap = bmp;
                }
                return (BitmapSource)this._firstImageAsBitmap;
            }
        }
        #endregion
        #region PreviewImageAsBitmap
        /// <summary>
        /// The stored System.Drawing image is JPEG-encoded by ImageHelper.ConvertImage and decoded
        /// from memory; _previewImage must be set before the first read.
        /// </summary>
        [XmlIgnore]
        public BitmapSource PreviewImageAsBitmap
        {
            get
            {
                if (this._previewImageAsBitmap == null)
                {
                    BitmapImage bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.StreamSource = new MemoryStream(ImageHelper.ConvertImage(this._previewImage, ImageFormat.Jpeg));
                    bmp.EndInit();   
                    this._previewImageAsBitmap = bmp;   
                }
                return (BitmapSource)this._previewImageAsBitmap;
            }
        }
        #endregion
        /// <summary>
        /// Reads and writes FormatList.Description; with no FormatList the getter returns an empty
        /// string and the setter discards the value.
        /// </summary>
        [XmlIgnore]
        public string VideoTrackInfo
        {
            get
            {
                if (this.FormatList == null)
                    return string.Empty;
                return this.FormatList.Description;
            }
            set
            {
                if (this.FormatList != null)
                    this.FormatList.Description = value;
            }
        }
        #region ErrorAmount
        /// <summary>
        /// Zero both when there is no ErrorList and when it is empty.
        /// </summary>
        [XmlIgnore]
        public int ErrorAmount
        {
            get
            {
                if (this.ErrorList != null)
                    return this.ErrorList.Count;
                return 0;
            }
        }
        #endregion
        [XmlIgnore]
        public string NameToolTip
        {
            get
            {
                return this.FilePath;
            }
        }
        #region static void LoadIcons()
        /// <summary>
        /// The list is assigned before the folder is checked, so a missing folder leaves
        /// FormatIcons empty and later calls skip the load; a file that fails to load is logged and
        /// skipped, which moves every later icon down one position.
        /// </summary>
        private static void LoadIcons()
        {
            if (VideoTrack.FormatIcons == null)
            {
                VideoTrack.FormatIcons = new List<object>();

                // Trailing separators are trimmed from the resources path before "missingFormat"
                // is appended, so a path ending in a separator does not produce a doubled one.
                string folder = Basics.ApplicationContext.ResourcesFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar + "missingFormat";
                if (Directory.Exists(folder))
                {
                    string[] files = Directory.GetFiles(folder, "*.jpg");

                    BitmapImage tmpBmp;
                    foreach (string file in files)
                    {
                        try
                        {
                            tmpBmp = new BitmapImage();
                            tmpBmp.BeginInit();
                            // Only the URI is set here; WPF decodes the image from it at EndInit
                            // or later.
                            tmpBmp.UriSource = new Uri(file, UriKind.Absolute);
                            tmpBmp.EndInit();
                            VideoTrack.FormatIcons.Add(tmpBmp);
                        }
                        catch (Exception exc)
                        {
                            Logger.Log("Cant open icon from file '" + file + "', " + exc.Message + ", " + FormatException.GetDetailedReason(exc));
                        }
                    }
                }
            }
        }
        #endregion
        #region GuiFormatImg
        /// <summary>
        /// Position 0 is the plain icon, used without a FormatList or when nothing applies; a
        /// missing or intransigent format takes precedence over a format change and picks 3 for
        /// Warning or 2 for Error, any other severity falls through to the format-change check, and
        /// position 1 marks a format change.
        /// </summary>
        [XmlIgnore]
        public BitmapSource GuiFormatImg
        {
            get
            {
                VideoTrack.LoadIcons();

                if (this.FormatList == null)
                    return (BitmapSource)VideoTrack.FormatIcons[0];

                if (this.FormatList.HasMissingOrIntransigentFormat)
                {
                    switch (this.FormatList.MissingOrIntransigentPicgture)
                    {
                        case SeriousErrorEnum.Warning:
                            return (BitmapSource)VideoTrack.FormatIcons[3];

                        case SeriousErrorEnum.Error:
                            return (BitmapSource)VideoTrack.FormatIcons[2];
                    }
                }
                if (this.FormatList.HasFormatChange)
                    return (BitmapSource)VideoTrack.FormatIcons[1];

                return (BitmapSource)VideoTrack.FormatIcons[0];
            }
        }
        #endregion
        #region GuiFormatImgVisibility 
        /// <summary>
        /// Visible exactly when the FormatList reports a missing or intransigent format or a format
        /// change; otherwise, and without a FormatList, the image is hidden.
        /// </summary>
        [XmlIgnore]
        public Visibility GuiFormatImgVisibility
        {
            get
            {
                if (this.FormatList == null)
                    return Visibility.Hidden;

                if (this.FormatList.HasMissingOrIntransigentFormat || this.FormatList.HasFormatChange)
                    return Visibility.Visible;
                return Visibility.Hidden;
            }
        }
        #endregion
        #region GuiFormatImgToolTip 
        /// <summary>
        /// Same text as the VideoTrackInfo getter: the FormatList description, or an empty string
        /// without a list.
        /// </summary>
        [XmlIgnore]
        public string GuiFormatImgToolTip
        {
            get
            {
                if (this.FormatList == null)
                    return string.Empty;

                string msg = this.FormatList.Description;
                return msg;
            }
        }
        #endregion
        #region GuiPnlErrorAmount
        /// <summary>
        /// The ErrorList formats its own GUI text; without a list the panel gets an empty string.
        /// </summary>
        [XmlIgnore]
        public string GuiPnlErrorAmount
        {
            get
            {
                if (this.ErrorList != null)
                {
                    return this.ErrorList.GuiOutput;
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        #endregion

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor; every field keeps its default,
        /// so lists such as CutList and AudioTracks start as null.
        /// </summary>
        public VideoTrack()
        {
        }

        #region public void Save()
        /// <summary>
        /// The file name comes from the static BaseTs, so it is the same for every track and only
        /// FolderPath tells saved tracks apart.
        /// </summary>
        public void Save()
        {
            string fileName = this.FolderPath + @"/" + VideoTrack.BaseTs + ".xml";
            this.ToFile(fileName);
        }
        #endregion
        #region public static VideoTrack Load(string fileName)
        /// <summary>
        /// A missing file returns VideoTrack.Initialize() instead of throwing, and FolderPath is
        /// not set on that path; a ".json" extension in any letter case goes to FromJsonFile, and
        /// any other extension goes to FromFile.
        /// </summary>
        public static VideoTrack Load(string fileName)
        {
            if (File.Exists(fileName) == false)
            {
                Logger.Log("VideoTrack loaded - Class calls Initialize() because file '" + fileName + "' doesn't exist and should be created.");
                return VideoTrack.Initialize();
            }

            if (fileName.EndsWith(".json", StringComparison.InvariantCultureIgnoreCase))
            {
                VideoTrack videoTrack = VideoTrack.FromJsonFile(fileName);

                #region set FolderPath
                // FolderPath is set from the folder that holds the loaded file, so a track moved
                // with its file points at its new location.
                videoTrack.FolderPath = FolderHelper.GetParentFolderBySplittingPath(fileName);

                Logger.Log("set FolderPath: " + videoTrack.FolderPath);
                #endregion
                return videoTrack;
            }
            else
            {
                VideoTrack videoTrack = VideoTrack.FromFile(fileName);

                #region set FolderPath
                videoTrack.FolderPath = FolderHelper.GetParentFolderBySplittingPath(fileName);

                Logger.Log("set FolderPath: " + videoTrack.FolderPath);
                #endregion
                return videoTrack;
            }
        }
        #endregion
        #region public void SaveRecodingInfoInRecordingMetadata()
        /// <summary>
        /// Copies the track's current values into RecordingMetadata and saves it, recalculating the
        /// definition list after each changed value; AudioTracks and RecordingMetadata.Format must
        /// be non-null, and a non-null FormatList needs at least one entry because index 0 is read
        /// without a count check.
        /// </summary>
        public void SaveRecodingInfoInRecordingMetadata()
        {
            if (this.RecordingMetadata == null)
            {
                Logger.Log("ERROR: can't SaveRecodingInfoInRecordingMetadata because there is no RecordingMetadata in this VideoTrack");
                return;
            }

            Logger.Log("Update Recoding-Infos for '" + this.FolderPath + "'");

            //Music-Key
            if (this.AudioTracks.HasKey && this.RecordingMetadata.MusicKey != this.AudioTracks.Key)
            {
                this.RecordingMetadata.MusicKey = this.AudioTracks.Key;
                this.recalcDefinitionList(); // bluerayName etc musst updated
            }

            //Resolution
            if (this.FormatList != null && this.RecordingMetadata.Format.Resolution != this.FormatList[0].Resolution)
            {
                this.RecordingMetadata.Format.Resolution = this.FormatList[0].Resolution;
                this.recalcDefinitionList(); // bluerayName etc musst updated
            }

            //fps
            if (this.FormatList != null && this.RecordingMetadata.Format.FramesPerSecond != this.FormatList[0].FramesPerSecond)
            {
                this.RecordingMetadata.Format.FramesPerSecond = this.FormatList[0].FramesPerSecond;
                this.recalcDefinitionList(); // bluerayName etc musst updated
            }

            //AR
            if (this.FormatList != null && this.RecordingMetadata.Format.AR != this.FormatList[0].AR)
            {
                this.RecordingMetadata.Format.AR = this.FormatList[0].AR;
                this.recalcDefinitionList(); // bluerayName etc musst updated
            }

            //height
            if (this.FormatList != null && this.FormatList[0].Height > 0)
            {
                this.RecordingMetadata.Format.Heights = this.FormatList[0].Height.ToString();
            }

            //width
            if (this.FormatList != null && this.FormatList[0].Width > 0)
            {
                this.RecordingMetadata.Format.Widths = this.FormatList[0].Width.ToString();
            }

            //isProgressive
            if (this.FormatList != null && this.RecordingMetadata.Format.IsProgressive != this.FormatList[0].IsProgressive)
            {
                this.RecordingMetadata.Format.IsProgressive = this.FormatList[0].IsProgressive;
                this.recalcDefinitionList(); // bluerayName etc musst updated
            }

            //GopIntervalls
            if (this.RecordingMetadata.GopIntervals != null && this.RecordingMetadata.GopIntervals.IsEmpty() == false)
            {
                this.RecordingMetadata.GopIntervals.Clear();
                this.recalcDefinitionList(); // bluerayName etc musst updated
            }

            //Duration
            {
                // Duration in seconds goes through the Timestamp conversion and is truncated by
                // the int cast, e.g. 3600.9 s gives 3600, which is written only if the stored
                // value is smaller.
                Timestamp tmp = (Timestamp)this.Duration;
                // The stored duration (whole seconds) is only ever raised, never lowered.
                if (this.RecordingMetadata.Duration < (int)tmp.ToDouble())
                {
                    this.RecordingMetadata.Duration = (int)tmp.ToDouble();
                    this.recalcDefinitionList(); // bluerayName etc musst updated
                }
            }

            //gopAmount
            if (this.RecordingMetadata.GopAmount != null && this.RecordingMetadata.GopAmount.Value != this.GopAmount)
            {
                this.RecordingMetadata.GopAmount.Value = this.GopAmount;
                this.recalcDefinitionList(); // bluerayName etc musst updated
            }

            //syncAmount
            if (this.RecordingMetadata.SyncAmount != null && this.RecordingMetadata.SyncAmount.Value != this.SyncAmount)
            {
                this.RecordingMetadata.SyncAmount.Value = this.SyncAmount;
                this.recalcDefinitionList(); // bluerayName etc musst updated
            }

            //cutList
            if (this.CutList != null)
            {
                List<TimeSpan> values = new List<TimeSpan>();

                for (int j = 0; j < this.CutList.Count; j++)
                    values.Add(this.CutList[j].StartTime.ToTimeSpan());

                this.RecordingMetadata.CutList = values;
            }
            else
            {
                this.RecordingMetadata.CutList.Clear();
            }

            //errorList
            if (this.ErrorList != null)
            {
                List<TimeSpan> values = new List<TimeSpan>();

                for (int j = 0; j < this.ErrorList.Count; j++)
                    values.Add(this.ErrorList[j].StartTime.ToTimeSpan());

                this.RecordingMetadata.ErrorList = values;
            }
            else
            {
                this.RecordingMetadata.ErrorList.Clear();
            }

            //audioSilenceList
            if (this.AudioSilenceList != null)
            {
                List<TimeSpan> values = new List<TimeSpan>();

                for (int j = 0; j < this.AudioSilenceList.Count; j++)
                    values.Add(this.AudioSilenceList[j].StartTime.ToTimeSpan());

                this.RecordingMetadata.AudioSilenceList = values;
            }
            else
            {
                this.RecordingMetadata.AudioSilenceList.Clear();
            }

            //cutByAudioSilenceList
            if (this.CutByAudioSilenceList != null)
            {
                List<TimeSpan> values = new List<TimeSpan>();

                for (int j = 0; j < this.CutByAudioSilenceList.Count; j++)
                    values.Add(this.CutByAudioSilenceList[j].StartTime.ToTimeSpan());

                this.RecordingMetadata.CutByAudioSilenceList = values;
            }
            else
            {
                this.RecordingMetadata.CutByAudioSilenceList.Clear();
            }


            this.RecordingMetadata.Save();
        }
        #endregion
        #region public long CalculateTargetFileSizeForAllFiles()
        /// <summary>
        /// A renamed track returns Size unchanged; otherwise FileSegments, when present, take
        /// precedence over the cut list, and the result is 0 when neither has entries.
        /// </summary>
        public long CalculateTargetFileSizeForAllFiles()
        {
            if (!this.IsRenamed)
            {
                long length = 0;

                if (this.FileSegments != null && this.FileSegments.Count > 0)
                {
                    // Each segment string must parse as an Int64 file position; positions exactly
                    // one default packet apart join a run, and each run adds end minus start plus
                    // one packet.
                    long startPos = Convert.ToInt64(this.FileSegments[0]);
                    long endPos = startPos;

                    for (int i = 1; i < this.FileSegments.Count; i++)
                    {
                        long currFilePos = Convert.ToInt64(this.FileSegments[i]);

                        // With packet size P, the positions 0, P, 2P and 10P form the runs [0..2P]
                        // and [10P], which add 3P + P = 4P.
                        if (currFilePos == endPos + (int)PacketSize.DefaultSize)
                        {
                            endPos = currFilePos; //merge chunks when the are one after another
                        }
                        else
                        {
                            length += (endPos - startPos + (int)PacketSize.DefaultSize);

                            startPos = currFilePos;
                            endPos = currFilePos;
                        }
                    }
                    length += (endPos - startPos + (int)PacketSize.DefaultSize);
                }
                else
                {
                    // Without file segments, the byte lengths the cut areas cover in the source
                    // are summed.
                    if (this.CutList != null && this.CutList.Count > 0)
                    {
                        for (int i = 0; i < this.CutList.Count; i++)
                        {
                            length += this.CutList[i].LengthSourceBytes;
                        }
                    }
                }

                return length;
            }
            else
            {
                return this.Size;
            }
        }
        #endregion
        #region public long CalculateTargetAudioSizeForAllFiles()
        /// <summary>
        /// Only the first audio track is used; for a renamed track its cut data and sizes are reset
        /// to zero, so the result is 0, and otherwise RebuildPlayTimes recomputes SizeSourceIntern
        /// against this video track first.
        /// </summary>
        public long CalculateTargetAudioSizeForAllFiles()
        {
            //recalc audioPlaytime in case fileSizeIntern drifts in its exactness
            if (this.AudioTracks != null && this.AudioTracks.Count > 0)
            {
                if (this.IsRenamed)
                {
                    AudioTrack audio = this.AudioTracks[0];
                    audio.CutStart = 0;
                    audio.CutEnd = 0;
                    audio.CutLength = 0;
                    audio.CutList.Clear();
                    audio.DurationSourceLength = 0.0;
                    if (audio.FileSegments != null)
                        audio.FileSegments.Clear();
                    audio.FrameLength = 0;
                    audio.SizeSource = 0;
                    audio.SizeSourceIntern = 0;
                }
                else
                {
                    this.AudioTracks[0].RebuildPlayTimes(this);
                }
                return this.AudioTracks[0].SizeSourceIntern;
            }
            return 0;
        }
        #endregion
        #region public VideoFormatArea GetFinalVideoFormat()
        /// <summary>
        /// Returns null when the last format area runs more than 1 s past the end PTS of the last
        /// cut, e.g. 3605 s against 3600 s; with no usable FormatList or a null resolution in entry
        /// 0 it falls back to GuessVideoFormat, and otherwise it returns entry 0.
        /// </summary>
        public VideoFormatArea GetFinalVideoFormat()
        {
            if (this.CutList != null && 
                this.CutList.Count > 0 && 
                this.FormatList != null && 
                this.FormatList.Count > 0 &&
                this.FormatList[this.FormatList.Count - 1].DurationSec - this.CutList[this.CutList.Count - 1].EndPts.ToDouble() > 1.0)
            {
                return null;
            }

            if (this.FormatList == null || this.FormatList.Count == 0 || this.FormatList[0].Resolution.IsNull())
                return this.GuessVideoFormat();

            return this.FormatList[0];
        }
        #endregion
        #region public void UpdateFileSize()
        /// <summary>
        /// Size is read from disk only while it is 0, so an existing value is kept; a missing file
        /// sets IsSourceMissing and records a warning for its path.
        /// </summary>
        public void UpdateFileSize()
        {	
            // Multiple video tracks count only when the cut list reports at least two, and then
            // SizeIntern is also computed once from the segments or cuts while it is still 0.
            if (this.IsRenamed || this.CutList == null || this.CutList.ContainsMultipleVideoTracks < 2)
            {
                if (this.Size == 0)
                {
                    if (File.Exists(this.FilePath))
                    {
                        FileInfo fileInfo = new FileInfo(this.FilePath);
                        this.Size = fileInfo.Length;
                    }
                    else
                    {
                        this.IsSourceMissing = true;
                        VideoTrack.AddWarning(this.FilePath);
                    }
                }
            }
            else
            {
                if (this.SizeIntern == 0)
                {
                    this.SizeIntern = this.CalculateTargetFileSizeForAllFiles();
                }
                if (this.Size == 0)
                {
                    if (File.Exists(this.FilePath))
                    {
                        FileInfo fileInfo = new FileInfo(this.FilePath);
                        this.Size = fileInfo.Length;
                    }
                    else
                    {
                        this.IsSourceMissing = true;
                        VideoTrack.AddWarning(this.FilePath);
                    }
                }
            }
        }
        #endregion
        #region public override object Clone()
        /// <summary>
        /// Makes a shallow copy: CutList, FormatList, ErrorList, ChapterList, FileSegments and the
        /// silence lists are shared by reference, so changes made through the copy show in the
        /// original; RecordingMetadata, the preview image, FingerPrint, Key, FirstPts, LastPts and
        /// the Upnp fields stay at their defaults.
        /// </summary>
        public override object Clone()
        {
            VideoTrack copy = new VideoTrack();
            copy.Version = this.Version;
            copy.Name = this.Name;

            copy.ExternalDataSrc = this.ExternalDataSrc;
            copy.ExternalDataId = this.ExternalDataId;
            copy.ExternalDataSeasonId = this.ExternalDataSeasonId;
            copy.ExternalDataEpisodeId = this.ExternalDataEpisodeId;
            copy.Title = this.Title;
            copy.Description = this.Description;
            copy.Separator = this.Separator;

            copy.IsPartOfMutliVideo = this.IsPartOfMutliVideo;
            copy.PacketSize = this.PacketSize;

            if (this.CutList != null)
                copy.CutList = this.CutList;

            if (this.CutByAudioSilenceList != null)
                copy.CutByAudioSilenceList = this.CutByAudioSilenceList;

            if (this.ErrorList != null)
                copy.ErrorList = this.ErrorList;

            if (this.FormatList != null)
                copy.FormatList = this.FormatList;

            if (this.ChapterList != null)
                copy.ChapterList = this.ChapterList;

            if (this.CamcorderFileOffsetList != null)
                copy.CamcorderFileOffsetList = this.CamcorderFileOffsetList;

            copy.AudioWasSortedByPmt = this.AudioWasSortedByPmt;
            copy.AudioWasSortedByPid = this.AudioWasSortedByPid;

            copy.AutoChapterAmount = this.AutoChapterAmount;
            copy.AutoChapterInterval = this.AutoChapterInterval;

            copy.FilePath = this.FilePath;

            copy.FileSegments = this.FileSegments;

            copy.TranscodedSourceFile = this.TranscodedSourceFile;
            copy.Scanned = this.Scanned;
            copy.ScannedError = this.ScannedError;
            copy.ScannedAd = this.ScannedAd;
            copy.FiltergrapOpen = this.FiltergrapOpen;

            copy.PcrPID = this.PcrPID;
            copy.PmtPID = this.PmtPID;
            copy.PmtProgramNr = this.PmtProgramNr;
            copy.HasPAT = this.HasPAT;
            copy.FirstPcr = this.FirstPcr;
            copy.LastPcr = this.LastPcr;

            // PAT and PMT bytes, including the player override, start empty in the copy, so
            // PatPmtData returns null on it until new data is set.
            copy.PatData = null;
            copy.PmtData = null;
            copy.PatPmtDataPlayer = null;

            copy.Size = this.Size;
            copy.SizeIntern = this.SizeIntern;
            copy.ContainsMultipleVideoTracks = this.ContainsMultipleVideoTracks;
            copy.FirstSyncByte = this.FirstSyncByte;

            copy.Resolution = this.Resolution;
            copy.FPS = this.FPS;
            copy.AR = this.AR;
            copy.PreviewAR = this.PreviewAR;
            copy.KeyFrameInterval = this.KeyFrameInterval;

            copy.Duration = this.Duration;
            copy.IsSourceMissing = this.IsSourceMissing;

            // A new AudioTrackList is filled with the same track objects, grouped by type in the
            // order AC3, E-AC3, DTS, AAC, MPEG; an entry that fits none of these five types is
            // left out of the copy.
            if (this.AudioTracks != null)
            {
                copy.AudioTracks = new AudioTrackList();

                #region AC3
                for (int i = 0; i < this.AudioTracks.Count; i++)
                {
                    if (!(this.AudioTracks[i] is Ac3AudioTrack))
                        continue;

                    Ac3AudioTrack ac3 = (Ac3AudioTrack)this.AudioTracks[i];
                    copy.AudioTracks.Add(ac3);
                }
                #endregion
                #region E-AC3
                for (int i = 0; i < this.AudioTracks.Count; i++)
                {
                    if (!(this.AudioTracks[i] is EAc3AudioTrack))
                        continue;

                    EAc3AudioTrack eac3 = (EAc3AudioTrack)this.AudioTracks[i];
                    copy.AudioTracks.Add(eac3);
                }
                #endregion
                #region DTS
                for (int i = 0; i < this.AudioTracks.Count; i++)
                {
                    if (!(this.AudioTracks[i] is DtsAudioTrack))
                        continue;

                    DtsAudioTrack dts = (DtsAudioTrack)this.AudioTracks[i];
                    copy.AudioTracks.Add(dts);
                }
                #endregion
                #region AAC
                for (int i = 0; i < this.AudioTracks.Count; i++)
                {
                    if (!(this.AudioTracks[i] is AacAudioTrack))
                        continue;

                    AacAudioTrack aac = (AacAudioTrack)this.AudioTracks[i];
                    copy.AudioTracks.Add(aac);
                }
                #endregion
                #region MPEG
                for (int i = 0; i < this.AudioTracks.Count; i++)
                {
                    if (!(this.AudioTracks[i] is MpegAudioTrack))
                        continue;

                    MpegAudioTrack mpeg = (MpegAudioTrack)this.AudioTracks[i];
                    copy.AudioTracks.Add(mpeg);
                }
                #endregion
            }

            #region other Tracks
            if (this.OtherTracks != null)
            {
                // Subtitle, Bluray subtitle and teletext entries are appended in that order,
                // sharing the track objects with the source.
                copy.OtherTracks = new OtherTrackList();

                #region Subtitle
                for (int i = 0; i < this.OtherTracks.Count; i++)
                {
                    if (!(this.OtherTracks[i] is SubtitleTrack))
                        continue;

                    SubtitleTrack sub = (SubtitleTrack)this.OtherTracks[i];
                    copy.OtherTracks.Add(sub);
                }
                #endregion
                #region Bluray-Subtitle
                for (int i = 0; i < this.OtherTracks.Count; i++)
                {
                    if (!(this.OtherTracks[i] is BdSubtitleTrack))
                        continue;

                    BdSubtitleTrack bdSub = (BdSubtitleTrack)this.OtherTracks[i];
                    copy.OtherTracks.Add(bdSub);
                }
                #endregion
                #region Teletext
                for (int i = 0; i < this.OtherTracks.Count; i++)
                {
                    if (!(this.OtherTracks[i] is TeletextTrack))
                        continue;

                    TeletextTrack teletext = (TeletextTrack)this.OtherTracks[i];
                    copy.OtherTracks.Add(teletext);
                }
                #endregion
                #region other
                for (int i = 0; i < this.OtherTracks.Count; i++)
                {
                    if (!(this.OtherTracks[i] is OtherTrack))
                        continue;

                    OtherTrack other = this.OtherTracks[i];
                    copy.OtherTracks.Add(other);
                }
                #endregion
            }
            #endregion

            if (this.AudioSilenceList != null)
                copy.AudioSilenceList = this.AudioSilenceList;

            // Copied so that the copy reports the same track-detection state as the source.
            copy.MiFoundVideoTrack = this.MiFoundVideoTrack;

            return copy;
        }
        #endregion

        #region public void CleanUpCutPoints()
        /// <summary>
        /// Order matters: audio play times are rebuilt before the cut areas are merged, and
        /// FormatList, ErrorList and chapters are moved onto the netto timeline only after the cut
        /// list is final; ChapterList and FirstPts must be non-null whenever the cut list has
        /// entries.
        /// </summary>
        public void CleanUpCutPoints()
        {
            if (this.AudioTracks != null && this.AudioTracks.Count > 0)
                this.AudioTracks[0].RebuildPlayTimes(this);

            if (this.CutList != null && this.CutList.Count > 0)
            {
                //renew Playtime
                for (int i = this.CutList.Count - 1; i > 0; i--)
                {
                    CutArea currCutArea = this.CutList[i];
                    CutArea prevCutArea = this.CutList[i - 1];

                    // Overlap: the earlier area's play time collapses to its start, and because
                    // timeDiff is negative here the current start moves later, e.g. a start of
                    // 50000 ticks against an earlier end of 70000 gives -2 and raises PlayTimeFrom
                    // by 2.
                    if (currCutArea.StartTime.Ticks < prevCutArea.EndTime.Ticks)
                    {
                        prevCutArea.PlayTimeTo = prevCutArea.PlayTimeFrom;

                        double timeDiff = (this.CutList[i].StartTime.Ticks - this.CutList[i - 1].EndTime.Ticks) / 10000.0;
                        currCutArea.PlayTimeFrom -= timeDiff;
                    }
                    // The earlier area takes the current area's End, EndTime and PlayTimeTo and
                    // the current area is dropped, e.g. earlier [10,50] and current [20,40] become
                    // a single area [10,40].
                    if (currCutArea.EndTime.Ticks < prevCutArea.EndTime.Ticks)
                    {
                        prevCutArea.End = currCutArea.End;
                        prevCutArea.EndTime = currCutArea.EndTime;
                        prevCutArea.PlayTimeTo = currCutArea.PlayTimeTo;
                        this.CutList.RemoveAt(i);
                        continue;
                    }
                    // With equal starts the earlier area is dropped and the current one takes its
                    // index.
                    if (currCutArea.StartTime.Ticks == prevCutArea.StartTime.Ticks)
                    {
                        this.CutList.RemoveAt(i - 1);
                    }
                }

                //skip last CutArea with zero length
                if (this.CutList[this.CutList.Count - 1].EndTime.Ticks - this.CutList[this.CutList.Count - 1].StartTime.Ticks <= 2 * Timestamp.TICKS_PER.GOP_IN_SECONDS)
                {
                    this.Separator = this.CutList[this.CutList.Count - 1].Title;
                    this.CutList.RemoveAt(this.CutList.Count - 1);
                }
            }

            // Audio silence areas get the same merge and trim rules as the cut areas, except that
            // a removed last area does not set Separator.
            if (this.AudioSilenceList != null && this.AudioSilenceList.Count > 0)
            {
                //renew Playtime
                for (int i = this.AudioSilenceList.Count - 1; i > 0; i--)
                {
                    AudioSilence currSilenceArea = this.AudioSilenceList[i];
                    AudioSilence prevSilenceArea = this.AudioSilenceList[i - 1];

                    if (currSilenceArea.StartTime.Ticks < prevSilenceArea.EndTime.Ticks)
                    {
                        prevSilenceArea.PlayTimeTo = prevSilenceArea.PlayTimeFrom;

                        double timeDiff = (this.AudioSilenceList[i].StartTime.Ticks - this.AudioSilenceList[i - 1].EndTime.Ticks) / 10000.0;
                        currSilenceArea.PlayTimeFrom -= timeDiff;
                    }
                    if (currSilenceArea.EndTime.Ticks < prevSilenceArea.EndTime.Ticks)
                    {
                        prevSilenceArea.End = currSilenceArea.End;
                        prevSilenceArea.EndTime = currSilenceArea.EndTime;
                        prevSilenceArea.PlayTimeTo = currSilenceArea.PlayTimeTo;
                        this.AudioSilenceList.RemoveAt(i);
                        continue;
                    }
                    if (currSilenceArea.StartTime.Ticks == prevSilenceArea.StartTime.Ticks)
                    {
                        this.AudioSilenceList.RemoveAt(i - 1);
                    }
                }

                //skip last SilenceArea with zero length
                if (this.AudioSilenceList[this.AudioSilenceList.Count - 1].EndTime.Ticks - this.AudioSilenceList[this.AudioSilenceList.Count - 1].StartTime.Ticks <= 2 * Timestamp.TICKS_PER.GOP_IN_SECONDS)
                {
                    this.AudioSilenceList.RemoveAt(this.AudioSilenceList.Count - 1);
                }
            }

            if (this.CutList != null && this.CutList.Count > 0)
            {
                // Both lists are replaced by the results of OfCutList built from the cleaned cut
                // areas.
                this.FormatList = VideoFormatList.OfCutList(this.FormatList, this.CutList);
                this.ErrorList = ErrorList.OfCutList(this.ErrorList, this.CutList);
            }

            if (this.CutList != null && this.CutList.Count > 0)
            {
                // FirstPts is cloned because CalcToNettoTimes changes the Timestamp it receives.
                Timestamp chapterDiff = this.CalcToNettoTimes((Timestamp)this.FirstPts.Clone());
                if (this.FirstPts.Seconds == 0.0) // if chapterDiff is FirstPts, Timestamp is likely to negativ
                    chapterDiff = this.FirstPts;

                // Unchanged chapters stay as they are; from index 1 on, a moved chapter that lands
                // on chapterDiff or at or before the previous chapter is removed and i is stepped
                // back, so chapter 0 is never removed.
                for (int i = 0; i < this.ChapterList.Count; i++)
                {
                    Timestamp time = this.ChapterList[i].StartTime;
                    Timestamp newTime = this.CalcToNettoTimes((Timestamp)time.Clone());

                    Logger.DebugLog("chapter " + i.ToString().PadLeft(3) + " (in) : " + time.ToString());
                    Logger.DebugLog("chapter " + i.ToString().PadLeft(3) + " (out): " + newTime.ToString());

                    if (this.ChapterList[i].StartTime.Ticks != newTime.Ticks)
                    {
                        if (i > 0 && (newTime.Ticks == chapterDiff.Ticks || newTime.Ticks <= this.ChapterList[i - 1].StartTime.Ticks)) // if chapterDiff is FirstPts newTime is likely to equal chapterDiff
                        {
                            this.ChapterList.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            // The converted clone replaces the start, and the chapter title is
                            // copied from the original timestamp.
                            this.ChapterList[i].StartTime = newTime;
                            this.ChapterList[i].StartTime.Title = time.Title;
                        }
                    }
                }

                // Each quality change becomes a netto-time chapter unless one already exists at
                // that time; the count starts at 1 and advances only when a chapter is added,
                // giving titles such as "<segment title> 1" and "<segment title> 2".
                List<TimeSpan> tmpList = null;
                if (this.FormatList != null && this.FormatList.GetQualityChanges(out tmpList))
                {
                    string segmentTitle = Localizer.GetString("videoTracks.segmentTitle") + " ";
                    int segmentCount = 1;

                    for (int i = 0; i < tmpList.Count; i++)
                    {
                        Timestamp time = new Timestamp(tmpList[i].TotalSeconds);
                        Timestamp newTime = this.CalcToNettoTimes(time);

                        if (this.ChapterList.ContainsTime(newTime) == false)
                        {
                            this.ChapterList.AddSortedByTime(newTime, segmentTitle + segmentCount.ToString());
                            ++segmentCount;
                        }
                    }
                }

            }
        }
        #endregion

        #region public bool HasFormatChanges()
        /// <summary>
        /// Only the yes/no answer of GetQualityChanges is used and the list of change times is
        /// discarded.
        /// </summary>
        public bool HasFormatChanges()
        {
            if (this.FormatList != null)
            {
                List<TimeSpan> tmpList;
                return this.FormatList.GetQualityChanges(out tmpList);
            }
            return false;
        }
        #endregion

        #region public void CleanUpErrPoints()
        /// <summary>
        /// Runs only when both lists have entries; walking backwards lets RemoveAt run inside the
        /// loop, an error inside the StartClean to EndClean bounds of any cut (inclusive) is kept
        /// and moved to netto time in place, and every other error is removed.
        /// </summary>
        public void CleanUpErrPoints()
        {
            if (this.CutList != null && this.CutList.Count > 0 && this.ErrorList != null && this.ErrorList.Count > 0)
            {
                for (int i = this.ErrorList.Count - 1; i >= 0; i--)
                {
                    bool found = false;
                    foreach (CutArea currCutArea in this.CutList)
                    {
                        if (this.ErrorList[i].StartTime >= currCutArea.StartClean && this.ErrorList[i].StartTime <= currCutArea.EndClean)
                        {
                            found = true;
                            this.ErrorList[i].StartTime = this.CalcToNettoTimes(this.ErrorList[i].StartTime);
                            break;
                        }
                    }

                    if (!found)
                        this.ErrorList.RemoveAt(i);
                }
            }
        }
        #endregion

        #region public Timestamp CalcToBruttoTimes(Timestamp time)
        /// <summary>
        /// Maps a time on the cut-down timeline (netto) to the source timeline (brutto). Cut
        /// lengths are added up until the time falls inside the running total, and then its part
        /// in that cut is added to the cut's start. Example: cuts [10s,20s] and [30s,50s] give
        /// netto 15s → 30 + (15 - 10) = 35s. A time past every cut is offset by the last cut's
        /// StartClean. The passed Timestamp is changed and returned, and with no cuts it is
        /// returned as given.
        /// </summary>
        public Timestamp CalcToBruttoTimes(Timestamp time)
        {
            if (this.CutList != null && this.CutList.Count > 0)
            {
                // Ticks and Seconds are summed and shifted separately, so both fields of the
                // passed Timestamp stay in step.
                double tmpTicksCut = 0;
                double tmpSecCut = 0;
                for (int i = 0; i < this.CutList.Count; i++)
                {
                    tmpTicksCut += this.CutList[i].EndTime.Ticks - this.CutList[i].StartTime.Ticks;
                    tmpSecCut += this.CutList[i].EndTime.Seconds - this.CutList[i].StartTime.Seconds;

                    if (time.Ticks < tmpTicksCut)
                    {
                        time.Ticks += this.CutList[i].EndTime.Ticks - tmpTicksCut;
                        time.Seconds += this.CutList[i].EndTime.Seconds - tmpSecCut;
                        return time;
                    }
                }

                time.Ticks += this.CutList[this.CutList.Count - 1].StartClean.Ticks;
                time.Seconds += this.CutList[this.CutList.Count - 1].StartClean.Seconds;
                return time;
            }
            return time;
        }
        #endregion
        #region public Timestamp CalcToNettoTimes(Timestamp time)
        /// <summary>
        /// Subtracts the summed lengths of every cut area that ends at or before the given time and
        /// changes and returns the passed Timestamp; e.g. cuts [10s,20s] and [30s,50s] turn 35s
        /// into 35 - 10 = 25s, and 15s stays 15s because the first cut has not ended yet.
        /// </summary>
        public Timestamp CalcToNettoTimes(Timestamp time)
        {
            if (this.CutList != null && this.CutList.Count > 0)
            {
                double tmpTicksCut = 0;
                double tmpSecCut = 0;
                for (int i = 0; i < this.CutList.Count; i++)
                {
                    // The first cut area still running at this time stops the walk, so only the
                    // earlier areas' lengths are removed.
                    if (time.Ticks < this.CutList[i].EndTime.Ticks)
                    {
                        time.Ticks -= tmpTicksCut;
                        time.Seconds -= tmpSecCut;
                        return time;
                    }

                    tmpTicksCut += this.CutList[i].EndTime.Ticks - this.CutList[i].StartTime.Ticks;
                    tmpSecCut += this.CutList[i].EndTime.Seconds - this.CutList[i].StartTime.Seconds;
                }

                // A time after every cut loses the total length of all cut areas.
                time.Ticks -= tmpTicksCut;
                time.Seconds -= tmpSecCut;
                return time;
            }
            return time;
        }
        #endregion

        [XmlElement]
        public string Version
        {
            [DebuggerStepThrough]
            get
            {
                return this._version;
            }
            [DebuggerStepThrough]
            set
            {
                this._version = value;
            }
        }
        [XmlElement]
        public string Name
        {
            [DebuggerStepThrough]
            get
            {
                return this._name;
            }
            set
            {
                this._name = value;
            }
        }
        [XmlElement]
        public string ExternalDataSrc
        {
            [DebuggerStepThrough]
            get
            {
                return this._externalDataSrc;
            }
            [DebuggerStepThrough]
            set
            {
                this._externalDataSrc = value;
            }
        }
        [XmlElement]
        public string ExternalDataId
        {
            [DebuggerStepThrough]
            get
            {
                return this._externalDataId;
            }
            [DebuggerStepThrough]
            set
            {
                this._externalDataId = value;
            }
        }
        [XmlElement]
        public int ExternalDataEpisodeId
        {
            [DebuggerStepThrough]
            get
            {
                return this._externalDataEpisodeId;
            }
            [DebuggerStepThrough]
            set
            {
                this._externalDataEpisodeId = value;
            }
        }
        [XmlElement]
        public int ExternalDataSeasonId
        {
            [DebuggerStepThrough]
            get
            {
                return this._externalDataSeasonId;
            }
            [DebuggerStepThrough]
            set
            {
                this._externalDataSeasonId = value;
            }
        }
        [XmlElement]
        public string Title
        {
            [DebuggerStepThrough]
            get
            {
                return this._title;
            }
            [DebuggerStepThrough]
            set
            {
                this._title = value;
            }
        }
        [XmlElement]
        public string Description
        {
            [DebuggerStepThrough]
            get
            {
                return this._description;
            }
            [DebuggerStepThrough]
            set
            {
                this._description = value;
            }
        }
        [XmlElement]
        public PacketSize PacketSize
        {
            get
            {
                return this._packetSize;
            }
            set
            {
                this._packetSize = value;
            }
        }
        [XmlElement]
        public bool IsPartOfMutliVideo
        {
            get
            {
                return this._isPartOfMultiVideo;
            }
            set
            {
                this._isPartOfMultiVideo = value;
            }
        }
        [XmlElement]
        public bool HasSingleSpsPps { get; set; }
        [XmlIgnore]
        public bool UseFakeBdConstrains { get; set; }
        /// <summary>
        /// Only colons are replaced with underscores, and a name without a colon is returned
        /// unchanged.
        /// </summary>
        [XmlIgnore]
        public string ValidName
        {
            [DebuggerStepThrough]
            get
            {
                if (this._name == null)
                    return null;
                if (this._name.IndexOf(':') < 0)
                    return this._name;
                return this._name.Replace(':', '_');
            }
        }
        /// <summary>
        /// Every character Path.GetInvalidFileNameChars lists for the platform becomes an
        /// underscore, e.g. "a/b:c" becomes "a_b_c" on Windows.
        /// </summary>
        [XmlIgnore]
        public string ValidNameStrong
        {
            [DebuggerStepThrough]
            get
            {
                string retString = this._name;
                if (retString == null)
                    return null;
                char[] invalidPathChars = Path.GetInvalidFileNameChars(); 

                foreach (char ch in invalidPathChars) 
                    retString = retString.Replace(ch, '_'); 

                return retString;
            }
        }
        /// <summary>
        /// the analyse fills this from the index-file
        /// </summary>
        [XmlIgnore]
        public CamcorderInfo Camcorder { get; set; }
        /// <summary>
        /// the analyse fills this from the index-file
        /// </summary>
        [XmlIgnore]
        public List<long> CamcorderFileOffsets { get; set; }
        [XmlIgnore]
        public string FilePath
        {
            [DebuggerStepThrough]
            get
            {
                return this._filePath;
            }
            [DebuggerStepThrough]
            set
            {
                this._filePath = value;
            }
        }
        /// <summary>
        /// FileInfo.Name gives the last path segment, e.g. "clip.ts" from a full path to that file.
        /// </summary>
        [XmlIgnore]
        public string FileName
        {
            [DebuggerStepThrough]
            get
            {
                if (this._filePath == null)
                    return null;
                FileInfo fInfo = new FileInfo(this._filePath);
                return fInfo.Name;
            }
        }
        /// <summary>
        /// Returns the extension with its dot in upper case, e.g. ".TS" for "clip.ts", whether or
        /// not the file exists.
        /// </summary>
        [XmlIgnore]
        public string FileExtension
        {
            [DebuggerStepThrough]
            get
            {
                if (this._filePath == null)
                    return null;
                FileInfo info = new FileInfo(this._filePath);
                if (info.Exists)
                    return info.Extension.ToUpper();
                else
                    return Path.GetExtension(this._filePath).ToUpper();
            }
        }
        /// <summary>
        /// True only when both track lists exist, the audio list has no key, the other list has no
        /// teletext, subtitle or Bluray subtitle track, and there is no cut list; the size methods
        /// then fall back to Size or zero.
        /// </summary>
        [XmlIgnore]
        public bool IsRenamed
        {
            [DebuggerStepThrough]
            get
            {
                return (this.AudioTracks != null &&
                        this.AudioTracks.HasKey == false &&
                        this.OtherTracks != null &&
                        this.OtherTracks.HasTeletext == false &&
                        this.OtherTracks.HasSubtitles == false &&
                        this.OtherTracks.HasBdSubtitles == false &&
                        this.CutList == null);
            }
        }
        /// <summary>
        /// Serialized as strings in "Segment" elements; CalculateTargetFileSizeForAllFiles parses
        /// each one as an Int64 file position.
        /// </summary>
        [XmlArrayItem(Type = typeof(String), ElementName="Segment")]
        [XmlArray]
        public StringCollection FileSegments
        {
            [DebuggerStepThrough]
            get
            {
                return this._fileSegments;
            }
            [DebuggerStepThrough]
            set
            {
                this._fileSegments = value;
            }
        }
        /// <summary>
        /// Any non-empty value makes IsEnabled false.
        /// </summary>
        [XmlElement]
        public string TranscodedSourceFile { get; set; }
        [XmlElement]
        public bool Scanned
        {
            get
            {
                return this._scanned;
            }
            set
            {
                this._scanned = value;
            }
        }
        [XmlElement]
        public bool ScannedError
        {
            get
            {
                return this._scannedError;
            }
            set 
            {
                this._scannedError = value;
            }
        }
        [XmlElement]
        public bool ScannedAd
        {
            get
            {
                return this._scannedAd;
            }
            set
            {
                this._scannedAd = value;
            }
        }
        [XmlIgnore]
        public bool FiltergrapOpen
        {
            get
            {
                return this._filtergraphOpen;
            }
            set
            {
                this._filtergraphOpen = value;
            }
        }
        [XmlIgnore]
        public string OriginalFilePath
        {
            get
            {
                return this.FilePath;
            }
        }

        [XmlElement]
        public long PcrPID
        {
            [DebuggerStepThrough]
            get
            {
                return this._pcrPid;
            }
            [DebuggerStepThrough]
            set
            {
                this._pcrPid = value;
            }
        }
        [XmlElement]
        public long PmtPID
        {
            get
            {
                return this._pmtPID;
            }
            set
            {
                this._pmtPID = value;
            }
        }
        [XmlElement]
        public long PmtProgramNr
        {
            get
            {
                return this._pmtProgramNr;
            }
            set
            {
                this._pmtProgramNr = value;
            }
        }

        [XmlElement]
        public bool HasPAT
        {
            get
            {
                return this._hasPAT;
            }
            set
            {
                this._hasPAT = value;
            }
        }

        /// <summary>
        /// Byte length of the file at FilePath; 0 means it is not yet known, and UpdateFileSize
        /// fills it.
        /// </summary>
        [XmlElement]
        public long Size
        {
            [DebuggerStepThrough]
            get
            {
                return this._size;
            }
            [DebuggerStepThrough]
            set
            {
                this._size = value;
            }
        }
        [XmlElement]
        public long SizeIntern { get; set; }
        /// <summary>
        /// Serialized and copied by Clone; UpdateFileSize tests the cut list's own count, not this
        /// value.
        /// </summary>
        [XmlElement]
        public long ContainsMultipleVideoTracks { get; set; }
        [XmlElement]
        public long FirstSyncByte
        {
            [DebuggerStepThrough]
            get
            {
                return this._firstSyncByte;
            }
            [DebuggerStepThrough]
            set
            {
                this._firstSyncByte = value;
            }
        }
        [XmlElement]
        public Resolution Resolution
        {
            [DebuggerStepThrough]
            get
            {
                return this._resolution;
            }
            [DebuggerStepThrough]
            set
            {
                this._resolution = value;
            }
        }
        [XmlElement]
        public FramesPerSecond FPS
        {
            [DebuggerStepThrough]
            get
            {
                return this._fps;
            }
            [DebuggerStepThrough]
            set
            {
                this._fps = value;
            }
        }
        [XmlElement]
        public AspectRatio AR
        {
            [DebuggerStepThrough]
            get
            {
                return this._ar;
            }
            [DebuggerStepThrough]
            set
            {
                this._ar = value;
            }
        }
        [XmlElement]
        public float PreviewAR { get; set; }
        [XmlElement]
        public long KeyFrameInterval
        {
            [DebuggerStepThrough]
            get
            {
                return this._keyFrameInterval;
            }
            [DebuggerStepThrough]
            set
            {
                this._keyFrameInterval = value;
            }
        }
        [XmlElement]
        public bool OnlyGopPts
        {
            [DebuggerStepThrough]
            get
            {
                return this._onlyGopPts;
            }
            [DebuggerStepThrough]
            set 
            {
                this._onlyGopPts = value;
            }
        }

        [XmlElement]
        public double Duration
        {
            [DebuggerStepThrough]
            get
            {
                return this._duration;
            }
            set
            {
                this._duration = value;
            }
        }
        /// <summary>
        /// Frames of the recording: Duration (seconds) times the frame rate; 0 without a rate.
        /// </summary>
        [XmlIgnore]
        public long FrameCount
        {
            get
            {
                // (int)FPS is divided by 100, e.g. an FPS value of 2500 and a Duration of 60 s
                // give 60 × 2500 / 100 = 1500 frames.
                return ((int)this.FPS > 0) ? (long)(this._duration * (int)this.FPS / 100.0) : 0;
            }
        }
        /// <summary>
        /// Bit rate (bit/s) estimated from the size and the duration of the recording; 0 without a duration.
        /// </summary>
        public uint BitRateEstimated()
        {
            // Bytes × 8 over seconds, capped at uint.MaxValue, e.g. 450,000,000 bytes over 3600 s
            // gives 1,000,000 bit/s.
            return (this._duration > 0) ? (uint)Math.Min(uint.MaxValue, this._size * 8 / this._duration) : 0;
        }
        [XmlElement]
        public bool IsSourceMissing
        {
            get
            {
                return this._isSourceMissing;
            }
            set
            {
                this._isSourceMissing = value;
            }
        }
        /// <summary>
        /// Not serialized, unlike the cut, error and chapter lists, so a loaded track starts
        /// without silence areas.
        /// </summary>
        [XmlIgnore]
        public AudioSilenceList AudioSilenceList
        {
            [DebuggerStepThrough]
            get
            {
                return this._audioSilenceList;
            }
            [DebuggerStepThrough]
            set
            {
                this._audioSilenceList = value;
            }
        }
        [XmlArray]
        public CutList CutList
        {
            [DebuggerStepThrough]
            get
            {
                return this._cutList;
            }
            [DebuggerStepThrough]
            set
            {
                this._cutList = value;
            }
        }
        [XmlArray]
        public CutList CutByAudioSilenceList
        {
            [DebuggerStepThrough]
            get
            {
                return this._cutByAudioSilenceList;
            }
            [DebuggerStepThrough]
            set
            {
                this._cutByAudioSilenceList = value;
            }
        }
        [XmlArray]
        public ErrorList ErrorList
        {
            [DebuggerStepThrough]
            get
            {
                return this._errorList;
            }
            [DebuggerStepThrough]
            set
            {
                this._errorList = value;
            }
        }
        [XmlArray("FormatList")]
        public VideoFormatList FormatList
        {
            [DebuggerStepThrough]
            get
            {
                return this._formatList;
            }
            [DebuggerStepThrough]
            set
            {
                this._formatList = value;
            }
        }

        #region XmlArrayItem...
        /// <summary>
        /// XmlSerializer has to know each concrete subtype it writes into this array, so adding a
        /// new audio track class means listing it here as well.
        /// </summary>
        [XmlArrayItem(Type = typeof(MpegAudioTrack))]
        [XmlArrayItem(Type = typeof(AacAudioTrack))]
        [XmlArrayItem(Type = typeof(DtsAudioTrack))]
        [XmlArrayItem(Type = typeof(Ac3AudioTrack))]
        [XmlArrayItem(Type = typeof(EAc3AudioTrack))]
        [XmlArray]
        public AudioTrackList AudioTracks
        {
            [DebuggerStepThrough]
            get
            {
                return this._audioTracks;
            }
            [DebuggerStepThrough]
            set
            {
                this._audioTracks = value;
            }
        }
        /// <summary>
        /// The same applies to the subtitle, teletext and other track subtypes stored in
        /// OtherTracks.
        /// </summary>
        [XmlArrayItem(Type = typeof(SubtitleTrack))]
        [XmlArrayItem(Type = typeof(TeletextTrack))]
        [XmlArrayItem(Type = typeof(BdSubtitleTrack))]
        [XmlArrayItem(Type = typeof(OtherTrack))]
        [XmlArray]
        public OtherTrackList OtherTracks
        {
            [DebuggerStepThrough]
            get
            {
                return this._otherTracks;
            }
            [DebuggerStepThrough]
            set
            {
                this._otherTracks = value;
            }
        }
        #endregion

        [XmlArray]
        public ChapterList ChapterList
        {
            [DebuggerStepThrough]
            get
            {
                return this._chapterList;
            }
            [DebuggerStepThrough]
            set
            {
                this._chapterList = value;
            }
        }
        [XmlArray]
        public ChapterList CamcorderFileOffsetList
        {
            [DebuggerStepThrough]
            get
            {
                return this._camcorderFileOffsetList;
            }
            [DebuggerStepThrough]
            set
            {
                this._camcorderFileOffsetList = value;
            }
        }
        [XmlElement]
        public int AutoChapterInterval
        {
            [DebuggerStepThrough]
            get
            {
                return this._autoChapterInterval;
            }
            [DebuggerStepThrough]
            set
            {
                this._autoChapterInterval = value;
            }
        }
        [XmlElement]
        public int AutoChapterAmount
        {
            [DebuggerStepThrough]
            get
            {
                return this._autoChapterAmount;
            }
            [DebuggerStepThrough]
            set
            {
                this._autoChapterAmount = value;
            }
        }
        /// <summary>
        /// Both paths are built from FolderPath, so they change when Load or a caller resets the
        /// folder.
        /// </summary>
        [XmlIgnore]
        public string RecmlPath
        {
            get
            {
                return VideoTrack.GetAnalysisPath(this.FolderPath, VideoTrack.AnalysisFiles.Recml);
            }
        }
        [XmlIgnore]
        public string IdxmlPath
        {
            get
            {
                return VideoTrack.GetAnalysisPath(this.FolderPath, VideoTrack.AnalysisFiles.Idxml);
            }
        }
        /// <summary>
        /// Not serialized; SaveRecodingInfoInRecordingMetadata takes the music key from
        /// AudioTracks.Key, not from this property.
        /// </summary>
        [XmlIgnore]
        public string Key
        {
            get
            {
                return this._key;
            }
            set
            {
                this._key = value;
            }
        }

        /// <summary>
        /// Falls back to the type's default text when Name is null or empty; ToStringCompact
        /// returns the same result.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(this.Name))
                return base.ToString();
            return this.Name;
        }
        public string ToStringCompact()
        {
            if (string.IsNullOrEmpty(this.Name))
                return base.ToString();
            return this.Name;
        }
        [XmlIgnore]
        public byte[] PatData
        {
            get
            {
                return this._patData;
            }
            set
            {
                this._patData = value;
            }
        }
        [XmlIgnore]
        public byte[] PmtData
        {
            get
            {
                return this._pmtData;
            }
            set
            {
                this._pmtData = value;
            }
        }
        /// <summary>
        /// A new array is built on each read, PAT bytes first and PMT bytes after them, e.g. 188 +
        /// 188 bytes give 376 with the PMT starting at index 188; it is null unless both parts are
        /// set.
        /// </summary>
        [XmlIgnore]
        public byte[] PatPmtData
        {
            get
            {
                if (this.PatData == null || this.PmtData == null)
                    return null;

                byte[] patPmt = new byte[this.PatData.Length + this.PmtData.Length];
                this.PatData.CopyTo(patPmt, 0);
                this.PmtData.CopyTo(patPmt, this.PatData.Length);
                return patPmt;
            }
        }
        /// <summary>
        /// With PatPmtDataPlayer it is possible to fake Pat and PmtData with custom values.
        /// If it is null, PatPmtData will be used.
        /// </summary>
        [XmlIgnore]
        public byte[] PatPmtDataPlayer { get; set; }
        [XmlIgnore]
        public TimestampToPositionDictionary TimestampsToPositions
        {
            get
            {
                return this._timestampsToPositions;
            }
            set
            {
                this._timestampsToPositions = value;
            }
        }
        [XmlElement]
        public Timestamp FirstPts
        {
            [DebuggerStepThrough]
            get
            {
                return this._firstPts;
            }
            [DebuggerStepThrough]
            set
            {
                this._firstPts = value;
            }
        }
        [XmlElement]
        public Timestamp LastPts 
        {
            [DebuggerStepThrough]
            get
            {
                return this._lastPts;
            }
            [DebuggerStepThrough]
            set
            {
                this._lastPts = value;
            }
        }
        [XmlIgnore]
        public Timestamp LastPtsIndexer { get; set; }
        [XmlIgnore]
        public long LastPosIndexer { get; set; }
        [XmlElement]
        public Timestamp FirstPcr
        {
            [DebuggerStepThrough]
            get
            {
                return this._firstPcr;
            }
            [DebuggerStepThrough]
            set
            {
                this._firstPcr = value;
            }
        }
        [XmlElement]
        public Timestamp LastPcr
        {
            [DebuggerStepThrough]
            get
            {
                return this._lastPcr;
            }
            [DebuggerStepThrough]
            set
            {
                this._lastPcr = value;
            }
        }
        [XmlIgnore]
        public Dictionary<long, byte> PidPesStreamId
        {
            [DebuggerStepThrough]
            get
            {
                return this._pidPesStreamId;
            }
            [DebuggerStepThrough]
            set
            {
                this._pidPesStreamId = value;
            }
        }
        /// <summary>
        /// Clone throws a NullReferenceException when no preview image has been set.
        /// </summary>
        [XmlIgnore]
        public Image PreviewImage // each time returns a new Image, remember to DisposeImage when calling
        {
            get
            {
                return (Image)this._previewImage.Clone();
            }
            set
            {
                this._previewImage = value;
            }
        }
        /// <summary>
        /// Without an XmlIgnore attribute, this public property is serialized like the marked ones.
        /// </summary>
        public string FingerPrint
        {
            get
            {
                return this._fingerPrint;
            }
            set
            {
                this._fingerPrint = value;
            }
        }
        [XmlIgnore]
        public RecordingMetadata RecordingMetadata
        {
            get
            {
                return this._recordingMetadata;
            }
            set 
            {
                this._recordingMetadata = value;
            }
        }


        #region CompareTo
        /// <summary>
        /// Orders by FilePath with culture-sensitive string comparison; a null path on this track
        /// returns 0, and an argument that is not a VideoTrack throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            VideoTrack compareVt = (VideoTrack)obj;
            if (this._filePath == null) 
                return 0;
            return this._filePath.CompareTo(compareVt.FilePath);
        }
        #endregion
        #region CompareTo2
        /// <summary>
        /// Orders by Name and needs a non-null Name on this track.
        /// </summary>
        public int CompareTo2(object obj)
        {
            VideoTrack compareVt = (VideoTrack)obj;
            return this.Name.CompareTo(compareVt.Name);
        }
        #endregion


        [XmlIgnore]
        public bool ManualAnalysisProcessing { get; set; }
        [XmlIgnore]
        public bool TransferingFilePassedPreAnalysis { get; set; }
        /// <summary>
        /// Serialized and carried over by Clone.
        /// </summary>
        public bool MiFoundVideoTrack { get; set; }
        public bool ShowRadioContainsUnsupportedVideoInfo { get; set; }


        #region public void UpdateFormatList()
        /// <summary>
        /// Sorts by DurationSec from largest to smallest, so index 0 has the largest and the last
        /// entry the smallest. When the two differ by under 5s, the AR moves from the last entry to
        /// the first and the last entry's AR is set to AR_NA (not known).
        /// </summary>
        public void UpdateFormatList()
        {
            //look for last VideoFormatArea change
            if (this.FormatList != null && this.FormatList.Count > 1)
            {
                this.FormatList.Sort(delegate(VideoFormatArea f1, VideoFormatArea f2) { return f2.DurationSec.CompareTo(f1.DurationSec); });

                double totalDurationSec = this.FormatList[this.FormatList.Count - 1].DurationSec;
                double maxDurationSec = this.FormatList[0].DurationSec;

                if ((totalDurationSec - maxDurationSec) < 5)
                {
                    this.FormatList[0].AR = this.FormatList[this.FormatList.Count - 1].AR;
                    this.FormatList[this.FormatList.Count - 1].AR = AspectRatio.AR_NA;
                }
            }
        }
        #endregion
    }
}
