using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPartyJoin16Bll : IBaseBll<PartyJoin16>
    {
        bool CheckInformationComplete(string PartyJoin16OID);
        void PartyJoin16_Finish(string userId, string currentUserId);
    }

    public class PartyJoin16Bll : BaseBll<PartyJoin16>, IPartyJoin16Bll
    {
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        /// <summary>
        /// True when the record exists and, for each material that step 16 asks for (PartyJoin_Information of the step
        /// with PJ_OrderNo 16), the record's material rows (PartyJoin_InformationSub.PartyJoin_KF) hold at least InformationNeedNum copies.
        /// </summary>
        public bool CheckInformationComplete(string PartyJoin16OID)
        {
            Guid id;
            if (!Guid.TryParse(PartyJoin16OID, out id) || Get(id) == null) return false;
            var needed = Session.CreateQuery("from PartyJoin_Information x where x.PJ_EntityId.PJ_OrderNo = 16")
                .List<PartyJoin_Information>();
            var held = Session.CreateQuery("from PartyJoin_InformationSub x where x.PartyJoin_KF.id = :r")
                .SetParameter("r", id).List<PartyJoin_InformationSub>();
            return needed.All(info => held.Where(s => s.PJ_Information_FK != null && s.PJ_Information_FK.PJ_InformationOID == info.PJ_InformationOID)
                .Sum(s => s.Num ?? 0) >= (info.InformationNeedNum ?? 0));
        }

        /// <summary>
        /// The materials are complete: the user's latest material record is marked finished and becomes the business record
        /// of step 16 (the upper committee's pre-review), which is closed; the next step becomes current.
        /// </summary>
        public void PartyJoin16_Finish(string userId, string currentUserId)
        {
            var entity = Session.CreateQuery("from PartyJoin16 x where x.UserID = :u order by x.Sys_CreateTime desc")
                .SetParameter("u", (Guid?)Guid.Parse(userId)).SetMaxResults(1).List<PartyJoin16>().FirstOrDefault();
            if (entity != null)
            {
                entity.IsFinished = true;
                entity.FinishTime = DateTime.Now;
                SaveOrUpdate(entity);
            }
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userId, 16, entity == null ? "" : entity.PartyJoin16OID.ToString());
        }
    }
}
