/*
 * Scans one transport packet's payload for the first MPEG video start code and records the packet
 * and the payload index where it was found. If that code is the picture start code 0x00000100, the
 * following bytes set a coding flag until the next start code ends the scan. HasGOP then reports
 * whether any start code was found.
 */
using System;
using TORBENIX.Basics;
using TORBENIX.Basics.Formats;

namespace TORBENIX.TS
{
    public class MPEGVideoGOP
    {
        #region Public Fields

        /// <summary>
        /// Stays false when the payload is shorter than 8 bytes or holds no start code.
        /// </summary>
        public bool HasGOP
        {
            get { return m_tp != null; }
        }

        public bool Closed_gop
        {
            get { return closed_gop; }
            set { closed_gop = value; }
        }

        public bool Broken_link
        {
            get { return broken_link; }
            set { broken_link = value; }
        }

        public Timestamp Timecode
        {
            get { return timecode; }
            set { timecode = value; }
        }

        #endregion

        #region Private Fields

        private TransportPacket m_tp;
        private int m_tpOffset;
        private bool closed_gop;
        private bool broken_link;
        private bool pictureCoding;
        private Timestamp timecode = new Timestamp();

        #endregion

        #region Public Methods

        public MPEGVideoGOP(TransportPacket tp)
        {
            if (tp.HasTimecodeOrg)
            {
                // The mask keeps the low 31 bits of the original timecode, so the int cast never
                // produces a negative delta.
                timecode.FrameCountDelta = (int) (tp.TimecodeOrg & Int32.MaxValue);
            }

            byte[] data = tp.Data;

            int offset = tp.PayloadOffset;
            int payloadLength = tp.PayloadLength;

            if (payloadLength < 8)
                return;

            bool paket_beginn = false;
            bool frame_beginn = false;
            int startcode = 0;

            for (int i = 0; i < payloadLength; i++)
            {
                uint Data = ParsingMpeg2.read_next_word(data, offset + i);

                if (paket_beginn)
                {
                    paket_beginn = false;

                    if (Data > 0)
                    {
                        // On the byte right after a start code, a nonzero word read there is used
                        // as a skip count. i advances by Data in total: Data - 1 here plus the
                        // loop increment.
                        i += (int) Data - 1;
                        continue;
                    }
                }

                if (ParsingMpeg2.isStartCode(Data))
                {
                    if (frame_beginn)
                        break;

                    m_tp = tp;
                    m_tpOffset = i;

                    startcode = (int) Data;
                    frame_beginn = true;
                    paket_beginn = true;

                    continue;
                }

                if (!frame_beginn) continue;

                if (startcode == 0x00000100)
                {
                    // Each byte after a picture start code overwrites the flag, so the last byte
                    // before the scan stops decides it. The flag is set when bits 3 and 4, read as
                    // a two-bit number, are 2 or 3.
                    pictureCoding = ((data[offset + i] >> 3) & 0x03) > 1;
                    continue;
                }
            }
        }

        public void ChangedTp()
        {
        }

        #endregion
    }
}
