/*
 * Lists the parts of exam papers for jqGrid through BaseBll's Find and FindListByFK, optionally
 * limited to one paper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamPaperAndQuesBll : IBaseBll<KExamPaperAndQues>
    {
        IList<KExamPaperAndQues> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string paperId);
        IList<KExamPaperAndQues> FindListByForeignKeys1(ref JqGridParam jqgridparam, string paperId);
    }

    public class KExamPaperAndQuesBll : BaseBll<KExamPaperAndQues>, IKExamPaperAndQuesBll
    {
        /// <summary>The parts (大题) with the keywords, of the paper when given.</summary>
        public IList<KExamPaperAndQues> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string paperId)
        {
            var f = KeyWords(keywords);
            // The paper id must be a number, or int.Parse throws. The condition compares the id of
            // the PaperId reference.
            if (!string.IsNullOrEmpty(paperId)) f.And("x.PaperId.id = :paper", "paper", int.Parse(paperId));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>All parts of a paper, in the order they were made.</summary>
        public IList<KExamPaperAndQues> FindListByForeignKeys1(ref JqGridParam jqgridparam, string paperId)
        {
            // When the grid sends no sort column, the parts come in PaperAndQuesId order. This
            // default is written back into the caller's parameters.
            if (string.IsNullOrEmpty(jqgridparam.sidx)) jqgridparam.sidx = "PaperAndQuesId";
            return FindListByFK(ref jqgridparam, "PaperId", paperId);
        }
    }
}
