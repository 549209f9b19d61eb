using System.Collections.Generic;
using TORBENIX.Basics;
using TORBENIX.Projects;

namespace TORBENIX.TS
{
    /// <summary>
    /// One 188-byte transport packet: header, adaptation field, payload and the PES header or PSI
    /// section that starts in it.
    /// </summary>
    public class TransportPacket
    {
        public const int Size = 188;

        public TransportPacket(byte[] block, long tpindex)
        {
            Block = block;
            Tpindex = tpindex;
            TimecodeOrg = -1;
            PID = ((block[1] & 0x1F) << 8) | block[2];
            PayloadUnitStart = (block[1] & 0x40) != 0;

            int afc = (block[3] >> 4) & 0x03;
            PayloadOffset = 4;
            if (afc == AdaptationField.Adaptation_field_only || afc == AdaptationField.Adaptation_field_payload)
            {
                AF = new TpAdaptationField(block);
                PayloadOffset = 5 + AF.Length;
            }
            PayloadLength = afc == AdaptationField.Adaptation_field_only || PayloadOffset > Size ? 0 : Size - PayloadOffset;

            if (PayloadUnitStart && PayloadLength >= 19 && block[PayloadOffset] == 0x00 && block[PayloadOffset + 1] == 0x00 &&
                block[PayloadOffset + 2] == 0x01)
            {
                PesHeader = new PES(block, PayloadOffset, null);
            }
        }

        public byte[] Block { get; private set; }

        /// <summary>The whole packet; the payload starts at PayloadOffset.</summary>
        public byte[] Data
        {
            get { return Block; }
        }

        /// <summary>The 184 bytes after the packet header.</summary>
        public byte[] BlockWithoutHeader
        {
            get
            {
                var result = new byte[Size - 4];
                System.Buffer.BlockCopy(Block, 4, result, 0, result.Length);
                return result;
            }
        }

        /// <summary>A null packet (PID 0x1FFF) that stands in for a packet that was not read.</summary>
        public byte[] FakeBlock
        {
            get
            {
                var result = new byte[Size];
                for (var i = 4; i < Size; i++) result[i] = 0xFF;
                result[0] = 0x47;
                result[1] = 0x1F;
                result[2] = 0xFF;
                result[3] = 0x10;
                return result;
            }
        }

        /// <summary>Packet index in the file (-1 for a substitute packet).</summary>
        public long Tpindex { get; private set; }

        public int PID { get; private set; }

        public bool PayloadUnitStart { get; private set; }

        public int PayloadOffset { get; private set; }

        public int PayloadLength { get; private set; }

        /// <summary>Null if the packet has no adaptation field.</summary>
        public TpAdaptationField AF { get; private set; }

        /// <summary>Null unless a PES header starts in this packet.</summary>
        public PES PesHeader { get; private set; }

        /// <summary>PTS of the PES header starting in this packet, else null.</summary>
        public Timestamp Timestamp
        {
            get { return PesHeader == null ? null : PesHeader.PTS; }
        }

        /// <summary>Service (program number) the reader assigned the packet to.</summary>
        public long Service { get; set; }

        public TrackType TrackType { get; set; }

        /// <summary>Original arrival time code (M2TS); -1 if the packet carries none.</summary>
        public long TimecodeOrg { get; set; }

        public bool HasTimecodeOrg
        {
            get { return TimecodeOrg >= 0; }
        }

        /// <summary>Offset of the table_id of a PSI section starting in this packet, else -1.</summary>
        public int SectionOffset
        {
            get
            {
                if (!PayloadUnitStart || PayloadLength < 2) return -1;
                var offset = PayloadOffset + 1 + Block[PayloadOffset];
                return offset + 3 <= Size ? offset : -1;
            }
        }

        /// <summary>File position where the PES starting here ends, else the end of this packet.</summary>
        public long GetEndPositionOfPes()
        {
            if (PesHeader != null && PesHeader.PES_packet_length > 0)
                return Tpindex * Size + PayloadOffset + PesHeader.GetPacketSize();
            return Tpindex * Size + Size;
        }

        /// <summary>True for the start of a PMT section that lists at least one stream.</summary>
        public bool IsPmtWithData()
        {
            var offset = SectionOffset;
            if (offset < 0 || Block[offset] != 0x02) return false;
            var sectionLength = ((Block[offset + 1] & 0x0F) << 8) | Block[offset + 2];
            return sectionLength > 13;
        }

        /// <summary>Program number and PMT PID of each entry of a PAT starting in this packet.</summary>
        public IEnumerable<KeyValuePair<int, long>> PatLineup
        {
            get
            {
                var offset = SectionOffset;
                if (offset < 0 || Block[offset] != 0x00) yield break;
                var end = offset + 3 + (((Block[offset + 1] & 0x0F) << 8) | Block[offset + 2]) - 4;
                for (var i = offset + 8; i + 4 <= end && i + 4 <= Size; i += 4)
                {
                    yield return new KeyValuePair<int, long>((Block[i] << 8) | Block[i + 1],
                                                             ((Block[i + 2] & 0x1F) << 8) | Block[i + 3]);
                }
            }
        }

        /// <summary>Stream type and elementary PID of each stream of a PMT starting in this packet.</summary>
        public IEnumerable<KeyValuePair<int, long>> PactivePIDs
        {
            get
            {
                if (!IsPmtWithData()) yield break;
                foreach (var stream in new PmtParser(Block, SectionOffset).Streams.Values)
                    yield return new KeyValuePair<int, long>(stream.stream_type, stream.elementary_PID);
            }
        }

        /// <summary>Positions of the bytes that follow each 00 00 01 start code in the payload.</summary>
        public IEnumerable<int> StartCodes()
        {
            for (var i = PayloadOffset; i + 3 < Size; i++)
            {
                if (Block[i] == 0x00 && Block[i + 1] == 0x00 && Block[i + 2] == 0x01)
                    yield return i + 3;
            }
        }
    }

    /// <summary>
    /// The adaptation field of one transport packet.
    /// </summary>
    public class TpAdaptationField
    {
        public TpAdaptationField(byte[] block)
        {
            Length = block[4];
            PCR = -1;
            if (Length >= 7 && (block[5] & 0x10) != 0)
                PCR = PCR_PTS.GetPCR(block, 6);
        }

        public int Length { get; private set; }

        /// <summary>Program clock reference in 27 MHz units; -1 if the field carries none.</summary>
        public long PCR { get; private set; }
    }
}
