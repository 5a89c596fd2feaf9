/*
 * Completes step 13 of a user's admission pipeline by handing the step number to the user-map
 * service, without storing a record of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin13Bll : IBaseBll<PartyJoin13>
    {
        void PartyJoin13_Finish(string userId, string currentUserId);
    }

    public class PartyJoin13Bll : BaseBll<PartyJoin13>, IPartyJoin13Bll
    {
        /// <summary>
        /// Property-injected, and must be set before PartyJoin13_Finish is called.
        /// </summary>
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>Closes step 13 of the user's party-admission pipeline; the next step becomes current.</summary>
        public void PartyJoin13_Finish(string userId, string currentUserId)
        {
            // The empty business id shows that this step stores no record, and currentUserId is
            // not used.
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 13, "");
        }
    }
}
