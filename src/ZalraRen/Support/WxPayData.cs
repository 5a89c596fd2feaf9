// WeChat Pay SDK piece missing here: the request/answer data of the WeChat Pay API, as XML with an MD5 signature
// over its sorted fields and WxPayConfig.KEY (the protocol's own encoding; no billing happens in this class).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace ZalraRen.Support
{
    public class WxPayData
    {
        private SortedDictionary<string, object> m_values = new SortedDictionary<string, object>(StringComparer.Ordinal);

        public void SetValue(string key, object value)
        {
            m_values[key] = value;
        }

        public object GetValue(string key)
        {
            object o;
            m_values.TryGetValue(key, out o);
            return o;
        }

        public bool IsSet(string key)
        {
            object o;
            m_values.TryGetValue(key, out o);
            return o != null;
        }

        public SortedDictionary<string, object> GetValues()
        {
            return m_values;
        }

        /// <summary>The fields as WeChat Pay's XML: numbers plain, text in CDATA.</summary>
        public string ToXml()
        {
            if (m_values.Count == 0) throw new WxPayException("WxPayData数据为空!");
            var xml = new StringBuilder("<xml>");
            foreach (var pair in m_values)
            {
                if (pair.Value == null) throw new WxPayException("WxPayData内部含有值为null的字段!");
                if (pair.Value is int) xml.Append("<" + pair.Key + ">" + pair.Value + "</" + pair.Key + ">");
                else if (pair.Value is string) xml.Append("<" + pair.Key + "><![CDATA[" + pair.Value + "]]></" + pair.Key + ">");
                else throw new WxPayException("WxPayData字段数据类型错误!");
            }
            return xml.Append("</xml>").ToString();
        }

        /// <summary>Reads WeChat Pay's XML; an answer that says SUCCESS must carry a right signature.</summary>
        public SortedDictionary<string, object> FromXml(string xml)
        {
            if (string.IsNullOrEmpty(xml)) throw new WxPayException("将空的xml串转换为WxPayData不合法!");
            Read(xml);
            if (!"SUCCESS".Equals(GetValue("return_code"))) return m_values;
            CheckSign();
            return m_values;
        }

        internal void Read(string xml)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(xml);
            foreach (XmlNode node in doc.FirstChild.ChildNodes)
                if (node is XmlElement) m_values[node.Name] = node.InnerText;
        }

        /// <summary>key=value pairs joined by &amp;, without the signature and the empty fields.</summary>
        public string ToUrl()
        {
            return string.Join("&", m_values.Where(p => p.Key != "sign" && p.Value != null && p.Value.ToString() != "").Select(p => p.Key + "=" + p.Value));
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(m_values);
        }

        /// <summary>MD5 of the pairs and the merchant key, upper-case hex.</summary>
        public string MakeSign()
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(ToUrl() + "&key=" + WxPayConfig.KEY)).Select(b => b.ToString("X2")));
        }

        public bool CheckSign()
        {
            if (!IsSet("sign")) throw new WxPayException("WxPayData签名存在但不合法!");
            if (GetValue("sign").ToString() != MakeSign()) throw new WxPayException("WxPayData签名验证错误!");
            return true;
        }
    }
}
