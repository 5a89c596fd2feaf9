/*
 * Takes one suggestion through its approval workflow across three signed-in users. A department
 * user adds, edits and deletes suggestions, attaches a participant and starts the process. The
 * party user then picks up the second step and approves it with an opinion. Finally the admin
 * reads the ended row and its print data. Item and Param find the current user's work item by
 * title and read values from its app URL, and As signs a user in.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    public class PartyPlatformAdviceTests
    {
        /// <summary>
        /// These are the entity type, role and participant ids sent to the participant and workflow
        /// actions.
        /// </summary>
        const string Type = "05000000-0000-0000-0000-000000000201", Role = "05000000-0000-0000-0000-000000000101", Party = "05000000-0000-0000-0000-000000000304";

        static JToken Item(Web w, string title)
        {
            // Single throws unless exactly one of the signed-in user's work items has an object
            // title starting with the given text, so titles must be unique within a run.
            return ((JArray)w.Json("/SysModule/WorkFlow/GetWorkItemListJsonData")).Single(i => ((string)i["theObject"]).StartsWith(title));
        }

        static string Param(Web w, string item, string name)
        {
            var url = (string)w.Json("/SysModule/WorkFlow/getWorkItemAppUrl", "workitemid", item)["appUrl"];
            // Takes the query string after the first ?, splits it on &, and returns the value of
            // the first pair that starts with name=. For a URL ending ?procInstId=7&actDefId=A2,
            // the name actDefId gives A2. Values are not URL-decoded.
            return url.Split('?')[1].Split('&').First(p => p.StartsWith(name + "=")).Substring(name.Length + 1);
        }

        static Web As(string user)
        {
            var w = new Web();
            // Each call builds a fresh session and fails the test at once if sign-in does not
            // report Success.
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", user, "PassWord", "admin")["Success"]);
            return w;
        }

        [Fact]
        public void ASuggestionIsApprovedByThePartyBranchAndPrintedWithItsOpinion()
        {
            var admin = Web.Admin();
            var dept = As("wfdept");
            // A full Guid in the name keeps this run's rows apart from any others that the keyword
            // searches could match.
            string mark = "建议" + Guid.NewGuid();
            admin.Page("/PartyPlatform/PAdvice/QueryListForAll");
            // A non-empty KeyValue that names no record is taken as an edit and must fail.
            Assert.StartsWith("操作失败", (string)dept.Json("/PartyPlatform/PAdvice/SubmitForm", "KeyValue", "x", "AdviceName", mark)["Message"]);
            foreach (var n in new[] { "甲", "乙" })
                Assert.Equal("新增成功。", (string)dept.Json("/PartyPlatform/PAdvice/SubmitForm", "KeyValue", "", "AdviceName", mark + n, "AdviceContent", "内容" + n, "Benefit", "省电")["Message"]);
            var rows = dept.Json("/PartyPlatform/PAdvice/ListSelfJsonForGrid", "keywords", mark, "page", "1", "rows", "10")["rows"];
            Assert.Equal(2, rows.Count());
            string id = (string)rows.Single(r => (string)r["AdviceName"] == mark + "甲")["PAdviceOID"], other = (string)rows.Single(r => (string)r["AdviceName"] == mark + "乙")["PAdviceOID"];
            // Editing 甲 renames it to 甲改, which is the name the print data must later show.
            Assert.Equal("编辑成功。", (string)dept.Json("/PartyPlatform/PAdvice/SubmitForm", "KeyValue", id, "AdviceName", mark + "甲改", "AdviceContent", "内容甲", "Implementation", "换灯")["Message"]);
            // Deleting 乙 leaves one row, and the admin's later Single lookup depends on that.
            Assert.Equal("删除成功。", (string)dept.Json("/PartyPlatform/PAdvice/Delete", "KeyValues", other)["Message"]);
            // This participant row is what the print data's first arr entry reports, including
            // work age 5.
            dept.Json("/PartyPlatform/PParticipant/SubmitForm", "KeyValue", "", "EntityType", Type, "Entity", id, "ParticipantID", Party, "OrgName", "总公司", "WorkAge", "5", "Post", "干事");

            string title = "建议" + id;
            string[] start = { "entityid", id, "EntityTypeId", Type, "Role", Role, "EntityTitle", title, "ProcessDefCode", "PAdvice_Wor1", "ProcessDefName", "" };
            Assert.Equal("流程已成功启动", (string)dept.Json("/SysModule/WorkFlow/StartProcess", start)["Message"]);
            // A second start for the same entity is refused with its own message.
            Assert.Equal("已经启动流程了", (string)dept.Json("/SysModule/WorkFlow/StartProcess", start)["Message"]);
            // The department user submits its own first work item, which hands the flow to the
            // party step.
            Assert.Equal("1", (string)dept.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", (string)Item(dept, title)["workItemId"])["Code"]);

            var party = As("wfparty");
            // The process instance id comes from the work item's app URL, not from the list data.
            string item = (string)Item(party, title)["workItemId"], proc = Param(party, item, "procInstId");
            Assert.Equal("PAdvice_Wor1_Act2", Param(party, item, "actDefId"));
            // The opinion is tied to the entity, work item, process and step, and its text returns
            // as Opinion1 in the print data.
            party.Json("/SysModule/TEntityWorkItemOpinion/SaveOpinion", "entityId", id, "entityTypeId", Type, "IsAgree", "1", "Opinion", "同意实施" + id,
                "NeedSign", "0", "workitemid", item, "proceIntId", proc, "ActDefId", "PAdvice_Wor1_Act2");
            party.Json("/SysModule/WorkFlow/SaveIdea", "procInstId", proc, "IdeaCode", "1");
            Assert.Equal("1", (string)party.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", item)["Code"]);

            // Only the edited 甲 row remains, and after the party's submit its flow must be marked
            // as ended.
            var row = admin.Json("/PartyPlatform/PAdvice/ListJsonForGrid", "keywords", mark, "page", "1", "rows", "10")["rows"].Single();
            Assert.True((bool)row["IsFlowEnd"]);
            var print = admin.Json("/PartyPlatform/PAdvice/EntityJsonForPrint", "KeyValue", id);
            Assert.Equal("同意实施" + id, (string)print["Opinion1"]);
            Assert.Equal("合理化建议名称:" + mark + "甲改", (string)print["AdviceName"]);
            Assert.Equal("部门负责人甲", (string)print["Creater"]);
            Assert.Equal("党务丁", (string)print["arr"][0][0]);
            Assert.Equal("5", (string)print["arr"][0][2]);
            admin.Page("/PartyPlatform/PAdvice/AdviceTable?KeyValue=" + id);
        }
    }
}
