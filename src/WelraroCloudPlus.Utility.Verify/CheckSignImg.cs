using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace WelraroCloudPlus.Utility.Verify
{
    /// <summary>Marks a signature picture: draws a text (the signer's id or a check value) on the PNG.</summary>
    public static class CheckSignImg
    {
        /// <summary>The PNG with the text drawn in its lower left corner.</summary>
        public static byte[] AddTextOnPng(string text, byte[] png)
        {
            using (var input = new MemoryStream(png))
            using (var source = Image.FromStream(input))
            using (var bmp = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.DrawImage(source, 0, 0, source.Width, source.Height);
                    float size = Math.Max(6f, Math.Min(source.Height / 8f, source.Width * 1.6f / Math.Max(1, (text ?? "").Length)));
                    using (var font = new Font(FontFamily.GenericSansSerif, size, GraphicsUnit.Pixel))
                    using (var brush = new SolidBrush(Color.FromArgb(160, Color.Gray)))
                    {
                        g.DrawString(text ?? "", font, brush, 0, source.Height - size - 2);
                    }
                }
                using (var output = new MemoryStream())
                {
                    bmp.Save(output, ImageFormat.Png);
                    return output.ToArray();
                }
            }
        }

        /// <summary>Draws the text on the PNG and saves it at path; "ok", or the reason it could not.</summary>
        public static string AddTextOnPngAndSave(string text, byte[] png, string path)
        {
            try
            {
                if (png == null || png.Length == 0) return "NoSignature";
                var dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.WriteAllBytes(path, AddTextOnPng(text, png));
                return "ok";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
