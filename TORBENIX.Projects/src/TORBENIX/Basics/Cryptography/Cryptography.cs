using System;
using System.Collections.Generic;
using System.Text;

namespace TORBENIX.Basics.Cryptography
{
  /// <summary>
  /// RC4 stream cipher, used to make fingerprint tokens.
  /// </summary>
  public class RC4
  {
    public RC4()
    {
    }

    /// <summary>
    /// Encrypts the values (two bytes each, low byte first).
    /// </summary>
    /// <param name="drop">number of key stream bytes dropped before use</param>
    public byte[] Encrypt(int drop, string key, params ushort[] values)
    {
      List<byte> data = new List<byte>();
      foreach (ushort value in values)
      {
        data.Add((byte)(value & 0xFF));
        data.Add((byte)(value >> 8));
      }
      return Crypt(drop, key, data.ToArray());
    }

    /// <summary>
    /// Encrypts the text (UTF-8).
    /// </summary>
    public byte[] Encrypt(int drop, string key, char[] text)
    {
      return Crypt(drop, key, Encoding.UTF8.GetBytes(text));
    }

    private static byte[] Crypt(int drop, string key, byte[] data)
    {
      byte[] k = Encoding.UTF8.GetBytes(key);
      byte[] s = new byte[256];
      for (int i = 0; i < 256; i++)
        s[i] = (byte)i;
      for (int i = 0, j = 0; i < 256; i++)
      {
        j = (j + s[i] + k[i % k.Length]) & 0xFF;
        byte t = s[i]; s[i] = s[j]; s[j] = t;
      }
      int x = 0, y = 0;
      byte[] result = new byte[data.Length];
      for (int n = -Math.Max(0, drop); n < data.Length; n++)
      {
        x = (x + 1) & 0xFF;
        y = (y + s[x]) & 0xFF;
        byte t = s[x]; s[x] = s[y]; s[y] = t;
        if (n >= 0)
          result[n] = (byte)(data[n] ^ s[(s[x] + s[y]) & 0xFF]);
      }
      return result;
    }
  }

  public static class Methods
  {
    public static string ToHex(byte[] bytes)
    {
      StringBuilder sb = new StringBuilder(bytes.Length * 2);
      foreach (byte b in bytes)
        sb.Append(b.ToString("X2"));
      return sb.ToString();
    }
  }
}
