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
    { get { return ToString(); } }

    /// <summary>
    /// This returns the visibility for the indicator that says if the
    /// AudioTrack (or Navi Button AudioIdx) is selected or not.
    /// </summary>
    [XmlIgnore]
    public System.Windows.Visibility SelectedAsVisibility
    {
      get { return _selected ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden; }
    }

    public AudioTrack()
    {
      _formatList = new AudioFormatList();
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
    public int Mode
    {
      get { return _mode; }
      set { _mode = value; }
    }

    [XmlElement]
    public int Delay
    {
      get { return _delay; }
      set { _delay = value; }
    }

    [XmlElement]
    public bool Active
    {
      get { return _active; }
      set { _active = value; }
    }

    /// <summary>
    /// The selection state is not saved, so every loaded track starts with the default of true.
    /// </summary>
    [XmlIgnore]
    public bool Selected
    {
      get { return _selected; }
      set { _selected = value; }
    }


    [XmlElement]
    public string LanguageCode
    {
      get { return _languageCode; }
      set { _languageCode = value; }
    }

    /// <summary>
    /// Saved as a FormatList element holding one child per format area.
    /// </summary>
    [XmlArray("FormatList")]
    public AudioFormatList FormatList
    {
      get { return _formatList; }
      set { _formatList = value; }
    }

    /// <summary>
    /// The conversion choice is not saved with the project.
    /// </summary>
    [XmlIgnore]
    public ConvertToAc3Type ConvertToAc3 { get; set; }

    /// <summary>Type of the audio as text (AC3, AAC, ...).</summary>
    [XmlIgnore]
    public string AudioType
    {
      get { return TrackType.ToString(); }
    }

    /// <summary>Cut range of the audio in frames.</summary>
    [XmlIgnore]
    public int CutStart { get; set; }
    [XmlIgnore]
    public int CutEnd { get; set; }
    [XmlIgnore]
    public int CutLength { get; set; }

    [XmlIgnore]
    public CutList CutList { get; set; } = new CutList();

    /// <summary>Playing time of the source audio in seconds.</summary>
    [XmlElement]
    public double DurationSourceLength { get; set; }

    [XmlIgnore]
    public System.Collections.Specialized.StringCollection FileSegments { get; set; }

    /// <summary>Bytes of one audio frame.</summary>
    [XmlElement]
    public int FrameLength { get; set; }

    /// <summary>Bytes of the source audio, and of the part of it that is kept.</summary>
    [XmlElement]
    public long SizeSource { get; set; }
    [XmlElement]
    public long SizeSourceIntern { get; set; }

    /// <summary>
    /// Works out the kept part of the audio from the video's cut list: the share of the
    /// recording's playing time that the cuts keep, in bytes and in whole frames.
    /// </summary>
    public void RebuildPlayTimes(VideoTrack videoTrack)
    {
      CutList = new CutList();
      if (videoTrack.CutList == null || videoTrack.CutList.Count == 0 || videoTrack.Duration <= 0)
      {
        SizeSourceIntern = SizeSource;
        CutStart = 0;
        CutEnd = FrameLength > 0 ? (int)(SizeSource / FrameLength) : 0;
        CutLength = CutEnd;
        return;
      }
      foreach (CutArea area in videoTrack.CutList)
        CutList.Add((CutArea)area.Clone());
      double share = Math.Min(1.0, videoTrack.CutList.Duration.ToDouble() / videoTrack.Duration);
      SizeSourceIntern = (long)(SizeSource * share);
      long frames = FrameLength > 0 ? SizeSource / FrameLength : 0;
      CutStart = (int)(frames * Math.Min(1.0, videoTrack.CutList[0].StartTime.ToDouble() / videoTrack.Duration));
      CutLength = (int)(frames * share);
      CutEnd = CutStart + CutLength;
    }

    public enum ConvertToAc3Type { None, OnTheFly, CutPost};


    public override object Clone()
    {
      AudioTrack copy = (AudioTrack)base.Clone();
      if (_formatList != null)
      {
        copy._formatList = new AudioFormatList();
        foreach (AudioFormatArea area in _formatList)
          copy._formatList.Add((AudioFormatArea)area.Clone());
      }
      return copy;
    }

    /// <summary>
    /// The result depends on the video track as well as this track's own format list.
    /// </summary>
    public AudioFormatArea GetFinalAudioFormat(VideoTrack videoTrack)
    {
      // The format at the end of the last kept part, else the last known format.
      if (_formatList == null || _formatList.Count == 0)
        return null;
      if (videoTrack != null && videoTrack.CutList != null && videoTrack.CutList.Count > 0)
      {
        AudioFormatArea area = _formatList.GetAudioFormatArea(videoTrack.CutList[videoTrack.CutList.Count - 1].EndTime);
        if (area != null)
          return area;
      }
      return _formatList[_formatList.Count - 1];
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
      return x.PID.CompareTo(y.PID);
    }
  }
}
