using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamPaperAndQuesBll : IBaseBll<KExamPaperAndQues>
    {
    }

    public class KExamPaperAndQuesBll : BaseBll<KExamPaperAndQues>, IKExamPaperAndQuesBll
    {
    }
}
