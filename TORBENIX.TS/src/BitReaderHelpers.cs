/*
 * Small read helpers over BitStreamer.
 */
namespace TORBENIX.TS
{
	internal class BitReaderHelpers
	{
		public static long ReadUInt32(BitStreamer streamer)
		{
			return streamer.ReadBits(32);
		}

		public static long ReadTenBitValue(BitStreamer streamer)
		{
			// Reads nine bits, where the first bit b gives the high part 2 + b. The result is (2 +
			// b) * 256 plus the next eight bits, for example bit 1 then 0x05 gives 773.
			var num = streamer.ReadBits(1);
			int num2;
			for (num = ~num + 2; num > 0; num <<= 1)
			{
				num2 = (int) (num & 2);
				if (num2 != 0)
				{
					break;
				}
			}
			num = num >> 1 & 3;
			return (long)((ulong) 3 & (ulong)~num) * 256L + streamer.ReadBits(8);
		}

		public static bool ReadFlag(BitStreamer streamer)
		{
			return streamer.ReadFlag();
		}
	}
}
