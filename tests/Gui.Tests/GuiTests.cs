using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Gui;
using TORBENIX.Projects;
using TORBENIX.Projects.DiskMenus;
using TORBENIX.Stubs.WebServices;
using Xunit;

// The project model and the licence layer keep their state in statics.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORBENIX.Tests
{
    /// <summary>
    /// The logic under the studio's screens that runs without WPF: the projects screen's project
    /// work (ProjectsFunctions and the project members it reads) and the product manager's
    /// licence layer.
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
        /// The projects screen: new project, save, list (sorted), "name exists", save as (copy
        /// before close, reopen, clone the left files), delete into the trash bin.
        /// </summary>
        [Fact]
        public void ProjectsScreen_CreateListSaveAsAndDeleteToTrash()
        {
            Settings.DataFolder = TestUtil.NewTempDir();
            var functions = new ProjectsFunctions();
            ProjectManager.GetProjectList(true);

            Assert.False(functions.Exists("trip"));
            ProjectManager.New("trip", Project.ProjectType.File);
            Project trip = ProjectManager.Current;
            foreach (string name in new[] { "holiday.ts", "beach.ts" })
            {
                string ts = Path.Combine(ProjectManager.MEDIA, name);
                WriteTs(ts, 20);
                trip.AddClip(ts);
            }
            // A project is written (and listed) with a menu action bound to a recording.
            trip.Menu.Actions.Add(new MenuAction { TrackIndex = 0, MenuIndex = 0 });
            trip.WriteCalllistsToDiskAndMemory();
            // A file of the project's folder that a save does not write itself.
            File.WriteAllText(Path.Combine(trip.GetDirectoryPath(), "notes.txt"), "n");
            Assert.True(functions.Exists("Trip"));

            ProjectManager.Close();
            ProjectManager.New("alpha", Project.ProjectType.All);
            string other = Path.Combine(ProjectManager.MEDIA, "other.ts");
            WriteTs(other, 20);
            ProjectManager.Current.AddClip(other);
            ProjectManager.Current.Menu.Actions.Add(new MenuAction { TrackIndex = 0, MenuIndex = 0 });
            ProjectManager.Current.WriteCalllistsToDiskAndMemory();

            List<Project> byName = functions.GetSearchedProjects(2);
            Assert.Equal(new[] { "alpha", "trip" }, byName.Select(p => p.name));
            Assert.Equal(new[] { "trip", "alpha" }, functions.GetSearchedProjects(0).Select(p => p.name));
            Project listed = byName.Single(p => p.name == "trip");
            Assert.Equal(Path.Combine(ProjectManager.PROJECTS, "trip", "trip.json"), listed.xmlFilePath);
            Assert.True(File.Exists(listed.xmlFilePath));

            // The projects folder is the project base: it names no project.
            Assert.Null(functions.ProjectNameOfFolder(ProjectManager.PROJECTS));
            Assert.Equal("trip", functions.ProjectNameOfFolder(Path.GetDirectoryName(listed.xmlFilePath)));

            // Save as, in the screen's order: copy while open, close, open the copy, clone.
            ProjectManager.Close();
            ProjectManager.Load("trip");
            Project open = ProjectManager.Current;
            string prevPath = open.GetDirectoryPath();
            string copyPath = open.CopyProjectDirTo(new DirectoryInfo(open.GetB().FilePath).Parent.FullName);
            Assert.Equal(Path.Combine(ProjectManager.PROJECTS, "trip_copy"), copyPath);
            ProjectManager.Close();
            ProjectManager.Load(functions.ProjectNameOfFolder(copyPath));
            Project copy = ProjectManager.Current;
            Assert.Equal("trip_copy", copy.Name);
            copy.GetC().CloneProjectDirectory(prevPath);
            Assert.True(File.Exists(Path.Combine(copyPath, "notes.txt")));
            Assert.False(File.Exists(Path.Combine(copyPath, "trip.json")));
            Assert.Equal(2, copy.clipCount);

            // Delete the open copy: it is closed and its folder moved to the trash bin.
            string trash = (string)new ApplicationBase().getRealTrashbin();
            ((ProjectBase)functions.DeleteProject(copy.GetB())).DeleteTo(trash);
            Assert.Null(ProjectManager.Current);
            Assert.False(Directory.Exists(copyPath));
            Assert.Single(Directory.GetDirectories(trash), d => Path.GetFileName(d).StartsWith("trip_copy_"));
            Assert.Equal(new[] { "alpha", "trip" }, functions.GetSearchedProjects(2).Select(p => p.name));
        }

        /// <summary>
        /// The product manager's registration, customer check and demo request all go to the
        /// vendor's service; the stand-in refuses them and the studio stays unregistered.
        /// </summary>
        [Fact]
        public void Licence_RequestsAreRefusedAndTheStudioStaysUnregistered()
        {
            using (var server = new WebServicesServer("v|3\n", new Dictionary<int, int>(), new Uri(new SettingsPreferences().Services.BaseUrl).Port))
            {
                Assert.NotEqual("", PlhSystem.ProductHd3.RegisterWithCustomerId(12345, "SERIAL-12345"));
                Assert.NotEqual(ProductState.Registered, PlhSystem.ProductHd3.LicenseState);
                Assert.False(PlhSystem.ProductHd3.LicenseIsValid);

                Assert.NotEqual("", StaticHelperPlh.CheckCustomerIdAndPassword(12345, "SERIAL-12345"));
                Assert.NotEqual("", new PlhSystem.ProductSd1.DemoRequestCommunication().Send("", "sd1", "Doe", "Jane", "jane@example.org", "Please"));
                Assert.Contains("GetSignedLicence", server.Refused);
                Assert.Contains("RequestCustomer", server.Refused);
            }
        }

        /// <summary>
        /// Proxy settings: a manual proxy is kept with its use flag; auto-detect forgets it.
        /// </summary>
        [Fact]
        public void Proxy_ManualIsKeptAutoDetectForgetsIt()
        {
            PlhSystem.ProductHd3.SaveIniHttpProxies("proxy.local", "8080", "user", "pw", true);
            Assert.Equal(new[] { "proxy.local", "8080", "user", "pw", "1" }, PlhSystem.ProductHd3.GetIniHttpProxies().Cast<string>());
            PlhSystem.ProductHd3.SaveIniHttpProxies("", "", "", "", false);
            Assert.Empty(PlhSystem.ProductHd3.GetIniHttpProxies());
            Assert.Equal(5, PlhSystem.ProductHd3.GetProxySettingsAutodetectDefault().Count);
        }

        /// <summary>Auto chapters: by spacing (minutes), by amount, or none.</summary>
        [Fact]
        public void AutoChapters_BySpacingOrAmount()
        {
            Assert.Equal(new double[] { 0, 600, 1200 }, global::App.VideoController.AutoChapterTimes(1500, 10, 0));
            Assert.Equal(new double[] { 0, 500, 1000 }, global::App.VideoController.AutoChapterTimes(1500, 0, 3));
            Assert.Null(global::App.VideoController.AutoChapterTimes(1500, 0, 0));
        }
    }
}
