using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrganizeBll : IBaseBll<TOrganize>
    {
        IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode, string organizeLevel, string parentId);
    }

    public class TOrganizeBll : BaseBll<TOrganize>, ITOrganizeBll
    {
        /// <summary>
        /// The organizations of the type, code and level (each when given), below the organization parentId
        /// when one is given.
        /// </summary>
        public IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode, string organizeLevel, string parentId)
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(organizeType)) f.And("x.OrganizeType = :type", "type", organizeType);
            if (!string.IsNullOrEmpty(organizeCode)) f.And("x.OrganizeCode = :code", "code", organizeCode);
            if (!string.IsNullOrEmpty(organizeLevel)) f.And("x.OrganizeLevel = :level", "level", organizeLevel);
            if (!string.IsNullOrEmpty(parentId)) f.And("x.ParentId = :parent", "parent", Guid.Parse(parentId));
            var jq = new JqGridParam { sidx = "OrderNo" };
            return Find(ref jq, false, f);
        }
    }
}
