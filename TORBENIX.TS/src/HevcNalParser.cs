/*
 * Holds the result of parsing one HEVC NAL unit as public fields: size, frame rate, aspect ratio,
 * frame types, IRAP flag and temporal id. The SPS and PPS tables are static and shared by all
 * instances.
 */
using System.Collections.Generic;
using TORBENIX.Projects;

namespace TORBENIX.TS
{
	internal class HevcNalParser
	{
		public static Dictionary<int, H265_SPS> SpsTable = new Dictionary<int, H265_SPS>();
		public static Dictionary<int, H265_PPS> PpsTable = new Dictionary<int, H265_PPS>();
		public bool IsH265;
		public int Width;
		public int Height;
		public int Fps;
		public AspectRatio Ar;
		public int Offset;
		public static long InstanceCount;
		public bool Progressive;
		public bool HasSps;
		public int NalType;
		public bool HasPps;
		public int SliceType;
		public FrameType CurrentFrameType;
		public bool IsIrap;
		public int TemporalId;
		public FrameType LastFrameType;
		private string _description;
		private BitStreamer _streamer;
		private int _dataLength;
		private int _start;
		private int _position;
		private bool _throwEx;

		/// <summary>
		/// data must not be null, because its Length is read before Parse runs.
		/// </summary>
		public HevcNalParser(byte[] data, bool throwEx = true)
			: this(data, data.Length, 0, throwEx)
		{
		}
		public HevcNalParser(byte[] data, int dataLen, int start, bool throwEx = true)
		{
			Ar = AspectRatio.AspectRatio_1_1;
			CurrentFrameType = FrameType.NoFrame;
			_description = "";
			Parse(data, start, dataLen, throwEx);
		}

		public override string ToString()
		{
			return _description;
		}

		private void Parse(byte[] data, int start, int length, bool throwEx)
		{
		}

		/// <summary>
		/// Moves the last non-null entry of the run at keys 0, 1, 2... into key 0 and nulls keys 1
		/// up to it. For example, non-null keys 0 to 2 leave key 0 holding the old key 2. A gap in
		/// the keys throws KeyNotFoundException.
		/// </summary>
		public static void CompactSpsTable()
		{
			var num = 0;
			while (num < SpsTable.Count && SpsTable[num] != null)
			{
				num++;
			}
			if (num == 0)
			{
				return;
			}
			num--;
			SpsTable[0] = SpsTable[num];
			for (var i = 1; i <= num; i++)
			{
				SpsTable[i] = null;
			}
		}
	}
}
