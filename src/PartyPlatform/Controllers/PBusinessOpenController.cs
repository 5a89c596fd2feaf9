using System;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 开展内容控制器
    /// </summary>
    public class PBusinessOpenController : Controller
    {
        #region 视图方法
        /// <summary>
        /// 开展区域视图
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            // View() with no name finds the view by the action's name in this area's PBusinessOpen
            // folder, so renaming an action or this controller means renaming the view file too.
            return View();
        }

        /// <summary>
        /// 开展目录视图
        /// </summary>
        /// <returns></returns>
        public ActionResult BusinessOpenDir()
        {
            return View();
        }

        /// <summary>
        /// 会议开展视图
        /// </summary>
        /// <returns></returns>
        public ActionResult MeetingOpen()
        {
            return View();
        }

        /// <summary>
        /// 党员手机开展视图
        /// </summary>
        /// <returns></returns>
        public ActionResult OrgMobileOpen()
        {
            return View();
        }

        /// <summary>
        /// 单位开展目录视图
        /// </summary>
        /// <returns></returns>
        public ActionResult BusinessOpenDirForBranch()
        {
            // No model is passed, so Model is null in this view.
            return View();
        }

        #endregion
    }
}
