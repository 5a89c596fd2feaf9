using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>The party-admission pipeline page leads into each step's page, with its checks and closes.</summary>
    public class PartyPlatformPartyJoinPipelineTests
    {
        const string P = "/PartyPlatform/", M = "/PartyPlatform/PartyJoin_UserMap/", Files = "/SysModule/TAppendixFile/";
        const string U = "26000000-0000-0000-0000-000000000101"; // seeded applicant applicant6 (password admin)

        /// <summary>A file posted as the upload pages post it (Filedata and their fields), the answer's text.</summary>
        static string Upload(Web w, string url, params string[] fields)
        {
            var http = new HttpClient(new HttpClientHandler { CookieContainer = w.Cookies }) { BaseAddress = new Uri(Web.BaseUrl) };
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("入党申请")), "Filedata", "page.txt");
            for (int i = 0; i + 1 < fields.Length; i += 2) form.Add(new StringContent(fields[i + 1]), fields[i]);
            return http.PostAsync(url, form).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>What a button of the pipeline page's row of step n posts (the applicant, the step, the row's record).</summary>
        static JToken Row(Web w, string action, int n, string record = "")
        {
            return w.Json(M + action, "KeyValue", U, "UserId", U, "step", n.ToString(), "currentStep", n.ToString(), "OrderNo", n.ToString(), "busiEntityId", record);
        }

        static int Current(Web w) { return (int)w.Json(M + "CheckEnterProcess", "UserId", U)["OrderNo"]; }

        [Fact]
        public void ApplicantIsTakenIntoTheStepsFromThePipelinePage()
        {
            var admin = Web.Admin();
            var first = admin.Json(M + "EntityJsonByOrderNo", "UserId", U, "OrderNo", "1");
            if (first.Type == JTokenType.Object) admin.Json(M + "Delete", "KeyValues", (string)first["PJ_UserMapId"]);
            foreach (var r in admin.Json(P + "PartyJoin01/ListJsonForGrid", "page", "1", "rows", "50", "keywords", U)["rows"])
                admin.Json(P + "PartyJoin01/Delete", "KeyValues", (string)r["PartyJoin01OID"]);
            Assert.Equal(U, (string)admin.Json(M + "InitialProcesses", "KeyValue", U)["Message"]);

            // the applicants' list and the pipeline page, its steps and their pages
            Assert.Contains("UserMapProcessDetail?KeyValue={UserOID}", admin.Page(M + "UserJoinList"));
            Assert.Contains("PartyJoin02_Finish", admin.Page(M + "UserMapProcessDetail?KeyValue=" + U));
            var steps = admin.Json(P + "PartyJoin_Entity/ListJsonForGrid", "page", "1", "rows", "100", "sidx", "PJ_ProcessNum", "sord", "asc")["rows"];
            Assert.Equal(Enumerable.Range(1, 30), steps.Select(s => (int)s["PJ_ProcessNum"]));
            var query = "?UserId=" + U + "&PartyUserID=" + U + "&UserOids=" + U;
            Assert.Contains("UploadFileForStep01", admin.Page((string)steps[0]["EntityPage"] + query));
            Assert.Contains("SubmitFormForPartyJoin", admin.Page((string)steps[1]["EntityPage"] + query));

            // a step tried before it is reached: the code's refusal
            Assert.Equal("入党流程未到此步，您不能推荐积极分子。", (string)Row(admin, "PartyJoin03_ConfirmDeveloper", 3)["Message"]);

            // step 1 closed from its page by the applicant: the application letter, then the autobiography
            var app = new Web();
            app.Json("/HomeSysModule/SubmitSignin", "UserName", "applicant6", "PassWord", "admin");
            var letter = Guid.NewGuid().ToString();
            Assert.Contains("上传成功!", Upload(app, Files + "FileUploadForStep01", "Entity", letter, "EntityType", Guid.Empty.ToString(), "Type", "1"));
            Assert.Equal(1, Current(admin));
            Assert.Contains("上传成功!", Upload(app, Files + "FileUploadForStep01", "Entity", letter, "EntityType", Guid.Empty.ToString(), "Type", "2"));
            Assert.Equal(2, (int)app.Json(Files + "ListJsonForGrid", "Entity", letter)["records"]);
            Assert.Equal(2, Current(admin));

            // step 2: the talk saved on its page, the step closed from its row
            Assert.Equal("可以录入谈话内容", (string)Row(admin, "PartyJoin02_ConfirmDeveloper", 2)["Message"]);
            var talk = (string)admin.Json(P + "PConversation/EntityJson", "KeyValue", "")["PConversationOID"];
            Assert.Equal(talk, (string)admin.Json(P + "PConversation/SubmitFormForPartyJoin", "KeyValue", talk, "TalkedUserID", U, "TalkingContent", "谈话")["Message"]);
            Assert.Equal("确认第二步党组织派人谈话已经结束。", (string)Row(admin, "PartyJoin02_Finish", 2)["Message"]);
            Assert.Equal(3, Current(admin));
        }

        [Fact]
        public void ApplicationFormPagesAreUploaded()
        {
            var admin = Web.Admin();
            var uid = Guid.NewGuid().ToString(); // an applicant of its own, with no pipeline
            Assert.Contains("上传成功!", Upload(admin, Files + "FileUploadForStep17", "UserId", uid, "Page", "2"));
            var page = admin.Json(P + "PartyJoin17/GetLatestVersion", "UserID", uid).Single();
            Assert.Equal(2, (int)page["Page"]);
            Assert.Equal(1, (int)admin.Json(Files + "ListJsonForGrid", "Entity", (string)page["PartyJoin17OID"])["records"]);
            admin.Json(P + "PartyJoin17/Delete", "KeyValues", (string)page["PartyJoin17OID"]);
        }
    }
}
