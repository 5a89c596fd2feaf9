using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen
{
    /// <summary>
    /// Base of the signed-in pages: the current user (its id DES-encrypted in the cookie or session
    /// LoginUserKey, as LoginProvider says), its organizations, and the list and form pages that the
    /// controllers without pages of their own share.
    /// </summary>
    public class PublicController : Controller
    {
        private static string LoginUserKey = "LoginUserKey";

        static string LoginProvider { get { return ConfigHelper.AppSettings("LoginProvider"); } }

        public ITUserBll _ITUserBll { get; set; }

        public Guid CurrentUserId
        {
            get { return LoginUserId; }
        }

        /// <summary>The signed-in user of the current request, Guid.Empty when there is none.</summary>
        public static Guid LoginUserId
        {
            get
            {
                string tmpValue = LoginProvider == "Cookie" ? CookieHelper.GetCookie(LoginUserKey) : (SessionHelper.Get(LoginUserKey) ?? "").ToString();
                if (tmpValue == "")
                {
                    return Guid.Empty;
                }
                try
                {
                    return Guid.Parse(DESEncrypt.Decrypt(tmpValue));
                }
                catch
                {
                    return Guid.Empty;
                }
            }
        }

        public TUser CurrentLoginUser
        {
            get { return CurrentUserId != Guid.Empty ? _ITUserBll.LoadFromId(CurrentUserId) : null; }
        }

        public TUser CurrentUser
        {
            get { return CurrentLoginUser; }
        }

        public string[] CurrentUserOrg
        {
            get { return CookieHelper.GetCookie("UserOrganize").Split(','); }
        }

        public string[] CurrentUserOrgOid
        {
            get { return CookieHelper.GetCookie("UserOrganizeOid").Split(','); }
        }

        /// <summary>Sets the signed-in user for a day.</summary>
        public void AddCurrent(string userId)
        {
            if (LoginProvider == "Cookie")
            {
                CookieHelper.WriteCookie(LoginUserKey, DESEncrypt.Encrypt(userId), 24 * 60);
            }
            else
            {
                SessionHelper.Add(LoginUserKey, DESEncrypt.Encrypt(userId));
            }
        }

        public void EmptyCurrent()
        {
            if (LoginProvider == "Cookie")
            {
                HttpCookie cook = new HttpCookie(LoginUserKey) { Expires = DateTime.Now.AddYears(-5), Path = "/" };
                HttpContext.Response.Cookies.Set(cook);
            }
            else
            {
                SessionHelper.Remove(LoginUserKey);
            }
        }

        /// <summary>Whether the request carries the Windows (domain) identity of this account name, as a domain login needs.</summary>
        protected bool IsDomainUser(string userName)
        {
            return User.Identity is System.Security.Principal.WindowsIdentity && string.Equals(User.Identity.Name.Split('\\').Last(), userName.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The signed-in user (LoginUserKey) is the request's user, so that [Authorize] lets it pass.</summary>
        protected override void OnAuthentication(System.Web.Mvc.Filters.AuthenticationContext filterContext)
        {
            if ((filterContext.HttpContext.User == null || !filterContext.HttpContext.User.Identity.IsAuthenticated) && LoginUserId != Guid.Empty)
                filterContext.Principal = new System.Security.Principal.GenericPrincipal(new System.Security.Principal.GenericIdentity(LoginUserId.ToString(), "Forms"), new string[0]);
            base.OnAuthentication(filterContext);
        }

        /// <summary>
        /// The list page (a grid on ListJsonForGrid) and the form page (EntityJson in, SubmitForm out)
        /// of a controller that has no Index or Form action of its own.
        /// </summary>
        protected override void HandleUnknownAction(string actionName)
        {
            if (actionName == "Index" || actionName == "Form")
            {
                View(actionName).ExecuteResult(ControllerContext);
                return;
            }
            base.HandleUnknownAction(actionName);
        }
    }
}
