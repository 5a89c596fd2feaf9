using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamTestCardBll : IBaseBll<KExamTestCard>
    {
    }

    public class KExamTestCardBll : BaseBll<KExamTestCard>, IKExamTestCardBll
    {
    }
}
