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
        /// <summary>The monthly plans of an annual plan when the keywords are its id (FindMonthPlanByAnnualPlanID), else with the keywords.</summary>
        public override IList<PMonthlyStudyPlan> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords)
        {
            Guid annual;
            if (!Guid.TryParse(keywords, out annual)) return base.FindListByForeignKeys(ref jqgridparam, keywords);
            return Find(ref jqgridparam, true, new Filter().And("x.AnnualStudyPlan_FK = :annual", "annual", annual));
        }
    }
}
