using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITUserBll : IBaseBll<TUser>
    {
        TUser GetUserByLoginId(string loginId);
        TUser UserValidateByDomainName(string domainName);
        IList<TUser> FindListByDomainName(ref JqGridParam jqgridparam, string domainName);
        IList<TUser> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, int partyTypePara, string companyID);
        IList<TUser> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, int partyTypePara, string companyID, string partyBranchID);
        IList<TUser> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords, string companyID);
        IList<TUser> SearchListByPara(ref JqGridParam jqgridparam, string keywords, string partyStage, string partyBranchID, string companyID);
        IList<TUser> FindMemberList(ref JqGridParam jqgridparam, string keywords, Guid? orgID);
        IList<TUser> FindUserListByOrg(ref JqGridParam jqgridparam, string keywords, Guid orgID);
        IList<TUser> FindBranchPartyMembers(string companyID, string partyBranchID);
        IList<TUser> FindTUserListByTRoleNot(Guid tRoleOID, int firstResult, int maxResults, string orderBy, out int total);
        IList<TUser> FindPersonInChargeListForCenternOrg(string tOrganizeOID);
        IList<TUser> GetExportData(string[] ids, Guid companyID);
        IList<int> GetPartyMemberAgeRange(string companyID);
        int GetIDNUserCount(string idn, string isRPCPartyMember, string partyType, string workStatus);
        int GetIDNNonRPCParytyCount(string companyID);
        int CountMemberByGender(string companyID, string gender);
        int CountMemberEduByEduType(string companyID, string eduBackground);
        int GetAgeByBirthdate(DateTime birthdate);
        string getUserNamesBysOIDList(string userOIDs);
    }

    public class TUserBll : BaseBll<TUser>, ITUserBll
    {
        /// <summary>Deletes the users with the given ids, and their role and organization assignments, which name them.</summary>
        public override int IListDelete(string ids)
        {
            foreach (var id in (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                foreach (var map in new[] { "TRoleUserMap", "TOrgUserMap" })
                    Session.CreateQuery("delete from " + map + " m where m.TUser_Fk.id = :u").SetParameter("u", Guid.Parse(id.Trim())).ExecuteUpdate();
            return base.IListDelete(ids);
        }

        /// <summary>The user who signs in with this login name (DomainName, or the Account a tenant's admin is given).</summary>
        public TUser GetUserByLoginId(string loginId)
        {
            var jq = new JqGridParam();
            return Find(ref jq, false, new Filter().And("(x.DomainName = :login or x.Account = :login)", "login", loginId ?? "")).FirstOrDefault();
        }

        /// <summary>The user whose WeChat Work user id is his login name (DomainName); null for none or a blank name.</summary>
        public TUser UserValidateByDomainName(string domainName)
        {
            return string.IsNullOrEmpty(domainName) ? null : GetUserByLoginId(domainName);
        }

        public IList<TUser> FindListByDomainName(ref JqGridParam jqgridparam, string domainName)
        {
            return FindListByPropertyHql(ref jqgridparam, new[] { "DomainName" }, new[] { domainName }, new[] { "=" });
        }

        /// <summary>
        /// The register a partyTypePara names: 1 party members (IsRPCPartyMem), 2 members of other
        /// parties (a PartyType, not party members), 3 the youth commando team, 4 the reserve, 5 union
        /// members; any other value: all users.
        /// </summary>
        static void PartyTypeFilter(Filter f, int partyTypePara)
        {
            switch (partyTypePara)
            {
                case 1: f.And("x.IsRPCPartyMem = true", null, null); break;
                case 2: f.And("(x.IsRPCPartyMem is null or x.IsRPCPartyMem = false) and x.PartyType is not null and x.PartyType <> ''", null, null); break;
                case 3: f.And("x.IsYouthCommandos = true", null, null); break;
                case 4: f.And("x.IsReserve = true", null, null); break;
                case 5: f.And("x.IsUnionMem = true", null, null); break;
            }
        }

        static void IdFilter(Filter f, string property, string id)
        {
            if (!string.IsNullOrEmpty(id)) f.And("x." + property + " = :" + property, property, Guid.Parse(id));
        }

        /// <summary>The users of a register (see PartyTypeFilter) with the keywords, in the company when one is given.</summary>
        public IList<TUser> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, int partyTypePara, string companyID)
        {
            return FindListByForeignKeys(ref jqgridparam, keywords, partyTypePara, companyID, null);
        }

        /// <summary>The same, in one party branch when one is given.</summary>
        public IList<TUser> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, int partyTypePara, string companyID, string partyBranchID)
        {
            var f = KeyWords(keywords);
            PartyTypeFilter(f, partyTypePara);
            IdFilter(f, "CompanyID", companyID);
            IdFilter(f, "PartyBranch_FK", partyBranchID);
            return Find(ref jqgridparam, true, f);
        }

        public IList<TUser> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords, string companyID)
        {
            var f = KeyWords(keywords);
            IdFilter(f, "CompanyID", companyID);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The users at a stage of the admission (PartyStage: JJFZ, FZDX, YBDY ...), in a branch and a company when given.</summary>
        public IList<TUser> SearchListByPara(ref JqGridParam jqgridparam, string keywords, string partyStage, string partyBranchID, string companyID)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(partyStage)) f.And("x.PartyStage = :stage", "stage", partyStage);
            IdFilter(f, "PartyBranch_FK", partyBranchID);
            IdFilter(f, "CompanyID", companyID);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The users of a unit: its company's users and those of its departments or branches.</summary>
        public IList<TUser> FindMemberList(ref JqGridParam jqgridparam, string keywords, Guid? orgID)
        {
            var f = KeyWords(keywords);
            if (orgID.HasValue) f.And("(x.CompanyID = :org or x.DeptID = :org or x.PartyBranch_FK = :org)", "org", orgID.Value);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The users assigned to the organization (TOrgUserMap) or with it as their department.</summary>
        public IList<TUser> FindUserListByOrg(ref JqGridParam jqgridparam, string keywords, Guid orgID)
        {
            var f = KeyWords(keywords);
            f.And("(x.DeptID = :org or x.TUserOID in (select m.TUser_Fk.id from TOrgUserMap m where m.TOrganize_Fk.id = :org))", "org", orgID);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The party members of a company and/or a party branch.</summary>
        public IList<TUser> FindBranchPartyMembers(string companyID, string partyBranchID)
        {
            var jq = new JqGridParam();
            return FindListByForeignKeys(ref jq, null, 1, companyID, partyBranchID);
        }

        /// <summary>The users not holding the role, a page of them (maxResults &lt; 0: all).</summary>
        public IList<TUser> FindTUserListByTRoleNot(Guid tRoleOID, int firstResult, int maxResults, string orderBy, out int total)
        {
            var q = Session.CreateQuery("from TUser x where x.TUserOID not in (select m.TUser_Fk.id from TRoleUserMap m where m.TRole_Fk.id = :role) order by x.UserName")
                .SetParameter("role", tRoleOID);
            var all = q.List<TUser>();
            total = all.Count;
            return all.Skip(firstResult).Take(maxResults < 0 ? all.Count : maxResults).ToList();
        }

        /// <summary>The persons in charge of an organization: the users holding one of its main roles (TOrgRoleMap.IsMainRole).</summary>
        public IList<TUser> FindPersonInChargeListForCenternOrg(string tOrganizeOID)
        {
            return Session.CreateQuery("select distinct u.TUser_Fk from TRoleUserMap u, TOrgRoleMap r where u.TRole_Fk.id = r.TRole_Fk.id and r.TOrganize_Fk.id = :org and r.IsMainRole = true")
                .SetParameter("org", Guid.Parse(tOrganizeOID)).List<TUser>();
        }

        /// <summary>The users with these ids in the company; all of the company's users when no id is given.</summary>
        public IList<TUser> GetExportData(string[] ids, Guid companyID)
        {
            var keys = ids.Where(i => !string.IsNullOrWhiteSpace(i)).Select(i => Guid.Parse(i.Trim())).ToList();
            var f = new Filter().And("x.CompanyID = :company", "company", companyID);
            if (keys.Count > 0) f.And("x.TUserOID in (:ids)", "ids", keys);
            var q = Session.CreateQuery("from TUser x where " + f.Hql + " order by x.UserName");
            foreach (var p in f.Params)
            {
                if (p.Value is List<Guid>) q.SetParameterList(p.Key, (List<Guid>)p.Value); else q.SetParameter(p.Key, p.Value);
            }
            return q.List<TUser>();
        }

        IList<TUser> PartyMembers(string companyID)
        {
            var jq = new JqGridParam();
            return FindListByForeignKeys(ref jq, null, 1, companyID, null);
        }

        /// <summary>The party members by age: up to 30, 31-40, 41-50, 51-60, over 60.</summary>
        public IList<int> GetPartyMemberAgeRange(string companyID)
        {
            var counts = new int[5];
            foreach (var u in PartyMembers(companyID).Where(u => u.CalendarBirth.HasValue))
            {
                int age = GetAgeByBirthdate(u.CalendarBirth.Value);
                counts[age <= 30 ? 0 : age <= 40 ? 1 : age <= 50 ? 2 : age <= 60 ? 3 : 4]++;
            }
            return counts.ToList();
        }

        /// <summary>The tenant's users who are (isRPCPartyMember "1") or are not ("0") party members, of a party type and a work status when given.</summary>
        public int GetIDNUserCount(string idn, string isRPCPartyMember, string partyType, string workStatus)
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(idn)) f.And("x.IDN = :idn", "idn", int.Parse(idn));
            if (isRPCPartyMember == "1") f.And("x.IsRPCPartyMem = true", null, null);
            if (isRPCPartyMember == "0") f.And("(x.IsRPCPartyMem is null or x.IsRPCPartyMem = false)", null, null);
            if (!string.IsNullOrEmpty(partyType)) f.And("x.PartyType = :type", "type", partyType);
            if (!string.IsNullOrEmpty(workStatus)) f.And("x.WorkStatus = :status", "status", workStatus);
            var jq = new JqGridParam();
            return Find(ref jq, false, f).Count;
        }

        /// <summary>The members of other parties (register 2), in the company when given.</summary>
        public int GetIDNNonRPCParytyCount(string companyID)
        {
            var jq = new JqGridParam();
            return FindListByForeignKeys(ref jq, null, 2, companyID, null).Count;
        }

        public int CountMemberByGender(string companyID, string gender)
        {
            return PartyMembers(companyID).Count(u => u.Gender == gender);
        }

        public int CountMemberEduByEduType(string companyID, string eduBackground)
        {
            return PartyMembers(companyID).Count(u => u.EduBackground == eduBackground);
        }

        /// <summary>Full years of age today.</summary>
        public int GetAgeByBirthdate(DateTime birthdate)
        {
            var today = DateTime.Today;
            int age = today.Year - birthdate.Year;
            if (birthdate.Date > today.AddYears(-age)) age--;
            return age;
        }

        /// <summary>The names of the users whose ids are listed (comma-separated), joined with commas.</summary>
        public string getUserNamesBysOIDList(string userOIDs)
        {
            var names = new List<string>();
            foreach (var id in (userOIDs ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Guid g;
                var u = Guid.TryParse(id.Trim(), out g) ? Get(g) : null;
                if (u != null) names.Add(u.UserName);
            }
            return string.Join(",", names);
        }
    }
}
