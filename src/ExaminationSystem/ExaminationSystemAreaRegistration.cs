/*
 * Registers the ExaminationSystem MVC area with a single route, where the action defaults to Index
 * and id is optional, so requests under ExaminationSystem/ reach controllers such as
 * KExamPaperAndQuesController.
 */
using System.Web.Mvc;

namespace ZalraRen.Areas.ExaminationSystem
{
    public class ExaminationSystemAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "ExaminationSystem";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "ExaminationSystem_default",
                "ExaminationSystem/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
