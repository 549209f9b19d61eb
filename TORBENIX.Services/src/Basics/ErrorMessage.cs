using System;
using System.Collections.Generic;

namespace TORBENIX.Basics
{
  /// <summary>
  /// Reports errors of the services: every error goes to the log, errors flagged Message are also shown to the
  /// user, each title once until Init starts a new round.
  /// </summary>
  public static class ErrorMessage
  {
    public enum flagCommon
    {
      Message,
      Info
    }

    static readonly HashSet<string> shown = new HashSet<string>();

    public static void Init()
    {
      lock (shown)
      {
        shown.Clear();
      }
    }

    public static void Show(string title, Exception ex, flagCommon flag)
    {
      Show(title, ex, flag, null, false);
    }

    public static void Show(string title, Exception ex, flagCommon flag, object owner, bool showDetails)
    {
      Log.Write(ex);
      Show(title, showDetails ? ex.ToString() : ex.Message, flag);
    }

    public static void Show(string title, string text, flagCommon flag)
    {
      Log.Write(Log.Level.Error, title + ": " + text);
      if (flag != flagCommon.Message)
      {
        return;
      }
      lock (shown)
      {
        if (!shown.Add(title))
        {
          return;
        }
      }
      Messages.MessageBox(title + Environment.NewLine + text);
    }
  }
}
