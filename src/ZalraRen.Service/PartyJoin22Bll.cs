using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin22Bll : IBaseBll<PartyJoin22>
    {
        void PartyJoin22_Finish(PartyJoin22 entity, string userId, string currentUserId);
    }

    public class PartyJoin22Bll : BaseBll<PartyJoin22>, IPartyJoin22Bll
    {
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>
        /// Saves the probationary member's filing record (its approval runs as process PartyJoin_Wor7 on it);
        /// when step 22 is the user's current step it is closed with this record.
        /// </summary>
        public void PartyJoin22_Finish(PartyJoin22 entity, string userId, string currentUserId)
        {
            SaveOrUpdate(entity);
            var map = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(userId, 22);
            if (map != null && map.Status == 1) _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 22, entity.PartyJoin22OID.ToString());
        }
    }
}
