/*
 * Detects HEVC parameter sets and key frames in transport packets by reading the NAL type at each
 * start code in the packet data. It also records the PTS of the PES header it examined.
 */
namespace TORBENIX.TS
{
	public class H265FrameChecker : IFrameChecker
	{
		private FrameType _currentFrameType = FrameType.NoFrame;

		private int _frameCount;
		private int _nrOfOffsets;

		public void CheckTransportPacket(byte[] array)
		{
			CheckTransportPacket(array, 0, -1);
		}

		public void CheckTransportPacket(byte[] array, int offset = 0, int len = int.MinValue)
		{
			CheckH265(array, offset, len);
		}

		public FrameType Frame()
		{
			return _currentFrameType;
		}

		public int GetFrameCount()
		{
			return _frameCount;
		}

		public int SeqHeaderOffset()
		{
			return _nrOfOffsets;
		}

		public TORBENIX.Basics.Timestamp PTS { get; private set; }

		private TORBENIX.Basics.Timestamp _ptsFound;

		/// <summary>A VPS or SPS (NAL types 32, 33) is a full header.</summary>
		public bool CheckFullHeader(TransportPacket tp)
		{
			return FindNal(tp, 32, 33);
		}

		/// <summary>An IRAP picture (NAL types 16..21) is a key frame.</summary>
		public bool CheckKeyFrame(TransportPacket tp)
		{
			return FindNal(tp, 16, 21);
		}

		public TORBENIX.Basics.Timestamp PtsFound()
		{
			return _ptsFound;
		}

		/// <summary>
		/// Only packets with a PES header carrying a PTS can match. The type is bits 1 to 6 of the
		/// NAL header byte, so 0x40 gives 32 and 0x26 gives 19. PTS updates on every such call, but
		/// _ptsFound only on a match.
		/// </summary>
		private bool FindNal(TransportPacket tp, int first, int last)
		{
			if (tp.PesHeader == null || tp.PesHeader.PTS == null) return false;
			PTS = tp.PesHeader.PTS;
			foreach (var i in tp.StartCodes())
			{
				var nalType = (tp.Data[i] >> 1) & 0x3F;
				if (nalType < first || nalType > last) continue;
				_ptsFound = PTS;
				return true;
			}
			return false;
		}

		private void CheckH265(byte[] data, int offset = 0, int len = int.MinValue)
		{
		}
	}
}
