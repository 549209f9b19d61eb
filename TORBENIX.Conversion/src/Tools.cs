using System.Text.RegularExpressions;

namespace TORBENIX.TS
{
	/// <summary>
	/// Values the transcoder builds its ffmpeg call from, and the pattern of ffmpeg's progress time.
	/// </summary>
	internal static class Tools
	{
		public static class csResolution
		{
			public static class _1080p
			{
				public const int W = 1920;
				public const int H = 1080;
			}
		}

		private static readonly Regex _regExTime = new Regex(@"time=\s*(\d+):(\d{2}):(\d{2}(?:\.\d+)?)", RegexOptions.Compiled);

		/// <summary>
		/// Matches the time reached in an ffmpeg progress line ("time=00:01:02.50"): hours, minutes, seconds.
		/// </summary>
		public static Regex DynamicProgressRegExTime()
		{
			return _regExTime;
		}
	}
}
