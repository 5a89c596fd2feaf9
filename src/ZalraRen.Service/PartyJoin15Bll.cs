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
        public ITUserBll _ITUserBll { get; set; }

        /// <summary>
        /// Closes step 15 (the branch committee's review) of the user's party-admission pipeline: a finished ledger row
        /// (Title = the applicant's name, made by the operator) becomes the step's business record; the next step becomes current.
        /// </summary>
        public void PartyJoin15_Finish(string userId, string currentUserId)
        {
            var user = _ITUserBll.FindEntityByGet(Guid.Parse(userId));
            var ledger = new PartyJoin15
            {
                PartyJoin15OID = Guid.NewGuid(),
                Title = user == null ? userId : user.UserName,
                PartyJoin15Content = "支部委员会审查",
                CheckMark = 1,
                IsFinished = true,
                FinishTime = DateTime.Now,
                IDN = user == null ? null : user.IDN,
                Sys_Creater = Guid.Parse(currentUserId),
                Sys_CreateTime = DateTime.Now
            };
            SaveOrUpdate(ledger);
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 15, ledger.PartyJoin15OID.ToString());
        }

        /// <summary>Step 14 is done: step 15 becomes current.</summary>
        public void InitPartyJoin15(string userId, string currentUserId)
        {
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 14, "");
        }
    }
}
