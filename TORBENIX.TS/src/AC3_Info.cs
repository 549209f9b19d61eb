/*
 * Int16 constants grouped in structs rather than enums: AC3 channel modes numbered 0 to 7 with -1
 * as unkown, and four samplerate codes of which 3 is reserved.
 */
using System;
using TORBENIX.Basics;

namespace TORBENIX.TS
{
    public struct AC3_Mode
    {
        public const Int16 unkown = -1;
        public const Int16 _1_1 = 0;
        public const Int16 _1_0 = 1;
        public const Int16 _2_0 = 2;
        public const Int16 _3_0 = 3;
        public const Int16 _2_1 = 4;
        public const Int16 _3_1 = 5;
        public const Int16 _2_2 = 6;
        public const Int16 _3_2 = 7;
    }
    public struct AC3_Samplerate
    {
        public const Int16 _48kHz = 0;
        public const Int16 _44_1kHz = 1;
        public const Int16 _32_kHz = 2;
        public const Int16 reserved = 3;
    }
}
