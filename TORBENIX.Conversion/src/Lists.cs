namespace TORBENIX.Conversion
{
	/// <summary>
	/// The marker files of a Humax recording: its HDTV and SD control files. The muxers give a
	/// marker file without resolution a stand-in resolution and leave markers out of the bit rate.
	/// </summary>
	internal class MarkerList
	{
		public string FileNameHDTV { get; set; }
		public string FileNameSD { get; set; }

		public MarkerList(string fileNameHDTV, string fileNameSD)
		{
			FileNameHDTV = fileNameHDTV;
			FileNameSD = fileNameSD;
		}
	}

	internal static class Lists
	{
		public static MarkerList MarkerListHumaxAVCS = new MarkerList("AVCS_control.hdtv", "AVCS_control.sd");
		public static MarkerList MarkerListHumaxHEVC = new MarkerList("HEVC_control.hdtv", "HEVC_control.sd");
	}
}
