using TORBENIX.Projects.DiskMenus.Utilities;
using System.ComponentModel;

namespace TORBENIX.Projects.DiskMenus
{
    /// <summary>
    /// EnumConverter lets property grids show these names and convert them to and from text.
    /// </summary>
    [TypeConverter(typeof(EnumConverter))]
    public enum LinkType
    {
        /// <summary>
        /// Empty means the element leads nowhere.
        /// </summary>
        Empty,
        Title,
        Menu,
        Audio,
        Subtitle
    }

    /// <summary>
	/// Defines the ImageStretchMode enumeration
	/// </summary>
	public enum ImageStretchMode
	{
		/// <summary>
		/// Stretches the image to the given size, no matter which aspect ratio. Fast variant
		/// </summary>
		Stretch,

		/// <summary>
		/// Fits the image into the given size. Slow variant
		/// </summary>
		FitAll,

		/// <summary>
		/// Fills the given size. Fast variant
		/// </summary>
		FillBounds
	}
}
