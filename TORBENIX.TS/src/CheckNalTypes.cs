/*
 * Lists five NAL check choices, numbered from zero in order.
 */
namespace TORBENIX.TS
{
    // ReSharper disable InconsistentNaming
    public enum CheckNalTypes
    {
        AllNal,
        OnlyNal5,
        OnlyNal7,
        OnlyNal9,
        CheckSimple,
    }
}
