using System;
using System.Xml;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
	/// <summary>
	/// Bluray/MKV track, Active = false => don't move to final video stream
	///                   Active = true  => move to the final video stream
	/// </summary>
	public class OtherTrack : Track
	{
    #region Private variables

    private string _langCode;
    private bool _active;
    private bool _hasPts;

    #endregion

    #region Constructor

    public OtherTrack() : base()
		{
      TrackType = Projects.TrackType.Other;
      // Set through the field, so it skips the Active setter's type check.
      _active = true;
		}

    #endregion Constructor

    public string ImageSourceByTrackType
    {
      get
      {
        switch (TrackType)
        {
          case Projects.TrackType.Subtitle:
            return IconHelper.Subtitles;
          default:
            return IconHelper.Movie;
        }
      }
    }

    #region Serialization props/fields

    [XmlElement]
    public bool Active
    {
      get
      {
        return _active;
      }
      // Only the main track, BdSubtitle and GraphicSubtitle may be active. Every other type is
      // forced to false, whatever value is passed.
      set
      {
        // The result depends on IsMain and TrackType at the time of the call, so set those before
        // Active.
        if (!(IsMain || TrackType == Projects.TrackType.BdSubtitle || TrackType == Projects.TrackType.GraphicSubtitle))
          _active = false;
        else
          _active = value;
      }
    }

    /// <summary>
    /// true if pvr file includes PTS for subtitles
    /// </summary>
    [XmlElement]
    public bool HasPts
    {
      get { return _hasPts; }
      set { _hasPts = value; }
    }

    [XmlElement]
    public string LanguageCode
    {
      // An unset code reads as "ind". Language is only updated by the setter.
      get { return (_langCode != null ? _langCode : "ind"); }
      set
      {
        _langCode = value;
        Language = Languages.LanguageCodeToNameLookup(_langCode);
      }
    }

    [XmlIgnore]
    public string OtherTrackInfo { get; set; }

    #endregion
    
    #region ICloneable

    /// <summary>
    /// Clone the item.
    /// </summary>
    /// <returns>A clone of the current item.</returns>
    public override object Clone()
		{
      OtherTrack result = (OtherTrack)base.Clone();
      // Goes through the setter again, so the copy's active state is rechecked against its own
      // IsMain and TrackType.
      result.Active = Active;
			return result;
		}

    #endregion
	}
}
