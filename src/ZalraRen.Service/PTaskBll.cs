/*
 * Counts the tasks whose assignment date falls in an inclusive day range, using one aggregate
 * query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPTaskBll : IBaseBll<PTask>
    {
        int GetMonthlyTaskAssignNumber(string beginDate, object endDate);
    }

    public class PTaskBll : BaseBll<PTask>, IPTaskBll
    {
        /// <summary>The number of tasks assigned from beginDate to endDate (both days included).</summary>
        public int GetMonthlyTaskAssignNumber(string beginDate, object endDate)
        {
            // endDate is turned into a string and parsed, then moved one day later as an exclusive
            // bound; when it carries no time part, this covers the whole end day.
            return Convert.ToInt32(Session.CreateQuery("select count(*) from PTask x where x.AssignDate >= :b and x.AssignDate < :e")
                .SetParameter("b", DateTime.Parse(beginDate)).SetParameter("e", DateTime.Parse(endDate.ToString()).AddDays(1)).UniqueResult());
        }
    }
}
