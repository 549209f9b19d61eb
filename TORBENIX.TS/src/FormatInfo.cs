namespace TORBENIX.Basics.Formats
{
    /// <summary>Media sub types of MPEG-2 video (VideoTrack.MediaSubType).</summary>
    public static class Mpeg2FormatInfo
    {
        public const string SubTypeMPEG2 = "MPEG2";
        public const string SubTypeMPEG2PES = "MPEG2PES";
    }

    /// <summary>Media sub type of H.264 video (VideoTrack.MediaSubType).</summary>
    public static class H264FormatInfo
    {
        public const string SubTypeH264 = "H264";
    }
}
