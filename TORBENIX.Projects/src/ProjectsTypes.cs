using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  /// <summary>
  /// Details of an exception for log lines.
  /// </summary>
  public static class FormatException
  {
    public static string GetDetailedReason(Exception ex)
    {
      List<string> reasons = new List<string>();
      for (Exception e = ex; e != null; e = e.InnerException)
        reasons.Add(e.GetType().Name + ": " + e.Message);
      return string.Join(" <- ", reasons);
    }
  }

  public static class Languages
  {
    /// <summary>
    /// The name of a language code ("deu", "de", ...); an unknown code is returned as it is.
    /// </summary>
    public static string LanguageCodeToNameLookup(string code)
    {
      if (string.IsNullOrEmpty(code))
        return code;
      LanguageDef def = LanguageManager.FindByCode(code) ?? LanguageManager.FindByShortName(code);
      return def == null ? code : def.Name;
    }
  }

  /// <summary>
  /// Texts of the project model, in English.
  /// </summary>
  public static class Localizer
  {
    private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
    {
      { "GEN_Clone", "Copy of" },
      { "RecordingMetadata_XmlSaved", "Recording metadata saved" },
      { "RecordingMetadata_XmlLoaded", "Recording metadata loaded" },
      { "videoTracks.progress.Transfering", "Transferring {0} %" },
      { "videoTracks.progress.Merging", "Merging {0} %" },
      { "videoTracks.progress.Converting", "Converting {0} %" },
      { "videoTracks.progress.Analysing", "Analysing {0} %" },
      { "videoTracks.progress.Scanning", "Scanning {0} %" },
      { "videoTracks.segmentTitle", "Segment" },
    };

    public static string GetString(string key)
    {
      string text;
      return Texts.TryGetValue(key, out text) ? text : key;
    }
  }

  /// <summary>
  /// Settings of the studio the model reads: data folders and time zone.
  /// </summary>
  public static partial class Settings
  {
    /// <summary>Root of the studio's data (projects, metadata, previews).</summary>
    public static string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TORBENIX");

    /// <summary>Hours added to UTC for local recording times.</summary>
    public static double TimeZone = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalHours;

    public static string PreviewsLocation
    {
      get { return Path.Combine(DataFolder, "Previews"); }
    }

    /// <summary>
    /// Path of the side car XML of a recording; the part of the fingerprint before '!' names it.
    /// </summary>
    public static string GetXmlPath(string fingerPrint)
    {
      string name = fingerPrint.Split('!')[0];
      foreach (char c in Path.GetInvalidFileNameChars())
        name = name.Replace(c, '_');
      return Path.Combine(DataFolder, "Metadata", name + ".xml");
    }
  }

  public enum SeriousErrorEnum
  {
    None,
    Warning,
    Error
  }

  /// <summary>
  /// Byte positions of the time stamps of a recording.
  /// </summary>
  public class TimestampToPositionDictionary : SortedDictionary<long, long>
  {
  }

  /// <summary>
  /// A video definition (HD, SD, 3D, ...) named by words in a recording's name.
  /// </summary>
  public class VideoDefinition
  {
    public string Name { get; private set; }
    public string[] Keywords { get; private set; }

    public VideoDefinition(string name, params string[] keywords)
    {
      Name = name;
      Keywords = keywords;
    }

    public static IEnumerable<VideoDefinition> ValidVideoDefinitions = new[]
    {
      new VideoDefinition("UHD", "UHD", "4K", "2160P"),
      new VideoDefinition("HD", "HD", "1080I", "1080P", "720P"),
      new VideoDefinition("SD", "SD", "576I", "480I"),
      new VideoDefinition("3D", "3D"),
    };

    /// <summary>True when one of the (upper-case) words is a keyword.</summary>
    public bool WasFound(string[] words)
    {
      return words.Any(w => Keywords.Contains(w));
    }

    public override string ToString()
    {
      return Name;
    }
  }

  /// <summary>
  /// Orders recordings by name, in natural order.
  /// </summary>
  public class RecordingCompararer : IComparer<VideoTrack>
  {
    private readonly NaturalSortComparer<string> _names = new NaturalSortComparer<string>();

    public int Compare(VideoTrack x, VideoTrack y)
    {
      return _names.Compare(x.GuiRecordingName ?? string.Empty, y.GuiRecordingName ?? string.Empty);
    }
  }

  /// <summary>
  /// Recordings of a project.
  /// </summary>
  public class VideoTrackList : List<VideoTrack>
  {
    public VideoTrackList()
    {
    }

    public VideoTrackList(IEnumerable<VideoTrack> tracks) : base(tracks)
    {
    }

    /// <summary>Swaps the track with the one above; returns the track now above.</summary>
    public VideoTrack MoveUp(int index)
    {
      VideoTrack item = this[index];
      this[index] = this[index - 1];
      this[index - 1] = item;
      return item;
    }

    /// <summary>Swaps the track with the one below; returns the track now at index.</summary>
    public VideoTrack MoveDown(int index)
    {
      VideoTrack item = this[index + 1];
      this[index + 1] = this[index];
      this[index] = item;
      return item;
    }

    /// <summary>Numbers the tracks by their place in the list.</summary>
    public void SetNewVideoIndices()
    {
      for (int i = 0; i < Count; i++)
        this[i].UiVideoIndex = i;
    }

    /// <summary>Keeps only the track at index (if there is one) selected.</summary>
    public void SelectIndex(int index)
    {
      if (index < 0 || index >= Count)
        return;
      VideoTrack track = this[index];
      Clear();
      Add(track);
    }

    public VideoTrackList Copy<T>() where T : VideoTrack
    {
      return new VideoTrackList(this);
    }

    public VideoTrack FirstTrack()
    {
      return this.FirstOrDefault(t => !t.UseAsAudioTrack);
    }

    /// <summary>Tracks that have an audio segment of the given rank (1 = first).</summary>
    public IEnumerable<VideoTrack> FilterAudioSegments(ushort rank)
    {
      return this.Where(t => t.AudioSegments != null && t.AudioSegments.Count >= rank);
    }

    /// <summary>The largest number of audio segments of one track.</summary>
    public ushort GroupMaxRank()
    {
      return (ushort)(Count == 0 ? 0 : this.Max(t => t.AudioSegments == null ? 0 : t.AudioSegments.Count));
    }

    /// <summary>The track of a file and its start position (seconds) in the list's running time.</summary>
    public VideoTrack GetTrackFromFile(string file, out double position)
    {
      position = 0.0;
      foreach (VideoTrack track in this)
      {
        if (string.Equals(track.FilePath, file, StringComparison.OrdinalIgnoreCase))
          return track;
        position += track.Duration;
      }
      position = 0.0;
      return null;
    }
  }

  /// <summary>
  /// Errors found in a recording.
  /// </summary>
  public class ErrorList : BaseAreaList<ErrorArea, ErrorList>
  {
    public ErrorList()
    {
    }

    public ErrorList(VideoTrack parent) : base(parent)
    {
    }

    /// <summary>Short text for the error counter of the GUI.</summary>
    public string GuiOutput
    {
      get { return Count == 0 ? string.Empty : Count.ToString(); }
    }
  }
}

namespace TORBENIX.Languages { }
namespace TORBENIX.Converter { }
namespace TORBENIX.Resources { }
namespace TORBENIX.Gui { }
namespace HsDevices { }
