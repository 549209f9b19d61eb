using System;
using System.IO;
using System.Linq;
using TORBENIX.Gui;
using TORBENIX.Projects;
using TORBENIX.Projects.DiskMenus;
using TORBENIX.Gui._2Recordings;
using Xunit;

// The project model keeps its state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORBENIX.Tests
{
    /// <summary>
    /// The logic under the studio's screens that runs without WPF: the projects screen's project
    /// work (ProjectsFunctions and the project members it reads) and the recording dialogs' jobs.
    /// </summary>
    public class GuiTests
    {
        private static void WriteTs(string path, int packets)
        {
            byte[] data = new byte[188 * packets];
            for (int i = 0; i < packets; i++)
                data[i * 188] = 0x47;
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// A new project in a fresh data folder, with its recordings, saved so that the projects
        /// screen lists it (a project is written with a menu action bound to a recording).
        /// </summary>
        private static Project NewSavedProject(string name, params string[] recordings)
        {
            ProjectManager.New(name, Project.ProjectType.File);
            foreach (string recording in recordings)
            {
                string ts = Path.Combine(ProjectManager.MEDIA, recording);
                WriteTs(ts, 20);
                ProjectManager.Current.AddClip(ts);
            }
            ProjectManager.Current.Menu.Actions.Add(new MenuAction { TrackIndex = 0, MenuIndex = 0 });
            ProjectManager.Current.WriteCalllistsToDiskAndMemory();
            return ProjectManager.Current;
        }

        private static void NewDataFolder()
        {
            ProjectManager.Close();
            Settings.DataFolder = TestUtil.NewTempDir();
            ProjectManager.GetProjectList(true);
        }

        /// <summary>
        /// New project, as the projects screen makes it: created through the session, then the
        /// list refreshes (its clean-up deletes unlisted folders), then the screen saves it.
        /// </summary>
        [Fact]
        public void NewProject_SurvivesTheListRefresh()
        {
            NewDataFolder();
            var session = new Session();
            Assert.True(session.CreateProject("Trip", "File"));
            Assert.Equal(new[] { "trip" }, session.getProjectsFunctions().GetSearchedProjects(1).Select(p => p.name));
            session.GetProject().WriteCalllistsToDiskAndMemory();
            Assert.True(File.Exists(Path.Combine(ProjectManager.PROJECTS, "trip", "trip.json")));
            Assert.Equal(Project.ProjectType.File, session.getProjectsFunctions().GetSearchedProjects(1).Single().Type);
            Assert.False(session.CreateProject("trip", "File"));
        }

        /// <summary>
        /// The list shows each project's clips, save time and design, and sorts by them or by name.
        /// </summary>
        [Fact]
        public void ProjectList_ShowsClipsSaveTimeAndDesign()
        {
            NewDataFolder();
            var functions = new ProjectsFunctions();
            Assert.False(functions.Exists("trip"));
            NewSavedProject("alpha", "other.ts");
            ProjectManager.Close();
            NewSavedProject("trip", "holiday.ts", "beach.ts");
            Assert.True(functions.Exists("Trip"));

            Assert.Equal(new[] { "alpha", "trip" }, functions.GetSearchedProjects(2).Select(p => p.name));
            Assert.Equal(new long[] { 2, 1 }, functions.GetSearchedProjects(0).Select(p => p.clipCount));
            Assert.Equal(new[] { "trip", "alpha" }, functions.GetSearchedProjects(1).Select(p => p.name));
            Project listed = functions.GetSearchedProjects(2).Single(p => p.name == "trip");
            Assert.NotEqual("", listed.lastChanged);
            Assert.Equal(BusinessDesign.Clip, listed.bDesign);
            Assert.Equal(Path.Combine(ProjectManager.PROJECTS, "trip", "trip.json"), listed.xmlFilePath);
            Assert.True(File.Exists(listed.xmlFilePath));
            // The list opens a project by its folder; the projects folder itself names none.
            Assert.Equal("trip", functions.ProjectNameOfFolder(Path.GetDirectoryName(listed.xmlFilePath)));
            Assert.Null(functions.ProjectNameOfFolder(ProjectManager.PROJECTS));
        }

        /// <summary>
        /// Save as, in the screen's order: copy while open, close, open the copy, clone the files
        /// the save leaves behind.
        /// </summary>
        [Fact]
        public void SaveAs_CopiesTheOpenProjectAndClonesItsFiles()
        {
            NewDataFolder();
            var functions = new ProjectsFunctions();
            Project open = NewSavedProject("trip", "holiday.ts", "beach.ts");
            File.WriteAllText(Path.Combine(open.GetDirectoryPath(), "notes.txt"), "n");

            string prevPath = open.GetDirectoryPath();
            string copyPath = open.CopyProjectDirTo(new DirectoryInfo(open.GetProjectBase().FilePath).Parent.FullName);
            Assert.Equal(Path.Combine(ProjectManager.PROJECTS, "trip_copy"), copyPath);
            ProjectManager.Close();
            ProjectManager.Load(functions.ProjectNameOfFolder(copyPath));
            Project copy = ProjectManager.Current;
            copy.GetProjectCopy().CloneProjectDirectory(prevPath);

            Assert.Equal("trip_copy", copy.Name);
            Assert.Equal(2, copy.clipCount);
            Assert.True(File.Exists(Path.Combine(copyPath, "notes.txt")));
            Assert.False(File.Exists(Path.Combine(copyPath, "trip.json")));
        }

        /// <summary>
        /// Delete: the open project is closed and its folder moved to the trash bin.
        /// </summary>
        [Fact]
        public void Delete_MovesTheOpenProjectToTheTrash()
        {
            NewDataFolder();
            var functions = new ProjectsFunctions();
            Project trip = NewSavedProject("trip", "holiday.ts");
            string path = trip.GetDirectoryPath();

            string trash = (string)new ApplicationBase().getRealTrashbin();
            ((ProjectBase)functions.DeleteProject(trip.GetProjectBase())).DeleteTo(trash);

            Assert.Null(ProjectManager.Current);
            Assert.False(Directory.Exists(path));
            Assert.Single(Directory.GetDirectories(trash), d => Path.GetFileName(d).StartsWith("trip_"));
            Assert.Empty(functions.GetSearchedProjects(2));
        }

        /// <summary>
        /// Auto chapters on the open recording: by spacing (minutes), by amount, or none.
        /// </summary>
        [Fact]
        public void AutoChapters_AreSetOnTheOpenRecording()
        {
            NewDataFolder();
            ProjectManager.New("chapters", Project.ProjectType.File);
            string ts = Path.Combine(ProjectManager.MEDIA, "film.ts");
            // 130 s of ffmpeg's test source, taken in as the studio takes it in (its quick analysis reads it)
            using (var ffmpeg = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg",
                "-y -loglevel error -f lavfi -i testsrc=size=160x120:rate=25 -t 130 -c:v mpeg2video -f mpegts \"" + ts + "\"") { UseShellExecute = false }))
                ffmpeg.WaitForExit();
            ProjectManager.RunAnalyserQuickStep = TORBENIX.TS.PmtTrackReader.ReadRecording;
            ProjectManager.Current.AddClip(ts);
            VideoTrack track = ProjectManager.Current.Recording;
            var controller = new global::App.VideoController();

            controller.CallbackAutoChapters(1, 0);
            Assert.Equal(new[] { 0L, 60 * 90000L, 120 * 90000L }, track.ChapterList.Select(c => c.Start));
            controller.CallbackAutoChapters(0, 4); // over 129.96 s
            Assert.Equal(new[] { 0L, 32, 64, 97 }, track.ChapterList.Select(c => c.Start / 90000));
            controller.CallbackAutoChapters(0, 0);
            Assert.Equal(4, track.ChapterList.Count);
            ProjectManager.Close();
        }

        /// <summary>
        /// The chunk dialog offers the subfolders with three files or more; the recording list adds
        /// the chosen one's files to the project.
        /// </summary>
        [Fact]
        public void ChunkRecordings_AreOfferedAndJoinTheProject()
        {
            NewDataFolder();
            string root = TestUtil.NewTempDir();
            foreach (string folder in new[] { "evening", "short" })
                Directory.CreateDirectory(Path.Combine(root, folder));
            for (int i = 0; i < 3; i++)
                WriteTs(Path.Combine(root, "evening", "chunk" + i + ".ts"), 20);
            for (int i = 0; i < 2; i++)
                WriteTs(Path.Combine(root, "short", "chunk" + i + ".ts"), 20);

            RecInfo rec = Assert.Single(RecInfoHelper.ReadChunkRecs(root));
            Assert.Equal("evening", rec.Name);
            Assert.Empty(RecInfoHelper.ReadChunkRecs(Path.Combine(root, "missing")));

            ProjectManager.New("chunks", Project.ProjectType.File);
            ProjectManager.AddVideoTracks(rec.RecFiles);
            // They are taken into the media folder, where a reopen finds them.
            Assert.Equal(rec.RecFiles.Select(f => Path.Combine(ProjectManager.MEDIA, Path.GetFileName(f))).OrderBy(f => f),
                ProjectManager.Current.VideoTracks.Select(t => t.FilePath).OrderBy(f => f));
            ProjectManager.Close();
        }
    }
}
