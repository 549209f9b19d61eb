using System;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
	/// <summary>
	/// Bluray subtitle track, Active = false => don't move to final video stream
	///                        Active = true  => move to the final video stream
	/// </summary>
	public class BdSubtitleTrack : OtherTrack
  {
    #region Constructor

    /// <summary>
    /// Bluray subtitles start inactive and are marked as carrying PTS.
    /// </summary>
    public BdSubtitleTrack() : base()
		{
      TrackType = Projects.TrackType.BdSubtitle;
      // The Active setter accepts false for any track type. BdSubtitle is one of the types that
      // may later be set to true.
      Active = false;
      HasPts = true;
		}

    #endregion Constructor

		#region ICloneable

		/// <summary>
    /// Clone the item.
    /// </summary>
    /// <returns>A clone of the current item.</returns>
    public override object Clone()
		{
      BdSubtitleTrack result = (BdSubtitleTrack)base.Clone();
			return result;
		}

    #endregion

    #region ToString
    
    /// <summary>
    /// Return a string with a description of the object.
    /// </summary>
    /// <returns>A string describing the object.</returns>
    public override string ToString()
    {
      // Prints the PID twice, in hex and in decimal. For example, PID 4608 gives 0x1200 (4608).
      return string.Format("BLURAY SUBTITLE: 0x{0:x} ({1}) (Original track {2}))", PID, PID, OriginalTrackNumber);
    }

    #endregion
	}
}
