/*
 * Lists PAssessMentDetail rows for a grid, combining keywords with up to three optional reference
 * filters, AssItem_FK, AssGroup_FK and AssessMent_FK, in the base Find query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAssessMentDetailBll : IBaseBll<PAssessMentDetail>
    {
        IList<PAssessMentDetail> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string AssItem_FK, string AssGroup_FK, string AssessMent_FK);
    }

    public class PAssessMentDetailBll : BaseBll<PAssessMentDetail>, IPAssessMentDetailBll
    {
        /// <summary>The rows with the keywords and, when given, the references AssItem_FK, AssGroup_FK, AssessMent_FK.</summary>
        public IList<PAssessMentDetail> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string AssItem_FK, string AssGroup_FK, string AssessMent_FK)
        {
            var f = KeyWords(keywords);
            // Each non-empty id adds its own condition, so every given id must match at once, and
            // any non-empty one that is not a Guid throws FormatException from Guid.Parse.
            if (!string.IsNullOrEmpty(AssItem_FK)) f.And("x.AssItem_FK.id = :AssItem_FK", "AssItem_FK", Guid.Parse(AssItem_FK));
            if (!string.IsNullOrEmpty(AssGroup_FK)) f.And("x.AssGroup_FK.id = :AssGroup_FK", "AssGroup_FK", Guid.Parse(AssGroup_FK));
            if (!string.IsNullOrEmpty(AssessMent_FK)) f.And("x.AssessMent_FK.id = :AssessMent_FK", "AssessMent_FK", Guid.Parse(AssessMent_FK));
            return Find(ref jqgridparam, true, f);
        }
    }
}
