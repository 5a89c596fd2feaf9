using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ILeaveApplyBll : IBaseBll<LeaveApply>
    {
        IList<LeaveApply> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords);
    }

    public class LeaveApplyBll : BaseBll<LeaveApply>, ILeaveApplyBll
    {
        /// <summary>The leave applications with the keywords that the user made or has a work item of.</summary>
        public IList<LeaveApply> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords)
        {
            return FindRelativeTo(ref jqgridparam, "Sys_Creater", userId, entityTypeOid, keywords);
        }
    }
}
