/*
 * Runs export jobs end to end on small MPEG-2 and H.264 transport streams made with ffmpeg. The
 * results are checked with ffprobe and by looking at the files. SelectRecording makes a 6 s
 * recording, takes it in through IntakeTests.TakeIn, and adds one cut area for each kept third.
 * Run, imported from FunctionTests, is given the job's class name, and the status it returns is
 * checked. Each test instance has its own media folder.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Function;
using TORBENIX.Projects;
using Xunit;
using static TORBENIX.Tests.FunctionTests;

namespace TORBENIX.Tests
{
    /// <summary>The export jobs on ffmpeg-made recordings with kept ranges, started through the Scheduler by
    /// class name on the recordings selected for export, as the studio's export screen starts them.</summary>
    [Collection("Scheduler")]
    public class ExportTests
    {
        private readonly string _dir = IntakeTests.NewMediaFolder();

        private static string Tool(string program, string args)
        {
            string output = IntakeTests.Run(program, args).Trim();
            // Splits on both newlines and commas and drops empty parts, so ffprobe output "video"
            // and "audio" on two lines reads "video,audio".
            return string.Join(",", output.Split(new[] { '\n', ',' }, System.StringSplitOptions.RemoveEmptyEntries));
        }

        private static string Probe(string file, string entries, string format = "")
        {
            // format is placed directly before -show_entries, so it must end in a space, as "-f
            // h264 " does. csv=p=0 leaves out the section name.
            return Tool("ffprobe", "-v error " + format + "-show_entries " + entries + " -of csv=p=0 \"" + file + "\"");
        }

        /// <summary>A 6 s recording (160x120 MPEG-2 video, German MP2 audio) taken in and selected for export
        /// with the kept thirds of its packets given.</summary>
        private VideoTrack SelectRecording(params int[] keptThirds)
        {
            string path = Path.Combine(_dir, "ff.ts");
            Tool("ffmpeg", "-y -loglevel error -f lavfi -i testsrc=size=160x120:rate=25 -f lavfi -i sine -t 6 -c:v mpeg2video -c:a mp2 -metadata:s:a:0 language=deu -f mpegts \"" + path + "\"");
            // One third in whole 188-byte packets, rounded down: a file of 10000 packets gives
            // 3333 × 188 = 626604 bytes.
            long third = new FileInfo(path).Length / 188 / 3 * 188;
            VideoTrack track = IntakeTests.TakeIn(path);
            // Third i spans timestamps i × 2000 to (i + 1) × 2000 and bytes i × third to (i + 1) ×
            // third. Keeping thirds 0 and 2 therefore keeps the first and last third.
            foreach (int i in keptThirds)
                track.CutList.Add(new CutArea(new Timestamp(i * 2000), new Timestamp(i * 2000 + 2000)) { Start = i * third, End = (i + 1) * third });
            return track;
        }

        [Fact]
        public void CutMp4_HoldsTheKeptRangesVideoAndAudio_WithTheKeptDuration()
        {
            SelectRecording(0, 2);
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionCutMp4"));
            string mp4 = Path.Combine(_dir, "ff.mp4");
            Assert.Equal("video,audio", Probe(mp4, "stream=codec_type"));
            // Thirds 0 and 2 keep about 4 of the 6 seconds, hence the 3.6 to 4.4 range.
            Assert.InRange(double.Parse(Probe(mp4, "format=duration"), CultureInfo.InvariantCulture), 3.6, 4.4);
        }

        [Fact]
        public void Technisat_ReceiverExportsWithNoReceiver_FailAndWriteNothing()
        {
            foreach (TechnisatExportMode mode in new[] { TechnisatExportMode.Mediaport, TechnisatExportMode.HDD })
            {
                // With no thirds given, the recording has no cut areas. ffmpeg's -y rewrites it
                // for each mode.
                SelectRecording();
                // a failed TechniSat export marks the job canceled (FunctionCutTechnisat.TrackRun)
                Assert.Equal(TorbenixProcessStatus.Canceled, Run("FunctionCutTechnisat", mode));
                // After the failed job, only the source recording is left in the folder.
                Assert.Equal(new[] { "ff.ts" }, Directory.GetFiles(_dir).Select(Path.GetFileName));
            }
        }

        [Fact]
        public void AuthorBd_WritesTheKeptRangesAsTheDiscsStream()
        {
            SelectRecording(0, 2);
            // The same whole-packet third as in SelectRecording, times the two kept thirds,
            // counted in packets.
            long kept = new FileInfo(Path.Combine(_dir, "ff.ts")).Length / 188 / 3 * 2;
            // the studio's exe, which holds the authoring jobs, is loaded in the studio
            Scheduler.RegisterClass("FunctionAuthorBd", typeof(TORBENIX.Authoring.FunctionAuthorBd).Assembly.FullName);
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionAuthorBd"));
            string bdmv = Path.Combine(_dir, "ff_BD", "BDMV");
            string stream = Path.Combine(bdmv, "STREAM", "00000.m2ts");
            // Each 188-byte TS packet becomes a 192-byte source packet in the .m2ts file. So the
            // stream holds exactly the kept packets.
            Assert.Equal(kept * 192, new FileInfo(stream).Length);
            // Distinct removes repeated codec names, so only the codecs and their order of first
            // appearance are compared.
            Assert.Equal(new[] { "mpeg2video", "mp2" }, Probe(stream, "stream=codec_name").Split(',').Distinct());
            Assert.Equal(new[] { "00000.m2ts" }, Directory.GetFiles(Path.Combine(bdmv, "STREAM")).Select(Path.GetFileName));
            Assert.True(File.Exists(Path.Combine(bdmv, "index.bdmv")) && File.Exists(Path.Combine(bdmv, "BACKUP", "PLAYLIST", "00000.mpls")));
        }

        [Fact]
        public void Recode_EncodesAfterTheSavedProfile_WithTheDemoLogo_ThenMuxes()
        {
            SelectRecording(0, 1, 2);
            // Saves two profiles: one scales to 320x240 at a data rate of 200, the other keeps the
            // source size at 500.
            SaveRecodeProfile.Save(new RecodeProfileSettingList { List = new System.Collections.Generic.List<RecodeProfileSetting> { new RecodeProfileSetting
            {
                ProfileName = "small", ResolutionX = 320, ResolutionY = 240, DataRateManValue = 200,
                CoreValues = new RecodeProfileSetting.CoreValueSettings { CodecType = RecodeProfileSetting.CODEC_TYPE.H264 },
            }, new RecodeProfileSetting
            {
                ProfileName = "same size", KeepResolution = true, DataRateManValue = 500,
                CoreValues = new RecodeProfileSetting.CoreValueSettings { CodecType = RecodeProfileSetting.CODEC_TYPE.H264 },
            } } });
            Directory.CreateDirectory(Settings.DebugSaveFolder);
            // Any older Recode.log is removed, so the checks below read only this run's log.
            File.Delete(Path.Combine(Settings.DebugSaveFolder, "Recode.log"));

            // The profile is taken from the loaded list, so it has gone through both Save and
            // Load.
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionRecode", SaveRecodeProfile.Load().List.Single(p => p.ProfileName == "small")));
            // the muxer stand-in writes the video stream first
            Assert.Equal("h264,320,240", Probe(Path.Combine(_dir, "ff_recode.mpg"), "stream=codec_name,width,height", "-f h264 "));
            string log = File.ReadAllText(Path.Combine(Settings.DebugSaveFolder, "Recode.log"));
            // The chosen profile's DataRateManValue of 200 appears as -b:v 200k.
            Assert.Contains("-b:v 200k -preset ultrafast", log);
            Assert.Contains("drawbox", log); // the licence stand-in never verifies: demo state
            Assert.Contains("ff.h264 type 10", log);
            Assert.Contains("_257.mpa type 131 language deu", log);

            // an H.264 recording (320x240, 29.97 fps) kept at the size and frame rate the intake read from its header
            string hd = Path.Combine(_dir, "hd.ts");
            Tool("ffmpeg", "-y -loglevel error -f lavfi -i testsrc=size=320x240:rate=30000/1001 -t 2 -c:v libx264 -f mpegts \"" + hd + "\"");
            IntakeTests.TakeIn(hd);
            Assert.Equal(TorbenixProcessStatus.Done, Run("FunctionRecode", SaveRecodeProfile.Load().List.Single(p => p.ProfileName == "same size")));
            // The "same size" profile keeps the 320x240 size and the 30000/1001 frame rate that
            // ffmpeg wrote into hd.ts.
            Assert.Equal("h264,320,240,30000/1001", Probe(Path.Combine(_dir, "hd_recode.mpg"), "stream=codec_name,width,height,r_frame_rate", "-f h264 "));
        }
    }
}
