/*
 * Option enums for control files: splitting, output format, container, and the green, yellow or
 * red rating of a handling.
 */
namespace TORBENIX.Basics.Controlfile
{
	public enum SplitSettings
	{
		NoSplit,
		SplitBySize
	}

	public enum OutputDefFormat
	{
		Default
	}

	public enum Container
	{
		TS,
		M2TS,
		MPEGPS,
		MP4
	}

	public enum HandlingStatus
	{
		Unknown,
		Green,
		Yellow,
		Red
	}
}
