using System.Diagnostics;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Conversion;
using TORBENIX.Projects;
using Xunit;

namespace TORBENIX.Tests
{
    public class TranscodeTests
    {
        /// <summary>A one-second H.264 TS made by ffmpeg's own test source.</summary>
        static string MakeTs(string dir)
        {
            string ts = Path.Combine(dir, "in put.ts");
            var info = new ProcessStartInfo("ffmpeg", "-hide_banner -loglevel error -f lavfi -i testsrc=size=160x90:rate=25 -t 1 -c:v libx264 -preset ultrafast -f mpegts \"" + ts + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
            };
            using (Process p = Process.Start(info))
                p.WaitForExit();
            Assert.True(File.Exists(ts));
            return ts;
        }

        [Fact]
        public void TranscodeRunsFFmpegWithTheBuiltArgumentsAndReportsItsProgress()
        {
            string dir = TestUtil.NewTempDir();
            string input = MakeTs(dir);
            string output = Path.Combine(dir, "out.ts");
            Message.Clear();
            var progress = new RecordingProgress();

            int rc = new TranscodeTS_FFmpeg(TrackType.H264Video, input, output, progress, 1, 1).Transcode();

            // The stream copy needs no CUDA decoder: ffmpeg read the input named in the arguments
            // and wrote the output.
            Assert.Equal(0, rc);
            Assert.True(File.Exists(output));
            Assert.Contains(Message.Messages, m => m.Value.Contains("Input #0, mpegts, from '" + input + "'"));
            Assert.Equal(new[] { "1/1 Transcoding..." }, progress.Titles);
            // "Duration:" (1 s) and the "time=" lines went to the progress parser, not to the
            // messages: the last time reached (0.96 s or more) is reported as its share of the duration.
            Assert.DoesNotContain(Message.Messages, m => m.Value.Contains("Duration:") || m.Value.Contains("time="));
            Assert.InRange(progress.Percents.Max(), 90.0, 100.0);
            Assert.DoesNotContain(Message.Messages, m => m.Key == Message.Kind.Error);
        }

        [Fact]
        public void TranscodeOfAMissingInputReportsFFmpegsExitCode()
        {
            string dir = TestUtil.NewTempDir();
            Message.Clear();

            int rc = new TranscodeTS_FFmpeg(TrackType.H265Video, Path.Combine(dir, "gone.ts"), Path.Combine(dir, "out.ts"), new RecordingProgress(), 1, 1).Transcode();

            Assert.NotEqual(0, rc);
            Assert.Contains(Message.Messages, m => m.Key == Message.Kind.Error && m.Value.Contains("ffmpeg ended with exit code " + rc));
        }
    }
}
