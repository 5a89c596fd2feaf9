/*
 * Bridges a mobile web front end to the enterprise WeChat API. It issues JS-SDK signatures,
 * answers callback-URL checks, sends text messages, logs users in by OAuth or by password, and
 * stores media fetched from the API as attachments. The access token, the JS-API ticket and the
 * contact group ticket sit in static fields with their own expiry times, so every request shares
 * them. Both ticket getters read AccessToken first. Login paths end in AddCurrentMobile, which
 * writes a forms-authentication cookie, and the upload paths read CurrentUserId. The AES and DES
 * helpers at the end are static and take no part in the request flow.
 */
using Mobile.Models.JS_SDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Http;

namespace ZalraRen.Controllers
{
    public class MobileVerifyController : MobileSupportController
    {

        #region 参数

        //访问token过期时间
        private static DateTime as_expire = DateTime.MinValue;
        /// <summary>
        /// Expiry moments for the JS-API ticket and the contact ticket; starting at
        /// DateTime.MinValue makes the first read of JsToken or GroupToken fetch a fresh ticket.
        /// </summary>
        private static DateTime as_js_expire = DateTime.MinValue;
        private static DateTime as_gu_expire = DateTime.MinValue;

        //企业号id
        private string _secret = System.Configuration.ConfigurationManager.AppSettings["MobileWeiXinSecret"].ToString();
        /// <summary>
        /// These settings are read each time a controller instance is built; the secret above calls
        /// ToString on its setting, so a missing MobileWeiXinSecret key throws during construction,
        /// while these values simply stay null when absent.
        /// </summary>
        private string _corpid = System.Configuration.ConfigurationManager.AppSettings["MobileCorpId"];
        private string _redirect = System.Configuration.ConfigurationManager.AppSettings["Redirect"];
        private string _agentid = System.Configuration.ConfigurationManager.AppSettings["Agentid"];
        private string _basePath = System.Configuration.ConfigurationManager.AppSettings["UploadFilePath"];
        /// <summary>
        /// Hosts for the enterprise API, the OAuth page and the audio conversion service, used as
        /// the prefix of every outgoing URL built below.
        /// </summary>
        private static string _qyapiHost = ConfigurationManager.AppSettings["QyApiHost"], _wxOpenHost = ConfigurationManager.AppSettings["WxOpenHost"], _m4aHost = ConfigurationManager.AppSettings["M4aHost"];
        /// <summary>
        /// Per-instance values filled only by LoadWeixinUser from the OAuth code exchange; every
        /// other action sees empty strings here.
        /// </summary>
        protected string _userId = "";
        protected string _code = "";
        //新消息设置密钥
        private static string _msgToken = ConfigurationManager.AppSettings["MsgToken"];
        /// <summary>
        /// Token and EncodingAESKey for the message callback, passed with the corp id to
        /// WXBizMsgCrypt in CheckSignature.
        /// </summary>
        private static string _msgEncodingAESKey = ConfigurationManager.AppSettings["MsgEncodingAESKey"];

        //新服务器配置密钥
        private static string _serverToken = ConfigurationManager.AppSettings["ServerToken"];
        /// <summary>
        /// Token and key for the server callback; FWCheckSignature uses only the token, while
        /// FWCheckSignature2 uses both together with FWAppId.
        /// </summary>
        private static string _serverEncodingAESKey = ConfigurationManager.AppSettings["ServerEncodingAESKey"];

        /// <summary>
        /// Cached values shared by all requests; each is replaced only by its getter once the
        /// matching expiry has passed, and groupId is filled as a side effect of GroupToken.
        /// </summary>
        private static string access_token;
        private static string jsapi_ticket;
        private static string group_ticket;
        private static string groupId;

        //Aes密钥IV向量
        public static string AesKey = "asekey32w";
        /// <summary>
        /// IV for callers of EncryptDes and DecryptDes; DES in CBC mode needs exactly one 8-byte
        /// block as IV, and this array holds eight bytes.
        /// </summary>
        public static byte[] DesIv = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
        public const string DesKey = "deskey8w";
        //企业微信号
        private string _fwAppID = System.Configuration.ConfigurationManager.AppSettings["FWAppId"];

        /// <summary>
        /// Data services assigned through public setters; the methods below call them without
        /// checking for null.
        /// </summary>
        public ITUserBll _ITUserBll { get; set; }

        public ITAppendixFileBll _ITAppendixFileBll { get; set; }
        public ITLogDetailsBll _ITLogDetailsBll { get; set; }
        /// <summary>
        /// Returns the cached access token, fetching a new one with the corp id and secret once the
        /// stored expiry has passed; the call blocks on Result.
        /// </summary>
        protected string AccessToken
        {
            get
            {
                if (DateTime.Now > as_expire)
                {
                    using (HttpClient client = new HttpClient())
                    {
                        JObject result = JObject.Parse(client.GetStringAsync(
                           string.Format(_qyapiHost + "/cgi-bin/gettoken?corpid={0}&corpsecret={1}", _corpid, _secret)).Result);
                        // The expiry is set 5 seconds before the reported lifetime ends: for
                        // expires_in 7200, a token fetched at 10:00:00 is reused until 11:59:55.
                        as_expire = DateTime.Now.AddSeconds(result["expires_in"].Value<int>() - 5);
                        access_token = result["access_token"].Value<string>();
                    }
                }
                return access_token;
            }
        }

        /// <summary>
        /// Returns the JS-API ticket, refreshed the same way; building its URL reads AccessToken,
        /// so an expired access token is renewed before the ticket request.
        /// </summary>
        private string JsToken
        {
            get
            {
                if (DateTime.Now > as_js_expire)
                {
                    using (HttpClient client = new HttpClient())
                    {
                        JObject result = JObject.Parse(client.GetStringAsync(
                            string.Format(_qyapiHost + "/cgi-bin/get_jsapi_ticket?access_token={0}", AccessToken)).Result);
                        as_js_expire = DateTime.Now.AddSeconds(result["expires_in"].Value<int>() - 5);
                        jsapi_ticket = result["ticket"].Value<string>();
                    }
                }
                return jsapi_ticket;
            }
        }

        /// <summary>
        /// Returns the contact ticket and stores group_id from the same reply in groupId; both come
        /// from one fetch, so groupId is current only after this getter has run.
        /// </summary>
        private string GroupToken
        {
            get
            {
                if (DateTime.Now > as_gu_expire)
                {
                    using (HttpClient client = new HttpClient())
                    {
                        JObject result = JObject.Parse(client.GetStringAsync(
                            string.Format(_qyapiHost + "/cgi-bin/ticket/get?access_token={0}&type=contact", AccessToken)).Result);
                        as_gu_expire = DateTime.Now.AddSeconds(result["expires_in"].Value<int>() - 5);
                        group_ticket = result["ticket"].Value<string>();
                        groupId = result["group_id"].Value<string>();
                    }
                }
                return group_ticket;
            }
        }
        #endregion

        /// <summary>
        /// JS Sign签名
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        [HttpGet]
        public JsSDKModel JsSign(string url)
        {
            // Builds the JS-SDK config for a page: the app id is the corp id, the nonce is 16
            // characters drawn from digits and both letter cases, and the signature covers JsToken
            // and the exact url the page passes in.
            var sDkModel = new JsSDKModel();
            sDkModel.debug = true;
            string corpId = _corpid;
            sDkModel.appId = corpId;
            // Unix time in seconds: 621355968000000000 is the tick count of 1970-01-01 UTC and a
            // tick is 100 ns, so 10,000,000 ticks make a second; 621355969000000000 ticks gives
            // (1000000000 / 10000000) = "100".
            sDkModel.timestamp = ((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L).ToString();
            sDkModel.nonceStr = GetRandomString(16, true, true, true, false, "");
            sDkModel.signature = JsDigitalSignature(sDkModel.nonceStr, sDkModel.timestamp, JsToken, url);
            return sDkModel;
        }
        //录音JsSign签名
        [HttpGet]
        public JsSDKModel GroupJsSign(string url)
        {
            var sDkModel = new JsSDKModel();
            sDkModel.debug = true;
            string corpId = _corpid;
            sDkModel.appId = corpId;
            // GroupToken must be read before groupId is copied, because the getter sets groupId
            // when it refreshes the ticket.
            string token = GroupToken;
            sDkModel.groupId = groupId;
            sDkModel.timestamp = ((DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L).ToString();
            sDkModel.nonceStr = GetRandomString(16, true, true, true, false, "");
            // Signs with the group ticket instead of the JS-API ticket; otherwise the result is
            // built as in JsSign.
            sDkModel.signature = GroupDigitalSignature(sDkModel.nonceStr, sDkModel.timestamp, token, url);
            return sDkModel;
        }

        [HttpGet]
        public HttpResponseMessage MsgSign(string msg_signature, string timestamp, string nonce, string echostr)
        {
            string sEchoStr = "";
            HttpResponseMessage response = new HttpResponseMessage();
            // On success CheckSignature fills sEchoStr, which becomes the body; any failure
            // becomes a 401 with no body.
            if (CheckSignature(msg_signature, timestamp, nonce,echostr, ref sEchoStr))
                response.Content = new StringContent(sEchoStr);
            else
                response.StatusCode = System.Net.HttpStatusCode.Unauthorized;
            return response;
        }

        /// <summary>
        /// Checks a message-callback URL with WXBizMsgCrypt, built from the message token, the AES
        /// key and the corp id. Any nonzero code from VerifyURL counts as failure and is written to
        /// the console. sEchoStr is reset to empty first, so the caller starts from an empty value.
        /// </summary>
        public bool CheckSignature(string msg_signature,string timestamp,string nonce, string echostr, ref string sEchoStr)
        {
            WXBizMsgCrypt wxcpt = new WXBizMsgCrypt(_msgToken, _msgEncodingAESKey, _corpid);
            int ret = 0;
            sEchoStr = "";
            ret = wxcpt.VerifyURL(msg_signature, timestamp, nonce, echostr, ref sEchoStr);
            if (ret != 0)
            {
                Console.WriteLine("ERR: VerifyURL fail, ret: " + ret);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 企业号确认消息URL有效性
        /// </summary>
        /// <param name="signature">消息签名</param>
        /// <param name="timestamp">时间戳</param>
        /// <param name="nonce">随机数</param>
        /// <param name="echostr">随机字符串</param>
        /// <returns></returns>
        [HttpGet]
        public HttpResponseMessage FWMsgSign(string signature, string timestamp, string nonce, string echostr)
        {
            HttpResponseMessage response = new HttpResponseMessage();

            // A plain hash check that uses only the server token; on success echostr is sent back
            // exactly as received.
            if (FWCheckSignature(signature, timestamp, nonce))
                            response.Content = new StringContent(echostr);
            else
                response.StatusCode = System.Net.HttpStatusCode.Unauthorized;

            return response;
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        public bool FWCheckSignature2(string signature, string timestamp, string nonce, string echostr, ref string sEchoStr)
        {
            // Works like CheckSignature, but with the server token, the server AES key and
            // FWAppId.
            WXBizMsgCrypt wxcpt = new WXBizMsgCrypt(_serverToken, _serverEncodingAESKey, _fwAppID);
            int ret = 0;
            sEchoStr = "";
            ret = wxcpt.VerifyURL(signature, timestamp, nonce, echostr, ref sEchoStr);
            if (ret != 0)
            {
                Console.WriteLine("ERR: VerifyURL fail, ret: " + ret);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sorts the token, timestamp and nonce with the default string comparer, joins them
        /// without separators, hashes them with SHA-1 and compares the lowercase hex to signature.
        /// Lowering is needed because EncryptToSHA1 returns uppercase hex; the comparison itself is
        /// exact and case-sensitive.
        /// </summary>
        private bool FWCheckSignature(string signature, string timestamp, string nonce)
        {
            string[] ArrTmp = { _serverToken, timestamp, nonce };
            Array.Sort(ArrTmp);     //字典排序
            string tmpStr = string.Join("", ArrTmp);
            tmpStr = EncryptToSHA1(tmpStr);
            tmpStr = tmpStr.ToLower();
            if (tmpStr == signature)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 企业号发送消息
        /// </summary>
        /// <returns></returns>
        [HttpPost, System.Web.Mvc.ValidateInput(false)]
        public bool MsgSend()
        {
            // Reads userid, msgtype, ct and safe from the request; a missing field makes the
            // indexer return null, and then ToString throws.
            HttpRequest request = HttpContext.Current.Request;

            string uid = request["userid"].ToString();
            string type = request["msgtype"].ToString();
            string ct = request["ct"].ToString();
            string safe = request["safe"].ToString();

            //创建Http请求(post)
            HttpWebRequest web_request = WebRequest.Create(
                _qyapiHost + "/cgi-bin/message/send?access_token=" + AccessToken) as HttpWebRequest;
            // The body is the JSON of the anonymous object below, and ct is always sent as
            // text.content, whatever msgtype says.
            web_request.ContentType = "application/json";
            web_request.Method = "POST";
            using (Stream stream = web_request.GetRequestStream())
            {
                // Disposing the writer flushes the JSON into the request stream before GetResponse
                // is called, which the request needs to be complete.
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(JObject.FromObject(new
                    {
                        touser = uid,
                        msgtype = type,
                        agentid = _agentid,
                        text = new { content = ct },
                        safe = 0 //表示是否是保密消息，0表示否，1表示是
                    }));
                }
            }

            HttpStatusCode httpResponse;
            // Only the HTTP status is compared; GetResponse throws a WebException instead of
            // returning for error statuses, and the response body is never read.
            using (var answer = web_request.GetResponse() as HttpWebResponse) httpResponse = answer.StatusCode;
            return httpResponse == HttpStatusCode.OK;
        }

        /// <summary>
        /// JS签名算法
        /// </summary>
        /// <param name="nonceStr">随机字符串</param>
        /// <param name="timestamp">时间戳</param>
        /// <param name="jsapi_ticket">Js临时票据</param>
        /// <param name="url">调用页面URL</param>
        /// <returns></returns>
        [HttpPost]
        public string JsDigitalSignature(string nonceStr, string timestamp, string jsapi_ticket, string url)
        {
            //加密参数
            //参与签名
            //必要参数:
            //jsapi_ticket 必须是最新的
            //noncestr= + 随机字符串 按照顺序
            //timestamp 时间戳
            //url所在的页面URL
            string param = "jsapi_ticket=" + jsapi_ticket + "&noncestr=" + nonceStr + "&timestamp=" + timestamp
                           + "&url=" + url;

            // Keys are joined in alphabetical order and values are not escaped, so url must be the
            // page address exactly as the client signs it. Any difference changes the hash. The
            // hex comes back uppercase from EncryptToSHA1.
            return EncryptToSHA1(param);
        }



        /// <summary>
        /// Same scheme as JsDigitalSignature, with group_ticket as the first key; GroupJsSign calls
        /// it with the contact ticket.
        /// </summary>
        public string GroupDigitalSignature(string nonceStr, string timestamp, string group_ticket, string url)
        {
            //加密参数
            //参与签名
            //必要参数:
            //group_ticket 必须是最新的
            //noncestr= + 随机字符串 按照顺序
            //timestamp 时间戳
            //url所在的页面URL
            string param = "group_ticket=" + group_ticket + "&noncestr=" + nonceStr + "&timestamp=" + timestamp
                           + "&url=" + url;

            return EncryptToSHA1(param);
        }



        /// <summary>
        /// 生成随机字符串
        /// </summary>
        /// <param name="length">目标字符串长度</param>
        /// <param name="useNum">是否包含数字</param>
        /// <param name="useLow">是否包含小写字母</param>
        /// <param name="useUpp">是否包含大写字母</param>
        /// <param name="useSpe">是否包含特殊字符</param>
        /// <param name="custom">要包含的自定义字符，直接输入要包含的字符列表</param>
        /// <returns>指定长度的随机字符串</returns>
        public static string GetRandomString(int length, bool useNum, bool useLow, bool useUpp, bool useSpe, string custom)
        {
            // Seeds Random with four bytes from the cryptographic generator, so two calls in the
            // same tick still get different seeds; the characters themselves come from Random.
            byte[] b = new byte[4];
            new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(b);
            Random r = new Random(BitConverter.ToInt32(b, 0));
            // The pool is custom followed by each chosen set; for the 16-character nonce with
            // digits and both cases it holds 62 characters. s starts null, so a length of 0
            // returns null, and an empty pool makes Substring(0, 1) throw.
            string s = null, str = custom;
            if (useNum == true) { str += "0123456789"; }
            if (useLow == true) { str += "abcdefghijklmnopqrstuvwxyz"; }
            if (useUpp == true) { str += "ABCDEFGHIJKLMNOPQRSTUVWXYZ"; }
            if (useSpe == true) { str += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~"; }
            for (int i = 0; i < length; i++)
            {
                // Each position draws one index uniformly from the pool, so a character that
                // appears twice, in custom and in a set, is drawn twice as often.
                s += str.Substring(r.Next(0, str.Length), 1);
            }
            return s;
        }

        #region 微信扫码登录

        /// <summary>
        /// 账号检测
        /// </summary>
        [HttpPost]
        public string CheckUser()
        {
            // uid is looked up as a domain name, and the stored Password must equal the uppercase
            // MD5 hex digest of pwd produced by HashPasswordForStoringInConfigFile.
            HttpRequest request = HttpContext.Current.Request;
            string uid = request["uid"].ToString();
            string pwd = request["pwd"].ToString();
            TUser model = _ITUserBll.UserValidateByDomainName(uid);
            if (model != null && model.Password == System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(pwd, "MD5"))
            {
                // Photo and signature bytes are cleared so they stay out of the returned Base64
                // JSON, and the cookie is written before returning; null means no match.
                model.Pic = null;
                model.Signature = null;
                AddCurrentMobile(model.TUserOID.ToString());
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model)));
            }
            return null;
        }

        /// <summary>
        /// 添加登录状态到Cookie
        /// </summary>
        [NonAction]
        public virtual void AddCurrentMobile(string userId)
        {
            // The ticket name is the user id passed through DESEncrypt.Encrypt, with user data
            // "admin" and a one-year ticket lifetime. The cookie below expires after one day, so
            // the browser keeps it for a day. Any failure is rethrown as a plain Exception that
            // carries only the message.
            try
            {
                //创建Cookie并写入当前用户的信息(后续采用Cookie模式)
                System.Web.Security.FormsAuthenticationTicket authTicket = new System.Web.Security.FormsAuthenticationTicket(
                        1, //ticket的版本号
                        DESEncrypt.Encrypt(userId),  //用户名
                        DateTime.Now,  //ticket的发行日期
                        DateTime.Now.AddYears(1), //ticket的有效期
                        true, //ticket是否应该永久保存在cookie里
                        "admin",
                        System.Web.Security.FormsAuthentication.FormsCookiePath //ticket使用的cookie路径
                        );
                HttpCookie cookie = new HttpCookie(System.Web.Security.FormsAuthentication.FormsCookieName,//参数中指定cookie的名字
                                                         System.Web.Security.FormsAuthentication.Encrypt(authTicket));//指定cookie的值，此处将加密后的ticket保存到cookie中
                cookie.Expires = DateTime.Now.AddDays(1);
                HttpContext.Current.Response.Cookies.Add(cookie);
            }
            catch (Exception err)
            {
                throw new Exception(err.Message);
            }

        }
        #endregion


        /// <summary>
        /// 企业微信追加响应
        /// </summary>
        /// <param name="urlLeading"></param>
        /// <returns></returns>
        [HttpGet]
        public string WeixinAddress(string urlLeading)
        {
            // Builds the OAuth authorize URL with snsapi_base scope, redirecting to LoadWeixinUser
            // under urlLeading, with the redirect escaped by JavaScriptStringEncode. The URL is
            // returned as Base64 of its UTF-8 bytes, so the client must decode it before
            // navigating.
            Byte[] bytes = Encoding.UTF8.GetBytes(string.Format(
                _wxOpenHost + "/connect/oauth2/authorize?appid={0}&redirect_uri={1}&response_type=code&scope=snsapi_base#wechat_redirect",
                _corpid, HttpUtility.JavaScriptStringEncode(urlLeading + "/nmdsapi/Controllers/MobileVerify/LoadWeixinUser")));
            return Convert.ToBase64String(bytes);
        }

        [HttpGet]
        public HttpResponseMessage LoadWeixinUser(string code)
        {
            string userStr = null;
            using (HttpClient client = new HttpClient())
            {
                // Exchanges the one-time OAuth code for the member's UserId with the shared access
                // token, and keeps both values in the instance fields.
                JObject result = JObject.Parse(client.GetStringAsync(
                    string.Format(_qyapiHost + "/cgi-bin/user/getuserinfo?access_token={0}&code={1}", AccessToken, code)).Result);
                _code = code;
                _userId = result["UserId"].Value<string>();
            }
            // Both outcomes are 301 redirects to Mobile_Index.html; an unknown user gets no cookie
            // and no fragment.
            var response = Request.CreateResponse(HttpStatusCode.MovedPermanently);
            TUser model = _ITUserBll.UserValidateByDomainName(_userId);
            if (model == null)
            {
                response.Headers.Location = new Uri(_redirect + "Mobile_Index.html");
                return response;
            }
            // As in CheckUser, photo and signature are cleared and the cookie is set. The user is
            // then passed as Base64 JSON in the #user fragment, which browsers do not send to the
            // server.
            model.Pic = null;
            model.Signature = null;
            AddCurrentMobile(model.TUserOID.ToString());
            userStr = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(model)));
            response.Headers.Location = new Uri(_redirect + "Mobile_Index.html#user=" + userStr);
            return response;
        }
        //临时方案
        /// <summary>
        /// 图片上传
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public IHttpActionResult MediaImageUpload(ImgModel model)
        {
            // Collects the virtual paths of saved images; the array is returned only if the loop
            // finishes for every media id.
            JArray jArry = new JArray();
            try
            {
                HttpRequest request = HttpContext.Current.Request;
                HttpResponseMessage message = new HttpResponseMessage();

                // Each media id is fetched in turn; a null model or mediaId throws inside the try
                // and comes back as a message.
                for (int i = 0; i < model.mediaId.Length; i++)
                {
                    HttpWebRequest web_request = HttpWebRequest.Create(string.Format(
                    _qyapiHost + "/cgi-bin/media/get?access_token={0}&media_id={1}",
                           AccessToken, model.mediaId[i])) as HttpWebRequest;

                    HttpWebResponse httpResponse = web_request.GetResponse() as HttpWebResponse;

                    // A JSON content type means the API sent an error object instead of media. Its
                    // text is returned at once, so images saved for earlier ids stay saved and
                    // later ids are skipped.
                    if (httpResponse.ContentType.Contains("application/json"))
                    {
                        using (Stream stream = httpResponse.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                message.Content = new StringContent(reader.ReadToEnd());
                                return Json(new { message = message.Content.ReadAsStringAsync().Result });
                            }
                        }

                    }
                    else
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            var mapFilePath = HttpContext.Current.Server.MapPath("~/");
                            var fileName = Guid.NewGuid().ToString();
                            // The download is buffered because its bytes are used twice: once
                            // written to disk and once stored in FileContent.
                            using (Stream stream = httpResponse.GetResponseStream())
                            {
                                stream.CopyTo(memoryStream);
                            }
                            // Rejects an uploadFilePath that resolves outside the upload root. The
                            // trailing "/" makes the prefix test match whole folder names, so
                            // "../other" fails, and so does a sibling folder whose name merely
                            // starts with the root's name; both throw ArgumentException.
                            if (!Path.GetFullPath(Path.Combine(mapFilePath, _basePath, model.uploadFilePath) + "/").StartsWith(Path.GetFullPath(Path.Combine(mapFilePath, _basePath) + "/"))) throw new ArgumentException("uploadFilePath");
                            if (!Directory.Exists(Path.Combine(mapFilePath, _basePath, model.uploadFilePath)))
                            {
                                Directory.CreateDirectory(Path.Combine(mapFilePath, _basePath, model.uploadFilePath));
                            }
                            // Rewinds because the earlier CopyTo left the position at the end, and
                            // otherwise nothing would reach the file; ToArray below ignores the
                            // position.
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            using (FileStream outstream = new FileStream(Path.Combine(mapFilePath, _basePath, model.uploadFilePath, fileName + ".jpg"), FileMode.Create))
                            {
                                memoryStream.CopyTo(outstream);
                            }

                            // The record keeps both the bytes and a virtual path under the upload
                            // root; Entity and EntityType must parse as GUIDs, or the exception
                            // ends the whole request with its message.
                            TAppendixFile tAppendixFile = new TAppendixFile();
                            tAppendixFile.TAppendixFileOID = Guid.NewGuid();
                            tAppendixFile.AppendixFileName = fileName;
                            tAppendixFile.FileType = ".jpg";
                            tAppendixFile.Entity = Guid.Parse(model.Entity);
                            tAppendixFile.EntityType = Guid.Parse(model.EntityType);
                            tAppendixFile.FileContent = memoryStream.ToArray();
                            tAppendixFile.FilePath = "~/" + _basePath + "/" + model.uploadFilePath + "/" + fileName + ".jpg";
                            tAppendixFile.IsValid = true;
                            tAppendixFile.IsTemp = 0;
                            tAppendixFile.UploadUser = CurrentUserId;
                            tAppendixFile.UploadDate = DateTime.Now;
                            tAppendixFile.TAppendixFile_ActiveFlag = true;
                            tAppendixFile.TAppendixFile_Flag = true;
                            _ITAppendixFileBll.SaveOrUpdate(tAppendixFile);
                            jArry.Add(tAppendixFile.FilePath);

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including a WebException from GetResponse, is logged and returned
                // as a message with an ordinary success status.
                Common.Log.Log.WriteToLog("Error-MediaImageUpload：", e.Message);
                return Json(new { message = e.Message });
            }
            return Json(new { JArray = jArry, msg = "图片上传成功" });
        }

        /// <summary>
        /// 用户头像上传
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        public IHttpActionResult UserImageUpload(UserImgModel model)
        {
            try
            {
                HttpRequest request = HttpContext.Current.Request;
                HttpResponseMessage message = new HttpResponseMessage();

                // Only a MediaId longer than one character is fetched; an empty or one-character
                // id skips everything and still reports success, while null throws and is caught.
                if (model.MediaId.Length > 1)
                {
                    HttpWebRequest web_request = HttpWebRequest.Create(string.Format(
                        _qyapiHost + "/cgi-bin/media/get?access_token={0}&media_id={1}",
                        AccessToken, model.MediaId)) as HttpWebRequest;

                    HttpWebResponse httpResponse = web_request.GetResponse() as HttpWebResponse;

                    // As in MediaImageUpload, a JSON reply is the API's error and is returned as
                    // message text.
                    if (httpResponse.ContentType.Contains("application/json"))
                    {
                        using (Stream stream = httpResponse.GetResponseStream())
                        {
                            using (StreamReader reader = new StreamReader(stream))
                            {
                                message.Content = new StringContent(reader.ReadToEnd());
                                Common.Log.Log.WriteToLog("UserImageUpload,message.ERROR：", message.Content.ToString());
                                return Json(new { message = message.Content.ReadAsStringAsync().Result });
                            }
                        }
                    }
                    else
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            using (Stream stream = httpResponse.GetResponseStream())
                            {
                                stream.CopyTo(memoryStream);
                            }
                            memoryStream.Seek(0, SeekOrigin.Begin);
                          
                            // The media is downloaded first; then UserId must parse as a GUID and
                            // equal CurrentUserId, or an ArgumentException is thrown. Its message
                            // comes back through the catch, and the bytes become Pic without being
                            // written to disk.
                            if (new Guid(model.UserId) != CurrentUserId) throw new ArgumentException("只能上传本人头像");
                            TUser entity = _ITUserBll.Get(new Guid(model.UserId));
                            entity.Pic = memoryStream.ToArray();
                            entity.EditDate = DateTime.Now;
                            entity.EditUserId = CurrentUserId;
                            _ITUserBll.SaveOrUpdate(entity);

                        }
                    }

                }

            }
            catch (Exception e)
            {
                Common.Log.Log.WriteToLog("Error-MediaImageUpload：", e.Message);
                return Json(new { message = e.Message });
            }
            return Json(new { msg = "图片上传成功" });
        }
        #region 加密/解密

        /// <summary>
        /// Sha1加密
        /// </summary>
        public string EncryptToSHA1(string str)
        {
            // Returns the SHA-1 of the UTF-8 bytes as 40 uppercase hex characters: BitConverter
            // gives pairs joined by dashes, such as "A9-3F", and the dashes are removed.
            SHA1 sha1 = new SHA1CryptoServiceProvider();
            byte[] bytes_in = UTF8Encoding.UTF8.GetBytes(str);
            byte[] bytes_out = sha1.ComputeHash(bytes_in);
            sha1.Clear();
            (sha1 as IDisposable).Dispose();
            string result = BitConverter.ToString(bytes_out);
            result = result.Replace("-", String.Empty);
            return result;
        }

        /// <summary>
        /// Md5加密
        /// </summary>
        public string EncryptToMD5(string str)
        {
            // Unlike EncryptToSHA1, this returns Base64, 24 characters for the 16-byte digest, so
            // its output differs in form from the hex digest compared in CheckUser.
            System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bytes_md5_in = System.Text.UTF8Encoding.UTF8.GetBytes(str);
            byte[] bytes_md5_out = md5.ComputeHash(bytes_md5_in, 0, bytes_md5_in.Length);
            md5.Clear();
            (md5 as IDisposable).Dispose();
            return Convert.ToBase64String(bytes_md5_out);
        }

        //---------------------Aes加密解密--------------------
        private static byte[] GetAesKey(string key)
        {
            // Fits any non-empty key to 32 characters: "abc" becomes "abc" followed by 29 '0'
            // characters, and longer keys are cut. The result is 32 bytes only when every
            // character is single-byte in UTF-8. Other characters give a longer array, which the
            // AES provider rejects as a key size.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "Aes密钥不能为空");
            }
            if (key.Length < 32)
            {
                key = key.PadRight(32, '0');
            }
            if (key.Length > 32)
            {
                key = key.Substring(0, 32);
            }
            return UTF8Encoding.UTF8.GetBytes(key);
        }

        /// <summary>
        /// AES 加密
        /// </summary>
        public static string EncryptAes(string source, string key)
        {
            // ECB takes no IV, so only the key, mode and padding must match DecryptAes. PKCS7 pads
            // to whole 16-byte blocks, so 5 bytes of text become 16 bytes before Base64.
            using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = GetAesKey(key);
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform cryptoTransform = aesProvider.CreateEncryptor())
                {
                    byte[] bytes_in = UTF8Encoding.UTF8.GetBytes(source);
                    byte[] bytes_out = cryptoTransform.TransformFinalBlock(bytes_in, 0, bytes_in.Length);
                    aesProvider.Clear();
                    aesProvider.Dispose();
                    return Convert.ToBase64String(bytes_out, 0, bytes_out.Length);
                }
            }
        }

        /// <summary>
        /// AES 解密
        /// </summary>
        public static string DecryptAes(string source, string key)
        {
            // Reverses EncryptAes: source must be valid Base64, and a key that fits to different
            // bytes usually throws a CryptographicException when the padding is removed.
            using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = GetAesKey(key);
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform cryptoTransform = aesProvider.CreateDecryptor())
                {
                    byte[] bytes_in = Convert.FromBase64String(source);
                    byte[] bytes_out = cryptoTransform.TransformFinalBlock(bytes_in, 0, bytes_in.Length);
                    aesProvider.Clear();
                    return UTF8Encoding.UTF8.GetString(bytes_out);
                }
            }
        }

        //---------------------Des加密解密--------------------
        private static byte[] GetDesKey(string key)
        {
            // Works like GetAesKey but fits the key to 8 characters, the DES key length;
            // truncating before padding gives the same result as the reverse order.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "Des密钥不能为空");
            }
            if (key.Length > 8)
            {
                key = key.Substring(0, 8);
            }
            if (key.Length < 8)
            {
                key = key.PadRight(8, '0');
            }
            return UTF8Encoding.UTF8.GetBytes(key);
        }

        /// <summary>
        /// DES 加密
        /// </summary>
        public static string EncryptDes(string source, string key, byte[] iv)
        {
            // Uses the provider's default CBC mode and PKCS7 padding with the 8-byte iv the caller
            // passes. FlushFinalBlock writes the last padded block before the stream is read;
            // without it the final bytes would be missing.
            using (DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider())
            {
                byte[] keyArry = GetDesKey(key);
                byte[] ivArry = iv;
                byte[] bytes = UTF8Encoding.UTF8.GetBytes(source);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, desProvider.CreateEncryptor(keyArry, ivArry), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(bytes, 0, bytes.Length);
                        cryptoStream.FlushFinalBlock();
                        return Convert.ToBase64String(memoryStream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// DES 解密
        /// </summary>
        public static string DecryptDes(string source, string key, byte[] iv)
        {
            // Mirror of EncryptDes: it decrypts Base64 source, and the fitted key and the iv must
            // both match the encrypting call.
            using (DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider())
            {
                byte[] keyArry = GetDesKey(key);
                byte[] ivArry = iv;
                byte[] bytes = Convert.FromBase64String(source);
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, desProvider.CreateDecryptor(keyArry, ivArry), CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(bytes, 0, bytes.Length);
                        cryptoStream.FlushFinalBlock();
                        return UTF8Encoding.UTF8.GetString(memoryStream.ToArray());
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// 获取Waver流媒体类型资源文件
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public IHttpActionResult AudioResourceToString() 
        {
            try
            {
                // mediaId, entity and entityType come from the form; entity and entityType are
                // parsed as GUIDs only after the download and the conversion call.
                HttpRequest request = HttpContext.Current.Request;
                //请求微信企业号素材资源接口
                var mediaId = request["mediaId"].ToString();
                //附件相关信息
                var entity = request["entity"].ToString();
                var entityType = request["entityType"].ToString();
                HttpWebRequest web_request = HttpWebRequest.Create(string.Format(
                    _qyapiHost + "/cgi-bin/media/get?access_token={0}&media_id={1}",
                    AccessToken, mediaId)) as HttpWebRequest;
                HttpWebResponse httpResponse = web_request.GetResponse() as HttpWebResponse;
                using (Stream response = httpResponse.GetResponseStream())
                {
                    // A JSON reply is the API's error, and it is passed back with status 400 and a
                    // UTF-8 JSON content type.
                    if (httpResponse.ContentType.Contains("application/json"))
                    {
                        using (StreamReader reader = new StreamReader(response))
                        {
                            var content = new StringContent(reader.ReadToEnd(), System.Text.Encoding.UTF8, "application/json");
                            return Content(HttpStatusCode.BadRequest, content);
                        }
                    }
                    else
                    {
                        //调用外链接口转换m4a流媒体音频文件
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            // The audio is buffered so it can be posted to the conversion service
                            // and then stored; the rewind lets CopyTo send the whole clip.
                            response.CopyTo(memoryStream);
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            // Posts the raw audio to M4aStreamToString on the conversion host and
                            // parses its reply as a JSON object, which becomes data in the result;
                            // a reply that is not an object throws in JObject.Parse.
                            HttpWebRequest web_m4aRequest = WebRequest.Create(_m4aHost + "/Default/M4aStreamToString") as HttpWebRequest;
                            web_m4aRequest.Method = "POST";
                            using (Stream streamReponse = web_m4aRequest.GetRequestStream())
                            {
                                memoryStream.CopyTo(streamReponse);
                            }

                            JObject jobEx;
                            using (var httpM4aResponse = web_m4aRequest.GetResponse() as HttpWebResponse)
                            {
                                using (StreamReader reader = new StreamReader(httpM4aResponse.GetResponseStream()))
                                {
                                    jobEx = JObject.Parse(reader.ReadToEnd());
                                }
                            }
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            Guid fileName = Guid.NewGuid();
                            //保存到附件
                            ITAppendixFileBll _IAppendix =_ITAppendixFileBll;
                            // Only a database record is saved: FileContent holds the audio and
                            // FilePath names a .m4a file in the media folder of the upload root,
                            // but nothing is written to that path here.
                            _IAppendix.SaveOrUpdate(new TAppendixFile()
                            {
                                TAppendixFileOID = Guid.NewGuid(),
                                AppendixFileName = fileName.ToString(),
                                FileType = ".m4a",
                                Entity = Guid.Parse(entity),
                                EntityType = Guid.Parse(entityType),
                                FileContent = memoryStream.ToArray(),
                                FilePath = "~/" + _basePath + "/media/" + fileName + ".m4a",
                                IsValid = true,
                                IsTemp = 0,
                                UploadUser = CurrentUserId,
                                UploadDate = DateTime.Now,
                                TAppendixFile_ActiveFlag = true,
                                TAppendixFile_Flag = true
                            });
                            // Success and failure both report error = false, so callers must read
                            // errorState: "1" means success and "-1" means failure, with the
                            // reason in errorMessage.
                            return Json(new
                            {
                                error = false,
                                errorState = "1",
                                errorMessage = "操作成功：",
                                data = jobEx
                            });
                        }
                    }
                }

            }
            catch (Exception err)
            {
                return Json(new
                {
                    error=false,
                    errorState="-1",
                    errorMessage="操作失败："+ err.Message
                });
            }

        }
    }

    /// <summary>
    /// Request body for MediaImageUpload: the media ids to fetch, the GUID strings of the owning
    /// entity and its type, and a folder path relative to the upload root.
    /// </summary>
    public class ImgModel
    {
        public string[] mediaId { get; set; }
        
        public string Entity { get; set; }

        public string EntityType { get; set; }

        public string uploadFilePath { get; set; }
    }
    /// <summary>
    /// Request body for UserImageUpload: one media id and the GUID string of the user, which must
    /// equal the current user's id.
    /// </summary>
    public class UserImgModel
    {
        public string MediaId { get; set; }

        public string UserId { get; set; }
    }
}
