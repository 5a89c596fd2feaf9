/*
 * Exercises the admin-facing news, notice, activity, meeting, wish and study pages. Each test
 * creates its own tagged record, checks the links its pages render with Links, then calls those
 * actions and reads the results back. News and notices share one loop that pins, re-pins, unpins
 * and reads each record. An activity is published and signed up for, and a meeting is taken
 * through its notice, leave, minutes, QR code, sign-in table and statistics. The last two tests
 * add a wish and a study plan; the study test then switches to a branch member's session to see
 * the study note for the new content.
 */
using System;
using System.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>The news, notice, activity, meeting, wish and study pages offer their records' pages and actions.</summary>
    public class PartyPlatformNewsMeetingPagesTests
    {
        /// <summary>
        /// MeetingType is passed as EntityType both when the meeting is saved and when its attendee
        /// and sign-in records are created or read.
        /// </summary>
        const string P = "/PartyPlatform/", Admin = "00000000-0000-0000-0000-000000000001", Branch = "13000000-0000-0000-0000-000000000002",
            MeetingType = "58976d1e-54f5-44dd-819d-f08f1c524192";

        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        static void Links(string page, params string[] actions)
        {
            // Checks only that each text appears somewhere in the page, in any order.
            foreach (var a in actions) Assert.Contains(a, page);
        }

        [Fact]
        public void ANewsItemAndANoticeArePinnedUnpinnedAndReadOnTheirDetailPages()
        {
            var w = Web.Admin();
            string tag = Tag();
            // The news item is saved unpinned, so the first SetNewsTop must succeed.
            w.Json(P + "PNews/SubmitForm", "KeyValue", "", "Title", "Pin-" + tag, "NewsType", "2", "NewsContent", "c", "IsPublic", "true", "IsTop", "false", "NewsTime", "2031-03-04");
            string news = (string)w.Json(P + "PNews/ListJsonForGrid", "page", "1", "rows", "5", "keywords", tag)["rows"].Single()["pNewsOID"];
            w.Json(P + "PNotice/SubmitForm", "KeyValue", "", "Title", "Pin-" + tag, "NoticeContent", "c", "Urgency", "2", "SendTime", "2031-01-01",
                "selectedNoticePeople", "管理员", "selectedNoticePeopleOID", Admin);
            // The notice names the admin as its recipient and is found by title among the urgency
            // 2 rows.
            string notice = (string)w.Json(P + "PNotice/GetListByUserUrgency", "urgency", "2")["rows"].Single(n => (string)n["Title"] == "Pin-" + tag)["PNoticeOID"];
            Links(w.Page(P + "PNews/NewsList"), "NewsDetail", "PublicQueryList", "ListAll", "AnalysisNews", "AnalysisNewsAndActivity");
            Links(w.Page(P + "PNotice/Index"), "NoticeDetail", "selectedNoticePeopleOID");
            Links(w.Page(P + "PNotice/HomeNoticeList"), "NoticeDetail", "GetListByUserUrgency");
            // Each entry is the controller path, the record key, the word used in action names and
            // the message prefix. For news it yields NewsDetail, SetNewsTop and messages starting
            // with 新闻.
            foreach (var d in new[] { new[] { "PNews/", news, "News", "新闻" }, new[] { "PNotice/", notice, "Notice", "通知" } })
            {
                Links(w.Page(P + d[0] + d[2] + "Detail?KeyValue=" + d[1]), "Set" + d[2] + "Top", "Cancel" + d[2] + "Top", "AddRead");
                // This is the only AddRead post. The PV check below expects exactly 1, so opening
                // the detail page is not counted as a read.
                w.Post(P + d[0] + "AddRead", "KeyValue", d[1]);
                Assert.Equal(d[3] + "已置顶！", (string)w.Json(P + d[0] + "Set" + d[2] + "Top", "KeyValue", d[1])["Message"]);
                // Pinning an already pinned record is refused with its own message.
                Assert.Equal(d[3] + "已经置顶，不能再次设置置顶！", (string)w.Json(P + d[0] + "Set" + d[2] + "Top", "KeyValue", d[1])["Message"]);
                Assert.Equal(d[3] + "已取消置顶", (string)w.Json(P + d[0] + "Cancel" + d[2] + "Top", "KeyValue", d[1])["Message"]);
                var e = w.Json(P + d[0] + "EntityJson", "KeyValue", d[1]);
                // After the cancel, IsTop must be false again.
                Assert.False((bool)e["IsTop"]);
                Assert.Equal(1, (int)e["PV"]);
            }
        }

        [Fact]
        public void AnActivityIsPublishedFromItsListSignedUpForAndItsPeopleAndStatisticsShown()
        {
            var w = Web.Admin();
            string name = "Act-" + Tag();
            // Only the name, type and start time are posted, and the reply's Success flag is
            // checked.
            Assert.True((bool)w.Json(P + "PActivity/SubmitForm", "KeyValue", "", "ActivityName", name, "ActivityType", "2", "PlanStartTime", "2031-06-01 09:00")["Success"]);
            string id = (string)w.Json(P + "PActivity/ListJsonForGrid", "page", "1", "rows", "5", "keywords", name)["rows"].Single()["PActivityOID"];
            Links(w.Page(P + "PActivity/HomeActivityList"), "SetActivityPublic", "CancelActivityPublic", "SetActivityTop", "CancelActivityTop",
                "ActivityDetail", "JoinPeopleList", "EditMein", "ParticipateActivities", "AnalysisActivity", "ActivityAssList");
            Assert.Equal("活动已发布！", (string)w.Json(P + "PActivity/SetActivityPublic", "KeyValue", id)["Message"]);
            // A second publish is refused with its own message.
            Assert.Equal("活动已经发布，不能再次发布！", (string)w.Json(P + "PActivity/SetActivityPublic", "KeyValue", id)["Message"]);
            Links(w.Page(P + "PActivity/JoinPeopleList?KeyValue=" + id), "AddPeopleWithActivity");
            // Adds the admin as a participant by name and id.
            w.Json(P + "PActivity/AddPeopleWithActivity", "KeyValue", id, "selectedPeople", "管理员", "selectedPeopleOID", Admin);
            Links(w.Page(P + "PActivity/ActivityDetail?KeyValue=" + id), "ParticipateActivityPersonal");
            Assert.Equal("已经成功报名", (string)w.Json(P + "PActivity/ParticipateActivityPersonal", "KeyValue", id)["Message"]);
            // Exactly one joined person is expected: the admin added above.
            Assert.Equal("管理员", (string)w.Json(P + "PActivity/GetJoinActivityPeopleList", "KeyValue", id).Single()["UserName"]);
            Assert.Contains(w.Json(P + "PActivity/ParticipateActivitiesList", "page", "1", "rows", "500", "keywords", "", "IsSubmit", "True")["rows"], r => (string)r["PActivityOID"] == id);
            var byType = w.Json(P + "PActivity/AnalysisActivityType");
            // names and numbers are parallel arrays, and the count at the index of 志愿服务 must be at
            // least 1, which allows for records from other runs. If the name is missing, IndexOf
            // gives -1 and the lookup fails.
            Assert.True((int)byType["numbers"][byType["names"].Select(n => (string)n).ToList().IndexOf("志愿服务")] >= 1);
        }

        [Fact]
        public void AMeetingRowLeadsToItsNoticeLeaveMinutesQrCodeAndSignInTable()
        {
            var w = Web.Admin();
            string tag = Tag();
            // The meeting starts two days ahead, and its Year drives the statistics query. A run
            // near the end of a year therefore still queries the year the meeting falls in.
            var start = DateTime.Now.AddDays(2);
            // SubmitForm returns the new meeting's key in KeyValue.
            string m = (string)w.Json(P + "PMeeting/SubmitForm", "KeyValue", "", "MeetingName", "Meet-" + tag, "MeetingType", "2", "PlanStartTime", start.ToString("yyyy-MM-dd HH:mm"),
                "PresenterID", Admin, "OrgID", Guid.Empty.ToString(), "EntityType", MeetingType)["KeyValue"];
            Links(w.Page(P + "PMeeting/BranchMeetingList"), "SendNotice", "AskForLeave", "EditMeetingContent", "MeetingRecordTable", "ShowQRCodeImage", "SignInTable",
                "SetIsReport", "MyHostMeetingList", "CompanyMeetingList", "BranchMeetingListForAss");
            Links(w.Page(P + "PMeeting/SendNotice?KeyValue=" + m), "CreateAttendeeList");
            // Registers the admin as the only attendee, and Code 1 is expected back.
            Assert.Equal("1", (string)w.Json(P + "PFeedback/CreateAttendeeList", "EntityType", MeetingType, "Entity", m, "AttendeeList", Admin)["Code"]);
            Links(w.Page(P + "PMeeting/AskForLeave?KeyValue=" + m), "AskForMeetingLeave");
            Assert.Equal("成功请假！", (string)w.Json(P + "PFeedback/AskForMeetingLeave", "Entity", m, "Reason", "出差")["Message"]);
            // Once leave has been asked, CanAskForLeave refuses a second request.
            Assert.Equal("您已请假，无需重复请假！", (string)w.Json(P + "PFeedback/CanAskForLeave", "Entity", m)["Message"]);
            Assert.True((bool)w.Json(P + "PMeeting/SubmitFormForEditMeetingContent", "KeyValue", m, "MeetingTheme", "T", "MeetingContent", "Minutes-" + tag)["success"]);
            Assert.Equal("Minutes-" + tag, (string)w.Json(P + "PMeeting/EntityJson", "KeyValue", m)["MeetingContent"]);
            Assert.Equal("生成二维码成功", (string)w.Json(P + "PMeeting/GenQRCodeImage", "KeyValue", m)["msg"]);
            var sign = w.Json(P + "PFeedback/EntityJsonForPrint", "EntityType", MeetingType, "Entity", m);
            // The sign-in table must hold one row, the admin's, and its third column shows the
            // leave.
            Assert.Equal("请假", (string)sign["Table"].Single()[2]);
            Assert.Contains(w.Json(P + "PMeeting/MyMeetingIfStarted", "page", "1", "rows", "500", "isStarted", "0")["rows"], r => (string)r["PMeetingOID"] == m);
            Links(w.Page(P + "PMeeting/AnalysisMeeting"), "GetMonthlyMeetingCount", "Intranet/MeetingStatistics\"", "MeetingStatisticsByTime", "MeetingStatisticsByOrgTime");
            var byOrg = w.Json(P + "Intranet/MeetingStatisticsByOrgTime", "meetingType", "2", "year", start.Year.ToString())["meetingStatistics"];
            // The counts across all orgs for that type and year must sum to at least one.
            Assert.True(byOrg.Sum(r => (int)r["Count"]) >= 1);
        }

        [Fact]
        public void AWishOpensInItsDetailFromMyWishes()
        {
            var w = Web.Admin();
            string tag = Tag();
            Assert.Equal("新增成功。", (string)w.Json(P + "PLittleWishes/SubmitForm", "KeyValue", "", "Title", "Wish-" + tag, "PLittleWishesContent", "book")["Message"]);
            // The wish is found by its tagged title among up to 500 of the admin's own wishes;
            // MyLitteWishesList is spelled as the action is.
            string id = (string)w.Json(P + "PLittleWishes/MyLitteWishesList", "page", "1", "rows", "500")["rows"].Single(r => (string)r["Title"] == "Wish-" + tag)["PLittleWishesOID"];
            Links(w.Page(P + "PLittleWishes/MyLittleWishes"), "LittleWishesDetail", "MultiPageMyWish");
            Links(w.Page(P + "PLittleWishes/MultiPageMyWish"), "LittleWishesDetail");
            Links(w.Page(P + "PLittleWishes/AchieveLittleWishes"), "MultiPageAchieveWish");
            Assert.Contains("微心愿详情", w.Page(P + "PLittleWishes/LittleWishesDetail?KeyValue=" + id));
            Assert.Equal("Wish-" + tag, (string)w.Json(P + "PLittleWishes/EntityJson", "KeyValue", id)["Title"]);
        }

        [Fact]
        public void AStudyPlanLeadsToItsMonthsAndContentAndTheBranchListsShowTheMembersNotes()
        {
            var w = Web.Admin();
            string tag = Tag();
            // Backup1 carries the year 2032, which the month plan titles below are expected to
            // contain.
            w.Json(P + "PAnnualStudyPlan/SubmitForm", "KeyValue", "", "PlanName", "Plan-" + tag, "Backup1", "2032", "PartyBranchID", Branch, "PersonInChargeID", Admin, "StudyStyle", "集中学习");
            string annual = (string)w.Json(P + "PAnnualStudyPlan/ListJsonForGrid", "page", "1", "rows", "500")["rows"].Single(r => (string)r["PlanName"] == "Plan-" + tag)["PAnnualStudyPlanOID"];
            Links(w.Page(P + "PAnnualStudyPlan/Index"), "PMonthlyStudyPlan/Index?AnnualStudyPlanID=");
            Links(w.Page(P + "PMonthlyStudyPlan/Index?AnnualStudyPlanID=" + annual), "FindMonthPlanByAnnualPlanID", "ExportStudyContent?MonthStudyPlanID=", "PMonthStudyContent/Index?MonthPlanID=");
            // The test expects that saving the annual plan created its month plans, and it picks
            // March by its exact title.
            string march = (string)w.Json(P + "PMonthlyStudyPlan/FindMonthPlanByAnnualPlanID", "page", "1", "rows", "50", "AnnualStudyPlanID", annual)["rows"]
                .Single(r => (string)r["MonthlyStudyTitle"] == "2032年度3月份学习计划")["PMonthlyStudyPlanOID"];
            Links(w.Page(P + "PMonthStudyContent/Index?MonthPlanID=" + march), "ListStudyContentByMonthPlan", "MonthStudyPlanId");
            // The content goes into the March plan, and listing that plan's content must then
            // return exactly this one row.
            w.Json(P + "PMonthStudyContent/SubmitForm", "KeyValue", "", "MonthStudyPlanId", march, "ContentTitle", "C-" + tag, "StudyContent", "Content-" + tag,
                "PersonInChargeID", Admin, "StudyStyle", "讨论", "StudyDate", "2032-03-10");
            Assert.Equal("C-" + tag, (string)w.Json(P + "PMonthStudyContent/ListStudyContentByMonthPlan", "page", "1", "rows", "50", "MonthPlanID", march)["rows"].Single()["ContentTitle"]);

            var dy = new Web();
            // Switches to a branch member; the sign-in reply is not checked.
            dy.Json("/HomeSysModule/SubmitSignin", "UserName", "branchmember", "PassWord", "admin");
            // The member must have a 学习笔记 note for the new content, found by the content text.
            string note = (string)dy.Json(P + "PSudyNote/ListStudyNoteForUser", "page", "1", "rows", "500", "NoteType", "学习笔记")["rows"]
                .Single(n => (string)n["MonthStudyContentName"] == "Content-" + tag)["PSudyNoteOID"];
            Links(dy.Page(P + "PSudyNote/MyNoteList"), "CanUploadStudyNote", "ViewExprience", "BranchNoteList", "CompanyNoteList", "AnalysisNote");
            Links(dy.Page(P + "PSudyNote/MyExprienceList"), "ViewExprience", "BranchExprienceList");
            Links(dy.Page(P + "PSudyNote/BranchNoteList"), "Scale: \"2\"", "ViewExprience");
            // Scale 2 matches the value the branch note page renders, and that list must include
            // the member's note.
            Assert.Contains(dy.Json(P + "PSudyNote/ListJsonForGrid", "page", "1", "rows", "500", "Scale", "2", "NoteType", "学习笔记")["rows"], n => (string)n["PSudyNoteOID"] == note);
        }
    }
}
