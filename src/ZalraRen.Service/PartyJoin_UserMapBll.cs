using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin_UserMapBll : IBaseBll<PartyJoin_UserMap>
    {
        IList<PartyJoin_UserMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PJ_EntityId);
        PartyJoin_UserMap CheckEnterProcess(string userId);
        PartyJoin_UserMap GetUserMapByOrderNo(string userId, int orderNo);
        void SetPartyJoinUserMapStatus(string userId, int step, string busiEntityId);
        IList<PartyJoin_UserMap> GetUserMapPrpcessDetail(string userId, string status);
    }

    public class PartyJoin_UserMapBll : BaseBll<PartyJoin_UserMap>, IPartyJoin_UserMapBll
    {
        /// <summary>The step rows with the keywords, of the step definition when given.</summary>
        public IList<PartyJoin_UserMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string PJ_EntityId)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(PJ_EntityId)) f.And("x.PJ_EntityId.id = :step", "step", Guid.Parse(PJ_EntityId));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The user's step rows in step order.</summary>
        IList<PartyJoin_UserMap> Steps(string userId)
        {
            return Session.CreateQuery("from PartyJoin_UserMap x where x.UserId = :u order by x.OrderNo")
                .SetParameter("u", Guid.Parse(userId)).List<PartyJoin_UserMap>();
        }

        /// <summary>
        /// The user's current step (Status 1, the lowest); when none is current the last finished step;
        /// when the user has no steps a row with Status 0, OrderNo 0 and no process name.
        /// </summary>
        public PartyJoin_UserMap CheckEnterProcess(string userId)
        {
            var steps = Steps(userId);
            return steps.FirstOrDefault(x => x.Status == 1)
                ?? steps.LastOrDefault(x => x.Status == 2)
                ?? new PartyJoin_UserMap { Status = 0, OrderNo = 0, PJ_EntityId = new PartyJoin_Entity() };
        }

        /// <summary>The user's row of step orderNo (null when the user has none).</summary>
        public PartyJoin_UserMap GetUserMapByOrderNo(string userId, int orderNo)
        {
            return Session.CreateQuery("from PartyJoin_UserMap x where x.UserId = :u and x.OrderNo = :n")
                .SetParameter("u", Guid.Parse(userId)).SetParameter("n", (int?)orderNo)
                .List<PartyJoin_UserMap>().FirstOrDefault();
        }

        /// <summary>Marks the step done (with its business record) and makes the next step, not yet reached, current.</summary>
        public void SetPartyJoinUserMapStatus(string userId, int step, string busiEntityId)
        {
            var entity = GetUserMapByOrderNo(userId, step);
            if (entity == null) return;
            entity.Status = 2;
            entity.FinishTime = DateTime.Now;
            if (!string.IsNullOrEmpty(busiEntityId)) entity.BusiEntityId = busiEntityId;
            SaveOrUpdate(entity);
            var next = GetUserMapByOrderNo(userId, step + 1);
            if (next != null && (next.Status ?? 0) == 0)
            {
                next.Status = 1;
                SaveOrUpdate(next);
            }
        }

        /// <summary>The user's step rows with this status, in step order.</summary>
        public IList<PartyJoin_UserMap> GetUserMapPrpcessDetail(string userId, string status)
        {
            int s = int.Parse(status);
            return Steps(userId).Where(x => x.Status == s).ToList();
        }
    }
}
