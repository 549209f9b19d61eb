/*
 * Declares SimpleMuxer, a public class whose only member is a private byte array.
 */
using TORBENIX.Basics;
namespace TORBENIX.TS {
	public class SimpleMuxer {
		private byte[] payload;
	}
}
