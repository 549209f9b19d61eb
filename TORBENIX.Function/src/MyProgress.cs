/*
 * Implements IProgress with four plain auto-properties that only store values; nothing here checks
 * ranges or reacts to UserCancel.
 */
using TORBENIX.Basics;

namespace TORBENIX.Function
{
    public partial class MyProgress : IProgress
    {       
        public double DetailProgress {
            get;
            set;
        }

        public double Progress {
            get;
            set;
        }

        public double ExportRate {
            get;
            set;
        }

        public bool UserCancel {
            get;
            set;
        }
    }
}
