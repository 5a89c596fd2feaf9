using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalraRen.Support
{

    public class SqlBuilderUtil
    {
        public static string urlBuilderForPaging(string className, Dictionary<string, Object> param)
        {
            StringBuilder url = new StringBuilder();
            // The constant 1=1 lets every filter be appended with a leading "&". Each key and value is
            // written as its URL-encoded ToString text.
            url.Append("?1=1");

            if (param.Count != 0)
            {

                foreach (KeyValuePair<string, Object> map in param)
                {
                    // The CreateTime1 key is sent under the name CreateTime.
                    if (map.Key.Equals("CreateTime1"))
                    {
                        url.Append("&CreateTime=" + Uri.EscapeDataString(Convert.ToString(map.Value)));
                    }
                    else
                    {
                        url.Append("&" + Uri.EscapeDataString(map.Key) + "=" + Uri.EscapeDataString(Convert.ToString(map.Value)));
                    }

                }
            }

            return url.ToString();
        }


    }
}
