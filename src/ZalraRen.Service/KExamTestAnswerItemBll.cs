using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamTestAnswerItemBll : IBaseBll<KExamTestAnswerItem>
    {
    }

    public class KExamTestAnswerItemBll : BaseBll<KExamTestAnswerItem>, IKExamTestAnswerItemBll
    {
    }
}
