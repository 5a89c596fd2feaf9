/*
 * Renders a URL as a PNG QR code under ~/Upload/QRCode and returns its site-absolute address, such
 * as "/Upload/QRCode/a.png" when the application is at the site root.
 */
using System.IO;
using System.Web;
using QRCoder;

namespace ZalraRen.Utility
{
    public class QRCodeImage
    {
        /// <summary>Writes the QR code of the url to ~/Upload/QRCode/{name}.png and returns that image's address.</summary>
        public string genQRCodeImage(string url, string name)
        {
            var dir = HttpContext.Current.Server.MapPath("~/Upload/QRCode/");
            Directory.CreateDirectory(dir);
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(url, QRCodeGenerator.ECCLevel.M))
            {
                // Uses medium error correction and 5 pixels per module; a file with the same name
                // is overwritten.
                File.WriteAllBytes(Path.Combine(dir, name + ".png"), new PngByteQRCode(data).GetGraphic(5));
            }
            return VirtualPathUtility.ToAbsolute("~/Upload/QRCode/" + name + ".png");
        }
    }
}
