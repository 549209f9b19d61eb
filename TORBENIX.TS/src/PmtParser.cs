/*
 * Decodes a program map table section starting at offset: header fields, program-level
 * descriptors, and one PMT_Stream per elementary stream keyed by its PID. A section that is not
 * table id 0x02 with the syntax indicator set returns early, leaving Streams empty.
 */
using System.Collections.Generic;
using TORBENIX.Basics;

namespace TORBENIX.TS
{
    public class PmtParser
    {
        #region Public Methods

        public PmtParser(byte[] tp, int offset)
        {
            PMT_Streams = new Dictionary<long, PMT_Stream>();

            Table_id = tp[0 + offset];

            section_syntax_indicator = (tp[1 + offset] & 0x80) >> 7;

            // The 12-bit length counts only the bytes after byte 2, so adding 3 covers the whole
            // section. A low nibble of 0 and a next byte of 0x17 give 23 + 3 = 26.
            Section_length = ((tp[1 + offset] & 0x0F) << 8) + tp[2 + offset] + 3;

            if ((section_syntax_indicator != 1) || (Table_id != 0x02))
                return;

            Program_number = (tp[offset + 3] << 8) + tp[offset + 4];
            PCR_Pid = ((tp[offset + 8] & 0x1F) << 8) + tp[offset + 9];
            Program_info_length = ((tp[offset + 10] & 0x0f) << 8) + tp[offset + 11];

            // Each pass replaces Program_info, so only the last program descriptor is kept. Each
            // step moves past a 2-byte tag and length plus the descriptor body.
            for (Program_info_offset = 12; Program_info_offset < Program_info_length + 12;
                 Program_info_offset = Program_info_offset + 2 + Descriptor_length)
            {
                Program_info = new Descriptor(tp, offset + Program_info_offset);

                Descriptor_length = tp[offset + Program_info_offset + 1];
            }

            // evaluiert jetzt die Programmaudio- und Videostreams
            for (int i = 12 + Program_info_length;
                 i < Section_length - 4;
                 i = i + 5 + Stream_descriptor_length)
            {
                // Entries stop before the 4-byte CRC at the section end, and each entry is 5 bytes
                // plus its ES_info_length. With length 26 and no program info, entries begin at 12
                // and 17 and the loop ends at 22. A repeated elementary PID makes Dictionary.Add
                // throw ArgumentException.
                var pmt_stream = new PMT_Stream(tp, offset + i);

                PMT_Streams.Add(pmt_stream.elementary_PID, pmt_stream);

                Stream_descriptor_length = pmt_stream.ES_info_length;
            }
        }

        #endregion

        #region Private Fields

        private int Table_id;

        private int section_syntax_indicator;

        private int Program_info_length;

        private int Program_info_offset;

        private int Descriptor_length;

        private int Stream_descriptor_length;

        private Dictionary<long, PMT_Stream> PMT_Streams;

        #endregion

        /// <summary>Section Length</summary>
        #region Public Fields

        public int Section_length { get; private set; }

        /// <summary>Program Number</summary>
        public int Program_number { get; private set; }

        public long PCR_Pid { get; private set; }

        public Descriptor Program_info { get; private set; }

        public Dictionary<long, PMT_Stream> Streams
        {
            get { return PMT_Streams; }
        }

        #endregion
    }
}
