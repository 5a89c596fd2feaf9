/*
 * Base API controller for mobile endpoints that keeps the logged-in user's id, DES-encrypted, in a
 * cookie or in session state, chosen by the LoginProvider app setting. AddCurrent stores the id,
 * CurrentUserId and CurrentLoginUser read it back, EmptyCurrent clears it and IsOverdue only
 * checks that a value is present. Organisation and role arrays are split straight from
 * comma-separated cookies. A reflection helper lists the property values that differ between two
 * objects of one type.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Web;

namespace ZalraRen._Extension
{
    /// <summary>
    /// 系统API手机端公用控制器基类
    /// </summary>
    public class MobilePublicController : System.Web.Http.ApiController
    {
        /// <summary>
        /// 日志记事本输出Helper实例。
        /// </summary>
        public LogHelper logger
        {
            // A new logger is requested on every access, named after the runtime type, so
            // subclasses log under their own name.
            get { return LogFactory.GetLogger(this.GetType().ToString()); }
        }


        /// <summary>
        /// 当前登录用户Cookie的Key值
        /// </summary>
        private string LoginUserKey = "LoginUserKey";

        private string IsMobileSys = "IsMobileSys";



        /// <summary>
        /// 当前用户ID服务接口
        /// </summary>
        public ITUserBll _ITUserBll { get; set; }


        /// <summary>
        /// 获取当前用户ID
        /// </summary>
        public Guid CurrentUserId
        {
            get
            {
                try
                {

                    // An IsMobileSys cookie of "false" yields Guid.Empty without reading login
                    // data; a non-boolean value makes bool.Parse throw, which ends in the catch
                    // below.
                    if (CookieHelper.GetCookie(IsMobileSys) != null && CookieHelper.GetCookie(IsMobileSys) != string.Empty && !bool.Parse(CookieHelper.GetCookie(IsMobileSys)))
                    {
                        return Guid.Empty;
                    }
                    string tmpValue = "";
                    if (LoginProvider == "Cookie")
                    {
                        tmpValue = CookieHelper.GetCookie(LoginUserKey);
                    }
                    else
                    {
                        tmpValue = SessionHelper.Get(LoginUserKey).ToString();
                    }
                    // Stored empty value means no login; it throws rather than returning
                    // Guid.Empty.
                    if (tmpValue == "")
                    {
                        throw new Exception("登录信息超时，请重新登录。");
                    }
                    else
                    {
                        return Guid.Parse(DESEncrypt.Decrypt(tmpValue));
                    }
                }
                catch
                {
                    // Every failure, whether a missing value, a decryption error or a Guid.Parse
                    // format error, surfaces as this same message, so callers cannot tell them
                    // apart.
                    throw new Exception("登录信息超时，请重新登录。");
                }
            }
        }


        public string[] CurrentUserOrg
        {
            // Example: cookie "a,b" gives ["a","b"]; an empty cookie gives one empty-string
            // element.
            get { return CookieHelper.GetCookie("UserOrganize").Split(','); }
        }

        public string[] CurrentUserOrgOid
        {
            get { return CookieHelper.GetCookie("UserOrganizeOid").Split(','); }
        }

        public string[] CurrentUserRole
        {
            get { return CookieHelper.GetCookie("UserRole").Split(','); }
        }

        public string[] CurrentUserRoleOid
        {
            get { return CookieHelper.GetCookie("UserRoleOid").Split(','); }
        }


        /// <summary>
        /// 获取当前登录账户对象
        /// </summary>
        public TUser CurrentLoginUser
        {
            get
            {
                // CurrentUserId is evaluated twice here, repeating the read and decryption; null
                // is returned only when the mobile flag is false, otherwise a missing login
                // throws.
                if (CurrentUserId != Guid.Empty)
                {
                    return _ITUserBll.LoadFromId(CurrentUserId);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 返回两个同一类型对象的不同之处，仅限属性
        /// </summary>
        /// <param name="objTye">对象类型</param>
        /// <param name="oldObj">原始对象</param>
        /// <param name="newObj">修改后对象</param>
        /// <returns></returns>
        public string GetChangeForObj(Type objTye, object oldObj, object newObj)
        {
            System.Reflection.PropertyInfo[] ps = objTye.GetProperties();
            //记录更改的
            string infoStr = "";
            // Example: old Name "A", new Name "B", other properties equal, gives "A=>B#*#".
            // Property names are not recorded, only values; both objects must have objTye's
            // properties or GetValue throws.
            foreach (var item in ps)
            {
                object oldVla = item.GetValue(oldObj, null);
                object newVla = item.GetValue(newObj, null);
                if (!Object.Equals(oldVla, newVla))
                {
                    infoStr = infoStr + oldVla + "=>" + newVla;
                    infoStr = infoStr + "#*#";
                }
            }

            return infoStr;
        }



        /// <summary>
        /// 设置当前登录用户,1天过期
        /// </summary>
        /// <param name="userId">用户ID</param>
        public virtual void AddCurrent(string userId)
        {
            try
            {
                if (LoginProvider == "Cookie")
                {
                    // Encrypted here so CurrentUserId can decrypt it; 24 * 60 = 1440 is passed as
                    // the lifetime.
                    CookieHelper.WriteCookie(LoginUserKey, DESEncrypt.Encrypt(userId), 24 * 60);
                }
                else
                {
                    SessionHelper.Add(LoginUserKey, DESEncrypt.Encrypt(userId));
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with only the message drops the original exception type and stack
                // trace.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 清空当前登录用户
        /// </summary>
        public virtual void EmptyCurrent()
        {
            if (LoginProvider == "Cookie")
            {
                HttpCookie cook = new HttpCookie(LoginUserKey.Trim());
                // A cookie dated in the past tells the browser to delete it.
                cook.Expires = DateTime.Now.AddYears(-5);
                HttpContext.Current.Response.Cookies.Add(cook);
            }
            else
            {
                SessionHelper.Remove(LoginUserKey.Trim());
            }
        }



        /// <summary>
        /// 当前用户是否过期
        /// </summary>        
        public virtual bool IsOverdue()
        {
            object cookUserKey = ""; ;
            if (LoginProvider == "Cookie")
            {
                cookUserKey = CookieHelper.GetCookie(LoginUserKey);
            }
            else
            {
                cookUserKey = SessionHelper.Get(LoginUserKey);
            }
            // Only presence is tested; a value that would fail decryption still counts as not
            // overdue.
            if (cookUserKey != null && cookUserKey.ToString() != "")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read once per controller instance; any value other than "Cookie", including a missing
        /// setting, selects session storage.
        /// </summary>
        string LoginProvider = ConfigHelper.AppSettings("LoginProvider");
    }
}
