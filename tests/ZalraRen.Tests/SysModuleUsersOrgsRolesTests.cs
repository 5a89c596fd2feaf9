using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>Issue 3: users, organizations, roles and permissions (SysModule).</summary>
    public class SysModuleUsersOrgsRolesTests
    {
        const string Root = "00000000-0000-0000-0000-000000000001";
        const string S = "/SysModule/";

        static string Uid() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>Saves a user of the root company and gives back its id.</summary>
        static string NewUser(Web w, string name, params string[] more)
        {
            var form = new[] { "UserName", name, "DomainName", name, "Gender", "1", "CalendarBirth", "1980-05-01", "CompanyID", Root }.Concat(more).ToArray();
            Assert.True((bool)w.Json(S + "TUser/SubmitForm", form)["Success"]);
            return (string)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", "0", "keywords", name, "page", "1", "rows", "10")["rows"][0]["TUserOID"];
        }

        static string Upload(Web w, string path, string field, string file, byte[] data)
        {
            using (var http = new HttpClient(new HttpClientHandler { CookieContainer = w.Cookies }) { BaseAddress = new Uri(Web.BaseUrl) })
            {
                var content = new MultipartFormDataContent();
                content.Add(new ByteArrayContent(data), field, file);
                return http.PostAsync(path, content).Result.Content.ReadAsStringAsync().Result;
            }
        }

        [Fact]
        public void UsersAreSavedListedGivenRolesAndOrgsExportedImportedAndDeleted()
        {
            var w = Web.Admin();
            var name = "u" + Uid();
            var id = NewUser(w, name);
            Assert.Equal(name, (string)w.Json(S + "TUser/EntityJson", "KeyValue", id)["UserName"]);
            Assert.True((bool)w.Json(S + "TUser/SubmitForm", "KeyValue", id, "UserName", name + "e", "DomainName", name, "CompanyID", Root)["Success"]);
            Assert.Equal(name + "e", (string)w.Json(S + "TUser/EntityJson", "KeyValue", id)["UserName"]);
            Assert.Equal("1", (string)w.Json(S + "TUser/IsFieldValueExist", "fieldName", "DomainName", "recValue", name)["Code"]);

            Assert.True((bool)w.Json(S + "TUser/TRoleSubmitForm", "tUserOID", id, "tRoleStr", Root)["Success"]);
            Assert.Contains(w.Json(S + "TUser/GetTRoleJson", "tUserOID", id), r => (string)r["Item1"] == Root);
            Assert.True((bool)w.Json(S + "TUser/TOrganizeSubmitForm", "tUserOID", id, "tOrganizeStr", Root)["Success"]);
            Assert.Contains(w.Json(S + "TUser/GetTOrganizeJson", "tUserOID", id), o => (string)o["Item1"] == Root);

            var xlsx = w.Get(S + "TUser/PartyExportXlsx?id=" + id).Content.ReadAsByteArrayAsync().Result;
            Assert.Equal((byte)'P', xlsx[0]);
            var page = Upload(w, S + "TUser/ImportXlsx", "file", "users.xlsx", xlsx);
            Assert.Contains("<span id=\"count\">1</span>", page);
            Assert.Contains("成功", page);
            Assert.Equal(2, (int)w.Json(S + "TUser/ListJsonForGridAll", "partyTypePara", "0", "keywords", name + "e", "page", "1", "rows", "10")["records"]);

            Assert.True((bool)w.Json(S + "TUser/Delete", "KeyValues", id)["Success"]);
            Assert.Equal(1, (int)w.Json(S + "TUser/ListJsonForGridAll", "partyTypePara", "0", "keywords", name + "e", "page", "1", "rows", "10")["records"]);
            Assert.Contains("用户导出", w.Page(S + "TUser/Export"));
        }

        [Fact]
        public void RegistersListTheirMembersAndNeedASignIn()
        {
            var w = Web.Admin();
            var name = "p" + Uid();
            var id = NewUser(w, name);
            Assert.True((bool)w.Json(S + "TUser/PartyUserSubmitForm", "KeyValue", id, "UserName", name, "PartyType", "1", "IsRPCPartyMem", "true")["Success"]);
            Assert.True((bool)w.Json(S + "TUser/UnionMemUserSubmitForm", "KeyValue", id, "UserName", name, "IsUnionMem", "true")["Success"]);
            Assert.Equal(1, (int)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", "1", "keywords", name, "page", "1", "rows", "5")["records"]);
            Assert.Equal(1, (int)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", "5", "keywords", name, "page", "1", "rows", "5")["records"]);
            Assert.Equal(0, (int)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", "4", "keywords", name, "page", "1", "rows", "5")["records"]);
            var men = w.Json(S + "TUser/AnalysisPartyMemberGender", "companyId", Root)[0];
            Assert.True((int)men["value"] >= 1);
            Assert.Equal(5, w.Json(S + "TUser/AnalysisPartyMemberAgeRange")["data"].Count());
            Assert.Contains("党员名册", w.Page(S + "TUser/PartyUserList"));

            var r = new Web().Get(S + "TUser/OtherPartyUserList");
            Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
            Assert.Equal("/HomeSysModule/SignIn", r.Headers.Location.OriginalString);
        }

        [Fact]
        public void UsersChangeTheirPasswordInfoPhotoAndSignature()
        {
            var admin = Web.Admin();
            var name = "s" + Uid();
            var id = NewUser(admin, name);
            var me = new Web();
            Assert.True((bool)me.Json("/HomeSysModule/SubmitSignin", "UserName", name, "PassWord", "123456")["Success"]);
            Assert.Equal("-2", (string)me.Json(S + "TUser/ChangeUserPassword", "OldPassword", "wrong", "NewPassword1", "n1")["Code"]);
            Assert.True((bool)me.Json(S + "TUser/ChangeUserPassword", "OldPassword", "123456", "NewPassword1", "n1")["Success"]);
            Assert.True((bool)new Web().Json("/HomeSysModule/SubmitSignin", "UserName", name, "PassWord", "n1")["Success"]);

            Assert.True((bool)me.Json(S + "TUser/SubmitFormPersonalInfo", "TUserOID", id, "UserName", name, "Telephone", "13800000000")["Success"]);
            Assert.Equal("13800000000", (string)admin.Json(S + "TUser/EntityJson", "KeyValue", id)["Telephone"]);

            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
            Upload(me, S + "TUser/FileUploadPic?userId=" + id, "Filedata", "me.png", png);
            Assert.Equal(png, me.Get(S + "TUser/GetFilePic?userId=" + id).Content.ReadAsByteArrayAsync().Result);
            Assert.True((bool)me.Json(S + "TUser/UpdSign", "uid", id, "data", "data:image/png;base64," + Convert.ToBase64String(png))["Success"]);
            Assert.Contains("个人信息", me.Page(S + "TUser/EditPersonalInfo"));
        }
    }
}
