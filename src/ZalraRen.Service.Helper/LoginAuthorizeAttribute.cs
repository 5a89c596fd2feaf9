using System.Web.Mvc;
using ZalraRen;

namespace ZalraRen.Service.Helper
{
    /// <summary>Lets a signed-in user through; anyone else goes to the sign-in page.</summary>
    public class LoginAuthorizeAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (PublicController.LoginUserId == System.Guid.Empty)
            {
                filterContext.Result = new RedirectResult("/HomeSysModule/SignIn");
            }
        }
    }
}
