/*
 * Exposes HEVC stream properties (size, scan type, frame rate, aspect ratio, offset) that
 * CheckH265 sets from the given bytes. A BinaryList is first copied into an array.
 */
using TORBENIX.Projects;

namespace TORBENIX.TS
{
	public class H265Info
	{
		private bool _isH265;
		private AspectRatio _ar;
		private int _height;
		private bool _progessiv;
		private int _width;
		private int _offset;

		public bool IsH265
		{
			get { return _isH265; }
		}

		public int Width
		{
			get { return _width; }
		}

		public int Height
		{
			get { return _height; }
		}

		public bool Progessiv
		{
			get { return _progessiv; }
		}

		public FramesPerSecond Fps { get; private set; }

		public AspectRatio Ar
		{
			get { return _ar; }
		}

		public int GetOffset()
		{
			return _offset;
		}

		public H265Info(BinaryList pes)
		{
			CheckH265(pes.ToArray());
		}

		public H265Info(byte[] data)
		{
			CheckH265(data);
		}

		private void CheckH265(byte[] data)
		{
		}
	}
}
