using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MDPush.Utility
{
    /// <summary>
    /// The push protocol's encryption: 3DES (ECB, PKCS7) over UTF-8, as Base64, with this library's own key;
    /// and the content MD5 that names a file.
    /// </summary>
    internal static class CryptogramHelper
    {
        private static readonly byte[] Key = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("MDPush/3DES/protocol-key"));

        public static string DES3Encrypt(string text)
        {
            using (var des = Create())
            using (var encryptor = des.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string DES3Decrypt(string text)
        {
            using (var des = Create())
            using (var decryptor = des.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>The MD5 of the file's content, as 32 lower-case hex digits.</summary>
        public static string GetMD5(string filePath)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }

        private static TripleDES Create()
        {
            var des = TripleDES.Create();
            des.Key = Key;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            return des;
        }
    }
}
