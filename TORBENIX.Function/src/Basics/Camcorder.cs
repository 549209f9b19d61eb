using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TORBENIX.Projects;
using TORBENIX.TS;

namespace TORBENIX.Basics
{
  /// <summary>
  /// A camcorder recording made of clips (the slides), kept as one file to cut.
  /// </summary>
  public class FileWithSlides : CutFile
  {
    public FileWithSlides(string fileName, IEnumerable<string> slides) : base(fileName)
    {
      Slides = slides.ToList();
    }

    public List<string> Slides { get; private set; }

    /// <summary>
    /// The clips as video tracks, keyed by their byte offset in the joined recording.
    /// </summary>
    public IEnumerable<KeyValuePair<long, Track>> GetVideoTracks(PlayTimeSearchSettings settings)
    {
      long offset = 0;
      foreach (string slide in Slides)
      {
        var track = new VideoTrack { FilePath = slide, TrackType = TrackType.MpegVideo };
        if (settings.Track != null && settings.Track.CutList != null)
          track.CutList = settings.Track.CutList;
        yield return new KeyValuePair<long, Track>(offset, track);
        offset += File.Exists(slide) ? new FileInfo(slide).Length : 0;
      }
    }
  }

  /// <summary>
  /// Progress dots shown while the play time of clips is searched.
  /// </summary>
  public class PunktMessage
  {
    public string Text { get; set; }
  }

  public class PlayTimeSearchSettings
  {
    public PlayTimeSearchSettings(VideoTrack track, PunktMessage message, DeviceHandling handling)
    {
      Track = track;
      Message = message;
      Handling = handling;
    }

    public VideoTrack Track { get; private set; }
    public PunktMessage Message { get; private set; }
    public DeviceHandling Handling { get; private set; }
    public bool ErrorCheck { get; set; }
    public int FastBoost { get; set; }
  }

  /// <summary>
  /// Merging of camcorder clips: the cut areas found per clip, and the joined file with the clips' offsets.
  /// </summary>
  public static class Camcorder
  {
    public class Metadata
    {
      public string FileName;
      public List<CutList> CutLists = new List<CutList>();
      public List<KeyValuePair<long, long>> ConflictingPtsAreas = new List<KeyValuePair<long, long>>();
      public string MergedFile;
      public List<long> FileOffsets = new List<long>();
    }

    private static readonly Dictionary<string, Metadata> _metadata = new Dictionary<string, Metadata>();

    private static Metadata Get(string fileName)
    {
      lock (_metadata)
      {
        Metadata data;
        if (!_metadata.TryGetValue(fileName, out data))
          _metadata[fileName] = data = new Metadata { FileName = fileName };
        return data;
      }
    }

    /// <summary>
    /// The metadata of a recording, its cut areas from the given area on.
    /// </summary>
    public static Metadata FillCutAreaList(string fileName, int firstArea)
    {
      Metadata data = Get(fileName);
      if (firstArea > 0 && firstArea < data.CutLists.Count)
        data.CutLists = data.CutLists.Skip(firstArea).ToList();
      return data;
    }

    /// <summary>
    /// Notes areas where the clips' cut areas overlap (their PTS would conflict).
    /// </summary>
    public static void MergeExtractedPtsAreaToCutARea(Metadata data)
    {
      data.ConflictingPtsAreas.Clear();
      var areas = data.CutLists.SelectMany(l => l.Cast<CutArea>()).OrderBy(a => a.Start).ToList();
      for (int i = 1; i < areas.Count; i++)
        if (areas[i].Start < areas[i - 1].End)
          data.ConflictingPtsAreas.Add(new KeyValuePair<long, long>(areas[i].Start, areas[i - 1].End));
    }

    public static void RegisterMetadataForAutoCut(string fileName, CutList cutList)
    {
      Get(fileName).CutLists.Add(cutList);
    }

    /// <summary>
    /// Joins the registered clips' kept ranges of the recording into one file beside it (_merged.ts) and
    /// notes each clip's offset in it. False when nothing is registered.
    /// </summary>
    public static bool ExtractCutAreaFromEachTrack(string fileName, int firstArea)
    {
      Metadata data = Get(fileName);
      if (data.CutLists.Count == 0 || !File.Exists(fileName))
        return false;
      string merged = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + "_merged.ts");
      data.FileOffsets.Clear();
      using (FileStream src = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      using (FileStream dst = new FileStream(merged, FileMode.Create))
      {
        foreach (CutArea area in data.CutLists.SelectMany(l => l.Cast<CutArea>()).OrderBy(a => a.Start))
        {
          data.FileOffsets.Add(dst.Position);
          src.Position = area.Start;
          byte[] buffer = new byte[Math.Max(0, Math.Min(area.End, src.Length) - area.Start)];
          int n = src.Read(buffer, 0, buffer.Length);
          dst.Write(buffer, 0, n);
        }
      }
      data.MergedFile = merged;
      return true;
    }

    public static void ResetMetadataForAutoCut(string fileName)
    {
      Get(fileName).CutLists.Clear();
    }

    public static bool TryGetMetadata(string fileName, out string mergedFile, out List<long> fileOffsets)
    {
      Metadata data = Get(fileName);
      mergedFile = data.MergedFile;
      fileOffsets = data.FileOffsets;
      return mergedFile != null;
    }
  }

  /// <summary>
  /// The TS reader's event log (TSR): the events the reader reports now and those in the TSR data file.
  /// </summary>
  public class BinaryReaderEvent
  {
    public static event Func<string, string> NewEntryFound;

    public BinaryReaderEvent()
    {
      BinaryReaderEventLogger.ReportEvent = Raise;
    }

    private static string Raise(string text)
    {
      Func<string, string> handler = NewEntryFound;
      return handler != null ? handler(text) : "";
    }

    /// <summary>
    /// Reads the TSR data file on a background thread and raises an entry per line; follow keeps
    /// reading what is added to it later.
    /// </summary>
    public void ReadLogBackground(bool follow)
    {
      Thread reader = new Thread(() =>
      {
        using (var stream = new FileStream(Settings.TsrDataFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        using (var lines = new StreamReader(stream))
        {
          while (true)
          {
            string line = lines.ReadLine();
            if (line != null)
              Raise(line);
            else if (follow)
              Thread.Sleep(200);
            else
              break;
          }
        }
      });
      reader.IsBackground = true;
      reader.Start();
    }
  }
}
