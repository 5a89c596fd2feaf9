/*
 * Builds DataSet reports over PPropaganda submissions: the distinct author ids of a company or
 * department, and one author's submission count with the names taken from the latest submission.
 */
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPPropagandaBll : IBaseBll<PPropaganda>
    {
        DataSet FindDistinctAuthorList(string deptID, string companyID);
        DataSet FindAuthorAndNumber(string startTime, string endTime, string authorID);
    }

    public class PPropagandaBll : BaseBll<PPropaganda>, IPPropagandaBll
    {
        /// <summary>One row per author (AuthorID) of the company's submissions, of the department when given.</summary>
        public DataSet FindDistinctAuthorList(string deptID, string companyID)
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(deptID)) f.And("x.DeptID = :dept", "dept", Guid.Parse(deptID));
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            var q = Session.CreateQuery("select distinct x.AuthorID from PPropaganda x where " + f.Hql);
            // Every named parameter collected by the Filter has to be bound to the HQL query, or
            // the query cannot run.
            foreach (var p in f.Params) q.SetParameter(p.Key, p.Value);
            var t = new DataTable();
            t.Columns.Add("AuthorID");
            // Each id is stored as a string in the single AuthorID column.
            foreach (var id in q.List<Guid>()) t.Rows.Add(id.ToString());
            var ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        /// <summary>
        /// The author's submissions in startTime..endTime when given: one row of number, AuthorID, Author,
        /// DeptName, DeptID (names of the latest submission).
        /// </summary>
        public DataSet FindAuthorAndNumber(string startTime, string endTime, string authorID)
        {
            var f = new Filter().And("x.AuthorID = :author", "author", Guid.Parse(authorID));
            // Both bounds are inclusive and keep the given time of day.
            if (!string.IsNullOrEmpty(startTime)) f.And("x.SubmitTime >= :st", "st", DateTime.Parse(startTime));
            if (!string.IsNullOrEmpty(endTime)) f.And("x.SubmitTime <= :et", "et", DateTime.Parse(endTime));
            var jq = new JqGridParam { sidx = "SubmitTime desc" };
            var list = Find(ref jq, false, f);
            // Rows come newest first, so the first is the latest in the range; when none fall in
            // range, the author's latest submission from any time supplies the names, and when the
            // author has none at all, the name columns are empty strings.
            var last = list.FirstOrDefault() ?? FindListByPropertyHql(new[] { "AuthorID" }, new[] { authorID }, new[] { "=" }, "SubmitTime desc").FirstOrDefault();
            var t = new DataTable();
            foreach (var c in new[] { "number", "AuthorID", "Author", "DeptName", "DeptID" }) t.Columns.Add(c);
            // number is the count of rows found in the range, and it can be 0 while the names come
            // from an older submission.
            t.Rows.Add(list.Count, authorID, last == null ? "" : last.Author, last == null ? "" : last.DeptName, last == null ? "" : last.DeptID.ToString());
            var ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }
    }
}
