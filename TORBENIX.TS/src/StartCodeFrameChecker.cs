using TORBENIX.Basics;

namespace TORBENIX.TS
{
    /// <summary>
    /// What the MPEG-2 and H.264 frame checkers share: the PTS of the PES header, the frame type
    /// and count, and the walk over the start codes of a packet, each of which the subclass reads.
    /// </summary>
    public abstract class StartCodeFrameChecker : IFrameChecker
    {
        protected FrameType _frame;
        protected int _frameCount;

        /// <summary>Set by ReadStartCode when a sequence header (SPS) starts in the packet.</summary>
        protected bool _fullHeader;

        private Timestamp _ptsFound;

        public Timestamp PTS { get; private set; }

        public void CheckTransportPacket(byte[] packet)
        {
            Check(new TransportPacket(packet, -1));
        }

        public FrameType Frame()
        {
            return _frame;
        }

        public int GetFrameCount()
        {
            return _frameCount;
        }

        public bool CheckFullHeader(TransportPacket tp)
        {
            return Check(tp) && _fullHeader && Found();
        }

        public bool CheckKeyFrame(TransportPacket tp)
        {
            return Check(tp) && IsKeyFrame() && Found();
        }

        public Timestamp PtsFound()
        {
            return _ptsFound;
        }

        /// <returns>true if the frame read last is a key frame</returns>
        protected abstract bool IsKeyFrame();

        /// <summary>Reads the start code whose type byte is data[i].</summary>
        protected abstract void ReadStartCode(byte[] data, int i);

        /// <returns>true if a PES header with a PTS starts in the packet</returns>
        private bool Check(TransportPacket tp)
        {
            _fullHeader = false;
            var hasPts = tp.PesHeader != null && tp.PesHeader.PTS != null;
            if (hasPts) PTS = tp.PesHeader.PTS;
            foreach (var i in tp.StartCodes())
                ReadStartCode(tp.Data, i);
            return hasPts;
        }

        private bool Found()
        {
            _ptsFound = PTS;
            return true;
        }
    }
}
