/*
 * Declares a class that holds state for PES checking: reader start position, start timestamp, PES
 * length and position, a byte buffer and the last position.
 */
using System.Collections.Generic;
using TORBENIX.Basics;
using TORBENIX.Basics.Data;
using TORBENIX.Projects;
using TORBENIX.TS;

namespace TORBENIX.Conversion
{
	public class PesErrorCheck
	{
		private long _readerStartPos;
		private Timestamp _timestampStart;
		private long _pesLength;
		private long _pesPosition;
		private List<byte> _buffer;
		private long _lastPosition;
	}
}
