/*
 * Serves PAssessmentItem rows in two ways: a grid list filtered by keywords and Assessment_Fk, and
 * a subtree read that follows ParentId links over all rows in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAssessmentItemBll : IBaseBll<PAssessmentItem>
    {
        IList<PAssessmentItem> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string Assessment_Fk);
        IList<PAssessmentItem> GetPAssessmentItemChildNodeTree(Guid id);
    }

    public class PAssessmentItemBll : BaseBll<PAssessmentItem>, IPAssessmentItemBll
    {
        /// <summary>The rows with the keywords and, when given, the references Assessment_Fk.</summary>
        public IList<PAssessmentItem> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string Assessment_Fk)
        {
            var f = KeyWords(keywords);
            // Null or empty skips the filter, and a value that is not a Guid throws
            // FormatException.
            if (!string.IsNullOrEmpty(Assessment_Fk)) f.And("x.Assessment_Fk.id = :Assessment_Fk", "Assessment_Fk", Guid.Parse(Assessment_Fk));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The item and all the items below it (ParentId), each after its parent.</summary>
        public IList<PAssessmentItem> GetPAssessmentItemChildNodeTree(Guid id)
        {
            // Reads the whole table once, so the walk below runs without further queries.
            var all = FindAll().ToList();
            var result = all.Where(t => t.AssessmentItemOid == id).ToList();
            // The loop rereads result.Count, so children appended are visited in turn: root A, B
            // under A and C under B give [A], then [A,B], then [A,B,C].
            for (int i = 0; i < result.Count; i++)
                result.AddRange(all.Where(t => t.ParentId == result[i].AssessmentItemOid && t.AssessmentItemOid != id));
            return result;
        }
    }
}
