/*
 * Looks up one user's recommendation record and takes the newest when several exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin05Bll : IBaseBll<PartyJoin05>
    {
        PartyJoin05 FindPartyJoin05ByUserId(string userId);
    }

    public class PartyJoin05Bll : BaseBll<PartyJoin05>, IPartyJoin05Bll
    {
        /// <summary>The user's recommendation record (the latest), or null.</summary>
        public PartyJoin05 FindPartyJoin05ByUserId(string userId)
        {
            // Sorting by Sys_CreateTime descending makes FirstOrDefault pick the newest row; with
            // no match it yields null.
            return FindListByPropertyHql(new[] { "UserID" }, new[] { userId }, new[] { "=" }, "Sys_CreateTime desc").FirstOrDefault();
        }
    }
}
