/*
 * Drives seeded applicants through steps 1 to 14 of the party-admission pipeline, and checks the
 * step definitions, the step record pages and the approval workflows behind them. Fresh signs an
 * applicant in, clears any earlier pipeline and application letters as admin, and opens a new
 * pipeline from the applicant's own session. Apply then files the letter and closes step 1.
 * Approve, also called by the steps 15-30 tests, starts a PartyJoin_Wor* workflow on a record as
 * admin. It then submits each later work item as wfparty after saving an agreeing opinion, and
 * Submit finds each work item by the record's title. Applicants A and B each serve one test, while
 * three tests reset and reuse applicant C.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>The party-admission pipeline, steps 1 to 14 (PartyPlatform).</summary>
    public class PartyPlatformPartyJoinTests
    {
        const string P = "/PartyPlatform/", M = "/PartyPlatform/PartyJoin_UserMap/";
        // seeded applicants applicant1, applicant2, applicant3 (password admin)
        const string A = "10000000-0000-0000-0010-000000000101", B = "10000000-0000-0000-0010-000000000102", C = "10000000-0000-0000-0010-000000000103";
        /// <summary>
        /// Sent as the Role of both process starts in Approve.
        /// </summary>
        const string Office = "05000000-0000-0000-0000-000000000104";

        /// <summary>
        /// The random 8-character suffix keeps titles unique, which Submit's prefix search and the
        /// keyword lists depend on.
        /// </summary>
        static string Name(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>
        /// Each call opens a new session and asserts that sign-in succeeded, so every request on
        /// the returned Web runs as that user.
        /// </summary>
        static Web As(string user)
        {
            var w = new Web();
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", user, "PassWord", "admin")["Success"]);
            return w;
        }

        /// <summary>The applicant signed in, with a fresh pipeline (step 1 current) and no application letter.</summary>
        static Web Fresh(string login, string uid, Web admin)
        {
            var app = As(login);
            var first = admin.Json(M + "EntityJsonByOrderNo", "UserId", uid, "OrderNo", "1");
            if (first.Type == JTokenType.Object) admin.Json(M + "Delete", "KeyValues", (string)first["PJ_UserMapId"]);
            // Earlier step 1 letters are removed too, because CanUploadPartyApply answers -2 once
            // a letter exists, and Apply asserts 1.
            foreach (var r in admin.Json(P + "PartyJoin01/ListJsonForGrid", "page", "1", "rows", "50", "keywords", uid)["rows"])
                admin.Json(P + "PartyJoin01/Delete", "KeyValues", (string)r["PartyJoin01OID"]);
            var m = app.Json(M + "InitialProcesses");
            Assert.Equal(uid, (string)m["Message"]);
            Assert.Equal(1, (int)Current(admin, uid)["OrderNo"]);
            return app;
        }

        static JToken Current(Web w, string uid) { return w.Json(M + "CheckEnterProcess", "UserId", uid); }

        static string Code(JToken m) { return (string)m["Code"]; }

        /// <summary>The applicant's own application letter (step 1), then step 1 closed.</summary>
        static void Apply(Web app, Web admin, string uid, string name)
        {
            // The letter is allowed only while none exists, and it is submitted from the
            // applicant's own session.
            Assert.Equal("1", Code(app.Json(P + "PartyJoin01/CanUploadPartyApply", "KeyValue", uid)));
            Assert.True((bool)app.Json(P + "PartyJoin01/SubmitForm", "KeyValue", "", "UserOID", uid, "UserName", name, "ApplyDate", "2026-01-02", "Status", "1")["Success"]);
            // Admin's PartyJoin_StatusChanger with currentStep 1 and no business entity closes
            // step 1, so step 2 becomes current.
            Assert.True((bool)admin.Json(M + "PartyJoin_StatusChanger", "UserId", uid, "currentStep", "1", "busiEntityId", "")["Success"]);
        }

        /// <summary>Starts a PartyJoin_Wor* process on a record as admin and approves each step as wfparty with an opinion.</summary>
        internal static void Approve(Web admin, string id, string type, string code, string title, params string[] acts)
        {
            // Starts the named process on record id. The empty data fields are sent because the
            // endpoint expects them.
            var m = admin.Json("/SysModule/WorkFlow/StartProcessForPartyJoin", "entityid", id, "EntityTypeId", type, "Role", Office, "EntityTitle", title,
                "ProcessDefCode", code, "ProcessDefName", "", "dataName", "", "dataValue", "", "dataName2", "", "dataValue2", "");
            Assert.Equal("流程已成功启动", (string)m["Message"]);
            // A second start on the same record answers "已经启动流程了" instead of starting another
            // process. This is asserted so a repeated Approve on one record fails visibly.
            Assert.Equal("已经启动流程了", (string)admin.Json("/SysModule/WorkFlow/StartProcessForPartyJoin", "entityid", id, "EntityTypeId", type, "Role", Office,
                "EntityTitle", title, "ProcessDefCode", code, "ProcessDefName", "", "dataName", "", "dataValue", "", "dataName2", "", "dataValue2", "")["Message"]);
            // Admin first submits its own opening work item, which passes the process to wfparty.
            Submit(admin, title);
            var party = As("wfparty");
            // Activities are handled in the order given, each on wfparty's open item for this
            // title, so acts must follow the workflow's order.
            foreach (var act in acts)
                Submit(party, title, item =>
                {
                    var url = (string)party.Json("/SysModule/WorkFlow/getWorkItemAppUrl", "workitemid", item)["appUrl"];
                    // Takes procInstId out of the work item's URL. The code splits at '?' and then
                    // at '&', keeps the pair starting with "procInstId=" and drops its 11
                    // characters; for example, "a?x=1&procInstId=42" gives "42".
                    var proc = url.Split('?')[1].Split('&').First(p => p.StartsWith("procInstId=")).Substring(11);
                    // The URL must name the expected activity, so a workflow that routes
                    // differently fails here rather than later.
                    Assert.Contains("actDefId=" + act, url);
                    // The opinion "同意" followed by the title is what the print and approval forms
                    // later show for this activity.
                    party.Json("/SysModule/TEntityWorkItemOpinion/SaveOpinion", "entityId", id, "entityTypeId", type, "IsAgree", "1", "Opinion", "同意" + title,
                        "NeedSign", "0", "workitemid", item, "proceIntId", proc, "ActDefId", act);
                    party.Json("/SysModule/WorkFlow/SaveIdea", "procInstId", proc, "IdeaCode", "1");
                });
        }

        /// <summary>Submits the signed-in user's open work item on the record with this title.</summary>
        static void Submit(Web w, string title, Action<string> before = null)
        {
            // Takes the first work item whose theObject starts with the title. First throws if
            // none exists, so the test fails when the previous submit did not route an item to
            // this user.
            var item = (string)((JArray)w.Json("/SysModule/WorkFlow/GetWorkItemListJsonData")).First(i => ((string)i["theObject"]).StartsWith(title))["workItemId"];
            // The callback gets the work item id before submission, so the opinion is saved on the
            // same item that is then submitted.
            if (before != null) before(item);
            Assert.Equal("1", Code(w.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", item)));
        }

        [Fact]
        public void ApplicantIsDrivenThroughStepsOneToFourteen()
        {
            var admin = Web.Admin();
            // Before step 1 closes, step 3's confirm answers -2 and ConfirmIsDeveloper refuses
            // with a message.
            var app = Fresh("applicant1", A, admin);
            Assert.Equal("-2", Code(admin.Json(M + "PartyJoin03_ConfirmDeveloper", "KeyValue", A)));
            Assert.Equal("入党流程未到此步，您不能确定拟发展党员。", (string)admin.Json(M + "ConfirmIsDeveloper", "UserId", A)["Message"]);
            Apply(app, admin, A, "入党申请人甲");
            // Once step 1 is closed, step 2's confirm answers 1.
            Assert.Equal("1", Code(admin.Json(M + "PartyJoin02_ConfirmDeveloper", "KeyValue", A)));
            admin.Json(M + "PartyJoin02_Finish", "UserId", A);
            Assert.Equal("1", Code(admin.Json(M + "PartyJoin03_ConfirmDeveloper", "KeyValue", A)));
            admin.Json(M + "PartyJoin03_Finish", "UserId", A);
            admin.Json(P + "PartyJoin05/SubmitFormForPartyJoin", "KeyValue", Guid.NewGuid().ToString(), "UserID", A, "Gender1", "1");
            Assert.Equal("错误：没有实体ID", (string)admin.Json(M + "PartyJoin_GetConnectPeopleId", "UserId", A, "step", "4")["Message"]); // no talk is linked to step 4 yet
            // StepFinish closes steps 4 to 8 in order, each making the next one current, so step 9
            // becomes current.
            foreach (var step in new[] { "4", "5", "6", "7", "8" })
                Assert.True((bool)admin.Json(M + "StepFinish", "userid", A, "step", step)["Success"]);
            Assert.Equal("2", Code(admin.Json(M + "PartyJoin05_ConfirmDeveloper", "KeyValue", A)));
            Assert.Equal("1", Code(admin.Json(M + "ConfirmIsDeveloper", "UserId", A)));
            admin.Json(M + "PartyJoin09_Finish", "UserId", A);
            Assert.Equal("1", Code(admin.Json(M + "PartyJoin10Handler", "UserId", A)));
            admin.Json(M + "PartyJoin10StatusChanger", "UserId", A);
            // A step 11 filing record must exist before StepFinish closes step 11.
            Assert.True((bool)admin.Json(P + "PartyJoin11/SubmitForm", "KeyValue", "", "UserOID", A, "UserName", "入党申请人甲", "Title", Name("备案"))["Success"]);
            admin.Json(M + "StepFinish", "userid", A, "step", "11");
            Assert.Equal("1", Code(admin.Json(M + "PartyJoin12Handler", "UserId", A)));
            admin.Json(M + "StepFinish", "userid", A, "step", "12");
            Assert.Equal("标记已完成。", (string)admin.Json(M + "PartyJoin13Handler", "UserId", A)["Message"]);
            Assert.Equal("2", Code(admin.Json(M + "PartyJoin13Handler", "UserId", A)));
            Assert.Equal("标记已完成。", (string)admin.Json(M + "PartyJoin14Handler", "UserId", A)["Message"]);
            // After step 14's handler, step 15 is current with Status 1.
            var cur = Current(admin, A);
            Assert.Equal(15, (int)cur["OrderNo"]);
            Assert.Equal(1, (int)cur["Status"]);

            // a second entry keeps the pipeline where it is
            app.Json(M + "InitialProcesses");
            Assert.Equal(15, (int)Current(admin, A)["OrderNo"]);
            // The process detail is text listing numbered completed steps, including the training
            // step.
            var detail = (string)admin.Json(M + "GetUserMapProcessDetail", "KeyValue", A)["ProcessDetail"];
            Assert.Contains("1、", detail);
            Assert.Contains("完成了集中培训", detail);
            // Process shows the current step over the total, "15/30", and PJ_ProcessName is step
            // 15's name.
            var row = admin.Json(M + "ListJoinPartyUser", "page", "1", "rows", "10", "UserName", "入党申请人甲", "OrgID", "")["rows"].Single();
            Assert.Equal("15/30", (string)row["Process"]);
            Assert.Equal("支部委员会审查", (string)row["PJ_ProcessName"]);
            Assert.Equal("入党申请人甲", (string)admin.Json(M + "PrintTotalDevelopTable", "UserOids", A + "," + B)[0]["UserName"]);
            // Lists pipeline rows filtered by step 14's entity id and expects applicant A's row
            // among them with Status 2.
            var step14 = admin.Json(M + "ListJsonForGrid", "page", "1", "rows", "500", "keywords", "", "PJ_EntityId", "10000000-0000-0000-0010-000000000014");
            Assert.Contains(step14["rows"], r => (string)r["UserId"] == A && (int)r["Status"] == 2);
            // The pipeline pages are opened from the applicant's session, not admin's.
            foreach (var page in new[] { "EnterPartyProcess", "JoinParty", "UserJoinList", "UserMapProcessDetail", "TotalDevelopTable", "PartyJoin09_ConfirmDeveloper" })
                Assert.Contains("zr.", app.Page(M + page));
        }

        [Fact]
        public void StepsAndTheirMaterialsAreDefined()
        {
            var w = Web.Admin();
            var name = Name("步骤");
            // Creates a step numbered 99 with its own table name and page, so it cannot collide
            // with steps 1 to 30.
            Assert.True((bool)w.Json(P + "PartyJoin_Entity/SubmitForm", "KeyValue", "", "PJ_ProcessNum", "99", "PJ_ProcessName", name, "PJ_OrderNo", "99",
                "EntityTableName", "PartyJoin99", "EntityPage", "/x")["Success"]);
            var step = w.Json(P + "PartyJoin_Entity/ListJsonForGrid", "page", "1", "rows", "5", "keywords", name)["rows"].Single();
            var stepId = (string)step["PJ_EntityId"];
            // Resending SubmitForm with the step's id edits the step instead of adding one.
            Assert.Equal("编辑成功。", (string)w.Json(P + "PartyJoin_Entity/SubmitForm", "KeyValue", stepId, "PJ_ProcessNum", "99", "PJ_ProcessName", name + "改", "PJ_OrderNo", "99")["Message"]);
            Assert.Equal(name + "改", (string)w.Json(P + "PartyJoin_Entity/EntityJson", "KeyValue", stepId)["PJ_ProcessName"]);

            var info = Name("材料");
            // A material that needs two copies, attached to the new step through PJ_EntityId.
            Assert.True((bool)w.Json(P + "PartyJoin_Information/SubmitForm", "KeyValue", "", "InformationName", info, "InformationNo", "1", "InformationNeedNum", "2", "PJ_EntityId", stepId)["Success"]);
            var infoRow = w.Json(P + "PartyJoin_Information/ListJsonForGrid", "page", "1", "rows", "5", "keywords", "", "PJ_EntityId", stepId)["rows"].Single();
            var infoId = (string)infoRow["PJ_InformationOID"];
            Assert.Equal(2, (int)w.Json(P + "PartyJoin_Information/EntityJson", "KeyValue", infoId)["InformationNeedNum"]);
            Assert.True((bool)w.Json(P + "PartyJoin_InformationSub/SubmitForm", "KeyValue", "", "InformationName", info + "份", "Num", "1", "PJ_Information_FK", infoId)["Success"]);
            var sub = w.Json(P + "PartyJoin_InformationSub/ListJsonForGrid", "page", "1", "rows", "5", "keywords", "", "PJ_Information_FK", infoId)["rows"].Single();
            Assert.Equal(info + "份", (string)sub["InformationName"]);
            // Filtering copies by a random material id returns no records.
            Assert.Equal(0, (int)w.Json(P + "PartyJoin_InformationSub/ListJsonForGrid", "page", "1", "rows", "5", "keywords", "", "PJ_Information_FK", Guid.NewGuid().ToString())["records"]);
            foreach (var c in new[] { "PartyJoin_Entity", "PartyJoin_Information", "PartyJoin_InformationSub" })
                Assert.Contains("zr.grid", w.Page(P + c + "/Index"));

            // Removes the copy, then the material, then the step, so each row is deleted before
            // the row it points to. Only the step's delete message is asserted.
            w.Json(P + "PartyJoin_InformationSub/Delete", "KeyValues", (string)sub["PJ_InformationSubOID"]);
            w.Json(P + "PartyJoin_Information/Delete", "KeyValues", infoId);
            Assert.Equal("删除成功。", (string)w.Json(P + "PartyJoin_Entity/Delete", "KeyValues", stepId)["Message"]);
            Assert.Equal(0, (int)w.Json(P + "PartyJoin_Entity/ListJsonForGrid", "page", "1", "rows", "5", "keywords", name)["records"]);
        }

        [Fact]
        public void ApplicationRecommendationAndActivistMeetingAreApproved()
        {
            var admin = Web.Admin();
            var app = Fresh("applicant2", B, admin);
            Apply(app, admin, B, "入党申请人乙");
            // A second application letter is refused while the personal introduction can still be
            // uploaded.
            Assert.Equal("-2", Code(app.Json(P + "PartyJoin01/CanUploadPartyApply", "KeyValue", B))); // a second letter is refused
            Assert.Equal("1", Code(app.Json(P + "PartyJoin01/CanUploadPersonalIntro", "KeyValue", B)));
            admin.Json(M + "PartyJoin02_Finish", "UserId", B);

            // The birth date comes from the seeded data for applicant B.
            Assert.Equal("1995-04-15", (string)admin.Json(P + "PartyJoin03/GetDeveloperInfo", "KeyValue", B)["CALENDARBIRTH"]);
            string r3 = Guid.NewGuid().ToString(), t3 = Name("推荐");
            // With a caller-made key, SubmitFormForPartyJoin answers that same key as its Message.
            Assert.Equal(r3, (string)admin.Json(P + "PartyJoin03/SubmitFormForPartyJoin", "KeyValue", r3, "UserID", B, "Peoples", "01", "RefereeOpinoin", "推荐" + t3)["Message"]);
            Approve(admin, r3, "05000000-0000-0000-0000-000000000203", "PartyJoin_Wor1", t3, "PartyJoin_Wor1_Act2");
            // In step 3's print form, Backup6 holds the approval opinion and DomainName holds the
            // approver's login.
            var print3 = admin.Json(P + "PartyJoin03/EntityJsonForPrint", "KeyValue", r3);
            Assert.Equal("入党申请人乙", (string)print3["UserName"]);
            Assert.Equal("同意" + t3, (string)print3["Backup6"]);
            Assert.Equal("wfparty", (string)print3["DomainName"]);
            admin.Json(M + "PartyJoin03_Finish", "UserId", B);
            admin.Json(M + "StepFinish", "userid", B, "step", "4");

            string r5 = Guid.NewGuid().ToString(), t5 = Name("积极分子");
            var today = DateTime.Today;
            // Expected age is the years since 1995, minus 1 before 15 April. In a year Y, it is Y
            // − 1996 up to 14 April and Y − 1995 from 15 April on.
            Assert.Equal(today.Year - 1995 - (today < new DateTime(today.Year, 4, 15) ? 1 : 0), (int)admin.Json(P + "PartyJoin05/GetDeveloperInfo", "KeyValue", B)["age"]);
            admin.Json(P + "PartyJoin05/SubmitFormForPartyJoin", "KeyValue", r5, "UserID", B, "Gender1", "0", "Peoples", "01", "CalendarBirth", "1995-04-15",
                "Edication", "本科", "ApplyJoinPartyTime", "2026-01-02", "MeetingContent", t5);
            Approve(admin, r5, "05000000-0000-0000-0000-000000000205", "PartyJoin_Wor2", t5, "PartyJoin_Wor2_Act2", "PartyJoin_Wor2_Act3");
            var print5 = admin.Json(P + "PartyJoin05/EntityJsonForPrint", "KeyValue", r5);
            Assert.Equal("同意" + t5, (string)print5["orgOpintion"]);
            // The status changer for step 5 links r5 as that step's record, and the step 5 confirm
            // then returns a Message ending with r5.
            admin.Json(M + "PartyJoin_StatusChanger", "UserId", B, "currentStep", "5", "busiEntityId", r5);
            Assert.EndsWith(r5, (string)admin.Json(M + "PartyJoin05_ConfirmDeveloper", "KeyValue", B)["Message"]);
            // Each totalRecommendTable row is an array holding the name at index 1 and the gender
            // at index 2. Gender1 "0" shows as "女".
            var total = admin.Json(P + "PartyJoin05/PrintTotalRecommendTable", "UserOids", B)["totalRecommendTable"][0];
            Assert.Equal("入党申请人乙", (string)total[1]);
            Assert.Equal("女", (string)total[2]);
            foreach (var page in new[] { "PartyJoin03/RecommendPrintTable", "PartyJoin05/PrintTable", "PartyJoin05/TotalRecommendTable" })
                Assert.Contains("zr.", admin.Page(P + page));
        }

        [Fact]
        public void TrainingAndInvestigationAreRecorded()
        {
            var admin = Web.Admin();
            var app = Fresh("applicant3", C, admin);
            Apply(app, admin, C, "入党申请人丙");
            string r5 = Guid.NewGuid().ToString();
            // The youth-league date is stored on the step 5 record linked through the status
            // changer, and step 7's GetDeveloperInfo reads it back from there.
            admin.Json(P + "PartyJoin05/SubmitFormForPartyJoin", "KeyValue", r5, "UserID", C, "Gender1", "1", "JoinYouthLeagueTime", "2010-05-04");
            admin.Json(M + "PartyJoin_StatusChanger", "UserId", C, "currentStep", "5", "busiEntityId", r5);
            Assert.Equal("2010-05-04", (string)admin.Json(P + "PartyJoin07/GetDeveloperInfo", "KeyValue", C)["JoinYouthLeagueTime"]);

            var train = Name("党课");
            // Step 7's SubmitForm answers the new record's id as its Message.
            var id7 = (string)admin.Json(P + "PartyJoin07/SubmitForm", "KeyValue", "", "UserID", C, "UserName", "入党申请人丙", "TrainContent", train, "TrainDay", "3")["Message"];
            Assert.Equal(3, (int)admin.Json(P + "PartyJoin07/ListJsonForGrid", "page", "1", "rows", "5", "keywords", train)["rows"].Single()["TrainDay"]);
            admin.Json(P + "PartyJoin07/Delete", "KeyValues", id7);
            Assert.Equal(0, (int)admin.Json(P + "PartyJoin07/ListJsonForGrid", "page", "1", "rows", "5", "keywords", train)["records"]);

            var title = Name("考察");
            Assert.True((bool)admin.Json(P + "PartyJoin08/SubmitForm", "KeyValue", "", "UserID", C, "UserName", "入党申请人丙", "Title", title, "InvesContent", "良好")["Success"]);
            // ListPartyUserData filters by partyUserId, so the same title under applicant A finds
            // no records.
            var row8 = admin.Json(P + "PartyJoin08/ListPartyUserData", "page", "1", "rows", "50", "partyUserId", C, "keywords", title)["rows"].Single();
            Assert.Equal(0, (int)admin.Json(P + "PartyJoin08/ListPartyUserData", "page", "1", "rows", "50", "partyUserId", A, "keywords", title)["records"]);
            admin.Json(P + "PartyJoin08/Delete", "KeyValues", (string)row8["PartyJoin08OID"]);

            var t14 = Name("培训");
            Assert.True((bool)admin.Json(P + "PartyJoin14/SubmitForm", "KeyValue", "", "UserID", C, "UserName", "入党申请人丙", "Title", t14, "TrainForm", "1")["Success"]);
            // GetPj14TableOid answers C's step 14 record id in Message. CanAddNewPartyJoin14 is
            // false while that record exists and true for an unknown user.
            var id14 = (string)admin.Json(M + "GetPj14TableOid", "UserId", C)["Message"];
            Assert.False((bool)admin.Json(M + "CanAddNewPartyJoin14", "UserId", C)["Success"]);
            Assert.True((bool)admin.Json(M + "CanAddNewPartyJoin14", "UserId", Guid.NewGuid().ToString())["Success"]);
            Assert.Equal(t14, (string)admin.Json(P + "PartyJoin14/EntityJson", "KeyValue", id14)["Title"]);
            // C's pipeline has not reached step 14, so its handler refuses to mark the step.
            Assert.Equal("入党流程未到此步，您不能标记状态。", (string)admin.Json(M + "PartyJoin14Handler", "UserId", C)["Message"]);
            admin.Json(P + "PartyJoin14/Delete", "KeyValues", id14);
            foreach (var page in new[] { "PartyJoin07/TrainPrintTable", "PartyJoin14/PartyJoin14Table", "PartyJoin08/Index" })
                Assert.Contains("zr.", admin.Page(P + page));
        }

        [Fact]
        public void DevelopmentObjectIsFiledAndTheDecisionMarked()
        {
            var admin = Web.Admin();
            // Only the reset matters here; the applicant's session is not used.
            Fresh("applicant3", C, admin);
            var title = Name("备案");
            Assert.True((bool)admin.Json(P + "PartyJoin11/SubmitForm", "KeyValue", "", "UserOID", C, "UserName", "入党申请人丙", "Title", title, "PartySuggestion", "同意")["Success"]);
            // As with step 14, the filing record's id comes from GetConfirmDevelopTableOid, and a
            // second record is refused for C but allowed for an unknown user.
            var id11 = (string)admin.Json(M + "GetConfirmDevelopTableOid", "UserId", C)["Message"];
            Assert.False((bool)admin.Json(M + "CanAddNewPartyJoin11", "UserId", C)["Success"]);
            Assert.True((bool)admin.Json(M + "CanAddNewPartyJoin11", "UserId", Guid.NewGuid().ToString())["Success"]);
            Assert.Equal(title, (string)admin.Json(P + "PartyJoin11/EntityJson", "KeyValue", id11)["Title"]);
            // At step 1, step 11's handler answers -2 and step 13's answers 0.
            Assert.Equal("-2", Code(admin.Json(M + "PartyJoin11Handler", "UserId", C)));
            Assert.Equal("0", Code(admin.Json(M + "PartyJoin13Handler", "UserId", C)));
            Assert.Contains("zr.form", admin.Page(P + "PartyJoin11/PartyJoin11Table"));
            admin.Json(P + "PartyJoin11/Delete", "KeyValues", id11);
            // Once the filing record is deleted, the id lookup answers an error message instead of
            // an id.
            Assert.Equal("错误：没有实体ID", (string)admin.Json(M + "GetConfirmDevelopTableOid", "UserId", C)["Message"]);

            var t13 = Name("政审");
            Assert.True((bool)admin.Json(P + "PartyJoin13/SubmitForm", "KeyValue", "", "UserID", C, "UserName", "入党申请人丙", "Title", t13)["Success"]);
            var row = admin.Json(P + "PartyJoin13/ListJsonForGrid", "page", "1", "rows", "5", "keywords", t13)["rows"].Single();
            admin.Json(P + "PartyJoin13/Delete", "KeyValues", (string)row["PartyJoin13OID"]);
            Assert.Equal(0, (int)admin.Json(P + "PartyJoin13/ListJsonForGrid", "page", "1", "rows", "5", "keywords", t13)["records"]);
        }

        [Fact]
        public void FinishingAStepMakesOnlyTheNextOneCurrent()
        {
            var admin = Web.Admin();
            // An id with no pipeline gets a current row with Status 0.
            Assert.Equal(0, (int)Current(admin, Guid.NewGuid().ToString())["Status"]); // no pipeline yet
            var app = Fresh("applicant3", C, admin);
            // Closing step 1 sets its Status to 2 and step 2's to 1, leaves step 3 at 0, and makes
            // step 2 current.
            admin.Json(M + "StepFinish", "userid", C, "step", "1");
            Assert.Equal(2, (int)admin.Json(M + "EntityJsonByOrderNo", "UserId", C, "OrderNo", "1")["Status"]);
            Assert.Equal(1, (int)admin.Json(M + "EntityJsonByOrderNo", "UserId", C, "OrderNo", "2")["Status"]);
            Assert.Equal(0, (int)admin.Json(M + "EntityJsonByOrderNo", "UserId", C, "OrderNo", "3")["Status"]);
            Assert.Equal(2, (int)Current(admin, C)["OrderNo"]);
        }
    }
}
