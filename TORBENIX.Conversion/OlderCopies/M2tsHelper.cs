using TORBENIX.Basics;
using TORBENIX.Basics.Data;
using TORBENIX.Projects;
using TORBENIX.TS;
using Tools=TORBENIX.TS.Tools;

namespace TORBENIX.Conversion
{
	/// <summary>
	/// Import helper functions for .m2ts files (MJPEG stream)
	/// </summary>
	public class M2tsHelper
	{
		public const long _m2tsClockRate = 24576000L;	// 24.576 MHz

		/// <summary>
		/// 90 kHz times 300. One second is 27,000,000 ticks here against 24,576,000 on the m2ts
		/// clock, a ratio of 1.0986328125.
		/// </summary>
		public const long _tsClockRate = 90000L * 300L; // 27 MHz
		public const int _offsetMax = 3072;

		/// <summary>
		/// 33-bit PCR base times 300 gives 2,576,980,377,600 ticks, which needs long because it is
		/// far beyond int range.
		/// </summary>
		public const long _tsClockMax = 8589934592L * 300;	// 2^33 * 300
		/// <summary>
		/// Equal to _m2tsClockRate, so this limit spans exactly one second of m2ts ticks.
		/// </summary>
		public const long _m2tsClockMax = 24576000L;
		public const int _countMax = 8000;
		private int _count;
	}
}
