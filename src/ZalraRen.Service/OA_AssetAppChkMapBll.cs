/*
 * Queries the link records between purchase lines and asset acceptances. One route is a keyword
 * list optionally narrowed by either side's Guid; the other is a list for one acceptance through
 * the OA_AssetCheck_FK association.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_AssetAppChkMapBll : IBaseBll<OA_AssetAppChkMap>
    {
        IList<OA_AssetAppChkMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaAssetApplyDetailFk, string oaAssetCheckFk);
        IList<OA_AssetAppChkMap> FindListByFKOA_AssetCheck_FKKeys(ref JqGridParam jqgridparam, string oaAssetCheckFk);
    }

    public class OA_AssetAppChkMapBll : BaseBll<OA_AssetAppChkMap>, IOA_AssetAppChkMapBll
    {
        /// <summary>The lines of acceptances with the keywords, of the purchase line and of the acceptance when given.</summary>
        public IList<OA_AssetAppChkMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaAssetApplyDetailFk, string oaAssetCheckFk)
        {
            var f = KeyWords(keywords);
            // The two foreign-key conditions are independent. Pass one to narrow by that side
            // only, both to require a match on both, or neither to keep only the keyword filter.
            if (!string.IsNullOrEmpty(oaAssetApplyDetailFk)) f.And("x.OA_AssetApplyDetail_FK.id = :detail", "detail", Guid.Parse(oaAssetApplyDetailFk));
            if (!string.IsNullOrEmpty(oaAssetCheckFk)) f.And("x.OA_AssetCheck_FK.id = :check", "check", Guid.Parse(oaAssetCheckFk));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The purchase lines of one acceptance.</summary>
        public IList<OA_AssetAppChkMap> FindListByFKOA_AssetCheck_FKKeys(ref JqGridParam jqgridparam, string oaAssetCheckFk)
        {
            // No such lookup exists in this class for the purchase-line side; that side is
            // reachable only through FindListByForeignKeys above.
            return FindListByFK(ref jqgridparam, "OA_AssetCheck_FK", oaAssetCheckFk);
        }
    }
}
