/*
 * One program from a PMT: its number, its PMT and PCR PIDs, and for each stream PID its track type
 * and language.
 */
using System.Collections.Generic;
using TORBENIX.Projects;

namespace TORBENIX.TS
{
	public class PmtTrackModel
	{
		public int ProgramNumber { get; set; }

		public long PmtPID { get; set; }

		public long PcrPID { get; set; }

		public Dictionary<long, TrackType> StreamPIDs { get; set; }

		public Dictionary<long, string> StreamLang { get; set; }

		/// <summary>
		/// Both dictionaries start empty.
		/// </summary>
		public PmtTrackModel(int programNumber, long pmtPID, long pcrPID)
		{
			ProgramNumber = programNumber;
			PmtPID = pmtPID;
			PcrPID = pcrPID;
			StreamPIDs = new Dictionary<long, TrackType>();
			StreamLang = new Dictionary<long, string>();
		}
	}
}
