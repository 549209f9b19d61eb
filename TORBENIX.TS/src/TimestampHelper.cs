using System.Collections.Generic;
using TORBENIX.Basics;

namespace TORBENIX.TS
{
    /// <summary>
    /// Corrects PTS and PCR values for the 33-bit wraparounds a reader has met: each wraparound
    /// before a position adds one full clock period (2^33 / 90 kHz) to the values found there.
    /// </summary>
    public class TimestampHelper : ITimestampHelper
    {
        /// <summary>Clock period of PTS and PCR in seconds (2^33 / 90000).</summary>
        public const double WrapSeconds = 8589934592.0 / 90000.0;

        private readonly List<long> _wraparounds = new List<long>();

        public static Timestamp FromPts(long pts90kHz)
        {
            return new Timestamp(pts90kHz / 90000.0);
        }

        public static Timestamp FromPcr(long pcr27MHz)
        {
            return new Timestamp(pcr27MHz / 27000000.0);
        }

        /// <summary>Records that the clock wrapped at this file position.</summary>
        public void AddWraparound(long position)
        {
            if (_wraparounds.Contains(position)) return;
            _wraparounds.Add(position);
            _wraparounds.Sort();
        }

        public Timestamp GetCorrectedPts(Timestamp timestamp, long postion)
        {
            return Correct(timestamp, postion);
        }

        public Timestamp GetCorrectedPcr(Timestamp timestamp, long postion)
        {
            return Correct(timestamp, postion);
        }

        public long GetNextWraparoundPos(long currentPosition)
        {
            foreach (var position in _wraparounds)
                if (position > currentPosition) return position;
            return -1;
        }

        public long GetPrevWraparoundPos(long currentPosition)
        {
            var result = -1L;
            foreach (var position in _wraparounds)
                if (position < currentPosition) result = position;
            return result;
        }

        private Timestamp Correct(Timestamp timestamp, long position)
        {
            if (timestamp == null) return null;
            var count = _wraparounds.FindAll(p => p <= position).Count;
            return count == 0 ? timestamp : timestamp + new Timestamp(count * WrapSeconds);
        }
    }
}
