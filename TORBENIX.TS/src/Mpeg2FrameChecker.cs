namespace TORBENIX.TS
{
    /// <summary>
    /// Frame checks of an MPEG-2 video stream: a sequence header is a full header, an I picture a
    /// key frame.
    /// </summary>
    public class Mpeg2FrameChecker : StartCodeFrameChecker
    {
        public static readonly Mpeg2FrameChecker Current = new Mpeg2FrameChecker();

        protected override bool IsKeyFrame()
        {
            return _frame == FrameType.I_Frame;
        }

        protected override void ReadStartCode(byte[] data, int i)
        {
            if (data[i] == 0xB3)
                _fullHeader = true;
            else if (data[i] == 0x00 && i + 2 < TransportPacket.Size)
            {
                // picture_coding_type: 1 I, 2 P, 3 B
                switch ((data[i + 2] >> 3) & 0x07)
                {
                    case 1: _frame = FrameType.I_Frame; break;
                    case 2: _frame = FrameType.P_Frame; break;
                    case 3: _frame = FrameType.B_Frame; break;
                    default: _frame = FrameType.NoFrame; break;
                }
                _frameCount++;
            }
        }
    }
}
