using ZalraRen.Data;
using System;

namespace ZalraRen._Extension
{
    /// <summary>
    /// 系统API手机端公用控制器基类
    /// </summary>
    public class WebApiPublicController : System.Web.Http.ApiController
    {
        /// <summary>
        /// 当前用户ID
        /// </summary>
        public Guid CurrentUserId;

        /// <summary>
        /// 当前登录用户
        /// </summary>
        public TUser CurrentUser;
    }

}
