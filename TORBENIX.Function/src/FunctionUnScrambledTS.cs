/*
 * Copies a track's cut transport stream one packet at a time, writing only packets whose scrambled
 * flag is clear, then logs how many were kept and dropped. While copying, it records flags for
 * packets that start below ScanSize bytes, and the log line uses them only to count scrambled
 * packets. Cancellation is checked once per packet and raised as UserCancelException; the using
 * blocks then close both files, leaving a partly written output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORBENIX.Basics;
using TORBENIX.Conversion;
using TORBENIX.Projects;
using TORBENIX.TS;

namespace TORBENIX.Function {
    /// <summary>
    ///     copy ts filee without scrambled ts packages
    /// </summary>
    public class FunctionUnScrambledTS : FunctionBase {
        /// <summary>
        /// Byte-offset limit for the statistic: with 188-byte packets starting at offset 0, the
        /// packets at 0 through 4,999,860 are recorded, which is 26,596 packets.
        /// </summary>
        public const long ScanSize = 5000000;

        private string _outputFilename;
        private TSreader _reader;

        /// <summary>
        /// Copies the recording into &lt;name&gt;_unscrambled.ts in the export folder without its scrambled
        /// packets. The first ScanSize bytes give the packet statistic that is logged.
        /// </summary>
        protected override bool TrackRun(VideoTrack track) {
            if (!base.TrackRun(track))
                return false;
            _outputFilename = Path.Combine(track.IncludePath,
                Path.GetFileNameWithoutExtension(track.FilenameBase) + "_unscrambled.ts");
            var statistic = new List<TpStatistic>();
            long kept = 0, dropped = 0;
            using (_reader = new TSreader(track.CutFilenameBase))
            using (FileStream output = new FileStream(_outputFilename, FileMode.Create)) {
                // The position is captured before each ReadTp, so Parse gets the offset where the
                // packet starts rather than where the reader stands after it.
                long position = _reader.Position;
                byte[] tp;
                // A null packet from ReadTp ends the copy.
                while ((tp = _reader.ReadTp()) != null) {
                    if (_canceled)
                        throw new UserCancelException();
                    TsPacket packet = TsPacket.Parse(tp, 0, position);
                    position = _reader.Position;
                    // Packets past the limit are still copied or dropped; they are only left out
                    // of the statistic.
                    if (packet.Position < ScanSize)
                        statistic.Add(new TpStatistic { Position = packet.Position, IsScrambled = packet.Scrambled,
                            HasPayloadStart = packet.PayloadStart, HasPes = packet.PesStreamId >= 0 });
                    // Scrambled packets are counted and never written.
                    if (packet.Scrambled) {
                        ++dropped;
                        continue;
                    }
                    // Writes the packet bytes exactly as read, so kept packets keep their original
                    // order and content.
                    output.Write(tp, 0, tp.Length);
                    ++kept;
                }
            }
            Logger.Instance.Info(string.Format("Unscrambled copy {0}: {1} packets kept, {2} scrambled left out " +
                "({3} of the first {4} scanned packets scrambled)", _outputFilename, kept, dropped,
                statistic.Count(s => s.IsScrambled), statistic.Count));
            track.OutputDecoratedFilenames = new Dictionary<string, string> { { _outputFilename, "" } };
            return true;
        }

        #region TS paket statistic class

        /// <summary>
        /// One record per scanned packet; as a struct, each list entry is a separate copy.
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
