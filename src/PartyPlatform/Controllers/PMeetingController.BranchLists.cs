/*
 * Three grid endpoints return meeting lists as JSON for a jqGrid-style table, differing only in
 * how they select rows. Each one starts a timer, asks the meeting service for one page of PMeeting
 * records, then projects each record into a flat row with formatted times, a creator user name and
 * a meeting-type display name. The paging totals in the JqGridParam are read back after the query
 * call and wrapped with the rows and the elapsed time. The first two build parallel column, value
 * and operator arrays for a property filter; the third delegates filtering to a dedicated service
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using Newtonsoft.Json;
using System.Collections;
using System.Security.Cryptography;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 会议受控器
    /// </summary>
    public partial class PMeetingController : PublicController
    {
        /// <summary>
        /// Lists meetings of the logged-in user's own party branch and company, optionally narrowed
        /// by name keyword, meeting type and presenter; the grid paging state arrives in
        /// jqgridparam.
        /// </summary>
        public ActionResult ListBranchMeetForGrid(JqGridParam jqgridparam, string keywords, string meetingType, string presenterID)
        {
            // The timer covers the query and row setup only: rows below is a deferred LINQ query,
            // so its per-row user and dictionary lookups run when the result is enumerated, after
            // costtime has been taken.
            var watch = CommonHelper.TimerStart();

            // The three arrays are parallel: entry i of each names a column, its value and its
            // comparison, so they must stay the same length and order when a filter is added or
            // removed.
            string[] _columnName = { PMeeting.PropertyNameMeetingName, PMeeting.PropertyNameMeetingType, PMeeting.PropertyNameOrgID, PMeeting.PropertyNameCompanyID, PMeeting.PropertyNamePresenterID };
            // Branch and company come from the session user rather than the request, so a caller
            // cannot widen this list to another branch or company through parameters.
            string[] _value = { keywords, meetingType, CurrentLoginUser.PartyBranch_FK.ToString(), CurrentLoginUser.CompanyID.ToString(), presenterID };
            // Only the meeting name uses " like "; type, org, company and presenter must match
            // exactly.
            string[] _operators = { " like ", "=", "=", "=", "=" };

            // jqgridparam is passed by ref, and its total, page and records are read afterwards,
            // so whatever the query leaves in them is what the grid receives.
            IList<PMeeting> obj = _IPMeetingBll.FindListByPropertyHql(ref jqgridparam, _columnName, _value, _operators);

            // The anonymous object's property names are the JSON keys the grid reads; renaming one
            // here breaks the matching column on the page.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows =
                    from entity in obj
                    select new
                    {
                        // A creator name is looked up only when Sys_Creater is set and not
                        // Guid.Empty; otherwise the column is blank. This costs one user lookup
                        // per row. Plan and real times use InvariantInfo so output does not vary
                        // with server culture, in 24-hour minutes form, so 2:30 PM shows as 14:30.
                        // The meeting type appears both as its raw code and as a name resolved
                        // from the PMeetingMeetingType dictionary.
                        CreaterName = (entity.Sys_Creater != null&&entity.Sys_Creater!=Guid.Empty)?_ITUserBll.FindEntityByGet((object)entity.Sys_Creater).UserName:"",
                        entity.PMeetingOID,
                        entity.MeetingName,
                        entity.MeetingTheme,
                        PlanStartTime = entity.PlanStartTime.HasValue ? entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        PlanFinishTime = entity.PlanFinishTime.HasValue ? entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        RealStartTime = entity.RealStartTime.HasValue ? entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        RealFinishTime = entity.RealFinishTime.HasValue ? entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        entity.MeetingAddr,
                        entity.Presenter,
                        entity.PresenterID,
                        entity.Recorder,
                        entity.RecorderID,
                        entity.MeetingType,
                        MeetingTypeName = entity.MeetingType !=null ?_ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType",entity.MeetingType):"",//数据字典ITDicCfgBll
                        entity.MeetingContent,
                        entity.MeetingConclusion,
                        entity.OrgName,//所属组织机构路径名称
                        entity.OrgID,
                        entity.QRcode,
                        entity.IsPublic,
                        entity.IsReport,
                        entity.Score,
                        entity.RealScore,
                        entity.EntityType,
                        entity.Status,
                        entity.IDN,
                        entity.StartFlowFlag,
                        entity.IsFlowEnd,
                        Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        entity.Sys_Creater,
                        EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        entity.EditUserId,
                        entity.IsTemp,
                        entity.IsChecked,
                        entity.IsValid,
                        entity.DelFlag,
                        entity.OrderNo,
                        entity.Backup1,
                        entity.Backup2,
                        entity.Backup3,
                        entity.Backup4,
                        entity.Backup5
                    }
            };
            // Serialised with JsonHelper and sent as plain content rather than through a
            // JsonResult.
            return Content(JsonHelper.ToJson(JsonData));
        }

        #region 党支部列表—表格
        /// <summary>
        /// 会议展示，列表页面
        /// </summary>
        /// <returns></returns>
        public ActionResult ListBranchMeetForGridForAss(JqGridParam jqgridparam, string keywords, string meetingType, string presenterID, string orgid)
        {
            // Same timing approach as the branch list; the per-row lookups fall outside costtime.
            var watch = CommonHelper.TimerStart();

            // Same filter columns as the branch list; only the org value's source differs.
            string[] _columnName = { PMeeting.PropertyNameMeetingName, PMeeting.PropertyNameMeetingType, PMeeting.PropertyNameOrgID, PMeeting.PropertyNameCompanyID, PMeeting.PropertyNamePresenterID };
            // Here the org filter value is the orgid request argument, not the user's branch, so
            // the caller picks which organisation to list; company still comes from the session.
            string[] _value = { keywords, meetingType, orgid,CurrentLoginUser.CompanyID.ToString(), presenterID };
            // Name matches with " like ", the other four columns exactly.
            string[] _operators = { " like ", "=", "=", "=", "=" };

            // As above, paging counts are read from jqgridparam after this call.
            IList<PMeeting> obj = _IPMeetingBll.FindListByPropertyHql(ref jqgridparam, _columnName, _value, _operators);

            // Row shape differs from the branch list: plan and real times include seconds, and the
            // raw MeetingType code is omitted, leaving only MeetingTypeName.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows =
                    from entity in obj
                    select new
                    {
                        // Blank creator name when Sys_Creater is null or Guid.Empty; otherwise one
                        // user lookup per row.
                        CreaterName = (entity.Sys_Creater != null&&entity.Sys_Creater!=Guid.Empty)?_ITUserBll.FindEntityByGet((object)entity.Sys_Creater).UserName:"",
                        entity.PMeetingOID,
                        entity.MeetingName,
                        entity.MeetingTheme,
                        PlanStartTime = entity.PlanStartTime.HasValue ? entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        PlanFinishTime = entity.PlanFinishTime.HasValue ? entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        RealStartTime = entity.RealStartTime.HasValue ? entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        RealFinishTime = entity.RealFinishTime.HasValue ? entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        entity.MeetingAddr,
                        entity.Presenter,
                        entity.PresenterID,
                        entity.Recorder,
                        entity.RecorderID,
                        MeetingTypeName = entity.MeetingType !=null ?_ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType",entity.MeetingType):"",//数据字典ITDicCfgBll
                        entity.MeetingContent,
                        entity.MeetingConclusion,
                        entity.OrgName,//所属组织机构路径名称
                        entity.OrgID,
                        entity.QRcode,
                        entity.IsPublic,
                        entity.IsReport,
                        entity.Score,
                        entity.RealScore,
                        entity.EntityType,
                        entity.Status,
                        entity.IDN,
                        entity.StartFlowFlag,
                        entity.IsFlowEnd,
                        Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        entity.Sys_Creater,
                        EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        entity.EditUserId,
                        entity.IsTemp,
                        entity.IsChecked,
                        entity.IsValid,
                        entity.DelFlag,
                        entity.OrderNo,
                        entity.Backup1,
                        entity.Backup2,
                        entity.Backup3,
                        entity.Backup4,
                        entity.Backup5
                    }
            };
            // Returned as serialised JSON text, like the other two lists.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 列表（我的会议）
        /// <summary>
        /// 我的未开始会议列表
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string MeetingType)
        {
            // Timer covers only the service query; rows are projected lazily after costtime is
            // set.
            var watch = CommonHelper.TimerStart();
            // Filtering for this list lives entirely in FindSelfUnstartInfo, which takes the
            // keyword and type directly instead of column arrays; paging values are read back from
            // jqgridparam afterwards.
            IList<PMeeting> obj = _IPMeetingBll.FindSelfUnstartInfo(ref jqgridparam, keywords, MeetingType);

            // Row fields match the assessment list except that plan and real times are shown to
            // the minute; the raw MeetingType code is likewise left out.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows =
                    from entity in obj
                    select new
                    {
                        // Creator name is resolved only for a non-null, non-empty Sys_Creater;
                        // otherwise it is blank.
                        CreaterName = (entity.Sys_Creater != null&&entity.Sys_Creater!=Guid.Empty)?_ITUserBll.FindEntityByGet((object)entity.Sys_Creater).UserName:"",
                        entity.PMeetingOID,
                        entity.MeetingName,
                        entity.MeetingTheme,
                        PlanStartTime = entity.PlanStartTime.HasValue ? entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        PlanFinishTime = entity.PlanFinishTime.HasValue ? entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        RealStartTime = entity.RealStartTime.HasValue ? entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        RealFinishTime = entity.RealFinishTime.HasValue ? entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        entity.MeetingAddr,
                        entity.Presenter,
                        entity.PresenterID,
                        entity.Recorder,
                        entity.RecorderID,
                        MeetingTypeName = entity.MeetingType !=null ?_ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType",entity.MeetingType):"",//数据字典ITDicCfgBll
                        entity.MeetingContent,
                        entity.MeetingConclusion,
                        entity.OrgName,//所属组织机构路径名称
                        entity.OrgID,
                        entity.QRcode,
                        entity.IsPublic,
                        entity.IsReport,
                        entity.Score,
                        entity.RealScore,
                        entity.EntityType,
                        entity.Status,
                        entity.IDN,
                        entity.StartFlowFlag,
                        entity.IsFlowEnd,
                        Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        entity.Sys_Creater,
                        EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                        entity.EditUserId,
                        entity.IsTemp,
                        entity.IsChecked,
                        entity.IsValid,
                        entity.DelFlag,
                        entity.OrderNo,
                        entity.Backup1,
                        entity.Backup2,
                        entity.Backup3,
                        entity.Backup4,
                        entity.Backup5
                    }
            };
            // Serialised with JsonHelper and returned as content, the same response format as the
            // other two lists.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion
    }
}
