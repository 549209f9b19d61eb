using System.Diagnostics;

namespace TORBENIX.Basics
{
  public static class OpenFileHelper
  {
    /// <summary>
    /// Opens the link, or the file where no link is given, with the program the system has for it.
    /// </summary>
    public static void OpenLink(string link, string filename)
    {
      Process.Start(string.IsNullOrEmpty(link) ? filename : link);
    }
  }
}
