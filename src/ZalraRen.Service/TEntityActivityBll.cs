/*
 * Answers two questions about activities and roles: which activities a user reaches through any of
 * their roles, and which activities a role has not been given, counted in full and then paged in
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityActivityBll : IBaseBll<TEntityActivity>
    {
        IList<TEntityActivity> GetTEntityAvtivityMenuByUserOID(Guid userOID, string entityActivityLevel);
        IList<TEntityActivity> FindTEntityActivityListByTRoleNot(Guid tRoleOID, int firstResult, int maxResults, string orderBy, out int total);
    }

    public class TEntityActivityBll : BaseBll<TEntityActivity>, ITEntityActivityBll
    {
        /// <summary>The menu rows (activities with a page) that the user's roles are mapped to.</summary>
        public IList<TEntityActivity> GetTEntityAvtivityMenuByUserOID(Guid userOID, string entityActivityLevel)
        {
            // Joins role-activity maps to the user's role memberships; distinct removes the
            // repeats a user gets when two of their roles map the same activity.
            return Session.CreateQuery("select distinct a from TRoleEntityMap m, TRoleUserMap u, TEntityActivity a " +
                "where m.TRole_Fk.id = u.TRole_Fk.id and u.TUser_Fk.id = :user and a.id = m.TModule_Fk.id order by a.OrderNo")
                .SetParameter("user", userOID).List<TEntityActivity>();
        }
        /// <summary>The activities not given to the role, a page of them (maxResults &lt; 0: all).</summary>
        public IList<TEntityActivity> FindTEntityActivityListByTRoleNot(Guid tRoleOID, int firstResult, int maxResults, string orderBy, out int total)
        {
            // The whole unmapped set is loaded, ordered by OrderNo, before any paging.
            var all = Session.CreateQuery("from TEntityActivity x where x.TEntityActivityOID not in (select m.TModule_Fk.id from TRoleEntityMap m where m.TRole_Fk.id = :role) order by x.OrderNo")
                .SetParameter("role", tRoleOID).List<TEntityActivity>();
            // total counts every unmapped activity, not only the returned page.
            total = all.Count;
            // With 25 rows, firstResult 10 and maxResults 10 this returns rows 10 to 19; a
            // negative maxResults takes everything from firstResult on.
            return all.Skip(firstResult).Take(maxResults < 0 ? all.Count : maxResults).ToList();
        }
    }
}
