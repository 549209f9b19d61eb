using System;
using System.Globalization;
using System.Xml.Serialization;
using TORBENIX.Projects;

namespace TORBENIX.Basics
{
  /// <summary>
  /// A point or span of time of a recording. Ticks are 100 ns units (as DateTime/TimeSpan);
  /// Seconds is kept beside them and callers adjust both in step. Integer values are milliseconds,
  /// except in Parse, which takes a byte position of a recording.
  /// </summary>
  public class Timestamp : ICloneable, IComparable
  {
    public const long TICKSPERMSEC = TimeSpan.TicksPerMillisecond;
    public const long TicksPerMillisecond = TimeSpan.TicksPerMillisecond;
    public const long TicksPerSecond = TimeSpan.TicksPerSecond;

    public static class TICKS_PER
    {
      public const long MILLISECOND = TimeSpan.TicksPerMillisecond;
      public const long SECOND = TimeSpan.TicksPerSecond;
      /// <summary>Ticks of one GOP (half a second).</summary>
      public const long GOP_IN_SECONDS = TimeSpan.TicksPerSecond / 2;
    }

    private double _ticks;
    private double _seconds;

    public Timestamp()
    {
      Precision = 1;
    }

    /// <param name="milliseconds">time in milliseconds</param>
    public Timestamp(long milliseconds) : this()
    {
      Ticks = milliseconds * (double)TICKSPERMSEC;
      Seconds = milliseconds / 1000.0;
    }

    public Timestamp(int milliseconds) : this((long)milliseconds) { }

    /// <param name="seconds">time in seconds</param>
    public Timestamp(double seconds) : this()
    {
      Ticks = Math.Round(seconds * TicksPerSecond);
      Seconds = seconds;
    }

    /// <summary>
    /// The time, from the recording's start, at a byte position of the recording being edited
    /// (the open project's recording).
    /// </summary>
    public static Timestamp Parse(long position)
    {
      Project project = ProjectManager.Current;
      return Parse(position, project != null ? project.Recording : null);
    }

    /// <summary>
    /// The time at a byte position of the recording: its play time (Duration, else LastPts less
    /// FirstPts) spread evenly over its file size. Without a recording that has a size and a play
    /// time, the position is kept as milliseconds.
    /// </summary>
    public static Timestamp Parse(long position, VideoTrack recording)
    {
      double seconds = recording == null ? 0 : recording.Duration > 0 ? recording.Duration
        : recording.FirstPts != null && recording.LastPts != null ? recording.LastPts.ToDouble() - recording.FirstPts.ToDouble() : 0;
      if (seconds <= 0 || recording.FileSize <= 0)
        return new Timestamp(position);
      return new Timestamp(position * seconds / recording.FileSize);
    }

    public static implicit operator Timestamp(long milliseconds)
    {
      return new Timestamp(milliseconds);
    }

    public static explicit operator Timestamp(double seconds)
    {
      return new Timestamp(seconds);
    }

    public static explicit operator long(Timestamp time)
    {
      return time.TotalMSeconds;
    }

    public static Timestamp operator +(Timestamp a, Timestamp b)
    {
      return new Timestamp { Ticks = a.Ticks + b.Ticks, Seconds = a.Seconds + b.Seconds };
    }

    public static Timestamp operator -(Timestamp a, Timestamp b)
    {
      return new Timestamp { Ticks = a.Ticks - b.Ticks, Seconds = a.Seconds - b.Seconds };
    }

    public static bool operator <(Timestamp a, Timestamp b) { return a.Ticks < b.Ticks; }
    public static bool operator >(Timestamp a, Timestamp b) { return a.Ticks > b.Ticks; }
    public static bool operator <=(Timestamp a, Timestamp b) { return a.Ticks <= b.Ticks; }
    public static bool operator >=(Timestamp a, Timestamp b) { return a.Ticks >= b.Ticks; }

    /// <summary>Time in 100 ns ticks.</summary>
    public double Ticks
    {
      get { return _ticks; }
      set { _ticks = value; }
    }

    /// <summary>Time in seconds; set beside Ticks.</summary>
    public double Seconds
    {
      get { return _seconds; }
      set { _seconds = value; }
    }

    /// <summary>Display resolution in milliseconds.</summary>
    [XmlIgnore]
    public int Precision { get; set; }

    [XmlIgnore]
    public string Title { get; set; }

    /// <summary>Frames counted from the GOP time code.</summary>
    [XmlIgnore]
    public int FrameCountDelta { get; set; }

    [XmlIgnore]
    public long TotalMSeconds
    {
      get { return (long)Math.Round(_ticks / TICKSPERMSEC); }
    }

    [XmlIgnore]
    public long Length
    {
      get { return (long)_ticks; }
    }

    public double ToDouble()
    {
      return _ticks / TicksPerSecond;
    }

    public TimeSpan ToTimeSpan()
    {
      return TimeSpan.FromTicks((long)_ticks);
    }

    public DateTime GetTime()
    {
      return new DateTime(Math.Max(0L, (long)_ticks));
    }

    public object Clone()
    {
      return MemberwiseClone();
    }

    public int CompareTo(object obj)
    {
      return _ticks.CompareTo(((Timestamp)obj)._ticks);
    }

    public override string ToString()
    {
      return ToString(Message.StandardFormat);
    }

    public string ToString(string format)
    {
      long ms = TotalMSeconds;
      if (Precision > 1)
        ms = ms / Precision * Precision;
      TimeSpan span = TimeSpan.FromMilliseconds(Math.Abs(ms));
      return (ms < 0 ? "-" : "") + span.ToString(format, CultureInfo.InvariantCulture);
    }
  }
}
