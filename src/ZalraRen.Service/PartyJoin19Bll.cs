using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin19Bll : IBaseBll<PartyJoin19>
    {
        void PartyJoin19_Finish(PartyJoin19 entity, string userId, string currentUserId);
    }

    public class PartyJoin19Bll : BaseBll<PartyJoin19>, IPartyJoin19Bll
    {
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>
        /// Saves the record of the branch general meeting that admits the applicant as a probationary member;
        /// when step 19 is the user's current step it is closed with this record.
        /// </summary>
        public void PartyJoin19_Finish(PartyJoin19 entity, string userId, string currentUserId)
        {
            SaveOrUpdate(entity);
            var map = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(userId, 19);
            if (map != null && map.Status == 1) _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 19, entity.PartyJoin19OID.ToString());
        }
    }
}
