using System;
using System.Runtime.CompilerServices;
using TORBENIX.Basics;

namespace TORBENIX.Function
{
    public partial class StaticProgress : IProgress
    {
        /// <summary>
        /// StaticProgress.Instance kann für die Konsole verwendet werden
        /// </summary>
        public static StaticProgress Instance = new StaticProgress();

        /// <summary>
        /// Eindeutige Id auch für den Console Modus , nur nutzen wenn Scheduler nicht möglich ist
        /// statische Id anfordern: main.ThreadId
        /// </summary>
        public static int ThreadId;

        /// <summary>
        /// Plain properties without synchronization; threads that share Instance see each other's
        /// writes.
        /// </summary>
        public double DetailProgress { get; set; }

        public double Progress { get; set; }

        public double ExportRate { get; set; }

        /// <summary>
        /// Cancellation is only a flag; work has to poll it itself.
        /// </summary>
        public bool UserCancel { get; set; }

        public bool IsIndeterminate { get; set; }
    }
}
