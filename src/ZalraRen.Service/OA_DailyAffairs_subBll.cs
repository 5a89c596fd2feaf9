/*
 * Lists the replies to daily affairs for a paged grid, using the keyword filter and, optionally,
 * one affair's Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_DailyAffairs_subBll : IBaseBll<OA_DailyAffairs_sub>
    {
        IList<OA_DailyAffairs_sub> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaDailyAffairsFk);
    }

    public class OA_DailyAffairs_subBll : BaseBll<OA_DailyAffairs_sub>, IOA_DailyAffairs_subBll
    {
        /// <summary>The replies with the keywords, to the daily affair when given.</summary>
        public IList<OA_DailyAffairs_sub> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaDailyAffairsFk)
        {
            var f = KeyWords(keywords);
            // An empty oaDailyAffairsFk returns replies to all affairs; a value that is not a Guid
            // throws in Guid.Parse.
            if (!string.IsNullOrEmpty(oaDailyAffairsFk)) f.And("x.OA_DailyAffairs_FK.id = :affair", "affair", Guid.Parse(oaDailyAffairsFk));
            return Find(ref jqgridparam, true, f);
        }
    }
}
