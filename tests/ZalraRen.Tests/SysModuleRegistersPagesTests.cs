/*
 * Integration tests drive the running program over HTTP through Web, signing in as admin or as a
 * freshly added user, posting form fields to SysModule actions and reading the JSON they return.
 * Each test names its records with a random eight-character mark, so its searches find only what
 * it added in the shared database. NewUser and Listed wrap the add-and-find and the
 * count-by-register calls that the tests repeat. Within a test the steps depend on each other: a
 * later assertion reads state that the earlier posts left behind.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZalraRen.Tests
{
    /// <summary>The member registers, merging organizations, giving a role menus and users,
    /// the personal pages and the person picker, through the actions their pages call.</summary>
    public class SysModuleRegistersPagesTests
    {
        /// <summary>
        /// Root is sent as CompanyID for every new user and as the parent key for a new branch; the
        /// merge test expects merged users to land on it and merging it to fail.
        /// </summary>
        const string Root = "00000000-0000-0000-0000-000000000001";
        const string S = "/SysModule/";

        /// <summary>
        /// The user is added, then found again by searching register 0 for its name; row 0 is taken
        /// as the new user, which holds only because the name is unique. The personal-page test
        /// signs in with 123456, so that is the password new users get here.
        /// </summary>
        static string NewUser(Web w, string name)
        {
            Assert.True((bool)w.Json(S + "TUser/SubmitForm", "UserName", name, "DomainName", name, "Gender", "1", "CompanyID", Root)["Success"]);
            return (string)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", "0", "keywords", name, "page", "1", "rows", "5")["rows"][0]["TUserOID"];
        }

        /// <summary>
        /// The grid's "records" total for one register filtered by name, so it is 0 or 1 for a
        /// unique name.
        /// </summary>
        static int Listed(Web w, int register, string name)
        {
            return (int)w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", register.ToString(), "keywords", name, "page", "1", "rows", "5")["records"];
        }

        [Fact]
        public void EachRegisterAddsEditsListsAndTakesOffAMember()
        {
            var w = Web.Admin();
            // The menu is fetched once and must offer every register's list page.
            var menu = w.Post("/HomeSysModule/LoadAccordionMenu");
            // register number, list page, add action and its field, edit action, a field the edit keeps
            var regs = new[] {
                new[] { "2", "OtherPartyUserList", "OtherPartyUpd", "PartyType", "OtherPartySubmitForm", "Telephone" },
                new[] { "3", "YouthShookBrigadeUserList", "YouthShookBrigadeUpd", "IsYouthCommandos", "YouthShookBrigadeUserSubmitForm", "IsYouthCommandos" },
                new[] { "4", "ReserveUserList", "ReserveUserUpd", "IsReserve", "ReserveUserSubmitForm", "IsReserve" },
                new[] { "5", "UnionMemUserList", "UnionMemUpd", "IsUnionMem", "UnionMemUserSubmitForm", "CalendarBirth" },
                new[] { "1", "PartyUserList", "PartyUpd", "IsRPCPartyMem", "PartyUserSubmitForm", "Telephone" } };
            // Per register: the user starts unlisted, is added, is counted once, has one field
            // edited and read back, is taken off, and is counted zero again.
            foreach (var r in regs)
            {
                int n = int.Parse(r[0]);
                var name = "r" + Guid.NewGuid().ToString("N").Substring(0, 8);
                var id = NewUser(w, name);
                Assert.Contains(r[1], menu);
                Assert.Equal(0, Listed(w, n, name));
                // The other-party register is joined by setting PartyType to 2; the rest set their
                // own flag true with PartyType 1, so the reserve register sends IsReserve=true,
                // PartyType=1.
                var flag = r[3] == "PartyType" ? new[] { "PartyType", "2" } : new[] { r[3], "true", "PartyType", "1" };
                Assert.Equal("新增成功。", (string)w.Json(S + "TUser/" + r[2], new[] { "KeyValue", id }.Concat(flag).ToArray())["Message"]);
                Assert.Equal(1, Listed(w, n, name));
                var value = r[5] == "Telephone" ? "010-3030" : r[5] == "CalendarBirth" ? "1976-05-04" : "true";
                // When the edited field is the flag itself, the flag's first pair is skipped so it
                // is not sent twice: the reserve register sends KeyValue, id, IsReserve, true,
                // PartyType, 1.
                Assert.Equal("编辑成功。", (string)w.Json(S + "TUser/" + r[4], new[] { "KeyValue", id, r[5], value }.Concat(flag.Skip(r[5] == r[3] ? 2 : 0)).ToArray())["Message"]);
                var row = w.Json(S + "TUser/ListJsonForGrid", "partyTypePara", r[0], "keywords", name, "page", "1", "rows", "5")["rows"][0];
                // A case-insensitive prefix check, so "true" matches "True" and "1976-05-04"
                // matches a date followed by a time.
                Assert.StartsWith(value.ToLower(), ((string)row[r[5]]).ToLower());
                // Taking off reuses the add action with the flag in the query string: false, or an
                // empty PartyType for the other-party register.
                Assert.True((bool)w.Json(S + "TUser/" + r[2] + "?" + r[3] + "=" + (r[3] == "PartyType" ? "" : "false"), "KeyValue", id)["Success"]);
                Assert.Equal(0, Listed(w, n, name));
                // Each list page names its edit form, e.g. ReserveUserList gives ReserveUserEdit.
                Assert.Contains("_form: '" + r[1].Replace("List", "Edit") + "'", w.Page(S + "TUser/" + r[1]));
            }
            // An unknown key makes the action fail with the failure-message prefix rather than a
            // server error.
            Assert.StartsWith("操作失败：", (string)w.Json(S + "TUser/ReserveUserUpd", "KeyValue", "nobody", "IsReserve", "true")["Message"]);
        }

        [Fact]
        public void MergingAnOrganizationMovesItsUsersToItsParent()
        {
            var w = Web.Admin();
            var name = "m" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // A branch is added under Root; it and its user are found again by the unique name.
            Assert.True((bool)w.Json(S + "TOrganize/Branch", "key", Root, "name", name)["Success"]);
            var org = (string)w.Json(S + "TOrganize/ListJsonForGrid", "keywords", name, "page", "1", "rows", "5")["rows"][0]["TOrganizeOID"];
            var user = NewUser(w, name + "u");
            Assert.True((bool)w.Json(S + "TUser/TOrganizeSubmitForm", "tUserOID", user, "tOrganizeStr", org)["Success"]);
            Assert.True((bool)w.Json(S + "TOrganize/Merge", "id", org)["Success"]);
            Assert.Equal(Root, (string)w.Json(S + "TUser/GetTOrganizeJson", "tUserOID", user).Single()["Item1"]);
            Assert.Equal(0, (int)w.Json(S + "TOrganize/ListJsonForGrid", "keywords", name, "page", "1", "rows", "5")["records"]);
            // Root has no parent, so merging it must be refused with this exact message.
            Assert.Equal("操作失败：the organization has no parent to merge into", (string)w.Json(S + "TOrganize/Merge", "id", Root)["Message"]);
            Assert.Contains("Merge?id={}", w.Page(S + "TOrganize/ListTreeForBackground"));
        }

        [Fact]
        public void ARoleIsGivenMenusAndUsersFromWhatItMayStillBeGiven()
        {
            var w = Web.Admin();
            var name = "role" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True((bool)w.Json(S + "TRole/SubmitFormForRelativeRoles", "TRoleName", name, "RoleCode", name)["Success"]);
            var role = (string)w.Json(S + "TRole/ListRoleJsonForGrid", "keywords", name, "page", "1", "rows", "5")["rows"][0]["TRoleOID"];
            // The menu item is chosen from what the role may still be given, found by its display
            // text.
            var act = (string)w.Json(S + "TRole/GetTEntityActivityNoTypeJson", "tRoleOID", role).First(a => (string)a["text"] == "民主党派名册")["id"];
            var user = NewUser(w, name + "u");
            Assert.Contains(w.Json(S + "TRole/GetTUserNoTypeJson", "tRoleOID", role), u => (string)u["id"] == user);
            Assert.Equal("操作成功", (string)w.Json(S + "TRole/TEntityActivitySubmitForm", "tRoleOID", role, "tEntityActivityStr", act)["Message"]);
            Assert.Equal("操作成功", (string)w.Json(S + "TRole/TUserSubmitForm", "tRoleOID", role, "tUserStr", user)["Message"]);
            // After submitting, the role holds exactly the one menu and the one user given.
            Assert.Equal(act, (string)w.Json(S + "TRole/GetTEntityActivityJson", "tRoleOID", role).Single()["id"]);
            Assert.Equal(user, (string)w.Json(S + "TRole/GetTUserJson", "tRoleOID", role).Single()["id"]);
            // Given items must drop out of the still-available lists.
            Assert.DoesNotContain(w.Json(S + "TRole/GetTEntityActivityNoTypeJson", "tRoleOID", role), a => (string)a["id"] == act);
            Assert.DoesNotContain(w.Json(S + "TRole/GetTUserNoTypeJson", "tRoleOID", role), u => (string)u["id"] == user);
        }

        [Fact]
        public void UsersChangeTheirOwnInfoAndPasswordFromTheirPages()
        {
            var name = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var id = NewUser(Web.Admin(), name);
            // A second browser with its own cookies, so its session belongs to the new user, not
            // admin.
            var me = new Web();
            Assert.True((bool)me.Json("/HomeSysModule/SubmitSignin", "UserName", name, "PassWord", "123456")["Success"]);
            Assert.Contains("SubmitFormPersonalInfo", me.Page(S + "TUser/EditPersonalInfo"));
            Assert.Equal("操作成功", (string)me.Json(S + "TUser/SubmitFormPersonalInfo", "NativePlace", "江苏", "Telephone", "13900000030")["Message"]);
            Assert.Equal("江苏", (string)me.Json(S + "TUser/GetCurrentUserEntityJson")["NativePlace"]);
            Assert.Equal(name, (string)me.Json(S + "TUser/GetUserBasicInfo")["userName"]);
            // A wrong old password must be rejected before the right one is accepted.
            Assert.Equal("旧密码不一致，请核对", (string)me.Json(S + "TUser/ChangeUserPassword", "OldPassword", "wrong", "NewPassword1", "newpass")["Message"]);
            Assert.Equal("密码重置成功", (string)me.Json(S + "TUser/ChangeUserPassword", "OldPassword", "123456", "NewPassword1", "newpass")["Message"]);
            // A fresh browser proves the new password is what sign-in now checks.
            Assert.True((bool)new Web().Json("/HomeSysModule/SubmitSignin", "UserName", name, "PassWord", "newpass")["Success"]);
        }

        [Fact]
        public void ThePersonPickerShowsTheChosenPeople()
        {
            var w = Web.Admin();
            var name = "k" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var a = NewUser(w, name + "a");
            var b = NewUser(w, name + "b");
            // The shared prefix matches exactly the two users just added.
            Assert.Equal(2, w.Json(S + "TUser/GetUserByLetter", "letter", name).Count());
            var info = w.Json(S + "TUser/getPersonInfoByUserList", "userLists", a + "," + b);
            // Names are sorted because the order of the returned people is not asserted.
            Assert.Equal(new[] { name + "a", name + "b" }, info.Select(u => (string)u["userName"]).OrderBy(x => x));
        }
    }
}
