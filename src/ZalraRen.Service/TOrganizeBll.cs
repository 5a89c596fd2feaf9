/*
 * Serves the organization tree. It covers filtered grid and dropdown queries, an in-memory
 * breadth-first walk of descendants, the paged list of organizations a user is not mapped to, and
 * the lookup of a company's unit. The FindOrgsByOrganizeType overloads and GetAllOrgByTypeForDdl
 * all end in the four-argument form, passing empty strings for absent criteria. Branch creates a
 * child that copies the parent's tenant and classification fields. Merge repoints children, user
 * mappings and role mappings to the parent, then deletes the node and flushes the session so all
 * changes reach the database together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrganizeBll : IBaseBll<TOrganize>
    {
        IList<TOrganize> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string idn);
        IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode);
        IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode, string organizeLevel);
        IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode, string organizeLevel, string companyID);
        IList<TOrganize> GetAllOrgByTypeForDdl(string organizeType, string organizeCode, string organizeLevel);
        IList<TOrganize> GetTOrganizeChildNodeTree(Guid tOrganizeOID);
        IList<TOrganize> FindTOrganizeListByTUserNot(Guid tUserOID, int firstResult, int maxResults, string orderBy, ref int total);
        Guid? FindCurrentDW(Guid companyID);
        void Branch(Guid tOrganizeOID, string name, Guid userID);
        void Merge(Guid tOrganizeOID);
    }

    public class TOrganizeBll : BaseBll<TOrganize>, ITOrganizeBll
    {
        /// <summary>The organizations of a tenant (IDN) with the keywords.</summary>
        public IList<TOrganize> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string idn)
        {
            var f = KeyWords(keywords);
            // The tenant key is parsed as an int, unlike the GUID keys elsewhere, so a non-numeric
            // idn throws FormatException.
            if (!string.IsNullOrEmpty(idn)) f.And("x.IDN.id = :idn", "idn", int.Parse(idn));
            return Find(ref jqgridparam, true, f);
        }

        public IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode)
        {
            return FindOrgsByOrganizeType(organizeType, organizeCode, "", "");
        }

        public IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode, string organizeLevel)
        {
            return FindOrgsByOrganizeType(organizeType, organizeCode, organizeLevel, "");
        }

        /// <summary>The organizations of a type, code and level (each when given), of a company when given, in order.</summary>
        public IList<TOrganize> FindOrgsByOrganizeType(string organizeType, string organizeCode, string organizeLevel, string companyID)
        {
            // Starts from an empty Filter rather than KeyWords, so no keyword matching applies.
            // With all four arguments empty, no condition is added.
            var f = new Filter();
            if (!string.IsNullOrEmpty(organizeType)) f.And("x.OrganizeType = :type", "type", organizeType);
            if (!string.IsNullOrEmpty(organizeCode)) f.And("x.OrganizeCode = :code", "code", organizeCode);
            if (!string.IsNullOrEmpty(organizeLevel)) f.And("x.OrganizeLevel = :level", "level", organizeLevel);
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            // Only the sort column is set on this local grid object, so callers cannot page or
            // re-sort these results.
            var jq = new JqGridParam { sidx = "OrderNo" };
            return Find(ref jq, false, f);
        }

        public IList<TOrganize> GetAllOrgByTypeForDdl(string organizeType, string organizeCode, string organizeLevel)
        {
            return FindOrgsByOrganizeType(organizeType, organizeCode, organizeLevel, "");
        }

        /// <summary>The organization and all organizations below it, parents before their children.</summary>
        public IList<TOrganize> GetTOrganizeChildNodeTree(Guid tOrganizeOID)
        {
            // Every organization is loaded once and the tree is walked in memory, so the cost
            // follows the whole table rather than the subtree.
            var all = Session.CreateQuery("from TOrganize x order by x.OrderNo, x.OrgName").List<TOrganize>();
            var result = new List<TOrganize>();
            var root = all.FirstOrDefault(o => o.TOrganizeOID == tOrganizeOID);
            // An unknown id yields an empty list, not an exception.
            if (root == null) return result;
            var queue = new Queue<TOrganize>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var o = queue.Dequeue();
                // Skipping nodes already collected stops the walk from looping when ParentId links
                // form a cycle.
                if (result.Contains(o)) continue;
                result.Add(o);
                // A node recorded as its own parent is not enqueued again. Children are enqueued
                // in the query's OrderNo, OrgName order. For example, root A with children B and
                // C, where B has child D, gives A, B, C, D.
                foreach (var c in all.Where(c => c.ParentId == o.TOrganizeOID && c.TOrganizeOID != o.TOrganizeOID)) queue.Enqueue(c);
            }
            return result;
        }

        /// <summary>The organizations the user is not assigned to (TOrgUserMap), a page of them (maxResults &lt; 0: all).</summary>
        public IList<TOrganize> FindTOrganizeListByTUserNot(Guid tUserOID, int firstResult, int maxResults, string orderBy, ref int total)
        {
            // The subquery excludes every organization the user has any TOrgUserMap row for,
            // whatever that row's DelFlag. The order is fixed here and does not depend on the
            // orderBy argument.
            var all = Session.CreateQuery("from TOrganize x where x.TOrganizeOID not in (select m.TOrganize_Fk.id from TOrgUserMap m where m.TUser_Fk.id = :user) order by x.OrderNo, x.OrgName")
                .SetParameter("user", tUserOID).List<TOrganize>();
            // total is the full count before paging, so a pager can show how many pages exist.
            total = all.Count;
            // Paging happens in memory after all rows are loaded. With 35 rows, firstResult 20 and
            // maxResults 10 return rows 21 to 30 with total 35. A negative maxResults takes every
            // row from firstResult on.
            return all.Skip(firstResult).Take(maxResults < 0 ? all.Count : maxResults).ToList();
        }

        /// <summary>The company's unit (its organization of type 2, code 1), null when it has none.</summary>
        public Guid? FindCurrentDW(Guid companyID)
        {
            // Property names, string values and operators are passed as parallel arrays matched by
            // position, with the company GUID given in its text form.
            var list = FindListByPropertyHql(new[] { "CompanyID", "OrganizeType", "OrganizeCode" }, new[] { companyID.ToString(), "2", "1" }, new[] { "=", "=", "=" }, "");
            // With several matches, the first row returned is used. With none, the result is null.
            return list.Count > 0 ? list.First().TOrganizeOID : (Guid?)null;
        }

        /// <summary>A new organization named name below the organization, of its type, level and company.</summary>
        public void Branch(Guid tOrganizeOID, string name, Guid userID)
        {
            // A missing parent or an empty name throws ArgumentException before anything is
            // created.
            var parent = Get(tOrganizeOID);
            if (parent == null) throw new ArgumentException("no organization " + tOrganizeOID);
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("name");
            // The new node starts enabled and active, with userID as both creator and editor and
            // the local time as both timestamps.
            var o = new TOrganize
            {
                TOrganizeOID = Guid.NewGuid(),
                OrgName = name,
                ParentId = parent.TOrganizeOID,
                CompanyID = parent.CompanyID,
                IDN = parent.IDN,
                OrganizeType = parent.OrganizeType,
                OrganizeCode = parent.OrganizeCode,
                OrganizeLevel = parent.OrganizeLevel,
                RootOrgOID = parent.RootOrgOID,
                Enable = true,
                TOrganize_Flag = true,
                TOrganize_ActiveFlag = true,
                CreateTime = DateTime.Now,
                CreateUserId = userID,
                EditDate = DateTime.Now,
                EditUserId = userID,
            };
            // Nothing checks for an existing sibling of the same name, so calling twice with one
            // name creates two organizations.
            SaveOrUpdate(o);
        }

        /// <summary>Merges the organization into its parent: its children, users and roles move there, and it is deleted.</summary>
        public void Merge(Guid tOrganizeOID)
        {
            var o = Get(tOrganizeOID);
            if (o == null) throw new ArgumentException("no organization " + tOrganizeOID);
            // A node whose ParentId matches no organization stops here with ArgumentException
            // before anything is changed.
            var parent = Get(o.ParentId);
            if (parent == null) throw new ArgumentException("the organization has no parent to merge into");
            // Children and mappings are repointed by changing the loaded objects. The session
            // tracks these changes and writes them at the Flush below.
            foreach (var c in FindListByPropertyHql(new[] { "ParentId" }, new[] { o.TOrganizeOID.ToString() }, new[] { "=" }, ""))
                c.ParentId = parent.TOrganizeOID;
            foreach (var m in Session.CreateQuery("from TOrgUserMap m where m.TOrganize_Fk.id = :org").SetParameter("org", o.TOrganizeOID).List<TOrgUserMap>())
                m.TOrganize_Fk = parent;
            foreach (var m in Session.CreateQuery("from TOrgRoleMap m where m.TOrganize_Fk.id = :org").SetParameter("org", o.TOrganizeOID).List<TOrgRoleMap>())
                m.TOrganize_Fk = parent;
            // Deletion comes after the reassignments, so no child or mapping is left pointing at
            // the removed organization. Flush then sends the updates and the delete to the
            // database.
            Session.Delete(o);
            Session.Flush();
        }
    }
}
