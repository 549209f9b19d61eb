using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TORBENIX.Projects
{
  /// <summary>
  /// The other half of RecordingMetadata: recording information the studio keeps beside the EPG
  /// data (format, counters, time lists, database link, list filters).
  /// </summary>
  public partial class RecordingMetadata
  {
    /// <summary>A counted value (GOPs, sync bytes).</summary>
    public class Amount
    {
      public long Value { get; set; }
    }

    public class GopIntervalList : List<long>
    {
      public bool IsEmpty()
      {
        return Count == 0;
      }
    }

    /// <summary>Picture format of the recording.</summary>
    public class RecordingFormat
    {
      public Resolution Resolution { get; set; }
      public FramesPerSecond FramesPerSecond { get; set; }
      public AspectRatio AR { get; set; }
      public string Heights { get; set; }
      public string Widths { get; set; }
      public bool IsProgressive { get; set; }
    }

    /// <summary>Key of the teletext image of a recording.</summary>
    private static readonly string Mpg = "mpg";

    public RecordingMetadata()
    {
      _videoFormat.FPS = FramesPerSecond.FPS_NA;
      Format = new RecordingFormat { FramesPerSecond = FramesPerSecond.FPS_NA };
      GopIntervals = new GopIntervalList();
      GopAmount = new Amount();
      SyncAmount = new Amount();
      CutList = new List<TimeSpan>();
      ErrorList = new List<TimeSpan>();
      AudioSilenceList = new List<TimeSpan>();
      CutByAudioSilenceList = new List<TimeSpan>();
    }

    public string FingerPrint
    {
      get { return _fingerPrint; }
      set { _fingerPrint = value; }
    }

    public string MusicKey { get; set; }
    public RecordingFormat Format { get; set; }
    public GopIntervalList GopIntervals { get; set; }
    public Amount GopAmount { get; set; }
    public Amount SyncAmount { get; set; }

    /// <summary>Start times of the cuts, errors and silences of the recording.</summary>
    public List<TimeSpan> CutList { get; set; }
    public List<TimeSpan> ErrorList { get; set; }
    public List<TimeSpan> AudioSilenceList { get; set; }
    public List<TimeSpan> CutByAudioSilenceList { get; set; }

    /// <summary>Id of the recording in the database; null when it is not there.</summary>
    [XmlIgnore]
    public string InDb { get; set; }

    /// <summary>The recording's file.</summary>
    public string Path { get; set; }

    /// <summary>The files of the recording (database ids or paths).</summary>
    public string[] Paths { get; set; }

    public bool UseRecordingTime { get; set; }
    public bool IsInRecordinglist { get; set; }
    public bool IsSensorTriggered { get; set; }

    [XmlIgnore]
    public bool FilterInMenu { get; set; }
    [XmlIgnore]
    public bool FilterBlock { get; set; }
    [XmlIgnore]
    public bool FilterTooShort { get; set; }
    [XmlIgnore]
    public bool FilterURL { get; set; }

    /// <summary>Last write time of the recording's file.</summary>
    [XmlIgnore]
    public DateTime TimestampFile
    {
      get { return !string.IsNullOrEmpty(Path) && File.Exists(Path) ? File.GetLastWriteTimeUtc(Path) : DateTime.MinValue; }
    }

    /// <summary>True when the recording is shorter than minSeconds.</summary>
    public bool CheckIfShortRecording(int minSeconds)
    {
      return Duration < minSeconds;
    }

    /// <summary>True when the recording's address is longer than maxLength (0: no limit).</summary>
    public bool CheckIfBlockedURL(int maxLength)
    {
      return maxLength > 0 && !string.IsNullOrEmpty(Path) && Path.Length > maxLength;
    }

    /// <summary>
    /// True while the recording may still be used. The metadata holds no rights or expiry data,
    /// so no rule can be applied here.
    /// </summary>
    public bool CheckIfStillAllowed()
    {
      return true;
    }

    /// <summary>Size of the side car XML of the recording, 0 when there is none.</summary>
    public long RealFileSize()
    {
      if (string.IsNullOrEmpty(_fingerPrint))
        return 0L;
      FileInfo file = new FileInfo(Settings.GetXmlPath(_fingerPrint));
      return file.Exists ? file.Length : 0L;
    }

    /// <summary>Saves the side car XML under the recording's fingerprint.</summary>
    public void Save()
    {
      if (!string.IsNullOrEmpty(_fingerPrint))
        SaveXML(_fingerPrint);
    }

    internal void SetXmlVersion(string version)
    {
      _xmlVersion = version;
    }

    /// <summary>Age rating (FSK) of a DVB parental rating: 1..15 mean 4..18 years.</summary>
    private static int GetFsk(int eventRating)
    {
      return eventRating >= 1 && eventRating <= 15 ? eventRating + 3 : 0;
    }

    private void OnStartTimeChanged()
    {
      LastModificationDatetime = DateTime.Now;
    }
  }
}
