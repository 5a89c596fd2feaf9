/*
 * Integration tests for the PartyPlatform democratic appraisal and organization assessment
 * endpoints, run against the seeded branch and its two members. Helpers create fresh fixtures
 * named with a random suffix, so each test finds its own rows by keyword search rather than by
 * fixed ids. The appraisal tests build an item tree and an appraisal, publish it, and then have
 * appraisee1 score both members; the tests check that the good, pass and unpass counts and the
 * progress percent follow from those scores. The assessment tests define a class with two
 * indicators, connect it to an assessment, and require a connected team before publishing. A team
 * member then scores the branch, and the tests check that the totals and the check flag follow
 * from the stored scores.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>Democratic appraisal and organization assessment, on the seeded branch and its members appraisee1, appraisee2.</summary>
    public class PartyPlatformAppraisalTests
    {
        /// <summary>
        /// Seeded ids for the branch and its two members. MemberA is the user that appraisee1 signs
        /// in as, since it is sent as AppraiserOid and as team lead while appraisee1 is signed in.
        /// </summary>
        const string Branch = "15000000-0000-0000-0015-000000000001", MemberA = "15000000-0000-0000-0015-000000000011", MemberB = "15000000-0000-0000-0015-000000000012";
        /// <summary>
        /// Common route prefix; every endpoint below is P plus a controller and action.
        /// </summary>
        const string P = "/PartyPlatform/";

        /// <summary>
        /// Opens a separate session for a seeded member. The test fails at once if SubmitSignin
        /// does not report Success, so later assertions never run under a failed login.
        /// </summary>
        static Web SignIn(string login)
        {
            var w = new Web();
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", login, "PassWord", "admin")["Success"]);
            return w;
        }

        /// <summary>
        /// Returns one field from the first row of a keyword-filtered grid page of five rows. It is
        /// only reliable because every fixture title comes from Unique, so the keyword matches that
        /// fixture alone. A search with no hits fails on indexing rows[0].
        /// </summary>
        static string Id(Web w, string list, string keywords, string key)
        {
            return (string)w.Json(P + list, "keywords", keywords, "page", "1", "rows", "5")["rows"][0][key];
        }

        /// <summary>
        /// Appends the first 8 hex digits of a GUID in N format, for example "评议" plus "3f2a9c01",
        /// so that repeated or parallel runs do not collide in keyword searches.
        /// </summary>
        static string Unique(string name) { return name + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>An appraisal of the seeded branch on a new item tree (root and two items): its id and the items.</summary>
        static string[] NewAppraisal(Web w)
        {
            // The root item has parent Guid.Empty, which makes it a top-level tree node. Its id is
            // then read back by title because SubmitForm's reply is not used for it.
            string root = Unique("评议根"), title = Unique("评议");
            w.Json(P + "PAppraisalItem/SubmitForm", "KeyValue", "", "Title", root, "ParentId", Guid.Empty.ToString());
            var r = Id(w, "PAppraisalItem/ListJsonForGrid", root, "PAppraislItemOID");
            // Two children under the root give the three-node tree that the first test checks.
            w.Json(P + "PAppraisalItem/SubmitForm", "KeyValue", "", "Title", root + "甲", "ParentId", r);
            w.Json(P + "PAppraisalItem/SubmitForm", "KeyValue", "", "Title", root + "乙", "ParentId", r);
            // PersonnelType "1" is the value the first test later expects to read back as the
            // display name 正式党员.
            Assert.Equal("新增成功。", (string)w.Json(P + "PAppraisal/SubmitForm", "KeyValue", "", "Title", title, "Org_Fk", Branch, "OrgName", "评议测试支部",
                "PersonnelType", "1", "PAppraisalDate", "2024-06-01", "PAppraisalItem_FK", r)["Message"]);
            // Result order is [appraisal id, root item id, title]; the tests index into it by
            // these positions.
            return new[] { Id(w, "PAppraisal/ListJsonForGrid", title, "PAppraisalOID"), r, title };
        }

        [Fact]
        public void AppraisalWithItsItemTreeIsSetUpAndPublished()
        {
            var w = Web.Admin();
            var a = NewAppraisal(w);
            // The tree grid for the root returns the root plus its two children, and the children
            // are leaves at level 1.
            var tree = w.Json(P + "PAppraisalItem/TreeGridListJson", "pAppraislItemOID", a[1])["rows"];
            Assert.Equal(3, tree.Count());
            Assert.Equal(2, tree.Count(n => (bool)n["isLeaf"] && (int)n["level"] == 1));
            Assert.Contains(w.Json(P + "PAppraisalItem/TreeJson"), n => (string)n["id"] == a[1]);
            // Deleting a root that still has children is expected to return Code "-2" rather than
            // a delete message.
            Assert.Equal("-2", (string)w.Json(P + "PAppraisalItem/Delete", "KeyValues", a[1])["Code"]);

            var e = w.Json(P + "PAppraisal/EntityJson", "KeyValue", a[0]);
            Assert.Equal("正式党员", (string)e["PersonnelTypeName"]);
            Assert.Equal(a[1], (string)e["PAppraisalItem_FK"]);
            // Resubmitting with an existing KeyValue edits the record. The title gains a suffix so
            // the read-back can tell the new value apart from the old one.
            w.Json(P + "PAppraisal/SubmitForm", "KeyValue", a[0], "Title", a[2] + "改", "Org_Fk", Branch, "PersonnelType", "2", "PAppraisalItem_FK", a[1]);
            Assert.Equal(a[2] + "改", (string)w.Json(P + "PAppraisal/EntityJson", "KeyValue", a[0])["Title"]);

            // The first SetIsPublic returns "1" and a repeat on the same appraisal returns "-2",
            // so publishing is not expected to be repeatable.
            Assert.Equal("1", (string)w.Json(P + "PAppraisal/SetIsPublic", "KeyValue", a[0])["Code"]);
            Assert.Equal("-2", (string)w.Json(P + "PAppraisal/SetIsPublic", "KeyValue", a[0])["Code"]);
            // Right after publishing there is one progress row per member, each "0/2", and the
            // overall percent is "0" because nothing has been scored yet.
            var progress = w.Json(P + "PAppraisal/GetOrgProcessList", "PAppraisal_FK", a[0], "OrgId", Branch);
            Assert.Equal(new[] { "0/2", "0/2" }, progress.Select(p => (string)p["process"]).ToArray());
            Assert.Equal("0", (string)w.Json(P + "PAppraisal/GetProcessPercent", "PAppraisal_FK", a[0])["percent"]);
            Assert.Contains(w.Json(P + "PAppraisal/GetAppraisalListByOrgId", "BranchID", Branch, "page", "1", "rows", "100")["rows"], r => (string)r["PAppraisalOID"] == a[0]);
            // Each view is requested through Page; only the request itself is exercised, not the
            // content.
            foreach (var page in new[] { "ReviewAppraisal", "AppraisalProcess", "AppraisalPage", "OrgAppraisalList" })
                w.Page(P + "PAppraisal/" + page);

            // A second appraisal is made only to be deleted, so the first one stays intact. After
            // the delete, a search by its unique title must return no rows.
            var other = NewAppraisal(w);
            Assert.Equal("删除成功。", (string)w.Json(P + "PAppraisal/Delete", "KeyValues", other[0])["Message"]);
            Assert.Empty(w.Json(P + "PAppraisal/ListJsonForGrid", "keywords", other[2], "page", "1", "rows", "5")["rows"]);
        }

        [Fact]
        public void MembersScoreEachOtherAndTheCountsComeFromTheScores()
        {
            var w = Web.Admin();
            var a = NewAppraisal(w);
            // Publishing comes before the member's session, because the member's list and detail
            // queries below are expected to include the appraisal only after that.
            w.Json(P + "PAppraisal/SetIsPublic", "KeyValue", a[0]);
            var m = SignIn("appraisee1");
            Assert.Contains(m.Json(P + "PAppraisal/GetMyOrgAppraisalList", "page", "1", "rows", "100")["rows"], r => (string)r["PAppraisalOID"] == a[0]);
            var mine = m.Json(P + "PAppraisalDetail/MyAppraisalDetailList", "PAppraisal_FK", a[0], "page", "1", "rows", "10")["rows"];
            // appraisee1 has one detail row per member of the branch, including itself, so it
            // appraises both MemberA and MemberB.
            Assert.Equal(new[] { MemberA, MemberB }, mine.Select(d => (string)d["UserID"]).OrderBy(x => x).ToArray());
            var items = m.Json(P + "PAppraisalDetail/GetEntityByUserIDAndAppraiserOid", "UserID", MemberB, "AppraiserOid", MemberA, "PAppraisal_FK", a[0])["rows"];
            // Three items are expected, matching the root-and-two-children tree from NewAppraisal.
            Assert.Equal(3, items.Count());

            // Scores are encoded as a query-string-like value of item=grade pairs. scoreB holds
            // good, unpass, good, which should give GoodNo 2 and UnPassNo 1. scoreA holds pass and
            // good, which should give 1, 1 and 0.
            string scoreB = "x1=good&x2=unpass&x3=good", scoreA = "x1=pass&x2=good";
            m.Json(P + "PAppraisalDetail/SubmitSoneAppraisl", "UserID", MemberB, "AppraiserOid", MemberA, "PAppraisal_FK", a[0], "KeyValue", scoreB);
            Assert.Equal("评议已经保存。", (string)m.Json(P + "PAppraisalDetail/SubmitSoneAppraisl", "UserID", MemberA, "AppraiserOid", MemberA, "PAppraisal_FK", a[0], "KeyValue", scoreA)["Message"]);
            // The stored value comes back verbatim as "val", so the exact string sent is the value
            // that is persisted.
            Assert.Equal(scoreB, (string)m.Json(P + "PAppraisalDetail/EntityItemJson", "UserID", MemberB, "AppraiserOid", MemberA, "PAppraisal_FK", a[0])["val"]);

            // Per-user totals are keyed by UserOid. ToDictionary would throw if the page listed a
            // user twice.
            var totals = w.Json(P + "PAppraisal/GetAppraisalPageJson", "KeyValue", a[0], "OrgId", Branch).ToDictionary(u => (string)u["UserOid"]);
            Assert.Equal(new[] { "1", "1", "0" }, new[] { "GoodNo", "PassNo", "UnPassNo" }.Select(k => (string)totals[MemberA][k]).ToArray());
            Assert.Equal("2", (string)totals[MemberB]["GoodNo"]);
            // With two members and only appraisee1 having scored both of its rows, the progress
            // percent is expected to be "50".
            Assert.Equal("50", (string)w.Json(P + "PAppraisal/GetProcessPercent", "PAppraisal_FK", a[0])["percent"]);
            // The member's own detail list carries the same derived counts for MemberB: GoodNo 2
            // and UnPassNo 1 from scoreB.
            var scored = m.Json(P + "PAppraisalDetail/MyAppraisalDetailList", "PAppraisal_FK", a[0], "page", "1", "rows", "10")["rows"].First(d => (string)d["UserID"] == MemberB);
            Assert.Equal(2, (int)scored["GoodNo"]);
            Assert.Equal(1, (int)scored["UnPassNo"]);
            foreach (var page in new[] { "MyAppraisalList", "AppraisalItemPrice", "AppraisalItemCheck" })
                m.Page(P + "PAppraisalDetail/" + page);
            Assert.Equal("删除成功。", (string)w.Json(P + "PAppraisalDetail/Delete", "KeyValues", (string)scored["PAppraisalDetailOID"])["Message"]);
        }

        /// <summary>An assessment with a new class of two indicators (10 and 20 points) connected to it: assessment, class, indicator 1, indicator 2, title.</summary>
        static string[] NewAssessment(Web w)
        {
            // A top-level class is created with SubmitFormForClass, and its two indicators are
            // created as children through ParentId.
            string title = Unique("考核"), cls = Unique("类别");
            w.Json(P + "PAssessment/SubmitForm", "KeyValue", "", "Title", title);
            var s = Id(w, "PAssessment/ListJsonForGrid", title, "AssessmentOid");
            w.Json(P + "PAssessmentItem/SubmitFormForClass", "KeyValue", "", "Title", cls);
            var k = Id(w, "PAssessmentItem/ListJsonForGrid", cls, "AssessmentItemOid");
            // Indicator scores of 10 and 20 make the total needed score 30 in the scoring test.
            w.Json(P + "PAssessmentItem/SubmitForm", "KeyValue", "", "Title", cls + "一", "Socre", "10", "ParentId", k);
            w.Json(P + "PAssessmentItem/SubmitForm", "KeyValue", "", "Title", cls + "二", "Socre", "20", "ParentId", k);
            string i1 = Id(w, "PAssessmentItem/ListJsonForGrid", cls + "一", "AssessmentItemOid"), i2 = Id(w, "PAssessmentItem/ListJsonForGrid", cls + "二", "AssessmentItemOid");
            // The class and both indicator ids are sent as one comma-separated KeyValues list to
            // connect them to the assessment. Result order is [assessment, class, indicator 1,
            // indicator 2, title].
            w.Json(P + "PAssessmentItem/SubmitForConnect", "KeyValue", s, "KeyValues", k + "," + i1 + "," + i2);
            return new[] { s, k, i1, i2, title };
        }

        /// <summary>A team led by appraisee1, connected to the assessment.</summary>
        static string NewGroup(Web w, string assessment)
        {
            var name = Unique("小组");
            // InCharge is MemberA, so appraisee1 leads the team and is already counted as a
            // member.
            Assert.Equal("新增成功。", (string)w.Json(P + "PAssessGroup/SubmitForm", "KeyValue", "", "Name", name, "InCharge", MemberA)["Message"]);
            var g = Id(w, "PAssessGroup/ListJsonForGrid", name, "AssessGroupOid");
            Assert.Equal("关联成功", (string)w.Json(P + "PAssessGroup/SetConnectGroup", "KeyValue", g, "AssessmentOid", assessment)["Message"]);
            return g;
        }

        [Fact]
        public void AssessmentIsDefinedWithItsIndicatorsAndPublishedOnlyWithATeam()
        {
            var w = Web.Admin();
            var a = NewAssessment(w);
            var connected = w.Json(P + "PAssessmentItem/GetConnectRelation", "KeyValue", a[0]);
            // The connection view is a tree with a single class node whose nodes are the two
            // connected indicators. Both sides are sorted before comparing so the order does not
            // matter.
            Assert.Equal(a[1], (string)connected.Single()["orgid"]);
            Assert.Equal(new[] { a[2], a[3] }.OrderBy(x => x), connected[0]["nodes"].Select(n => (string)n["orgid"]).OrderBy(x => x));
            // Connecting an already connected indicator again returns the duplicate notice, and
            // the count must stay at 2.
            Assert.Equal("成功添加！重复项不会被多次添加哦。", (string)w.Json(P + "PAssessmentItem/SubmitForConnect", "KeyValue", a[0], "KeyValues", a[2])["Message"]);
            Assert.Equal(2, w.Json(P + "PAssessmentItem/GetConnectRelation", "KeyValue", a[0])[0]["nodes"].Count());
            Assert.Contains(w.Json(P + "PAssessmentItem/GetItemTreeForConnect"), c => (string)c["orgid"] == a[1] && c["nodes"].Count() == 2);
            Assert.Equal(3, w.Json(P + "PAssessmentItem/TreeGridListJson", "assessmentItemOid", a[1])["rows"].Count());

            // Publishing is refused with Code "-2" while no team is connected, and
            // CheckConnectGroup reports "2" in that state. After NewGroup connects a team,
            // SetPublic succeeds and Status becomes "1".
            Assert.Equal("-2", (string)w.Json(P + "PAssessment/SetPublic", "KeyValue", a[0])["Code"]);
            Assert.Equal("2", (string)w.Json(P + "PAssessment/CheckConnectGroup", "KeyValue", a[0])["Code"]);
            NewGroup(w, a[0]);
            Assert.Equal("修改成功", (string)w.Json(P + "PAssessment/SetPublic", "KeyValue", a[0])["Message"]);
            Assert.Equal("1", (string)w.Json(P + "PAssessment/EntityJson", "KeyValue", a[0])["Status"]);
            // An edit submitted by appraisee1 must leave CreateUserName unchanged, so editing does
            // not overwrite the creator.
            string creator = (string)w.Json(P + "PAssessment/EntityJson", "KeyValue", a[0])["CreateUserName"];
            SignIn("appraisee1").Json(P + "PAssessment/SubmitForm", "KeyValue", a[0], "Title", a[4]);
            Assert.Equal(creator, (string)w.Json(P + "PAssessment/EntityJson", "KeyValue", a[0])["CreateUserName"]);

            // Re-saving indicator 1 under the same parent with Socre 15 replaces its 10; the
            // read-back compares it as a double.
            w.Json(P + "PAssessmentItem/SubmitForm", "KeyValue", a[2], "Title", a[4] + "改", "Socre", "15", "ParentId", a[1]);
            Assert.Equal(15.0, (double)w.Json(P + "PAssessmentItem/EntityJson", "KeyValue", a[2])["Socre"]);
            // An entity pointing at the PMeeting table is created and then mapped to indicator 1.
            // The map's dropdown list must then contain that entity.
            w.Json(P + "PAssessMentEntity/SubmitForm", "KeyValue", "", "EntityTitle", a[4] + "会议", "EntityTableName", "PMeeting");
            var ent = Id(w, "PAssessMentEntity/ListJsonForGrid", a[4] + "会议", "AssessEntityOid");
            w.Json(P + "PAssessItemEntityMap/SubmitForm", "KeyValue", "", "AssEntity_FK", ent, "AssItem_FK", a[2]);
            Assert.Contains(w.Json(P + "PAssessItemEntityMap/ListJsonForDdl", "page", "1", "rows", "1000"), m => (string)m["AssEntity_FK"] == ent);
            foreach (var page in new[] { "ConnectContent", "CheckConnectItem", "StartAssessment", "SelectAssessmentList", "CheckOrgAssessment", "CheckAssessmentDetail", "CheckOrgAssess" })
                w.Page(P + "PAssessment/" + page);
            w.Page(P + "PAssessmentItem/EditClass");
            Assert.Equal("删除成功。", (string)w.Json(P + "PAssessMentEntity/Delete", "KeyValues", ent)["Message"]);
        }

        [Fact]
        public void TeamsGetMembersAndSeeTheirAssessments()
        {
            var w = Web.Admin();
            var a = NewAssessment(w);
            var g = NewGroup(w, a[0]);
            // MemberA is already in the team as its lead, so sending both members produces the
            // message for duplicates skipped and the rest added.
            Assert.Equal("重复成员未添加，其余成员已经添加！", (string)w.Json(P + "PAssessGroupUserMap/SubmitGroupUser", "GroupOid", g, "AssGroupUser", MemberA + "," + MemberB)["Message"]);
            var members = w.Json(P + "PAssessGroupUserMap/GetMemberList", "KeyValue", g);
            // Each member is rendered as "name:IsInCharge" and the results are sorted. Only the
            // lead, MemberA, is expected to show True.
            Assert.Equal(new[] { "评议党员乙:False", "评议党员甲:True" }, members.Select(u => u["UserName"] + ":" + u["IsInCharge"]).OrderBy(x => x).ToArray());
            Assert.Contains(SignIn("appraisee1").Json(P + "PAssessGroup/GetMyGroupList"), x => (string)x["value"] == g);
            w.Json(P + "PAssessment/SetPublic", "KeyValue", a[0]);
            // Once the assessment is published, a team member sees it for the team and branch, and
            // isCheck stays false until SetAssCheck runs.
            var listed = SignIn("appraisee2").Json(P + "PAssessment/PublicedAssessmentList", "AssessmentGroupOid", g, "Department_FK", Branch, "page", "1", "rows", "5")["rows"];
            Assert.Equal(a[0], (string)listed.Single()["AssessmentOid"]);
            Assert.False((bool)listed[0]["isCheck"]);
            w.Page(P + "PAssessGroup/ConnectGroup");
            w.Page(P + "PAssessGroupUserMap/SetCharge");
            var b = members.First(u => (string)u["UserId_FK"] == MemberB);
            Assert.Equal("删除成功。", (string)w.Json(P + "PAssessGroupUserMap/Delete", "KeyValues", (string)b["AssGroupUserMap"])["Message"]);
            // After removing MemberB through its map id, only the lead remains.
            Assert.Single(w.Json(P + "PAssessGroupUserMap/GetMemberList", "KeyValue", g));
        }

        [Fact]
        public void TeamScoresABranchAndTheTotalsComeFromTheScores()
        {
            var w = Web.Admin();
            var a = NewAssessment(w);
            var g = NewGroup(w, a[0]);
            w.Json(P + "PAssessment/SetPublic", "KeyValue", a[0]);
            var m = SignIn("appraisee1");
            // The signed-in lead loads the branch's assessment for the team before any scores are
            // submitted.
            Assert.Equal("加载成功。", (string)m.Json(P + "PAssessment/SetDepartAssess", "KeyValue", a[0], "Department_FK", Branch, "AssessGroup_FK", g)["Message"]);
            m.Page(P + "PAssessMentDetail/SubmitAssessment");
            // An empty KeyValue yields an empty entity, with an empty item name rather than an
            // error.
            Assert.Equal("", (string)m.Json(P + "PAssessMentDetail/EntityJson", "KeyValue", "")["AssItem_FKName"]);
            // Submits one indicator's score and comment for the branch, the team and the
            // assessment.
            Func<string, string, string, JToken> score = (item, s, c) => m.Json(P + "PAssessMentDetail/SubmitComment", "DepartmentOid", Branch, "AssItem_FK", item,
                "AssGroup_FK", g, "AssessMent_FK", a[0], "AssScore", s, "AssComment", c);
            Assert.Equal("添加成功！", (string)score(a[2], "8", "较好")["Message"]);
            // A second score on the same indicator replaces the first: 8 then 6.5 leaves 6.5 and
            // the comment 一般.
            score(a[2], "6.5", "一般");
            var one = m.Json(P + "PAssessMentDetail/GetEntityByOrgAssItem", "AssessmentItemOid", a[2], "OrgOid", Branch);
            Assert.Equal(6.5, (double)one["AssScore"]);
            Assert.Equal("一般", (string)one["AssComment"]);
            // The unscored indicator 2 answers with Code "-3" instead of an entity.
            Assert.Equal("-3", (string)m.Json(P + "PAssessMentDetail/GetEntityByOrgAssItem", "AssessmentItemOid", a[3], "OrgOid", Branch)["Code"]);
            // The totals follow from the stored details: totalscore is 6.5 from the one scored
            // indicator, totalneedscore is 10 + 20 = 30 from the connected indicators, and
            // totalcount is 1.
            var total = m.Json(P + "PAssessmentItem/GetAssesstotalinfo", "KeyValue", a[0], "DepartOid", Branch);
            Assert.Equal(6.5, (double)total["totalscore"]);
            Assert.Equal(30.0, (double)total["totalneedscore"]);
            Assert.Equal(1, (int)total["totalcount"]);
            var nodes = m.Json(P + "PAssessmentItem/GetCommentRelation", "KeyValue", a[0], "DepartOid", Branch)[0]["nodes"];
            Assert.Equal("6.5", (string)nodes.First(n => (string)n["orgid"] == a[2])["getscore"]);

            // The first SetAssCheck returns "1" and a repeat returns "2". After it, the member
            // list shows isCheck true.
            Assert.Equal("1", (string)w.Json(P + "PAssessment/SetAssCheck", "KeyValue", a[0], "Department_FK", Branch, "AssessGroup_FK", g, "totalscore", "6.5")["Code"]);
            Assert.Equal("2", (string)w.Json(P + "PAssessment/SetAssCheck", "KeyValue", a[0], "Department_FK", Branch, "AssessGroup_FK", g, "totalscore", "6.5")["Code"]);
            Assert.True((bool)m.Json(P + "PAssessment/PublicedAssessmentList", "AssessmentGroupOid", g, "Department_FK", Branch, "page", "1", "rows", "5")["rows"][0]["isCheck"]);
            // Exactly one detail row exists, because the resubmission replaced the first row
            // instead of adding another. Deleting it brings totalscore back to 0.
            var detail = w.Json(P + "PAssessMentDetail/ListJsonForGrid", "AssessMent_FK", a[0], "page", "1", "rows", "5")["rows"].Single();
            Assert.Equal("删除成功。", (string)w.Json(P + "PAssessMentDetail/Delete", "KeyValues", (string)detail["AssessMentDetailOid"])["Message"]);
            Assert.Equal(0.0, (double)w.Json(P + "PAssessmentItem/GetAssesstotalinfo", "KeyValue", a[0], "DepartOid", Branch)["totalscore"]);
        }
    }
}
