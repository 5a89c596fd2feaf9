using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITUserBll : IBaseBll<TUser>
    {
        IList<TUser> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, int partyType, string companyID, string branchID);
        IList<TUser> FindBranchPartyMembers(string keywords, string branchID);
        TUser GetUserByLoginId(string loginId);
        IList<TUser> FindListByDomainName(ref JqGridParam jqgridparam, string domainName);
        IList<TUser> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords, string companyID);
    }

    public class TUserBll : BaseBll<TUser>, ITUserBll
    {
        /// <summary>The users with the keywords, of the party type (when not 0), company and party branch when given.</summary>
        public IList<TUser> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, int partyType, string companyID, string branchID)
        {
            var f = KeyWords(keywords);
            if (partyType != 0) f.And("x.PartyType = :party", "party", partyType.ToString());
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            if (!string.IsNullOrEmpty(branchID)) f.And("x.PartyBranch_FK = :branch", "branch", Guid.Parse(branchID));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The users of the party branch with the keywords.</summary>
        public IList<TUser> FindBranchPartyMembers(string keywords, string branchID)
        {
            var jq = new JqGridParam();
            return Find(ref jq, false, KeyWords(keywords).And("x.PartyBranch_FK = :branch", "branch", Guid.Parse(branchID)));
        }
        /// <summary>The user who signs in with this login name (DomainName).</summary>
        public TUser GetUserByLoginId(string loginId)
        {
            return FindListByPropertyHql(new[] { "DomainName" }, new[] { loginId }, new[] { "=" }, "").FirstOrDefault();
        }

        public IList<TUser> FindListByDomainName(ref JqGridParam jqgridparam, string domainName)
        {
            return FindListByPropertyHql(ref jqgridparam, new[] { "DomainName" }, new[] { domainName }, new[] { "=" });
        }

        /// <summary>The users with the keywords, of the company companyID when given.</summary>
        public IList<TUser> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords, string companyID)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            return Find(ref jqgridparam, true, f);
        }
    }
}
