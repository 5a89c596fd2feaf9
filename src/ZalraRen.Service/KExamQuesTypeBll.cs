using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamQuesTypeBll : IBaseBll<KExamQuesType>
    {
        IList<KExamQuesType> GetKExamQuesTypeChildNodeTree(Guid quesTypeId, string keywords);
    }

    public class KExamQuesTypeBll : BaseBll<KExamQuesType>, IKExamQuesTypeBll
    {
        /// <summary>The type quesTypeId and all types under it, by OrderNo; with keywords, those whose name contains them.</summary>
        public IList<KExamQuesType> GetKExamQuesTypeChildNodeTree(Guid quesTypeId, string keywords)
        {
            var all = FindListByPropertyHql(null, null, null, "OrderNo asc");
            return KExamTree.Subtree(all, quesTypeId, t => t.QuesTypeId, t => t.ParentId, keywords, t => t.QuesTypeName, t => t.ClassesName);
        }
    }
}
