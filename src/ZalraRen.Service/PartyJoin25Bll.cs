/*
 * Completes step 25 of a user's admission pipeline through the user-map service, with no record of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin25Bll : IBaseBll<PartyJoin25>
    {
        void PartyJoin25_Finish(string userId, string currentUserId);
    }

    public class PartyJoin25Bll : BaseBll<PartyJoin25>, IPartyJoin25Bll
    {
        /// <summary>
        /// Property-injected, and must be assigned before PartyJoin25_Finish is called.
        /// </summary>
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>Closes step 25 of the user's party-admission pipeline; the next step becomes current.</summary>
        public void PartyJoin25_Finish(string userId, string currentUserId)
        {
            // The empty string stands for no business record, and currentUserId plays no part.
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 25, "");
        }
    }
}
