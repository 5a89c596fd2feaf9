#region 模块描述

/* ======================================================================
 * WelraroCloudPlus   
 *
 * 功能描述：移动版Api基类控制器
 *
 *    描述：创建移动端控制器并配置路由，路由格式：基本路由=>mapp/{controller}/{action}
 * 
 *          配置请求头：{0：api基本路由;1:版本路由；2：控制器路由；3：控制器路由执行的方法；4：客户端请求的参数}
*          例如:http://localhost:1040/mapp/v1.0.0/welcome/index
 * ======================================================================
*/

#endregion

using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using ZalraRen.Service;
using Newtonsoft.Json;
using ZalraRen.Utility;
using Dic = System.Collections.Generic.IDictionary<string, object>;
using ZalraRen.Data;

namespace ZalraRen.Controllers
{
    /// <summary>
    /// 移动控制器基类
    /// </summary>
    public class MobileSupportController:ApiController
    {

        #region CurrentUser 变量和常量
        //从cookie中获取当前登录用户
        protected string LoginUserKey = "LoginUserKey";
        string IsMobileSys = "IsMobileSys";
        /// <summary>
        /// The value is read once per controller instance, and only the value "Cookie" loads a
        /// user; any other value leaves the user null, so both getters throw.
        /// </summary>
        string LoginProvider = ConfigHelper.AppSettings("LoginProvider");
        /// <summary>
        /// 服务端签发的登录票据(AddCurrentMobile)中的用户ID
        /// </summary>
        string TicketUserId
        {
            // Reads the forms-authentication cookie, decrypts its ticket, and DES-decrypts the
            // ticket's Name to get the user ID string; a missing cookie throws here.
            get { return DESEncrypt.Decrypt(System.Web.Security.FormsAuthentication.Decrypt(HttpContext.Current.Request.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName].Value).Name); }
        }

        /// <summary>
        /// 获取当前登录用户
        /// </summary>
        public TUser CurrentUser
        {
            get
            {
                try
                {
                    TUser user = null;
                    string json = "";

                    if (LoginProvider == "Cookie")
                    {
                        // The literal cookie name matches the LoginUserKey field; if the cookie is
                        // absent, reading Value throws, and the catch below turns that into the
                        // timeout message.
                        json = HttpContext.Current.Request.Cookies["LoginUserKey"].Value;
                        // The cookie holds URL-encoded JSON, so it is decoded before being
                        // deserialized into a TUser.
                        user = JsonHelper.DeserializeJsonToObject<TUser>(HttpUtility.UrlDecode(json));
                        //用户须与服务端签发的登录票据一致
                        if (user != null && user.TUserOID.ToString() != TicketUserId) user = null;
                    }
                    else
                    {
                    }

                    // Null here covers a non-Cookie provider, a null deserialization result, or a
                    // user ID that differs from the ticket's.
                    if (user == null)
                    {
                        throw new Exception("登录信息超时，请重新登录。" + CookieHelper.GetCookie(LoginUserKey));
                    }
                    return user;
                }
                catch (Exception)
                {
                    // Every failure, including the one thrown just above, is replaced by an
                    // exception with the same message, so callers cannot tell the causes apart and
                    // the original exception is dropped.
                    throw new Exception("登录信息超时，请重新登录。" + CookieHelper.GetCookie(LoginUserKey));
                }
            }
        }

        /// <summary>
        /// 获取当前登录用户的ID
        /// </summary>
        public Guid CurrentUserId
        {
            get
            {
                try
                {
                    TUser user = null;
                    string json = "";
                    // Repeats the CurrentUser lookup instead of calling it, so changes to one must
                    // be made in both.
                    if (LoginProvider == "Cookie")
                    {
                        json = HttpContext.Current.Request.Cookies["LoginUserKey"].Value;
                        user = JsonHelper.DeserializeJsonToObject<TUser>(HttpUtility.UrlDecode(json));
                        //用户须与服务端签发的登录票据一致
                        if (user != null && user.TUserOID.ToString() != TicketUserId) user = null;
                    }
                    else
                    {
                    }
                    if (user == null)
                    {
                        throw new Exception("登录信息超时，请重新登录。" + CookieHelper.GetCookie(LoginUserKey));
                    }
                    // Parses the ID's string form; a value that is not a valid Guid fails with the
                    // same timeout message.
                    return Guid.Parse(user.TUserOID.ToString());
                }
                catch (Exception)
                {
                    throw new Exception("登录信息超时，请重新登录。" + CookieHelper.GetCookie(LoginUserKey));
                }
            }
        }
        #endregion
    }
}
