/*
 * Serves meeting records as JSON for grids, dropdown lists and an edit form. Each action fetches
 * PMeeting entities through _IPMeetingBll, projects them into anonymous objects with nullable
 * times turned into invariant-format strings, and returns the JsonHelper output as plain content.
 * Grid actions wrap their rows in an envelope holding paging numbers read from jqgridparam and the
 * elapsed time from CommonHelper's timer, and look up each creator's user name through _ITUserBll.
 * Meeting type codes are turned into display names through _ITDicCfgBll in some actions and sent
 * as raw codes in others.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// PMeetingController
    /// </summary>
    public partial class PMeetingController : PublicController
    {
        /// <summary>
        /// MyCreateMeetingListJsonForGrid
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult MyCreateMeetingListJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            // The timer is started before the query so that serverMsg can report the time spent on
            // the server for this request.
            var watch = CommonHelper.TimerStart();
            IList<PMeeting> list = new List<PMeeting>();
            // jqgridparam is passed by ref, so the call can change its paging fields; the envelope
            // below reads total, page and records from it after this call. Only meetings matched
            // against the current user's id, as a string, and the keywords come back.
            list = _IPMeetingBll.FindMeetingByCreater(ref jqgridparam, CurrentUserId.ToString(), keywords);
            // The query is deferred, so nothing here runs until JsonHelper enumerates rows. For
            // each meeting whose Sys_Creater is not Guid.Empty, one _ITUserBll lookup fetches the
            // user name; an empty creator gives "" with no lookup.
            var rows = (from entity in list
                        let Sys_CreaterByUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                        select new
                        {
                            // The Id key carries the creator's user name, not the meeting key;
                            // PMeetingOID holds the key. Every time below uses the fixed
                            // "yyyy-MM-dd HH:mm:ss" pattern with invariant culture, so the text is
                            // the same on any server culture; a null time becomes "". MeetingType
                            // is sent as its dictionary display name from the
                            // "PMeetingMeetingType" group, not as the stored code.
                            Id = Sys_CreaterByUserName
                            ,
                            PMeetingOID = entity.PMeetingOID
                            ,
                            MeetingName = entity.MeetingName
                            ,
                            MeetingTheme = entity.MeetingTheme
                            ,
                            PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            MeetingAddr = entity.MeetingAddr
                            ,
                            Presenter = entity.Presenter
                            ,
                            PresenterID = entity.PresenterID
                            ,
                            Recorder = entity.Recorder
                            ,
                            RecorderID = entity.RecorderID
                            ,
                            MeetingType = entity.MeetingType != null ? _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.MeetingType) : ""
                            ,
                            MeetingContent = entity.MeetingContent
                            ,
                            MeetingConclusion = entity.MeetingConclusion
                            ,
                            OrgName = entity.OrgName
                            ,
                            OrgID = entity.OrgID
                            ,
                            QRcode = entity.QRcode
                            ,
                            IsPublic = entity.IsPublic
                            ,
                            Score = entity.Score
                            ,
                            RealScore = entity.RealScore
                            ,
                            EntityType = entity.EntityType
                            ,
                            Status = entity.Status
                            ,
                            IDN = entity.IDN
                            ,
                            StartFlowFlag = entity.StartFlowFlag
                            ,
                            IsFlowEnd = entity.IsFlowEnd
                            ,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            Sys_Creater = entity.Sys_Creater
                            ,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            EditUserId = entity.EditUserId
                            ,
                            IsTemp = entity.IsTemp
                            ,
                            IsChecked = entity.IsChecked
                            ,
                            IsValid = entity.IsValid
                            ,
                            DelFlag = entity.DelFlag
                            ,
                            OrderNo = entity.OrderNo
                            ,
                            Backup1 = entity.Backup1
                            ,
                            Backup2 = entity.Backup2
                            ,
                            Backup3 = entity.Backup3
                            ,
                            Backup4 = entity.Backup4
                            ,
                            Backup5 = entity.Backup5

                        });
            // TimerEnd is called while this object is built, which is before ToJson enumerates
            // rows. serverMsg therefore covers the paged query but not the per-row user and
            // dictionary lookups that run during serialization.
            var jsonData = new
            {
                totalCount = jqgridparam.total,
                pageIndex = jqgridparam.page,
                pageSize = jqgridparam.records,
                serverMsg = CommonHelper.TimerEnd(watch),
                rows = rows
            };
            // Content returns the JSON text as a plain string result, so the serialization format
            // is whatever JsonHelper produces rather than the MVC JsonResult format.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// ListGridForRelation
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="MeetingSt"></param>
        /// <param name="MeetingEt"></param>
        /// <returns></returns>
        public ActionResult ListGridForRelation(JqGridParam jqgridparam, string keywords, string MeetingSt, string MeetingEt)
        {
            // As in the grid action above, the timer brackets the query for the serverMsg field.
            var watch = CommonHelper.TimerStart();
            // The three filter arrays are read by index, so each position must line up across all
            // three. With keywords "plan", MeetingSt A and MeetingEt B this asks for MeetingName
            // like "plan", Sys_CreateTime > A and Sys_CreateTime < B. Sys_CreateTime appears twice
            // on purpose, once for each end of the range.
            string[] _filterByProperty = { "MeetingName", "Sys_CreateTime", "Sys_CreateTime" };
            string[] _filterValues = { keywords, MeetingSt, MeetingEt };
            // Both comparisons are strict, so a meeting created exactly at MeetingSt or MeetingEt
            // falls outside the range.
            string[] _filteroperate = { "like", ">", "<" };
            // Results are sorted newest first by creation time. jqgridparam is not passed here, so
            // the envelope echoes the paging values bound from the request.
            IList<PMeeting> list = _IPMeetingBll.FindListByPropertyHql(_filterByProperty, _filterValues, _filteroperate, "Sys_CreateTime Desc");
            // The projection matches the grid action above with two differences: MeetingType is
            // the raw stored code, not a dictionary name, and IsReport is included.
            var rows = (from entity in list
                        let Sys_CreaterByUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                        select new
                        {
                            // As above, Id is the creator's user name, and one user lookup runs
                            // per row with a non-empty Sys_Creater when the JSON is written.
                            Id = Sys_CreaterByUserName
                            ,
                            PMeetingOID = entity.PMeetingOID
                            ,
                            MeetingName = entity.MeetingName
                            ,
                            MeetingTheme = entity.MeetingTheme
                            ,
                            PlanStartTime = entity.PlanStartTime == null ? "" : entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            PlanFinishTime = entity.PlanFinishTime == null ? "" : entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            RealStartTime = entity.RealStartTime == null ? "" : entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            RealFinishTime = entity.RealFinishTime == null ? "" : entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            MeetingAddr = entity.MeetingAddr
                            ,
                            Presenter = entity.Presenter
                            ,
                            PresenterID = entity.PresenterID
                            ,
                            Recorder = entity.Recorder
                            ,
                            RecorderID = entity.RecorderID
                            ,
                            MeetingType = entity.MeetingType
                            ,
                            MeetingContent = entity.MeetingContent
                            ,
                            MeetingConclusion = entity.MeetingConclusion
                            ,
                            OrgName = entity.OrgName
                            ,
                            OrgID = entity.OrgID
                            ,
                            QRcode = entity.QRcode
                            ,
                            IsPublic = entity.IsPublic
                            ,
                            IsReport = entity.IsReport
                            ,
                            Score = entity.Score
                            ,
                            RealScore = entity.RealScore
                            ,
                            EntityType = entity.EntityType
                            ,
                            Status = entity.Status
                            ,
                            IDN = entity.IDN
                            ,
                            StartFlowFlag = entity.StartFlowFlag
                            ,
                            IsFlowEnd = entity.IsFlowEnd
                            ,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            Sys_Creater = entity.Sys_Creater
                            ,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                            ,
                            EditUserId = entity.EditUserId
                            ,
                            IsTemp = entity.IsTemp
                            ,
                            IsChecked = entity.IsChecked
                            ,
                            IsValid = entity.IsValid
                            ,
                            DelFlag = entity.DelFlag
                            ,
                            OrderNo = entity.OrderNo
                            ,
                            Backup1 = entity.Backup1
                            ,
                            Backup2 = entity.Backup2
                            ,
                            Backup3 = entity.Backup3
                            ,
                            Backup4 = entity.Backup4
                            ,
                            Backup5 = entity.Backup5

                        });
            // This envelope has the same shape as the one in MyCreateMeetingListJsonForGrid, so
            // one grid client can read either action.
            var jsonData = new
            {
                totalCount = jqgridparam.total,
                pageIndex = jqgridparam.page,
                pageSize = jqgridparam.records,
                serverMsg = CommonHelper.TimerEnd(watch),
                rows = rows
            };
            // The rows are enumerated here, inside ToJson, and that is also where the per-row user
            // lookups take place.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// ListJsonForDdl
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PMeetingOID)
        {
            // A non-empty PMeetingOID selects the meetings for that id alone; null or "" falls
            // back to the paged keyword search.
            IList<PMeeting> list = new List<PMeeting>();
            // Only a non-empty id takes this branch; whitespace counts as non-empty and is passed
            // on as it is.
            if (PMeetingOID != null && PMeetingOID != "")
                list = _IPMeetingBll.FindListById(PMeetingOID);
            else
                list = _IPMeetingBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Dropdown output has no envelope: it is a bare JSON array with no paging or timing
            // fields, even when the paged branch above was used.
            var jsonData = (from entity in list
                            select new
                            {
                                // Each item carries the same id and name twice, under id/name and
                                // under Value/Text, so a client can bind whichever pair of key
                                // names it expects.
                                id = entity.PMeetingOID,
                                name = entity.MeetingName,
                                Value = entity.PMeetingOID,
                                Text = entity.MeetingName
                            });
            // The list is enumerated during serialization, and an empty list gives an empty JSON
            // array.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// ListCompanyMeetingForDdl
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListCompanyMeetingForDdl(JqGridParam jqgridparam, string keywords, string companyId, string BranchId, string meetingType)
        {
            // Five filters are lined up by index across the three arrays below.
            IList<PMeeting> list = new List<PMeeting>();
            // Meeting name, organisation, company, public flag and meeting type are filtered in
            // that order. OrgID is matched against the BranchId argument and CompanyID against
            // companyId.
            string[] _filterByProperty = { PMeeting.PropertyNameMeetingName, PMeeting.PropertyNameOrgID, PMeeting.PropertyNameCompanyID, PMeeting.PropertyNameIsPublic, PMeeting.PropertyNameMeetingType };
            // IsPublic is fixed to "1", so only meetings whose stored flag matches "1" are
            // returned, whatever the caller sends.
            string[] _filterValues = { keywords, BranchId, companyId, "1", meetingType };
            // The name is matched with "like" and the other four fields with exact equality.
            string[] _filteroperate = { "like", "=", "=", "=", "=" };
            // jqgridparam goes by ref, so paging applies to this query, but the paging numbers are
            // not sent back to the client.
            list = _IPMeetingBll.FindListByPropertyHql(ref jqgridparam, _filterByProperty, _filterValues, _filteroperate);

            // The item shape is the same as in ListJsonForDdl, so either action can feed the same
            // dropdown.
            var jsonData = (from entity in list
                            select new
                            {
                                // id and Value both hold the meeting key, and name and Text both
                                // hold the meeting name.
                                id = entity.PMeetingOID,
                                name = entity.MeetingName,
                                Value = entity.PMeetingOID,
                                Text = entity.MeetingName
                            });
            // The bare array is returned as string content, as in ListJsonForDdl.
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// The action accepts POST only. ValidateInput(false) turns off ASP.NET request validation
        /// for this action, so posted values containing markup do not raise a validation error.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // With a key this loads an existing meeting; without one it builds a blank PMeeting
            // whose fields are filled in with defaults below, which gives a new form its starting
            // values.
            PMeeting entity = null;
            // A null or empty KeyValue takes the new-entity branch. Any other text must parse as a
            // Guid, or Guid.Parse throws a FormatException.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // KeyValue is parsed as a Guid before the load, so the loader receives a Guid and
                // not the raw string.
                entity = _IPMeetingBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A fresh PMeeting starts with Guid.Empty in its Guid fields and nulls in its
                // nullable ones, so every default branch in the object below applies.
                entity = new PMeeting();
            }
            // The creator's user name is looked up only when Sys_Creater is set; a new entity
            // gives "".
            var Sys_CreaterByUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "";
            // An empty PMeetingOID is replaced with Guid.NewGuid(), so each call for a new meeting
            // hands out a different key. Null times fall back to DateTime.Now.ToString(), which
            // uses the server's current culture and not the fixed invariant pattern. Null flags
            // default to true, Score and RealScore to 0.0, OrderNo to 0, IDN to the logged-in
            // user's IDN and strings to "". Guid fields pass through unchanged, and
            // MeetingTypeCode keeps the raw code next to the translated MeetingType name.
            var jsonData = new
            {
                Id = Sys_CreaterByUserName
                ,
                PMeetingOID = (entity.PMeetingOID == Guid.Empty) ? Guid.NewGuid() : entity.PMeetingOID
                ,
                MeetingName = (entity.MeetingName == null) ? "" : entity.MeetingName
                ,
                MeetingTheme = (entity.MeetingTheme == null) ? "" : entity.MeetingTheme
                ,
                PlanStartTime = (entity.PlanStartTime != null) ? entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                ,
                PlanFinishTime = (entity.PlanFinishTime != null) ? entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                ,
                RealStartTime = (entity.RealStartTime != null) ? entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                ,
                RealFinishTime = (entity.RealFinishTime != null) ? entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                ,
                MeetingAddr = (entity.MeetingAddr == null) ? "" : entity.MeetingAddr
                ,
                Presenter = (entity.Presenter == null) ? "" : entity.Presenter
                ,
                PresenterID = (entity.PresenterID != Guid.Empty) ? entity.PresenterID : Guid.Empty
                ,
                Recorder = (entity.Recorder == null) ? "" : entity.Recorder
                ,
                RecorderID = (entity.RecorderID != Guid.Empty) ? entity.RecorderID : Guid.Empty
                ,
                MeetingType = (entity.MeetingType == null) ? "" : _ITDicCfgBll.getDicNamebyCode("PMeetingMeetingType", entity.MeetingType)
                ,
                MeetingTypeCode = (entity.MeetingType == null) ? "" : entity.MeetingType
                ,
                MeetingContent = (entity.MeetingContent == null) ? "" : entity.MeetingContent
                ,
                MeetingConclusion = (entity.MeetingConclusion == null) ? "" : entity.MeetingConclusion
                ,
                OrgName = (entity.OrgName == null) ? "" : entity.OrgName
                ,
                OrgID = (entity.OrgID != Guid.Empty) ? entity.OrgID : Guid.Empty
                ,
                QRcode = (entity.QRcode == null) ? "" : entity.QRcode
                ,
                IsPublic = (entity.IsPublic == null) ? true : entity.IsPublic
                ,
                Score = (entity.Score == null) ? 0.0 : entity.Score
                ,
                RealScore = (entity.RealScore == null) ? 0.0 : entity.RealScore
                ,
                EntityType = (entity.EntityType != Guid.Empty) ? entity.EntityType : Guid.Empty
                ,
                Status = (entity.Status == null) ? "" : entity.Status
                ,
                IDN = (entity.IDN == null) ? CurrentLoginUser.IDN : entity.IDN
                ,
                StartFlowFlag = (entity.StartFlowFlag == null) ? true : entity.StartFlowFlag
                ,
                IsFlowEnd = (entity.IsFlowEnd == null) ? true : entity.IsFlowEnd
                ,
                Sys_CreateTime = (entity.Sys_CreateTime != null) ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                ,
                Sys_Creater = (entity.Sys_Creater != Guid.Empty) ? entity.Sys_Creater : Guid.Empty
                ,
                EditDate = (entity.EditDate != null) ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                ,
                EditUserId = (entity.EditUserId != Guid.Empty) ? entity.EditUserId : Guid.Empty
                ,
                IsTemp = (entity.IsTemp == null) ? true : entity.IsTemp
                ,
                IsChecked = (entity.IsChecked == null) ? true : entity.IsChecked
                ,
                IsValid = (entity.IsValid == null) ? true : entity.IsValid
                ,
                DelFlag = (entity.DelFlag == null) ? true : entity.DelFlag
                ,
                OrderNo = (entity.OrderNo == null) ? 0 : entity.OrderNo
                ,
                Backup1 = (entity.Backup1 == null) ? "" : entity.Backup1
                ,
                Backup2 = (entity.Backup2 == null) ? "" : entity.Backup2
                ,
                Backup3 = (entity.Backup3 == null) ? "" : entity.Backup3
                ,
                Backup4 = (entity.Backup4 == null) ? "" : entity.Backup4
                ,
                Backup5 = (entity.Backup5 == null) ? "" : entity.Backup5

            };
            // One flat object is serialized, not an array or envelope, so the client reads the
            // fields straight from the top level.
            string strJson = JsonHelper.ToJson(jsonData);
            // The JSON is returned as string content, matching the list actions above.
            return Content(strJson);
        }
    }
}
