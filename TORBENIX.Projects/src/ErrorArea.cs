/*
 * Area marking where an error was detected, with a name, the PIDs of affected tracks and a
 * converted flag that also feeds UI opacity and visibility values. Each new instance gets a fresh
 * GUID string as ID, and Clone copies it, so a clone keeps the same ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
	public partial class ErrorArea : BaseArea
	{
		[XmlIgnore]
		public string ID { get; private set; }

    [XmlIgnore]
    private string _name;
    private List<long> _PidList;

    #region Standard properties
    
    [XmlAttribute]
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    #endregion

    /// <summary>
    /// Converted areas show at full opacity and others at half; the visibility variant uses Hidden
    /// rather than Collapsed, so unconverted items keep their layout space.
    /// </summary>
    [XmlIgnore]
    public double IsConvertedAsOpacity { get { return IsConverted ? 1 : 0.5; } }

    [XmlIgnore]
    public Visibility IsConvertedAsVisibility { get { return IsConverted ? Visibility.Visible : Visibility.Hidden; } }

		[XmlIgnore]
		public bool IsConverted { get; set; }

    public ErrorArea()
    {
      ID = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// List of track where error detected
    /// </summary>
    [XmlArray]
    public List<long> PidList
    {
      get { return _PidList; }
      set { _PidList = value; }
    }

    /// <summary>
    /// List of track where error detected
    /// </summary>
    [XmlIgnore]
    public List<long> CheckedTracks
    {
      get;
      set;
    }

    #region Interface ICloneable

    /// <summary>
    /// Clone the data
    /// </summary>
    /// <returns>A clone</returns>
    public override object Clone()
    {
      ErrorArea newObject = (ErrorArea)base.Clone();
      newObject._name = _name;
      newObject.ID = ID;
      return newObject;
    }

		#endregion
	}
}
