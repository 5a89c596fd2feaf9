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
        /// <summary>Saves the paper under its title as its name; a paper made from the paper form is made by hand (MakeMethord 1).</summary>
        public override void SaveOrUpdate(KExamPaper entity)
        {
            entity.PaperName = entity.Title;
            entity.MakeMethord = entity.MakeMethord ?? 1;
            base.SaveOrUpdate(entity);
        }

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
