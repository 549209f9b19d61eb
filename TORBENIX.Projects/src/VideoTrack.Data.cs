using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  /// <summary>
  /// The other half of VideoTrack: how a recording is made from its file or folder, where its
  /// data lives, its saved state, and the state the project and the GUI keep of it.
  /// </summary>
  public partial class VideoTrack
  {
    /// <summary>The analysis files of a recording.</summary>
    public enum AnalysisFiles
    {
      Recml,
      Idxml
    }

    /// <summary>The tracks a merge job has used so far, and the files it wrote.</summary>
    public class MergeJobProtocol
    {
      public MergeJobProtocol()
      {
        MergedTracks = new List<VideoTrack>();
        ResultFiles = new List<string>();
      }

      public List<VideoTrack> MergedTracks { get; private set; }
      public List<string> ResultFiles { get; private set; }
    }

    /// <summary>The program's EPG data of a recording.</summary>
    public class EventInformation
    {
      public string Title { get; set; }
      public string Description { get; set; }
      public string Genre { get; set; }
      /// <summary>DVB parental rating (age - 3).</summary>
      public int EventRating { get; set; }
      public DateTime EventStart { get; set; }
      public DateTime EventEnd { get; set; }
    }

    /// <summary>Who sent the recording.</summary>
    public class StreamDescriptionInfo
    {
      public string Organisation { get; set; }
      public string Channelname { get; set; }
    }

    /// <summary>Picture format of the recording as the metadata stores it.</summary>
    public class VideoFormatInfo
    {
      public int X { get; set; }
      public int Y { get; set; }
      public FramesPerSecond FPS { get; set; }
      public AspectRatio AR { get; set; }
    }

    /// <summary>Base name of the recording file and of the data files inside a recording folder.</summary>
    public static string BaseTs = "recording";

    /// <summary>Folder with the analysis data, inside a recording folder.</summary>
    public const string InfoFolderName = ProjectManager.InfoFileName;

    /// <summary>Time of the last log line shown in the GUI.</summary>
    public static string LogLastTime;

    private static readonly string[] RecordingExtensions = { ".ts", ".m2ts", ".mts", ".mpg", ".mpeg", ".mp4", ".mov", ".mkv", ".avi", ".vob", ".ac3", ".aac", ".m4a" };

    private string _filePath;
    private string _folderPath;
    private VideoTrackList _audioSegments = new VideoTrackList();
    private NeutralAreaList _neutralAreas = new NeutralAreaList();
    private int _uiVideoIndex = -1;
    private int _uiAudioIndex = -1;

    /// <summary>
    /// A recording from a file, or from a recording folder (a folder with its TS and an info
    /// folder). The state saved with Save() is read back when there is one.
    /// </summary>
    public VideoTrack(string path) : this()
    {
      if (Directory.Exists(path))
      {
        string folder = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        FolderPath = folder;
        Name = Path.GetFileName(folder);
        _filePath = Directory.GetFiles(folder).OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
          .FirstOrDefault(f => RecordingExtensions.Contains(Path.GetExtension(f).ToLower()))
          ?? Path.Combine(folder, BaseTs + ".ts");
      }
      else
      {
        _filePath = path;
        Name = Path.GetFileNameWithoutExtension(path);
        FolderPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileName(path) + "." + InfoFolderName);
      }
      InitLists();
      string stateFile = Path.Combine(FolderPath, BaseTs + ".xml");
      if (File.Exists(stateFile))
      {
        try
        {
          CopySavedState(FromFile(stateFile));
        }
        catch (Exception e)
        {
          Logger.ErrorLog(e);
        }
      }
      DateTime = File.Exists(_filePath) ? File.GetCreationTime(_filePath) : DateTime.Now;
      UpdateFileSize();
      Ready = !IsSourceMissing;
    }

    private void InitLists()
    {
      if (PacketSize == 0) PacketSize = PacketSize.TS;
      if (FPS == 0) FPS = FramesPerSecond.FPS_NA;
      if (AudioTracks == null) AudioTracks = new AudioTrackList();
      if (OtherTracks == null) OtherTracks = new OtherTrackList();
      if (CutList == null) CutList = new CutList();
      if (CutByAudioSilenceList == null) CutByAudioSilenceList = new CutList();
      if (ErrorList == null) ErrorList = new ErrorList();
      if (FormatList == null) FormatList = new VideoFormatList();
      if (ChapterList == null) ChapterList = new ChapterList();
      if (CamcorderFileOffsetList == null) CamcorderFileOffsetList = new ChapterList();
      if (AudioSilenceList == null) AudioSilenceList = new AudioSilenceList();
      if (FileSegments == null) FileSegments = new StringCollection();
      CutList._parentVideoTrack = this;
      ErrorList._parentVideoTrack = this;
      FormatList._parentVideoTrack = this;
      // Areas read from a file were timed (by Add) before their recording was known.
      foreach (BaseArea area in CutList.Concat<BaseArea>(CutByAudioSilenceList).Concat(ErrorList).Concat(FormatList))
      {
        area.StartTime = Timestamp.Parse(area.Start, this);
        area.EndTime = Timestamp.Parse(area.End, this);
      }
    }

    /// <summary>Takes over what a saved track holds (its serialized members).</summary>
    private void CopySavedState(VideoTrack saved)
    {
      foreach (PropertyInfo property in typeof(VideoTrack).GetProperties(BindingFlags.Public | BindingFlags.Instance))
      {
        if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 &&
            !property.IsDefined(typeof(XmlIgnoreAttribute), true) && property.GetSetMethod() != null)
          property.SetValue(this, property.GetValue(saved, null), null);
      }
      foreach (FieldInfo field in typeof(VideoTrack).GetFields(BindingFlags.Public | BindingFlags.Instance))
        field.SetValue(this, field.GetValue(saved));
    }

    #region files

    public static VideoTrack Initialize()
    {
      VideoTrack track = new VideoTrack();
      track.InitLists();
      return track;
    }

    public static VideoTrack FromFile(string fileName)
    {
      VideoTrack track = new Basics.Serialization.XmlSerializer<VideoTrack>().Load(fileName);
      track.InitLists();
      return track;
    }

    public static VideoTrack FromJsonFile(string fileName)
    {
      VideoTrack track = Helper.ReadObject<VideoTrack>(fileName);
      track.InitLists();
      return track;
    }

    /// <summary>Writes the track as XML, or as JSON for a .json name.</summary>
    public void ToFile(string fileName)
    {
      TimestampSaved = DateTime.UtcNow.Ticks;
      if (fileName.EndsWith(".json", StringComparison.InvariantCultureIgnoreCase))
        Helper.WriteObject(this, fileName);
      else
        new Basics.Serialization.XmlSerializer<VideoTrack>().Save(fileName, this);
    }

    public static string GetAnalysisPath(string folderPath, AnalysisFiles kind)
    {
      return Path.Combine(folderPath ?? string.Empty, BaseTs + (kind == AnalysisFiles.Recml ? ".recml" : ".idxml"));
    }

    /// <summary>Bytes the recording takes on disk (its file, or its whole folder).</summary>
    public long RealFileSize()
    {
      if (File.Exists(_filePath))
        return new FileInfo(_filePath).Length;
      if (Directory.Exists(FolderPath))
        return new DirectoryInfo(FolderPath).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
      return 0L;
    }

    #endregion

    #region state

    [XmlIgnore]
    public string FolderPath
    {
      get { return _folderPath; }
      set { _folderPath = value; }
    }

    [XmlIgnore]
    public string FolderPathTumb
    {
      get { return Path.Combine(FolderPath ?? string.Empty, "thumbs"); }
    }

    [XmlIgnore]
    public string GuiRecordingName
    {
      get { return Name; }
    }

    [XmlIgnore]
    public string GuiRecordingPath
    {
      get { return _filePath; }
    }

    [XmlIgnore]
    public string GuiPathAndRecordingName
    {
      get { return _filePath == null ? Name : Path.Combine(Path.GetDirectoryName(_filePath), Name ?? string.Empty); }
    }

    /// <summary>Bytes of the recording's file.</summary>
    [XmlIgnore]
    public long FileSize
    {
      get { return Size; }
    }

    /// <summary>The recording can be used (its file is there).</summary>
    [XmlIgnore]
    public bool Ready { get; set; }

    [XmlIgnore]
    public VideoTrackList AudioSegments
    {
      get { return _audioSegments; }
      set { _audioSegments = value; }
    }

    [XmlIgnore]
    public bool UseAsAudioTrack { get; set; }

    [XmlIgnore]
    public bool AnotherTrack { get; set; }

    [XmlIgnore]
    public int UiVideoIndex
    {
      get { return _uiVideoIndex; }
      set { _uiVideoIndex = value; }
    }

    [XmlIgnore]
    public int UiAudioIndex
    {
      get { return _uiAudioIndex; }
      set { _uiAudioIndex = value; }
    }

    /// <summary>Areas left out of the recording (advertising, silence, ...).</summary>
    [XmlArray]
    public NeutralAreaList NeutralAreas
    {
      get { return _neutralAreas; }
      set { _neutralAreas = value; }
    }

    /// <summary>Title of the last cut dropped as empty.</summary>
    [XmlElement]
    public string Separator { get; set; }

    [XmlElement]
    public DateTime DateTime { get; set; }

    [XmlElement]
    public long TimestampSaved { get; set; }

    [XmlIgnore]
    public TimeSpan RecTimeStart { get; set; } = TimeSpan.MinValue;

    [XmlIgnore]
    public TimeSpan RecTimeEnd { get; set; } = TimeSpan.MinValue;

    [XmlIgnore]
    public EventInformation EventInfo { get; set; } = new EventInformation();

    [XmlIgnore]
    public StreamDescriptionInfo StreamDescription { get; set; } = new StreamDescriptionInfo();

    [XmlIgnore]
    public VideoFormatInfo VideoFormat
    {
      get { return new VideoFormatInfo { X = Resolution.X, Y = Resolution.Y, FPS = FPS, AR = AR }; }
    }

    [XmlElement]
    public long GopAmount { get; set; }

    [XmlElement]
    public long SyncAmount { get; set; }

    [XmlElement]
    public long FirstExtractorStartTimestamp { get; set; }

    [XmlElement]
    public long LastExtractorEndTimestamp { get; set; }

    [XmlElement]
    public bool HasRoughCutArea { get; set; }

    [XmlElement]
    public long RoughCutStart { get; set; }

    [XmlElement]
    public long RoughCutEnd { get; set; }

    [XmlElement]
    public bool Is3DRecording { get; set; }

    #endregion

    #region methods

    public static void AddWarning(string file)
    {
      LogLastTime = DateTime.Now.ToString("HH:mm:ss");
      Message.AddWarning("VideoTrack", "Source file missing: " + file);
    }

    /// <summary>The GUI has to show the track anew.</summary>
    public void SetUIDirty()
    {
      RequiresGuiRebuild = true;
      UndoController.Dirty = true;
    }

    /// <summary>
    /// Attaches the recording's metadata: its side car XML when there is one, with the database
    /// ids of the recording's files (null: none).
    /// </summary>
    public void AddRecordingMetadata(string[] paths)
    {
      RecordingMetadata metadata = string.IsNullOrEmpty(FingerPrint) ? null : RecordingMetadata.ReadXML(FingerPrint);
      if (metadata == null)
        metadata = new RecordingMetadata { FingerPrint = FingerPrint };
      metadata.Path = FilePath;
      if (paths != null && paths.Length > 0)
      {
        metadata.Paths = paths;
        metadata.InDb = paths[0];
      }
      RecordingMetadata = metadata;
    }

    /// <summary>Start and end time of day of the recording (EPG times, else the file's times).</summary>
    public void GetTrackRecTimes()
    {
      if (EventInfo != null && EventInfo.EventStart != DateTime.MinValue)
      {
        RecTimeStart = EventInfo.EventStart.TimeOfDay;
        RecTimeEnd = EventInfo.EventEnd.TimeOfDay;
        return;
      }
      DateTime start = File.Exists(_filePath) ? File.GetCreationTime(_filePath) : DateTime;
      RecTimeStart = start.TimeOfDay;
      RecTimeEnd = start.AddSeconds(Duration).TimeOfDay;
    }

    /// <summary>A copy for another project: Clone() plus the state of the track in its project.</summary>
    public object Clone2()
    {
      VideoTrack copy = (VideoTrack)Clone();
      copy.FolderPath = FolderPath;
      copy.Ready = Ready;
      copy.UseAsAudioTrack = UseAsAudioTrack;
      copy.AnotherTrack = AnotherTrack;
      copy.UiVideoIndex = UiVideoIndex;
      copy.UiAudioIndex = UiAudioIndex;
      copy.RecTimeStart = RecTimeStart;
      copy.RecTimeEnd = RecTimeEnd;
      copy.RecordingMetadata = RecordingMetadata;
      copy.NeutralAreas = NeutralAreas;
      copy.DateTime = DateTime;
      copy.TimestampSaved = TimestampSaved;
      copy.EventInfo = EventInfo;
      copy.StreamDescription = StreamDescription;
      copy.AudioSegments = new VideoTrackList(AudioSegments.Select(a => (VideoTrack)a.Clone2()));
      return copy;
    }

    /// <summary>The picture format when none was found: the track's own values, else PAL 16:9.</summary>
    public VideoFormatArea GuessVideoFormat()
    {
      VideoFormatArea area = new VideoFormatArea
      {
        Resolution = Resolution.IsNull() ? new Resolution(720, 576) { IsInterlaced = true } : Resolution,
        FPS = FPS == FramesPerSecond.FPS_NA || FPS == 0 ? FramesPerSecond.FPS_25 : FPS,
        AR = AR == AspectRatio.AR_NA ? AspectRatio.AR_16_9 : AR,
        StartTime = new Timestamp(0),
        EndTime = new Timestamp(Duration)
      };
      return area;
    }

    /// <summary>
    /// A recording whose segments are separate files (camcorder clips) becomes one track per
    /// file; null when there is nothing to split.
    /// </summary>
    public VideoTrackList SplitInTracks()
    {
      if (FileSegments == null || FileSegments.Count < 2)
        return null;
      List<string> files = FileSegments.Cast<string>().Where(File.Exists).ToList();
      if (files.Count < 2)
        return null;
      return new VideoTrackList(files.Select(f => new VideoTrack(f)));
    }

    /// <summary>
    /// Joins this track and the following tracks of the list with the same file type into one
    /// file, "&lt;name&gt;_merged&lt;ext&gt;" beside this track's file. Tracks the job already used
    /// give null. A result smaller than minFileSize bytes is dropped.
    /// </summary>
    public VideoTrack MergeWithOtherTrack(VideoTrackList tracks, MergeJobProtocol protocol, ref int elapsedMilliseconds,
      ref long sourceDuration, ref int resultCount, ref long minFileSize)
    {
      if (protocol.MergedTracks.Contains(this) || !File.Exists(_filePath))
        return null;
      Stopwatch stopwatch = Stopwatch.StartNew();
      string extension = Path.GetExtension(_filePath).ToLower();
      int index = tracks.IndexOf(this);
      List<VideoTrack> parts = tracks.Skip(Math.Max(0, index))
        .Where(t => !protocol.MergedTracks.Contains(t) && t.FilePath != null && File.Exists(t.FilePath) && Path.GetExtension(t.FilePath).ToLower() == extension)
        .ToList();
      if (!parts.Contains(this))
        parts.Insert(0, this);
      string target = Path.Combine(Path.GetDirectoryName(_filePath), Name + "_merged" + Path.GetExtension(_filePath));
      using (FileStream output = new FileStream(target, FileMode.Create, FileAccess.Write))
      {
        foreach (VideoTrack part in parts)
        {
          using (FileStream input = File.OpenRead(part.FilePath))
            input.CopyTo(output);
          protocol.MergedTracks.Add(part);
          sourceDuration += (long)part.Duration;
        }
      }
      elapsedMilliseconds += (int)stopwatch.ElapsedMilliseconds;
      if (new FileInfo(target).Length < minFileSize)
      {
        File.Delete(target);
        return null;
      }
      protocol.ResultFiles.Add(target);
      resultCount++;
      VideoTrack merged = new VideoTrack(target);
      merged.Duration = parts.Sum(p => p.Duration);
      return merged;
    }

    #endregion
  }
}
