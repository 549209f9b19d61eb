/*
 * Int16 LF_Mode codes 0 and 1, with -1 as unkown.
 */
using System;
using TORBENIX.Basics;

namespace TORBENIX.TS
{
    public struct LF_Mode
    {
        public const Int16 unkown = -1;
        public const Int16 _0 = 0;
        public const Int16 _1 = 1;
    }
}
