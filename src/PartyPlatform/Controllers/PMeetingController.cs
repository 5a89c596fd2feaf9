/*
 * Serves meeting lists as JSON for jqGrid tables. Each action fills a JqGridParam through a
 * business-layer query, maps every PMeeting to a flat anonymous row, and returns the paging
 * figures, a timing value and the rows through JsonHelper. The rows add a creator name looked up
 * per row, and in two actions a meeting-type display name from the dictionary service.
 * LisJoinedMeetingByType differs from the rest: it finds meetings through feedback records and
 * filters them in memory rather than in the query.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public partial class PMeetingController : PublicController
    {
        #region 属性依赖注入 ===================
        /// <summary>
        /// Public settable properties with no constructor to set them, so each stays null until
        /// property injection fills it; every action below calls at least one of these services.
        /// </summary>
        public IPMeetingBll _IPMeetingBll { get; set; }
        public IPMeetingIssueBll _IPMeetingIssueBll { get; set; }
        public IPFeedbackBll _IPFeedbackBll { get; set; }
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        #endregion

        #region 获取已参加会议列表
        /// <summary>
        /// Builds the list of meetings a user has feedback records for, keeping only those whose
        /// MeetingType equals the requested one.
        /// </summary>
        public ActionResult LisJoinedMeetingByType(string MeetingType,string UserId)
        {
            // The timer started here is read when costTime is built, before any row is projected.
            var watch = CommonHelper.TimerStart();
            IList<PFeedback> listfb = new List<PFeedback>();

            // A fresh JqGridParam, not one bound from the request, so paging starts from its
            // defaults; the query receives it by ref and its total, page and records are what the
            // response reports.
            JqGridParam jqgridparam = new JqGridParam();
            // The fixed "1" arguments are passed exactly as they stand; each returned feedback's
            // Entity is then used as the meeting key.
            listfb= _IPFeedbackBll.FindListByEntityTypeAndUser(ref jqgridparam,"1",UserId,"1");
            IList<PMeeting> list = new List<PMeeting>();
            // One meeting lookup per feedback record, so a user with 20 feedback rows causes 20
            // separate lookups before filtering.
            foreach (var fb in listfb)
            {
                PMeeting pm = new PMeeting();
                pm = _IPMeetingBll.FindEntityByGet(fb.Entity);
                // Meetings with a null or empty type are dropped, and the match is an exact,
                // case-sensitive string comparison: with MeetingType "2" only meetings typed "2"
                // are kept, and a null MeetingType parameter keeps nothing.
                if (!String.IsNullOrEmpty(pm.MeetingType)&&pm.MeetingType == MeetingType)
                {
                    list.Add(pm);
                }
            }
            // Select is deferred, so this lambda, with its per-row user lookup, runs only when the
            // rows are enumerated during serialization.
            var resultResult = list.Select(entity =>
            {
                // A null Sys_Creater gives an empty name instead of a lookup; timestamps below use
                // the invariant culture so a time such as 14:05:07 always renders as "14:05:07"
                // whatever the server culture.
                var createrName = entity.Sys_Creater == null ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
                return new
                {
                    CreaterName = createrName,
                    entity.PMeetingOID,
                    entity.MeetingName,
                    entity.MeetingTheme,
                    PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.MeetingAddr,
                    entity.Presenter,
                    entity.PresenterID,
                    entity.Recorder,
                    entity.RecorderID,
                    entity.MeetingType,
                    entity.MeetingContent,
                    entity.MeetingConclusion,
                    entity.OrgName,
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
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                    entity.Backup5,
                };
            });

            // The total, page and records values describe the feedback query, not the filtered
            // meeting list, so records can be larger than the number of rows returned.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),//查询时长        
                rows = resultResult
            };
            // Serialization enumerates the deferred rows here, so creator lookups happen after
            // costTime was taken and are not counted in it.
            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion

        #region 列表方法

        /// <summary>
        /// 根据结合查询条件获取数据列表返回Json
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pMeetingOID)
        {

            // Timing covers the list query only; the per-row creator lookups in the projection run
            // later during serialization.
            var watch = CommonHelper.TimerStart();

            // jqgridparam is bound from the request and passed by ref so the query can update its
            // paging fields, which are then read back for the response.
            IList<PMeeting> dataList = _IPMeetingBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Same row shape and full-second timestamp format as the joined-meeting list, with the
            // creator name fetched once per row.
            var resultResult = dataList.Select(entity =>
            {
                var createrName = entity.Sys_Creater == null ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
                return new
                {
                    CreaterName = createrName,
                    entity.PMeetingOID,
                    entity.MeetingName,
                    entity.MeetingTheme,
                    PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.MeetingAddr,
                    entity.Presenter,
                    entity.PresenterID,
                    entity.Recorder,
                    entity.RecorderID,
                    entity.MeetingType,
                    entity.MeetingContent,
                    entity.MeetingConclusion,
                    entity.OrgName,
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
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                    entity.Backup5,
                };
            });
            // total, page and records here reflect the filtered query, matching the rows that
            // follow.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),//查询时长        
                rows = resultResult
            };
            // Rows are enumerated only now, inside JsonHelper.ToJson.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 根据结合查询条件获取数据列表返回Json
        /// </summary>
        public ActionResult ListCompanyMeetForGrid(JqGridParam jqgridparam, string keywords,string meetingType,string orgID, string presenterID)
        {

            // Lists meetings of the current user's company, filtered by name keywords, type,
            // organisation and presenter.
            var watch = CommonHelper.TimerStart();

            // These three arrays are read by position: name i is compared with value i using
            // operator i, so adding a filter means adding to all three at the same index.
            string[] _PropertyNames = { PMeeting.PropertyNameMeetingName, PMeeting.PropertyNameMeetingType, PMeeting.PropertyNameOrgID, PMeeting.PropertyNameCompanyID, PMeeting.PropertyNamePresenterID};
            // The company value comes from the logged-in user, not from the request, so callers
            // cannot ask for another company's meetings through this action.
            string[] _PropertyValues = { keywords, meetingType, orgID, CurrentLoginUser.CompanyID.ToString(), presenterID };
            // Only the meeting name uses " like "; the other four filters are equality tests.
            string[] _PropertyOperators = { " like ", "=", "=", "=", "=" };

            // The query fills jqgridparam by ref with the paging figures returned below.
            IList<PMeeting> dataList = _IPMeetingBll.FindListByPropertyHql(ref jqgridparam, _PropertyNames, _PropertyValues, _PropertyOperators);
            // Plan and real times are cut to minutes here (a start at 14:05:07 shows "14:05"),
            // while create and edit times keep seconds; MeetingType stays the raw code and
            // typeName carries its dictionary name under the "PMeetingMeetingType" key, with an
            // empty string when the code is null.
            var resultResult = dataList.Select(entity =>
            {
                // One user lookup per row, made during serialization rather than during the query.
                var createrName = entity.Sys_Creater == null ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
                return new
                {
                    CreaterName = createrName,
                    entity.PMeetingOID,
                    entity.MeetingName,
                    entity.MeetingTheme,
                    PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.MeetingAddr,
                    entity.Presenter,
                    entity.PresenterID,
                    entity.Recorder,
                    entity.RecorderID,
                    entity.MeetingType,
                    typeName = entity.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode ("PMeetingMeetingType",entity.MeetingType) : "",
                    entity.MeetingContent,
                    entity.MeetingConclusion,
                    entity.OrgName,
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
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                    entity.Backup5,
                };
            });
            // costTime is taken here, before the deferred rows are projected, so it excludes the
            // per-row user and dictionary lookups.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),//查询时长        
                rows = resultResult
            };
            // JsonHelper.ToJson enumerates the rows, which triggers the per-row lookups.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Lists the current company's meetings with the same name, type and organisation filters
        /// as the company list, but filtered on the isPublic value instead of presenter.
        /// </summary>
        public ActionResult ListPublicMeeting(JqGridParam jqgridparam, string keywords, string meetingType, string orgID, string isPublic)
        {

            var watch = CommonHelper.TimerStart();

            // Positional arrays again: the fifth name, value and operator together form the
            // equality test on IsPublic.
            string[] _PropertyNames = { PMeeting.PropertyNameMeetingName, PMeeting.PropertyNameMeetingType, PMeeting.PropertyNameOrgID, PMeeting.PropertyNameCompanyID,PMeeting.PropertyNameIsPublic };
            // isPublic is passed on as the raw request string, and the company value again comes
            // from the logged-in user.
            string[] _PropertyValues = { keywords, meetingType, orgID, CurrentLoginUser.CompanyID.ToString(),isPublic};
            string[] _PropertyOperators = { " like ", "=", "=", "=", "=" };

            IList<PMeeting> dataList = _IPMeetingBll.FindListByPropertyHql(ref jqgridparam, _PropertyNames, _PropertyValues, _PropertyOperators);
            // Unlike the company list, MeetingType in these rows is replaced by the dictionary
            // display name, so clients get the name in both MeetingType and typeName and never the
            // stored code; each row makes two identical dictionary lookups plus one user lookup.
            var resultResult = dataList.Select(entity =>
            {
                // A null Sys_Creater skips the user lookup and yields an empty creator name.
                var createrName = entity.Sys_Creater == null ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
                return new
                {
                    CreaterName = createrName,
                    entity.PMeetingOID,
                    entity.MeetingName,
                    entity.MeetingTheme,
                    PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.MeetingAddr,
                    entity.Presenter,
                    entity.PresenterID,
                    entity.Recorder,
                    entity.RecorderID,
                    MeetingType = entity.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.MeetingType) : "",
                    typeName = entity.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.MeetingType) : "",
                    entity.MeetingContent,
                    entity.MeetingConclusion,
                    entity.OrgName,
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
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                    entity.Backup5,
                };
            });
            // Paging figures come from the jqgridparam the query updated by ref.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),//查询时长        
                rows = resultResult
            };
            // Rows, with their dictionary and user lookups, are built here during serialization.
            return Content(JsonHelper.ToJson(jsonData));
        }

        #endregion
    }
}
