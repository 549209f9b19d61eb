/*
 * Gathers the payload bytes of the transport packets that make up one PES packet and checks the
 * total against the size from its header. The constructor records the start position, size and
 * start timestamp, then adds the first packet. Each AddTp appends payload and moves the running
 * position. Valid and CheckPes hold when the position has reached start plus size exactly, and
 * Diff tells how many bytes remain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TORBENIX.Basics;
using TORBENIX.TS;

namespace TORBENIX.Conversion
{
	public class PesErrorCheck
	{
		#region Properties
		public long ReaderStartPos { [MethodImpl(MethodImplOptions.NoInlining)] get; }
		public Timestamp TimestampStart { [MethodImpl(MethodImplOptions.NoInlining)]  get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
		#endregion

		#region Declarations
		#pragma warning disable 0169, 0414, 1591
		private long _size;
		private Timestamp _timestampEnd;
		private long _pesSize;
		private long _pesPos;
		private List<byte> _bufferStream = new List<byte>();
		private long _bufferStreamPos;
		#pragma warning restore 0169, 0414, 1591
		#endregion

		#region Constructor
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PesErrorCheck(long readerPos, TransportPacket tpPes)
		{
			ReaderStartPos = readerPos;
			_bufferStreamPos = readerPos;
			_size = tpPes.PesHeader.GetPacketSize();
			TimestampStart = tpPes.Timestamp;

			AddTp(tpPes);
		}
		#endregion

		#region CheckPes
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CheckPes()
		{
			return (_bufferStreamPos == ReaderStartPos + _size);
		}
		#endregion

		#region Diff
		/// <summary>
		/// Positive while bytes are missing and negative after overshoot. For example, start 5000
		/// and size 1000 with 1,104 payload bytes gathered give 5000 + 1000 - 6104 = -104.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Diff()
		{
			return (int)(ReaderStartPos + _size - _bufferStreamPos);
		}
		#endregion

		#region Valid
		public bool Valid { [MethodImpl(MethodImplOptions.NoInlining)]  get => (ReaderStartPos + _size == _bufferStreamPos); }
		#endregion

		#region AddTp
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddTp(TransportPacket tp)
		{
			// Only the payload of a packet belongs to the PES.
			_bufferStream.AddRange(tp.Data.Skip(tp.PayloadOffset).Take(tp.PayloadLength));
			_bufferStreamPos += tp.PayloadLength;
			_timestampEnd = tp.Timestamp;
		}
		#endregion
	}
}
