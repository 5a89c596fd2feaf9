/*
 * Integration tests that drive the site through the Web helper and check that each home area is on
 * the menu and links to working pages. They also check that records created through the form
 * actions show up in the lists and detail pages the portal leads to. Each test signs in by
 * building its own Web instances and creates its own data. Record titles carry a random tag so a
 * run can find exactly its own rows among older data.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    public class HomePagesTests
    {
        const string Admin = "00000000-0000-0000-0000-000000000001";
        /// <summary>
        /// P prefixes the form and JSON action routes; H prefixes the portal pages that display
        /// them.
        /// </summary>
        const string P = "/PartyPlatform/", H = "/HomePartyPlatform/";

        /// <summary>
        /// Takes the first 8 of the 32 hex digits of a new GUID in "N" format, such as "3f2a9c01",
        /// so titles made in one run don't match rows left by earlier runs.
        /// </summary>
        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        [Fact]
        public void EachHomeIsOnTheMenuAndLeadsToItsSignInPersonalPageAndToDoList()
        {
            var w = Web.Admin();
            // The menu JSON is an array of entries; only each entry's Location string is kept for
            // the membership checks below.
            var menu = w.Json("/HomeSysModule/LoadAccordionMenu").Select(m => (string)m["Location"]).ToList();
            foreach (var home in new[] { "HomeSysModule", "HomeBookMeetRoom", "HomePartyPlatform" })
            {
                Assert.Contains("/" + home + "/Index", menu);
                var index = w.Page("/" + home + "/Index");
                foreach (var page in new[] { "SignIn", "PersonalPage", "PersonCenter", "TWorkItemList", "MyFinishedWorkList" })
                {
                    Assert.Contains("href=\"/" + home + "/" + page + "\"", index);
                    // A page counts as rendered when its HTML contains an h2 element.
                    Assert.Contains("<h2>", w.Page("/" + home + "/" + page));
                }
                // Each failed sign-in uses a fresh Web instance, so the expected failure messages
                // come back on each home without touching the admin client's state.
                Assert.Equal("密码错误", (string)new Web().Json("/" + home + "/SubmitSignin", "UserName", "admin", "PassWord", "wrong")["Message"]);
                Assert.Equal("域账户验证失败", (string)new Web().Json("/" + home + "/DomainLogin", "UserName", "admin")["Message"]);
            }
            // The admin's personal page must reference the role-check action that is then called
            // as a non-admin member.
            Assert.Contains("/HomeSysModule/getAdminRole", w.Page("/HomeSysModule/PersonalPage"));
            var member = new Web();
            Assert.True((bool)member.Json("/HomeSysModule/SubmitSignin", "UserName", "branchmember", "PassWord", "admin")["Success"]);
            // The member's own UserOID, read from getPersoninfo, is the userId passed to
            // getAdminRole.
            var notAdmin = member.Json("/HomeSysModule/getAdminRole", "userId", (string)member.Json("/HomeSysModule/getPersoninfo")["UserOID"]);
            // The role check answers with Success false for a non-admin, yet it carries the
            // ordinary success message, so the flag and not the message tells the roles apart.
            Assert.False((bool)notAdmin["Success"]);
            Assert.Equal("操作成功", (string)notAdmin["Message"]);
        }

        [Fact]
        public void TheHomeShowsMyKeyMatters()
        {
            var w = Web.Admin();
            var text = "要事" + Tag();
            // An empty KeyValue is passed to create a new key matter rather than edit one.
            Assert.True((bool)w.Json("/SysModule/TKeyMatter/SubmitForm", "KeyValue", "", "MatterContent", text, "MatterType", "1")["Success"]);
            Assert.Contains("/SysModule/TKeyMatter/GetKeyMatterInfoForHome", w.Page("/HomeSysModule/Accordionindex"));
            // A page size of 100 is assumed to be enough to include the matter just created.
            var rows = w.Json("/SysModule/TKeyMatter/GetKeyMatterInfoForHome", "page", "1", "rows", "100", "sidx", "", "sord", "desc")["rows"];
            Assert.Contains(rows, r => (string)r["MatterContent"] == text);
            var other = new Web();
            other.Json("/HomeSysModule/SubmitSignin", "UserName", "branchmember", "PassWord", "admin");
            // Signed in as branchmember, the same list must not show the admin's matter, so the
            // list is scoped per user.
            Assert.DoesNotContain(other.Json("/SysModule/TKeyMatter/GetKeyMatterInfoForHome", "page", "1", "rows", "100")["rows"], r => (string)r["MatterContent"] == text);
        }

        // The portal page, its list page (linked from the portal), the list action the list page calls, the row's id column, the detail page and its EntityJson.
        static void Reaches(Web w, string portal, string list, string listAction, string[] listArgs, string title, string titleCol, string idCol, string detail, string entityJson)
        {
            // The link check is skipped when the list is the portal page itself, as in the
            // supervision case.
            if (list != portal) Assert.Contains("href=\"" + H + list + "\"", w.Page(H + portal));
            var listPage = w.Page(H + list);
            Assert.Contains(listAction, listPage);
            Assert.Contains(H + detail, listPage);
            var args = new[] { "page", "1", "rows", "500", "sidx", "", "sord", "desc" }.Concat(listArgs).ToArray();
            // Single throws on zero or on several matches, so the tagged title must match exactly
            // one row in the first 500.
            var row = w.Json(listAction, args)["rows"].Single(r => (string)r[titleCol] == title);
            var id = (string)row[idCol];
            // The detail page is requested with the row's id as KeyValue; without a query it must
            // still reference the EntityJson action it loads from.
            Assert.Contains("<h2>", w.Page(H + detail + "?KeyValue=" + id));
            Assert.Contains(entityJson, w.Page(H + detail));
            // Loading the entity by that id must return the same title in the same column the list
            // used.
            Assert.Equal(title, (string)w.Json(entityJson, "KeyValue", id)[titleCol]);
        }

        [Fact]
        public void ThePortalHomeLeadsToEachDetailPageThroughItsList()
        {
            var w = Web.Admin();
            string t = Tag(), none = Guid.Empty.ToString();
            Assert.Equal("新增成功。", (string)w.Json(P + "PNews/SubmitForm", "KeyValue", "", "Title", "新闻" + t, "NewsType", "1", "NewsContent", "正文",
                "IsPublic", "true", "IsTop", "true", "NewsTime", "2031-03-04 10:00")["Message"]);
            Assert.True((bool)w.Json(P + "PActivity/SubmitForm", "ActivityName", "活动" + t, "ActivityType", "2", "PlanStartTime", "2025-06-01 09:00")["Success"]);
            // This action reports its outcome under a lowercase "success" key, and the JToken
            // indexer matches the key's exact case.
            Assert.True((bool)w.Json(P + "PMeeting/SubmitForm", "MeetingName", "会议" + t, "MeetingType", "3", "PlanStartTime", "2025-06-02 09:00",
                "PresenterID", Admin, "OrgID", none)["success"]);
            Assert.True((bool)w.Json(P + "PRules/SubmitForm", "RulesName", "规章" + t, "RulesType", "1", "RulesContent", "条文")["Success"]);
            Assert.True((bool)w.Json(P + "PRegime/SubmitForm", "RegimeName", "制度" + t, "RegimeContent", "条文", "IsPublic", "true")["Success"]);
            Assert.True((bool)w.Json(P + "PSupervision/SubmitForm", "Title", "督查" + t, "SupervisionType", "1", "Result", "整改")["Success"]);
            // A fresh GUID is sent as KeyValue for this form and the next one, while other creates
            // send an empty KeyValue or none at all.
            Assert.True((bool)w.Json(P + "PPositionConstruction/SubmitForm", "KeyValue", Guid.NewGuid().ToString(), "Title", "阵地" + t, "Type", "1")["Success"]);
            Assert.True((bool)w.Json(P + "PConnectPeople/SubmitForm", "KeyValue", Guid.NewGuid().ToString(), "PConnectPeopleTheme", "联系" + t,
                "ConnecUserID", Admin, "OrgID", Admin, "TalkedUserType", "1", "TalkingTime", "2025-05-01")["Success"]);
            Assert.True((bool)w.Json(P + "PConversation/SubmitForm", "KeyValue", "", "TalkerUserID", Admin, "TalkedUserID", Admin, "TalkedUserType", "2",
                "OrgID", Admin, "TalkingContent", "谈话" + t)["Success"]);
            Assert.True((bool)w.Json(P + "PSudyNote/SubmitFormForExprience", "KeyValue", "", "NoteTitle", "心得" + t)["Success"]);

            var no = new string[0];
            // For example, the news titled "新闻"+tag is found by Title in ListPublicNewsByType, its
            // pNewsOID opens PartyNewsDetail, and PNews/EntityJson returns that Title.
            Reaches(w, "Party", "PartyNewsMoreList", P + "PNews/ListPublicNewsByType", no, "新闻" + t, "Title", "pNewsOID", "PartyNewsDetail", P + "PNews/EntityJson");
            Reaches(w, "Party", "PartyMediaCenter", P + "PNews/ListPublicNewsByType", no, "新闻" + t, "Title", "pNewsOID", "PartyMediaDetail", P + "PNews/EntityJson");
            Reaches(w, "Party", "InnerHomePage", P + "PNews/NewsListGridForHome", no, "新闻" + t, "Title", "pNewsOID", "PartyNewsDetail", P + "PNews/EntityJson");
            Reaches(w, "Party", "PartyActicityMoreList", P + "PActivity/ListJsonForGrid", no, "活动" + t, "ActivityName", "PActivityOID", "PartyActivityDetail", P + "PActivity/EntityJson");
            Reaches(w, "Party", "PartyMeetingMoreList", P + "PMeeting/ListJsonForGrid", no, "会议" + t, "MeetingName", "PMeetingOID", "PartyMeetingDetail", P + "PMeeting/EntityJson");
            // The id and title column names differ in case between lists, such as "rulesName" and
            // "pRulesOID", and must match the JSON exactly.
            Reaches(w, "Party", "PartyRulesMoreList", P + "PRules/ListJsonForGrid", no, "规章" + t, "rulesName", "pRulesOID", "PartyRulesDetail", P + "PRules/EntityJson");
            // Rules and regimes share one list page, which must call both list actions.
            Reaches(w, "Party", "PartyRulesMoreList", P + "PRegime/ListJsonForGrid", no, "制度" + t, "RegimeName", "PRegimeOID", "PartyRegimeDetail", P + "PRegime/EntityJson");
            Reaches(w, "Party", "PartyPositionMoreList", P + "PPositionConstruction/ListJsonForGrid", no, "阵地" + t, "Title", "PositionConstructionOID", "PartyPositionConstructionDetail", P + "PPositionConstruction/EntityJson");
            Reaches(w, "Party", "PartyConnectMoreList", P + "PConnectPeople/ListJsonForGrid", no, "联系" + t, "PConnectPeopleTheme", "id", "PartyConnectDetail", P + "PConnectPeople/EntityJson");
            Reaches(w, "Party", "PartyConversationMoreList", P + "PConversation/ListJsonForGrid", no, "谈话" + t, "TalkingContent", "PConversationOID", "PartyConversationDetail", P + "PConversation/EntityJson");
            Reaches(w, "Party", "PartyNoteMoreList", P + "PSudyNote/ListCompanyNoteOrExperience", new[] { "companyId", "", "branchId", "", "NoteType", "" }, "心得" + t, "NoteTitle", "PSudyNoteOID", "PartyNoteDetail", P + "PSudyNote/EntityJson");
            Reaches(w, "Party", "PartyNARTDSearch", P + "PNews/ListJsonForGrid", new[] { "keywords", t }, "新闻" + t, "Title", "pNewsOID", "PartyNewsDetail", P + "PNews/EntityJson");
            Reaches(w, "Party", "Party", P + "PSupervision/ListJsonForGrid", no, "督查" + t, "Title", "PSupervisionOID", "PartySupervisionDetail", P + "PSupervision/EntityJson");

            // The meeting statistics count the meeting by its type and lead to that type's meetings.
            Assert.Contains("href=\"" + H + "PartyMeetingStatistics\"", w.Page(H + "Party"));
            Assert.Contains(H + "PartyMeetingStatisticsMeetType?MeetingType=", w.Page(H + "PartyMeetingStatistics"));
            // The statistics array must count at least one meeting in its third entry once the
            // type-3 meeting above exists.
            Assert.True((int)w.Json(P + "PMeeting/AnalysisMeetingNumber")[2]["y"] >= 1);
            Assert.Contains(P + "PMeeting/ListCompanyMeetForGrid", w.Page(H + "PartyMeetingStatisticsMeetType?MeetingType=3"));
            // Filtering by the tag narrows the company meeting list to this run's meeting, so type
            // 3 yields exactly it and type 1 yields nothing.
            var ofType = w.Json(P + "PMeeting/ListCompanyMeetForGrid", "page", "1", "rows", "500", "meetingType", "3", "keywords", t)["rows"];
            Assert.Equal("会议" + t, (string)ofType.Single()["MeetingName"]);
            Assert.Empty(w.Json(P + "PMeeting/ListCompanyMeetForGrid", "page", "1", "rows", "500", "meetingType", "1", "keywords", t)["rows"]);
        }

        [Fact]
        public void ThePortalHomeLeadsToTheOrganizationsAndTheCharts()
        {
            var w = Web.Admin();
            var portal = w.Page(H + "Party");
            foreach (var page in new[] { "PartyPlatformEntrance", "Organization", "MultiParty", "MultiPartyOrg", "MemberChart", "OtherPartyMemberChart", "LeaderChart", "ActivityChart", "SHYKChart", "DWHChart" })
            {
                Assert.Contains("href=\"" + H + page + "\"", portal);
                Assert.Contains("<h2>", w.Page(H + page));
            }
            Assert.Contains("href=\"" + H + "SHYKDetailChart\"", w.Page(H + "SHYKChart"));
            Assert.Contains("<h2>", w.Page(H + "SHYKDetailChart"));
            // The organization page contains the chart link with a literal "{}" placeholder for
            // the organization id.
            Assert.Contains(H + "OrganizationOrgChart?tOrganizeOID={}", w.Page(H + "Organization"));
            Assert.Contains("<h2>", w.Page(H + "OrganizationOrgChart?tOrganizeOID=" + Admin));
            var tree = w.Json("/SysModule/TOrganize/OrgChartTreeJson", "tOrganizeOID", Admin);
            Assert.Equal("总公司", (string)tree["name"]);
            Assert.Contains(tree["children"], c => (string)c["name"] == "公司党委");

            var name = "统计活动" + Tag();
            // The chart returns parallel names and numbers arrays, so the count is read at the
            // position where the named type appears in names.
            Func<int> volunteer = () => { var c = w.Json(P + "PActivity/AnalysisActivityType"); return (int)c["numbers"][c["names"].Select(n => (string)n).ToList().IndexOf("志愿服务")]; };
            int before = volunteer();
            Assert.True((bool)w.Json(P + "PActivity/SubmitForm", "ActivityName", name, "ActivityType", "2", "PlanStartTime", "2025-06-01 09:00")["Success"]);
            Assert.Contains(P + "PActivity/AnalysisActivityType", w.Page(H + "ActivityChart"));
            // Creating one more activity of type 2 must raise that chart count by exactly one,
            // compared with the count read just before.
            Assert.Equal(before + 1, volunteer());
        }
    }
}
