namespace TORBENIX.TS
{
    /// <summary>
    /// MPEG CRC-32 (as in PSI and EPG sections) computed chunk by chunk; the running value is kept
    /// as four bytes, most significant first.
    /// </summary>
    public static class CrcEpg
    {
        /// <param name="crc">receives the CRC after the chunk</param>
        /// <param name="prev">CRC before the chunk; null starts a new CRC</param>
        public static void CalculateNextChunk(ref byte[] crc, byte[] data, long offset, long count, byte[] prev)
        {
            uint value = prev == null
                             ? 0xFFFFFFFF
                             : (uint) ((prev[0] << 24) | (prev[1] << 16) | (prev[2] << 8) | prev[3]);
            for (var i = offset; i < offset + count; i++)
            {
                value ^= (uint) data[i] << 24;
                for (var bit = 0; bit < 8; bit++)
                    value = (value & 0x80000000) != 0 ? (value << 1) ^ 0x04C11DB7 : value << 1;
            }
            crc = new[] {(byte) (value >> 24), (byte) (value >> 16), (byte) (value >> 8), (byte) value};
        }
    }
}
