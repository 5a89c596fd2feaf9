// The stand-in server: it plays, on 127.0.0.1, the outside servers that ZalraRen calls and that can't be had here.
// Each route answers one call of one outside server, doing the real work on what it is sent. Add further
// servers as routes in the table below (method + path -> handler). Port: first argument, else STANDIN_PORT, else 8199.
//   Party portal (Web.config DjWebHost = http://127.0.0.1:8199/DjWeb/):
//     GET  /DjWeb/GetArticleType?companyId=  the portal's article columns, from article-types.json beside this program
//     POST /DjWeb/SyncWebSite                takes an article (JSON), keeps it in memory, answers {data:{Success},Msg}
//     GET  /DjWeb/Articles                   the articles received so far
//   WeChat Work, WeChat, WeChat Pay, the audio conversion, the flow picture and the signature images: see WeChat.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    partial class Program
    {
        delegate object Handler(HttpListenerRequest req, string body);

        static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
        static readonly List<JObject> articles = new List<JObject>();
        static byte[] lastBody = new byte[0];

        static readonly Dictionary<string, Handler> routes = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase)
        {
            { "GET /DjWeb/GetArticleType", GetArticleType },
            { "POST /DjWeb/SyncWebSite", SyncWebSite },
            { "GET /DjWeb/Articles", (req, body) => articles },
        };

        static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("STANDIN_PORT") ?? "8199";
            AddWeChatRoutes();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("stand-in server on http://127.0.0.1:" + port + "/");
            while (true)
            {
                var ctx = listener.GetContext();
                try { Answer(ctx); }
                catch (Exception ex) { Console.WriteLine(ex); }
            }
        }

        static void Answer(HttpListenerContext ctx)
        {
            using (var ms = new MemoryStream()) { ctx.Request.InputStream.CopyTo(ms); lastBody = ms.ToArray(); }
            string body = Encoding.UTF8.GetString(lastBody);
            Handler h;
            object result;
            lock (routes)
            {
                if (!routes.TryGetValue(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath, out h)) { ctx.Response.StatusCode = 404; result = new { Msg = "no such route" }; }
                else
                {
                    try { result = h(ctx.Request, body); }
                    catch (Exception ex) { ctx.Response.StatusCode = 400; result = new { Msg = ex.Message }; }
                }
            }
            var reply = result as Reply;
            if (reply != null) { ctx.Response.StatusCode = reply.Status; if (reply.Location != null) ctx.Response.RedirectLocation = reply.Location; }
            var bytes = reply != null ? reply.Bytes : result as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(result));
            ctx.Response.ContentType = reply != null ? reply.ContentType : result is byte[] ? "application/octet-stream" : "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        static JArray ArticleTypes()
        {
            return JArray.Parse(File.ReadAllText(Path.Combine(Here, "article-types.json")));
        }

        /// <summary>The portal's columns for a company (the same fixed set for each); none without a company.</summary>
        static object GetArticleType(HttpListenerRequest req, string body)
        {
            return string.IsNullOrEmpty(req.QueryString["companyId"]) ? new JArray() : ArticleTypes();
        }

        /// <summary>Publishes an article in a column of the lowest level (names with two '-'); it is refused otherwise or without a title.</summary>
        static object SyncWebSite(HttpListenerRequest req, string body)
        {
            var a = JObject.Parse(body);
            var type = ArticleTypes().FirstOrDefault(t => (string)t["Id"] == (string)a["ArticleTypeId"]);
            string msg = string.IsNullOrEmpty((string)a["Title"]) ? "文章标题为空" : type == null ? "栏目不存在" : ((string)type["Name"]).Count(c => c == '-') < 2 ? "栏目" + type["Name"] + "不能发布文章" : "";
            if (msg != "") return new { data = new { Success = 0 }, Msg = msg };
            var id = Guid.NewGuid();
            a["Id"] = id;
            a["TypeName"] = type["Name"];
            a["ReceivedTime"] = DateTime.Now;
            articles.Add(a);
            return new { data = new { Success = 1, ArticleId = id }, Msg = "" };
        }
    }
}
