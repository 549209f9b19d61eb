using System;
using System.Collections.Generic;
using System.IO;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  /// <summary>
  /// Hints an error scan notes while it reads a recording: the time reached and the errors found.
  /// </summary>
  public class ErrorHintList : List<ErrorHintList.ErrorHint>
  {
    public enum HintType
    {
      ActualTime,
      ContinuityError
    }

    public class ErrorHint
    {
      public HintType Hint { get; set; }
      /// <summary>Time in ms on the PTS clock of the file.</summary>
      public long Timecode { get; set; }
      /// <summary>Byte position of the packet.</summary>
      public long Position { get; set; }
    }

    /// <summary>
    /// The last hint, null when there is none.
    /// </summary>
    public ErrorHint Last()
    {
      return Count > 0 ? this[Count - 1] : null;
    }

    /// <summary>
    /// One error area per error between first and last (ms on the PTS clock), one second long, in ms
    /// from first; errors less than a second apart share an area.
    /// </summary>
    public List<ErrorArea> GenerateErrorAreas(long first, long last)
    {
      var areas = new List<ErrorArea>();
      ErrorArea current = null;
      foreach (ErrorHint hint in this)
      {
        if (hint.Hint == HintType.ActualTime || hint.Timecode < first || hint.Timecode > last)
          continue;
        long start = hint.Timecode - first;
        if (current != null && start <= current.EndTime.TotalMSeconds)
        {
          current.EndTime = start + 1000;
          current.End = hint.Position;
          continue;
        }
        current = new ErrorArea { Name = hint.Hint.ToString(), StartTime = start, EndTime = start + 1000,
          Start = hint.Position, End = hint.Position };
        areas.Add(current);
      }
      return areas;
    }
  }

  /// <summary>
  /// Reads the packets of a recording (188 byte TS or 192 byte M2TS) from the start. Every packet passed
  /// is checked: continuity errors go to Hints, PES time stamps set Timecode.
  /// </summary>
  public class RecordingReader
  {
    private readonly FileStream _stream;
    private readonly int _packetLength;
    private readonly Dictionary<int, int> _continuity = new Dictionary<int, int>();
    private long _position;

    public RecordingReader(string fileName, int packetLength)
    {
      _stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      _packetLength = packetLength;
      Hints = new ErrorHintList();
    }

    public ErrorHintList Hints { get; set; }

    public long BaseStreamPosition { get { return _position; } }

    public long MaxBaseStream { get { return _stream.Length; } }

    /// <summary>Time in ms of the last PES time stamp passed.</summary>
    public long Timecode { get; private set; }

    /// <summary>
    /// The next bytes at the current position (fewer at the end); the position stays.
    /// </summary>
    public byte[] ReadBytes(int count)
    {
      _stream.Position = _position;
      byte[] buffer = new byte[count];
      int read = 0, n;
      while (read < count && (n = _stream.Read(buffer, read, count - read)) > 0)
        read += n;
      if (read < count)
        Array.Resize(ref buffer, read);
      return buffer;
    }

    /// <summary>
    /// Moves on over the packets that the given number of bytes covers (at least one), checking each.
    /// </summary>
    public void BaseStreamSkip(int count)
    {
      int packets = Math.Max(1, count / _packetLength);
      byte[] packet = new byte[_packetLength];
      _stream.Position = _position;
      for (int i = 0; i < packets && _position < _stream.Length; i++)
      {
        int read = _stream.Read(packet, 0, _packetLength);
        if (read < _packetLength)
        {
          _position = _stream.Length;
          break;
        }
        Check(packet, _packetLength - 188);
        _position += _packetLength;
      }
    }

    private void Check(byte[] p, int o)
    {
      if (p[o] != 0x47)
        return;
      int pid = ((p[o + 1] & 0x1f) << 8) | p[o + 2];
      bool start = (p[o + 1] & 0x40) != 0;
      int afc = (p[o + 3] >> 4) & 3;
      int cc = p[o + 3] & 0x0f;
      if (pid == 0x1fff || (afc & 1) == 0)
        return;
      int payload = o + 4 + ((afc & 2) != 0 ? 1 + p[o + 4] : 0);
      int last;
      if (start && payload + 14 <= p.Length && p[payload] == 0 && p[payload + 1] == 0 && p[payload + 2] == 1 &&
          (p[payload + 7] & 0x80) != 0)
        Timecode = PesPts(p, payload + 9) / 90;
      if (_continuity.TryGetValue(pid, out last) && cc != ((last + 1) & 0x0f) && cc != last)
        Hints.Add(new ErrorHintList.ErrorHint { Hint = ErrorHintList.HintType.ContinuityError, Timecode = Timecode, Position = _position });
      _continuity[pid] = cc;
    }

    /// <summary>
    /// The 33 bit PTS of the 5 bytes at offset.
    /// </summary>
    public static long PesPts(byte[] b, int offset)
    {
      return ((long)(b[offset] & 0x0e) << 29) | ((long)b[offset + 1] << 22) | ((long)(b[offset + 2] & 0xfe) << 14) |
             ((long)b[offset + 3] << 7) | ((long)b[offset + 4] >> 1);
    }

    public void Close()
    {
      _stream.Close();
    }
  }

  /// <summary>
  /// A time code on the play time line (ms), with the length of its area.
  /// </summary>
  public class TimeCode
  {
    public TimeCode(long startTime) : this(startTime, 0) { }

    public TimeCode(long startTime, long length)
    {
      StartTime = startTime;
      Length = length;
    }

    public long StartTime { get; private set; }
    public long Length { get; private set; }
  }

  public class TimeCodeList : List<TimeCode>
  {
    public TimeCodeList()
    {
    }

    /// <summary>
    /// One time code per cut area: its start and length.
    /// </summary>
    public TimeCodeList(CutList cutList)
    {
      if (cutList != null)
        foreach (CutArea area in cutList)
          Add(new TimeCode(area.StartTime.TotalMSeconds, area.EndTime.TotalMSeconds - area.StartTime.TotalMSeconds));
    }

    /// <summary>
    /// Number of areas from index first on, at most max.
    /// </summary>
    public int PlaytimeAreaCount(int first, uint max)
    {
      return (int)Math.Min((uint)Math.Max(0, Count - first), max);
    }

    /// <summary>
    /// Shortest length in seconds of count areas from index first on; 0 when there is none.
    /// </summary>
    public int PlaytimeAreaMinLength(int first, int count)
    {
      long min = long.MaxValue;
      for (int i = Math.Max(0, first); i < Count && i < first + count; i++)
        min = Math.Min(min, this[i].Length);
      return min == long.MaxValue ? 0 : (int)(min / 1000);
    }
  }

  public enum ColorSignalType
  {
    Unknown,
    Sdr,
    Hdr10,
    Hlg
  }

  /// <summary>
  /// A video format found by a format scan at a time code.
  /// </summary>
  public class FormatScanHint
  {
    public FormatScanHint(long timeCode, long initPts, int videoSizeX, int aspectRatioX, int displayAspectRatioX,
      int videoSizeY, int aspectRatioY, int displayAspectRatioY, bool progressive, bool repeat, double frameRate,
      int colorDepth, ColorSignalType signalType, int videoBitrate)
    {
      TimeCode = timeCode; InitPts = initPts;
      VideoSizeX = videoSizeX; AspectRatioX = aspectRatioX; DisplayAspectRatioX = displayAspectRatioX;
      VideoSizeY = videoSizeY; AspectRatioY = aspectRatioY; DisplayAspectRatioY = displayAspectRatioY;
      Progressive = progressive; Repeat = repeat; FrameRate = frameRate; ColorDepth = colorDepth;
      SignalType = signalType; VideoBitrate = videoBitrate;
    }

    public long TimeCode { get; private set; }
    public long InitPts { get; private set; }
    public int VideoSizeX { get; private set; }
    public int AspectRatioX { get; private set; }
    public int DisplayAspectRatioX { get; private set; }
    public int VideoSizeY { get; private set; }
    public int AspectRatioY { get; private set; }
    public int DisplayAspectRatioY { get; private set; }
    public bool Progressive { get; private set; }
    public bool Repeat { get; private set; }
    public double FrameRate { get; private set; }
    public int ColorDepth { get; private set; }
    public ColorSignalType SignalType { get; private set; }
    public int VideoBitrate { get; private set; }
  }

  public class FormatScanHintList : List<FormatScanHint>
  {
  }

  /// <summary>
  /// The video format at a position of a recording, from the MPEG-2 sequence header (and its extension)
  /// of the first video PES at or after that time.
  /// </summary>
  public class VideoScanFormat
  {
    private static readonly double[] FrameRates = { 0, 24000.0 / 1001, 24, 25, 30000.0 / 1001, 30, 50, 60000.0 / 1001, 60 };

    public long InitPts { get; private set; }
    public int VideoSizeX { get; private set; }
    public int VideoSizeY { get; private set; }
    public int AspectRatioX { get; private set; }
    public int AspectRatioY { get; private set; }
    public int DisplayAspectRatioX { get; private set; }
    public int DisplayAspectRatioY { get; private set; }
    public bool Progressive { get; private set; }
    public bool Repeat { get; private set; }
    public double FrameRate { get; private set; }
    public int ColorDepth { get; private set; }
    public ColorSignalType SignalType { get; private set; }
    public int VideoBitrate { get; private set; }

    /// <param name="pid">video PID; 0 takes the first video stream found</param>
    /// <param name="timeMs">time on the PTS clock of the file, in ms</param>
    public static VideoScanFormat Read(string fileName, int packetLength, int pid, long timeMs, out string why)
    {
      why = null;
      if (!File.Exists(fileName))
      {
        why = "No file: " + fileName;
        return null;
      }
      int o = packetLength - 188;
      byte[] p = new byte[packetLength];
      long pts = -1;
      using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        while (fs.Read(p, 0, packetLength) == packetLength)
        {
          if (p[o] != 0x47)
            continue;
          int packetPid = ((p[o + 1] & 0x1f) << 8) | p[o + 2];
          int afc = (p[o + 3] >> 4) & 3;
          if ((afc & 1) == 0 || (pid != 0 && packetPid != pid))
            continue;
          int payload = o + 4 + ((afc & 2) != 0 ? 1 + p[o + 4] : 0);
          if ((p[o + 1] & 0x40) != 0 && payload + 14 <= p.Length && p[payload] == 0 && p[payload + 1] == 0 &&
              p[payload + 2] == 1 && p[payload + 3] >= 0xe0 && p[payload + 3] <= 0xef)
          {
            if (pid == 0)
              pid = packetPid;
            if ((p[payload + 7] & 0x80) != 0)
              pts = RecordingReader.PesPts(p, payload + 9);
            payload += 9 + p[payload + 8];
          }
          if (packetPid != pid || pts < 0 || pts / 90 < timeMs)
            continue;
          for (int i = payload; i + 11 < p.Length; i++)
            if (p[i] == 0 && p[i + 1] == 0 && p[i + 2] == 1 && p[i + 3] == 0xb3)
              return FromSequenceHeader(p, i + 4, pts);
        }
      }
      why = "No MPEG-2 sequence header at " + timeMs + " ms in " + fileName;
      return null;
    }

    private static VideoScanFormat FromSequenceHeader(byte[] b, int i, long pts)
    {
      var f = new VideoScanFormat();
      f.InitPts = pts;
      f.VideoSizeX = (b[i] << 4) | (b[i + 1] >> 4);
      f.VideoSizeY = ((b[i + 1] & 0x0f) << 8) | b[i + 2];
      int aspect = b[i + 3] >> 4;
      int rate = b[i + 3] & 0x0f;
      f.FrameRate = rate < FrameRates.Length ? FrameRates[rate] : 0;
      f.VideoBitrate = ((b[i + 4] << 10) | (b[i + 5] << 2) | (b[i + 6] >> 6)) * 400;
      int[] dar = aspect == 2 ? new[] { 4, 3 } : aspect == 3 ? new[] { 16, 9 } : aspect == 4 ? new[] { 221, 100 }
        : new[] { f.VideoSizeX, f.VideoSizeY };
      f.DisplayAspectRatioX = dar[0];
      f.DisplayAspectRatioY = dar[1];
      long sarX = (long)dar[0] * f.VideoSizeY, sarY = (long)dar[1] * f.VideoSizeX;
      long g = Gcd(sarX, sarY);
      f.AspectRatioX = g == 0 ? 1 : (int)(sarX / g);
      f.AspectRatioY = g == 0 ? 1 : (int)(sarY / g);
      // sequence extension (start code 0xB5, id 1): progressive_sequence
      for (int j = i + 8; j + 6 < b.Length; j++)
        if (b[j] == 0 && b[j + 1] == 0 && b[j + 2] == 1 && b[j + 3] == 0xb5 && (b[j + 4] >> 4) == 1)
        {
          f.Progressive = (b[j + 5] & 0x08) != 0;
          break;
        }
      f.ColorDepth = 8;
      f.SignalType = ColorSignalType.Sdr;
      return f;
    }

    private static long Gcd(long a, long b)
    {
      while (b != 0)
      {
        long t = a % b;
        a = b;
        b = t;
      }
      return a;
    }
  }
}
