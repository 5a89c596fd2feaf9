/*
 * Carries a user's profile values as plain string properties with no validation or conversion, so
 * each one holds whatever was assigned, including null.
 */
using System;
using System.Web;

namespace ZalraRen.Support
{
    public class UserPayData
    {
        public String openid { get; set; }
        public String nickname { get; set; }

        public String sex { get; set; }
        public String province { get; set; }

        public String city { get; set; }
        public String country { get; set; }

        public String headimgurl { get; set; }
        public String privilege { get; set; }
        public String unionid { get; set; }



    }
}
