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
