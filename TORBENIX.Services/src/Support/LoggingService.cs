using TORBENIX.Basics;

namespace TORBENIX.Services.Support
{
  /// <summary>
  /// Log of the service calls, written to the program's log.
  /// </summary>
  public static class LoggingService
  {
    public static void LogText(string text)
    {
      Log.Write(Log.Level.Debug, text);
    }

    public static void LogAppStop(string text)
    {
      Log.Write(Log.Level.Error, text);
    }
  }
}
