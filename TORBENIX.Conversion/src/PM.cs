namespace TORBENIX.Conversion
{
	/// <summary>
	/// Position of a muxer input in the list of file names: the video file first, then up to four
	/// audio files.
	/// </summary>
	internal enum PM
	{
		Video = 0,
		A1 = 1,
		A2 = 2,
		A3 = 3,
		A4 = 4
	}
}
