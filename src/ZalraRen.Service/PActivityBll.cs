/*
 * Queries activities in three ways that share the Of helper for the type and public-flag
 * conditions: a paged keyword list, a list for one organization, and a list for a company within a
 * start-date window. The last two pass a fresh JqGridParam with no sort set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPActivityBll : IBaseBll<PActivity>
    {
        IList<PActivity> GetListByType(ref JqGridParam jqgridparam, string keywords, string activityType, string isPublic);
        IList<PActivity> FindActivityByType(string activityType, string isPublic, string orgID);
        IList<PActivity> FindActivityByTypeForBranch(string activityType, string isPublic, string startTime, string endTime, string companyID);
    }

    public class PActivityBll : BaseBll<PActivity>, IPActivityBll
    {
        /// <summary>
        /// Applies the same type and public-flag rules as the other lookups on top of the keyword
        /// filter, with paging taken from the caller.
        /// </summary>
        public IList<PActivity> GetListByType(ref JqGridParam jqgridparam, string keywords, string activityType, string isPublic)
        {
            return Find(ref jqgridparam, true, Of(KeyWords(keywords), activityType, isPublic));
        }

        /// <summary>The activities of the type, public or not, of the party organization, each when given.</summary>
        public IList<PActivity> FindActivityByType(string activityType, string isPublic, string orgID)
        {
            var f = Of(new Filter(), activityType, isPublic);
            if (!string.IsNullOrEmpty(orgID)) f.And("x.OrgID = :org", "org", Guid.Parse(orgID));
            var jq = new JqGridParam();
            return Find(ref jq, false, f);
        }

        /// <summary>Those planned to start from the day startTime to the end of the day endTime, of the company when given.</summary>
        public IList<PActivity> FindActivityByTypeForBranch(string activityType, string isPublic, string startTime, string endTime, string companyID)
        {
            var f = Of(new Filter(), activityType, isPublic);
            // startTime is cut to midnight, so any time of day it carries is ignored and the whole
            // start day is included.
            if (!string.IsNullOrEmpty(startTime)) f.And("x.PlanStartTime >= :st", "st", DateTime.Parse(startTime).Date);
            // This bound is exclusive and falls at midnight after the end day. An endTime of 14:30
            // still admits activities starting at 23:59 that day, but not those starting at 00:00
            // the next day.
            if (!string.IsNullOrEmpty(endTime)) f.And("x.PlanStartTime < :et", "et", DateTime.Parse(endTime).Date.AddDays(1));
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            var jq = new JqGridParam();
            return Find(ref jq, false, f);
        }

        Filter Of(Filter f, string activityType, string isPublic)
        {
            if (!string.IsNullOrEmpty(activityType)) f.And("x.ActivityType = :type", "type", activityType);
            // Only "1", or "true" in any letter case, gives true; every other non-empty text, such
            // as "0" or "yes", filters for activities that are not public.
            if (!string.IsNullOrEmpty(isPublic)) f.And("x.IsPublic = :pub", "pub", isPublic == "1" || isPublic.Equals("true", StringComparison.OrdinalIgnoreCase));
            return f;
        }
    }
}
