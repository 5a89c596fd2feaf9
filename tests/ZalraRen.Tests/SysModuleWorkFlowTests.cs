/*
 * Drives the workflow module of a running program over HTTP through Web sessions, checking how
 * leave-application processes are started, approved, rejected, delegated and administered, and how
 * process codes are bound to entity types. Start launches a process on a new GUID record and
 * returns its id and title. Item finds the caller's open work item by that title. AppUrl, Param
 * and Proc read query values from the item's app URL, and Submit or Op act on the item. The tests
 * share the server's state, so records and names use fresh GUIDs. The last two tests load process
 * definitions from disk and check routing without the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalraRen.Service;

namespace ZalraRen.Tests
{
    public class SysModuleWorkFlowTests
    {
        /// <summary>
        /// Leave is passed as the entity type id and Office as the starting role in every
        /// StartProcess call; both must already be known to the server or the starts fail.
        /// </summary>
        const string Leave = "72e7cc10-faa1-4bdd-acfe-0b2256e0d694", Office = "05000000-0000-0000-0000-000000000104";
        /// <summary>
        /// User ids passed as operators to delegation actions; the tests also expect Dept to come
        /// back as the assigned context value and among the actors of an activity.
        /// </summary>
        const string Dept = "05000000-0000-0000-0000-000000000301", Leader = "05000000-0000-0000-0000-000000000302", Party = "05000000-0000-0000-0000-000000000304";

        /// <summary>
        /// Opens a separate cookie session for a seeded user whose password must be admin; the
        /// assert stops the test at sign-in rather than letting later calls run unauthenticated.
        /// </summary>
        static Web As(string user)
        {
            var w = new Web();
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", user, "PassWord", "admin")["Success"]);
            return w;
        }

        /// <summary>Starts LeaveApply_Wor1 for a new record as admin; its id and title.</summary>
        static string[] Start(Web w, string code = "LeaveApply_Wor1")
        {
            // The title is the prefix plus the first 8 characters of the id; for example, an id
            // beginning abcd1234 gives a title ending abcd1234, which lets Item tell this record's
            // items from others.
            string id = Guid.NewGuid().ToString(), title = "请假" + id.Substring(0, 8);
            var m = w.Json("/SysModule/WorkFlow/StartProcess", "entityid", id, "EntityTypeId", Leave, "Role", Office, "EntityTitle", title, "ProcessDefCode", code, "ProcessDefName", "");
            // The exact success text is required, because a second start on the same record
            // returns a different message.
            Assert.Equal("流程已成功启动", (string)m["Message"]);
            return new[] { id, title };
        }

        /// <summary>The open work item of the signed-in user on this record (by title).</summary>
        static string Item(Web w, string title)
        {
            // Work item titles start with the record title and continue with an activity suffix,
            // so a suffixed title narrows the match. Single throws unless exactly one of the
            // caller's open items matches, so callers must ask only when one item per record is
            // open.
            return (string)((JArray)w.Json("/SysModule/WorkFlow/GetWorkItemListJsonData")).Single(i => ((string)i["theObject"]).StartsWith(title))["workItemId"];
        }

        static string AppUrl(Web web, string item) { return (string)web.Json("/SysModule/WorkFlow/getWorkItemAppUrl", "workitemid", item)["appUrl"]; }

        static string Param(Web w, string item, string name)
        {
            // Takes the text after the first '?', splits it on '&' and returns the raw value of
            // the first pair named name; for example, '...?procInstId=7&procActId=9' with
            // procActId gives '9'. Matching on name plus '=' keeps procInstId from matching a
            // longer name, and First throws if the pair is absent.
            return AppUrl(w, item).Split('?')[1].Split('&').First(p => p.StartsWith(name + "=")).Substring(name.Length + 1);
        }

        static string Proc(Web w, string item) { return Param(w, item, "procInstId"); }

        /// <summary>
        /// The raw response is returned so callers can check Code, which is "1" on success and "-1"
        /// when the item was already submitted.
        /// </summary>
        static JToken Submit(Web w, string item)
        {
            return w.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", item);
        }

        [Fact]
        public void StartingAProcessPutsItInThePerformersToDoList()
        {
            var w = Web.Admin();
            Assert.Contains(w.Json("/SysModule/WorkFlow/ProcessList", "entityTypeId", Leave), p => (string)p["ProcessDefCode"] == "LeaveApply_Wor1");
            Assert.Contains(w.Json("/SysModule/WorkFlow/getStartRolelist"), r => (string)r["TRole"] == Office);
            // The count is read just before the start, so open items left by other tests cancel
            // out; tests run one at a time, so nothing else adds items in between.
            int before = (int)w.Json("/SysModule/WorkFlow/GetWorkItemCount")["count"];
            var rec = Start(w);
            // Starting again on the same record must be refused with a different message, not a
            // second instance.
            Assert.Equal("已经启动流程了", (string)w.Json("/SysModule/WorkFlow/StartProcess", "entityid", rec[0], "EntityTypeId", Leave, "Role", Office,
                "EntityTitle", rec[1], "ProcessDefCode", "LeaveApply_Wor1", "ProcessDefName", "")["Message"]);
            // This action answers with bare text, so Post is used instead of Json.
            Assert.Equal("true", w.Post("/SysModule/WorkFlow/isEntityExistInFlow", "entityid", rec[0]));
            Assert.Equal(before + 1, (int)w.Json("/SysModule/WorkFlow/GetWorkItemCount")["count"]);
            // The to-do list shows the title followed by the current activity's name.
            Assert.Contains(rec[1] + "-提交申请", w.Page("/SysModule/WorkFlow/TWorkItemList"));
            Assert.Contains(rec[1], w.Page("/SysModule/WorkFlow/WorkListNeedToDo"));
            Assert.Contains(rec[1], w.Page("/HomeSysModule/Accordionindex"));
            var other = Guid.NewGuid().ToString();
            // The second definition is started together with related data, and the next assertion
            // reads Dept back as the work item's "user" context.
            Assert.Equal("流程已成功启动", (string)w.Json("/SysModule/WorkFlow/StartProcessAndSetRelativeData", "entityid", other, "EntityTypeId", Leave, "Role", Office,
                "EntityTitle", "请假" + other, "ProcessDefCode", "LeaveApply_Wor2", "ProcessDefName", "", "dataValue", Dept, "dataValue2", "x")["Message"]);
            Assert.Equal(Dept, w.Post("/SysModule/WorkFlow/GetAssignContextbyName", "workItemId", Item(w, "请假" + other), "ContextName", "user"));
            // An unknown process code must produce the creation-error message; a 500 response
            // would instead throw inside Post.
            Assert.Equal("流程实例创建产生错误", (string)w.Json("/SysModule/WorkFlow/StartProcess", "entityid", Guid.NewGuid().ToString(), "EntityTypeId", Leave, "Role", Office,
                "EntityTitle", "x", "ProcessDefCode", "NoSuchProcess", "ProcessDefName", "")["Message"]);
        }

        [Fact]
        public void ApprovingMovesTheProcessOnAndRejectingEndsIt()
        {
            var admin = Web.Admin();
            var rec = Start(admin);
            // Admin submits the first activity, which puts the next work item on wfdept's list.
            Assert.Equal("1", (string)Submit(admin, Item(admin, rec[1]))["Code"]);
            var dept = As("wfdept");
            string item = Item(dept, rec[1]), proc = Proc(dept, item);
            Assert.Contains("/OAModule/LeaveApply/Form?KeyValue=" + rec[0], AppUrl(dept, item));
            // The opinion is tied to the work item, process instance and activity, and the
            // assertion below reads the same text back by work item id.
            Assert.Equal("意见保存成功", (string)dept.Json("/SysModule/TEntityWorkItemOpinion/SaveOpinion", "entityId", rec[0], "entityTypeId", Leave, "IsAgree", "1",
                "Opinion", "同意" + rec[1], "NeedSign", "0", "workitemid", item, "proceIntId", proc, "ActDefId", "LeaveApply_Wor1_Act2")["Message"]);
            // IdeaCode 1 is the approving choice here; the second record below uses 0 and ends
            // closed.
            dept.Json("/SysModule/WorkFlow/SaveIdea", "procInstId", proc, "IdeaCode", "1");
            Assert.Equal("同意" + rec[1], (string)dept.Json("/SysModule/TEntityWorkItemOpinion/GetSavedOpinion", "workitemid", item)["Opinion"]);
            Assert.Empty(dept.Json("/SysModule/WorkFlow/getActMotion", "actDefId", "LeaveApply_Wor1_Act2", "entityType", Leave));
            Assert.Equal("1", (string)Submit(dept, item)["Code"]);
            // After wfdept approves, the starter receives the next activity's item.
            Assert.Contains(rec[1] + "-销假申请", admin.Page("/SysModule/WorkFlow/TWorkItemList"));
            Assert.Contains(rec[1], dept.Page("/SysModule/WorkFlow/FinishedWorkListView"));
            // With procInstId empty, the opinions are looked up by entity id; the only row is
            // wfdept's approval.
            var ideas = dept.Json("/SysModule/TEntityWorkItemOpinion/ListSignedIdeasForGrid", "procInstId", "", "entityId", rec[0]);
            Assert.Equal("同意", (string)ideas["rows"][0]["IsAgree"]);
            // A work item that is already finished cannot be submitted again.
            Assert.Equal("-1", (string)Submit(dept, item)["Code"]);

            var no = Start(admin);
            Submit(admin, Item(admin, no[1]));
            item = Item(dept, no[1]);
            proc = Proc(dept, item);
            dept.Json("/SysModule/WorkFlow/SaveIdea", "procInstId", proc, "IdeaCode", "0");
            Submit(dept, item);
            // With IdeaCode 0 the process closes straight away, so the diagram URL carries
            // isProcessClosed=true.
            Assert.EndsWith("?procInstId=" + proc + "&isProcessClosed=true", (string)dept.Json("/SysModule/WorkFlow/getLcPiceture", "procInstId", proc, "entityId", "")["imgurl"]);
        }

        /// <summary>
        /// Calls a workflow action that answers with isSubmmit and msg. It asserts isSubmmit is
        /// "1", putting the action name and the whole response in any failure message, and returns
        /// msg for the caller to compare.
        /// </summary>
        static string Op(Web web, string action, params string[] form)
        {
            var m = web.Json("/SysModule/WorkFlow/" + action, form);
            Assert.True((string)m["isSubmmit"] == "1", action + ": " + m);
            return (string)m["msg"];
        }

        [Fact]
        public void ItemsCanBeNotifiedAssistedAddSignedWithdrawnReturnedForwardedReassignedAndAborted()
        {
            var admin = Web.Admin();
            var rec = Start(admin);
            Submit(admin, Item(admin, rec[1]));
            var dept = As("wfdept");
            var leader = As("wfleader");
            var party = As("wfparty");
            string item = Item(dept, rec[1]);
            // The notified and assisting users each get their own item on the record, which they
            // submit before the next delegation.
            Assert.Equal("成功知会", Op(dept, "WF_READ", "workItemid", item, "operaterstr", Party));
            Submit(party, Item(party, rec[1]));
            Assert.Equal("成功分配", Op(dept, "WF_HELP", "workItemid", item, "operaterstr", Leader));
            Submit(leader, Item(leader, rec[1]));
            // After the extra signer is added, wfdept's submit alone does not move the process on;
            // only the leader's submit does, as the following asserts show.
            Assert.Equal("成功加签", Op(dept, "WF_ADDSIGN", "workItemid", item, "operaterstr", Leader));
            Submit(dept, item);
            Assert.DoesNotContain(rec[1] + "-销假申请", admin.Page("/SysModule/WorkFlow/TWorkItemList"));
            Submit(leader, Item(leader, rec[1]));
            Assert.Contains(rec[1] + "-销假申请", admin.Page("/SysModule/WorkFlow/TWorkItemList"));

            // Withdrawing returns an empty body and takes the next activity's item back off the
            // starter's list.
            Assert.Equal("", dept.Post("/SysModule/WorkFlow/RetrieveWorkItemControler", "workItemId", item));
            Assert.DoesNotContain(rec[1], admin.Page("/SysModule/WorkFlow/TWorkItemList"));
            Assert.Equal("成功回退", Op(dept, "WF_BACK", "workItemId", item, "tarGetActDefID", ""));
            // A second return of the same item is rejected with isSubmmit "0".
            Assert.Equal("0", (string)dept.Json("/SysModule/WorkFlow/WF_BACK", "workItemId", item, "tarGetActDefID", "")["isSubmmit"]);
            string again = Item(admin, rec[1] + "-提交申请");
            // The starter's returned item is sent on with the leader named as the next performer.
            Assert.Equal("成功分配", Op(admin, "WF_NEXT", "workItemid", again, "operaters", Leader, "appID", ""));
            string lead = Item(leader, rec[1] + "-部门负责人审批");
            // procActId is read from the leader's app URL, and that activity's actors must include
            // Dept.
            Assert.Contains(leader.Json("/SysModule/WorkFlow/getActersForCurActivity", "procActId", Param(leader, lead, "procActId")), u => (string)u["UserId"] == Dept);
            Assert.Equal("成功转签", Op(leader, "WF_SIGNTO", "workItemid", lead, "operaterstr", Dept, "appId", ""));
            string signed = Item(dept, rec[1]);
            Assert.Equal("成功终止", Op(dept, "WF_ABORT", "workItemId", signed));
            // With procInstId empty, the process is found by entity id; after the abort it reports
            // closed, and the record is no longer in a flow.
            Assert.Contains("isProcessClosed=true", (string)dept.Json("/SysModule/WorkFlow/getLcPiceture", "procInstId", "", "entityId", rec[0])["imgurl"]);
            Assert.Equal("false", admin.Post("/SysModule/WorkFlow/isEntityExistInFlow", "entityid", rec[0]));
        }

        [Fact]
        public void ProcessDefinitionsAreBoundToEntityTypesAndAUsedOneIsNotDeleted()
        {
            var w = Web.Admin();
            // The GUID makes the name unique, so the keyword search below finds exactly this
            // binding even when earlier runs left others.
            string name = "绑定" + Guid.NewGuid().ToString("N");
            Assert.Equal("新增成功。", (string)w.Json("/SysModule/TEntityTypeProcessDef/SubmitForm", "KeyValue", "", "EntityType", Leave, "ProcessDefCode", "LeaveApply_Wor1",
                "ProcessDefName", name, "RoleType", Office)["Message"]);
            var row = w.Json("/SysModule/TEntityTypeProcessDef/ListJsonForGrid", "keywords", name, "page", "1", "rows", "10")["rows"].Single();
            // The grid shows the entity type's display name, not its id.
            Assert.Equal("请假申请", (string)row["EntityType"]);
            string id = (string)row["EntityTypeProcessDefID"];
            Assert.Equal(Office, (string)w.Json("/SysModule/TEntityTypeProcessDef/EntityJson", "KeyValue", id)["RoleType"]);
            Assert.Equal("编辑成功。", (string)w.Json("/SysModule/TEntityTypeProcessDef/SubmitForm", "KeyValue", id, "EntityType", Leave, "ProcessDefCode", "LeaveApply_Wor1",
                "ProcessDefName", name + "改", "RoleType", Office)["Message"]);
            Assert.Contains(w.Json("/SysModule/WorkFlow/ProcessList", "entityTypeId", Leave), p => (string)p["ProcessDefName"] == name + "改");
            Assert.Contains(w.Json("/SysModule/TEntityTypeProcessDef/TEntityTypeList"), t => (string)t["Value"] == Leave);
            Assert.Contains(w.Json("/SysModule/TEntityTypeProcessDef/ListRole"), r => (string)r["Value"] == Office);
            // Code "1" means a binding with this name already exists.
            Assert.Equal("1", (string)w.Json("/SysModule/TEntityTypeProcessDef/IsFieldValueExist", "fieldName", "ProcessDefName", "recValue", name + "改")["Code"]);
            // Starting a process with the bound code makes the binding referenced, so deleting it
            // is refused with a message that begins with the code.
            Start(w);
            Assert.Equal("LeaveApply_Wor1,有被引用的地方，不能删除。", (string)w.Json("/SysModule/TEntityTypeProcessDef/Delete", "KeyValues", id)["Message"]);
            // The page and the grid text are joined, so the name has to appear in at least one of
            // them.
            Assert.Contains(name, w.Page("/SysModule/TEntityTypeProcessDef/Index") + w.Post("/SysModule/TEntityTypeProcessDef/ListJsonForGrid", "keywords", name));
            // The binding is moved to a code no process has used, so the delete succeeds.
            // Substring(2, 8) skips the two-character prefix and takes 8 hex digits of the GUID.
            w.Json("/SysModule/TEntityTypeProcessDef/SubmitForm", "KeyValue", id, "EntityType", Leave, "ProcessDefCode", "Unused_" + name.Substring(2, 8), "ProcessDefName", name, "RoleType", Office);
            Assert.Equal("删除成功。", (string)w.Json("/SysModule/TEntityTypeProcessDef/Delete", "KeyValues", id)["Message"]);
        }

        [Fact]
        public void WorkItemsAreAdministeredDeadlinesHistoryRollBackAndClear()
        {
            var w = Web.Admin();
            var rec = Start(w);
            // The admin's item is still on the first activity, because nothing has been submitted
            // yet.
            string item = Item(w, rec[1]);
            var row = w.Json("/SysModule/TEntityWorkItem/ListJsonForGridBySP", "EntityType", Leave, "keywords", rec[1], "page", "1", "rows", "10")["rows"].Single();
            Assert.Equal("待办", (string)row["EntityWorkItemStatusCodeName"]);
            Assert.Single(w.Json("/SysModule/TEntityWorkItem/ListJsonForGrid", "EntityType", Leave, "EntityWorkItemStatusCode", "open.running", "keywords", rec[1])["rows"]);
            // The deadline is set through the grid row id and read back through the work item and
            // entity ids.
            Assert.Equal("成功设定", (string)w.Json("/SysModule/TEntityWorkItem/SubmitFormLimitTime", "id", (string)row["id"], "LimitDate", "2031-05-06 08:00")["Message"]);
            Assert.StartsWith("2031-05-06", (string)w.Json("/SysModule/TEntityWorkItem/EntityJsonForLimited", "workItemId", item, "entityId", rec[0])["LimitDate"]);
            Assert.Equal("1", (string)w.Json("/SysModule/WorkFlow/SetLimitTime", "entityId", rec[0], "workItemId", item, "limitTime", "2031-06-01")["isSubmmit"]);
            // A deadline that cannot be parsed is rejected with a message, not a server error.
            Assert.Equal("时限格式不正确", (string)w.Json("/SysModule/WorkFlow/SetLimitTime", "entityId", rec[0], "workItemId", item, "limitTime", "someday")["msg"]);
            var history = w.Json("/SysModule/WorkFlow/GetLocationListByEntityId", "entityid", rec[0], "entityType", Leave);
            // Only one location exists, because the process has not moved past its first activity.
            Assert.Equal(rec[1] + "-提交申请", (string)history.Single()["BeanName"]);
            Assert.Contains("流程实例管理", w.Page("/SysModule/TEntityWorkItem/FlowAdminOperation"));
            Assert.Contains("设定时限", w.Page("/SysModule/TEntityWorkItem/LimitDateEdit"));
            Assert.Contains(rec[0], w.Page("/SysModule/WorkFlow/WorkFlowProcDest?entityid=" + rec[0]));
            // After the business data is reset, the record is out of the flow, and a fresh start
            // on the same id succeeds where a second start is otherwise refused.
            Assert.Equal("业务数据已重置", (string)w.Json("/SysModule/TEntityWorkItem/RollBackBusinessData", "procInstId", "", "entityId", rec[0])["Message"]);
            Assert.Equal("false", w.Post("/SysModule/WorkFlow/isEntityExistInFlow", "entityid", rec[0]));
            Assert.Equal("流程已成功启动", (string)w.Json("/SysModule/WorkFlow/StartProcess", "entityid", rec[0], "EntityTypeId", Leave, "Role", Office,
                "EntityTitle", rec[1], "ProcessDefCode", "LeaveApply_Wor1", "ProcessDefName", "")["Message"]);
            Assert.Equal("流程数据已清除", (string)w.Json("/SysModule/TEntityWorkItem/ClearBusinessData", "procInstId", "", "entityId", rec[0])["Message"]);
            // Clearing the data leaves a single location whose state is the terminated one.
            Assert.Equal("终止", (string)w.Json("/SysModule/WorkFlow/GetLocationListByEntityId", "entityid", rec[0], "entityType", Leave).Single()["State"]);
            Assert.Equal("没有正确的流程实例号", (string)w.Json("/SysModule/WorkFlow/getLcPiceture", "procInstId", "", "entityId", Guid.NewGuid().ToString())["msg"]);
        }

        /// <summary>
        /// Walks up from the test output directory until one level holds src/App_Data/Workflow. If
        /// no level does, GetDirectoryName returns null at the root and Path.Combine throws. Folder
        /// is static, so it must be set before each Load.
        /// </summary>
        static WfProcessDef Def(string code)
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "src", "App_Data", "Workflow"))) dir = Path.GetDirectoryName(dir);
            WfProcessDef.Folder = Path.Combine(dir, "src", "App_Data", "Workflow");
            return WfProcessDef.Load(code);
        }

        /// <summary>
        /// Pairs ctx into key/value entries, ignoring an odd trailing key and letting a later
        /// duplicate win. It prefixes act with the definition id and strips that prefix from the
        /// result, and a null next activity becomes "end". For example, with id LeaveApply_Wor1,
        /// "Act2" is looked up as LeaveApply_Wor1_Act2, and a result of LeaveApply_Wor1_Act3 gives
        /// "Act3".
        /// </summary>
        static string Next(WfProcessDef d, string act, params string[] ctx)
        {
            var c = new Dictionary<string, string>();
            for (int i = 0; i + 1 < ctx.Length; i += 2) c[ctx[i]] = ctx[i + 1];
            var n = d.Next(d.Id + "_" + act, c);
            return n == null ? "end" : n.Id.Substring(d.Id.Length + 1);
        }

        [Fact]
        public void RoutingApprovesRejectsReturnsAndEndsOnTheContext()
        {
            var d = Def("LeaveApply_Wor1");
            Assert.Equal("Act2", Next(d, "Act1"));
            // After approval, the LeaveDaytime value in the context decides the branch: 5 leads to
            // Act3 and 3 leads to Act6.
            Assert.Equal("Act3", Next(d, "Act2", "IsAgree", "1", "LeaveDaytime", "5"));
            Assert.Equal("Act6", Next(d, "Act2", "IsAgree", "1", "LeaveDaytime", "3"));
            Assert.Equal("end", Next(d, "Act2", "IsAgree", "0", "LeaveDaytime", "5"));
            Assert.Equal("end", Next(d, "Act10"));
            // With an empty target, the return lands on the given current activity; with a named
            // target, it lands on that target.
            Assert.Equal("LeaveApply_Wor1_Act2", d.BackTo("", "LeaveApply_Wor1_Act2").Id);
            Assert.Equal("LeaveApply_Wor1_Act1", d.BackTo("LeaveApply_Wor1_Act1", "LeaveApply_Wor1_Act2").Id);
            // Assert.Throws needs exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => d.BackTo("LeaveApply_Wor1_End", null));
            // A code that climbs out of the definition folder must load as null.
            Assert.Null(WfProcessDef.Load("..\\LeaveApply_Wor1"));
        }

        [Fact]
        public void EveryProcessTheCodeNamesIsDefinedWithItsActivities()
        {
            foreach (var a in new[] { "LeaveApply_Wor1_Act10", "LeaveApply_Wor2_Act7", "LeaveApply_Wor3_Act5", "LeaveApply_Wor4_Act3", "LeaveApply_Wor5_Act2", "OA_ApplyLoan_Wor1_Act8",
                "OA_AssetBillSheet_Wor1_Act8", "OA_AssetBillSheet_Wor3_Act9", "OA_AssetBillSheet_Wor4_Act8", "OA_AssetBillSheet_Wor5_Act10", "OA_AssetCheck_Wor1_Act6",
                "OA_OfficialReceptions_Wor1_Act4", "OA_RecFileJt_Wor1_Act7", "OA_SendFile_Proc1_Act10", "PAdvice_Wor1_Act2", "PartyJoin_Wor1_Act2", "PartyJoin_Wor2_Act3",
                "PartyJoin_Wor4_Act3", "PartyJoin_Wor5_Act4", "PartyJoin_Wor7_Act6" })
            {
                // Each entry is a process code plus an activity id; cutting at the last "_Act"
                // gives the code, for example, OA_SendFile_Proc1 from OA_SendFile_Proc1_Act10.
                var d = Def(a.Substring(0, a.LastIndexOf("_Act")));
                Assert.NotNull(d.Activity(a));
                Assert.Equal("starter", d.Start.Performer);
                // Every transition must point to an activity that exists in the same definition.
                Assert.All(d.Transitions, t => Assert.NotNull(d.Activity(t.To)));
                string act = d.Start.Id;
                // Follows the approving route for at most 20 steps. The assertion below then
                // requires the end to be reached within that limit, so a route that loops fails.
                for (int i = 0; i < 20 && act != null; i++) { var n = d.Next(act, new Dictionary<string, string> { { "IsAgree", "1" } }); act = n == null ? null : n.Id; }
                Assert.Null(act);
            }
        }
    }
}
