using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITUserBll : IBaseBll<TUser>
    {
        IList<TUser> FindPersonInChargeListForCenternOrg(string orgId);
        TUser GetUserByLoginId(string loginId);
        IList<TUser> FindListByDomainName(ref JqGridParam jqgridparam, string domainName);
        IList<TUser> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords, string companyID);
        IList<TUser> FindBranchPartyMembers(string companyId, string branchId);
        int GetAgeByBirthdate(DateTime birthdate);
    }

    public class TUserBll : BaseBll<TUser>, ITUserBll
    {
        /// <summary>The persons in charge of an organization: the users of the roles mapped to it as its main role.</summary>
        public IList<TUser> FindPersonInChargeListForCenternOrg(string orgId)
        {
            Guid org;
            if (!Guid.TryParse(orgId, out org)) return new List<TUser>();
            return Session.CreateQuery("select u.TUser_Fk from TRoleUserMap u where u.TRole_Fk.id in " +
                "(select o.TRole_Fk.id from TOrgRoleMap o where o.TOrganize_Fk.id = :org and o.IsMainRole = true)")
                .SetParameter("org", org).List<TUser>().Where(x => x != null).Distinct().ToList();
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

        /// <summary>The members of a party branch (PartyBranch_FK), and of a company (CompanyID) when one is given.</summary>
        public IList<TUser> FindBranchPartyMembers(string companyId, string branchId)
        {
            var names = new List<string>();
            var values = new List<string>();
            if (!string.IsNullOrEmpty(companyId)) { names.Add("CompanyID"); values.Add(companyId); }
            if (!string.IsNullOrEmpty(branchId)) { names.Add("PartyBranch_FK"); values.Add(branchId); }
            return FindListByPropertyHql(names.ToArray(), values.ToArray(), names.Select(n => "=").ToArray(), "");
        }

        /// <summary>Age in whole years on today's date.</summary>
        public int GetAgeByBirthdate(DateTime birthdate)
        {
            var age = DateTime.Today.Year - birthdate.Year;
            if (birthdate.Date > DateTime.Today.AddYears(-age)) age--;
            return age;
        }
    }
}
