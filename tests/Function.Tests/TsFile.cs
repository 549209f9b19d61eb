/*
 * Builds an MPEG-TS byte stream frame by frame. Make emits a PAT and a PMT every 25 frames, then
 * one video packet carrying the PCR and one audio packet per frame. Each packet is 188 bytes,
 * padded out by an adaptation field. Pes and Section build the payloads, and Packet wraps them,
 * taking continuity counts per PID from the dictionary Make passes in. That shared dictionary is
 * how a skipped count is injected for one frame.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TORBENIX.Tests
{
    /// <summary>Writes a small TS recording: PAT/PMT, an MPEG-2 video PID (0x101, PCR) and an audio PID (0x102),
    /// one video and one audio PES packet per frame (25 fps), each video PES starting with a sequence header.</summary>
    public static class TsFile
    {
        public const int VideoPid = 0x101, AudioPid = 0x102, PtsStart = 90000;

        /// <param name="size">picture size of a frame</param>
        /// <param name="ccErrorFrame">frame whose video packet skips a continuity count (-1: none)</param>
        /// <param name="scrambledFrame">frames whose audio packet is marked scrambled</param>
        public static byte[] Make(int frames, Func<int, int[]> size, int ccErrorFrame = -1, Func<int, bool> scrambledFrame = null)
        {
            var packets = new List<byte[]>();
            var cc = new Dictionary<int, int>();
            for (int f = 0; f < frames; f++)
            {
                if (f % 25 == 0)
                {
                    packets.Add(Packet(0, true, cc, null, Section(0x00, new byte[] { 0, 1, 0xe1, 0x00 })));
                    packets.Add(Packet(0x100, true, cc, null, Section(0x02, new byte[] { 0xe1, 0x01, 0xf0, 0x00,
                        0x02, 0xe1, 0x01, 0xf0, 0x00, 0x03, 0xe1, 0x02, 0xf0, 0x00 })));
                }
                // 3600 ticks of the 90 kHz clock are 40 ms, one frame at 25 fps. Frame 10 gets PTS
                // 126000.
                long pts = PtsStart + f * 3600L;
                int[] wh = size(f);
                // Width and height are packed into two 12-bit fields. 320x240 gives the bytes
                // 0x14, 0x00, 0xF0.
                var es = new List<byte> { 0, 0, 1, 0xb3, (byte)(wh[0] >> 4), (byte)(((wh[0] & 15) << 4) | (wh[1] >> 8)),
                    (byte)wh[1], 0x23, 0x00, 0x4e, 0x20, 0x00, 0, 0, 1, 0x00 };
                if (f == ccErrorFrame)
                    cc[VideoPid] = cc[VideoPid] + 1;
                // The PCR is passed as PTS times 300 and Packet divides it back, so the PCR base
                // equals the PTS.
                packets.Add(Packet(VideoPid, true, cc, pts * 300, Pes(0xe0, pts, es.ToArray())));
                byte[] audio = Packet(AudioPid, true, cc, null, Pes(0xc0, pts, new byte[] { 0xff, 0xfd, 0x90, 0x00 }));
                if (scrambledFrame != null && scrambledFrame(f))
                    audio[3] |= 0x80;
                packets.Add(audio);
            }
            var ms = new MemoryStream();
            foreach (byte[] p in packets)
                ms.Write(p, 0, p.Length);
            return ms.ToArray();
        }

        private static byte[] Packet(int pid, bool start, Dictionary<int, int> cc, long? pcr, byte[] payload)
        {
            byte[] p = new byte[188];
            int c;
            // A PID's first packet gets count 0. Each later packet gets the previous count plus 1,
            // modulo 16.
            cc[pid] = c = cc.TryGetValue(pid, out c) ? (c + 1) & 15 : 0;
            p[0] = 0x47;
            p[1] = (byte)((start ? 0x40 : 0) | (pid >> 8));
            p[2] = (byte)pid;
            // The payload must be at most 183 bytes. At exactly 183, the field has length 0 and no
            // flags byte.
            int afLength = 183 - payload.Length; // adaptation field fills the packet
            p[3] = (byte)(0x30 | c);
            p[4] = (byte)afLength;
            if (afLength > 0)
            {
                for (int i = 6; i < 5 + afLength; i++)
                    p[i] = 0xff;
                p[5] = 0;
                // The flags byte plus six PCR bytes need seven adaptation bytes.
                if (pcr.HasValue && afLength >= 7)
                {
                    long b = pcr.Value / 300;
                    p[5] = 0x10;
                    // The 33-bit base fills four bytes plus the top bit of the fifth. Six reserved
                    // bits are set, and the extension is 0.
                    p[6] = (byte)(b >> 25); p[7] = (byte)(b >> 17); p[8] = (byte)(b >> 9); p[9] = (byte)(b >> 1);
                    p[10] = (byte)(((b & 1) << 7) | 0x7e); p[11] = 0;
                }
            }
            Array.Copy(payload, 0, p, 5 + afLength, payload.Length);
            return p;
        }

        private static byte[] Pes(int streamId, long pts, byte[] es)
        {
            // A length of 0 leaves the PES unbounded. Only a PTS is announced, split into 3, 15
            // and 15 bits with marker bits set.
            var pes = new List<byte> { 0, 0, 1, (byte)streamId, 0, 0, 0x80, 0x80, 5,
                (byte)(0x21 | ((pts >> 29) & 0x0e)), (byte)(pts >> 22), (byte)(((pts >> 14) & 0xfe) | 1),
                (byte)(pts >> 7), (byte)(((pts << 1) & 0xfe) | 1) };
            pes.AddRange(es);
            return pes.ToArray();
        }

        private static byte[] Section(int tableId, byte[] body)
        {
            // The section length counts the 5 bytes after it, the body and the 4 CRC bytes.
            int length = 5 + body.Length + 4;
            // The leading 0 is the pointer field, so the section starts right after it.
            var s = new List<byte> { 0, (byte)tableId, (byte)(0xb0 | (length >> 8)), (byte)length, 0, 1, 0xc1, 0, 0 };
            s.AddRange(body);
            s.AddRange(new byte[] { 0, 0, 0, 0 }); // CRC not checked by the readers here
            return s.ToArray();
        }
    }
}
