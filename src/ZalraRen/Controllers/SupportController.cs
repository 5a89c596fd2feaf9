/*
 * Renders error pages: ErrorInit shows the _404 view with a given error model, while ErrorInit404
 * shows the 404 view without one.
 */
using System.Web;
using System.Web.Mvc;
using ZalraRen.Models;
 

namespace ZalraRen.Controllers
{
    public class SupportController : BaseController
    {
        public ActionResult ErrorInit(ErrorViewModels viewModel)
        {
            return View("_404", viewModel);
        }


        public ActionResult ErrorInit404()
        {
            return View("404");
        }

    }
}
