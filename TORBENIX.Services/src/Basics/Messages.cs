/*
 * Keeps the services' texts to the user, looked up by StringId, and shows them; each text shown
 * here is written to the log at Info level before the box appears.
 */
using System.Collections.Generic;

namespace TORBENIX.Basics
{
  public enum StringId
  {
    MsgFileDownloaded,
    StatusServiceUnavailable
  }

  /// <summary>
  /// Messages of the services to the user.
  /// </summary>
  public static class Messages
  {
    static readonly Dictionary<StringId, string> strings = new Dictionary<StringId, string>
    {
      { StringId.MsgFileDownloaded, "The file {0} has been downloaded. Do you want to open it?" },
      { StringId.StatusServiceUnavailable, "The online service is not available at the moment. Please try again later." }
    };

    public static string GetString(StringId id)
    {
      // Throws KeyNotFoundException for an id without an entry, so each new StringId member needs
      // one in the dictionary.
      return strings[id];
    }

    public static void MessageBox(string text)
    {
      Log.Write(Log.Level.Info, text);
      TorbenixMessageBox.Show(text);
    }

    public static void InformationMessageBox(string text)
    {
      MessageBox(text);
    }

    public static bool DisplayOKCancel(StringId id, string[] values)
    {
      // The string[] is passed as the format arguments: values {"a.ts"} turns MsgFileDownloaded
      // into "The file a.ts has been downloaded...".
      string text = string.Format(GetString(id), values);
      Log.Write(Log.Level.Info, text);
      return System.Windows.MessageBox.Show(text, ProductInfo.ProductName, System.Windows.MessageBoxButton.OKCancel) == System.Windows.MessageBoxResult.OK;
    }
  }
}
