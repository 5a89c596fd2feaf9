// Replacement for WeChat Work's callback crypto sample (WXBizMsgCrypt), which these machines lack: only the URL
// check that MobileVerifyController calls. It follows the protocol: the signature is the SHA1 (hex, lower case) of
// token, timestamp, nonce and the encrypted echo string sorted and joined; the echo string is AES-256-CBC with the
// key base64(EncodingAESKey + "=") and its first 16 bytes as IV, PKCS#7 padded to 32, holding 16 random bytes,
// the message length (4 bytes, network order), the message and the receiving corp id.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Mobile.Models.JS_SDK
{
    public class WXBizMsgCrypt
    {
        public const int OK = 0;
        public const int ValidateSignature_Error = -40001;
        public const int ComputeSignature_Error = -40003;
        public const int IllegalAesKey = -40004;
        public const int ValidateCorpid_Error = -40005;
        public const int DecryptAES_Error = -40007;

        readonly string token, encodingAESKey, corpId;

        public WXBizMsgCrypt(string sToken, string sEncodingAESKey, string sReceiveId)
        {
            token = sToken;
            encodingAESKey = sEncodingAESKey;
            corpId = sReceiveId;
        }

        /// <summary>Checks the callback URL's signature and decrypts its echo string into sReplyEchoStr; 0 when both succeed.</summary>
        public int VerifyURL(string sMsgSignature, string sTimeStamp, string sNonce, string sEchoStr, ref string sReplyEchoStr)
        {
            if (encodingAESKey == null || encodingAESKey.Length != 43) return IllegalAesKey;
            if (sMsgSignature == null || sEchoStr == null) return ValidateSignature_Error;
            if (Signature(token, sTimeStamp, sNonce, sEchoStr) != sMsgSignature) return ValidateSignature_Error;
            try
            {
                byte[] key = Convert.FromBase64String(encodingAESKey + "=");
                byte[] plain;
                using (var aes = new RijndaelManaged { KeySize = 256, BlockSize = 128, Mode = CipherMode.CBC, Padding = PaddingMode.None, Key = key, IV = key.Take(16).ToArray() })
                using (var d = aes.CreateDecryptor())
                {
                    byte[] cipher = Convert.FromBase64String(sEchoStr);
                    plain = d.TransformFinalBlock(cipher, 0, cipher.Length);
                }
                int pad = plain[plain.Length - 1];
                if (pad < 1 || pad > 32) pad = 0;
                int length = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(plain, 16));
                string message = Encoding.UTF8.GetString(plain, 20, length);
                string receiver = Encoding.UTF8.GetString(plain, 20 + length, plain.Length - pad - 20 - length);
                if (receiver != corpId) return ValidateCorpid_Error;
                sReplyEchoStr = message;
                return OK;
            }
            catch (Exception)
            {
                return DecryptAES_Error;
            }
        }

        static string Signature(string token, string timeStamp, string nonce, string encrypted)
        {
            var parts = new[] { token, timeStamp, nonce, encrypted };
            Array.Sort(parts, StringComparer.Ordinal);
            using (var sha1 = SHA1.Create())
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(parts))).Select(b => b.ToString("x2")));
        }
    }
}
