using System;
using System.Collections.Generic;
using TORBENIX.Basics;

namespace TORBENIX.TS
{
    public struct PMT
    {
        public Int64 PID;
        public Int64 Program_Number;
    }

    public struct PMT_Stream
    {
        public Int32 stream_type;
        public Int32 elementary_PID;
        /// <summary>
        /// In the PMT this is a twelve-bit length, so valid values are 0..4095.
        /// </summary>
        public Int32 ES_info_length;
        public LanguageDescriptor descriptor;
        public Int32 DvbSub_composition_page_id;
        public TeletextDescriptor teletext_descriptor;
    }

    public class TeletextDescriptor : TORBENIX.TS.Descriptor
    {
        /// <summary>
        /// DVB teletext descriptor tag; a descriptor with another tag must not be read as teletext.
        /// </summary>
        public const Int32 Tag = 0x56;
        /// <summary>
        /// Keyed by page, so a duplicate page keeps only one language code.
        /// </summary>
        public Dictionary<Int32, String> SubtitlePagesLangeCodes;
    }
}
