/*
 * Registers the BookMRModule MVC area and its one route: BookMRModule/Book/List/5 reaches
 * controller Book, action List, id 5. The controller segment has no default, but action defaults
 * to Index.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.BookMRModule
{
    public class BookMRModuleAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "BookMRModule";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "BookMRModule_default",
                "BookMRModule/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
