/*
 * Two AAC enums: profiles and types, each with a _None entry.
 */
namespace TORBENIX.TS {
	public enum AacProfiles {
		Main,
		Low,
		SSR,
		LTP,
		/// <summary>
		/// Pinned to 99, apart from the implicit 0 to 3 above.
		/// </summary>
		_None = 99
	}
}
