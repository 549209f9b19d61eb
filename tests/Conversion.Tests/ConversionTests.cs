/*
 * Tests the MPEG and MP4 muxers, which finish their whole job inside their constructors. Each
 * input file is filled with one distinct byte, so each input's bytes can be counted in the output.
 * RecordingProgress collects the titles and percents a job reports. The tests then read the
 * muxer's log file at MuxLog and the global Message list. Each test deletes the log and clears
 * Message first, because both carry over from earlier tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Conversion;
using TORBENIX.Projects;
using Xunit;

// Message and the muxer's log file are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TORBENIX.Tests
{
    /// <summary>Records what a job reports.</summary>
    internal class RecordingProgress : IProgress
    {
        public readonly List<string> Titles = new List<string>();
        public readonly List<double> Percents = new List<double>();

        public IList Tracks { get { return null; } }
        public double BaseFactor() { return 0.5; }
        public void ReportProgress(int threadId, int curTitle, int maxTitle, double percent, TimeSpan time) { Percents.Add(percent); }
        /// <summary>
        /// Stores each title as "cur/max title", so title 1 of 2 named "Mpeg Mux..." is kept as
        /// "1/2 Mpeg Mux...".
        /// </summary>
        public void ReportTitle(int curTitle, int maxTitle, ProtectedStringEx title, ProtectedStringEx detail) { Titles.Add(curTitle + "/" + maxTitle + " " + title); }
    }

    public class MuxerTests
    {
        // DoMux is called with the relative log file "logfile.not".
        static readonly string MuxLog = Path.GetFullPath("logfile.not");

        /// <summary>
        /// One fill value per file lets a test count afterwards how many bytes of that file reached
        /// the output.
        /// </summary>
        static string MakeFile(string dir, string name, int length, byte fill)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, Enumerable.Repeat(fill, length).ToArray());
            return path;
        }

        static VideoTrack Recording(string video)
        {
            // Duration 10.0 and the video file's length drive the logged bitrate: 300000 bytes × 8
            // / 10 s = 240000 bit/s, which is logged as 240 kbit/s.
            return new VideoTrack { TrackType = TrackType.H264Video, Duration = 10.0, Size = new FileInfo(video).Length, FPS = FramesPerSecond.FPS_25, Owner = new Project() };
        }

        [Fact]
        public void MpegMuxWritesVideoAndFourAudioFiles()
        {
            string dir = TestUtil.NewTempDir();
            File.Delete(MuxLog);
            Message.Clear();
            var files = new List<string>
            {
                MakeFile(dir, "rec.264", 300000, 0x56), MakeFile(dir, "de.ac3", 20000, 0x31), MakeFile(dir, "en.mp2", 15000, 0x32),
                MakeFile(dir, "fr.aac", 10000, 0x33), MakeFile(dir, "it.ac3", 5000, 0x34),
            };
            string output = Path.Combine(dir, "out.mpg");
            var progress = new RecordingProgress();

            // The last two arguments are the title number and the title count that go into the
            // progress title, here 1 of 2.
            new MuxMpeg_MC(Recording(files[0]), files, output, progress, 1, 2);

            byte[] muxed = File.ReadAllBytes(output);
            Assert.Equal(350000, muxed.Length);
            // Each fill byte occurs exactly as often as its file is long, and those lengths add up
            // to the 350000 checked above. So the output holds every input byte and nothing else.
            Assert.Equal(new[] { 300000, 20000, 15000, 10000, 5000 }, new byte[] { 0x56, 0x31, 0x32, 0x33, 0x34 }.Select(b => muxed.Count(x => x == b)));
            Assert.Equal(new[] { "1/2 Mpeg Mux..." }, progress.Titles);
            string log = File.ReadAllText(MuxLog);
            // 300000 bytes over 10 s: 240 kbit/s; the audio types follow the file extensions.
            Assert.Contains("(bitrate 240 kbit/s)", log);
            Assert.Contains("video " + files[0] + " type 3", log);
            Assert.Contains("audio " + files[1] + " type 150", log);
            Assert.Contains("audio " + files[2] + " type 131", log);
            Assert.Contains("audio " + files[3] + " type 143", log);
            Assert.Contains("audio " + files[4] + " type 150", log);
            Assert.Contains("progress 100 %", log);
            Assert.DoesNotContain(Message.Messages, m => m.Key == Message.Kind.Error);
        }

        [Fact]
        public void Mp4MuxWritesVideoAndOneAudioFile()
        {
            string dir = TestUtil.NewTempDir();
            File.Delete(MuxLog);
            Message.Clear();
            var files = new List<string> { MakeFile(dir, "rec.264", 40000, 0x56), MakeFile(dir, "de.mp2", 4000, 0x31) };
            string output = Path.Combine(dir, "out.mp4");
            var progress = new RecordingProgress();

            new Mp4Muxer(Recording(files[0]), files, output, progress, 2, 2);

            // 40000 video bytes plus 4000 audio bytes, with nothing added.
            Assert.Equal(44000, new FileInfo(output).Length);
            Assert.Equal(new[] { "2/2 Mp4 Mux..." }, progress.Titles);
            string log = File.ReadAllText(MuxLog);
            Assert.Contains("audio " + files[1] + " type 131", log);
            Assert.DoesNotContain(Message.Messages, m => m.Key == Message.Kind.Error);
        }

        [Fact]
        public void MuxOfAMissingInputIsReportedAsError()
        {
            string dir = TestUtil.NewTempDir();
            Message.Clear();
            // The third path is never written, so the muxer is given a missing input.
            var files = new List<string> { MakeFile(dir, "rec.264", 40000, 0x56), MakeFile(dir, "de.ac3", 4000, 0x31), Path.Combine(dir, "gone.ac3") };

            new MuxMpeg_MC(Recording(files[0]), files, Path.Combine(dir, "out.mpg"), new RecordingProgress(), 1, 1);

            Assert.Contains(Message.Messages, m => m.Key == Message.Kind.Error && m.Value.Contains("Mpeg Mux."));
            // The failed job leaves no output file behind.
            Assert.False(File.Exists(Path.Combine(dir, "out.mpg")));
        }
    }
}
