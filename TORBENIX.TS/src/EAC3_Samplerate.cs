/*
 * Int16 samplerate codes for EAC3: three rates, fscod2 at 3 and nothing at 4.
 */
using System;
using TORBENIX.Basics;

namespace TORBENIX.TS
{
    public struct EAC3_Samplerate
    {
        public const Int16 _48kHz = 0;
        public const Int16 _44_1kHz = 1;
        public const Int16 _32_kHz = 2;
        public const Int16 fscod2 = 3;
        public const Int16 nothing = 4;
    }
}
