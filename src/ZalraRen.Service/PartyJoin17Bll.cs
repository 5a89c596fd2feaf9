using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin17Bll : IBaseBll<PartyJoin17>
    {
        PartyJoin17 AddPartyJoin17(Guid UserId, int Page, Guid CreaterId);
    }

    public class PartyJoin17Bll : BaseBll<PartyJoin17>, IPartyJoin17Bll
    {
        /// <summary>A new version of the user's investigation form page (one more than the last of that page).</summary>
        public PartyJoin17 AddPartyJoin17(Guid UserId, int Page, Guid CreaterId)
        {
            var last = Session.CreateQuery("select max(x.Versions) from PartyJoin17 x where x.UserID = :u and x.Page = :p")
                .SetParameter("u", UserId).SetParameter("p", (int?)Page).UniqueResult();
            var entity = new PartyJoin17
            {
                PartyJoin17OID = Guid.NewGuid(),
                UserID = UserId,
                Page = Page,
                Versions = (last == null ? 0 : Convert.ToInt32(last)) + 1,
                Sys_Creater = CreaterId,
                Sys_CreateTime = DateTime.Now
            };
            SaveOrUpdate(entity);
            return entity;
        }
    }
}
