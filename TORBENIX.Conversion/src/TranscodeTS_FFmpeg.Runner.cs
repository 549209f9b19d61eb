using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using TORBENIX.Basics;
using Tools=TORBENIX.TS.Tools;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// The run of the transcoder: starts ffmpeg with the arguments the constructor built and feeds
	/// its output to the parsers.
	/// </summary>
	public partial class TranscodeTS_FFmpeg
	{
		/// <summary>
		/// The ffmpeg program; found on the PATH unless set.
		/// </summary>
		public static string FFmpegPath = "ffmpeg";

		private static readonly Regex _regExDuration = new Regex(@"Duration:\s*(\d+):(\d{2}):(\d{2}(?:\.\d+)?)");

		#region Transcode
		/// <summary>
		/// Runs ffmpeg and waits for it. Returns its exit code (0: done), or -1 when it could not
		/// be started; any other outcome is also reported as an error message.
		/// </summary>
		public int Transcode()
		{
			ProcessStartInfo info = new ProcessStartInfo(FFmpegPath, _argument)
			{
				UseShellExecute = false,
				CreateNoWindow = true,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};

			using (Process proc = new Process { StartInfo = info })
			{
				proc.OutputDataReceived += (sender, e) => { if (e.Data != null) DynamicTranscodeOutput(e.Data); };
				proc.ErrorDataReceived += (sender, e) => { if (e.Data != null) DynamicTranscodeErrorOutput(e.Data, proc); };

				try
				{
					proc.Start();
				}
				catch (Win32Exception ex)
				{
					Message.AddError(ProtectedStringEx.Empty, "Transcoder: " + FFmpegPath + " could not be started: " + ex.Message);
					return -1;
				}

				// ffmpeg reads no answers from here: a question (e.g. overwrite?) gets "no".
				proc.StandardInput.Close();
				proc.BeginOutputReadLine();
				proc.BeginErrorReadLine();
				proc.WaitForExit();

				if (proc.ExitCode != 0)
					Message.AddError(ProtectedStringEx.Empty, "Transcoder: ffmpeg ended with exit code " + proc.ExitCode);
				return proc.ExitCode;
			}
		}
		#endregion

		#region DynamicProgress
		/// <summary>
		/// Takes ffmpeg's progress lines: "Duration:" gives the length of the input, "time=" the
		/// time reached, reported as progress. True for a line it took.
		/// </summary>
		private bool DynamicProgress(string line)
		{
			Match match = _regExDuration.Match(line);
			if (match.Success)
			{
				_limitTime = ToTime(match).Ticks;
				return true;
			}

			match = Tools.DynamicProgressRegExTime().Match(line);
			if (!match.Success)
				return false;

			TimeSpan time = ToTime(match);
			double percent = (_limitTime > 0) ? Math.Min(100.0, time.Ticks * 100.0 / _limitTime) : 0.0;
			_progress.ReportProgress(-1, _curTitle, _maxTitle, percent, time);
			return true;
		}

		private static TimeSpan ToTime(Match match)
		{
			return TimeSpan.FromHours(int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)) +
				   TimeSpan.FromMinutes(int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)) +
				   TimeSpan.FromSeconds(double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture));
		}
		#endregion
	}
}
