/*
 * Converts MPEG-TS clock fields between their packed byte layout and plain numbers. PCR values are
 * in 27 MHz units; PTS and DTS are 33-bit 90 kHz values. The search methods walk a TSreader
 * forward or backward until a frame checker or an adaptation field yields a timestamp. Each one
 * saves the reader's FilePointer first and restores it before returning. GetVideoType picks the
 * frame checker that the PTS searches need from the track's media subtype.
 */
using System;
using TORBENIX.Basics;
using TORBENIX.Basics.Formats;
using TORBENIX.Projects;

namespace TORBENIX.TS
{
    public class PCR_PTS
    {
        /// <summary>
        /// 2^33 * 300, one past the largest value a 33-bit base and a 300-step extension can form.
        /// MS100 and MS101 are 100 ms and 101 ms in 27 MHz units.
        /// </summary>
        public const long MaxPcrValue = 2576980377600L;
        public const long MS100 = 2700000L;
        public const long MS101 = 2727000L;

        #region Public Methods

        public static long GetPCR(byte[] field, int offset)
        {
            byte b0 = field[offset + 0];
            byte b1 = field[offset + 1];
            byte b2 = field[offset + 2];
            byte b3 = field[offset + 3];
            byte b4 = field[offset + 4];
            byte b5 = field[offset + 5];

            // 33-bit base (90 kHz) times 300 plus the 9-bit extension gives 27 MHz.
            long pcrBase = ((long) b0 << 25) | ((long) b1 << 17) | ((long) b2 << 9) | ((long) b3 << 1) | ((b4 & 0x80) >> 7);
            // Example: base 1 with extension 5 gives 305.
            return pcrBase * 300 + (((b4 & 0x01) << 8) | b5);
        }

        public static void SetPCR(byte[] field, int offset, long timecode)
        {
            // Splits a 27 MHz value back into base and extension; 27,000,000 (one second) gives
            // base 90000 and extension 0. 0x7E sets the six bits between the base's last bit and
            // the extension's top bit to ones.
            long pcrBase = timecode / 300;
            long extension = timecode % 300;
            field[offset + 0] = (byte) (pcrBase >> 25);
            field[offset + 1] = (byte) (pcrBase >> 17);
            field[offset + 2] = (byte) (pcrBase >> 9);
            field[offset + 3] = (byte) (pcrBase >> 1);
            field[offset + 4] = (byte) ((pcrBase << 7 & 0x80) | 0x7E | (extension >> 8));
            field[offset + 5] = (byte) extension;
        }

        public static long GetPTS_DTS(byte[] field, int offset)
        {
            byte b0 = field[offset + 0];
            byte b1 = field[offset + 1];
            byte b2 = field[offset + 2];
            byte b3 = field[offset + 3];
            byte b4 = field[offset + 4];

            // Gathers 33 bits: three from b0 bits 1-3, all 8 of b1, the top 7 of b2, all 8 of b3
            // and the top 7 of b4. The low bits of b0, b2 and b4 are dropped.
            return ((long) (b0 & 0x0E) << 29) | (b1 << 22) | ((b2 & 0xFE) << 14) | (b3 << 7) | ((b4 & 0xFE) >> 1);
        }

        public static void SetPTS_DTS(byte[] field, int offset, long timecode)
        {
            // Inverse of GetPTS_DTS. Bit 0 of bytes 0, 2 and 4 is set to 1, and byte 0 always gets
            // the high nibble 0011.
            field[offset + 0] = (byte) ((timecode >> 29 & 0x0E) | 0x31);
            field[offset + 1] = (byte) (timecode >> 22 & 0xFF);
            field[offset + 2] = (byte) ((timecode >> 14 & 0xFE) | 0x01);
            field[offset + 3] = (byte) (timecode >> 7 & 0xFF);
            field[offset + 4] = (byte) ((timecode << 1 & 0xFE) | 0x01);
        }

        public static DateTime Convert27HzToDateTime(long timecode)
        {
            // MS100/100 is 27000 units per millisecond, so 27,000,000 becomes 1000 ms times
            // Timestamp.TICKSPERMSEC. Negative input is clamped to 0.
            return new DateTime(Math.Max(0L, timecode)*Timestamp.TICKSPERMSEC/(MS100/100));
        }

        public static long ConvertDateTimeTo27Hz(DateTime time)
        {
            // Inverse of Convert27HzToDateTime; integer division truncates any remainder.
            return time.Ticks*(MS100/100)/Timestamp.TICKSPERMSEC;
        }

        public static Timestamp FindFirstPtsTimecode(IFrameChecker _frameChecker, TSreader reader,
                                                     VideoTrack videoTrack, long position)
        {
            // Defaults noPtsCorrection to true, so the result comes from PtsFound().
            return FindFirstPtsTimecode(_frameChecker, reader, videoTrack, position, true);
        }

        public static Timestamp FindFirstPtsTimecode(IFrameChecker _frameChecker, TSreader reader,
                                                     VideoTrack videoTrack, long position, bool noPtsCorrection)
        {
            long oldPosition = reader.FilePointer;

            reader.FilePointer = position;

            // Only FilePointer is restored afterwards; VideoRange stays true once this method
            // returns.
            reader.VideoRange = true;

            TransportPacket tp;

            Timestamp result;

            for (;;)
            {
                tp = reader.ReadVideo(videoTrack);

                if (tp == null)
                {
                    result = null;
                    break;
                }

                // Packets go to the checker one at a time until it reports a full header. The
                // result then comes from PtsFound() or the PTS property, or is null at end of
                // data.
                bool ret = _frameChecker.CheckFullHeader(tp);

                if (ret)
                {
                    result = noPtsCorrection ? _frameChecker.PtsFound() : _frameChecker.PTS;
                    break;
                }
            }

            reader.FilePointer = oldPosition;

            return result;
        }

        public static Timestamp FindFirstPtsTimecode(IFrameChecker _frameChecker, TSreader reader,
                                                     VideoTrack videoTrack)
        {
            // Starts from reader.BeginPosition with noPtsCorrection true.
            long position = reader.BeginPosition;
            return FindFirstPtsTimecode(_frameChecker, reader, videoTrack, position);
        }

        /// <summary>
        /// Returns the packet itself, not a timestamp: the last video packet, read backward from
        /// the file end, that passes CheckFullHeader, or null if none does.
        /// </summary>
        public static TransportPacket FindLastPtsTimecodeTP(IFrameChecker _frameChecker, TSreader reader,
                                                            VideoTrack videoTrack)
        {
            long oldPosition = reader.FilePointer;

            reader.GoToFileEnd();

            reader.VideoRange = true;

            TransportPacket tp = null;
            bool ret;

            for (;;)
            {
                tp = reader.ReadBackVideo(videoTrack);

                if (tp == null)
                    break;

                ret = _frameChecker.CheckFullHeader(tp);
                if (!ret) continue;

                break;
            }

            reader.FilePointer = oldPosition;

            return tp;
        }

        public static Timestamp FindLastPtsTimecode(IFrameChecker _frameChecker, TSreader reader,
                                                    VideoTrack videoTrack, bool noPtsCorrection, bool onlyKeyFrame)
        {
            long oldPosition = reader.FilePointer;

            reader.GoToFileEnd();

            // This variant restores VideoRange as well as FilePointer. With onlyKeyFrame, the scan
            // stops at the last packet that passes CheckKeyFrame instead of CheckFullHeader.
            bool old_VideoRange = reader.VideoRange;
            reader.VideoRange = true;

            TransportPacket tp;

            Timestamp result;
            for (;;)
            {
                tp = reader.ReadBackVideo(videoTrack);

                if (tp == null)
                {
                    result = null;
                    break;
                }

                bool ret;

                if (onlyKeyFrame)
                    ret = _frameChecker.CheckKeyFrame(tp);
                else
                    ret = _frameChecker.CheckFullHeader(tp);

                if (!ret) continue;

                result = noPtsCorrection ? _frameChecker.PtsFound() : _frameChecker.PTS;
                break;
            }

            reader.FilePointer = oldPosition;

            reader.VideoRange = old_VideoRange;

            return result;
        }

        public static Timestamp FindFirstPcrTimecode(TSreader reader, VideoTrack videoTrack, long position)
        {
            return FindFirstPcrTimecode(reader, videoTrack, position, true);
        }

        public static Timestamp FindFirstPcrTimecode(TSreader reader, VideoTrack videoTrack, long position,
                                                     bool noPcrCorrection)
        {
            long oldPosition = reader.FilePointer;

            reader.FilePointer = position;

            TransportPacket tp;

            Timestamp result;

            for (;;)
            {
                tp = reader.ReadVideo(videoTrack);

                if (tp == null)
                {
                    result = null;
                    break;
                }

                // Stops at the first video packet whose adaptation field holds a PCR other than
                // -1. It takes either reader.PcrFound() or a Timestamp built from that raw PCR.
                // VideoRange is left untouched.
                if ((tp.AF != null) && (tp.AF.PCR != -1))
                {
                    result = noPcrCorrection ? reader.PcrFound() : TimestampHelper.FromPcr(tp.AF.PCR);
                    break;
                }
            }

            reader.FilePointer = oldPosition;

            return result;
        }

        public static Timestamp FindFirstPcrTimecode(TSreader reader, VideoTrack videoTrack)
        {
            long position = reader.BeginPosition;
            return FindFirstPcrTimecode(reader, videoTrack, position);
        }

        public static Timestamp FindLastPcrTimecode(TSreader reader, VideoTrack videoTrack, bool noPcrCorrection)
        {
            long oldPosition = reader.FilePointer;

            // Backward counterpart of FindFirstPcrTimecode, starting at the file end.
            reader.GoToFileEnd();

            TransportPacket tp;

            Timestamp result;

            for (;;)
            {
                tp = reader.ReadBackVideo(videoTrack);

                if (tp == null)
                {
                    result = null;
                    break;
                }

                if ((tp.AF != null) && (tp.AF.PCR != -1))
                {
                    result = noPcrCorrection ? reader.PcrFound() : TimestampHelper.FromPcr(tp.AF.PCR);
                    break;
                }
            }

            reader.FilePointer = oldPosition;

            return result;
        }

        public static IFrameChecker GetVideoType(VideoTrack VideoTrack)
        {
            return GetVideoType(VideoTrack, false, false);
        }

        public static IFrameChecker GetVideoType(VideoTrack VideoTrack, bool UseRealIdrFrames, bool simpleMode)
        {
            // Both MPEG-2 subtypes get the same Mpeg2FrameChecker.Current instance, and simpleMode
            // returns the shared H264FrameChecker.Simple. Otherwise each H.264 call builds a new
            // checker, and any other subtype gives null.
            switch (VideoTrack.MediaSubType)
            {
                case Mpeg2FormatInfo.SubTypeMPEG2:
                    return Mpeg2FrameChecker.Current;

                case Mpeg2FormatInfo.SubTypeMPEG2PES:
                    return Mpeg2FrameChecker.Current;

                case H264FormatInfo.SubTypeH264:
                    return simpleMode ? H264FrameChecker.Simple : new H264FrameChecker(UseRealIdrFrames);
            }
            return null;
        }

        #endregion
    }
}
