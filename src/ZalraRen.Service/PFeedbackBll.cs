using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPFeedbackBll : IBaseBll<PFeedback>
    {
        IList<PFeedback> FindListByEntityTypeAndUser(ref JqGridParam jqgridparam, string entityTypeCode, string userOID, string isJoined);
    }

    public class PFeedbackBll : BaseBll<PFeedback>, IPFeedbackBll
    {
        /// <summary>The entity type of notices (TEntityType, EntityTypeCode 3), as PNoticeController writes it.</summary>
        public static readonly Guid NoticeEntityType = Guid.Parse("39baa4ea-231c-473a-bae4-2171f9b75462");

        /// <summary>The feedback rows whose text contains the keywords, or of the record (a meeting ...) whose id the keywords are.</summary>
        public override IList<PFeedback> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords)
        {
            Guid entity;
            if (Guid.TryParse(keywords, out entity))
                return FindListByFK(ref jqgridparam, PFeedback.PropertyNameEntity, keywords);
            return base.FindListByKeyWords(ref jqgridparam, keywords);
        }

        /// <summary>
        /// The feedback rows (attendance, sign-ups) on records of the entity type whose EntityTypeCode is given
        /// (1 meetings), of the user when given, and only the checked-in ones when isJoined is "1".
        /// </summary>
        public IList<PFeedback> FindListByEntityTypeAndUser(ref JqGridParam jqgridparam, string entityTypeCode, string userOID, string isJoined)
        {
            var f = new Filter().And("x.EntityType in (select t.TEntityTypeOID from TEntityType t where t.EntityTypeCode = :code)", "code", entityTypeCode);
            if (!string.IsNullOrEmpty(userOID)) f.And("x.UserID = :user", "user", Guid.Parse(userOID));
            if (isJoined == "1") f.And("x.IsJoined = true", null, null);
            return Find(ref jqgridparam, true, f);
        }
    }
}
