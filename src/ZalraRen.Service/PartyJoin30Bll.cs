/*
 * Completes step 30 of a user's admission pipeline through the user-map service, with no record of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin30Bll : IBaseBll<PartyJoin30>
    {
        void PartyJoin30_Finish(string userId, string currentUserId);
    }

    public class PartyJoin30Bll : BaseBll<PartyJoin30>, IPartyJoin30Bll
    {
        /// <summary>
        /// Property-injected, and must be assigned before PartyJoin30_Finish is called.
        /// </summary>
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>Closes step 30 of the user's party-admission pipeline; the next step becomes current.</summary>
        public void PartyJoin30_Finish(string userId, string currentUserId)
        {
            // No business record is linked, so an empty id goes along, and currentUserId is
            // ignored.
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 30, "");
        }
    }
}
