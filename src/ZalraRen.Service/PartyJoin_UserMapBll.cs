using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin_UserMapBll : IBaseBll<PartyJoin_UserMap>
    {
        void SetPartyJoinUserMapStatus(string UserId, int step, string busiEntityId);
    }

    public class PartyJoin_UserMapBll : BaseBll<PartyJoin_UserMap>, IPartyJoin_UserMapBll
    {
        /// <summary>
        /// Marks the user's admission step as finished (Status 2, FinishTime, the business record when given)
        /// and opens the next step (Status 1).
        /// </summary>
        public void SetPartyJoinUserMapStatus(string UserId, int step, string busiEntityId)
        {
            var q = "from PartyJoin_UserMap x where x.UserId = :u and x.PJ_EntityId.PJ_OrderNo = :n";
            foreach (var m in Session.CreateQuery(q).SetParameter("u", Guid.Parse(UserId)).SetParameter("n", step).List<PartyJoin_UserMap>())
            {
                m.Status = 2;
                m.FinishTime = DateTime.Now;
                if (!string.IsNullOrEmpty(busiEntityId)) m.BusiEntityId = busiEntityId;
                SaveOrUpdate(m);
            }
            foreach (var m in Session.CreateQuery(q).SetParameter("u", Guid.Parse(UserId)).SetParameter("n", step + 1).List<PartyJoin_UserMap>())
            {
                if (m.Status.GetValueOrDefault() == 0) { m.Status = 1; SaveOrUpdate(m); }
            }
        }
    }
}
