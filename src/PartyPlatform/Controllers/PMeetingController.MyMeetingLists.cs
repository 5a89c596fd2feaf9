/*
 * Three jqGrid endpoints that return paged meeting rows as JSON: the meetings a user has feedback
 * records for, the meetings found by planned time and a started flag, and the meetings a user
 * hosts. Each action picks a user ID, either the supplied userOID or the current user, and runs
 * one business-layer query that takes the JqGridParam by ref. It then reads total, page and
 * records back from that parameter and projects every meeting into a flat anonymous row. Date
 * fields become invariant-culture strings, the creator ID becomes a user name and the meeting type
 * code becomes a dictionary name. The result is serialized with JsonHelper and returned as raw
 * content.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Globalization;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public partial class PMeetingController : PublicController
    {
        /// <summary>
        /// 复合查询-分页数据
        /// </summary>
        /// <param name="jqgridparam">jqgrid构造数据</param>
        /// <param name="keywords">会议名称,会议地点</param>
        /// <param name="startTime">会议时间开始</param>
        /// <param name="endTime">会议时间结束</param>
        /// <returns></returns>
        public ActionResult MyMeetingListJsonForGrid(JqGridParam jqgridparam, string keywords, string startTime, string endTime,string userOID)
        {
            // The timer covers the queries below, and its reading is taken before the JSON is
            // built.
            var sTimer = CommonHelper.TimerStart();
            // Starts empty and is replaced by the query result in either branch, so later code
            // never sees an unassigned list.
            IList<PFeedback> dataFeedback = new List<PFeedback>();
            IList<PMeeting> data = new List<PMeeting>();
            if (string.IsNullOrEmpty(userOID))
            {
                // Feedback records of entity type "1" for the current user. jqgridparam is passed
                // by ref, so paging is applied to the feedback records rather than to the
                // meetings, and the paging totals written back here describe feedback rows.
                dataFeedback = _IPFeedbackBll.FindListByEntityTypeAndUser(ref jqgridparam, "1", CurrentUserId.ToString(), "");
            }
            else { dataFeedback = _IPFeedbackBll.FindListByEntityTypeAndUser(ref jqgridparam, "1", userOID,""); }
            
            // Entity holds the ID of the meeting each feedback record belongs to. Only the current
            // page of feedback IDs is collected here.
            var feedbackIds = dataFeedback.Select(i=>i.Entity).ToList();
            // Loads every meeting and keeps those whose PMeetingOID is in the ID list. The
            // filtering happens in memory, with a linear Contains per meeting. A feedback ID with
            // no matching meeting simply produces no row.
            data = _IPMeetingBll.FindAll().Where(i=> feedbackIds.Contains(i.PMeetingOID)).ToList();
            // This inner join runs in the order of data, not in the order of the feedback page. If
            // two feedback records point at the same meeting, that meeting appears twice. A null
            // IsJoined becomes false, and a missing CheckInTime gives a null JoinedTime rather
            // than the empty string used for the other dates.
            var entityMeeting = from meeting in data
                              join feedbackItem in dataFeedback on meeting.PMeetingOID equals feedbackItem.Entity
                              select ( new { Meeting = meeting, IsJoined = feedbackItem.IsJoined == null ? false : feedbackItem.IsJoined, JoinedTime = feedbackItem.CheckInTime == null ? null : feedbackItem.CheckInTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) });
            // These values can only be read after the query call, because the call fills them
            // through the ref parameter.
            int total = jqgridparam.total;
            int page = jqgridparam.page;
            int record = jqgridparam.records;
            // Both entityMeeting and rows are deferred queries, so the join and the per-row
            // lookups run during serialization and are not counted in runtime.
            string runtime = CommonHelper.TimerEnd(sTimer);
            // The keys total, page, records and rows are the names jqGrid expects in its JSON
            // reader.
            var jsonData = new
            {
                total = total,
                page = page,
                records = record,
                runtime = runtime,
                rows = (from entity in entityMeeting
                        select new
                        {
                            
                            // One user lookup runs per row, and a Guid.Empty creator gives an
                            // empty name. The ternary guards only the empty GUID, not a lookup
                            // that finds no user.
                            Sys_CreaterName = entity.Meeting.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Meeting.Sys_Creater).UserName : "",
                           
                            PMeetingOID = entity.Meeting.PMeetingOID,
                            MeetingName = entity.Meeting.MeetingName,
                            MeetingTheme = entity.Meeting.MeetingTheme,
                            PlanStartTime = entity.Meeting.PlanStartTime == null ? "" : entity.Meeting.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            PlanFinishTime = entity.Meeting.PlanFinishTime == null ? "" : entity.Meeting.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            RealStartTime = entity.Meeting.RealStartTime == null ? "" : entity.Meeting.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            RealFinishTime = entity.Meeting.RealFinishTime == null ? "" : entity.Meeting.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            MeetingAddr = entity.Meeting.MeetingAddr,
                            Presenter = entity.Meeting.Presenter,
                            PresenterID = entity.Meeting.PresenterID,
                            Recorder = entity.Meeting.Recorder,
                            RecorderID = entity.Meeting.RecorderID,
                            MeetingType = entity.Meeting.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.Meeting.MeetingType) : "",
                            MeetingContent = entity.Meeting.MeetingContent,
                            MeetingConclusion = entity.Meeting.MeetingConclusion,
                            OrgName = entity.Meeting.OrgName,
                            OrgID = entity.Meeting.OrgID,
                            QRcode = entity.Meeting.QRcode,
                            IsPublic = entity.Meeting.IsPublic,
                            Score = entity.Meeting.Score,
                            RealScore = entity.Meeting.RealScore,
                            EntityType = entity.Meeting.EntityType,
                            Status = entity.Meeting.Status,
                            IDN = entity.Meeting.IDN,
                            StartFlowFlag = entity.Meeting.StartFlowFlag,
                            IsFlowEnd = entity.Meeting.IsFlowEnd,
                            Sys_CreateTime = entity.Meeting.Sys_CreateTime == null ? "" : entity.Meeting.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Meeting.Sys_Creater,
                            EditDate = entity.Meeting.EditDate == null ? "" : entity.Meeting.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.Meeting.EditUserId,
                            IsTemp = entity.Meeting.IsTemp,
                            IsChecked = entity.Meeting.IsChecked,
                            IsValid = entity.Meeting.IsValid,
                            DelFlag = entity.Meeting.DelFlag,
                            OrderNo = entity.Meeting.OrderNo,
                            Backup1 = entity.Meeting.Backup1,
                            Backup2 = entity.Meeting.Backup2,
                            Backup3 = entity.Meeting.Backup3,
                            Backup4 = entity.Meeting.Backup4,
                            Backup5 = entity.Meeting.Backup5,
                            IsJoined = entity.IsJoined,
                            JoinedTime = entity.JoinedTime

                        })
            };
            // The JSON text is returned through Content rather than Json, so the helper's own
            // serialization settings decide the output format.
            return Content(JsonHelper.ToJson(jsonData));
        }



        /// <summary>
        /// 复合查询-分页数据（在线会议）
        /// </summary>
        /// <param name="jqgridparam">jqgrid构造数据</param>
        /// <param name="keywords">会议名称,会议地点</param>
        /// <param name="startTime">会议时间开始</param>
        /// <param name="endTime">会议时间结束</param>
        /// <returns></returns>
        public ActionResult MyMeetingIfStarted(JqGridParam jqgridparam, string keywords, string startTime, string endTime, string userOID,string isStarted)
        {
            // Same row shape as the action above, but here the meeting query itself does the
            // filtering and paging. keywords and isStarted are passed through to it.
            var sTimer = CommonHelper.TimerStart();
            // dataFeedback is declared but never filled in this action. IsJoined and JoinedTime
            // are instead read from the meeting entity.
            IList<PFeedback> dataFeedback = new List<PFeedback>();
            IList<PMeeting> data = new List<PMeeting>();
            // An empty or null userOID falls back to CurrentUserId. Any other value must be a GUID
            // string, because Guid.Parse throws a FormatException otherwise.
            if (string.IsNullOrEmpty(userOID))
            {
                // GetListByUserPlanTime receives the user as a Guid. Through the ref parameter, it
                // writes the paging totals that are read below.
                data = _IPMeetingBll.GetListByUserPlanTime(ref jqgridparam,CurrentUserId,isStarted,keywords);
            }
            else { data = _IPMeetingBll.GetListByUserPlanTime(ref jqgridparam, Guid.Parse(userOID), isStarted,keywords); }

            // Read after the query, because the query sets them through the ref parameter.
            int total = jqgridparam.total;
            int page = jqgridparam.page;
            int record = jqgridparam.records;
            // The timer stops before rows is enumerated, so the per-row user and dictionary
            // lookups are not included in runtime.
            string runtime = CommonHelper.TimerEnd(sTimer);
            // Uses the same grid envelope as the other actions, so one grid definition on the
            // client can read any of them.
            var jsonData = new
            {
                total = total,
                page = page,
                records = record,
                runtime = runtime,
                rows = (from entity in data
                        select new
                        {
                            // A Guid.Empty creator yields an empty name without a lookup. Any
                            // other value costs one user query per row.
                            Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PMeetingOID = entity.PMeetingOID,
                            MeetingName = entity.MeetingName,
                            MeetingTheme = entity.MeetingTheme,
                            PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            MeetingAddr = entity.MeetingAddr,
                            Presenter = entity.Presenter,
                            PresenterID = entity.PresenterID,
                            Recorder = entity.Recorder,
                            RecorderID = entity.RecorderID,
                            MeetingType = entity.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.MeetingType) : "",
                            MeetingContent = entity.MeetingContent,
                            MeetingConclusion = entity.MeetingConclusion,
                            OrgName = entity.OrgName,
                            OrgID = entity.OrgID,
                            QRcode = entity.QRcode,
                            IsPublic = entity.IsPublic,
                            Score = entity.Score,
                            RealScore = entity.RealScore,
                            EntityType = entity.EntityType,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            OrderNo = entity.OrderNo,
                            Backup1 = entity.Backup1,
                            Backup2 = entity.Backup2,
                            Backup3 = entity.Backup3,
                            Backup4 = entity.Backup4,
                            Backup5 = entity.Backup5,
                            IsJoined = entity.IsJoined,
                            JoinedTime = entity.JoinedTime

                        })
            };
            // Serialization enumerates rows, and this is the point where the lookups inside the
            // projection actually execute.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 复合查询-主持人分页数据
        /// </summary>
        /// <param name="jqgridparam">jqgrid构造数据</param>
        /// <param name="keywords">会议名称,主持人,会议地点</param>
        /// <param name="startTime">会议时间开始</param>
        /// <param name="endTime">会议时间结束</param>
        /// <returns></returns>
        public ActionResult MyHostMeetingListJsonForGrid(JqGridParam jqgridparam, string keywords,string startTime,string endTime,string userOID,string meetingType)
        {
            // Lists meetings hosted by a user, with keywords, meeting type and the start/end time
            // strings passed through to the query.
            var sTimer = CommonHelper.TimerStart();
            // Starts as an empty list, and either branch below replaces it.
            IList<PMeeting> data = new List<PMeeting>();
            // Here the choice depends on IsGuid rather than on emptiness. A null, empty or
            // malformed userOID all fall back to the current user instead of throwing.
            if (userOID.IsGuid())
            {    
                // FindHostMeeting takes the user ID as a string. It filters and pages on the
                // server side and writes the totals into jqgridparam.
                data = _IPMeetingBll.FindHostMeeting(ref jqgridparam, keywords, meetingType, startTime, endTime,userOID);
            }
            else
            {
                // The fallback passes CurrentUserId converted to a string, which matches the
                // string parameter used in the other branch.
                data = _IPMeetingBll.FindHostMeeting(ref jqgridparam, keywords, meetingType, startTime, endTime, CurrentUserId.ToString());
            }
            // Taken from jqgridparam after FindHostMeeting has updated it through the ref
            // parameter.
            int total = jqgridparam.total;
            int page = jqgridparam.page;
            int record = jqgridparam.records;
            // The runtime reported covers only the query, because row projection is deferred until
            // serialization.
            string runtime = CommonHelper.TimerEnd(sTimer);
            // The rows differ from the other two actions in three ways. The planned and real times
            // are cut to minutes ("yyyy-MM-dd HH:mm"), IsReport is included, and IsJoined and
            // JoinedTime are left out. Sys_CreateTime and EditDate still keep seconds.
            var jsonData = new
            {
                total = total,
                page = page,
                records = record,
                runtime = runtime,
                rows = (from entity in data
                        select new
                        {
                            // A user lookup runs per row, and a Guid.Empty creator maps to an
                            // empty string.
                            Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PMeetingOID = entity.PMeetingOID,
                            MeetingName = entity.MeetingName,
                            MeetingTheme = entity.MeetingTheme,
                            PlanStartTime = entity.PlanStartTime==null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo),
                            PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo),
                            RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo),
                            RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm", DateTimeFormatInfo.InvariantInfo),
                            MeetingAddr = entity.MeetingAddr,
                            Presenter = entity.Presenter,
                            PresenterID = entity.PresenterID,
                            Recorder = entity.Recorder,
                            RecorderID = entity.RecorderID,
                            MeetingType = entity.MeetingType!=null? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.MeetingType) : "",
                            MeetingContent = entity.MeetingContent,
                            MeetingConclusion = entity.MeetingConclusion,
                            OrgName=entity.OrgName,
                            OrgID=entity.OrgID,
                            QRcode = entity.QRcode,
                            IsPublic = entity.IsPublic,
                            IsReport = entity.IsReport,
                            Score = entity.Score,
                            RealScore = entity.RealScore,
                            EntityType = entity.EntityType,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            OrderNo = entity.OrderNo,
                            Backup1 = entity.Backup1,
                            Backup2 = entity.Backup2,
                            Backup3 = entity.Backup3,
                            Backup4 = entity.Backup4,
                            Backup5 = entity.Backup5,

                        })
            };
            // Returns the serialized grid envelope as plain content, the same way the other two
            // actions do.
            return Content(JsonHelper.ToJson(jsonData));
        }


    }
}
