/*
 * Pages through investigation records that match the keywords, optionally for one applicant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin08Bll : IBaseBll<PartyJoin08>
    {
        IList<PartyJoin08> FindListByPartyUser(ref JqGridParam jqgridparam, string partyUserId, string keywords);
    }

    public class PartyJoin08Bll : BaseBll<PartyJoin08>, IPartyJoin08Bll
    {
        /// <summary>The investigation records of one applicant, with the keywords.</summary>
        public IList<PartyJoin08> FindListByPartyUser(ref JqGridParam jqgridparam, string partyUserId, string keywords)
        {
            var f = KeyWords(keywords);
            // With no partyUserId, every applicant's records are returned; a given value must be a
            // valid Guid string, or Guid.Parse throws.
            if (!string.IsNullOrEmpty(partyUserId)) f.And("x.UserID = :u", "u", Guid.Parse(partyUserId));
            return Find(ref jqgridparam, true, f);
        }
    }
}
