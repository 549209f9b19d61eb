/*
 * Passes text to the ReportEvent callback only when DoLog is true and a callback is set, ignoring
 * its return value.
 */
using System;

namespace TORBENIX.TS
{
	public static class BinaryReaderEventLogger
	{
		public static bool DoLog = false;

		public static Func<string, string> ReportEvent = null;

		public static void DoReport(string text)
		{
			if (DoLog && ReportEvent != null)
			{
				ReportEvent(text);
			}
		}
	}
}
