/*
 * Encrypts and decrypts settings text with DES under the fixed key and IV below, and stores the
 * ciphertext as Base64 text; DES_Decrypt reverses DES_Encrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CyraDor.Model
{
    /// <summary>
    /// DES for the settings file: UTF-8 text in, Base64 out. The key is this program's own.
    /// </summary>
    public static class CryptogramHelper
    {
        /// <summary>
        /// DES needs exactly 8 bytes of key and of IV, and each ASCII string here has 8 characters.
        /// </summary>
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("CyDo4k8s");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("sEt1ng5v");

        public static string DES_Encrypt(string text)
        {
            using (var des = new DESCryptoServiceProvider())
            using (var encryptor = des.CreateEncryptor(Key, IV))
            {
                var data = Encoding.UTF8.GetBytes(text);
                // With the default CBC mode and PKCS7 padding, the output grows to the next
                // multiple of 8 bytes: 5 UTF-8 bytes give 8 (12 Base64 characters), and 8 bytes
                // give 16.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string DES_Decrypt(string text)
        {
            using (var des = new DESCryptoServiceProvider())
            using (var decryptor = des.CreateDecryptor(Key, IV))
            {
                var data = Convert.FromBase64String(text);
                // Input that is not Base64 throws FormatException, and bad padding throws
                // CryptographicException; neither is caught here.
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
