/*
 * Drives SysModule's list pages the way a browser does. NewForm scrapes a page's 新增 link. Submit
 * turns that link's query into a field list with prefilled values, lays the test's own values over
 * it and posts the result to the controller's SubmitForm. Id reads a record's key back from a
 * list. The tests check which pages offer no 新增 form, then add two records through each form and
 * find them in its list. The mapping test first builds organizations, roles and a user whose keys
 * feed the mapping forms. Each test works in its own admin session, so records it creates are
 * visible to its later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

using static ZalraRen.Tests.Web;

namespace ZalraRen.Tests
{
    /// <summary>The 新增 link of SysModule's lists opens a form with the fields its SubmitForm reads, and what it saves is listed.</summary>
    public class SysModuleAddFormsTests
    {
        /// <summary>
        /// Root is passed as ParentOID, ParentId and CompanyID of new organizations, and as the
        /// role in the duplicate-menu check.
        /// </summary>
        const string S = "/SysModule/", Root = "00000000-0000-0000-0000-000000000001";

        /// <summary>The page's 新增 link.</summary>
        static string NewForm(Web w, string page)
        {
            // The page writes the link either as _new: "…" or as add = "…". Groups[1] is the
            // relative address, such as Form?fields=A,B&AOID=x, or an empty string when neither
            // pattern appears.
            return Regex.Match(w.Page(S + page), "(?:_new: |add = )\"(Form\\?fields=[^\"]*)\"").Groups[1].Value;
        }

        /// <summary>Opens the page's 新增 form and saves it as the form does: its fields, those the address gives filled, the typed ones.</summary>
        static string Submit(Web w, string page, params string[] typed)
        {
            // Substring(5) drops "Form?", then each &-part splits at = into name and value, so
            // Form?fields=A,B&AOID=x becomes {fields: "A,B", AOID: "x"}. A repeated name would
            // make ToDictionary throw.
            var q = NewForm(w, page).Substring(5).Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
            // KeyValue goes out empty, which the "新增成功。" checks expect to mean a new record.
            var form = new List<string> { "KeyValue", "" };
            foreach (var f in q["fields"].Split(','))
            {
                // typed holds name/value pairs, so the value sits right after the name found here.
                int i = Array.IndexOf(typed, f);
                // A typed value wins, then a value the link itself carries (such as a fresh
                // TAuthRuleOID), else an empty string. Fields are posted in the order the link
                // lists them.
                form.AddRange(new[] { f, i >= 0 ? typed[i + 1] : q.ContainsKey(f) ? q[f] : "" });
            }
            // The controller is the first segment of the page path, so TRole/RoleList posts to
            // /SysModule/TRole/SubmitForm.
            return (string)w.Json(S + page.Split('/')[0] + "/SubmitForm", form.ToArray())["Message"];
        }

        /// <summary>
        /// Appends page 1 of 10 rows to the filter pairs and returns the id field of the first row.
        /// A list with no rows makes the [0] index throw, so the filter must find the record just
        /// made.
        /// </summary>
        static string Id(Web w, string list, string id, params string[] form)
        {
            return (string)w.Json(S + list, form.Concat(new[] { "page", "1", "rows", "10" }).ToArray())["rows"][0][id];
        }

        [Fact]
        public void EntityPagesAddTwoRecordsFromTheirNewForms()
        {
            var w = Web.Admin();
            // These pages must show "_new: false", meaning no 新增 form. A path starting with / is
            // used as it stands; the others sit under /SysModule/.
            foreach (var p in new[] { "TRole/RoleList", "TEntityWorkItem/FlowAdminOperation", "TRole/PlatformRelativeRoleList", "TRole/PlatformSystemRoleList", "TRole/PostList",
                "TOrganize/ListTreePartyCommittee", "TOrganize/ListTreePartyMember", "TRoleUserMap/AddCommittee", "/OAModule/OA_Seal/QueryListForAll", "/OAModule/OA_Seal/QueryListForRelativeMe" })
                Assert.Contains("_new: false", w.Page(p.StartsWith("/") ? p : S + p));
            // ListForDocNum must link exactly the same organization form as the background tree
            // page.
            Assert.Equal(NewForm(w, "TOrganize/ListTreeForBackground"), NewForm(w, "TOrganize/ListForDocNum"));
            // A field list ending in "&Name=" means the link goes on with that field's fresh value
            // after the =.
            var pages = new[] {
                // page, its 新增 form's fields, the field given the record's name, more typed values
                new[] { "TActModel/Index", "ActionId,ActionName,ObjectType,ActionClass,IsUsed,ActMethod", "ActionName", "IsUsed", "true" },
                new[] { "TAuthRule/Index", "TAuthRuleOID,AuthRuleName,TAuthRule_Flag,Condition&TAuthRuleOID=", "AuthRuleName", "TAuthRule_Flag", "true" },
                new[] { "TGroup/Index", "TGroupOID,GroupName,UnitType,TargetTableName,LinkField_Fk,IDN,GroupUnit,Sys_Creater,Sys_CreateTime,TGroup_Flag,TGroup_ActiveFlag&TGroupOID=", "GroupName", "UnitType", "部门" },
                new[] { "TProjectTeam/Index", "PTId,Entity,EntityType,Role,Person,Version,PSureDate,FinishedTime,FEntity,FEntityType&PTId=", "Entity", "PSureDate", "2024-05-01" },
                new[] { "TEntityWorkItemOpinion/Index", "Title,OpinionType,Opinion,IsAgree,Entity,EntityType,Activity,EntityWorkItemStatusCode,Role,RoleName,OpePerson,OpePersonName,StartTime,EndTime,Version,IsValid,WorkItemId,proceIntId,EntityWorkItemId,TEntityWorkItemOpinio_Flag,TEntityWorkItemOpinio_Active", "Title", "IsAgree", "1" },
                new[] { "TOrganize/ListTreeForBackground", "ParentOID,ParentId,OrgName,OrganizeType,OrganizeCode,OrganizeLevel,CompanyID,TOrganizeExtDESC,TelephoneNO,Fax,EMail,WEBAddress,Address,PostCode,Contacter,VorgType,AreaCode,TradeType,ORGStyle,ORGKind,JuridicalPerson,LiscenseNO,EnrollAddr,BankName,BankAccountNO,TaxNO,TaxRate,InvoiceHeader,MoneyType,ForeignName,SubjectNO,CreditClass",
                    "OrgName", "ParentOID", Root, "ParentId", Root, "CompanyID", Root },
            };
            foreach (var p in pages)
            {
                // StartsWith leaves room for the fresh value after a trailing "&Name=", which
                // differs each time the page is opened.
                Assert.StartsWith("Form?fields=" + p[1], NewForm(w, p[0]));
                // Both records share this prefix, so one keywords search returns exactly them.
                string name = "新" + U();
                foreach (var n in new[] { name + "甲", name + "乙" })
                    Assert.Equal("新增成功。", Submit(w, p[0], new[] { p[2], n }.Concat(p.Skip(3)).ToArray()));
                var rows = w.Json(S + p[0].Split('/')[0] + "/ListJsonForGrid", "keywords", name, "page", "1", "rows", "10")["rows"];
                // Ordinal ordering puts 乙 (U+4E59) before 甲 (U+7532), hence the expected order.
                // Equal also requires the search to return these two rows and no others.
                Assert.Equal(new[] { name + "乙", name + "甲" }, rows.Select(r => (string)r[p[2]]).OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void MappingPagesAddTwoRecordsFromTheirNewForms()
        {
            var w = Web.Admin();
            string name = "映" + U();
            // Creates an organization under Root through the same 新增 form, then finds its key by
            // name.
            Func<string, string> org = n =>
            {
                Assert.Equal("新增成功。", Submit(w, "TOrganize/ListTreeForBackground", "OrgName", n, "ParentOID", Root, "ParentId", Root, "CompanyID", Root));
                return Id(w, "TOrganize/ListJsonForGrid", "TOrganizeOID", "keywords", n);
            };
            var orgs = new[] { org(name + "甲"), org(name + "乙") };
            Func<string, string> role = n =>
            {
                // Each role is created under the first organization and then found in the role
                // list by name.
                Assert.True((bool)w.Json(S + "TRole/SubmitFormForOrgRoles", "TRoleName", n, "OrganizeID", orgs[0])["Success"]);
                return Id(w, "TRole/ListRolesByRoleTypeCode", "TRoleOID", "keywords", n);
            };
            var roles = new[] { role(name + "甲"), role(name + "乙") };
            // The user is added through TUser/SubmitForm directly, then looked up with
            // partyTypePara 0 and the same name.
            Assert.True((bool)w.Json(S + "TUser/SubmitForm", "UserName", name, "DomainName", name, "Gender", "1", "CompanyID", Root)["Success"]);
            string user = Id(w, "TUser/ListJsonForGrid", "TUserOID", "partyTypePara", "0", "keywords", name);
            var pages = new[] {
                // page, its 新增 form's fields, the field both records share and its value, the field they differ in and its two values
                new[] { "TRoleUserMap", "IsMainRole,TRole_Fk,TUser_Fk", "TUser_Fk", user, "TRole_Fk", roles[0], roles[1] },
                new[] { "TOrgUserMap", "TOrganize_Fk,TUser_Fk", "TUser_Fk", user, "TOrganize_Fk", orgs[0], orgs[1] },
                new[] { "TOrgRoleMap", "IsMainRole,TOrganize_Fk,TRole_Fk", "TOrganize_Fk", orgs[0], "TRole_Fk", roles[0], roles[1] },
                new[] { "TRoleEntityMap", "TRoleModuleMapOID,TRoleModuleMap_Flag,TModule_Fk,TRole_Fk&TRoleModuleMapOID=", "TRole_Fk", roles[0], "TModule_Fk",
                    "05000000-0000-0000-0000-000000000701", "05000000-0000-0000-0000-000000000702" },
            };
            foreach (var p in pages)
            {
                Assert.StartsWith("Form?fields=" + p[1], NewForm(w, p[0] + "/Index"));
                // The two posts differ only in the field named by p[4], so the shared record is
                // paired with two different roles, organizations or modules.
                Assert.Equal("新增成功。", Submit(w, p[0] + "/Index", p[2], p[3], p[4], p[5]));
                Assert.Equal("新增成功。", Submit(w, p[0] + "/Index", p[2], p[3], p[4], p[6]));
                // The list is filtered by the shared field and read as raw text, so the checks
                // only require both differing keys to appear somewhere in it.
                var list = w.Post(S + p[0] + "/ListJsonForGrid", p[2], p[3], "page", "1", "rows", "10");
                Assert.Contains(p[5], list);
                Assert.Contains(p[6], list);
            }
        }

        [Fact]
        public void AMenuTheRoleAlreadyHasIsNotAddedAgainFromTheNewForm()
        {
            var w = Web.Admin();
            // A role and module pair the role already holds must come back with the
            // association-exists failure instead of 新增成功。
            Assert.Equal("操作失败：关联表中有该项关联数据", Submit(w, "TRoleEntityMap/Index", "TRoleModuleMap_Flag", "true", "TModule_Fk", "10000000-0000-0000-0000-000000000001", "TRole_Fk", Root));
        }
    }
}
