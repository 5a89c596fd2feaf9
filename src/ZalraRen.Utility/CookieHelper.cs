/*
 * Reads and writes URL-encoded cookies for the current request, so a value written earlier in the
 * same request is read back decoded.
 */
using System;
using System.Web;
using System.Linq;

namespace ZalraRen.Utility
{
    public static class CookieHelper
    {
        /// <summary>The cookie's value from the request (or one written in this response), "" when absent.</summary>
        public static string GetCookie(string key)
        {
            var ctx = HttpContext.Current;
            // AllKeys is checked first because indexing Response.Cookies with an unknown name adds
            // that cookie to the response.
            if (ctx.Response.Cookies.AllKeys.Contains(key)) return HttpUtility.UrlDecode(ctx.Response.Cookies[key].Value ?? "");
            var c = ctx.Request.Cookies[key];
            return c == null ? "" : HttpUtility.UrlDecode(c.Value ?? "");
        }

        public static void WriteCookie(string key, string value, int minutes)
        {
            var c = new HttpCookie(key, HttpUtility.UrlEncode(value ?? "")) { Expires = DateTime.Now.AddMinutes(minutes), Path = "/" };
            HttpContext.Current.Response.Cookies.Set(c);
        }
    }
}
