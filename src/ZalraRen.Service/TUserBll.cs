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
    }
}
