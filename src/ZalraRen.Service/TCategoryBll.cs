/*
 * Walks the category tree in memory: loads every category, then collects the given node and all
 * its descendants by following ParentId level by level. Also offers a keyword grid query filtered
 * by IDN.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITCategoryBll : IBaseBll<TCategory>
    {
        IList<TCategory> GetTCategoryChildNodeTree(Guid tCategoryOID, object filter);
        IList<TCategory> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string IDN);
    }

    public class TCategoryBll : BaseBll<TCategory>, ITCategoryBll
    {

        /// <summary>The category and all the categories below it (by ParentId).</summary>
        public IList<TCategory> GetTCategoryChildNodeTree(Guid tCategoryOID, object filter)
        {
            var all = FindAll().ToList();
            // An unknown id yields an empty list, so the loop below runs zero times and the result
            // is empty.
            var result = all.Where(c => c.TCategoryOID == tCategoryOID).ToList();
            // result grows while the loop runs, so each appended child is scanned in turn for its
            // own children: the root at index 0 adds its children, those add theirs, giving
            // breadth-first order. The Contains check stops a node being added twice, and
            // excluding the root stops a cycle leading back to it.
            for (int i = 0; i < result.Count; i++)
                result.AddRange(all.Where(c => c.ParentId == result[i].TCategoryOID && c.TCategoryOID != tCategoryOID && !result.Contains(c)));
            return result;
        }
        /// <summary>The rows with the keywords, of the IDN given (all when it is empty).</summary>
        public IList<TCategory> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string IDN)
        {
            var f = KeyWords(keywords);
            // IDN is parsed as an int, so a non-numeric value throws; empty applies no IDN filter.
            if (!string.IsNullOrEmpty(IDN)) f.And("x.IDN.id = :fk", "fk", int.Parse(IDN));
            return Find(ref jqgridparam, true, f);
        }
    }
}
