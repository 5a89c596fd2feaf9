/*
 * Finds exam questions for jqGrid, either by keywords with an optional class and type or by a list
 * of ids, and counts questions per class and per type. The lists go through BaseBll's KeyWords,
 * Filter and Find. The counts run an HQL group-by and copy its rows into a two-column DataTable
 * through Counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamQuestionBll : IBaseBll<KExamQuestion>
    {
        IList<KExamQuestion> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string quesClassId, string quesTypeId);
        IList<KExamQuestion> FindListByQuesIds(ref JqGridParam jqgridparam, string quesIds);
        DataTable GetQuesClassNum();
        DataTable GetQuesTypeNum();
    }

    public class KExamQuestionBll : BaseBll<KExamQuestion>, IKExamQuestionBll
    {
        /// <summary>The questions with the keywords, of the question class and of the question type when given.</summary>
        public IList<KExamQuestion> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string quesClassId, string quesTypeId)
        {
            var f = KeyWords(keywords);
            // Class ids are ints and type ids are Guids; text of the wrong form makes Parse throw.
            if (!string.IsNullOrEmpty(quesClassId)) f.And("x.QuesClassId.id = :quesClass", "quesClass", int.Parse(quesClassId));
            if (!string.IsNullOrEmpty(quesTypeId)) f.And("x.QuesTypeId.id = :quesType", "quesType", Guid.Parse(quesTypeId));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The questions whose ids are in the comma-separated list.</summary>
        public IList<KExamQuestion> FindListByQuesIds(ref JqGridParam jqgridparam, string quesIds)
        {
            // Parts are trimmed and empty ones dropped, so "3, 7," gives 3 and 7. A part that is
            // not a number throws.
            var ids = (quesIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())).ToList();
            var f = new Filter();
            // The leading 0 keeps the in-list valid when no ids are given, leaving "in (0)". For
            // "3, 7" the condition reads in (0,:q0,:q1) with q0=3 and q1=7.
            var names = new List<string> { "0" };
            for (int i = 0; i < ids.Count; i++) { names.Add(":q" + i); f.Params["q" + i] = ids[i]; }
            return Find(ref jqgridparam, true, f.And("x.QuestionId in (" + string.Join(",", names) + ")", null, null));
        }

        /// <summary>How many questions each question class has: QuesClassName, QuesClassNum.</summary>
        public DataTable GetQuesClassNum()
        {
            // Grouping by the class id as well as its name keeps two classes with the same name in
            // separate rows.
            return Counts("select q.QuesClassId.QuesClassName, count(q) from KExamQuestion q group by q.QuesClassId.QuesClassId, q.QuesClassId.QuesClassName", "QuesClassName", "QuesClassNum");
        }

        /// <summary>How many questions each question type has: QuesTypeName, QuesTypeNum.</summary>
        public DataTable GetQuesTypeNum()
        {
            return Counts("select q.QuesTypeId.QuesTypeName, count(q) from KExamQuestion q group by q.QuesTypeId.QuesTypeId, q.QuesTypeId.QuesTypeName", "QuesTypeName", "QuesTypeNum");
        }

        DataTable Counts(string hql, string nameColumn, string numColumn)
        {
            var table = new DataTable();
            table.Columns.Add(nameColumn);
            // The count is stored as long, and each HQL count is converted to Int64 when it is
            // added.
            table.Columns.Add(numColumn, typeof(long));
            foreach (object[] row in Session.CreateQuery(hql).List<object[]>()) table.Rows.Add(row[0], Convert.ToInt64(row[1]));
            return table;
        }
    }
}
