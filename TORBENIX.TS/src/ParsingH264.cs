/*
 * Parses H.264 sequence and picture parameter sets, VUI, HRD parameters and the start of slice
 * headers from a BitStreamer, using the Exp-Golomb helpers below. Parsing an SPS copies frame_num
 * width, picture order count type and related limits into static properties. Slice_header reads
 * those statics to size its fields, so a slice header is only decoded right after the matching SPS
 * has been parsed, and the last SPS parsed applies to all later slices. Slice_header in turn
 * updates static predictions of the next frame_num and POC lsb. Vui_parameters and
 * pic_parameter_set_rbsp also publish some values statically. Each Ausgabe method writes the
 * parsed fields to Log.
 */
using System;
using System.IO;
using TORBENIX.Basics;
using TORBENIX.Basics.Formats;

namespace TORBENIX.TS
{
    public class ParsingH264
    {
        #region Public Fields

        public static bool Reset_Video_full_range_flag { get; set; }

        public static int Video_Format { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Counts leading zero bits, stopping at 32, then reads that many bits and returns 2^k − 1
        /// plus them. Example: bits 001 11 give k = 2 and value 3, so 3 + 3 = 6.
        /// </summary>
        public static long GetNextExpGolomb(BitStreamer bitStreamer)
        {
            int k = 0;
            while ((bitStreamer.ReadBits(1) == 0) && (k < 32))
                k++;

            long Value = bitStreamer.ReadBits(k);

            return ((1 << k) - 1) + Value;
        }

        /// <summary>
        /// Decodes the unsigned code number as above, then maps it to a signed value.
        /// </summary>
        public static long GetNextSignedExpGolomb(BitStreamer bitStreamer)
        {
            int k = 0;
            while ((bitStreamer.ReadBits(1) == 0) && (k < 32))
                k++;

            long Value = bitStreamer.ReadBits(k);

            Value = ((1 << k) - 1) + Value;

            // Even code numbers become −n/2 and odd ones (n+1)/2. So 3 gives 2, 4 gives −2, and 0
            // stays 0.
            if ((Value%2) == 0)
                Value = -(Value >> 1);
            else
                Value = (Value + 1) >> 1;

            return Value;
        }

        /// <summary>
        /// Aligned when the bit position is a multiple of eight.
        /// </summary>
        public static bool byte_aligned(BitStreamer bitStreamer)
        {
            return (bitStreamer.Position&7) == 0;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Throws InvalidDataException for a negative value or one above maxValue. Callers use it
        /// on counts that size arrays or loops.
        /// </summary>
        private static long CheckedRange(long value, long maxValue)
        {
            if ((value < 0) || (value > maxValue))
                throw new InvalidDataException("H.264 syntax element out of range: " + value);

            return value;
        }

        #endregion

        #region Nested type: Hrd_parameters

        /// <summary>
        /// Reads hrd_parameters(): one bit-rate/CPB-size/CBR triple per schedule, then four
        /// trailing length fields.
        /// </summary>
        public class Hrd_parameters
        {
            #region Public Methods

            public Hrd_parameters(BitStreamer bitStreamer)
            {
                // cpb_cnt_minus1: 0..31
                cpb_cnt_minus1 = CheckedRange(GetNextExpGolomb(bitStreamer), 31);
                // Two 4-bit scale fields follow the count directly.
                bit_rate_scale = bitStreamer.ReadBits(4);
                cpb_size_scale = bitStreamer.ReadBits(4);

                // The count has been checked to 0..31, so each array has between 1 and 32 entries.
                var c = (int) cpb_cnt_minus1;

                bit_rate_value_minus1 = new long[c + 1];
                cpb_size_value_minus1 = new long[c + 1];
                cbr_flag = new short[c + 1];

                // SchedSelIdx <= cpb_cnt_minus1

                for (int i = 0; i <= c; i++)
                {
                    bit_rate_value_minus1[i] = GetNextExpGolomb(bitStreamer);
                    cpb_size_value_minus1[i] = GetNextExpGolomb(bitStreamer);
                    cbr_flag[i] = (short) bitStreamer.ReadBits(1);
                }

                // Each of these three fields stores the 5-bit value plus one, so a coded 23 is
                // kept and logged as 24. time_offset_length keeps its raw 5-bit value.
                initial_cpb_removal_delay_length_minus1 = bitStreamer.ReadBits(5) + 1;
                cpb_removal_delay_length_minus1 = bitStreamer.ReadBits(5) + 1;
                dpb_output_delay_length_minus1 = bitStreamer.ReadBits(5) + 1;
                time_offset_length = bitStreamer.ReadBits(5);
            }

            /// <summary>
            /// Logs only the scalars. The per-schedule arrays are not written.
            /// </summary>
            public void Ausgabe()
            {
                Log.Write(
                    @"cpb_cnt_minus1:" + cpb_cnt_minus1 + "\r\n" + @"bit_rate_scale:" + bit_rate_scale + "\r\n" +
                    @"cpb_size_scale:" + cpb_size_scale
                    );

                Log.Write(
                    @"initial_cpb_removal_delay_length_minus1:" + initial_cpb_removal_delay_length_minus1 + "\r\n" +
                    @"cpb_removal_delay_length_minus1:" + cpb_removal_delay_length_minus1 + "\r\n" +
                    @"dpb_output_delay_length_minus1:" + dpb_output_delay_length_minus1 + "\r\n" +
                    @"time_offset_length:" + time_offset_length
                    );
            }

            #endregion

            #region Private Fields

            // ue(v)
            private long cpb_cnt_minus1;

            // for Typ v
            private long[] bit_rate_value_minus1;

            private long bit_rate_scale;

            private long cpb_size_scale;

            // for Typ v
            private long[] cpb_size_value_minus1;
            private short[] cbr_flag;
            private long initial_cpb_removal_delay_length_minus1;
            private long cpb_removal_delay_length_minus1;
            private long dpb_output_delay_length_minus1;
            // u(5)
            private long time_offset_length;

            #endregion
        }

        #endregion

        #region Nested type: Seq_parameter_set_rbsp

        /// <summary>
        /// Reads seq_parameter_set_rbsp() in bitstream order. Most fields go into instance fields,
        /// while the values slice parsing needs are also copied into the static properties.
        /// </summary>
        public class Seq_parameter_set_rbsp
        {
            #region Public Methods

            /// <summary>
            /// Must start right after the NAL header byte. The fields are read strictly in order,
            /// so any skipped read shifts every later field.
            /// </summary>
            public Seq_parameter_set_rbsp(BitStreamer bitStreamer)
            {
                profile_idc = bitStreamer.ReadBits(8);
                constraint_set0_flag = bitStreamer.ReadBits(1);
                constraint_set1_flag = bitStreamer.ReadBits(1);
                constraint_set2_flag = bitStreamer.ReadBits(1);
                constraint_set3_flag = bitStreamer.ReadBits(1);
                constraint_set4_flag = bitStreamer.ReadBits(1);
                constraint_set5_flag = bitStreamer.ReadBits(1);
                reserved_zero_2bits = bitStreamer.ReadBits(2);

                level_idc = bitStreamer.ReadBits(8);

                seq_parameter_set_id = GetNextExpGolomb(bitStreamer);
                // Only these profile ids carry chroma format, bit depths and scaling matrices. For
                // other profiles, chroma_format_idc stays 1 and the bit-depth offsets stay 0.
                if ((profile_idc == 100) || (profile_idc == 110) || (profile_idc == 122) || (profile_idc == 244) ||
                    (profile_idc == 44) || (profile_idc == 83) || (profile_idc == 86) || (profile_idc == 118)
                    || (profile_idc == 128))
                {
                    // separate_colour_plane_flag is present only for 4:4:4 (chroma_format_idc 3).
                    chroma_format_idc = GetNextExpGolomb(bitStreamer);
                    if (chroma_format_idc == 3)
                        separate_colour_plane_flag = bitStreamer.ReadBits(1);

                    bit_depth_luma_minus8 = GetNextExpGolomb(bitStreamer);
                    bit_depth_chroma_minus8 = GetNextExpGolomb(bitStreamer);

                    qpprime_y_zero_transform_bypass_flag = bitStreamer.ReadBits(1);

                    seq_scaling_matrix_present_flag = bitStreamer.ReadBits(1);

                    if (seq_scaling_matrix_present_flag != 0)
                    {
                        // The arrays are allocated only when a matrix is present. Ausgabe checks
                        // them for null, and lists whose flag is 0 stay null.
                        seq_scaling_list_present_flag = new int[8];
                        ScalingList4x4 = new int[12][];
                        ScalingList8x8 = new int[12][];

                        // Flags 0–5 select 16-entry 4x4 lists and flags 6–7 select 64-entry 8x8
                        // lists, stored at 8x8 index i − 6.
                        for (int i = 0; i < 8; i++)
                        {
                            seq_scaling_list_present_flag[i] = bitStreamer.ReadBit();
                            if (seq_scaling_list_present_flag[i] != 0)
                            {
                                // 4x4
                                if (i < 6)
                                    ReadScalingList(out ScalingList4x4[i], 16, bitStreamer);

                                // 8x8
                                else
                                    ReadScalingList(out ScalingList8x8[i - 6], 64, bitStreamer);
                            }
                        }
                    }
                }
                // MaxFrameNum is 2^(value + 4). Example: 0 gives 16, so frame_num is four bits
                // wide in slice headers.
                log2_max_frame_num_minus4 = sLog2_max_frame_num_minus4 = GetNextExpGolomb(bitStreamer);

                MaxFrameNum = 1 << (int) (sLog2_max_frame_num_minus4 + 4);

                // POC types 1 and 0 each have their own fields. The static copies for a type that
                // is not present keep whatever an earlier SPS stored.
                pic_order_cnt_type = sPic_order_cnt_type = GetNextExpGolomb(bitStreamer);

                if (sPic_order_cnt_type == 1)
                {
                    delta_pic_order_always_zero_flag = sDelta_pic_order_always_zero_flag = (short) bitStreamer.ReadBits(1);

                    offset_for_non_ref_pic = GetNextSignedExpGolomb(bitStreamer);
                    offset_for_top_to_bottom_field = GetNextSignedExpGolomb(bitStreamer);
                    // num_ref_frames_in_pic_order_cnt_cycle: 0..255
                    num_ref_frames_in_pic_order_cnt_cycle = CheckedRange(GetNextExpGolomb(bitStreamer), 255);

                    offset_for_ref_frame = new long[num_ref_frames_in_pic_order_cnt_cycle];

                    for (int i = 0; i < num_ref_frames_in_pic_order_cnt_cycle; i++)
                        offset_for_ref_frame[i] = GetNextSignedExpGolomb(bitStreamer);
                }

                if (sPic_order_cnt_type == 0)
                {
                    log2_max_pic_order_cnt_lsb_minus4 = sLog2_max_pic_order_cnt_lsb_minus4 =
                                                        GetNextExpGolomb(bitStreamer);

                    // Example: log2_max_pic_order_cnt_lsb_minus4 = 2 gives Max_pic_order_cnt 64
                    // and a 6-bit pic_order_cnt_lsb.
                    Max_pic_order_cnt = 1 << (int) (log2_max_pic_order_cnt_lsb_minus4 + 4);
                }

                Num_ref_frames = GetNextExpGolomb(bitStreamer);
                gaps_in_frame_num_value_allowed_flag = bitStreamer.ReadBits(1);
                Pic_width_in_mbs_minus1 = GetNextExpGolomb(bitStreamer);
                Pic_height_in_map_units_minus1 = GetNextExpGolomb(bitStreamer);

                // Written to the static as well, since Slice_header uses it to decide whether
                // field flags are present.
                Frame_mbs_only_flag = sFrame_mbs_only_flag = (short) bitStreamer.ReadBits(1);

                if (sFrame_mbs_only_flag == 0)
                    mb_adaptive_frame_field_flag = (short) bitStreamer.ReadBits(1);

                direct_8x8_inference_flag = bitStreamer.ReadBits(1);

                frame_cropping_flag = bitStreamer.ReadBits(1);

                // The four crop offsets are read only when cropping is on. Otherwise they stay 0.
                if (frame_cropping_flag != 0)
                {
                    Frame_crop_left_offset = GetNextExpGolomb(bitStreamer);
                    Frame_crop_right_offset = GetNextExpGolomb(bitStreamer);
                    Frame_crop_top_offset = GetNextExpGolomb(bitStreamer);
                    Frame_crop_bottom_offset = GetNextExpGolomb(bitStreamer);
                }

                vui_parameters_present_flag = (short) bitStreamer.ReadBits(1);

                // Without VUI, vui stays null.
                if (vui_parameters_present_flag == 0) return;

                vui = new Vui_parameters(bitStreamer);
            }

            /// <summary>
            /// Logs the parsed SPS. Profile, level and chroma ids outside the mapped sets are
            /// labelled "???".
            /// </summary>
            public void Ausgabe()
            {
                string h264_profil_idc =

                    profile_idc == 66 ? "baseline" :
                    profile_idc == 77 ? "main" :
                    profile_idc == 88 ? "extended" :
                    profile_idc == 100 ? "high" :
                    profile_idc == 110 ? "high 10" :
                    profile_idc == 122 ? "high 4:2:2 profile" :
                    profile_idc == 244 ? "high 4:4:4 predictive profile" :
                    profile_idc == 44 ? "CAVLC 4:4:4 intra profile" :
                    profile_idc == 83 ? "scalable baseline profile" :
                    profile_idc == 86 ? "scalable high profile" : "???";


                // Joins the names of the set flags and trims the final ", ", so an empty string
                // means no constraint flag is set.
                string constraint_flag =

                    (
                        (constraint_set0_flag != 0 ? "set0 flag, " : "")
                        +
                        (constraint_set1_flag != 0 ? "set1 flag, " : "")
                        +
                        (constraint_set2_flag != 0 ? "set2 flag, " : "")
                        +
                        (constraint_set3_flag != 0 ? "set3 flag, " : "")
                        +
                        (constraint_set4_flag != 0 ? "set4 flag, " : "")
                        +
                        (constraint_set5_flag != 0 ? "set5 flag, " : "")
                    )
                    .TrimEnd(',', ' ');

                string h264_level_idc =

                    level_idc == 40 ? "4" :
                    level_idc == 41 ? "4.1 (1080i - 1080p)" :
                    level_idc == 42 ? "4.2" :
                    level_idc == 50 ? "5" :
                    level_idc == 51 ? "5.1" : "???";


                string h264_chroma_format_idc =

                    chroma_format_idc == 0 ? "0 (monochro YCbCr)" :
                    chroma_format_idc == 1 ? "1 (4:2:0 YCbCr)" :
                    chroma_format_idc == 2 ? "2 (4:2:2 YCbCr)" :
                    chroma_format_idc == 3 ? "3 (4:4:4 YCbCr)" : "???";


                Log.Write(
                    @"profile_idc:" + profile_idc + " (" + h264_profil_idc + ")\r\n" +
                    @"constraint_set_flags:" + constraint_flag + "\r\n" +
                    @"level_idc:" + level_idc + " (" + h264_level_idc + ")\r\n" +
                    @"seq_parameter_set_id:" + seq_parameter_set_id + "\r\n"
                    );

                Log.Write(
                    @"chroma_format_idc:" + chroma_format_idc + " (" + h264_chroma_format_idc + ")" + "\r\n" +
                    @"luma_bit_depth:" + (bit_depth_luma_minus8 + 8) + " Bit (" + bit_depth_luma_minus8 + ")\r\n" +
                    @"chroma_bit_depth:" + (bit_depth_chroma_minus8 + 8) + " Bit (" + bit_depth_chroma_minus8 + ")"
                    );


                Log.Write(@"ScalingList4x4:");

                if (ScalingList4x4 != null)
                    for (int i = 0; i < 6; i++)
                    {
                        if (ScalingList4x4[i] == null) continue;

                        for (int j = 0; j < 16; j++)
                            Log.Write(@"" + ScalingList4x4[i][j] + ", ");
                    }

                Log.Write("\r\nScalingList8x8:");

                if (ScalingList8x8 != null)
                    for (int i = 0; i < 6; i++)
                    {
                        if (ScalingList8x8[i] == null) continue;

                        for (int j = 0; j < 64; j++)
                            Log.Write(@"" + ScalingList8x8[i][j] + ", ");
                    }


                // Math.Log(…, 2) turns the stored maxima back into exponents. For example,
                // MaxFrameNum 16 logs as 4.
                Log.Write(
                    "\r\nlog2_max_frame_num_minus4:" + sLog2_max_frame_num_minus4 + @"(" +
                    Math.Log(MaxFrameNum, 2) + ")\r\n" +
                    @"pic_order_cnt_type:" + sPic_order_cnt_type + "\r\n" +
                    @"delta_pic_order_always_zero_flag:" + sDelta_pic_order_always_zero_flag + "\r\n" +
                    @"log2_max_pic_order_cnt_lsb_minus4:" + sLog2_max_pic_order_cnt_lsb_minus4 + " (" +
                    Math.Log(Max_pic_order_cnt, 2) + ")\r\n" +
                    @"num_ref_frames:" + Num_ref_frames + "\r\n" +
                    @"gaps_in_frame_num_value_allowed_flag:" + gaps_in_frame_num_value_allowed_flag + "\r\n" +
                    @"pic_width_in_mbs_minus1:" + Pic_width_in_mbs_minus1 + "\r\n" +
                    @"pic_height_in_map_units_minus1:" + Pic_height_in_map_units_minus1 + "\r\n" +
                    @"frame_mbs_only_flag:" + Frame_mbs_only_flag + "\r\n" +
                    @"direct_8x8_inference_flag:" + direct_8x8_inference_flag
                    );

                Log.Write(
                    @"frame_cropping_flag:" + frame_cropping_flag + "\r\n" +
                    @"frame_crop_left_offset:" + Frame_crop_left_offset + "\r\n" +
                    @"frame_crop_right_offset:" + Frame_crop_right_offset + "\r\n" +
                    @"frame_crop_top_offset:" + Frame_crop_top_offset + "\r\n" +
                    @"frame_crop_bottom_offset:" + Frame_crop_bottom_offset + "\r\n" +
                    @"vui_parameters_present_flag:" + vui_parameters_present_flag
                    );

                // Vui is only non-null when the flag was set, so this guard keeps the call from
                // dereferencing null.
                if (vui_parameters_present_flag == 0) return;

                Vui.Ausgabe();
            }

            public long Pic_width_in_mbs_minus1 { get; private set; }

            public long Pic_height_in_map_units_minus1 { get; private set; }

            public short Frame_mbs_only_flag { get; private set; }

            public Vui_parameters Vui
            {
                get { return vui; }
            }

            public long Num_ref_frames { get; private set; }

            public long Chroma_format_idc
            {
                get { return chroma_format_idc; }
            }

            public long Frame_crop_left_offset { get; private set; }

            public long Frame_crop_right_offset { get; private set; }

            public long Frame_crop_top_offset { get; private set; }

            public long Frame_crop_bottom_offset { get; private set; }

            /// <summary>
            /// Only valid when VUI was present. Otherwise Vui is null and this getter throws
            /// NullReferenceException.
            /// </summary>
            public long Vui_aspect_ratio_idc
            {
                get { return Vui.Aspect_ratio_idc; }
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Implements the scaling_list() delta decoding. Deltas are read only while next_scale
            /// is non-zero. After that, each entry repeats the last value.
            /// </summary>
            private void ReadScalingList(out int[] scalingList, int size, BitStreamer bitStreamer)
            {
                scalingList = new int[size];

                int last_scale = 8;
                int next_scale = 8;

                for (int i = 0; i < size; i++)
                {
                    if (next_scale != 0)
                    {
                        long delta_scale = GetNextSignedExpGolomb(bitStreamer);

                        // Adding 256 before the modulo keeps the result in 0..255 for negative
                        // deltas. Example: last 8 with delta −10 gives (8 − 10 + 256) % 256 = 254.
                        next_scale = (int) ((last_scale + delta_scale + 256)%256);
                    }

                    // A next_scale of 0 stops further delta reads. Example: deltas 0 and −8 give
                    // entries 8, 8, and then every remaining entry is 8.
                    scalingList[i] = last_scale = next_scale == 0 ? last_scale : next_scale;
                }
            }

            #endregion

            #region Private Fields

            // u(8)
            private readonly long profile_idc;

            // u(1) + u(1) + u(1) + u(1) + u(1) + u(1) + u(2)
            private readonly long constraint_set0_flag;
            private readonly long constraint_set1_flag;
            private readonly long constraint_set2_flag;
            private readonly long constraint_set3_flag;
            private readonly long constraint_set4_flag;
            private readonly long constraint_set5_flag;
            private readonly long reserved_zero_2bits;
            // u(8)
            private readonly long level_idc;
            // ue(v)
            private readonly long seq_parameter_set_id;
            private long chroma_format_idc = 1; // 4:2:0 where the profile does not send it
            private long bit_depth_chroma_minus8;
            private long bit_depth_luma_minus8;
            private long separate_colour_plane_flag;
            private long qpprime_y_zero_transform_bypass_flag;
            private int[][] ScalingList4x4;
            private int[][] ScalingList8x8;
            private long seq_scaling_matrix_present_flag;
            private int[] seq_scaling_list_present_flag;
            private long log2_max_frame_num_minus4;
            private long pic_order_cnt_type;
            private long offset_for_non_ref_pic;
            private long offset_for_top_to_bottom_field;
            private long num_ref_frames_in_pic_order_cnt_cycle;
            private long[] offset_for_ref_frame;
            private short delta_pic_order_always_zero_flag;
            private long log2_max_pic_order_cnt_lsb_minus4;

            private long gaps_in_frame_num_value_allowed_flag;
            private long direct_8x8_inference_flag;
            // u(1)
            private short mb_adaptive_frame_field_flag;
            private long frame_cropping_flag;

            private Vui_parameters vui;

            // u(1)
            private short vui_parameters_present_flag;

            #endregion

            #region Public Fields

            /// <summary>
            /// Static copies written by the latest SPS constructor and read by every later
            /// Slice_header.
            /// </summary>
            public static short sFrame_mbs_only_flag { get; private set; }

            public static long sLog2_max_frame_num_minus4 { get; set; }

            public static long sPic_order_cnt_type { get; private set; }

            public static long sLog2_max_pic_order_cnt_lsb_minus4 { get; private set; }

            public static short sDelta_pic_order_always_zero_flag { get; set; }

            /// <summary>
            /// Upper limits that Slice_header compares its predicted next values against before
            /// wrapping them to 0.
            /// </summary>
            public static long MaxFrameNum { get; set; }

            public static long Max_pic_order_cnt { get; set; }

            #endregion
        }

        #endregion

        #region Nested type: Slice_header

        /// <summary>
        /// Reads the leading slice header fields using the static SPS values, then updates the
        /// static predictions for the next frame_num and POC lsb.
        /// </summary>
        public class Slice_header
        {
            /// <summary>
            /// Shared by all instances, so each slice header's prediction carries into the next.
            /// </summary>
            public static long Next_pic_order_cnt_lsb;
            public static long Next_frame_num;

            #region Public Methods

            /// <summary>
            /// nal_unit_type chooses whether idr_pic_id is read (type 5) and drives the prediction
            /// logic.
            /// </summary>
            public Slice_header(BitStreamer bitStreamer, int nal_unit_type)
            {
                first_mb_in_slice = GetNextExpGolomb(bitStreamer);
                slice_type = GetNextExpGolomb(bitStreamer);
                pic_parameter_set_id = GetNextExpGolomb(bitStreamer);
                // frame_num width is log2_max_frame_num_minus4 + 4 bits, taken from the last
                // parsed SPS.
                frame_num = bitStreamer.ReadBits((int) (Seq_parameter_set_rbsp.sLog2_max_frame_num_minus4 + 4));


                // Field flags exist only when the SPS allows field coding. bottom_field_flag
                // follows only for field pictures.
                if (Seq_parameter_set_rbsp.sFrame_mbs_only_flag == 0)
                {
                    field_pic_flag = bitStreamer.ReadBits(1);

                    if (field_pic_flag == 1)
                        bottom_field_flag = bitStreamer.ReadBits(1);
                }


                if (nal_unit_type == 5)
                    idr_pic_id = GetNextExpGolomb(bitStreamer);

                CalculateNextCounts(nal_unit_type, bitStreamer);
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// temp is the nal_unit_type. POC type 2 handles everything and returns early, and
            /// other types continue to the generic updates below.
            /// </summary>
            private void CalculateNextCounts(long temp, BitStreamer bitStreamer)
            {
                // entweder haben wir entweder die FrameNum oder FrameNum + 1 in vorhandenen PPS-Slice
                if (Seq_parameter_set_rbsp.sPic_order_cnt_type == 0)
                {
                    // The lsb width comes from the static SPS value. The prediction is the read
                    // lsb plus one, wrapped to 0 when it exceeds Max_pic_order_cnt.
                    pic_order_cnt_lsb =
                        bitStreamer.ReadBits((int) (Seq_parameter_set_rbsp.sLog2_max_pic_order_cnt_lsb_minus4 + 4));

                    Next_pic_order_cnt_lsb = pic_order_cnt_lsb + 1;

                    if (Next_pic_order_cnt_lsb > Seq_parameter_set_rbsp.Max_pic_order_cnt)
                        Next_pic_order_cnt_lsb = 0;
                }

                // Maps nal types 5–9 onto 0–4 and uses temp / 5 as a one-bit offset. Example: nal
                // type 5 gives temp0 0 and offset 1, so Next_frame_num = 1 + 1 = 2.
                if (Seq_parameter_set_rbsp.sPic_order_cnt_type == 2)
                {
                    long temp0;

                    if (Seq_parameter_set_rbsp.sDelta_pic_order_always_zero_flag == 0)
                        temp0 = temp >= 5 ? temp - 5 : temp;

                    else
                        temp0 = temp == 5 ? 0 : temp >= 5 ? temp - 5 : temp;

                    Frame_num_offset = (int) (temp/5 & 0x01);

                    // A temp0 outside 0–4 leaves the previous static Next_frame_num, which then
                    // still gets the offset added.
                    switch (temp0)
                    {
                        case 0:
                            Next_frame_num = 1;
                            break;
                        case 1:
                            Next_frame_num = 1;
                            pic_order_cnt_lsb = 2 + Frame_num_offset;
                            break;
                        case 2:
                            Next_frame_num = 2;
                            break;
                        case 3:
                            Next_frame_num = 2;
                            pic_order_cnt_lsb = 2 + Frame_num_offset + 2;
                            break;
                        case 4:
                            Next_frame_num = 3;
                            break;
                    }

                    Next_frame_num = Next_frame_num + Frame_num_offset;

                    if (Next_frame_num > Seq_parameter_set_rbsp.MaxFrameNum)
                        Next_frame_num = 0;

                    return;
                }

                // For nal_unit_type 0, another field of POC lsb width is read and its value
                // recorded as Pic_order_cnt_lsb_offset.
                if (temp == 0)
                {
                    pic_order_cnt_lsb =
                        bitStreamer.ReadBits((int) (Seq_parameter_set_rbsp.sLog2_max_pic_order_cnt_lsb_minus4 + 4));
                    Pic_order_cnt_lsb_offset = (int) pic_order_cnt_lsb;
                }

                // For a non-IDR slice under POC type 0, a read lsb that equals the prediction
                // pushes the prediction two further and sets Frame_num_offset to 1.
                if ((temp == 1) &&
                    (Seq_parameter_set_rbsp.sPic_order_cnt_type == 0) &&
                    (Next_pic_order_cnt_lsb == pic_order_cnt_lsb)
                    )
                {
                    Frame_num_offset = 1;
                    Next_pic_order_cnt_lsb += 2;
                    Pic_order_cnt_lsb_offset = (int) Next_pic_order_cnt_lsb;
                }

                if (Next_pic_order_cnt_lsb > Seq_parameter_set_rbsp.Max_pic_order_cnt)
                    Next_pic_order_cnt_lsb = 0;


                // Type 0 resets the frame_num prediction to 1. Type 1 under POC type 0 advances it
                // by 2, and both wrap to 0 past MaxFrameNum.
                if (temp == 0)
                {
                    Next_frame_num = 1;
                }

                if ((temp == 1) &&
                    (Seq_parameter_set_rbsp.sPic_order_cnt_type == 0)
                    )
                {
                    Next_frame_num += 2;
                }

                if (Next_frame_num > Seq_parameter_set_rbsp.MaxFrameNum)
                    Next_frame_num = 0;
            }

            #endregion

            #region Private Fields

            // ue(v)
            private long first_mb_in_slice;
            // ue(v)
            private long slice_type;

            private long pic_parameter_set_id;
            private long frame_num;
            private long field_pic_flag;
            private long bottom_field_flag;

            private long idr_pic_id;
            private long pic_order_cnt_lsb;
            private long[] delta_pic_order_cnt = new long[2];

            private long redundant_pic_cnt;
            private short direct_spatial_mv_pred_flag;

            private long adaptive_ref_pic_marking_mode_flag;

            #endregion

            #region Public Fields

            public long First_mb_in_slice
            {
                get { return first_mb_in_slice; }
            }

            public long Slice_type
            {
                get { return slice_type; }
            }

            public long Frame_num
            {
                get { return frame_num; }
            }

            public long Pic_order_cnt_lsb
            {
                get { return pic_order_cnt_lsb; }
            }

            /// <summary>
            /// 0 unless set by the POC type 2 path or the prediction match above. It stays 0 when
            /// neither applies.
            /// </summary>
            public int Frame_num_offset { get; private set; }

            public int Pic_order_cnt_lsb_offset { get; private set; }

            #endregion
        }

        #endregion

        #region Nested type: pic_parameter_set_rbsp

        /// <summary>
        /// Reads pic_parameter_set_rbsp() up to redundant_pic_cnt_present_flag and publishes two
        /// flags statically.
        /// </summary>
        public class pic_parameter_set_rbsp
        {
            #region Public Methods

            public pic_parameter_set_rbsp(BitStreamer bitStreamer)
            {
                pic_parameter_set_id = GetNextExpGolomb(bitStreamer);
                seq_parameter_set_id = GetNextExpGolomb(bitStreamer);

                entropy_coding_mode_flag = bitStreamer.ReadBits(1) == 1;

                sPic_order_present_flag =
                    pic_order_present_flag =
                    (short) bitStreamer.ReadBits(1);

                // num_slice_groups_minus1: 0..7
                num_slice_groups_minus1 = CheckedRange(GetNextExpGolomb(bitStreamer), 7);

                if (num_slice_groups_minus1 > 0)
                {
                    slice_group_map_type = GetNextExpGolomb(bitStreamer);

                    // Map type 1 reads nothing extra. Types 3–5 share the direction and rate
                    // fields.
                    switch ((int) slice_group_map_type)
                    {
                        case 0:
                            // The arrays get ten spare entries beyond the group count. Type 0
                            // reads one run length per group, num_slice_groups_minus1 + 1 in all.
                            run_length_minus1 = new long[num_slice_groups_minus1 + 10];

                            for (int iGroup = 0; iGroup <= num_slice_groups_minus1; iGroup++)
                                run_length_minus1[iGroup] = GetNextExpGolomb(bitStreamer);

                            break;

                        case 2:
                            top_left = new long[num_slice_groups_minus1 + 10];
                            bottom_right = new long[num_slice_groups_minus1 + 10];

                            for (int iGroup = 0; iGroup < num_slice_groups_minus1; iGroup++)
                            {
                                top_left[iGroup] = GetNextExpGolomb(bitStreamer);
                                bottom_right[iGroup] = GetNextExpGolomb(bitStreamer);
                            }

                            break;

                        case 3:
                        case 4:
                        case 5:
                            slice_group_change_direction_flag = bitStreamer.ReadBits(1) == 1;
                            slice_group_change_rate_minus1 = GetNextExpGolomb(bitStreamer);
                            break;

                        case 6:
                            // höchstens MaxFS (Table A-1) Makroblöcke pro Bild
                            pic_size_in_map_units_minus1 = CheckedRange(GetNextExpGolomb(bitStreamer), 139264 - 1);

                            // The map size is checked first, so the array is at most MaxFS + 9
                            // entries.
                            slice_group_id = new long[pic_size_in_map_units_minus1 + 10];

                            // Each id takes ceil(log2(groups)) bits. Example: 3 groups give
                            // ceil(log2 3) = 2 bits, and 4 groups also give 2.
                            for (int i = 0; i <= pic_size_in_map_units_minus1; i++)
                                slice_group_id[i] = bitStreamer.ReadBits((int)
                                                                        Math.Ceiling(Math.Log(num_slice_groups_minus1 + 1,
                                                                                     2)));
                            break;
                    }
                }

                num_ref_idx_l0_default_active_minus1 = GetNextExpGolomb(bitStreamer);
                num_ref_idx_l1_default_active_minus1 = GetNextExpGolomb(bitStreamer);

                weighted_pred_flag = bitStreamer.ReadBits(1) == 1;
                weighted_bipred_idc = bitStreamer.ReadBits(2);

                pic_init_qp_minus26 = GetNextExpGolomb(bitStreamer);
                pic_init_qs_minus26 = GetNextExpGolomb(bitStreamer);

                chroma_qp_index_offset = GetNextExpGolomb(bitStreamer);

                deblocking_filter_control_present_flag = bitStreamer.ReadBits(1) == 1;
                constrained_intrapred_flag = bitStreamer.ReadBits(1) == 1;

                // The static copy is overwritten by every PPS parsed, so it reflects the latest
                // one.
                redundant_pic_cnt_present_flag = sRedundant_pic_cnt_present_flag = (short) bitStreamer.ReadBits(1);
            }

            #endregion

            #region Private Fields

            private long pic_parameter_set_id;
            private long seq_parameter_set_id;

            private bool entropy_coding_mode_flag;

            private long num_slice_groups_minus1;
            private long slice_group_map_type;
            private long[] run_length_minus1;
            private long[] top_left;
            private long[] bottom_right;
            private bool slice_group_change_direction_flag;
            private long slice_group_change_rate_minus1;
            private long pic_size_in_map_units_minus1;
            private long[] slice_group_id;
            private long num_ref_idx_l0_default_active_minus1;
            private long num_ref_idx_l1_default_active_minus1;
            private bool weighted_pred_flag;
            private long weighted_bipred_idc;
            private long pic_init_qp_minus26;
            private long pic_init_qs_minus26;
            private long chroma_qp_index_offset;
            private bool deblocking_filter_control_present_flag;
            private bool constrained_intrapred_flag;

            private short pic_order_present_flag;

            private short redundant_pic_cnt_present_flag;

            #endregion

            #region Public Fields

            public static short sPic_order_present_flag { get; set; }

            public static short sRedundant_pic_cnt_present_flag { get; set; }

            #endregion
        }

        #endregion

        #region Nested type: Vui_parameters

        /// <summary>
        /// Reads vui_parameters() up to and including the VUI HRD parameters. It also publishes
        /// video_format to the outer static Video_Format and may force the full-range flag.
        /// </summary>
        public class Vui_parameters
        {
            #region Public Methods

            public Vui_parameters(BitStreamer bitStreamer)
            {
                aspect_ratio_info_present_flag = (short) bitStreamer.ReadBits(1);

                if (aspect_ratio_info_present_flag != 0)
                {
                    Aspect_ratio_idc = bitStreamer.ReadBits(8);

                    // aspect_ratio_idc 255 (Extended_SAR) is the only value followed by explicit
                    // 16-bit SAR width and height.
                    if (Aspect_ratio_idc == 255)
                    {
                        sar_width = bitStreamer.ReadBits(16);
                        sar_height = bitStreamer.ReadBits(16);
                    }
                }

                overscan_info_present_flag = (short) bitStreamer.ReadBits(1);

                if (overscan_info_present_flag != 0)
                {
                    overscan_appropriate_flag = (short) bitStreamer.ReadBits(1);
                }

                video_signal_type_present_flag = (short) bitStreamer.ReadBits(1);

                // Without a signal type, video_format stays 0, and 0 is what gets published to
                // Video_Format.
                if (video_signal_type_present_flag != 0)
                {
                    video_format = bitStreamer.ReadBits(3);
                    video_full_range_flag = (short) bitStreamer.ReadBits(1);

                    colour_description_present_flag = (short) bitStreamer.ReadBits(1);

                    if (colour_description_present_flag == 1)
                    {
                        colour_primaries = bitStreamer.ReadBits(8);
                        transfer_characteristics = bitStreamer.ReadBits(8);
                        matrix_coefficients = bitStreamer.ReadBits(8);
                    }
                }

                chroma_loc_info_present_flag = (short) bitStreamer.ReadBits(1);

                if (chroma_loc_info_present_flag != 0)
                {
                    chroma_sample_loc_type_top_field = GetNextExpGolomb(bitStreamer);

                    chroma_sample_loc_type_bottom_field = GetNextExpGolomb(bitStreamer);
                }

                Timing_info_present_flag = (short) bitStreamer.ReadBits(1);

                // Two 32-bit counters followed by the fixed frame rate flag, all present only when
                // timing info is.
                if (Timing_info_present_flag != 0)
                {
                    Num_units_in_tick = bitStreamer.ReadBits(32);
                    Time_scale = bitStreamer.ReadBits(32);

                    Fixed_frame_rate_flag = (short) bitStreamer.ReadBits(1);
                }

                nal_hrd_parameters_present_flag = (short) bitStreamer.ReadBits(1);

                // Keeps the value as parsed before the override below, so callers can still see
                // the original.
                Old_Video_full_range_flag = video_full_range_flag;

                // When the static switch is on, every VUI parsed afterwards reports full range
                // (1), and Ausgabe logs that forced value.
                if (Reset_Video_full_range_flag) { video_full_range_flag = 1; }

                Video_Format = (int)video_format;

                // The NAL and VCL HRD blocks each have their own flag, and each present block is
                // parsed by a separate Hrd_parameters.
                if (nal_hrd_parameters_present_flag != 0)
                {
                    nal_hrd_parameters = new Hrd_parameters(bitStreamer);
                }

                vcl_hrd_parameters_present_flag = (short) bitStreamer.ReadBits(1);

                if (vcl_hrd_parameters_present_flag == 1)
                {
                    vcl_hrd_parameters = new Hrd_parameters(bitStreamer);
                }
            }

            /// <summary>
            /// Logs the VUI fields, including any HRD blocks that are present.
            /// </summary>
            public void Ausgabe()
            {
                Log.Write(
                    @"aspect_ratio_info_present_flag:" + aspect_ratio_info_present_flag + "\r\n" + @"aspect_ratio_idc:" +
                    Aspect_ratio_idc + "\r\n" +
                    @"sar_width:" + sar_width + "\r\n" + @"sar_height:" + sar_height
                    );

                Log.Write(
                    @"overscan_info_present_flag:" + overscan_info_present_flag + "\r\n" +
                    @"overscan_appropriate_flag:" + overscan_appropriate_flag
                    );

                Log.Write(
                    @"video_signal_type_present_flag:" + video_signal_type_present_flag + "\r\n" +
                    @"video_format:" + video_format + "\r\n" + @"video_full_range_flag:" + video_full_range_flag + "\r\n" +
                    @"colour_description_present_flag:" + colour_description_present_flag + "\r\n" +
                    @"colour_primaries:" + colour_primaries + "\r\n" + @"transfer_characteristics:" +
                    transfer_characteristics + "\r\n" + @"matrix_coefficients:" + matrix_coefficients
                    );

                Log.Write(
                    @"chroma_loc_info_present_flag:" + chroma_loc_info_present_flag + "\r\n" +
                    @"chroma_sample_loc_type_top_field:" + chroma_sample_loc_type_top_field + "\r\n" +
                    @"chroma_sample_loc_type_bottom_field:" + chroma_sample_loc_type_bottom_field
                    );

                Log.Write(
                    @"timing_info_present_flag:" + Timing_info_present_flag + "\r\n" +
                    @"num_units_in_tick:" + Num_units_in_tick + "\r\n" + @"time_scale:" + Time_scale + "\r\n" +
                    @"fixed_frame_rate_flag:" + Fixed_frame_rate_flag
                    );

                Log.Write(
                    @"nal_hrd_parameters_present_flag:" + nal_hrd_parameters_present_flag
                    );

                if (nal_hrd_parameters_present_flag != 0)
                {
                    nal_hrd_parameters.Ausgabe();
                }

                Log.Write(
                    @"vcl_hrd_parameters_present_flag:" + vcl_hrd_parameters_present_flag
                    );

                if (vcl_hrd_parameters_present_flag == 1)
                {
                    vcl_hrd_parameters.Ausgabe();
                }
            }

            public long Aspect_ratio_idc { get; private set; }

            public short Timing_info_present_flag { get; private set; }

            public long Num_units_in_tick { get; private set; }

            public long Time_scale { get; private set; }

            public short Fixed_frame_rate_flag { get; private set; }

            public short Old_Video_full_range_flag { get; private set; }

            #endregion

            #region Private Fields

            // u(1)
            private short aspect_ratio_info_present_flag;

            private long sar_width;
            private long sar_height;

            // u(1)
            private short overscan_info_present_flag;

            private short overscan_appropriate_flag;

            // u(1)
            private short video_signal_type_present_flag;

            // u(3)
            private long video_format;

            // u(1)
            private short video_full_range_flag;
            // u(1)
            private short colour_description_present_flag;

            private long colour_primaries;
            private long transfer_characteristics;
            private long matrix_coefficients;
            // u(1)
            private short chroma_loc_info_present_flag;

            // ue(v)
            private long chroma_sample_loc_type_top_field;

            // ue(v)
            private long chroma_sample_loc_type_bottom_field;

            // u(1)
            private short nal_hrd_parameters_present_flag;

            private Hrd_parameters nal_hrd_parameters;
            // u(1)
            private short vcl_hrd_parameters_present_flag;

            private Hrd_parameters vcl_hrd_parameters;

            // u(1)
            private short low_delay_hrd_flag;
            // u(1)
            private short pic_struct_present_flag;
            // u(1)
            private short bitstream_restriction_flag;
            // u(1)
            private short motion_vectors_over_pic_boundaries_flag;
            // ue(v)
            private long max_bytes_per_pic_denom;
            // ue(v)
            private long max_bits_per_mb_denom;
            // ue(v)
            private long log2_max_mv_length_horizontal;
            // ue(v)
            private long log2_max_mv_length_vertical;
            // ue(v)
            private long num_reorder_frames;
            // ue(v)
            private long max_dec_frame_buffering;

            #endregion
        }

        #endregion
    }
}
