using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamPaperTypeBll : IBaseBll<KExamPaperType>
    {
        IList<KExamPaperType> GetKExamPaperTypeChildNodeTree(int paperTypeId, string keywords);
    }

    public class KExamPaperTypeBll : BaseBll<KExamPaperType>, IKExamPaperTypeBll
    {
        /// <summary>The paper type paperTypeId and all types under it, by OrderNo; with keywords, those whose name contains them.</summary>
        public IList<KExamPaperType> GetKExamPaperTypeChildNodeTree(int paperTypeId, string keywords)
        {
            var all = FindListByPropertyHql(null, null, null, "OrderNo asc");
            return KExamTree.Subtree(all, paperTypeId, t => t.PaperTypeId, t => t.ParentId ?? 0, keywords, t => t.PaperTypeName, t => t.TypeName);
        }
    }
}
