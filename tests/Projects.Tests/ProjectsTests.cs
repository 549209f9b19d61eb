/*
 * Tests for the project model, all run through the static ProjectManager and Settings. Most tests
 * point Settings.DataFolder at a new temp folder before touching projects, so no project from an
 * earlier test is listed. The central test follows one project through its whole life: fake TS
 * files are written and added, then cuts and chapters are set, and the project is saved, listed,
 * reopened, saved under other names, deleted and autosaved, with each step checking what was
 * written to disk. The other tests check area lists timed through the open recording, XML round
 * trips of recording metadata and teletext tracks, and natural sorting of names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Basics.Serialization;
using TORBENIX.Projects;
using Xunit;

// The project model keeps its state in statics (current project, data folder).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORBENIX.Tests
{
    public class ProjectsTests
    {
        /// <summary>Writes n transport stream packets (sync byte 0x47) to the file.</summary>
        private static void WriteTs(string path, int packets)
        {
            // Each TS packet is 188 bytes, so 200 packets make a 37600-byte file, the size the
            // first added track reports.
            byte[] data = new byte[188 * packets];
            for (int i = 0; i < packets; i++)
                data[i * 188] = 0x47;
            File.WriteAllBytes(path, data);
        }

        [Fact]
        public void Project_CreateAddSaveListReopenSaveAsDelete()
        {
            // A new temp folder gives an empty project list, so the list assertions further down
            // see only this test's projects.
            Settings.DataFolder = TestUtil.NewTempDir();
            ProjectManager.GetProjectList(true);
            ProjectManager.New("trip", Project.ProjectType.File);

            string ts = Path.Combine(ProjectManager.MEDIA, "holiday.ts");
            WriteTs(ts, 200);
            string folder = Path.Combine(ProjectManager.MEDIA, "rec1");
            // A child named after the info file marks rec1 as a recording folder. Its track keeps
            // the path of recording.ts inside it, as the check after the reopen shows.
            Directory.CreateDirectory(Path.Combine(folder, ProjectManager.InfoFileName));
            WriteTs(Path.Combine(folder, "recording.ts"), 10);

            // A file and a folder are added together. The file's track is named without its
            // extension, and the folder's track is named after the folder.
            VideoTrackList added = ProjectManager.AddVideoTracks(new[] { ts, folder });
            Assert.Equal(new[] { "holiday", "rec1" }, added.Select(t => t.GuiRecordingName));
            Assert.Equal(2, ProjectManager.Current.VideoTracks.Count);
            Assert.Same(added[0], ProjectManager.Current.Recording);
            Assert.Equal(200 * 188, added[0].FileSize);
            // A recording dropped from another folder stays there; the project takes a copy.
            string outside = Path.Combine(TestUtil.NewTempDir(), "concert.ts");
            WriteTs(outside, 10);
            var analysed = new List<VideoTrack>();
            // The quick-analysis hook collects the tracks it is given. It is cleared right after
            // the add, so later adds in this test do not append to the list.
            ProjectManager.RunAnalyserQuickStep = analysed.Add;
            ProjectManager.Current.AddClip(outside);
            ProjectManager.RunAnalyserQuickStep = null;
            // The copy is read once, as the track the project holds; the dropped file is not read.
            Assert.Same(ProjectManager.Current.VideoTracks.Last(), analysed.Single());
            Assert.Equal(Path.Combine(ProjectManager.MEDIA, "concert.ts"), analysed[0].FilePath);

            // A cut from a quarter to half of a 20 s recording: its times are 5 s and 10 s.
            VideoTrack recording = ProjectManager.Current.Recording;
            // With a 37600-byte file lasting 20 s, byte 9400 (50 packets) lies at 5 s and byte
            // 18800 (100 packets) lies at 10 s.
            recording.Duration = 20;
            recording.CutList.Add(new CutArea { Start = 50 * 188, End = 100 * 188 });
            Assert.Equal(new long[] { 5000, 10000 }, new[] { recording.CutList[0].StartTime.TotalMSeconds, recording.CutList[0].EndTime.TotalMSeconds });
            Assert.Equal(10000, recording.PlayTimeLast);
            // A Timestamp built from an integer holds milliseconds. One built from a double holds
            // seconds, so 45.0 gives 45000 ms in the area test.
            recording.ChapterList.Add(new Chapter(2000, new Timestamp(2000)) { Name = "Beach" });
            ProjectManager.Save();

            // Save is what makes the new project appear in the refreshed list.
            Assert.Equal(new[] { "trip" }, ProjectManager.GetProjectList(true).Select(p => p.Name));

            ProjectManager.Close();
            ProjectManager.Load("trip");
            Project project = ProjectManager.Current;
            Assert.Equal("trip", project.Name);
            Assert.Equal(new[] { "holiday", "rec1", "concert" }, project.VideoTracks.Select(t => t.GuiRecordingName));
            // The folder recording already lies in the media folder, so it keeps its own path
            // instead of being copied.
            Assert.Equal(Path.Combine(folder, "recording.ts"), project.VideoTracks[1].FilePath);
            // The dropped file is still in its own folder after the project has taken its copy.
            Assert.True(File.Exists(outside));
            VideoTrack reopened = project.VideoTracks[0];
            // The cut survives the reopen: it runs from 5000 to 10000 ms, which is 5000 ms long.
            Assert.Equal(5000, reopened.CutList.Duration.TotalMSeconds);
            Assert.Equal(10000, reopened.CutList[0].EndTime.TotalMSeconds);
            Assert.Equal("Beach", reopened.ChapterList.Single().Name);
            Assert.Equal(2000, reopened.ChapterList[0].StartTime.TotalMSeconds);

            ProjectManager.SaveAs("trip2");
            Assert.Equal(new[] { "trip", "trip2" }, ProjectManager.GetProjectList(true).Select(p => p.Name).OrderBy(n => n));
            // Saving over an existing project replaces it and keeps the project open.
            ProjectManager.SaveAs("trip");
            Assert.NotNull(ProjectManager.Current);
            Assert.Equal("trip", ProjectManager.Current.Name);
            Assert.True(File.Exists(Path.Combine(ProjectManager.PROJECTS, "trip", "trip.json")));

            // Deleting removes the project's folder outright, and it is gone from the list as
            // well.
            ProjectManager.Delete("trip2");
            Assert.False(Directory.Exists(Path.Combine(ProjectManager.PROJECTS, "trip2")));
            Assert.Equal(new[] { "trip" }, ProjectManager.GetProjectList(true).Select(p => p.Name));

            // Another recording of the same name gets its own copy; the first one stays as it is.
            string other = Path.Combine(TestUtil.NewTempDir(), "concert.ts");
            WriteTs(other, 20);
            ProjectManager.Load("trip");
            ProjectManager.Current.AddClip(other);
            // The first concert.ts in the media folder still holds 10 packets (1880 bytes). The
            // new 20-packet recording (3760 bytes) was stored apart from it.
            Assert.Equal(10 * 188, new FileInfo(Path.Combine(ProjectManager.MEDIA, "concert.ts")).Length);
            Assert.Equal(20 * 188, ProjectManager.Current.VideoTracks.Last().FileSize);

            // An autosave writes a copy; the open project keeps its name for the next save.
            ProjectManager.AutoSave();
            Assert.Equal("trip", ProjectManager.Current.Name);
            // The autosave goes to its own project folder, named AutosaveName, with a json file of
            // the same name.
            Assert.True(File.Exists(Path.Combine(ProjectManager.PROJECTS, ProjectManager.AutosaveName, ProjectManager.AutosaveName + ".json")));
        }

        [Fact]
        public void AreaLists_EditNormalizeReverseAndDurations()
        {
            // Positions are timed through the open recording: 60000 bytes in 60 s, so a byte is a ms.
            ProjectManager.New("areas", Project.ProjectType.File);
            // The track's size and duration set the scale that converts every area position into a
            // time, here 1 byte per ms.
            VideoTrack track = VideoTrack.Initialize();
            track.Size = 60000;
            track.Duration = 60;
            track.Ready = true;
            // Areas are timed through the open project's recording, so this track has to be set
            // before any area is stored.
            ProjectManager.Current.Recording = track;
            CutList cuts = new CutList();
            cuts.Add(new CutArea { Start = 10000, End = 20000 });
            // The inserted area goes in front, so index 1 is the area from 10000 to 20000.
            cuts.Insert(0, new CutArea { Start = 0, End = 5000 });
            cuts.Add(new CutArea { Start = 30000, End = 30001 });
            // Times come from the positions when an area is stored.
            Assert.Equal(10000, cuts[1].StartTime.TotalMSeconds);
            // The total is 5000 + 10000 + 1 = 15001 ms.
            Assert.Equal(15001, cuts.Duration.TotalMSeconds);
            // The 1 ms area is the one dropped: after it and the first area are gone, 10 s remain.
            cuts.RemoveEmptyAreas();
            Assert.Equal(2, cuts.Count);
            cuts.Remove(cuts[0]);
            Assert.Equal("00:00:10.000", cuts.Duration.ToString());

            // Neutral areas at 10–20 s and 30–40 s leave three kept areas: 0–10 s, 20–30 s and
            // 40–60 s, which add up to 40 s.
            track.NeutralAreas.Add(new BaseArea { Start = 10000, End = 20000 });
            track.NeutralAreas.Add(new BaseArea { Start = 30000, End = 40000 });
            CutList kept = CutList.GetReversedCutList(track);
            Assert.Equal(new long[] { 0, 10000, 20000, 30000, 40000, 60000 }, kept.SelectMany(a => new[] { a.Start, a.End }));
            Assert.Equal(40000, kept.Duration.TotalMSeconds);
            // The area at 25–26 s falls inside the second kept area, 20–30 s, which has index 1.
            Assert.Equal(1, CutList.FindIndexReversedCutList(new CutArea { Start = 25000, End = 26000 }, track));
            Assert.Equal(new long[] { 20000, 40000 }, ChapterList.GetChapterList(NeutralAreaList.GetReversedCutList(track)).Select(c => c.Start));

            ErrorList errors = new ErrorList();
            errors.Add(new ErrorArea { Start = 12000, End = 13000 });
            errors.Add(new ErrorArea { Start = 35000, End = 36000 });
            cuts = new CutList();
            cuts.Add(new CutArea { Start = 10000, End = 20000 });
            cuts.Add(new CutArea { Start = 40000, End = 50000 });
            // The error at 12–13 s lies inside the cut at 10–20 s, so it is moved to 2–3 s
            // relative to the cut's start. The error at 35–36 s lies in no cut and is left out.
            ErrorList moved = ErrorList.OfCutList(errors, cuts);
            Assert.Equal(new long[] { 2000, 3000 }, moved.SelectMany(e => new[] { e.Start, e.End }));

            // Netto time: 45 s with cuts [10 s, 20 s] and [30 s, 50 s] is 35 s (the first cut's length taken off).
            cuts = new CutList();
            cuts.Add(new CutArea { Start = 10000, End = 20000 });
            cuts.Add(new CutArea { Start = 30000, End = 50000 });
            track.CutList = cuts;
            Assert.Equal(35000, track.CalcToNettoTimes(new Timestamp(45.0)).TotalMSeconds);
            // Brutto time: 15 s lies 5 s into the second cut, at 35 s.
            Assert.Equal(35000, track.CalcToBruttoTimes(new Timestamp(15.0)).TotalMSeconds);
            // Cleaning up the cut points leaves the track's first PTS as it is.
            track.FirstPts = new Timestamp(45.0);
            track.CleanUpCutPoints();
            Assert.Equal(45000, track.FirstPts.TotalMSeconds);
            ProjectManager.Close();
        }

        [Fact]
        public void RecordingMetadata_XmlRoundTrip()
        {
            Settings.DataFolder = TestUtil.NewTempDir();
            RecordingMetadata metadata = new RecordingMetadata { Title = "News", Genre = new List<string> { "Info" }, Duration = 1800, Rank = 3 };
            // Only the part of the key before the '!' names the file, so "abc!123" is written at
            // the path GetXmlPath("abc") gives.
            metadata.SaveXML("abc!123");
            Assert.True(File.Exists(Settings.GetXmlPath("abc")));

            RecordingMetadata read = RecordingMetadata.ReadXML("abc!123");
            Assert.Equal("News", read.Title);
            Assert.Equal(new[] { "Info" }, read.Genre);
            Assert.Equal(1800, read.Duration);
            Assert.Equal(3, read.Rank);
            Assert.True(read.LoadedFromSourceFile);
            // Reading a key with no file behind it returns null.
            Assert.Null(RecordingMetadata.ReadXML("missing"));

            string file = Path.Combine(Settings.DataFolder, "teletext.xml");
            // Both entries of the dictionary have to come back after the save and load.
            TeletextTrack teletext = new TeletextTrack { SubtitlePage = 150, SubtitlePagesLangCodes = new SerializableDictionary<int, string> { { 150, "deu" }, { 777, "eng" } } };
            new XmlSerializer<TeletextTrack>().Save(file, teletext);
            TeletextTrack back = new XmlSerializer<TeletextTrack>().Load(file);
            Assert.Equal("eng", back.SubtitlePagesLangCodes[777]);
            Assert.Equal(2, back.SubtitlePagesLangCodes.Count);
        }

        [Fact]
        public void Recordings_SortByNaturalName()
        {
            NaturalSortComparer<string> comparer = new NaturalSortComparer<string>();
            List<string> names = new List<string> { "rec10", "rec2", "rec1" };
            // The digits are compared as numbers, so rec2 comes before rec10, unlike an ordinal
            // string sort.
            names.Sort(comparer);
            Assert.Equal(new[] { "rec1", "rec2", "rec10" }, names);
            // With false the comparer sorts the other way round.
            names.Sort(new NaturalSortComparer<string>(false));
            Assert.Equal(new[] { "rec10", "rec2", "rec1" }, names);

            // SortRecordings reads this shared setting. With true, the shows come out in ascending
            // natural order.
            AppResource.Database.SortOrder = true;
            VideoTrackList tracks = new VideoTrackList();
            foreach (string name in new[] { "show 10", "show 9", "show 1" })
            {
                VideoTrack track = VideoTrack.Initialize();
                track.Name = name;
                tracks.Add(track);
            }
            ProjectManager.SortRecordings(tracks);
            Assert.Equal(new[] { "show 1", "show 9", "show 10" }, tracks.Select(t => t.Name));
        }

        [Fact]
        public void Project_NameWithDotStaysListedAndReopensNumbered()
        {
            Settings.DataFolder = TestUtil.NewTempDir();
            ProjectManager.GetProjectList(true);
            // The dot in the name is kept whole: the folder and the list both show "trip.2024".
            ProjectManager.New("trip.2024", Project.ProjectType.File);
            string ts = Path.Combine(ProjectManager.MEDIA, "beach.ts");
            WriteTs(ts, 10);
            ProjectManager.AddVideoTracks(new[] { ts });
            ProjectManager.Save();

            Assert.Equal(new[] { "trip.2024" }, ProjectManager.GetProjectList(true).Select(p => p.Name));
            Assert.True(Directory.Exists(Path.Combine(ProjectManager.PROJECTS, "trip.2024")));
            ProjectManager.Close();
            ProjectManager.Load("trip.2024");
            // After the reload, the only track has UI index 0.
            Assert.Equal(0, ProjectManager.Current.VideoTracks.Single().UiVideoIndex);
            ProjectManager.Close();
        }

        [Fact]
        public void RecordingMetadata_MembersAfterImageSequenceLoad()
        {
            Settings.DataFolder = TestUtil.NewTempDir();
            // Cover and image sequence are written before the title, as FillData sets them.
            RecordingMetadata metadata = new RecordingMetadata { Cover = new CustomImage(), Title = "News", Actors = new List<string> { "Ann", "Bob" } };
            metadata.ImageSequence = new CustomDictionary<long, CustomImage> { { 7, new CustomImage() } };
            metadata.SaveXML("seq");
            RecordingMetadata read = RecordingMetadata.ReadXML("seq");
            Assert.Equal(new[] { 7L }, read.ImageSequence.Keys);
            Assert.Equal("News", read.Title);
            Assert.Equal(new[] { "Ann", "Bob" }, read.Actors);
            // The actors appear joined by a comma in brackets, with an empty bracket pair on each
            // side.
            Assert.Contains("[][Ann,Bob][]", read.BuildDeviceDescriptionAddon());
        }

        [Fact]
        public void Recordings_NaturalSortPrefixAndSpaces()
        {
            NaturalSortComparer<string> comparer = new NaturalSortComparer<string>();
            List<string> names = new List<string> { "rec1", "rec" };
            names.Sort(comparer);
            // A name that is a prefix of another sorts first.
            Assert.Equal(new[] { "rec", "rec1" }, names);
            // Spaces are ignored, so "show 1" and "show1" compare as equal.
            Assert.Equal(0, comparer.Compare("show 1", "show1"));
            names.Sort(new NaturalSortComparer<string>(false));
            Assert.Equal(new[] { "rec1", "rec" }, names);
        }
    }
}
