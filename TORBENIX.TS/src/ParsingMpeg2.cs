namespace TORBENIX.TS
{
    public static class ParsingMpeg2
    {
        /// <summary>The four bytes at offset, big-endian; 0 where fewer than four bytes are left.</summary>
        public static uint read_next_word(byte[] data, int offset)
        {
            if (offset < 0 || offset + 4 > data.Length) return 0;
            return (uint) ((data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3]);
        }

        /// <summary>True for a start code 00 00 01 xx.</summary>
        public static bool isStartCode(uint word)
        {
            return (word & 0xFFFFFF00) == 0x00000100;
        }
    }
}
