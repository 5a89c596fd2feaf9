using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamPaperTypeBll : IBaseBll<KExamPaperType>
    {
    }

    public class KExamPaperTypeBll : BaseBll<KExamPaperType>, IKExamPaperTypeBll
    {
    }
}
