using System;

namespace TORBENIX.Gui
{
    /// <summary>
    /// The GUI's log calls, written to the studio's log (TORBENIX.Basics.Log).
    /// </summary>
    public static class Log
    {
        /// <summary>Severity of a GUI log entry; S1 is an error.</summary>
        public enum Level
        {
            S1
        }

        public static void Warn(string message, Exception e)
        {
            TORBENIX.Basics.Log.Write(TORBENIX.Basics.Log.Level.Warning, Text(message, e));
        }

        public static void Error(string message, Exception e)
        {
            TORBENIX.Basics.Log.Write(TORBENIX.Basics.Log.Level.Error, Text(message, e));
        }

        public static void Write(Exception e)
        {
            TORBENIX.Basics.Log.Write(e);
        }

        public static void Write(Level level, string message)
        {
            TORBENIX.Basics.Log.Write(TORBENIX.Basics.Log.Level.Error, message);
        }

        private static string Text(string message, Exception e)
        {
            return e == null ? message : message + ": " + e;
        }
    }
}
