/*
 * Finds the daily affairs linked to one user for a paged grid, combining keywords with an
 * either-or test on creator, executor and work items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_DailyAffairsBll : IBaseBll<OA_DailyAffairs>
    {
        IList<OA_DailyAffairs> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords);
    }

    public class OA_DailyAffairsBll : BaseBll<OA_DailyAffairs>, IOA_DailyAffairsBll
    {
        /// <summary>The daily affairs with the keywords that the user published, is to carry out, or has a work item of.</summary>
        public IList<OA_DailyAffairs> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords)
        {
            var f = KeyWords(keywords).And("(x.Sys_Creater = :me or x.ExcutePerIDs = :meText or x.OA_DailyAffairsOID in (select w.Entity from TEntityWorkItem w where w.OpePerson = :me and w.EntityType.id = :type))", "me", Guid.Parse(userId));
            // The clause names three placeholders, but And is given only one, so the other two are
            // put straight into Params; all three must be set before Find runs. ExcutePerIDs
            // matches only when it equals userId exactly as text.
            f.Params["meText"] = userId;
            f.Params["type"] = Guid.Parse(entityTypeOid);
            return Find(ref jqgridparam, true, f);
        }
    }
}
