using System;
using System.Collections;

namespace TORBENIX.Basics {
    /// <summary>
    /// Progress callback of a running job: the muxers and the transcoder (TORBENIX.Conversion)
    /// report to it, the export functions (TORBENIX.Function) read the tracks they run over.
    /// </summary>
    public interface IProgress {
        /// <summary>
        /// The tracks the job runs over (a VideoTrackList; typed IList here, as this assembly
        /// lies below the one that holds VideoTrackList).
        /// </summary>
        IList Tracks { get; }

        /// <summary>
        /// Share of the whole job done so far, 0..1.
        /// </summary>
        double BaseFactor();

        /// <summary>
        /// Reports the progress of title curTitle of maxTitle: percent (0..100) and the time reached.
        /// threadId -1 means the calling job.
        /// </summary>
        void ReportProgress(int threadId, int curTitle, int maxTitle, double percent, TimeSpan time);

        /// <summary>
        /// Reports that title curTitle of maxTitle starts, with its title and detail text.
        /// </summary>
        void ReportTitle(int curTitle, int maxTitle, ProtectedStringEx title, ProtectedStringEx detail);
    }
}
