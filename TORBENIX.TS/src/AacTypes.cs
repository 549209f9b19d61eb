/*
 * Tells MPEG-4 AAC from MPEG-2 AAC, with a _None entry.
 */
namespace TORBENIX.TS {
	public enum AacTypes {
		MPEG4_AAC,
		MPEG2_AAC,
		/// <summary>
		/// Pinned to 99, apart from the implicit 0 and 1 above.
		/// </summary>
		_None = 99
	}
}
