/*
 * Registers the OAModule MVC area with one route: OAModule/Doc/Edit/3 reaches controller Doc,
 * action Edit, id 3. Action defaults to Index, and id may be left out.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.OAModule
{
    public class OAModuleAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "OAModule";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "OAModule_default",
                "OAModule/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
