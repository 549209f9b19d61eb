using System;
using TORBENIX.Basics;

using System.Xml.Serialization;

namespace TORBENIX.Projects
{
  /// <summary>
  /// Một vùng nào đó trong track (cắt, xem, ...)
  /// </summary>
  public class BaseArea : ICloneable, IComparable
  {
    #region Serialize properties

    private long _start, _end;
    private long _startExportedAtTp;
    private long _endExportedAtTp;
    private Timestamp _startTime, _endTime;
    
    #endregion
    
    #region Standard properties

    /// <summary>
    /// Description is runtime-only text, so it is lost after an XML round trip and ToString falls
    /// back to the bare time range.
    /// </summary>
    [XmlIgnore]
    public string Description { get; set; }

		[XmlElement]
    public long Start
    {
      get { return _start; }
      set { _start = value; }
    }

		[XmlElement]
    public long End
    {
      get { return _end; }
      set { _end = value; }
    }

    /// <summary>
    /// Export positions are not serialized, so they are zero after the area is loaded from XML.
    /// </summary>
    [XmlIgnore]
    public long StartExportedAtTp
    {
      get { return _startExportedAtTp; }
      set { _startExportedAtTp = value; }
    }

    [XmlIgnore]
    public long EndExportedAtTp
    {
      get { return _endExportedAtTp; }
      set { _endExportedAtTp = value; }
    }

		[XmlElement]
    public Timestamp StartTime
    {
      get { return _startTime; }
      set { _startTime = value; }
    }

		[XmlElement]
    public Timestamp EndTime
    {
      get { return _endTime; }
      set { _endTime = value; }
    }

    /// <summary>
    /// Computed from the timestamps, not from Start/End, so it goes stale if Start or End change
    /// without Normalize.
    /// </summary>
    [XmlIgnore]
    public Timestamp Duration
    {
      get { return new Timestamp(_endTime.TotalMSeconds - _startTime.TotalMSeconds); }
    }

    /// <summary>
    /// Length is measured in position units. It is negative if End is before Start.
    /// </summary>
    [XmlIgnore]
    public long Length { get { return _end - _start; } }

    #endregion

    #region Public methods

    /// <summary>
    /// Convert an item into a printable string
    /// </summary>
    /// <returns>A printable string</returns>
    public override string ToString()
    {
      return ToString(Message.StandardFormat);
    }
    
    /// <summary>
    /// Convert the area into a printable string using the given time format
    /// </summary>
    /// <returns></returns>
    public virtual string ToString(string format)
    {
      // A null Description omits the prefix. An empty one still prints ": " before the range.
      if (Description == null)
        return this.StartTime.ToString(format) + " - " + this.EndTime.ToString(format);
      else
        return this.Description + ": " + this.StartTime.ToString(format) + " - " + this.EndTime.ToString(format);
    }

    /// <summary>
    /// Reformat area, assume that Start and End are correct, ClosedGop, units,
    /// and set times from positions
    /// </summary>
    public void Normalize()
    {
      StartTime = Timestamp.Parse(Start);
      EndTime = Timestamp.Parse(End);
    }

    #endregion

    #region Interface ICloneable

    /// <summary>
    /// Clone :-)
    /// </summary>
    /// <returns>Clone</returns>
    public virtual object Clone()
    {
      // Creates the runtime type through its public parameterless constructor, so subclasses that
      // override Clone still get the base fields copied. StartTime and EndTime must be non-null
      // here.
      BaseArea newObject = (BaseArea)Activator.CreateInstance(GetType());
      newObject._endExportedAtTp = _endExportedAtTp;
      newObject._startExportedAtTp = _startExportedAtTp;
      newObject._end = _end;
      newObject._start = _start;
      newObject._startTime = (Timestamp)_startTime.Clone();
      newObject._endTime = (Timestamp)_endTime.Clone();
      return newObject;
    }

    #endregion

    #region IComparable Members

    /// <summary>
    /// Compare two elements
    /// </summary>
    /// <param name="obj">Element to compare to</param>
    /// <returns>-1 if the element is less, 0 if it's identical, 1 if it's greater</returns>
    public int CompareTo(object obj)
    {
      // Orders by Start only, so two areas with the same Start compare equal even when their ends
      // differ. obj must be a BaseArea or the cast throws.
      if (_start < ((BaseArea)obj)._start)
        return -1;
      else if (_start == ((BaseArea)obj)._start)
        return 0;
      else
        return 1;
    }

    #endregion
  }
}
