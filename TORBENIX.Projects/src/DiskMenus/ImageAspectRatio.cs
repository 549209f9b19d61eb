using TORBENIX.Projects.DiskMenus.Utilities;

namespace TORBENIX.Projects.DiskMenus
{
	/// <summary>
	/// Defines an ImageAspectRatio enum
	/// </summary>
	public enum ImageAspectRatio
	{
		/// <summary>
		/// Members have implicit values 0, 1, 2, unlike AspectRatio in TORBENIX.Projects, where
		/// AR_Square is 1; convert by name, not by number.
		/// </summary>
		AR_Square,
		AR_4_3,
		AR_16_9
	}
}
