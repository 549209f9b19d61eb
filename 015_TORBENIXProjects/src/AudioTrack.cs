using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public class AudioTrack : Track
  {
    /// <summary>
    /// New tracks start active and selected, at 384 bitrate, 48000 sampling rate and mode 6, until
    /// real values are assigned.
    /// </summary>
    bool _active = true;
    bool _selected = true;
    int _bitrate = 384;
    int _samplingrate = 48000;
    int _mode = 6;
    int _delay;
    string _languageCode;

    AudioFormatList _formatList;

    /// <summary>
    /// Derived for display only; it is never written to the project file.
    /// </summary>
    [XmlIgnore]
    public string AudioTrackInfo
    { get { throw new ApplicationException(); } }

    /// <summary>
    /// This returns the visibility for the indicator that says if the
    /// AudioTrack (or Navi Button AudioIdx) is selected or not.
    /// </summary>
    [XmlIgnore]
    public System.Windows.Visibility SelectedAsVisibility
    {
      get { throw new ApplicationException(); }
    }

    public AudioTrack()
    {
      throw new ApplicationException();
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
    public int Mode
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    [XmlElement]
    public int Delay
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    [XmlElement]
    public bool Active
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    /// <summary>
    /// The selection state is not saved, so every loaded track starts with the default of true.
    /// </summary>
    [XmlIgnore]
    public bool Selected
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }


    [XmlElement]
    public string LanguageCode
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    /// <summary>
    /// Saved as a FormatList element holding one child per format area.
    /// </summary>
    [XmlArray("FormatList")]
    public AudioFormatList FormatList
    {
      get { throw new ApplicationException(); }
      set { throw new ApplicationException(); }
    }

    /// <summary>
    /// The conversion choice is not saved with the project.
    /// </summary>
    [XmlIgnore]
    public ConvertToAc3Type ConvertToAc3 { get; set; }

    public enum ConvertToAc3Type { None, OnTheFly, CutPost};


    public override object Clone()
    {
      throw new ApplicationException();
    }

    /// <summary>
    /// The result depends on the video track as well as this track's own format list.
    /// </summary>
    public AudioFormatArea GetFinalAudioFormat(VideoTrack videoTrack)
    {
      throw new ApplicationException();
    }
  }

  internal class PIDComparer : IComparer<AudioTrack>
  {
    /// <summary>
    /// The explicit interface implementation can be reached only through an
    /// IComparer&lt;AudioTrack&gt; reference, for example when it is passed to List.Sort.
    /// </summary>
    int IComparer<AudioTrack>.Compare(AudioTrack x, AudioTrack y)
    {
      throw new ApplicationException();
    }
  }
}
