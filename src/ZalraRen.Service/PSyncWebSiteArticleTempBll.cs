/*
 * Pages through the articles waiting for the portal that match the keywords, optionally narrowed
 * by company and by whether they have been passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPSyncWebSiteArticleTempBll : IBaseBll<PSyncWebSiteArticleTemp>
    {
        IList<PSyncWebSiteArticleTemp> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords, string companyID, string isPassed);
    }

    public class PSyncWebSiteArticleTempBll : BaseBll<PSyncWebSiteArticleTemp>, IPSyncWebSiteArticleTempBll
    {
        /// <summary>The articles of the company waiting for the portal, with the keywords, pushed (IsPassed) or not when given.</summary>
        public IList<PSyncWebSiteArticleTemp> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords, string companyID, string isPassed)
        {
            var f = KeyWords(keywords);
            // companyID must parse as a Guid when given, and an empty value lists every company.
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            if (!string.IsNullOrEmpty(isPassed))
            {
                // Only a case-insensitive "true" selects passed rows; any other non-empty value,
                // such as "false" or "1", selects rows whose IsPassed is false or null.
                if (isPassed.Equals("true", StringComparison.OrdinalIgnoreCase)) f.And("x.IsPassed = true", null, null);
                else f.And("(x.IsPassed is null or x.IsPassed = false)", null, null);
            }
            return Find(ref jqgridparam, true, f);
        }
    }
}
