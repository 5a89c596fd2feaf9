/*
 * Provides the intranet's cross-module search and its meeting statistics through HQL on the
 * current request's session. GlobalSearch runs one query per record kind through Search, which
 * turns each five-column row into an Intranet item. It then sorts all items by time and pages them
 * in memory, writing the counts back into the jqGrid parameters. The statistics count meetings by
 * type, by month and type for a company, or by party organization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IIntranetBll : IBaseBll<Intranet>
    {
        IList<Intranet> GlobalSearch(ref JqGridParam jqgridparam, string content, string orgId);
        IList<object> MeetingStatistics();
        IList<object> MeetingStatisticsByTime(Guid companyID, int year);
        IList<object> MeetingStatisticsByOrgTime(int meetingType, int year);
    }

    public class IntranetBll : BaseBll<Intranet>, IIntranetBll
    {
        /// <summary>
        /// The records whose title or text contains the content: meetings, activities, rules, regimes, news,
        /// notices and files (meetings, activities and regimes of the party organization orgId when given),
        /// newest first, paged as jqGrid asks.
        /// </summary>
        public IList<Intranet> GlobalSearch(ref JqGridParam jqgridparam, string content, string orgId)
        {
            // A null content gives "%%", which matches any non-null text. A % or _ typed by the
            // user acts as a wildcard.
            var kw = "%" + (content ?? "") + "%";
            Guid? org = string.IsNullOrEmpty(orgId) ? (Guid?)null : Guid.Parse(orgId);
            var all = new List<Intranet>();
            // Each query returns id, title, creation time, abstract source and file type in this
            // order, with '' as the file type for every kind except files. Search reads the values
            // by these positions.
            Search(all, "会议", "select x.PMeetingOID, x.MeetingName, x.Sys_CreateTime, x.MeetingTheme, '' from PMeeting x where (x.MeetingName like :kw or x.MeetingTheme like :kw or x.MeetingContent like :kw)", kw, org);
            Search(all, "活动", "select x.PActivityOID, x.ActivityName, x.Sys_CreateTime, x.ActivityTheme, '' from PActivity x where (x.ActivityName like :kw or x.ActivityTheme like :kw)", kw, org);
            Search(all, "制度", "select x.PRegimeOID, x.RegimeName, x.Sys_CreateTime, x.RegimeContent, '' from PRegime x where (x.RegimeName like :kw or x.RegimeContent like :kw)", kw, org);
            if (org == null)
            {
                Search(all, "规章", "select x.PRulesOID, x.RulesName, x.Sys_CreateTime, x.RulesContent, '' from PRules x where (x.RulesName like :kw or x.RulesContent like :kw)", kw, null);
                Search(all, "新闻", "select x.PNewsOID, x.Title, x.Sys_CreateTime, x.SubTitle, '' from PNews x where (x.Title like :kw or x.NewsContent like :kw)", kw, null);
                Search(all, "通知", "select x.PNoticeOID, x.Title, x.Sys_CreateTime, x.NoticeContent, '' from PNotice x where (x.Title like :kw or x.NoticeContent like :kw)", kw, null);
                Search(all, "文件", "select x.PFileOID, x.FileName, x.Sys_CreateTime, x.BusinessType, x.FileType from PFile x where x.FileName like :kw", kw, null);
            }
            var sorted = all.OrderByDescending(i => i.CreateTime).ToList();
            jqgridparam = jqgridparam ?? new JqGridParam();
            jqgridparam.records = sorted.Count;
            // A rows value of 0 or less turns paging off, and everything comes back as one page.
            if (jqgridparam.rows <= 0) { jqgridparam.page = 1; jqgridparam.total = 1; return sorted; }
            if (jqgridparam.page < 1) jqgridparam.page = 1;
            // For example, 23 items at 10 rows give total (23+9)/10 = 3, and page 3 skips 20 and
            // takes the last 3. A page past the total gives an empty list.
            jqgridparam.total = (sorted.Count + jqgridparam.rows - 1) / jqgridparam.rows;
            return sorted.Skip((jqgridparam.page - 1) * jqgridparam.rows).Take(jqgridparam.rows).ToList();
        }

        void Search(List<Intranet> all, string type, string hql, string kw, Guid? org)
        {
            // The org condition is appended with "and", so each query must end in its where
            // clause, with the or-terms in parentheses, for the organization to restrict every
            // term.
            var q = Session.CreateQuery(hql + (org == null ? "" : " and x.OrgID = :org")).SetParameter("kw", kw);
            if (org != null) q.SetParameter("org", org.Value);
            foreach (object[] r in q.List<object[]>())
            {
                // The abstract is the text cut to its first 100 characters; a null becomes "".
                var text = (r[3] ?? "").ToString();
                all.Add(new Intranet
                {
                    Id = (Guid)r[0],
                    Title = (string)r[1],
                    CreateTime = (DateTime?)r[2],
                    Type = type,
                    Abstract = text.Length > 100 ? text.Substring(0, 100) : text,
                    FileType = (string)r[4]
                });
            }
        }

        /// <summary>The number of meetings of each type (1 branch general meeting, 2 branch committee, 3 party group, 4 party lecture).</summary>
        public IList<object> MeetingStatistics()
        {
            // count(*) comes back as a 64-bit number and is turned into an int. Meetings with a
            // null type form their own group.
            return Session.CreateQuery("select x.MeetingType, count(*) from PMeeting x group by x.MeetingType order by x.MeetingType")
                .List<object[]>().Select(r => (object)new { MeetingType = r[0], Count = Convert.ToInt32(r[1]) }).ToList();
        }

        /// <summary>The company's meetings of the year, counted by month and type.</summary>
        public IList<object> MeetingStatisticsByTime(Guid companyID, int year)
        {
            // The range runs from January 1 of the year up to, but not including, January 1 of the
            // next. Rows with a null PlanStartTime never match it, so they never reach the
            // DateTime cast below.
            var rows = Session.CreateQuery("select x.PlanStartTime, x.MeetingType from PMeeting x where x.CompanyID = :company and x.PlanStartTime >= :st and x.PlanStartTime < :et")
                .SetParameter("company", companyID).SetParameter("st", new DateTime(year, 1, 1)).SetParameter("et", new DateTime(year + 1, 1, 1))
                .List<object[]>();
            // Grouping happens in memory, and only months that have meetings appear, ordered by
            // month and then by type.
            return rows.GroupBy(r => new { Month = ((DateTime)r[0]).Month, MeetingType = (string)r[1] })
                .OrderBy(g => g.Key.Month).ThenBy(g => g.Key.MeetingType)
                .Select(g => (object)new { g.Key.Month, g.Key.MeetingType, Count = g.Count() }).ToList();
        }

        /// <summary>The meetings of the type in the year, counted by party organization.</summary>
        public IList<object> MeetingStatisticsByOrgTime(int meetingType, int year)
        {
            // The type is compared as text. Rows are grouped by both id and name, so one
            // organization stored under two names gives two rows.
            return Session.CreateQuery("select x.OrgID, x.OrgName, count(*) from PMeeting x where x.MeetingType = :type and x.PlanStartTime >= :st and x.PlanStartTime < :et group by x.OrgID, x.OrgName order by x.OrgName")
                .SetParameter("type", meetingType.ToString()).SetParameter("st", new DateTime(year, 1, 1)).SetParameter("et", new DateTime(year + 1, 1, 1))
                .List<object[]>().Select(r => (object)new { OrgID = r[0], OrgName = r[1], Count = Convert.ToInt32(r[2]) }).ToList();
        }
    }
}
