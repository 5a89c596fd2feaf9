/*
 * Lists the expense lines of travel expense sheets for a paged grid, either by keywords plus an
 * optional sheet id or strictly by one sheet. Both routes key on the OATripSheet_FK association.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOATripSheet_SubBll : IBaseBll<OATripSheet_Sub>
    {
        IList<OATripSheet_Sub> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaTripSheetFk);
        IList<OATripSheet_Sub> FindListByFKOATripSheet_FKKeys(ref JqGridParam jqgridparam, string oaTripSheetFk);
    }

    public class OATripSheet_SubBll : BaseBll<OATripSheet_Sub>, IOATripSheet_SubBll
    {
        /// <summary>The expense lines with the keywords, of the travel expense sheet when given.</summary>
        public IList<OATripSheet_Sub> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaTripSheetFk)
        {
            var f = KeyWords(keywords);
            // This condition is skipped when oaTripSheetFk is empty, so the lines of every sheet
            // come back; otherwise the value must parse as a Guid.
            if (!string.IsNullOrEmpty(oaTripSheetFk)) f.And("x.OATripSheet_FK.id = :sheet", "sheet", Guid.Parse(oaTripSheetFk));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The expense lines of one travel expense sheet.</summary>
        public IList<OATripSheet_Sub> FindListByFKOATripSheet_FKKeys(ref JqGridParam jqgridparam, string oaTripSheetFk)
        {
            // The string names the same OATripSheet_FK association that the keyword search filters
            // on, so renaming that property means changing both places.
            return FindListByFK(ref jqgridparam, "OATripSheet_FK", oaTripSheetFk);
        }
    }
}
