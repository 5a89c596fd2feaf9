/*
 * Completes step 21 of a user's admission pipeline by passing the step number to the user-map
 * service, without saving a record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin21Bll : IBaseBll<PartyJoin21>
    {
        void PartyJoin21_Finish(string userId, string currentUserId);
    }

    public class PartyJoin21Bll : BaseBll<PartyJoin21>, IPartyJoin21Bll
    {
        /// <summary>
        /// Property-injected, and must be assigned before PartyJoin21_Finish runs.
        /// </summary>
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>Closes step 21 of the user's party-admission pipeline; the next step becomes current.</summary>
        public void PartyJoin21_Finish(string userId, string currentUserId)
        {
            // An empty business id is passed because this step keeps no record of its own.
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 21, "");
        }
    }
}
