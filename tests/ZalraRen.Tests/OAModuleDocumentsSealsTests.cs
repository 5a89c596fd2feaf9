/*
 * Runs end-to-end checks of incoming and outgoing documents, receiving units, daily affairs, seal
 * requests and approver assignment in the OA module through the Web client. Records are created
 * through SubmitForm. Attachments and Word bodies go up through Upload as multipart posts that
 * share the session's cookies. Workflow records run through Start and Approve, where Approve signs
 * a new session in for each step and can record a refusal. Titles and keywords carry a new Guid so
 * that list lookups and Single assertions match only this run's rows.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    public class OAModuleDocumentsSealsTests
    {
        /// <summary>
        /// Dept and Office are posted as TRole_FK, and Office is also the Role of every started
        /// process. WfDept is posted as a user id, and NoScheme selects the numbering scheme of
        /// outgoing documents.
        /// </summary>
        const string Root = "00000000-0000-0000-0000-000000000001", Office = "05000000-0000-0000-0000-000000000104", Dept = "05000000-0000-0000-0000-000000000101",
            WfDept = "05000000-0000-0000-0000-000000000301", NoScheme = "04000000-0000-0000-0000-000000000031";
        /// <summary>
        /// Entity type ids used with StartProcess, SaveOpinion, attachment upload and approver
        /// mapping.
        /// </summary>
        const string RecFile = "3a2a82d6-9e13-4348-b1ec-1b9f5b101129", SendFile = "afefe460-d1d7-47b0-bb32-d28edaff881b", Seal = "07000000-0000-0000-0000-000000000201";

        static Web As(string user)
        {
            var w = new Web();
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", user, "PassWord", "admin")["Success"]);
            return w;
        }

        static string New() { return Guid.NewGuid().ToString(); }

        /// <summary>
        /// Appends page 1 and rows 500 to the form pairs and returns "rows", or "Rows" when the
        /// lower-case key is absent. With neither key it returns null, and the caller's Count or
        /// Single then throws.
        /// </summary>
        static JToken Rows(Web w, string path, params string[] form)
        {
            var r = w.Json(path, form.Concat(new[] { "page", "1", "rows", "500" }).ToArray());
            return r["rows"] ?? r["Rows"];
        }

        static HttpResponseMessage Upload(Web w, string path, string field, byte[] bytes, params string[] form)
        {
            // A separate HttpClient built on the session's cookie container, so the upload is made
            // as the signed-in user.
            var http = new HttpClient(new HttpClientHandler { CookieContainer = w.Cookies }) { BaseAddress = new Uri(Web.BaseUrl) };
            var content = new MultipartFormDataContent();
            // The bytes go under the given field with the file name "a.docx", followed by the form
            // pairs as text parts. The call blocks on Result and leaves reading the response to
            // the caller.
            content.Add(new ByteArrayContent(bytes), field, "a.docx");
            for (int i = 0; i + 1 < form.Length; i += 2) content.Add(new StringContent(form[i + 1]), form[i]);
            return http.PostAsync(path, content).Result;
        }

        static string Param(Web w, string item, string name)
        {
            var url = (string)w.Json("/SysModule/WorkFlow/getWorkItemAppUrl", "workitemid", item)["appUrl"];
            // For "…?procInstId=9&actDefId=X_Act2" and name "procInstId", the piece starting
            // "procInstId=" is found and Substring(11) returns "9". It throws when the URL has no
            // '?' or no such parameter.
            return url.Split('?')[1].Split('&').First(p => p.StartsWith(name + "=")).Substring(name.Length + 1);
        }

        static string Item(Web w, string title)
        {
            // Returns the workItemId of the single item whose theObject starts with the title. It
            // throws on zero or several matches.
            return (string)((JArray)w.Json("/SysModule/WorkFlow/GetWorkItemListJsonData")).Single(i => ((string)i["theObject"]).StartsWith(title))["workItemId"];
        }

        /// <summary>Starts the record's process as admin and submits its first item.</summary>
        static void Start(Web admin, string id, string type, string title, string code)
        {
            Assert.Equal("流程已成功启动", (string)admin.Json("/SysModule/WorkFlow/StartProcess", "entityid", id, "EntityTypeId", type, "Role", Office,
                "EntityTitle", title, "ProcessDefCode", code, "ProcessDefName", "")["Message"]);
            // Submitting the admin's first item moves the record on to the first approver.
            Assert.Equal("1", (string)admin.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", Item(admin, title))["Code"]);
        }

        /// <summary>The user agrees on his item of the record ("同意" + activity) and submits it; the activity.</summary>
        static string Approve(string user, string id, string type, string title, string agree = "1")
        {
            // Signs in afresh on each call. agree goes out as both IsAgree and IdeaCode, and "0"
            // records a refusal while the opinion text still reads "同意" plus the activity.
            var w = As(user);
            string item = Item(w, title), proc = Param(w, item, "procInstId"), act = Param(w, item, "actDefId");
            w.Json("/SysModule/TEntityWorkItemOpinion/SaveOpinion", "entityId", id, "entityTypeId", type, "IsAgree", agree, "Opinion", "同意" + act,
                "NeedSign", "0", "workitemid", item, "proceIntId", proc, "ActDefId", act);
            w.Json("/SysModule/WorkFlow/SaveIdea", "procInstId", proc, "IdeaCode", agree);
            // Code "1" is the success check. The returned activity is the step just completed.
            Assert.Equal("1", (string)w.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", item)["Code"]);
            return act;
        }

        static void Pages(Web w, string controller, params string[] actions)
        {
            foreach (var a in actions) w.Page("/OAModule/" + controller + "/" + a);
        }

        [Fact]
        public void IncomingDocumentsAreRegisteredHandledAndSigned()
        {
            var admin = Web.Admin();
            string id = New(), other = New(), title = "收文" + id, unit = "来文单位" + id, c = "/OAModule/OADOC_RecFile/";
            Pages(admin, "OADOC_RecFile", "RecFilePage", "Query", "MyList", "MyRelativeList", "Form");
            // Submitting before any attachment exists is refused with "没有上传附件", and IsHasFile
            // answers "-1" for the id.
            Assert.Equal("没有上传附件", (string)admin.Json(c + "SubmitForm", "KeyValue", id, "Title", title, "OrgFrom", unit)["Message"]);
            Assert.Equal("-1", (string)admin.Json(c + "IsHasFile", "entityId", id)["Code"]);
            foreach (var k in new[] { id, other })
            {
                // The attachment names the record by Entity and EntityType before any SubmitForm
                // has saved it. The following SubmitForm then answers with the edit message.
                Assert.Equal("上传成功", Upload(admin, "/SysModule/TAppendixFile/FileUpload", "Filedata", new byte[] { 7 }, "Entity", k, "EntityType", RecFile).Content.ReadAsStringAsync().Result);
                // RecType "1" and UrgentLev "3" are read back below as the labels "上级来文" and "特急".
                Assert.Equal("编辑成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", k, "Title", title, "OrgFrom", unit, "RecType", "1", "SecretLev", "2", "UrgentLev", "3",
                    "RecvNum", "2", "ReceiveDT", "2030-01-02", "RecFileSerialNo", "SW-" + k)["Message"]);
            }
            Assert.Equal("1", (string)admin.Json(c + "IsHasFile", "entityId", id)["Code"]);
            Assert.Equal(2, Rows(admin, c + "ListSelfJsonForGrid", "keywords", title).Count());
            Assert.Equal("删除成功。", (string)admin.Json(c + "Delete", "KeyValues", other)["Message"]);
            var check = admin.Json(c + "EntityJsonCheckOnly", "KeyValue", id);
            Assert.Equal("上级来文", (string)check["RecType"]);
            Assert.Equal("特急", (string)check["UrgentLev"]);
            // The unit posted as OrgFrom is found as a RecUnitName in the OARecUnit scope IDN =
            // "1".
            Assert.Equal("1", (string)admin.Json("/OAModule/OARecUnit/IsFieldValueExistInScrop", "fieldName", "RecUnitName", "recValue", unit, "ScropFieldName", "IDN", "ScropFieldVal", "1", "filterWhere", "")["Code"]);

            // Route: wfoffice completes Act2, wfleader Act4 and wfdept Act7.
            Start(admin, id, RecFile, title, "OA_RecFileJt_Wor1");
            Assert.Equal("OA_RecFileJt_Wor1_Act2", Approve("wfoffice", id, RecFile, title));
            Assert.Equal("OA_RecFileJt_Wor1_Act4", Approve("wfleader", id, RecFile, title));
            Assert.Equal("OA_RecFileJt_Wor1_Act7", Approve("wfdept", id, RecFile, title));
            // SubmitSignDate reports through "result" rather than Message. The print's Signature
            // is then the admin's display name "管理员".
            Assert.Equal("1", (string)admin.Json(c + "SubmitSignDate", "KeyValue", id)["result"]);
            var print = admin.Json(c + "EntityJsonForPrint", "KeyValue", id);
            Assert.Equal("同意OA_RecFileJt_Wor1_Act2", (string)print["Opinion1"]);
            Assert.Equal("wfoffice", (string)print["Opinion1Name"]);
            Assert.Equal("同意OA_RecFileJt_Wor1_Act4", (string)print["Opinion2"]);
            Assert.Equal("wfdept", (string)print["Opinion3Name"]);
            Assert.Equal("管理员", (string)print["Signature"]);
            // The MyListForGrid row of the finished record has IsFlowEnd set.
            var row = Rows(admin, c + "MyListForGrid", "keywords", title).Single();
            Assert.True((bool)row["IsFlowEnd"]);
            Assert.Single(Rows(admin, c + "ListJsonForGrid", "keywords", title));
            Assert.Single(Rows(As("wfdept"), c + "ListRelativeSelfJsonForGrid", "keywords", title));
            // wfparty, who held no step, finds nothing among the records relative to him.
            Assert.Empty(Rows(As("wfparty"), c + "ListRelativeSelfJsonForGrid", "keywords", title));
            // The home-page feed is read as raw text and must contain the title.
            Assert.Contains(title, admin.Post(c + "GetRecfilesForHome"));
        }

        [Fact]
        public void OutgoingDocumentsAreDraftedNumberedApprovedAndIssuedWithTheirWordBody()
        {
            var admin = Web.Admin();
            string title = "发文" + New(), c = "/OAModule/OADOC_SendFile/";
            Pages(admin, "OADOC_SendFile", "MySendFiles", "AllSendFiles", "AllSendFilesRelativeMe", "ApprovalForm", "SummaryFlowinfo", "DocDetail");
            // With no document and no scheme, GetDocInfo refuses with the message asking for a
            // related number.
            Assert.Equal("必须选择相关文号", (string)admin.Json(c + "GetDocInfo", "SendfileOid", "", "NOInit", "")["Message"]);
            // Two drafts with an empty DocNO. The one suffixed "作废" is deleted below, and the
            // other runs through the flow.
            foreach (var t in new[] { title, title + "作废" })
                Assert.Equal("新增成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "Title", t, "OADOC_NOInit_FK", NoScheme, "DraftDept", Root, "DocType", "1", "SendType", "2",
                    "UrgentLev", "1", "SecretLev", "2", "Sendto", "各部门", "Copyto", "办公室", "KeyWords", "通知", "PrintNum", "5", "DocNO", "")["Message"]);
            var rows = Rows(admin, c + "GetMySendFilesJsonForGrid", "keywords", title);
            Assert.Equal(2, rows.Count());
            string id = (string)rows.Single(r => (string)r["Title"] == title)["OADOC_SendFileOID"];
            Assert.Equal("删除成功。", (string)admin.Json(c + "Delete", "KeyValues", (string)rows.Single(r => (string)r["Title"] != title)["OADOC_SendFileOID"])["Message"]);
            var doc = admin.Json(c + "EntityJson", "KeyValue", id);
            // Creating the draft fills OADOC_NOInitResOID with a Guid, and the edit below leaves
            // it unchanged.
            string number = (string)doc["OADOC_NOInitResOID"];
            Assert.True(Guid.TryParse(number, out _));
            Assert.Equal("总公司", (string)doc["DraftDeptName"]);
            Assert.Equal("秘密", (string)doc["SecretLev"]);
            // GetDocInfo builds a number "ZR〔current year〕n号" with n a positive integer without a
            // leading zero. The regex checks only that shape.
            Assert.Matches("^ZR〔" + DateTime.Now.Year + "〕[1-9][0-9]*号$", (string)admin.Json(c + "GetDocInfo", "SendfileOid", id, "NOInit", NoScheme)["Message"]);
            // The edit sets DocNO by hand and PrintNum to 6, and both show later on the approval
            // sheet.
            Assert.Equal("编辑成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", id, "Title", title, "OADOC_NOInit_FK", NoScheme, "DraftDept", Root, "DocNO", "ZR〔2030〕1号", "PrintNum", "6")["Message"]);
            Assert.Equal(number, (string)admin.Json(c + "EntityJson", "KeyValue", id)["OADOC_NOInitResOID"]);

            // IsTempContent answers with a lower-case "code": "-2" before a body is saved and "1"
            // after.
            Assert.Equal("-2", (string)admin.Json(c + "IsTempContent", "SendfileOID", id)["code"]);
            var body = new byte[] { 80, 75, 3, 4, 9 };
            // SaveDoc takes the document id in the query and the body under EDITFILE, and answers
            // with the raw text "true".
            Assert.Equal("true", Upload(admin, c + "SaveDoc?SendfileOID=" + id, "EDITFILE", body).Content.ReadAsStringAsync().Result);
            Assert.Equal("1", (string)admin.Json(c + "IsTempContent", "SendfileOID", id)["code"]);
            // Both DownLoadContent and OpenContent return exactly the bytes saved.
            Assert.Equal(body, admin.Get(c + "DownLoadContent?SendfileOid=" + id).Content.ReadAsByteArrayAsync().Result);
            Assert.Equal(body, admin.Get(c + "OpenContent?SendfileOID=" + id).Content.ReadAsByteArrayAsync().Result);

            Start(admin, id, SendFile, title, "OA_SendFile_Proc1");
            // Seven steps in order: department, office, leader twice, then office three times.
            foreach (var u in new[] { "wfdept", "wfoffice", "wfleader", "wfleader", "wfoffice", "wfoffice", "wfoffice" }) Approve(u, id, SendFile, title);
            // The approval sheet names wfdept in AdministrationIssuea and wfoffice as the first
            // WillSign entry, and holds the opinions of Act4, Act5 and Act10.
            var sheet = admin.Json(c + "SetApprovalForm", "SendFileOid", id);
            Assert.Equal("wfdept", (string)sheet["AdministrationIssuea"]);
            Assert.Equal("wfoffice", (string)sheet["WillSign"][0]);
            Assert.Equal("同意OA_SendFile_Proc1_Act4", (string)sheet["LeaderIssue"]);
            Assert.Equal("同意OA_SendFile_Proc1_Act5", (string)sheet["ChairIssue"]);
            Assert.Equal("同意OA_SendFile_Proc1_Act10", (string)sheet["AdministrationIssue"]);
            // DocNum is the hand-set DocNO, DocYear is the two-digit current year, and PrintNum is
            // the edited 6.
            Assert.Equal("ZR〔2030〕1号", (string)sheet["DocNum"]);
            Assert.Equal(DateTime.Now.ToString("yy"), (string)sheet["DocYear"]);
            Assert.Equal("6", (string)sheet["PrintNum"]);
            Assert.True((bool)admin.Json(c + "EntityJson", "KeyValue", id)["IsFlowEnd"]);
            // The end-of-flow endpoint is called directly with the document id.
            Assert.Equal("成功了", (string)admin.Json(c + "SendFileWorkFlowEnd", "SendFileOid", id)["Message"]);
            Assert.Contains(title, admin.Post(c + "GetSendfilesForHome"));
            Assert.Single(Rows(As("wfleader"), c + "ListRelativeSelfJsonForGrid", "keywords", title));
            Assert.Empty(Rows(As("wfparty"), c + "ListRelativeSelfJsonForGrid", "keywords", title));
        }

        [Fact]
        public void DocumentReceivingUnitsAreKept()
        {
            var admin = Web.Admin();
            string name = "收文单位" + New(), c = "/OAModule/OARecUnit/";
            admin.Page(c + "Index");
            // Add, read, edit and delete of a receiving unit, each found by its unique name.
            Assert.Equal("新增成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "RecUnitName", name, "RecUnitAddr", "北京")["Message"]);
            string id = (string)Rows(admin, c + "ListJsonForGrid", "keywords", name).Single()["OARecUnitOID"];
            Assert.Equal("北京", (string)admin.Json(c + "EntityJson", "KeyValue", id)["RecUnitAddr"]);
            Assert.Equal("编辑成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", id, "RecUnitName", name, "RecUnitAddr", "上海")["Message"]);
            Assert.Equal("上海", (string)Rows(admin, c + "ListJsonForGrid", "keywords", name).Single()["RecUnitAddr"]);
            // IsFieldValueExist answers "1" while the name is stored and "0" after the delete.
            Assert.Equal("1", (string)admin.Json(c + "IsFieldValueExist", "fieldName", "RecUnitName", "recValue", name)["Code"]);
            Assert.Equal("删除成功。", (string)admin.Json(c + "Delete", "KeyValues", id)["Message"]);
            Assert.Equal("0", (string)admin.Json(c + "IsFieldValueExist", "fieldName", "RecUnitName", "recValue", name)["Code"]);
        }

        [Fact]
        public void DailyAffairsArePublishedToTheirExecutorAndCollectReplies()
        {
            var admin = Web.Admin();
            string title = "事务" + New(), c = "/OAModule/OA_DailyAffairs/", s = "/OAModule/OA_DailyAffairs_sub/";
            Pages(admin, "OA_DailyAffairs", "QueryList", "QueryListForAll", "QueryListForRelativeMe", "DetailInfo");
            // An executor value that is not a user id is refused.
            Assert.StartsWith("操作失败", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "Title", title, "ExcutePerIDs", "某人")["Message"]);
            // WfDept as executor. AffireType "2" and the executor come back as the label "信息报送"
            // and a user name.
            Assert.Equal("新增成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "Title", title, "Description", "请报送材料", "AffireType", "2", "ExcutePerIDs", WfDept)["Message"]);
            // This list is read without Rows, with empty AffireType and StartFlowFlag. The ForAll
            // list with "2" and "false" also finds the unstarted record.
            var row = admin.Json(c + "ListJsonForGrid", "keywords", title, "AffireType", "", "StartFlowFlag", "")["rows"].Single();
            string id = (string)row["OA_DailyAffairsOID"];
            Assert.Equal("信息报送", (string)row["AffireType"]);
            Assert.Equal("部门负责人甲", (string)row["ExcutePers"]);
            Assert.Single(admin.Json(c + "ListJsonForGridForAll", "keywords", title, "AffireType", "2", "StartFlowFlag", "false")["rows"]);
            var dept = As("wfdept");
            // The executor finds the affair among those relative to him, and wfleader does not.
            Assert.Single(dept.Json(c + "ListRelativeSelfJsonForGrid", "keywords", title)["rows"]);
            Assert.Empty(As("wfleader").Json(c + "ListRelativeSelfJsonForGrid", "keywords", title)["rows"]);
            Assert.Equal("信息报送", (string)dept.Json(c + "EntityJsonForCheck", "KeyValue", id)["AffireType"]);

            // The executor adds two replies. Each reply's OA_DailyAffairs_FKName is the parent
            // title, and deleting "补充" leaves "已报送".
            foreach (var reply in new[] { "已报送", "补充" })
                Assert.Equal("新增成功。", (string)dept.Json(s + "SubmitForm", "KeyValue", "", "Title", "回复", "Reply", reply, "OA_DailyAffairs_FK", id)["Message"]);
            var replies = dept.Json(s + "ListJsonForGrid", "keywords", "", "OA_DailyAffairs_FK", id)["rows"];
            Assert.Equal(2, replies.Count());
            Assert.All(replies, r => Assert.Equal(title, (string)r["OA_DailyAffairs_FKName"]));
            Assert.Equal("删除成功。", (string)dept.Json(s + "Delete", "KeyValues", (string)replies.First(r => (string)r["Reply"] == "补充")["OA_DailyAffairs_subOID"])["Message"]);
            Assert.Equal("已报送", (string)dept.Json(s + "ListJsonForGrid", "keywords", "", "OA_DailyAffairs_FK", id)["rows"].Single()["Reply"]);

            // The edit posts no ExcutePerIDs and is still accepted.
            Assert.Equal("编辑成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", id, "Title", title, "Description", "改期", "AffireType", "1")["Message"]);
            Assert.Equal("改期", (string)admin.Json(c + "EntityJson", "KeyValue", id)["Description"]);
            Assert.Equal("删除成功。", (string)admin.Json(c + "Delete", "KeyValues", id)["Message"]);
            Assert.Empty(admin.Json(c + "ListJsonForGrid", "keywords", title, "AffireType", "", "StartFlowFlag", "")["rows"]);
        }

        [Fact]
        public void SealUseIsRequestedAndApproved()
        {
            var admin = Web.Admin();
            string reason = "用印" + New(), c = "/OAModule/OA_Seal/";
            Pages(admin, "OA_Seal", "QueryList", "QueryListForAll", "QueryListForRelativeMe");
            // A request without SealOrgOID is refused.
            Assert.StartsWith("操作失败", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "SealUsage", "1", "SealApplyReason", reason)["Message"]);
            // Usages "1" and "2" come back as the labels "合同" and "证明". The "合同" record is kept
            // and the other deleted.
            foreach (var usage in new[] { "1", "2" })
                Assert.Equal("新增成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "SealUsage", usage, "SealApplyReason", reason, "SealOrgOID", Root)["Message"]);
            var rows = Rows(admin, c + "ListJsonForGrid", "keywords", reason, "StartFlowFlag", "", "UseOrg", Root, "SealUsage", "");
            Assert.Equal(2, rows.Count());
            string id = (string)rows.Single(r => (string)r["SealUsage"] == "合同")["OA_SealOID"];
            Assert.Equal("删除成功。", (string)admin.Json(c + "Delete", "KeyValues", (string)rows.Single(r => (string)r["SealUsage"] == "证明")["OA_SealOID"])["Message"]);
            // The edit changes the usage to "3" without posting SealOrgOID. The detail later shows
            // "公文" and still names the organisation.
            Assert.Equal("编辑成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", id, "SealUsage", "3", "SealApplyReason", reason)["Message"]);

            // The reason itself serves as the process title.
            Start(admin, id, Seal, reason, "OA_Seal_Wor1");
            // Two steps, department then office, end this flow.
            Assert.Equal("OA_Seal_Wor1_Act2", Approve("wfdept", id, Seal, reason));
            Assert.Equal("OA_Seal_Wor1_Act3", Approve("wfoffice", id, Seal, reason));
            var detail = admin.Json(c + "EntityJsonForDetail", "KeyValue", id);
            Assert.Equal("公文", (string)detail["SealUsage"]);
            Assert.Equal("总公司", (string)detail["SealOrgName"]);
            Assert.True((bool)detail["StartFlowFlag"]);
            Assert.True((bool)detail["IsFlowEnd"]);
            // The ForAll list filtered by started flow and usage "3" holds just this record.
            Assert.Single(Rows(admin, c + "ListJsonForGridForAll", "keywords", reason, "StartFlowFlag", "true", "UseOrg", "", "SealUsage", "3"));
            Assert.Single(Rows(As("wfoffice"), c + "ListRelativeSelfJsonForGrid", "keywords", reason));
            Assert.Empty(Rows(As("wfparty"), c + "ListRelativeSelfJsonForGrid", "keywords", reason));
            // The admin who started the flow also finds it among the records relative to him.
            Assert.Single(Rows(admin, c + "ListRelativeSelfJsonForGrid", "keywords", reason));
        }

        [Fact]
        public void OAApproversAreAssignedPerEntityType()
        {
            var admin = Web.Admin();
            string c = "/OAModule/OA_OrgUserMap/";
            admin.Page(c + "Index");
            // A random user id is refused.
            Assert.StartsWith("操作失败", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "TUser_FK", New(), "TOrganize_FK", Root, "TRole_FK", Dept, "TEntityType_FK", Seal)["Message"]);
            // Ids already matching the entity type name are collected first, so the new mapping is
            // found as the one id not in that list.
            var before = Rows(admin, c + "ListJsonForGrid", "keywords", "用印申请").Select(r => (string)r["OA_OrgUserMapOID"]).ToList();
            Assert.Equal("新增成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "TUser_FK", WfDept, "TOrganize_FK", Root, "TRole_FK", Dept, "TEntityType_FK", Seal)["Message"]);
            string id = Rows(admin, c + "ListJsonForGrid", "keywords", "用印申请").Select(r => (string)r["OA_OrgUserMapOID"]).Single(i => !before.Contains(i));
            var map = admin.Json(c + "EntityJson", "KeyValue", id);
            Assert.Equal("部门负责人甲", (string)map["UserName"]);
            Assert.Equal("部门负责人", (string)map["RoleName"]);
            Assert.Equal("用印申请", (string)map["EntityTypeName"]);
            // The edit moves the mapping to the Office role and the RecFile type, and the names
            // read back follow the change.
            Assert.Equal("编辑成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", id, "TUser_FK", WfDept, "TOrganize_FK", Root, "TRole_FK", Office, "TEntityType_FK", RecFile)["Message"]);
            Assert.Equal("收文", (string)admin.Json(c + "EntityJson", "KeyValue", id)["EntityTypeName"]);
            Assert.Equal("办公室", (string)admin.Json(c + "EntityJson", "KeyValue", id)["RoleName"]);
            Assert.Equal("删除成功。", (string)admin.Json(c + "Delete", "KeyValues", id)["Message"]);
        }

        [Fact]
        public void ASealRequestTheDepartmentRefusesEndsThere()
        {
            var admin = Web.Admin();
            string reason = "拒绝用印" + New(), c = "/OAModule/OA_Seal/";
            Assert.Equal("新增成功。", (string)admin.Json(c + "SubmitForm", "KeyValue", "", "SealUsage", "1", "SealApplyReason", reason, "SealOrgOID", Root)["Message"]);
            string id = (string)Rows(admin, c + "ListJsonForGrid", "keywords", reason, "StartFlowFlag", "", "UseOrg", "", "SealUsage", "1").Single()["OA_SealOID"];
            Start(admin, id, Seal, reason, "OA_Seal_Wor1");
            // wfdept refuses at Act2 with agree "0", and the flow ends there.
            Assert.Equal("OA_Seal_Wor1_Act2", Approve("wfdept", id, Seal, reason, "0"));
            Assert.True((bool)admin.Json(c + "EntityJsonForDetail", "KeyValue", id)["IsFlowEnd"]);
            // The office user's raw work list does not contain the reason, so no further step was
            // created.
            Assert.DoesNotContain(reason, As("wfoffice").Post("/SysModule/WorkFlow/GetWorkItemListJsonData"));
        }
    }
}
