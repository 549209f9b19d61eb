using System.Collections.Generic;
using TORBENIX.Basics;

namespace TORBENIX.TS {
	/// <summary>
	/// Helper to stream any time-warped transport packets
	/// </summary>
	public class TsVirtualStreamer
	{
		/// <summary>
		/// A struct kept in a List: the indexer returns a copy, so a changed element must be
		/// written back to the list.
		/// </summary>
		private struct TsSize
		{
			public long start;
			public long end;
			public TransportPacket tp;
		}

        private int maxTsPackets;
		private BinaryList writeBuffer;
        private bool isStream;
		private List<TsSize> packetLocations;
	}
}
