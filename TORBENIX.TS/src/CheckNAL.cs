/*
 * Holds NAL unit, slice and stream values: type, reference value, profile and level, slice
 * numbers, frame counts, picture size, frame rate and aspect value. These live in protected
 * fields, so subclasses can set them, and are exposed as read-only properties. The data
 * constructors hand the bytes, or an array copied from a BinaryList, to an Analyze overload, which
 * resets the NAL counter, type and reference value. Video_format and Video_full_range_flag are
 * static and shared by every instance.
 */
using TORBENIX.Projects;

namespace TORBENIX.TS
{
	public class CheckNAL
	{
		protected int nal_ref;

		protected int nal_type;

		protected int profile;

		protected int level;

		protected bool nal_type_5;

		protected bool nal_type_7;

		protected bool nal_type_9;

		protected int primary_pic_type;

		protected int slice_type;

		protected int slice_frame_num;

		protected int slice_order_cnt;

		protected int slice_first_mb;

		protected int frame_cnt;

		protected int num_ref_frames;

		protected int offset;

		protected int nal9Offset;

		protected int nal_cnt;

		protected static short video_full_range_flag;

		private int _pic_order_cnt_lsb_offset;

		private int _frame_num_offset;

		protected bool progressiv;

		protected int width;

		protected int height;

		protected int fps;

		protected int nal_type_7_offset;

		private long _ar;

		public int NAL_type
		{
			get { return nal_type; }
		}

		public int NAL_ref
		{
			get { return nal_ref; }
		}

		public int Profile
		{
			get { return profile; }
		}

		public int Level
		{
			get { return level; }
		}

		public bool NAL_type_5
		{
			get { return nal_type_5; }
		}

		public bool NAL_type_7
		{
			get { return nal_type_7; }
		}

		public int NAL_9_Offset
		{
			get { return nal9Offset; }
		}

		public bool NAL_type_9
		{
			get { return nal_type_9; }
		}

		public int Primary_pic_type
		{
			get { return primary_pic_type; }
		}

		public int Slice_type
		{
			get { return slice_type; }
		}

		public int Slice_frame_num
		{
			get { return slice_frame_num; }
		}

		public int Slice_Pic_order_cnt_lsb
		{
			get { return slice_order_cnt; }
		}

		public int Slice_first_mb
		{
			get { return slice_first_mb; }
		}

		public int NAL_cnt
		{
			get { return nal_cnt; }
		}

		public int Frame_cnt
		{
			get { return frame_cnt; }
		}

		public int Num_ref_frames
		{
			get { return num_ref_frames; }
		}

		/// <summary>
		/// A value set here is seen by every CheckNAL and is overwritten whenever the parameterless
		/// constructor runs.
		/// </summary>
		public static short Video_full_range_flag
		{
			get { return video_full_range_flag; }
			set { video_full_range_flag = value; }
		}

		public static short Video_format { get; set; }

		public int Pic_order_cnt_lsb_offset
		{
			get { return _pic_order_cnt_lsb_offset; }
		}

		public int Frame_num_offset
		{
			get { return _frame_num_offset; }
		}

		public bool Progressiv
		{
			get { return progressiv; }
		}

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		public int Fps
		{
			get { return fps; }
		}

		public int Nal_type_7_offset
		{
			get { return nal_type_7_offset; }
		}

		public long Ar
		{
			get { return _ar; }
		}

		public int Offset
		{
			get { return offset; }
		}

		public CheckNAL(BinaryList array, CheckNalTypes checkMode)
		{
			// ToArray copies the list, so Analyze works on a snapshot.
			Analyze(array.ToArray(), checkMode);
		}

		public CheckNAL(byte[] array, CheckNalTypes checkMode)
		{
			Analyze(array, checkMode);
		}

		private void Analyze(byte[] data, CheckNalTypes checkMode)
		{
			nal_cnt = 0;
			nal_type = 0;
			nal_ref = 0;
			progressiv = false;
		}

		/// <summary>
		/// The parameter offset shadows the field of the same name and is passed on as start.
		/// </summary>
		public CheckNAL(byte[] array, int offset, bool simpleMode)
		{
			Analyze(array, offset, simpleMode);
		}

		private void Analyze(byte[] data, int start, bool simpleMode)
		{
			nal_cnt = 0;
			offset = 0;
			nal_type = 0;
			nal_ref = 0;
		}

		/// <summary>
		/// Slice, reference-frame and offset fields start at -1 rather than 0. This constructor
		/// also resets the static Video_format to 1 and Video_full_range_flag to 0 for all
		/// instances.
		/// </summary>
		public CheckNAL()
		{
			nal_cnt = 0;
			nal_type = 0;
			nal_ref = 0;
			profile = 0;
			level = 0;
			nal_type_5 = false;
			nal_type_7 = false;
			Video_format = 1;
			Video_full_range_flag = 0;
			fps = 0;
			progressiv = false;
			slice_type = 0;
			slice_frame_num = -1;
			slice_order_cnt = -1;
			slice_first_mb = -1;
			num_ref_frames = -1;
			_pic_order_cnt_lsb_offset = -1;
			_frame_num_offset = -1;
		}
	}
}
