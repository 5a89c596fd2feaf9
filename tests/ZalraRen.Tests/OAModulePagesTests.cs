/*
 * Drives the OAModule pages over HTTP as signed-in test users: each test creates a record through
 * its form endpoints, then checks list, detail and print endpoints against what was sent. Workflow
 * tests start a process with Start and move it along with Approve. Both of these rely on Url,
 * which finds the caller's pending work item by a title prefix, and on Q, which reads values from
 * the URL that item opens. The record's title therefore has to be unique among the user's work
 * items, so titles are built from the record id or a fresh GUID. Rows adds paging to any list
 * request and asks for page 1 with 500 rows.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>OAModule jobs done from their pages' links and buttons.</summary>
    public class OAModulePagesTests
    {
        /// <summary>
        /// Fixed ids passed as references to an organization, a role, linked applications and a
        /// numbering scheme; the tests never create these records, so they are expected to exist
        /// already on the server under test.
        /// </summary>
        const string Root = "00000000-0000-0000-0000-000000000001", Office = "05000000-0000-0000-0000-000000000104", AssetApply = "06000000-0000-0000-0000-000000000201",
            TripApply = "20000000-0000-0000-0000-000000000201", NoScheme = "04000000-0000-0000-0000-000000000031";
        /// <summary>
        /// Entity type ids, one per record kind, sent as EntityTypeId to StartProcess and
        /// SaveOpinion; using the wrong one for a record would start or annotate the process under
        /// another kind.
        /// </summary>
        const string Leave = "72e7cc10-faa1-4bdd-acfe-0b2256e0d694", Bill = "72638810-ca31-47b5-b8c0-b195800d02d9", SendFile = "afefe460-d1d7-47b0-bb32-d28edaff881b";
        const string O = "/OAModule/", B = "/OAModule/OA_BillSheet/";

        /// <summary>
        /// Every test user shares the password "admin"; the assert stops the test at once when
        /// sign-in fails, so later calls never run on a session that is not signed in.
        /// </summary>
        static Web As(string user)
        {
            var w = new Web();
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", user, "PassWord", "admin")["Success"]);
            return w;
        }

        static string New() { return Guid.NewGuid().ToString(); }

        /// <summary>
        /// Single throws when no work item, or more than one, has a theObject that starts with
        /// title, which is why callers put the record id into the title. The matching item's id is
        /// then exchanged for the app URL that the workflow would open for it.
        /// </summary>
        static string Url(Web w, string title)
        {
            string item = (string)((JArray)w.Json("/SysModule/WorkFlow/GetWorkItemListJsonData")).Single(i => ((string)i["theObject"]).StartsWith(title))["workItemId"];
            return (string)w.Json("/SysModule/WorkFlow/getWorkItemAppUrl", "workitemid", item)["appUrl"];
        }

        /// <summary>
        /// Splits on the first '?' and then on '&amp;', and returns the raw text after "name=" of
        /// the first matching parameter. For example, for "/x?workItemId=7&amp;procInstId=9",
        /// Q(url, "procInstId") gives "9". Values are not URL-decoded, a URL without '?' throws
        /// IndexOutOfRangeException, and a missing name makes First throw.
        /// </summary>
        static string Q(string url, string name)
        {
            return url.Split('?')[1].Split('&').First(p => p.StartsWith(name + "=")).Substring(name.Length + 1);
        }

        /// <summary>
        /// Starts the process for the office role and then submits admin's own first work item.
        /// This leaves the record waiting at the next step, ready for Approve.
        /// </summary>
        static void Start(Web admin, string id, string type, string title, string code)
        {
            Assert.Equal("流程已成功启动", (string)admin.Json("/SysModule/WorkFlow/StartProcess", "entityid", id, "EntityTypeId", type, "Role", Office,
                "EntityTitle", title, "ProcessDefCode", code, "ProcessDefName", "")["Message"]);
            // The work item id has to be read from admin's new item, so Url must run after
            // StartProcess has succeeded.
            Assert.Equal("1", (string)admin.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", Q(Url(admin, title), "workItemId"))["Code"]);
        }

        /// <summary>The user agrees on his item of the record and submits it.</summary>
        static void Approve(string user, string id, string type, string title)
        {
            var w = As(user);
            // All three ids come from the URL of the user's current item for this title, so each
            // call acts on whichever step is pending for that user right now.
            string url = Url(w, title), item = Q(url, "workItemId"), proc = Q(url, "procInstId"), act = Q(url, "actDefId");
            // The opinion text is the agree word followed by the activity definition id, so print
            // fields later show which step wrote which opinion, for example
            // "同意LeaveApply_Wor1_Act2".
            w.Json("/SysModule/TEntityWorkItemOpinion/SaveOpinion", "entityId", id, "entityTypeId", type, "IsAgree", "1", "Opinion", "同意" + act,
                "NeedSign", "0", "workitemid", item, "proceIntId", proc, "ActDefId", act);
            w.Json("/SysModule/WorkFlow/SaveIdea", "procInstId", proc, "IdeaCode", "1");
            Assert.Equal("1", (string)w.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", item)["Code"]);
        }

        /// <summary>
        /// The paging pairs are appended after the caller's pairs. The method returns whichever
        /// casing of the rows key the endpoint uses, or null when neither key is present.
        /// </summary>
        static JToken Rows(Web w, string path, params string[] form)
        {
            var r = w.Json(path, form.Concat(new[] { "page", "1", "rows", "500" }).ToArray());
            return r["rows"] ?? r["Rows"];
        }

        [Fact]
        public void ASickLeaveIsSavedWithItsNoteAndItsPrintShowsEachStepsOpinion()
        {
            var admin = Web.Admin();
            // EntityJson with an empty key hands out a fresh LeaveApplyOID. Building the title
            // from it keeps Url's prefix match unique.
            string id = (string)admin.Json(O + "LeaveApply/EntityJson", "KeyValue", "")["LeaveApplyOID"], title = "病假" + id;
            Assert.Contains("TAppendixFile/UploadFile?Entity=", admin.Page(O + "LeaveApply/Form?newKey=LeaveApplyOID"));
            var leave = new[] { "KeyValue", id, "ApplyOrgID", Root, "PersonType", "1", "LeaveType", "3", "PlanStartDate", "2030-06-03", "PlanFinishDate", "2030-06-04", "ApplyReason", title };
            // The first submit must be refused while no note is attached; this checks that the
            // attachment rule runs before any upload.
            Assert.Equal("病假必须上传病假条附件", (string)admin.Json(O + "LeaveApply/SubmitForm", leave)["Message"]);
            // The multipart upload reuses the admin cookie container, so the file is stored in the
            // signed-in session against the leave id sent as Entity.
            var note = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 1, 2 }), "Filedata", "note.jpg" }, { new StringContent(id), "Entity" }, { new StringContent(Guid.Empty.ToString()), "EntityType" } };
            Assert.Equal("上传成功", new HttpClient(new HttpClientHandler { CookieContainer = admin.Cookies }) { BaseAddress = new Uri(Web.BaseUrl) }.PostAsync("/SysModule/TAppendixFile/FileUpload", note).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("编辑成功。", (string)admin.Json(O + "LeaveApply/SubmitForm", leave)["Message"]);
            // The finish date moves from 2030-06-04 to 2030-06-05, and the print check further
            // down expects the later date.
            Assert.Equal("保存计划请假结束时间成功", (string)admin.Json(O + "LeaveApply/SavePlanLeaveFinishDate", "KeyValue", id, "PlanFinishDate", "2030-06-05")["Message"]);
            Start(admin, id, Leave, title, "LeaveApply_Wor1");
            // Order matters: each user must have a pending item when Approve runs. wfoffice
            // approves twice, taking two steps in a row.
            foreach (var u in new[] { "wfdept", "admin", "wfoffice", "wfoffice" }) Approve(u, id, Leave, title);
            Assert.Contains("\"打印\": \"Form\"", admin.Page(O + "LeaveApply/QueryListForRelativeMe"));
            Assert.Contains("EntityJsonForPrint", admin.Page(O + "LeaveApply/Form?KeyValue=" + id));
            var print = admin.Json(O + "LeaveApply/EntityJsonForPrint", "KeyValue", id);
            Assert.Equal("2030-06-05", (string)print["PlanFinishDate"]);
            // Opinions of activities Act2 and Act10 must land in these two print fields.
            Assert.Equal("同意LeaveApply_Wor1_Act2", (string)print["Person11Acolsultstatus"]);
            Assert.Equal("同意LeaveApply_Wor1_Act10", (string)print["Person11Bcarryoutresult"]);
        }

        [Fact]
        public void ATripBillGoesUnderTheTripProcessToTripCheckWhereItsAgreedAmountsPerLineAreChanged()
        {
            var admin = Web.Admin();
            // EntityJsonForTrip returns both the bill id and the id of its trip sheet, and both
            // are saved together.
            var e = admin.Json(B + "EntityJsonForTrip", "KeyValue", "");
            string id = (string)e["OA_BillSheetOID"], sheet = (string)e["OATripSheetOID"], title = "差旅报销" + id;
            Assert.Equal("保存成功", (string)admin.Json(B + "SubmitFormForBusiTrip", "OA_BillSheetOID", id, "OATripSheetOID", sheet, "BusiTripApplyOID", TripApply,
                "DeptID", Root, "BillSheetTitle", title, "BillReason1", "上海差旅")["Message"]);
            // The trip process must be offered for the bill entity type under this name and code
            // before it is started.
            Assert.Contains(admin.Json("/SysModule/WorkFlow/ProcessList", "entityTypeId", Bill), p => (string)p["ProcessDefName"] == "报销审批(差旅)" && (string)p["ProcessDefCode"] == "OA_AssetBillSheet_Wor5");
            Start(admin, id, Bill, title, "OA_AssetBillSheet_Wor5");
            foreach (var u in new[] { "wfdept", "wfoffice", "wfleader", "wfleader" }) Approve(u, id, Bill, title);
            var office = As("wfoffice");
            // After the four approvals, wfoffice's next item must open TripCheck with
            // billSheetType=1.
            string check = Url(office, title);
            Assert.StartsWith(B + "TripCheck?billSheetType=1&", check);
            Assert.Contains("TripCheckModify?billSheetType=1&KeyValue=" + id, office.Page(check));
            // The agreed amounts per line, 260 + 40, are sent together with their total of 300;
            // the print check reads back 260 for the first line.
            Assert.Equal("保存成功", (string)office.Json(B + "UpdateBTripillSheet", "BillSheetOID", id, "AgreeAmount1", "260", "AgreeAmount2", "40", "TolAgreeAmount", "300")["Message"]);
            // Three more approvals finish the process after the check step.
            foreach (var u in new[] { "wfoffice", "wfdept", "wfoffice" }) Approve(u, id, Bill, title);
            Assert.Contains("TripDetail?billSheetType=1&KeyValue={}", admin.Page(B + "TripList"));
            Assert.Single(Rows(admin, B + "ListJsonForQueryByBillType", "keywords", title, "BillType", "1", "BillSubType", ""));
            var print = admin.Json(B + "EntityJsonForPrint", "KeyValue", id, "billSheetType", "1", "BillSheetSbuType", "");
            Assert.Equal(260m, (decimal)print["AgreeAmount1"]);
            Assert.Equal("wfdept", (string)print["strZhengwu"]);
        }

        [Fact]
        public void AssetReceptionAndOtherBillsEachListOnlyTheirKindAndOpenTheirDetailAfterSending()
        {
            var admin = Web.Admin();
            // One shared mark tags the three new bills, so each kind's list can be filtered down
            // to the bill this test made.
            string mark = New();
            admin.Json(B + "SubmitFormForAssetApply", "KeyValue", "", "BillSheetTitle", "资产" + mark, "AssetApplyOID", AssetApply, "DeptID", Root, "NeedAmount1", "900");
            admin.Json(B + "SubmitFormForOfficialReceptions", "KeyValue", "", "BillSheetTitle", "接待" + mark, "ReceptionOID", New(), "DeptID", Root, "NeedAmount1", "400");
            // The normal bill has no title here and carries the mark in backup1 instead.
            admin.Json(B + "SubmitFormForNormalBill", "KeyValue", "", "DeptID", Root, "backup1", mark, "BillSubType", "2", "NeedAmount1", "300");
            // Each row holds BillType, BillSubType, process code and the page name prefix, for
            // example { "3", "4", ..., "Reception" }.
            var kinds = new[] { new[] { "2", "", "OA_AssetBillSheet_Wor1", "Asset" }, new[] { "3", "4", "OA_AssetBillSheet_Wor4", "Reception" }, new[] { "3", "2", "OA_AssetBillSheet_Wor3", "Normal" } };
            foreach (var k in kinds)
            {
                // Single fails unless exactly one tagged bill shows up in this kind's own list.
                var mine = Rows(admin, B + "ListSelfJsonForGridByBillType", "keywords", "", "BillType", k[0], "BillSubType", k[1]).Where(r => ((string)r["BillSheetTitle"]).Contains(mark) || (string)r["backup1"] == mark);
                string id = (string)mine.Single()["OA_BillSheetOID"], title = "报销" + id;
                Start(admin, id, Bill, title, k[2]);
                Assert.Contains(k[3] + "Detail?billSheetType=" + k[0], admin.Page(B + k[3] + "List"));
                Assert.Single(Rows(admin, B + "ListJsonForQueryByBillType", "keywords", "", "BillType", k[0], "BillSubType", k[1]), r => (string)r["OA_BillSheetOID"] == id);
                Assert.Equal(id, (string)admin.Json(B + "EntityJsonForPrint", "KeyValue", id, "billSheetType", k[0], "BillSheetSbuType", k[1])["OA_BillSheetOID"]);
            }
            // The normal-bill query (type 3, subtype 2) must not return reception bills of subtype
            // 4.
            Assert.DoesNotContain(Rows(admin, B + "ListJsonForQueryByBillType", "keywords", "", "BillType", "3", "BillSubType", "2"), r => (string)r["billsubtype"] == "4");
        }

        [Fact]
        public void AnAcceptanceOfTwoPurchaseLinesIsSavedWithThem()
        {
            var admin = Web.Admin();
            string good = "扫描仪" + New();
            Assert.Contains("ListSelectedAssetDetails", admin.Page(O + "OA_AssetCheck/Form"));
            // Two purchase lines with quantities 2 and 3 are created under the same asset
            // application.
            foreach (var n in new[] { "2", "3" })
                admin.Json(O + "OA_AssetApplyDetail/SubmitForm", "KeyValue", "", "GoodName", good, "GoodNum", n, "OA_AssetApply_FK", AssetApply);
            // The ids are sorted so the comparison at the end ignores the order the server keeps.
            var ids = Rows(admin, O + "OA_AssetApplyDetail/ListJsonForGrid", "keywords", good).Select(r => (string)r["OA_AssetApplyDetailOID"]).OrderBy(x => x).ToArray();
            Assert.Equal("新增成功。", (string)admin.Json(O + "OA_AssetCheck/SubmitForm", "KeyValue", "", "CheckTheme", good, "CheckOrg_FK", Root, "AssetType", "1",
                "SinglePrice", "700", "Quantity", "5", "AssetApplyDetails", string.Join(",", ids))["Message"]);
            string id = (string)Rows(admin, O + "OA_AssetCheck/ListSelfJsonForGrid", "keywords", good).Single()["OA_AssetCheckOID"];
            // The map returns the linked detail keys as one comma-separated string, which is split
            // and sorted to match ids.
            var keys = (string)admin.Json(O + "OA_AssetAppChkMap/GetDetailsOIDbyApplyCheckOid", "KeyValue", id)["OA_AssetApplyDetailKeys"];
            Assert.Equal(ids, keys.Split(',').OrderBy(x => x).ToArray());
        }

        [Fact]
        public void DailyAffairAndSealRequestDetailsOpenFromTheirRows()
        {
            var admin = Web.Admin();
            // The two list pages map their detail action to different views, DetailInfo and Form.
            Assert.Contains("\"详情\": \"DetailInfo\"", admin.Page(O + "OA_DailyAffairs/QueryList"));
            Assert.Contains("\"详情\": \"Form\"", admin.Page(O + "OA_Seal/QueryList"));
            Assert.Contains("EntityJsonForDetail", admin.Page(O + "OA_Seal/Form?KeyValue=" + New()));
        }

        [Fact]
        public void AnOutgoingDocumentsApprovalFormAndDetailOpenFromItsRowAndItsBodyIsFilledFromItsTemplate()
        {
            var admin = Web.Admin();
            string title = "发文" + New(), c = O + "OADOC_SendFile/";
            // DocNO is left empty, so the new document is found again by its unique title.
            admin.Json(c + "SubmitForm", "KeyValue", "", "Title", title, "OADOC_NOInit_FK", NoScheme, "DraftDept", Root, "DocNO", "");
            string id = (string)Rows(admin, c + "GetMySendFilesJsonForGrid", "keywords", title).Single()["OADOC_SendFileOID"];
            Assert.Contains("\"呈批单\": \"ApprovalForm?SendFileOid={}\", \"正文与文号\": \"DocDetail?SendfileOID={}\"", admin.Page(c + "MySendFiles"));
            Assert.Contains("GetAutoFillTemp", admin.Page(c + "DocDetail?SendfileOID=" + id));
            // The template fill must put the document's title into WZ.
            Assert.Equal(title, (string)admin.Json(c + "GetAutoFillTemp", "SendfileOid", id)["WZ"]);
            Start(admin, id, SendFile, title, "OA_SendFile_Proc1");
            // After the process starts, the document's entity id must still be returned for its
            // id.
            Assert.Equal(id, (string)admin.Json(c + "GetEntityIdAndType", "SendfileOid", id)["Entity"]);
        }
    }
}
