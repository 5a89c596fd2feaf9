/*
 * Lists the purchase lines of asset applications for a paged grid, using the keyword filter and,
 * optionally, one application's Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_AssetApplyDetailBll : IBaseBll<OA_AssetApplyDetail>
    {
        IList<OA_AssetApplyDetail> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaAssetApplyFk);
    }

    public class OA_AssetApplyDetailBll : BaseBll<OA_AssetApplyDetail>, IOA_AssetApplyDetailBll
    {
        /// <summary>The purchase lines with the keywords, of the asset application when given.</summary>
        public IList<OA_AssetApplyDetail> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaAssetApplyFk)
        {
            var f = KeyWords(keywords);
            // With oaAssetApplyFk empty, the lines of all applications are returned; a value that
            // is not a Guid throws before the query runs.
            if (!string.IsNullOrEmpty(oaAssetApplyFk)) f.And("x.OA_AssetApply_FK.id = :apply", "apply", Guid.Parse(oaAssetApplyFk));
            return Find(ref jqgridparam, true, f);
        }
    }
}
