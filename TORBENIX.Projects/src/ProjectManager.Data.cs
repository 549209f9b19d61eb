using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;

namespace TORBENIX.Projects
{
  /// <summary>
  /// The other half of ProjectManager: where projects and media live, and how tracks join the
  /// current project.
  /// </summary>
  public static partial class ProjectManager
  {
    /// <summary>Folder inside a recording folder that marks it as one recording (its analysis data).</summary>
    public const string InfoFileName = "info";

    private static readonly string[] TranscodingExtensions =
    {
      ".wav", ".mtd", ".osh", ".osh2", ".vfpv", ".lrv", ".mp4", ".264", ".avi", ".flv", ".mov", ".wmv",
      ".mpg", ".mpeg", ".mkv", ".web", ".ogg", ".ogv"
    };

    /// <summary>Folder of the projects, one sub folder each.</summary>
    public static string PROJECTS
    {
      get { return Path.Combine(Settings.DataFolder, "Projects"); }
    }

    /// <summary>Folder of imported media (tracks and audio files), beside the projects.</summary>
    public static string MEDIA
    {
      get { return EnsureFolder(Path.Combine(PROJECTS, "media")); }
    }

    /// <summary>Folder of the projects' screenshots (&lt;name&gt;[_*].png|jpg).</summary>
    public static string BIN_PROJECT
    {
      get { return EnsureFolder(Path.Combine(Settings.DataFolder, "bin")); }
    }

    private static string EnsureFolder(string folder)
    {
      if (!Directory.Exists(folder))
        Directory.CreateDirectory(folder);
      return folder;
    }

    /// <summary>
    /// Clears what belongs to the project being closed: the selection, the position and the undo
    /// state.
    /// </summary>
    public static void Cleanup()
    {
      Context.SelectedRecordings.Clear();
      Context.CurrentPosition = null;
      UndoController.Dirty = false;
    }

    /// <summary>
    /// Writes what every save keeps beside the container file: the .eldetroDVD marker that lists
    /// the folder as a project, and the saved state (and save time) of each track and audio segment.
    /// </summary>
    private static void SaveProjectState(Project project)
    {
      string name = project.Name.ToLower();
      Directory.CreateDirectory(Path.Combine(PROJECTS, name));
      File.WriteAllText(Path.Combine(Path.Combine(PROJECTS, name), name + ".eldetroDVD"), project.Name);
      foreach (VideoTrack track in project.VideoTracks.Concat(project.VideoTracks.SelectMany(t => t.AudioSegments)))
      {
        try
        {
          track.Save();
        }
        catch (Exception e)
        {
          Logger.ErrorLog(e);
        }
      }
    }

    /// <summary>
    /// Adds the tracks to the current project, numbered after the tracks it has; the first one
    /// becomes the recording when there is none. A recording from outside the project folder and
    /// MEDIA has been copied into MEDIA as it was made (CreateVideoTrack), where Load finds it
    /// again by its name.
    /// </summary>
    public static void AddVideoTracksToCurrent(VideoTrackList tracks, string projectName)
    {
      Project project = ProjectManager.Current;
      if (project == null || tracks == null)
        return;
      if (project.VideoTracks == null)
        project.VideoTracks = new VideoTrackList();
      foreach (VideoTrack track in tracks)
      {
        track.UiVideoIndex = project.VideoTracks.Count;
        project.VideoTracks.Add(track);
        Logger.Log("Added track " + track.GuiRecordingName + " to project " + projectName);
      }
      if (project.Recording == null)
        project.Recording = tracks.FirstOrDefault(t => !t.UseAsAudioTrack);
    }

    /// <summary>
    /// Copies the track's file (with its saved state folder) or recording folder into MEDIA
    /// unless it lies there or in the project's folder; returns the copy, or null when none is
    /// needed. A recording of the same name and size already in MEDIA is kept; a file of another
    /// size gets a free name (name_2, ...).
    /// </summary>
    private static string ImportIntoMedia(VideoTrack track, Project project)
    {
      bool isFolder = track.FolderPath != null && track.FilePath != null && Path.GetDirectoryName(track.FilePath) == track.FolderPath;
      string source = isFolder ? track.FolderPath : track.FilePath;
      if (source == null || (!File.Exists(source) && !Directory.Exists(source)))
        return null;
      string dir = Path.GetFullPath(Path.GetDirectoryName(source));
      if (dir == Path.GetFullPath(MEDIA) || (project.IsValid() && dir == Path.GetFullPath(project.GetDirectoryPath())))
        return null;
      string target = Path.Combine(MEDIA, Path.GetFileName(source));
      for (int n = 2; !isFolder && File.Exists(target) && new FileInfo(target).Length != new FileInfo(source).Length; n++)
        target = Path.Combine(MEDIA, Path.GetFileNameWithoutExtension(source) + "_" + n + Path.GetExtension(source));
      if (isFolder)
        Basics.Helper.CopyFiles(new DirectoryInfo(source), new DirectoryInfo(target), "*", true, true, false);
      else if (!File.Exists(target))
      {
        File.Copy(source, target);
        Basics.Helper.CopyFiles(new DirectoryInfo(track.FolderPath), new DirectoryInfo(target + Path.GetExtension(track.FolderPath)), "*", true, true, false);
      }
      Logger.Log("Imported " + source + " into " + MEDIA);
      return target;
    }

    /// <summary>
    /// The files of the tracks that must be transcoded before they can be edited (by their type).
    /// The host is told through ShowTranscodeRecodeInfo.
    /// </summary>
    public static List<string> TranscodeFiles(ref VideoTrackList tracks, string separator)
    {
      List<string> files = tracks
        .Where(t => t.FilePath != null && TranscodingExtensions.Contains(Path.GetExtension(t.FilePath).ToLower()))
        .Select(t => t.FilePath).ToList();
      if (files.Count > 0 && ProjectManager.ShowTranscodeRecodeInfo != null)
        ProjectManager.ShowTranscodeRecodeInfo();
      return files;
    }
  }
}
