using System;

namespace TORBENIX.TS
{
    public static class IPHelper
    {
        /// <summary>The byte as eight '0'/'1' characters, most significant bit first.</summary>
        public static string ByteToBinary(byte value)
        {
            return Convert.ToString(value, 2).PadLeft(8, '0');
        }
    }
}
