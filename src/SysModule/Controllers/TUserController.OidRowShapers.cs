/*
 * Three private helpers on the partial controller flatten one TUser entity into an anonymous row
 * object. The row carries the entity's stored fields plus display names looked up elsewhere. Each
 * helper resolves the creator and editor user names through _ITUserBll, the company name through
 * _ITOrganizeBll, and the work title and work status names through dictionary codes on
 * _TDicCfgBll; the first helper also resolves the party type name through _ITDicCfgBll. Nullable
 * dates become invariant-culture strings, or "" when unset. The helpers keep no state of their
 * own, so call order does not matter; each call makes up to five lookups, or six in the first
 * helper.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using Npoi.Mapper;
using Newtonsoft.Json;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public partial class TUserController : PublicController
    {
        #region 增删改操作
        #region 更改
        /// <summary>
        /// Builds the row with full timestamps on every nullable date, including birth and joining
        /// dates, so a CalendarBirth of 5 March 1990 14:30 comes out as "1990-03-05 14:30:00". An
        /// unset date gives "" rather than null, so readers always get a string.
        /// </summary>
        private object UserOidPartyTypeFullTimeRow(TUser entity) {
            // Starts empty so that a row with no recorded creator still carries a string, not
            // null.
            var CreaterUserIdName = "";
            // Only a non-empty id triggers a lookup; Guid.Empty leaves the name as "" and makes no
            // call.
            if (entity.CreateUserId != Guid.Empty) {
                // The id must resolve to an existing user, because UserName is read directly from
                // the lookup result with no null check.
                CreaterUserIdName = _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName;
            }
            // Follows the same pattern as the creator name: the value is "" unless an editor id is
            // present.
            var EditUserIdName = "";
            // When EditUserId is Guid.Empty, the name stays "" and no lookup is made.
            if (entity.EditUserId != Guid.Empty) {
                // As with the creator, a non-empty EditUserId that matches no user fails on the
                // UserName read, and the row is not built.
                EditUserIdName = _ITUserBll.FindEntityByGet(entity.EditUserId).UserName;
            }
            // The party type name appears only in this helper's output; it stays "" when no code
            // is stored.
            var TUserPartyTypeName = "";
            // WorkTitle and WorkStatus below skip their lookup only on null, but this check also
            // skips an empty string. A PartyType of "" therefore yields "" without calling the
            // dictionary.
            if (!string.IsNullOrEmpty(entity.PartyType)) {
                // Translates the stored code into its display name from the "TUserPartyType"
                // category via _ITDicCfgBll; the work title and status lookups below go through
                // _TDicCfgBll instead.
                TUserPartyTypeName = _ITDicCfgBll.getDicNamebyCode("TUserPartyType", entity.PartyType);
            }
            // InvariantInfo fixes the ':' time separator and the Gregorian calendar whatever the
            // thread's current culture is, so the date strings keep one shape across servers. Raw
            // codes sit beside their resolved names (WorkTitle and WorkTitleName, CompanyID and
            // CompanyName), so a reader gets both.
            var results = new {
                CreaterUserIdName = CreaterUserIdName,
                EditUserIdName = EditUserIdName,
                TUserPartyTypeName = TUserPartyTypeName,
                OID = entity.TUserOID,
                UserName = entity.UserName,
                UserCode = entity.UserCode,
                DomainName = entity.DomainName,
                Account = entity.Account,
                PartyBranch_FK = entity.PartyBranch_FK, //支部外键
                PartyBranchName = entity.PartyBranchName,
                FinancialNo = entity.FinancialNo,
                DeptID = entity.DeptID,
                DeptName = entity.DeptName,
                Specialism = entity.Specialism,
                IdentificationNo = entity.IdentificationNo,
                Gender = entity.Gender,
                Peoples = entity.Peoples,
                NativePlace = entity.NativePlace,
                CalendarBirth = entity.CalendarBirth.HasValue ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                GraduateSchool = entity.GraduateSchool,
                EduBackground = entity.EduBackground,
                Major = entity.Major,
                PoliticalStatus = entity.PoliticalStatus,
                JoinPartyTime = entity.JoinPartyTime.HasValue ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                FormalPartyMemberTime = entity.FormalPartyMemberTime.HasValue ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinWorkTime = entity.JoinWorkTime.HasValue ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinCompanyTime = entity.JoinCompanyTime.HasValue ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                PeopleType = entity.PeopleType,
                WorkTitle = entity.WorkTitle,
                WorkStatus = entity.WorkStatus,
                WorkTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                WorkStatusName = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                Telephone = entity.Telephone,
                Phone = entity.Phone,
                Address = entity.Address,
                Post = entity.Post,
                Pic = entity.Pic,
                PartyType = entity.PartyType,
                IsRPCPartyMem = entity.IsRPCPartyMem,
                PartyStage = entity.PartyStage,
                IsYouthLeague = entity.IsYouthLeague,
                IsUnionMem = entity.IsUnionMem,
                IsYouthCommandos = entity.IsYouthCommandos,
                IsReserve = entity.IsReserve,
                Sys_CreaterId = entity.Sys_CreaterId,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                TUser_Flag = entity.TUser_Flag,
                TUser_ActiveFlag = entity.TUser_ActiveFlag,
                CompanyID = entity.CompanyID,
                CompanyName = entity.CompanyID != default(Guid) ? _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName : "",
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                OrderNo = entity.OrderNo,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd
            };
            // The row is returned as object, so callers see only the property names chosen above.
            // Renaming one, such as OID, which carries TUserOID, changes what any serializer or
            // reflection-based reader of this row receives.
            return results;
        }

        /// <summary>
        /// This is the same mapping as UserOidPartyTypeFullTimeRow, except that birth, party-joining,
        /// full-membership, work-start and company-joining dates use "yyyy-MM-dd", which drops the
        /// time of day. There is also no TUserPartyTypeName. The audit timestamps (Sys_CreateTime,
        /// EditDate, CreateTime) still include the time.
        /// </summary>
        private object UserOidShortDateRow(TUser entity) {
            // Resolves the creator name for the short-date row by the same rules as the
            // full-timestamp helper; the id must belong to an existing user.
            var CreaterUserIdName = "";
            // Guid.Empty leaves the name as "" and skips the call to _ITUserBll.
            if (entity.CreateUserId != Guid.Empty) {
                // UserName is read straight off the lookup result, so an unknown id stops the row
                // from being built.
                CreaterUserIdName = _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName;
            }
            // Holds the editor name, which stays "" unless an editor id is stored.
            var EditUserIdName = "";
            // Skipping Guid.Empty avoids a lookup for rows that have no editor.
            if (entity.EditUserId != Guid.Empty) {
                // Reads UserName directly, as for the creator, so the user must exist.
                EditUserIdName = _ITUserBll.FindEntityByGet(entity.EditUserId).UserName;
            }
            // A JoinWorkTime of 1 July 2015 09:00 becomes "2015-07-01", while a Sys_CreateTime at
            // the same moment becomes "2015-07-01 09:00:00". WorkTitle and WorkStatus are checked
            // only for null, so an empty code still reaches the dictionary lookup. CompanyName is
            // "" whenever CompanyID equals default(Guid), which is the same value as Guid.Empty.
            var results = new {
                CreaterUserIdName = CreaterUserIdName,
                EditUserIdName = EditUserIdName,
                OID = entity.TUserOID,
                UserName = entity.UserName,
                UserCode = entity.UserCode,
                DomainName = entity.DomainName,
                Account = entity.Account,
                PartyBranch_FK = entity.PartyBranch_FK, //支部外键
                PartyBranchName = entity.PartyBranchName,
                FinancialNo = entity.FinancialNo,
                DeptID = entity.DeptID,
                DeptName = entity.DeptName,
                Specialism = entity.Specialism,
                IdentificationNo = entity.IdentificationNo,
                Gender = entity.Gender,
                Peoples = entity.Peoples,
                NativePlace = entity.NativePlace,
                CalendarBirth = entity.CalendarBirth.HasValue ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                GraduateSchool = entity.GraduateSchool,
                EduBackground = entity.EduBackground,
                Major = entity.Major,
                PoliticalStatus = entity.PoliticalStatus,
                JoinPartyTime = entity.JoinPartyTime.HasValue ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                FormalPartyMemberTime = entity.FormalPartyMemberTime.HasValue ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinWorkTime = entity.JoinWorkTime.HasValue ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinCompanyTime = entity.JoinCompanyTime.HasValue ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                PeopleType = entity.PeopleType,
                WorkTitle = entity.WorkTitle,
                WorkStatus = entity.WorkStatus,
                WorkTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                WorkStatusName = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                Telephone = entity.Telephone,
                Phone = entity.Phone,
                Address = entity.Address,
                Post = entity.Post,
                Pic = entity.Pic,
                PartyType = entity.PartyType,
                IsRPCPartyMem = entity.IsRPCPartyMem,
                PartyStage = entity.PartyStage,
                IsYouthLeague = entity.IsYouthLeague,
                IsUnionMem = entity.IsUnionMem,
                IsYouthCommandos = entity.IsYouthCommandos,
                IsReserve = entity.IsReserve,
                Sys_CreaterId = entity.Sys_CreaterId,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                TUser_Flag = entity.TUser_Flag,
                TUser_ActiveFlag = entity.TUser_ActiveFlag,
                CompanyID = entity.CompanyID,
                CompanyName = entity.CompanyID != default(Guid) ? _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName : "",
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                OrderNo = entity.OrderNo,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd
            };
            // The property set differs from UserOidPartyTypeFullTimeRow by the missing TUserPartyTypeName, so a
            // client that switches between the two must not rely on that field.
            return results;
        }
        /// <summary>
        /// This produces the same fields and formats as UserOidShortDateRow. The only difference is
        /// the parentheses around the null checks, which do not change the result. If the output of
        /// either method changes, keep the two in step.
        /// </summary>
        private object UserOidShortDateRowCopy(TUser entity) {
            // Resolves the creator name exactly as the other two helpers do: "" for Guid.Empty,
            // otherwise the UserName of the user found by id.
            var CreaterUserIdName = "";
            // Only a non-empty id reaches _ITUserBll.
            if (entity.CreateUserId != Guid.Empty) {
                // The result of FindEntityByGet is dereferenced at once, so an unknown id stops
                // the whole row from being built.
                CreaterUserIdName = _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName;
            }
            // Holds the editor name, which defaults to "".
            var EditUserIdName = "";
            // A Guid.Empty here means no lookup and an empty name.
            if (entity.EditUserId != Guid.Empty) {
                // Reads UserName directly, with the same requirement that the user exists.
                EditUserIdName = _ITUserBll.FindEntityByGet(entity.EditUserId).UserName;
            }
            // Initializer expressions run in property order, so the lookups happen in sequence:
            // WorkTitleName, then WorkStatusName, then CompanyName. A failure in an earlier lookup
            // means the later ones never run. Each date uses the invariant culture, so the output
            // does not shift with the server's current culture.
            var results = new {
                CreaterUserIdName = CreaterUserIdName,
                EditUserIdName = EditUserIdName,
                OID = entity.TUserOID,
                UserName = entity.UserName,
                UserCode = entity.UserCode,
                DomainName = entity.DomainName,
                Account = entity.Account,
                PartyBranch_FK = entity.PartyBranch_FK, //支部外键
                PartyBranchName = entity.PartyBranchName,
                FinancialNo = entity.FinancialNo,
                DeptID = entity.DeptID,
                DeptName = entity.DeptName,
                Specialism = entity.Specialism,
                IdentificationNo = entity.IdentificationNo,
                Gender = entity.Gender,
                Peoples = entity.Peoples,
                NativePlace = entity.NativePlace,
                CalendarBirth = entity.CalendarBirth.HasValue ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                GraduateSchool = entity.GraduateSchool,
                EduBackground = entity.EduBackground,
                Major = entity.Major,
                PoliticalStatus = entity.PoliticalStatus,
                JoinPartyTime = entity.JoinPartyTime.HasValue ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                FormalPartyMemberTime = entity.FormalPartyMemberTime.HasValue ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinWorkTime = entity.JoinWorkTime.HasValue ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinCompanyTime = entity.JoinCompanyTime.HasValue ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                PeopleType = entity.PeopleType,
                WorkTitle = entity.WorkTitle,
                WorkStatus = entity.WorkStatus,
                WorkTitleName = (entity.WorkTitle == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                WorkStatusName = (entity.WorkStatus == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                Telephone = entity.Telephone,
                Phone = entity.Phone,
                Address = entity.Address,
                Post = entity.Post,
                Pic = entity.Pic,
                PartyType = entity.PartyType,
                IsRPCPartyMem = entity.IsRPCPartyMem,
                PartyStage = entity.PartyStage,
                IsYouthLeague = entity.IsYouthLeague,
                IsUnionMem = entity.IsUnionMem,
                IsYouthCommandos = entity.IsYouthCommandos,
                IsReserve = entity.IsReserve,
                Sys_CreaterId = entity.Sys_CreaterId,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                TUser_Flag = entity.TUser_Flag,
                TUser_ActiveFlag = entity.TUser_ActiveFlag,
                CompanyID = entity.CompanyID,
                CompanyName = entity.CompanyID != default(Guid) ? _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName : "",
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                OrderNo = entity.OrderNo,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd
            };
            // As with the other helpers, the row is an object whose shape is known only at
            // runtime, so the compiler cannot check that this helper and UserOidShortDateRow still
            // match.
            return results;
        }
        #endregion
        #endregion
    }
}
