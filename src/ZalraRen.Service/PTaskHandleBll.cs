using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPTaskHandleBll : IBaseBll<PTaskHandle>
    {
        IList<PTaskHandle> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string pTaskFk);
        IList<PTaskHandle> FindListByFKPTask_FKKeys(ref JqGridParam jqgridparam, string pTaskFk);
        IList<PTaskHandle> FindTaskByHandlers(ref JqGridParam jqgridparam, string keywords, string handlerId, string status);
        int[] GetMonthlyTaskAssignNumber(string beginDate, object endDate);
    }

    public class PTaskHandleBll : BaseBll<PTaskHandle>, IPTaskHandleBll
    {
        /// <summary>The handlings with the keywords, of the task pTaskFk when one is given.</summary>
        public IList<PTaskHandle> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string pTaskFk)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(pTaskFk)) f.And("x.PTask_FK.id = :task", "task", Guid.Parse(pTaskFk));
            return Find(ref jqgridparam, true, f);
        }

        public IList<PTaskHandle> FindListByFKPTask_FKKeys(ref JqGridParam jqgridparam, string pTaskFk)
        {
            return FindListByFK(ref jqgridparam, "PTask_FK", pTaskFk);
        }

        /// <summary>The handlings whose handler is handlerId, with the keywords (and the status when one is given).</summary>
        public IList<PTaskHandle> FindTaskByHandlers(ref JqGridParam jqgridparam, string keywords, string handlerId, string status)
        {
            var f = KeyWords(keywords).And("x.HandlerID = :handler", "handler", Guid.Parse(handlerId));
            if (!string.IsNullOrEmpty(status)) f.And("x.Status = :status", "status", status);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>
        /// Of the handlings assigned from beginDate to endDate (both days included): how many there are,
        /// how many were handled in time, how many are overdue, how many are not handled yet.
        /// </summary>
        public int[] GetMonthlyTaskAssignNumber(string beginDate, object endDate)
        {
            var list = Session.CreateQuery("from PTaskHandle x where x.AssignDate >= :b and x.AssignDate < :e")
                .SetParameter("b", DateTime.Parse(beginDate)).SetParameter("e", DateTime.Parse(endDate.ToString()).AddDays(1)).List<PTaskHandle>();
            return new[]
            {
                list.Count,
                list.Count(h => h.HandleTime != null && h.IsOverdue != true),
                list.Count(h => h.IsOverdue == true),
                list.Count(h => h.HandleTime == null)
            };
        }
    }
}
