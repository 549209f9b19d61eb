/*
 * Parses an MPEG PES header that starts at a given offset in a byte buffer and exposes its stream
 * id, packet length, header flags and PTS/DTS as Timestamp values. The constructor does all the
 * work in one pass. First it checks the start code. For packets that match a PID in the shared
 * static PesRelax list, it then overwrites the length field and header with a PTS taken from the
 * reference timestamp. After that it reads the fields. Some header layouts that carry at most a
 * PTS are rewritten in place to hold both a PTS and a DTS. Because the buffer is the caller's own
 * array, every rewrite shows in the caller's data.
 */
using System.Collections.Generic;
using TORBENIX.Basics;
using TORBENIX.Basics.Formats;
using TORBENIX.Projects;

namespace TORBENIX.TS
{
    public class PES
    {
        /// <summary>
        /// The caller's array itself, not a copy, so every write through m_feld changes the
        /// caller's buffer.
        /// </summary>
        private byte[] m_feld;

        /// <summary>
        /// One list shared by all instances for the life of the process. Each entry's PidList
        /// decides which packets get their header overwritten with a reference PTS.
        /// </summary>
        private static List<PesRelaxList> pesRelax = new List<PesRelaxList>();

        public static List<PesRelaxList> PesRelax
        {
            get { return pesRelax; }
        }

        /// <summary>
        /// True once 00 00 01 is found at offset. If it stays false, the constructor returns early
        /// and every other property keeps its default.
        /// </summary>
        public bool IsPES { get; private set; }

        public byte StreamID { get; private set; }

        public int PES_packet_length { get; private set; }

        /// <summary>
        /// For standard headers this holds the top two bits of the flags byte, where 2 means PTS
        /// only and 3 means PTS and DTS in MPEG-2 systems. The 0xff layout sets it to 1 or 2 from
        /// byte patterns, and the rewrite path forces 3.
        /// </summary>
        public short PTS_DTS_Flags { get; private set; }

        public bool PES_CRC { get; private set; }

        public int PES_header_data_length { get; private set; }

        public bool PES_extension_flag { get; private set; }

        public bool PES_extension_flag_2 { get; private set; }

        public int RelativPesExtensionPointer { get; private set; }

        #region Public Methods

        /// <summary>
        /// Reads and may write fixed positions up to at least offset + 13 without bounds checks, so
        /// a buffer shorter than that throws IndexOutOfRangeException. referencePts is set to
        /// firstVideoPts, so both timestamps written here come from the same value.
        /// </summary>
        public PES(byte[] feld, int offset, Timestamp firstVideoPts)
        {
            IsPES = false;

            pesOffset = offset;

            m_feld = feld;

            referencePts = firstVideoPts;

            if ((feld[0 + offset] != 0x00) || (feld[1 + offset] != 0x00) || (feld[2 + offset] != 0x01))
                return;

            IsPES = true;

            if (PesRelax != null)
            {
                foreach (PesRelaxList item in PesRelax)
                {
                    // Matches when the low nibble of the byte 185 bytes before offset equals a
                    // listed PID, and another 00 00 01 prefix sits at offset + 3 with a following
                    // byte that is not 0xBE, the padding stream id.
                    foreach (long pid in item.PidList)
                        if (((offset >= 376) && ((m_feld[3 + offset - 188] & 0x0F) == pid)
                             ||
                             (offset >= 188) && ((m_feld[3 + offset - 188] & 0x0F) == pid)
                            )
                            && ((m_feld[3 + offset] == 0x00) && (m_feld[4 + offset] == 0x00) &&
                                (m_feld[5 + offset] == 0x01) && (m_feld[6 + offset] != 0xBE))
                           )
                        {
                            // The length field becomes the whole buffer length minus the six bytes
                            // up to and including the length field, stored big-endian. For
                            // example, Length 184 gives 178, so bytes 0x00 0xB2.
                            m_feld[4 + offset] = (byte) (((m_feld.Length - 6) >> 8) & 0xff);
                            m_feld[5 + offset] = (byte) (((m_feld.Length - 6) >> 0) & 0xff);

                            // 0x80 keeps only the '10' marker bits in byte 6. Header data length 5
                            // leaves room for exactly one PTS field.
                            m_feld[6 + offset] = 0x80;
                            m_feld[8 + offset] = 0x05;

                            // The reference PTS in 90 kHz (27 MHz / 300).
                            pts = PCR_PTS.ConvertDateTimeTo27Hz(ReferencePts.GetTime()) / 300;
                            // Packs the 33-bit PTS: prefix 0x20, bits 32..30 at bits 3..1, then
                            // marker bits. Example: one second gives 27,000,000 / 300 = 90000,
                            // which is written as bytes 21 00 05 BF 21.
                            m_feld[9 + offset] = (byte) (0x20 | (((pts >> 30) & 0x07) << 1) | 0x1);

                            m_feld[10 + offset] = (byte) (((pts >> 22) & 0xff));

                            m_feld[11 + offset] = (byte) (((
                                                               (pts >> 14) & 0xfe)
                                                               | 0)
                                                          | 0x01);

                            m_feld[12 + offset] = (byte) (((pts >> 7) & 0xff));

                            m_feld[13 + offset] = (byte) (((pts << 1) & 0xff) | 0x01);
                        }
                }
            }

            // Read after any rewrite above, so it reflects the overwritten length field.
            PES_packet_length = (feld[4 + offset] << 8) + feld[5 + offset];

            StreamID = feld[3 + offset];


            #region variants

            if ((m_feld[0 + offset] != 0x00) || (m_feld[1 + offset] != 0x00) || (m_feld[2 + offset] != 0x01))
                return;

            // Only private stream 1 (0xBD) and the audio/video id range 0xC0–0xEF have their
            // optional header parsed. Other ids get just the length and stream id.
            if ((m_feld[3 + offset] == 0xbd) || ((m_feld[3 + offset] >= 0xc0) && (m_feld[3 + offset] <= 0xef)))
            {
                PES_header_data_length = m_feld[8 + offset];
                PESHeaderLength = 0;

                // A '10' in the top two bits marks the standard MPEG-2 PES header, whose fixed
                // part is nine bytes.
                if ((m_feld[6 + offset] & 0xc0) == 0x80)
                {
                    PES_CRC = (m_feld[6 + offset] & 0x02) == 0x02;
                    // The extension test below reads bit 0 of the byte at offset + 13. That is
                    // where the extension flags byte sits when only a five-byte PTS comes before
                    // it.
                    PES_extension_flag = (m_feld[7 + offset] & 0x01) == 0x01;

                    // PES_extension_flag_2
                    if (PES_extension_flag)
                        PES_extension_flag_2 = (m_feld[8 + 5 + offset] & 0x01) == 0x01;

                    PTS_DTS_Flags = (short) (m_feld[7 + offset] >> 6);

                    PESHeaderLength = 9;
                }
                else if (m_feld[6 + offset] == 0xff) // TS1Player Dateien
                {
                    // Non-standard layout marked by 0xff in byte 6. The fixed byte patterns choose
                    // the timestamp flags, and the second match overrides the first.
                    if ((m_feld.Length >= 16) && (m_feld[14 + offset] == 0x49) && (m_feld[15 + offset] == 0x03))
                        PTS_DTS_Flags = 1;
                    if ((m_feld.Length >= 21) && (m_feld[19 + offset] == 0x49) && (m_feld[20 + offset] == 0x03))
                        PTS_DTS_Flags = 2;

                    // This layout ends up with a header length of 8, 13, or 17 (13 plus the 4
                    // added below when bytes 10–11 match both values).
                    PESHeaderLength =
                        (m_feld[10 + offset] == 0x3C && m_feld[11 + offset] == 0x7C) ||
                        (m_feld[10 + offset] == 0x3D) ? 13 : 8;

                    if ((m_feld[6 + offset] == 0xff) && (m_feld[10 + offset] == 0x3c) &&
                        (m_feld[11 + offset] == 0x7C))
                        PESHeaderLength += 4;
                }

                // Any other byte-6 value leaves the length at 0, so no timestamps are read.
                if (PESHeaderLength == 0) return;

                // Example: a standard header gives 9 and reads the PTS at offset + 9, plus the DTS
                // at offset + 14 when both are flagged. For the 0xff layout, PES_CRC and
                // PES_extension_flag stay false, so 17 takes the next branch, while 8 and 13 fall
                // through to the rewrite.
                if ((PESHeaderLength == 9) ||
                    (PESHeaderLength > 9) &&
                    ((PES_CRC || PES_extension_flag) && PES_header_data_length == 5)
                    )
                {
                    pts_InHaus = PCR_PTS.GetPTS_DTS(m_feld, 9 + offset);
                    if (PTS_DTS_Flags == PTS_DTS_flag.PTS_and_DTS)
                        dts_InHaus = PCR_PTS.GetPTS_DTS(m_feld, 14 + offset);
                }
                else if (PESHeaderLength >= 14)
                {
                    // wir haben PTS + DTS

                    pts_InHaus = PCR_PTS.GetPTS_DTS(m_feld, 9 + offset);
                    dts_InHaus = PCR_PTS.GetPTS_DTS(m_feld, 14 + offset);
                }
                else
                {
                    // Turns the header into a PTS+DTS header in place: sets both flag bits, sets
                    // header data length 10, moves the rest back by five bytes, then writes the
                    // PTS and DTS from the reference time.
                    PTS_DTS_Flags = 0x03;

                    // Only the low byte of the length field changes, and byte arithmetic wraps on
                    // underflow. Byte 4 is left alone.
                    m_feld[5 + offset] -= 5;
                    m_feld[7 + offset] |= 0x80;
                    m_feld[8 + offset] = 0x0A;
                    // Copies from the end downward so no source byte is overwritten before it
                    // moves. Every byte from offset + 14 shifts five places later, and since the
                    // array length is fixed, its last five bytes are lost.
                    for (int i = m_feld.Length - (19 + offset) - 1; i >= 0; i--) m_feld[i + 19 + offset] = m_feld[i + 14 + offset];
                    PCR_PTS.SetPTS_DTS(m_feld, 9 + offset, PCR_PTS.ConvertDateTimeTo27Hz(ReferencePts.GetTime()));
                    PCR_PTS.SetPTS_DTS(m_feld, 14 + offset, PCR_PTS.ConvertDateTimeTo27Hz(firstVideoPts.GetTime()));

                    // 19 is the nine fixed bytes plus ten timestamp bytes.
                    PESHeaderLength = 19;
                }

                // Uses the header data length read before any rewrite. Example: offset 4 with a
                // PTS-only header (length 5) puts the payload start at index 18.
                videoStarts = PES_header_data_length + 9 + offset;

                // -1 means no timestamp was read, so the properties stay at their defaults. The
                // adjustable and uncorrected copies start out equal.
                if (PTS_DTS_Flags != PTS_DTS_flag.no_PTS_or_DTS && pts_InHaus >= 0)
                    PTS = PtsNoCorrection = TimestampHelper.FromPts(pts_InHaus);
                if (dts_InHaus >= 0)
                    DTS = DtsNoCorrection = TimestampHelper.FromPts(dts_InHaus);
            }

            #endregion
        }

        /// <summary>Size of the whole PES packet (6 bytes up to the length field plus PES_packet_length); 0 if unbounded.</summary>
        public long GetPacketSize()
        {
            return PES_packet_length == 0 ? 0 : PES_packet_length + 6;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rewrites the header as a PTS+DTS header. The length field grows by five, byte 7 becomes
        /// 0xC0 (both flags), header data length becomes 10, the PTS is taken from pts, and the DTS
        /// from pdts.
        /// </summary>
        private void InsertDtsHeader()
        {
            var flags9 = (m_feld[9 + pesOffset] >> 6) & 0x03;
            var flags13 = (m_feld[13 + pesOffset] >> 6) & 0x03;

            m_feld[4 + pesOffset] = (byte) (((m_feld.Length - 6 + 5) >> 8) & 0xff);
            m_feld[5 + pesOffset] = (byte) (((m_feld.Length - 6 + 5) >> 0) & 0xff);

            m_feld[6 + pesOffset] = 0x80;

            m_feld[7 + pesOffset] = 0xC0;
            m_feld[8 + pesOffset] = 0x0A;

            m_feld[9 + pesOffset] = (byte) (((flags9 << 4) |
                                             0x0) |
                                            ((pts >> 32) << 1) |
                                            0x1);

            m_feld[10 + pesOffset] = (byte) ((pts >> 22) & 0xff);

            m_feld[11 + pesOffset] = (byte) (((
                                                  (pts >> 15) <<
                                                  1)
                                                 | 0) |
                                             0x01);

            m_feld[12 + pesOffset] = (byte) ((pts >> 7) & 0xff);

            m_feld[13 + pesOffset] = (byte) ((flags13 << 6) |
                                             ((pts << 1) & 0xFE) |
                                             0x01);


            // DTS bytes use the 0x10 prefix and marker bits, in the same five-byte layout as the
            // PTS.
            m_feld[14 + pesOffset] = (byte) (((pdts >> 29) & 0x0F) | 0x10);
            m_feld[15 + pesOffset] = (byte) ((pdts >> 22) & 0xFF);
            m_feld[16 + pesOffset] = (byte) (((pdts >> 14) & 0xFE) | 0x01);
            m_feld[17 + pesOffset] = (byte) ((pdts >> 7) & 0xFF);
            m_feld[18 + pesOffset] = (byte) (((pdts << 1) & 0xFE) | 0x01);

            for (int i = 0; i < m_feld.Length - (20 + this.pesOffset); i++)
                m_feld[i + 19 + pesOffset] = m_feld[i + 14 + pesOffset];

            PESHeaderLength = 19;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Timestamps in 90 kHz units that are used when writing headers. -1 until assigned.
        /// </summary>
        private long pts = -1;
        private long pdts = -1;

        /// <summary>
        /// Raw values decoded from the stream, or -1 when the field is absent. They decide whether
        /// PTS and DTS get set.
        /// </summary>
        private long pts_InHaus = -1;
        private long dts_InHaus = -1;

        private int pesOffset;

        /// <summary>
        /// 0 means an unknown layout, 9 standard, 8/13/17 the 0xff layout, and 19 after a DTS has
        /// been inserted.
        /// </summary>
        private int PESHeaderLength;

        /// <summary>
        /// Absolute index in m_feld where the PES payload begins.
        /// </summary>
        private int videoStarts;

        private Timestamp referencePts;

        private Timestamp ReferencePts
        {
            get { return referencePts; }
        }

        #endregion

        #region Public Fields

        /// <summary>
        /// Public setter, so callers may replace this value. PtsNoCorrection keeps the value as
        /// parsed.
        /// </summary>
        public Timestamp PTS { get; set; }

        public Timestamp PtsNoCorrection { get; private set; }

        public Timestamp DTS { get; set; }

        public Timestamp DtsNoCorrection { get; private set; }

        #endregion
    }
}
