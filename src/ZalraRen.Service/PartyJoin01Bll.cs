/*
 * Returns a user's application letters, and falls back to the signed-in user when no id is passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin01Bll : IBaseBll<PartyJoin01>
    {
        IList<PartyJoin01> FindPartyApplyByUserID(string userId);
    }

    public class PartyJoin01Bll : BaseBll<PartyJoin01>, IPartyJoin01Bll
    {
        /// <summary>The application letters of the user (the signed-in user when none is given).</summary>
        public IList<PartyJoin01> FindPartyApplyByUserID(string userId)
        {
            // A null or empty id is replaced with the login user's id as a string, because the
            // property query takes string values.
            if (string.IsNullOrEmpty(userId)) userId = PublicController.LoginUserId.ToString();
            return FindListByPropertyHql(new[] { "UserOID" }, new[] { userId }, new[] { "=" }, "Sys_CreateTime");
        }
    }
}
