using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAssessMentDetailBll : IBaseBll<PAssessMentDetail>
    {
    }

    public class PAssessMentDetailBll : BaseBll<PAssessMentDetail>, IPAssessMentDetailBll
    {
    }
}
