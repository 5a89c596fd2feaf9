/*
 * Checks that several PartyPlatform grid pages offer a 新增 form whose fields match what each
 * controller's SubmitForm saves. Each Index page must render a Form link with exactly the listed
 * fields. The test then posts those fields to SubmitForm, with Value filling every field except
 * the one that carries a unique tag, and finds the tagged rows in the grid's JSON list. A second
 * test covers the meeting page and the pages that must render _new: false. A third checks that a
 * talk record with an empty member id is refused and not stored.
 */
using System;
using System.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>A grid's 新增 opens a form with the fields its SubmitForm reads; a page with its own add link, or none, draws no 新增.</summary>
    public class PartyPlatformAddFormsTests
    {
        /// <summary>
        /// P prefixes every controller path, and Admin is the id posted wherever a field wants a
        /// person or record id.
        /// </summary>
        const string P = "/PartyPlatform/", Admin = "00000000-0000-0000-0000-000000000001";

        /// <summary>What one types into a field of the 新增 form: an id, a date, a flag, a number.</summary>
        static string Value(string field)
        {
            // The checks run in order, so the first match wins; MonthStudyPlanId is the one field
            // that is posted empty.
            if (field == "MonthStudyPlanId") return "";
            // Names ending in ID or _FK, and the two vote fields, get the Admin id; UserID, OrgID
            // and PMeeting_FK all become Admin. EndsWith is case-sensitive, so a name ending in Id
            // falls through to the later rules.
            if (field.EndsWith("ID") || field.EndsWith("_FK") || field == "VoteCounter" || field == "Scrutineers") return Admin;
            // Any name containing Time or Date, such as InvestigateTime or ReportDate, gets one
            // fixed date-time string. This runs after the id rule, so a name ending in ID that
            // also contains Time still gets Admin.
            if (field.Contains("Time") || field.Contains("Date")) return "2027-01-15 09:00";
            // The remaining names get true if they start with Is (IsFinished, IsPublic) and 1
            // otherwise (Status, CheckMark, vote counts).
            return field.StartsWith("Is") ? "true" : "1";
        }

        [Fact]
        public void IndexNewFormsAddRecords()
        {
            var w = Web.Admin();
            // Each row holds the controller, the field that carries the unique tag, and the exact
            // comma-separated field list that the Index page must advertise and that the test
            // posts.
            var pages = new[] {
                new[] { "PartyJoin24", "Title", "Title,InvestigateTime,UserID,UserName,DeveloperID,DeveloperName,IsFinished,FinishTime" },
                new[] { "PartyJoin26", "Title", "Title,CheckMark,UserID,PartyJoin26Content,IsFinished,FinishTime" },
                new[] { "PElectoralChange", "ElectionTitle", "ElectionTitle,ElectionContent,ElectionType,OrgName,OrgID,PMeeting_FK,MeetingName,PartyMber,PartyMberArrive,PartyMberRight,PartyMberLeave,SendVote,BackVote,ValidVote,InvalidVote,Candidate,OtherCandidate,VoteCounter,VoteCounterName,Scrutineers,ScrutineersName,ReportDate,RequestInstructions,ReplyInstructions,ElectionReturns,IsPublic,Status" },
                new[] { "POrgMobilize", "UserName", "UserName,UserID,CallInOrg_FK,CallInOrgName,CallOutOrg_FK,CallOutOrgName,CallInTime,Approver,Status" },
                new[] { "PMonthStudyContent", "ContentTitle", "ContentTitle,StudyContent,PersonInChargeID,StudyStyle,StudyDate,MonthStudyPlanId" },
            };
            foreach (var p in pages)
            {
                // The trailing quote makes this an exact match on the whole list, so a page that
                // advertises an extra or missing field fails.
                Assert.Contains("Form?fields=" + p[2] + "\"", w.Page(P + p[0] + "/Index"));
                // The controller name plus eight hex characters of a new Guid keeps the titles
                // apart from rows made by other runs.
                var tag = p[0] + Guid.NewGuid().ToString("N").Substring(0, 8);
                foreach (var n in new[] { "-1", "-2" })
                {
                    // Builds the flat name, value array: an empty KeyValue first, then each field
                    // with its value, where the tag field gets the tag plus -1 or -2. For
                    // PartyJoin26 the array begins KeyValue, empty, Title, PartyJoin26xxxxxxxx-1,
                    // CheckMark, 1, UserID, Admin.
                    var form = new[] { "KeyValue", "" }.Concat(p[2].Split(',').SelectMany(f => new[] { f, f == p[1] ? tag + n : Value(f) })).ToArray();
                    // The empty KeyValue makes each post an add, so both rounds must answer 新增成功。
                    // and not an edit message.
                    Assert.Equal("新增成功。", (string)w.Json(P + p[0] + "/SubmitForm", form)["Message"]);
                }
                // Reads one page of up to 1000 rows with no keyword and collects the tag field's
                // column; both tagged rows must appear in it.
                var titles = w.Json(P + p[0] + "/ListJsonForGrid", "page", "1", "rows", "1000", "keywords", "")["rows"].Select(r => (string)r[p[1]]).ToList();
                Assert.Contains(tag + "-1", titles);
                Assert.Contains(tag + "-2", titles);
            }
        }

        [Fact]
        public void MeetingOpenNewFormAddsAPublicMeetingAndOwnAddLinksDrawNoSecondNew()
        {
            var w = Web.Admin();
            const string fields = "MeetingName,MeetingTheme,MeetingType,PlanStartTime,PlanFinishTime,MeetingAddr,PresenterID,OrgID,EntityType";
            var page = w.Page(P + "PBusinessOpen/MeetingOpen");
            // The meeting page must point _form at the plain PMeeting form and _new at the same
            // form limited to the nine fields posted below.
            Assert.Contains("_form: \"/PartyPlatform/PMeeting/Form\", _new: \"/PartyPlatform/PMeeting/Form?fields=" + fields + "\"", page);
            var tag = "开会" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Two meetings share the tag and differ only in the -1 and -2 suffix, and each must
            // report success true.
            foreach (var n in new[] { "-1", "-2" })
                Assert.True((bool)w.Json(P + "PMeeting/SubmitForm", "KeyValue", "", "MeetingName", tag + n, "MeetingTheme", "主题", "MeetingType", "1", "PlanStartTime", "2027-02-01 09:00",
                    "PlanFinishTime", "2027-02-01 11:00", "MeetingAddr", "会议室", "PresenterID", Admin, "OrgID", "13000000-0000-0000-0000-000000000002", "EntityType", Guid.Empty.ToString())["success"]);
            // Searches public meetings by the tag and leaves the other filters empty. The names
            // are sorted before the compare, so the result must be exactly -1 then -2 and nothing
            // else may match the tag.
            var names = w.Json(P + "PMeeting/ListPublicMeeting", "page", "1", "rows", "50", "keywords", tag, "meetingType", "", "orgID", "", "isPublic", "")["rows"].Select(r => (string)r["MeetingName"]);
            Assert.Equal(new[] { tag + "-1", tag + "-2" }, names.OrderBy(x => x));
            foreach (var p in new[] { "PMeeting/CompanyMeetingList", "PMeeting/MyHostMeetingList", "PMeeting/PublicQueryList" })
                Assert.Contains("Form?fields=" + fields, w.Page(P + p));
            Assert.Contains("_new: \"Form?fields=ActivityName,ActivityTheme,ActivityType,ActivityAdd,PlanStartTime,PlanFinishTime,StartSignUpTime,FinishSignUpTime,LimitCount\"", w.Page(P + "PActivity/FZDY"));

            // Pages that have their own add link, or offer no add at all, must render _new: false
            // so the grid draws no second 新增 button.
            foreach (var p in new[] { P + "PartyJoin17/Index", P + "PartyJoin20/Index", P + "PMeeting/BranchMeetingList", P + "PActivity/HomeActivityList", P + "Intranet/Index",
                P + "PLittleWishes/MyLittleWishes", P + "PaymentPartyMembershipDues/Index", "/HomePartyPlatform/Party", P + "PMeeting/BranchMeetingListForAss", P + "PMeeting/MyHostMeetingList",
                P + "PMeeting/MyMeetingList", P + "PLittleWishes/AchieveLittleWishes", P + "PLittleWishes/MultiPageAchieveWish", P + "PLittleWishes/MultiPageMyWish", P + "PLittleWishes/ReviewLittleWishes",
                P + "PActivity/ActivityAssList", P + "PActivity/ParticipateActivities", "/HomePartyPlatform/InnerHomePage", "/HomePartyPlatform/PartyNewsMoreList" })
                Assert.Contains("_new: false", w.Page(p));
        }

        [Fact]
        public void PreparatoryTalkWithoutItsMemberIsRefused()
        {
            var w = Web.Admin();
            var title = "无人谈话" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // UserID is posted empty while every other field carries a usable value.
            var m = w.Json(P + "PartyJoin26/SubmitForm", "KeyValue", "", "Title", title, "CheckMark", "1", "UserID", "", "PartyJoin26Content", "谈话", "IsFinished", "false", "FinishTime", "");
            // The add must fail with the Guid parse error text, and the list check below shows
            // that no row with this title was left behind.
            Assert.Equal("操作失败：Unrecognized Guid format.", (string)m["Message"]);
            Assert.DoesNotContain(w.Json(P + "PartyJoin26/ListJsonForGrid", "page", "1", "rows", "1000", "keywords", "")["rows"], r => (string)r["Title"] == title);
        }
    }
}
