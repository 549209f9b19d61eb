using TORBENIX.Basics;

namespace TORBENIX.TS
{
    /// <summary>
    /// Frame checks of an H.264 video stream: an SPS is a full header, an IDR slice (or, unless
    /// only real IDR frames count, an I slice) a key frame.
    /// </summary>
    public class H264FrameChecker : IFrameChecker
    {
        public static readonly H264FrameChecker Simple = new H264FrameChecker(false);

        private readonly bool _useRealIdrFrames;
        private FrameType _frame;
        private int _frameCount;
        private bool _sps;
        private Timestamp _ptsFound;

        public H264FrameChecker(bool useRealIdrFrames)
        {
            _useRealIdrFrames = useRealIdrFrames;
        }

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
            return Check(tp) && _sps && Found();
        }

        public bool CheckKeyFrame(TransportPacket tp)
        {
            return Check(tp) && (_frame == FrameType.IDR_Frame || !_useRealIdrFrames && _frame == FrameType.I_Frame) &&
                   Found();
        }

        public Timestamp PtsFound()
        {
            return _ptsFound;
        }

        /// <returns>true if a PES header with a PTS starts in the packet</returns>
        private bool Check(TransportPacket tp)
        {
            _sps = false;
            var hasPts = tp.PesHeader != null && tp.PesHeader.PTS != null;
            if (hasPts) PTS = tp.PesHeader.PTS;
            foreach (var i in tp.StartCodes())
            {
                var nalType = tp.Data[i] & 0x1F;
                if (nalType == 7)
                    _sps = true;
                else if (nalType == 5)
                {
                    _frame = FrameType.IDR_Frame;
                    _frameCount++;
                }
                else if (nalType == 1)
                {
                    // first_mb_in_slice, then slice_type: 0/5 P, 1/6 B, 2/7 I, 3/8 SP, 4/9 SI (two
                    // Exp-Golomb codes take at most 130 bits; the copy is padded with zeros)
                    var slice = new byte[20];
                    System.Buffer.BlockCopy(tp.Data, i + 1, slice, 0, System.Math.Min(8, TransportPacket.Size - i - 1));
                    var streamer = new BitStreamer(slice);
                    ParsingH264.GetNextExpGolomb(streamer);
                    switch (ParsingH264.GetNextExpGolomb(streamer) % 5)
                    {
                        case 0: case 3: _frame = FrameType.P_Frame; break;
                        case 1: _frame = FrameType.B_Frame; break;
                        default: _frame = FrameType.I_Frame; break;
                    }
                    _frameCount++;
                }
            }
            return hasPts;
        }

        private bool Found()
        {
            _ptsFound = PTS;
            return true;
        }
    }
}
