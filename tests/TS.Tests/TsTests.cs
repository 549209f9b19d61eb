/*
 * Exercises the transport-stream layer against synthetic input: a generated test file, hand-built
 * 188-byte packets and PES headers, and H.264/H.265 parameter sets written bit by bit. The TS
 * tests check the PMT scan and the first and last PTS and PCR searches, including that the
 * reader's position is the same after they run. The codec tests encode fields with BitStreamer and
 * the local Ue Exp-Golomb helper, rewind Position to 0, then parse. Several parsers keep results
 * in static members, so a slice parse follows the SPS parsed before it, and PesRelax must be
 * cleared after use.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Basics.Formats;
using TORBENIX.Projects;
using TORBENIX.TS;
using Xunit;

namespace TORBENIX.Tests
{
    public class TsTests
    {
        static VideoTrack Video()
        {
            // The PID comes from TsFile, so the searches below look at the video stream that
            // TsFile.Write lays out; MediaSubType is what GetVideoType uses to choose a frame
            // checker.
            return new VideoTrack { PID = TsFile.VideoPid, TrackType = TrackType.MpegVideo, MediaSubType = Mpeg2FormatInfo.SubTypeMPEG2 };
        }

        [Fact]
        public void FindTracksInStream_ReturnsProgramWithPidsTypesAndLanguages()
        {
            var file = TsFile.Write(TestUtil.NewTempDir());
            using (var reader = new TSreader(file))
            {
                // Start three 188-byte packets in; the assertion after the scan shows
                // FindTracksInStream puts the position back rather than leaving it where the scan
                // ended.
                reader.Position = 188 * 3;
                var programs = PmtTrackReader.FindTracksInStream(reader, 0);

                Assert.Equal(188 * 3, reader.Position);
                // Exactly one program is found; Single yields a keyed entry whose Value is the
                // program. The PCR PID equal to the video PID and the per-PID languages come from
                // the PMT that TsFile.Write produces.
                var program = Assert.Single(programs).Value;
                Assert.Equal(1, program.ProgramNumber);
                Assert.Equal(TsFile.PmtPid, program.PmtPID);
                Assert.Equal(TsFile.VideoPid, program.PcrPID);
                Assert.Equal(TrackType.MpegVideo, program.StreamPIDs[TsFile.VideoPid]);
                Assert.Equal(TrackType.MpegAudio, program.StreamPIDs[TsFile.AudioPid]);
                Assert.Equal(TrackType.Ac3Audio, program.StreamPIDs[TsFile.Ac3Pid]);
                Assert.Equal(TrackType.Teletext, program.StreamPIDs[TsFile.TeletextPid]);
                Assert.Equal("deu", program.StreamLang[TsFile.AudioPid]);
                Assert.Equal("eng", program.StreamLang[TsFile.TeletextPid]);
            }
        }

        [Fact]
        public void FindTracksInStream_WithoutPmt_IsEmpty()
        {
            var dir = TestUtil.NewTempDir();
            var file = Path.Combine(dir, "nopmt.ts");
            // one packet (its payload 0xFF bytes), then the short rest of a cut one
            File.WriteAllBytes(file, TsFile.Psi(TsFile.VideoPid).Concat(new byte[100]).ToArray());
            using (var reader = new TSreader(file))
                Assert.Empty(PmtTrackReader.FindTracksInStream(reader, 0));
        }

        [Fact]
        public void FindFirstAndLastPtsAndPcr_AndReaderPositionStays()
        {
            var file = TsFile.Write(TestUtil.NewTempDir());
            var video = Video();
            var checker = PCR_PTS.GetVideoType(video);
            // An MPEG-2 subtype maps to the shared Mpeg2FrameChecker.Current instance, not to a
            // new object.
            Assert.Same(Mpeg2FrameChecker.Current, checker);
            using (var reader = new TSreader(file))
            {
                // Start one packet in. Times are in ms: first PTS 10500 and last 11500, the
                // last-PTS search giving the same value for both settings of its last flag; the
                // PCR searches give 10000 and 12000, the last for either flag.
                reader.FilePointer = 188;
                Assert.Equal(10500, PCR_PTS.FindFirstPtsTimecode(checker, reader, video).TotalMSeconds);
                Assert.Equal(11500, PCR_PTS.FindLastPtsTimecode(checker, reader, video, true, false).TotalMSeconds);
                Assert.Equal(11500, PCR_PTS.FindLastPtsTimecode(checker, reader, video, true, true).TotalMSeconds);
                Assert.Equal(5, PCR_PTS.FindLastPtsTimecodeTP(checker, reader, video).Tpindex);
                Assert.Equal(10000, PCR_PTS.FindFirstPcrTimecode(reader, video).TotalMSeconds);
                Assert.Equal(12000, PCR_PTS.FindLastPcrTimecode(reader, video, true).TotalMSeconds);
                Assert.Equal(12000, PCR_PTS.FindLastPcrTimecode(reader, video, false).TotalMSeconds);
                // All seven searches ran on one reader, so this checks that together they leave
                // FilePointer at 188.
                Assert.Equal(188, reader.FilePointer);
            }
        }

        [Fact]
        public void GetVideoType_PicksCheckerBySubType()
        {
            var video = Video();
            video.MediaSubType = H264FormatInfo.SubTypeH264;
            // With (true, false) any H264FrameChecker passes, while (false, true) must return the
            // shared Simple instance; a null subtype yields no checker.
            Assert.IsType<H264FrameChecker>(PCR_PTS.GetVideoType(video, true, false));
            Assert.Same(H264FrameChecker.Simple, PCR_PTS.GetVideoType(video, false, true));
            video.MediaSubType = null;
            Assert.Null(PCR_PTS.GetVideoType(video));
        }

        [Fact]
        public void H264FrameChecker_SpsIsFullHeader_ISliceIsKeyFrameOnlyWithoutRealIdr()
        {
            // AUD, SPS, then a non-IDR slice: first_mb_in_slice 0, slice_type 7 (I)
            var withSps = new TransportPacket(TsFile.Pes(TsFile.VideoPid, true, -1,
                TsFile.PesData(0xE0, 90000, 0, 0, 0, 1, 0x09, 0xF0, 0, 0, 1, 0x67, 0x42, 0x00, 0x1E, 0xFF, 0, 0, 1, 0x61, 0x88, 0x80)), 0);
            // Same slice NAL without AUD or SPS, at PTS 180000 ticks, i.e. 2000 ms at 90 kHz. Its
            // bytes 0x88 0x80 read as ue '1' = 0 for first_mb_in_slice and '0001000' = 2^3 - 1 + 0
            // = 7 for slice_type.
            var iSlice = new TransportPacket(TsFile.Pes(TsFile.VideoPid, true, -1,
                TsFile.PesData(0xE0, 180000, 0, 0, 1, 0x61, 0x88, 0x80)), 1);

            var simple = new H264FrameChecker(false);
            Assert.True(simple.CheckFullHeader(withSps));
            Assert.Equal(1000, simple.PtsFound().TotalMSeconds);
            Assert.False(simple.CheckFullHeader(iSlice));
            Assert.True(simple.CheckKeyFrame(iSlice));
            Assert.Equal(FrameType.I_Frame, simple.Frame());
            Assert.Equal(2000, simple.PtsFound().TotalMSeconds);
            // Built with true, the checker rejects the same slice, whose NAL type is 0x61 & 0x1F =
            // 1, a non-IDR slice.
            Assert.False(new H264FrameChecker(true).CheckKeyFrame(iSlice));
        }

        [Fact]
        public void PcrAndPtsEncodeDecode()
        {
            // base 1, extension 1: 1 * 300 + 1
            Assert.Equal(301, PCR_PTS.GetPCR(new byte[] { 0, 0, 0, 0, 0xFE, 0x01 }, 0));
            var field = new byte[6];
            // Round trips a small value and the largest value under MaxPcrValue, so values at the
            // top of the range must survive the split into base and extension.
            foreach (var pcr in new[] { 12345L, PCR_PTS.MaxPcrValue - 1 })
            {
                PCR_PTS.SetPCR(field, 0, pcr);
                Assert.Equal(pcr, PCR_PTS.GetPCR(field, 0));
            }

            // 900000 ticks is 10 s at 90 kHz. Bits 32-30 are 0 (0x21 = prefix 0010, 000, marker);
            // bits 29-15 are 900000 >> 15 = 27, giving 0x00 and (27 << 1) | 1 = 0x37; bits 14-0
            // are 15264, giving 0x77 and ((15264 & 0x7F) << 1) | 1 = 0x41.
            Assert.Equal(900000, PCR_PTS.GetPTS_DTS(new byte[] { 0x21, 0x00, 0x37, 0x77, 0x41 }, 0));
            var pts = new byte[5];
            // 0x1FFFFFFFF is the largest 33-bit value, so every PTS bit is set and must come back.
            PCR_PTS.SetPTS_DTS(pts, 0, 0x1FFFFFFFFL);
            Assert.Equal(0x1FFFFFFFFL, PCR_PTS.GetPTS_DTS(pts, 0));
            PCR_PTS.SetPTS_DTS(pts, 0, 900000);
            // The writer puts 3 in the top nibble where the input read above had 2, so GetPTS_DTS
            // does not depend on that nibble; the other four bytes match the traced encoding.
            Assert.Equal(new byte[] { 0x31, 0x00, 0x37, 0x77, 0x41 }, pts);

            // 27000000 ticks of 27 MHz is one second, which must survive the trip through DateTime
            // and back.
            Assert.Equal(27000000, PCR_PTS.ConvertDateTimeTo27Hz(PCR_PTS.Convert27HzToDateTime(27000000)));
        }

        [Fact]
        public void PesHeader_ReadsLengthFlagsPtsAndDts()
        {
            var pes = new byte[38];
            // Start code, stream 0xE0, length 0x0020 = 32, flags 0x80, then 0xC0 setting both
            // timestamp bits (PTS_DTS_Flags 3) and header data length 10, i.e. two 5-byte
            // timestamps at offsets 9 and 14.
            new byte[] { 0, 0, 1, 0xE0, 0, 32, 0x80, 0xC0, 0x0A }.CopyTo(pes, 0);
            PCR_PTS.SetPTS_DTS(pes, 9, 93600);
            PCR_PTS.SetPTS_DTS(pes, 14, 90000);

            var header = new PES(pes, 0, null);
            Assert.True(header.IsPES);
            Assert.Equal(0xE0, header.StreamID);
            Assert.Equal(32, header.PES_packet_length);
            // Packet size is the 6 bytes up to and including the length field plus the 32 it
            // gives: 38. PTS 93600 / 90 = 1040 ms and DTS 90000 / 90 = 1000 ms.
            Assert.Equal(38, header.GetPacketSize());
            Assert.Equal(3, header.PTS_DTS_Flags);
            Assert.Equal(10, header.PES_header_data_length);
            Assert.Equal(1040, header.PTS.TotalMSeconds);
            Assert.Equal(1000, header.DTS.TotalMSeconds);

            // Twenty zero bytes hold no 00 00 01 start code, so the header is not taken as PES.
            Assert.False(new PES(new byte[20], 0, null).IsPES);

            // A header of a relaxed PID gets the reference PTS (5 h, over 2^30 ticks of 90 kHz).
            var packets = new byte[376];
            // The 5 stored here is the same value as the one put in the relax list below.
            packets[7] = 5;
            // The header starts at 192, four bytes into the second packet, and is zero after its
            // start code and stream id; the PTS checked afterwards sits at 192 + 9, so the
            // constructor writes into the given buffer.
            new byte[] { 0, 0, 1, 0, 0, 1, 0xE0 }.CopyTo(packets, 192);
            PES.PesRelax.Add(new PesRelaxList("relaxed", new List<long> { 5 }));
            // PesRelax is static, so the finally clears it even if the constructor throws, keeping
            // the entry from reaching other tests.
            try
            {
                new PES(packets, 192, new Timestamp(5 * 3600 * 1000L));
            }
            finally
            {
                PES.PesRelax.Clear();
            }
            // 5 h = 18000 s, times 90000 gives 1620000000 ticks.
            Assert.Equal(5 * 3600 * 90000L, PCR_PTS.GetPTS_DTS(packets, 201));
        }

        [Fact]
        public void Mpeg2VideoInfo_ReadsSequenceHeader()
        {
            // The header table is converted element by element to bytes before the parser sees it.
            var info = new Mpeg2VideoInfo(System.Array.ConvertAll(TsFile.SequenceHeader720x576, b => (byte)b));
            Assert.True(info.IsMpeg2Video);
            Assert.Equal(720, info.Width);
            Assert.Equal(576, info.Height);
            Assert.Equal(0.75f, info.PreviewAR);
            Assert.Equal(25, info.GetFrameRate());
        }

        /// <summary>
        /// Writes value as unsigned Exp-Golomb: n is one less than the bit length of value + 1,
        /// then n zero bits and value + 1 in n + 1 bits follow. For 2, 3 = 0b11 gives n = 1 and the
        /// code 0 11; for 0, n = 0 and the code is a single 1.
        /// </summary>
        static void Ue(BitStreamer b, long value)
        {
            int n = 0;
            while ((value + 1) >> (n + 1) != 0) n++;
            b.WirteBits(0, n);
            b.WirteBits(value + 1, n + 1);
        }

        [Fact]
        public void ParsingH264_ReadsSpsWithVuiAndPps()
        {
            var sps = new BitStreamer(64);
            // Profile 66, constraint flags 0, level 30.
            sps.WirteBits(66, 8); sps.WirteBits(0, 8); sps.WirteBits(30, 8);
            Ue(sps, 0); Ue(sps, 0); Ue(sps, 0); Ue(sps, 2); Ue(sps, 1);   // id, log2_max_frame_num-4, poc type 0, log2_max_poc_lsb-4, ref frames
            sps.WirteBits(0, 1); Ue(sps, 44); Ue(sps, 35);               // gaps, 45 x 36 macroblocks
            sps.WirteBits(1, 1); sps.WirteBits(1, 1); sps.WirteBits(0, 1); sps.WirteBits(1, 1); // frame_mbs_only, direct_8x8, cropping, vui
            sps.WirteBits(1, 1); sps.WirteBits(2, 8); sps.WirteBits(0, 1); // aspect_ratio_idc 2, no overscan info
            sps.WirteBits(1, 1); sps.WirteBits(5, 3); sps.WirteBits(0, 1); sps.WirteBits(0, 1); // video_format 5
            // No chroma location; timing info with num_units_in_tick 1, time_scale 50 and a fixed
            // frame rate; then both HRD flags are 0.
            sps.WirteBits(0, 1); sps.WirteBits(1, 1); sps.WirteBits(1, 32); sps.WirteBits(50, 32); sps.WirteBits(1, 1);
            sps.WirteBits(0, 2);
            sps.Position = 0;

            var seq = new ParsingH264.Seq_parameter_set_rbsp(sps);
            // 45 by 36 macroblocks is 720 by 576 luma samples, as frame_mbs_only is set.
            Assert.Equal(44, seq.Pic_width_in_mbs_minus1);
            Assert.Equal(35, seq.Pic_height_in_map_units_minus1);
            // MaxFrameNum = 2^(0 + 4) = 16 and Max_pic_order_cnt = 2^(2 + 4) = 64; these,
            // Video_Format and the PPS flags below are static, so the results live in shared
            // state.
            Assert.Equal(16, ParsingH264.Seq_parameter_set_rbsp.MaxFrameNum);
            Assert.Equal(64, ParsingH264.Seq_parameter_set_rbsp.Max_pic_order_cnt);
            Assert.Equal(2, seq.Vui_aspect_ratio_idc);
            Assert.Equal(5, ParsingH264.Video_Format);
            Assert.Equal(1, seq.Vui.Num_units_in_tick);
            Assert.Equal(50, seq.Vui.Time_scale);

            var pps = new BitStreamer(16);
            // PPS id 0, SPS id 0, CAVLC, pic_order_present 1, one slice group, default ref idx 0
            // for both lists.
            Ue(pps, 0); Ue(pps, 0); pps.WirteBits(0, 1); pps.WirteBits(1, 1); Ue(pps, 0); Ue(pps, 0); Ue(pps, 0);
            pps.WirteBits(0, 3); Ue(pps, 5); Ue(pps, 0); Ue(pps, 3); pps.WirteBits(5, 3); // qp -3, qs 0, chroma offset -2; redundant_pic_cnt_present
            pps.Position = 0;
            // The instance is discarded; the assertions read what the constructor stored in static
            // fields.
            new ParsingH264.pic_parameter_set_rbsp(pps);
            Assert.Equal(1, ParsingH264.pic_parameter_set_rbsp.sPic_order_present_flag);
            Assert.Equal(1, ParsingH264.pic_parameter_set_rbsp.sRedundant_pic_cnt_present_flag);
        }

        [Fact]
        public void ParsingH264_ReadsPocType1SpsAndSliceFrameNum()
        {
            var sps = new BitStreamer(64);
            sps.WirteBits(66, 8); sps.WirteBits(0, 8); sps.WirteBits(30, 8);
            Ue(sps, 0); Ue(sps, 1); Ue(sps, 1);                              // id, log2_max_frame_num-4 = 1, poc type 1
            sps.WirteBits(0, 1); Ue(sps, 1); Ue(sps, 2); Ue(sps, 1); Ue(sps, 3); // its flag, offsets 1 and -1, one ref frame offset 2
            Ue(sps, 1); sps.WirteBits(0, 1); Ue(sps, 44); Ue(sps, 35);      // ref frames, gaps, 45 x 36 macroblocks
            sps.WirteBits(1, 1); sps.WirteBits(1, 1); sps.WirteBits(0, 1); sps.WirteBits(0, 1);
            sps.Position = 0;
            var seq = new ParsingH264.Seq_parameter_set_rbsp(sps);
            Assert.Equal(44, seq.Pic_width_in_mbs_minus1);
            Assert.Equal(35, seq.Pic_height_in_map_units_minus1);

            // first_mb_in_slice, slice_type, pps id, then frame_num in log2_max_frame_num (5) bits
            var slice = new BitStreamer(16);
            // frame_num 3 is written in 5 bits; that width comes from log2_max_frame_num 1 + 4 in
            // the SPS parsed just above, so this parse must follow it.
            Ue(slice, 0); Ue(slice, 7); Ue(slice, 0); slice.WirteBits(3, 5);
            slice.Position = 0;
            Assert.Equal(3, new ParsingH264.Slice_header(slice, 1).Frame_num);
        }

        [Fact]
        public void H265Sps_ReadsSizeAndChromaAfterProfileTierLevel()
        {
            var sps = new BitStreamer(128);
            sps.WirteBits(0, 4); sps.WirteBits(1, 3); sps.WirteBits(1, 1);  // vps id, two sub-layers, temporal id nesting
            sps.WirteBits(0x21600000, 32); sps.WirteBits(0, 32); sps.WirteBits(0x5d, 32); // general profile and level
            // The 14 padding bits are two reserved bits for each of the seven sub-layer slots
            // unused out of eight.
            sps.WirteBits(3, 2); sps.WirteBits(0, 14);                      // sub-layer profile and level present, padding
            sps.WirteBits(0x21600000, 32); sps.WirteBits(0, 32); sps.WirteBits(0x5a, 32); // the sub-layer's
            Ue(sps, 0); Ue(sps, 3); sps.WirteBits(1, 1);                    // sps id, chroma 4:4:4, separate colour planes
            Ue(sps, 1920); Ue(sps, 1080); sps.WirteBits(0, 1);              // size, no conformance window
            // Bit depths minus 8 of 2, so 10-bit; log2_max_pic_order_cnt_lsb_minus4 of 4 gives the
            // 8-bit POC LSBs used by the long-term entry below.
            Ue(sps, 2); Ue(sps, 2); Ue(sps, 4);                             // bit depths, poc lsb
            sps.WirteBits(1, 1); Ue(sps, 4); Ue(sps, 1); Ue(sps, 0); Ue(sps, 5); Ue(sps, 2); Ue(sps, 0); // ordering of both sub-layers
            Ue(sps, 0); Ue(sps, 3);                                         // coding block sizes
            Ue(sps, 0); Ue(sps, 3); Ue(sps, 1); Ue(sps, 1);                 // transform sizes and depths
            sps.WirteBits(3, 2);                                            // scaling list, coded: the first
            // 20 matrices = 6 each for 4x4, 8x8 and 16x16 plus 2 for 32x32, and index 12 = 6 + 6
            // is the first 16x16; the others copy a reference with pred_mode 0 and delta 0.
            for (int matrix = 0; matrix < 20; matrix++)                     // 16x16 matrix has DC and 64 zeros
                if (matrix == 12) { sps.WirteBits(1, 1); for (int c = 0; c < 65; c++) Ue(sps, 0); }
                else { sps.WirteBits(0, 1); Ue(sps, 0); }
            sps.WirteBits(3, 2); sps.WirteBits(1, 1); sps.WirteBits(0x77, 8); Ue(sps, 0); Ue(sps, 1); sps.WirteBits(0, 1); // AMP, SAO, PCM
            Ue(sps, 3); Ue(sps, 2); Ue(sps, 1); Ue(sps, 0); sps.WirteBits(1, 1); Ue(sps, 1); sps.WirteBits(1, 1); Ue(sps, 1); sps.WirteBits(1, 1); // {-1, -3, 2}
            // A predicted set reads a used flag per entry of the previous set plus one for
            // deltaRps, and a use_delta flag after each zero used flag: four entries take five
            // bits, 0x19 = 11001.
            sps.WirteBits(1, 1); sps.WirteBits(0, 1); Ue(sps, 0); sps.WirteBits(0x19, 5); // +1 gives {-2, 1}: 0 dropped, 3 unused
            // From {-2, 1}, three entries all used: 111.
            sps.WirteBits(1, 1); sps.WirteBits(1, 1); Ue(sps, 0); sps.WirteBits(7, 3);    // -1 gives {-3, -1}: 0 dropped
            // 9 bits = an 8-bit POC LSB (4 + 4) plus its used flag.
            sps.WirteBits(1, 1); Ue(sps, 1); sps.WirteBits(0x1ff, 9); sps.WirteBits(3, 2); // one long-term picture, MVP, smoothing
            // aspect_ratio_idc 255 is Extended_SAR, followed by 16-bit sar_width and sar_height.
            sps.WirteBits(1, 1); sps.WirteBits(1, 1); sps.WirteBits(255, 8); sps.WirteBits(0, 32); // VUI: SAR 255 with its size
            sps.WirteBits(2, 2); sps.WirteBits(1, 1); sps.WirteBits(5, 3); sps.WirteBits(1, 2); sps.WirteBits(0x010101, 24); // overscan, video format 5
            sps.Position = 0;
            // The assertions check fields read after profile_tier_level, the scaling list and the
            // reference sets, so a misread bit count anywhere earlier shifts them.
            var parsed = new H265_SPS(sps, true);
            Assert.Equal(0, parsed.sps_seq_parameter_set_id);
            Assert.Equal(3, parsed.chroma_format_idc);
            Assert.True(parsed.separate_colour_plane_flag);
            Assert.Equal(1920, parsed.pic_width_in_luma_samples);
            Assert.Equal(1080, parsed.pic_height_in_luma_samples);
            Assert.Equal(2, parsed.bit_depth_luma_minus8);
            Assert.Equal(3, parsed.log2_diff_max_min_luma_coding_block_size);
            Assert.True(parsed.vui_parameters_present_flag);
            Assert.Equal(5, parsed.vui_video_format);
        }
    }
}
