// WeChat Pay SDK piece missing here (billing): the calls of the WeChat Pay API that the code makes. They go to the
// Web.config setting WxPayHost, which points at the stand-in server (stubs/StandInServer): it keeps the orders and
// answers that an order is unpaid; only a test's own call to it sets an order paid.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace ZalraRen.Support
{
    public class WxPayApi
    {
        static string Host { get { return ConfigurationManager.AppSettings["WxPayHost"]; } }

        /// <summary>Places an order (out_trade_no, body, total_fee, trade_type); the answer carries prepay_id and mweb_url.</summary>
        public static WxPayData UnifiedOrder(WxPayData inputObj, int timeOut = 6)
        {
            if (!inputObj.IsSet("out_trade_no") || !inputObj.IsSet("body") || !inputObj.IsSet("total_fee") || !inputObj.IsSet("trade_type"))
                throw new WxPayException("统一支付接口中，缺少必填参数out_trade_no、body、total_fee、trade_type！");
            if (!inputObj.IsSet("notify_url")) inputObj.SetValue("notify_url", ConfigurationManager.AppSettings["FWNotifyUrl"]);
            if (!inputObj.IsSet("spbill_create_ip")) inputObj.SetValue("spbill_create_ip", WxPayConfig.IP);
            return Call("pay/unifiedorder", inputObj, timeOut);
        }

        /// <summary>Asks about an order by transaction_id or out_trade_no.</summary>
        public static WxPayData OrderQuery(WxPayData inputObj, int timeOut = 6)
        {
            if (!inputObj.IsSet("out_trade_no") && !inputObj.IsSet("transaction_id"))
                throw new WxPayException("订单查询接口中，out_trade_no、transaction_id至少填一个！");
            return Call("pay/orderquery", inputObj, timeOut);
        }

        static WxPayData Call(string path, WxPayData inputObj, int timeOut)
        {
            inputObj.SetValue("appid", WxPayConfig.APPID);
            inputObj.SetValue("mch_id", WxPayConfig.MCHID);
            inputObj.SetValue("nonce_str", GenerateNonceStr());
            inputObj.SetValue("sign", inputObj.MakeSign());
            var request = (HttpWebRequest)WebRequest.Create(Host + path);
            request.Method = "POST";
            request.ContentType = "text/xml";
            request.Timeout = timeOut * 1000;
            byte[] body = Encoding.UTF8.GetBytes(inputObj.ToXml());
            using (var s = request.GetRequestStream()) s.Write(body, 0, body.Length);
            var result = new WxPayData();
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                result.Read(reader.ReadToEnd());
            return result;
        }

        /// <summary>An order number: merchant id, time and a random part.</summary>
        public static string GenerateOutTradeNo()
        {
            return string.Format("{0}{1}{2}", WxPayConfig.MCHID, DateTime.Now.ToString("yyyyMMddHHmmss"), new Random().Next(999));
        }

        public static string GenerateTimeStamp()
        {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        public static string GenerateNonceStr()
        {
            return Guid.NewGuid().ToString("N");
        }
    }
}
