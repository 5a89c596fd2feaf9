/*
 * Walks PartyPlatform record pages as the admin and checks both the links each list renders and
 * the JSON actions behind them. Files of four business types are added, found by type, checked
 * with a score and status, and read back. Visits and talks are added and their opinion and print
 * tables are reached. An appraisal is built from an item tree, published, and scored by a second
 * signed-in user before the admin reads that appraiser's records. The remaining tests only check
 * that the assessment, record, dues and opinion pages contain the expected link templates and
 * option lists.
 */
using System;
using System.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>Files, talks, appraisal and assessment, record and dues pages reached from their rows, lists and menu.</summary>
    public class PartyPlatformFilesAppraisalPagesTests
    {
        const string P = "/PartyPlatform/", Admin = "00000000-0000-0000-0000-000000000001";
        /// <summary>
        /// Fixed branch and member ids used only by the appraisal test, in which MemberA scores
        /// MemberB.
        /// </summary>
        const string AppraisalBranch = "15000000-0000-0000-0015-000000000001", MemberA = "15000000-0000-0000-0015-000000000011", MemberB = "15000000-0000-0000-0015-000000000012";

        /// <summary>
        /// Eight hex characters of a new Guid, used to make titles unique within list searches.
        /// </summary>
        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        [Fact]
        public void EachKindOfFileIsAddedOpenedAndCheckedFromItsList()
        {
            var w = Web.Admin();
            // Only RiskControl is checked for a separate add page that posts to SubmitFormForAdd
            // and for a query list with a 详情 link.
            Assert.Contains("./RiskControlAdd", w.Page(P + "PFile/RiskControlList"));
            Assert.Contains("SubmitFormForAdd?BusiType=RiskControl", w.Page(P + "PFile/RiskControlAdd"));
            Assert.Contains("\"详情\": \"RiskControlDetail\"", w.Page(P + "PFile/RiskControlQueryList"));
            foreach (var p in new[] { "Sup", "LaborInspec", "LaborRight", "RiskControl" })
            {
                // A new Guid is chosen on the client as the file's key, so the add and every later
                // lookup use the same id.
                string name = p + "-" + Tag(), id = Guid.NewGuid().ToString();
                // Each type's list page names its own Edit form and its Detail and Check links,
                // built from the type prefix, for example SupEdit, SupDetail and SupCheck.
                Assert.Contains("_form: \"" + p + "Edit\", _links: { \"详情\": \"" + p + "Detail\", \"审核\": \"" + p + "Check\" }", w.Page(P + "PFile/" + p + "List"));
                // SubmitFormForAdd takes the supplied key as a new record; its message has no
                // trailing full stop, unlike the edit reply below.
                Assert.Equal("新增成功", (string)w.Json(P + "PFile/SubmitFormForAdd?BusiType=" + p, "KeyValue", id, "FileName", name, "FileNo", "N1", "FileType", "1")["Message"]);
                // Filtering by the unique name and this BusiType must return exactly one row,
                // whose key is the id chosen above.
                Assert.Equal(id, (string)w.Json(P + "PFile/ListFileByBusinessType", "page", "1", "rows", "5", "keywords", name, "BusiType", p, "FileType", "")["rows"].Single()["PFileOID"]);
                Assert.Contains("./SubmitForm?BusiType=" + p, w.Page(P + "PFile/" + p + "Check?KeyValue=" + id));
                // The edit goes through SubmitForm with the same type and adds RealScore and
                // Status, which the add did not set.
                Assert.Equal("编辑成功。", (string)w.Json(P + "PFile/SubmitForm?BusiType=" + p, "KeyValue", id, "FileName", name, "FileNo", "N1", "FileType", "1", "RealScore", "8.5", "Status", "合格")["Message"]);
                var e = w.Json(P + "PFile/EntityJson", "KeyValue", id);
                // BusinessType must equal the type prefix, and RealScore comes back as the string
                // 8.5.
                Assert.Equal(new[] { name, p, "8.5", "合格" }, new[] { (string)e["FileName"], (string)e["BusinessType"], (string)e["RealScore"], (string)e["Status"] });
                Assert.Contains("EntityJson", w.Page(P + "PFile/" + p + "Detail?KeyValue=" + id));
            }
        }

        [Fact]
        public void TalksOpenTheirTablesFromTheBranchAndCompanyLists()
        {
            var w = Web.Admin();
            // The menu's Location values must include both company list pages.
            var menu = w.Json("/HomeSysModule/LoadAccordionMenu").Select(m => (string)m["Location"]).ToList();
            Assert.Contains(P + "PConnectPeople/QueryListForCompany", menu);
            Assert.Contains(P + "PConversation/QueryListForCompany", menu);
            string theme = "走访" + Tag(), id = Guid.NewGuid().ToString();
            // The visit uses a client-chosen id, with the Admin id as both the visited user and
            // the org.
            w.Json(P + "PConnectPeople/SubmitForm", "KeyValue", id, "PConnectPeopleTheme", theme, "ConnecUserID", Admin, "OrgID", Admin);
            Assert.Contains(w.Json(P + "PConnectPeople/ListJsonForGridForCompany", "page", "1", "rows", "5", "keywords", theme)["rows"], r => (string)r["id"] == id);
            foreach (var list in new[] { "QueryListForBranch", "QueryListForCompany" })
                Assert.Contains("\"意见表\": \"OpinionTable?ConnectPeopleID={}\"", w.Page(P + "PConnectPeople/" + list));
            Assert.Contains("PConnectPeopleContent/SubmitForm?ConnectPeopleOID=" + id, w.Page(P + "PConnectPeople/OpinionTable?ConnectPeopleID=" + id));
            // The opinion is posted with the visit's id in the query string, and listing by
            // ConnectOID must then return exactly that one opinion.
            Assert.Equal("新增成功。", (string)w.Json(P + "PConnectPeopleContent/SubmitForm?ConnectPeopleOID=" + id, "KeyValue", "", "UserID", Admin, "OrgID", Admin, "Opinion", theme + "意见")["Message"]);
            Assert.Equal(theme + "意见", (string)w.Json(P + "PConnectPeopleContent/ListJsonForGrid", "ConnectOID", id)["rows"].Single()["Opinion"]);

            var talk = "谈话" + Tag();
            // The new conversation's key is taken from the Message field of the save reply and
            // used as the row key below.
            var key = (string)w.Json(P + "PConversation/SubmitForm", "KeyValue", "", "TalkerUserID", Admin, "TalkedUserID", Admin, "OrgID", Admin, "TalkingContent", talk)["Message"];
            foreach (var list in new[] { "QueryListForBranch", "QueryListForCompany" })
                Assert.Contains("\"谈话记录表\": \"ConversationTable?ConversationOID={}\"", w.Page(P + "PConversation/" + list));
            Assert.Contains(w.Json(P + "PConversation/ListCompanyConversation", "page", "1", "rows", "5", "keywords", "")["rows"], r => (string)r["PConversationOID"] == key);
            Assert.Contains("EntityJsonForPrint", w.Page(P + "PConversation/ConversationTable?ConversationOID=" + key));
            Assert.Equal(talk, (string)w.Json(P + "PConversation/EntityJsonForPrint", "KeyValue", key)["TalkingContent"]);
        }

        [Fact]
        public void AnAppraisalsProgressOpensEachAppraisersRecords()
        {
            var w = Web.Admin();
            string root = "评议根" + Tag(), title = "评议" + Tag();
            // Adds a root appraisal item with an empty-Guid parent, then fetches it back by title
            // to get its key from the PAppraislItemOID column as spelled.
            w.Json(P + "PAppraisalItem/SubmitForm", "KeyValue", "", "Title", root, "ParentId", Guid.Empty.ToString());
            var r = (string)w.Json(P + "PAppraisalItem/ListJsonForGrid", "keywords", root, "page", "1", "rows", "5")["rows"][0]["PAppraislItemOID"];
            w.Json(P + "PAppraisalItem/SubmitForm", "KeyValue", "", "Title", root + "甲", "ParentId", r);
            // The appraisal points at the fixed branch and at the root item, which now has one
            // child.
            w.Json(P + "PAppraisal/SubmitForm", "KeyValue", "", "Title", title, "Org_Fk", AppraisalBranch, "PersonnelType", "1", "PAppraisalDate", "2024-06-01", "PAppraisalItem_FK", r);
            var a = (string)w.Json(P + "PAppraisal/ListJsonForGrid", "keywords", title, "page", "1", "rows", "5")["rows"][0]["PAppraisalOID"];
            Assert.Contains("\"进度\": \"AppraisalProcess?KeyValue={}&OrgId={Org_Fk}\"", w.Page(P + "PAppraisal/ReviewAppraisal"));
            Assert.Equal("评议已发布！", (string)w.Json(P + "PAppraisal/SetIsPublic", "KeyValue", a)["Message"]);
            // A second SetIsPublic on the same appraisal is refused with a different message.
            Assert.Equal("评议已经发布，不能再次发布！", (string)w.Json(P + "PAppraisal/SetIsPublic", "KeyValue", a)["Message"]);

            var m = new Web();
            // Signs in a second user, whose sign-in reply is not checked; that user opens the
            // appraisal list and posts a score.
            m.Json("/HomeSysModule/SubmitSignin", "UserName", "appraisee1", "PassWord", "admin");
            Assert.Contains("AppraisalItemPrice?PAppraisal_FK={PAppraisal_FK}&UserID={UserID}&AppraiserOid={AppraiserOid}", m.Page(P + "PAppraisalDetail/MyAppraisalList?PAppraisal_FK=" + a));
            // Records MemberA as the appraiser of MemberB and stores the KeyValue text as the item
            // scores.
            m.Json(P + "PAppraisalDetail/SubmitSoneAppraisl", "UserID", MemberB, "AppraiserOid", MemberA, "PAppraisal_FK", a, "KeyValue", "x1=good");
            Assert.Contains("GetSoneAppraisalList", w.Page(P + "PAppraisal/AppraisalProcess?KeyValue=" + a + "&OrgId=" + AppraisalBranch + "&AppraisalerOid=" + MemberA));
            var records = w.Json(P + "PAppraisal/GetSoneAppraisalList", "PAppraisal_FK", a, "AppraisalerOid", MemberA);
            // GetSoneAppraisalList for MemberA returns two records, and the one for MemberB must
            // carry the posted text; the other record is not inspected.
            Assert.Equal("x1=good", (string)records.Single(x => (string)x["UserOid"] == MemberB)["PAppraisalItemPrice"]);
            Assert.Equal(2, records.Count());
        }

        [Fact]
        public void AssessmentPagesOfferEachStepOnItsRows()
        {
            var w = Web.Admin();
            var title = "考核" + Tag();
            w.Json(P + "PAssessment/SubmitForm", "KeyValue", "", "Title", title);
            var a = (string)w.Json(P + "PAssessment/ListJsonForGrid", "keywords", title, "page", "1", "rows", "5")["rows"][0]["AssessmentOid"];
            // A new assessment has no linked group yet, so CheckConnectGroup answers with that
            // message.
            Assert.Equal("没有关联的小组", (string)w.Json(P + "PAssessment/CheckConnectGroup", "KeyValue", a)["Message"]);
            var list = w.Page(P + "PAssessment/SelectAssessmentList");
            foreach (var s in new[] { "\"关联指标\": \"ConnectContent\"", "\"已关联指标\": \"CheckConnectItem\"", "\"查看小组\": \"CheckConnectGroup\"" }) Assert.Contains(s, list);
            // The check looks for the literal template, with both brace placeholders.
            Assert.Contains("\"审核\": \"CheckOrgAssessment?KeyValue={}&AssessGroup_FK={AssessmentGroup_FK}\"", w.Page(P + "PAssessment/CheckOrgAssess"));
            var start = w.Page(P + "PAssessment/StartAssessment");
            Assert.Contains("SetDepartAssess?KeyValue={}", start);
            Assert.Contains("PAssessMentDetail/SubmitAssessment?AssessMent_FK={}", start);
            Assert.Contains("PAssessGroupUserMap/SetCharge", w.Page(P + "PAssessGroup/ConnectGroup"));
        }

        [Fact]
        public void RecordPagesOpenFromTheirRowsAndLists()
        {
            var w = Web.Admin();
            Assert.Contains(w.Json("/HomeSysModule/LoadAccordionMenu"), m => (string)m["Location"] == P + "PBusinessOpen/Index");
            var hub = w.Page(P + "PBusinessOpen/Index");
            // The hub must link to each of the three open pages by a relative href.
            foreach (var page in new[] { "MeetingOpen", "OrgMobileOpen", "BusinessOpenDirForBranch" }) Assert.Contains("href=\"" + page + "\"", hub);
            // Each pair is a page and a text it must contain, usually the link to a row's detail
            // or table page.
            var rows = new[] {
                new[] { "PBusinessRelation/BuildRelationship", "PBusinessRelation/RelationshipDetail" }, new[] { "PPositionConstruction/PPCList", "\"详情\": \"PPCDetail\"" },
                new[] { "PRegime/QueryList", "\"查看\": \"ViewRegime\"" }, new[] { "PRules/QueryList", "\"查看\": \"ViewRules\"" },
                new[] { "PTask/AnalysisTask", "PTaskHandle/ViewTaskCheck?PTask_FK={}" }, new[] { "PAdvice/QueryListForAll", "\"审批表\": \"AdviceTable\"" } };
            foreach (var r in rows) Assert.Contains(r[1], w.Page(P + r[0]));
        }

        [Fact]
        public void DuesPushAndOpinionPagesOfferTheirActions()
        {
            var w = Web.Admin();
            var dues = w.Page(P + "PaymentPartyMembershipDues/Index");
            foreach (var s in new[] { "'ListJsonForYearPay'", "action=\"ImportXlsx\"", "Dec,DecPay,Remark" }) Assert.Contains(s, dues);
            Assert.Contains("../PaymentPartyMembershipDues/TrueOrFalse", w.Page(P + "PFee/ManageFeePlan"));
            // The options are joined as id:text in the order returned, so both the order and the
            // wording must match.
            Assert.Equal("True:已结清 False:未结清", string.Join(" ", w.Json(P + "PaymentPartyMembershipDues/TrueOrFalse").Select(o => o["id"] + ":" + o["text"])));
            Assert.Contains("./TrueOrFalse", w.Page(P + "PCommon/Index"));
            Assert.Equal("True:已审核 False:未审核", string.Join(" ", w.Json(P + "PCommon/TrueOrFalse").Select(o => o["id"] + ":" + o["text"])));
            Assert.Contains("show('ListJsonBySearch')", w.Page(P + "PPublicOpinoin/Index"));
        }
    }
}
