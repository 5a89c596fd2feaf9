/*
 * Serves paged user lists to a jqGrid as JSON, in two variants: one over all users filtered by
 * keyword and party type, and one narrowed to the current user's company and a party branch. Both
 * actions start a timer and ask the user service for one page of TUser records, passing the grid
 * model by reference so the service writes back the paging totals. Each record is then projected
 * into a flat row that resolves creator, editor and company names and dictionary labels through
 * service calls, and formats nullable dates with the invariant culture. The result is serialized
 * with JsonHelper and returned as raw content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Areas.SysModule.Models;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Security.Cryptography;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public partial class TUserController : PublicController
    {
        /// <summary>
        /// 获取用户数据
        /// </summary>
        /// <param name="jqgridparam">分页模型</param>
        /// <param name="keywords">关键词</param>
        /// <returns>用户视图模型集合</returns>
        public ActionResult ListJsonForGridAll(JqGridParam jqgridparam, string keywords, int partyTypePara)
        {
            // The stopwatch is read inside the anonymous object before rows is built, because
            // initializers run in written order, so costtime covers the paged query but not the
            // per-row lookups and formatting below.
            var stopwatch = CommonHelper.TimerStart();
            IList<TUser> m = new List<TUser>();
            // jqgridparam is passed by ref so the service can set total, page and records; those
            // are read only after this call, so the call must stay ahead of the object below. The
            // fourth argument is an empty string, where ListJsonForGridByUserParty passes the
            // current user's company ID.
            m = _ITUserBll.FindListByForeignKeys(ref jqgridparam, keywords,partyTypePara,"");
            // Property initializers run top to bottom: paging values, then costtime, then rows;
            // ToArray forces the whole projection here, so every lookup for the page finishes
            // before serialization. In this action every date, birth and party dates included, is
            // written as yyyy-MM-dd HH:mm:ss with the invariant culture, so the text does not vary
            // with server culture, and a null date becomes an empty string.
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = (from r in m
                        select new
                        {
                            // Each lookup is guarded by a Guid.Empty or null check that yields ""
                            // instead of a service call. The checks differ: PartyType is tested
                            // with IsNullOrEmpty, but WorkTitle and WorkStatus only against null,
                            // so an empty WorkTitle is still sent to the dictionary lookup. A page
                            // of 20 rows whose creator, editor and company IDs are all set makes
                            // 60 entity lookups besides the dictionary ones. Party type labels
                            // come from _ITDicCfgBll, work title and status labels from
                            // _TDicCfgBll, as the code stands.
                            CreateUserName = r.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(r.CreateUserId).UserName,
                            EditUserName = r.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(r.EditUserId).UserName,
                            PartyTypeName = string.IsNullOrEmpty(r.PartyType) ? "" : _ITDicCfgBll.getDicNamebyCode("TUserPartyType", r.PartyType),
                            r.TUserOID,
                            r.UserName,
                            r.UserCode,
                            r.DomainName,
                            r.Account,
                            r.PartyBranch_FK,
                            r.PartyBranchName,
                            r.FinancialNo,
                            r.DeptID,
                            r.DeptName,
                            r.Specialism,
                            r.IdentificationNo,
                            r.Gender,
                            r.Peoples,
                            r.NativePlace,
                            CalendarBirth = r.CalendarBirth.HasValue ? r.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            r.GraduateSchool,
                            r.EduBackground,
                            r.Major,
                            r.PoliticalStatus,
                            JoinPartyTime = r.JoinPartyTime.HasValue ? r.JoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            FormalPartyMemberTime = r.FormalPartyMemberTime.HasValue ? r.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            JoinWorkTime = r.JoinWorkTime.HasValue ? r.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            JoinCompanyTime = r.JoinCompanyTime.HasValue ? r.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            r.PeopleType,
                            r.WorkTitle,
                            r.WorkStatus,
                            WorkTitleName = r.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", r.WorkTitle),
                            WorkStatusName = r.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", r.WorkStatus),
                            r.Telephone,
                            r.Phone,
                            r.Address,
                            r.Post,
                            r.Pic,
                            r.PartyType,
                            r.IsRPCPartyMem,
                            r.PartyStage,
                            r.IsYouthLeague,
                            r.IsUnionMem,
                            r.IsYouthCommandos,
                            r.IsReserve,
                            Sys_CreaterId = r.Sys_CreaterId,
                            Sys_CreateTime = r.Sys_CreateTime.HasValue ? r.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            r.TUser_Flag,
                            r.TUser_ActiveFlag,
                            r.CompanyID,
                            CompanyName = (r.CompanyID == Guid.Empty) ? "" : _ITOrganizeBll.FindEntityByGet(r.CompanyID).OrgName,
                            EditDate = r.EditDate == null ? "" : r.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            CreateTime = r.CreateTime == null ? "" : r.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            r.CreateUserId,
                            r.EditUserId,
                            r.EditContent,
                            r.IsTemp,
                            r.IsChecked,
                            r.IsValid,
                            r.OrderNo,
                            r.DelFlag,
                            r.IsFlowEnd
                        }).ToArray()
            };
            // The JSON text is produced by JsonHelper and returned through Content, so its
            // serialization settings are JsonHelper's rather than those of MVC's Json result.
            return Content(JsonHelper.ToJson(jsondata));
        }

        /// <summary>
        /// 获取用户当前登录用户下属用户数据
        /// </summary>
        /// <param name="jqgridparam">分页模型</param>
        /// <param name="keywords">关键词</param>
        /// <returns>用户视图模型集合</returns>
        public ActionResult ListJsonForGridByUserParty(JqGridParam jqgridparam, string keywords, int partyTypePara, string BranchID)
        {
            // The timer starts before the current-user lookup, so costtime here also includes
            // fetching that record.
            var stopwatch = CommonHelper.TimerStart();
            // The current user's record must exist: its CompanyID and PartyBranch_FK are read
            // below without a null check to build the filter.
            TUser user = _ITUserBll.Get(CurrentUserId);
            IList<TUser> m = new List<TUser>();
            // The company argument is always the current user's CompanyID as a string. The branch
            // argument is BranchID when it is not empty, otherwise the user's own PartyBranch_FK;
            // for example, an empty BranchID from a user in branch B queries branch B, while a
            // supplied BranchID replaces it and the company argument stays the user's.
            m = _ITUserBll.FindListByForeignKeys(ref jqgridparam, keywords, partyTypePara, user.CompanyID.ToString(), BranchID.IsNullOrEmpty() == true ? user.PartyBranch_FK.ToString() : BranchID);
            // Same shape as in ListJsonForGridAll with one difference: CalendarBirth,
            // JoinPartyTime, FormalPartyMemberTime, JoinWorkTime and JoinCompanyTime are formatted
            // as yyyy-MM-dd, so a birth date of 1990-05-01 reads "1990-05-01" here but "1990-05-01
            // 00:00:00" in the other action; Sys_CreateTime, EditDate and CreateTime keep hours,
            // minutes and seconds.
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = (from r in m
                        select new
                        {
                            // The same guarded per-row lookups as the other action run here, so
                            // their cost grows with the page size requested by the grid and is not
                            // counted in costtime.
                            CreateUserName = r.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(r.CreateUserId).UserName,
                            EditUserName = r.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(r.EditUserId).UserName,
                            PartyTypeName = string.IsNullOrEmpty(r.PartyType) ? "" : _ITDicCfgBll.getDicNamebyCode("TUserPartyType", r.PartyType),
                            r.TUserOID,
                            r.UserName,
                            r.UserCode,
                            r.DomainName,
                            r.Account,
                            r.PartyBranch_FK,
                            r.PartyBranchName,
                            r.FinancialNo,
                            r.DeptID,
                            r.DeptName,
                            r.Specialism,
                            r.IdentificationNo,
                            r.Gender,
                            r.Peoples,
                            r.NativePlace,
                            CalendarBirth = r.CalendarBirth.HasValue ? r.CalendarBirth.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            r.GraduateSchool,
                            r.EduBackground,
                            r.Major,
                            r.PoliticalStatus,
                            JoinPartyTime = r.JoinPartyTime.HasValue ? r.JoinPartyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            FormalPartyMemberTime = r.FormalPartyMemberTime.HasValue ? r.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            JoinWorkTime = r.JoinWorkTime.HasValue ? r.JoinWorkTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            JoinCompanyTime = r.JoinCompanyTime.HasValue ? r.JoinCompanyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            r.PeopleType,
                            r.WorkTitle,
                            r.WorkStatus,
                            WorkTitleName = r.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", r.WorkTitle),
                            WorkStatusName = r.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", r.WorkStatus),
                            r.Telephone,
                            r.Phone,
                            r.Address,
                            r.Post,
                            r.Pic,
                            r.PartyType,
                            r.IsRPCPartyMem,
                            r.PartyStage,
                            r.IsYouthLeague,
                            r.IsUnionMem,
                            r.IsYouthCommandos,
                            r.IsReserve,
                            Sys_CreaterId = r.Sys_CreaterId,
                            Sys_CreateTime = r.Sys_CreateTime.HasValue ? r.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            r.TUser_Flag,
                            r.TUser_ActiveFlag,
                            r.CompanyID,
                            CompanyName = (r.CompanyID == Guid.Empty) ? "" : _ITOrganizeBll.FindEntityByGet(r.CompanyID).OrgName,
                            EditDate = r.EditDate == null ? "" : r.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            CreateTime = r.CreateTime == null ? "" : r.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            r.CreateUserId,
                            r.EditUserId,
                            r.EditContent,
                            r.IsTemp,
                            r.IsChecked,
                            r.IsValid,
                            r.OrderNo,
                            r.DelFlag,
                            r.IsFlowEnd
                        }).ToArray()
            };
            // Output goes through the same JsonHelper and Content path as ListJsonForGridAll, so
            // both grids receive the same row structure apart from the date formats.
            return Content(JsonHelper.ToJson(jsondata));
        }
    }
}
