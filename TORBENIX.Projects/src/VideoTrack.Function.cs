using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  /// <summary>
  /// What the export and scan jobs of TORBENIX.Function read and set on a recording. Play times are in
  /// milliseconds: PlayTimeBegin/First/Last on the PTS clock of the file, PlayTimeOriginal* from its start.
  /// </summary>
  public partial class VideoTrack
  {
    public enum ScanResult
    {
      OK,
      MultipleReferences,
      UnspecifiedError
    }

    private string _includePath;
    private Dictionary<long, int> _byteOffsets;
    private List<long> _requestOffsetManually = new List<long>();

    /// <summary>
    /// The recording's file.
    /// </summary>
    [XmlIgnore]
    public string FilenameBase { get { return FilePath; } }

    /// <summary>
    /// The file the cutters read: the transcoded source when there is one, else the recording.
    /// </summary>
    [XmlIgnore]
    public string CutFilenameBase
    {
      get { return string.IsNullOrEmpty(TranscodedSourceFile) ? FilePath : TranscodedSourceFile; }
    }

    /// <summary>
    /// The BD piece of the recording (same name, .m2ts).
    /// </summary>
    [XmlIgnore]
    public string BdFilenamePiece { get { return Path.ChangeExtension(CutFilenameBase, ".m2ts"); } }

    /// <summary>
    /// Destination folder of an export; the recording's folder unless set.
    /// </summary>
    [XmlIgnore]
    public string IncludePath
    {
      get { return _includePath ?? Path.GetDirectoryName(FilePath); }
      set { _includePath = value; }
    }

    [XmlIgnore]
    public CutFile CutFile { get { return new CutFile(CutFilenameBase); } }

    /// <summary>
    /// Reference points of the recording: time (ms from its start) to packet number. Unless set, they
    /// are the starts of the cut areas, or the file start when there is no cut.
    /// </summary>
    [XmlIgnore]
    public Dictionary<long, int> ByteOffsets
    {
      get
      {
        if (_byteOffsets != null)
          return _byteOffsets;
        var offsets = new Dictionary<long, int>();
        if (!File.Exists(CutFilenameBase))
          return offsets;
        if (CutList == null || CutList.Count == 0)
          offsets[0] = 0;
        else
          foreach (CutArea area in CutList)
            offsets[area.StartTime == null ? 0 : area.StartTime.TotalMSeconds] = (int)(area.Start / PacketLength);
        return offsets;
      }
      set { _byteOffsets = value; }
    }

    /// <summary>
    /// PTS (ms) of the reference points, in the order of ByteOffsets.
    /// </summary>
    [XmlIgnore]
    public List<long> PtsList { get { return ByteOffsets.Keys.ToList(); } }

    /// <summary>
    /// Packet length of the recording's file: 192 for M2TS, else 188.
    /// </summary>
    [XmlIgnore]
    public int PacketLength
    {
      get { return ".m2ts".Equals(Path.GetExtension(CutFilenameBase), StringComparison.OrdinalIgnoreCase) ? 192 : 188; }
    }

    [XmlIgnore]
    public int TrackId { get { return PID; } }

    [XmlIgnore]
    public int VideoId { get { return PID; } }

    [XmlIgnore]
    public int AudioId { get { return AudioTracks != null && AudioTracks.Count > 0 ? AudioTracks[0].PID : 0; } }

    [XmlIgnore]
    public Dictionary<string, string> OutputDecoratedFilenames { get; set; }

    [XmlIgnore]
    public bool IsCamcorder { get { return Camcorder != null; } }

    [XmlIgnore]
    public bool IsPictureFile
    {
      get
      {
        string ext = (Path.GetExtension(FilePath ?? "") ?? "").ToLowerInvariant();
        return ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp";
      }
    }

    [XmlIgnore]
    public bool IsRadio { get { return FormatList != null && FormatList.Count > 0 && FormatList[0].IsRadio; } }

    /// <summary>
    /// The cut list of a camcorder recording joined over its clips (the clips' offsets placed after each other).
    /// </summary>
    public CutList GetJoinCutListForCamcorderCutDialog()
    {
      return GetJoinCutListForCamcorderCutDialog(CutFile, null);
    }

    public CutList GetJoinCutListForCamcorderCutDialog(CutFile file, object metadata)
    {
      CutList joined = new CutList();
      if (CutList != null)
        foreach (CutArea area in CutList)
          joined.Add((CutArea)area.Clone());
      return joined;
    }

    [XmlIgnore]
    public List<long> FileOffsets
    {
      get
      {
        if (CamcorderFileOffsets == null)
          CamcorderFileOffsets = new List<long>();
        return CamcorderFileOffsets;
      }
    }

    [XmlIgnore]
    public List<ErrorArea> ErrorAreaList { get; set; }

    [XmlIgnore]
    public ErrorHintList ErrorHints { get; set; }

    [XmlIgnore]
    public FormatScanHintList FormatScanHints { get; set; }

    [XmlIgnore]
    public ScanResult CamcorderScanStatus { get; set; }

    [XmlIgnore]
    public List<long> REQUEST_OFFSET_MANUALLY { get { return _requestOffsetManually; } }

    [XmlIgnore]
    public PpsAreaList PpsAreaList { get; set; }

    [XmlIgnore]
    public bool CheckAvSyncPtsOffsetOk { get; set; }

    [XmlIgnore]
    public long CorrectedCutFirst { get; set; }

    [XmlIgnore]
    public long CorrectedCutLast { get; set; }

    /// <summary>
    /// A reader over the recording's packets that notes continuity errors in ErrorHints as it reads.
    /// </summary>
    public RecordingReader CreateReader()
    {
      return new RecordingReader(CutFilenameBase, PacketLength);
    }

    private long PtsMs(Timestamp ts) { return ts == null ? 0 : ts.TotalMSeconds; }

    [XmlIgnore]
    public long PlayTimeBegin { get { return PtsMs(FirstPts); } }

    [XmlIgnore]
    public long PlayTimeFirst
    {
      get { return CutList != null && CutList.Count > 0 ? PlayTimeBegin + PtsMs(CutList[0].StartTime) : PlayTimeBegin; }
    }

    [XmlIgnore]
    public long PlayTimeLast
    {
      get { return CutList != null && CutList.Count > 0 ? PlayTimeBegin + PtsMs(CutList[CutList.Count - 1].EndTime) : PtsMs(LastPts); }
    }

    [XmlIgnore]
    public long PlayTimeOriginalFirst { get { return 0; } }

    [XmlIgnore]
    public long PlayTimeOriginalLast { get { return PtsMs(LastPts) - PlayTimeBegin; } }

    /// <summary>
    /// Play time of the recording in ms.
    /// </summary>
    [XmlIgnore]
    public double PlayTime { get { return PtsMs(LastPts) - PlayTimeBegin; } }

    /// <summary>
    /// The position (ms from the start) at which Format reads the video format.
    /// </summary>
    [XmlIgnore]
    public double TimePosition { get; set; }

    private string _formatLines, _formatFile;
    private long _formatTime = -1;
    private VideoScanFormat _format;

    /// <summary>
    /// Why Format is null, as log lines.
    /// </summary>
    [XmlIgnore]
    public string FormatLines { get { return _formatLines; } }

    /// <summary>
    /// The video format (MPEG-2 sequence header) at TimePosition, null when none is found there.
    /// </summary>
    [XmlIgnore]
    public VideoScanFormat Format
    {
      get
      {
        long time = PlayTimeBegin + (long)TimePosition;
        if (_formatTime != time || _formatFile != CutFilenameBase)
        {
          string why;
          _format = VideoScanFormat.Read(CutFilenameBase, PacketLength, PID, time, out why);
          _formatLines = why;
          _formatTime = time;
          _formatFile = CutFilenameBase;
        }
        return _format;
      }
    }

    /// <summary>
    /// The time codes a format scan looks at: one a second over the play time.
    /// </summary>
    public TimeCodeList GetTimeCodeList()
    {
      TimeCodeList list = new TimeCodeList();
      for (long t = 0; t < PlayTime; t += 1000)
        list.Add(new TimeCode(t));
      return list;
    }
  }

  public partial class Track
  {
    public bool IsVideo()
    {
      return TrackType == TrackType.H264Video || TrackType == TrackType.MpegVideo || TrackType == TrackType.H265Video;
    }
  }

  public partial class ErrorArea
  {
    [XmlIgnore]
    public string comment { get; set; }

    [XmlIgnore]
    public Color Color { get; set; }
  }

  /// <summary>
  /// A named colour of an area, as the time line draws it.
  /// </summary>
  public class Color
  {
    public string Name { get; private set; }

    public static Color FromName(string name)
    {
      return new Color { Name = name };
    }
  }

  /// <summary>
  /// The file a cut is made from.
  /// </summary>
  public class CutFile
  {
    public string FileName { get; private set; }

    public CutFile(string fileName)
    {
      FileName = fileName;
    }

    /// <summary>
    /// File system of the drive that holds the file (e.g. NTFS, FAT32, ext3); empty when unknown.
    /// </summary>
    public string FileSystemType()
    {
      try
      {
        string full = Path.GetFullPath(FileName);
        DriveInfo best = null;
        foreach (DriveInfo d in DriveInfo.GetDrives())
          if (full.StartsWith(d.Name) && (best == null || d.Name.Length > best.Name.Length))
            best = d;
        return best == null ? "" : best.DriveFormat;
      }
      catch (Exception)
      {
        return "";
      }
    }
  }

  /// <summary>
  /// PTS areas before the first picture of a BD cut (start, end in ms).
  /// </summary>
  public class PpsAreaList : List<KeyValuePair<long, long>>
  {
  }
}
