/*
 * Lists PAppraisal rows for a grid, filtered by keywords and by the PAppraisalItem_FK reference,
 * through the base Find and FindListByFK queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAppraisalBll : IBaseBll<PAppraisal>
    {
        IList<PAppraisal> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PAppraisalItem_FK);
        IList<PAppraisal> FindListByFKPAppraisalItem_FKKeys(ref JqGridParam jqgridparam, string pAppraislItemOID);
    }

    public class PAppraisalBll : BaseBll<PAppraisal>, IPAppraisalBll
    {
        /// <summary>The rows with the keywords and, when given, the references PAppraisalItem_FK.</summary>
        public IList<PAppraisal> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PAppraisalItem_FK)
        {
            var f = KeyWords(keywords);
            // Null or empty skips the item filter, while a non-empty value that is not a Guid
            // makes Guid.Parse throw FormatException before any query runs.
            if (!string.IsNullOrEmpty(PAppraisalItem_FK)) f.And("x.PAppraisalItem_FK.id = :PAppraisalItem_FK", "PAppraisalItem_FK", Guid.Parse(PAppraisalItem_FK));
            return Find(ref jqgridparam, true, f);
        }

        public IList<PAppraisal> FindListByFKPAppraisalItem_FKKeys(ref JqGridParam jqgridparam, string pAppraislItemOID)
        {
            // The raw id string goes to FindListByFK unparsed, keyed by the property name
            // PAppraisalItem_FK.
            return FindListByFK(ref jqgridparam, "PAppraisalItem_FK", pAppraislItemOID);
        }
    }
}
