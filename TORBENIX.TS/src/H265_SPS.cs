using System.Collections.Generic;
using System.Linq;
using TORBENIX.Basics;

namespace TORBENIX.TS
{
	public class H265_SPS
	{
		/// <summary>
		/// Aspect ratio index meaning an explicit width and height follow.
		/// </summary>
		public const long Extended_SAR = 255L;
		private bool _isDependent;
		public int sps_video_parameter_set_id;
		public int sps_max_sub_layers_minus1;
		public bool sps_temporal_id_nesting_flag;

		public int sps_seq_parameter_set_id;

		public int chroma_format_idc;
		public bool separate_colour_plane_flag;

		public long pic_width_in_luma_samples;
		public long pic_height_in_luma_samples;

		public bool conformance_window_flag;

		public long conf_win_left_offset;
		public long conf_win_right_offset;
		public long conf_win_top_offset;
		public long conf_win_bottom_offset;

		public long bit_depth_luma_minus8;
		public long bit_depth_chroma_minus8;

		public long log2_max_pic_order_cnt_lsb_minus4;
		public bool sps_sub_layer_ordering_info_present_flag;

		public long log2_min_luma_coding_block_size_minus3;
		public long log2_diff_max_min_luma_coding_block_size;

		public bool vui_parameters_present_flag;
		public bool vui_video_signal_type_present_flag;
		public long vui_video_format;

		public bool vui_timing_info_present_flag;
		public long vui_num_units_in_tick;
		public long vui_time_scale;

		public Timestamp vui_frame_duration;

		public int FPS;

		public H265_SPS(BitStreamer streamer, bool throwEx)
		{
			ParseSps(streamer);
		}

		private void ParseSps(BitStreamer streamer)
		{
			sps_video_parameter_set_id = (int)streamer.ReadBits(4);
			sps_max_sub_layers_minus1 = (int)streamer.ReadBits(3);
			sps_temporal_id_nesting_flag = streamer.ReadFlag();

			// profile_tier_level: the general profile (88 bits) and level (8 bits), then the two
			// present flags of each sub-layer, padding to eight, and the sub-layers' profiles and levels.
			streamer.ReadBits(96);
			var subLayerFlags = new long[sps_max_sub_layers_minus1];
			for (var i = 0; i < sps_max_sub_layers_minus1; i++)
				subLayerFlags[i] = streamer.ReadBits(2);
			if (sps_max_sub_layers_minus1 > 0)
				streamer.ReadBits(2 * (8 - sps_max_sub_layers_minus1));
			for (var i = 0; i < sps_max_sub_layers_minus1; i++)
				streamer.ReadBits(((subLayerFlags[i] & 2) != 0 ? 88 : 0) + ((subLayerFlags[i] & 1) != 0 ? 8 : 0));

			// From here the numbers are Exp-Golomb codes (ue(v)).
			sps_seq_parameter_set_id = (int)ParsingH264.GetNextExpGolomb(streamer);
			chroma_format_idc = (int)ParsingH264.GetNextExpGolomb(streamer);

			if (chroma_format_idc == 3)
			{
				separate_colour_plane_flag = streamer.ReadFlag();
			}
			pic_width_in_luma_samples = ParsingH264.GetNextExpGolomb(streamer);
			pic_height_in_luma_samples = ParsingH264.GetNextExpGolomb(streamer);
			conformance_window_flag = streamer.ReadFlag();

			if (conformance_window_flag)
			{
				conf_win_left_offset = ParsingH264.GetNextExpGolomb(streamer);
				conf_win_right_offset = ParsingH264.GetNextExpGolomb(streamer);
				conf_win_top_offset = ParsingH264.GetNextExpGolomb(streamer);
				conf_win_bottom_offset = ParsingH264.GetNextExpGolomb(streamer);
			}

			bit_depth_luma_minus8 = ParsingH264.GetNextExpGolomb(streamer);
			bit_depth_chroma_minus8 = ParsingH264.GetNextExpGolomb(streamer);
			log2_max_pic_order_cnt_lsb_minus4 = ParsingH264.GetNextExpGolomb(streamer);

			sps_sub_layer_ordering_info_present_flag = streamer.ReadFlag();

			// With the flag set sps_max_sub_layers_minus1 + 1 entries are read; without it, only
			// one (the highest sub-layer's).
			var num = sps_sub_layer_ordering_info_present_flag ? sps_max_sub_layers_minus1 : 0;

			for (var i = 0; i <= num; i++)
			{
				ParsingH264.GetNextExpGolomb(streamer);
				ParsingH264.GetNextExpGolomb(streamer);
				ParsingH264.GetNextExpGolomb(streamer);
			}
			log2_min_luma_coding_block_size_minus3 = ParsingH264.GetNextExpGolomb(streamer);
			log2_diff_max_min_luma_coding_block_size = ParsingH264.GetNextExpGolomb(streamer);

			// Transform block sizes and hierarchy depths, the scaling list, AMP and SAO flags, PCM.
			for (var i = 0; i < 4; i++)
				ParsingH264.GetNextExpGolomb(streamer);
			// Scaling list data: per size and matrix a predicted delta, or the coefficients (with a DC
			// one from 16x16 up) as se(v).
			if (streamer.ReadFlag() && streamer.ReadFlag())
				for (var sizeId = 0; sizeId < 4; sizeId++)
					for (var matrixId = 0; matrixId < 6; matrixId += sizeId == 3 ? 3 : 1)
						if (!streamer.ReadFlag())
							ParsingH264.GetNextExpGolomb(streamer);
						else
							for (var k = sizeId > 1 ? -1 : 0; k < System.Math.Min(64, 1 << (4 + (sizeId << 1))); k++)
								ParsingH264.GetNextSignedExpGolomb(streamer);
			streamer.ReadBits(2);
			if (streamer.ReadFlag())
			{
				streamer.ReadBits(8);
				ParsingH264.GetNextExpGolomb(streamer);
				ParsingH264.GetNextExpGolomb(streamer);
				streamer.ReadFlag();
			}

			// Short-term reference picture sets, each as its delta POCs: negative ones nearest first,
			// then positive ones. A set predicted from the one before it takes that set's deltas
			// plus deltaRps, and deltaRps itself, wherever its flags say so.
			var sets = new List<long>[ParsingH264.GetNextExpGolomb(streamer)];
			for (var i = 0; i < sets.Length; i++)
			{
				var deltas = new List<long>();
				if (i != 0 && streamer.ReadFlag())
				{
					var deltaRps = (streamer.ReadFlag() ? -1 : 1) * (ParsingH264.GetNextExpGolomb(streamer) + 1);
					for (var j = 0; j <= sets[i - 1].Count; j++)
					{
						var dPoc = (j < sets[i - 1].Count ? sets[i - 1][j] : 0) + deltaRps;
						if ((streamer.ReadFlag() || streamer.ReadFlag()) && dPoc != 0)
							deltas.Add(dPoc);
					}
				}
				else
				{
					var negative = ParsingH264.GetNextExpGolomb(streamer);
					var positive = ParsingH264.GetNextExpGolomb(streamer);
					for (long j = 0, poc = 0; j < negative + positive; j++)
					{
						poc = (j == negative ? 0 : poc) + (j < negative ? -1 : 1) * (ParsingH264.GetNextExpGolomb(streamer) + 1);
						streamer.ReadFlag();
						deltas.Add(poc);
					}
				}
				sets[i] = deltas.Where(d => d < 0).OrderByDescending(d => d).Concat(deltas.Where(d => d > 0).OrderBy(d => d)).ToList();
			}

			// Long-term reference pictures (POC lsb and a flag each), temporal MVP and strong intra
			// smoothing.
			if (streamer.ReadFlag())
			{
				var longTermPics = ParsingH264.GetNextExpGolomb(streamer);
				for (var i = 0; i < longTermPics; i++)
					streamer.ReadBits((int)log2_max_pic_order_cnt_lsb_minus4 + 4 + 1);
			}
			streamer.ReadBits(2);

			vui_parameters_present_flag = streamer.ReadFlag();

			if (!vui_parameters_present_flag)
			{
				return;
			}

			// Only the video signal and flag fields are stored; everything after is read just to
			// advance the position.
			ParseVui(this, sps_max_sub_layers_minus1, pic_width_in_luma_samples, streamer);
		}

		private void ParseVui(H265_SPS sps, int maxSubLayersMinus1, long picWidth, BitStreamer streamer)
		{
			// Aspect ratio (an explicit width and height follow Extended_SAR) and overscan.
			if (streamer.ReadFlag() && streamer.ReadBits(8) == Extended_SAR)
				streamer.ReadBits(32);
			if (streamer.ReadFlag())
				streamer.ReadFlag();

			vui_video_signal_type_present_flag = streamer.ReadFlag();

			if (vui_video_signal_type_present_flag)
			{
				// video_format (3 bits), the full range flag, and the colour description
				// (primaries, transfer and matrix, 8 bits each) when its flag is set.
				vui_video_format = streamer.ReadBits(3);
				streamer.ReadBits(1);

				if (streamer.ReadFlag())
				{
					streamer.ReadBits(24);
				}

				if (streamer.ReadFlag())
				{
					streamer.ReadBits(32);
					streamer.ReadBit();
					streamer.ReadBit();
					streamer.ReadBit();
				}
			}

			if (streamer.ReadFlag())
			{
				streamer.ReadBits(32);
				streamer.ReadBits(32);
				streamer.ReadBits(32);

				if (streamer.ReadFlag())
				{
					streamer.ReadBits(32);
				}

				if (streamer.ReadFlag())
				{
					streamer.ReadBits(32);
					streamer.ReadBits(32);
					streamer.ReadBits(32);
				}
			}

			if (streamer.ReadFlag())
			{
				BitReaderHelpers.ReadUInt32(streamer);
				BitReaderHelpers.ReadUInt32(streamer);
			}

			if (streamer.ReadFlag())
			{
				streamer.ReadBit();
				streamer.ReadBit();
				streamer.ReadBit();
				streamer.ReadBit();
				streamer.ReadBit();

				if (streamer.ReadFlag())
				{
					streamer.ReadBits(32);
					BitReaderHelpers.ReadUInt32(streamer);
					if (streamer.ReadFlag())
					{
						BitReaderHelpers.ReadUInt32(streamer);
						BitReaderHelpers.ReadUInt32(streamer);
					}
				}

				streamer.ReadFlag();
			}

			if (!streamer.ReadFlag())
			{
				if (streamer.ReadFlag())
				{
					BitReaderHelpers.ReadUInt32(streamer);
					BitReaderHelpers.ReadUInt32(streamer);
					BitReaderHelpers.ReadUInt32(streamer);
					BitReaderHelpers.ReadUInt32(streamer);
				}
			}

			// Always false after the VUI parse; nothing shown reads it.
			_isDependent = false;
		}
	}
}
