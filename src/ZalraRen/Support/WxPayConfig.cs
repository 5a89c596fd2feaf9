/*
 * Holds compile-time settings for WeChat Pay: the public account ID and secret, merchant number,
 * signing key, client certificate path and password, the server's outbound IP, a proxy address,
 * and integer levels for call reporting and logging. Every member is a public const, so C# copies
 * each value into the calling assembly at compile time, and changing a value here means rebuilding
 * every assembly that reads it. The reporting level accepts 0 to 2 and the log level 0 to 3, as
 * the notes above them describe.
 */
using ZalraRen.Data;

namespace ZalraRen.Support
{
    /// <summary>
    /// Has no instance state, so callers read values through the type name, for example
    /// WxPayConfig.MCHID or WxPayConfig.KEY.
    /// </summary>
    public class WxPayConfig
    {

        //=======【基本信息设置】=====================================
        /* 
         * 微信公众号信息配置
         * 
         * APPID：绑定微信分配的公众账号ID
         * 
         * MCHID：商户号（可以通过微信支付系统查看：https://pay.weixin.qq.com -微信支付-开发配置查看）
         * 
         * KEY：商户支付密钥，参考开户邮件设置（必须配置，请妥善保管）（可以通过微信支付系统查看：https://pay.weixin.qq.com -微信支付-开发配置查看）
         * 
         * APPSECRET：公众帐号secert（仅JSAPI支付的时候需要配置， 非常重要。如果是使用微信支付API，请复制正确的）
         * 
        * */
        public const string APPID = "YOUR_APPID";

        public const string MCHID = "YOUR_MCHID";

        public const string KEY = "YOUR_PAY_KEY";

        public const string APPSECRET = "YOUR_APPSECRET"; 


        //=======【证书路径设置】===================================== 
        /*
         * 证书路径,注意应该填写绝对路径（仅退款、撤销订单时需要）
         * 
         * SSLCERT_PATH：apiclient_cert.p12（Windows用.p12,Linux用.pem）
         * 
         * SSLCERT_PASSWORD：证书密码（默认为商户ID）
        */
        public const string SSLCERT_PATH = "cert/apiclient_cert.p12";
        public const string SSLCERT_PASSWORD = "YOUR_SSLCERT_PASSWORD";



        //=======【IP地址设置】===================================== 
        /*
        * 本机的external IP地址
        * 本例程通过http://city.ip138.com/ip2city.asp查询获得
        * 商户可以自行查询自己标准的外网出口地址
        */
        public const string IP = "8.8.8.8";//Linux用


        //=======【代理服务器设置】===================================
        /*
         * 默认IP和端口号分别为0.0.0.0和0，此时不开启代理（如有需要才设置）
         */
        public const string PROXY_URL = "http://203.0.113.10:8080";

        //=======【上报信息配置】===================================
        /*
        * 接口调用上报等级，默认紧错误上报（注意：上报超时间为【1s】，上报无论成败【永不抛出异常】，
        * 不会影响接口调用流程），开启上报之后，方便微信监控请求调用的质量，建议至少
        * 开启错误上报。
        * 上报等级，0.关闭上报; 1.仅错误出错上报; 2.全量上报
        */
        public const int REPORT_LEVENL = 1;
        //=======【日志级别】===================================
        /*
         * 日志等级，0.不输出日志；1.只输出错误信息; 2.输出错误和正常信息; 3.输出错误信息、正常信息和调试信息
         */
        public const int LOG_LEVENL = 0;
    }
}
