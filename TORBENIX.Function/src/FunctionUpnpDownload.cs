/*
 * Declares the state of a download process implementing ITorbenixProcess: source URL, destination
 * file, expected size, a WebClient, progress sink and cancel flag. It also holds per-key maps of
 * continuity counters, PES checks and audio silence checks, timestamps, an error scanner and
 * packet buffers, with flags for a worker's start, finish and close.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using TORBENIX.Basics;
using TORBENIX.Conversion;

namespace TORBENIX.Function {
    public partial class FunctionUpnpDownload : ITorbenixProcess {
        protected bool _canceled;
        protected string _downloadUrl;
        protected string _destFilename;
        protected long _targetSize;
        protected IProgress _progessInterface;
        protected WebClient _webClient;
        protected int TsPaketSize;
        /// <summary>
        /// Maps a long key to a short counter value.
        /// </summary>
        protected Dictionary<long, short> _pidOrginalCountineCounter;
        protected Dictionary<long, PesErrorCheck> _pesErrorCheck;
        protected Dictionary<long, AudioCheckSilence> audioCheckSilence;
        protected Timestamp firstAudioPts;
        protected Timestamp lastTpPts;
        protected Timestamp ptsAdd;
        protected long fileTpCount;
        protected ErrorScan errorScan;
        protected byte[] singleTpData;
        protected List<long> _errorPosition;
        private BinaryWriter writer;
        /// <summary>
        /// Static, so one lock object is shared by every instance.
        /// </summary>
        private static object lock_obj;
        private bool workerCloseWorker;
        private bool workerStartNewCheck;
        private bool workerCheckDone;
        /// <summary>
        /// 188 × 4800 = 902,400 bytes, a whole number of 188-byte packets.
        /// </summary>
        private const int bufferMaxSize = (188 * 4800);
        private byte[] buffer;
        private byte[] tempBuffer;
        private int tempDataLen;
        private long tempAbsPos;

        private TorbenixProcessStatus _status;
        private string _statusMsg;
        private double _process;
    }
}
