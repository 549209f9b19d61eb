/*
 * Int32 codes for the two-bit PTS_DTS_flags: none, forbidden, PTS only, or PTS and DTS.
 */
using System;

namespace TORBENIX.TS
{
    // ReSharper disable InconsistentNaming
    public struct PTS_DTS_flag
    {
        public const Int32 no_PTS_or_DTS = 0x0;
        public const Int32 PTS_DTS_flag_forbidden = 0x1;
        public const Int32 PTS = 0x2;
        public const Int32 PTS_and_DTS = 0x3;
    }
}
