/*
 * Bill queries that pass paging state by ref to the base class's Find helpers, so after a call the
 * caller's grid parameter holds what Find wrote back, such as the record count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_BillSheetBll : IBaseBll<OA_BillSheet>
    {
        IList<OA_BillSheet> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords);
        IList<OA_BillSheet> FindListByOATripSheet_FK(ref JqGridParam jqgridparam, string oaTripSheetOID);
    }

    public class OA_BillSheetBll : BaseBll<OA_BillSheet>, IOA_BillSheetBll
    {
        /// <summary>The bills with the keywords that the user made or has a work item of.</summary>
        public IList<OA_BillSheet> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords)
        {
            // The creator property is passed by name as a string, so it must match the entity's
            // mapped property exactly.
            return FindRelativeTo(ref jqgridparam, "Sys_Creater", userId, entityTypeOid, keywords);
        }

        /// <summary>The bills of a travel expense sheet.</summary>
        public IList<OA_BillSheet> FindListByOATripSheet_FK(ref JqGridParam jqgridparam, string oaTripSheetOID)
        {
            // Guid.Parse throws on a null, empty or malformed sheet id instead of returning no
            // rows.
            return Find(ref jqgridparam, true, new Filter().And("x.OATripSheet_FK = :sheet", "sheet", Guid.Parse(oaTripSheetOID)));
        }
    }
}
