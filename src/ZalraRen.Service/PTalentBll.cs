/*
 * Pages through one company's talent records that match the keywords.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPTalentBll : IBaseBll<PTalent>
    {
        IList<PTalent> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string companyId);
    }

    public class PTalentBll : BaseBll<PTalent>, IPTalentBll
    {
        /// <summary>The talents of the company with the keywords.</summary>
        public IList<PTalent> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string companyId)
        {
            // companyId is required here, so Guid.Parse throws on a null or malformed value
            // instead of dropping the company filter.
            return Find(ref jqgridparam, true, KeyWords(keywords).And("x.CompanyID = :company", "company", Guid.Parse(companyId)));
        }
    }
}
