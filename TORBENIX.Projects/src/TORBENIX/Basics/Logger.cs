using System;
using System.IO;
using TORBENIX.Projects;
using TORBENIX.Projects.DiskMenus;

namespace TORBENIX.Basics
{
  /// <summary>
  /// The studio's logging front (static calls and a writer instance) on top of the Log of TORBENIX.Basics,
  /// and the project's ISO folder save.
  /// </summary>
  public static class Logger
  {
    public sealed class Writer
    {
      public void Info(string message) { Logger.Write(Basics.Log.Level.Info, message); }
      public void Warn(string message) { Logger.Write(Basics.Log.Level.Warning, message); }
      public void Error(string message) { Logger.Write(Basics.Log.Level.Error, message); }
      public void Error(string message, Exception ex) { Logger.Write(Basics.Log.Level.Error, message); Logger.ErrorLog(ex); }
      public void Debug(string message) { Logger.Write(Basics.Log.Level.Debug, message); }
    }

    private static readonly Writer _instance = new Writer();

    public static Writer Instance { get { return _instance; } }

    public static Writer Get() { return _instance; }

    public static void Log(string message)
    {
      Write(Basics.Log.Level.Info, message);
    }

    public static void Log(string message, string category)
    {
      Write(Basics.Log.Level.Info, "[" + category + "] " + message);
    }

    public static void DebugLog(string message)
    {
      Write(Basics.Log.Level.Debug, message);
    }

    public static void ErrorLog(Exception ex)
    {
      try
      {
        Basics.Log.Write(ex);
      }
      catch
      {
        // logging never stops the caller
      }
    }

    private static void Write(Basics.Log.Level level, string message)
    {
      try
      {
        Basics.Log.Write(level, message);
      }
      catch
      {
        // logging never stops the caller
      }
    }

    /// <summary>
    /// Writes the project's ISO folder: the root menu as isoDir/&lt;name&gt;.json and each disk
    /// menu as &lt;menu&gt;.json in the project folder.
    /// </summary>
    public static void Save(string title, VideoTrack recording, Project project, DirectoryInfo isoDir, DirectoryInfo projectsDir)
    {
      Log(title);
      if (!isoDir.Exists)
        isoDir.Create();
      string projectDir = Path.Combine(projectsDir.FullName, project.Name.ToLower());
      Helper.WriteObject(project.Menu, Path.Combine(isoDir.FullName, project.Name + ".json"));
      if (project.DiskMenus != null)
      {
        foreach (DiskMenu menu in project.DiskMenus)
          Helper.WriteObject(menu, Path.Combine(projectDir, menu.MenuName + ".json"));
      }
    }
  }
}
