using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamPaperBll : IBaseBll<KExamPaper>
    {
        IList<KExamPaper> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string paperTypeId, string quesTypeId);
    }

    public class KExamPaperBll : BaseBll<KExamPaper>, IKExamPaperBll
    {
        /// <summary>The papers with the keywords, of the paper type and of the question type when given.</summary>
        public IList<KExamPaper> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string paperTypeId, string quesTypeId)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(paperTypeId)) f.And("x.PaperTypeId.id = :paperType", "paperType", int.Parse(paperTypeId));
            if (!string.IsNullOrEmpty(quesTypeId)) f.And("x.QuesTypeId.id = :quesType", "quesType", Guid.Parse(quesTypeId));
            return Find(ref jqgridparam, true, f);
        }
    }
}
