/*
 * Returns a user's signature image over HTTP, looked up by the userDomain id. GetSignImage asks
 * the service named by the signImageURL app setting for that user and parses its JSON reply. On
 * success the reply's base64 data is sent back as PNG. Otherwise a placeholder or the user's own
 * bitmap is loaded from disk and re-encoded as PNG. If the remote call throws, the catch block
 * serves a local bitmap or redirects. IsInsideFolder keeps file paths built from userDomain inside
 * their folder.
 */
using Newtonsoft.Json.Linq;
using ZalraRen.Data;
 
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
 
using System.Web;
using System.Web.Mvc;
using System.Drawing;
using System.Net.Http;
using System.Drawing.Imaging;
using System.Configuration;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public class SignDataController : PublicController
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult getImageView()
        {
            return View();
        }


        public ActionResult GetSignImage(string userDomain)
        {
            // A null userDomain throws here, before the try, so neither fallback runs.
            string signImagePath = ConfigurationManager.AppSettings["signImageURL"].ToString().Trim() + "?userid=" + userDomain.Trim();
            string url = "";
            try
            {
                 using (HttpClient httpClient = new HttpClient())
                {
                    // Result blocks on the async call, and its failures arrive wrapped in an
                    // AggregateException, which the catch below handles.
                    using (Stream stream = httpClient.GetStreamAsync(signImagePath).Result)
                    {
                        using (StreamReader sr = new StreamReader(stream))
                        {
                            JObject jo = JObject.Parse(sr.ReadToEnd());
                            byte[] byteData = null;
                            string success = (string)jo["success"];
                            string msg = (string)jo["msg"];
                            // ToLower makes the check case-insensitive, so "True" and "true" both
                            // count as success.
                            if (success.ToLower() == "true")
                            {
                                byteData = Convert.FromBase64String((string)jo["data"]);
                            }
                            else
                            {
                                // Codes 301 and 302 map to fixed placeholder images. Any other
                                // failure message falls back to a bitmap named after the user.
                                if (msg.Trim() == "301")
                                {
                                    url = this.Server.MapPath("~") + "content/images/SignImg/unsign.png";
                                }
                                else if (msg.Trim() == "302")
                                {
                                    url = this.Server.MapPath("~") + "content/images/SignImg/unregisiter.png"; 
                                }
                                else
                                { 
                                   string signFolder = this.Server.MapPath("~") + "content/images/SignImg/";
                                   url = signFolder + userDomain.Trim() + ".bmp";
                                   // A userDomain such as "..\x" resolves outside the folder.
                                   // Clearing url skips the file load, so the method returns not
                                   // found.
                                   if (!IsInsideFolder(signFolder, url))
                                   {
                                       url = "";
                                   }
                                }
                            }
                            if (url != "" && System.IO.File.Exists(url))
                            {
                                using (Image image = Image.FromFile(url))
                                {
                                    using (MemoryStream mem = new MemoryStream())
                                    {
                                        // Re-encoding to PNG lets this path return the same
                                        // image/png type as the base64 path.
                                        image.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
                                        byteData = mem.GetBuffer();
                                    } 
                                }
                            } 
                            // Null here means the service reported failure and no usable file was
                            // found.
                            if (byteData == null) return HttpNotFound();
                            return File(byteData, "image/png");
                        }
                    }
                }
            }
            catch (AggregateException ex)
            {
                // This fallback returns the raw bitmap bytes as image/bmp rather than converting
                // them.
                string signFolder = this.Server.MapPath("~") + "/content/SignImg/";
                url = signFolder + userDomain.Trim() + ".bmp";
                if (IsInsideFolder(signFolder, url) && System.IO.File.Exists(url))
                {
                    byte[] byteData = new byte[new FileInfo(url).Length];
                    StreamReader sr = new StreamReader(url);
                    sr.BaseStream.Read(byteData, 0, byteData.Length);
                    return File(byteData, "image/bmp");
                }
                else
                {
                    return Redirect("content/SignImg/" + userDomain.Trim() + ".bmp");
                }
            }
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // The trailing separator stops sibling folders from matching. With root
            // C:\site\SignImg\, the path C:\site\SignImgOld\a.bmp fails the prefix test, while
            // C:\site\SignImg\a.bmp passes.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
