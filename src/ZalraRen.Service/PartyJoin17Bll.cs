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
        IList<PartyJoin17> GetLatestVersion(string UserID);
        void PartyJoin17_Finish(PartyJoin17 entity, string userId, string currentUserId);
        void PartyJoin20_Finish(PartyJoin17 entity, string userId, string currentUserId);
    }

    public class PartyJoin17Bll : BaseBll<PartyJoin17>, IPartyJoin17Bll
    {
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>The user's forms, the highest version of each page, in page order.</summary>
        public IList<PartyJoin17> GetLatestVersion(string UserID)
        {
            return Session.CreateQuery("from PartyJoin17 x where x.UserID = :u order by x.Page, x.Versions desc")
                .SetParameter("u", Guid.Parse(UserID)).List<PartyJoin17>()
                .GroupBy(x => x.Page).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Saves a version of the membership application form (one more than the last of its page when none is given);
        /// when step 17 is the user's current step it is closed with this form as its business record.
        /// </summary>
        public void PartyJoin17_Finish(PartyJoin17 entity, string userId, string currentUserId)
        {
            if (entity.Versions == null)
            {
                var last = Session.CreateQuery("select max(x.Versions) from PartyJoin17 x where x.UserID = :u and x.Page = :p")
                    .SetParameter("u", entity.UserID).SetParameter("p", entity.Page).UniqueResult();
                entity.Versions = (last == null ? 0 : Convert.ToInt32(last)) + 1;
            }
            SaveOrUpdate(entity);
            Close(userId, 17, entity.PartyJoin17OID);
        }

        /// <summary>Saves the form of the upper committee's talk (step 20); when step 20 is current it is closed with it.</summary>
        public void PartyJoin20_Finish(PartyJoin17 entity, string userId, string currentUserId)
        {
            SaveOrUpdate(entity);
            Close(userId, 20, entity.PartyJoin17OID);
        }

        void Close(string userId, int step, Guid busiEntityId)
        {
            var map = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(userId, step);
            if (map != null && map.Status == 1) _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, step, busiEntityId.ToString());
        }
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
