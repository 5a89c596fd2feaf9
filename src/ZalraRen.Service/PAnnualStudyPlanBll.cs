/*
 * Serves PAnnualStudyPlan rows through the inherited BaseBll operations only, with no members of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAnnualStudyPlanBll : IBaseBll<PAnnualStudyPlan>
    {
    }

    public class PAnnualStudyPlanBll : BaseBll<PAnnualStudyPlan>, IPAnnualStudyPlanBll
    {
    }
}
