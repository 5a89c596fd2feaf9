/*
 * Drives seeded applicants through steps 15 to 30 of the party-admission pipeline over the
 * PartyPlatform endpoints, and exercises each later step's own record pages. ToStep15 deletes any
 * earlier pipeline for the applicant, opens a new one as admin and closes steps 1 to 14, so the
 * tests that need a live pipeline start with step 15 current. Materials builds a step 16 material
 * record and its copies for the completeness check. Pipeline state lives on the server and is
 * keyed by applicant id, so two tests that both use applicant B rely on ToStep15 resetting it. In
 * the assertions a step row's Status reads 2 when the step is done and 0 when it has not been
 * closed.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>The party-admission pipeline, steps 15 to 30 (PartyPlatform).</summary>
    public class PartyPlatformPartyJoinLaterTests
    {
        /// <summary>
        /// Every request URL is an action appended to one of these roots: P for the PartyPlatform
        /// record controllers, M for the per-applicant pipeline controller.
        /// </summary>
        const string P = "/PartyPlatform/", M = "/PartyPlatform/PartyJoin_UserMap/";
        // seeded applicants applicant4, applicant5; the material step 16 asks for (2 copies); the seeded party branch
        const string A = "11000000-0000-0000-0011-000000000101", B = "11000000-0000-0000-0011-000000000102";
        /// <summary>
        /// Material16 goes out as the PJ_Information_FK of every copy that Materials creates, and
        /// Branch is the pFK of the DistributeParty call.
        /// </summary>
        const string Material16 = "11000000-0000-0000-0011-000000000301", Branch = "13000000-0000-0000-0000-000000000002";

        /// <summary>
        /// Appends the first 8 hex digits of a new Guid to the prefix, so each title is unique to
        /// this run. A keyword search on it then matches only the row this run created, which lets
        /// Single() and "records is 0" assertions hold in a shared database.
        /// </summary>
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>
        /// Codes such as "1", "2", "-2" and "0" are compared as strings, not numbers.
        /// </summary>
        static string Code(JToken m) { return (string)m["Code"]; }

        /// <summary>
        /// CheckEnterProcess answers the applicant's current step row; its OrderNo is the step
        /// number.
        /// </summary>
        static JToken Current(Web w, string uid) { return w.Json(M + "CheckEnterProcess", "UserId", uid); }

        /// <summary>
        /// Reads the Status of one step's row for the applicant through EntityJsonByOrderNo.
        /// </summary>
        static int Status(Web w, string uid, int step) { return (int)w.Json(M + "EntityJsonByOrderNo", "UserId", uid, "OrderNo", step.ToString())["Status"]; }

        /// <summary>A fresh pipeline for the applicant, opened by admin, driven through steps 1-14 (step 15 current).</summary>
        static void ToStep15(Web admin, string uid)
        {
            // When the applicant already has a pipeline, step 1's row comes back as a JSON object
            // and is deleted by its PJ_UserMapId. Without this, InitialProcesses would leave an
            // existing pipeline where it is, as the steps 1-14 tests show, and the asserted step
            // numbers would depend on earlier runs.
            var first = admin.Json(M + "EntityJsonByOrderNo", "UserId", uid, "OrderNo", "1");
            if (first.Type == JTokenType.Object) admin.Json(M + "Delete", "KeyValues", (string)first["PJ_UserMapId"]);
            // InitialProcesses opened by admin with KeyValue answers the applicant's id as its
            // Message, which confirms the pipeline belongs to uid and not to the signed-in admin.
            Assert.Equal(uid, (string)admin.Json(M + "InitialProcesses", "KeyValue", uid)["Message"]);
            // Steps 1 to 13 are closed in order with the generic StepFinish. Step 14 goes through
            // its own handler, whose success message is checked, and the last assertion proves
            // step 15 is then current.
            for (var s = 1; s <= 13; s++) admin.Json(M + "StepFinish", "userid", uid, "step", s.ToString());
            Assert.Equal("标记已完成。", (string)admin.Json(M + "PartyJoin14Handler", "UserId", uid)["Message"]);
            Assert.Equal(15, (int)Current(admin, uid)["OrderNo"]);
        }

        /// <summary>A material record of step 16 for the applicant, with copies of the required material.</summary>
        static string Materials(Web admin, string uid, string post, params int[] copies)
        {
            // The answer carries no id, so the Post value, made unique by the caller, is what
            // finds the new record on the next line.
            Assert.True((bool)admin.Json(P + "PartyJoin16/SubmitForm", "KeyValue", "", "UserID", uid, "UserName", "入党申请人", "Post", post)["Success"]);
            // Lists up to 50 of the applicant's step 16 records and keeps the one with this post.
            // Single throws if the post is missing or repeated.
            var id = (string)admin.Json(P + "PartyJoin16/ListSelfJsonForGrid", "page", "1", "rows", "50", "PartyUserID", uid)["rows"].Single(r => (string)r["Post"] == post)["PartyJoin16OID"];
            // Creates one copy record per entry, each with Num n and linked to the new record
            // through PartyJoin_KF.PartyJoin16OID. For example, copies 1, 1 make two one-copy
            // records, which pass the completeness check in the first test; copies 1 makes a
            // single one, which the second test shows is refused.
            foreach (var n in copies)
                admin.Json(P + "PartyJoin_InformationSub/SubmitForm", "KeyValue", "", "InformationName", post, "Num", n.ToString(), "PJ_Information_FK", Material16, "PartyJoin_KF.PartyJoin16OID", id);
            return id;
        }

        /// <summary>
        /// Walks applicant A forward one step at a time, checking refusals before each step is
        /// reached. It ends by checking that every step from 15 to 30 is done and that the user
        /// record carries the assigned branch.
        /// </summary>
        [Fact]
        public void ApplicantIsTakenThroughStepsFifteenToThirty()
        {
            var admin = Web.Admin();
            ToStep15(admin, A);
            // With step 15 current, the handlers of steps 17 and 16 both answer -2, the code these
            // handlers give for a step not yet reached.
            Assert.Equal("-2", Code(admin.Json(M + "PartyJoin17Handler", "UserId", A)));
            Assert.Equal("-2", Code(admin.Json(M + "PartyJoin16Handler", "UserId", A)));
            Assert.Equal("标记已完成。", (string)admin.Json(M + "PartyJoin15Handler", "UserId", A)["Message"]);
            // Step 15's handler has linked a ledger record, whose id is stored as the BusiEntityId
            // of the step 15 row. Its Title is the applicant's name.
            var ledger = (string)admin.Json(M + "EntityJsonByOrderNo", "UserId", A, "OrderNo", "15")["BusiEntityId"];
            Assert.Equal("入党申请人丁", (string)admin.Json(P + "PartyJoin15/EntityJson", "KeyValue", ledger)["Title"]);

            // The two one-copy records make the material complete, so the check answers 1. It also
            // stores rec as step 16's BusiEntityId, as the next line confirms.
            var rec = Materials(admin, A, Name("预审"), 1, 1);
            Assert.Equal("1", Code(admin.Json(P + "PartyJoin16/CheckInformationCompleteAndSave", "PartyJoin16OID", rec, "PartyUserID", A)));
            Assert.Equal(rec, (string)admin.Json(M + "EntityJsonByOrderNo", "UserId", A, "OrderNo", "16")["BusiEntityId"]);
            // Step 17's handler now answers a message instead of -2, because step 17 is current.
            Assert.Equal("入党志愿书。", (string)admin.Json(M + "PartyJoin17Handler", "UserId", A)["Message"]);
            // Closes step 17 with one uploaded page. The versioning test shows this call is
            // refused when PartyJoin17Content is left out.
            Assert.Equal("1", Code(admin.Json(P + "PartyJoin17/PartyJoin17Finish", "PartyUserID", A, "UserID", A, "Page", "1", "PartyJoin17Content", "/Upload/p1.jpg")));
            admin.Json(M + "StepFinish", "userid", A, "step", "18");
            // The meeting is filed with Meeting_FK "meeting1", and step 19's confirm returns that
            // key after a "##&##" separator in its Message.
            admin.Json(P + "PartyJoin19/PartyJoin19Finish", "PartyUserID", A, "UserID", A, "Title", Name("支部大会"), "Meeting_FK", "meeting1");
            Assert.EndsWith("##&##meeting1", (string)admin.Json(M + "PartyJoin19_ConfirmDeveloper", "KeyValue", A)["Message"]);
            // Step 20 takes its talk image in the same PartyJoin17Content field that step 17 uses.
            Assert.Equal("1", Code(admin.Json(P + "PartyJoin20/PartyJoin20Finish", "PartyUserID", A, "UserID", A, "Page", "1", "PartyJoin17Content", "/Upload/talk.jpg")));
            Assert.Equal("标记已完成。", (string)admin.Json(M + "PartyJoin21Handler", "UserId", A)["Message"]);
            admin.Json(P + "PartyJoin22/SubmitFormPartyJoin22", "UserID", A, "UserName", "入党申请人丁", "Gender", "true", "Opinion", "同意");
            // Step 23's handler answers 1 only because step 23 is now current; the branch-meeting
            // test shows it refuses the same call at step 15.
            Assert.Equal("1", Code(admin.Json(M + "PartyJoin23Handler", "UserId", A)));
            // After DistributeParty, step 25 is current, so assigning the branch also carries the
            // pipeline past step 24.
            Assert.Equal("成功分配！", (string)admin.Json(M + "DistributeParty", "UserId", A, "pFK", Branch, "pName", "第一党支部")["Message"]);
            Assert.Equal(25, (int)Current(admin, A)["OrderNo"]);
            Assert.Equal("标记已完成。", (string)admin.Json(M + "PartyJoin25Handler", "UserId", A)["Message"]);
            Assert.Equal("1", Code(admin.Json(M + "GetProbationaryTime", "UserId", A)));
            admin.Json(M + "StepFinish", "userid", A, "step", "26");
            Assert.Equal("1", Code(admin.Json(M + "PartyJoin27Handler", "UserId", A)));
            admin.Json(M + "StepFinish", "userid", A, "step", "27");
            // Step 28's handler answers a message beginning with "可以关联" before StepFinish closes
            // that step on the next call.
            Assert.StartsWith("可以关联", (string)admin.Json(M + "PartyJoin28Handler", "UserId", A)["Message"]);
            admin.Json(M + "StepFinish", "userid", A, "step", "28");
            // Step 29's handler answer is not checked; what follows relies only on step 30's
            // handler accepting the first mark.
            admin.Json(M + "PartyJoin29Handler", "UserId", A);
            Assert.Equal("1", Code(admin.Json(M + "PartyJoin30Handler", "UserId", A)));
            Assert.Equal("2", Code(admin.Json(M + "PartyJoin30Handler", "UserId", A))); // a second mark is refused

            // Every step from 15 to 30 ends with Status 2.
            for (var s = 15; s <= 30; s++) Assert.Equal(2, Status(admin, A, s));
            // The user record gets the pName sent to DistributeParty as its PartyBranchName, and
            // PartyType "1".
            var user = admin.Json("/SysModule/TUser/EntityJson", "KeyValue", A);
            Assert.Equal("第一党支部", (string)user["PartyBranchName"]);
            Assert.Equal("1", (string)user["PartyType"]);
        }

        [Fact]
        public void MaterialsAreApprovedAndTheLedgerKept()
        {
            var admin = Web.Admin();
            var title = Name("台账");
            Assert.Equal("新增成功。", (string)admin.Json(P + "PartyJoin15/SubmitForm", "KeyValue", "", "Title", title, "CheckMark", "1", "PartyJoin15Content", "审查")["Message"]);
            var row = admin.Json(P + "PartyJoin15/ListJsonForGrid", "page", "1", "rows", "5", "keywords", title)["rows"].Single();
            var id15 = (string)row["PartyJoin15OID"];
            Assert.Equal("编辑成功。", (string)admin.Json(P + "PartyJoin15/SubmitForm", "KeyValue", id15, "Title", title + "改", "CheckMark", "2")["Message"]);
            Assert.Equal(2, (int)admin.Json(P + "PartyJoin15/EntityJson", "KeyValue", id15)["CheckMark"]);
            admin.Json(P + "PartyJoin15/Delete", "KeyValues", id15);
            // After the delete, a search on the unique title finds no records.
            Assert.Equal(0, (int)admin.Json(P + "PartyJoin15/ListJsonForGrid", "page", "1", "rows", "5", "keywords", title)["records"]);

            // one copy of the two the step asks for: incomplete; the approval form needs its process
            var post = Name("材料");
            // Only one copy of the required material exists, so the check refuses to start the
            // process. With no process running, the approval form is refused as well.
            var rec = Materials(admin, B, post, 1);
            Assert.Equal("材料未齐全, 无法启动流程!", (string)admin.Json(P + "PartyJoin16/CheckInformationCompleteAndSave", "PartyJoin16OID", rec, "PartyUserID", B)["Message"]);
            Assert.Equal("请先启动流程!", (string)admin.Json(P + "PartyJoin16/EntityJsonMaterialsForm", "PartyJoin16OID", rec)["Message"]);
            // ListJsonForGridSub lists the record's copies; the single copy reads Num 1.
            Assert.Equal(1, (int)admin.Json(P + "PartyJoin_InformationSub/ListJsonForGridSub", "PartyJoin16OID", rec)["rows"].Single()["Num"]);
            var t = Name("预审");
            // Runs the PartyJoin_Wor5 approval with three activities, each signed off by wfparty
            // with the opinion "同意" followed by t.
            PartyPlatformPartyJoinTests.Approve(admin, rec, "05000000-0000-0000-0000-000000000216", "PartyJoin_Wor5", t, "PartyJoin_Wor5_Act2", "PartyJoin_Wor5_Act3", "PartyJoin_Wor5_Act4");
            // The materials form answers its fields as a JSON string inside Message, so that
            // string is parsed here. The first opinion lands in ProcessCheckIdea1 and the
            // approver's login in ProcessCheckPerson3.
            var form = JObject.Parse((string)admin.Json(P + "PartyJoin16/EntityJsonMaterialsForm", "PartyJoin16OID", rec)["Message"]);
            Assert.Equal("同意" + t, (string)form["ProcessCheckIdea1"]);
            Assert.Equal("wfparty", (string)form["ProcessCheckPerson3"]);
            Assert.Equal("编辑成功。", (string)admin.Json(P + "PartyJoin16/SubmitForm", "KeyValue", rec, "UserID", B, "Post", post + "改")["Message"]);
            Assert.Equal(post + "改", (string)admin.Json(P + "PartyJoin16/EntityJson", "KeyValue", rec)["Post"]);
            // Each page's HTML is checked only for the text "zr.".
            foreach (var page in new[] { "PartyJoin15/Index", "PartyJoin16/EditView", "PartyJoin16/MaterialsForm" })
                Assert.Contains("zr.", admin.Page(P + page));
        }

        [Fact]
        public void ApplicationFormsAreVersioned()
        {
            var admin = Web.Admin();
            var uid = Guid.NewGuid().ToString(); // an applicant of its own, with no pipeline
            // Without PartyJoin17Content, step 17's finish is refused with a message.
            Assert.Equal("保存失败请上传入党志愿书", (string)admin.Json(P + "PartyJoin17/PartyJoin17Finish", "PartyUserID", uid, "UserID", uid, "Page", "1")["Message"]);
            // f.Substring(2, 1) takes the page digit from the path: "/p1a.jpg" and "/p1b.jpg" give
            // page 1, and "/p2a.jpg" gives page 2. Page 1 is therefore stored twice and page 2
            // once.
            foreach (var f in new[] { "/p1a.jpg", "/p1b.jpg", "/p2a.jpg" })
                Assert.Equal("1", Code(admin.Json(P + "PartyJoin17/PartyJoin17Finish", "PartyUserID", uid, "UserID", uid, "Page", f.Substring(2, 1), "PartyJoin17Content", f)));
            var latest = admin.Json(P + "PartyJoin17/GetLatestVersion", "UserID", uid);
            // GetLatestVersion keeps one row per page, with the highest version. Page 1 reads
            // version 2 with /p1b.jpg, and page 2 reads version 1 with /p2a.jpg.
            Assert.Equal(new[] { "1:2:/p1b.jpg", "2:1:/p2a.jpg" }, latest.Select(r => r["Page"] + ":" + r["Versions"] + ":" + r["PartyJoin17Content"]));

            Assert.Equal("1", Code(admin.Json(P + "PartyJoin20/PartyJoin20Finish", "PartyUserID", uid, "UserID", uid, "Page", "3", "Versions", "1", "PartyJoin17Content", "/talk.jpg")));
            // Step 20's own GetLatestVersion exposes the stored content under Imageurl.
            Assert.Contains(admin.Json(P + "PartyJoin20/GetLatestVersion", "UserID", uid), r => (string)r["Imageurl"] == "/talk.jpg");
            var talker = Guid.NewGuid().ToString(); // no form stored yet
            // For an applicant with no form yet, step 20's finish writes where step 17's
            // GetLatestVersion reads, and the stored path is its only row.
            Assert.Equal("1", Code(admin.Json(P + "PartyJoin20/PartyJoin20Finish", "PartyUserID", talker, "UserID", talker, "Page", "1", "PartyJoin17Content", "/x.jpg")));
            Assert.Equal("/x.jpg", (string)admin.Json(P + "PartyJoin17/GetLatestVersion", "UserID", talker).Single()["PartyJoin17Content"]);
            var left = admin.Json(P + "PartyJoin17/GetLatestVersion", "UserID", uid);
            // Deleting the latest versions can bring older ones into the list, such as page 1's
            // first version. The list is therefore re-read after each delete, for up to three
            // rounds or until it is empty.
            for (var i = 0; i < 3 && left.Any(); i++, left = admin.Json(P + "PartyJoin17/GetLatestVersion", "UserID", uid))
                Assert.Equal("删除成功。", (string)admin.Json(P + "PartyJoin17/Delete", "KeyValues", string.Join(",", left.Select(r => (string)r["PartyJoin17OID"])))["Message"]);
            Assert.Empty(left);
            foreach (var page in new[] { "PartyJoin17/EditView", "PartyJoin20/EditView" })
                Assert.Contains("zr.form", admin.Page(P + page));
        }

        [Fact]
        public void BranchMeetingProbationRecordAndBranchAssignment()
        {
            var admin = Web.Admin();
            var title = Name("接收预备党员");
            Assert.True((bool)admin.Json(P + "PartyJoin19/SubmitForm", "KeyValue", "", "UserID", B, "UserName", "入党申请人戊", "Title", title, "MeetingSite", "会议室", "MeetingTime", "2026-03-01 09:00:00")["Success"]);
            var id19 = (string)admin.Json(P + "PartyJoin19/ListJsonForGrid", "page", "1", "rows", "5", "keywords", title)["rows"].Single()["PartyJoin19OID"];
            Assert.Equal("2026-03-01 09:00:00", (string)admin.Json(P + "PartyJoin19/EntityJson", "KeyValue", id19)["MeetingTime"]);
            admin.Json(P + "PartyJoin19/Delete", "KeyValues", id19);
            Assert.Equal(0, (int)admin.Json(P + "PartyJoin19/ListJsonForGrid", "page", "1", "rows", "5", "keywords", title)["records"]);

            // SubmitFormPartyJoin22 answers the new record's id as its Message, and that id is the
            // entity the approval runs on.
            var id22 = (string)admin.Json(P + "PartyJoin22/SubmitFormPartyJoin22", "UserID", B, "UserName", "入党申请人戊", "Gender", "false", "CalendarBirth", "1997-07-15", "JsPartyBranchName", "第一党支部")["Message"];
            var t = Name("预备党员");
            // A single-activity approval, PartyJoin_Wor7, signed off by wfparty.
            PartyPlatformPartyJoinTests.Approve(admin, id22, "05000000-0000-0000-0000-000000000222", "PartyJoin_Wor7", t, "PartyJoin_Wor7_Act2");
            var record = admin.Json(P + "PartyJoin22/EntityJsonYuBeiPartyRecordForm", "KeyValue", id22);
            // The probationary record form shows the opinion as unit_Opinion and returns the birth
            // date with a midnight time appended.
            Assert.Equal("同意" + t, (string)record["unit_Opinion"]);
            Assert.Equal("1997-07-15 00:00:00", (string)record["CalendarBirth"]);

            var t23 = Name("编入");
            // The submit sends no UserName, yet GetApplyerList shows the applicant's name on the
            // row, so the name is filled in from the applicant's id.
            Assert.True((bool)admin.Json(P + "PartyJoin23/SubmitForm", "KeyValue", "", "UserId", B, "Title", t23, "OrderNum", "3")["Success"]);
            var row23 = admin.Json(P + "PartyJoin23/GetApplyerList", "page", "1", "rows", "50", "UserId", B)["rows"].Single(r => (string)r["Title"] == t23);
            Assert.Equal("入党申请人戊", (string)row23["UserName"]);
            admin.Json(P + "PartyJoin23/Delete", "KeyValues", (string)row23["PartyJoin23OID"]);

            ToStep15(admin, B); // not yet at steps 19 and 23
            // With step 15 current, the step 19 confirm answers -2 and step 23's handler refuses
            // branch assignment with a message.
            Assert.Equal("-2", Code(admin.Json(M + "PartyJoin19_ConfirmDeveloper", "KeyValue", B)));
            Assert.Equal("入党流程未到此步，您不能分配党支部。", (string)admin.Json(M + "PartyJoin23Handler", "UserId", B)["Message"]);
            // Files a meeting for a step the pipeline has not reached, with no Meeting_FK.
            admin.Json(P + "PartyJoin19/PartyJoin19Finish", "PartyUserID", B, "UserID", B, "Title", Name("早到"));
            Assert.Equal(0, Status(admin, B, 19)); // a meeting record before its step does not close it
            foreach (var page in new[] { "PartyJoin19/EditView", "PartyJoin22/EditView", "PartyJoin22/YuBeiPartyRecordForm", "PartyJoin_UserMap/PartyJoin23_DistributeParty", "PartyJoin_UserMap/PartyJoin28_ConnectMeeting" })
                Assert.Contains("zr.", admin.Page(P + page));
        }

        [Fact]
        public void LaterStepRecordsAreKept()
        {
            var admin = Web.Admin();
            // Steps 21 and 24 to 30 all have their own record controllers with the same create,
            // list, read and delete actions, so one loop covers them.
            foreach (var n in new[] { 21, 24, 25, 26, 27, 28, 29, 30 })
            {
                // The controller route for step n; for n = 21 it is "/PartyPlatform/PartyJoin21/".
                var c = P + "PartyJoin" + n + "/";
                var title = Name("第" + n + "步");
                Assert.Equal("新增成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "UserID", B, "UserName", "入党申请人戊", "Title", title, "CheckMark", "1")["Message"]);
                // The id field is named after the step, for example PartyJoin21OID for n = 21.
                var id = (string)admin.Json(c + "ListJsonForGrid", "page", "1", "rows", "5", "keywords", title)["rows"].Single()["PartyJoin" + n + "OID"];
                Assert.Equal(title, (string)admin.Json(c + "EntityJson", "KeyValue", id)["Title"]);
                // Only steps 26 and 27 are checked through GetApplyerList, which lists the record
                // under the applicant B it was filed for.
                if (n == 26 || n == 27)
                    Assert.Contains(admin.Json(c + "GetApplyerList", "page", "1", "rows", "50", "UserId", B)["rows"], r => (string)r["Title"] == title);
                if (n == 25 || n == 27)
                {
                    // IsFieldValueExist answers 1 for the title just stored and 0 for the same
                    // title with a suffix added, tested on steps 25 and 27.
                    Assert.Equal("1", Code(admin.Json(c + "IsFieldValueExist", "fieldName", "Title", "recValue", title)));
                    Assert.Equal("0", Code(admin.Json(c + "IsFieldValueExist", "fieldName", "Title", "recValue", title + "无")));
                }
                admin.Json(c + "Delete", "KeyValues", id);
                Assert.Equal(0, (int)admin.Json(c + "ListJsonForGrid", "page", "1", "rows", "5", "keywords", title)["records"]);
                Assert.Contains("zr.grid", admin.Page(c + "Index"));
            }
            Assert.Contains("zr.form", admin.Page(P + "PartyJoin21/EditView"));
        }
    }
}
