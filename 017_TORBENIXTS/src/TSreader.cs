using System;
using System.Collections.Generic;
using TORBENIX.Basics;
using TORBENIX.Projects;
using System.IO;

namespace TORBENIX.TS
{
    /// <summary>
    /// Für Auslesen, bzw Streamen
    /// </summary>
    public class TSreader
    {
        #region Private Fields
        private bool byteIsPicture;
        private List<BinaryReader> brList;
        private int BufferSize;
        private List<long> FileSizes;

        private TrackDictionary tracks;
        private long tracksUntilTimestamp;

        private List<long> tinyFilesTimestampOffsets;

        private PMT PmtInfoM2TS;
        private bool m2ts_tpPlipBitIsSet;
        private bool tsDebug;
        private long debugPos;

        private long m_fileSize;
        private long m_firstSyncByte;
        private Dictionary<long, byte> pidPesStreamId;

        private TimestampHelper _thelper;
        private Timestamp vix1;
        private Timestamp vix2;

        private string filePath;
        private string fileName;

        private byte[] header;

        /// <summary>
        /// Separate reader/writer lock; reads can run concurrently while a writer gets exclusive
        /// access.
        /// </summary>
        private System.Threading.ReaderWriterLockSlim rwlock;

        /// <summary>
        /// Readonly, so the object used as a lock target can never be swapped out while another
        /// thread holds it.
        /// </summary>
        private readonly Object lock_Gettrack;

        private ITimestampHelper customTimestampHelper;
        /// <summary>
        /// An unset field holds Default, the enum's zero value.
        /// </summary>
        private TSreaderFor readerFor;

        private MI.MIAnalyser mi_analyzer;
        private bool analyzerCreated;
        #endregion

        #region Static Fields
        /// <summary>
        /// Static, so one cache list is shared by every TSreader instance in the process, not per
        /// file.
        /// </summary>
        private static readonly List<byte[]> cachedTps;
        private bool useCache;
        private bool useCacheFull;
        public int TpBufferSize;
        private byte[] tpBuffer;

        private int tpsRead;
        private long tpBufferAdr;
        private int tpBufferPos;
        private bool tpBufferEOF;
        #endregion

        #region Public Properties
        public bool ForceExcatFileSize { get; set; }
        #endregion
    }
}
