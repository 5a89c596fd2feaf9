using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;

// The tests share one running program and database (and admin's to-do list): they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZalraRen.Tests
{
    /// <summary>A browser of the running program (ZR_BASE_URL, default http://127.0.0.1:8099) with its own cookies.</summary>
    public class Web
    {
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("ZR_BASE_URL") ?? "http://127.0.0.1:8099";
        public readonly CookieContainer Cookies = new CookieContainer();
        readonly HttpClient http;

        public Web()
        {
            http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false }) { BaseAddress = new Uri(BaseUrl) };
        }

        /// <summary>A browser signed in as the seeded admin.</summary>
        public static Web Admin()
        {
            var w = new Web();
            var m = w.Json("/HomeSysModule/SubmitSignin", "UserName", "admin", "PassWord", "admin");
            if (!(bool)m["Success"]) throw new Exception("admin could not sign in: " + m);
            return w;
        }

        /// <summary>A short unique mark for the names of the records a test adds.</summary>
        public static string U() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>The rows of a jqGrid JSON action's first page of 500.</summary>
        public static JArray Rows(Web w, string path, params string[] form)
        {
            return (JArray)w.Json(path, form.Concat(new[] { "page", "1", "rows", "500" }).ToArray())["rows"];
        }

        public HttpResponseMessage Send(string path, params string[] form)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            for (int i = 0; i + 1 < form.Length; i += 2) pairs.Add(new KeyValuePair<string, string>(form[i], form[i + 1]));
            return http.PostAsync(path, new FormUrlEncodedContent(pairs)).Result;
        }

        public string Post(string path, params string[] form)
        {
            var r = Send(path, form);
            var body = r.Content.ReadAsStringAsync().Result;
            if ((int)r.StatusCode >= 500) throw new Exception(path + ": " + (int)r.StatusCode + " " + body.Substring(0, Math.Min(2000, body.Length)));
            return body;
        }

        public JToken Json(string path, params string[] form)
        {
            return JToken.Parse(Post(path, form));
        }

        public HttpResponseMessage Get(string path)
        {
            return http.GetAsync(path).Result;
        }

        public string Page(string path)
        {
            var r = Get(path);
            var body = r.Content.ReadAsStringAsync().Result;
            if (r.StatusCode != HttpStatusCode.OK) throw new Exception(path + ": " + (int)r.StatusCode + " " + body.Substring(0, Math.Min(2000, body.Length)));
            return body;
        }
    }
}
