/*
 * Two actions, Index and OADocContentNew, each return their default view with no model.
 */
using System.Web.Mvc;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public class NewContentEditController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult OADocContentNew()
        {
            return View();
        }
    }
}
