/*
 * Generates real MPEG-TS recordings with ffmpeg, takes them in as the studio does, then checks
 * either what the quick analysis read or what a scheduler job leaves behind. Each test gets a
 * fresh data folder from the field initializer. TakeIn sets the analysis step before adding the
 * track, so those two calls must run in that order. Jobs are started and awaited through RunJob,
 * and ffmpeg and ffprobe are found on the path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Function;
using TORBENIX.Projects;
using TORBENIX.TS;
using Xunit;

namespace TORBENIX.Tests
{
    /// <summary>Recordings taken in as the studio takes them in (its start sets the quick analysis that reads
    /// them), then the jobs that rest on what was read.</summary>
    [Collection("Scheduler")]
    public class IntakeTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this initializer resets the data folder
        /// and closes any open project before every test.
        /// </summary>
        private readonly string _dir = NewMediaFolder();

        /// <summary>A new data folder with no project open; returns its media folder, where the test's
        /// recordings lie as the studio keeps those it takes in (a recording from elsewhere is copied there).</summary>
        public static string NewMediaFolder()
        {
            Settings.DataFolder = TestUtil.NewTempDir();
            ProjectManager.Close();
            return ProjectManager.MEDIA;
        }

        public static string Run(string program, string args)
        {
            // Standard output is redirected so it can be returned. Standard error is not, so
            // ffmpeg's errors never end up in the result.
            var info = new ProcessStartInfo(program, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                // Reading to the end before WaitForExit stops a child that fills the pipe buffer
                // from blocking forever on its write.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>An ffmpeg recording of the test source (25 fps) with the audio codecs given, in German,
        /// English, ...</summary>
        public static string Recording(string dir, string name, int seconds, string video, params string[] audio)
        {
            // Input 0 is the test source. languages holds three codes, so more than three audio
            // codecs would run the Split index below out of range.
            string path = Path.Combine(dir, name), languages = "deu eng fra", args = "-y -loglevel error -f lavfi -i testsrc=size=320x240:rate=25";
            for (int i = 0; i < audio.Length; i++)
                args += " -f lavfi -i sine=frequency=" + (440 * (i + 1)) + ":sample_rate=48000";
            // Maps video from input 0 and audio i from input i+1. With two codecs this appends "
            // -map 1:a -map 2:a".
            args += " -t " + seconds + " -map 0:v" + string.Concat(audio.Select((a, i) => " -map " + (i + 1) + ":a")) + " -c:v " + video;
            for (int i = 0; i < audio.Length; i++)
                args += " -c:a:" + i + " " + audio[i] + " -metadata:s:a:" + i + " language=" + languages.Split(' ')[i];
            Run("ffmpeg", args + " -f mpegts \"" + path + "\"");
            return path;
        }

        /// <summary>Takes the recording in (drop on the recording list) and selects it for export. The studio's
        /// start sets the quick analysis whose first step reads the recording.</summary>
        public static VideoTrack TakeIn(string path)
        {
            // AddVideoTracks reads the recording through this step. Single throws if the path
            // yields no track or more than one.
            ProjectManager.RunAnalyserQuickStep = PmtTrackReader.ReadRecording;
            VideoTrack track = ProjectManager.AddVideoTracks(path).Single();
            // A new list replaces any earlier selection, so a second TakeIn in a test leaves only
            // the newer recording selected.
            Context.SelectedRecordings = new VideoTrackList { track };
            return track;
        }

        [Fact]
        public void TakenIn_TheRecordingsStreamsPtsAndDurationAreRead()
        {
            ProjectManager.New("intake", Project.ProjectType.File);
            string path = Recording(ProjectManager.MEDIA, "news.ts", 10, "mpeg2video", "mp2", "ac3");
            ProjectManager.RunAnalyserQuickStep = PmtTrackReader.ReadRecording;
            ProjectManager.Current.AddClip(path);
            VideoTrack track = ProjectManager.Current.Recording;

            Assert.Equal(TrackType.MpegVideo, track.TrackType);
            // Comparing PID, PCR PID and PMT PID as one array shows all three when the check
            // fails.
            Assert.Equal(new[] { 0x100L, 0x100, 0x1000 }, new[] { track.PID, track.PcrPID, track.PmtPID });
            Assert.Equal(new[] { TrackType.MpegAudio, TrackType.Ac3Audio }, track.AudioTracks.Select(a => a.TrackType).ToArray());
            // Audio PIDs follow the video PID in -map order, so mp2 gets 0x101 and ac3 gets 0x102.
            Assert.Equal(new[] { 0x101, 0x102 }, track.AudioTracks.Select(a => a.PID));
            Assert.Equal(new[] { "deu", "eng" }, track.AudioTracks.Select(a => a.LanguageCode));
            Assert.Equal(1440, track.FirstPts.TotalMSeconds); // ffmpeg starts the video at 1.44 s
            Assert.Equal(1440 + 9960, track.LastPts.TotalMSeconds); // last of 250 frames
            // There are 249 steps of 40 ms between frame 1 and frame 250, which is 9960 ms,
            // checked here as 9.96 s to three decimals.
            Assert.Equal(9.96, track.Duration, 3);
            // FPS is expected as 2500 for the 25 fps source.
            Assert.Equal(new[] { 320, 240, 2500 }, new[] { track.Resolution.Width, track.Resolution.Height, (int)track.FPS });

            ProjectManager.Close();
        }

        private static TorbenixProcessStatus RunJob(string job, params object[] parameter)
        {
            // The returned id is used both to wait for the job and to read its status.
            int id = Scheduler.Start(job, null, null, parameter);
            // Wait gives up after 60000 ms, and a false result fails the test with the job's name.
            Assert.True(Scheduler.Wait(id, 60000), job + " did not end");
            return Scheduler.Status(id);
        }

        [Fact]
        public void Demux_NamesTheStreamsByTheirTypes_RecodeAndMpegPsExportTakeThem()
        {
            TakeIn(Recording(_dir, "h264.ts", 2, "libx264", "aac"));
            Assert.Equal(TorbenixProcessStatus.Done, RunJob("FunctionCutDemux"));
            // Each demuxed stream is named after the recording plus its PID in decimal (0x100 is
            // 256, 0x101 is 257), with an extension chosen by stream type.
            Assert.True(File.Exists(Path.Combine(_dir, "h264_256.h264")));
            Assert.True(File.Exists(Path.Combine(_dir, "h264_257.aac")));
            Assert.Equal(TorbenixProcessStatus.Done, RunJob("FunctionRecode", new RecodeProfileSetting { CoreValues =
                new RecodeProfileSetting.CoreValueSettings { CodecType = RecodeProfileSetting.CODEC_TYPE.KeepVideo } }));
            Assert.Contains("h264_256.h264 type 10", File.ReadAllText(Path.Combine(Settings.DebugSaveFolder, "Recode.log"))); // mctH264

            TakeIn(Recording(_dir, "mpeg2.ts", 2, "mpeg2video", "mp2", "ac3"));
            Assert.Equal(TorbenixProcessStatus.Done, RunJob("FunctionCutDemux"));
            // Sizes are summed before the MPEG-PS job runs, and the joined file must match this
            // total.
            long streams = new[] { "mpeg2_256.m2v", "mpeg2_257.mpa", "mpeg2_258.ac3" }.Sum(f => new FileInfo(Path.Combine(_dir, f)).Length);
            Assert.Equal(TorbenixProcessStatus.Done, RunJob("FunctionCutMpegPs"));
            Assert.Equal(streams, new FileInfo(Path.Combine(_dir, "mpeg2.mpg")).Length); // the muxer stand-in joins the streams
        }

        [Fact]
        public void UpnpDownload_ReportsAnAudioGapAndAnIncompletePesWhereTheyAre()
        {
            byte[] ts = File.ReadAllBytes(Recording(_dir, "source.ts", 6, "mpeg2video", "mp2"));
            var kept = new List<byte[]>();
            // firstAudio is in ms. incompletePes and gap are byte offsets into server.ts, the
            // places where the download must report errors.
            long firstAudio = -1, incompletePes = -1, gap = -1;
            bool drop = false, cutPes = false;
            for (int i = 0; i + 188 <= ts.Length; i += 188)
            {
                byte[] p = new byte[188];
                Array.Copy(ts, i, p, 0, 188);
                var tp = new TransportPacket(p, 0);
                if (tp.PID == 0x101 && tp.PayloadUnitStart)
                {
                    // The PTS starts 9 bytes into the PES. Dividing the 90 kHz ticks by 90 gives
                    // ms.
                    long pts = RecordingReader.PesPts(p, tp.PayloadOffset + 9) / 90;
                    if (firstAudio < 0)
                        firstAudio = pts;
                    // drop keeps its value until the next audio PES start, so the continuation
                    // packets of a dropped PES are left out too.
                    drop = pts >= firstAudio + 2000 && pts < firstAudio + 4000; // 2 s of audio left out
                    if (gap < 0 && pts >= firstAudio + 4000)
                        gap = kept.Count * 188L;
                    if (incompletePes < 0 && pts >= firstAudio + 1000)
                    {
                        incompletePes = kept.Count * 188L; // the audio PES that loses its second packet
                        cutPes = true;
                    }
                }
                else if (tp.PID == 0x101 && cutPes)
                {
                    cutPes = false;
                    continue;
                }
                if (!(tp.PID == 0x101 && drop))
                    kept.Add(p);
            }
            int cc = 0; // the audio packets counted on without gaps: only the checks of PES and PTS find what is missing
            // The PID is the low 13 bits of bytes 1 and 2. Only the low nibble of byte 3, the
            // continuity count, is rewritten, wrapping after 15.
            foreach (byte[] p in kept.Where(p => ((p[1] & 0x1f) << 8 | p[2]) == 0x101))
                p[3] = (byte)((p[3] & 0xf0) | (cc++ & 0x0f));
            string server = Path.Combine(_dir, "server.ts"), dest = Path.Combine(_dir, "download.ts");
            File.WriteAllBytes(server, kept.SelectMany(p => p).ToArray());
            // The job's parameters are the server file as a file URI, the destination path and the
            // expected length in bytes.
            int id = Scheduler.Start("FunctionUpnpDownload", null, null, new Uri(server).AbsoluteUri, dest, new FileInfo(server).Length);
            Assert.True(Scheduler.Wait(id, 60000));
            var errors = (List<long>)Scheduler.ReturnValue(id);
            // The PES error at about 1 s comes before the gap at 4 s, which sets the order of the
            // list.
            Assert.Equal(new[] { incompletePes, gap }, errors);
        }

        [Fact]
        public void UnScrambledCopyOfAnM2ts_KeepsAllItsFrames()
        {
            string m2ts = Path.Combine(_dir, "bd.m2ts");
            // In m2ts mode ffmpeg writes 192-byte packets. 10 s at 25 fps is 250 frames.
            Run("ffmpeg", "-y -loglevel error -f lavfi -i testsrc=size=160x120:rate=25 -t 10 -c:v mpeg2video -mpegts_m2ts_mode 1 -f mpegts \"" + m2ts + "\"");
            TakeIn(m2ts);
            Assert.Equal(TorbenixProcessStatus.Done, RunJob("FunctionUnScrambledTS"));
            // ffprobe decodes every frame and prints the count. Only the first line is kept,
            // trimmed of commas, newlines and spaces.
            Assert.Equal("250", Run("ffprobe", "-v error -count_frames -select_streams v -show_entries stream=nb_read_frames -of csv=p=0 \"" +
                Path.Combine(_dir, "bd_unscrambled.ts") + "\"").Split('\n')[0].Trim(',', '\n', ' '));
        }
    }
}
