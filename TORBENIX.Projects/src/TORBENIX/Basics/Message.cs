/*
 * Collects job messages in one static list shared by all callers. Each Add stores the kind and the
 * text, prefixed by its source, and also writes the line to the Logger. Readers get a copy of the
 * list.
 */
using System.Collections.Generic;

namespace TORBENIX.Basics
{
  /// <summary>
  /// Messages of a job (information, warnings, errors) and the time format used to print areas.
  /// </summary>
  public static class Message
  {
    public enum Kind { Information, Warning, Error }

    /// <summary>Format of times in printed areas and timestamps (hours:minutes:seconds.milliseconds).</summary>
    public static string StandardFormat = @"hh\:mm\:ss\.fff";

    private static readonly List<KeyValuePair<Kind, string>> _messages = new List<KeyValuePair<Kind, string>>();

    public static List<KeyValuePair<Kind, string>> Messages
    {
      // The copy is made under the lock, so a reader can enumerate it while other threads keep
      // adding.
      get { lock (_messages) return new List<KeyValuePair<Kind, string>>(_messages); }
    }

    public static void AddInformation(object source, string text) { Add(Kind.Information, source, text); }
    public static void AddInformation(object source, ProtectedStringEx text) { Add(Kind.Information, source, text.ToString()); }
    public static void AddWarning(object source, string text) { Add(Kind.Warning, source, text); }
    public static void AddError(object source, string text) { Add(Kind.Error, source, text); }

    public static void Clear()
    {
      lock (_messages) _messages.Clear();
    }

    private static void Add(Kind kind, object source, string text)
    {
      string src = source == null ? "" : source.ToString();
      // A null source, or one whose ToString is empty, leaves the text alone; source "Scan" and
      // text "done" give "Scan: done".
      string line = string.IsNullOrEmpty(src) ? text : src + ": " + text;
      lock (_messages) _messages.Add(new KeyValuePair<Kind, string>(kind, line));
      // Errors and warnings are logged with their kind as category, as "[Error] line"; information
      // is logged plain.
      if (kind == Kind.Error) Logger.Log(line, "Error");
      else if (kind == Kind.Warning) Logger.Log(line, "Warning");
      else Logger.Log(line);
    }
  }
}
