/*
 * Runs end-to-end checks of the OA leave, loan, travel, bill, reception and asset screens through
 * the Web client. Records are created through each controller's SubmitForm and read back from
 * grids by a unique keyword. Start launches a record's process as admin and submits the first work
 * item. Approve then finds the signed-in user's pending item by the record's title, stores an
 * agreeing opinion, submits it and returns the activity it completed, so each test can assert the
 * route step by step. When the flow ends, print and "relative to me" views confirm which opinions,
 * user names and amounts were kept.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    public class OAModuleApplyBillAssetTests
    {
        /// <summary>
        /// Fixed ids of seeded records. Root is posted as a department or organisation, Office as
        /// the Role of every started process, and AssetApply and TripApply as the parent keys of
        /// detail lines and trip persons.
        /// </summary>
        const string Root = "00000000-0000-0000-0000-000000000001", Office = "05000000-0000-0000-0000-000000000104", AssetApply = "06000000-0000-0000-0000-000000000201",
            TripApply = "20000000-0000-0000-0000-000000000201";
        /// <summary>
        /// Entity type ids, passed as EntityTypeId to StartProcess and as entityTypeId to
        /// SaveOpinion; each is used with one process definition code below.
        /// </summary>
        const string Leave = "72e7cc10-faa1-4bdd-acfe-0b2256e0d694", Loan = "d41d404c-7003-4d01-bef2-8cc8d1891c76", Bill = "72638810-ca31-47b5-b8c0-b195800d02d9",
            Reception = "331556c4-c79f-4d5e-9541-916fe8c795ae", Check = "f7f17231-9a18-4c40-8d83-1084158208f0";

        /// <summary>
        /// Signs in as the named test user with the common test password and returns that session.
        /// The assertion stops the test at the sign-in itself, so a refused login does not surface
        /// later as an empty work list.
        /// </summary>
        static Web As(string user)
        {
            var w = new Web();
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", user, "PassWord", "admin")["Success"]);
            return w;
        }

        /// <summary>
        /// Fresh suffix for titles and keywords, so grid searches and work-list lookups match only
        /// rows made by this run.
        /// </summary>
        static string New() { return Guid.NewGuid().ToString(); }

        /// <summary>
        /// Returns the one work item of this session whose theObject starts with the title. Single
        /// throws when there is no match or more than one, so a user with no pending step for the
        /// record fails here.
        /// </summary>
        static JToken Item(Web w, string title)
        {
            return ((JArray)w.Json("/SysModule/WorkFlow/GetWorkItemListJsonData")).Single(i => ((string)i["theObject"]).StartsWith(title));
        }

        /// <summary>
        /// Reads one query parameter from the item's app URL. For
        /// "…?procInstId=9&amp;actDefId=X_Act2" and name "actDefId", Split('?')[1] gives
        /// "procInstId=9&amp;actDefId=X_Act2", the piece starting "actDefId=" is picked, and
        /// Substring(9) returns "X_Act2". A URL with no '?' or without the parameter throws instead
        /// of returning empty.
        /// </summary>
        static string Param(Web w, string item, string name)
        {
            var url = (string)w.Json("/SysModule/WorkFlow/getWorkItemAppUrl", "workitemid", item)["appUrl"];
            return url.Split('?')[1].Split('&').First(p => p.StartsWith(name + "=")).Substring(name.Length + 1);
        }

        /// <summary>Starts the process of a record as admin and submits its first item; the process id.</summary>
        static string Start(Web admin, string id, string type, string title, string code)
        {
            // The process is started under the Office role with only its definition code.
            // EntityTitle is the text Item later matches against theObject.
            Assert.Equal("流程已成功启动", (string)admin.Json("/SysModule/WorkFlow/StartProcess", "entityid", id, "EntityTypeId", type, "Role", Office,
                "EntityTitle", title, "ProcessDefCode", code, "ProcessDefName", "")["Message"]);
            // Submitting the admin's first item moves the record on, so the next user's Approve
            // can find a pending item. The procInstId is read from that same item's URL.
            string item = (string)Item(admin, title)["workItemId"];
            Assert.Equal("1", (string)admin.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", item)["Code"]);
            return Param(admin, item, "procInstId");
        }

        /// <summary>The user agrees on his item of the record with an opinion and submits it; the activity.</summary>
        static string Approve(Web w, string id, string type, string title)
        {
            // The process instance and activity come from this user's own item URL, so the opinion
            // is tied to the step the user actually holds.
            string item = (string)Item(w, title)["workItemId"], proc = Param(w, item, "procInstId"), act = Param(w, item, "actDefId");
            // The opinion text is "同意" plus the activity, for example "同意LeaveApply_Wor1_Act2".
            // Print views assert these exact strings to show which step's opinion landed in which
            // field. The results of SaveOpinion and SaveIdea are not checked; only the submit
            // below is.
            w.Json("/SysModule/TEntityWorkItemOpinion/SaveOpinion", "entityId", id, "entityTypeId", type, "IsAgree", "1", "Opinion", "同意" + act,
                "NeedSign", "0", "workitemid", item, "proceIntId", proc, "ActDefId", act);
            w.Json("/SysModule/WorkFlow/SaveIdea", "procInstId", proc, "IdeaCode", "1");
            // Code "1" is the success check. The returned activity is the step just completed, not
            // the next one.
            Assert.Equal("1", (string)w.Json("/SysModule/WorkFlow/SubmitWorkItem", "workItemId", item)["Code"]);
            return act;
        }

        /// <summary>What the shared form posts for a new record of the controller: the fields of its EntityJson with an empty key, the typed
        /// values over them, and as KeyValue the new id field the page names (newKey), or an empty key.</summary>
        static string[] NewForm(Web w, string controller, string newKey, params string[] typed)
        {
            // Loads the entity the new-record form starts from (an empty KeyValue) and turns every
            // property into a form field, with nulls becoming "".
            var e = (JObject)w.Json("/OAModule/" + controller + "/EntityJson", "KeyValue", "");
            var d = e.Properties().ToDictionary(p => p.Name, p => (string)p.Value ?? "");
            // Typed values are name/value pairs that override the loaded fields. With an odd
            // count, the last name is dropped because the loop needs i + 1 inside the array.
            for (int i = 0; i + 1 < typed.Length; i += 2) d[typed[i]] = typed[i + 1];
            // When newKey is given, KeyValue takes the id the empty entity already carries in that
            // property. With null, KeyValue stays "", as the travel sheet form posts it.
            d["KeyValue"] = newKey == null ? "" : (string)e[newKey];
            // Flattens back to alternating name and value strings, the argument shape every
            // Web.Json call here uses.
            return d.SelectMany(p => new[] { p.Key, p.Value }).ToArray();
        }

        [Fact]
        public void ANewLoanIsSavedUnderTheIdItsEmptyFormGives()
        {
            var admin = Web.Admin();
            string title = "新借款" + New();
            // Builds the borrow form with the id that EntityJson pre-issued in OABorrowMoneyOID.
            var form = NewForm(admin, "OABorrowMoney", "OABorrowMoneyOID", "BorrowTitle", title, "BorrowMoney", "800", "DeptID", Root);
            Assert.Equal("录入成功。", (string)admin.Json("/OAModule/OABorrowMoney/SubmitForm", form)["Message"]);
            var row = admin.Json("/OAModule/OABorrowMoney/ListSelfJsonForGrid", "keywords", title, "page", "1", "rows", "10")["rows"].Single();
            // The value after "KeyValue" in the posted pairs equals the saved row's
            // OABorrowMoneyOID, so the record keeps the pre-issued id instead of getting a new
            // one.
            Assert.Equal(form[Array.IndexOf(form, "KeyValue") + 1], (string)row["OABorrowMoneyOID"]);
        }

        [Fact]
        public void ANewTravelSheetIsSavedUnderAnEmptyKeyFromItsEmptyForm()
        {
            var admin = Web.Admin();
            string dept = "新差旅" + New();
            // Posts an empty KeyValue. The controller answers with the add message rather than the
            // edit message used when a key is posted.
            Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OATripSheet/SubmitForm", NewForm(admin, "OATripSheet", null, "DeptName", dept, "DeptID", Root))["Message"]);
            // One row matching the unique DeptName shows that the sheet was stored exactly once.
            Assert.Single(admin.Json("/OAModule/OATripSheet/ListJsonForGrid", "keywords", dept, "page", "1", "rows", "10")["rows"]);
        }

        /// <summary>
        /// Requests each listed page of the controller. The page contents are not checked.
        /// </summary>
        static void Pages(Web w, string controller, params string[] actions)
        {
            foreach (var a in actions) w.Page("/OAModule/" + controller + "/" + a);
        }

        [Fact]
        public void LeaveIsAppliedApprovedReportedBackAndPrintedWithTheOpinions()
        {
            var admin = Web.Admin();
            // id is the record that runs through the flow, and other is used for the validation,
            // mobile edit and delete checks. Both share reason, so one keyword search finds both.
            string id = New(), reason = "事假" + id, other = New();
            Pages(admin, "LeaveApply", "LeavePage", "QueryList", "QueryListForAll", "QueryListForRelativeMe", "ReportBack");
            // LeaveType "3" without an uploaded attachment is refused with the message asking for
            // a sick-note attachment.
            Assert.Equal("病假必须上传病假条附件", (string)admin.Json("/OAModule/LeaveApply/SubmitForm", "KeyValue", other, "ApplyOrgID", Root, "LeaveType", "3")["Message"]);
            // Both records are created by posting a new Guid as KeyValue, and the controller
            // answers with its edit message.
            foreach (var k in new[] { id, other })
                Assert.Equal("编辑成功。", (string)admin.Json("/OAModule/LeaveApply/SubmitForm", "KeyValue", k, "ApplyOrgID", Root, "PersonType", "1", "LeaveType", "1",
                    "PlanStartDate", "2030-03-04", "PlanFinishDate", "2030-03-05", "ApplyReason", reason)["Message"]);
            // The mobile endpoint accepts other without dates and with LeaveType "2".
            Assert.Equal("编辑成功。", (string)admin.Json("/OAModule/LeaveApply/SubmitFormForMobile", "KeyValue", other, "ApplyOrgID", Root, "PersonType", "1", "LeaveType", "2",
                "ApplyReason", reason)["Message"]);
            // Two rows under the shared reason prove that both ids were stored.
            Assert.Equal(2, admin.Json("/OAModule/LeaveApply/ListSelfJsonForGrid", "keywords", reason, "page", "1", "rows", "10")["rows"].Count());
            Assert.Equal("删除成功。", (string)admin.Json("/OAModule/LeaveApply/Delete", "KeyValues", other)["Message"]);

            // The process is started before the form is saved again, and the same edit message
            // shows that the form still accepts changes while the flow runs.
            string title = "请假" + id, proc = Start(admin, id, Leave, title, "LeaveApply_Wor1");
            Assert.Equal("编辑成功。", (string)admin.Json("/OAModule/LeaveApply/SubmitForm", "KeyValue", id, "ApplyOrgID", Root, "PersonType", "1", "LeaveType", "1",
                "PlanStartDate", "2030-03-04", "PlanFinishDate", "2030-03-05", "ApplyReason", reason)["Message"]);
            // From 2030-03-04 to 2030-03-05 the calculator gives 2 days, both ends counted. The
            // same 2 is saved as RealDaytime and read back as LeaveDaytime on the print.
            Assert.Equal(2, (int)admin.Json("/SysModule/WorkFlow/CalcuLeaveDaytime", "procInstId", proc, "entityId", id)["days"]);
            Assert.Equal("success", (string)admin.Json("/OAModule/LeaveApply/SaveLeaveDaytime", "KeyValue", id, "RealDaytime", "2")["Message"]);
            var dept = As("wfdept");
            // Route of this two-day leave: wfdept completes Act2, admin Act6, and wfoffice Act7
            // and Act10. SaveRealLeaveFinishDate is called between Act2 and Act6.
            Assert.Equal("LeaveApply_Wor1_Act2", Approve(dept, id, Leave, title));
            Assert.Equal("保存实际请假结束时间成功", (string)admin.Json("/OAModule/LeaveApply/SaveRealLeaveFinishDate", "KeyValue", id)["Message"]);
            Assert.Equal("LeaveApply_Wor1_Act6", Approve(admin, id, Leave, title));
            var office = As("wfoffice");
            Assert.Equal("LeaveApply_Wor1_Act7", Approve(office, id, Leave, title));
            Assert.Equal("LeaveApply_Wor1_Act10", Approve(office, id, Leave, title));
            var print = admin.Json("/OAModule/LeaveApply/EntityJsonForPrint", "KeyValue", id);
            // Print fields carry the opinion texts built by Approve and the user who gave them.
            // OfficeOpinion is empty on this route.
            Assert.Equal("同意LeaveApply_Wor1_Act2", (string)print["Person11Acolsultstatus"]);
            Assert.Equal("wfdept", (string)print["Person11Acolsultpersonname"]);
            Assert.Equal("同意LeaveApply_Wor1_Act10", (string)print["Person11Bcarryoutresult"]);
            Assert.Equal("", (string)print["OfficeOpinion"]);
            Assert.True((bool)print["IsFlowEnd"]);
            Assert.Equal(2, (int)print["LeaveDaytime"]);
            // wfdept, who held a step, finds the record among those relative to him; wfleader, who
            // held none, finds nothing.
            Assert.Single(dept.Json("/OAModule/LeaveApply/ListRelativeSelfJsonForGrid", "keywords", reason, "page", "1", "rows", "10")["rows"]);
            Assert.Empty(As("wfleader").Json("/OAModule/LeaveApply/ListRelativeSelfJsonForGrid", "keywords", reason, "page", "1", "rows", "10")["rows"]);
            // With StartFlowFlag "true" and the type filters, the ForAll list shows LeaveType as
            // the label "事假" rather than the posted "1". Rows 500 leaves room for other records,
            // and the row is picked out by id.
            Assert.Equal("事假", (string)admin.Json("/OAModule/LeaveApply/ListJsonForGridForAll", "keywords", "", "StartFlowFlag", "true", "leaveType", "1", "personType", "1",
                "page", "1", "rows", "500")["rows"].Single(r => (string)r["LeaveApplyOID"] == id)["LeaveType"]);
        }

        [Fact]
        public void ALoanIsApprovedWithTheAgreedAmount()
        {
            var admin = Web.Admin();
            string id = New(), title = "借款" + id;
            Pages(admin, "OABorrowMoney", "LoanPage", "ApplyLoan", "MyApplyLoan", "AllApplyLoan");
            // An empty DeptID is refused. Only the failure prefix of the message is checked.
            Assert.StartsWith("操作失败", (string)admin.Json("/OAModule/OABorrowMoney/SubmitForm", "KeyValue", New(), "BorrowTitle", title, "DeptID", "")["Message"]);
            Assert.Equal("录入成功。", (string)admin.Json("/OAModule/OABorrowMoney/SubmitForm", "KeyValue", id, "BorrowTitle", title, "Borrower", "张三", "BorrowMoney", "1200", "PayType", "1", "BorrowType", "1",
                "DeptID", Root, "ContractAmount", "0", "RepaymentBalance", "0", "detOids", "")["Message"]);
            // The MyApplyLoan list filtered by PayType "1" finds the new record.
            Assert.Single(admin.Json("/OAModule/OABorrowMoney/GetMyApplyLoanJsonForGrid", "keywords", title, "PayType", "1", "page", "1", "rows", "10")["rows"]);
            Start(admin, id, Loan, title, "OA_ApplyLoan_Wor1");
            var dept = As("wfdept");
            var office = As("wfoffice");
            var leader = As("wfleader");
            // wfdept completes OA_ApplyLoan_Wor1_Act3, and the office user then holds the next
            // step.
            Assert.Equal("OA_ApplyLoan_Wor1_Act3", Approve(dept, id, Loan, title));
            // While holding that step, the office user lowers BorrowMoney from 1200 to 1100 and
            // sets SureMoney to 1000.5. Both endpoints answer with the raw text "true" through
            // Post.
            Assert.Equal("true", office.Post("/OAModule/OABorrowMoney/SaveBorrowAmount", "KeyValue", id, "BorrowMoney", "1100"));
            Assert.Equal("true", office.Post("/OAModule/OABorrowMoney/SaveAgreeAmount", "KeyValue", id, "SureMoney", "1000.5"));
            // The remaining five steps in order are office, leader twice, then office twice.
            // Item's Single fails if any of these users has no pending item at that point.
            foreach (var w in new[] { office, leader, leader, office, office }) Approve(w, id, Loan, title);
            var print = admin.Json("/OAModule/OABorrowMoney/EntityJsonForPrint", "KeyValue", id);
            // The print keeps the agreed 1000.5 and the edited 1100, not the 1200 first entered.
            Assert.Equal(1000.5, (double)print["SureMoney"]);
            Assert.Equal(1100, (double)print["BorrowMoney"]);
            Assert.Equal("wfdept", (string)print["SignatureOpinionC1"]);
            Assert.Equal("wfoffice", (string)print["SignatureOpinionX2"]);
            Assert.True((bool)print["IsFlowEnd"]);
            Assert.Single(leader.Json("/OAModule/OABorrowMoney/ListRelativeSelfJsonForGrid", "keywords", title, "page", "1", "rows", "10")["rows"]);
            // The end-of-flow endpoint is called directly with the loan id, and its success
            // message is checked.
            Assert.Equal("成功了", (string)admin.Json("/OAModule/OABorrowMoney/ApplyLoanWorkFlowEnd", "BorrowMoneyOid", id)["Message"]);
        }

        static string AppUrl(Web w, string title)
        {
            // Returns the whole app URL of this session's item for the title, so the test can load
            // the page that step opens.
            return (string)w.Json("/SysModule/WorkFlow/getWorkItemAppUrl", "workitemid", (string)Item(w, title)["workItemId"])["appUrl"];
        }

        [Fact]
        public void AFiveDayLeaveCountsItsDaysOnItsFormAndGoesToTheOfficeAndTheLeader()
        {
            var admin = Web.Admin();
            string id = New(), title = "请假" + id;
            // The result is not checked. 2030-04-01 to 2030-04-05 are the dates the day count
            // below uses.
            admin.Json("/OAModule/LeaveApply/SubmitForm", "KeyValue", id, "ApplyOrgID", Root, "PersonType", "1", "LeaveType", "1", "PlanStartDate", "2030-04-01", "PlanFinishDate", "2030-04-05");
            string proc = Start(admin, id, Leave, title, "LeaveApply_Wor1");
            var dept = As("wfdept");
            // The page wfdept opens for its step refers to CalcuLeaveDaytime.
            Assert.Contains("CalcuLeaveDaytime", dept.Page(AppUrl(dept, title)));
            // 1 to 5 April with both ends counted gives 5 days.
            Assert.Equal(5, (int)dept.Json("/SysModule/WorkFlow/CalcuLeaveDaytime", "procInstId", proc, "entityId", id)["days"]);
            Assert.Equal("success", (string)dept.Json("/OAModule/LeaveApply/SaveLeaveDaytime", "KeyValue", id, "RealDaytime", "5")["Message"]);
            // With five days the route is wfdept at Act2, wfoffice at Act3 and wfleader at Act5,
            // unlike the two-day leave, which went from Act2 to admin at Act6.
            Assert.Equal("LeaveApply_Wor1_Act2", Approve(dept, id, Leave, title));
            Assert.Equal("LeaveApply_Wor1_Act3", Approve(As("wfoffice"), id, Leave, title));
            Assert.Equal("LeaveApply_Wor1_Act5", Approve(As("wfleader"), id, Leave, title));
            // After the leader's step, the admin's item opens ReportBack for this record. Saving
            // the real finish date there stamps today's date, checked on the print in yyyy-MM-dd
            // form.
            Assert.Contains("ReportBack?KeyValue=" + id, admin.Page(AppUrl(admin, title)));
            Assert.Equal("保存实际请假结束时间成功", (string)admin.Json("/OAModule/LeaveApply/SaveRealLeaveFinishDate", "KeyValue", id)["Message"]);
            var print = admin.Json("/OAModule/LeaveApply/EntityJsonForPrint", "KeyValue", id);
            Assert.Equal(5, (int)print["LeaveDaytime"]);
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), (string)print["RealFinishDate"]);
        }

        [Fact]
        public void ALoanOpensBeforeFinanceAndItsPrintShowsTheAgreedAmount()
        {
            var admin = Web.Admin();
            string id = New(), title = "借款" + id;
            // The result is not checked. SureMoney reads 0 before any agreed amount is saved.
            admin.Json("/OAModule/OABorrowMoney/SubmitForm", "KeyValue", id, "BorrowTitle", title, "BorrowMoney", "800", "DeptID", Root, "detOids", "");
            Assert.Equal(0, (double)admin.Json("/OAModule/OABorrowMoney/EntityJson", "KeyValue", id)["SureMoney"]);
            Start(admin, id, Loan, title, "OA_ApplyLoan_Wor1");
            Approve(As("wfdept"), id, Loan, title);
            var office = As("wfoffice");
            // The page of the office step, right after the department, offers SaveAgreeAmount.
            Assert.Contains("SaveAgreeAmount", office.Page(AppUrl(office, title)));
            Assert.Equal("true", office.Post("/OAModule/OABorrowMoney/SaveAgreeAmount", "KeyValue", id, "SureMoney", "750"));
            // The print shows 750 as soon as it is saved, while the flow is still running.
            Assert.Equal(750, (double)office.Json("/OAModule/OABorrowMoney/EntityJsonForPrint", "KeyValue", id)["SureMoney"]);
        }

        [Fact]
        public void TravelSheetsKeepTheirLinesTotalsAndPersons()
        {
            var admin = Web.Admin();
            string dept = "差旅" + New();
            Pages(admin, "OATripSheet", "TripSheetPage");
            // An empty KeyValue creates the sheet, and its id is then read back from the grid by
            // the unique DeptName.
            Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OATripSheet/SubmitForm", "KeyValue", "", "DeptName", dept, "DeptID", Root, "TolMount", "0", "OABusiTripApply_FK", TripApply)["Message"]);
            string sheet = (string)admin.Json("/OAModule/OATripSheet/ListJsonForGrid", "keywords", dept, "page", "1", "rows", "10")["rows"].Single()["OATripSheetOID"];
            // Two lines with TrifficFee 100 and 50.5, each adding StayFee 20 and SubsideMoney 10.
            foreach (var fee in new[] { "100", "50.5" })
                Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OATripSheet_Sub/SubmitForm", "KeyValue", "", "OATripSheet_FK", sheet, "FromAddress", "北京", "ToAddr", "上海",
                    "TrifficFee", fee, "StayFee", "20", "SubsideMoney", "10", "DeptName", dept)["Message"]);
            var lines = admin.Json("/OAModule/OATripSheet_Sub/ListJsonForGrid", "OATripSheet_FK", sheet, "page", "1", "rows", "10")["rows"];
            Assert.Equal(2, lines.Count());
            string bill = "差旅报销" + New();
            // The bill is linked to the sheet only through OATripSheet_FK, and backup1 holds the
            // mark it is searched by.
            Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OA_BillSheet/SubmitFormForNormalBill", "KeyValue", "", "DeptID", Root, "backup1", bill, "OATripSheet_FK", sheet)["Message"]);
            string billId = (string)admin.Json("/OAModule/OA_BillSheet/ListSelfNormalJsonForGrid", "keywords", bill, "page", "1", "rows", "10")["rows"].Single()["OA_BillSheetOID"];
            // Total: (100 + 20 + 10) + (50.5 + 20 + 10) = 130 + 80.5 = 210.5. The linked bill's
            // TolNeedAmount holds the same 210.5, though no amount was posted for it.
            Assert.Equal(210.5m, (decimal)admin.Json("/OAModule/OATripSheet_Sub/CalcuTotalTripFee", "OATripSheetOID", sheet)["TripFee"]);
            Assert.Equal(210.5m, (decimal)admin.Json("/OAModule/OA_BillSheet/EntityJson", "KeyValue", billId)["TolNeedAmount"]);
            // TripAddr on the print is the lines' destination ToAddr.
            Assert.Equal("上海", (string)admin.Json("/OAModule/OATripSheet/EntityJsonForPrint", "KeyValue", sheet)["TripAddr"]);
            // CalcuDetailCount is passed the bill's id and answers that detail lines exist.
            Assert.Equal("该采购单有明细信息", (string)admin.Json("/OAModule/OATripSheet_Sub/CalcuDetailCount", "KeyValue", billId)["Message"]);
            // Deleting the first of the two lines leaves exactly one.
            Assert.Equal("删除成功。", (string)admin.Json("/OAModule/OATripSheet_Sub/Delete", "KeyValues", (string)lines[0]["OATripSheet_SubOID"])["Message"]);
            Assert.Single(admin.Json("/OAModule/OATripSheet_Sub/ListJsonForGrid", "OATripSheet_FK", sheet, "page", "1", "rows", "10")["rows"]);

            string person = "出差人" + New();
            // An empty PersonDivistionOID is refused.
            Assert.StartsWith("操作失败", (string)admin.Json("/OAModule/OABusiTripPerson/SubmitForm", "KeyValue", "", "UserName", person, "PersonDivistionOID", "")["Message"]);
            Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OABusiTripPerson/SubmitForm", "KeyValue", "", "UserName", person, "PersonDivistionOID", Root,
                "OABusiTripApply_FK", TripApply)["Message"]);
            var row = admin.Json("/OAModule/OABusiTripPerson/ListJsonForGrid", "keywords", person, "page", "1", "rows", "10")["rows"].Single();
            // Root resolves to the department name "总公司", and the parent trip resolves through
            // TripApply to its name.
            Assert.Equal("总公司", (string)row["PersonDeptName"]);
            Assert.Equal("上海出差", (string)admin.Json("/OAModule/OABusiTripPerson/EntityJson", "KeyValue", (string)row["OABusiTripPersonOID"])["OABusiTripApply_FKName"]);
        }

        [Fact]
        public void AnOtherCostBillIsApprovedWithTheAgreedAmount()
        {
            var admin = Web.Admin();
            string mark = "报销" + New();
            Pages(admin, "OA_BillSheet", "BillSheetPage", "NormalStart", "NormalList", "TripList", "AssetList", "ReceptionList", "GeneralQueryList", "GeneralQueryListForAll",
                "GeneralQueryListForRelativeMe", "TripStart", "AssetStart", "ReceptionStart", "TripEdit", "TripCheckModify");
            // An empty DeptID is refused.
            Assert.StartsWith("操作失败", (string)admin.Json("/OAModule/OA_BillSheet/SubmitFormForNormalBill", "KeyValue", "", "DeptID", "", "backup1", mark)["Message"]);
            // Sub type "1" with a single reason line of 300.
            Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OA_BillSheet/SubmitFormForNormalBill", "KeyValue", "", "DeptID", Root, "backup1", mark, "BillSubType", "1",
                "BillReason1", "办公用品", "NeedAmount1", "300", "TolNeedAmount", "300")["Message"]);
            string id = (string)admin.Json("/OAModule/OA_BillSheet/ListSelfNormalJsonForGrid", "keywords", mark, "page", "1", "rows", "10")["rows"].Single()["OA_BillSheetOID"];
            string title = "报销" + id;
            // The other-cost bill runs process code OA_AssetBillSheet_Wor3 under the Bill entity
            // type.
            Start(admin, id, Bill, title, "OA_AssetBillSheet_Wor3");
            var dept = As("wfdept");
            var office = As("wfoffice");
            var leader = As("wfleader");
            Approve(dept, id, Bill, title);
            Approve(office, id, Bill, title);
            // After the department and office steps, a non-numeric AgreeAmount1 is rejected with
            // Success false, and 250 is then saved.
            Assert.False((bool)office.Json("/OAModule/OA_BillSheet/SaveAgreeAmount", "KeyValue", id, "AgreeAmount1", "二百五")["Success"]);
            Assert.Equal("已保存核定金额", (string)office.Json("/OAModule/OA_BillSheet/SaveAgreeAmount", "KeyValue", id, "AgreeAmount1", "250")["Message"]);
            // The remaining five steps in order are leader twice, office, department and office.
            foreach (var w in new[] { leader, leader, office, dept, office }) Approve(w, id, Bill, title);
            // The print is requested with billSheetType "3" and BillSheetSbuType "1".
            // TolAgreeAmount 250 comes from the single AgreeAmount1.
            var print = admin.Json("/OAModule/OA_BillSheet/EntityJsonForPrint", "KeyValue", id, "billSheetType", "3", "BillSheetSbuType", "1");
            Assert.Equal(250m, (decimal)print["TolAgreeAmount"]);
            Assert.Equal("wfdept", (string)print["strZhengwu"]);
            Assert.Equal("wfoffice", (string)print["strZhengwushouci"]);
            Assert.True((bool)print["IsFlowEnd"]);
            Assert.Single(leader.Json("/OAModule/OA_BillSheet/ListRelativeSelfJsonForGrid", "keywords", mark, "page", "1", "rows", "10")["rows"]);
            // The check page is loaded for the finished bill, and its content is not checked.
            admin.Page("/OAModule/OA_BillSheet/NormalCheck?KeyValue=" + id);
        }

        [Fact]
        public void AnOfficialReceptionIsApproved()
        {
            var admin = Web.Admin();
            string unit = "来宾单位" + New();
            Pages(admin, "OA_OfficialReceptions", "OfficialReceptionsPage", "QueryList", "QueryListForAll", "QueryListForRelativeMe", "OfficialReceptionForBillSheet");
            // Missing HandlerOrg_FK together with "x" as companion ids is refused.
            Assert.StartsWith("操作失败", (string)admin.Json("/OAModule/OA_OfficialReceptions/SubmitForm", "KeyValue", "", "GuestUnit", unit, "AccomppanyPeopleIDs", "x")["Message"]);
            // Two companion ids joined by a comma.
            Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OA_OfficialReceptions/SubmitForm", "KeyValue", "", "HandlerOrg_FK", Root, "GuestUnit", unit, "GuestCount", "3",
                "AccomppanyPeopleIDs", "05000000-0000-0000-0000-000000000301,05000000-0000-0000-0000-000000000302", "EstimatedCost", "600")["Message"]);
            var row = admin.Json("/OAModule/OA_OfficialReceptions/ListSelfJsonForGrid", "keywords", unit, "page", "1", "rows", "10")["rows"].Single();
            string id = (string)row["OA_OfficialReceptionsOID"], title = "接待" + id;
            Start(admin, id, Reception, title, "OA_OfficialReceptions_Wor1");
            Approve(As("wfdept"), id, Reception, title);
            var office = As("wfoffice");
            // The office user completes Act3 and the leader Act4, which ends the flow.
            Assert.Equal("OA_OfficialReceptions_Wor1_Act3", Approve(office, id, Reception, title));
            var leader = As("wfleader");
            Assert.Equal("OA_OfficialReceptions_Wor1_Act4", Approve(leader, id, Reception, title));
            var print = admin.Json("/OAModule/OA_OfficialReceptions/EntityJsonForPrint", "KeyValue", id);
            // The companion ids come back as names joined by a comma in the posted order. deptView
            // and orgView name the office and leader approvers.
            Assert.Equal("部门负责人甲,分管领导乙", (string)print["AccomppanyPeople"]);
            Assert.Equal("wfoffice", (string)print["deptView"]);
            Assert.Equal("wfleader", (string)print["orgView"]);
            Assert.True((bool)print["IsFlowEnd"]);
            Assert.Single(leader.Json("/OAModule/OA_OfficialReceptions/ListRelativeSelfJsonForGrid", "keywords", unit, "page", "1", "rows", "10")["rows"]);
        }

        [Fact]
        public void PurchaseLinesAndTheGoodsCatalogueAreKept()
        {
            var admin = Web.Admin();
            string good = "打印机" + New();
            Pages(admin, "OA_AssetApplyDetail", "EditForModifyApply");
            Pages(admin, "OA_AssetGoods", "Index", "Form");
            // The catalogue entry is added, found by its unique name, renamed with "改" and read
            // back.
            Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OA_AssetGoods/SubmitForm", "KeyValue", "", "GoodName", good, "AssetType", "1")["Message"]);
            string goodId = (string)admin.Json("/OAModule/OA_AssetGoods/ListJsonForGrid", "keywords", good, "page", "1", "rows", "10")["rows"].Single()["OA_AssetGoodsOID"];
            Assert.Equal("编辑成功。", (string)admin.Json("/OAModule/OA_AssetGoods/SubmitForm", "KeyValue", goodId, "GoodName", good + "改", "AssetType", "1")["Message"]);
            Assert.Equal(good + "改", (string)admin.Json("/OAModule/OA_AssetGoods/EntityJson", "KeyValue", goodId)["GoodName"]);
            // Two purchase lines of the same good under AssetApply, with quantities 2 and 3.
            foreach (var n in new[] { "2", "3" })
                Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OA_AssetApplyDetail/SubmitForm", "KeyValue", "", "GoodName", good, "GoodNum", n, "OA_AssetApply_FK", AssetApply)["Message"]);
            // An unresolvable parent key "x" is refused.
            Assert.StartsWith("操作失败", (string)admin.Json("/OAModule/OA_AssetApplyDetail/SubmitForm", "KeyValue", "", "GoodName", good, "OA_AssetApply_FK", "x")["Message"]);
            var lines = admin.Json("/OAModule/OA_AssetApplyDetail/ListJsonForGrid", "keywords", good, "OA_AssetApply_FK", AssetApply, "page", "1", "rows", "10")["rows"];
            Assert.Equal(2, lines.Count());
            // The comma-joined ids of both lines feed ListSelectedAssetDetails. Their quantities
            // sum to 2 + 3 = 5, and each row's ApplyUserName is the organisation name "总公司".
            var ids = string.Join(",", lines.Select(l => (string)l["OA_AssetApplyDetailOID"]));
            var selected = admin.Json("/OAModule/OA_AssetApplyDetail/ListSelectedAssetDetails", "DetailsOIDs", ids)["rows"];
            Assert.Equal(5, selected.Sum(s => (int)s["GoodNum"]));
            Assert.All(selected, s => Assert.Equal("总公司", (string)s["ApplyUserName"]));
            // The catalogue entry can be deleted after lines naming the good were added.
            Assert.Equal("删除成功。", (string)admin.Json("/OAModule/OA_AssetGoods/Delete", "KeyValues", goodId)["Message"]);
        }

        [Fact]
        public void PurchasedAssetsAreAcceptedThroughTheirApproval()
        {
            var admin = Web.Admin();
            string theme = "验收" + New();
            Pages(admin, "OA_AssetCheck", "AssetCheckPage", "QueryList", "QueryListForAll", "QueryListForRelativeMe");
            // The result is not checked. One line of quantity 4 is added, and its id becomes the
            // check's AssetApplyDetails.
            admin.Json("/OAModule/OA_AssetApplyDetail/SubmitForm", "KeyValue", "", "GoodName", theme, "GoodNum", "4", "OA_AssetApply_FK", AssetApply);
            string detail = (string)admin.Json("/OAModule/OA_AssetApplyDetail/ListJsonForGrid", "keywords", theme, "OA_AssetApply_FK", AssetApply, "page", "1", "rows", "10")["rows"].Single()["OA_AssetApplyDetailOID"];
            // An empty CheckOrg_FK is refused.
            Assert.StartsWith("操作失败", (string)admin.Json("/OAModule/OA_AssetCheck/SubmitForm", "KeyValue", "", "CheckTheme", theme, "CheckOrg_FK", "", "AssetApplyDetails", detail)["Message"]);
            Assert.Equal("新增成功。", (string)admin.Json("/OAModule/OA_AssetCheck/SubmitForm", "KeyValue", "", "CheckTheme", theme, "CheckOrg_FK", Root, "AssetType", "1",
                "SinglePrice", "1500", "Quantity", "4", "AssetApplyDetails", detail)["Message"]);
            var row = admin.Json("/OAModule/OA_AssetCheck/ListSelfJsonForGrid", "keywords", theme, "page", "1", "rows", "10")["rows"].Single();
            string id = (string)row["OA_AssetCheckOID"], title = "验收" + id;
            // TotalPrice is SinglePrice × Quantity: 1500 × 4 = 6000.
            Assert.Equal(6000m, (decimal)row["TotalPrice"]);
            // Saving the check already created a single map row between the line and the check.
            // Its id is kept for comparison after the flow.
            var map = admin.Json("/OAModule/OA_AssetAppChkMap/ListJsonForGrid", "keywords", "", "OA_AssetApplyDetail_FK", detail, "OA_AssetCheck_FK", id, "page", "1", "rows", "10")["rows"].Single();
            Start(admin, id, Check, title, "OA_AssetCheck_Wor1");
            var office = As("wfoffice");
            var leader = As("wfleader");
            // The department, office and leader twice go first, then the office user completes
            // Act6.
            foreach (var w in new[] { As("wfdept"), office, leader, leader }) Approve(w, id, Check, title);
            Assert.Equal("OA_AssetCheck_Wor1_Act6", Approve(office, id, Check, title));
            // After SetCheckResult, the same map row reads IsInspected and IsFlowEnd as true.
            Assert.Equal("操作成功。", (string)admin.Json("/OAModule/OA_AssetCheck/SetCheckResult", "KeyValue", id)["Message"]);
            var print = admin.Json("/OAModule/OA_AssetCheck/EntityJsonForPrint", "KeyValue", id);
            Assert.True((bool)print["IsFlowEnd"]);
            // The office user's name only has to appear somewhere in the print JSON, not in a
            // named field.
            Assert.Contains("wfoffice", print.ToString());
            Assert.Single(leader.Json("/OAModule/OA_AssetCheck/ListRelativeSelfJsonForGrid", "keywords", theme, "page", "1", "rows", "10")["rows"]);
            var done = admin.Json("/OAModule/OA_AssetAppChkMap/ListJsonForGrid", "keywords", "", "OA_AssetApplyDetail_FK", detail, "OA_AssetCheck_FK", id, "page", "1", "rows", "10")["rows"].Single();
            Assert.True((bool)done["IsInspected"]);
            Assert.True((bool)done["IsFlowEnd"]);
            Assert.Equal((string)map["OA_AssetAppChkMapOID"], (string)done["OA_AssetAppChkMapOID"]);
        }
    }
}
