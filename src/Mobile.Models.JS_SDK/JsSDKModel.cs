namespace Mobile.Models.JS_SDK
{
    /// <summary>The configuration a mobile page hands to the WeChat JS-SDK (wx.config): app id, time stamp, nonce, signature.</summary>
    public class JsSDKModel
    {
        public bool debug { get; set; }
        public string appId { get; set; }
        public string timestamp { get; set; }
        public string nonceStr { get; set; }
        public string signature { get; set; }
        public string groupId { get; set; }
    }
}
