using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamQuesClassBll : IBaseBll<KExamQuesClass>
    {
    }

    public class KExamQuesClassBll : BaseBll<KExamQuesClass>, IKExamQuesClassBll
    {
    }
}
