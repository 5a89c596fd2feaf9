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
            if (string.IsNullOrEmpty(userId)) userId = PublicController.LoginUserId.ToString();
            return FindListByPropertyHql(new[] { "UserOID" }, new[] { userId }, new[] { "=" }, "Sys_CreateTime");
        }

        /// <summary>The applications matching the search fields that are filled in (an empty field does not filter).</summary>
        public override IList<PartyJoin01> FindListByPropertyHql(ref JqGridParam jqgridparam, string[] propertyNames, string[] values, string[] operators)
        {
            var used = Enumerable.Range(0, propertyNames.Length).Where(i => !string.IsNullOrEmpty(values[i])).ToArray();
            return base.FindListByPropertyHql(ref jqgridparam, used.Select(i => propertyNames[i]).ToArray(), used.Select(i => values[i]).ToArray(),
                used.Select(i => operators.Length > i ? operators[i] : "=").ToArray());
        }
    }
}
