using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKExamTestCardBll : IBaseBll<KExamTestCard>
    {
        IList<KExamTestCard> FindListByPaperId(ref JqGridParam jqgridparam, string paperId);
        IList<KExamTestCard> FindListByPaperIdSortByScore(string paperId);
        IList<KExamTestCard> FindListBySearchKeyword(ref JqGridParam jqgridparam, string testTitle, string userName, string departmentId, string specialityId);
        IList<KExamTestCard> GetAvailableTestCard(ref JqGridParam jqgridparam, Guid userId, string isSubmit);
        IList<KExamTestCard> GetDeptAnsweredTestCard(ref JqGridParam jqgridparam, string paperId, object deptId, string isSubmit);
        IList<KExamTestCard> GetMarkTestCard(ref JqGridParam jqgridparam, Guid teacherId);
        DataTable GetDataTableOfScoreAnalysisByPaperId(string paperId);
    }

    public class KExamTestCardBll : BaseBll<KExamTestCard>, IKExamTestCardBll
    {
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary>The answer cards of a paper.</summary>
        public IList<KExamTestCard> FindListByPaperId(ref JqGridParam jqgridparam, string paperId)
        {
            return Find(ref jqgridparam, true, ByPaper(new Filter(), paperId));
        }

        /// <summary>The answer cards of a paper (of all papers for "", of one user for a user id), lowest score first.</summary>
        public IList<KExamTestCard> FindListByPaperIdSortByScore(string paperId)
        {
            var jq = new JqGridParam { sidx = "Score", sord = "asc" };
            int id;
            Guid user;
            var f = new Filter();
            if (Guid.TryParse(paperId, out user)) f.And("x.UserId = :user", "user", user);
            else if (!string.IsNullOrEmpty(paperId)) f.And("x.PaperId = :paper", "paper", int.TryParse(paperId, out id) ? id : -1);
            return Find(ref jq, false, f);
        }

        /// <summary>The answer cards whose title and user name contain the texts, of the department when given.</summary>
        public IList<KExamTestCard> FindListBySearchKeyword(ref JqGridParam jqgridparam, string testTitle, string userName, string departmentId, string specialityId)
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(testTitle)) f.And("x.TestTitle like :title", "title", "%" + testTitle + "%");
            if (!string.IsNullOrEmpty(userName)) f.And("x.UserName like :user", "user", "%" + userName + "%");
            if (!string.IsNullOrEmpty(departmentId)) f.And("x.DeptId = :dept", "dept", Guid.Parse(departmentId));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The user's answer cards, submitted or not as isSubmit says (all when empty).</summary>
        public IList<KExamTestCard> GetAvailableTestCard(ref JqGridParam jqgridparam, Guid userId, string isSubmit)
        {
            return Find(ref jqgridparam, true, BySubmit(new Filter().And("x.UserId = :user", "user", userId), isSubmit));
        }

        /// <summary>The answer cards of a paper (all papers when empty) from one department.</summary>
        public IList<KExamTestCard> GetDeptAnsweredTestCard(ref JqGridParam jqgridparam, string paperId, object deptId, string isSubmit)
        {
            var f = ByPaper(new Filter(), paperId).And("x.DeptId = :dept", "dept", deptId is Guid ? deptId : Guid.Parse(deptId.ToString()));
            return Find(ref jqgridparam, true, BySubmit(f, isSubmit));
        }

        /// <summary>The submitted, not yet marked answer cards of the papers that name this user among their markers (Teacher).</summary>
        public IList<KExamTestCard> GetMarkTestCard(ref JqGridParam jqgridparam, Guid teacherId)
        {
            var f = new Filter()
                .And("x.PaperId in (select p.PaperId from KExamPaper p where concat(',', p.Teacher, ',') like :teacher)", "teacher", "%," + teacherId + ",%")
                .And("x.IsSubmit = true and (x.IsMarked is null or x.IsMarked = 0)", null, null);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>
        /// The scores of a paper's submitted answer cards by department: DeptName, avg, min, max, count
        /// (the department's name from the organizations when the card has none).
        /// </summary>
        public DataTable GetDataTableOfScoreAnalysisByPaperId(string paperId)
        {
            var table = new DataTable();
            table.Columns.Add("DeptName");
            foreach (var c in new[] { "avg", "min", "max" }) table.Columns.Add(c, typeof(double));
            table.Columns.Add("count", typeof(long));
            var rows = Session.CreateQuery("select x.DeptId, x.DeptName, avg(x.Score), min(x.Score), max(x.Score), count(*) from KExamTestCard x " +
                "where x.PaperId = :paper and x.IsSubmit = true group by x.DeptId, x.DeptName")
                .SetParameter("paper", int.Parse(paperId)).List<object[]>();
            foreach (var r in rows)
            {
                string name = r[1] as string;
                if (string.IsNullOrEmpty(name))
                {
                    var org = _ITOrganizeBll.FindEntityByGet(r[0]);
                    name = org != null ? org.OrgName : r[0].ToString();
                }
                table.Rows.Add(name, Convert.ToDouble(r[2] ?? 0), Convert.ToDouble(r[3] ?? 0), Convert.ToDouble(r[4] ?? 0), Convert.ToInt64(r[5]));
            }
            return table;
        }

        Filter ByPaper(Filter f, string paperId)
        {
            return string.IsNullOrEmpty(paperId) ? f : f.And("x.PaperId = :paper", "paper", int.Parse(paperId));
        }

        Filter BySubmit(Filter f, string isSubmit)
        {
            if (string.IsNullOrEmpty(isSubmit)) return f;
            return isSubmit == "1" || isSubmit.ToLower() == "true"
                ? f.And("x.IsSubmit = true", null, null)
                : f.And("(x.IsSubmit is null or x.IsSubmit = false)", null, null);
        }
    }
}
