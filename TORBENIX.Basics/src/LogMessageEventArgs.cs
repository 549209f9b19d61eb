using System;
using global::System.Diagnostics;

namespace TORBENIX.Basics
{
	/// <summary>
	/// Event arguments raised when a message occured in Log clasee
	/// </summary>
	public class LogMessageEventArgs : EventArgs
	{
		Log.Level _level;
		string _message;
		object[] _values;
		int _id;

		#region Constructors

		#region public LogMessageEventArgs(string message)
		/// <summary>
		/// This overload fixes the id at -1 and the level at Debug; use the other overloads to
		/// choose either.
		/// </summary>
		public LogMessageEventArgs(string message)
		{
			// For later use there is some fixed numbers for log messages / events.
			// Message with that numbers has to be translated.
			// Following messages does not have to be translated.
			// To define an own number (id) you have to use the other overlaods.
			// The id property is also important for using the progress window.
			// If the message should not be shown in the progress window you have
			// to set the id smaller than 100. In this case it is also not logged to
			// file because it only would be redundant.
			_id = -1;
			Level = Log.Level.Debug;
			Message = message;
			Values = null;
		}
		#endregion

		#region public LogMessageEventArgs(int id, Log.Level level, string message)
		/// <summary>
		/// Without values FullMessage returns Message as given, even if it holds format
		/// placeholders.
		/// </summary>
		public LogMessageEventArgs(int id, Log.Level level, string message)
		{
			// For later use there is some fixed numbers for log messages / events.
			// Message with that numbers has to be translated.
			//  0 - 1000  errors
			//  1001 - 2000  warnings
			//  2000 - 3000  messages
			// Following messages does not have to be translated.
			// To use them, you have to define an own number (id).
			// The id property is also important for using the progress window.
			// If the message should not be shown in the progress window you have
			// to set the id smaller than 100. In this case it is also not logged to
			// file because it only would be redundant.
			_id = id;
			Level = level;
			Message = message;
			Values = null;
		}
		#endregion

		#region public LogMessageEventArgs(int id, Log.Level level, string message, params object[] values)
		/// <summary>
		/// Values are kept for FullMessage and formatted only when it is read, not here.
		/// </summary>
		public LogMessageEventArgs(int id, Log.Level level, string message, params object[] values)
		{
			// For later use there is some fixed numbers for log messages / events.
			// Message with that numbers has to be translated.
			//  0 - 1000  errors
			//  1001 - 2000  warnings
			//  2000 - 3000  messages
			// Following messages does not have to be translated.
			// To use them, you have to define an own number (id).
			// The id property is also important for using the progress window.
			// If the message should not be shown in the progress window you have
			// to set the id smaller than 100. In this case it is also not logged to
			// file because it only would be redundant.
			_id = id;
			Level = level;
			Message = message;
			Values = values;
		}
		#endregion

		#endregion

		#region public properties

		#region public string FullMessage
		public string FullMessage
		{
			get
			{
				// When Values is null the message is returned unformatted, so braces in it are
				// kept literally; with values, a stray brace makes string.Format throw.
				if (Values == null)
                    return Message;
                else if (_id >= 2000 && _id < 3000) // messages should be in the language of the user
					return string.Format(Message, Values);
				else
					return string.Format(Message, Values);
			}
		}
		#endregion

        #region public Log.Level Level

        public Log.Level Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }

        #endregion

        #region public string Message

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }

        #endregion

        #region public object[] Values

        public object[] Values
        {
            get
            {
                return _values;
            }
            set
            {
                _values = value;
            }
        }

        #endregion

        #region public int Id

        /// <summary>
        /// Id may be changed after construction, which moves the message into another id range.
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        #endregion

        #endregion
    }
}
