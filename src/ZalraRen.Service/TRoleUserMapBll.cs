using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITRoleUserMapBll : IBaseBll<TRoleUserMap>
    {
        IList<TRoleUserMap> FindListByFKTUser_FkKeys(ref JqGridParam jqgridparam, string tUserOID);
        IList<TRoleUserMap> FindListByFKTRole_FkKeys(ref JqGridParam jqgridparam, string tRoleOID);
        IList<TRoleUserMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tRole_Fk, string tUser_Fk);
        IList<TRoleUserMap> FindCommitteeAndMemberList(string tOrganizeOID);
        IList<TRole> FindRolesByUserOID(string tUserOID, string roleTypeCode, string delFlag);
    }

    public class TRoleUserMapBll : BaseBll<TRoleUserMap>, ITRoleUserMapBll
    {
        public IList<TRoleUserMap> FindListByFKTUser_FkKeys(ref JqGridParam jqgridparam, string tUserOID)
        {
            return FindListByFK(ref jqgridparam, "TUser_Fk", tUserOID);
        }
        public IList<TRoleUserMap> FindListByFKTRole_FkKeys(ref JqGridParam jqgridparam, string tRoleOID)
        {
            return FindListByFK(ref jqgridparam, "TRole_Fk", tRoleOID);
        }

        /// <summary>The assignments of a role and/or a user (each when given), with the keywords.</summary>
        public IList<TRoleUserMap> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tRole_Fk, string tUser_Fk)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(tRole_Fk)) f.And("x.TRole_Fk.id = :role", "role", Guid.Parse(tRole_Fk));
            if (!string.IsNullOrEmpty(tUser_Fk)) f.And("x.TUser_Fk.id = :user", "user", Guid.Parse(tUser_Fk));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>
        /// The committee of a party organization: the users holding its roles (roles whose OrganizeID is the
        /// organization, or mapped to it by TOrgRoleMap), in role order.
        /// </summary>
        public IList<TRoleUserMap> FindCommitteeAndMemberList(string tOrganizeOID)
        {
            return Session.CreateQuery("select m from TRoleUserMap m where m.TRole_Fk.OrganizeID = :org " +
                "or m.TRole_Fk.id in (select r.TRole_Fk.id from TOrgRoleMap r where r.TOrganize_Fk.id = :org) order by m.OrderNo")
                .SetParameter("org", Guid.Parse(tOrganizeOID)).List<TRoleUserMap>();
        }

        /// <summary>The user's roles of a role type (TRole.RoleTypeCode), whose map's DelFlag is the given one ("0" = not deleted).</summary>
        public IList<TRole> FindRolesByUserOID(string tUserOID, string roleTypeCode, string delFlag)
        {
            return Session.CreateQuery("select m.TRole_Fk from TRoleUserMap m where m.TUser_Fk.id = :u and m.TRole_Fk.RoleTypeCode = :t and coalesce(m.DelFlag, false) = :d")
                .SetParameter("u", Guid.Parse(tUserOID)).SetParameter("t", int.Parse(roleTypeCode)).SetParameter("d", delFlag == "1").List<TRole>();
        }
    }
}
