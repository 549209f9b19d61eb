/*
 * Declares int-backed enums that name elementary stream kinds for recording and for playback, plus
 * a code for where filler packets fall.
 */
using System.Drawing.Imaging;

using System.Xml.Serialization;

namespace App.Playback
{
    #region STREAMTYPE
    /// <summary>
    /// Only some StreamType values appear here, with the same numbers, except 21: it is PMT here
    /// but OTHER in StreamType, so casting 21 between the enums changes its name.
    /// </summary>
    internal enum RecordStreamType : int
    {
        PLAYREC_STREAMTYPE_INVALID = 0,

        PLAYREC_STREAMTYPE_MP2V = 2,

        PLAYREC_STREAMTYPE_MP2A = 5,

        PLAYREC_STREAMTYPE_TTXT = 7,

        PLAYREC_STREAMTYPE_SUBT = 8,

        PLAYREC_STREAMTYPE_PCR = 9,

        PLAYREC_STREAMTYPE_AC3 = 10,

        PLAYREC_STREAMTYPE_H264 = 11,

        PLAYREC_STREAMTYPE_PMT = 21,
    }
    /// <summary>
    /// The values run from 0 to 21 without gaps, and 0 marks an invalid stream.
    /// </summary>
    internal enum StreamType : int
    {
        PLAYREC_STREAMTYPE_INVALID = 0,
        PLAYREC_STREAMTYPE_MP1V = 1,
        PLAYREC_STREAMTYPE_MP2V = 2,
        PLAYREC_STREAMTYPE_MP4V = 3,
        PLAYREC_STREAMTYPE_MP1A = 4,
        PLAYREC_STREAMTYPE_MP2A = 5,
        PLAYREC_STREAMTYPE_MP4A = 6,
        PLAYREC_STREAMTYPE_TTXT = 7,
        PLAYREC_STREAMTYPE_SUBT = 8,
        PLAYREC_STREAMTYPE_PCR = 9,
        PLAYREC_STREAMTYPE_AC3 = 10,
        PLAYREC_STREAMTYPE_H264 = 11,

        PLAYREC_STREAMTYPE_MPEG4P2 = 12,
        PLAYREC_STREAMTYPE_VC1 = 13,
        PLAYREC_STREAMTYPE_AAC = 14,
        PLAYREC_STREAMTYPE_HEAAC = 15,
        PLAYREC_STREAMTYPE_WMA = 16,
        PLAYREC_STREAMTYPE_DDPLUS = 17,
        PLAYREC_STREAMTYPE_DTS = 18,
        PLAYREC_STREAMTYPE_MMV = 19,
        PLAYREC_STREAMTYPE_MMA = 20,

        PLAYREC_STREAMTYPE_OTHER = 21,
    }
    #endregion

    internal enum FillerKind : int
    {
        NoFiller = 0, // filler なし
        OnePacketFiller = 1, // filler 一個
        FillerStart = 2, // filler 開始点
        /// <summary>
        /// The values run from 2 to 4 in the order start, full, end.
        /// </summary>
        FullFiller = 3,
        FillerEnd = 4, // filler 終了点
    }
}
