using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamQuesTypeBll : IBaseBll<KExamQuesType>
    {
    }

    public class KExamQuesTypeBll : BaseBll<KExamQuesType>, IKExamQuesTypeBll
    {
    }
}
