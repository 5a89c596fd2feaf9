using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPNoticeBll : IBaseBll<PNotice>
    {
        IList<PNotice> GetListByUserUrgency(Guid userOID, string urgency);
    }

    public class PNoticeBll : BaseBll<PNotice>, IPNoticeBll
    {
        /// <summary>The notices sent to the user (a PFeedback row of the notice entity type), of the urgency when given, newest first.</summary>
        public IList<PNotice> GetListByUserUrgency(Guid userOID, string urgency)
        {
            var f = new Filter().And("x.PNoticeOID in (select fb.Entity from PFeedback fb where fb.UserID = :user and fb.EntityType = :type)", "user", userOID);
            f.Params["type"] = PFeedbackBll.NoticeEntityType;
            if (!string.IsNullOrEmpty(urgency)) f.And("x.Urgency = :urgency", "urgency", urgency);
            var jq = new JqGridParam { sidx = "SendTime desc" };
            return Find(ref jq, false, f);
        }
    }
}
