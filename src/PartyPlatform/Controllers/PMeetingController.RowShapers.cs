/*
 * Turns meeting records into flat anonymous row objects, each a projection of one PMeeting with
 * its stored codes and timestamps changed into display strings. Every shaper looks up the
 * creator's user name through _ITUserBll and the meeting-type name through _ITDicCfgBll under the
 * "PMeetingMeetingType" dictionary, so each row costs one user lookup plus one or two dictionary
 * lookups. The shapers differ only in timestamp precision, whether MeetingType holds the raw code
 * or its name, whether IsReport is present, and whether joining fields are added. No state is kept
 * between calls, and the shapers do not depend on one another.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Data.Common;
using System.Net.Http;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public partial class PMeetingController : PublicController
    {
        /// <summary>
        /// Puts the dictionary name into both MeetingType and MeetingTypeName, so neither member
        /// carries the raw code; the lookup runs twice per row. Plan and real times are cut to
        /// minutes, while Sys_CreateTime and EditDate keep seconds. SysOrgName holds the creator's
        /// UserName, not an organization name, and is "" when Sys_Creater equals the empty Guid.
        /// </summary>
        private dynamic MeetingTypeNamesRow(PMeeting entity)
        {
            // Reads Sys_Creater once and discards the value, so a null entity throws
            // NullReferenceException here, before any user or dictionary lookup is made.
            _ = entity.Sys_Creater;
            // Each nullable timestamp becomes "" rather than null, so every time member is always
            // a string. InvariantInfo keeps digits and separators fixed whatever the server
            // culture is: a plan start at 14:05:09 renders its time as 14:05, and HH gives 24-hour
            // hours. The creator lookup reads UserName straight from FindEntityByGet's result, so
            // a non-empty Sys_Creater must resolve to an existing user.
            return new
            {
                SysOrgName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PMeetingOID = entity.PMeetingOID,
                MeetingName = entity.MeetingName,
                MeetingTheme = entity.MeetingTheme,
                PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                MeetingAddr = entity.MeetingAddr,
                Presenter = entity.Presenter,
                PresenterID = entity.PresenterID,
                Recorder = entity.Recorder,
                RecorderID = entity.RecorderID,
                MeetingType = entity.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.MeetingType) : "",
                MeetingTypeName = entity.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.MeetingType) : "",
                MeetingContent = entity.MeetingContent,
                MeetingConclusion = entity.MeetingConclusion,
                OrgName = entity.OrgName,
                OrgID = entity.OrgID,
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
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                Backup5 = entity.Backup5
            };
        }

        /// <summary>
        /// Keeps the stored code in MeetingType and puts its dictionary name in MeetingTypeName, so
        /// a caller can show the name and still send back the code, for example to preselect a
        /// dropdown. Plan and real times use minute precision, and IsReport is included.
        /// </summary>
        private dynamic MeetingTypeCodeRow(PMeeting entity)
        {
            // Dereferences the entity up front; a null argument fails with NullReferenceException
            // at this line rather than partway through building the row.
            _ = entity.Sys_Creater;
            // MeetingType is copied unchanged, so a null code stays null here, while
            // MeetingTypeName falls back to "" in that case. A non-null code, even an empty
            // string, still goes to getDicNamebyCode.
            return new
            {
                SysOrgName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PMeetingOID = entity.PMeetingOID,
                MeetingName = entity.MeetingName,
                MeetingTheme = entity.MeetingTheme,
                PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                MeetingAddr = entity.MeetingAddr,
                Presenter = entity.Presenter,
                PresenterID = entity.PresenterID,
                Recorder = entity.Recorder,
                RecorderID = entity.RecorderID,
                MeetingType = entity.MeetingType,
                MeetingTypeName = entity.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.MeetingType) : "",
                MeetingContent = entity.MeetingContent,
                MeetingConclusion = entity.MeetingConclusion,
                OrgName = entity.OrgName,
                OrgID = entity.OrgID,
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
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                Backup5 = entity.Backup5
            };
        }

        /// <summary>
        /// Formats all six timestamps with seconds, so a real finish at 09:30:00 appears as
        /// 09:30:00, not 09:30. MeetingType carries the dictionary name in place of the code, and
        /// there is no separate MeetingTypeName member. IsReport is kept.
        /// </summary>
        private dynamic MeetingFullTimeRow(PMeeting entity)
        {
            // Touches Sys_Creater first; with a null entity the method stops here with
            // NullReferenceException, and no lookup service is called.
            _ = entity.Sys_Creater;
            // The creator check compares against default(Guid), which is the all-zero Guid, so
            // only a set creator id triggers FindEntityByGet. A missing meeting type gives ""
            // without calling the dictionary service.
            return new
            {
                SysOrgName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PMeetingOID = entity.PMeetingOID,
                MeetingName = entity.MeetingName,
                MeetingTheme = entity.MeetingTheme,
                PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                IsReport = entity.IsReport,
                Score = entity.Score,
                RealScore = entity.RealScore,
                EntityType = entity.EntityType,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                Backup5 = entity.Backup5
            };
        }

        /// <summary>
        /// Same member set as the full-time shaper, but the four plan and real times drop their
        /// seconds ("yyyy-MM-dd HH:mm"), while Sys_CreateTime and EditDate keep them. MeetingType
        /// holds the dictionary name, and IsReport is included.
        /// </summary>
        private dynamic MeetingShortTimeRow(PMeeting entity)
        {
            // Reading Sys_Creater here makes a null entity fail immediately with
            // NullReferenceException, before the anonymous object starts to evaluate.
            _ = entity.Sys_Creater;
            // Minute formatting truncates and does not round: 10:59:59 renders as 10:59. A row
            // built here has the same member names and formats as one from MeetingListRow, so the
            // two can share a consumer.
            return new
            {
                SysOrgName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PMeetingOID = entity.PMeetingOID,
                MeetingName = entity.MeetingName,
                MeetingTheme = entity.MeetingTheme,
                PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                IsReport = entity.IsReport,
                Score = entity.Score,
                RealScore = entity.RealScore,
                EntityType = entity.EntityType,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                Backup5 = entity.Backup5
            };
        }

        /// <summary>
        /// Takes a dynamic wrapper rather than a PMeeting. The wrapper must expose Meeting (a
        /// PMeeting), IsJoined and JoinedTime, or the runtime binder throws when those members are
        /// read. The result is the seconds-precision meeting row without IsReport, plus the joining
        /// fields copied from the wrapper.
        /// </summary>
        private dynamic FeedbackMeetingRow(dynamic entity)
        {
            // Converting entity.Meeting to a PMeeting local makes every later member access
            // statically bound, so the meeting members are checked at compile time. Only the last
            // two members stay dynamic. A Meeting value that is not a PMeeting throws here at run
            // time.
            PMeeting meeting = entity.Meeting;
            // If the wrapper's Meeting is null, this read throws NullReferenceException before any
            // user or dictionary lookup is made.
            _ = meeting.Sys_Creater;
            // The casts on IsJoined and JoinedTime give those anonymous members the static types
            // bool? and string, not dynamic. A JoinedTime that is not a string, or an IsJoined
            // that cannot convert to bool?, throws a runtime binder exception. Timestamps use
            // seconds, and MeetingType holds the dictionary name.
            return new
            {
                SysOrgName = meeting.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(meeting.Sys_Creater).UserName : "",
                PMeetingOID = meeting.PMeetingOID,
                MeetingName = meeting.MeetingName,
                MeetingTheme = meeting.MeetingTheme,
                PlanStartTime = meeting.PlanStartTime == null ? "" : meeting.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanFinishTime = meeting.PlanFinishTime == null ? "" : meeting.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealStartTime = meeting.RealStartTime == null ? "" : meeting.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealFinishTime = meeting.RealFinishTime == null ? "" : meeting.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                MeetingAddr = meeting.MeetingAddr,
                Presenter = meeting.Presenter,
                PresenterID = meeting.PresenterID,
                Recorder = meeting.Recorder,
                RecorderID = meeting.RecorderID,
                MeetingType = meeting.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", meeting.MeetingType) : "",
                MeetingContent = meeting.MeetingContent,
                MeetingConclusion = meeting.MeetingConclusion,
                OrgName = meeting.OrgName,
                OrgID = meeting.OrgID,
                QRcode = meeting.QRcode,
                IsPublic = meeting.IsPublic,
                Score = meeting.Score,
                RealScore = meeting.RealScore,
                EntityType = meeting.EntityType,
                Status = meeting.Status,
                IDN = meeting.IDN,
                StartFlowFlag = meeting.StartFlowFlag,
                IsFlowEnd = meeting.IsFlowEnd,
                Sys_CreateTime = meeting.Sys_CreateTime == null ? "" : meeting.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = meeting.Sys_Creater,
                EditDate = meeting.EditDate == null ? "" : meeting.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = meeting.EditUserId,
                IsTemp = meeting.IsTemp,
                IsChecked = meeting.IsChecked,
                IsValid = meeting.IsValid,
                DelFlag = meeting.DelFlag,
                OrderNo = meeting.OrderNo,
                Backup1 = meeting.Backup1,
                Backup2 = meeting.Backup2,
                Backup3 = meeting.Backup3,
                Backup4 = meeting.Backup4,
                Backup5 = meeting.Backup5,
                IsJoined = (bool?)entity.IsJoined,
                JoinedTime = (string)entity.JoinedTime
            };
        }

        /// <summary>
        /// Builds the same shape as the feedback row but reads IsJoined and JoinedTime directly
        /// from the PMeeting, so the caller has to fill those members on the entity before calling.
        /// Times keep seconds, and IsReport is left out.
        /// </summary>
        private dynamic JoinedMeetingRow(PMeeting entity)
        {
            // Dereferences the entity before the row is built; a null entity throws
            // NullReferenceException here.
            _ = entity.Sys_Creater;
            // IsJoined and JoinedTime are copied with their declared types and no conversion,
            // unlike FeedbackMeetingRow, which casts them. MeetingType is replaced by its
            // dictionary name, or "" when the code is null.
            return new
            {
                SysOrgName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PMeetingOID = entity.PMeetingOID,
                MeetingName = entity.MeetingName,
                MeetingTheme = entity.MeetingTheme,
                PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            };
        }

        /// <summary>
        /// Produces list rows: plan and real times to the minute, system timestamps to the second,
        /// MeetingType as the dictionary name, and IsReport included. Each call does its own user
        /// and dictionary lookups, so shaping N meetings makes N creator lookups and up to N
        /// dictionary lookups.
        /// </summary>
        private dynamic MeetingListRow(PMeeting entity)
        {
            // Reads Sys_Creater and discards it, so a null entity throws NullReferenceException at
            // this line before any service call is made.
            _ = entity.Sys_Creater;
            // Empty-Guid creators give SysOrgName "", and null timestamps give "". An entity with
            // no creator, no type and no dates therefore yields only strings and raw values, with
            // no service call at all. A 24-hour time such as 18:45:30 shows as 18:45.
            return new
            {
                SysOrgName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PMeetingOID = entity.PMeetingOID,
                MeetingName = entity.MeetingName,
                MeetingTheme = entity.MeetingTheme,
                PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                IsReport = entity.IsReport,
                Score = entity.Score,
                RealScore = entity.RealScore,
                EntityType = entity.EntityType,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                Backup5 = entity.Backup5
            };
        }

        /// <summary>
        /// Leaves out IsReport altogether, so consumers of this row never receive that flag. All
        /// six timestamps keep seconds, and MeetingType holds the dictionary name rather than the
        /// code. Apart from the missing IsReport member, the row matches the full-time shaper.
        /// </summary>
        private dynamic MeetingNoReportRow(PMeeting entity)
        {
            // A null entity fails here with NullReferenceException, ahead of the creator and
            // dictionary lookups.
            _ = entity.Sys_Creater;
            // Sys_CreateTime and EditDate use the same "yyyy-MM-dd HH:mm:ss" invariant format as
            // the other times here, so every timestamp in this row has the same width. A null
            // EditDate becomes "", and EditUserId is copied unchanged.
            return new
            {
                SysOrgName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PMeetingOID = entity.PMeetingOID,
                MeetingName = entity.MeetingName,
                MeetingTheme = entity.MeetingTheme,
                PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                Backup5 = entity.Backup5
            };
        }
    }
}
