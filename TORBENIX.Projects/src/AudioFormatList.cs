/*
 * Describes audio formats over spans of a recording. AspectRatioFloat turns an AspectRatio value
 * into a width-to-height number. AudioFormatArea is a BaseArea that records one audio format: its
 * type, mode and rates, plus the AC3 or AAC details its constructors fill in. AudioFormatList
 * finds the area that holds a given time. AudioTrack.GetFinalAudioFormat uses that lookup with the
 * end of the last cut. Two areas count as equal by format alone, not by their positions.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public static class AspectRatioFloat
  {
    public const float AR_Square = 1f;
    public const float AR_4_3 = 1.3333f;
    public const float AR_16_9 = 1.7778f;
    public const float AR_221_1 = 2.3333f;

    public static float ConvertAspectRatio(AspectRatio ar)
    {
      switch (ar)
      {
        case AspectRatio.AR_Square: return AR_Square;
        case AspectRatio.AR_4_3: return AR_4_3;
        case AspectRatio.AR_16_9: return AR_16_9;
        case AspectRatio.AR_221_1: return AR_221_1;
        // Any value not matched above yields 0f.
        default: return 0f;
      }
    }
  }

  public class AudioFormatArea : BaseArea
  {
    TrackType _audioType;
    int _mode;
    int _bitrate;
    int _samplingrate;

    Ac3AudioTrack.Ac3Mode _ac3ChannelMode;
    Ac3AudioTrack.LfMode _ac3LfMode;

    /// <summary>
    /// Indexed by the int value of Ac3Mode, so the order must follow that enum: DD11=0, DD10=1 ...
    /// DD32=7.
    /// </summary>
    readonly static string[] channelModeMatrix = new string[]
    {
      "DD11",
      "DD10",
      "DD20",
      "DD30",
      "DD21",
      "DD31",
      "DD22",
      "DD32"
    };

    [XmlElement]
    public TrackType AudioType
    {
      get { return _audioType; }
      set { _audioType = value; }
    }

    [XmlElement]
    public int Mode
    {
      get { return _mode; }
      set { _mode = value; }
    }

    [XmlElement]
    public int Bitrate
    {
      get { return _bitrate; }
      set { _bitrate = value; }
    }

    [XmlElement]
    public int Samplingrate
    {
      get { return _samplingrate; }
      set { _samplingrate = value; }
    }

    [XmlElement]
    public Ac3AudioTrack.Ac3Mode Ac3ChannelMode
    {
      get { return _ac3ChannelMode; }
      set { _ac3ChannelMode = value; }
    }

    [XmlElement]
    public Ac3AudioTrack.LfMode Ac3LfMode
    {
      get { return _ac3LfMode; }
      set { _ac3LfMode = value; }
    }

    [XmlElement]
    public int AacIdIdx { get; set; }

    [XmlElement]
    public bool AacIsLATM { get; set; }

    [XmlElement]
    public int ProfileIdx { get; set; }

    // Constructors
    public AudioFormatArea()
    {
      // Mode, rates and the AC3/AAC fields stay at their zero defaults.
      _audioType = TrackType.Unknown;
    }

    // fot legacy MakeMKV
    public AudioFormatArea(int mode, int bitrate, int samplingrate)
    {
      _audioType = TrackType.MpegAudio;
      _mode = mode;
      _bitrate = bitrate;
      _samplingrate = samplingrate;
    }

    public AudioFormatArea(int mode, int aacProfileIndex, int aacIndex, int samplerate, bool isLatm)
    {
      // Bitrate is not passed here and stays 0.
      _audioType = TrackType.AacAudio;
      _mode = mode;
      ProfileIdx = aacProfileIndex;
      AacIdIdx = aacIndex;
      _samplingrate = samplerate;
      AacIsLATM = isLatm;
    }

    public AudioFormatArea(TrackType type, int bitrate, int samplingrate)
    {
      // Mode stays 0, and the AC3 fields keep their defaults, DD11 (0) and Off (0).
      _audioType = type;
      _bitrate = bitrate;
      _samplingrate = samplingrate;
    }

    public AudioFormatArea(Ac3AudioTrack.Ac3Mode channelMode, Ac3AudioTrack.LfMode lfMode, int bitrate, int samplingrate)
    {
      // Mode stays 0 here. ToString shows the channel mode from the table instead.
      _audioType = TrackType.Ac3Audio;
      _ac3ChannelMode = channelMode;
      _ac3LfMode = lfMode;
      _bitrate = bitrate;
      _samplingrate = samplingrate;
    }

    public override object Clone()
    {
      // base.Clone supplies the BaseArea part, and every format field is then set on the copy.
      AudioFormatArea copy = (AudioFormatArea)base.Clone();
      copy._audioType = _audioType;
      copy._mode = _mode;
      copy._bitrate = _bitrate;
      copy._samplingrate = _samplingrate;
      copy._ac3ChannelMode = _ac3ChannelMode;
      copy._ac3LfMode = _ac3LfMode;
      copy.AacIdIdx = AacIdIdx;
      copy.AacIsLATM = AacIsLATM;
      copy.ProfileIdx = ProfileIdx;
      return copy;
    }

    public override string ToString()
    {
      // Only an AC3 area with a channel mode from 0 to 7 shows the mode name. Example: Ac3Audio
      // with DD32 (7), 448 and 48000 gives "Ac3Audio DD32 448bps 48000Hz". Any other type shows
      // _mode as a number.
      string mode = _audioType == TrackType.Ac3Audio && (int)_ac3ChannelMode >= 0 && (int)_ac3ChannelMode < channelModeMatrix.Length
        ? channelModeMatrix[(int)_ac3ChannelMode] : _mode.ToString();
      return string.Format("{0} {1} {2}bps {3}Hz", _audioType, mode, _bitrate, _samplingrate);
    }

    public static bool operator != (AudioFormatArea ts1, AudioFormatArea ts2)
    {
      return !(ts1 == ts2);
    }
    public static bool operator ==(AudioFormatArea ts1, AudioFormatArea ts2)
    {
      // Equal formats: same type, mode, rates and AC3/AAC details (positions don't count).
      if (ReferenceEquals(ts1, ts2))
        return true;
      // This is reached only when exactly one side is null, because two nulls already matched by
      // reference.
      if (ReferenceEquals(ts1, null) || ReferenceEquals(ts2, null))
        return false;
      // Every field is compared for every type, so the AC3 and AAC fields must also match when
      // comparing MPEG areas.
      return ts1._audioType == ts2._audioType && ts1._mode == ts2._mode && ts1._bitrate == ts2._bitrate &&
             ts1._samplingrate == ts2._samplingrate && ts1._ac3ChannelMode == ts2._ac3ChannelMode &&
             ts1._ac3LfMode == ts2._ac3LfMode && ts1.AacIdIdx == ts2.AacIdIdx && ts1.ProfileIdx == ts2.ProfileIdx &&
             ts1.AacIsLATM == ts2.AacIsLATM;
    }
  }

  public class AudioFormatList : BaseAreaList<AudioFormatArea, AudioFormatList>
  {
    public AudioFormatArea GetAudioFormatArea(Timestamp timestamp)
    {
      // The area that holds the time (start included, end excluded), or null.
      foreach (AudioFormatArea area in this)
      {
        // An area missing either time is skipped. The end is excluded, so an area from 0 s to 10 s
        // does not hold 10 s. With overlapping areas, the first in list order wins.
        if (area.StartTime != null && area.EndTime != null && timestamp >= area.StartTime && timestamp < area.EndTime)
          return area;
      }
      return null;
    }
  }

}
