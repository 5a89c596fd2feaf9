using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPFeedbackBll : IBaseBll<PFeedback>
    {
        IList<PFeedback> FindListByEntityTypeAndUser(ref JqGridParam jqgridparam, string entityTypeCode, string userOID, string keywords);
    }

    public class PFeedbackBll : BaseBll<PFeedback>, IPFeedbackBll
    {
        /// <summary>The entity type of notices (TEntityType, EntityTypeCode 3), as PNoticeController writes it.</summary>
        public static readonly Guid NoticeEntityType = Guid.Parse("39baa4ea-231c-473a-bae4-2171f9b75462");

        /// <summary>
        /// The feedback rows of the user for entities of one type, named by its TEntityType code (or its id),
        /// with the keywords, newest first.
        /// </summary>
        public IList<PFeedback> FindListByEntityTypeAndUser(ref JqGridParam jqgridparam, string entityTypeCode, string userOID, string keywords)
        {
            var f = KeyWords(keywords).And("x.UserID = :user", "user", Guid.Parse(userOID));
            Guid type;
            if (Guid.TryParse(entityTypeCode, out type)) f.And("x.EntityType = :type", "type", type);
            else f.And("x.EntityType in (select t.TEntityTypeOID from TEntityType t where t.EntityTypeCode = :code)", "code", entityTypeCode);
            if (string.IsNullOrEmpty(jqgridparam.sidx)) jqgridparam.sidx = "Sys_CreateTime desc";
            return Find(ref jqgridparam, true, f);
        }
    }
}
