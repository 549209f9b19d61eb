using TORBENIX.TS;

namespace TORBENIX.Function {
    /// <summary>
    ///     copy ts filee without scrambled ts packages
    /// </summary>
    public class FunctionUnScrambledTS : FunctionBase {
        /// <summary>
        /// Number of bytes scanned, 5,000,000, about 26,595 packets of 188 bytes.
        /// </summary>
        public const long ScanSize = 5000000;

        private string _outputFilename;
        private TSreader _reader;

        #region TS paket statistic class

        /// <summary>
        /// Per-packet facts: where the packet sits in the file and whether it is scrambled, starts
        /// a payload or carries PES.
        /// </summary>
        private struct TpStatistic {
            public long Position {
                get;
                set;
            }

            public bool IsScrambled {
                get;
                set;
            }

            public bool HasPayloadStart {
                get;
                set;
            }

            public bool HasPes {
                get;
                set;
            }
        }

        #endregion
    }
}
