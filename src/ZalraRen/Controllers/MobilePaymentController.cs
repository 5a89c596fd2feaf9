/*
 * Handles WeChat payment for a mobile client. It receives the asynchronous payment notification,
 * confirms the order with the payment API through QueryOrder, and marks the matching
 * PaymentRecords row finished before PayUpd updates the dues record. It also serves JS-SDK
 * signatures from an access token and jsapi ticket that are cached in static fields shared by
 * every request and refetched after expiry. JsToken fetches through AccessToken. Other endpoints
 * run the OAuth redirect that yields an openid, create a unified order, and build the JSAPI pay
 * signature. Hash, AES and DES helpers and LogSave, which writes to the log table, support the
 * rest.
 */
#region Using Directive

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
using System.Web.Http.Description;
using Common.Log;
using Common.Utility;
using Mobile.Models.JS_SDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Support;
using ZalraRen.Utility;

#endregion

namespace ZalraRen.Controllers
{
    /// <summary>
    /// 移动端微信支付控制器
    /// </summary>
    public class MobilePaymentController : MobileSupportController
    {
        /// <summary>
        /// Static, so one ticket serves all controller instances; JsToken refetches it once
        /// as_js_expire has passed.
        /// </summary>
        private static string jsapi_ticket;
        /// <summary>
        /// Expiry of the cached access_token. MinValue forces a fetch on the first read, because
        /// DateTime.Now is always later.
        /// </summary>
        private static DateTime as_expire = DateTime.MinValue;
        /// <summary>
        /// Expiry of jsapi_ticket, with the same MinValue start as as_expire so the first JsToken
        /// read fetches a ticket.
        /// </summary>
        private static DateTime as_js_expire = DateTime.MinValue;
        /// <summary>
        /// Stays empty until the first successful fetch. If a refresh fails, AccessToken keeps
        /// returning this last value.
        /// </summary>
        private static string access_token = "";

        /// <summary>
        /// 统一下单返回的JSAPI参数
        /// </summary>
        public static string wxJsApiParam { get; set; }

        /// <summary>
        /// Log persistence used by LogSave. Nothing in this class assigns it, so every path that
        /// logs through LogSave needs it set first.
        /// </summary>
        public ITLogDetailsBll _ITLogDetailsBll { get; set; }

        /// <summary>
        /// ProcessNotify calls PayUpd on this only after the payment record has been saved.
        /// </summary>
        public IPaymentPartyMembershipDuesBll _IPaymentPartyMembershipDuesBll { get; set; }

        /// <summary>
        /// Looked up by out_trade_no in ProcessNotify and by Guid id in WxJsApiParam.
        /// </summary>
        public IPaymentRecordsBll _IPaymentRecordsBll { get; set; }

        #region 微信支付
         

        /// <summary>
        /// 微信支付回调
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public HttpResponseMessage ProcessNotify()
        {
            // The notification arrives as a raw XML body, so it is read from the current
            // HttpContext rather than bound to a parameter.
            HttpRequest request = HttpContext.Current.Request;

            //读取参数
            String xml;
            // The whole body is read as UTF-8 before parsing; the reader closes the stream
            // afterwards.
            using (StreamReader sr = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                xml = sr.ReadToEnd();
            }

            WxPayData data = new WxPayData();
            try
            {
                //转换数据格式并验证签名
                data.FromXml(xml);
            }
            catch (WxPayException ex)
            {
                //若签名错误，则立即返回结果给微信支付后台
                HttpResponseMessage ress = new HttpResponseMessage();
                // Replies carry the result in XML. The HttpResponseMessage keeps its default 200
                // status, so return_code is what signals FAIL.
                WxPayData res = new WxPayData();
                res.SetValue("return_code", "FAIL");
                res.SetValue("return_msg", ex.Message);
                Log.WriteToLog(this.GetType().ToString()+"支付回调签名失败", "Sign check error : " + res.ToXml());
                ress.Content = new StringContent(res.ToXml(), Encoding.UTF8, "text/xml");
                return ress;
            }
            // The raw XML is logged only once parsing and the signature check have passed.
            Log.WriteToLog(this.GetType().ToString() + "支付回调签名成功", xml);

            //判断签名及结果
            HttpResponseMessage response = new HttpResponseMessage();
            // transaction_id is the key that QueryOrder sends to the payment API, so without it
            // the order cannot be confirmed.
            if (!data.IsSet("transaction_id"))
            {
                //若transaction_id不存在，则立即返回结果给微信支付后台
                WxPayData res = new WxPayData();
                res.SetValue("return_code", "FAIL");
                res.SetValue("return_msg", "支付结果中微信订单号不存在");
                Log.WriteToLog(this.GetType().ToString(), "The Pay result is error : " + res.ToXml());
                response.Content = new StringContent(res.ToXml(), Encoding.UTF8, "text/xml");
                return response;
            }
            // Read only after IsSet has confirmed the key exists.
            string transaction_id = data.GetValue("transaction_id").ToString();

            //查询订单，判断订单真实性
            if (!QueryOrder(transaction_id))
            {
                //若订单查询失败，则立即返回结果给微信支付后台
                WxPayData res = new WxPayData();
                res.SetValue("return_code", "FAIL");
                res.SetValue("return_msg", "订单查询失败");
                Log.WriteToLog(this.GetType().ToString(), "Order query failure : " + res.ToXml());
                // On a failed query no record is touched, and this FAIL reply is returned by the
                // final return below.
                response.Content = new StringContent(res.ToXml(), Encoding.UTF8, "text/xml");
            }
            //查询订单成功
            else
            {
                //支付成功
                {
                    //更新订单成功
                    try
                    {
                        // Matches records whose out_trade_no equals the notification's value. Only
                        // the first match is used.
                        List<Data.PaymentRecords> paymentRecordsList = _IPaymentRecordsBll.FindListByPropertyHql(new string[] { PaymentRecords.PropertyNameOutTradeNo }, new string[] { data.GetValue("out_trade_no").ToString() }, new string[] { "=" }, "").ToList();

                        // With no match, nothing is updated, yet the code still falls through to
                        // the SUCCESS reply.
                        if (paymentRecordsList !=null && paymentRecordsList.Count >0)
                        {
                            PaymentRecords paymentRecords = paymentRecordsList[0];
                            paymentRecords.TransactionID = transaction_id;
                            // ResultCode receives the notification's return_code, and that same
                            // value is passed on to PayUpd below.
                            paymentRecords.ResultCode = data.GetValue("return_code").ToString();
                            paymentRecords.Openid = data.GetValue("openid").ToString();
                            // Only the exact string "Y" sets IsSubscribe to true; any other value
                            // gives false.
                            paymentRecords.IsSubscribe = data.GetValue("is_subscribe").ToString() == "Y";
                            paymentRecords.BankType = data.GetValue("bank_type").ToString();
                            // Cleared so a record that held an error description no longer shows
                            // one once it is paid.
                            paymentRecords.ErrCodeDes = null;
                            // Uses the server's local clock, not a time taken from the
                            // notification.
                            paymentRecords.TimeEndPay = DateTime.Now;
                            paymentRecords.IsFinish = true;
                            // The save happens before PayUpd. If PayUpd throws, the catch replies
                            // FAIL although this save call has already run.
                            _IPaymentRecordsBll.SaveOrUpdate(paymentRecords);

                            //支付成功后回调处理，更新党费记录成已交费
                            LogSave("回调函数:" + paymentRecords.ToBusiness + "|" + paymentRecords.ResultCode + "|" + paymentRecords.Payer + "|" + paymentRecords.OutTradeNoSN);
                            // Four fields of the saved record identify the dues to mark as paid.
                            _IPaymentPartyMembershipDuesBll.PayUpd(paymentRecords.ToBusiness, paymentRecords.ResultCode, paymentRecords.Payer, paymentRecords.OutTradeNoSN);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the lookup, the save or PayUpd ends up here. It is
                        // logged to the database and answered with FAIL.
                        LogSave("回调函数:" + ex.ToString());
                        WxPayData failRes = new WxPayData();
                        failRes.SetValue("return_code", "FAIL");
                        failRes.SetValue("return_msg", "订单处理失败");
                        response.Content = new StringContent(failRes.ToXml(), Encoding.UTF8, "text/xml");
                        return response;
                    }

                    //订单处理完成后，给微信支付后台返回成功
                    WxPayData res = new WxPayData();
                    // Reached only when the update block threw nothing, including the case where
                    // no record matched.
                    res.SetValue("return_code", "SUCCESS");
                    res.SetValue("return_msg", "OK");
                    Log.WriteToLog(this.GetType().ToString(), "order query success : " + res.ToXml());
                    response.Content = new StringContent(res.ToXml(), Encoding.UTF8, "text/xml");
                }
            }
            // Returns either the SUCCESS reply or the query-failure reply built above.
            return response;
        }

        /// <summary>
        /// 查询订单详情
        /// </summary>
        /// <param name="transaction_id"></param>
        /// <returns></returns>
        bool QueryOrder(string transaction_id)
        {


            // The order state comes from the payment API's own query by transaction_id, not only
            // from the notification body.
            WxPayData req = new WxPayData();
            req.SetValue("transaction_id", transaction_id);
            WxPayData res = WxPayApi.OrderQuery(req, 6);
            // Both return_code and result_code must equal SUCCESS; any other value of either gives
            // false.
            if (res.GetValue("return_code").ToString() == "SUCCESS" &&
                res.GetValue("result_code").ToString() == "SUCCESS")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion



        //微服务回调
        private string _redirect = ConfigurationManager.AppSettings["FWRedirect"]; //View跳转域名
        /// <summary>
        /// Per-instance settings read from appSettings each time a controller is constructed.
        /// </summary>
        string _fwappid = (ConfigurationManager.AppSettings["FWAppId"]);
        string _fwappsecret = (ConfigurationManager.AppSettings["FWAppSecret"]);
        string _fwNotifyUrl = (ConfigurationManager.AppSettings["FWNotifyUrl"]);
        string _fwRedirectUrl = (ConfigurationManager.AppSettings["FWRedirectUrl"]);
        /// <summary>
        /// Static, so these hosts are read once when the type initializes. Callers append paths
        /// that start with "/".
        /// </summary>
        static string _qyapiHost = ConfigurationManager.AppSettings["QyApiHost"], _wxOpenHost = ConfigurationManager.AppSettings["WxOpenHost"], _wxApiHost = ConfigurationManager.AppSettings["WxApiHost"];

        #region wxjsappi 支付

        /// <summary>
        /// 支付密钥
        /// </summary>
        string _appSecret = ConfigurationManager.AppSettings["PayAppSecret"];

        /// <summary>
        /// 支付账户简称
        /// </summary>
        string _payAccountAbbr = ConfigurationManager.AppSettings["PayAccountAbbr"];
        #region access_token
        /// <summary>
        /// GetOpenid sends this as the user id in its request body. This class never changes it
        /// from the empty initial value.
        /// </summary>
        protected string _userId = "";
        /// <summary>
        /// 获取AccessToken
        /// </summary>
        /// <returns></returns>
        protected string AccessToken
        {
            // Refetches only after expiry; otherwise it returns the cached static token with no
            // network call.
            get
            {
                try
                {
                    if (DateTime.Now > as_expire)
                    {
                        using (HttpClient httpClient = new HttpClient())
                        {
                            // .Result blocks the request thread until the token endpoint answers.
                            var response = httpClient.GetStringAsync(string.Format(_wxApiHost + "/cgi-bin/token?grant_type=client_credential&appid={0}&secret={1}", _fwappid, _fwappsecret));
                            JObject o = JObject.Parse(response.Result);
                            // Five seconds are taken off the lifetime so the token is renewed
                            // before it really expires. For example, expires_in 7200 caches it for
                            // 7195 seconds.
                            as_expire = DateTime.Now.AddSeconds(o["expires_in"].Value<int>() - 5);
                            access_token = o["access_token"].Value<string>();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged, not thrown. as_expire is unchanged, so the next read
                    // retries, and this read returns the old token, which is empty before any
                    // success.
                    LogSave("AccessToken方法：Exception:" + ex);
                }
                return access_token;
            }
        }

        #endregion

        #region Jsticket

        /// <summary>
        /// 获取JSToken
        /// </summary>
        private string JsToken
        {
            get
            {
                // Unlike AccessToken this has no catch, so a failed fetch throws into the caller,
                // JsSign.
                if (DateTime.Now > as_js_expire)
                {
                    using (HttpClient httpClient = new HttpClient())
                    {
                        // Reading AccessToken here may itself trigger a token refresh before the
                        // ticket request is sent.
                        JObject o = JObject.Parse(httpClient.GetStringAsync(string.Format(_wxApiHost + "/cgi-bin/ticket/getticket?access_token={0}&type=jsapi", AccessToken)).Result);
                        // Same 5-second early renewal as the access token.
                        as_js_expire = DateTime.Now.AddSeconds(o["expires_in"].Value<int>() - 5);
                        jsapi_ticket = o["ticket"].Value<string>();
                    }
                }
                return jsapi_ticket;
            }
        }
        #endregion

        #region JS-JDK

        /// <summary>
        /// JSAPI签名
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public JsSDKModel JsSign(string url)
        {
            JsSDKModel jssdkjson = new JsSDKModel();
            jssdkjson.debug = true;
            jssdkjson.appId = _fwappid;
            // Ticks divided by 10,000,000 gives seconds since 0001-01-01. Subtracting 62135596800,
            // the seconds from then to 1970-01-01, leaves Unix time in seconds.
            jssdkjson.timestamp = (System.DateTime.Now.ToUniversalTime().Ticks / 10000000 - 62135596800).ToString();
            // 16-character nonce drawn from digits and lower- and upper-case letters.
            jssdkjson.nonceStr = GetRandomString(16, true, true, true, false, "");
            // The signature covers the ticket, nonce, timestamp and url. Evaluating JsToken here
            // may make up to two network calls.
            jssdkjson.signature = JsDigitalSignature(jssdkjson.nonceStr, jssdkjson.timestamp, JsToken, url);
            return jssdkjson;
        }

        /// <summary>
        /// JSAPI数据加密
        /// </summary> 
        /// <param name="nonceStr"></param>
        /// <param name="timestamp"></param>
        /// <param name="jsapi_ticket"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public string JsDigitalSignature(string nonceStr, string timestamp, string jsapi_ticket, string url)
        {
            // Fields are joined in the fixed key order jsapi_ticket, noncestr, timestamp, url. The
            // url is used exactly as given, with no encoding.
            string rawStr = "jsapi_ticket=" + jsapi_ticket + "&noncestr=" + nonceStr + "&timestamp=" + timestamp + "&url=" + url;
            // Produces a 40-character upper-case hex SHA1 of the string.
            return EncryptToSHA1(rawStr);
        }
        /// <summary>
        /// JSAPI数据加密
        /// </summary> 
        /// <param name="nonceStr"></param>
        /// <param name="timestamp"></param>
        /// <param name="group_ticket"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GroupDigitalSignature(string nonceStr, string timestamp, string group_ticket, string url)
        {
            // Same layout as JsDigitalSignature, with group_ticket as the first key.
            string rawStr = "group_ticket=" + group_ticket + "&noncestr=" + nonceStr + "&timestamp=" + timestamp + "&url=" + url;
            return EncryptToSHA1(rawStr);
        }

        /// <summary>
        /// 生成随机字符串
        /// </summary>
        /// <param name="length">长度</param>
        /// <param name="useNum">是否包含数字</param>
        /// <param name="useLow">是否包含小写字母</param>
        /// <param name="useUpp">是否包含大写字母</param>
        /// <param name="useSpe">是否包含特殊字符</param>
        /// <param name="custom">自定义字符</param>
        /// <returns></returns>
        public static string GetRandomString(int length, bool useNum, bool useLow, bool useUpp, bool useSpe, string custom)
        {
            // Random is seeded with four bytes from the cryptographic generator rather than its
            // default seed.
            byte[] seed = new byte[4];
            new RNGCryptoServiceProvider().GetBytes(seed);
            Random random = new Random(BitConverter.ToInt32(seed, 0));
            string result = null;
            // The character pool starts with custom and appends each enabled set. With length 0
            // the loop never runs and null is returned, because result starts as null.
            string chars = custom;
            if (useNum)
            {
                chars += "0123456789";
            }
            if (useLow)
            {
                chars += "abcdefghijklmnopqrstuvwxyz";
            }
            if (useUpp)
            {
                chars += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            }
            if (useSpe)
            {
                chars += "!\"#$%&'()*+,-./:;<=>?@[\\]^_`{|}~";
            }
            for (int i = 0; i < length; i++)
            {
                result += chars.Substring(random.Next(0, chars.Length - 1), 1);
            }
            return result;
        }

        /// <summary>
        /// Instance fields, unlike the static token cache; LoadWeixinUser fills them during its own
        /// request.
        /// </summary>
        protected string _code = "";
        protected string refresh_token = "";
        protected string access_token_accredit = "";

        string openid = "";
        string scope = "";

        DateTime as_expire_accredit = DateTime.MinValue;

        #endregion

        #region 授权登录

        /// <summary>
        /// 验证登录
        /// </summary>
        /// <param name="urlLeading">程序URL</param>
        /// <returns>登录路径</returns>
        [HttpGet]
        public string WeixinAddress(string urlLeading)
        {
            // Builds the OAuth authorize URL with snsapi_base scope and a redirect to
            // LoadWeixinUser under urlLeading. The whole URL is returned Base64-encoded from
            // UTF-8, so the client must decode it.
            return Convert.ToBase64String(
                Encoding.UTF8.GetBytes(
               string.Format(
                _wxOpenHost + "/connect/oauth2/authorize?appid={0}&redirect_uri={1}&response_type=code&scope=snsapi_base#wechat_redirect",
                _fwappid, HttpUtility.JavaScriptStringEncode(urlLeading + "/nmdsapi/Controllers/MobilePayment/LoadWeixinUser"))
                ));
        }


        /// <summary>
        /// 获取用户身份信息和access_token
        /// </summary>
        /// <param name="code">微信返回code</param>
        [HttpGet]
        public HttpResponseMessage LoadWeixinUser(string code)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                // Exchanges the one-time code for an access token, refresh token and openid.
                var response = httpClient.GetStringAsync(string.Format(_wxApiHost + "/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code", _fwappid, _fwappsecret, code));
                JObject o = JObject.Parse(response.Result);
                _code = code;
                refresh_token = o["refresh_token"].Value<string>();
                access_token_accredit = o["access_token"].Value<string>();
                openid = o["openid"].Value<string>();
                // Applies the same 5-second margin as the cached tokens.
                as_expire_accredit = DateTime.Now.AddSeconds(o["expires_in"].Value<int>() - 5);
                scope = o["scope"].Value<string>();
            }

            // Sends the browser on to the product page with a 301 status.
            var response2 = Request.CreateResponse(HttpStatusCode.MovedPermanently);
            Log.WriteToLog("MobilePay控制器,LoadWeixinUser","openid:"+openid);
            // _redirect is joined directly to "MobileViews/...", so the configured value must end
            // with a slash.
            response2.Headers.Location = new Uri(_redirect + "MobileViews/Pay/_ProductPage.html?openid=" + openid);
            return response2;
        }

        #endregion

        /// <summary>
        /// 获取授权用户
        /// </summary>
        public HttpResponseMessage GetUserInfo()
        {
            // Created first so the catch path still returns this 301, but without a Location
            // header.
            var response2 = Request.CreateResponse(HttpStatusCode.MovedPermanently);
            try
            {
                UserPayData user = new UserPayData();
                using (HttpClient httpClient = new HttpClient())
                {
                    // The request is built from the AccessToken property and the openid instance
                    // field.
                    var response = httpClient.GetStringAsync(string.Format(_wxApiHost + "/sns/userinfo?access_token={0}&openid={1}&lang=zh_CN", AccessToken, openid));
                    JObject o = JObject.Parse(response.Result);
                    user.openid = o["openid"].Value<string>();         //             用户的唯一标识
                    user.nickname = o["nickname"].Value<string>();     //           用户昵称
                    user.sex = o["sex"].Value<string>();               //            用户的性别，值为1时是男性，值为2时是女性，值为0时是未知
                    user.province = o["province"].Value<string>();     //           用户个人资料填写的省份
                    user.city = o["city"].Value<string>();             //           普通用户个人资料填写的城市
                    user.country = o["country"].Value<string>();          //        国家，如中国为CN
                    user.headimgurl = o["headimgurl"].Value<string>();      //      用户头像，最后一个数值代表正方形头像大小（有0、46、64、96、132数值可选，0代表640*640正方形头像），用户没有头像时该项为空
                    user.privilege = o["privilege"].Value<string>();        //     用户特权信息，json 数组，如微信沃卡用户为（chinaunicom）
                    user.unionid = o["unionid"].Value<string>();          //       只有在用户将公众号绑定到微信开放平台帐号后，才会出现该字段。
                }

                string userString = null;
                // The user object is serialized to JSON, then Base64-encoded from its UTF-8 bytes.
                userString = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(user)));
                response2.Headers.Location = new Uri(userString);

                return response2;
            }
            catch (Exception ex)
            {
                // Errors are logged and the bare 301 below is returned.
                LogSave("移动版GetUserInfo：Exception:" + ex);
            }
            return response2;
        }

        #endregion



        /// <summary>
        /// 获取当前用户Openid
        /// </summary>
        /// <param name="code"></param>
        [HttpPost]
        [System.Web.Mvc.ValidateInput(false)]
        public HttpResponseMessage GetOpenid(string code)
        {
            // Posts to the convert_to_openid endpoint on _qyapiHost, authenticated with the cached
            // AccessToken.
            HttpWebRequest request = System.Net.WebRequest.Create(_qyapiHost + "/cgi-bin/user/convert_to_openid" + "?access_token=" + AccessToken) as HttpWebRequest;
            request.ContentType = "application/json";
            request.Method = "POST";          // 方式

            using (Stream s = request.GetRequestStream())
            {
                using (StreamWriter sw = new StreamWriter(s))
                {
                    // The body is JSON built from UserIdBody wrapping _userId.
                    sw.Write(JObject.FromObject(new UserIdBody<string>(_userId)));
                }
            }

            // GetResponse throws WebException on an error status. Otherwise the remote JSON is
            // passed back unchanged.
            using (HttpWebResponse webResponse = request.GetResponse() as HttpWebResponse)
            {
                using (Stream stream = webResponse.GetResponseStream())
                {
                    using (StreamReader sRead = new StreamReader(stream))
                    {
                        HttpResponseMessage response = new HttpResponseMessage();
                        response.Content = new StringContent(sRead.ReadToEnd(), Encoding.UTF8, "application/json");
                        return response;
                    }
                }
            }
        }

        /// <summary>
        /// 统一下单帮助类
        /// </summary>
        /// <param name="prId">PaymentRecords表id</param>
        /// <returns></returns>
        [HttpGet]
        public IHttpActionResult WxJsApiParam(string prId)
        {
            string attach = GetUnixTime()+CurrentUser.TUserOID.ToString()+ CurrentUser.UserName;
            try
            {
                
                // The H5Pay is created with openid and mweb_url set to empty strings.
                H5Pay pay = new H5Pay();
                pay.openid = "";
                pay.mweb_url = "";
                
                // new Guid throws FormatException for a malformed prId; the catch turns that into
                // the false result.
                PaymentRecords paymentRecords = _IPaymentRecordsBll.Get(new Guid(prId));
                // The record is passed by ref, and the same object is saved below, so any change
                // the call makes to it is persisted.
                var jjapiParam = pay.GetUnifiedOrderResult(ref paymentRecords, HttpContext.Current.Request.UserHostAddress, _fwRedirectUrl);
                // Stored in a static property, so it holds the most recent order's parameters for
                // all users.
                wxJsApiParam = pay.GetJsApiParameters();
                LogSave("微信统一下单：wxJsApiParam("+paymentRecords.OutTradeNo+"-"+CurrentUser.TUserOID.ToString()+CurrentUser.UserName+":"+wxJsApiParam);
                _IPaymentRecordsBll.SaveOrUpdate(paymentRecords);
                // The tuple is success flag, code "1", and the unified-order result as JSON.
                return Json(new Tuple<bool, string, string>(true, "1", jjapiParam.ToJson()));
            }
            catch (Exception ex)
            {
                LogSave("异常:微信统一下单(WxJsApiParam)：" + ex);
                // Failure gives false, code "-1", and a message with the exception text appended.
                return Json(new Tuple<bool, string, string>(false, "-1", "下单失败，请返回重试" + ex));
            }
        }
        /// <summary>
        /// 移动端JS-SDK支付
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public string JsPaySignature(string prepay)
        {
            WxPayData wxPayData = new WxPayData();
            wxPayData.SetValue("appId", _fwappid);
            // Unix seconds computed the same way as in JsSign.
            wxPayData.SetValue("timeStamp", (System.DateTime.Now.ToUniversalTime().Ticks / 10000000 - 62135596800).ToString());
            wxPayData.SetValue("nonceStr", GetRandomString(16, true, true, true, false, ""));
            // The prepay id is sent in the "prepay_id=..." form of the package field.
            wxPayData.SetValue("package", "prepay_id=" + prepay);
            wxPayData.SetValue("signType", "MD5");
            // MakeSign runs before paySign is set, so it cannot include paySign itself.
            wxPayData.SetValue("paySign", wxPayData.MakeSign());
            return wxPayData.ToJson();
        }


        #region 字符串加密

        /// <summary>
        /// SHA1加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string EncryptToSHA1(string str)
        {
            // Returns upper-case hex with no separators; for example, BitConverter's "2F-A0"
            // becomes "2FA0".
            SHA1CryptoServiceProvider SHA1 = new SHA1CryptoServiceProvider();
            byte[] by1 = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] by2 = SHA1.ComputeHash(by1);
            SHA1.Clear();
            SHA1.Dispose();
            return BitConverter.ToString(by2).Replace("-", string.Empty);
        }

        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string EncryptToMD5(string str)
        {
            // Unlike EncryptToSHA1, this returns Base64, not hex: 16 hash bytes give a
            // 24-character string.
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            byte[] buff = Encoding.UTF8.GetBytes(str);
            byte[] arrByte = MD5.ComputeHash(buff, 0, buff.Length);
            MD5.Clear();
            MD5.Dispose();
            return Convert.ToBase64String(arrByte);
        }

        #region AES加密

        /// <summary>
        /// Key text for callers of the AES helpers; GetAesKey fits it to 32 characters before use.
        /// </summary>
        public static string AesKey = "AES_KEY_PLACEHOLDER";
        /// <summary>
        /// 获取Aes密钥
        /// </summary>
        /// <param name="key">待处理的密钥</param>
        /// <returns></returns>
        private static byte[] GetAesKey(string key)
        {
            // A null or empty key throws rather than being padded.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "Aes密钥不能为空");
            }
            // Short keys are right-padded with '0' and long ones cut to 32, so "abc" becomes "abc"
            // followed by 29 zeros. Only ASCII keys yield exactly 32 bytes, which is AES-256.
            if (key.Length < 32)
            {
                key = key.PadRight(32, '0');
            }
            if (key.Length > 32)
            {
                key = key.Substring(0, 32);
            }
            return Encoding.UTF8.GetBytes(key);
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="source">待加密的字符串</param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static string EncryptAes(string source, string key)
        {
            using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = GetAesKey(key);
                // ECB mode uses no IV, so equal input and key always give the same output.
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform cTransform = aesProvider.CreateEncryptor())
                {
                    byte[] keyBytes = Encoding.UTF8.GetBytes(source);
                    byte[] results = cTransform.TransformFinalBlock(keyBytes, 0, keyBytes.Length);
                    aesProvider.Clear();
                    aesProvider.Dispose();
                    // The ciphertext is returned as Base64.
                    return Convert.ToBase64String(results, 0, results.Length);
                }
            }
        }

        /// <summary>
        /// AES解密
        /// </summary>
        /// <param name="source">待解密的字符串</param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static string DecryptAes(string source, string key)
        {
            using (AesCryptoServiceProvider aesProvider = new AesCryptoServiceProvider())
            {
                aesProvider.Key = GetAesKey(key);
                aesProvider.Mode = CipherMode.ECB;
                aesProvider.Padding = PaddingMode.PKCS7;
                using (ICryptoTransform cTransform = aesProvider.CreateDecryptor())
                {
                    // Invalid Base64 throws FormatException. A wrong key or bad padding throws
                    // CryptographicException from TransformFinalBlock.
                    byte[] keyBytes = Convert.FromBase64String(source);
                    byte[] results = cTransform.TransformFinalBlock(keyBytes, 0, keyBytes.Length);
                    aesProvider.Clear();
                    return Encoding.UTF8.GetString(results);
                }
            }
        }
        public static long GetUnixTime()
        {
            // The 1970-01-01 epoch is converted to local time so both sides of the subtraction are
            // local. The cast to long drops fractional seconds.
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return (long)(DateTime.Now - dtStart).TotalSeconds;
        }

        #endregion


        #region DES加密

        /// <summary>
        /// DES 密钥
        /// </summary>
        public const string DesKey = "DES_KEY_PLACEHOLDER";
        /// <summary>
        /// Eight bytes, the DES block size, which CreateEncryptor and CreateDecryptor need as the
        /// IV.
        /// </summary>
        public static byte[] DesIv = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
        /// <summary>
        /// 获取Des密钥
        /// </summary>
        /// <param name="key">待处理的密钥</param>
        /// <returns></returns>
        private static byte[] GetDesKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key", "Des密钥不能为空");
            }
            // Truncation runs before padding, so every non-empty key ends up exactly 8 characters.
            if (key.Length > 8)
            {
                key = key.Substring(0, 8);
            }
            if (key.Length < 8)
            {
                key = key.PadRight(8, '0');
            }
            return Encoding.UTF8.GetBytes(key);
        }

        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="source">待加密的字符串</param>
        /// <param name="key">密钥</param>
        /// <param name="iv">密钥向量</param>
        /// <returns></returns>
        public static string EncryptDes(string source, string key, byte[] iv)
        {
            // DESCryptoServiceProvider defaults to CBC mode with PKCS7 padding, so the IV matters
            // here, unlike the AES helpers.
            using (DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider())
            {
                byte[] desKey = GetDesKey(key);
                byte[] desIV = iv;
                byte[] sourceBytes = Encoding.UTF8.GetBytes(source);
                using (MemoryStream stream = new MemoryStream())
                {
                    using (CryptoStream cStream = new CryptoStream(stream,
                        desProvider.CreateEncryptor(desKey, desIV), CryptoStreamMode.Write))
                    {
                        cStream.Write(sourceBytes, 0, sourceBytes.Length);
                        // FlushFinalBlock writes the padded last block before the stream is read.
                        cStream.FlushFinalBlock();
                        return Convert.ToBase64String(stream.ToArray());
                    }
                }
            }
        }

        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="source">待解密的字符串</param>
        /// <param name="key">密钥</param>
        /// <param name="iv">密钥向量</param>
        /// <returns></returns>
        public static string DecryptDes(string source, string key, byte[] iv)
        {
            using (DESCryptoServiceProvider desProvider = new DESCryptoServiceProvider())
            {
                byte[] desKey = GetDesKey(key);
                byte[] desIV = iv;
                // Input must be the Base64 that EncryptDes produced with the same key and IV.
                byte[] sourceBytes = Convert.FromBase64String(source);
                using (MemoryStream stream = new MemoryStream())
                {
                    using (CryptoStream cStream = new CryptoStream(stream,
                        desProvider.CreateDecryptor(desKey, desIV), CryptoStreamMode.Write))
                    {
                        cStream.Write(sourceBytes, 0, sourceBytes.Length);
                        cStream.FlushFinalBlock();
                        return Encoding.UTF8.GetString(stream.ToArray());
                    }
                }
            }
        }

        #endregion

        #endregion

        #region 日志记录

        /// <summary>
        /// 日志记录
        /// </summary>
        /// <param name="log"></param>
        public void LogSave(string log)
        {
            TLogDetails tLogDetails = new TLogDetails();
            // Each entry gets a new Guid and the server's local time, so the same message logged
            // twice gives two rows.
            tLogDetails.LogId = Guid.NewGuid();
            tLogDetails.Message = log;
            tLogDetails.LogDate = DateTime.Now;
            // An exception from this save propagates to the caller, including from LogSave calls
            // inside catch blocks.
            _ITLogDetailsBll.SaveOrUpdate(tLogDetails);
        }
        #endregion 

        [HttpGet]
        public string GetLocalAdds()
        {
            // The address as seen by this server.
            string ip = HttpContext.Current.Request.UserHostAddress;
            Log.WriteToLog("当前用户IP获取", CurrentUser.UserName+ip);
            return ip;
        }
    }
}
