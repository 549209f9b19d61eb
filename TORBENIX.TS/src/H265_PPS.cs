/*
 * Public fields for a few HEVC picture parameter set values, with a constructor taking a
 * BitStreamer.
 */
namespace TORBENIX.TS
{
	public class H265_PPS
	{
		public int pps_pic_parameter_set_id;
		public int pps_seq_parameter_set_id;

		public bool dependent_slice_segments_enabled_flag;
		public bool output_flag_present_flag;
		public int num_extra_slice_header_bits;

		public H265_PPS(BitStreamer streamer)
		{
		}
	}
}
