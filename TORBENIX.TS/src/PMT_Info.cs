/*
 * Parses one elementary stream entry of a PMT section: the PMT_Stream constructor reads the stream
 * type, 13-bit PID and 12-bit ES info length at an offset, then walks the descriptor loop, keeping
 * every descriptor and taking out the language, the DVB subtitle composition page and the teletext
 * subtitle pages.
 */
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
        public Int32 ES_info_length;
        public LanguageDescriptor descriptor;
        public Int32 DvbSub_composition_page_id;
        public TeletextDescriptor teletext_descriptor;
        /// <summary>All descriptors of the stream, in PMT order.</summary>
        public List<Descriptor> descriptors;

        /// <summary>Reads one stream entry of a PMT section and its descriptors.</summary>
        public PMT_Stream(byte[] tp, int offset)
        {
            stream_type = tp[offset];
            // The PID is the low five bits of one byte and all of the next, e.g. 0xE1, 0x00 gives
            // 256.
            elementary_PID = ((tp[offset + 1] & 0x1F) << 8) | tp[offset + 2];
            ES_info_length = ((tp[offset + 3] & 0x0F) << 8) | tp[offset + 4];
            // A struct constructor has to assign every field, so the descriptor-derived ones start
            // empty.
            descriptor = null;
            DvbSub_composition_page_id = 0;
            teletext_descriptor = null;
            descriptors = new List<Descriptor>();

            // The end is clamped to the array, so a length running past the buffer ends the loop
            // early.
            var end = Math.Min(offset + 5 + ES_info_length, tp.Length);
            // Each descriptor is tag, length and body; the loop stops when a header or body would
            // cross the end, e.g. length 3 moves d on by 5.
            for (var d = offset + 5; d + 2 <= end && d + 2 + tp[d + 1] <= end; d += 2 + tp[d + 1])
            {
                descriptors.Add(new Descriptor(tp, d));
                switch (tp[d])
                {
                    case 0x0A: // ISO 639 language
                        descriptor = new LanguageDescriptor(tp, d);
                        break;
                    case 0x59: // subtitling: language, type, composition page, ancillary page
                        descriptor = new LanguageDescriptor(tp, d);
                        // Only a body of eight bytes or more is read for the composition page at
                        // d+6 and d+7; otherwise it stays 0.
                        if (tp[d + 1] >= 8)
                            DvbSub_composition_page_id = (tp[d + 6] << 8) | tp[d + 7];
                        break;
                    case TeletextDescriptor.Tag: // language, type/magazine, page per entry
                        // A language from an earlier 0x0A or 0x59 descriptor is kept; teletext
                        // sets one only if none exists and a whole entry is present.
                        if (descriptor == null && tp[d + 1] >= 5)
                            descriptor = new LanguageDescriptor(tp, d);
                        // Each teletext descriptor replaces the one before, so only the last one's
                        // pages remain.
                        teletext_descriptor = new TeletextDescriptor
                                              {
                                                  Length = tp[d + 1],
                                                  SubtitlePagesLangeCodes = new Dictionary<Int32, String>()
                                              };
                        // Entries are five bytes: three language letters, a type/magazine byte and
                        // a page byte; a partial last entry is skipped.
                        for (var e = d + 2; e + 5 <= d + 2 + tp[d + 1]; e += 5)
                        {
                            // The type is the top five bits of the fourth byte.
                            var type = tp[e + 3] >> 3;
                            if (type != 2 && type != 5) continue; // subtitle pages only
                            // Magazine bits 0 stand for 8, so magazine bits 0 with page byte 0x88
                            // give page 888.
                            var magazine = (tp[e + 3] & 0x07) == 0 ? 8 : tp[e + 3] & 0x07;
                            var page = magazine * 100 + (tp[e + 4] >> 4) * 10 + (tp[e + 4] & 0x0F);
                            // A later entry for the same page number overwrites the earlier
                            // language.
                            teletext_descriptor.SubtitlePagesLangeCodes[page] = System.Text.Encoding.ASCII.GetString(tp, e, 3);
                        }
                        break;
                }
            }
        }
    }

    public class TeletextDescriptor : TORBENIX.TS.Descriptor
    {
        public const Int32 Tag = 0x56;
        public Dictionary<Int32, String> SubtitlePagesLangeCodes;
    }
}
