using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITRoleBll : IBaseBll<TRole>
    {
        IList<TRole> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string idn);
        IList<TRole> FindListByRoleTypeCode(ref JqGridParam jqgridparam, string keywords, string idn, string roleTypeCode, string roleType);
        IList<TRole> FindTRoleListByTUserNot(Guid tUserOID, int firstResult, int maxResults, string orderBy, ref int total);
        IList<TRole> GetTRoleChildNodeTree(Guid tRoleOID, string roleType);
        bool isSuperAdmin(string tUserOID);
        IList<TRole> FindTRoleListByTUser(Guid tUserOID);
    }

    public class TRoleBll : BaseBll<TRole>, ITRoleBll
    {
        /// <summary>The roles of a tenant (IDN) with the keywords.</summary>
        public IList<TRole> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string idn)
        {
            return FindListByRoleTypeCode(ref jqgridparam, keywords, idn, null, null);
        }

        /// <summary>The roles of a tenant, a role type code and a role type (each when given), with the keywords.</summary>
        public IList<TRole> FindListByRoleTypeCode(ref JqGridParam jqgridparam, string keywords, string idn, string roleTypeCode, string roleType)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(idn)) f.And("x.IDN.id = :idn", "idn", int.Parse(idn));
            if (!string.IsNullOrEmpty(roleTypeCode)) f.And("x.RoleTypeCode = :code", "code", int.Parse(roleTypeCode));
            if (!string.IsNullOrEmpty(roleType)) f.And("x.RoleType = :type", "type", roleType);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The roles the user does not hold, a page of them (maxResults &lt; 0: all).</summary>
        public IList<TRole> FindTRoleListByTUserNot(Guid tUserOID, int firstResult, int maxResults, string orderBy, ref int total)
        {
            var all = Session.CreateQuery("from TRole x where x.TRoleOID not in (select m.TRole_Fk.id from TRoleUserMap m where m.TUser_Fk.id = :user) order by x.TRoleName")
                .SetParameter("user", tUserOID).List<TRole>();
            total = all.Count;
            return all.Skip(firstResult).Take(maxResults < 0 ? all.Count : maxResults).ToList();
        }

        /// <summary>The role and all roles below it (ParentId), of a role type when given, parents first.</summary>
        public IList<TRole> GetTRoleChildNodeTree(Guid tRoleOID, string roleType)
        {
            var all = Session.CreateQuery("from TRole x order by x.OrderNo, x.TRoleName").List<TRole>();
            var result = new List<TRole>();
            var root = all.FirstOrDefault(r => r.TRoleOID == tRoleOID);
            if (root == null) return result;
            var queue = new Queue<TRole>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var r = queue.Dequeue();
                if (result.Contains(r)) continue;
                if (string.IsNullOrEmpty(roleType) || r.RoleType == roleType || r == root) result.Add(r);
                foreach (var c in all.Where(c => c.ParentId == r.TRoleOID && c.TRoleOID != r.TRoleOID)) queue.Enqueue(c);
            }
            return result;
        }

        /// <summary>Whether the user holds a role of the root organization's tenant administrators (RoleCode "admin" or RoleTypeCode 0).</summary>
        public bool isSuperAdmin(string tUserOID)
        {
            return Convert.ToInt64(Session.CreateQuery("select count(*) from TRoleUserMap m where m.TUser_Fk.id = :user and (m.TRole_Fk.RoleCode = 'admin' or m.TRole_Fk.RoleTypeCode = 0)")
                .SetParameter("user", Guid.Parse(tUserOID)).UniqueResult()) > 0;
        }

        /// <summary>The roles the user belongs to (TRoleUserMap).</summary>
        public IList<TRole> FindTRoleListByTUser(Guid tUserOID)
        {
            return Session.CreateQuery("select m.TRole_Fk from TRoleUserMap m where m.TUser_Fk.id = :u and (m.DelFlag is null or m.DelFlag = false)")
                .SetParameter("u", tUserOID).List<TRole>();
        }
    }
}
