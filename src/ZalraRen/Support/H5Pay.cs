// WeChat Pay SDK piece missing here (billing): the H5 / JSAPI payment of an order (PaymentRecords), placed through
// WxPayApi, i.e. at the stand-in server that answers unpaid.
using System;
using System.Web;
using ZalraRen.Data;

namespace ZalraRen.Support
{
    public class H5Pay
    {
        public string openid { get; set; }

        public string mweb_url { get; set; }

        WxPayData unifiedOrderResult;

        /// <summary>Places the order for the record (its prepay id and times are set on it) and returns WeChat Pay's answer.</summary>
        public WxPayData GetUnifiedOrderResult(ref PaymentRecords paymentRecords, string ip, string redirectUrl)
        {
            DateTime start = DateTime.Now, expire = start.AddMinutes(10);
            WxPayData data = new WxPayData();
            data.SetValue("body", paymentRecords.Body);
            data.SetValue("attach", paymentRecords.Attach);
            data.SetValue("out_trade_no", paymentRecords.OutTradeNo);
            data.SetValue("total_fee", (int)(paymentRecords.Money.Value * 100));
            data.SetValue("time_start", start.ToString("yyyyMMddHHmmss"));
            data.SetValue("time_expire", expire.ToString("yyyyMMddHHmmss"));
            data.SetValue("trade_type", paymentRecords.TradeType);
            data.SetValue("product_id", paymentRecords.ProductID.ToString("N"));
            data.SetValue("spbill_create_ip", ip);
            if (!string.IsNullOrEmpty(openid)) data.SetValue("openid", openid);
            WxPayData result = WxPayApi.UnifiedOrder(data);
            if (!result.IsSet("prepay_id") || result.GetValue("prepay_id").ToString() == "")
                throw new WxPayException("UnifiedOrder response error: " + (result.GetValue("err_code_des") ?? result.GetValue("return_msg")));
            paymentRecords.PrepayId = result.GetValue("prepay_id").ToString();
            paymentRecords.SpbillCreateIp = ip;
            paymentRecords.TimeStart = start;
            paymentRecords.TimeExpire = expire;
            mweb_url = result.GetValue("mweb_url") + "&redirect_url=" + HttpUtility.UrlEncode(redirectUrl);
            unifiedOrderResult = result;
            return result;
        }

        /// <summary>The parameters of WeixinJSBridge getBrandWCPayRequest for the order placed, signed, as JSON.</summary>
        public string GetJsApiParameters()
        {
            WxPayData jsApiParam = new WxPayData();
            jsApiParam.SetValue("appId", unifiedOrderResult.GetValue("appid") ?? WxPayConfig.APPID);
            jsApiParam.SetValue("timeStamp", WxPayApi.GenerateTimeStamp());
            jsApiParam.SetValue("nonceStr", WxPayApi.GenerateNonceStr());
            jsApiParam.SetValue("package", "prepay_id=" + unifiedOrderResult.GetValue("prepay_id"));
            jsApiParam.SetValue("signType", "MD5");
            jsApiParam.SetValue("paySign", jsApiParam.MakeSign());
            return jsApiParam.ToJson();
        }
    }
}
