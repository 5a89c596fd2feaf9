/*
 * Drives the party-dues module over HTTP and checks what it answers: the Excel import of dues
 * plans with per-row error marking, the per-member ledger form with its export and user import,
 * fee-usage and payment-product records, and online payment through WeChat Pay and WeChat Work.
 * The tests share one branch id and two member ids, and each year-scoped test draws a random year,
 * then filters every plan lookup by it. Payment follows a fixed chain: NewPlan, SaveOrder as the
 * member, WxJsApiParam from a Mobile client, SetPaid on the StandIn server, then a signed Notify
 * to ProcessNotify. The helpers build NPOI workbooks, sign notices with MD5 and SHA-1, and read
 * sign-in codes from redirect headers.
 */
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
        /// <summary>
        /// P and Api are route prefixes. Branch is the branch the asserts name 第十六党支部, DuesPayer is
        /// the member who signs in as "duespayer", and DuesPlanned is a second member used for plan
        /// rows and for the other-user avatar check.
        /// </summary>
        const string P = "/PartyPlatform/", Api = "/SysModuleApi/", Branch = "16000000-0000-0000-0000-000000000001",
            DuesPayer = "16000000-0000-0000-0000-000000000011", DuesPlanned = "16000000-0000-0000-0000-000000000012";
        /// <summary>
        /// The base address of the StandIn server: loopback, with the port taken from STANDIN_PORT
        /// when that is set, else 8199.
        /// </summary>
        static readonly string StandIn = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("STANDIN_PORT") ?? "8199");
        /// <summary>
        /// The template's 19 column heads. Index 17 is the total column that a bad row gets filled
        /// red. The server writes its verdict and message past the end, in columns Heads.Length + 1
        /// = 20 and Heads.Length + 2 = 21.
        /// </summary>
        static readonly string[] Heads = { "人员标识", "财务编码", "姓名", "支部名称", "年份", "1月", "2月", "3月", "4月", "5月", "6月", "7月", "8月", "9月", "10月", "11月", "12月", "合计", "备注" };

        /// <summary>
        /// The first 8 hex characters of a new Guid. It makes names unique for keyword searches and
        /// serves as a nonce.
        /// </summary>
        static string Tag() { return Guid.NewGuid().ToString("N").Substring(0, 8); }
        /// <summary>
        /// A new Random on each call, giving 3000 to 8999. The year keeps a test's plans apart from
        /// plans made under other years.
        /// </summary>
        static int Year() { return new Random().Next(3000, 9000); }

        /// <summary>
        /// Posts one file as a multipart part named field, copying the Web client's cookies into
        /// the Cookie header of a fresh HttpClient so the upload runs in that session. It blocks on
        /// Result and returns the body text whatever the status code.
        /// </summary>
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
            // Builds an .xls (HSSF) book. Row 0 holds the title, row 1 the heads, and data starts
            // at row 2, so argument row r lands on sheet row r + 2. For example, the second plan
            // row is sheet row 3, which the bad-row asserts read.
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

        /// <summary>
        /// One row in Heads order: user id, financial code "CW-" + name, name, branch name, year,
        /// the same amount for all twelve months, total and remark. A consistent row has total = 12
        /// × monthly, for example 10 → 120 and 20 → 240. The caller picks the total, so 20 with 999
        /// makes a row that fails the sum check.
        /// </summary>
        static object[] PlanRow(string user, string name, int year, int monthly, int total)
        {
            return new object[] { user, "CW-" + name, name, "第十六党支部", year, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, monthly, total, "r" };
        }

        static ISheet Marked(JToken answer)
        {
            // The marked workbook comes back as a JSON array of numbers under "id". Each element
            // is cast to a byte and the first sheet is opened.
            return new HSSFWorkbook(new MemoryStream(answer["id"].Select(b => (byte)b).ToArray())).GetSheetAt(0);
        }

        static JToken Plans(Web w, int year)
        {
            // The first page, up to 50 rows, of dues plans filtered to the given year.
            return w.Json(P + "PFee/ListMembershipDuesPlan", "page", "1", "rows", "50", "Years", year.ToString())["rows"];
        }

        [Fact]
        public void DuesPlanIsImportedFromExcelAndABadRowIsMarkedRed()
        {
            var w = Web.Admin();
            int year = Year();
            Assert.Contains("党费计划管理", w.Page(P + "PFee/ManageFeePlan"));
            // Sheet row 2 (DuesPayer, 10 × 12 = 120) is consistent. Sheet row 3 (DuesPlanned, 20 ×
            // 12 = 240 against a total of 999) is not.
            var bad = JObject.Parse(Upload(w, P + "PFee/GetExcel", "fileExcel", "plan.xls", PlanSheet(PlanRow(DuesPayer, "缴费党员", year, 10, 120), PlanRow(DuesPlanned, "计划党员", year, 20, 999))));
            Assert.Equal("xls文件内容有问题！", (string)bad["msg"]);
            var marked = Marked(bad);
            Assert.Equal("导出失败", marked.GetRow(3).GetCell(Heads.Length + 1).StringCellValue);
            Assert.Contains("12个月的党费与总数不符", marked.GetRow(3).GetCell(Heads.Length + 2).StringCellValue);
            // Besides the text columns, the total cell (index 17) of the bad row carries a red
            // fill.
            Assert.Equal(HSSFColor.Red.Index, marked.GetRow(3).GetCell(17).CellStyle.FillForegroundColor);
            // The good row gets no verdict cell, so only failing rows are marked.
            Assert.Null(marked.GetRow(2).GetCell(Heads.Length + 1));
            // One bad row rejects the whole file: nothing is saved for the year.
            Assert.Empty(Plans(w, year));

            // The same two members with a matching total of 240 are accepted, and both plans
            // appear under the year.
            Assert.Equal("上传成功！", (string)JObject.Parse(Upload(w, P + "PFee/GetExcel", "fileExcel", "plan.xls", PlanSheet(PlanRow(DuesPayer, "缴费党员", year, 10, 120), PlanRow(DuesPlanned, "计划党员", year, 20, 240))))["msg"]);
            var plans = Plans(w, year);
            Assert.Equal(2, plans.Count());
            var p = plans.Single(r => (string)r["PersonName"] == "计划党员");
            Assert.Equal("第十六党支部", (string)p["PartyBranchName"]);
            // HasPayTotal is the amount still owed. It is the whole 240 here because no month is
            // paid, and it drops to 0 once a year order is paid in
            // AYearOrderPaysTheWholePlanAndFinishesIt.
            Assert.Equal(240m, (decimal)p["HasPayTotal"]);
            // Importing DuesPayer's row again for the same year is marked at sheet row 2, column
            // 21, with the plan-exists message.
            Assert.Contains("年度党费计划已存在", Marked(JObject.Parse(Upload(w, P + "PFee/GetExcel", "fileExcel", "plan.xls", PlanSheet(PlanRow(DuesPayer, "缴费党员", year, 10, 120))))).GetRow(2).GetCell(Heads.Length + 2).StringCellValue);
            // A .txt name with a single byte of content is answered with status "failed" instead
            // of a marked sheet.
            Assert.Equal("failed", (string)JObject.Parse(Upload(w, P + "PFee/GetExcel", "fileExcel", "plan.txt", new byte[] { 1 }))["status"]);
            // The plan list's ids are deleted through the ledger's Delete as one comma-joined
            // KeyValues, so both lists share keys.
            w.Post(P + "PaymentPartyMembershipDues/Delete", "KeyValues", string.Join(",", plans.Select(r => (string)r["id"])));
            Assert.Empty(Plans(w, year));
        }
    
        static Web SignIn(string user)
        {
            var w = new Web();
            // Signs in with the shared test password and asserts Success, so later calls on this
            // client run as that user.
            Assert.True((bool)w.Json("/HomeSysModule/SubmitSignin", "UserName", user, "PassWord", "admin")["Success"]);
            return w;
        }

        /// <summary>A dues plan of duespayer for the year (10 a month, none paid) saved through the ledger's form.</summary>
        static string NewPlan(Web w, int year)
        {
            // An empty KeyValue makes SubmitForm add a record instead of editing one.
            var form = new System.Collections.Generic.List<string> { "KeyValue", "", "TUserOID", DuesPayer, "PartyBranch_FK", Branch, "FinancialNo", "CW16011", "YearPay", year.ToString(), "Remark", "r" };
            // Each month gets an amount of 10 and an unpaid flag ("false"), so the plan totals 12
            // × 10 = 120.
            foreach (var m in new[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" }) form.AddRange(new[] { m, "10", m + "Pay", "false" });
            Assert.Equal("新增成功。", (string)w.Json(P + "PaymentPartyMembershipDues/SubmitForm", form.ToArray())["Message"]);
            // Finds the new plan's key among the member's plans (up to 500 rows) by year. Single
            // fails if that year has no plan or more than one.
            return (string)w.Json(P + "PaymentPartyMembershipDues/ListJsonForGrid", "page", "1", "rows", "500", "TUserOID", DuesPayer)["rows"].Single(r => (int)r["YearPay"] == year)["PPmdOID"];
        }

        static byte[] UserSheet(string id, string name)
        {
            // Unlike the plan sheet this is .xlsx (XSSF), with the heads in row 0 and one user in
            // row 1. The name fills user name, domain and account alike, and the first column is
            // the user key whose format the import checks.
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
            // A second plan for the same member and year is refused.
            Assert.Contains("已存在", (string)w.Json(P + "PaymentPartyMembershipDues/SubmitForm", "KeyValue", "", "TUserOID", DuesPayer, "PartyBranch_FK", Branch, "YearPay", year.ToString())["Message"]);
            // Uses year + 1, where no plan exists yet, so the refusal comes from the branch check:
            // the member belongs to Branch, not the other branch id sent.
            Assert.Equal("该名同志不在第一党支部，实际在第十六党支部！", (string)w.Json(P + "PaymentPartyMembershipDues/SubmitForm", "KeyValue", "", "TUserOID", DuesPayer,
                "PartyBranch_FK", "13000000-0000-0000-0000-000000000002", "YearPay", (year + 1).ToString())["Message"]);
            // Total is 12 × 10 = 120 from NewPlan.
            Assert.Equal(120m, (decimal)w.Json(P + "PaymentPartyMembershipDues/EntityJson", "KeyValue", plan)["Total"]);

            var dy = SignIn("duespayer");
            var mine = dy.Json(P + "PaymentPartyMembershipDues/ListJsonForYearPay", "yearPay", year.ToString()).Single();
            Assert.Equal("缴费党员", (string)mine["TUserOIDName"]);
            // FinishPay is false while every month's flag is unpaid.
            Assert.False((bool)mine["FinishPay"]);
            Assert.Contains(dy.Json(P + "PaymentPartyMembershipDues/ListJsonOrderYear"), r => (int)r["YearPay"] == year);

            // The export is opened with HSSF (.xls) despite the action's name.
            using (var xls = new MemoryStream(w.Get(P + "PaymentPartyMembershipDues/PaymentPartyExportXlsx").Content.ReadAsByteArrayAsync().Result))
            {
                var sheet = new HSSFWorkbook(xls).GetSheetAt(0);
                Assert.Equal("人员标识", sheet.GetRow(1).GetCell(0).StringCellValue);
                // Enumerable.Range(2, LastRowNum - 1) yields rows 2 through LastRowNum, skipping
                // title and heads. For example, LastRowNum 5 gives rows 2, 3, 4 and 5. Exactly one
                // row may carry DuesPayer's id.
                var row = Enumerable.Range(2, sheet.LastRowNum - 1).Select(sheet.GetRow).Single(r => r.GetCell(0).StringCellValue == DuesPayer);
                Assert.Equal("第十六党支部", row.GetCell(3).StringCellValue);
            }

            Assert.Contains("导入成功", Upload(w, P + "PaymentPartyMembershipDues/ImportXlsx", "file", "users.xlsx", UserSheet(Guid.NewGuid().ToString(), "imported" + tag)));
            // A user key that is not a Guid makes the import fail, and the check at 157 shows that
            // user was not stored.
            Assert.Contains("导入失败", Upload(w, P + "PaymentPartyMembershipDues/ImportXlsx", "file", "users.xlsx", UserSheet("not-a-guid", "refused" + tag)));
            using (var xls = new MemoryStream(w.Get(P + "PaymentPartyMembershipDues/PaymentPartyExportXlsx").Content.ReadAsByteArrayAsync().Result))
            {
                var sheet = new HSSFWorkbook(xls).GetSheetAt(0);
                var rows = Enumerable.Range(2, sheet.LastRowNum - 1).Select(sheet.GetRow).ToList();
                // The imported user is found by matching any cell's text, and the export shows
                // that user under the branch given in the sheet.
                Assert.Equal("第十六党支部", rows.Single(r => r.Cells.Any(c => c.ToString() == "imported" + tag)).GetCell(3).StringCellValue);
                Assert.DoesNotContain(rows, r => r.Cells.Any(c => c.ToString() == "refused" + tag));
            }

            Assert.Equal("删除成功。", (string)w.Json(P + "PaymentPartyMembershipDues/Delete", "KeyValues", plan)["Message"]);
            // Once the plan is deleted, the member's own list for that year is empty.
            Assert.Empty(dy.Json(P + "PaymentPartyMembershipDues/ListJsonForYearPay", "yearPay", year.ToString()));
        }

        [Fact]
        public void FeeUsageRequestsAndPaymentProductsAreSavedEditedAndDeleted()
        {
            var w = Web.Admin();
            string tag = Tag();
            // A full usage request: PMeeting_FK is Guid.Empty, so no meeting is linked.
            Assert.Equal("新增成功。", (string)w.Json(P + "PFeeUsage/SubmitForm", "KeyValue", "", "Title", "Usage-" + tag, "OrgID", Branch, "OrgName", "第十六党支部",
                "Reason", "学习资料", "ApplyMoney", "300.5", "PMeeting_FK", Guid.Empty.ToString())["Message"]);
            // Only a title and an amount are sent, and the request is still added.
            Assert.Equal("新增成功。", (string)w.Json(P + "PFeeUsage/SubmitForm", "KeyValue", "", "Title", "Usage2-" + tag, "ApplyMoney", "50")["Message"]);
            var rows = w.Json(P + "PFeeUsage/ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag)["rows"];
            Assert.Equal(2, rows.Count());
            string id = (string)rows.Single(r => (string)r["Title"] == "Usage-" + tag)["PFeeUsageOID"];
            Assert.Equal(300.5m, (decimal)w.Json(P + "PFeeUsage/EntityJson", "KeyValue", id)["ApplyMoney"]);
            Assert.Equal("编辑成功。", (string)w.Json(P + "PFeeUsage/SubmitForm", "KeyValue", id, "Title", "Usage-" + tag, "ApplyMoney", "300.5", "ApproveMoney", "280")["Message"]);
            Assert.Equal(280m, (decimal)w.Json(P + "PFeeUsage/EntityJson", "KeyValue", id)["ApproveMoney"]);
            // Editing a key that matches no record answers Code "-1" instead of adding one.
            Assert.Equal("-1", (string)w.Json(P + "PFeeUsage/SubmitForm", "KeyValue", Guid.NewGuid().ToString(), "Title", "x")["Code"]);
            Assert.Contains("PFeeUsage", w.Page(P + "PFeeUsage/Index"));
            w.Post(P + "PFeeUsage/Delete", "KeyValues", id);
            // Deleting one of the two tagged requests leaves exactly the other.
            Assert.Single(w.Json(P + "PFeeUsage/ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag)["rows"]);

            Assert.Equal("新增成功。", (string)w.Json(P + "PaymentProduct/SubmitForm", "KeyValue", "", "ProductName", "Product-" + tag, "ProductAbbr", "P16")["Message"]);
            string product = (string)w.Json(P + "PaymentProduct/ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag)["rows"].Single()["PaymentProductOID"];
            Assert.Equal("编辑成功。", (string)w.Json(P + "PaymentProduct/SubmitForm", "KeyValue", product, "ProductName", "Product2-" + tag)["Message"]);
            Assert.Equal("Product2-" + tag, (string)w.Json(P + "PaymentProduct/EntityJson", "KeyValue", product)["ProductName"]);
            // The drop-down list is filtered by keyword and is expected to hold an item whose text
            // is exactly that keyword.
            Assert.Contains(w.Json(P + "PaymentProduct/ListJsonForDdl", "keywords", "党费"), r => (string)r["text"] == "党费");
            w.Post(P + "PaymentProduct/Delete", "KeyValues", product);
            Assert.Empty(w.Json(P + "PaymentProduct/ListJsonForGrid", "page", "1", "rows", "10", "keywords", tag)["rows"]);
        }
    
        /// <summary>A mobile client of a user: it keeps the user CheckUser gives back in its LoginUserKey cookie, as the mobile pages do.</summary>
        static Web Mobile(string user)
        {
            var w = new Web();
            // CheckUser answers with Base64 text of the user's JSON. It is decoded and stored
            // URL-escaped as the LoginUserKey cookie, which the mobile endpoints read for the
            // session.
            string json = Encoding.UTF8.GetString(Convert.FromBase64String((string)w.Json(Api + "MobileVerify/CheckUser", "uid", user, "pwd", "admin")));
            w.Cookies.Add(new Uri(Web.BaseUrl), new Cookie("LoginUserKey", Uri.EscapeDataString(json)));
            return w;
        }

        /// <summary>The code that the stand-in's sign-in page gives a user, for the address a WeixinAddress action answers.</summary>
        static string SignInCode(string address, string user)
        {
            // Redirects are turned off so the Location header can be read. The fragment is cut
            // from the address, the user is appended, and the first query value of the redirect is
            // taken. For example, "?code=abc&state=s" splits on '=' and '&' into "?code", "abc",
            // "state", "s", and index 1 gives "abc".
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                return http.GetAsync(address.Split('#')[0] + "&userid=" + user).Result.Headers.Location.Query.Split('=', '&')[1];
        }

        /// <summary>
        /// Upper-case hex of the hash of the UTF-8 text; callers lower-case it where the checked
        /// scheme needs that.
        /// </summary>
        static string Hex(HashAlgorithm h, string text) { return string.Concat(h.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("X2"))); }

        /// <summary>WeChat Pay's payment notice of an order, signed with the merchant key (or not), as ProcessNotify receives it.</summary>
        static string Notify(string outTradeNo, string transactionId, bool rightSign = true)
        {
            // SortedDictionary with the ordinal comparer keeps the keys in ASCII order, which
            // fixes the order of the signed "k=v&..." string.
            var f = new System.Collections.Generic.SortedDictionary<string, string>(StringComparer.Ordinal) { { "appid", "YOUR_APPID" }, { "bank_type", "CFT" }, { "is_subscribe", "Y" },
                { "mch_id", "YOUR_MCHID" }, { "nonce_str", Tag() }, { "openid", "oStandIn-duespayer-0002" }, { "out_trade_no", outTradeNo }, { "result_code", "SUCCESS" },
                { "return_code", "SUCCESS" }, { "total_fee", "3000" }, { "transaction_id", transactionId } };
            // The signature is the MD5 of the sorted pairs plus "&key=" and the merchant key, in
            // upper-case hex, and it is added only after it is computed, so it is not part of its
            // own input. A wrong notice simply carries "0".
            f["sign"] = rightSign ? Hex(MD5.Create(), string.Join("&", f.Select(p => p.Key + "=" + p.Value)) + "&key=YOUR_PAY_KEY") : "0";
            string xml = "<xml>" + string.Concat(f.Select(p => "<" + p.Key + "><![CDATA[" + p.Value + "]]></" + p.Key + ">")) + "</xml>";
            // A bare HttpClient with no session cookies posts the XML, as a notice from outside
            // would arrive.
            using (var http = new HttpClient())
                return http.PostAsync(Web.BaseUrl + Api + "MobilePayment/ProcessNotify", new StringContent(xml, Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>The test's own call to the stand-in WeChat Pay: the order is paid; its transaction id.</summary>
        static string SetPaid(string outTradeNo)
        {
            using (var http = new HttpClient())
                return (string)JObject.Parse(http.PostAsync(StandIn + "/pay/test/setpaid?out_trade_no=" + outTradeNo, new StringContent("")).Result.Content.ReadAsStringAsync().Result)["transaction_id"];
        }

        [Fact]
        public void AYearOrderPaysTheWholePlanAndFinishesIt()
        {
            var w = Web.Admin();
            int year = Year();
            string plan = NewPlan(w, year);
            // A year order for the full 120 (frequency "year", month "0") is saved as the member.
            // Message carries the new payment record's key.
            string order = (string)SignIn("duespayer").Json(P + "PaymentRecords/SaveOrder", "entityId", plan, "project", year + "年党费", "money", "120", "phoneModel", "mobileupload", "frequency", "year", "month", "0")["Message"];
            // Item1 true means the prepay order was placed for the record.
            Assert.True((bool)JToken.Parse(Mobile("duespayer").Page(Api + "MobilePayment/WxJsApiParam?prId=" + order))["Item1"]);
            // OutTradeNo is read from the admin's view of the record, because the notice must name
            // it.
            string outTradeNo = (string)w.Json(P + "PaymentRecords/EntityJson", "KeyValue", order)["OutTradeNo"];
            // Before the notice, no plan of the year counts as finished.
            Assert.Empty(w.Json(P + "PFee/ListMembershipDuesPlan", "page", "1", "rows", "50", "Years", year.ToString(), "PayFinished", "True")["rows"]);
            Assert.Contains("SUCCESS", Notify(outTradeNo, SetPaid(outTradeNo)));
            var finished = w.Json(P + "PFee/ListMembershipDuesPlan", "page", "1", "rows", "50", "Years", year.ToString(), "PayFinished", "True")["rows"].Single();
            Assert.Equal(120m, (decimal)finished["PayedTotal"]);
            // After payment, PayedTotal is 120 and HasPayTotal (the amount still owed) is 0.
            Assert.Equal(0m, (decimal)finished["HasPayTotal"]);
            w.Post(P + "PaymentPartyMembershipDues/Delete", "KeyValues", plan);
        }

        [Fact]
        public void DuesArePaidOnlineOnlyWhenWeChatPayHasThePayment()
        {
            var w = Web.Admin();
            int year = Year();
            string plan = NewPlan(w, year);
            // A first-quarter order (frequency "season", month "1") for 3 × 10 = 30.
            string order = (string)SignIn("duespayer").Json(P + "PaymentRecords/SaveOrder", "entityId", plan, "project", year + "年一季度党费", "money", "30", "phoneModel", "mobileupload", "frequency", "season", "month", "1")["Message"];
            var mobile = Mobile("duespayer");
            var placed = JToken.Parse(mobile.Page(Api + "MobilePayment/WxJsApiParam?prId=" + order));
            Assert.True((bool)placed["Item1"]);
            var record = w.Json(P + "PaymentRecords/EntityJson", "KeyValue", order);
            // The prepay_id in Item3's JSON is the one stored on the record.
            Assert.Equal((string)JObject.Parse((string)placed["Item3"])["prepay_id"], (string)record["PrepayId"]);
            string outTradeNo = (string)record["OutTradeNo"];

            // A correctly signed notice for an order not yet paid on the StandIn server gets the
            // query-failed message.
            Assert.Contains("订单查询失败", Notify(outTradeNo, "4200000000000016"));
            // A notice with a bad signature is refused with the signature-error message.
            Assert.Contains("签名验证错误", Notify(outTradeNo, "4200000000000016", false));
            // Neither refused notice finishes the record.
            Assert.False((bool)w.Json(P + "PaymentRecords/EntityJson", "KeyValue", order)["IsFinish"]);
            string transaction = SetPaid(outTradeNo);
            Assert.Contains("SUCCESS", Notify(outTradeNo, transaction));

            record = w.Json(P + "PaymentRecords/EntityJson", "KeyValue", order);
            Assert.True((bool)record["IsFinish"]);
            Assert.Equal(transaction, (string)record["TransactionID"]);
            Assert.Equal("一季度完成", (string)record["SeasonFinished"]);
            var dues = w.Json(P + "PaymentPartyMembershipDues/EntityJson", "KeyValue", plan);
            // The first quarter ends in March, so March is flagged paid and April is not.
            Assert.True((bool)dues["MarPay"] && !(bool)dues["AprPay"]);
            // GetEntityJsonBy selects a period with "season-1" and the plan key, and returns the
            // 30 paid for it.
            Assert.Equal(30m, (decimal)JObject.Parse(w.Page(P + "PaymentRecords/GetEntityJsonBy?keyValue=season-1&entityId=" + plan))["Money"]);
            // PlanFee comes back as a string, hence decimal.Parse.
            Assert.Contains(SignIn("duespayer").Json(P + "PaymentRecords/ListSelfJsonForGridOnlyUser", "page", "1", "rows", "500")["rows"], r => (string)r["PaymentRecordsOID"] == order && decimal.Parse((string)r["PlanFee"]) == 30m);
            // The record shows in the branch-scoped list (org "party") and in the company list
            // (org "com").
            Assert.Contains(w.Json(P + "PaymentRecords/ListSelfJsonForGrid", "page", "1", "rows", "500", "org", "party", "OrgID", Branch, "Type", "1")["rows"], r => (string)r["PaymentRecordsOID"] == order);
            Assert.Contains(w.Json(P + "PaymentRecords/ListSelfJsonForGrid", "page", "1", "rows", "500", "org", "com")["rows"], r => (string)r["PaymentRecordsOID"] == order);
            foreach (var page in new[] { "Company", "Party", "Personal" }) Assert.Contains("党费缴纳记录", w.Page(P + "PaymentRecords/" + page + "PaymentRecordsList"));
            // Asking again to place an order for a finished record answers Item1 false.
            Assert.False((bool)JToken.Parse(mobile.Page(Api + "MobilePayment/WxJsApiParam?prId=" + order))["Item1"]);
            // The JS pay signature's package is "prepay_id=" followed by the given prepay value.
            Assert.Equal("prepay_id=wxprepay", (string)JObject.Parse(JToken.Parse(mobile.Page(Api + "MobilePayment/JsPaySignature?prepay=wxprepay")).ToString())["package"]);
            w.Post(P + "PaymentPartyMembershipDues/Delete", "KeyValues", plan);
        }

        [Fact]
        public void WeChatWorkSignsInSignsPagesAndSendsMessages()
        {
            var w = new Web();
            // WeixinAddress returns the authorize address as Base64 text.
            string address = Encoding.UTF8.GetString(Convert.FromBase64String(JToken.Parse(w.Page(Api + "MobileVerify/WeixinAddress?urlLeading=http://mobile")).ToString()));
            Assert.StartsWith(StandIn + "/wxopen/connect/oauth2/authorize?appid=wwstandin&", address);
            string code = SignInCode(address, "duespayer");
            var signedIn = w.Get(Api + "MobileVerify/LoadWeixinUser?code=" + code);
            // LoadWeixinUser answers 301. The Location fragment "#user=" carries the Base64 user
            // JSON, which names the member.
            Assert.Equal(HttpStatusCode.MovedPermanently, signedIn.StatusCode);
            Assert.Contains("缴费党员", Encoding.UTF8.GetString(Convert.FromBase64String(signedIn.Headers.Location.Fragment.Substring("#user=".Length))));
            Assert.Contains("u.UserName", w.Page(signedIn.Headers.Location.ToString()));
            code = SignInCode(address, "wxvisitor");
            // This member has no local account and is sent to Mobile_Index.html instead.
            var noAccount = w.Get(Api + "MobileVerify/LoadWeixinUser?code=" + code); // a WeChat Work member without an account here
            Assert.Equal(HttpStatusCode.MovedPermanently, noAccount.StatusCode);
            Assert.EndsWith("/Mobile_Index.html", noAccount.Headers.Location.ToString());

            var js = JObject.Parse(w.Page(Api + "MobileVerify/GroupJsSign?url=http://mobile/a"));
            Assert.StartsWith("grp-", (string)js["groupId"]);
            // 40 characters is the length of a SHA-1 digest in hex.
            Assert.Equal(40, ((string)js["signature"]).Length);
            string ts = "16", nonce = "zz" + Tag(), sign;
            // The SHA-1 of the server token, timestamp and nonce, sorted and joined, in lower-case
            // hex. Here the sort uses the default comparer; the callback test sorts with Ordinal.
            using (var sha1 = SHA1.Create()) { var parts = new[] { "standinServerToken", ts, nonce }; Array.Sort(parts); sign = Hex(sha1, string.Concat(parts)).ToLower(); }
            // A valid signature is answered with the echostr unchanged, and signature "0" is
            // answered 401.
            Assert.Equal("echostring", w.Page(Api + "MobileVerify/FWMsgSign?signature=" + sign + "&timestamp=" + ts + "&nonce=" + nonce + "&echostr=echostring"));
            Assert.Equal(HttpStatusCode.Unauthorized, w.Get(Api + "MobileVerify/FWMsgSign?signature=0&timestamp=" + ts + "&nonce=" + nonce + "&echostr=echostring").StatusCode);

            string text = "msg-" + Tag();
            Assert.Equal("true", w.Post(Api + "MobileVerify/MsgSend", "userid", "duespayer", "msgtype", "text", "ct", text, "safe", "0"));
            // The sent text shows up in the StandIn server's message log.
            using (var http = new HttpClient()) Assert.Contains(text, http.GetStringAsync(StandIn + "/qyapi/messages").Result);
        }

        [Fact]
        public void WeChatWorkCallbackCheckAnswersItsEchoString()
        {
            // the echo string as WeChat Work sends it: 16 random bytes, the length (4 bytes, big-endian), the message, the corp id, PKCS#7 to 32, AES-CBC with the configured key
            string echo = "echo-" + Tag(), ts = "23", nonce = Tag(), encrypted, sign;
            // The same key also gives the IV (its first 16 bytes), and the corp id is appended
            // after the message.
            byte[] key = Convert.FromBase64String("AGvAEUd8sFmpLiW23Gg7bhSymmlpsMx4MTKzUtKNSOI="), msg = Encoding.UTF8.GetBytes(echo), corp = Encoding.UTF8.GetBytes("wwstandin");
            // The length goes in as 4 big-endian bytes via HostToNetworkOrder. For example,
            // "echo-" plus 8 characters is 13 bytes, giving 00 00 00 0D.
            var plain = Guid.NewGuid().ToByteArray().Concat(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(msg.Length))).Concat(msg).Concat(corp).ToList();
            // Pads to a multiple of 32 with bytes equal to the pad count. For example, 16 + 4 + 13
            // + 9 = 42, and 42 % 32 = 10, so 22 bytes of value 22 make 64. A length already at a
            // multiple of 32 gets a full 32.
            int pad = 32 - plain.Count % 32;
            plain.AddRange(Enumerable.Repeat((byte)pad, pad));
            // PaddingMode.None because the padding is already added by hand.
            using (var aes = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.None, Key = key, IV = key.Take(16).ToArray() })
                encrypted = Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain.ToArray(), 0, plain.Count));
            // The SHA-1 of token, timestamp, nonce and ciphertext, sorted ordinally, in lower-case
            // hex.
            using (var sha1 = SHA1.Create()) { var parts = new[] { "standinMsgToken", ts, nonce, encrypted }; Array.Sort(parts, StringComparer.Ordinal); sign = Hex(sha1, string.Concat(parts)).ToLower(); }
            var w = new Web();
            // The Base64 ciphertext can contain '+', '/' and '=', so it is escaped for the query.
            string query = "&timestamp=" + ts + "&nonce=" + nonce + "&echostr=" + Uri.EscapeDataString(encrypted);
            Assert.Equal(echo, w.Page(Api + "MobileVerify/MsgSign?msg_signature=" + sign + query));
            // A signature of 40 zeros is answered 401.
            Assert.Equal(HttpStatusCode.Unauthorized, w.Get(Api + "MobileVerify/MsgSign?msg_signature=" + new string('0', 40) + query).StatusCode);
        }

        [Fact]
        public void WeChatWorkMediaBecomeAttachmentsAndVoiceText()
        {
            var m = Mobile("duespayer");
            string entity = Guid.NewGuid().ToString();
            using (var http = new HttpClient { BaseAddress = new Uri(Web.BaseUrl) })
            {
                // The Mobile client's LoginUserKey cookie is copied so the JSON posts run as the
                // member.
                http.DefaultRequestHeaders.Add("Cookie", m.Cookies.GetCookieHeader(new Uri(Web.BaseUrl)));
                var images = JObject.Parse(http.PostAsync(Api + "MobileVerify/MediaImageUpload", new StringContent(new JObject { ["mediaId"] = new JArray("image1"), ["Entity"] = entity,
                    ["EntityType"] = entity, ["uploadFilePath"] = "mobileupload" }.ToString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
                string path = (string)images["JArray"].Single();
                // The first returned path has its first character dropped before fetching it, and
                // the stored image must be 136 bytes.
                Assert.Equal(136, m.Get(path.Substring(1)).Content.ReadAsByteArrayAsync().Result.Length);
                var expired = JObject.Parse(http.PostAsync(Api + "MobileVerify/MediaImageUpload", new StringContent(new JObject { ["mediaId"] = new JArray("nomedia"), ["Entity"] = entity,
                    ["EntityType"] = entity, ["uploadFilePath"] = "mobileupload" }.ToString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
                // An unknown media id surfaces the 40007 error code in the message, both for
                // attachments and for avatars.
                Assert.Contains("40007", (string)expired["message"]);
                Assert.Contains("40007", (string)JObject.Parse(http.PostAsync(Api + "MobileVerify/UserImageUpload", new StringContent(new JObject { ["MediaId"] = "nomedia", ["UserId"] = DuesPayer }.ToString(),
                    Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result)["message"]);
                var escaped = JObject.Parse(http.PostAsync(Api + "MobileVerify/MediaImageUpload", new StringContent(new JObject { ["mediaId"] = new JArray("image1"), ["Entity"] = entity,
                    ["EntityType"] = entity, ["uploadFilePath"] = "../../escaped" }.ToString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
                // An uploadFilePath leading outside the upload folder is refused with a message
                // naming that field.
                Assert.Equal("uploadFilePath", (string)escaped["message"]);
                Assert.Equal("图片上传成功", (string)JObject.Parse(http.PostAsync(Api + "MobileVerify/UserImageUpload", new StringContent(new JObject { ["MediaId"] = "image1", ["UserId"] = DuesPayer }.ToString(),
                    Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result)["msg"]);
                // An avatar for a user other than the signed-in member is refused.
                Assert.Equal("只能上传本人头像", (string)JObject.Parse(http.PostAsync(Api + "MobileVerify/UserImageUpload", new StringContent(new JObject { ["MediaId"] = "image1", ["UserId"] = DuesPlanned }.ToString(),
                    Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result)["message"]);
            }
            // A voice media id is turned into text. An image id gets an errmsg, and an unknown id
            // gets 400 Bad Request.
            Assert.Equal("党费已缴纳", (string)m.Json(Api + "MobileVerify/AudioResourceToString", "mediaId", "voice1", "entity", entity, "entityType", entity)["data"]["result"]);
            Assert.Equal("无法识别的音频", (string)m.Json(Api + "MobileVerify/AudioResourceToString", "mediaId", "image1", "entity", entity, "entityType", entity)["data"]["errmsg"]);
            Assert.Equal(HttpStatusCode.BadRequest, m.Send(Api + "MobileVerify/AudioResourceToString", "mediaId", "nomedia", "entity", entity, "entityType", entity).StatusCode);
        }

        [Fact]
        public void WeChatSignInGivesTheOpenidOfTheUser()
        {
            var w = new Web();
            string address = Encoding.UTF8.GetString(Convert.FromBase64String(JToken.Parse(w.Page(Api + "MobilePayment/WeixinAddress?urlLeading=http://mobile")).ToString()));
            string code = SignInCode(address, "duespayer");
            string landing = w.Get(Api + "MobilePayment/LoadWeixinUser?code=" + code).Headers.Location.ToString();
            // The payment sign-in lands on a product page with the member's openid in the query.
            Assert.EndsWith("_ProductPage.html?openid=oStandIn-duespayer-0002", landing);
            Assert.Contains("location.search", w.Page(landing));
            // Without a session, GetUserInfo answers with a 301 redirect.
            Assert.Equal(HttpStatusCode.MovedPermanently, w.Get(Api + "MobilePayment/GetUserInfo").StatusCode);
            // A second use of the same code gets errcode 60111.
            Assert.Equal(60111, (int)w.Json(Api + "MobilePayment/GetOpenid?code=" + code)["errcode"]);
            Assert.Equal("wxstandin", (string)JObject.Parse(w.Page(Api + "MobilePayment/JsSign?url=http://mobile"))["appId"]);
            Assert.Equal("127.0.0.1", JToken.Parse(Mobile("duespayer").Page(Api + "MobilePayment/GetLocalAdds")).ToString());
            // A wrong password makes CheckUser answer JSON null.
            Assert.Equal(JTokenType.Null, new Web().Json(Api + "MobileVerify/CheckUser", "uid", "duespayer", "pwd", "x").Type);
            var forged = new Web();
            // A LoginUserKey cookie built by the test instead of taken from CheckUser is not
            // answered with 200.
            forged.Cookies.Add(new Uri(Web.BaseUrl), new Cookie("LoginUserKey", Uri.EscapeDataString(new JObject { ["TUserOID"] = DuesPayer, ["UserName"] = "x" }.ToString())));
            Assert.NotEqual(HttpStatusCode.OK, forged.Get(Api + "MobilePayment/GetLocalAdds").StatusCode);
            // AddCurrentMobile, called with no session, must not answer 204.
            Assert.NotEqual(HttpStatusCode.NoContent, new Web().Send(Api + "MobileVerify/AddCurrentMobile?userId=" + DuesPayer).StatusCode);
        }
    }
}
