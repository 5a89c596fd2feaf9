/*
 * Replays jobs from system, dictionary, exam, study and WeChat sign-in pages the way those pages
 * send them. Most tests first check the page markup for the call or fields it posts, then send
 * that same request and check the stored result. Records are named with a short prefix plus the
 * value of U(), so keyword searches single out the test's own rows. Web's static members, Admin, U
 * and Rows, are used directly through the using static directive.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

using static ZalraRen.Tests.Web;

namespace ZalraRen.Tests
{
    /// <summary>Jobs that the pages gave a wrong result for, run as the pages run them.</summary>
    public class PageFaultsTests
    {
        /// <summary>
        /// LeaveTypes is the dictionary whose items feed the leave type picker on the leave form.
        /// </summary>
        const string S = "/SysModule/", E = "/ExaminationSystem/", LeaveTypes = "06000000-0000-0000-0000-000000000101";

        [Fact]
        public void ARoleListSearchFindsOneRoleByItsName()
        {
            var w = Web.Admin();
            string name = "查" + U();
            Assert.True((bool)w.Json(S + "TRole/SubmitFormForOrgRoles", "TRoleName", name, "OrganizeID", "")["Success"]);
            // Reads the onclick of the search button. With no match, Groups[1].Value is empty and
            // the next Contains fails.
            var search = Regex.Match(w.Page(S + "TRole/RoleList"), "<button onclick=\"([^\"]*)\">查询</button>").Groups[1].Value;
            Assert.Contains("{ roleTypeCode: '2', roleType: '1' }", search);
            // The list is queried with the same role type arguments the button sends, and exactly
            // one row must match the new name.
            Assert.Equal(name, (string)Rows(w, S + "TRole/ListRolesByRoleTypeCode", "roleTypeCode", "2", "roleType", "1", "keywords", name).Single()["TRoleName"]);
        }

        [Fact]
        public void ATenantIsAddedFromItsNewFormAndSetValidAndVisible()
        {
            var w = Web.Admin();
            Assert.Contains("\"\" ? null : [\"OrganizeName\"]", w.Page(S + "TIDN/Form"));
            string name = "租" + U();
            Assert.Equal("新增成功。", (string)w.Json(S + "TIDN/SubmitForm", "KeyValue", "", "OrganizeName", name)["Message"]);
            string id = (string)Rows(w, S + "TIDN/ListJsonForGrid", "keywords", name).Single()["TIDNOID"];
            Assert.Contains("SetValid?TIDNOID={}", w.Page(S + "TIDN/Index"));
            // Each action is posted twice, and the replies must come back as 1, 2, 1, 2. After
            // that, both flags must read true.
            Assert.Equal(new[] { "1", "2", "1", "2" }, new[] { "SetValid", "SetValid", "SetVisible", "SetVisible" }.Select(a => w.Post(S + "TIDN/" + a + "?TIDNOID=" + id)));
            var t = Rows(w, S + "TIDN/ListJsonForGrid", "keywords", name).Single();
            Assert.True((bool)t["TIDN_Flag"] && (bool)t["TIDN_ActivityFlag"]);
        }

        [Fact]
        public void ADictionaryItemIsSavedFromItsNewFormAsItOpensAndPickedAsALeaveType()
        {
            var w = Web.Admin();
            Assert.Contains("Form?DataDictionaryId=", w.Page(S + "TDataDictionary/SortManage"));
            // Opening the form for a dictionary must preset that dictionary id in the page data.
            Assert.Contains("d.value = \"" + LeaveTypes + "\"", w.Page(S + "TDataDictionary/Form?DataDictionaryId=" + LeaveTypes));
            Assert.Contains(w.Json(S + "TDataDictionary/DataDictionaryDetailJson", "DataDictionaryId", LeaveTypes), n => (string)n["text"] == "病假");
            string name = "项" + U();
            Assert.Equal("新增成功。", (string)w.Json(S + "TDataDictionary/SubmitForm", "KeyValue", "", "DataDictionaryId", LeaveTypes, "ParentId", "", "Code", name,
                "FullName", name, "Enabled", "1", "SortCode", "", "Remark", name + "的说明")["Message"]);
            Assert.Contains("GetLeaveTypeDesc", w.Page("/OAModule/LeaveApply/Form"));
            // The new item must be offered with both Id and Text equal to its name, and its Remark
            // is then returned as the description.
            Assert.Contains(w.Json(S + "TDicCfg/FindDataDictionaryList", "TableFieldName", "LeaveApplyLeaveType"), o => (string)o["Id"] == name && (string)o["Text"] == name);
            Assert.Equal(name + "的说明", (string)w.Json(S + "TDicCfg/GetLeaveTypeDesc", "TableFieldName", "LeaveApplyLeaveType", "leaveType", name)["desc"]);
            var item = (string)Rows(w, S + "TDataDictionary/TreeGridListJson", "DataDictionaryId", LeaveTypes).Single(r => (string)r["FullName"] == name)["DataDictionaryDetailOID"];
            w.Json(S + "TDataDictionary/SubmitForm", "KeyValue", "", "DataDictionaryId", LeaveTypes, "ParentId", item, "Code", name + "子", "FullName", name + "子", "Enabled", "1");
            var sub = (string)Rows(w, S + "TDataDictionary/TreeGridListJson", "DataDictionaryId", LeaveTypes).Single(r => (string)r["FullName"] == name + "子")["DataDictionaryDetailOID"];
            // The parent is refused while its child exists. Deleting the child first and then the
            // parent must succeed, so the order of these three calls matters.
            Assert.Equal("操作失败：当前所选有子节点数据，不能删除。", (string)w.Json(S + "TDataDictionary/Delete", "KeyValue", item)["Message"]);
            Assert.Equal("删除成功。", (string)w.Json(S + "TDataDictionary/Delete", "KeyValue", sub)["Message"]);
            Assert.Equal("删除成功。", (string)w.Json(S + "TDataDictionary/Delete", "KeyValue", item)["Message"]);
        }

        [Fact]
        public void ADictionaryWithSubDictionariesIsNotDeleted()
        {
            var w = Web.Admin();
            string name = "典" + U();
            // Adds a sort node, then finds its id by searching every object at any depth of the
            // TreeJson tree. Single requires the name to occur just once in the whole tree.
            Func<string, string, string> add = (n, parent) =>
            {
                w.Json(S + "TDataDictionary/SubmitFormSortManage", "KeyValue", "", "ParentId", parent, "FullName", n, "Code", n);
                return (string)JArray.Parse(w.Post(S + "TDataDictionary/TreeJson")).Descendants().OfType<JObject>().Single(x => (string)x["text"] == n)["id"];
            };
            string top = add(name, "00000000-0000-0000-0000-000000000000"), sub = add(name + "子", top);
            Assert.Equal("错误：当前所选有子节点数据，不能删除。", (string)w.Json(S + "TDataDictionary/DeleteSortManage", "KeyValue", top)["Message"]);
            Assert.Equal("成功删除 1 条。", (string)w.Json(S + "TDataDictionary/DeleteSortManage", "KeyValue", sub)["Message"]);
            Assert.Equal("成功删除 1 条。", (string)w.Json(S + "TDataDictionary/DeleteSortManage", "KeyValue", top)["Message"]);
        }

        [Fact]
        public void AnExamSavedAt5AndAt10Of30MinutesHas20Left()
        {
            var w = Web.Admin();
            string t = "限时" + U();
            // One question worth 5 points is created for the paper.
            Assert.True((bool)w.Json(E + "KExamQuestion/SubmitForm", "KeyValue", "", "Title", t, "Answer", "对", "QuestionScore", "5", "OptionNum", "2", "QuesClassId", "2", "QuesTypeId", "09000000-0000-0000-0000-000000000002")["Success"]);
            string q = (string)Rows(w, E + "KExamQuestion/ListJsonForGrid", "keywords", t)[0]["QuestionId"];
            w.Json(E + "KExamPaper/SubmitForm", "KeyValue", "", "Title", t, "ExamTimeLimit", "30", "TimeLimitBegin", "2024-01-01", "TimeLimitEnd", "2099-01-01", "PaperTypeId", "2", "QuesTypeId", "09000000-0000-0000-0000-000000000002");
            string paper = (string)Rows(w, E + "KExamPaper/ListJsonForGrid", "keywords", t)[0]["PaperId"];
            // Adding the student creates the test card that the next query picks up.
            w.Json(E + "KExamTestCard/AddStudentIdsToTestCard", "KeyValue", paper, "StudentIds", "00000000-0000-0000-0000-000000000001");
            // Cards are sorted by TestCardID descending, and the first card for this paper is
            // taken.
            string card = (string)Rows(w, E + "KExamTestCard/ListJsonForGrid", "isSubmit", "false", "sidx", "TestCardID", "sord", "desc").First(r => (string)r["PaperId"] == paper)["TestCardID"];
            // The page computes the used time as earlier minutes plus the minutes elapsed since it
            // opened, and the loop below imitates that.
            Assert.Contains("usedTime: usedBefore + (new Date() - started) / 60000", w.Page(E + "KExamTestCard/StartExam?PaperId=" + paper + "&TestCardID=" + card));
            double used = 0; // the page sends what was used before it opened plus its own 5 minutes, twice
            for (int i = 0; i < 2; i++)
            {
                // The answer key is the question id plus "-2". The first save sends 0 + 5 = 5,
                // then the stored value is read back; the second save sends 5 + 5 = 10.
                w.Json(E + "KExamTestCard/SubmitForTemp", "AnswerJson", "{\"" + q + "-2\":\"对\"}", "PaperId", paper, "TestCardID", card, "usedTime", (used + 5).ToString());
                used = double.Parse((string)w.Json(E + "KExamTestCard/EntityJson", "KeyValue", card)["HasUsedTime"]);
            }
            // A 30-minute limit with 10 minutes used leaves 20 minutes, and timeleft is given in
            // seconds: 20 × 60 = 1200.
            Assert.Equal(20 * 60, (int)w.Json(E + "KExamTestCard/PaperInfo", "PaperId", paper, "TestCardID", card)["timeleft"]);
        }

        [Fact]
        public void ANewPaperPicksItsTypesAndThePaperListsKeepAnswering()
        {
            var w = Web.Admin();
            Assert.Contains("KExamPaperTypeListJsonForDdl", w.Page(E + "KExamPaper/Form"));
            // First throws if no type has this name, so both reference types must exist.
            var type = w.Json(E + "KExamPaper/KExamPaperTypeListJsonForDdl", "page", "1", "rows", "1000").First(x => (string)x["PaperTypeName"] == "知识测试");
            var ques = w.Json(E + "KExamPaper/KExamQuesTypeListJsonForDdl", "page", "1", "rows", "1000").First(x => (string)x["QuesTypeName"] == "党章党规");
            string t = "卷" + U();
            Assert.Equal("新增成功。", (string)w.Json(E + "KExamPaper/SubmitForm", "KeyValue", "", "Title", t, "ExamTimeLimit", "30",
                "PaperTypeId", (string)type["PaperTypeId"], "QuesTypeId", (string)ques["QuesTypeId"])["Message"]);
            // The list joins in the question type's name under QuesTypeId_QuesTypeName.
            Assert.Equal("党章党规", (string)Rows(w, E + "KExamPaper/ListJsonForGrid", "keywords", t).Single()["QuesTypeId_QuesTypeName"]);
            Assert.Contains(w.Json(E + "KExamPaper/ManualPaperList", "MakeMethord", "1"), p => (string)p["Title"] == t && (string)p["PaperTypeId_PaperTypeName"] == "知识测试");
        }

        [Fact]
        public void AnIntegrityMaterialEditedOnItsEditPageKeepsItsViewsAndCompany()
        {
            var w = Web.Admin();
            // The id is made on the client and sent as KeyValue, so the later calls can address
            // the record without searching for it.
            string id = Guid.NewGuid().ToString(), name = "廉" + U();
            Assert.True((bool)w.Json(E + "KStudy/SubmitFormForAddUncrruptedGov", "KeyValue", id, "StudyName", name, "Description", "原文")["Success"]);
            // Two page views are recorded, and the edited row must still show PV 2.
            w.Post(E + "KStudy/AddStudyPV", "StudyID", id);
            w.Post(E + "KStudy/AddStudyPV", "StudyID", id);
            Assert.Contains("_form: \"EditForUncrruptedGov\"", w.Page(E + "KStudy/ListForUncrruptedGov"));
            // Takes the first bracketed list of quoted words in the edit page as the fields that
            // page submits, trimming brackets and quotes.
            var fields = Regex.Match(w.Page(E + "KStudy/EditForUncrruptedGov?KeyValue=" + id), @"\[(""\w+"",?)+\]").Value.Trim('[', ']').Split(',').Select(f => f.Trim('"')).ToList();
            var e = w.Json(E + "KStudy/EntityJson", "KeyValue", id);
            // Each field is sent with its current value from EntityJson, except Description, which
            // is changed. This mimics a form that posts all its fields.
            var form = fields.SelectMany(f => new[] { f, f == "Description" ? "改文" : (string)e[f] }).Concat(new[] { "KeyValue", id }).ToArray();
            Assert.Equal("编辑成功。", (string)w.Json(E + "KStudy/SubmitFormForUncrruptedGov", form)["Message"]);
            var row = Rows(w, E + "KStudy/ListJsonForGridByBusiType", "BusiType", "2", "keywords", name).Single();
            Assert.Equal("改文", (string)row["Description"]);
            Assert.Equal(2, (int)row["PV"]);
            Assert.Equal((string)e["CompanyID"], (string)row["CompanyID"]);
            // CompanyID must survive the edit and must not be the empty GUID.
            Assert.NotEqual(Guid.Empty, Guid.Parse((string)row["CompanyID"]));
            w.Post(E + "KStudy/Delete", "KeyValues", id);
        }

        [Fact]
        public void WeChatWorkAndWeChatSignInsLandOnTheirPages()
        {
            var w = new Web();
            // Each entry is "api:landing prefix", split on ':' into the API name and the expected
            // start of the final page URL.
            foreach (var api in new[] { "MobileVerify:/Mobile_Index.html#user=", "MobilePayment:/MobileViews/Pay/_ProductPage.html?openid=" })
            {
                var p = api.Split(':');
                // The endpoint answers with a JSON string holding Base64 text, which is decoded as
                // UTF-8 to get the sign-in address.
                string address = Encoding.UTF8.GetString(Convert.FromBase64String(JToken.Parse(w.Page("/SysModuleApi/" + p[0] + "/WeixinAddress?urlLeading=" + Web.BaseUrl)).ToString()));
                // Redirects are turned off so that each Location header can be checked step by
                // step.
                using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    // The fragment is dropped and userid is appended. The reply's Location must
                    // point back to this server's LoadWeixinUser for the same API.
                    var back = http.GetAsync(address.Split('#')[0] + "&userid=duespayer").Result.Headers.Location;
                    Assert.Equal(Web.BaseUrl + "/nmdsapi/Controllers/" + p[0] + "/LoadWeixinUser", back.GetLeftPart(UriPartial.Path));
                    var landing = http.GetAsync(back).Result;
                    // LoadWeixinUser must answer with 301 to a page under the expected prefix, and
                    // that page must load with 200 in a new session.
                    Assert.Equal(HttpStatusCode.MovedPermanently, landing.StatusCode);
                    Assert.StartsWith(Web.BaseUrl + p[1], landing.Headers.Location.ToString());
                    Assert.Equal(HttpStatusCode.OK, w.Get(landing.Headers.Location.PathAndQuery).StatusCode);
                }
            }
        }
    }
}
