using System;
using System.Xml.Serialization;
using System.Windows;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  /// <summary>
  /// The values are float approximations: 1.3333 is about 4/3 and 1.7778 is about 16/9.
  /// </summary>
  public static class AspectRatioFloat
  {
    public const float AR_Square = 1f;
    public const float AR_4_3 = 1.3333f;
    public const float AR_16_9 = 1.7778f;
    public const float AR_221_1 = 2.3333f;

    public static float ConvertAspectRatio(AspectRatio ar)
    {
      throw new ApplicationException();
    }
  }

  public class AudioFormatArea : BaseArea
  {
    /// <summary>
    /// Each format area records the audio parameters that apply over its range.
    /// </summary>
    TrackType _audioType;
    int _mode;
    int _bitrate;
    int _samplingrate;

    Ac3AudioTrack.Ac3Mode _ac3ChannelMode;
    Ac3AudioTrack.LfMode _ac3LfMode;

    /// <summary>
    /// Position n holds the name of Ac3Mode value n, so an (int) cast can be used as the index.
    /// Keep this in the same order as the enum.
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
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    [XmlElement]
    public int Mode
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    [XmlElement]
    public int Bitrate
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    [XmlElement]
    public int Samplingrate
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    [XmlElement]
    public Ac3AudioTrack.Ac3Mode Ac3ChannelMode
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    [XmlElement]
    public Ac3AudioTrack.LfMode Ac3LfMode
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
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
      throw new ApplicationException();
    }

    // fot legacy MakeMKV
    public AudioFormatArea(int mode, int bitrate, int samplingrate)
    {
      throw new ApplicationException();
    }

    public AudioFormatArea(int mode, int aacProfileIndex, int aacIndex, int samplerate, bool isLatm)
    {
      throw new ApplicationException();
    }

    public AudioFormatArea(TrackType type, int bitrate, int samplingrate)
    {
      throw new ApplicationException();
    }

    /// <summary>
    /// The AC3 constructor takes channel mode and LFE flag in place of a numeric mode.
    /// </summary>
    public AudioFormatArea(Ac3AudioTrack.Ac3Mode channelMode, Ac3AudioTrack.LfMode lfMode, int bitrate, int samplingrate)
    {
      throw new ApplicationException();
    }

    public override object Clone()
    {
      throw new ApplicationException();
    }

    public override string ToString()
    {
      throw new ApplicationException();
    }

    /// <summary>
    /// == and != are overloaded, so write comparisons with null as (object)x == null to avoid
    /// calling the operator.
    /// </summary>
    public static bool operator != (AudioFormatArea ts1, AudioFormatArea ts2)
    {
      throw new ApplicationException();
    }
    public static bool operator ==(AudioFormatArea ts1, AudioFormatArea ts2)
    {
      throw new ApplicationException();
    }
  }

  public class AudioFormatList : BaseAreaList<AudioFormatArea, AudioFormatList>
  {
    /// <summary>
    /// Returns the format area that applies at the given timestamp.
    /// </summary>
    public AudioFormatArea GetAudioFormatArea(Timestamp timestamp)
    {
      throw new ApplicationException();
    }
  }

}
