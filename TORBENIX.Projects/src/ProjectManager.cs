/*
 * Owns the one current Project and the project store under PROJECTS, where each project has a
 * lowercased folder holding <name>.json, an .eldetroDVD marker and an <name>.eldetro menu folder,
 * while imported media sit in MEDIA. New, Load and Close switch Current; SaveAs runs
 * SaveProjectState and UpdateForSave and then writes the project JSON, and AutoSave and DoAutosave
 * reuse it under the _autosave name. GetProjectList fills a static cache that SaveAs and
 * CleanUpProjectFolder also rely on. Track import, splitting and merging edit Current.VideoTracks
 * and talk to the GUI through GuiWorkerInterface dialogs and HWindow progress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using TORBENIX.Basics;
using TORBENIX.Projects.DiskMenus;
namespace TORBENIX.Projects
{
    public static partial class ProjectManager
    {
        public const int TRIM_FILENAME_LEN = 150;
        private static bool _saveCheckReported = false;

        /// <summary>
        /// SaveAs cuts longer names to this length: a 60-character name keeps its first 50
        /// characters.
        /// </summary>
        public const int NEW_FILENAME_LEN = 50;

        /// <summary>
        /// Cache of listed projects, null until GetProjectList first runs; SaveAs adds to it,
        /// GetProjectList(true) rebuilds it, and CleanUpProjectFolder treats every folder not named
        /// in it as removable.
        /// </summary>
        private static List<Project> projects;

        /// <summary>
        /// Used as folder name and file base name of the autosave; GetProjectList also skips
        /// folders whose second dot-separated part is this name.
        /// </summary>
        public const string AutosaveName = "_autosave";

        /// <summary>
        /// Set by the host; CreateVideoTrack skips it when null, while DoSplitRecording calls it on
        /// every split part.
        /// </summary>
        public static ProjectManager.dRunAnalyserQuickStep RunAnalyserQuickStep;

        public static Func<VideoTrack, Tuple<string, List<long>>> CamcorderMergeFunc;

        public static Action ShowTranscodeRecodeInfo;

        public static void New(string projectName, Project.ProjectType type)
        {
            // An open project is closed first without saving, so its unsaved changes are dropped.
            if (Projects.ProjectManager.Current != null)
            {
                Projects.ProjectManager.Close();
            }

            // The project is made current before its parts are set, so for a moment Current has no
            // tracks or menu.
            Projects.ProjectManager.Current = new Project();
            // Empty objects so later code can use tracks, menu and menu list without null checks;
            // Recording stays null and nothing is written to disk until SaveAs.
            Projects.ProjectManager.Current.VideoTracks = new VideoTrackList();
            Projects.ProjectManager.Current.Menu = new DiskMenu();
            Projects.ProjectManager.Current.DiskMenus = new MenuList();
            Projects.ProjectManager.Current.Name = projectName;
            Projects.ProjectManager.Current.Type = type;

        }
        private static Project _currentProject;
        private static object lockCurrent = new object();
        public static Project Current
        {
            // The lock covers only the reference: two reads in one method can return different
            // projects if another thread switches it in between, and the project's contents are
            // not guarded.
            get
            {
                object syncRoot;
                Monitor.Enter(syncRoot = lockCurrent);
                Project currentProject;
                try
                {
                    currentProject = _currentProject;
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
                return currentProject;
            }
            set
            {
                lock (lockCurrent)
                {
                    _currentProject = value;
                }
            }
        }

        public static List<Project> GetProjectList(bool reloadFromFileSystem)
        {
            // The folder scan runs only on the first call or when reloadFromFileSystem is true;
            // otherwise the cached list is returned as is.
            if (ProjectManager.projects == null || reloadFromFileSystem)
            {
                ProjectManager.projects = new List<Project>();
                if (!Directory.Exists(ProjectManager.PROJECTS))
                {
                    // The projects root is created on first use, so the scan below sees an empty
                    // folder instead of throwing.
                    Directory.CreateDirectory(ProjectManager.PROJECTS);
                }
                string[] directories = Directory.GetDirectories(ProjectManager.PROJECTS);
                for (int i = 0; i < directories.Length; i++)
                {
                    string projectPath = directories[i];
                    // Only files directly in the project folder are checked for the marker;
                    // subfolders are not searched.
                    string[] projectFile = Directory.GetFiles(projectPath);
                    int projectCounter = 0;
                    // Scans the folder for the first .eldetroDVD marker. Every break below ends
                    // the scan for this folder, so each folder adds at most one project.
                    while (projectCounter < projectFile.Length)
                    {
                        string f = projectFile[projectCounter];
                        if (Path.GetExtension(f) == ".eldetroDVD")
                        {
                            string projectName;
                            try
                            {
                                projectName = Path.GetFileName(projectPath);
                                string[] nameParts = projectName.Split(new char[]
								{
									'.'
								});
                                // For folder trip._autosave the parts are trip and _autosave, so
                                // it is skipped; a folder named just _autosave has one part and is
                                // listed.
                                if (nameParts.Length > 1 && nameParts[1] == ProjectManager.AutosaveName)
                                {
                                    break;
                                }
                                projectName = projectName.ToLower();
                            }
                            catch (Exception ex)
                            {
                                Logger.ErrorLog(ex);
                                break;
                            }
                            Project item;
                            try
                            {
                                // InitProjectListBaseInfos logs its own errors, so an unreadable
                                // JSON still gives an entry carrying only its name.
                                item = ProjectManager.GetProjectBasics(projectName);
                            }
                            catch (Exception ex2)
                            {
                                Logger.ErrorLog(ex2);
                                break;
                            }
                            ProjectManager.projects.Add(item);
                            break;
                        }
                        else
                        {
                            projectCounter++;
                        }
                    }
                }
                // Every folder under PROJECTS whose name is not in the freshly built list is
                // deleted recursively, which includes folders without a .eldetroDVD marker,
                // skipped autosave folders and folders whose listing threw.
                ProjectManager.CleanUpProjectFolder();
                // Ascending by TimestampSaved, so the project saved longest ago comes first.
                ProjectManager.projects.Sort(delegate (Project x, Project y)
                {
                    return x.TimestampSaved.CompareTo(y.TimestampSaved);
                });
            }
            return ProjectManager.projects;
        }

        private static Project GetProjectBasics(string projectName)
        {
            // A bare project with only the name set, filled from its saved JSON by
            // InitProjectListBaseInfos.
            Project project = new Project();
            project.Name = projectName;
            project.InitProjectListBaseInfos();
            return project;
        }

        private static void CleanInvalidProjectFolderItems(List<string> validProjectFolders)
        {
            try
            {
                // Folder names are lowercased before the lookup, so the list must hold lowercase
                // names. A failing delete ends the loop through the outer catch, leaving the
                // remaining folders in place.
                foreach (DirectoryInfo current in from d in new DirectoryInfo(ProjectManager.PROJECTS).GetDirectories()
                                                  where !validProjectFolders.Contains(Path.GetFileName(d.FullName).ToLower())
                                                  select d)
                {
                    current.Delete(true);
                }

            }
            catch (Exception e)
            {
                Logger.ErrorLog(e);
            }
        }

        public static void CleanUpProjectFolder()
        {
            // Needs the projects cache filled; folders of projects missing from it, other than
            // media, _menu_editor and tools, are deleted.
            List<string> validFolders = ProjectManager.projects.Select((Project p) => p.Name.ToLower()).ToList<string>();
            validFolders.Add("media");
            validFolders.Add("_menu_editor");
            validFolders.Add("tools");
            ProjectManager.CleanInvalidProjectFolderItems(validFolders);
        }

        /// <summary>
        /// Opens the loading window (when the host program creates windows), closed again once the
        /// load is done.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static object OpenLoadingWindow()
        {
            // The status stays Request while the window is open; CloseLoadingWindow sets Response,
            // which ends any WaitForResult loop.
            GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Request;
            GuiWorkerInterface.MsgButtons = MessageBoxButton.OK;
            GuiWorkerInterface.DialogTitle = "Loading project";
            GuiWorkerInterface.WaitingText = "Loading projects...";
            LoadingWindow loadingWindow = (LoadingWindow)AppResource.AppHandler.IWindow.CreateWindow(AppResource.AppHandler.HWindow, typeof(LoadingWindow), null, "Loading project");
            loadingWindow.SetOwnerWindow(Application.Current.MainWindow);
            loadingWindow.Show();
            return loadingWindow;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void CloseLoadingWindow(object loadingWindow)
        {
            GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Response;
            ((LoadingWindow)loadingWindow).Close();
        }

        /// <summary>
        /// Shows the loading window while it loads the project, only when a different one is
        /// current. Track and menu names are resolved first in the project folder and then in MEDIA.
        /// </summary>
        public static void Load(string projectName)
        {
            // The window opens before the name check, so it also shows briefly when the named
            // project is already current.
            object loadingWindow = AppResource.AppHandler.IWindow != null ? ProjectManager.OpenLoadingWindow() : null;
            // Case-sensitive comparison; when the same project is already current nothing is
            // reloaded, but the selection below is still reset.
            if (Projects.ProjectManager.Current == null || Projects.ProjectManager.Current.Name != projectName)
            {
                ProjectManager.Close();
                try
                {
                    // All folder paths below use the name as given; GetProjectList hands out
                    // lowercased names, which match the lowercased folders.
                    DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, projectName));
                    DirectoryInfo[] directories = directoryInfo.GetDirectories();
                    FileInfo[] files = directoryInfo.GetFiles();
                    // The project JSON is read first; its VideoTrackFiles and MenuFiles drive
                    // everything after it, so a missing or unreadable file ends the whole load in
                    // the catch.
                    Project current = Basics.Helper.ReadObject<Project>(Path.Combine(directoryInfo.FullName, projectName + ".json"));
                    VideoTrackList videoTrackList = new VideoTrackList();
                    // Base names of every .m4a, .ac3 and .aac file in MEDIA, used to find the
                    // audio that belongs to each track.
                    List<string> audioTracks = new List<string>(from a in Directory.GetFiles(ProjectManager.MEDIA)
                                                                where Path.GetExtension(a).ToLower() == ".m4a" || Path.GetExtension(a).ToLower() == ".ac3" || Path.GetExtension(a).ToLower() == ".aac"
                                                                select Path.GetFileNameWithoutExtension(a));
                    string[] trackFiles = current.VideoTrackFiles;
                    for (int i = 0; i < trackFiles.Length; i++)
                    {
                        string video_uiname = trackFiles[i];
                        // First file in the project folder whose base name equals the stored name,
                        // whatever its extension.
                        string file = (from f in files
                                       where Path.GetFileNameWithoutExtension(f.Name) == video_uiname
                                       select f.FullName).FirstOrDefault<string>();
                        if (file == null)
                        {
                            Logger.Log("Track " + video_uiname + " not found in project folder. Adding project folder to ssd files...");
                            // Files come first; a recording folder matches by its whole name.
                            file = (from f in Directory.GetFiles(ProjectManager.MEDIA)
                                    where Path.GetFileNameWithoutExtension(f) == video_uiname
                                    select f).Concat(from d in Directory.GetDirectories(ProjectManager.MEDIA)
                                                     where Path.GetFileName(d) == video_uiname
                                                     select d).FirstOrDefault<string>();
                        }
                        // A name found nowhere is logged and skipped, so the loaded track list can
                        // be shorter than VideoTrackFiles.
                        if (file == null)
                        {
                            Logger.Log("Track " + video_uiname + " not found in system.");
                        }
                        else
                        {
                            try
                            {
                                // CreateVideoTrack is called without import here, so tracks found
                                // this way are not copied into MEDIA again.
                                VideoTrack vtMeta = ProjectManager.CreateVideoTrack(file);
                                Logger.Log("Adding track " + vtMeta.GuiRecordingName);
                                // An audio name matches when its part before the first underscore
                                // equals the track's file base name or when it contains that base
                                // name: for clip01.mp4, both clip01_en and myclip01 match. Only
                                // the first match is taken.
                                string audioMeta = audioTracks.FirstOrDefault((string x) => x.Split(new char[]
								{
									'_'
								})[0] == Path.GetFileNameWithoutExtension(file) || x.Contains(Path.GetFileNameWithoutExtension(file)));
                                if (audioMeta != null)
                                {
                                    Logger.Log("Adding audio track for track " + vtMeta.GuiRecordingName);
                                    string[] audiofiles = Directory.GetFiles(ProjectManager.MEDIA);
                                    // Every MEDIA audio file whose base name contains the matched
                                    // name becomes an audio segment, e.g. clip01_en.m4a and
                                    // clip01_en.aac for clip01_en.
                                    foreach (string audioFile in from s in audiofiles
                                                                 where Path.GetFileNameWithoutExtension(s).Contains(audioMeta) && (Path.GetExtension(s).ToLower() == ".m4a" || Path.GetExtension(s).ToLower() == ".ac3" || Path.GetExtension(s).ToLower() == ".aac")
                                                                 select s)
                                    {
                                        VideoTrack vtAudio = ProjectManager.CreateVideoTrack(audioFile);
                                        vtAudio.UseAsAudioTrack = true;
                                        vtMeta.AudioSegments.Add(vtAudio);
                                    }
                                }
                                // Audio files in the project folder are added too when their base
                                // name equals the track name exactly; the query runs lazily inside
                                // the foreach.
                                IEnumerable<VideoTrack> tracks =
                                    from f in files
                                    where Path.GetExtension(f.Name).ToLower() == ".m4a" || Path.GetExtension(f.Name).ToLower() == ".ac3" || Path.GetExtension(f.Name).ToLower() == ".aac"
                                    where Path.GetFileNameWithoutExtension(f.Name) == video_uiname
                                    select ProjectManager.CreateVideoTrack(f.FullName);
                                foreach (VideoTrack audioTrack in tracks)
                                {
                                    audioTrack.UseAsAudioTrack = true;
                                    vtMeta.AudioSegments.Add(audioTrack);
                                }
                                // The track is added only after all its audio; an exception
                                // anywhere above drops this track and the loop goes on with the
                                // next name.
                                videoTrackList.Add(vtMeta);
                            }
                            catch (Exception e)
                            {
                                Logger.ErrorLog(e);
                            }
                        }
                    }
                    // Current is set before the menus are read, so a later failure leaves it
                    // current with its tracks but without the menus from disk.
                    Projects.ProjectManager.Current = current;
                    Projects.ProjectManager.Current.VideoTracks = videoTrackList;
                    // An empty track list makes this index throw; the catch logs it and the
                    // project stays current without Recording or menus.
                    Projects.ProjectManager.Current.Recording = Projects.ProjectManager.Current.VideoTracks[0];
                    // The root menu is read from <name>.eldetro\<name>.json inside the project
                    // folder.
                    Projects.ProjectManager.Current.Menu = Basics.Helper.ReadObject<DiskMenu>(Path.Combine(directoryInfo.FullName, Projects.ProjectManager.Current.Name + ".eldetro\\" + Projects.ProjectManager.Current.Name + ".json"));
                    Projects.ProjectManager.Current.Menu.CurrentMenu = Projects.ProjectManager.Current.Menu.GetActualRootMenu().MenuName;
                    Projects.ProjectManager.Current.Menu.InitEmbeddedMenus();
                    MenuList diskMenus = new MenuList();
                    string[] menuFiles = Projects.ProjectManager.Current.MenuFiles;
                    for (int j = 0; j < menuFiles.Length; j++)
                    {
                        string disk_uiname = menuFiles[j];
                        // Only files with an exact .json extension and the stored menu name as
                        // base name count; a missing file just leaves that menu out.
                        FileInfo menuFile = (from f in files
                                             where Path.GetFileNameWithoutExtension(f.Name) == disk_uiname && Path.GetExtension(f.Name) == ".json"
                                             select f).FirstOrDefault<FileInfo>();
                        if (menuFile != null)
                        {
                            DiskMenu menu = Basics.Helper.ReadObject<DiskMenu>(menuFile.FullName);
                            // A menu saved without a root that bears the main menu's name gets the
                            // loaded main menu as its root.
                            if (menu.RootMenu == null && Projects.ProjectManager.Current.Menu.MenuName == menu.MenuName)
                            {
                                menu.RootMenu = Projects.ProjectManager.Current.Menu;
                            }
                            menu.InitEmbeddedMenus();
                            // The stored background is looked up by base name in the menu's
                            // <name>_files folder; when found it is replaced by the full path,
                            // otherwise the stored value stays.
                            string bg = menu.MenuButtonBackground;
                            DirectoryInfo imageDir = (from d in directories
                                                      where d.Name == disk_uiname + "_files"
                                                      select d).FirstOrDefault<DirectoryInfo>();
                            if (imageDir != null)
                            {
                                FileInfo fi = (from f in imageDir.GetFiles()
                                               where Path.GetFileNameWithoutExtension(f.Name) == bg
                                               select f).FirstOrDefault<FileInfo>();
                                if (fi != null)
                                {
                                    menu.MenuButtonBackground = fi.FullName;
                                }
                            }
                            diskMenus.Add(menu);
                        }
                    }
                    Projects.ProjectManager.Current.DiskMenus = diskMenus;
                }
                catch (Exception e2)
                {
                    Logger.ErrorLog(e2);
                }
            }
            // Runs on every path, also when nothing was reloaded or the load failed.
            Context.SelectedRecordings.Clear();
            Context.SelectedRecordings.SelectIndex(0);
            if (loadingWindow != null)
            {
                ProjectManager.CloseLoadingWindow(loadingWindow);
            }
        }

        public static void DeleteAutosave()
        {
            try
            {
                // Removes the whole autosave folder; errors are logged, not thrown.
                if (Directory.Exists(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName)))
                {
                    Directory.Delete(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName), true);
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLog(e);
            }
        }

        public static void DoAutosave()
        {
            if (Projects.ProjectManager.Current != null)
            {
                string editorName = Projects.ProjectManager.Current.Name;
                // The editor title is split at '-' and its second part trimmed: Editor - trip
                // gives trip. Without a '-' the current name is used, and the copy step below does
                // not run.
                string[] titleParts = AppResource.AppHandler.HEditor.Title.Split(new char[]
				{
					'-'
				});
                if (titleParts.Length > 1)
                {
                    editorName = titleParts[1].Trim();
                }
                // Copies only when the title names another saved project; the file checks use
                // lowercased names, the name check is case-sensitive.
                if (File.Exists(Path.Combine(ProjectManager.PROJECTS, editorName.ToLower() + "\\" + editorName.ToLower() + ".json")) && !Projects.ProjectManager.Current.Name.Equals(editorName))
                {
                    if (Directory.Exists(Path.Combine(ProjectManager.PROJECTS, editorName.ToLower())))
                    {
                        if (File.Exists(Path.Combine(ProjectManager.PROJECTS, editorName.ToLower() + "\\" + editorName.ToLower() + ".eldetroDVD")))
                        {
                            // The marker, the JSON and the .eldetro folder of the project named by
                            // the title overwrite those in the current project's folder.
                            File.Copy(Path.Combine(ProjectManager.PROJECTS, editorName.ToLower() + "\\" + editorName.ToLower() + ".eldetroDVD"), Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower() + "\\" + ProjectManager.Current.Name.ToLower() + ".eldetroDVD"), true);
                        }
                        if (File.Exists(Path.Combine(ProjectManager.PROJECTS, editorName.ToLower() + "\\" + editorName.ToLower() + ".json")))
                        {
                            File.Copy(Path.Combine(ProjectManager.PROJECTS, editorName.ToLower() + "\\" + editorName.ToLower() + ".json"), Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower() + "\\" + ProjectManager.Current.Name.ToLower() + ".json"), true);
                        }
                        if (Directory.Exists(Path.Combine(ProjectManager.PROJECTS, editorName.ToLower() + "\\" + editorName.ToLower() + ".eldetro")))
                        {
                            Basics.Helper.CopyFiles(new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, editorName.ToLower() + "\\" + editorName.ToLower() + ".eldetro")), new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower() + "\\" + ProjectManager.Current.Name.ToLower() + ".eldetro")), "*.*", false, false, false);
                        }
                    }
                    else
                    {
                        // When the titled project's folder is missing, only the current project's
                        // folder is created.
                        Directory.CreateDirectory(Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower()));
                    }
                }
                // The autosave project itself is not autosaved again.
                if (!Projects.ProjectManager.Current.Name.Equals(ProjectManager.AutosaveName))
                {
                    ProjectManager.AutoSave();
                }
            }
        }

        public static bool CheckForAutosave()
        {
            DateTime t = DateTime.MinValue;
            // True only when both the autosave folder and _autosave.json inside it exist; the
            // write time serves only as the marker of that check.
            if (Directory.Exists(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName)) && File.Exists(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName) + "\\" + ProjectManager.AutosaveName + ".json"))
            {
                t = new FileInfo(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName) + "\\" + ProjectManager.AutosaveName + ".json").LastWriteTime;
            }
            return t != DateTime.MinValue;
        }

        public static void LoadAutosave()
        {
            if (Projects.ProjectManager.Current == null)
            {
                if (ProjectManager.CheckForAutosave())
                {
                    // Loads the autosave and blanks the name, so Save writes nothing until the
                    // project is saved under a real name.
                    ProjectManager.Load(ProjectManager.AutosaveName);
                    ProjectManager.Current.Name = "";
                }
                else
                {
                    // New names the project with an empty string, not null, so AddVideoTracks does
                    // not rename it to TEMP.
                    ProjectManager.New("", Project.ProjectType.All);
                }
            }
            else
            {
                ProjectManager.Close();
                ProjectManager.New("", Project.ProjectType.All);
            }
            // SaveAs with an empty name only logs its timing; nothing is written here.
            ProjectManager.SaveAs("");
        }

        /// <summary>
        /// Empty names, or no current project, skip the whole save. A new name deletes any existing
        /// folder of that name first. Every exception is logged and then swallowed.
        /// </summary>
        public static void SaveAs(string projectName)
        {
            if (projectName.Length > NEW_FILENAME_LEN)
            {
                // The cut comes before anything else, so the shortened name is the one the project
                // and its folder get.
                projectName = projectName.Substring(0, NEW_FILENAME_LEN);
            }
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                if (Projects.ProjectManager.Current != null && !string.IsNullOrEmpty(projectName))
                {
                    if (ProjectManager.Current.Name != projectName)
                    {
                        Logger.Log("SaveAs ===== Saving project " + projectName + " =====");
                        // Fills the project cache on first use; later calls return it without
                        // rescanning the disk.
                        ProjectManager.GetProjectList(false);
                        // Names read from disk sit lowercased in the cache, so a mixed-case name
                        // may miss them here; Delete gets the name with spaces removed and
                        // lowercases it itself.
                        if (ProjectManager.projects.FirstOrDefault((Project p) => p.Name == projectName) != null)
                        {
                            if (Directory.Exists(Path.Combine(ProjectManager.PROJECTS, projectName.Replace(" ", ""))))
                            {
                                // Delete closes the open project; it is the one being saved, so it stays current.
                                Project saving = ProjectManager.Current;
                                ProjectManager.Delete(projectName.Replace(" ", ""));
                                ProjectManager.Current = saving;
                            }
                        }
                        // The project takes the new name only after any old folder of that name is
                        // gone.
                        ProjectManager.Current.Name = projectName;
                    }
                    // Inserts the current project at the front of the cache when no entry has
                    // exactly this name.
                    if (ProjectManager.projects.FirstOrDefault((Project p) => p.Name.Equals(projectName)) == null)
                    {
                        ProjectManager.projects.Insert(0, ProjectManager.Current);
                    }
                    Logger.Log("SaveAs ===== Loaded project list in " + stopwatch.ElapsedMilliseconds + "ms =====");
                    // The tracks are saved first: UpdateForSave takes the project's save time from them.
                    ProjectManager.SaveProjectState(ProjectManager.Current);
                    ProjectManager.Current.UpdateForSave();
                    if (!Directory.Exists(Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower())))
                    {
                        // The folder is created under the lowercased name: Trip saves to
                        // PROJECTS\trip\trip.json.
                        Directory.CreateDirectory(Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower()));
                    }
                    Basics.Helper.WriteObject(ProjectManager.Current, Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower() + "\\" + ProjectManager.Current.Name.ToLower() + ".json"));
                    Logger.Log("SaveAs ===== Container project created in " + stopwatch.ElapsedMilliseconds + "ms =====");
                    List<VideoTrack> list = new List<VideoTrack>();
                    // Flat list of every track followed by its audio segments, used for the
                    // recording lookup and the copy step below.
                    foreach (VideoTrack current in ProjectManager.Current.VideoTracks)
                    {
                        list.Add(current);
                        foreach (VideoTrack current2 in current.AudioSegments)
                        {
                            list.Add(current2);
                        }
                    }
                    // Logger.Save and the copy step run only when actions with TrackIndex or
                    // MenuIndex -1 are fewer than deletable actions: 1 unbound against 4 deletable
                    // passes, and a menu with no actions gives 0 < 0 and skips it.
                    if ((from s in ProjectManager.Current.Menu.Actions
                         where s.TrackIndex == -1 || s.MenuIndex == -1
                         select s).Count<MenuAction>() < (from s in ProjectManager.Current.Menu.Actions
                                                          where s.IsDeletable
                                                          select s).Count<MenuAction>())
                    {
                        // Current.Recording must be set here; a null Recording throws after the
                        // JSON above is already written, and the outer catch logs it.
                        Logger.Save("Save Project " + ProjectManager.Current.Name, list.FirstOrDefault((VideoTrack t) => t.GuiRecordingPath == ProjectManager.Current.Recording.GuiRecordingPath), ProjectManager.Current, new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower() + "\\" + ProjectManager.Current.Name.ToLower() + ".eldetro")), new DirectoryInfo(ProjectManager.PROJECTS));
                        Logger.Log("SaveAs ===== Iso folder saved in " + stopwatch.ElapsedMilliseconds + "ms =====");
                        // Only with the o14 command-line argument and a File project are track
                        // files copied into the project folder.
                        if (Environment.GetCommandLineArgs().Contains("o14") && ProjectManager.Current.Type == Project.ProjectType.File)
                        {
                            Logger.DebugLog("ASAP Save:  VideoTracks start");
                            foreach (VideoTrack current3 in list)
                            {
                                try
                                {
                                    Logger.DebugLog(string.Concat(new object[]
									{
										"Save Project, GuiRecordingPath: ",
										current3.GuiRecordingPath,
										" play:",
										current3.RecordingMetadata != null && current3.RecordingMetadata.UseRecordingTime,
										" use:",
										current3.RecordingMetadata != null && current3.RecordingMetadata.UseRecordingTime,
										"rec:",
										current3.RecordingMetadata != null && current3.RecordingMetadata.IsInRecordinglist
									}));
                                    // Copied are tracks whose metadata does not use recording
                                    // time, that are not audio tracks and that are not in a folder
                                    // named like the project; the pattern takes every file named
                                    // like the track, e.g. clip01.* copies clip01.mp4 and
                                    // clip01.json.
                                    if ((current3.RecordingMetadata == null || !current3.RecordingMetadata.UseRecordingTime) && !current3.UseAsAudioTrack && !Path.GetFileName(Path.GetDirectoryName(current3.FilePath)).Equals(ProjectManager.Current.Name.ToLower()))
                                    {
                                        Basics.Helper.CopyFiles(new DirectoryInfo(Path.GetDirectoryName(current3.FilePath)), new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower())), current3.GuiRecordingName + ".*");
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failing copy is logged and the next track is tried.
                                    Logger.ErrorLog(e);
                                }
                            }
                            Logger.DebugLog("ASAP Save:  VideoTracks end");
                            Logger.Log("SaveAs ===== VideoTrack files copied in " + stopwatch.ElapsedMilliseconds + "ms =====");
                            // A project folder with no files at its top level counts as not saved:
                            // it is removed, the warning is shown, and the method returns with
                            // TempDiskName still set and without the final timing log.
                            if (Directory.EnumerateFiles(Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower())).Count<string>() == 0)
                            {
                                Directory.Delete(Path.Combine(ProjectManager.PROJECTS, ProjectManager.Current.Name.ToLower()));
                                ProjectManager.ShowNotSavedWarning();
                                return;
                            }
                        }
                    }
                    Logger.Log("SaveAs ===== Saved project " + ProjectManager.Current.Name);
                    // Cleared only on success, so RealName returns the plain Name again.
                    Projects.ProjectManager.Current.TempDiskName = null;
                }
            }
            catch (Exception e)
            {
                Logger.ErrorLog(e);
            }
            // Also runs after an exception was logged.
            Logger.Log("SaveAs ===== Project saved in " + stopwatch.ElapsedMilliseconds + "ms =====");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void ShowNotSavedWarning()
        {
            // Shown directly on the calling thread, not through GuiWorkerInterface.
            MessageBox.Show(ResourceUtil.GetGuiText("CommonWarningNotSaved"), "", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Saves the current project under its own name.
        /// </summary>
        public static void Save()
        {
            // With no current project the empty name makes SaveAs do nothing.
            ProjectManager.SaveAs(ProjectManager.Current != null ? ProjectManager.Current.Name : "");
        }

        /// <summary>
        /// Saves a copy under the autosave name; the open project keeps its own name.
        /// </summary>
        public static void AutoSave()
        {
            string name = ProjectManager.Current != null ? ProjectManager.Current.Name : null;
            // SaveAs renames Current to _autosave while saving; the old name, null when nothing is
            // open, is put back afterwards.
            ProjectManager.SaveAs(ProjectManager.AutosaveName);
            if (ProjectManager.Current != null)
                ProjectManager.Current.Name = name;
        }

        public static void Close()
        {
            // Cleanup runs before Current is cleared; nothing is saved.
            ProjectManager.Cleanup();
            ProjectManager.Current = null;
        }

        /// <summary>
        /// Collects every file the menus of a project refer to: menu files, the video and audio
        /// files of tracks bound to actions, and screenshots. Returns null when the .eldetro
        /// folder is missing.
        /// </summary>
        public static List<string> GetInterimFilesOfProject(string projectName)
        {
            Logger.DebugLog("Searching interim files of project " + projectName);
            // The .eldetro folder path is lowercased, so Trip is looked up in
            // PROJECTS\trip\trip.eldetro.
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, projectName.ToLower() + "\\" + projectName.ToLower() + ".eldetro"));
            if (!directoryInfo.Exists)
            {
                Logger.Log("Project folder not found: " + directoryInfo.FullName);
                return null;
            }
            FileInfo[] files = directoryInfo.GetFiles();
            DirectoryInfo[] dirs = directoryInfo.GetDirectories();
            // The root menu is read from <projectName>.json in the .eldetro folder, and every menu
            // reachable from it is walked.
            DiskMenu diskMenu = Basics.Helper.ReadObject<DiskMenu>(Path.Combine(directoryInfo.FullName, projectName + ".json"));
            List<string> list = new List<string>();
            foreach (MenuList current in diskMenu.GetAllMenus())
            {
                // GetAllMenus can yield null lists; they are skipped.
                if (current != null)
                {
                    foreach (DiskMenu current2 in current)
                    {
                        // GetFileInfoOfMenu finds the menu's own file among the .eldetro files;
                        // null means it is left out.
                        FileInfo fileInfoOfMenu = Basics.Helper.GetFileInfoOfMenu(files, current2.MenuName);
                        if (fileInfoOfMenu != null)
                        {
                            list.Add(fileInfoOfMenu.FullName);
                        }
                        foreach (MenuAction current3 in current2.Actions)
                        {
                            // Actions with TrackIndex below 0 are skipped.
                            if (current3.TrackIndex >= 0)
                            {
                                VideoTrack trackFromSet = current3.GetTrackFromSet();
                                if (trackFromSet != null)
                                {
                                    // The track's audio segments come first, then the track
                                    // itself; files GetFileInfoOfVideoTrack cannot find are left
                                    // out.
                                    foreach (VideoTrack current4 in trackFromSet.AudioSegments.Concat(new VideoTrack[] { trackFromSet }))
                                    {
                                        FileInfo fileInfoOfVideoTrack = Basics.Helper.GetFileInfoOfVideoTrack(current4);
                                        if (fileInfoOfVideoTrack != null)
                                        {
                                            list.Add(fileInfoOfVideoTrack.FullName);
                                        }
                                    }
                                }
                            }
                        }
                        // Screenshots are searched only when the menu has an image folder and a
                        // screenshot list.
                        string imageDirOfDiskMenu = Basics.Helper.GetImageDirOfDiskMenu(dirs, current2.MenuName);
                        if (imageDirOfDiskMenu != null && current2.MenuActionScreenshots != null)
                        {
                            // A screenshot counts only when exactly one file in the image folder
                            // has its base name: shot.png alone counts, shot.png beside shot.jpg
                            // does not. The folder is listed again for each screenshot.
                            foreach (MenuActionScreenshot current5 in
                                from m in current2.MenuActionScreenshots
                                where (from f in new DirectoryInfo(imageDirOfDiskMenu).GetFiles()
                                       where Path.GetFileNameWithoutExtension(f.Name)
                                       .Equals(Path.GetFileNameWithoutExtension(m.FileName))
                                       select f).Count<FileInfo>() == 1
                                select m)
                            {
                                FileInfo fileInfo = (from f in new DirectoryInfo(imageDirOfDiskMenu).GetFiles()
                                                     where Path.GetFileNameWithoutExtension(f.Name)
                                                     .Equals(Path.GetFileNameWithoutExtension(current5.FileName))
                                                     select f).FirstOrDefault<FileInfo>();
                                list.Add(fileInfo.FullName);
                            }
                        }
                    }
                }
            }
            // A file shared by several actions appears once per action.
            Logger.DebugLog(list.Count<string>() + " interim files found");
            return list;
        }

        public static void Delete(string projectName)
        {
            // Captured before Close so the restore at the end knows a project was open.
            bool hadCurrent = Current != null;
            string autosavePath = Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName);
            string projectPath = Path.Combine(ProjectManager.PROJECTS, projectName.ToLower());
            if (!Directory.Exists(Path.Combine(ProjectManager.PROJECTS, projectName.ToLower())))
            {
                // With no folder nothing is done: the open project stays current and the autosave
                // folder is kept.
                return;
            }
            string currentName = "";
            if (Projects.ProjectManager.Current != null)
            {
                currentName = Projects.ProjectManager.Current.Name.ToLower();
                if (Directory.Exists(Path.Combine(ProjectManager.PROJECTS, currentName + "\\" + currentName)))
                {
                    // The current project's nested <name>\<name> folder is copied into the
                    // autosave folder when it exists, and its .eldetro folder into
                    // _autosave\_autosave.eldetro when the autosave folder exists, all before
                    // Close.
                    Basics.Helper.CopyFiles(new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, currentName + "\\" + currentName)), new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName)), "*.*");
                }
                if (Directory.Exists(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName)))
                {
                    Basics.Helper.CopyFiles(new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, currentName + "\\" + currentName + ".eldetro")), new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName) + "\\" + ProjectManager.AutosaveName + ".eldetro"), "*.*");
                }
                // Closes whichever project is open, even when another one is deleted; callers must
                // set Current again, as SaveAs does.
                ProjectManager.Close();
            }
            // The autosave folder is removed on every Delete that gets this far.
            if (Directory.Exists(autosavePath))
            {
                Directory.Delete(autosavePath, true);
            }
            if (Directory.Exists(projectPath))
            {
                Directory.Delete(projectPath, true);
            }
            // Uses the cached list, which Delete does not update, so the deleted project's name
            // still counts as valid there.
            ProjectManager.CleanUpProjectFolder();
            if (hadCurrent)
            {
                if (Directory.Exists(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName) + "\\" + ProjectManager.AutosaveName + ".eldetro"))
                {
                    // When _autosave\_autosave.eldetro exists at this point, its files go into the
                    // nested <name>\<name> folder and the method returns.
                    Basics.Helper.CopyFiles(new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName) + "\\" + ProjectManager.AutosaveName + ".eldetro"), new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, currentName + "\\" + currentName)), "*.*");
                    return;
                }
                if (Directory.Exists(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName)) && Directory.Exists(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName) + "\\" + ProjectManager.AutosaveName + ".eldetro"))
                {
                    Basics.Helper.CopyFiles(new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName) + "\\" + ProjectManager.AutosaveName + ".eldetro"), new DirectoryInfo(Path.Combine(ProjectManager.PROJECTS, currentName + "\\" + currentName + ".eldetro")), "*.*");
                }
            }
        }

        public static VideoTrackList AddVideoTracks(string fileName, ProjectManager.MergeOption mo = ProjectManager.MergeOption.Default)
        {
            VideoTrackList videoTrackList = new VideoTrackList();
            // This overload creates a blank project when none is open, with Recording cleared.
            if (Projects.ProjectManager.Current == null)
            {
                ProjectManager.New("", Project.ProjectType.All);
                Projects.ProjectManager.Current.Recording = null;
            }
            if (string.IsNullOrEmpty(fileName))
            {
                // An empty path returns an empty list, after the project above may have been
                // created.
                return videoTrackList;
            }
            if (!Directory.Exists(fileName))
            {
                Logger.Log("AddVideoTracks:: ", fileName);
                // A VIDEO_TS.IFO file, in any letter case, is not added through this path.
                if (File.Exists(fileName) && !Path.GetFileName(fileName).ToLower().Equals("video_ts.ifo"))
                {
                    if (File.Exists(Path.Combine(new FileInfo(fileName).DirectoryName, Path.GetFileName(fileName) + ".isCloudTemp")))
                    {
                        Logger.Log("File is a temp file from projectmanager", "Cloud");
                    }
                    else
                    {
                        // This overload hands the single track to the project right away, before
                        // any metadata is added below.
                        videoTrackList.Add(ProjectManager.CreateVideoTrack(fileName, true));
                        // A null name becomes TEMP; New gives an empty name, which is kept.
                        if (Projects.ProjectManager.Current.Name == null)
                        {
                            Projects.ProjectManager.Current.Name = "TEMP";
                        }
                        ProjectManager.AddVideoTracksToCurrent(videoTrackList, Projects.ProjectManager.Current.Name);
                    }
                }
            }
            else if (Directory.Exists(Path.Combine(fileName, ProjectManager.InfoFileName)))
            {
                videoTrackList.Add(ProjectManager.CreateVideoTrack(fileName, true));
                if (Projects.ProjectManager.Current.Name == null)
                {
                    Projects.ProjectManager.Current.Name = "TEMP";
                }
                ProjectManager.AddVideoTracksToCurrent(videoTrackList, Projects.ProjectManager.Current.Name);
            }
            // Masking with NoMerge keeps only bit 1, so the test means NoMerge is not set; inside,
            // that masked value is 0, so the else branch runs. Default (0) therefore gives each
            // track FindCorrespondingRecordingFiles, while NoMerge (1) adds no metadata.
            if ((mo & ProjectManager.MergeOption.NoMerge) != ProjectManager.MergeOption.NoMerge && (mo & ProjectManager.MergeOption.NoMerge) != ProjectManager.MergeOption.MergeCorrespondingRecording)
            {
                foreach (VideoTrack current in videoTrackList)
                {
                    if ((mo & ProjectManager.MergeOption.NoMerge) == ProjectManager.MergeOption.NoCorrespondingRecording)
                    {
                        current.AddRecordingMetadata(null);
                    }
                    else
                    {
                        current.AddRecordingMetadata(ProjectManager.FindCorrespondingRecordingFiles(current.FilePath));
                    }
                }
            }
            return videoTrackList;
        }

        public static VideoTrackList AddVideoTracks(string[] fileNames, ProjectManager.MergeOption mo = ProjectManager.MergeOption.Default)
        {
            VideoTrackList addedVideoTsTracks;
            // When any path yields a VIDEO_TS track, only those are returned; the other paths are
            // not added and AddVideoTracksToCurrent is not called for them.
            if (fileNames != null && ProjectManager.TryToAddVideoTsFolder(fileNames, out addedVideoTsTracks))
            {
                return addedVideoTsTracks;
            }
            VideoTrackList videoTrackList = new VideoTrackList();
            if (fileNames == null)
            {
                return videoTrackList;
            }
            try
            {
                foreach (string text in fileNames)
                {
                    if (File.Exists(text))
                    {
                        // With MergeCorrespondingRecording set, files already in the project under
                        // the same FilePath are skipped. This overload needs a current project;
                        // without one the exception is logged and the tracks so far are returned
                        // unadded.
                        if ((mo & ProjectManager.MergeOption.MergeCorrespondingRecording) == ProjectManager.MergeOption.MergeCorrespondingRecording && Projects.ProjectManager.Current.VideoTracks != null && Projects.ProjectManager.Current.VideoTracks.FirstOrDefault((VideoTrack t) => t.FilePath == text) != null)
                        {
                            continue;
                        }

                        if (File.Exists(Path.Combine(new FileInfo(text).DirectoryName, Path.GetFileName(text) + ".isCloudTemp")))
                        {
                            continue;
                        }

                        // Files go through CreateVideoTrack with import, so they may be copied
                        // into MEDIA first.
                        videoTrackList.Add(ProjectManager.CreateVideoTrack(text, true));
                    }
                    else
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(text);
                        // A path that is neither a file nor a folder holding InfoFileName is
                        // ignored.
                        if (directoryInfo.Exists && Directory.Exists(Path.Combine(text, ProjectManager.InfoFileName)))
                        {
                            videoTrackList.Add(ProjectManager.CreateVideoTrack(text, true));
                        }
                    }
                    // Runs inside the path loop over the whole list, so with three paths the first
                    // track gets its metadata three times. The masked value (mo & NoMerge) is
                    // never NoCorrespondingRecording (2), so each pass uses
                    // FindCorrespondingRecordingFiles.
                    if ((mo & ProjectManager.MergeOption.NoMerge) == ProjectManager.MergeOption.NoMerge || (mo & ProjectManager.MergeOption.MergeCorrespondingRecording) == ProjectManager.MergeOption.MergeCorrespondingRecording)
                    {
                        foreach (VideoTrack current in videoTrackList)
                        {
                            if ((mo & ProjectManager.MergeOption.NoMerge) == ProjectManager.MergeOption.NoCorrespondingRecording)
                            {
                                current.AddRecordingMetadata(null);
                            }
                            else
                            {
                                current.AddRecordingMetadata(ProjectManager.FindCorrespondingRecordingFiles(current.FilePath));
                            }
                        }
                    }
                }
                // Every collected track is handed over at once, after all paths.
                ProjectManager.AddVideoTracksToCurrent(videoTrackList, Projects.ProjectManager.Current.Name);
                if (videoTrackList != null && videoTrackList.Count > 0)
                {
                    // The first non-audio track of this batch becomes the main recording, null if
                    // all of them are audio.
                    ProjectManager.Current.Recording = videoTrackList.FirstOrDefault((VideoTrack t) => !t.UseAsAudioTrack);
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLog(ex);
            }
            return videoTrackList;
        }

        private static bool TryToAddVideoTsFolder(string[] fileNames, out VideoTrackList addedVideoTsTracks)
        {
            VideoTrackList source = new VideoTrackList();
            try
            {
                IEnumerable<string> trancodingExt = new string[]
				{
					".ts",
					".wav",
					".m2ts",
					".mts",
					".mtd",
					".osh",
					".osh2",
					".vfpv",
					".lrv",
					".mp4",
					".264",
					".avi",
					".flv",
					".mov",
					".wmv",
					".mpg",
					".mpeg",
					".mkv",
					".web",
					".ogg",
					".ogv"
				};
                if (!source.Any((VideoTrack v) => trancodingExt.Contains(v.FileExtension.ToLower())))
                {
                    string[] paths = fileNames;
                    for (int i = 0; i < paths.Length; i++)
                    {
                        string path = paths[i];
                        if (Directory.Exists(path) && !string.IsNullOrEmpty(path))
                        {
                            string[] files = Directory.GetFiles(path);
                            // A folder named VIDEO_TS in any case is added as it is; a folder
                            // holding a file ending in VIDEO_TS.IFO gets path\VIDEO_TS\ added
                            // instead, so D:\DVD becomes D:\DVD\VIDEO_TS\.
                            if (Path.GetFileName(path).ToUpper().Equals("VIDEO_TS"))
                            {
                                source.Add(ProjectManager.CreateVideoTrack(path));
                            }
                            else if (files.Any((string f) => f.ToUpper().EndsWith("VIDEO_TS.IFO")))
                            {
                                source.Add(ProjectManager.CreateVideoTrack(Path.Combine(path, "VIDEO_TS\\")));
                            }
                        }
                    }
                    addedVideoTsTracks = source;
                    // True only when at least one folder was found; after an exception the out
                    // value is null and the caller imports normally.
                    return source.Count > 0;
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorLog(ex);
            }
            addedVideoTsTracks = null;
            return false;
        }

        private static void ShowTranscodingInfo(VideoTrackList result)
        {
            IEnumerable<string> trancodingExt = new string[]
			{
				".wav",
				".mtd",
				".osh",
				".osh2",
				".vfpv",
				".lrv",
				".mp4",
				".264",
				".avi",
				".flv",
				".mov",
				".wmv",
				".mpg",
				".mpeg",
				".mkv",
				".web",
				".ogg",
				".ogv"
			};
            if (result.Any((VideoTrack t) => trancodingExt.Contains(Path.GetExtension(t.FilePath).ToLower())))
            {
                GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Request;
                GuiWorkerInterface.MsgButtons = MessageBoxButton.OK;
                GuiWorkerInterface.DialogTitle = ResourceUtil.GetGuiText("CommonTranscodingExtHeadline");
                GuiWorkerInterface.MsgText = ResourceUtil.GetGuiText("CommonTranscodingExtMessage");
                GuiWorkerInterface.WaitForResult();
            }
        }

        public static VideoTrackList DoSplitRecording(VideoTrack track)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            VideoTrackList videoTrackList = null;
            try
            {
                FileInfo fileInfo = new FileInfo(track.FilePath);
                string directoryName = fileInfo.DirectoryName;
                // A cloud temp file is not split; null is returned before any progress is shown.
                if (new FileInfo(Path.Combine(directoryName, Path.GetFileName(track.FilePath) + ".isCloudTemp")).Exists)
                {
                    return videoTrackList;
                }
                string filePath = track.FilePath;
                VideoTrackList existingTracks = null;
                // Collects the project's tracks with the same FilePath. The track must already be
                // in the current project; otherwise this stays null and the count comparison below
                // throws into the catch.
                foreach (VideoTrack t in Projects.ProjectManager.Current.VideoTracks.Where((VideoTrack t) => t.FilePath == filePath))
                {
                    if (existingTracks == null)
                    {
                        existingTracks = new VideoTrackList();
                    }
                    existingTracks.Add(t);
                }
                // When the metadata points at this very file, its database record is deleted and
                // InDb cleared before splitting.
                if (track.RecordingMetadata != null && track.FilePath.Equals(track.RecordingMetadata.Path))
                {
                    if (track.RecordingMetadata.InDb != null)
                    {
                        AppResource.Database.DeleteRecording(track.RecordingMetadata.InDb);
                    }
                    track.RecordingMetadata.InDb = null;
                }
                double position = 0.0;
                double progress = 10.0;
                videoTrackList = track.SplitInTracks();
                // A null split returns at once, skipping the progress reset and the timing log at
                // the end.
                if (videoTrackList ==null)
                    return null;
                // TranscodeFiles may replace the list through ref; the file list it returns only
                // drives the progress text below.
                List<string> list = ProjectManager.TranscodeFiles(ref videoTrackList, "_");
                if (list != null && list.Count > 0)
                {
                    // With 3 files the text first shows 2/3 at 0, then 1/3, 2/3 and 3/3 per file,
                    // each at a fixed value of 10.
                    AppResource.AppHandler.HWindow.ShowProgress(ResourceUtil.GetGuiText("CommonTranscodingProgress") + (list.Count - 1) + "/" + list.Count, 0.0);

                    for (int i = 0; i < list.Count; i++)
                    {
                        string file = list[i];
                        VideoTrack trackFromFile = videoTrackList.GetTrackFromFile(file, out position);
                        try
                        {
                            AppResource.AppHandler.HWindow.ShowProgress(new FileInfo(file).Name + "\n" + ResourceUtil.GetGuiText("CommonTranscodingProgress") + (i + 1) + "/" + list.Count , progress);
                        }
                        catch (Exception e)
                        {
                            Logger.ErrorLog(e);
                        }
                    }
                }
                else
                {
                    AppResource.AppHandler.HWindow.ShowProgress(null, 0.0);
                }

                int insertOffset = -1;
                int removedIndex = -1;
                // When the number of parts differs from the existing copies, the first copy is
                // removed and the parts go in at its position in order: one copy at index 2 split
                // into 3 gives parts at 2, 3 and 4. Otherwise the parts are appended at the end.
                if (videoTrackList.Count<VideoTrack>() != existingTracks.Count<VideoTrack>())
                {
                    removedIndex = Projects.ProjectManager.Current.VideoTracks.IndexOf(existingTracks[0]);
                    Projects.ProjectManager.Current.VideoTracks.RemoveAt(removedIndex);
                    insertOffset = 0;
                }
                foreach (VideoTrack current in videoTrackList)
                {
                    // Each part's UiVideoIndex is the list count just before its own insert.
                    current.UiVideoIndex = Projects.ProjectManager.Current.VideoTracks.Count;
                    if (removedIndex > -1)
                    {
                        Projects.ProjectManager.Current.VideoTracks.Insert(removedIndex + insertOffset, current);
                        insertOffset++;
                    }
                    else
                    {
                        Projects.ProjectManager.Current.VideoTracks.Add(current);
                    }
                }
                // When a menu action bound to the track is removed, the parts are inserted once
                // more right after the track; if the track is no longer in the list the search
                // runs past the end, and the inner catch logs it.
                if (ProjectManager.Current.Menu.Actions.TryRemoveActionForVideoTrack(track))
                {
                    try
                    {
                        int trackIndex = 0;
                        while (Projects.ProjectManager.Current.VideoTracks[0 + trackIndex] != track)
                        {
                            trackIndex++;
                        }
                        foreach (VideoTrack current2 in videoTrackList)
                        {
                            current2.UiVideoIndex = Projects.ProjectManager.Current.VideoTracks.Count;
                            Projects.ProjectManager.Current.VideoTracks.Insert(trackIndex + 1, current2);
                            trackIndex++;
                        }
                        // The original track, not a part, becomes the main recording.
                        ProjectManager.Current.Recording = track;
                    }
                    catch (Exception e2)
                    {
                        Logger.ErrorLog(e2);
                    }
                }
                for (int i = 0; i < videoTrackList.Count; i++)
                {
                    // RunAnalyserQuickStep must be set here; unlike CreateVideoTrack, this call
                    // has no null check.
                    ProjectManager.RunAnalyserQuickStep(videoTrackList[i]);
                }
            }
            catch (Exception ex)
            {
                // A full disk is recognised by the message prefix; the storage dialog then blocks
                // until the GUI answers.
                if (ex.Message.StartsWith("System.IO.IOException: There is not enough space"))
                {
                    GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Request;
                    GuiWorkerInterface.MsgButtons = MessageBoxButton.OK;
                    GuiWorkerInterface.DialogTitle = ResourceUtil.GetGuiText("MessageBoxStorageErrorTitle");
                    GuiWorkerInterface.MsgText = ResourceUtil.GetGuiText("MessageBoxStorageErrorText");
                    GuiWorkerInterface.WaitForResult();
                }
                Logger.Log(string.Concat(new object[]
				{
					"SplitTrack: Splitting track didn't work. Reason: ",
					ex,
					"\n",
					ex.Message
				}));
                Logger.ErrorLog(ex);
            }
            // Runs after success or a caught failure; the list returned may be the split result
            // even when later steps failed.
            AppResource.AppHandler.HWindow.ShowProgress(null, 0.0);
            stopwatch.Stop();
            Logger.Log("SplitTrack in " + stopwatch.ElapsedMilliseconds + "ms");
            return videoTrackList;
        }

        public static VideoTrack DoMergeRecodings(VideoTrackList tracks)
        {
            VideoTrackList videoTrackList = new VideoTrackList();
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            try
            {
                // One protocol object is shared by all merge calls of this run.
                VideoTrack.MergeJobProtocol mergeJobProtocol = new VideoTrack.MergeJobProtocol();
                try
                {
                    // The MinFileSize setting times 1,000,000: 50 gives 50,000,000. A non-number
                    // makes Parse throw into the catch that shows the error dialog.
                    long minFileSize = long.Parse(AppResource.AppSettings.MinFileSize) * 1000000L;
                    double mergedCount = 0.0;
                    int elapsedMilliseconds = 0;
                    long sourceDuration = 0L;
                    int resultCount = 0;
                    // The mp4 and mov tracks are counted only for the progress text.
                    List<VideoTrack> list = tracks.Where((VideoTrack t) => t.FileExtension.ToLower().EndsWith("mp4") || t.FileExtension.ToLower().EndsWith("mov")).ToList<VideoTrack>();
                    if (list.Count > 1)
                    {
                        GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Request;
                        GuiWorkerInterface.MsgButtons = MessageBoxButton.OK;
                        GuiWorkerInterface.DialogTitle = "";
                        GuiWorkerInterface.WaitingText = "";
                        // The text opens at 1 of the mp4/mov count; later updates count merged
                        // mp4/mov results.
                        AppResource.AppHandler.HWindow.ShowProgress(ResourceUtil.GetGuiText("MainEditPanelMergeFootage") + "\n(" + 1 + "/" + list.Count + ")\n", 0.0);
                    }
                    for (int i = 0; i < tracks.Count; i++)
                    {
                        VideoTrack videoTrack = tracks[i];
                        if (videoTrack != null)
                        {
                            // Audio segments are removed from each source track before merging,
                            // walking backwards so removal does not shift the ones still to visit.
                            for (int j = videoTrack.AudioSegments.Count - 1; j >= 0; j--)
                            {
                                VideoTrack track = videoTrack.AudioSegments[j];
                                videoTrack.AudioSegments.Remove(track);
                            }
                            Logger.Log(string.Concat(new object[]
							{
								"Merging Track ",
								tracks.Count<VideoTrack>(),
								" in ",
								i,
								" with file ",
								videoTrack.GuiPathAndRecordingName
							}));
                            if (videoTrack.RecordingMetadata != null && videoTrack.FilePath.Equals(videoTrack.RecordingMetadata.Path))
                            {
                                AppResource.Database.DeleteRecording(videoTrack.RecordingMetadata.InDb);
                                videoTrack.RecordingMetadata.InDb = null;
                            }
                            // Percent of tracks visited: with 4 tracks, i = 1 gives 50.
                            double progress = (double)(i + 1) / tracks.Count * 100.0;
                            // The ref counters add up across every call and feed the statistics
                            // below.
                            VideoTrack mergedTrack = videoTrack.MergeWithOtherTrack(tracks, mergeJobProtocol, ref elapsedMilliseconds, ref sourceDuration, ref resultCount, ref minFileSize);
                            // For ranks 1 to GroupMaxRank, the tracks FilterAudioSegments returns
                            // for that rank lose their audio segments, then the merged track's
                            // segment at index rank - 1 is merged.
                            for (ushort rank = 1; rank <= videoTrack.AudioSegments.GroupMaxRank(); rank += 1)
                            {
                                Logger.Log("Merging AudioSegment Rank " + rank);
                                foreach (VideoTrack current in tracks.FilterAudioSegments(rank))
                                {
                                    for (int k = current.AudioSegments.Count - 1; k >= 0; k--)
                                    {
                                        VideoTrack track2 = current.AudioSegments[k];
                                        current.AudioSegments.Remove(track2);
                                    }
                                }
                                VideoTrack mergedAudioTrack = mergedTrack.AudioSegments[rank - 1].MergeWithOtherTrack(tracks, mergeJobProtocol, ref elapsedMilliseconds, ref sourceDuration, ref resultCount, ref minFileSize);
                            }
                            // Null results are left out of the result list.
                            if (mergedTrack != null)
                            {
                                // Recording times of the result are read before it is collected.
                                mergedTrack.GetTrackRecTimes();
                                videoTrackList.Add(mergedTrack);
                            }

                            // Only mp4 and mov results advance the counter, so the text matches
                            // the count taken at the start.
                            if (mergedTrack != null && (mergedTrack.FileExtension.ToLower().EndsWith("mp4") || mergedTrack.FileExtension.ToLower().EndsWith("mov")))
                            {
                                mergedCount += 1.0;
                                AppResource.AppHandler.HWindow.ShowProgress(ResourceUtil.GetGuiText("MainEditPanelMergeFootage") + "\n(" + mergedCount + "/" + list.Count + ")\n", progress);
                            }
                        }
                    }
                    // With the pdb argument statistics are logged: 90000 ms over a source duration
                    // of 600 gives 150 ms per duration unit and 9 minutes per minute.
                    if (Environment.GetCommandLineArgs().Contains("pdb") && sourceDuration > 0L)
                    {
                        double msPerDuration = 1.0 * elapsedMilliseconds / sourceDuration;
                        double minutesPerMinute = elapsedMilliseconds / 1000.0 / sourceDuration * 60.0;
                        double minutes = elapsedMilliseconds / 1000.0 / 60.0;
                        if (elapsedMilliseconds / 1000.0 / 60.0 > (int)minutes)
                        {
                            minutes += 1.0;
                        }
                        Logger.Log("Merging Task ended with sucess.  ");
                        Logger.Log("Overall Statistics: ");
                        Logger.Log("    Source Tracks: " + tracks.Count);
                        Logger.Log("    Source Track  Duration: " + sourceDuration);
                        Logger.Log("    Resulting Track  Count: " + resultCount);
                        Logger.Log("    Overall Merging Duration: " + elapsedMilliseconds + "ms");
                        Logger.Log("    Overall Merging Duration: " + elapsedMilliseconds / 1000.0 + "s");
                        Logger.Log("    Overall Merging Duration: " + minutes + "min");
                        Logger.Log("    Overall ms Merging Duration per Track Duration: " + msPerDuration + "");
                        Logger.Log("    Overall Merging Duration per Track Duration: " + minutesPerMinute + "min/min");
                    }
                    // Only a single result is placed into the project: removal of the menu action
                    // for tracks[0] is tried, then the result goes right after tracks[0] and
                    // becomes the main recording. Several results are returned but not inserted
                    // here.
                    if (videoTrackList.Count == 1)
                    {
                        Projects.ProjectManager.Current.Menu.Actions.TryRemoveActionForVideoTrack(tracks[0]);
                        try
                        {
                            VideoTrack resultTrack = videoTrackList.FirstOrDefault<VideoTrack>();
                            int trackIndex = 0;
                            // Finds tracks[0] by reference; if it is not in the project the index
                            // runs past the end and the inner catch logs it.
                            while (Projects.ProjectManager.Current.VideoTracks[0 + trackIndex] != tracks[0])
                            {
                                trackIndex++;
                            }
                            Projects.ProjectManager.Current.VideoTracks.Insert(trackIndex + 1, resultTrack);
                            Projects.ProjectManager.Current.Recording = resultTrack;
                            // Set after the insert, so the index equals the new track count.
                            resultTrack.UiVideoIndex = Projects.ProjectManager.Current.VideoTracks.Count;
                        }
                        catch (Exception e)
                        {
                            Logger.ErrorLog(e);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.StartsWith("System.IO.IOException: There is not enough space"))
                    {
                        GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Request;
                        GuiWorkerInterface.MsgButtons = MessageBoxButton.OK;
                        GuiWorkerInterface.DialogTitle = ResourceUtil.GetGuiText("MessageBoxStorageErrorTitle");
                        GuiWorkerInterface.MsgText = ResourceUtil.GetGuiText("MessageBoxStorageErrorText");
                        GuiWorkerInterface.WaitForResult();
                    }
                    else
                    {
                        Logger.Log("Error while merging Tracks." + ex);
                        GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Request;
                        GuiWorkerInterface.MsgButtons = MessageBoxButton.OK;
                        GuiWorkerInterface.DialogTitle = ResourceUtil.GetGuiText("Error");
                        GuiWorkerInterface.MsgText = "Error while merging Tracks.";
                        GuiWorkerInterface.WaitForResult();
                    }
                    Logger.ErrorLog(ex);
                }
                stopwatch.Stop();
                Logger.Log("Merged tracks in " + stopwatch.ElapsedMilliseconds + "ms");
                // The first non-audio result, null when there is none.
                return videoTrackList.FirstOrDefault((VideoTrack t) => !t.UseAsAudioTrack);
            }
            catch (Exception ex2)
            {
                Logger.ErrorLog(ex2);
            }
            finally
            {
                // Clears the progress display on every path, including the return inside the try.
                AppResource.AppHandler.HWindow.ShowProgress(null, 0.0);
            }
            // Reached only when the outer catch ran.
            return null;
        }

        private static bool CheckIfCamcorderRecordings(VideoTrack track, VideoTrackList sourceTrackList)
        {
            if (track != null && sourceTrackList != null && sourceTrackList.Count>0)
            {
                // Candidates are tracks whose first segment has the same extension as the list's
                // first track and a size within 4 MiB (4,194,304 bytes) of this track's first
                // segment, ordered by creation time; the query runs again, re-reading the files,
                // at each use.
                FileInfo fileInfo = new FileInfo(track.FileSegments[0]);
                IOrderedEnumerable<FileInfo> source = from t in sourceTrackList
                                                      where Path.GetExtension(t.FileSegments[0].ToLower()).Equals(Path.GetExtension(sourceTrackList.FirstOrDefault<VideoTrack>().FileSegments[0]).ToLower())
                                                      select t.FileSegments[0] into s
                                                      let fi = new FileInfo(s)
                                                      where Math.Abs(fi.Length - fileInfo.Length) < 1048576L * 4L
                                                      select fi into s
                                                      orderby s.CreationTimeUtc
                                                      select s;
                // This track is among the candidates when it is the list's first, so
                // FirstOrDefault then finds at least it.
                DateTime creationTimeUtc = source.FirstOrDefault<FileInfo>().CreationTimeUtc;
                // True when the next up to 10 candidates after the earliest were all created
                // within 300 seconds of it: files at 0, 120 and 290 s pass, one at 310 s fails.
                // Candidates past the eleventh are not checked.
                return source.Skip(1).Take(10).Aggregate(true, (bool current, FileInfo f) => current && Math.Abs((f.CreationTimeUtc - creationTimeUtc).TotalSeconds) < 300.0);
            }
            return false;
        }

        private static bool AskForMerge(VideoTrackList tracks)
        {
            // The one-argument form may ask the user when the option says so.
            return ProjectManager.AskForMerge(tracks, false);
        }

        public static bool AskForMerge(VideoTrackList tracks, bool neverAsk)
        {
            string format = "ProjectManager_AskForMerge";
            bool useAlwaysSelection = false;
            bool mergeAllTracks = false;
            // S_AlwaysASK without neverAsk means asking the user; in every other case the answer
            // is whether the option is A_AlwaysMERGE.
            if (tracks != null && tracks.Count > 0 && AppResource.OptionsFileO.MergeAsk == OptionsFilePerUser.MergeAskOptions.S_AlwaysASK && !neverAsk)
            {
                useAlwaysSelection = true;
            }
            else
            {
                mergeAllTracks = (AppResource.OptionsFileO.MergeAsk == OptionsFilePerUser.MergeAskOptions.A_AlwaysMERGE);
            }
            bool result = false;
            // Fewer than two tracks, or tracks that fail the camcorder check, give false without a
            // dialog.
            if (tracks != null && tracks.Count > 1)
            {
                if (ProjectManager.CheckIfCamcorderRecordings(tracks.FirstOrDefault<VideoTrack>(), tracks))
                {
                    if (useAlwaysSelection)
                    {
                        GuiWorkerInterface.Status = GuiWorkerInterface.StatusEnum.Request;
                        GuiWorkerInterface.MsgButtons = MessageBoxButton.YesNo;
                        GuiWorkerInterface.MsgText = ResourceUtil.GetGuiText(format);
                        GuiWorkerInterface.DialogTitle = ResourceUtil.GetGuiText(format + "_Title");
                        // Blocks until the GUI sets Response; only Yes counts as merge.
                        if (GuiWorkerInterface.WaitForResult() == MessageBoxResult.Yes)
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = mergeAllTracks;
                    }
                }
                else
                {
                    Logger.Log("Not all medias are camcorder recordings");
                }
            }
            return result;
        }

        private static string[] FindCorrespondingRecordingFiles(string file)
        {
            // For a recording folder the paths come from a project track with the same FilePath
            // and metadata; null when none has them.
            if (Directory.Exists(file) && Directory.Exists(Path.Combine(file, ProjectManager.InfoFileName)))
            {
                foreach (VideoTrack current in ProjectManager.Current.VideoTracks)
                {
                    if (current.FilePath == file && current.RecordingMetadata != null)
                    {
                        return current.RecordingMetadata.Paths;
                    }
                }
                return null;
            }
            // A plain folder has no corresponding recording.
            if (Directory.Exists(file))
            {
                return null;
            }
            string directory = new FileInfo(file).DirectoryName;
            // When the platform reports MacOSX, the database is also given the folder path
            // prefixed with /private.
            string directoryFiles = (Environment.OSVersion.Platform == PlatformID.MacOSX) ? "/private" + directory : directory;
            // The database looks the track up by base name and folder.
            string trackId = AppResource.Database.GetTrackID(Path.GetFileNameWithoutExtension(file), directory, directoryFiles);
            // No track id gives null; otherwise a one-element array holding the id.
            if (string.IsNullOrEmpty(trackId))
            {
                return null;
            }
            return new string[] { trackId };
        }

        /// <summary>
        /// Every recording the program takes in is made here; one added to the open project from
        /// elsewhere is first copied into MEDIA (ImportIntoMedia), then the host's quick analysis
        /// reads its values from the file.
        /// </summary>
        private static VideoTrack CreateVideoTrack(string filename, bool import = false)
        {
            VideoTrack track = new VideoTrack(filename);
            // Import happens only when asked and a project is open; a non-null import result
            // replaces the first track object with one built from the imported path.
            string imported = import && ProjectManager.Current != null ? ImportIntoMedia(track, ProjectManager.Current) : null;
            if (imported != null)
                track = new VideoTrack(imported);
            if (ProjectManager.RunAnalyserQuickStep != null)
                ProjectManager.RunAnalyserQuickStep(track);
            return track;
        }

        public static void SortRecordings(VideoTrackList tracks)
        {
            // The database setting picks RecordingCompararer; otherwise tracks sort by
            // TimestampFile.
            if (AppResource.Database.GetSortOrder())
            {
                tracks.Sort(new RecordingCompararer());
                return;
            }
            tracks.Sort(delegate (VideoTrack x, VideoTrack y)
            {
                // A pair with missing metadata compares as equal.
                if (x.RecordingMetadata == null || y.RecordingMetadata == null)
                {
                    return 0;
                }
                return x.RecordingMetadata.TimestampFile.CompareTo(y.RecordingMetadata.TimestampFile);
            });
        }

        public static void FilterRecordings(VideoTrackList tracks)
        {
            // All filter settings are read once from the database before the loop.
            bool filter = AppResource.Database.GetFilter();
            bool filterNoInMenu = AppResource.Database.GetFilterInMenu();
            bool filterTooShort = AppResource.Database.GetFilterTooShort();
            bool filterUrl = AppResource.Database.GetFilterURL();
            int minLength;
            // An unparsable minimum length leaves 0; the URL length goes through int.Parse and
            // throws on a non-number.
            int.TryParse(AppResource.Database.GetMinLength(), out minLength);
            int filterTime = minLength;
            int filterTimeURL = int.Parse(AppResource.Database.GetURLLength());
            foreach (VideoTrack current in tracks)
            {
                // Each flag reads as passes: a disabled filter sets it true for every track, e.g.
                // with the too-short filter off FilterTooShort is true for all. Every track needs
                // RecordingMetadata.
                current.RecordingMetadata.FilterInMenu = (!filterNoInMenu || current.RecordingMetadata.IsInRecordinglist);
                current.RecordingMetadata.FilterBlock = (!filter || current.RecordingMetadata.IsSensorTriggered);
                current.RecordingMetadata.FilterTooShort = (!filterTooShort || current.RecordingMetadata.CheckIfShortRecording(filterTime));
                current.RecordingMetadata.FilterURL = (!filterUrl || current.RecordingMetadata.CheckIfBlockedURL(filterTimeURL) || !current.RecordingMetadata.CheckIfStillAllowed());
            }
        }

        /// <summary>
        /// Bit flags combined with |; Default is 0 and sets none.
        /// </summary>
        public enum MergeOption
        {
            Default = 0,
            NoMerge = 1,
            NoCorrespondingRecording = 2,
            MergeCorrespondingRecording = 4
        }

        public delegate void dRunAnalyserQuickStep(VideoTrack track);
    }
}
