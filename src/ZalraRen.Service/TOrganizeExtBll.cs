using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrganizeExtBll : IBaseBll<TOrganizeExt>
    {
    }

    public class TOrganizeExtBll : BaseBll<TOrganizeExt>, ITOrganizeExtBll
    {
        /// <summary>The extended data of the organization whose id is given, else the rows with the keywords.</summary>
        public override IList<TOrganizeExt> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords)
        {
            Guid org;
            if (Guid.TryParse(keywords ?? "", out org)) return Find(ref jqgridparam, true, new Filter().And("x.TOrganize_Fk = :org", "org", org));
            return base.FindListByForeignKeys(ref jqgridparam, keywords);
        }
    }
}
