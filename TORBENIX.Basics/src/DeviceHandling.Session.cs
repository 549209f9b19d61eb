using TORBENIX.Conversion;

namespace TORBENIX.Basics {
    /// <summary>
    /// The cutting session half of DeviceHandling (TORBENIX.Function's export jobs): it is opened
    /// on the cutting engine, which is the progress interface of the job and holds the tracks to
    /// export, and closed when the job ends.
    /// </summary>
    public partial class DeviceHandling {
        private IProgress sessionProgress;
        private bool sessionOpen;

        public DeviceHandling() {
        }

        public DeviceHandling(IProgress cutEngine) {
            sessionProgress = cutEngine;
        }

        public CutHandlingType CutHandling { get; private set; }

        public string DestinationHash { get; private set; }

        /// <summary>
        /// Opens the session; false when there is no engine or no track list to run over.
        /// </summary>
        public bool Open(CutHandlingType cutHandling, string destinationHash) {
            if (sessionProgress == null || sessionProgress.Tracks == null)
                return false;
            CutHandling = cutHandling;
            DestinationHash = destinationHash;
            sessionOpen = true;
            return true;
        }

        /// <summary>
        /// The progress interface of the open session, null when it is not open.
        /// </summary>
        public IProgress ProgessInterface() {
            return sessionOpen ? sessionProgress : null;
        }

        public void Close() {
            sessionOpen = false;
        }
    }
}

namespace TORBENIX.Conversion {
    /// <summary>
    /// How a cut is placed: at the byte positions of the cut list, or by time on the video stream.
    /// </summary>
    public enum CutHandlingType {
        byPosition,
        byTimeOnlyVideo
    }
}
