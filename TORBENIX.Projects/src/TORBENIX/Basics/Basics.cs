using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TORBENIX.Basics
{
  public static class ApplicationContext
  {
    /// <summary>Folder of the program's resources (icons, images).</summary>
    public static string ResourcesFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
  }

  /// <summary>Paths of the icons the track lists show.</summary>
  public static class IconHelper
  {
    public static string Subtitles { get { return Path.Combine(ApplicationContext.ResourcesFolderPath, "subtitles.png"); } }
    public static string Movie { get { return Path.Combine(ApplicationContext.ResourcesFolderPath, "movie.png"); } }
  }

  public static class FolderHelper
  {
    /// <summary>
    /// The folder part of a path, split at the last '\' or '/'.
    /// </summary>
    public static string GetParentFolderBySplittingPath(string path)
    {
      int index = path.TrimEnd('\\', '/').LastIndexOfAny(new[] { '\\', '/' });
      return index < 0 ? string.Empty : path.Substring(0, index);
    }
  }

  /// <summary>
  /// A position of the indexer in a recording.
  /// </summary>
  public class IndexerPos
  {
    public long Position { get; set; }
    public Timestamp Time { get; set; }
  }

  /// <summary>
  /// GUI texts of the project model, in English.
  /// </summary>
  public static class ResourceUtil
  {
    private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
    {
      { "CommonWarningNotSaved", "The project was not saved." },
      { "CommonTranscodingExtHeadline", "Transcoding" },
      { "CommonTranscodingExtMessage", "Some of the files have to be transcoded before they can be edited." },
      { "CommonTranscodingProgress", "Transcoding " },
      { "MessageBoxStorageErrorTitle", "Storage error" },
      { "MessageBoxStorageErrorText", "There is not enough space on the disk." },
      { "MainEditPanelMergeFootage", "Merging footage" },
      { "Error", "Error" },
      { "ProjectManager_AskForMerge", "These recordings look like parts of one camcorder recording. Merge them?" },
      { "ProjectManager_AskForMerge_Title", "Merge recordings" },
    };

    /// <summary>The text of a key; an unknown key is returned as it is.</summary>
    public static string GetGuiText(string key)
    {
      string text;
      return Texts.TryGetValue(key, out text) ? text : key;
    }
  }

  /// <summary>
  /// Options a user keeps between sessions.
  /// </summary>
  public class OptionsFilePerUser
  {
    public enum MergeAskOptions
    {
      S_AlwaysASK,
      A_AlwaysMERGE,
      N_NeverMERGE
    }

    public MergeAskOptions MergeAsk { get; set; }
  }

  /// <summary>
  /// Application settings the project model reads.
  /// </summary>
  public class AppSettings
  {
    /// <summary>Smallest file size of a merge result, in MB.</summary>
    public string MinFileSize { get; set; }

    public AppSettings()
    {
      MinFileSize = "0";
    }
  }

  /// <summary>
  /// What the host program offers the project model: windows, progress and the editor.
  /// </summary>
  public static class AppResource
  {
    public static AppHandler AppHandler = new AppHandler();
    public static AppSettings AppSettings = new AppSettings();
    public static OptionsFilePerUser OptionsFileO = new OptionsFilePerUser();
    public static RecordingDatabase Database = new RecordingDatabase();
  }

  public class AppHandler
  {
    /// <summary>Creates windows; set by the program's start when it has a GUI, else null.</summary>
    public WindowFactory IWindow { get; set; }
    public HostWindow HWindow { get; set; }
    public EditorInfo HEditor { get; set; }

    public AppHandler()
    {
      HWindow = new HostWindow();
      HEditor = new EditorInfo();
    }
  }

  public class WindowFactory
  {
    /// <summary>
    /// Creates a window of the given type with the given title.
    /// </summary>
    public virtual object CreateWindow(HostWindow owner, Type windowType, object data, string title)
    {
      object window = data == null ? Activator.CreateInstance(windowType) : Activator.CreateInstance(windowType, data);
      var titleProperty = windowType.GetProperty("Title");
      if (titleProperty != null && title != null)
        titleProperty.SetValue(window, title, null);
      return window;
    }
  }

  /// <summary>
  /// The main window as the model sees it: it shows progress.
  /// </summary>
  public class HostWindow
  {
    public event Action<string, double> ProgressChanged;

    public string ProgressText { get; private set; }
    public double Progress { get; private set; }

    /// <summary>Shows a progress text and percentage; a null text hides the progress.</summary>
    public void ShowProgress(string text, double percent)
    {
      ProgressText = text;
      Progress = percent;
      if (ProgressChanged != null)
        ProgressChanged(text, percent);
    }
  }

  public class EditorInfo
  {
    /// <summary>The editor's title, "TORBENIX - &lt;project&gt;".</summary>
    public string Title { get; set; }

    public EditorInfo()
    {
      Title = string.Empty;
    }
  }

  /// <summary>
  /// The recordings the program has seen, by file, and the list settings (sort, filters).
  /// </summary>
  public class RecordingDatabase
  {
    private readonly Dictionary<string, string> _trackIds = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public bool SortOrder { get; set; }
    public bool Filter { get; set; }
    public bool FilterInMenu { get; set; }
    public bool FilterTooShort { get; set; }
    public bool FilterURL { get; set; }
    public string MinLength { get; set; }
    public string URLLength { get; set; }

    public RecordingDatabase()
    {
      MinLength = "0";
      URLLength = "0";
    }

    public void AddRecording(string file, string trackId)
    {
      lock (_trackIds) _trackIds[file] = trackId;
    }

    /// <summary>Removes the recording with the given id.</summary>
    public void DeleteRecording(object trackId)
    {
      if (trackId == null)
        return;
      lock (_trackIds)
      {
        foreach (string key in _trackIds.Where(p => p.Value == trackId.ToString()).Select(p => p.Key).ToList())
          _trackIds.Remove(key);
      }
    }

    /// <summary>
    /// The id of the recording named name in dir (or in dirFiles), or null.
    /// </summary>
    public string GetTrackID(string name, string dir, string dirFiles)
    {
      lock (_trackIds)
      {
        foreach (var entry in _trackIds)
        {
          string folder = Path.GetDirectoryName(entry.Key);
          if (Path.GetFileNameWithoutExtension(entry.Key) == name &&
              (string.Equals(folder, dir, StringComparison.OrdinalIgnoreCase) || string.Equals(folder, dirFiles, StringComparison.OrdinalIgnoreCase)))
            return entry.Value;
        }
      }
      return null;
    }

    public bool GetSortOrder() { return SortOrder; }
    public bool GetFilter() { return Filter; }
    public bool GetFilterInMenu() { return FilterInMenu; }
    public bool GetFilterTooShort() { return FilterTooShort; }
    public bool GetFilterURL() { return FilterURL; }
    public string GetMinLength() { return MinLength; }
    public string GetURLLength() { return URLLength; }
  }
}
