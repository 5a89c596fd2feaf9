using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPConversationBll : IBaseBll<PConversation>
    {
        IList<PConversation> FindListForCompany(JqGridParam jqgridparam, string keywords, string companyId, string talkedUserType, string orgId);
    }

    public class PConversationBll : BaseBll<PConversation>, IPConversationBll
    {
        /// <summary>
        /// The talks of the company with the keywords, of the talked-to type and of the organization or party
        /// branch orgId when they are given.
        /// </summary>
        public IList<PConversation> FindListForCompany(JqGridParam jqgridparam, string keywords, string companyId, string talkedUserType, string orgId)
        {
            var f = KeyWords(keywords).And("x.CompanyID = :company", "company", Guid.Parse(companyId));
            if (!string.IsNullOrEmpty(talkedUserType)) f.And("x.TalkedUserType = :type", "type", talkedUserType);
            if (!string.IsNullOrEmpty(orgId)) f.And("(x.OrgID = :org or x.PartyBranchID = :org)", "org", Guid.Parse(orgId));
            return Find(ref jqgridparam, true, f);
        }
    }
}
