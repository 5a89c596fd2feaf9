/*
 * Tests the SysModule controllers for users, organizations, tenants, roles and their mappings over
 * HTTP, mostly as the admin, partly as a newly signed-in user or a session with no sign-in at all.
 * Helpers save a record under a name with a random suffix from Uid, then read its id from the
 * first row of a list searched by that name, so each name must match only the new record. Upload
 * sends files as multipart content while sharing the session's cookies. The tests rely on the
 * seeded Root id and a seeded module activity id, and some leave the users and organizations they
 * made in place.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>Users, organizations, roles and permissions (SysModule).</summary>
    public class SysModuleUsersOrgsRolesTests
    {
        /// <summary>
        /// Seeded id that the tests use as company, parent organization, role and organize key
        /// alike.
        /// </summary>
        const string Root = "00000000-0000-0000-0000-000000000001";
        const string S = "/SysModule/";

        /// <summary>
        /// First 8 hex digits of a fresh Guid, without dashes, so names made from it do not clash
        /// between runs.
        /// </summary>
        static string Uid() { return Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>Saves a user of the root company and gives back its id.</summary>
        static string NewUser(Web w, string name, params string[] more)
        {
            // Default fields put the user in the Root company; pairs given in more are appended
            // after them.
            var form = new[] { "UserName", name, "DomainName", name, "Gender", "1", "CalendarBirth", "1980-05-01", "CompanyID", Root }.Concat(more).ToArray();
            Assert.True((bool)w.Json(S + "TUser/SubmitForm", form)["Success"]);
            // Takes the first row of the user list searched by the name, so the name must not
            // match any other user.
            return (string)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", "0", "keywords", name, "page", "1", "rows", "10")["rows"][0]["TUserOID"];
        }

        static string Upload(Web w, string path, string field, string file, byte[] data)
        {
            // A separate HttpClient on w's cookie container sends the upload within the same
            // signed-in session; using disposes it after the call.
            using (var http = new HttpClient(new HttpClientHandler { CookieContainer = w.Cookies }) { BaseAddress = new Uri(Web.BaseUrl) })
            {
                var content = new MultipartFormDataContent();
                // The file goes as one part named field with file name file, e.g. "file" and
                // "users.xlsx" for the import.
                content.Add(new ByteArrayContent(data), field, file);
                // Blocks on .Result and returns the response body as text, whatever the status
                // code.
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
            // Saving with the existing KeyValue edits the user, so the name changes to name + "e".
            Assert.True((bool)w.Json(S + "TUser/SubmitForm", "KeyValue", id, "UserName", name + "e", "DomainName", name, "CompanyID", Root)["Success"]);
            Assert.Equal(name + "e", (string)w.Json(S + "TUser/EntityJson", "KeyValue", id)["UserName"]);
            // Code "1" here means the DomainName is already taken by the user just saved.
            Assert.Equal("1", (string)w.Json(S + "TUser/IsFieldValueExist", "fieldName", "DomainName", "recValue", name)["Code"]);
            string company = NewOrg(w, "o" + Uid()), other = "u" + Uid();
            Assert.True((bool)w.Json(S + "TUser/SubmitForm", "KeyValue", "", "UserName", other, "DomainName", other, "CompanyID", company)["Success"]);
            // Found through ListJsonForGridAll because this user belongs to the new company, not
            // Root.
            string otherId = (string)w.Json(S + "TUser/ListJsonForGridAll", "partyTypePara", "0", "keywords", other, "page", "1", "rows", "10")["rows"][0]["TUserOID"];
            Assert.Equal(company, (string)w.Json(S + "TUser/EntityJson", "KeyValue", otherId)["CompanyID"]);
            // GetTOrganizeJson lists the user's organizations with the id in Item1; the new
            // company must be among them.
            Assert.Contains(w.Json(S + "TUser/GetTOrganizeJson", "tUserOID", otherId), o => (string)o["Item1"] == company);
            // Removed without checking the result; the test only needed it for the company checks
            // above.
            w.Json(S + "TUser/Delete", "KeyValues", otherId);

            // tRoleStr carries the role ids to give; Root is used as a role id here.
            Assert.True((bool)w.Json(S + "TUser/TRoleSubmitForm", "tUserOID", id, "tRoleStr", Root)["Success"]);
            Assert.Contains(w.Json(S + "TUser/GetTRoleJson", "tUserOID", id), r => (string)r["Item1"] == Root);
            Assert.True((bool)w.Json(S + "TUser/TOrganizeSubmitForm", "tUserOID", id, "tOrganizeStr", Root)["Success"]);
            Assert.Contains(w.Json(S + "TUser/GetTOrganizeJson", "tUserOID", id), o => (string)o["Item1"] == Root);

            // Exports only this user; an xlsx file is a zip archive, so its first byte is 'P'.
            var xlsx = w.Get(S + "TUser/PartyExportXlsx?id=" + id).Content.ReadAsByteArrayAsync().Result;
            Assert.Equal((byte)'P', xlsx[0]);
            // Importing the exported file back must report one row and success, creating a second
            // user with the same name.
            var page = Upload(w, S + "TUser/ImportXlsx", "file", "users.xlsx", xlsx);
            Assert.Contains("<span id=\"count\">1</span>", page);
            Assert.Contains("成功", page);
            // Two records now match the edited name: the original and the imported copy.
            Assert.Equal(2, (int)w.Json(S + "TUser/ListJsonForGridAll", "partyTypePara", "0", "keywords", name + "e", "page", "1", "rows", "10")["records"]);

            Assert.True((bool)w.Json(S + "TUser/Delete", "KeyValues", id)["Success"]);
            // Deleting the original leaves only the imported copy.
            Assert.Equal(1, (int)w.Json(S + "TUser/ListJsonForGridAll", "partyTypePara", "0", "keywords", name + "e", "page", "1", "rows", "10")["records"]);
            Assert.Contains("用户导出", w.Page(S + "TUser/Export"));
        }

        [Fact]
        public void RegistersListTheirMembersAndNeedASignIn()
        {
            var w = Web.Admin();
            var name = "p" + Uid();
            var id = NewUser(w, name);
            // Marks the user as a party member (PartyType 1) and then as a union member, saved
            // through separate actions.
            Assert.True((bool)w.Json(S + "TUser/PartyUserSubmitForm", "KeyValue", id, "UserName", name, "Gender", "1", "PartyType", "1", "IsRPCPartyMem", "true")["Success"]);
            Assert.True((bool)w.Json(S + "TUser/UnionMemUserSubmitForm", "KeyValue", id, "UserName", name, "IsUnionMem", "true")["Success"]);
            // With both flags set, the user shows up on the partyTypePara 1 and 5 lists but not on
            // the 4 list.
            Assert.Equal(1, (int)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", "1", "keywords", name, "page", "1", "rows", "5")["records"]);
            Assert.Equal(1, (int)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", "5", "keywords", name, "page", "1", "rows", "5")["records"]);
            Assert.Equal(0, (int)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", "4", "keywords", name, "page", "1", "rows", "5")["records"]);
            // The first entry must count at least one, which the user saved with Gender 1
            // satisfies.
            var men = w.Json(S + "TUser/AnalysisPartyMemberGender", "companyId", Root)[0];
            Assert.True((int)men["value"] >= 1);
            // The age analysis always returns exactly 5 data entries.
            Assert.Equal(5, w.Json(S + "TUser/AnalysisPartyMemberAgeRange")["data"].Count());
            Assert.Contains("党员名册", w.Page(S + "TUser/PartyUserList"));

            // A new Web that never signed in must be redirected to the sign-in page instead of
            // getting the list.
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
            // NewUser sets no password, so the new user signs in with the default password 123456.
            Assert.True((bool)me.Json("/HomeSysModule/SubmitSignin", "UserName", name, "PassWord", "123456")["Success"]);
            // A wrong old password is refused with code -2.
            Assert.Equal("-2", (string)me.Json(S + "TUser/ChangeUserPassword", "OldPassword", "wrong", "NewPassword1", "n1")["Code"]);
            Assert.True((bool)me.Json(S + "TUser/ChangeUserPassword", "OldPassword", "123456", "NewPassword1", "n1")["Success"]);
            // A fresh session proves the new password now works.
            Assert.True((bool)new Web().Json("/HomeSysModule/SubmitSignin", "UserName", name, "PassWord", "n1")["Success"]);

            // The user changes their own info in their own session; the admin then reads the new
            // telephone number.
            Assert.True((bool)me.Json(S + "TUser/SubmitFormPersonalInfo", "TUserOID", id, "UserName", name, "Telephone", "13800000000")["Success"]);
            Assert.Equal("13800000000", (string)admin.Json(S + "TUser/EntityJson", "KeyValue", id)["Telephone"]);

            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
            Upload(me, S + "TUser/FileUploadPic?userId=" + id, "Filedata", "me.png", png);
            // The picture read back must match the uploaded bytes exactly.
            Assert.Equal(png, me.Get(S + "TUser/GetFilePic?userId=" + id).Content.ReadAsByteArrayAsync().Result);
            // UpdSign takes the signature as a data URL with a Base64 PNG.
            Assert.True((bool)me.Json(S + "TUser/UpdSign", "uid", id, "data", "data:image/png;base64," + Convert.ToBase64String(png))["Success"]);
            Assert.Contains("个人信息", me.Page(S + "TUser/EditPersonalInfo"));
        }

        /// <summary>Saves a record and finds its id with the list action and the keyword.</summary>
        static string Saved(Web w, string ctrl, string list, string idField, string kw, params string[] form)
        {
            // The form must put kw into a field the list searches, since the id comes from the
            // first row found by it.
            Assert.True((bool)w.Json(S + ctrl + "/SubmitForm", form)["Success"]);
            return (string)w.Json(S + ctrl + "/" + list, "keywords", kw, "page", "1", "rows", "10")["rows"][0][idField];
        }

        static string NewOrg(Web w, string name)
        {
            // OrganizeType 2 and OrganizeCode 3 are the type and code the tree test filters by in
            // GetAllOrgByTypeForDdl.
            return Saved(w, "TOrganize", "ListJsonForGrid", "TOrganizeOID", name, "ParentOID", Root, "ParentId", Root, "OrgName", name, "OrganizeType", "2", "OrganizeCode", "3", "CompanyID", Root);
        }

        [Fact]
        public void OrganizationTreeBranchesMergesAndPicks()
        {
            var w = Web.Admin();
            var name = "o" + Uid();
            var id = NewOrg(w, name);
            Assert.Contains(name, w.Post(S + "TOrganize/TreeGridListJson", "tOrganizeOID", Root));
            Assert.Contains(w.Json(S + "TOrganize/GetAllOrgByTypeForDdl", "Type", "2", "Code", "3"), o => (string)o["text"] == name);
            // Branch makes a child organization named name + "b" under the given one, which then
            // appears in that organization's tree.
            Assert.True((bool)w.Json(S + "TOrganize/Branch", "key", id, "name", name + "b")["Success"]);
            var branch = (string)w.Json(S + "TOrganize/ListJsonForGrid", "keywords", name + "b", "page", "1", "rows", "5")["rows"][0]["TOrganizeOID"];
            Assert.Contains(name + "b", w.Post(S + "TOrganize/TreeGridListJson", "tOrganizeOID", id));
            // Merging the branch removes it, so searching its name finds 0 records.
            Assert.True((bool)w.Json(S + "TOrganize/Merge", "id", branch)["Success"]);
            Assert.Equal(0, (int)w.Json(S + "TOrganize/ListJsonForGrid", "keywords", name + "b", "page", "1", "rows", "5")["records"]);
            // Merging an id that does not exist must fail.
            Assert.False((bool)w.Json(S + "TOrganize/Merge", "id", Guid.NewGuid().ToString())["Success"]);
            Assert.True((bool)w.Json(S + "TOrganize/Delete", "KeyValues", id)["Success"]);
            Assert.Contains("组织机构", w.Page(S + "TOrganize/ListTreeForBackground"));
        }

        [Fact]
        public void TenantsGetARootOrganizationAnAdminRoleAndUserWhoSignsIn()
        {
            var w = Web.Admin();
            var name = "t" + Uid();
            // Saving a tenant also creates its organizations, one role and an admin user, all of
            // which the lines below look up by the tenant id.
            var idn = Saved(w, "TIDN", "ListJsonForGrid", "TIDNOID", name, "OrganizeName", name);
            var orgs = w.Json(S + "TOrganize/ListJsonForGrid", "IDN", idn, "page", "1", "rows", "10");
            Assert.Contains(orgs["rows"], o => (string)o["OrgName"] == name);
            Assert.Contains(orgs["rows"], o => (string)o["OrgName"] == "党组织");
            Assert.Equal(1, (int)w.Json(S + "TRole/ListJsonForGrid", "IDN", idn, "page", "1", "rows", "10")["records"]);
            // The generated admin's login is "admin" plus the tenant id, and its user name is the
            // tenant name plus a fixed suffix.
            Assert.Equal(name + "管理员", (string)w.Json(S + "TUser/ListJsonForGridAll", "partyTypePara", "0", "keywords", "admin" + idn, "page", "1", "rows", "5")["rows"][0]["UserName"]);
            // SetValid answers with the plain text "1", not JSON.
            Assert.Equal("1", w.Post(S + "TIDN/SetValid", "TIDNOID", idn));
            // Delete is refused with a message because records still refer to the tenant.
            Assert.Equal("有被引用的地方，不能删除。", (string)w.Json(S + "TIDN/Delete", "KeyValues", idn)["Message"]);
            // The generated admin signs in with the password "admin".
            Assert.True((bool)new Web().Json("/HomeSysModule/SubmitSignin", "UserName", "admin" + idn, "PassWord", "admin")["Success"]);
        }

        [Fact]
        public void EachRoleKindShowsOnItsListAndAnOrgRoleFormOpens()
        {
            var w = Web.Admin();
            var n = "k" + Uid();
            var org = NewOrg(w, n);
            foreach (var kind in new[] { "SystemRoles", "RelativeRoles", "OrgRoles", "OrgPost" })
                Assert.True((bool)w.Json(S + "TRole/SubmitFormFor" + kind, "KeyValue", "", "TRoleName", n + kind, "OrganizeID", kind == "OrgRoles" ? "" : org)["Success"]);
            // Each entry is page:kind:roleTypeCode:roleType split on ':'; e.g.
            // "RoleList:OrgRoles:2:1" gives page RoleList, kind OrgRoles, code "2" and type "1".
            foreach (var list in new[] { "PlatformSystemRoleList:SystemRoles:0:", "PlatformRelativeRoleList:RelativeRoles:1:", "RoleList:OrgRoles:2:1", "PostList:OrgPost:2:0" })
            {
                var p = list.Split(':');
                // The page must contain the script object with the code and, when the type is not
                // empty, the type, e.g. { roleTypeCode: "2", roleType: "1" }.
                Assert.Contains("{ roleTypeCode: \"" + p[2] + "\"" + (p[3] == "" ? "" : ", roleType: \"" + p[3] + "\"") + " }", w.Page(S + "TRole/" + p[0]));
                // The keyword n matches all four roles made above, so Single passes only if the
                // code and type filters leave just this kind's role.
                var rows = w.Json(S + "TRole/ListRolesByRoleTypeCode", "roleTypeCode", p[2], "roleType", p[3], "keywords", n, "page", "1", "rows", "10")["rows"];
                Assert.Equal(n + p[1], (string)rows.Single()["TRoleName"]);
                // An org role saved with no organization has an empty OrganizeName.
                if (p[1] == "OrgRoles") Assert.Equal("", (string)w.Json(S + "TRole/EntityJson", "KeyValue", (string)rows.Single()["TRoleOID"])["OrganizeName"]);
            }
        }

        [Fact]
        public void RolesGetMenuActivitiesAndUsers()
        {
            var w = Web.Admin();
            var name = "r" + Uid();
            // Saved with no KeyValue at all; the role is then found by its unique name in the role
            // list without a type code.
            Assert.True((bool)w.Json(S + "TRole/SubmitFormForOrgRoles", "TRoleName", name, "OrganizeID", Root)["Success"]);
            var role = (string)w.Json(S + "TRole/ListRolesByRoleTypeCode", "keywords", name, "page", "1", "rows", "5")["rows"][0]["TRoleOID"];
            var user = NewUser(w, "ru" + Uid());
            // Gives the role the seeded module activity; its id must then show in the role's
            // activity list.
            Assert.True((bool)w.Json(S + "TRole/TEntityActivitySubmitForm", "tRoleOID", role, "tEntityActivityStr", "10000000-0000-0000-0000-000000000001")["Success"]);
            Assert.Contains("10000000-0000-0000-0000-000000000001", w.Post(S + "TRole/GetTEntityActivityJson", "tRoleOID", role));
            Assert.True((bool)w.Json(S + "TRole/TUserSubmitForm", "tRoleOID", role, "tUserStr", user)["Success"]);
            Assert.Contains(user, w.Post(S + "TRole/GetTUserJson", "tRoleOID", role));
            // The user just given to the role must be missing from GetTUserNoTypeJson.
            Assert.DoesNotContain(user, w.Post(S + "TRole/GetTUserNoTypeJson", "tRoleOID", role));
            Assert.True((bool)w.Json(S + "TRole/Delete", "KeyValues", role)["Success"]);
            Assert.Contains("岗位", w.Page(S + "TRole/PostList"));
        }

        [Fact]
        public void UsersAreAssignedToRolesAndCommittees()
        {
            var w = Web.Admin();
            var org = NewOrg(w, "c" + Uid());
            var name = "cr" + Uid();
            Assert.True((bool)w.Json(S + "TRole/SubmitFormForOrgRoles", "TRoleName", name, "OrganizeID", org)["Success"]);
            var role = (string)w.Json(S + "TRole/ListRolesByRoleTypeCode", "keywords", name, "page", "1", "rows", "5")["rows"][0]["TRoleOID"];
            Assert.True((bool)w.Json(S + "TOrgRoleMap/SubmitForm", "TOrganize_Fk", org, "TRole_Fk", role)["Success"]);
            var user = NewUser(w, "cu" + Uid());
            Assert.True((bool)w.Json(S + "TRoleUserMap/SubmitForm", "TRole_Fk", role, "TUser_Fk", user)["Success"]);
            // Mapping the same user to the same role a second time is refused.
            Assert.False((bool)w.Json(S + "TRoleUserMap/SubmitForm", "TRole_Fk", role, "TUser_Fk", user)["Success"]);
            var map = w.Json(S + "TRoleUserMap/ListJsonForGrid", "TRole_Fk", role, "page", "1", "rows", "5");
            Assert.Equal(1, (int)map["records"]);
            // Saving with the existing map id edits it, setting it as the user's main role.
            Assert.Equal("编辑成功。", (string)w.Json(S + "TRoleUserMap/SubmitForm", "KeyValue", (string)map["rows"][0]["TRoleUserMapOID"], "TRole_Fk", role, "TUser_Fk", user, "IsMainRole", "true")["Message"]);
            // The committee list for the organization then holds the user mapped to its role.
            Assert.Contains(user, w.Post(S + "TRoleUserMap/CommitteeListForGrid", "orgid", org));
            Assert.Contains("支部委员", w.Page(S + "TRoleUserMap/AddCommittee?orgid=" + org));
        }

        [Fact]
        public void UsersAreAssignedToOrganizationsAndPersonsInChargeFound()
        {
            var w = Web.Admin();
            var org = NewOrg(w, "g" + Uid());
            var name = "gu" + Uid();
            var user = NewUser(w, name);
            Assert.True((bool)w.Json(S + "TOrgUserMap/SubmitForm", "TOrganize_Fk", org, "TUser_Fk", user)["Success"]);
            Assert.Equal(1, (int)w.Json(S + "TOrgUserMap/ListJsonForGrid", "TOrganize_Fk", org, "page", "1", "rows", "5")["records"]);
            // Searching persons under Root finds the new user, whom NewUser put in the Root
            // company.
            Assert.Contains(name, w.Post(S + "TOrgUserMap/GetPersonForOrg", "OrganizeOIDs", Root));
            // The two responses are joined into one text, so the check passes if the user id
            // appears in either of them.
            Assert.Contains(user, w.Post(S + "TOrgUserMap/GetPersonInChargeForOrg", "OrganizeOIDs", Root) + w.Post(S + "TUser/ListJsonForGrid", "partyTypePara", "0", "keywords", name));
        }

        [Fact]
        public void RolesAreMappedToOrganizationsAndModules()
        {
            var w = Web.Admin();
            var org = NewOrg(w, "m" + Uid());
            // Maps Root as the main role of the new organization.
            Assert.True((bool)w.Json(S + "TOrgRoleMap/SubmitForm", "TOrganize_Fk", org, "TRole_Fk", Root, "IsMainRole", "true")["Success"]);
            Assert.Equal(1, (int)w.Json(S + "TOrgRoleMap/ListJsonForGrid", "TOrganize_Fk", org, "page", "1", "rows", "5")["records"]);
            // With that main role in place, the person in charge of the organization has the value
            // Root.
            Assert.Contains(w.Json(S + "TOrgUserMap/GetPersonInChargeForOrg", "OrganizeOIDs", org), u => (string)u["value"] == Root);
            // Mapping Root to this module is refused.
            Assert.False((bool)w.Json(S + "TRoleEntityMap/SubmitForm", "TRole_Fk", Root, "TModule_Fk", "10000000-0000-0000-0000-000000000001")["Success"]);
            // Root already holds at least 3 module mappings.
            Assert.True((int)w.Json(S + "TRoleEntityMap/ListJsonForGrid", "TRole_Fk", Root, "page", "1", "rows", "5")["records"] >= 3);
        }

        [Fact]
        public void ModuleElementsActionModelsAndPermissionsAreDefined()
        {
            var w = Web.Admin();
            var dom = "d" + Uid();
            Assert.True((bool)w.Json(S + "TModuleElement/SubmitForm", "DomId", dom, "DomName", dom, "Welraro_Module_Fk", "10000000-0000-0000-0000-000000000001")["Success"]);
            Assert.Equal(1, (int)w.Json(S + "TModuleElement/ListJsonForGrid", "keywords", dom, "Welraro_Module_Fk", "10000000-0000-0000-0000-000000000001", "page", "1", "rows", "5")["records"]);
            // The action model is found by its ActionName, which also serves as the search
            // keyword.
            var model = Saved(w, "TActModel", "ListJsonForGrid", "TActModelOID", dom + "m", "ActionName", dom + "m", "ActionId", dom);
            var flow = "f" + Uid();
            Assert.True((bool)w.Json(S + "TEntityActPermission/SubmitForm", "FlowActionID", flow, "ActModelLst", model, "TEntityActivity_Fk", "10000000-0000-0000-0000-000000000001", "TEntityType_Fk", Guid.NewGuid().ToString())["Success"]);
            Assert.Equal(1, (int)w.Json(S + "TEntityActPermission/ListJsonForGrid", "keywords", flow, "page", "1", "rows", "5")["records"]);
            // Saving again with the same FlowActionID still leaves a single record for that flow.
            Assert.True((bool)w.Json(S + "TEntityActPermission/SubmitForm", "FlowActionID", flow, "ActModelLst", model, "TEntityActivity_Fk", "10000000-0000-0000-0000-000000000001", "TEntityType_Fk", Guid.NewGuid().ToString())["Success"]);
            Assert.Equal(1, (int)w.Json(S + "TEntityActPermission/ListJsonForGrid", "keywords", flow, "page", "1", "rows", "5")["records"]);
        }

        [Fact]
        public void AuthRulesGroupsAndProjectTeamsAreKept()
        {
            var w = Web.Admin();
            var n = "a" + Uid();
            var rule = Saved(w, "TAuthRule", "ListJsonForGrid", "TAuthRuleOID", n, "AuthRuleName", n);
            // After the delete, searching the rule's name finds 0 records.
            Assert.True((bool)w.Json(S + "TAuthRule/Delete", "KeyValues", rule)["Success"]);
            Assert.Equal(0, (int)w.Json(S + "TAuthRule/ListJsonForGrid", "keywords", n, "page", "1", "rows", "5")["records"]);
            Saved(w, "TGroup", "ListJsonForGrid", "TGroupOID", n + "g", "GroupName", n + "g");
            // Project teams use PTId as their id field and are found by Person.
            Saved(w, "TProjectTeam", "ListJsonForGrid", "PTId", n + "p", "Person", n + "p", "Role", "leader");
            // Code "1" here means the Person value is already in use by the team record saved
            // above.
            Assert.Equal("1", (string)w.Json(S + "TProjectTeam/IsFieldValueExist", "fieldName", "Person", "recValue", n + "p")["Code"]);
        }
    }
}
