using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Projects;
using TORBENIX.TS;

namespace TORBENIX.Conversion
{
  /// <summary>
  /// An error of the cutting engine; Source names the part that failed.
  /// </summary>
  public class CoCutException : Exception
  {
    public CoCutException(string source, string message) : base(message)
    {
      Source = source;
    }
  }

  /// <summary>
  /// Debug switches of the cutters.
  /// </summary>
  public static class DbgSet
  {
    /// <summary>
    /// Keep the source's packet format (an M2TS source is copied with its own arrival stamps).
    /// </summary>
    public static bool ExportFormatOrig;
  }

  /// <summary>
  /// Bit rates of a recording, from the PES payload bytes of its video and audio streams over its play time.
  /// </summary>
  public class MultiplexorData
  {
    public int VideoBitrate { get; private set; }
    public int AudioBitrate { get; private set; }
    public long PlayTimeMs { get; private set; }

    public MultiplexorData(string fileName, out int audioBitrate, out int videoBitrate)
    {
      var kind = new Dictionary<int, bool>(); // pid -> video
      long videoBytes = 0, audioBytes = 0, firstPts = -1, lastPts = -1;
      foreach (TsPacket p in TsPacket.Read(fileName))
      {
        if (p.PayloadStart && p.PesStreamId >= 0)
        {
          kind[p.Pid] = p.PesStreamId >= 0xe0 && p.PesStreamId <= 0xef;
          if (p.Pts >= 0 && kind[p.Pid])
          {
            if (firstPts < 0)
              firstPts = p.Pts;
            lastPts = Math.Max(lastPts, p.Pts);
          }
        }
        bool video;
        if (kind.TryGetValue(p.Pid, out video))
        {
          if (video)
            videoBytes += p.PayloadLength;
          else
            audioBytes += p.PayloadLength;
        }
      }
      PlayTimeMs = firstPts < 0 ? 0 : (lastPts - firstPts) / 90;
      double seconds = Math.Max(PlayTimeMs, 1) / 1000.0;
      VideoBitrate = videoBitrate = (int)(videoBytes * 8 / seconds);
      AudioBitrate = audioBitrate = (int)(audioBytes * 8 / seconds);
    }
  }

  /// <summary>
  /// A TS packet of a recording file (188 byte TS or 192 byte M2TS), with the header fields the cutters use.
  /// </summary>
  public class TsPacket
  {
    public byte[] Data;        // the whole packet as stored (192 bytes for M2TS)
    public int Offset;         // where the 188 byte TS packet starts in Data
    public long Position;      // byte position in the file
    public int Pid;
    public bool PayloadStart;
    public int PayloadIndex;   // start of the payload in Data, -1 when there is none
    public int PesStreamId = -1;
    public long Pts = -1;
    public long Pcr = -1;

    public int PayloadLength { get { return PayloadIndex < 0 ? 0 : Data.Length - PayloadIndex; } }

    /// <summary>transport_scrambling_control is set.</summary>
    public bool Scrambled { get { return (Data[Offset + 3] & 0xc0) != 0; } }

    public static int PacketLength(string fileName)
    {
      return ".m2ts".Equals(Path.GetExtension(fileName), StringComparison.OrdinalIgnoreCase) ? 192 : 188;
    }

    /// <summary>
    /// The packets of the file from start (a byte position) to end: TS packets read by TORBENIX.TS' reader,
    /// M2TS packets (with their 4 byte arrival stamp) from the file.
    /// </summary>
    public static IEnumerable<TsPacket> Read(string fileName, long start = 0, long end = long.MaxValue)
    {
      int length = PacketLength(fileName);
      if (length == 188)
      {
        using (TSreader reader = new TSreader(fileName))
        {
          reader.Position = start;
          long pos;
          byte[] tp;
          while ((pos = reader.Position) + 188 <= end && (tp = reader.ReadTp()) != null)
            yield return Parse(tp, 0, pos);
        }
        yield break;
      }
      using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        fs.Position = start;
        long pos = start;
        while (pos + length <= Math.Min(end, fs.Length))
        {
          byte[] data = new byte[length];
          int read = 0, n;
          while (read < length && (n = fs.Read(data, read, length - read)) > 0)
            read += n;
          if (read < length)
            yield break;
          yield return Parse(data, length - 188, pos);
          pos += length;
        }
      }
    }

    public static TsPacket Parse(byte[] data, int o, long position)
    {
      var p = new TsPacket { Data = data, Offset = o, Position = position, PayloadIndex = -1 };
      if (data[o] != 0x47)
        return p;
      p.Pid = ((data[o + 1] & 0x1f) << 8) | data[o + 2];
      p.PayloadStart = (data[o + 1] & 0x40) != 0;
      int afc = (data[o + 3] >> 4) & 3;
      int payload = o + 4;
      if ((afc & 2) != 0)
      {
        int afLength = data[o + 4];
        if (afLength >= 7 && (data[o + 5] & 0x10) != 0)
          p.Pcr = (((long)data[o + 6] << 25) | ((long)data[o + 7] << 17) | ((long)data[o + 8] << 9) |
                   ((long)data[o + 9] << 1) | ((long)data[o + 10] >> 7)) * 300 +
                  (((data[o + 10] & 1) << 8) | data[o + 11]);
        payload += 1 + afLength;
      }
      if ((afc & 1) == 0 || payload >= data.Length)
        return p;
      p.PayloadIndex = payload;
      if (p.PayloadStart && payload + 9 <= data.Length && data[payload] == 0 && data[payload + 1] == 0 &&
          data[payload + 2] == 1)
      {
        p.PesStreamId = data[payload + 3];
        if ((data[payload + 7] & 0x80) != 0 && payload + 14 <= data.Length)
          p.Pts = RecordingReader.PesPts(data, payload + 9);
      }
      return p;
    }
  }

  /// <summary>
  /// Cuts a TS recording: writes its kept ranges (the cut list of the recording, byte positions put on
  /// packet boundaries; the whole file when there is no cut) into the output, split into parts of at most
  /// splitSize bytes (0: no split).
  /// </summary>
  public class CutTsHandling
  {
    protected VideoTrack _track;
    protected string _source;
    protected List<KeyValuePair<long, long>> _ranges;

    /// <summary>The kept ranges (start and end byte) of the file set up.</summary>
    public IEnumerable<KeyValuePair<long, long>> Ranges { get { return _ranges; } }

    public long CorrectedCutFirst { get; protected set; }
    public long CorrectedCutLast { get; protected set; }

    protected virtual string Extension { get { return ".ts"; } }

    /// <summary>
    /// Opens the file to cut and takes its kept ranges from the recording selected for export that reads it.
    /// </summary>
    public bool LoadAndSetupFileToCut(string fileName)
    {
      if (!File.Exists(fileName))
      {
        Logger.Instance.Error("File to cut not found: " + fileName);
        return false;
      }
      _source = fileName;
      _track = Context.SelectedRecordings.FirstOrDefault(t => t.CutFilenameBase == fileName);
      int length = TsPacket.PacketLength(fileName);
      long size = new FileInfo(fileName).Length / length * length;
      _ranges = new List<KeyValuePair<long, long>>();
      if (_track == null || _track.CutList == null || _track.CutList.Count == 0)
        _ranges.Add(new KeyValuePair<long, long>(0, size));
      else
        foreach (CutArea area in _track.CutList.OrderBy(a => a.Start))
        {
          long start = area.Start / length * length;
          long end = Math.Min(size, (area.End + length - 1) / length * length);
          if (end > start)
            _ranges.Add(new KeyValuePair<long, long>(start, end));
        }
      if (_ranges.Count == 0)
        return false;
      CorrectedCutFirst = _ranges[0].Key;
      CorrectedCutLast = _ranges[_ranges.Count - 1].Value;
      return true;
    }

    /// <summary>
    /// Writes the kept ranges to folder/filename.ts (_cut added when that is the source itself), further
    /// parts numbered _002, _003, ... Fills writerOffsets (when given) with the output position of each
    /// range, and the recording's OutputDecoratedFilenames with the files written.
    /// </summary>
    public bool CutFile(string folder, string filename, long splitSize, List<long> writerOffsets)
    {
      if (_ranges == null)
        return false;
      Directory.CreateDirectory(folder);
      string baseName = Path.Combine(folder, filename);
      if (string.Equals(Path.GetFullPath(baseName + Extension), Path.GetFullPath(_source), StringComparison.OrdinalIgnoreCase))
        baseName += "_cut";
      var outputs = new Dictionary<string, string>();
      long total = _ranges.Sum(r => r.Value - r.Key), done = 0, written = 0;
      int part = 0;
      FileStream output = null;
      try
      {
        foreach (var range in _ranges)
        {
          if (writerOffsets != null)
            writerOffsets.Add(written);
          foreach (TsPacket packet in TsPacket.Read(_source, range.Key, range.Value))
          {
            byte[] data = Convert(packet);
            if (output == null || (splitSize > 0 && output.Length + data.Length > splitSize && output.Length > 0))
            {
              if (output != null)
                output.Close();
              ++part;
              string name = baseName + (part > 1 ? "_" + part.ToString("D3") : "") + Extension;
              outputs[name] = "";
              output = new FileStream(name, FileMode.Create);
            }
            output.Write(data, 0, data.Length);
            written += data.Length;
            done += packet.Data.Length;
          }
        }
      }
      finally
      {
        if (output != null)
          output.Close();
      }
      if (_track != null)
        _track.OutputDecoratedFilenames = outputs;
      Logger.Instance.Info(string.Format("Cut {0}: {1} bytes of {2} in {3} file(s)", _source, written, total, part));
      return part > 0;
    }

    /// <summary>
    /// The packet as written to the output.
    /// </summary>
    protected virtual byte[] Convert(TsPacket packet)
    {
      if (packet.Offset == 0)
        return packet.Data;
      byte[] ts = new byte[188];
      Array.Copy(packet.Data, packet.Offset, ts, 0, 188);
      return ts;
    }
  }

  /// <summary>
  /// An M2TS file to cut and the file system it lies on.
  /// </summary>
  public class File_m2ts
  {
    public string FileName { get; private set; }
    public string FileSystem { get; private set; }

    public File_m2ts(string fileName, string fileSystem)
    {
      FileName = fileName;
      FileSystem = fileSystem;
    }
  }

  /// <summary>
  /// Cuts a recording into M2TS: each TS packet gets the 4 byte arrival time stamp (27 MHz, from the PCR
  /// of the recording, stepped on between PCRs) that BD players read. An M2TS source keeps its own stamps
  /// when DbgSet.ExportFormatOrig is set.
  /// </summary>
  public class CutM2TSHandling : CutTsHandling
  {
    private const long TicksPerPacket = 4061; // 188 bytes at 10 Mbit/s, in 27 MHz ticks
    private long _lastPcr = -1, _packetsSincePcr;

    public bool checkAvSyncPtsOffsetOk;

    protected override string Extension { get { return ".m2ts"; } }

    public bool LoadAndSetupFileToCut(File_m2ts file)
    {
      return LoadAndSetupFileToCut(file.FileName);
    }

    public bool CutFile(string folder, string filename, long splitSize, List<long> writerOffsets, PpsAreaList ppsAreas)
    {
      bool result = CutFile(folder, filename, splitSize, writerOffsets);
      // A/V sync holds when no pre-PTS area lies inside the kept ranges.
      checkAvSyncPtsOffsetOk = result && (ppsAreas == null || !ppsAreas.Any(a => a.Key > CorrectedCutFirst && a.Key < CorrectedCutLast));
      return result;
    }

    protected override byte[] Convert(TsPacket packet)
    {
      if (packet.Offset == 4 && DbgSet.ExportFormatOrig)
        return packet.Data;
      if (packet.Pcr >= 0)
      {
        _lastPcr = packet.Pcr;
        _packetsSincePcr = 0;
      }
      long ats = (_lastPcr < 0 ? 0 : _lastPcr) + _packetsSincePcr++ * TicksPerPacket;
      byte[] m2ts = new byte[192];
      uint stamp = (uint)(ats & 0x3fffffff);
      m2ts[0] = (byte)(stamp >> 24);
      m2ts[1] = (byte)(stamp >> 16);
      m2ts[2] = (byte)(stamp >> 8);
      m2ts[3] = (byte)stamp;
      Array.Copy(packet.Data, packet.Offset, m2ts, 4, 188);
      return m2ts;
    }
  }

  /// <summary>
  /// Finds the area before the first video PTS of a BD cut, which needs its own handling.
  /// </summary>
  public class PrePtsBdCut
  {
    /// <summary>
    /// Sets the track's PpsAreaList to the areas (start byte, end byte) of audio before the first video
    /// picture of each kept range; false when the recording has no video time stamp to go by.
    /// </summary>
    public bool GetPrePtsAreaHandlingOftenSecond(VideoTrack track)
    {
      var areas = new PpsAreaList();
      var ranges = track.CutList != null && track.CutList.Count > 0
        ? track.CutList.Select(a => new KeyValuePair<long, long>(a.Start, a.End)).ToList()
        : new List<KeyValuePair<long, long>> { new KeyValuePair<long, long>(0, long.MaxValue) };
      bool videoFound = false;
      foreach (var range in ranges)
      {
        long firstAudio = -1;
        foreach (TsPacket p in TsPacket.Read(track.CutFilenameBase, range.Key, range.Value))
        {
          if (p.PesStreamId >= 0xe0 && p.PesStreamId <= 0xef && p.Pts >= 0)
          {
            videoFound = true;
            if (firstAudio >= 0)
              areas.Add(new KeyValuePair<long, long>(firstAudio, p.Position));
            break;
          }
          if (firstAudio < 0 && p.PesStreamId >= 0xc0 && p.PesStreamId <= 0xdf)
            firstAudio = p.Position;
        }
      }
      track.PpsAreaList = areas;
      return videoFound;
    }
  }

  /// <summary>
  /// Demultiplexes a recording: the PES payloads of each stream of the kept ranges go to their own file
  /// (filename_PID.m2v / .h264 / .mpa / .ac3 / .aac / .es).
  /// </summary>
  public class CutDemux
  {
    public bool CutFile(string folder, string filename, List<long> ptsList, Dictionary<long, int> byteOffsets, int trackId)
    {
      VideoTrack track = Context.SelectedRecordings.FirstOrDefault(t =>
        Path.GetFileNameWithoutExtension(t.FilenameBase) == filename && (trackId == 0 || t.PID == trackId))
        ?? Context.SelectedRecordings.FirstOrDefault(t => Path.GetFileNameWithoutExtension(t.FilenameBase) == filename);
      if (track == null || byteOffsets == null || byteOffsets.Count == 0)
        return false;
      var cutter = new CutTsHandling();
      if (!cutter.LoadAndSetupFileToCut(track.CutFilenameBase))
        return false;
      Directory.CreateDirectory(folder);
      var outputs = new Dictionary<int, FileStream>();
      var streamTypes = new Dictionary<int, int>();
      var written = new Dictionary<string, string>();
      int length = TsPacket.PacketLength(track.CutFilenameBase);
      long first = byteOffsets.Values.Min() * (long)length;
      try
      {
        foreach (TsPacket p in cutter.Ranges.SelectMany(r => TsPacket.Read(track.CutFilenameBase, Math.Max(first, r.Key), r.Value)))
        {
          if (p.PayloadIndex < 0)
            continue;
          int payload = p.PayloadIndex;
          if (p.PayloadStart && p.PesStreamId >= 0)
          {
            if (!streamTypes.ContainsKey(p.Pid))
              streamTypes[p.Pid] = p.PesStreamId;
            payload += 9 + p.Data[payload + 8];
          }
          FileStream output;
          if (!outputs.TryGetValue(p.Pid, out output))
          {
            int streamId;
            if (!streamTypes.TryGetValue(p.Pid, out streamId))
              continue; // PSI or a stream whose first PES start lies before the range
            string name = Path.Combine(folder, filename + "_" + p.Pid + Extension(track, p.Pid, streamId));
            outputs[p.Pid] = output = new FileStream(name, FileMode.Create);
            written[name] = "";
          }
          if (payload < p.Data.Length)
            output.Write(p.Data, payload, p.Data.Length - payload);
        }
      }
      finally
      {
        foreach (FileStream fs in outputs.Values)
          fs.Close();
      }
      track.OutputDecoratedFilenames = written;
      return written.Count > 0;
    }

    private static string Extension(VideoTrack track, int pid, int streamId)
    {
      if (streamId >= 0xe0 && streamId <= 0xef)
        return track.TrackType == TrackType.H264Video ? ".h264" : ".m2v";
      // AAC comes with an MPEG audio stream id too: the track read from the PMT tells it apart.
      var audio = track.AudioTracks == null ? null : track.AudioTracks.FirstOrDefault(a => a.PID == pid);
      if (audio != null && audio.TrackType == TrackType.AacAudio)
        return ".aac";
      if (streamId >= 0xc0 && streamId <= 0xdf)
        return ".mpa";
      if (audio != null && audio.TrackType == TrackType.Ac3Audio)
        return ".ac3";
      return ".es";
    }
  }

  /// <summary>
  /// Exports a recording's kept ranges as MP4: the ranges are cut to a TS first, then ffmpeg (the
  /// transcoder's program) copies their video and audio streams into the MP4 container, each range a part
  /// of its concat demuxer, which joins them without the time cut out between them.
  /// </summary>
  public class CutMp4
  {
    public bool CutMp4File(CutHandlingType handling, VideoTrack track, ref List<long> writerOffsets, string filename, string destinationHash)
    {
      string folder = track.IncludePath;
      string temp = Path.Combine(Path.GetTempPath(), "cutmp4_" + Guid.NewGuid().ToString("N"));
      var cutter = new CutTsHandling();
      writerOffsets = new List<long>();
      Dictionary<string, string> before = track.OutputDecoratedFilenames;
      try
      {
        if (!cutter.LoadAndSetupFileToCut(track.CutFilenameBase) || !cutter.CutFile(temp, filename, 0, writerOffsets))
          return false;
        string ts = Path.Combine(temp, filename + ".ts");
        string mp4 = Path.Combine(folder, filename + ".mp4");
        string list = Path.Combine(temp, filename + ".txt");
        long size = new FileInfo(ts).Length;
        List<long> offsets = writerOffsets;
        File.WriteAllLines(list, offsets.Select((start, i) => "file 'subfile,,start," + start + ",end," +
          (i + 1 < offsets.Count ? offsets[i + 1] : size) + ",,:" + ts.Replace("'", "'\\''") + "'"));
        var info = new ProcessStartInfo(TranscodeTS_FFmpeg.FFmpegPath, "-y -loglevel error -f concat -safe 0 " +
          "-protocol_whitelist file,subfile -i \"" + list + "\" -map 0:v -map 0:a? -c copy -f mp4 \"" + mp4 + "\"")
        {
          UseShellExecute = false,
          CreateNoWindow = true,
          RedirectStandardError = true
        };
        using (Process ffmpeg = Process.Start(info))
        {
          string errors = ffmpeg.StandardError.ReadToEnd();
          ffmpeg.WaitForExit();
          if (ffmpeg.ExitCode != 0)
          {
            Logger.Instance.Error("MP4 export: " + errors);
            track.OutputDecoratedFilenames = before;
            return false;
          }
        }
        track.OutputDecoratedFilenames = new Dictionary<string, string> { { mp4, "" } };
        return true;
      }
      finally
      {
        if (Directory.Exists(temp))
          Directory.Delete(temp, true);
      }
    }
  }

  /// <summary>
  /// Exports a recording's kept ranges as MPEG-PS: its streams are demultiplexed (CutDemux) into a temporary
  /// folder, then the MPEG muxer (MuxMpeg_MC) joins the video and up to four audio streams into filename.mpg.
  /// </summary>
  public class CutMpegPs
  {
    public bool CutMpegPsFile(VideoTrack track, string folder, string filename, IProgress progress, int curTitle, int maxTitle)
    {
      string temp = Path.Combine(Path.GetTempPath(), "cutmpegps_" + Guid.NewGuid().ToString("N"));
      string output = Path.Combine(folder, filename + ".mpg");
      try
      {
        List<string> streams = DemuxStreams(track, temp, filename);
        if (streams == null)
          return false;
        new MuxMpeg_MC(track, streams, output, progress, curTitle, maxTitle);
        if (!File.Exists(output))
          return false;
        track.OutputDecoratedFilenames = new Dictionary<string, string> { { output, "" } };
        return true;
      }
      finally
      {
        if (Directory.Exists(temp))
          Directory.Delete(temp, true);
      }
    }

    /// <summary>
    /// Demultiplexes the kept ranges into folder: the video stream's file first, then at most four audio
    /// streams' files; null when there is no video stream.
    /// </summary>
    public static List<string> DemuxStreams(VideoTrack track, string folder, string filename)
    {
      if (!new CutDemux().CutFile(folder, filename, track.PtsList, track.ByteOffsets, track.TrackId))
        return null;
      var files = track.OutputDecoratedFilenames.Keys;
      string video = files.FirstOrDefault(f => f.EndsWith(".m2v") || f.EndsWith(".h264"));
      if (video == null)
        return null;
      var streams = new List<string> { video };
      streams.AddRange(files.Where(f => f.EndsWith(".mpa") || f.EndsWith(".ac3") || f.EndsWith(".aac")).Take(4));
      return streams;
    }
  }

  /// <summary>
  /// The child processes a job starts (decoders, recoders, helper programs).
  /// </summary>
  public static class SoftwareDecoderProtected
  {
    /// <summary>
    /// Ends the child process with the given id.
    /// </summary>
    public static void Cancel(int pid)
    {
      try
      {
        Process.GetProcessById(pid).Kill();
      }
      catch (Exception)
      {
        // already ended
      }
    }
  }
}
