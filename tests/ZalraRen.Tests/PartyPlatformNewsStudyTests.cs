/*
 * End-to-end tests drive the party-platform web endpoints through a Web client, covering news,
 * notices, portal article pushes, signature images, study plans and notes, position posts,
 * propaganda statistics, public opinion, business files and the portal sign-in. Each test signs in
 * as the admin through Web.Admin or as the branch member through BranchMember. It creates records
 * whose titles carry a random eight-character tag, then finds them again by that tag in list
 * endpoints so rows from other runs don't match. NewNews and PutInTemp create a record and return
 * its key read back from a grid, so later calls depend on that lookup finding exactly one row.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>
    /// No instance state is shared, and each test builds its own signed-in clients, but the tests
    /// rely on records already present under the fixed keys below and on a stored signature for one
    /// opinion entity.
    /// </summary>
    public class PartyPlatformNewsStudyTests
    {
        /// <summary>
        /// P prefixes every party-platform route. Admin is passed as person in charge and
        /// department, Branch as the plan's party branch, and Member as a notice recipient and
        /// propaganda author. Leaf is looked up as the id of a column without sub-columns in the
        /// portal category tree.
        /// </summary>
        const string P = "/PartyPlatform/", Admin = "00000000-0000-0000-0000-000000000001", Branch = "13000000-0000-0000-0000-000000000002",
            Member = "13000000-0000-0000-0000-000000000011", Leaf = "13a00000-0000-0000-0000-000000000003";

        /// <summary>
        /// Format "N" gives 32 hex digits with no hyphens, and the first 8 serve as a suffix that
        /// makes this run's titles searchable on their own.
        /// </summary>
        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>
        /// Returns a new client signed in through the home sign-in endpoint as the branch member,
        /// failing the test at once if the sign-in does not report Success; callers get a separate
        /// client on each call.
        /// </summary>
        static Web BranchMember()
        {
            var w = new Web();
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", "branchmember", "PassWord", "admin")["Success"]);
            return w;
        }

        /// <summary>
        /// Creates a news item with the given title, content and type, asserts the add message,
        /// then searches the grid by title and returns pNewsOID of the match. Single throws unless
        /// exactly one row matches, which is why callers put the tag in the title.
        /// </summary>
        static string NewNews(Web w, string title, string content = "<p>x</p>", string type = "2")
        {
            Assert.Equal("新增成功。", (string)w.Json(P + "PNews/SubmitForm", "KeyValue", "", "Title", title, "SubTitle", "s-" + title, "NewsType", type,
                "NewsContent", content, "IsPublic", "true", "IsTop", "false", "NewsTime", "2031-03-04 10:00")["Message"]);
            return (string)w.Json(P + "PNews/ListJsonForGrid", "page", "1", "rows", "5", "keywords", title)["rows"].Single()["pNewsOID"];
        }

        [Fact]
        public void NewsIsPublishedReadSetOnTopListedByTypeAndDeleted()
        {
            var w = Web.Admin();
            string tag = Tag(), a = NewNews(w, "NewsA-" + tag), b = NewNews(w, "NewsB-" + tag);
            // Both items made above have type 2 and contain the tag, so the public list for type 2
            // must return exactly two rows, and its type name is checked as the label for that
            // type.
            var row = w.Json(P + "PNews/ListPublicNewsByType", "page", "1", "rows", "50", "keywords", tag, "newsType", "2")["rows"];
            Assert.Equal(2, row.Count());
            Assert.Equal("基层动态", (string)row.First()["NewsTypeName"]);
            // Two AddRead calls on one new item must leave PV at 2, so each call counts one read,
            // with no per-user de-duplication.
            w.Post(P + "PNews/AddRead", "KeyValue", a);
            w.Post(P + "PNews/AddRead", "KeyValue", a);
            Assert.Equal(2, (int)w.Json(P + "PNews/EntityJson", "KeyValue", a)["PV"]);
            w.Post(P + "PNews/SetNewsTop", "KeyValue", a);
            Assert.Contains(w.Json(P + "PNews/ListJsonForGridByMobileTop"), n => (string)n["pNewsOID"] == a);
            // The edit sends only title, type and time, and the new title must be what EntityJson
            // reads back.
            Assert.Equal("编辑成功。", (string)w.Json(P + "PNews/SubmitForm", "KeyValue", b, "Title", "NewsB2-" + tag, "NewsType", "2", "NewsTime", "2031-03-05")["Message"]);
            Assert.Equal("NewsB2-" + tag, (string)w.Json(P + "PNews/EntityJson", "KeyValue", b)["Title"]);
            Assert.Contains("NewsA-" + tag, w.Json(P + "PNews/NewsListforGrid", "page", "1", "rows", "500").ToString());
            // Each page only has to render and contain the word for news; the detail page gets
            // item A's key.
            foreach (var page in new[] { "NewsList", "NewsDetail?KeyValue=" + a, "PublicQueryList?newsType=2", "ListAll", "AnalysisNews", "AnalysisNewsAndActivity", "NewListTestByBootstrap" })
                Assert.Contains("新闻", w.Page(P + "PNews/" + page));
            // After B is deleted, the tag search must return A alone.
            w.Post(P + "PNews/Delete", "KeyValues", b);
            Assert.Single(w.Json(P + "PNews/ListJsonForGrid", "page", "1", "rows", "5", "keywords", tag)["rows"]);
        }

        [Fact]
        public void NoticesReachThePeopleTheyAreSentTo()
        {
            var w = Web.Admin();
            string tag = Tag();
            // The notice is addressed to Member only. This endpoint's result uses the lower-case
            // key "message", while the refusal checked further down reads "Code".
            Assert.Equal("新增成功。", (string)w.Json(P + "PNotice/SubmitForm", "KeyValue", "", "Title", "Notice-" + tag, "NoticeContent", "c", "Urgency", "2",
                "SendTime", "2031-01-01", "selectedNoticePeople", "支部党员", "selectedNoticePeopleOID", Member)["message"]);
            var m = BranchMember();
            // The member's own list must hold the notice exactly once by title, and urgency 2 must
            // come back named as urgent.
            var mine = m.Json(P + "PNotice/MyNoticeList", "page", "1", "rows", "500")["rows"].Single(n => (string)n["Title"] == "Notice-" + tag);
            Assert.Equal("紧急", (string)mine["UrgencyName"]);
            string k = (string)mine["PNoticeOID"];
            Assert.Contains(m.Json(P + "PNotice/MyNoticeListJsonForGrid", "page", "1", "rows", "500")["rows"], n => (string)n["PNoticeOID"] == k);
            Assert.Contains(m.Json(P + "PNotice/GetListByUserUrgency", "urgency", "2")["rows"], n => (string)n["PNoticeOID"] == k);
            // The admin is not a recipient, so the admin's own list must not show it.
            Assert.DoesNotContain(w.Json(P + "PNotice/MyNoticeList", "page", "1", "rows", "500")["rows"], n => (string)n["PNoticeOID"] == k);
            // One read by the member and a top flag set by the admin must both show on the entity:
            // PV 1 and IsTop true.
            m.Post(P + "PNotice/AddRead", "KeyValue", k);
            w.Post(P + "PNotice/SetNoticeTop", "KeyValue", k);
            var e = w.Json(P + "PNotice/EntityJson", "KeyValue", k);
            Assert.Equal(1, (int)e["PV"]);
            Assert.True((bool)e["IsTop"]);
            Assert.Contains("通知", m.Page(P + "PNotice/HomeNoticeList"));
            Assert.Contains("通知", m.Page(P + "PNotice/NoticeDetail?KeyValue=" + k));
            // Submitting a notice without any recipient must fail with Code -1.
            Assert.Equal("-1", (string)w.Json(P + "PNotice/SubmitForm", "KeyValue", "", "Title", "NoPeople-" + tag, "selectedNoticePeopleOID", "")["Code"]);
            // Deleting the notice removes it from the member's grid as well.
            w.Post(P + "PNotice/Delete", "KeyValues", k);
            Assert.DoesNotContain(m.Json(P + "PNotice/MyNoticeListJsonForGrid", "page", "1", "rows", "500")["rows"], n => (string)n["PNoticeOID"] == k);
        }

        /// <summary>
        /// Queues a news item for portal review under the given column, then returns the ID of its
        /// queue row among the caller's rows with PayFinished False, matched by Entity equal to the
        /// news key; Single requires exactly one such pending row.
        /// </summary>
        static string PutInTemp(Web w, string news, string category)
        {
            Assert.Equal("文章推送审核成功！", (string)w.Json(P + "PCommon/PutInPSyncWebSiteArticleTemp", "KeyValue", news, "ArticleType", "news",
                "ArticleCategoryID", category, "ArticleRoute", "r")["Message"]);
            return (string)w.Json(P + "PSyncWebSiteArticleTemp/ListSelfJsonForGrid", "page", "1", "rows", "500", "PayFinished", "False")["rows"].Single(r => (string)r["Entity"] == news)["ID"];
        }

        [Fact]
        public void ArticlesArePushedToThePartyPortal()
        {
            var w = Web.Admin();
            string tag = Tag(), news = NewNews(w, "Portal-" + tag);
            // The category tree is searched at any depth for child nodes with id Leaf; AttributeA
            // holds the full column path joined by arrows, and hasChildren must be false for a
            // column that takes articles.
            var columns = w.Json(P + "PCommon/GetArticleCategoryID");
            var leaf = columns.SelectTokens("$..ChildNodes[*]").Single(c => (string)c["id"] == Leaf);
            Assert.Equal("党建网->党建工作新动态->支部风采", (string)leaf["AttributeA"]);
            Assert.False((bool)leaf["hasChildren"]);
            string temp = PutInTemp(w, news, Leaf);
            // SyncStates on the news row must read submitted-pending-review after queuing and
            // submitted-reviewed after the push, so the news grid follows the queue state.
            Assert.Equal("提交待审核", (string)w.Json(P + "PNews/ListJsonForGrid", "page", "1", "rows", "5", "keywords", tag)["rows"].Single()["SyncStates"]);
            Assert.Equal("文章已成功推送到门户网站！", (string)w.Json(P + "PCommon/SyncWebSiteArticle", "KeyValue", temp, "ArticleType", "news")["Message"]);
            Assert.Equal("提交已审核", (string)w.Json(P + "PNews/ListJsonForGrid", "page", "1", "rows", "5", "keywords", tag)["rows"].Single()["SyncStates"]);
            // After the push succeeds, the queue row is listed under PayFinished True.
            Assert.Contains(w.Json(P + "PSyncWebSiteArticleTemp/ListSelfJsonForGrid", "page", "1", "rows", "500", "PayFinished", "True")["rows"], r => (string)r["ID"] == temp);
            Assert.Contains("门户", w.Page(P + "PCommon/Index"));
            // Pushing the same queue row with an unsupported article type returns the
            // no-push-method message.
            Assert.Equal("同步失败，未找到此类型的推送方法！", (string)w.Json(P + "PCommon/SyncWebSiteArticle", "KeyValue", temp, "ArticleType", "video")["Message"]);
        }

        [Fact]
        public void ThePortalRefusesAColumnWithSubColumnsAndAMissingImageStopsThePush()
        {
            var w = Web.Admin();
            string tag = Tag();
            // Queued under a column that has sub-columns, the push must report Success false, and
            // the message gives the title followed by the reason that the column cannot publish
            // articles.
            string upper = PutInTemp(w, NewNews(w, "Upper-" + tag), "13a00000-0000-0000-0000-000000000002");
            var m = w.Json(P + "PCommon/SyncWebSiteArticle", "KeyValue", upper, "ArticleType", "news");
            Assert.False((bool)m["Success"]);
            Assert.Equal("Upper-" + tag + ";等文章推送失败。【错误原因】栏目党建网-党建工作新动态不能发布文章", (string)m["Message"]);

            // The content refers to a tagged image path under /Upload that the test never creates,
            // so the push must stop with a message naming the title in book quotes and the missing
            // path.
            string img = PutInTemp(w, NewNews(w, "Img-" + tag, "<p><img src=\"/Upload/none-" + tag + ".png\"></p>"), Leaf);
            Assert.Equal("《Img-" + tag + "》的图片未找到：/Upload/none-" + tag + ".png", (string)w.Json(P + "PCommon/SyncWebSiteArticle", "KeyValue", img, "ArticleType", "news")["Message"]);
        }

        [Fact]
        public void SignatureImagesAreWrittenForAnOpinionWithASignature()
        {
            var w = Web.Admin();
            // A random entity id with domain name admin must validate as Valid.
            Assert.Equal("Valid", (string)w.Json(P + "PCommon/ValidateSign", "EntityId", Guid.NewGuid().ToString(), "DomainName", "admin")["data"]);
            // A random entity has no signature for this activity, so NotFound is expected; the
            // fixed entity key below has one, and after Found the image must be fetchable at a
            // path built from domain name and activity id.
            Assert.Equal("NotFound", (string)w.Json(P + "PCommon/ShowSignImg", "EntityId", Guid.NewGuid().ToString(), "DomainName", "admin", "ActDefId", "PAdvice_Wor1_Act2")["data"]);
            Assert.Equal("Found", (string)w.Json(P + "PCommon/ShowSignImg", "EntityId", "13000000-0000-0000-0000-000000000402", "DomainName", "admin", "ActDefId", "PAdvice_Wor1_Act2")["data"]);
            var png = w.Page("/Content/images/SignImg/admin_PAdvice_Wor1_Act2.png");
            // A PNG file begins with byte 0x89 followed by the letters PNG, so the first four
            // characters must contain "PNG".
            Assert.Contains("PNG", png.Substring(0, 4));
        }

        [Fact]
        public void AnAnnualPlanMakesTwelveMonthsAndMonthlyContentGivesBranchMembersNotes()
        {
            var w = Web.Admin();
            string tag = Tag();
            // Backup1 carries the plan year 2031, and the monthly titles checked below are built
            // from it.
            Assert.Equal("新增成功。", (string)w.Json(P + "PAnnualStudyPlan/SubmitForm", "KeyValue", "", "PlanName", "Plan-" + tag, "Backup1", "2031",
                "PartyBranchID", Branch, "PersonInChargeID", Admin, "StudyStyle", "集中学习")["Message"]);
            string annual = (string)w.Json(P + "PAnnualStudyPlan/ListJsonForGrid", "page", "1", "rows", "500")["rows"].Single(r => (string)r["PlanName"] == "Plan-" + tag)["PAnnualStudyPlanOID"];
            // Saving the annual plan must create twelve monthly plans, and the March one is found
            // by its generated title.
            var months = w.Json(P + "PMonthlyStudyPlan/FindMonthPlanByAnnualPlanID", "page", "1", "rows", "50", "AnnualStudyPlanID", annual)["rows"];
            Assert.Equal(12, months.Count());
            string march = (string)months.Single(m => (string)m["MonthlyStudyTitle"] == "2031年度3月份学习计划")["PMonthlyStudyPlanOID"];
            Assert.Contains("成功", (string)w.Json(P + "PMonthStudyContent/SubmitForm", "KeyValue", "", "MonthStudyPlanId", march, "ContentTitle", "C-" + tag,
                "StudyContent", "Content-" + tag, "PersonInChargeID", Admin, "StudyStyle", "讨论", "StudyDate", "2031-03-10")["Message"]);
            // The print data must hold the study content at column 1 of the first row, and QR must
            // point at a PNG under /Upload/QRCode named after the monthly plan key.
            var print = w.Json(P + "PMonthStudyContent/EntityJsonForPrint", "MonthStudyPlanID", march);
            Assert.Equal("Content-" + tag, (string)print["data"][0][1]);
            Assert.EndsWith("/Upload/QRCode/" + march + ".png", (string)print["QR"]);
            Assert.Contains("导出", w.Page(P + "PMonthStudyContent/ExportStudyContent?MonthStudyPlanID=" + march));

            // Adding monthly content must give the branch member a study-note row tied to that
            // content and to the annual plan; each BranchMember call signs in a new client.
            var note = BranchMember().Json(P + "PSudyNote/ListStudyNoteForUser", "page", "1", "rows", "500", "NoteType", "学习笔记")["rows"].Single(n => (string)n["MonthStudyContentName"] == "Content-" + tag);
            Assert.Equal("Plan-" + tag, (string)note["AnnualStudyPlanName"]);
            // A note for study that has not started yet must refuse an upload with that message.
            Assert.Equal("还没有开始学习，不能上传学习笔记", (string)BranchMember().Json(P + "PSudyNote/CanUploadStudyNote", "KeyValue", (string)note["PSudyNoteOID"])["Message"]);
        }

        [Fact]
        public void StudyExperienceIsWrittenListedAndCountedForTheBranch()
        {
            var m = BranchMember();
            string tag = Tag();
            // An experience saved by the member must be listed under the experience note type with
            // the member's branch name.
            Assert.True((bool)m.Json(P + "PSudyNote/SubmitFormForExprience", "KeyValue", "", "NoteTitle", "Exp-" + tag)["Success"]);
            var exp = m.Json(P + "PSudyNote/ListStudyNoteForUser", "page", "1", "rows", "500", "NoteType", "学习心得")["rows"].Single(n => (string)n["NoteTitle"] == "Exp-" + tag);
            Assert.Equal("第一党支部", (string)exp["OrgName"]);
            // The mobile save sends a UserID equal to the Admin key, and the row is still expected
            // in the member's own experience list.
            Assert.True((bool)m.Json(P + "PSudyNote/SubmitFormExprienceFromMobile", "KeyValue", "", "NoteTitle", "Mobile-" + tag, "StudyType", "学习心得", "UserID", "00000000-0000-0000-0000-000000000001")["Success"]);
            Assert.Contains(m.Json(P + "PSudyNote/ListStudyNoteForUser", "page", "1", "rows", "500", "NoteType", "学习心得")["rows"], n => (string)n["NoteTitle"] == "Mobile-" + tag);
            // The admin editing the member's experience through the mobile endpoint must be
            // refused with the only-your-own message.
            Assert.Equal("操作失败：只能修改本人的学习心得", (string)Web.Admin().Json(P + "PSudyNote/SubmitFormExprienceFromMobile", "KeyValue", (string)exp["PSudyNoteOID"], "NoteTitle", "x")["Message"]);
            // AnalysisBranchNote returns parallel arrays: the branch's index in AllPartyBranchName
            // picks its count in AllCount. If the name is missing, IndexOf gives -1 and the count
            // lookup fails the test.
            var counts = m.Json(P + "PSudyNote/AnalysisBranchNote");
            int i = counts["AllPartyBranchName"].Select(t => (string)t).ToList().IndexOf("第一党支部");
            Assert.True((int)counts["AllCount"][i] >= 1);
            foreach (var page in new[] { "MyNoteList", "BranchNoteList", "CompanyNoteList", "MyExprienceList", "MyExprienceEdit", "BranchExprienceList", "ViewExprience?KeyValue=" + exp["PSudyNoteOID"], "AnalysisNote" })
                Assert.Contains("学习", m.Page(P + "PSudyNote/" + page));
            m.Post(P + "PSudyNote/Delete", "KeyValues", (string)exp["PSudyNoteOID"]);
            Assert.DoesNotContain(m.Json(P + "PSudyNote/ListStudyNoteForUser", "page", "1", "rows", "500", "NoteType", "学习心得")["rows"], n => (string)n["NoteTitle"] == "Exp-" + tag);
        }

        [Fact]
        public void ASaveWithNoKeyChangesNoOtherPost()
        {
            var w = Web.Admin();
            string tag = Tag(), key = Guid.NewGuid().ToString();
            // The first save uses a Guid key chosen here, and its result isn't checked; the second
            // save, sent without a key, must report failure and leave the first record's title
            // unchanged.
            w.Json(P + "PPositionConstruction/SubmitForm", "KeyValue", key, "Title", "Key-" + tag, "Type", "1");
            Assert.False((bool)w.Json(P + "PPositionConstruction/SubmitForm", "KeyValue", "", "Title", "NoKey-" + tag, "Type", "1")["Success"]);
            Assert.Equal("Key-" + tag, (string)w.Json(P + "PPositionConstruction/EntityJson", "KeyValue", key)["Title"]);
            // The keyless title must not reach the grid at all.
            Assert.Empty(w.Json(P + "PPositionConstruction/ListJsonForGrid", "page", "1", "rows", "5", "keywords", "NoKey-" + tag, "orgID", Guid.Empty.ToString())["rows"]);
        }

        [Fact]
        public void PositionPostsPropagandaRankingsAndPublicOpinionAreKept()
        {
            var w = Web.Admin();
            string tag = Tag();
            Assert.Contains("成功", (string)w.Json(P + "PPositionConstruction/SubmitForm", "KeyValue", Guid.NewGuid().ToString(), "Title", "Pos-" + tag, "Type", "1", "PositionConstructionContent", "c")["Message"]);
            string pos = (string)w.Json(P + "PPositionConstruction/ListJsonForGrid", "page", "1", "rows", "5", "keywords", "Pos-" + tag, "orgID", Guid.Empty.ToString())["rows"].Single()["PositionConstructionOID"];
            // One AddRead on the new post must leave PV at 1.
            w.Post(P + "PPositionConstruction/AddRead", "KeyValue", pos);
            Assert.Equal(1, (int)w.Json(P + "PPositionConstruction/EntityJson", "KeyValue", pos)["PV"]);
            Assert.Contains("阵地", w.Page(P + "PPositionConstruction/PPCList"));
            Assert.Contains("阵地", w.Page(P + "PPositionConstruction/PPCDetail?KeyValue=" + pos));

            // Next's upper bound is exclusive, so the year falls between 2100 and 2998; the
            // statistic filters by year, department and author rather than by tag, so a random
            // year keeps earlier runs' items out of the count.
            string year = new Random().Next(2100, 2999).ToString();
            // Items A and B are dated the first and second of February of that year and should
            // give Member a count of 2.
            foreach (var t in new[] { "A", "B" })
                Assert.Contains("成功", (string)w.Json(P + "PPropaganda/SubmitForm", "KeyValue", "", "Title", "Prop" + t + "-" + tag, "AuthorID", Member,
                    "DeptID", Admin, "SubmitTime", year + "-02-0" + (t == "A" ? "1" : "2"), "RealScore", "2.5")["Message"]);
            // Only Member's row is read; the author and department names it returns must match the
            // server's records for those keys.
            var stat = w.Json(P + "PPropaganda/ListAuthorStatistic", "DeptID", Admin, "StartTime", year + "-01-01", "EndTime", year + "-12-31")["rows"].Single(r => (string)r["AuthorID"] == Member);
            Assert.Equal(2, (int)stat["number"]);
            Assert.Equal("支部党员", (string)stat["Author"]);
            Assert.Equal("总公司", (string)stat["DeptName"]);
            foreach (var page in new[] { "QueryList", "DeptRankingList" }) Assert.Contains("部门排名", w.Page(P + "PPropaganda/" + page));

            Assert.Contains("成功", (string)w.Json(P + "PPublicOpinoin/SubmitForm", "KeyValue", "", "Title", "Op-" + tag, "OpinoinContent", "about Op-" + tag, "URL", "http://example.org/" + tag, "PublicDate", "2031-01-01")["Message"]);
            // The search result's cell array holds the title at index 2, with the matched text
            // wrapped in a red span.
            var cell = w.Json(P + "PPublicOpinoin/ListJsonBySearch", "page", "1", "rows", "5", "keywords", "Op-" + tag)["rows"].Single()["cell"];
            Assert.Equal("<span style='color:#FF0012'>Op-" + tag + "</span>", (string)cell[2]);
        }

        [Fact]
        public void BusinessFilesAreKeptByType()
        {
            var w = Web.Admin();
            string tag = Tag();
            // Files are added under two business types given in the query string; both carry the
            // tag, so the Sup filter must still return only the Sup file.
            foreach (var bt in new[] { "Sup", "RiskControl" })
                Assert.Contains("成功", (string)w.Json(P + "PFile/SubmitFormForAdd?BusiType=" + bt, "KeyValue", Guid.NewGuid().ToString(), "FileName", bt + "-" + tag, "FileNo", "N-" + tag, "FileType", "1")["Message"]);
            var sup = w.Json(P + "PFile/ListFileByBusinessType", "page", "1", "rows", "5", "keywords", tag, "BusiType", "Sup", "FileType", "1")["rows"].Single();
            Assert.Equal("Sup-" + tag, (string)sup["FileName"]);
            // BusinessType and FileType come back as display names: Sup as supply and file type 1
            // as labor contract.
            Assert.Equal("供应", (string)sup["BusinessType"]);
            Assert.Equal("劳动合同", (string)sup["FileType"]);
            string k = (string)sup["PFileOID"];
            Assert.Contains("成功", (string)w.Json(P + "PFile/SubmitForm?BusiType=Sup", "KeyValue", k, "FileName", "Sup2-" + tag, "FileType", "1")["Message"]);
            Assert.Equal("Sup2-" + tag, (string)w.Json(P + "PFile/EntityJson", "KeyValue", k)["FileName"]);
            // Four business types times five views gives twenty pages, all requested with the Sup
            // file's key, and each must contain the word for file.
            foreach (var p in new[] { "Sup", "LaborInspec", "LaborRight", "RiskControl" })
                foreach (var s in new[] { "List", "Edit", "Detail", "Check", "Start" }) Assert.Contains("文件", w.Page(P + "PFile/" + p + s + "?KeyValue=" + k));
            w.Post(P + "PFile/Delete", "KeyValues", k);
            // After delete, the tag search under Sup returns no rows.
            Assert.Empty(w.Json(P + "PFile/ListFileByBusinessType", "page", "1", "rows", "5", "keywords", tag, "BusiType", "Sup", "FileType", "1")["rows"]);
        }

        [Fact]
        public void ThePartyPortalNeedsASignInAndCountsTheParty()
        {
            var anon = new Web();
            // An anonymous request for the portal page must be answered with 302, and an unknown
            // user name must get the no-such-user message.
            Assert.Equal(HttpStatusCode.Redirect, anon.Get("/HomePartyPlatform/Party").StatusCode);
            Assert.Equal("没有这个用户", (string)anon.Json("/HomePartyPlatform/SubmitSignin", "UserName", "nobody-" + Tag(), "PassWord", "x")["Message"]);
            var w = new Web();
            Assert.True((bool)w.Json("/HomePartyPlatform/SubmitSignin", "UserName", "admin", "PassWord", "admin")["Success"]);
            var stat = w.Json("/HomePartyPlatform/StatisticForParty");
            // Only lower bounds are checked, at least 2 and at least 1, so the test holds however
            // many records exist.
            Assert.True((int)stat["DangWeiGeShu"] >= 2);
            Assert.True((int)stat["DangYuanGeShu"] >= 1);
            // The sidebar menu must include the news list route.
            Assert.Contains(w.Json("/HomePartyPlatform/LoadAccordionMenu"), m => (string)m["Location"] == "/PartyPlatform/PNews/NewsList");
            // These pages are only requested; nothing about their content is asserted.
            foreach (var page in new[] { "Party", "Organization", "OrganizationOrgChart", "InnerHomePage", "PartyNewsDetail", "PartyNewsMoreList", "PartyMediaCenter",
                "MemberChart", "SHYKChart", "DWHChart", "MultiPartyOrg", "Accordionindex", "TWorkItemList", "MyFinishedWorkList", "PersonCenter" })
                w.Page("/HomePartyPlatform/" + page);
        }
    }
}
