using System.Web.Mvc;

namespace ZalraRen.Models
{
    /// <summary>Base of the pages that need no signed-in user.</summary>
    public class BaseController : Controller
    {
    }
}
