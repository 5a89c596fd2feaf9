using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrganizeBll : IBaseBll<TOrganize>
    {
        IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeLevel);
        IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeLevel, string organizeCode);
        IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeLevel, string organizeCode, string companyID);
    }

    public class TOrganizeBll : BaseBll<TOrganize>, ITOrganizeBll
    {
        public IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeLevel)
        {
            return FindOrgsByOrganizeType(organizeType, organizeLevel, "", "");
        }

        public IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeLevel, string organizeCode)
        {
            return FindOrgsByOrganizeType(organizeType, organizeLevel, organizeCode, "");
        }

        /// <summary>
        /// The organizations of a type (1 administrative, 2 party), level (party: 1 committee, 2 general branch,
        /// 3 branch) and code (1 company), of the company when given; an empty argument does not filter.
        /// </summary>
        public IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeLevel, string organizeCode, string companyID)
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(organizeType)) f.And("x.OrganizeType = :type", "type", organizeType);
            if (!string.IsNullOrEmpty(organizeLevel)) f.And("x.OrganizeLevel = :level", "level", organizeLevel);
            if (!string.IsNullOrEmpty(organizeCode)) f.And("x.OrganizeCode = :code", "code", organizeCode);
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            var jq = new JqGridParam { sidx = "OrderNo asc" };
            return Find(ref jq, false, f);
        }
    }
}
