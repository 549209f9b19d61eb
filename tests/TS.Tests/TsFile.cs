using System;
using System.Collections.Generic;
using System.IO;
using TORBENIX.TS;

namespace TORBENIX.Tests
{
    /// <summary>Writes small transport streams: PAT, PMT, video PID 0x100 (PCR), audio PIDs.</summary>
    public static class TsFile
    {
        public const int PmtPid = 0x1000, VideoPid = 0x100, AudioPid = 0x101, Ac3Pid = 0x102, TeletextPid = 0x103;

        /// <summary>A PSI packet: pointer field, section, 0xFF padding.</summary>
        public static byte[] Psi(int pid, params int[] section)
        {
            var p = Header(pid, true, 0x10);
            for (int i = 0; i < section.Length; i++) p[5 + i] = (byte)section[i];
            return p;
        }

        /// <summary>A packet whose payload fills its end; the adaptation field before it carries the PCR if pcr >= 0.</summary>
        public static byte[] Pes(int pid, bool start, long pcr, byte[] payload)
        {
            var p = Header(pid, start, 0x30);
            p[4] = (byte)(183 - payload.Length);
            p[5] = (byte)(pcr >= 0 ? 0x10 : 0x00);
            if (pcr >= 0) PCR_PTS.SetPCR(p, 6, pcr);
            Buffer.BlockCopy(payload, 0, p, 188 - payload.Length, payload.Length);
            return p;
        }

        static byte[] Header(int pid, bool start, int control)
        {
            var p = new byte[188];
            for (int i = 4; i < 188; i++) p[i] = 0xFF;
            p[0] = 0x47;
            p[1] = (byte)((start ? 0x40 : 0) | (pid >> 8));
            p[2] = (byte)pid;
            p[3] = (byte)control;
            if (control == 0x10) p[4] = 0;
            return p;
        }

        /// <summary>PES header (stream id, PTS only) followed by the elementary stream bytes.</summary>
        public static byte[] PesData(int streamId, long pts, params int[] es)
        {
            var d = new List<byte> { 0, 0, 1, (byte)streamId, 0, 0, 0x80, 0x80, 0x05, 0, 0, 0, 0, 0 };
            foreach (var b in es) d.Add((byte)b);
            var a = d.ToArray();
            PCR_PTS.SetPTS_DTS(a, 9, pts);
            return a;
        }

        public static readonly int[] SequenceHeader720x576 = { 0, 0, 1, 0xB3, 0x2D, 0x02, 0x40, 0x23, 0xFF, 0xFF, 0xE0, 0x18 };
        public static readonly int[] IPicture = { 0, 0, 1, 0x00, 0x00, 0x08, 0xFF, 0xF8 };
        public static readonly int[] PPicture = { 0, 0, 1, 0x00, 0x00, 0x10, 0xFF, 0xF8 };

        static int[] Concat(params int[][] parts)
        {
            var l = new List<int>();
            foreach (var p in parts) l.AddRange(p);
            return l.ToArray();
        }

        /// <summary>
        /// PAT, PMT, then video PES at 10.5 s (PCR 10 s, sequence header + I), audio, continuation,
        /// video at 11.5 s (PCR 11 s, sequence header + I), video at 12.5 s (PCR 12 s, P only), audio.
        /// </summary>
        public static string Write(string dir)
        {
            var packets = new List<byte[]>
            {
                Psi(0, 0x00, 0xB0, 13, 0x00, 0x01, 0xC1, 0, 0, 0x00, 0x01, 0xE0 | (PmtPid >> 8), PmtPid & 0xFF, 0, 0, 0, 0),
                Psi(PmtPid, 0x02, 0xB0, 49, 0x00, 0x01, 0xC1, 0, 0, 0xE1, 0x00, 0xF0, 0x00,
                    0x02, 0xE1, 0x00, 0xF0, 0x00,
                    0x03, 0xE1, 0x01, 0xF0, 0x06, 0x0A, 0x04, 'd', 'e', 'u', 0x00,
                    0x06, 0xE1, 0x02, 0xF0, 0x03, 0x6A, 0x01, 0x00,
                    0x06, 0xE1, 0x03, 0xF0, 0x07, 0x56, 0x05, 'e', 'n', 'g', 0x11, 0x50,
                    0, 0, 0, 0),
                Pes(VideoPid, true, 270000000, PesData(0xE0, 945000, Concat(SequenceHeader720x576, IPicture))),
                Pes(AudioPid, true, -1, PesData(0xC0, 945000, 0xFF, 0xFD)),
                Pes(VideoPid, false, -1, new byte[] { 0xAA, 0xAA, 0xAA }),
                Pes(VideoPid, true, 297000000, PesData(0xE0, 1035000, Concat(SequenceHeader720x576, IPicture))),
                Pes(VideoPid, true, 324000000, PesData(0xE0, 1125000, PPicture)),
                Pes(AudioPid, true, -1, PesData(0xC0, 1035000, 0xFF, 0xFD)),
            };
            var file = Path.Combine(dir, "rec.ts");
            using (var f = File.Create(file))
                foreach (var p in packets) f.Write(p, 0, p.Length);
            return file;
        }
    }
}
