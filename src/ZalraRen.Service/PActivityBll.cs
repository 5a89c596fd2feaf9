using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPActivityBll : IBaseBll<PActivity>
    {
        IList<PActivity> FindActivityByTypeForBranch(string activityType, string orgID, string startTime, string endTime, string companyID);
    }

    public class PActivityBll : BaseBll<PActivity>, IPActivityBll
    {
        /// <summary>The activities of the type, branch and company, planned to start in startTime..endTime, each when given.</summary>
        public IList<PActivity> FindActivityByTypeForBranch(string activityType, string orgID, string startTime, string endTime, string companyID)
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(activityType)) f.And("x.ActivityType = :type", "type", activityType);
            if (!string.IsNullOrEmpty(orgID)) f.And("x.OrgID = :org", "org", orgID);
            if (!string.IsNullOrEmpty(startTime)) f.And("x.PlanStartTime >= :st", "st", DateTime.Parse(startTime));
            if (!string.IsNullOrEmpty(endTime)) f.And("x.PlanStartTime < :et", "et", DateTime.Parse(endTime).Date.AddDays(1));
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            var jq = new JqGridParam();
            return Find(ref jq, false, f);
        }
    }
}
