using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Projects;

namespace TORBENIX.Gui
{
    /// <summary>
    /// The studio's session: the screens reach the open project, the project list, the main
    /// window and the navigation host through Session.Instance. Project work goes to Projects'
    /// ProjectManager. The program's start creates it before the main window.
    /// </summary>
    public class Session
    {
        public static Session Instance { get; private set; }

        /// <summary>Stands for "no project open"; it is not valid.</summary>
        private readonly Project _noProject = new Project();
        private readonly ApplicationBase _applicationBase = new ApplicationBase();
        private readonly ProjectsFunctions _projectsFunctions = new ProjectsFunctions();
        private readonly State _state = new State();
        // The WPF objects are held as object, so that the session loads where WPF is missing (Mono).
        private object _guiUControl;
        private object _main;

        public _1Main.MainWindow Main
        {
            get { return (_1Main.MainWindow)_main; }
            set { _main = value; }
        }

        public Session()
        {
            Instance = this;
        }

        public _1Main.MainWindow GetMainWindow()
        {
            return Main;
        }

        /// <summary>Called by the navigation host before it creates its screens.</summary>
        public void SetGuiUControl(GuiUControl guiUControl)
        {
            _guiUControl = guiUControl;
        }

        public GuiUControl GetGuiUControl()
        {
            return (GuiUControl)_guiUControl;
        }

        /// <summary>The open project, or an invalid empty one.</summary>
        public Project GetProject()
        {
            return ProjectManager.Current ?? _noProject;
        }

        /// <summary>
        /// Creates, opens and saves a new project; false when the name is taken. It is on disk
        /// before anything lists projects, because the list's clean-up deletes unlisted folders.
        /// </summary>
        public bool CreateProject(string name, string type)
        {
            if (_projectsFunctions.Exists(name))
                return false;
            Project.ProjectType projectType;
            if (!Enum.TryParse(type, true, out projectType))
                projectType = Project.ProjectType.All;
            ProjectManager.New(name, projectType);
            ProjectManager.Save();
            return true;
        }

        public void Close()
        {
            ProjectManager.Close();
        }

        /// <summary>
        /// Opens the project of a project file (e.g. its .ini or .json) or folder. The project
        /// base's own file (dvsproject.ini) names no project: nothing is opened. The caller
        /// refreshes the screens.
        /// </summary>
        public void OpenProject(string iniPath)
        {
            string name = _projectsFunctions.ProjectNameOfFolder(Directory.Exists(iniPath) ? iniPath : Path.GetDirectoryName(iniPath));
            if (name != null)
                OnUiThread(() => ProjectManager.Load(name));
        }

        /// <summary>
        /// Opens the project of the folder (also from a worker thread), reloading it when it is
        /// the open one, and shows it in the project list and the recording screen.
        /// </summary>
        public void OpenProject(string dir, bool reload)
        {
            string name = _projectsFunctions.ProjectNameOfFolder(dir);
            if (name == null)
                return;
            OnUiThread(() =>
            {
                if (reload && ProjectManager.Current != null && name.Equals(ProjectManager.Current.Name, StringComparison.OrdinalIgnoreCase))
                    ProjectManager.Close();
                ProjectManager.Load(name);
                if (Main != null)
                {
                    Main.UcProjects.projectListBox.RefreshProjectList();
                    Main.UcRecordings.ReInitGui();
                }
            });
        }

        /// <summary>The project model's windows belong to the UI thread.</summary>
        private static void OnUiThread(Action action)
        {
            var dispatcher = System.Windows.Application.Current != null ? System.Windows.Application.Current.Dispatcher : null;
            if (dispatcher != null && !dispatcher.CheckAccess())
                dispatcher.Invoke(action);
            else
                action();
        }

        public ApplicationBase GetApplicationBase()
        {
            return _applicationBase;
        }

        public ApplicationBase getApplicationBase()
        {
            return _applicationBase;
        }

        public ProjectsFunctions getProjectsFunctions()
        {
            return _projectsFunctions;
        }

        public State getState()
        {
            return _state;
        }

        /// <summary>
        /// GUI state shared between the recording screen's parts.
        /// </summary>
        public class State
        {
            public bool ShowEditlistOverlayOnly { get; set; }
        }
    }

    /// <summary>
    /// The program's places: the project base (folder of all projects) and the trash bin deleted
    /// projects are moved to.
    /// </summary>
    public class ApplicationBase
    {
        public ProjectBase GetProjectBase()
        {
            return new ProjectBase(ProjectManager.PROJECTS, ProjectManager.PROJECTS, null);
        }

        /// <summary>Beside the project base, so that the project list's clean-up leaves it alone.</summary>
        public object getRealTrashbin()
        {
            return Path.Combine(Settings.DataFolder, "Trash");
        }
    }

    /// <summary>
    /// The project list's work: sorted listing, lookup and deletion.
    /// </summary>
    public class ProjectsFunctions
    {
        /// <summary>
        /// The projects on disk, sorted by order: 0 clip count (most first), 1 last changed
        /// (newest first), 2 name.
        /// </summary>
        public List<Project> GetSearchedProjects(int order)
        {
            List<Project> projects = ProjectManager.GetProjectList(true);
            switch (order)
            {
                case 0:
                    return projects.OrderByDescending(p => p.clipCount).ToList();
                case 1:
                    return projects.OrderByDescending(p => p.TimestampSaved).ToList();
                default:
                    return projects.OrderBy(p => p.Name, StringComparer.OrdinalIgnoreCase).ToList();
            }
        }

        public bool Exists(string name)
        {
            return ProjectManager.GetProjectList(true).Any(p => name.Equals(p.Name, StringComparison.OrdinalIgnoreCase))
                || Directory.Exists(Path.Combine(ProjectManager.PROJECTS, name.ToLower()));
        }

        /// <summary>
        /// Name of the project in the folder, null for the project base itself or a folder outside it.
        /// </summary>
        public string ProjectNameOfFolder(string dir)
        {
            if (string.IsNullOrEmpty(dir))
                return null;
            string full = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, '\\', '/');
            string parent = Path.GetDirectoryName(full);
            if (parent == null || Path.GetFullPath(ProjectManager.PROJECTS).TrimEnd(Path.DirectorySeparatorChar, '\\', '/') != parent)
                return null;
            return Path.GetFileName(full).ToLower();
        }

        /// <summary>
        /// Takes the project (its ProjectBase from GetProjectBase) out of use: the open one is closed. The
        /// caller then moves its folder away with ProjectBase.DeleteTo.
        /// </summary>
        public object DeleteProject(object projectB)
        {
            ProjectBase b = (ProjectBase)projectB;
            if (ProjectManager.Current != null && ProjectManager.Current.GetDirectoryPath() == b.FilePath)
                ProjectManager.Close();
            return b;
        }
    }
}
