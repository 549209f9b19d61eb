using TORBENIX.Projects;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Track type of a Humax recording with AVC video ("AVCS"); any other type is taken as HEVC.
	/// </summary>
	internal static class HumaxMarker
	{
		public const TrackType AVCS = TrackType.H264Video;
	}
}
