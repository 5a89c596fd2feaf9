using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrganizeBll : IBaseBll<TOrganize>
    {
        IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode, string organizeLevel = "", string companyID = "");
    }

    public class TOrganizeBll : BaseBll<TOrganize>, ITOrganizeBll
    {
        /// <summary>
        /// The organizations of the type (1 company, 2 party organization), code (3 party branch) and level,
        /// within the company, each when given; in their order.
        /// </summary>
        public IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode, string organizeLevel = "", string companyID = "")
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(organizeType)) f.And("x.OrganizeType = :type", "type", organizeType);
            if (!string.IsNullOrEmpty(organizeCode)) f.And("x.OrganizeCode = :code", "code", organizeCode);
            if (!string.IsNullOrEmpty(organizeLevel)) f.And("x.OrganizeLevel = :level", "level", organizeLevel);
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            var jq = new JqGridParam { sidx = "OrderNo asc" };
            return Find(ref jq, false, f);
        }
    }
}
