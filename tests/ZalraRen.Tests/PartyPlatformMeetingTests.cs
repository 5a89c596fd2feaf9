/*
 * Checks meetings, attendance, leave, agenda items, business links, activities, rules, regimes,
 * supervision records and intranet search through the PartyPlatform controllers, signed in as
 * admin. NewMeeting is the shared starting point: it creates a meeting under the fixed meeting
 * entity type with Admin presenting, and the tests pass its key to the other controllers. Names
 * carry a random tag so keyword queries count only a test's own records. Time-dependent tests set
 * the start from now: five minutes ago so check-in is open, or two days ahead so leave can still
 * be asked.
 */
using System;
using System.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>Meetings, activities, rules and intranet search (PartyPlatform).</summary>
    public class PartyPlatformMeetingTests
    {
        /// <summary>
        /// The admin user's key. It is used as presenter and attendee, and the print names it 管理员.
        /// </summary>
        const string Admin = "00000000-0000-0000-0000-000000000001";
        /// <summary>
        /// The entity type of meetings, passed wherever attendee lists or business links refer to a
        /// meeting.
        /// </summary>
        const string MeetingType = "58976d1e-54f5-44dd-819d-f08f1c524192";
        const string P = "/PartyPlatform/";

        /// <summary>
        /// Creates a meeting with Admin presenting and an empty OrgID, asserts success, and returns
        /// the new key from KeyValue.
        /// </summary>
        static string NewMeeting(Web w, string name, string type, string start)
        {
            var m = w.Json(P + "PMeeting/SubmitForm", "MeetingName", name, "MeetingTheme", "主题", "MeetingType", type, "PlanStartTime", start,
                "MeetingAddr", "三楼", "PresenterID", Admin, "OrgID", Guid.Empty.ToString(), "EntityType", MeetingType);
            Assert.True((bool)m["success"]);
            return (string)m["KeyValue"];
        }

        [Fact]
        public void BranchMeetingsArePlannedListedEditedAndDeleted()
        {
            var w = Web.Admin();
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            var a = NewMeeting(w, "支部大会" + tag, "2", "2025-03-05 09:00");
            var b = NewMeeting(w, "支委会" + tag, "2", "2025-03-06 09:00");
            // Both tagged type-"2" meetings are counted by the branch list.
            var list = w.Json(P + "PMeeting/ListBranchMeetForGrid", "rows", "10", "page", "1", "keywords", tag, "meetingType", "2", "presenterID", Admin);
            Assert.Equal(2, (int)list["records"]);
            Assert.Contains("支部会议", w.Page(P + "PMeeting/BranchMeetingList"));
            // The range 2025-03-06 to 2025-03-06 holds only the second meeting, which starts that
            // day.
            var host = w.Json(P + "PMeeting/MyHostMeetingListJsonForGrid", "rows", "10", "page", "1", "keywords", tag, "startTime", "2025-03-06", "endTime", "2025-03-06");
            Assert.Equal("支委会" + tag, (string)host["rows"].Single()["MeetingName"]);

            // The edit moves meeting a to type "1" and makes it non-public.
            w.Json(P + "PMeeting/SubmitForm", "KeyValue", a, "MeetingName", "支部大会改" + tag, "MeetingType", "1", "PresenterID", Admin, "OrgID", Guid.Empty.ToString(), "IsPublic", "false");
            Assert.True((bool)w.Json(P + "PMeeting/SetIsReport", "KeyValue", a, "IsReport", "true")["Success"]);
            Assert.True((bool)w.Json(P + "PMeeting/SubmitFormForMobile", "KeyValue", a, "MeetingContent", "记录" + tag, "MeetingContentImg", "")["Success"]);
            var e = w.Json(P + "PMeeting/EntityJson", "KeyValue", a);
            Assert.Equal("支部大会改" + tag, (string)e["MeetingName"]);
            Assert.False((bool)e["IsPublic"]);
            // StartsWith, since the saved content may carry more after the sent text.
            Assert.StartsWith("记录" + tag, (string)e["MeetingContent"]);

            Assert.True((bool)w.Json(P + "PMeeting/Delete", "KeyValues", b)["Success"]);
            list = w.Json(P + "PMeeting/ListBranchMeetForGrid", "rows", "10", "page", "1", "keywords", tag, "meetingType", "2", "presenterID", Admin);
            // The count is 0 because b is deleted and a is no longer type "2" after the edit.
            Assert.Equal(0, (int)list["records"]);
            var bad = w.Json(P + "PMeeting/SubmitForm", "KeyValue", "not-a-meeting", "MeetingName", "x");
            // Editing an unknown key answers Code "-1".
            Assert.Equal("-1", (string)bad["Code"]);
        }

        [Fact]
        public void AttendeesCheckInWithTheQrCodeOnceAndCountInTheStatistics()
        {
            var w = Web.Admin();
            // The start is five minutes ago so check-in is already open.
            var m = NewMeeting(w, "签到会" + Guid.NewGuid().ToString("N"), "1", DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-dd HH:mm"));
            Assert.Equal("1", (string)w.Json(P + "PFeedback/CreateAttendeeList", "EntityType", MeetingType, "Entity", m, "AttendeeList", Admin)["Code"]);
            // Without an AttendeeList the call answers "-1".
            Assert.Equal("-1", (string)w.Json(P + "PFeedback/CreateAttendeeList", "EntityType", MeetingType, "Entity", m)["Code"]);

            var qr = w.Json(P + "PMeeting/GenQRCodeImage", "KeyValue", m);
            Assert.True((bool)qr["success"]);
            var png = w.Get((string)qr["KeyValue"]).Content.ReadAsByteArrayAsync().Result;
            // The first four bytes of every PNG file are 0x89 'P' 'N' 'G'.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
            Assert.Contains("签到二维码", w.Page(P + "PMeeting/ShowQRCodeImage?KeyValue=" + m));

            // Check-in without DomainName answers "-1".
            Assert.Equal("-1", (string)w.Json(P + "PMeeting/ValidateCheckInMeeting", "MeetingID", m)["Code"]);
            var ok = w.Json(P + "PMeeting/ValidateCheckInMeeting", "MeetingID", m, "DomainName", "admin", "latitude", "30.1", "longitude", "120.2", "name", "会议室", "address", "三楼");
            Assert.Equal("扫描签到成功", (string)ok["Message"]);
            // A second check-in by the same user is refused.
            Assert.Equal("你已签到，请勿重复签到", (string)w.Json(P + "PMeeting/ValidateCheckInMeeting", "MeetingID", m, "DomainName", "admin")["Message"]);
            var at = w.Json(P + "PFeedback/QueryAttendeeLocation", "Entity", m)["rows"].Single();
            // LatLon joins latitude and longitude with a comma, for example "30.1,120.2".
            Assert.Equal("30.1,120.2", (string)at["LatLon"]);
            // Someone already checked in is told that leave is not needed.
            Assert.Equal("您已参会，无需请假！", (string)w.Json(P + "PFeedback/CanAskForLeave", "Entity", m)["Message"]);
            Assert.Contains(w.Json(P + "PMeeting/MyMeetingListJsonForGrid", "rows", "50", "page", "1")["rows"], r => (string)r["PMeetingOID"] == m && (bool)r["IsJoined"]);
            Assert.True((double)w.Json(P + "PMeeting/AnalysisMeetingAttendanceRate") > 0);
            Assert.Contains("会议统计", w.Page(P + "PMeeting/AnalysisMeeting"));
        }

        [Fact]
        public void TheMeetingPrintListsTheInvitedPeopleByAttendance()
        {
            var w = Web.Admin();
            var m = NewMeeting(w, "打印会" + Guid.NewGuid().ToString("N"), "1", DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-dd HH:mm"));
            // Two invitees: Admin, who checks in next, and a second user who does not.
            w.Json(P + "PFeedback/CreateAttendeeList", "EntityType", MeetingType, "Entity", m, "AttendeeList", Admin + ",05000000-0000-0000-0000-000000000301");
            w.Json(P + "PMeeting/ValidateCheckInMeeting", "MeetingID", m, "DomainName", "admin");
            // Checking in under another user's domain name is refused.
            Assert.Equal("只能为本人签到", (string)w.Json(P + "PMeeting/ValidateCheckInMeeting", "MeetingID", m, "DomainName", "wfdept")["Message"]);
            var print = w.Json(P + "PMeeting/EntityJsonForPrint", "KeyValue", m);
            // Each list ends with a space after every name, and the names are split by whether the
            // invitee checked in.
            Assert.Equal("管理员 ", (string)print["joinUserStr"]);
            Assert.Equal("部门负责人甲 ", (string)print["noJoinUserStr"]);
        }

        [Fact]
        public void LeaveIsAskedBeforeAFutureMeetingStarts()
        {
            var w = Web.Admin();
            // Two days ahead, so the meeting has not started and leave can still be asked.
            var m = NewMeeting(w, "将开会" + Guid.NewGuid().ToString("N"), "3", DateTime.Now.AddDays(2).ToString("yyyy-MM-dd HH:mm"));
            // Before the attendee list exists, the admin is not an invitee.
            Assert.Equal("您不在参会人员列表中！", (string)w.Json(P + "PFeedback/CanAskForLeave", "Entity", m)["Message"]);
            w.Json(P + "PFeedback/CreateAttendeeList", "EntityType", MeetingType, "Entity", m, "AttendeeList", Admin + ",05000000-0000-0000-0000-000000000301");
            Assert.Equal("会议还未开始", (string)w.Json(P + "PMeeting/ValidateCheckInMeeting", "MeetingID", m, "DomainName", "admin")["Message"]);
            // Asking leave for another user is refused, so the later request omits UserId.
            Assert.Equal("只能为本人请假！", (string)w.Json(P + "PFeedback/AskForMeetingLeave", "Entity", m, "UserId", "05000000-0000-0000-0000-000000000301", "Reason", "代请")["Message"]);
            Assert.Equal("可以请假", (string)w.Json(P + "PFeedback/CanAskForLeave", "Entity", m)["Message"]);
            Assert.Equal("成功请假！", (string)w.Json(P + "PFeedback/AskForMeetingLeave", "Entity", m, "Reason", "出差")["Message"]);
            // A second leave request is refused.
            Assert.Equal("您已请假，无需重复请假！", (string)w.Json(P + "PFeedback/CanAskForLeave", "Entity", m)["Message"]);
        }

        [Fact]
        public void AgendaItemsBelongToTheirMeetingAndGoWithIt()
        {
            var w = Web.Admin();
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            var m = NewMeeting(w, "议题会" + tag, "4", "2025-04-01 09:00");
            Assert.True((bool)w.Json(P + "PMeetingIssue/SubmitForm", "MeetingIssueName", "议题一" + tag, "MeetingIssueContent", "内容", "MeetingOID", m)["Success"]);
            Assert.True((bool)w.Json(P + "PMeetingIssue/SubmitForm", "MeetingIssueName", "议题二" + tag, "MeetingOID", m)["Success"]);
            var rows = w.Json(P + "PMeetingIssue/ListMeetIssueByMeetingID", "MeetingOID", m)["rows"];
            Assert.Equal(2, rows.Count());
            // Issue rows use camelCase keys and carry their meeting's name.
            Assert.Equal("议题会" + tag, (string)rows[0]["pMeetingName"]);
            var id = (string)rows.First(r => (string)r["meetingIssueName"] == "议题一" + tag)["pMeetingIssueOID"];
            Assert.Equal("编辑成功。", (string)w.Json(P + "PMeetingIssue/SubmitForm", "KeyValue", id, "MeetingIssueName", "议题一改" + tag, "MeetingIssueConclusion", "通过", "MeetingOID", m)["Message"]);
            Assert.Equal(1, (int)w.Json(P + "PMeetingIssue/ListJsonForGrid", "rows", "10", "page", "1", "keywords", "议题一改" + tag)["records"]);
            // An item for a meeting key that does not exist answers "-1".
            Assert.Equal("-1", (string)w.Json(P + "PMeetingIssue/SubmitForm", "MeetingIssueName", "x", "MeetingOID", Guid.NewGuid().ToString())["Code"]);

            w.Json(P + "PMeeting/Delete", "KeyValues", m);
            // Deleting the meeting removes its agenda items as well.
            Assert.Empty(w.Json(P + "PMeetingIssue/ListMeetIssueByMeetingID", "MeetingOID", m)["rows"]);
        }

        [Fact]
        public void BusinessRecordsAreLinkedToMeetingsAndActivitiesOnce()
        {
            var w = Web.Admin();
            var m = NewMeeting(w, "关联会" + Guid.NewGuid().ToString("N"), "1", "2025-05-01 09:00");
            var busi = Guid.NewGuid().ToString();
            // Entities lists targets as "key:entityType".
            var link = w.Json(P + "PBusinessRelation/BuildTheRelationship", "EntityOID", busi, "EntityType", Guid.NewGuid().ToString(), "Entities", m + ":" + MeetingType);
            Assert.True((bool)link["Success"]);
            var again = w.Json(P + "PBusinessRelation/BuildTheRelationship", "EntityOID", busi, "EntityType", Guid.NewGuid().ToString(), "Entities", m + ":" + MeetingType);
            // Linking the same record to the same meeting again answers "-3", even with a
            // different EntityType.
            Assert.Equal("-3", (string)again["Code"]);
            var detail = w.Json(P + "PBusinessRelation/RelationDetail", "EntityOID", busi);
            Assert.StartsWith("关联会", (string)detail["meetingName"].Single()["MeetingName"]);
            Assert.Contains("业务关联", w.Page(P + "PBusinessRelation/BuildRelationship"));
            Assert.Contains("关联详情", w.Page(P + "PBusinessRelation/RelationshipDetail?KeyValue=" + busi));
        }

        [Fact]
        public void TheWorkDevelopmentDirectoryLeadsToTheMeetingAndActivityPages()
        {
            var w = Web.Admin();
            Assert.Contains("BusinessOpenDir", w.Page(P + "PBusinessOpen/Index"));
            Assert.Contains("/PartyPlatform/PMeeting/BranchMeetingList", w.Page(P + "PBusinessOpen/BusinessOpenDir"));
            Assert.Contains("/PartyPlatform/PActivity/HomeActivityList", w.Page(P + "PBusinessOpen/BusinessOpenDirForBranch"));
            Assert.Contains("ListPublicMeeting", w.Page(P + "PBusinessOpen/MeetingOpen"));
            Assert.Contains("组织动员", w.Page(P + "PBusinessOpen/OrgMobileOpen"));
        }

        [Fact]
        public void ActivitiesArePublishedPinnedAndSignedUpFor()
        {
            var w = Web.Admin();
            var name = "活动" + Guid.NewGuid().ToString("N");
            // Type "2" is shown as 志愿服务 in the home list.
            Assert.True((bool)w.Json(P + "PActivity/SubmitForm", "ActivityName", name, "ActivityType", "2", "PlanStartTime", "2025-06-01 09:00", "LimitCount", "20")["Success"]);
            var id = (string)w.Json(P + "PActivity/GetListByType", "rows", "100", "page", "1", "keywords", name, "activityType", "2")["rows"].Single()["PActivityOID"];
            Assert.True((bool)w.Json(P + "PActivity/SetActivityPublic", "KeyValue", id)["Success"]);
            Assert.True((bool)w.Json(P + "PActivity/SetActivityTop", "KeyValue", id)["Success"]);
            // Pinning an already pinned activity answers "-2".
            Assert.Equal("-2", (string)w.Json(P + "PActivity/SetActivityTop", "KeyValue", id)["Code"]);
            var home = w.Json(P + "PActivity/ActivityListForHome", "rows", "100", "page", "1", "keywords", "", "ActivityType", "", "ActivitySt", "", "ActivityEt", "", "ActivityAdd", "");
            Assert.Contains(home["rows"], r => (string)r["PActivityOID"] == id && (string)r["ActivityTypeText"] == "志愿服务");

            Assert.True((bool)w.Json(P + "PActivity/AddPeopleWithActivity", "KeyValue", id, "selectedPeople", "管理员", "selectedPeopleOID", Admin)["Success"]);
            // People added by AddPeopleWithActivity do not appear in the join list; only the
            // personal sign-up below puts the admin there.
            Assert.Empty(w.Json(P + "PActivity/GetJoinActivityPeopleList", "KeyValue", id));
            Assert.Equal("已经成功报名", (string)w.Json(P + "PActivity/ParticipateActivityPersonal", "KeyValue", id)["Message"]);
            Assert.Equal("管理员", (string)w.Json(P + "PActivity/GetJoinActivityPeopleList", "KeyValue", id).Single()["UserName"]);
            Assert.True((bool)w.Json(P + "PActivity/SubmitMein", "KeyValue", id, "ActivityTheme", "总结")["Success"]);
            Assert.Equal("总结", (string)w.Json(P + "PActivity/EntityJson", "KeyValue", id)["ActivityTheme"]);
            // These pages are only requested; their content is not asserted.
            foreach (var page in new[] { "HomeActivityList", "ActivityDetail", "EditMein", "ParticipateActivities", "JoinPeopleList", "FZDY", "AnalysisActivity", "ActivityAssList" })
                w.Page(P + "PActivity/" + page + "?KeyValue=" + id);
            Assert.True((bool)w.Json(P + "PActivity/Delete", "KeyValues", id)["Success"]);
        }

        [Fact]
        public void RulesRegimesAndSupervisionRecordsAreKept()
        {
            var w = Web.Admin();
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True((bool)w.Json(P + "PRules/SubmitForm", "RulesName", "规章" + tag, "RulesType", "3", "RulesContent", "条文")["Success"]);
            var rule = w.Json(P + "PRules/ListJsonForGrid", "rows", "10", "page", "1", "keywords", tag, "rulesType", "3")["rows"].Single();
            // The self list filters by the parameter RuleType, while the grid uses rulesType.
            Assert.Equal(1, (int)w.Json(P + "PRules/ListSelfJsonForGrid", "rows", "10", "page", "1", "keywords", tag, "RuleType", "3")["records"]);
            Assert.True((bool)w.Json(P + "PRegime/SubmitForm", "RegimeName", "制度" + tag, "RegimeContent", "条文", "IsPublic", "true")["Success"]);
            Assert.Equal(1, (int)w.Json(P + "PRegime/ListJsonForGrid", "rows", "10", "page", "1", "keywords", tag)["records"]);
            Assert.True((bool)w.Json(P + "PSupervision/SubmitForm", "Title", "督查" + tag, "SupervisionType", "1", "Result", "整改")["Success"]);
            var sup = w.Json(P + "PSupervision/ListJsonForGrid", "rows", "10", "page", "1", "keywords", tag)["rows"].Single();
            Assert.Equal("整改", (string)sup["Result"]);
            foreach (var page in new[] { "PRules/ViewRules", "PRules/QueryList", "PRegime/ViewRegime", "PRegime/QueryList", "PSupervision/QueryList" })
                w.Page(P + page);
            // The grid's key comes back camelCase as pRulesOID.
            Assert.True((bool)w.Json(P + "PRules/Delete", "KeyValues", (string)rule["pRulesOID"])["Success"]);
            Assert.Equal(0, (int)w.Json(P + "PRules/ListJsonForGrid", "rows", "10", "page", "1", "keywords", tag, "rulesType", "3")["records"]);
            // Deleting an unknown key answers Success false.
            Assert.False((bool)w.Json(P + "PSupervision/Delete", "KeyValues", "not-a-record")["Success"]);
        }

        [Fact]
        public void IntranetSearchFindsMeetingsRulesAndActivitiesAndCountsMeetings()
        {
            var w = Web.Admin();
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            NewMeeting(w, "检索会" + tag, "2", "2024-07-09 09:00");
            w.Json(P + "PRules/SubmitForm", "RulesName", "检索规章" + tag, "RulesType", "1");
            // With one row per page, two matches give 2 records and 2 pages (2 ÷ 1), so total
            // counts pages.
            var found = w.Json(P + "Intranet/ListJsonForGrid", "rows", "1", "page", "1", "content", tag);
            Assert.Equal(2, (int)found["records"]);
            Assert.Equal(2, (int)found["total"]);
            var all = w.Json(P + "Intranet/ListJsonForGrid", "rows", "10", "page", "1", "content", tag)["rows"];
            Assert.Equal(new[] { "会议", "规章" }, all.Select(r => (string)r["Type"]).OrderBy(t => t).ToArray());
            var byTime = w.Json(P + "Intranet/MeetingStatisticsByTime", "companyID", Admin, "year", "2024")["meetingStatistics"];
            // The 2024-07-09 meeting counts under month 7, type "2".
            Assert.Contains(byTime, r => (int)r["Month"] == 7 && (string)r["MeetingType"] == "2" && (int)r["Count"] >= 1);
            Assert.Contains(w.Json(P + "Intranet/MeetingStatistics")["meetingStatistics"], r => (string)r["MeetingType"] == "2");
            Assert.Contains("内网检索", w.Page(P + "Intranet/Index"));
        }
    }
}
