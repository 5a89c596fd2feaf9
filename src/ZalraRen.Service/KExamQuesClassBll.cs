/*
 * Returns a question class with the classes under it: all classes are read from the table and
 * KExamTree.Subtree cuts them down in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamQuesClassBll : IBaseBll<KExamQuesClass>
    {
        IList<KExamQuesClass> GetKExamQuesClassChildNodeTree(int quesClassId);
        IList<KExamQuesClass> GetKExamQuesClassChildNodeTree(int quesClassId, string keywords);
    }

    public class KExamQuesClassBll : BaseBll<KExamQuesClass>, IKExamQuesClassBll
    {
        public IList<KExamQuesClass> GetKExamQuesClassChildNodeTree(int quesClassId)
        {
            // Passes no keywords, so no name or code filter applies.
            return GetKExamQuesClassChildNodeTree(quesClassId, null);
        }

        /// <summary>The class quesClassId and all classes under it, by OrderNo; with keywords, those whose name or code contains them.</summary>
        public IList<KExamQuesClass> GetKExamQuesClassChildNodeTree(int quesClassId, string keywords)
        {
            // Every class is read in OrderNo order before the tree is cut, and a null ParentId is
            // treated as parent 0.
            var all = FindListByPropertyHql(null, null, null, "OrderNo asc");
            return KExamTree.Subtree(all, quesClassId, t => t.QuesClassId, t => t.ParentId ?? 0, keywords, t => t.QuesClassName, t => t.QuesClassCode);
        }
    }
}
