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
    public class TSreader : IDisposable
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

        #region Reading
        private long _position;
        private long _lastTpPosition;
        private int _bufferFill;
        private long _lastPcr = -1;
        private long _lastPcrPosition = -1;
        private int _stride;

        public TSreader(string fileName) : this(fileName, null)
        {
        }

        /// <param name="tracks">tracks by PID; SeekProgramPacket/PeekProgramPacket find packets by their type</param>
        public TSreader(string fileName, TrackDictionary tracks)
        {
            this.fileName = fileName;
            filePath = Path.GetDirectoryName(fileName);
            this.tracks = tracks;
            BufferSize = 1024 * 188;
            tpBuffer = new byte[BufferSize];
            brList = new List<BinaryReader>
                     {
                         new BinaryReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                     };
            FileSizes = new List<long> {brList[0].BaseStream.Length};
            m_fileSize = FileSizes[0];
            _thelper = new TimestampHelper();
            tpBufferAdr = -1;

            // The first packet starts at the first sync byte that two more follow a packet on: 188
            // bytes, or 192 for M2TS (4 bytes before each TS packet).
            m_firstSyncByte = 0;
            Fill(0);
            foreach (var size in new[] {188, 192})
            {
                for (var i = 0; i < size && i + 188 <= _bufferFill && PacketSize == 0; i++)
                {
                    if (tpBuffer[i] == 0x47 && (i + size >= _bufferFill || tpBuffer[i + size] == 0x47) &&
                        (i + 2 * size >= _bufferFill || tpBuffer[i + 2 * size] == 0x47))
                    {
                        m_firstSyncByte = i;
                        PacketSize = size;
                    }
                }
            }
            _stride = PacketSize == 0 ? 188 : PacketSize;
            _position = m_firstSyncByte;
            _lastPcr = -1;
            _lastPcrPosition = -1;
        }

        /// <summary>Bytes from one packet to the next: 188, or 192 for M2TS; 0 when the file start holds no packets.</summary>
        public int PacketSize { get; private set; }

        public long FileSize
        {
            get { return m_fileSize; }
        }

        /// <summary>Position of the first packet.</summary>
        public long BeginPosition
        {
            get { return m_firstSyncByte; }
        }

        /// <summary>File position of the next packet read.</summary>
        public long Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public long FilePointer
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>File position up to which the data block in memory reaches.</summary>
        public long FilePosition
        {
            get { return tpBufferAdr + _bufferFill; }
        }

        public long DataBlockSize
        {
            get { return BufferSize; }
        }

        /// <summary>Number of the data block in memory; setting another number reads that block.</summary>
        public int DataBlockPosition
        {
            get { return (int) (Math.Max(0L, tpBufferAdr) / BufferSize); }
            set
            {
                if (value == DataBlockPosition) return;
                _position = (long) value * BufferSize;
                ReadFile();
            }
        }

        /// <summary>Set by the video searches while they read video packets.</summary>
        public bool VideoRange { get; set; }

        /// <summary>Reads the data block that starts at Position.</summary>
        public void ReadFile()
        {
            Fill(_position);
        }

        private void Fill(long start)
        {
            var stream = brList[0].BaseStream;
            stream.Seek(start, SeekOrigin.Begin);
            _bufferFill = 0;
            int read;
            while (_bufferFill < BufferSize && (read = stream.Read(tpBuffer, _bufferFill, BufferSize - _bufferFill)) > 0)
                _bufferFill += read;
            tpBufferAdr = start;
            tpBufferEOF = start + _bufferFill >= m_fileSize;
        }

        /// <summary>
        /// Reads the (188-byte TS) packet at Position and moves on by one packet; null at the file end.
        /// A packet starts at a sync byte that another one follows a packet on (unless no whole packet
        /// follows): after lost bytes reading goes on at the next such byte.
        /// </summary>
        public byte[] ReadTp()
        {
            int at;
            for (;; _position++)
            {
                if (_position < 0 || _position + 188 > m_fileSize) return null;
                if (_position < tpBufferAdr || _position + _stride >= tpBufferAdr + _bufferFill && !tpBufferEOF) ReadFile();
                if (IsPacketStart(_position)) break;
            }
            at = (int) (_position - tpBufferAdr);
            var tp = new byte[188];
            Buffer.BlockCopy(tpBuffer, at, tp, 0, 188);
            _lastTpPosition = _position;
            _position += _stride;
            tpsRead++;

            // PCR of the packet; a value far below the one before it, further on in the file, is a
            // wraparound of the clock.
            if ((tp[3] & 0x20) != 0 && tp[4] >= 7 && (tp[5] & 0x10) != 0)
            {
                var pcr = PCR_PTS.GetPCR(tp, 6);
                if (_lastPcr >= 0 && _lastTpPosition > _lastPcrPosition && pcr < _lastPcr - PCR_PTS.MaxPcrValue / 2)
                    _thelper.AddWraparound(_lastTpPosition);
                _lastPcr = pcr;
                _lastPcrPosition = _lastTpPosition;
            }
            return tp;
        }

        /// <summary>Packet index of the packet read last.</summary>
        public long GetTpPosition()
        {
            return _lastTpPosition / _stride;
        }

        /// <summary>The PCR of the packet read last that carried one, null if none was read.</summary>
        public Timestamp PcrFound()
        {
            return _lastPcr < 0 ? null : TimestampHelper.FromPcr(_lastPcr);
        }

        /// <summary>Moves behind the last whole packet.</summary>
        public void GoToFileEnd()
        {
            _position = m_firstSyncByte + (m_fileSize - m_firstSyncByte - 188 + _stride) / _stride * _stride;
        }

        /// <summary>Reads on to the next packet of the video track; null at the file end.</summary>
        public TransportPacket ReadVideo(VideoTrack videoTrack)
        {
            for (var tp = ReadTp(); tp != null; tp = ReadTp())
            {
                if ((((tp[1] & 0x1F) << 8) | tp[2]) == videoTrack.PID)
                    return new TransportPacket(tp, GetTpPosition()) {TrackType = videoTrack.TrackType};
            }
            return null;
        }

        /// <summary>Reads back to the previous packet of the video track and stays before it; null at the file begin.</summary>
        public TransportPacket ReadBackVideo(VideoTrack videoTrack)
        {
            while (_position - _stride >= m_firstSyncByte)
            {
                _position -= _stride;
                // After lost bytes the packet before starts further back, where ReadTp takes one.
                while (_position > m_firstSyncByte && !IsPacketStart(_position)) _position--;
                if (!IsPacketStart(_position)) return null;
                var tp = ReadTp();
                _position = _lastTpPosition;
                if ((((tp[1] & 0x1F) << 8) | tp[2]) == videoTrack.PID)
                    return new TransportPacket(tp, GetTpPosition()) {TrackType = videoTrack.TrackType};
            }
            return null;
        }

        /// <summary>A sync byte that another one follows a packet on (unless no whole packet follows), as ReadTp takes it.</summary>
        private bool IsPacketStart(long position)
        {
            return ByteAt(position) == 0x47 && (position + _stride + 188 > m_fileSize || ByteAt(position + _stride) == 0x47);
        }

        /// <summary>The byte at the file position; a block read for it ends behind it, as reading goes backwards.</summary>
        private byte ByteAt(long position)
        {
            if (position < tpBufferAdr || position >= tpBufferAdr + _bufferFill)
                Fill(Math.Max(0L, position + 2 * _stride - BufferSize));
            return tpBuffer[position - tpBufferAdr];
        }

        /// <summary>
        /// Goes to position and on to the next packet whose track has the type (tracks of this
        /// reader's service); false if none comes within maxCount packets.
        /// </summary>
        public bool SeekProgramPacket(long position, long service, TrackType trackType, int maxCount)
        {
            _position = position;
            for (var i = 0; i < maxCount; i++)
            {
                var tp = ReadTp();
                if (tp == null) return false;
                Track track;
                if (tracks != null && tracks.TryGetValue(((tp[1] & 0x1F) << 8) | tp[2], out track) && track.TrackType == trackType)
                {
                    _position = _lastTpPosition;
                    return true;
                }
            }
            return false;
        }

        /// <summary>The next packet of the type, without moving the reader; null if none.</summary>
        public TransportPacket PeekProgramPacket(long service, TrackType trackType, int maxCount)
        {
            var old = _position;
            TransportPacket result = null;
            if (SeekProgramPacket(_position, service, trackType, maxCount))
                result = new TransportPacket(ReadTp(), GetTpPosition()) {Service = service, TrackType = trackType};
            _position = old;
            return result;
        }

        /// <summary>A second reader on the same file, with its own position.</summary>
        public TSreader OpenFileInstance()
        {
            return new TSreader(fileName, tracks) {ForceExcatFileSize = ForceExcatFileSize, readerFor = readerFor};
        }

        /// <summary>Closes the file; may be called more than once.</summary>
        public void CloseThreadInstance()
        {
            if (brList == null) return;
            foreach (var reader in brList) reader.Close();
            brList = null;
        }

        public void Dispose()
        {
            CloseThreadInstance();
        }
        #endregion
    }
}
