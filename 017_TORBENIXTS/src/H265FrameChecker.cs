namespace TORBENIX.TS
{
	public class H265FrameChecker : IFrameChecker
	{
		private FrameType _currentFrameType = FrameType.Unset;

		private int _frameCount;
		private int _nrOfOffsets;

		public void CheckTransportPacket(byte[] array)
		{
			CheckTransportPacket(array, 0, -1);
		}

		/// <summary>
		/// The one-argument overload passes -1 as length, while callers using defaults pass
		/// int.MinValue; both reach CheckH265 unchanged.
		/// </summary>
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

		/// <summary>
		/// Returns _nrOfOffsets, which nothing here ever sets, so it stays 0.
		/// </summary>
		public int SeqHeaderOffset()
		{
			return _nrOfOffsets;
		}

		private void CheckH265(byte[] data, int offset = 0, int len = int.MinValue)
		{
		}
	}
}
