using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin15Bll : IBaseBll<PartyJoin15>
    {
        void PartyJoin15_Finish(string userId, string currentUserId);
        void InitPartyJoin15(string userId, string currentUserId);
    }

    public class PartyJoin15Bll : BaseBll<PartyJoin15>, IPartyJoin15Bll
    {
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>Closes step 15 of the user's party-admission pipeline; the next step becomes current.</summary>
        public void PartyJoin15_Finish(string userId, string currentUserId)
        {
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 15, "");
        }

        /// <summary>Step 14 is done: step 15 becomes current.</summary>
        public void InitPartyJoin15(string userId, string currentUserId)
        {
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 14, "");
        }
    }
}
