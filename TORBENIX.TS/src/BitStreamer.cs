/*
 * Reads and writes single bits, taking the most significant bit of each byte first. From a byte
 * array or a bit count, it keeps one entry per bit (0 or 1) in _currentFragment. From a
 * BinaryList, it keeps a copy of the bytes and picks each bit by shifting. Position counts bits in
 * both modes, and each read or write advances it by one. ReadBits and ReadFlag build on ReadBit,
 * and WirteBits builds on WriteBit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace TORBENIX.TS
{
	public class BitStreamer
	{
		private byte[] _currentFragment;
		private long _numberOfBits;
		private long _positionInBits;
		private int _bitCounter = 8;
		private bool _isBinaryListStreamer;
		private BinaryList _binList;

		public BitStreamer(byte[] array)
		{
			_isBinaryListStreamer = false;
			if (array == null)
			{
				throw new ApplicationException("Argument array is null!");
			}
			// Each byte becomes eight entries, for example 0xA0 gives 1,0,1,0,0,0,0,0.
			_currentFragment = new byte[array.Length*8];
			for (var i = 0; i < array.Length; i++)
			{
				var array2 = BitConverter.GetBytes((int) array[i]);
				if (array2.Length != 0)
				{
					_currentFragment[i*8 + 0] = (byte) ((array2[0] & 128) >> 7);
					_currentFragment[i*8 + 1] = (byte) ((array2[0] & 64) >> 6);
					_currentFragment[i*8 + 2] = (byte) ((array2[0] & 32) >> 5);
					_currentFragment[i*8 + 3] = (byte) ((array2[0] & 16) >> 4);
					_currentFragment[i*8 + 4] = (byte) ((array2[0] & 8) >> 3);
					_currentFragment[i*8 + 5] = (byte) ((array2[0] & 4) >> 2);
					_currentFragment[i*8 + 6] = (byte) ((array2[0] & 2) >> 1);
					_currentFragment[i*8 + 7] = (byte) ((array2[0] & 1) >> 0);
				}
			}
			_numberOfBits = array.Length*8;


			_positionInBits = 0L;
		}

		public BitStreamer(int numberOfBytes)
		{
			_isBinaryListStreamer = false;
			if (numberOfBytes <= 0)
			{
				throw new ApplicationException("Argument n must be greater than 0!");
			}
			// Starts with numberOfBytes * 8 zero entries for WriteBit, and a count of zero or less
			// throws.
			_currentFragment = new byte[numberOfBytes*8];
			_numberOfBits = numberOfBytes*8;

			_positionInBits = 0L;
		}

		public BitStreamer(BinaryList pes)
		{
			_isBinaryListStreamer = true;
			if (pes == null)
			{
				throw new ApplicationException("Argument pes is null!");
			}
			// The bytes are copied into a new large list, so later changes to pes do not reach the
			// streamer.
			_binList = new BinaryList();
			_binList.AddPayload(pes.ToArray());
			_numberOfBits = _binList.Length*8;

			_positionInBits = 0L;
		}

		private void LoadBits(byte[] data)
		{
			if (data == null)
			{
				throw new ApplicationException("Argument null reference!");
			}
			_currentFragment = new byte[data.Length*8];
			for (var i = 0; i < data.Length; i++)
			{
				_currentFragment[i*8 + 0] = (byte) ((data[i] & 128) >> 7);
				_currentFragment[i*8 + 1] = (byte) ((data[i] & 64) >> 6);
				_currentFragment[i*8 + 2] = (byte) ((data[i] & 32) >> 5);
				_currentFragment[i*8 + 3] = (byte) ((data[i] & 16) >> 4);
				_currentFragment[i*8 + 4] = (byte) ((data[i] & 8) >> 3);
				_currentFragment[i*8 + 5] = (byte) ((data[i] & 4) >> 2);
				_currentFragment[i*8 + 6] = (byte) ((data[i] & 2) >> 1);
				_currentFragment[i*8 + 7] = (byte) ((data[i] & 1) >> 0);
			}
			_numberOfBits = data.Length*8;

			_positionInBits = 0L;
		}

		public short ReadBit()
		{
			// List mode takes bit 7 - Position % 8 of byte Position / 8. Past the end the list
			// returns 0, so reads there yield zero bits, while array mode throws
			// IndexOutOfRangeException.
			var result = _isBinaryListStreamer
			             	? (_binList[_positionInBits/8] >> (int) (7 - _positionInBits%8)) & 1
			             	: _currentFragment[_positionInBits]!= 0 ? 1 : 0;
			_positionInBits += 1L;
			return (short) result;
		}

		public long ReadBits(int numberOfBits)
		{
			var result = 0L;
			for (var i = 0; i < numberOfBits; i++)
			{
				// Bits accumulate high first, so bits 1,0,1 give 5.
				result = (result << 1) | (long) ReadBit();
			}
			return result;
		}

		public bool ReadFlag()
		{
			var flag = ReadBit() == 1;
			return flag;
		}

		public void WriteBit(short value)
		{
			// Values above 1 throw, and the bit is stored at Position before Position and the bit
			// count grow by one.
			if (value > 1)
			{
				throw new ApplicationException("Only values of 0 and 1 are allowed!");
			}
			if (Length < _bitCounter*(_positionInBits + 1L))
			{
				Debug.WriteLine("Extending list by 1/{0}", new object[] {_bitCounter});

				var array = new byte[Length + Length/_bitCounter];
				for (var i = 0L; i < Length; i += 1L)
				{
					array[i] = _currentFragment[i];
				}

				_currentFragment = array;
			}
			_currentFragment[_positionInBits] = (byte) value;
			_numberOfBits += 1L;
			_positionInBits += 1L;
		}

		public void WirteBits(long value, int numberOfBits)
		{
			// The value is laid out as eight bytes, most significant first on either byte order,
			// then spelled as 64 binary digits. Dropping the first 64 - numberOfBits digits leaves
			// the low bits, written high first, for example 5 with 3 bits writes 1,0,1.
			var result = new byte[8];
			if (BitConverter.IsLittleEndian)
			{
				var array = BitConverter.GetBytes(value);
				Array.Copy(array, 0, result, 8 - array.Length, array.Length);
				Array.Reverse(result);
			}
			else
			{
				var array2 = BitConverter.GetBytes(value);
				Array.Copy(array2, 0, result, 8 - array2.Length, array2.Length);
			}
			var list = new List<byte>(8);
			foreach (var unitCountInBits in result)
			{
				var num = IPHelper.ByteToBinary(unitCountInBits);
				var array3 = num.Select(c => (byte) (c - '0')).ToArray();
				list.AddRange(array3);
			}
			var num2 = 8*8 - numberOfBits;
			list.RemoveRange(0, num2);
			byte[] array4 = list.ToArray();
			for (var j = 0; j < numberOfBits; j++)
			{
				WriteBit(array4[j]);
			}
		}

		public long Length
		{
			// Array mode reports the array's entry count, not _numberOfBits, while list mode
			// reports bytes times eight.
			get { return _isBinaryListStreamer ? _binList.Length*8 : _currentFragment.Length; }
		}

		public byte this[long index]
		{
			get
			{
				var result = _isBinaryListStreamer
				             	? _binList[_positionInBits/8]
				             	: _currentFragment[_positionInBits];
				return result;
			}
			set
			{
				if (_isBinaryListStreamer)
				{
					_binList[_positionInBits/8] = value;
				}
				else
				{
					_currentFragment[_positionInBits] = value;
				}
				_positionInBits += 1L;
			}
		}

		public long Position
		{
			get { return _positionInBits; }
			set { _positionInBits = value; }
		}
	}
}
