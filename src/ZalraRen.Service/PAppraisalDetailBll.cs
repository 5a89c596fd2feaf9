/*
 * Lists PAppraisalDetail rows for a grid, adding keywords and an optional PAppraisal_FK condition
 * to the base Find query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAppraisalDetailBll : IBaseBll<PAppraisalDetail>
    {
        IList<PAppraisalDetail> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PAppraisal_FK);
    }

    public class PAppraisalDetailBll : BaseBll<PAppraisalDetail>, IPAppraisalDetailBll
    {
        /// <summary>The rows with the keywords and, when given, the references PAppraisal_FK.</summary>
        public IList<PAppraisalDetail> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PAppraisal_FK)
        {
            var f = KeyWords(keywords);
            // Only a non-empty PAppraisal_FK adds the condition, and a string that is not a Guid
            // throws FormatException from Guid.Parse.
            if (!string.IsNullOrEmpty(PAppraisal_FK)) f.And("x.PAppraisal_FK.id = :PAppraisal_FK", "PAppraisal_FK", Guid.Parse(PAppraisal_FK));
            return Find(ref jqgridparam, true, f);
        }
    }
}
