using System.Drawing;
using System.Drawing.Imaging;

namespace TORBENIX.Basics
{
	public static class UnitConversion
	{
		/// <summary>
		/// Pixels per millimetre at the screen resolution of 96 dpi.
		/// </summary>
		public const double PixelsPerMillimeter = 96.0 / 25.4;
	}

	public static class ImageExtensions
	{
		/// <summary>
		/// The size in bytes of the image saved in the given format.
		/// </summary>
		public static long GetCompressedImageFileSize(this Image image, ImageFormat format)
		{
			return ImageHelper.ConvertImage(image, format).LongLength;
		}
	}

	/// <summary>
	/// Tag of a tree or list item of the file browser.
	/// </summary>
	public class TreeViewItemTag
	{
		/// <summary>
		/// Tag of a file browser row that stands for a folder.
		/// </summary>
		public class FilebrowserRowTag
		{
		}
	}
}
