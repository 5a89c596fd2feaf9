/*
 * Serves PAppraisalItem rows in two ways: a grid list filtered by keywords and PAppraisal_FK, and
 * a subtree read that walks ParentId links in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAppraisalItemBll : IBaseBll<PAppraisalItem>
    {
        IList<PAppraisalItem> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PAppraisal_FK);
        IList<PAppraisalItem> GetPAppraisalItemChildNodeTree(Guid id, object filter);
    }

    public class PAppraisalItemBll : BaseBll<PAppraisalItem>, IPAppraisalItemBll
    {
        /// <summary>The rows with the keywords and, when given, the references PAppraisal_FK.</summary>
        public IList<PAppraisalItem> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PAppraisal_FK)
        {
            var f = KeyWords(keywords);
            // Null or empty skips the filter, and a value that is not a Guid throws
            // FormatException.
            if (!string.IsNullOrEmpty(PAppraisal_FK)) f.And("x.PAppraisal_FK.id = :PAppraisal_FK", "PAppraisal_FK", Guid.Parse(PAppraisal_FK));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The item and all the items below it (ParentId), each after its parent.</summary>
        public IList<PAppraisalItem> GetPAppraisalItemChildNodeTree(Guid id, object filter)
        {
            // Loads every item once, so the walk below needs no further queries.
            var all = FindAll().ToList();
            var result = all.Where(t => t.PAppraislItemOID == id).ToList();
            // result.Count is read again on each pass, so appended children are visited too: with
            // root A, B under A and C under B, the list grows from [A] to [A,B] to [A,B,C].
            for (int i = 0; i < result.Count; i++)
                result.AddRange(all.Where(t => t.ParentId == result[i].PAppraislItemOID && t.PAppraislItemOID != id));
            return result;
        }
    }
}
