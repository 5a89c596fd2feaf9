using System;
using System.IO;
using System.Text;

namespace WelraroCloudPlus.Utility.Verify
{
    /// <summary>
    /// Handwritten-signature images: writes a signature's characteristic value into its PNG as a text
    /// chunk (tEXt, keyword "CharacteristicValue"), so that the image carries what it is checked against.
    /// </summary>
    public static class CheckSignImg
    {
        const string Keyword = "CharacteristicValue";
        static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>The PNG with the text added as a tEXt chunk right after its header chunk (IHDR).</summary>
        public static byte[] AddTextOnPng(string text, byte[] png)
        {
            if (png == null || png.Length < 33) throw new ArgumentException("签名图片为空");
            for (int i = 0; i < PngSignature.Length; i++)
                if (png[i] != PngSignature[i]) throw new ArgumentException("签名图片不是PNG格式");
            int ihdrEnd = 8 + 12 + ReadInt(png, 8);
            var data = Encoding.GetEncoding("ISO-8859-1").GetBytes(Keyword + "\0" + (text ?? ""));
            var type = Encoding.ASCII.GetBytes("tEXt");
            using (var ms = new MemoryStream())
            {
                ms.Write(png, 0, ihdrEnd);
                WriteInt(ms, data.Length);
                ms.Write(type, 0, 4);
                ms.Write(data, 0, data.Length);
                var crcInput = new byte[4 + data.Length];
                Array.Copy(type, crcInput, 4);
                Array.Copy(data, 0, crcInput, 4, data.Length);
                WriteInt(ms, (int)Crc32(crcInput));
                ms.Write(png, ihdrEnd, png.Length - ihdrEnd);
                return ms.ToArray();
            }
        }

        /// <summary>Writes AddTextOnPng's image to path; "ok", else the reason it failed.</summary>
        public static string AddTextOnPngAndSave(string text, byte[] png, string path)
        {
            try
            {
                var bytes = AddTextOnPng(text, png);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, bytes);
                return "ok";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        static int ReadInt(byte[] b, int at)
        {
            return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
        }

        static void WriteInt(Stream s, int v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
