/*
 * Registers the SysModule area's routes: a Web API route under the SysModuleApi prefix and an MVC
 * route under SysModule whose action defaults to Index.
 */
using System;
using System.Web;
using System.Web.Http;
using System.Web.Mvc;

namespace ZalraRen.Areas.SysModule
{
    public class SysModuleAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "SysModule";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // The API route goes straight into the shared route table with no default action, so
            // its URLs must name both controller and action.
            context.Routes.MapHttpRoute(
                name: "SysModuleApi",
                routeTemplate: "SysModuleApi/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            context.MapRoute(
                "SysModule_default",
                "SysModule/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
