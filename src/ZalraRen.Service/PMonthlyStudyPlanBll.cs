using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPMonthlyStudyPlanBll : IBaseBll<PMonthlyStudyPlan>
    {
    }

    public class PMonthlyStudyPlanBll : BaseBll<PMonthlyStudyPlan>, IPMonthlyStudyPlanBll
    {
    }
}
