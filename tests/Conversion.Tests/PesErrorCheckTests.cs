/*
 * Feeds PesErrorCheck TS packets that carry one 400-byte PES in three payloads, and checks when
 * the PES counts as complete. Diff gives the number of PES bytes still missing. It goes negative
 * when more payload arrives than the PES holds.
 */
using System;
using System.Linq;
using TORBENIX.Conversion;
using TORBENIX.TS;
using Xunit;

namespace TORBENIX.Tests
{
    public class PesErrorCheckTests
    {
        /// <summary>A 400-byte video PES (PTS only) cut into payloads of 184, 184 and 32 bytes.</summary>
        static readonly byte[] Pes = new byte[] { 0x00, 0x00, 0x01, 0xE0, 0x01, 0x8A, 0x80, 0x80, 0x05, 0x21, 0x00, 0x05, 0xBF, 0x21 }
            .Concat(Enumerable.Range(0, 386).Select(i => (byte)i)).ToArray();

        /// <summary>A TS packet of PID 0x100 carrying the payload; a shorter payload is stuffed by an adaptation field.</summary>
        static TransportPacket Packet(long index, int pesOffset, int length)
        {
            var block = new byte[TransportPacket.Size];
            int stuffing = 184 - length;
            block[0] = 0x47;
            // payload_unit_start is set only on the packet that opens the PES. The low bits here,
            // with byte 2 left at zero, give PID 0x100.
            block[1] = (byte)((pesOffset == 0 ? 0x40 : 0x00) | 0x01);
            block[3] = (byte)(stuffing == 0 ? 0x10 : 0x30);
            if (stuffing > 0)
            {
                // The adaptation field length does not count its own byte. For a 32-byte payload
                // the stuffing is 152, this byte is 151, bytes 6 to 155 are 0xFF, and the payload
                // fills bytes 156 to 187.
                block[4] = (byte)(stuffing - 1);
                for (int i = 6; i < 4 + stuffing; i++)
                    block[i] = 0xFF;
            }
            Array.Copy(Pes, pesOffset, block, 4 + stuffing, length);
            return new TransportPacket(block, index);
        }

        [Fact]
        public void PesIsValidOnceAllItsPacketsAreAdded()
        {
            var check = new PesErrorCheck(10 * 188, Packet(10, 0, 184));
            Assert.False(check.Valid);
            // Only 184 of the 400 bytes have arrived: 400 − 184 = 216.
            Assert.Equal(216, check.Diff());

            check.AddTp(Packet(11, 184, 184));
            check.AddTp(Packet(12, 368, 32));

            Assert.True(check.Valid);
            Assert.True(check.CheckPes());
            Assert.Equal(0, check.Diff());
        }

        [Fact]
        public void LostOrSurplusPacketsShowInDiff()
        {
            var lost = new PesErrorCheck(0, Packet(0, 0, 184));
            lost.AddTp(Packet(2, 368, 32));
            Assert.False(lost.Valid);
            Assert.False(lost.CheckPes());
            // Packet 1 is missing, so 184 + 32 = 216 bytes arrived, which is 184 short.
            Assert.Equal(184, lost.Diff());

            var surplus = new PesErrorCheck(0, Packet(0, 0, 184));
            surplus.AddTp(Packet(1, 184, 184));
            surplus.AddTp(Packet(2, 184, 184));
            Assert.False(surplus.Valid);
            // Three payloads of 184 bytes make 552, which is 152 more than the PES holds.
            Assert.Equal(-152, surplus.Diff());
        }
    }
}
