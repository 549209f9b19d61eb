/*
 * Growable byte buffer over a List<byte>, in a large mode (10 MiB starting capacity) or a small
 * one (5 KiB). AddTpPayload appends a packet payload and also runs the CRC over it, while
 * AddPayload appends raw bytes. ToArray copies the bytes out, and ClearArrayForOutput copies them
 * and then starts an empty list of the mode's capacity. Reads past the end return 0 instead of
 * throwing. After Dispose the list is null, so every later call fails.
 */
using System;
using System.Collections.Generic;

namespace TORBENIX.TS
{
	public class BinaryList
	{
		public const int StartSize = 10485760;

		public const int StarSizeSmall = 5120;

		public const int StartSizeTiny = 368;

		public const int DefaultAddTpCount = 10;

		private List<byte> _list;

		private int _capacity;

		private bool _isLarge;

		private int _flushCount;

		private byte[] _crc;

		/// <summary>
		/// Copies the first packet and the packets after it into one fixed array. It stops early at
		/// a packet ending beyond the PES end. Unless ignoreFollowingPes is set, it also stops at a
		/// later payload-unit start on a nonzero PID. A third stop is a failed program-packet
		/// search. The stopping packet is copied before the check, and bytes never copied stay
		/// zero.
		/// </summary>
		public static byte[] CreateFastListFromReader(TransportPacket firstTp, TSreader reader, int addTps,
		                                              bool ignoreFollowingPes)
		{
			long num = 281474976;

			const int num2 = 281474976;

			long num3 = 0L;

			// addTps is clamped to at most 10, and the loop then copies at most addTps + 3
			// packets. For example, addTps 3 gives 4 * 188 + 384 = 1136 bytes, and 1136 / 188 = 6
			// packets, leaving 8 trailing bytes.
			var num4 = ((addTps == 0
			             	? 0
			             	: (addTps < 10
			             	   	? addTps
			             	   	: 10)) + 1) * 188 + 384;

			var array = new byte[num4];

			var num5 = ignoreFollowingPes ? 62L : 63L;

			var num6 = firstTp.GetEndPositionOfPes() / 188L;

			// num7 is the PES end index rounded down to a multiple of 64. Indices below num6 -
			// num7 (num6 modulo 64) are read from the reader. Later ones use the first packet's
			// FakeBlock with position -1.
			var num7 = num6 >> 6 << 6;
			while (num3 < num4 / 188L)
			{
				byte[] array2;
				long num8;
				if (num3 == 0L)
				{
					array2 = firstTp.Block;
					num8 = firstTp.Tpindex;
				}
				else if (num3 < num6 - num7)
				{
					var num9 = reader.DataBlockPosition * reader.DataBlockSize;
					if (reader.Position >= num9)
					{
						reader.DataBlockPosition = (int) (num9 / reader.DataBlockSize);
					}

					var num10 = reader.FilePosition - num;
					if (num10 > 0L)
					{
						reader.Position -= num10 * 2L;
						reader.ReadFile();
						reader.Position += num10;
					}

					array2 = reader.ReadTp();
					num8 = reader.GetTpPosition();
				}
				else
				{
					array2 = firstTp.FakeBlock;
					num8 = -1L;
				}
				Buffer.BlockCopy(array2, 0, array, (int) num3 * 188, 188);

				// The 13-bit PID comes from bytes 1 and 2, and bit 0x40 of byte 1 is the payload
				// unit start flag.
				var num11 = (array2[1] & 31) << 8;

				var num12 = array2[2] & 255;

				var num13 = num11 | num12;
				if (num3 != 0L && !ignoreFollowingPes && (array2[1] & 64) != 0)
				{
					if (num13 != 0)
					{
						break;
					}
				}

				var transportPacket = new TransportPacket(array2, num8);
				if (transportPacket.GetEndPositionOfPes() / 188L > num6)
				{
					break;
				}

				// Mask 63 fires on every 64th index, and mask 62 also fires on the index after it.
				// For example, 64 and 65 fire but 66 does not.
				if (num3 > 20L && (num3 & num5) == 0L)
				{
					if (num8 == -1L)
					{
						long num14;
						for (num14 = num7 - num3; num14 > 0L; num14 -= 64L)
						{
							if (reader.SeekProgramPacket((num14 + num3 + firstTp.Tpindex) * 188L,
							                             firstTp.Service, firstTp.TrackType, num2))
							{
								break;
							}
						}
						if (num14 <= 0L)
						{
							break;
						}
					}
					else
					{
						reader.PeekProgramPacket(firstTp.Service, firstTp.TrackType, num2);
						num = 786432L;
					}
				}
				num3 += 1L;
			}
			return array;
		}

		public BinaryList()
		{
			_capacity = StartSize;
			_isLarge = true;
			_flushCount = -1;
			_list = new List<byte>(_capacity);
		}

		public BinaryList(int smallList)
		{
			if (smallList != -1)
			{
				throw new ApplicationException("Parameter for small list must be -1!");
			}
			_capacity = StarSizeSmall;
			_isLarge = false;
			_flushCount = -1;
			_list = new List<byte>(_capacity);
		}

		public void AddTpPayload(TransportPacket tp)
		{
			CrcEpg.CalculateNextChunk(ref _crc, tp.BlockWithoutHeader, 0L, 184L, _crc);
			_list.AddRange(tp.BlockWithoutHeader);
		}

		public void AddPayload(byte[] payload)
		{
			_list.AddRange(payload);
		}

		public byte[] ClearArrayForOutput()
		{
			var result = ToArray();
			Clear();
			return result;
		}

		/// <summary>
		/// Each RemoveAt(0) shifts all remaining bytes, and asking for more than Length throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void RemoveFirstNewBytes(int numberOfBytes)
		{
			for (var i = 0; i < numberOfBytes; i++)
			{
				_list.RemoveAt(0);
			}
		}

		public void Clear()
		{
			_list.Clear();
			_list = null;
			_list = (!_isLarge ? new List<byte>(StarSizeSmall) : new List<byte>(StartSize));
		}

		public void Dispose()
		{
			_list.Clear();
			_list = null;
		}

		public byte[] ClearArrayForOutputComplete()
		{
			return ClearArrayForOutput();
		}

		public byte[] ToArray()
		{
			return _list.ToArray();
		}

		public byte this[long index]
		{
			get
			{
				byte result;
				if (index >= this._list.Count)
				{
					result = 0;
				}
				else
				{
					result = this._list[(int)index];
				}
				return result;
			}
			set
			{
				_list[(int) index] = value;
			}
		}

		public byte this[int index]
		{
			get
			{
				if (index >= _list.Count)
				{
					return 0;
				}
				return _list[index];
			}
			set
			{
				_list[index] = value;
			}
		}

		public long Length
		{
			get { return _list.Count; }
		}

		public static BinaryList ReadFileInBinaryList(string filename)
		{
			var list = new BinaryList();

			var array = FileExtensions.ReadAllBytes(filename);

			list.AddPayload(array);
			return list;
		}
	}
}
