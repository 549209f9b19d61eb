using System;
using System.IO;
using log4net.Appender;
using log4net.Layout;
using log4net.ObjectRenderer;

namespace TORBENIX.Basics
{
	/// <summary>
	/// Error ids handed to Log.Progress (range 0-1000 of LogMessageEventArgs).
	/// </summary>
	public enum ErrorToken
	{
		Unknown = 0
	}

	/// <summary>
	/// Warning ids handed to Log.Progress (Log adds 1000 to them).
	/// </summary>
	public enum WarningToken
	{
		Unknown = 0
	}

	/// <summary>
	/// Keeps the last error that happened and builds the messages of error and warning tokens.
	/// </summary>
	public static class ErrorTracker
	{
		/// <summary>
		/// The message of the last error set; empty while none is set.
		/// </summary>
		public static string Current { get; private set; } = string.Empty;

		public static void SetError(Exception ex)
		{
			Current = ex.Message;
		}

		public static string GetMessage(ErrorToken token, object[] values)
		{
			return BuildMessage("Error " + token, values);
		}

		public static string GetMessage(WarningToken token, object[] values)
		{
			return BuildMessage("Warning " + token, values);
		}

		static string BuildMessage(string head, object[] values)
		{
			if (values == null || values.Length == 0)
				return head;
			return head + ": " + string.Join(", ", values);
		}
	}

	/// <summary>
	/// Folders the program writes to.
	/// </summary>
	public static class Folders
	{
		static string _log;

		/// <summary>
		/// The log folder, with a trailing separator; created on first read.
		/// </summary>
		public static string Log
		{
			get
			{
				if (_log == null)
					Log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenvobex", "TORBENIX-Studio", "Log");
				return _log;
			}
			set
			{
				_log = value.EndsWith(Path.DirectorySeparatorChar.ToString()) ? value : value + Path.DirectorySeparatorChar;
				Directory.CreateDirectory(_log);
			}
		}
	}

	/// <summary>
	/// File names the program writes to.
	/// </summary>
	public static class FileNames
	{
		public const string LogFile = "TORBENIX.log";
	}

	/// <summary>
	/// Renders the objects handed to the log as their text.
	/// </summary>
	public class TorbenixLogRenderer : IObjectRenderer
	{
		public void RenderObject(RendererMap rendererMap, object obj, TextWriter writer)
		{
			writer.Write(obj == null ? string.Empty : obj.ToString());
		}
	}

	/// <summary>
	/// The log file appender: writes with the given pattern from the given level on into the file of the
	/// stream handed over, and rolls the file over when it grows beyond the limits set by ApplyLimits.
	/// </summary>
	public class TorbenixRollingFileAppender : RollingFileAppender
	{
		public TorbenixRollingFileAppender(string conversionPattern, Log.Level threshold, FileStream stream)
		{
			// The stream was opened (and emptied) by the caller; the appender reopens the file by name,
			// appending, so that Close and ActivateOptions (Log.Detach / Log.Attach) can release and retake it.
			string fileName = stream.Name;
			stream.Dispose();

			Layout = new PatternLayout(conversionPattern);
			Threshold = TORBENIX.Basics.Log.ConvertLevel(threshold);
			File = fileName;
			AppendToFile = true;
			StaticLogFileName = true;
			RollingStyle = RollingMode.Size;
			ImmediateFlush = true;
			ActivateOptions();
		}

		public void ApplyLimits(int maxFileBytes, int maxFiles)
		{
			MaxFileSize = maxFileBytes;
			MaxSizeRollBackups = maxFiles;
		}
	}
}
