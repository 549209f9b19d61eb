/*
 * Audio track with the EAc3 track type set at construction and an extra LfMode value that is
 * serialized, copied by Clone and appended after "; " to the base string.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  public class EAc3AudioTrack : AudioTrack
  {
    #region Serialization props/fields
    
    [XmlElement]
    public Ac3AudioTrack.LfMode LfMode { get; set; }

    #endregion

    #region ICloneable

    public override object Clone()
    {
      EAc3AudioTrack result = (EAc3AudioTrack)base.Clone();
      result.LfMode = LfMode;
      return result;
    }

    #endregion

    #region ToString

    public override string ToString()
    {
      return base.ToString() + "; " + LfMode.ToString();
    }

    #endregion

    #region Constructor

    public EAc3AudioTrack()
      : base()
    {
      TrackType = Projects.TrackType.EAc3;
    }
    #endregion
  }
}
