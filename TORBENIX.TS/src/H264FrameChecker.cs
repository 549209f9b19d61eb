namespace TORBENIX.TS
{
    /// <summary>
    /// Frame checks of an H.264 video stream: an SPS is a full header, an IDR slice (or, unless
    /// only real IDR frames count, an I slice) a key frame.
    /// </summary>
    public class H264FrameChecker : StartCodeFrameChecker
    {
        public static readonly H264FrameChecker Simple = new H264FrameChecker(false);

        private readonly bool _useRealIdrFrames;

        public H264FrameChecker(bool useRealIdrFrames)
        {
            _useRealIdrFrames = useRealIdrFrames;
        }

        protected override bool IsKeyFrame()
        {
            return _frame == FrameType.IDR_Frame || !_useRealIdrFrames && _frame == FrameType.I_Frame;
        }

        protected override void ReadStartCode(byte[] data, int i)
        {
            var nalType = data[i] & 0x1F;
            if (nalType == 7)
                _fullHeader = true;
            else if (nalType == 5)
            {
                _frame = FrameType.IDR_Frame;
                _frameCount++;
            }
            else if (nalType == 1)
            {
                // first_mb_in_slice, then slice_type: 0/5 P, 1/6 B, 2/7 I, 3/8 SP, 4/9 SI (the
                // copy is padded with zeros)
                var slice = new byte[20];
                System.Buffer.BlockCopy(data, i + 1, slice, 0, System.Math.Min(8, TransportPacket.Size - i - 1));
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
    }
}
