using System;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public class CutArea : BaseArea
  {
    #region Constructors

    public CutArea()
    {
    }

    /// <summary>
    /// Only the times are set. Start and End stay 0 until they are assigned, and Normalize would
    /// overwrite the times with values derived from 0.
    /// </summary>
    public CutArea(Timestamp startTime, Timestamp endTime)
    {
      StartTime = startTime;
      EndTime = endTime;
    }

    #endregion

    #region Standard properties

		[XmlIgnore]
    public string IconSource { get; set; }

		[XmlIgnore]
    public string Name { get; set; }

    /// <summary>Title of the cut (a chapter or separator name).</summary>
    [XmlElement]
    public string Title { get; set; }

    /// <summary>Audio or other track the cut belongs to, if any.</summary>
    [XmlIgnore]
    public AudioTrack AudioTrack { get; set; }

    [XmlIgnore]
    public OtherTrack OtherTrack { get; set; }

    private Timestamp _startClean, _endClean, _endPts;

    /// <summary>Start of the cut on a clean frame; the start time unless set.</summary>
    [XmlIgnore]
    public Timestamp StartClean
    {
      get { return _startClean ?? StartTime; }
      set { _startClean = value; }
    }

    /// <summary>End of the cut on a clean frame; the end time unless set.</summary>
    [XmlIgnore]
    public Timestamp EndClean
    {
      get { return _endClean ?? EndTime; }
      set { _endClean = value; }
    }

    /// <summary>Presentation time of the last frame of the cut; the end time unless set.</summary>
    [XmlIgnore]
    public Timestamp EndPts
    {
      get { return _endPts ?? EndTime; }
      set { _endPts = value; }
    }

    /// <summary>Bytes of the source the cut spans.</summary>
    [XmlIgnore]
    public long LengthSourceBytes
    {
      get { return Length; }
    }

    /// <summary>Play times (ms) of the cut on the cut-down time line.</summary>
    [XmlIgnore]
    public double PlayTimeFrom { get; set; }

    [XmlIgnore]
    public double PlayTimeTo { get; set; }

		#endregion

    #region Interface ICloneable

    /// <summary>
    /// Clone the data
    /// </summary>
    /// <returns>A clone</returns>
    public override object Clone()
    {
      CutArea result = (CutArea)base.Clone();
      result.Name = Name;
      result.IconSource = IconSource;
      result.Title = Title;
      result.AudioTrack = AudioTrack;
      result.OtherTrack = OtherTrack;
      result._startClean = _startClean;
      result._endClean = _endClean;
      result._endPts = _endPts;
      result.PlayTimeFrom = PlayTimeFrom;
      result.PlayTimeTo = PlayTimeTo;
      return result;
    }

		#endregion

		#region Public methods

    /// <summary>
    /// Uses the default time format and always adds the ": " prefix, even when Description is null.
    /// </summary>
    public string ToStringSimple()
    {
      return this.Description + ": " + this.StartTime.ToString() + " - " + this.EndTime.ToString();
    }

		#endregion
	}
}
