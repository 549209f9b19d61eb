/*
 * Audio track that differs from its base only by the Dts track type set at construction; cloning
 * uses the base clone.
 */
using System;
using System.Xml.Serialization;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
	public class DtsAudioTrack : AudioTrack
	{
    #region ICloneable

		public override object Clone()
		{
      return (DtsAudioTrack)base.Clone();
		}
    
		#endregion

    #region Constructor

    public DtsAudioTrack()
      : base()
    {
      TrackType = Projects.TrackType.Dts;
    }

    #endregion
	}
}
