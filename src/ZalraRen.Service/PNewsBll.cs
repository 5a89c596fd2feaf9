/*
 * Queries PNews rows in four ways: the signed-in user's unstarted news, a branch's news in a time
 * span, a grid list by type and visibility, and the items marked top. Each method builds a Filter
 * and adds a condition only when its argument is non-empty, then runs it through the base Find.
 * The grid methods take JqGridParam by ref, and the others build their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPNewsBll : IBaseBll<PNews>
    {
        IList<PNews> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords, string newsType);
        IList<PNews> FindNewByTypeForBranch(string newsType, string orgID, string startTime, string endTime);
        IList<PNews> GetListByType(ref JqGridParam jqgridparam, string keywords, string newsType, string isPublic);
        IList<PNews> GetTopNews();
    }

    public class PNewsBll : BaseBll<PNews>, IPNewsBll
    {
        /// <summary>The signed-in user's unstarted news with the keywords, of the type when given.</summary>
        public IList<PNews> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords, string newsType)
        {
            // The creator comes from PublicController.LoginUserId, so the results follow whoever
            // is signed in, and a StartFlowFlag that is null or false both count as not started.
            var f = KeyWords(keywords)
                .And("x.Sys_Creater = :me", "me", PublicController.LoginUserId)
                .And("(x.StartFlowFlag is null or x.StartFlowFlag = false)", null, null);
            if (!string.IsNullOrEmpty(newsType)) f.And("x.NewsType = :type", "type", newsType);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The news of the branch orgID, of the type and with NewsTime in startTime..endTime when given.</summary>
        public IList<PNews> FindNewByTypeForBranch(string newsType, string orgID, string startTime, string endTime)
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(newsType)) f.And("x.NewsType = :type", "type", newsType);
            if (!string.IsNullOrEmpty(orgID)) f.And("x.OrgID = :org", "org", Guid.Parse(orgID));
            // startTime keeps its time of day, but endTime is cut to its date plus one day and
            // compared with <, so all news from the whole end day is included.
            if (!string.IsNullOrEmpty(startTime)) f.And("x.NewsTime >= :st", "st", DateTime.Parse(startTime));
            if (!string.IsNullOrEmpty(endTime)) f.And("x.NewsTime < :et", "et", DateTime.Parse(endTime).Date.AddDays(1));
            var jq = new JqGridParam();
            return Find(ref jq, false, f);
        }

        /// <summary>The news with the keywords, of the type and public or not when given, newest first.</summary>
        public IList<PNews> GetListByType(ref JqGridParam jqgridparam, string keywords, string newsType, string isPublic)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(newsType)) f.And("x.NewsType = :type", "type", newsType);
            // "1" or "true" in any case means public, and any other non-empty value selects news
            // that is not public.
            if (!string.IsNullOrEmpty(isPublic)) f.And("x.IsPublic = :pub", "pub", isPublic == "1" || isPublic.Equals("true", StringComparison.OrdinalIgnoreCase));
            // The default order is set only when the caller gave none, and because the param is
            // passed by ref the caller keeps it.
            if (string.IsNullOrEmpty(jqgridparam.sidx)) jqgridparam.sidx = "NewsTime desc";
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The news set on top, newest first.</summary>
        public IList<PNews> GetTopNews()
        {
            var jq = new JqGridParam { sidx = "NewsTime desc" };
            return Find(ref jq, false, new Filter().And("x.IsTop = true", null, null));
        }
    }
}
