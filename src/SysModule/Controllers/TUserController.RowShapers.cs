/*
 * Converts one TUser entity into a flat anonymous row whose property names mirror the entity's.
 * Along the way it adds readable names looked up from ids and dictionary codes, and turns every
 * nullable date into text. Four private row builders share the controller's lookup service fields
 * (_ITUserBll, _ITDicCfgBll, _TDicCfgBll and _ITOrganizeBll) and keep no state of their own, so
 * they can be called in any order, once per entity. Three of them write dates with the time of
 * day, and one trims five personal dates to the day. Results are typed dynamic, so callers reach
 * each value by property name, resolved at runtime.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Data.SqlClient;
using NPOI.HSSF.UserModel;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public partial class TUserController : PublicController
    {

        #region 用户行数据

        /// <summary>
        /// Builds the full-time row for one entity. The three name strings are resolved first, then
        /// an anonymous object is assembled field by field and returned as dynamic. The entity's
        /// members are read with no null check, so callers must pass a non-null entity. Each call
        /// can reach the lookup services up to six times: creator, editor, party type, work title,
        /// work status and company. Building rows for a list of n users therefore costs up to 6n
        /// service calls, for example 300 for 50 users, since nothing here caches a name between
        /// calls.
        /// </summary>
        private dynamic UserFullTimeRow(TUser entity)
        {
            // Creator and editor are looked up separately even when both ids are equal, so an
            // entity created and last edited by the same user costs two calls that return the same
            // name. The name is read straight off the entity each lookup returns, so every
            // non-empty id is expected to resolve to a stored record. Party type goes through
            // _ITDicCfgBll, while the work title and status names further down go through
            // _TDicCfgBll.
            string
                CreateUserName = (entity.CreateUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = (entity.EditUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                PartyTypeName = !string.IsNullOrEmpty(entity.PartyType) ? _ITDicCfgBll.getDicNamebyCode("TUserPartyType", entity.PartyType) : "";
            // Projection initializers such as entity.UserName produce a key with the same name.
            // Renaming an entity property therefore renames the row key too, and because callers
            // bind through dynamic, they only notice at runtime. Every date becomes a string: null
            // gives "", and otherwise the invariant culture fixes the ':' separator and the
            // Gregorian calendar. HH is 24-hour, so 1 July 2015 at 2:30 PM prints "2015-07-01
            // 14:30:00". The fields are zero-padded and year-first, so these strings sort in time
            // order as plain text. WorkTitle and WorkStatus are checked only for null, so an empty
            // code still triggers a dictionary call. Initializers run top to bottom, so
            // CompanyName is fetched last.
            return new
            {
                CreateUserName,
                EditUserName,
                PartyTypeName,
                entity.TUserOID,
                entity.UserName,
                entity.UserCode,
                entity.DomainName,
                entity.Account,
                entity.PartyBranch_FK,
                entity.PartyBranchName,
                entity.FinancialNo,
                entity.DeptID,
                entity.DeptName,
                entity.Specialism,
                entity.IdentificationNo,
                entity.Gender,
                entity.Peoples,
                entity.NativePlace,
                CalendarBirth = (entity.CalendarBirth != null) ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.GraduateSchool,
                entity.EduBackground,
                entity.Major,
                entity.PoliticalStatus,
                JoinPartyTime = (entity.JoinPartyTime != null) ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                FormalPartyMemberTime = (entity.FormalPartyMemberTime != null) ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinWorkTime = (entity.JoinWorkTime != null) ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinCompanyTime = (entity.JoinCompanyTime != null) ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.PeopleType,
                entity.WorkTitle,
                entity.WorkStatus,
                WorkTitleName = (entity.WorkTitle == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                WorkStatusName = (entity.WorkStatus == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                entity.Telephone,
                entity.Phone,
                entity.Address,
                entity.Post,
                entity.Pic,
                entity.PartyType,
                entity.IsRPCPartyMem,
                entity.PartyStage,
                entity.IsYouthLeague,
                entity.IsUnionMem,
                entity.IsYouthCommandos,
                entity.IsReserve,
                entity.Sys_CreaterId,
                Sys_CreateTime = (entity.Sys_CreateTime != null) ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.TUser_Flag,
                entity.TUser_ActiveFlag,
                entity.CompanyID,
                CompanyName = (entity.CompanyID != Guid.Empty) ? _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName : "",
                EditDate = (entity.EditDate == null) ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = (entity.CreateTime == null) ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                entity.EditUserId,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.OrderNo,
                entity.DelFlag,
                entity.IsFlowEnd,
            };
        }

        /// <summary>
        /// Produces exactly the same keys and the same formats as UserFullTimeRow, so a change made to one row
        /// shape has to be repeated here for callers of either method to keep seeing identical
        /// output.
        /// </summary>
        private dynamic UserFullTimeRowCopy(TUser entity)
        {
            // Same lookup rules as UserFullTimeRow. Guid.Empty ids and a null or empty PartyType produce ""
            // with no service call, and any other value costs one call each.
            string
                CreateUserName = (entity.CreateUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = (entity.EditUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                PartyTypeName = !string.IsNullOrEmpty(entity.PartyType) ? _ITDicCfgBll.getDicNamebyCode("TUserPartyType", entity.PartyType) : "";
            // Key order and names match UserFullTimeRow, so serialized output from this method lines up column
            // for column with it.
            return new
            {
                CreateUserName,
                EditUserName,
                PartyTypeName,
                entity.TUserOID,
                entity.UserName,
                entity.UserCode,
                entity.DomainName,
                entity.Account,
                entity.PartyBranch_FK,
                entity.PartyBranchName,
                entity.FinancialNo,
                entity.DeptID,
                entity.DeptName,
                entity.Specialism,
                entity.IdentificationNo,
                entity.Gender,
                entity.Peoples,
                entity.NativePlace,
                CalendarBirth = (entity.CalendarBirth != null) ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.GraduateSchool,
                entity.EduBackground,
                entity.Major,
                entity.PoliticalStatus,
                JoinPartyTime = (entity.JoinPartyTime != null) ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                FormalPartyMemberTime = (entity.FormalPartyMemberTime != null) ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinWorkTime = (entity.JoinWorkTime != null) ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinCompanyTime = (entity.JoinCompanyTime != null) ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.PeopleType,
                entity.WorkTitle,
                entity.WorkStatus,
                WorkTitleName = (entity.WorkTitle == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                WorkStatusName = (entity.WorkStatus == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                entity.Telephone,
                entity.Phone,
                entity.Address,
                entity.Post,
                entity.Pic,
                entity.PartyType,
                entity.IsRPCPartyMem,
                entity.PartyStage,
                entity.IsYouthLeague,
                entity.IsUnionMem,
                entity.IsYouthCommandos,
                entity.IsReserve,
                entity.Sys_CreaterId,
                Sys_CreateTime = (entity.Sys_CreateTime != null) ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.TUser_Flag,
                entity.TUser_ActiveFlag,
                entity.CompanyID,
                CompanyName = (entity.CompanyID != Guid.Empty) ? _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName : "",
                EditDate = (entity.EditDate == null) ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = (entity.CreateTime == null) ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                entity.EditUserId,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.OrderNo,
                entity.DelFlag,
                entity.IsFlowEnd,
            };
        }

        /// <summary>
        /// Builds the same row shape as UserFullTimeRow, UserFullTimeRowCopy and UserFullTimeRowSecondCopy, but CalendarBirth, JoinPartyTime,
        /// FormalPartyMemberTime, JoinWorkTime and JoinCompanyTime use "yyyy-MM-dd" and drop the
        /// time. Sys_CreateTime, EditDate and CreateTime still keep "yyyy-MM-dd HH:mm:ss". For
        /// example, a JoinPartyTime of 1 July 2015 14:30:00 becomes "2015-07-01" here and
        /// "2015-07-01 14:30:00" in the other three. Consumers that read these rows by property
        /// name see the same names in all four methods, so only the text of those five dates tells
        /// them apart.
        /// </summary>
        private dynamic UserShortDateRow(TUser entity)
        {
            // Same lookup rules as UserFullTimeRow. Only the output format of the five personal dates differs
            // in this method.
            string
                CreateUserName = (entity.CreateUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = (entity.EditUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                PartyTypeName = !string.IsNullOrEmpty(entity.PartyType) ? _ITDicCfgBll.getDicNamebyCode("TUserPartyType", entity.PartyType) : "";
            // The keys match the full-time row exactly, and the lookups run in the same order.
            // Cutting the time means two values on the same day, such as 2015-07-01 00:05 and
            // 2015-07-01 23:50, print identically, and the time cannot be recovered from this row.
            // Day-only strings are still zero-padded and year-first, so they keep sorting
            // chronologically as text. A caller that parses one of these five values back into a
            // DateTime gets midnight of that day rather than the stored time.
            return new
            {
                CreateUserName,
                EditUserName,
                PartyTypeName,
                entity.TUserOID,
                entity.UserName,
                entity.UserCode,
                entity.DomainName,
                entity.Account,
                entity.PartyBranch_FK,
                entity.PartyBranchName,
                entity.FinancialNo,
                entity.DeptID,
                entity.DeptName,
                entity.Specialism,
                entity.IdentificationNo,
                entity.Gender,
                entity.Peoples,
                entity.NativePlace,
                CalendarBirth = (entity.CalendarBirth != null) ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.GraduateSchool,
                entity.EduBackground,
                entity.Major,
                entity.PoliticalStatus,
                JoinPartyTime = (entity.JoinPartyTime != null) ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                FormalPartyMemberTime = (entity.FormalPartyMemberTime != null) ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinWorkTime = (entity.JoinWorkTime != null) ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinCompanyTime = (entity.JoinCompanyTime != null) ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.PeopleType,
                entity.WorkTitle,
                entity.WorkStatus,
                WorkTitleName = (entity.WorkTitle == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                WorkStatusName = (entity.WorkStatus == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                entity.Telephone,
                entity.Phone,
                entity.Address,
                entity.Post,
                entity.Pic,
                entity.PartyType,
                entity.IsRPCPartyMem,
                entity.PartyStage,
                entity.IsYouthLeague,
                entity.IsUnionMem,
                entity.IsYouthCommandos,
                entity.IsReserve,
                entity.Sys_CreaterId,
                Sys_CreateTime = (entity.Sys_CreateTime != null) ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.TUser_Flag,
                entity.TUser_ActiveFlag,
                entity.CompanyID,
                CompanyName = (entity.CompanyID != Guid.Empty) ? _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName : "",
                EditDate = (entity.EditDate == null) ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = (entity.CreateTime == null) ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                entity.EditUserId,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.OrderNo,
                entity.DelFlag,
                entity.IsFlowEnd,
            };
        }

        /// <summary>
        /// Produces exactly the same keys and the same formats as UserFullTimeRow and UserFullTimeRowCopy, and all dates keep
        /// their time part. Keep it in step with those two when fields are added or renamed.
        /// </summary>
        private dynamic UserFullTimeRowSecondCopy(TUser entity)
        {
            // Same lookup rules as UserFullTimeRow. Guid.Empty ids and a null or empty PartyType produce ""
            // with no service call.
            string
                CreateUserName = (entity.CreateUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = (entity.EditUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                PartyTypeName = !string.IsNullOrEmpty(entity.PartyType) ? _ITDicCfgBll.getDicNamebyCode("TUserPartyType", entity.PartyType) : "";
            // Key order and names match UserFullTimeRow and UserFullTimeRowCopy, so rows from any of the three can be mixed in
            // one list or export.
            return new
            {
                CreateUserName,
                EditUserName,
                PartyTypeName,
                entity.TUserOID,
                entity.UserName,
                entity.UserCode,
                entity.DomainName,
                entity.Account,
                entity.PartyBranch_FK,
                entity.PartyBranchName,
                entity.FinancialNo,
                entity.DeptID,
                entity.DeptName,
                entity.Specialism,
                entity.IdentificationNo,
                entity.Gender,
                entity.Peoples,
                entity.NativePlace,
                CalendarBirth = (entity.CalendarBirth != null) ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.GraduateSchool,
                entity.EduBackground,
                entity.Major,
                entity.PoliticalStatus,
                JoinPartyTime = (entity.JoinPartyTime != null) ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                FormalPartyMemberTime = (entity.FormalPartyMemberTime != null) ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinWorkTime = (entity.JoinWorkTime != null) ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                JoinCompanyTime = (entity.JoinCompanyTime != null) ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.PeopleType,
                entity.WorkTitle,
                entity.WorkStatus,
                WorkTitleName = (entity.WorkTitle == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                WorkStatusName = (entity.WorkStatus == null) ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                entity.Telephone,
                entity.Phone,
                entity.Address,
                entity.Post,
                entity.Pic,
                entity.PartyType,
                entity.IsRPCPartyMem,
                entity.PartyStage,
                entity.IsYouthLeague,
                entity.IsUnionMem,
                entity.IsYouthCommandos,
                entity.IsReserve,
                entity.Sys_CreaterId,
                Sys_CreateTime = (entity.Sys_CreateTime != null) ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                entity.TUser_Flag,
                entity.TUser_ActiveFlag,
                entity.CompanyID,
                CompanyName = (entity.CompanyID != Guid.Empty) ? _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName : "",
                EditDate = (entity.EditDate == null) ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = (entity.CreateTime == null) ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                entity.EditUserId,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.OrderNo,
                entity.DelFlag,
                entity.IsFlowEnd,
            };
        }

        #endregion
    }
}
