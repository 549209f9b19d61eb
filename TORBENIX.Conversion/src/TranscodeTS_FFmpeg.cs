/*
 * Prepares a transcoder command line and handles its text output. The constructor builds _argument
 * from the video type and the two file names, stores the progress sink and title numbers, and
 * reports the title. The error-output handler uses those stored values for each progress report,
 * while standard output lines are all logged as information.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using TORBENIX.Basics;
using TORBENIX.Projects;
using Tools=TORBENIX.TS.Tools;

namespace TORBENIX.Conversion
{
	public partial class TranscodeTS_FFmpeg
	{
		#region Declarations
		#pragma warning disable 0169, 0414, 1591
		private string _argument;
		private long _limitTime;
		private IProgress _progress;
		private int _curTitle;
		private int _maxTitle;
		#pragma warning restore 0169, 0414, 1591
		#endregion

		#region DynamicTranscodeOutput
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DynamicTranscodeOutput(string line)
		{
			Message.AddInformation(ProtectedStringEx.Empty, new ProtectedStringEx("Transcoder: " + line));
		}
		#endregion

		#region DynamicTranscodeErrorOutput
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DynamicTranscodeErrorOutput(string line, Process proc)
		{
			try
			{
				if (line.Length > 0)
				{
					// When DynamicProgress returns true, the line counts as handled and nothing
					// more is done. Every other line reports progress and then gets one message or
					// none.
					if (!DynamicProgress(line))
					{
						int nextTime = (int)(10_000 * _progress.BaseFactor());
						_progress.ReportProgress(-1, _curTitle, _maxTitle, nextTime / 100.0, TimeSpan.FromTicks(Timestamp.TicksPerMillisecond * (nextTime / Timestamp.TicksPerMillisecond)));

						// While Tools.DynamicProgressRegExTime() returns non-null, every line is
						// logged: as information only when it contains ", speed=10x" in any case,
						// and as a warning otherwise. After that, "Duration:" lines are dropped
						// and "raise 3" lines warn.
						if (Tools.DynamicProgressRegExTime() != null)
						{
							if (line.Contains(", speed=10x", StringComparison.InvariantCultureIgnoreCase))
								Message.AddInformation(ProtectedStringEx.Empty, "Transcoder: " + line);
							else
								Message.AddWarning(ProtectedStringEx.Empty, "Transcoder: " + line);
						}
						else if (line.Contains("Duration:"))
						{
						}
						else if (line.Contains("raise 3"))
							Message.AddWarning(ProtectedStringEx.Empty, "Transcoder: " + line);
						else
							Message.AddInformation(ProtectedStringEx.Empty, "Transcoder: " + line);
					}
				}
			}
			catch // because of MC-Bug with protection: 'index out of bound' etc.
			{
			}
		}
		#endregion

		#region Constructor
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TranscodeTS_FFmpeg(TrackType videoType, string inputFilename, string outputFilename, IProgress progress, int curTitle, int maxTitle)
		{
			// discardcorrupt drops corrupt packets, genpts generates missing timestamps, and
			// igndts ignores DTS. The CUDA decoder follows the video type; the stream is taken
			// for what the decoder decodes, so another type gets none.
			_argument = @"-fflags +discardcorrupt+genpts+igndts -hwaccel cuda";
			if (videoType == TrackType.H264Video)
				_argument += @" -c:v h264_cuvid"; // h264
			else if (videoType == TrackType.H265Video)
				_argument += @" -c:v hevc_cuvid";
			else if (videoType == TrackType.MpegVideo)
				_argument += @" -c:v mpeg2_cuvid";

			// Paths are wrapped in double quotes so names with spaces stay one argument. -c copy
			// copies the streams, and the canvas size comes from Tools.csResolution._1080p.
			_argument += @" -noautorotate -canvas_size " + // optional
						 Tools.csResolution._1080p.W.ToString("d") + "x" +
						 Tools.csResolution._1080p.H.ToString("d") +
						 @" -analyzeduration 2147483647 -probesize 214748363" +
						 $@" -i ""{inputFilename}"" -q:v 1 -c copy -timecode_frame_start 0" +
						 $@" ""{outputFilename}""";

			_progress = progress;
			_curTitle = curTitle;
			_maxTitle = maxTitle;
			
			_progress.ReportTitle(curTitle, maxTitle, new ProtectedStringEx("Transcoding..."), ProtectedStringEx.Empty);
		}
		#endregion
	}
}
