using TORBENIX.Basics;

namespace TORBENIX.TS
{
    /// <summary>
    /// Frame checks of an MPEG-2 video stream: a sequence header is a full header, an I picture a
    /// key frame.
    /// </summary>
    public class Mpeg2FrameChecker : IFrameChecker
    {
        public static readonly Mpeg2FrameChecker Current = new Mpeg2FrameChecker();

        private FrameType _frame;
        private int _frameCount;
        private bool _sequenceHeader;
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
            return Check(tp) && _sequenceHeader && Found();
        }

        public bool CheckKeyFrame(TransportPacket tp)
        {
            return Check(tp) && _frame == FrameType.I_Frame && Found();
        }

        public Timestamp PtsFound()
        {
            return _ptsFound;
        }

        /// <returns>true if a PES header with a PTS starts in the packet</returns>
        private bool Check(TransportPacket tp)
        {
            _sequenceHeader = false;
            var hasPts = tp.PesHeader != null && tp.PesHeader.PTS != null;
            if (hasPts) PTS = tp.PesHeader.PTS;
            foreach (var i in tp.StartCodes())
            {
                if (tp.Data[i] == 0xB3)
                    _sequenceHeader = true;
                else if (tp.Data[i] == 0x00 && i + 2 < TransportPacket.Size)
                {
                    // picture_coding_type: 1 I, 2 P, 3 B
                    switch ((tp.Data[i + 2] >> 3) & 0x07)
                    {
                        case 1: _frame = FrameType.I_Frame; break;
                        case 2: _frame = FrameType.P_Frame; break;
                        case 3: _frame = FrameType.B_Frame; break;
                        default: _frame = FrameType.NoFrame; break;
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
