/*
 * Turns text into upper-case hex DES ciphertext and back, using the DESKey setting as both key and
 * IV. Decrypt reverses Encrypt only under the same setting.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZalraRen.Utility
{
    /// <summary>DES with the key of the Web.config setting DESKey (8 characters), as hex text.</summary>
    public static class DESEncrypt
    {
        static byte[] Key
        {
            // The setting is padded with spaces or cut to exactly 8 ASCII bytes, the DES key size:
            // "abc" becomes "abc" followed by five spaces.
            get { return Encoding.ASCII.GetBytes((ConfigHelper.AppSettings("DESKey") ?? "").PadRight(8).Substring(0, 8)); }
        }

        public static string Encrypt(string text)
        {
            using (var des = new DESCryptoServiceProvider { Key = Key, IV = Key })
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    var b = Encoding.UTF8.GetBytes(text);
                    cs.Write(b, 0, b.Length);
                }
                // The CryptoStream is closed above before this read so that its final padded block
                // reaches the stream. For example, 5 UTF-8 bytes give one 8-byte block, which is
                // 16 hex characters.
                return BitConverter.ToString(ms.ToArray()).Replace("-", "");
            }
        }

        public static string Decrypt(string hex)
        {
            var data = new byte[hex.Length / 2];
            for (int i = 0; i < data.Length; i++) data[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            using (var des = new DESCryptoServiceProvider { Key = Key, IV = Key })
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                    cs.Write(data, 0, data.Length);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
