using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAppraisalDetailBll : IBaseBll<PAppraisalDetail>
    {
    }

    public class PAppraisalDetailBll : BaseBll<PAppraisalDetail>, IPAppraisalDetailBll
    {
    }
}
