/*
 * Covers list searches driven by page fields, sign-up through the sign-in pages, and how a party
 * applicant is listed. SignUp registers a user and signs in. Applicant then has admin assign that
 * user a company. UploadLetter posts the step-one letter from the applicant's own session. The
 * applicant tests then read admin's ListJoinPartyUser to see the step and the letter recorded for
 * that user.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

using static ZalraRen.Tests.Web;

namespace ZalraRen.Tests
{
    /// <summary>Searches that found nothing (or one leave type), signing up from the sign-in pages, a signed-up applicant on 入党人员.</summary>
    public class PageSearchesSignupTests
    {
        const string S = "/SysModule/", P = "/PartyPlatform/", Root = "00000000-0000-0000-0000-000000000001";

        /// <summary>A user signed up as the sign-in page does it, then signed in.</summary>
        static Web SignUp(string home, string name, string password)
        {
            var w = new Web();
            // Sign-up answers with the bare text "true" rather than JSON, so Post is used and the
            // raw body is compared.
            Assert.Equal("true", w.Post("/" + home + "/SubmitSignup", "UserName", name, "PassWord", password));
            Assert.True((bool)w.Json("/" + home + "/SubmitSignin", "UserName", name, "PassWord", password)["Success"]);
            return w;
        }

        [Fact]
        public void TheActivityPickersSearchFindsOneActivityByItsName()
        {
            var w = Web.Admin();
            var page = w.Page(S + "TModuleElement/ListforEA");
            // The picker's search button must send the keywords with pickLinks and must not send
            // _links: links.
            Assert.Contains("keywords: document.getElementById('kw').value, _links: pickLinks })\">查询", page);
            Assert.DoesNotContain("_links: links", page);
            // Exactly one activity must match the search name, and it must be the one with the
            // expected id.
            Assert.Equal("30a00000-0000-0000-0000-000000000001", (string)((JArray)w.Json(S + "TModuleElement/Welraro_Module_FkListJsonForDdl", "keywords", "民主党派名册")).Single()["TEntityActivityOID"]);
        }

        [Fact]
        public void MyNoticesSearchFindsTodaysNoticesOfOneUrgency()
        {
            var w = Web.Admin();
            Assert.Contains("Form?fields=Title,NoticeContent,Urgency,SendTime,selectedNoticePeople,selectedNoticePeopleOID", w.Page(P + "PNotice/Index"));
            var page = w.Page(P + "PNotice/HomeNoticeList");
            Assert.Contains("Urgency: document.getElementById('urgency').value, NoticeSt: document.getElementById('st').value, NoticeEt: document.getElementById('et').value", page);
            Assert.Contains("PNoticeUrgentLev", page);
            // Today's date is read from the default value of the st field, so the notices are
            // dated as the page would date them.
            string today = Regex.Match(page, "id=\"st\" value=\"([^\"]*)\"").Groups[1].Value, tag = "通知" + U();
            // A notice with no recipients is refused with the failure message.
            Assert.Equal("保存通知人员失败。请稍后重试！", (string)w.Json(P + "PNotice/SubmitForm", "KeyValue", "", "Title", tag, "NoticeContent", "c", "Urgency", "2", "SendTime", today,
                "selectedNoticePeople", "", "selectedNoticePeopleOID", "")["Message"]);
            // Two notices with urgency 2 and one with urgency 3 are sent to admin. This endpoint's
            // reply key is lowercase "message".
            foreach (var u in new[] { "2", "2", "3" })
                Assert.Equal("新增成功。", (string)w.Json(P + "PNotice/SubmitForm", "KeyValue", "", "Title", tag + "-" + u, "NoticeContent", "c", "Urgency", u, "SendTime", today,
                    "selectedNoticePeople", "admin", "selectedNoticePeopleOID", Root)["message"]);
            // Filtering on urgency 2 for today must return just the two urgency-2 notices.
            var found = Rows(w, P + "PNotice/MyNoticeList", "Urgency", "2", "NoticeSt", today, "NoticeEt", today).Where(n => ((string)n["Title"]).StartsWith(tag));
            Assert.Equal(new[] { tag + "-2", tag + "-2" }, found.Select(n => (string)n["Title"]));
            // A keyword search with only an end date must return all three notices.
            Assert.Equal(3, Rows(w, P + "PNotice/MyNoticeList", "keywords", tag, "NoticeEt", today).Count);
        }

        [Fact]
        public void TheLeaveQueryShowsEachLeaveUnderItsType()
        {
            var w = Web.Admin();
            var page = w.Page("/OAModule/LeaveApply/QueryListForAll");
            Assert.Contains("TableFieldName: \"LeaveApplyLeaveType\"", page);
            Assert.Contains("leaveType: document.getElementById(\"lt\").value", page);
            // One leave of type 1 and one of type 3 are created and started. Type 3 first needs
            // the note upload, whose reply is not checked.
            var ids = new[] { "1", "3" }.Select(type =>
            {
                string id = (string)w.Json("/OAModule/LeaveApply/EntityJson", "KeyValue", "")["LeaveApplyOID"];
                var leave = new[] { "KeyValue", id, "ApplyOrgID", Root, "PersonType", "1", "LeaveType", type, "PlanStartDate", "2030-07-01", "PlanFinishDate", "2030-07-02", "ApplyReason", "请假" + id };
                if (type == "3")
                {
                    Assert.Equal("病假必须上传病假条附件", (string)w.Json("/OAModule/LeaveApply/SubmitForm", leave)["Message"]);
                    var note = new MultipartFormDataContent { { new ByteArrayContent(new byte[] { 1, 2 }), "Filedata", "note.jpg" }, { new StringContent(id), "Entity" }, { new StringContent(Guid.Empty.ToString()), "EntityType" } };
                    new HttpClient(new HttpClientHandler { CookieContainer = w.Cookies }) { BaseAddress = new Uri(Web.BaseUrl) }.PostAsync(S + "TAppendixFile/FileUpload", note).Wait();
                }
                Assert.Equal("编辑成功。", (string)w.Json("/OAModule/LeaveApply/SubmitForm", leave)["Message"]);
                Assert.Equal("流程已成功启动", (string)w.Json(S + "WorkFlow/StartProcess", "entityid", id, "EntityTypeId", "72e7cc10-faa1-4bdd-acfe-0b2256e0d694",
                    "Role", "05000000-0000-0000-0000-000000000104", "EntityTitle", "请假" + id, "ProcessDefCode", "LeaveApply_Wor1", "ProcessDefName", "")["Message"]);
                return id;
            }).ToArray();
            // Lists leaves of one type and keeps only the two created here, returning their
            // LeaveType display texts.
            Func<string, string[]> shown = type => Rows(w, "/OAModule/LeaveApply/ListJsonForGridForAll", "keywords", "", "StartFlowFlag", "true", "leaveType", type, "personType", "1")
                .Where(r => ids.Contains((string)r["LeaveApplyOID"])).Select(r => (string)r["LeaveType"]).ToArray();
            Assert.Equal(new[] { "事假" }, shown("1"));
            Assert.Equal(new[] { "病假" }, shown("3"));
            // An empty type filter must return both leaves.
            Assert.Equal(2, shown("").Length);
        }

        [Fact]
        public void TwoNewUsersSignUpOnTheSignInPageAndSignInAndATakenNameIsRefused()
        {
            // Each of the three sign-in pages must post to its own SubmitSignup with the typed
            // name and password.
            foreach (var home in new[] { "HomeSysModule", "HomeBookMeetRoom", "HomePartyPlatform" })
                Assert.Contains("zr.post(\"/" + home + "/SubmitSignup\", { UserName: this.UserName.value, PassWord: this.PassWord.value }", new Web().Page("/" + home + "/SignIn"));
            string name = "注" + U();
            // The second user's name adds "b", so both sign-ups use names not taken before.
            SignUp("HomeSysModule", name, "密码1");
            SignUp("HomeSysModule", name + "b", "pw2");
            // All three sign-up endpoints refuse the first name again, so the name check covers
            // names signed up through HomeSysModule.
            foreach (var home in new[] { "HomeSysModule", "HomeBookMeetRoom", "HomePartyPlatform" })
                Assert.Equal("注册失败，存在相同的用户名", (string)new Web().Json("/" + home + "/SubmitSignup", "UserName", name, "PassWord", "x")["Message"]);
        }

        /// <summary>The application letter uploaded on step 1's page (UploadFileForStep01) as the user.</summary>
        static string UploadLetter(Web app, string letter)
        {
            // The letter is posted as text under Filedata with Type 1, against the entity id given
            // in letter.
            var form = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("入党申请")), "Filedata", "letter.txt" }, { new StringContent(letter), "Entity" },
                { new StringContent(Guid.Empty.ToString()), "EntityType" }, { new StringContent("1"), "Type" } };
            // The raw reply body is returned, and callers check it for the success or
            // already-uploaded text.
            return new HttpClient(new HttpClientHandler { CookieContainer = app.Cookies }) { BaseAddress = new Uri(Web.BaseUrl) }.PostAsync(S + "TAppendixFile/FileUploadForStep01", form).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>A signed-up user whom admin gives the company in 用户管理 (a signed-up user has none, and the step-1 upload copies the user's company to the application).</summary>
        static Web Applicant(Web admin, string name, out string uid)
        {
            var app = SignUp("HomeSysModule", name, "pw");
            // The new user's own id is read from the signed-in session, and admin then sets
            // CompanyID on that user.
            uid = (string)app.Json("/HomeSysModule/getPersoninfo")["UserOID"];
            Assert.True((bool)admin.Json(S + "TUser/SubmitForm", "KeyValue", uid, "UserName", name, "DomainName", name, "CompanyID", Root)["Success"]);
            return app;
        }

        /// <summary>An applicant of admin's company who uploads before entering the pipeline has no step yet: 入党人员 lists him at step 0 (it answered 500 for everyone).</summary>
        [Fact]
        public void AnApplicantWithNoStepsYetIsListedAtStepNought()
        {
            var admin = Web.Admin();
            string name = "前" + U(), uid;
            var app = Applicant(admin, name, out uid);
            // The entity id is a fresh GUID rather than one taken from the step-one page.
            Assert.Contains("上传成功!", UploadLetter(app, Guid.NewGuid().ToString()));
            // The user must be listed with Process "0/30".
            Assert.Equal("0/30", (string)Rows(admin, P + "PartyJoin_UserMap/ListJoinPartyUser", "UserName", name).Single(r => (string)r["UserOID"] == uid)["Process"]);
        }

        [Fact]
        public void ASignedUpApplicantsLetterFromStepOnesPageListsHimOnTheApplicantsList()
        {
            var admin = Web.Admin();
            string name = "申" + U(), uid;
            var app = Applicant(admin, name, out uid);
            // InitialProcesses must answer with the user's own id in Message.
            Assert.Equal(uid, (string)app.Json(P + "PartyJoin_UserMap/InitialProcesses")["Message"]);
            var link = Regex.Match(admin.Page(P + "PartyJoin01/Index"), "href=\"(/SysModule/TAppendixFile/UploadFileForStep01\\?Entity=[^&]*&Type=1)\"").Groups[1].Value;
            // The link's first '=' is followed by "<entity>&Type", so cutting at '&' leaves the
            // letter's entity id.
            string letter = link.Split('=')[1].Split('&')[0];
            Assert.Contains("FileUploadForStep01", app.Page(link));
            Assert.Contains("上传成功!", UploadLetter(app, letter));
            // A second upload for the same entity must be refused with the already-uploaded text.
            Assert.Contains("已经上传过了!", UploadLetter(app, letter));
            Assert.Contains("\"入党流程\": \"UserMapProcessDetail?KeyValue={UserOID}\"", admin.Page(P + "PartyJoin_UserMap/UserJoinList"));
            // The applicant list must record this letter's id as the user's PartyJoin01OID.
            Assert.Equal(letter, (string)Rows(admin, P + "PartyJoin_UserMap/ListJoinPartyUser", "UserName", name).Single(r => (string)r["UserOID"] == uid)["PartyJoin01OID"]);
            Assert.Contains("PartyJoin02_Finish", admin.Page(P + "PartyJoin_UserMap/UserMapProcessDetail?KeyValue=" + uid));
        }
    }
}
