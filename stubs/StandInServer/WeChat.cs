// Routes of the stand-in server for WeChat Work (qyapi), WeChat (wxapi, wxopen), WeChat Pay (pay), the audio
// conversion service (Default/M4aStreamToString), the flow picture (inforflow) and the signature images (SignImage).
// Users it knows: wechat-users.json; media it holds: wechat-media.json (files beside this program).
//   GET  /wxopen/connect/oauth2/authorize?redirect_uri=&userid=  signs a known user in: 302 to redirect_uri?code=
//   GET  /qyapi/cgi-bin/gettoken?corpid=&corpsecret=   /wxapi/cgi-bin/token?appid=&secret=   issue access tokens
//   GET  /qyapi/cgi-bin/get_jsapi_ticket, /qyapi/cgi-bin/ticket/get?type=contact, /wxapi/cgi-bin/ticket/getticket
//   POST /qyapi/cgi-bin/message/send (kept; GET /qyapi/messages lists them)   GET /qyapi/cgi-bin/user/getuserinfo?code=
//   GET  /qyapi/cgi-bin/media/get?media_id=   POST /qyapi/cgi-bin/user/convert_to_openid {"userid"}
//   GET  /wxapi/sns/oauth2/access_token?code=   GET /wxapi/sns/userinfo?openid=
//   POST /Default/M4aStreamToString: the text of a voice it holds     GET /inforflow/image?procInstId=: a picture
//   GET  /SignImage/GetSignImage?userid=: the signature of a user who has one; msg 301 (none) / 302 (unknown user)
//   POST /pay/unifiedorder, /pay/orderquery (XML): orders are kept and stay unpaid, so a query by transaction id
//        finds none; POST /pay/test/setpaid?out_trade_no= (a test's own call) pays one and gives its transaction id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// <summary>An answer other than JSON: bytes with their type, and a status and a redirect when given.</summary>
    class Reply
    {
        public int Status = 200;
        public string ContentType = "application/octet-stream";
        public byte[] Bytes = new byte[0];
        public string Location;
    }

    partial class Program
    {
        static readonly HashSet<string> tokens = new HashSet<string>();
        static readonly Dictionary<string, JObject> codes = new Dictionary<string, JObject>();
        static readonly List<JObject> messages = new List<JObject>();
        static readonly Dictionary<string, Dictionary<string, string>> orders = new Dictionary<string, Dictionary<string, string>>();

        static void AddWeChatRoutes()
        {
            routes["GET /wxopen/connect/oauth2/authorize"] = Authorize;
            routes["GET /qyapi/cgi-bin/gettoken"] = (req, body) => Token(req.QueryString["corpid"], req.QueryString["corpsecret"]);
            routes["GET /wxapi/cgi-bin/token"] = (req, body) => Token(req.QueryString["appid"], req.QueryString["secret"]);
            routes["GET /qyapi/cgi-bin/get_jsapi_ticket"] = Ticket;
            routes["GET /qyapi/cgi-bin/ticket/get"] = Ticket;
            routes["GET /wxapi/cgi-bin/ticket/getticket"] = Ticket;
            routes["POST /qyapi/cgi-bin/message/send"] = MessageSend;
            routes["GET /qyapi/messages"] = (req, body) => messages;
            routes["GET /qyapi/cgi-bin/user/getuserinfo"] = (req, body) => Checked(req, () => { var u = CodeUser(req); return u == null ? Error(40029, "invalid code") : (object)new { errcode = 0, errmsg = "ok", UserId = (string)u["userid"] }; });
            routes["GET /qyapi/cgi-bin/media/get"] = MediaGet;
            routes["POST /qyapi/cgi-bin/user/convert_to_openid"] = (req, body) => Checked(req, () => { var u = User("userid", (string)JObject.Parse(body)["userid"]); return u == null ? Error(60111, "invalid userid") : (object)new { errcode = 0, errmsg = "ok", openid = (string)u["openid"] }; });
            routes["GET /wxapi/sns/oauth2/access_token"] = (req, body) => { var u = CodeUser(req); if (u == null) return Error(40029, "invalid code"); string t = NewToken(); return new { access_token = t, expires_in = 7200, refresh_token = "r" + t, openid = (string)u["openid"], scope = "snsapi_base" }; };
            routes["GET /wxapi/sns/userinfo"] = (req, body) => Checked(req, () => { var u = User("openid", req.QueryString["openid"]); return u == null ? Error(40003, "invalid openid") : (object)new { openid = (string)u["openid"], nickname = (string)u["nickname"], sex = (string)u["sex"], province = (string)u["province"], city = (string)u["city"], country = (string)u["country"], headimgurl = (string)u["headimgurl"], privilege = "", unionid = "" }; });
            routes["POST /Default/M4aStreamToString"] = M4aStreamToString;
            routes["GET /inforflow/image"] = (req, body) => new Reply { ContentType = "image/png", Bytes = File.ReadAllBytes(Path.Combine(Here, "flow.png")) };
            routes["GET /SignImage/GetSignImage"] = SignImage;
            routes["POST /pay/unifiedorder"] = UnifiedOrder;
            routes["POST /pay/orderquery"] = OrderQuery;
            routes["POST /pay/test/setpaid"] = SetPaid;
        }

        static JArray Users() { return JArray.Parse(File.ReadAllText(Path.Combine(Here, "wechat-users.json"))); }

        static JObject User(string key, string value)
        {
            return string.IsNullOrEmpty(value) ? null : Users().Cast<JObject>().FirstOrDefault(u => (string)u[key] == value);
        }

        static object Error(int code, string msg) { return new { errcode = code, errmsg = msg }; }

        static string NewToken()
        {
            string t = Guid.NewGuid().ToString("N");
            tokens.Add(t);
            return t;
        }

        static object Token(string id, string secret)
        {
            if (string.IsNullOrEmpty(id)) return Error(41002, "corpid missing");
            if (string.IsNullOrEmpty(secret)) return Error(41004, "corpsecret missing");
            return new { errcode = 0, errmsg = "ok", access_token = NewToken(), expires_in = 7200 };
        }

        /// <summary>Answers only a call that carries a token this server issued.</summary>
        static object Checked(HttpListenerRequest req, Func<object> answer)
        {
            return tokens.Contains(req.QueryString["access_token"] ?? "") ? answer() : Error(40014, "invalid access_token");
        }

        static object Ticket(HttpListenerRequest req, string body)
        {
            return Checked(req, () => new { errcode = 0, errmsg = "ok", ticket = "tk" + Guid.NewGuid().ToString("N"), expires_in = 7200, group_id = "grp-" + req.QueryString["access_token"].Substring(0, 8) });
        }

        /// <summary>The user the WeChat client signs in (userid, else the first known user) gets a code for redirect_uri.</summary>
        static object Authorize(HttpListenerRequest req, string body)
        {
            var u = User("userid", req.QueryString["userid"] ?? (string)Users()[0]["userid"]);
            string redirect = req.QueryString["redirect_uri"];
            if (u == null || string.IsNullOrEmpty(redirect)) return Error(40029, "unknown user or redirect_uri");
            string code = Guid.NewGuid().ToString("N");
            codes[code] = u;
            return new Reply { Status = 302, Location = redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code + "&state=" };
        }

        /// <summary>The user a code was issued to; a code serves once.</summary>
        static JObject CodeUser(HttpListenerRequest req)
        {
            JObject u;
            string code = req.QueryString["code"] ?? "";
            if (!codes.TryGetValue(code, out u)) return null;
            codes.Remove(code);
            return u;
        }

        /// <summary>A text message to known users (touser a|b|c) is kept; the unknown are answered as invaliduser.</summary>
        static object MessageSend(HttpListenerRequest req, string body)
        {
            return Checked(req, () =>
            {
                var m = JObject.Parse(body);
                var to = ((string)m["touser"] ?? "").Split('|');
                var invalid = to.Where(t => User("userid", t) == null).ToList();
                if (invalid.Count == to.Length) return Error(81013, "user & party & tag all invalid");
                m["msgid"] = Guid.NewGuid().ToString("N");
                m["received"] = DateTime.Now;
                messages.Add(m);
                return new { errcode = 0, errmsg = "ok", invaliduser = string.Join("|", invalid), msgid = (string)m["msgid"] };
            });
        }

        static JObject Media(string id)
        {
            return JArray.Parse(File.ReadAllText(Path.Combine(Here, "wechat-media.json"))).Cast<JObject>().FirstOrDefault(m => (string)m["media_id"] == id);
        }

        static object MediaGet(HttpListenerRequest req, string body)
        {
            return Checked(req, () =>
            {
                var m = Media(req.QueryString["media_id"]);
                if (m == null) return Error(40007, "invalid media_id");
                return new Reply { ContentType = (string)m["content_type"], Bytes = File.ReadAllBytes(Path.Combine(Here, (string)m["file"])) };
            });
        }

        /// <summary>The text of a voice: the voice media whose bytes were sent.</summary>
        static object M4aStreamToString(HttpListenerRequest req, string body)
        {
            byte[] sent = ReadBody(req);
            var voice = JArray.Parse(File.ReadAllText(Path.Combine(Here, "wechat-media.json"))).Cast<JObject>()
                .FirstOrDefault(m => m["text"] != null && File.ReadAllBytes(Path.Combine(Here, (string)m["file"])).SequenceEqual(sent));
            return voice == null ? Error(1, "无法识别的音频") : (object)new { errcode = 0, errmsg = "ok", result = (string)voice["text"] };
        }

        /// <summary>A known user's signature image (success, base64 data); 301: the user has none; 302: no such user.</summary>
        static object SignImage(HttpListenerRequest req, string body)
        {
            var u = User("userid", req.QueryString["userid"]);
            if (u == null) return new { success = "false", msg = "302", data = "" };
            if (!(bool)u["sign"]) return new { success = "false", msg = "301", data = "" };
            return new { success = "true", msg = "", data = Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Here, "sign.png"))) };
        }

        static Dictionary<string, string> Xml(string body)
        {
            return XElement.Parse(body).Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
        }

        static Reply XmlReply(Dictionary<string, string> values)
        {
            var x = new XElement("xml", values.Select(p => new XElement(p.Key, new XCData(p.Value))));
            return new Reply { ContentType = "text/xml; charset=utf-8", Bytes = Encoding.UTF8.GetBytes(x.ToString(SaveOptions.DisableFormatting)) };
        }

        static Dictionary<string, string> PayAnswer(string resultCode, params string[] pairs)
        {
            var d = new Dictionary<string, string> { { "return_code", "SUCCESS" }, { "return_msg", "OK" }, { "result_code", resultCode } };
            for (int i = 0; i + 1 < pairs.Length; i += 2) d[pairs[i]] = pairs[i + 1];
            return d;
        }

        /// <summary>Keeps the order (unpaid) and gives it a prepay id; an order already paid is refused.</summary>
        static object UnifiedOrder(HttpListenerRequest req, string body)
        {
            var o = Xml(body);
            string no;
            if (!o.TryGetValue("out_trade_no", out no) || !o.ContainsKey("total_fee") || !o.ContainsKey("body"))
                return XmlReply(new Dictionary<string, string> { { "return_code", "FAIL" }, { "return_msg", "缺少参数" } });
            Dictionary<string, string> known;
            if (orders.TryGetValue(no, out known) && known.ContainsKey("transaction_id"))
                return XmlReply(PayAnswer("FAIL", "err_code", "ORDERPAID", "err_code_des", "该订单已支付"));
            o["prepay_id"] = "wx" + Guid.NewGuid().ToString("N");
            orders[no] = o;
            return XmlReply(PayAnswer("SUCCESS", "appid", o["appid"], "mch_id", o["mch_id"], "trade_type", o["trade_type"], "prepay_id", o["prepay_id"],
                "mweb_url", "http://" + req.Url.Authority + "/pay/mweb?prepay_id=" + o["prepay_id"]));
        }

        /// <summary>A paid order by its transaction id or order number; an unpaid order has no transaction.</summary>
        static object OrderQuery(HttpListenerRequest req, string body)
        {
            var q = Xml(body);
            string tid, no;
            var order = q.TryGetValue("transaction_id", out tid) ? orders.Values.FirstOrDefault(o => o.ContainsKey("transaction_id") && o["transaction_id"] == tid)
                : q.TryGetValue("out_trade_no", out no) && orders.ContainsKey(no) ? orders[no] : null;
            if (order == null) return XmlReply(PayAnswer("FAIL", "err_code", "ORDERNOTEXIST", "err_code_des", "此交易订单号不存在"));
            bool paid = order.ContainsKey("transaction_id");
            return XmlReply(PayAnswer("SUCCESS", "trade_state", paid ? "SUCCESS" : "NOTPAY", "out_trade_no", order["out_trade_no"], "total_fee", order["total_fee"],
                "transaction_id", paid ? order["transaction_id"] : ""));
        }

        /// <summary>A test's own call: pays an order placed here and answers its transaction id.</summary>
        static object SetPaid(HttpListenerRequest req, string body)
        {
            Dictionary<string, string> o;
            if (!orders.TryGetValue(req.QueryString["out_trade_no"] ?? "", out o)) return Error(1, "no such order");
            if (!o.ContainsKey("transaction_id")) o["transaction_id"] = "42" + DateTime.Now.ToString("yyyyMMddHHmmss") + new Random().Next(1000, 9999);
            return new { out_trade_no = o["out_trade_no"], transaction_id = o["transaction_id"], total_fee = o["total_fee"], attach = o.ContainsKey("attach") ? o["attach"] : "" };
        }

        static byte[] ReadBody(HttpListenerRequest req)
        {
            return lastBody;
        }
    }
}
