using System.Collections.Generic;
using TORBENIX.Basics;

namespace TORBENIX.Conversion
{
  /// <summary>
  /// Audio of a download: gaps of more than a second between the PES time stamps of an audio PID.
  /// </summary>
  public class AudioCheckSilence
  {
    private const long MaxGapMs = 1000;
    private Timestamp _last;

    public List<long> GapPositions { get; private set; }

    public AudioCheckSilence()
    {
      GapPositions = new List<long>();
    }

    public void Add(long position, Timestamp pts)
    {
      if (_last != null && pts.TotalMSeconds - _last.TotalMSeconds > MaxGapMs)
        GapPositions.Add(position);
      _last = pts;
    }
  }

  /// <summary>
  /// The errors found in a recording: byte position and what was wrong.
  /// </summary>
  public class ErrorScan
  {
    public List<KeyValuePair<long, string>> Errors { get; private set; }

    public ErrorScan()
    {
      Errors = new List<KeyValuePair<long, string>>();
    }

    public void Add(long position, string reason)
    {
      Errors.Add(new KeyValuePair<long, string>(position, reason));
    }
  }
}
