/*
 * Runs the export and scan jobs through the Scheduler, each started by class name with its
 * parameters, and then checks the files and track data they leave behind. Each test instance gets
 * its own media folder. Select writes a generated transport stream there, takes it in as a
 * VideoTrack and adds cut ranges. Kept turns packet indices into byte offsets of 188 bytes each,
 * plus matching timestamps. Run starts a job with no callbacks, waits for it to end and returns
 * its final status. The Scheduler collection keeps these tests from running alongside others in
 * the same collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TORBENIX.Basics;
using TORBENIX.Function;
using TORBENIX.Projects;
using Xunit;

namespace TORBENIX.Tests
{
    /// <summary>The export and scan jobs, started through the Scheduler by class name on the recordings
    /// selected for export, as the studio's export page does.</summary>
    [Collection("Scheduler")]
    public class FunctionTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so every test gets a fresh folder.
        /// </summary>
        private readonly string _dir = IntakeTests.NewMediaFolder();

        /// <summary>
        /// Returns 720x576 for every frame index.
        /// </summary>
        private static int[] Sd(int f) { return new[] { 720, 576 }; }

        /// <summary>Writes the recording, takes it in and selects it for export.</summary>
        private VideoTrack Select(byte[] ts, string name = "rec.ts", params CutArea[] cuts)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, ts);
            VideoTrack track = IntakeTests.TakeIn(path);
            foreach (CutArea cut in cuts)
                track.CutList.Add(cut);
            return track;
        }

        private static CutArea Kept(long firstPacket, long endPacket)
        {
            // Example: Kept(10, 30) gives Start 1880 and End 5640, the byte bounds of packets 10
            // to 29, and timestamps 200 and 600.
            return new CutArea(new Timestamp(firstPacket * 20), new Timestamp(endPacket * 20)) { Start = firstPacket * 188, End = endPacket * 188 };
        }

        internal static TorbenixProcessStatus Run(string job, params object[] parameter)
        {
            int id = Scheduler.Start(job, null, null, parameter);
            // Waits at most 60000 ms. The assertion message names the job that timed out.
            Assert.True(Scheduler.Wait(id, 60000), job + " did not end");
            return Scheduler.Status(id);
        }

        private static byte[] Range(byte[] data, long start, long end)
        {
            return data.Skip((int)start).Take((int)(end - start)).ToArray();
        }

        [Fact]
        public void CutTs_WritesExactlyTheKeptRanges_SplitBySize()
        {
            byte[] ts = TsFile.Make(60, Sd);
            VideoTrack track = Select(ts, "rec.ts", Kept(10, 30), Kept(60, 100));
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionCutTs", (long)(15 * 188)));

            byte[] expected = Range(ts, 10 * 188, 30 * 188).Concat(Range(ts, 60 * 188, 100 * 188)).ToArray();
            List<string> parts = track.OutputDecoratedFilenames.Keys.OrderBy(k => k).ToList();
            // The kept ranges hold 20 + 40 = 60 packets, so splitting into pieces of 15 packets
            // gives 4 files.
            Assert.Equal(4, parts.Count); // 60 packets in parts of 15
            Assert.Equal(Path.Combine(_dir, "rec_cut.ts"), parts[0]);
            // The parts, sorted by name and joined, must equal the kept byte ranges in order, with
            // nothing added.
            Assert.Equal(expected, parts.SelectMany(File.ReadAllBytes).ToArray());
            Assert.True(parts.All(p => new FileInfo(p).Length <= 15 * 188));
        }

        [Fact]
        public void CutTs_BoxedIntSplitSizeOrUncuttableTrack_Fails()
        {
            Select(TsFile.Make(10, Sd), "rec.ts", Kept(5, 8));
            Assert.Equal(TorbenixProcessStatus.Failed, Run("FunctionCutTs", 100)); // ReadParameter wants a long
            // a kept range beyond the file: the cutter cannot set up, so the track loop stops: Failed, not Done
            Select(TsFile.Make(10, Sd), "rec.ts", Kept(500, 600));
            // 0L has the right type, but packets 500 to 600 do not exist in a 10-frame file, so
            // the job ends Failed rather than Done.
            Assert.Equal(TorbenixProcessStatus.Failed, Run("FunctionCutTs", 0L));
        }

        [Fact]
        public void CutM2ts_AddsArrivalStamps()
        {
            byte[] ts = TsFile.Make(20, Sd);
            // Kept(4, 24) keeps 20 packets. Each becomes 192 bytes: a 4-byte arrival stamp
            // followed by the unchanged 188-byte packet.
            VideoTrack track = Select(ts, "rec.ts", Kept(4, 24));
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionCutM2ts", 0L));
            byte[] m2ts = File.ReadAllBytes(Path.Combine(_dir, "rec.m2ts"));
            Assert.Equal(20 * 192, m2ts.Length);
            for (int i = 0; i < 20; i++)
                Assert.Equal(Range(ts, (4 + i) * 188, (5 + i) * 188), Range(m2ts, i * 192 + 4, i * 192 + 192));
            Assert.True(track.CheckAvSyncPtsOffsetOk);
        }

        [Fact]
        public void CutDemux_WritesOneFilePerStreamOfTheKeptRanges()
        {
            Select(TsFile.Make(10, Sd), "rec.ts", Kept(2, 8), Kept(12, 22)); // frames 0-2 and 5-9
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionCutDemux"));
            byte[] video = File.ReadAllBytes(Path.Combine(_dir, "rec_257.m2v"));
            Assert.Equal(new byte[] { 0, 0, 1, 0xb3 }, video.Take(4).ToArray());
            // The ranges hold 3 + 5 = 8 frames. At 16 video bytes and 4 audio bytes per frame,
            // that gives 128 and 32 bytes.
            Assert.Equal(8 * 16, video.Length);
            Assert.Equal(8 * 4, new FileInfo(Path.Combine(_dir, "rec_258.mpa")).Length);
        }

        /// <summary>A selected recording of 10 frames (video ES 16 bytes, audio 4 bytes a frame) of a project.</summary>
        private VideoTrack SelectInProject()
        {
            VideoTrack track = Select(TsFile.Make(10, Sd));
            // The muxing and authoring tests below run on a track that has an owning Project.
            track.Owner = new Project();
            return track;
        }

        private static void AssertMuxedStreams(string file)
        {
            byte[] muxed = File.ReadAllBytes(file);
            // 10 frames give 160 video bytes plus 40 audio bytes, 200 bytes in total.
            Assert.Equal(10 * 16 + 10 * 4, muxed.Length); // the muxer stand-in puts the video, then the audio stream
            Assert.Equal(new byte[] { 0, 0, 1, 0xb3 }, muxed.Take(4).ToArray());
            // The file ends with the bytes of the last audio frame, which shows the audio follows
            // the video.
            Assert.Equal(new byte[] { 0xff, 0xfd, 0x90, 0x00 }, muxed.Skip(muxed.Length - 4).ToArray());
        }

        [Fact]
        public void CutMpegPs_MuxesTheDemuxedStreams()
        {
            SelectInProject();
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionCutMpegPs"));
            AssertMuxedStreams(Path.Combine(_dir, "rec.mpg"));
        }

        [Fact]
        public void AuthorDvd_AuthorsTheTitlesIntoTheDiscFolder_ProgressReachesDone()
        {
            SelectInProject();
            // FunctionAuthorDvd is in the Authoring assembly, so its name is registered with that
            // assembly's full name before Start looks it up by class name.
            Scheduler.RegisterClass("FunctionAuthorDvd", typeof(TORBENIX.Authoring.FunctionAuthorDvd).Assembly.FullName);
            int id = Scheduler.Start("FunctionAuthorDvd", null, null);
            Assert.True(Scheduler.Wait(id, 60000));
            Assert.Equal(TorbenixProcessStatus.Done, Scheduler.Status(id));
            // Progress reads exactly 1.0 once the job is Done.
            Assert.Equal(1.0, Scheduler.Progress(id));
            string videoTs = Path.Combine(_dir, "rec_DVD", "VIDEO_TS");
            // This test never runs FunctionCutMpegPs, so rec.mpg was written by the authoring job.
            // The first VOB must hold exactly its bytes.
            Assert.Equal(File.ReadAllBytes(Path.Combine(_dir, "rec.mpg")), File.ReadAllBytes(Path.Combine(videoTs, "VTS_01_1.VOB")));
            Assert.True(File.Exists(Path.Combine(videoTs, "VIDEO_TS.IFO")));
        }

        private string FfmpegRecording(string codec = "mpeg2video")
        {
            string path = Path.Combine(_dir, "ff.ts");
            // 2 seconds at 25 fps gives 50 frames. -y lets the second codec overwrite ff.ts.
            var info = new ProcessStartInfo("ffmpeg", "-y -loglevel error -f lavfi -i testsrc=size=160x120:rate=25 -t 2 -c:v " + codec + " -f mpegts \"" + path + "\"")
                { UseShellExecute = false };
            using (Process p = Process.Start(info))
                p.WaitForExit();
            return path;
        }

        [Fact]
        public void TranscodeTs_WritesTheTranscodedTs()
        {
            foreach (string codec in new[] { "libx264", "mpeg2video" })
            {
                // Removes the previous loop's output, so a file left by the other codec cannot
                // pass the check.
                File.Delete(Path.Combine(_dir, "ff_transcoded.ts"));
                IntakeTests.TakeIn(FfmpegRecording(codec));
                Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionTranscodeTS"));
                // the video copied as it is: all 50 frames of its own type
                Assert.Equal((codec == "libx264" ? "h264" : codec) + ",50", IntakeTests.Run("ffprobe", "-v error -count_frames -select_streams v " +
                    "-show_entries stream=codec_name,nb_read_frames -of csv=p=0 \"" + Path.Combine(_dir, "ff_transcoded.ts") + "\"").Split('\n')[0].TrimEnd(','));
            }
        }

        [Fact]
        public void UnScrambledTs_LeavesOutScrambledPackets()
        {
            // Frames with an odd index are written scrambled.
            byte[] ts = TsFile.Make(20, Sd, -1, f => f % 2 == 1);
            Select(ts);
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionUnScrambledTS"));
            byte[] copy = File.ReadAllBytes(Path.Combine(_dir, "rec_unscrambled.ts"));
            byte[] expected = Enumerable.Range(0, ts.Length / 188).Select(i => Range(ts, i * 188, i * 188 + 188))
                .Where(p => (p[3] & 0xc0) == 0).SelectMany(p => p).ToArray();
            // The copy is exactly 10 packets shorter than the source.
            Assert.Equal(ts.Length - 10 * 188, copy.Length);
            Assert.Equal(expected, copy);
        }

        [Fact]
        public void ErrorScan_FindsTheContinuityError()
        {
            // reading up to the cut's end, and reading the whole file
            foreach (bool onlyCutRange in new[] { true, false })
            {
                // Settings is static, so the finally block puts it back to true for the tests that
                // follow.
                Settings.ErrorScanOnlyCutRange = onlyCutRange;
                try
                {
                    VideoTrack track = Select(TsFile.Make(100, Sd, 50), "rec.ts", Kept(0, 208));
                    // The cut's end time is replaced after Kept set it from packet 208.
                    track.CutList[0].EndTime = new Timestamp(3960L);
                    Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionErrorScan"));
                    // In both modes, the error at frame 50 gives one area and one hint.
                    ErrorArea area = Assert.Single(track.ErrorAreaList);
                    Assert.Equal(2000, area.StartTime.TotalMSeconds); // frame 50 at 25 fps
                    Assert.Single(track.ErrorHints);
                }
                finally
                {
                    Settings.ErrorScanOnlyCutRange = true;
                }
            }
        }

        [Fact]
        public void ErrorScan_CutStartingLater_AreaKeepsItsSecond()
        {
            // Even though the cut starts at packet 50, the area keeps its absolute times of 2000
            // to 3000 ms.
            VideoTrack track = Select(TsFile.Make(100, Sd, 50), "rec.ts", Kept(50, 208));
            track.CutList[0].EndTime = new Timestamp(3960L);
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionErrorScan"));
            ErrorArea area = Assert.Single(track.ErrorAreaList);
            Assert.Equal(2000, area.StartTime.TotalMSeconds);
            Assert.Equal(3000, area.EndTime.TotalMSeconds);
        }

        [Fact]
        public void FormatScan_FindsTheFormatChange()
        {
            // The first 50 frames are 720x576 and the rest are 1280x720.
            VideoTrack track = Select(TsFile.Make(100, f => f < 50 ? new[] { 720, 576 } : new[] { 1280, 720 }));
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionFormatScan", false));
            // Four hints are expected: two with the SD size and two with 1280x720.
            Assert.Equal(new[] { 720, 720, 1280, 1280 }, track.FormatScanHints.Select(h => h.VideoSizeX).ToArray());
            Assert.Equal(new[] { 576, 576, 720, 720 }, track.FormatScanHints.Select(h => h.VideoSizeY).ToArray());
            Assert.Equal(25.0, track.FormatScanHints[0].FrameRate);
            // The scan also writes a text report next to the recording, at FilenameBase plus
            // ".fs.txt".
            Assert.Contains("Video Res x: 1280", File.ReadAllText(track.FilenameBase + ".fs.txt"));
        }

        [Fact]
        public void UpnpDownload_CopiesTheRecording_ReportsItsErrors()
        {
            byte[] ts = TsFile.Make(20, Sd, 10);
            string server = Path.Combine(_dir, "server.ts"), dest = Path.Combine(_dir, "download.ts");
            File.WriteAllBytes(server, ts);
            // The parameters are the source as a file URI, the destination path and the expected
            // length as a long.
            int id = Scheduler.Start("FunctionUpnpDownload", null, null, new Uri(server).AbsoluteUri, dest, (long)ts.Length);
            Assert.True(Scheduler.Wait(id, 60000));
            Assert.Equal(TorbenixProcessStatus.Done, Scheduler.Status(id));
            Assert.Equal(1.0, Scheduler.ProgressRate(id));
            Assert.Equal(ts, File.ReadAllBytes(dest));
            // The return value is a list of byte offsets, here one packet offset, 22 × 188.
            Assert.Equal(new[] { 22L * 188 }, (List<long>)Scheduler.ReturnValue(id)); // video packet of frame 10
        }

        [Fact]
        public void QuickExportPresets_AreSavedAsXml()
        {
            SaveQuickExport.Save(new QuickExportSettingList { List = new List<QuickExportSetting> {
                new QuickExportSetting { NameExport = "Receiver", Type = "TS", SplitSize = 4000 } } });
            Assert.Contains("<NameExport>Receiver</NameExport>", File.ReadAllText(Path.Combine(Settings.DataFolder, "QuickExport.xml")));
            // Load reads back the list that Save wrote, including SplitSize.
            Assert.Equal(4000, SaveQuickExport.Load().List[0].SplitSize);
        }

        private VideoTrack DvdFolder(out string src, out string dest, int vobMiB)
        {
            src = Path.Combine(_dir, "VIDEO_TS");
            dest = Path.Combine(_dir, "out");
            Directory.CreateDirectory(src);
            Directory.CreateDirectory(dest);
            // vobMiB << 20 converts mebibytes to bytes, so 1 gives 1048576.
            File.WriteAllBytes(Path.Combine(src, "VTS_01_1.VOB"), new byte[vobMiB << 20]);
            VideoTrack track = Select(TsFile.Make(2, Sd));
            // The compressed output goes to IncludePath, not to the source folder.
            track.IncludePath = dest;
            return track;
        }

        [Fact]
        public void CompressDvd_RunsCompress32WithTheJobsArguments()
        {
            string src, dest;
            DvdFolder(out src, out dest, 1);
            // Parameters are the source folder and the target size 4300, which shows up in the log
            // as "target 4300 MB".
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionCompressDvd", src, 4300));
            Assert.Equal(1 << 20, new FileInfo(Path.Combine(dest, "VTS_01_1.VOB")).Length);
            Assert.Contains("target 4300 MB", File.ReadAllText(Path.Combine(Settings.DebugSaveFolder, "Compress32.log")));
        }

        [Fact]
        public void Scheduler_CancelEndsAsCanceled_FinishMethodsCalled()
        {
            string src, dest;
            // 8 MiB gives the job enough work that it is still running when Cancel is called.
            DvdFolder(out src, out dest, 8);
            object sub = null, parent = null;
            var done = new ManualResetEvent(false);
            // The first callback receives the sub object and the second the parent object. done is
            // set only in the second, so the test can wait for it.
            int id = Scheduler.Start("FunctionCompressDvd", p => sub = p, p => { parent = p; done.Set(); }, src, 4300);
            Assert.True(Scheduler.IsRunning(id));
            Scheduler.Cancel(id);
            Assert.True(Scheduler.Wait(id, 60000));
            Assert.True(done.WaitOne(10000));
            Assert.Equal(TorbenixProcessStatus.Canceled, Scheduler.Status(id));
            Assert.NotNull(sub);
            // Both callbacks received the same object.
            Assert.Same(sub, parent);
            Assert.False(Scheduler.IsRunning(id));
            // Remove returns true for a job that has ended.
            Assert.True(Scheduler.Remove(id));
            // An unregistered class name throws TypeLoadException from Start.
            Assert.Throws<TypeLoadException>(() => Scheduler.Start("NoSuchJob", null, null));
        }
    }
}
