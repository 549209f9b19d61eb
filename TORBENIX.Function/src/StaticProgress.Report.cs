/*
 * Writes a job's progress to the console. ReportTitle prints each title on its own line and marks
 * the progress as indeterminate. ReportProgress then clears that flag and redraws a single line in
 * place, since "\r" returns the cursor to the line start.
 */
using System;
using System.Collections;
using TORBENIX.Basics;

namespace TORBENIX.Function
{
    /// <summary>
    /// The reporting half of StaticProgress (console mode): progress goes to the console.
    /// </summary>
    public partial class StaticProgress
    {
        public IList Tracks { get; set; }

        public double BaseFactor()
        {
            return DetailProgress;
        }

        public void ReportProgress(int threadId, int curTitle, int maxTitle, double percent, TimeSpan time)
        {
            IsIndeterminate = false;
            DetailProgress = percent / 100.0;
            // The whole job's share treats each title as an equal part. For example, title 2 of 4
            // at 50 % gives (2 - 1 + 0.5) / 4 = 0.375, and a curTitle of 0 counts as title 1.
            Progress = maxTitle > 0 ? (Math.Max(curTitle, 1) - 1 + DetailProgress) / maxTitle : DetailProgress;
            Console.Write("\r{0,3:F0} % {1}", Progress * 100, time);
        }

        public void ReportTitle(int curTitle, int maxTitle, ProtectedStringEx title, ProtectedStringEx detail)
        {
            IsIndeterminate = true;
            Console.WriteLine("{0} ({1}/{2}) {3}", title, curTitle, maxTitle, detail);
        }
    }
}
