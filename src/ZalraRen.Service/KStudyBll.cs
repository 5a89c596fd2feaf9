using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKStudyBll : IBaseBll<KStudy>
    {
    }

    public class KStudyBll : BaseBll<KStudy>, IKStudyBll
    {
    }
}
