using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamPaperBll : IBaseBll<KExamPaper>
    {
    }

    public class KExamPaperBll : BaseBll<KExamPaper>, IKExamPaperBll
    {
    }
}
