using System;
using System.Diagnostics;
using System.IO;
using System.Runtime;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository;
using log4net.Repository.Hierarchy;

namespace TORBENIX.Basics
{
	/// <summary>
	/// A class to make logging entries to a the file.
	/// </summary>
	public static class Log
	{
		static bool DummyMode;
		static ILoggerRepository _domain;
		static Log.Level MaxLogLevel;
		static FileAppender _appender;
		static ILogger _logger;
		static Type _currentType;
		static int _indentLevel;

		#region enum Level

		/// <summary>
		/// Log levels
		/// </summary>
		public enum Level
		{
			/// <summary>Will create a trace entry.</summary>
			Trace,
			/// <summary>Will create a debug entry.</summary>
			Debug,
			/// <summary>Will create a message entry.</summary>
			Message,
			/// <summary>Will create a info entry.</summary>
			Info,
			/// <summary>Will not be shown but indents messages following.</summary>
			Segment,
			/// <summary>Will create a warning entry.</summary>
			Warning,
			/// <summary>Will create an error entry.</summary>
			Error,
			/// <summary>Will create a fatal entry.</summary>
			Fatal,
			/// <summary>Will only write to track file.</summary>
			Track,
			/// <summary>Will only write to authoring file.</summary>
			Authroing,
			/// <summary>Will only write to isoimaging file.</summary>
			IsoImage,
			/// <summary>Will only write to compress file.</summary>
			Compress,
			/// <summary>Will only write to burn file.</summary>
			Burn,
			/// <summary>Will only write to link file.</summary>
			Link,
			/// <summary>Will only write to dolby file.</summary>
			Dolby,
			/// <summary>Will only write to recode file.</summary>
			Recode,
			/// <summary>Will create a verbose debug entry.</summary>
			Verbose,
			/// <summary>Will create an entry of a long listing.</summary>
			Endless,
			/// <summary>Will create a chatty entry (network details).</summary>
			Chatty,
			/// <summary>Will create an entry of a step.</summary>
			S1
		}

		#endregion

		#region exception handling

		#region public static void Write(Exception ex)

		public static void Write(Exception ex)
		{
			// Make sure Setup is called.
			if (!DummyMode)
				Setup();

			// Write the exception and its stack trace.
			Log.Write(Level.Error, "Exception occured:");
			using (Indenter())
			{
				if (!string.IsNullOrEmpty(ex.Message))
					Log.Write(Level.Error, "Message: {0}", ex.Message);
				if (!string.IsNullOrEmpty(ex.Source))
					Log.Write(Level.Error, "Source: {0}", ex.Source);
				if (!string.IsNullOrEmpty(ex.StackTrace))
					Log.Write(Level.Error, "StackTrace:\r\n{0}", ex.StackTrace);

				if (ex.InnerException != null)
				{
					Log.Write(Level.Error, "Inner Exception:");
					using (Indenter())
						TORBENIX.Basics.Log.Write(ex.InnerException);
				}
			}
		}

		#endregion

		#endregion

		#region max log level output

		#region public static void SetMaxLogLevel(Log.Level level)

		public static void SetMaxLogLevel(Log.Level level)
		{
			MaxLogLevel = level;
		}

		#endregion

		#region static bool LevelCheck(Level level)

		static bool LevelCheck(Level level)
		{
			return (int)level <= (int)MaxLogLevel;
		}

		#endregion

		#endregion

		#region write message methods

		#region normal write

		#region public static void Write(string message)

		public static void Write(string message)
		{
			Log.Write(Level.Debug, message);
		}

		#endregion

		#region public static void Write(Level level, string message)

		public static void Write(Level level, string message)
		{
			// Make sure Setup is called.
			if (!DummyMode)
				Setup();

			// Create indent mask and log message.
			Logger.Log(CurrentType, ConvertLevel(level), GetIndentString() + message, null);
		}

		#endregion

		#region public static void Write(Level level, string message, params object[] values)

		public static void Write(Level level, string message, params object[] values)
		{
			// Make sure Setup is called.
			if (!DummyMode)
				Setup();

			// Set all params.
			message = GetIndentString() + string.Format(message, values);
			Logger.Log(CurrentType, ConvertLevel(level), message, null);
		}

		#endregion

		#endregion

		#region progress

		#region public static void Progress(string message)

		public static void Progress(string message)
		{
			// 0 is our default value
			Progress(0, Level.Debug, message);
		}

		#endregion

		#region public static void Progress(ErrorToken token)

		public static void Progress(ErrorToken token)
		{
			// Use magic number for error messages
			Progress((int)token, Level.Error, ErrorTracker.Current);
		}

		#endregion

		#region public static void Progress(WarningToken token)

		public static void Progress(WarningToken token)
		{
			// Use magic number for warning messages
			Progress((int)token + 1000, Level.Warning, ErrorTracker.Current);
		}

		#endregion

		#region public static void Progress(ErrorToken token, params object[] values)

		public static void Progress(ErrorToken token, params object[] values)
		{
			// Use magic number for error messages
			Progress((int)token, Level.Error, ErrorTracker.GetMessage(token, values));
		}

		#endregion

		#region public static void Progress(WarningToken token, params object[] values)

		public static void Progress(WarningToken token, params object[] values)
		{
			// Use magic number for warning messages
			Progress((int)token + 1000, Level.Warning, ErrorTracker.GetMessage(token, values));
		}

		#endregion

		#region public static void Progress(int id, Level level, string message)

		public static void Progress(int id, Level level, string message)
		{
			// Make sure Setup is called.
			if (!DummyMode)
				Setup();

			// Raise the show message event.
			LogMessageEventArgs e = new LogMessageEventArgs(id, level, message);
			RaiseShowMessage(e);
		}

		#endregion

		#region public static void Progress(int id, Level level, string message, params object[] values)

		public static void Progress(int id, Level level, string message, params object[] values)
		{
			// Make sure Setup is called.
			if (!DummyMode)
				Setup();

			// Raise the show message event.
			LogMessageEventArgs e = new LogMessageEventArgs(id, level, message, values);
			RaiseShowMessage(e);
		}

		#endregion

		#endregion

		#endregion

		#region internal properties and members

		/// <summary>
		/// Gets or sets the appender.
		/// </summary>
		/// <value>The appender.</value>
		public static FileAppender Appender
		{
			get
			{
				return _appender;
			}

			set
			{
				// Make sure Setup is called.
				if (!DummyMode)
					Setup();

				// Close all currently open writers and destroy the old appender.
				_appender.Close();

				// Setup the new appender but do not change any other configuration.
				_appender = value;
				_appender.ActivateOptions();
				((Hierarchy)_domain).Root.AddAppender(_appender);
			}
		}

		/// <summary>
		/// Gets the logger.
		/// </summary>
		/// <value>The logger.</value>
		internal static ILogger Logger
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerNonUserCode]
			get
			{
				return _logger;
			}
		}

		/// <summary>
		/// Gets or sets the currentType.
		/// </summary>
		/// <value>The currentType.</value>
		internal static Type CurrentType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerNonUserCode]
			get
			{
				return _currentType;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerNonUserCode]
			set
			{
				_currentType = value;
			}
		}

		/// <summary>
		/// Gets or sets the indentLevel.
		/// </summary>
		/// <value>The indentLevel.</value>
		internal static int IndentLevel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerNonUserCode]
			get
			{
				return _indentLevel;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			[DebuggerNonUserCode]
			set
			{
				_indentLevel = value;
			}
		}

		#endregion

		#region internal static log4net.Core.Level ConvertLevel(Log.Level level)

		internal static log4net.Core.Level ConvertLevel(Log.Level level)
		{
			// Convert Log level to log4net level.
			switch (level)
			{
				case TORBENIX.Basics.Log.Level.Trace:
					return log4net.Core.Level.Trace;

				case TORBENIX.Basics.Log.Level.Debug:
					return log4net.Core.Level.Debug;

				case TORBENIX.Basics.Log.Level.Message:
					return log4net.Core.Level.Info;

				case TORBENIX.Basics.Log.Level.Info:
					return log4net.Core.Level.Info;

				case TORBENIX.Basics.Log.Level.Segment:
					return log4net.Core.Level.Info;

				case TORBENIX.Basics.Log.Level.Warning:
					return log4net.Core.Level.Warn;

				case TORBENIX.Basics.Log.Level.Error:
					return log4net.Core.Level.Error;

				case TORBENIX.Basics.Log.Level.Fatal:
					return log4net.Core.Level.Fatal;

				case TORBENIX.Basics.Log.Level.Track:
					return log4net.Core.Level.Emergency;

				case TORBENIX.Basics.Log.Level.Authroing:
					return log4net.Core.Level.Emergency;

				case TORBENIX.Basics.Log.Level.IsoImage:
					return log4net.Core.Level.Emergency;

				case TORBENIX.Basics.Log.Level.Compress:
					return log4net.Core.Level.Emergency;

				case TORBENIX.Basics.Log.Level.Burn:
					return log4net.Core.Level.Emergency;

				case TORBENIX.Basics.Log.Level.Link:
					return log4net.Core.Level.Emergency;

				case TORBENIX.Basics.Log.Level.Dolby:
					return log4net.Core.Level.Emergency;

				case TORBENIX.Basics.Log.Level.Recode:
					return log4net.Core.Level.Emergency;

				default:
					return log4net.Core.Level.Debug;
			}
		}

		#endregion

		#region Setup

		/// <summary>
		/// Prepares to use the Log by setting the appender
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Setup()
		{
			// Setup only once.
			if (_logger != null)
				return;

			try
			{
				_domain = LogManager.CreateRepository("MceTorbenixActionLogger");
				((Hierarchy)_domain).RendererMap.Put(typeof(Log), new TorbenixLogRenderer());
				FileStream writeStream = new FileStream(Folders.Log + FileNames.LogFile, FileMode.Create);
				if (_appender != null)
					_appender.Close();
				_appender = new TorbenixRollingFileAppender(PatternLayout.DetailConversionPattern, Level.Debug, writeStream);
				((TorbenixRollingFileAppender)_appender).ApplyLimits(10 * 1024 * 1024, 10);

				// Add the appender to our logger domain.
				((Hierarchy)_domain).Root.AddAppender(_appender);
				_domain.Configured = true;
				_logger = ((Hierarchy)_domain).GetLogger("MceTorbenixActionLogger");
				_currentType = typeof(Log);
			}
			catch (Exception ex)
			{
				// A logger without the file keeps later calls working and ends the retries.
				if (_domain != null)
					_logger = ((Hierarchy)_domain).GetLogger("MceTorbenixActionLogger");
				ErrorTracker.SetError(ex);
				TorbenixMessageBox.Show(ex.Message);
			}
		}

		#endregion

		#region Detach / Attach

		#region public static void Detach()

		public static void Detach()
		{
			// Make sure Setup is called.
			if (!DummyMode)
				Setup();

			_appender.Close();
		}

		#endregion

		#region public static void Attach()

		public static void Attach()
		{
			// Make sure Setup is called.
			if (!DummyMode)
				Setup();

			_appender.ActivateOptions();
		}

		#endregion

		#endregion

		#region Indention

		#region static Log()

		/// <summary>
		/// Initializes the <see cref="Log"/> class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static Log()
		{
#if DEBUG
			MaxLogLevel = Level.Track;
#else
			MaxLogLevel = Level.Info;
#endif
		}

		#endregion

		#region internal static string GetIndentString()

		/// <summary>
		/// Gets the indent string.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DebuggerNonUserCode]
		internal static string GetIndentString()
		{
			try
			{
				return new string(' ', IndentLevel * 4);
			}
			catch
			{
				return null;
			}
		}

		#endregion

		#region public static IDisposable Indenter()

		/// <summary>
		/// Manages the indentation of trace messages within a code block.
		/// </summary>
		/// <returns>An object used to manage the indentation level.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DebuggerNonUserCode]
		public static IDisposable Indenter()
		{
			return new IndenterImpl(null);
		}

		#endregion

		#region public static IDisposable Indenter(string name)

		/// <summary>
		/// Manages the indentation of trace messages within a code block.
		/// Also traces the name of the entered block.
		/// </summary>
		/// <returns>An object used to manage the indentation level.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DebuggerNonUserCode]
		public static IDisposable Indenter(string name)
		{
			return new IndenterImpl(name);
		}

		#endregion

		#endregion

		#region Events

		public static event EventHandler<LogMessageEventArgs> ShowMessage;

		#region public static void RaiseShowMessage(LogMessageEventArgs e)

		public static void RaiseShowMessage(LogMessageEventArgs e)
		{
			if (ShowMessage != null)
				ShowMessage(null, e);
		}

		#endregion

		#endregion
	}

	/// <summary>
	/// A class to track nested code blocks.
	/// </summary>
	internal class IndenterImpl : IDisposable
	{
		#region constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="IndenterImpl"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DebuggerNonUserCode]
		public IndenterImpl(string name)
		{
			// Increase the indent level.
			Log.IndentLevel++;

			if (name != null)
				Log.Write(Log.Level.Trace, name);
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[DebuggerNonUserCode]
		public void Dispose()
		{
			// Decrease the indent level.
			if (Log.IndentLevel > 0)
				Log.IndentLevel--;
		}

		#endregion
	}
}
