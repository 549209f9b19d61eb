using System.Diagnostics;
using System.IO;
using TORBENIX.Basics;
using TORBENIX.Conversion;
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
        public void TranscodeRunsFFmpegWithTheBuiltArgumentsAndReportsItsOutcome()
        {
            string dir = TestUtil.NewTempDir();
            string input = MakeTs(dir);
            Message.Clear();
            var progress = new RecordingProgress();

            int rc = new TranscodeTS_FFmpeg(true, input, Path.Combine(dir, "out.ts"), progress, 1, 1).Transcode();

            // ffmpeg read the input named in the arguments; its "Duration:" line went to the progress
            // parser, its other lines to the messages, each with a progress report.
            Assert.Contains(Message.Messages, m => m.Value.Contains("Input #0, mpegts, from '" + input + "'"));
            Assert.DoesNotContain(Message.Messages, m => m.Value.Contains("Duration:"));
            Assert.Equal(new[] { "1/1 Transcoding..." }, progress.Titles);
            Assert.Contains(50.0, progress.Percents);
            // The built arguments ask for "-vf yadif" with "-c copy", which ffmpeg refuses: the run
            // ends with an error that is reported.
            Assert.NotEqual(0, rc);
            Assert.Contains(Message.Messages, m => m.Key == Message.Kind.Error && m.Value.Contains("ffmpeg ended with exit code " + rc));
        }
    }
}
