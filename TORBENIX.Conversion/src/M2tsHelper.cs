/*
 * Holds named clock-rate, clock-limit, offset and count constants only, with no instance state or
 * methods.
 */
namespace TORBENIX.Conversion
{
	public class M2tsHelper
	{
		public const long _m2tsClockRate = 24576000;
		public const long _tsClockRate = 27000000;
		public const int _offsetMax = 3072;
		public const long _tsClockMax = 2576980377600;
		public const long _m2tsClockMax = 24576000;
		public const int _countMax = 8000;
	}
}
