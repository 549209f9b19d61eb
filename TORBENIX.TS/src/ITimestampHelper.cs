/*
 * Interface that corrects PTS and PCR timestamps by file position and finds the wraparound
 * positions after and before a position.
 */
namespace TORBENIX.TS
{
    using System;
    using TORBENIX.Basics;
    using System.Runtime.CompilerServices;


    public interface ITimestampHelper
    {
        Timestamp GetCorrectedPts(Timestamp timestamp, Int64 postion);
        Timestamp GetCorrectedPcr(Timestamp timestamp, Int64 postion);
        Int64 GetNextWraparoundPos(Int64 currentPosition);
        Int64 GetPrevWraparoundPos(Int64 currentPosition);
    }
}
