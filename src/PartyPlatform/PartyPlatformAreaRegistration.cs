/*
 * Registers the PartyPlatform MVC area with one route, PartyPlatform/{controller}/{action}/{id},
 * where action defaults to Index and id is optional. There is no controller default, so
 * PartyPlatform/Intranet/MeetingStatistics reaches IntranetController.MeetingStatistics.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform
{
    public class PartyPlatformAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "PartyPlatform";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "PartyPlatform_default",
                "PartyPlatform/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
