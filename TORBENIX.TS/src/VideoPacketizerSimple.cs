/*
 * Declares VideoPacketizerSimple, a public video packetizer class that has no members.
 */
using TORBENIX.Basics;

namespace TORBENIX.TS {
	public class VideoPacketizerSimple {
	}
}
