using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TORBENIX
{
  /// <summary>
  /// Clip design shows only the recordings; full (record) design also shows the definitions list.
  /// </summary>
  public enum BusinessDesign
  {
    Clip,
    Full
  }

  /// <summary>
  /// The recordings of a project as the studio's device list shows them.
  /// </summary>
  public class EditableCollection : ObservableCollection<Projects.VideoTrack>
  {
    public EditableCollection()
    {
    }

    public EditableCollection(IEnumerable<Projects.VideoTrack> tracks) : base(tracks)
    {
    }
  }
}

namespace TORBENIX.Projects
{
  public enum VersioningDesign
  {
    AutoVersioning,
    EdlVersionCreation
  }

  /// <summary>
  /// One job a recording still waits for (analysis, scans, transfer, conversion).
  /// </summary>
  public class Wait
  {
    public string Name { get; private set; }

    public Wait(string name)
    {
      Name = name;
    }
  }

  /// <summary>
  /// Settings of a project's base as the studio's screens read them.
  /// </summary>
  public class ProjectBaseParameter
  {
    /// <summary>"filefolder" for file projects, else the project type in lower case.</summary>
    public string outputkind;
  }

  /// <summary>
  /// A project's place in the project base: FilePath is its folder, DirectoryPath the base folder
  /// (ProjectManager.PROJECTS) that holds it.
  /// </summary>
  public class ProjectBase
  {
    public string FilePath { get; private set; }
    public string DirectoryPath { get; private set; }
    public ProjectBaseParameter Parameter { get; private set; }

    public ProjectBase(string filePath, string directoryPath, string outputkind)
    {
      FilePath = filePath;
      DirectoryPath = directoryPath;
      Parameter = new ProjectBaseParameter { outputkind = outputkind };
    }

    /// <summary>
    /// Moves the project's folder into the trash folder (as "&lt;name&gt;_&lt;time&gt;"); without a
    /// trash folder it is deleted. The open project is closed first.
    /// </summary>
    public void DeleteTo(object trash)
    {
      if (FilePath == null || !Directory.Exists(FilePath))
        return;
      if (ProjectManager.Current != null && ProjectManager.Current.GetDirectoryPath() == FilePath)
        ProjectManager.Close();
      string trashDir = trash as string;
      if (string.IsNullOrEmpty(trashDir))
      {
        Directory.Delete(FilePath, true);
      }
      else
      {
        Directory.CreateDirectory(trashDir);
        Directory.Move(FilePath, Path.Combine(trashDir, Path.GetFileName(FilePath) + "_" + DateTime.Now.ToString("yyyyMMddHHmmss")));
      }
      ProjectManager.GetProjectList(true);
    }
  }

  /// <summary>
  /// The project's id: its 1-based place in the project list.
  /// </summary>
  public class ProjectParameter
  {
    public int _id;
  }

  /// <summary>
  /// Copies between project folders.
  /// </summary>
  public class ProjectCopy
  {
    private readonly Project _project;

    public ProjectCopy(Project project)
    {
      _project = project;
    }

    /// <summary>
    /// Copies the files of the previous project folder that this project's folder lacks (the
    /// recordings a save under a new name leaves behind); the project's own json is not copied.
    /// </summary>
    public void CloneProjectDirectory(string prevPath)
    {
      string target = _project.GetDirectoryPath();
      if (string.IsNullOrEmpty(prevPath) || !Directory.Exists(prevPath) || target == null || prevPath == target)
        return;
      Directory.CreateDirectory(target);
      string prevJson = Path.GetFileName(prevPath) + ".json";
      foreach (string file in Directory.GetFiles(prevPath))
      {
        string dest = Path.Combine(target, Path.GetFileName(file));
        if (!File.Exists(dest) && !Path.GetFileName(file).Equals(prevJson, StringComparison.OrdinalIgnoreCase))
          File.Copy(file, dest);
      }
    }
  }

  /// <summary>
  /// The studio screens' view of a project (names of the older project model), read from the
  /// project's own data.
  /// </summary>
  public partial class Project
  {
    /// <summary>No disk quota: -1 (0 greys out the design fields in the project list).</summary>
    [XmlIgnore, JsonIgnore]
    public long diskquota = -1L;

    [XmlIgnore, JsonIgnore]
    public string name { get { return Name; } }

    /// <summary>Local time of the last save, empty if never saved.</summary>
    [XmlIgnore, JsonIgnore]
    public string lastChanged
    {
      get { return TimestampSaved > 0 ? new DateTime(TimestampSaved, DateTimeKind.Utc).ToLocalTime().ToString() : ""; }
    }

    [XmlIgnore, JsonIgnore]
    public long clipCount
    {
      get
      {
        if (VideoTrackFiles != null)
          return VideoTrackFiles.Length;
        return VideoTracks != null ? VideoTracks.Count : 0;
      }
    }

    /// <summary>The project file: &lt;PROJECTS&gt;/&lt;name&gt;/&lt;name&gt;.json.</summary>
    [XmlIgnore, JsonIgnore]
    public string xmlFilePath
    {
      get { return IsValid() ? Path.Combine(GetDirectoryPath(), Name.ToLower() + ".json") : null; }
    }

    [XmlIgnore, JsonIgnore]
    public string moviesFolderPath
    {
      get { return ProjectManager.MEDIA; }
    }

    [XmlIgnore, JsonIgnore]
    public string snapshotsFolderPath
    {
      get { return ProjectManager.BIN_PROJECT; }
    }

    /// <summary>File projects are clip design; the others show the definitions list too.</summary>
    [XmlIgnore, JsonIgnore]
    public BusinessDesign bDesign
    {
      get { return Type == ProjectType.File ? BusinessDesign.Clip : BusinessDesign.Full; }
    }

    /// <summary>ProjectManager keeps an autosave of every project.</summary>
    [XmlIgnore, JsonIgnore]
    public VersioningDesign vDesign
    {
      get { return VersioningDesign.AutoVersioning; }
    }

    public bool IsValid()
    {
      return !string.IsNullOrEmpty(Name);
    }

    public string GetDirectoryPath()
    {
      return IsValid() ? Path.Combine(ProjectManager.PROJECTS, Name.ToLower()) : null;
    }

    public ProjectParameter GetParameter()
    {
      List<Project> list = ProjectManager.GetProjectList(false);
      int idx = list.FindIndex(p => p == this || (p.Name != null && Name != null && p.Name.Equals(Name, StringComparison.OrdinalIgnoreCase)));
      return new ProjectParameter { _id = idx + 1 };
    }

    public ProjectBase GetProjectBase()
    {
      return new ProjectBase(GetDirectoryPath(), ProjectManager.PROJECTS, Type == ProjectType.File ? "filefolder" : Type.ToString().ToLower());
    }

    public ProjectCopy GetProjectCopy()
    {
      return new ProjectCopy(this);
    }

    /// <summary>
    /// Saves the open project (track and menu lists included) into its folder.
    /// </summary>
    public void WriteCalllistsToDiskAndMemory()
    {
      if (IsValid() && ProjectManager.Current == this)
        ProjectManager.SaveAs(Name);
    }

    /// <summary>
    /// Saves the open project under a new free name ("&lt;name&gt;_copy", "&lt;name&gt;_copy2", ...)
    /// in parentDir, the project base, and returns the copy's folder. The copy becomes the open
    /// project; CloneProjectDirectory brings over the files the save leaves behind.
    /// </summary>
    public string CopyProjectDirTo(string parentDir)
    {
      string baseName = Name + "_copy";
      string newName = baseName;
      for (int i = 2; Directory.Exists(Path.Combine(parentDir, newName.ToLower())); i++)
        newName = baseName + i;
      if (ProjectManager.Current == this)
        ProjectManager.SaveAs(newName);
      return Path.Combine(parentDir, newName.ToLower());
    }

    private static VideoTrack _dummyTrack = new VideoTrack();

    public VideoTrack GetLastVideoTrackOrDummy()
    {
      return VideoTracks != null && VideoTracks.Count > 0 ? VideoTracks[VideoTracks.Count - 1] : _dummyTrack;
    }

    public VideoTrack GetActiveVideoTrackOrDummy()
    {
      return Recording ?? _dummyTrack;
    }

    /// <summary>True while a recording of the project is still being analysed (indexed).</summary>
    public bool PublicIsIndexerRunning()
    {
      return VideoTracks != null && VideoTracks.Any(t => t.IsAnalysing);
    }

    public EditableCollection GetListDevices()
    {
      return new EditableCollection(VideoTracks ?? new VideoTrackList());
    }

    /// <summary>
    /// Adds a file or recording folder to the open project; with no project open (this is the
    /// empty stand-in) ProjectManager starts a new one.
    /// </summary>
    public void AddClip(string file)
    {
      if (ProjectManager.Current == this || (ProjectManager.Current == null && !IsValid()))
        ProjectManager.AddVideoTracks(file);
    }
  }

  public partial class VideoTrack
  {
    public enum RecordingType
    {
      Yes,
      No
    }

    /// <summary>"Yes" while the recording's file is still being transferred.</summary>
    [XmlIgnore, JsonIgnore]
    public string recording
    {
      get { return IsTransfering ? RecordingType.Yes.ToString() : RecordingType.No.ToString(); }
      set { IsTransfering = value == RecordingType.Yes.ToString(); }
    }

    /// <summary>No analysis of the recording is running (any more).</summary>
    [XmlIgnore, JsonIgnore]
    public bool isAnalysed
    {
      get { return !IsAnalysing; }
    }

    [XmlIgnore, JsonIgnore]
    public bool isIndexed
    {
      get { return !IsAnalysing; }
    }

    /// <summary>The jobs this recording still waits for, one entry each.</summary>
    public List<Wait> GetWaitWaitingFilteredBy()
    {
      var waiting = new List<Wait>();
      if (IsTransfering) waiting.Add(new Wait("Transfer"));
      if (IsMergingBinary) waiting.Add(new Wait("Merge"));
      if (IsConvertingToTS || IsConvertingToTsByRecode) waiting.Add(new Wait("Convert"));
      if (IsAnalysing) waiting.Add(new Wait("Analyse"));
      if (IsFormatScaning) waiting.Add(new Wait("FormatScan"));
      if (IsErrorScaning) waiting.Add(new Wait("ErrorScan"));
      return waiting;
    }

    public void WriteVideoToDisk()
    {
      Save();
    }

    /// <summary>The open project, or an empty one when none is open.</summary>
    public Project GetProject()
    {
      return ProjectManager.Current ?? new Project();
    }
  }
}
