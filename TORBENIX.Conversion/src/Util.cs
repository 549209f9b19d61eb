using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Conversion helpers of the muxers; for them this Util is found before TORBENIX.Basics.Util.
	/// </summary>
	internal static class Util
	{
		/// <summary>
		/// The muxer's stream type (mct*) of a track type; 0 for a type the muxer does not take.
		/// </summary>
		public static int ConvType(TrackType trackType)
		{
			switch (trackType)
			{
				case TrackType.MpegAudio:
					return Mp4Muxer.mctMPEG1A;
				case TrackType.Ac3Audio:
					return Mp4Muxer.mctAC3;
				case TrackType.EAc3Audio:
					return Mp4Muxer.mctAC3_DDPlus;
				case TrackType.AacAudio:
					return Mp4Muxer.mctAAC_ADTS;
				case TrackType.Helper_AacLATMAudio:
					return Mp4Muxer.mctAAC_LATM;
				case TrackType.MpegVideo:
					return Mp4Muxer.mctMPEG2V;
				case TrackType.H264Video:
					return Mp4Muxer.mctH264;
				case TrackType.H265Video:
					return Mp4Muxer.mctHEVC;
				default:
					return 0;
			}
		}
	}
}
