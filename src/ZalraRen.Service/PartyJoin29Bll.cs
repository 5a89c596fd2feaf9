/*
 * Completes step 29 of a user's admission pipeline through the user-map service, with no record of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin29Bll : IBaseBll<PartyJoin29>
    {
        void PartyJoin29_Finish(string userId, string currentUserId);
    }

    public class PartyJoin29Bll : BaseBll<PartyJoin29>, IPartyJoin29Bll
    {
        /// <summary>
        /// Property-injected, and must be assigned before PartyJoin29_Finish is called.
        /// </summary>
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>Closes step 29 of the user's party-admission pipeline; the next step becomes current.</summary>
        public void PartyJoin29_Finish(string userId, string currentUserId)
        {
            // No business record is linked, so an empty id goes along, and currentUserId is
            // ignored.
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 29, "");
        }
    }
}
