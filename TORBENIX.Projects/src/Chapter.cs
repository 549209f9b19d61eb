using System;
using TORBENIX.Basics;

using System.Xml.Serialization;

namespace TORBENIX.Projects
{
  /// <summary>
  /// One Chapter in a title
  /// </summary>
  public class Chapter :  BaseArea, ICloneable, IComparable
  {
    #region Private variables

    private string _name;
    private string _nameChapter;
    private string _imageFilename;

    #endregion
    
    #region Constructors

    /// <summary>
    /// Parameterless constructor, needed by XmlSerializer and by Activator in BaseArea.Clone.
    /// </summary>
    public Chapter()
    {
    }

    /// <summary>
    /// Build an item
    /// </summary>
    /// <param name="position">PTS position for this chapter</param>
    /// <param name="time">Timestamp position for this chapter</param>
    public Chapter(long position, Timestamp time)
    {
      Start = position;
      StartTime = time;
    }
    
    #endregion

    #region Standard properties

		[XmlAttribute]
    public string Name
    {
			get { return _name; }
        set { _name = value; }
    }

		[XmlAttribute]
		public string NameChapter
		{
			get { return _nameChapter; }
			set { _nameChapter = value; }
		}

		[XmlAttribute]
		public string ImageFilename
		{
			get { return _imageFilename; }
			set { _imageFilename = value; }
		}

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
    /// Convert an item into a printable string
    /// </summary>
    /// <param name="format">Time format</param>
    /// <returns>A printable string</returns>
    public override string ToString(string format)
    {
      // Start is padded to at least 3 digits, so 7 prints as 007.
      return string.Format("{0} {1:000}: {2}", Name, Start, StartTime.ToString(format));
    }

    #endregion
    
    #region Interface ICloneable

    /// <summary>
    /// Clone the data
    /// </summary>
    /// <returns>A clone</returns>
    public override object Clone()
    {
      // Copies the fields by hand instead of calling base.Clone, so export positions are not
      // carried over, while ImageFilename and NameChapter are.
      Chapter newObject = new Chapter();
      newObject._name = _name;
      newObject._nameChapter = _nameChapter;
      newObject.Start = this.Start;
      newObject.End = this.End;
      newObject.StartTime = (Timestamp)this.StartTime.Clone();
      newObject.EndTime = (Timestamp)this.EndTime.Clone();
      newObject._imageFilename = _imageFilename;
      return newObject;
    }
    
    #endregion

    #region IComparable Members

    /// <summary>
    /// Compare two elements
    /// </summary>
    /// <param name="obj">Element to compare to</param>
    /// <returns>-1 if the element is less, 0 if it's identical, 1 if it's greater</returns>
    public new int CompareTo(object obj)
    {
      if (Start < ((Chapter)obj).Start)
        return -1;
      else if (Start == ((Chapter)obj).Start)
        return 0;
      else
        return 1;
    }

    #endregion
	}
}
