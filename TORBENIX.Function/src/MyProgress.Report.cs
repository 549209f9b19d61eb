using System;
using System.Collections;
using TORBENIX.Basics;

namespace TORBENIX.Function
{
    /// <summary>
    /// The reporting half of MyProgress: the tracks a job runs over and what its workers report.
    /// </summary>
    public partial class MyProgress
    {
        public IList Tracks { get; set; }

        public string Title { get; private set; }

        public double BaseFactor()
        {
            return DetailProgress;
        }

        /// <summary>
        /// DetailProgress becomes the title's share (percent / 100), Progress the whole job's.
        /// </summary>
        public void ReportProgress(int threadId, int curTitle, int maxTitle, double percent, TimeSpan time)
        {
            DetailProgress = percent / 100.0;
            Progress = maxTitle > 0 ? (Math.Max(curTitle, 1) - 1 + DetailProgress) / maxTitle : DetailProgress;
        }

        public void ReportTitle(int curTitle, int maxTitle, ProtectedStringEx title, ProtectedStringEx detail)
        {
            Title = title == null ? "" : title.ToString();
        }
    }
}
