using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using Xunit;

namespace ZalraRen.Tests
{
    public class PartyPlatformDuesPaymentTests
    {
        const string P = "/PartyPlatform/", Api = "/SysModuleApi/", Branch = "16000000-0000-0000-0000-000000000001",
            Dy16 = "16000000-0000-0000-0000-000000000011", Dy16b = "16000000-0000-0000-0000-000000000012";
        static readonly string StandIn = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("STANDIN_PORT") ?? "8199");
        static readonly string[] Heads = { "人员标识", "财务编码", "姓名", "支部名称", "年份", "1月", "2月", "3月", "4月", "5月", "6月", "7月", "8月", "9月", "10月", "11月", "12月", "合计", "备注" };

        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }
        static int Year() { return new Random().Next(3000, 9000); }

        static string Upload(Web w, string path, string field, string fileName, byte[] content)
        {
            using (var http = new HttpClient { BaseAddress = new Uri(Web.BaseUrl) })
            using (var form = new MultipartFormDataContent())
            {
                http.DefaultRequestHeaders.Add("Cookie", w.Cookies.GetCookieHeader(new Uri(Web.BaseUrl)));
                form.Add(new ByteArrayContent(content), field, fileName);
                return http.PostAsync(path, form).Result.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>A dues plan sheet as the template has it (a title row, the heads, the members' rows).</summary>
        static byte[] PlanSheet(params object[][] rows)
        {
            var book = new HSSFWorkbook();
            var sheet = book.CreateSheet("党费收缴明细");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("党费收缴明细");
            var head = sheet.CreateRow(1);
            for (int i = 0; i < Heads.Length; i++) head.CreateCell(i).SetCellValue(Heads[i]);
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r + 2);
                for (int c = 0; c < rows[r].Length; c++)
                    if (rows[r][c] is string) row.CreateCell(c).SetCellValue((string)rows[r][c]); else row.CreateCell(c).SetCellValue(Convert.ToDouble(rows[r][c]));
            }
            using (var ms = new MemoryStream()) { book.Write(ms); return ms.ToArray(); }
        }

        static object[] PlanRow(string user, string name, int year, int monthly, int total)
        {
            return new object[] { user, "CW-" + name, name, "第十六党支部", year, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, total, "r" };
        }

        static ISheet Marked(JToken answer)
        {
            return new HSSFWorkbook(new MemoryStream(answer["id"].Select(b => (byte)b).ToArray())).GetSheetAt(0);
        }

        static JToken Plans(Web w, int year)
        {
            return w.Json(P + "PFee/ListMembershipDuesPlan", "page", "1", "rows", "50", "Years", year.ToString())["rows"];
        }

        [Fact]
        public void DuesPlanIsImportedFromExcelAndABadRowIsMarkedRed()
        {
            var w = Web.Admin();
            int year = Year();
            Assert.Contains("党费计划管理", w.Page(P + "PFee/ManageFeePlan"));
            var bad = JObject.Parse(Upload(w, P + "PFee/GetExcel", "fileExcel", "plan.xls", PlanSheet(PlanRow(Dy16, "缴费党员", year, 10, 120), PlanRow(Dy16b, "计划党员", year, 20, 999))));
            Assert.Equal("xls文件内容有问题！", (string)bad["msg"]);
            var marked = Marked(bad);
            Assert.Equal("导出失败", marked.GetRow(3).GetCell(Heads.Length + 1).StringCellValue);
            Assert.Contains("12个月的党费与总数不符", marked.GetRow(3).GetCell(Heads.Length + 2).StringCellValue);
            Assert.Equal(HSSFColor.Red.Index, marked.GetRow(3).GetCell(17).CellStyle.FillForegroundColor);
            Assert.Null(marked.GetRow(2).GetCell(Heads.Length + 1));
            Assert.Empty(Plans(w, year));

            Assert.Equal("上传成功！", (string)JObject.Parse(Upload(w, P + "PFee/GetExcel", "fileExcel", "plan.xls", PlanSheet(PlanRow(Dy16, "缴费党员", year, 10, 120), PlanRow(Dy16b, "计划党员", year, 20, 240))))["msg"]);
            var plans = Plans(w, year);
            Assert.Equal(2, plans.Count());
            var p = plans.Single(r => (string)r["PersonName"] == "计划党员");
            Assert.Equal("第十六党支部", (string)p["PartyBranchName"]);
            Assert.Equal(240m, (decimal)p["HasPayTotal"]);
            Assert.Contains("年度党费计划已存在", Marked(JObject.Parse(Upload(w, P + "PFee/GetExcel", "fileExcel", "plan.xls", PlanSheet(PlanRow(Dy16, "缴费党员", year, 10, 120))))).GetRow(2).GetCell(Heads.Length + 2).StringCellValue);
            Assert.Equal("failed", (string)JObject.Parse(Upload(w, P + "PFee/GetExcel", "fileExcel", "plan.txt", new byte[] { 1 }))["status"]);
            w.Post(P + "PaymentPartyMembershipDues/Delete", "KeyValues", string.Join(",", plans.Select(r => (string)r["id"])));
            Assert.Empty(Plans(w, year));
        }
    
        static Web SignIn(string user)
        {
            var w = new Web();
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", user, "PassWord", "admin")["Success"]);
            return w;
        }

        /// <summary>A dues plan of dy16 for the year (10 a month, none paid) saved through the ledger's form.</summary>
        static string NewPlan(Web w, int year)
        {
            var form = new System.Collections.Generic.List<string> { "KeyValue", "", "TUserOID", Dy16, "PartyBranch_FK", Branch, "FinancialNo", "CW16011", "YearPay", year.ToString(), "Remark", "r" };
            foreach (var m in new[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" }) form.AddRange(new[] { m, "10", m + "Pay", "false" });
            Assert.Equal("新增成功。", (string)w.Json(P + "PaymentPartyMembershipDues/SubmitForm", form.ToArray())["Message"]);
            return (string)w.Json(P + "PaymentPartyMembershipDues/ListJsonForGrid", "page", "1", "rows", "500", "TUserOID", Dy16)["rows"].Single(r => (int)r["YearPay"] == year)["PPmdOID"];
        }

        static byte[] UserSheet(string id, string name)
        {
            var book = new NPOI.XSSF.UserModel.XSSFWorkbook();
            var sheet = book.CreateSheet("users");
            string[] heads = { "用户主键", "用户名", "域名", "账号", "所属党支部编号", "所属党支部", "财务编号", "党派类型" };
            string[] values = { id, name, name, name, Branch, "第十六党支部", "CW-" + name, "1" };
            var head = sheet.CreateRow(0);
            var row = sheet.CreateRow(1);
            for (int i = 0; i < heads.Length; i++) { head.CreateCell(i).SetCellValue(heads[i]); row.CreateCell(i).SetCellValue(values[i]); }
            using (var ms = new MemoryStream()) { book.Write(ms); return ms.ToArray(); }
        }

        [Fact]
        public void DuesLedgerPerMemberIsKeptImportedAndExported()
        {
            var w = Web.Admin();
            int year = Year();
            string plan = NewPlan(w, year), tag = Tag();
            Assert.Contains("已存在", (string)w.Json(P + "PaymentPartyMembershipDues/SubmitForm", "KeyValue", "", "TUserOID", Dy16, "PartyBranch_FK", Branch, "YearPay", year.ToString())["Message"]);
            Assert.Equal("该名同志不在第一党支部，实际在第十六党支部！", (string)w.Json(P + "PaymentPartyMembershipDues/SubmitForm", "KeyValue", "", "TUserOID", Dy16,
                "PartyBranch_FK", "13000000-0000-0000-0000-000000000002", "YearPay", (year + 1).ToString())["Message"]);
            Assert.Equal(120m, (decimal)w.Json(P + "PaymentPartyMembershipDues/EntityJson", "KeyValue", plan)["Total"]);

            var dy = SignIn("dy16");
            var mine = dy.Json(P + "PaymentPartyMembershipDues/ListJsonForYearPay", "yearPay", year.ToString()).Single();
            Assert.Equal("缴费党员", (string)mine["TUserOIDName"]);
            Assert.False((bool)mine["FinishPay"]);
            Assert.Contains(dy.Json(P + "PaymentPartyMembershipDues/ListJsonOrderYear"), r => (int)r["YearPay"] == year);

            using (var xls = new MemoryStream(w.Get(P + "PaymentPartyMembershipDues/PaymentPartyExportXlsx").Content.ReadAsByteArrayAsync().Result))
            {
                var sheet = new HSSFWorkbook(xls).GetSheetAt(0);
                Assert.Equal("人员标识", sheet.GetRow(1).GetCell(0).StringCellValue);
                var row = Enumerable.Range(2, sheet.LastRowNum - 1).Select(sheet.GetRow).Single(r => r.GetCell(0).StringCellValue == Dy16);
                Assert.Equal("第十六党支部", row.GetCell(3).StringCellValue);
            }

            Assert.Contains("导入成功", Upload(w, P + "PaymentPartyMembershipDues/ImportXlsx", "file", "users.xlsx", UserSheet(Guid.NewGuid().ToString(), "u16" + tag)));
            var imported = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(new Web().Json(Api + "MobileVerify/CheckUser", "uid", "u16" + tag, "pwd", "x").ToString())));
            Assert.Equal(Branch, (string)imported["PartyBranch_FK"]);
            Assert.Contains("导入失败", Upload(w, P + "PaymentPartyMembershipDues/ImportXlsx", "file", "users.xlsx", UserSheet("not-a-guid", "v16" + tag)));
            Assert.Equal(JTokenType.Null, new Web().Json(Api + "MobileVerify/CheckUser", "uid", "v16" + tag, "pwd", "x").Type);

            Assert.Equal("删除成功。", (string)w.Json(P + "PaymentPartyMembershipDues/Delete", "KeyValues", plan)["Message"]);
            Assert.Empty(dy.Json(P + "PaymentPartyMembershipDues/ListJsonForYearPay", "yearPay", year.ToString()));
        }

        [Fact]
        public void FeeUsageRequestsAndPaymentProductsAreSavedEditedAndDeleted()
        {
            var w = Web.Admin();
            string tag = Tag();
            Assert.Equal("新增成功。", (string)w.Json(P + "PFeeUsage/SubmitForm", "KeyValue", "", "Title", "Usage-" + tag, "OrgID", Branch, "OrgName", "第十六党支部",
                "Reason", "学习资料", "ApplyMoney", "300.5", "PMeeting_FK", Guid.Empty.ToString())["Message"]);
            Assert.Equal("新增成功。", (string)w.Json(P + "PFeeUsage/SubmitForm", "KeyValue", "", "Title", "Usage2-" + tag, "ApplyMoney", "50")["Message"]);
            var rows = w.Json(P + "PFeeUsage/ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag)["rows"];
            Assert.Equal(2, rows.Count());
            string id = (string)rows.Single(r => (string)r["Title"] == "Usage-" + tag)["PFeeUsageOID"];
            Assert.Equal(300.5m, (decimal)w.Json(P + "PFeeUsage/EntityJson", "KeyValue", id)["ApplyMoney"]);
            Assert.Equal("编辑成功。", (string)w.Json(P + "PFeeUsage/SubmitForm", "KeyValue", id, "Title", "Usage-" + tag, "ApplyMoney", "300.5", "ApproveMoney", "280")["Message"]);
            Assert.Equal(280m, (decimal)w.Json(P + "PFeeUsage/EntityJson", "KeyValue", id)["ApproveMoney"]);
            Assert.Equal("-1", (string)w.Json(P + "PFeeUsage/SubmitForm", "KeyValue", Guid.NewGuid().ToString(), "Title", "x")["Code"]);
            Assert.Contains("PFeeUsage", w.Page(P + "PFeeUsage/Index"));
            w.Post(P + "PFeeUsage/Delete", "KeyValues", id);
            Assert.Single(w.Json(P + "PFeeUsage/ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag)["rows"]);

            Assert.Equal("新增成功。", (string)w.Json(P + "PaymentProduct/SubmitForm", "KeyValue", "", "ProductName", "Product-" + tag, "ProductAbbr", "P16")["Message"]);
            string product = (string)w.Json(P + "PaymentProduct/ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag)["rows"].Single()["PaymentProductOID"];
            Assert.Equal("编辑成功。", (string)w.Json(P + "PaymentProduct/SubmitForm", "KeyValue", product, "ProductName", "Product2-" + tag)["Message"]);
            Assert.Equal("Product2-" + tag, (string)w.Json(P + "PaymentProduct/EntityJson", "KeyValue", product)["ProductName"]);
            Assert.Contains(w.Json(P + "PaymentProduct/ListJsonForDdl", "keywords", "党费"), r => (string)r["text"] == "党费");
            w.Post(P + "PaymentProduct/Delete", "KeyValues", product);
            Assert.Empty(w.Json(P + "PaymentProduct/ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag)["rows"]);
        }
    }
}
