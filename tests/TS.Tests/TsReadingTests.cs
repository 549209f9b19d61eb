/*
 * Makes MPEG-2 recordings with ffmpeg's lavfi test source (160x120, 25 fps) and reads them with
 * TSreader. The M2TS test checks 192-byte packets, the single program found in the PMT and one PTS
 * per frame. The lost-bytes test cuts 50 bytes from the middle at four offsets and checks that
 * forward and backward reading both find the sync again and count the same frames.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TORBENIX.Projects;
using TORBENIX.TS;
using Xunit;

namespace TORBENIX.Tests
{
    /// <summary>Reading ffmpeg's recordings: M2TS packets, and packets after lost bytes.</summary>
    public class TsReadingTests
    {
        static string Recording(string name, int seconds, string format)
        {
            string path = Path.Combine(TestUtil.NewTempDir(), name);
            // ffmpeg must be on the path; the format options go before -f mpegts, and the wait has
            // no timeout.
            using (Process p = Process.Start(new ProcessStartInfo("ffmpeg", "-y -loglevel error -f lavfi -i testsrc=size=160x120:rate=25 -t " +
                seconds + " -c:v mpeg2video " + format + " -f mpegts \"" + path + "\"") { UseShellExecute = false }))
                p.WaitForExit();
            return path;
        }

        /// <summary>The PTS (ms) of the video PES headers ReadTp passes from the file start on.</summary>
        static List<long> VideoPts(TSreader reader, int pid)
        {
            var pts = new List<long>();
            // Rewinding to BeginPosition makes the result independent of earlier reads on the same
            // reader.
            reader.Position = reader.BeginPosition;
            for (var tp = reader.ReadTp(); tp != null; tp = reader.ReadTp())
            {
                var packet = new TransportPacket(tp, reader.GetTpPosition());
                if (packet.PID == pid && packet.Timestamp != null)
                    pts.Add(packet.Timestamp.TotalMSeconds);
            }
            return pts;
        }

        [Fact]
        public void M2ts_PacketsOf192BytesAreRead()
        {
            using (var reader = new TSreader(Recording("rec.m2ts", 10, "-mpegts_m2ts_mode 1")))
            {
                Assert.Equal(192, reader.PacketSize);
                var program = Assert.Single(PmtTrackReader.FindTracksInStream(reader, 0)).Value;
                Assert.Equal(TrackType.MpegVideo, program.StreamPIDs[0x1011]); // ffmpeg's M2TS PIDs: PMT 0x100, video 0x1011
                // Ten seconds at 25 fps gives 250 frames, each starting a PES with a PTS.
                Assert.Equal(250, VideoPts(reader, 0x1011).Count);
            }
        }

        [Fact]
        public void AfterLostBytes_ReadingFindsTheSyncAgain()
        {
            string path = Recording("rec.ts", 8, "");
            byte[] ts = File.ReadAllBytes(path);
            // The cut starts at offsets 0, 47, 94 and 141, so the lost bytes begin at different
            // points within a 188-byte packet.
            for (int offset = 0; offset < 188; offset += 47)
            {
                int cut = ts.Length / 2 + offset;
                File.WriteAllBytes(path, ts.Take(cut).Concat(ts.Skip(cut + 50)).ToArray()); // 50 bytes lost
                using (var reader = new TSreader(path))
                {
                    List<long> pts = VideoPts(reader, 0x100);
                    Assert.InRange(pts.Count, 199, 200); // of 200 frames, the one the bytes were lost from may go
                    // At 40 ms per frame, the first and last of 200 frames lie 199 × 40 = 7960 ms
                    // apart; a lost middle frame leaves both ends in place.
                    Assert.Equal(7960, pts.Last() - pts.First());
                    // read backwards from the end, too
                    var video = new VideoTrack { PID = 0x100 };
                    reader.GoToFileEnd();
                    // The 100000 bound caps the loop; TakeWhile stops at the first null, and only
                    // packets with a timestamp are counted.
                    Assert.Equal(pts.Count, Enumerable.Range(0, 100000).Select(i => reader.ReadBackVideo(video)).TakeWhile(p => p != null).Count(p => p.Timestamp != null));
                }
            }
        }
    }
}
