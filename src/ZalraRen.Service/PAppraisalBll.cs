using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAppraisalBll : IBaseBll<PAppraisal>
    {
    }

    public class PAppraisalBll : BaseBll<PAppraisal>, IPAppraisalBll
    {
    }
}
