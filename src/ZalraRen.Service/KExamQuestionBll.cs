using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamQuestionBll : IBaseBll<KExamQuestion>
    {
    }

    public class KExamQuestionBll : BaseBll<KExamQuestion>, IKExamQuestionBll
    {
    }
}
