/*
 * Three enums name AAC layer, id and profile values counted from zero, and each adds a _None
 * member at 99.
 */
using TORBENIX.Basics;

// ReSharpe disable InconsistentNaming
#pragma warning disable 0169

namespace TORBENIX.TS
{
    public enum AACLayers { AAC = 0, _None1, _None2, _None3, _None = 99 }
    public enum AACIds { MPEG4 = 0, MPEG2, _None = 99 }
    public enum AACProfiles : long { MAIN = 0, LC, SSR, LTP, _None = 99 }
}
