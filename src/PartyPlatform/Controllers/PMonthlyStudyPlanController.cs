/*
 * Serves monthly study plan records as JSON for grid, dropdown and form screens, and saves or
 * deletes them from posted form data. Each action takes its request parameters, calls the injected
 * _IPMonthlyStudyPlanBll, projects the entities into anonymous objects, serializes them with
 * JsonHelper.ToJson and returns the string through Content. The grid actions pass JqGridParam by
 * ref so the business layer can fill in the paging totals before the response envelope reads them.
 * EntityJson supplies the values that fill an add or edit form, and SubmitForm receives that form
 * back. User-name lookups, the logged-in user and the current user id all come from the
 * PublicController base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;


using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using Newtonsoft.Json;
using System.Globalization;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
	/// <summary>
	/// _ITUserBll, CurrentLoginUser and CurrentUserId are inherited from PublicController; every
	/// creator-name and person-in-charge lookup below goes through _ITUserBll.
	/// </summary>
	public class PMonthlyStudyPlanController : PublicController
    {
        /// <summary>
        /// Public settable property rather than a constructor parameter, so it must be assigned
        /// from outside before any action runs; every action dereferences it.
        /// </summary>
        public IPMonthlyStudyPlanBll _IPMonthlyStudyPlanBll { get; set; }

        /// <summary>
        /// Returns one grid page of plans filtered by keywords, in the total/page/records/rows
        /// shape a jqGrid reader expects.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pMonthlyStudyPlanOID)
        {
			// The timer covers only the business-layer call, because the projection below is
			// deferred and runs later.
			var watch = CommonHelper.TimerStart();
			
            // jqgridparam is passed by ref so FindListByForeignKeys can write total, page and
            // records into it; the envelope below reads those values after the call.
            IList<PMonthlyStudyPlan> listT = _IPMonthlyStudyPlanBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // The query is lazy and is only enumerated when JsonHelper.ToJson serializes rows,
            // after costtime has been taken. Nullable dates become "" when null; otherwise they
            // use the fixed pattern yyyy-MM-dd HH:mm:ss with invariant culture, so the 24-hour
            // layout does not change with the server culture.
            var listTT = from entity in listT
                         select new
                         {

                             // new Guid() is Guid.Empty, so a row with no creator gets an empty
                             // name without a lookup. Any other creator costs one FindEntityByGet
                             // call per row, made during serialization.
                             Sys_Creater_Name = (entity.Sys_Creater != new Guid()) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                         
	                         PMonthlyStudyPlanOID = entity.PMonthlyStudyPlanOID,
	                         MonthlyStudyTitle = entity.MonthlyStudyTitle,
	                         AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK,
	                         AnnualStudyPlanName = entity.AnnualStudyPlanName,
	                         GeneralPartyBranch = entity.GeneralPartyBranch,
	                         GeneralPartyBranchID = entity.GeneralPartyBranchID,
	                         PartyBranch = entity.PartyBranch,
	                         PartyBranchID = entity.PartyBranchID,
	                         PlanContent = entity.PlanContent,
	                         PersonInCharge = entity.PersonInCharge,
	                         PersonInChargeID = entity.PersonInChargeID,
	                         Year = entity.Year,
	                         Month = entity.Month,
	                         StudyStyle = entity.StudyStyle,
	                         Participants = entity.Participants,
	                         PMeeting_FK = entity.PMeeting_FK,
	                         MeetingName = entity.MeetingName,
	                         EntityType = entity.EntityType,
	                         PlanType = entity.PlanType,
	                         PlanStartDate = (entity.PlanStartDate == null) ? "" : ((DateTime)(entity.PlanStartDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
	                         PlanEndDate = (entity.PlanEndDate == null) ? "" : ((DateTime)(entity.PlanEndDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
	                         Status = entity.Status,
	                         IDN = entity.IDN,
	                         StartFlowFlag = entity.StartFlowFlag,
	                         IsFlowEnd = entity.IsFlowEnd,
	                         Sys_CreateTime = (entity.Sys_CreateTime == null) ? "" : ((DateTime)(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
	                         Sys_Creater = entity.Sys_Creater,
	                         EditDate = (entity.EditDate == null) ? "" : ((DateTime)(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
	                         Backup5 = entity.Backup5}; 

            // costtime is an extra field beside the standard grid keys. rows still holds the
            // unevaluated query at this point.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
				costtime = CommonHelper.TimerEnd(watch),
                rows = listTT
            };

            // Returns the JSON as plain content, not as a JsonResult, so the MVC JSON serializer
            // is never involved.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Same projection and envelope as ListJsonForGrid, so one grid definition can read either
        /// endpoint. Only the source of the rows differs.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pMonthlyStudyPlanOID)
        {
			// As in ListJsonForGrid, costtime measures only the data call, not the deferred
			// projection.
			var watch = CommonHelper.TimerStart();
			
            // Rows come from FindSelfUnstartInfo. It fills the paging fields of jqgridparam
            // through ref, just as FindListByForeignKeys does.
            IList<PMonthlyStudyPlan> listT = _IPMonthlyStudyPlanBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Deferred like the other grid projections, with the same null-to-"" date handling and
            // invariant date pattern.
            var listTT = from entity in listT
                         select new
                         {

                             // Blank creators produce "". Any other creator triggers one user
                             // lookup per row when the JSON is written.
                             Sys_Creater_Name = (entity.Sys_Creater != new Guid()) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                         
	                         PMonthlyStudyPlanOID = entity.PMonthlyStudyPlanOID,
	                         MonthlyStudyTitle = entity.MonthlyStudyTitle,
	                         AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK,
	                         AnnualStudyPlanName = entity.AnnualStudyPlanName,
	                         GeneralPartyBranch = entity.GeneralPartyBranch,
	                         GeneralPartyBranchID = entity.GeneralPartyBranchID,
	                         PartyBranch = entity.PartyBranch,
	                         PartyBranchID = entity.PartyBranchID,
	                         PlanContent = entity.PlanContent,
	                         PersonInCharge = entity.PersonInCharge,
	                         PersonInChargeID = entity.PersonInChargeID,
	                         Year = entity.Year,
	                         Month = entity.Month,
	                         StudyStyle = entity.StudyStyle,
	                         Participants = entity.Participants,
	                         PMeeting_FK = entity.PMeeting_FK,
	                         MeetingName = entity.MeetingName,
	                         EntityType = entity.EntityType,
	                         PlanType = entity.PlanType,
	                         PlanStartDate = (entity.PlanStartDate == null) ? "" : ((DateTime)(entity.PlanStartDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
	                         PlanEndDate = (entity.PlanEndDate == null) ? "" : ((DateTime)(entity.PlanEndDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
	                         Status = entity.Status,
	                         IDN = entity.IDN,
	                         StartFlowFlag = entity.StartFlowFlag,
	                         IsFlowEnd = entity.IsFlowEnd,
	                         Sys_CreateTime = (entity.Sys_CreateTime == null) ? "" : ((DateTime)(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
	                         Sys_Creater = entity.Sys_Creater,
	                         EditDate = (entity.EditDate == null) ? "" : ((DateTime)(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
	                         Backup5 = entity.Backup5}; 

            // Paging values here are whatever FindSelfUnstartInfo wrote into jqgridparam.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
				costtime = CommonHelper.TimerEnd(watch),
                rows = listTT
            };

            // Serialized text goes back as content. A failure inside the deferred projection
            // surfaces here, because this method has no try/catch.
            return Content(JsonHelper.ToJson(jsonData));
        }
        
        /// <summary>
        /// Feeds a dropdown. A non-empty PMonthlyStudyPlanOID selects lookup by key; null or ""
        /// falls back to the keyword search with paging.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PMonthlyStudyPlanOID)
        {
            IList<PMonthlyStudyPlan> listT = new List<PMonthlyStudyPlan>();

            //有提供主键id
            if (PMonthlyStudyPlanOID != null && PMonthlyStudyPlanOID != "")
                listT = _IPMonthlyStudyPlanBll.FindListById(PMonthlyStudyPlanOID);
            else
                listT = _IPMonthlyStudyPlanBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each item carries the key and the title twice: once under the generic id/name names
            // and once under their own field names.
            var listTT = from entity in listT
                         select new
                         {
                             id = entity.PMonthlyStudyPlanOID,
                             name = entity.MonthlyStudyTitle,
                             PMonthlyStudyPlanOID = entity.PMonthlyStudyPlanOID,
                             MonthlyStudyTitle = entity.MonthlyStudyTitle
                         };

            // Returns a bare JSON array with no paging envelope, even when the keyword branch used
            // jqgridparam.
            return Content(JsonHelper.ToJson(listTT));
        }

        #region 提交数据========================
        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so posted
        /// values containing markup are not rejected before the action runs.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Produces the values for an edit form when KeyValue is given, or defaults for an add
            // form when it is empty.
            PMonthlyStudyPlan entity = null;

            // A non-empty KeyValue must be a valid Guid. Guid.Parse throws on anything else, and
            // no catch here turns that into a JSON message.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Loads the stored record. Every field below is read from it and replaced by a
                // default only when missing.
                entity = _IPMonthlyStudyPlanBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A fresh entity makes every field below take its fallback value, which is what an
                // add form starts with.
                entity = new PMonthlyStudyPlan();
            }
              

            // Fallbacks: a missing or empty key gets a new Guid on every call, missing strings
            // become "", missing Guid fields become Guid.Empty, missing flags become true, OrderNo
            // becomes 0 and IDN comes from the logged-in user. Stored dates use the fixed
            // invariant pattern, but missing dates fall back to DateTime.Now.ToString(), which
            // follows the current culture's format instead.
            var jsonData = new
            {

                Sys_Creater_Name = (entity.Sys_Creater != new Guid()) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
              
                PMonthlyStudyPlanOID = (entity.PMonthlyStudyPlanOID == null || entity.PMonthlyStudyPlanOID == new Guid()) ? Guid.NewGuid() : entity.PMonthlyStudyPlanOID,
                MonthlyStudyTitle = (entity.MonthlyStudyTitle == null) ? "" : entity.MonthlyStudyTitle,
                AnnualStudyPlan_FK = (entity.AnnualStudyPlan_FK != null && entity.AnnualStudyPlan_FK != new Guid()) ? entity.AnnualStudyPlan_FK : new Guid(),
                AnnualStudyPlanName = (entity.AnnualStudyPlanName == null) ? "" : entity.AnnualStudyPlanName,
                GeneralPartyBranch = (entity.GeneralPartyBranch == null) ? "" : entity.GeneralPartyBranch,
                GeneralPartyBranchID = (entity.GeneralPartyBranchID != null && entity.GeneralPartyBranchID != new Guid()) ? entity.GeneralPartyBranchID : new Guid(),
                PartyBranch = (entity.PartyBranch == null) ? "" : entity.PartyBranch,
                PartyBranchID = (entity.PartyBranchID != null && entity.PartyBranchID != new Guid()) ? entity.PartyBranchID : new Guid(),
                PlanContent = (entity.PlanContent == null) ? "" : entity.PlanContent,
                PersonInCharge = (entity.PersonInCharge == null) ? "" : entity.PersonInCharge,
                PersonInChargeID = (entity.PersonInChargeID != null && entity.PersonInChargeID != new Guid()) ? entity.PersonInChargeID : new Guid(),
                Year = (entity.Year == null) ? "" : entity.Year,
                Month = (entity.Month == null) ? "" : entity.Month,
                StudyStyle = (entity.StudyStyle == null) ? "" : entity.StudyStyle,
                Participants = (entity.Participants == null) ? "" : entity.Participants,
                PMeeting_FK = (entity.PMeeting_FK != null && entity.PMeeting_FK != new Guid()) ? entity.PMeeting_FK : new Guid(),
                MeetingName = (entity.MeetingName == null) ? "" : entity.MeetingName,
                EntityType = (entity.EntityType != null && entity.EntityType != new Guid()) ? entity.EntityType : new Guid(),
                PlanType = (entity.PlanType != null && entity.PlanType != new Guid()) ? entity.PlanType : new Guid(),
                PlanStartDate = (entity.PlanStartDate != null) ? ((DateTime)(entity.PlanStartDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                PlanEndDate = (entity.PlanEndDate != null) ? ((DateTime)(entity.PlanEndDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Status = (entity.Status == null) ? "" : entity.Status,
                IDN = (entity.IDN == null) ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = (entity.StartFlowFlag == null) ? true : entity.StartFlowFlag,
                IsFlowEnd = (entity.IsFlowEnd == null) ? true : entity.IsFlowEnd,
                Sys_CreateTime = (entity.Sys_CreateTime != null) ? ((DateTime)(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = (entity.Sys_Creater != null && entity.Sys_Creater != new Guid()) ? entity.Sys_Creater : new Guid(),
                EditDate = (entity.EditDate != null) ? ((DateTime)(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = (entity.EditUserId != null && entity.EditUserId != new Guid()) ? entity.EditUserId : new Guid(),
                IsTemp = (entity.IsTemp == null) ? true : entity.IsTemp,
                IsChecked = (entity.IsChecked == null) ? true : entity.IsChecked,
                IsValid = (entity.IsValid == null) ? true : entity.IsValid,
                DelFlag = (entity.DelFlag == null) ? true : entity.DelFlag,
                OrderNo = (entity.OrderNo == null) ? 0 : entity.OrderNo,
                Backup1 = (entity.Backup1 == null) ? "" : entity.Backup1,
                Backup2 = (entity.Backup2 == null) ? "" : entity.Backup2,
                Backup3 = (entity.Backup3 == null) ? "" : entity.Backup3,
                Backup4 = (entity.Backup4 == null) ? "" : entity.Backup4,
                Backup5 = (entity.Backup5 == null) ? "" : entity.Backup5
            };

            // The anonymous object goes through the same JsonHelper as the list actions, so field
            // names match the grid rows.
            string str = JsonHelper.ToJson(jsonData);
            // Returned as raw content for the client form loader to parse.
            return Content(str);
        }


        /// <summary>
        /// formT is filled by MVC model binding from the posted form fields. KeyValue decides
        /// between updating an existing record and inserting a new one.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PMonthlyStudyPlan formT)
        {
            try
            {
                PMonthlyStudyPlan entity = new PMonthlyStudyPlan();
                // The message is picked by comparing KeyValue with "" only, before the branch
                // below tests null-or-empty.
                string message = (KeyValue == "") ? "新增成功。" : "编辑成功。";

                //保存或者更新 entity
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Edit path: the stored entity is loaded and only five fields are copied from
                    // the form. Title, content, person-in-charge id, study style and the derived
                    // person name change; every other stored value is kept.
                    entity = _IPMonthlyStudyPlanBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.MonthlyStudyTitle = formT.MonthlyStudyTitle;
                    entity.PlanContent = formT.PlanContent;
                    entity.PersonInChargeID = formT.PersonInChargeID;
                    // The person-in-charge name is never taken from the form on edit. It is looked
                    // up from the id, and Guid.Empty yields "".
                    entity.PersonInCharge = entity.PersonInChargeID != new Guid() ? _ITUserBll.FindEntityByGet(entity.PersonInChargeID).UserName : "";
                    entity.StudyStyle = formT.StudyStyle;
                    
                    // Saves the loaded entity with only the fields assigned above changed.
                    _IPMonthlyStudyPlanBll.SaveOrUpdate(entity);
                }
                else
                {
                    // Insert path: a new key is generated here, so any key posted in formT,
                    // including one EntityJson generated, is not used.
                    entity.PMonthlyStudyPlanOID = Guid.NewGuid();
                    entity.MonthlyStudyTitle = formT.MonthlyStudyTitle;
                    entity.AnnualStudyPlan_FK = formT.AnnualStudyPlan_FK;
                    entity.AnnualStudyPlanName = formT.AnnualStudyPlanName;
                    entity.GeneralPartyBranch = formT.GeneralPartyBranch;
                    entity.GeneralPartyBranchID = formT.GeneralPartyBranchID;
                    entity.PartyBranch = formT.PartyBranch;
                    entity.PartyBranchID = formT.PartyBranchID;
                    entity.PlanContent = formT.PlanContent;
                    // On insert the person-in-charge name comes from the form as posted, unlike
                    // the edit path, which derives it from the id.
                    entity.PersonInCharge = formT.PersonInCharge;
                    entity.PersonInChargeID = formT.PersonInChargeID;
                    entity.Year = formT.Year;
                    entity.Month = formT.Month;
                    entity.StudyStyle = formT.StudyStyle;
                    entity.Participants = formT.Participants;
                    entity.PMeeting_FK = formT.PMeeting_FK;
                    entity.MeetingName = formT.MeetingName;
                    entity.EntityType = formT.EntityType;
                    entity.PlanType = formT.PlanType;
                    entity.PlanStartDate = formT.PlanStartDate;
                    entity.PlanEndDate = formT.PlanEndDate;
                    entity.Status = formT.Status;
                    // IDN and CompanyID come from the logged-in user, not from the form, so a new
                    // plan belongs to the submitter's scope.
                    entity.IDN = CurrentLoginUser.IDN;
                    entity.CompanyID = CurrentLoginUser.CompanyID;
                    // New plans start with both flow flags false, although EntityJson shows true
                    // for these flags when they are missing.
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    // Creation time and creator are set from the server clock and CurrentUserId.
                    // The edit path leaves both unchanged.
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                    entity.Backup1 = formT.Backup1;
                    entity.Backup2 = formT.Backup2;
                    entity.Backup3 = formT.Backup3;
                    entity.Backup4 = formT.Backup4;
                    entity.Backup5 = formT.Backup5;
                    
                    _IPMonthlyStudyPlanBll.SaveOrUpdate(entity);
                }
                // JsonMessage.ToString() supplies the response text. Code "1" and Success true
                // mark the save as done.
                return Content(new JsonMessage { Success = true, Code = "1", Message = message }.ToString());

            }
            catch (Exception ex)
            {
                // Any exception raised above is reported as Success false with Code "-1", and its
                // message is appended to the failure text. Examples are a bad KeyValue, a failed
                // user lookup or a failed save.
                return Content(new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
            }
        }


        /// <summary>
        /// KeyValues is a comma-separated list of Guid keys; each one is passed to the
        /// business-layer Delete in order.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {

                bool tenable = true;
                 string message="删除失败。";

                // "a,b" gives two keys. An empty string gives one empty element, which Guid.Parse
                // rejects, and a null KeyValues throws on Split; both land in the catch below.
                string[] arr = KeyValues.Split(',');
                
                foreach (string pKeyValue in arr)
                {
                    message = "有被引用的地方，不能删除。";
                }

                if (tenable)
                {
                    // Keys are deleted one by one. If a later key fails to parse, the earlier keys
                    // have already been deleted when the failure message is returned.
                    foreach (string pKeyValue in arr)
                    {
                        //调用通用的逻辑删除方法
                        _IPMonthlyStudyPlanBll.Delete(Guid.Parse(pKeyValue));
                    }

                    message = "删除成功。";
                }

                // Success is reported with whatever text message holds after the steps above.
                return Content(new JsonMessage { Success = true, Code = "1", Message = message }.ToString());
            }
            catch (Exception ex)
            {
                // Parse and delete errors come back as Code "-1" with the exception text, matching
                // SubmitForm's failure shape.
                return Content(new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
            }
        }

        #endregion

        /// <summary>
        /// 根据年度计划id查询月计划
        /// </summary>
        public ActionResult FindMonthPlanByAnnualPlanID(JqGridParam jqgridparam, string AnnualStudyPlanID)
        {
            // costtime covers only the data call, since the projection below is evaluated during
            // serialization.
            var watch = CommonHelper.TimerStart();

            // The annual plan id is passed in the keywords position of FindListByForeignKeys, the
            // same call ListJsonForGrid makes with free-text keywords. The business layer decides
            // how it is matched.
            IList<PMonthlyStudyPlan> listT = _IPMonthlyStudyPlanBll.FindListByForeignKeys(ref jqgridparam, AnnualStudyPlanID);

            // Same row shape as the other grid actions, so a client can show monthly plans under
            // an annual plan with the same column model.
            var listTT = from entity in listT
                         select new
                         {

                             // An empty creator gives "". Any other creator costs one user lookup
                             // per row while the JSON is written.
                             Sys_Creater_Name = (entity.Sys_Creater != new Guid()) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",

                             PMonthlyStudyPlanOID = entity.PMonthlyStudyPlanOID,
                             MonthlyStudyTitle = entity.MonthlyStudyTitle,
                             AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK,
                             AnnualStudyPlanName = entity.AnnualStudyPlanName,
                             GeneralPartyBranch = entity.GeneralPartyBranch,
                             GeneralPartyBranchID = entity.GeneralPartyBranchID,
                             PartyBranch = entity.PartyBranch,
                             PartyBranchID = entity.PartyBranchID,
                             PlanContent = entity.PlanContent,
                             PersonInCharge = entity.PersonInCharge,
                             PersonInChargeID = entity.PersonInChargeID,
                             Year = entity.Year,
                             Month = entity.Month,
                             StudyStyle = entity.StudyStyle,
                             Participants = entity.Participants,
                             PMeeting_FK = entity.PMeeting_FK,
                             MeetingName = entity.MeetingName,
                             EntityType = entity.EntityType,
                             PlanType = entity.PlanType,
                             PlanStartDate = (entity.PlanStartDate == null) ? "" : ((DateTime)(entity.PlanStartDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                             PlanEndDate = (entity.PlanEndDate == null) ? "" : ((DateTime)(entity.PlanEndDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                             Status = entity.Status,
                             IDN = entity.IDN,
                             StartFlowFlag = entity.StartFlowFlag,
                             IsFlowEnd = entity.IsFlowEnd,
                             Sys_CreateTime = (entity.Sys_CreateTime == null) ? "" : ((DateTime)(entity.Sys_CreateTime)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                             Sys_Creater = entity.Sys_Creater,
                             EditDate = (entity.EditDate == null) ? "" : ((DateTime)(entity.EditDate)).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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

            // Paging values come from jqgridparam as updated by the ref call above.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = listTT
            };

            // Serialized as plain text content, like the other grid endpoints.
            return Content(JsonHelper.ToJson(jsonData));
        }
    }
}
