/*
 * Serves study notes and experience write-ups, stored as PSudyNote records, to grid pages,
 * dropdowns, edit forms and mobile clients, and reports per-branch counts. The list actions turn
 * request filters into parallel arrays of property names, values and operators. They hand these to
 * the note service with a paging object passed by ref, then flatten each row to strings inside an
 * envelope carrying the totals written back into that object. The write actions either load a
 * record by key or mint a new Guid, copy form fields, stamp server-side values and call
 * SaveOrUpdate. They answer with a JsonMessage whose Code is "1" on success and "-1" on any caught
 * exception. Upload permission combines the note's owner and validity window with attachment rows
 * from the appendix-file service.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using System.Collections;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Web.Security;

using System.Data.SqlClient;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// MVC controller whose actions all answer through Content with a JSON string built by
    /// JsonHelper or JsonMessage.ToString, rather than a JsonResult. The page actions near the end
    /// only render views. Current-user data comes from the inherited CurrentLoginUser and
    /// CurrentUserId members, and creator names come from _ITUserBll.
    /// </summary>
    public class PSudyNoteController : PublicController
    {
        /// <summary>
        /// Note service used by almost every data action. Nothing in this class assigns it, so it
        /// must be set from outside before any action runs, or the calls throw
        /// NullReferenceException.
        /// </summary>
        public IPSudyNoteBll _IPSudyNoteBll { get; set; }

        /// <summary>
        /// Attachment service, used only by CanUploadStudyNote to find files linked to a note.
        /// </summary>
        public ITAppendixFileBll _ITAppendixFileBll { get; set; }

        /// <summary>
        /// Organisation service, used only by AnalysisBranchNote to find the company record and its
        /// branch list.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        #region 获取数据列表Json

        /// <summary>
        ///  根据查询条件获取数据列表Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string Scale,string SelectUserId,string NoteType,string isUpload)
        {
            // Timer handle for the costtime field; TimerEnd is read when the response envelope is
            // built below.
            var timerStart = CommonHelper.TimerStart();
            // Starts empty; every case of the switch replaces it with the service result.
            IList<PSudyNote> list = new List<PSudyNote>();
            // Scale picks the scope: 2 filters by the user's party branch, 3 by company, and
            // anything else lists the current user's own notes. A null Scale converts to 0 and so
            // takes the personal path. A non-numeric Scale makes Convert.ToInt32 throw, and
            // nothing in this action catches it.
            switch (Convert.ToInt32(Scale))
            {
                // Branch scope: the OrgID condition is pinned to the logged-in user's
                // PartyBranch_FK, whatever the request says.
                case 2: //支部查询
                    // The three arrays are parallel: entry i of names, values and operations forms
                    // one condition, so all three must keep the same length and order. Only the
                    // branch id comes from the login; keyword, selected user and note type come
                    // from the request.
                    string[] propertyNamesOrg = { PSudyNote.PropertyNameOrgID, PSudyNote.PropertyNameNoteTitle, PSudyNote.PropertyNameUserID, PSudyNote.PropertyNameStudyType };
                    string[] propertyValuesOrg = { CurrentLoginUser.PartyBranch_FK.ToString(), keywords, SelectUserId, NoteType };
                    // Title and note type are matched with like, the organisation and user ids
                    // exactly.
                    string[] propertyOperationsOrg = { "=", " like ", "=", "like" };
                    // jqgridparam goes in by ref, and its total, page and records are read
                    // afterwards for the envelope. The branch and company scopes keep whatever
                    // sort the grid sent, unlike the personal scope, which forces newest-first.
                    list = _IPSudyNoteBll.FindListByPropertyHql(ref jqgridparam, propertyNamesOrg, propertyValuesOrg, propertyOperationsOrg);
                    break;
                // Company scope: same filters as the branch case, but the fixed condition is the
                // logged-in user's CompanyID.
                case 3: //公司查询
                    string[] propertyNamesCompany = { PSudyNote.PropertyNameCompanyID, PSudyNote.PropertyNameNoteTitle, PSudyNote.PropertyNameUserID, PSudyNote.PropertyNameStudyType };
                    string[] propertyValuesCompany = { CurrentLoginUser.CompanyID.ToString(), keywords, SelectUserId, NoteType };
                    string[] propertyOperationsCompany = { "=", " like ", "=", "like" };
                    // Same call shape as the branch case; only the first condition's property and
                    // value differ.
                    list = _IPSudyNoteBll.FindListByPropertyHql(ref jqgridparam, propertyNamesCompany, propertyValuesCompany, propertyOperationsCompany);
                    break;
                default://个人列表查询
                    // isUpload splits the personal list by SubmitTime: "1" keeps notes whose
                    // SubmitTime is not null and "0" those where it is null. Any other value adds
                    // no SubmitTime condition. The value is the string "null", paired with " is
                    // not " or " is " as the operator.
                    if (isUpload == "1") //上传笔记和心得的列表
                    {
                        // The personal scope always pins UserID to the logged-in user, so the
                        // request cannot select another member's notes on this path.
                        string[] propertyNames = { PSudyNote.PropertyNameUserID, PSudyNote.PropertyNameNoteTitle, PSudyNote.PropertyNameStudyType,PSudyNote.PropertyNameSubmitTime };
                        string[] propertyValues = { CurrentUserId.ToString(), keywords, NoteType, "null" };
                        string[] propertyOperations = { "=", " like ", " like ", " is not " };
                        // Sorting is forced to creation time, newest first, overriding any sort
                        // column the grid sent.
                        jqgridparam.sidx = PSudyNote.PropertyNameSys_CreateTime;
                        jqgridparam.sord = "DESC";
                        list = _IPSudyNoteBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, propertyOperations);
                    }
                    else if (isUpload == "0") //未上传笔记和心得的列表
                    {
                        // Identical to the uploaded case except for the operator " is ", which
                        // keeps only notes that have no SubmitTime yet.
                        string[] propertyNames = { PSudyNote.PropertyNameUserID, PSudyNote.PropertyNameNoteTitle, PSudyNote.PropertyNameStudyType, PSudyNote.PropertyNameSubmitTime };
                        string[] propertyValues = { CurrentUserId.ToString(), keywords, NoteType, "null" };
                        string[] propertyOperations = { "=", " like ", " like ", " is " };
                        jqgridparam.sidx = PSudyNote.PropertyNameSys_CreateTime;
                        jqgridparam.sord = "DESC";
                        list = _IPSudyNoteBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, propertyOperations);
                    }
                    else { //笔记和心得的列表
                        // Same as the two branches above but without the SubmitTime condition, so
                        // submitted and unsubmitted notes appear together.
                        string[] propertyNames = { PSudyNote.PropertyNameUserID, PSudyNote.PropertyNameNoteTitle, PSudyNote.PropertyNameStudyType };
                        string[] propertyValues = { CurrentUserId.ToString(), keywords, NoteType };
                        string[] propertyOperations = { "=", " like ", " like " };
                        jqgridparam.sidx = PSudyNote.PropertyNameSys_CreateTime;
                        jqgridparam.sord = "DESC";
                        list = _IPSudyNoteBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, propertyOperations);
                    }
                    
                    break;
            }
            //链表转数组
            var jsonData1 = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty
                                               ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName
                                               : "",
                 PSudyNoteOID= entity.PSudyNoteOID,
				 NoteTitle= entity.NoteTitle,
                 AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK,
                 AnnualStudyPlanName= entity.AnnualStudyPlanName,
				 MonthlyStudyPlan_FK= entity.MonthlyStudyPlan_FK,
                 MonthlyStudyPlanName= entity.MonthlyStudyPlanName,
				 MonthStudyContent_FK= entity.MonthStudyContent_FK,
                 MonthStudyContentName= entity.MonthStudyContentName,
				 UserName= entity.UserName,
				 UserID= entity.UserID,
				 OrgName= entity.OrgName,
				 OrgID= entity.OrgID,
				 StudyType= entity.StudyType,
				 ValidStartTime= entity.ValidStartTime.HasValue ? entity.ValidStartTime.Value.ToString("yyyy-MM-dd",DateTimeFormatInfo.InvariantInfo) : "",
				 ValidFinishTime= entity.ValidFinishTime.HasValue ? entity.ValidFinishTime.Value.ToString("yyyy-MM-dd",DateTimeFormatInfo.InvariantInfo) : "",
                 SubmitTime = entity.SubmitTime.HasValue ? entity.SubmitTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
				 IsOverdue= entity.IsOverdue,
				 Score= entity.Score,
				 RealScore= entity.RealScore,
				 Status= entity.Status,
				 IDN= entity.IDN,
				 StartFlowFlag= entity.StartFlowFlag,
				 IsFlowEnd= entity.IsFlowEnd,
				 Sys_CreateTime= entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",DateTimeFormatInfo.InvariantInfo) : "",
				 Sys_Creater= entity.Sys_Creater,
				 EditDate= entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",DateTimeFormatInfo.InvariantInfo) : "",
				 EditUserId= entity.EditUserId,
				 IsTemp= entity.IsTemp,
				 IsChecked= entity.IsChecked,
				 IsValid= entity.IsValid,
				 DelFlag= entity.DelFlag,
				 OrderNo= entity.OrderNo,
				 Backup1= entity.Backup1,
				 Backup2= entity.Backup2,
				 Backup3= entity.Backup3,
				 Backup4= entity.Backup4,
				 Backup5= entity.Backup5,
            });
            //构造成Json格式
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerStart),
                rows = jsonData1
            };
            // Select is lazy, so the per-row projection runs while JsonHelper.ToJson walks the
            // rows, after costtime was taken. That work includes one user lookup per row with a
            // non-empty creator to fill Sys_CreaterName, so costtime covers the query but not the
            // lookups. Missing dates become "". The validity window shows the day only and the
            // other dates include the time, all in the invariant culture so the text does not
            // shift with server culture.
            return Content(JsonHelper.ToJson(jsonData));
        }

        #endregion


        #region 获取数据列表Json

        /// <summary>
        ///  根据查询条件获取数据列表Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        public ActionResult ListCompanyNoteOrExperience(JqGridParam jqgridparam, string keywords, string companyId, string branchId,string SelectUserId,string NoteType)
        {
            // Timer for costtime, read when the envelope is built.
            var timerStart = CommonHelper.TimerStart();
            IList<PSudyNote> list = new List<PSudyNote>();

            // Five parallel conditions, in order: company, title, user, note type and organisation
            // id, matched by index with the values and operators below.
            string[] propertyNames = { PSudyNote.PropertyNameCompanyID, PSudyNote.PropertyNameNoteTitle, PSudyNote.PropertyNameUserID, PSudyNote.PropertyNameStudyType, PSudyNote.PropertyNameOrgID };
            // An empty companyId falls back to the logged-in user's company. branchId and
            // SelectUserId go through as sent, so the caller can narrow the list to one branch or
            // one member.
            string[] propertyValues = { companyId.IsNullOrEmpty() ? CurrentLoginUser.CompanyID.ToString() : companyId, keywords,SelectUserId,NoteType,branchId };
            string[] propertyOperations = { "=", " like ", "=", "like","=" };
            // Paging and sort come entirely from the grid request; the ref parameter carries
            // total, page and records back for the envelope.
            list = _IPSudyNoteBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, propertyOperations);
            //链表转数组
            var jsonData1 = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty
                                               ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName
                                               : "",
                PSudyNoteOID = entity.PSudyNoteOID,
                NoteTitle = entity.NoteTitle,
                AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK,
                AnnualStudyPlanName = entity.AnnualStudyPlanName,
                MonthlyStudyPlan_FK = entity.MonthlyStudyPlan_FK,
                MonthlyStudyPlanName = entity.MonthlyStudyPlanName,
                MonthStudyContent_FK = entity.MonthStudyContent_FK,
                MonthStudyContentName = entity.MonthStudyContentName,
                UserName = entity.UserName,
                UserID = entity.UserID,
                OrgName = entity.OrgName,
                OrgID = entity.OrgID,
                StudyType = entity.StudyType,
                ValidStartTime = entity.ValidStartTime.HasValue ? entity.ValidStartTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : "",
                ValidFinishTime = entity.ValidFinishTime.HasValue ? entity.ValidFinishTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : "",
                SubmitTime = entity.SubmitTime.HasValue ? entity.SubmitTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : "",
                IsOverdue = entity.IsOverdue,
                Score = entity.Score,
                RealScore = entity.RealScore,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
            });
            //构造成Json格式
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerStart),
                rows = jsonData1
            };
            // As in ListJsonForGrid, rows are projected lazily during serialisation, and each
            // creator name costs one user lookup. Here SubmitTime is formatted as a date only,
            // while creation and edit times keep hours, minutes and seconds.
            return Content(JsonHelper.ToJson(jsonData));
        }

        #endregion

        #region 获取数据列表Json

        /// <summary>
        ///  根据查询条件获取数据列表Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        public ActionResult ListStudyNoteForUser(JqGridParam jqgridparam, string keywords,string UserId, string NoteType)
        {
            // Timer for costtime, read when the envelope is built.
            var timerStart = CommonHelper.TimerStart();
            IList<PSudyNote> list = new List<PSudyNote>();
            string LoginUserId;
            // A non-empty UserId in the request replaces the logged-in user, so one member's notes
            // can be listed for another viewer; an empty or null UserId falls back to
            // CurrentUserId.
            if (!string.IsNullOrEmpty(UserId))   LoginUserId = UserId;
            else LoginUserId = CurrentUserId.ToString();
            // Condition order here puts the title first, and the values and operations arrays
            // follow the same order.
            string[] propertyNames = { PSudyNote.PropertyNameNoteTitle, PSudyNote.PropertyNameUserID, PSudyNote.PropertyNameStudyType };
            string[] propertyValues = { keywords, LoginUserId, NoteType };
            string[] propertyOperations = { " like ", "=", "like" };
            // No sort is forced, so the grid's sidx and sord apply.
            list = _IPSudyNoteBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, propertyOperations);

            //链表转数组
            var jsonData1 = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty
                                               ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName
                                               : "",
                PSudyNoteOID = entity.PSudyNoteOID,
                NoteTitle = entity.NoteTitle,
                AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK,
                AnnualStudyPlanName = entity.AnnualStudyPlanName,
                MonthlyStudyPlan_FK = entity.MonthlyStudyPlan_FK,
                MonthlyStudyPlanName = entity.MonthlyStudyPlanName,
                MonthStudyContent_FK = entity.MonthStudyContent_FK,
                MonthStudyContentName = entity.MonthStudyContentName,
                UserName = entity.UserName,
                UserID = entity.UserID,
                OrgName = entity.OrgName,
                OrgID = entity.OrgID,
                StudyType = entity.StudyType,
                ValidStartTime = entity.ValidStartTime.HasValue ? entity.ValidStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                ValidFinishTime = entity.ValidFinishTime.HasValue ? entity.ValidFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                SubmitTime = entity.SubmitTime.HasValue ? entity.SubmitTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                IsOverdue = entity.IsOverdue,
                Score = entity.Score,
                RealScore = entity.RealScore,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
            });
            //构造成Json格式
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerStart),
                rows = jsonData1
            };
            // Every date in this variant, the validity window included, carries the time of day;
            // missing ones become empty strings.
            return Content(JsonHelper.ToJson(jsonData));
        }

        #endregion
        #region 获取待办列表数据
        /// <summary>
        /// 获取待提交列表的数据
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pSudyNoteOID)
        {
            // Timer for costtime, read when the envelope is built.
            var timerStart = CommonHelper.TimerStart();
            // Rows come from FindSelfUnstartInfo with only the paging object and keyword, so its
            // own filtering decides what appears, not the property arrays used by the other list
            // actions.
            IList<PSudyNote> list = _IPSudyNoteBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            //链表转数组
            var jsonData1 = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty
                                               ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName
                                               : "",
                PSudyNoteOID = entity.PSudyNoteOID,
                NoteTitle = entity.NoteTitle,
                AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK,
                AnnualStudyPlanName = entity.AnnualStudyPlanName,
                MonthlyStudyPlan_FK = entity.MonthlyStudyPlan_FK,
                MonthlyStudyPlanName = entity.MonthlyStudyPlanName,
                MonthStudyContent_FK = entity.MonthStudyContent_FK,
                MonthStudyContentName = entity.MonthStudyContentName,
                UserName = entity.UserName,
                UserID = entity.UserID,
                OrgName = entity.OrgName,
                OrgID = entity.OrgID,
                StudyType = entity.StudyType,
                ValidStartTime = entity.ValidStartTime.HasValue ? entity.ValidStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                ValidFinishTime = entity.ValidFinishTime.HasValue ? entity.ValidFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                SubmitTime = entity.SubmitTime.HasValue ? entity.SubmitTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                IsOverdue = entity.IsOverdue,
                Score = entity.Score,
                RealScore = entity.RealScore,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
            });
            //构造成Json格式
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerStart),
                rows = jsonData1
            };
            // The envelope matches the other grid actions: total, page and records from
            // jqgridparam, plus costtime and the rows.
            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion

        #region 取得一个外键列表的Json
        /// <summary>
        /// 根据查询条件取得一个外键列表的Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PSudyNoteOID)
        {
            IList<PSudyNote> list = new List<PSudyNote>();
            // A non-empty PSudyNoteOID fetches that record by id. Otherwise the keyword search
            // pages through jqgridparam; a null id and an empty id both take this search path.
            if (PSudyNoteOID != null && PSudyNoteOID != "")
                list = _IPSudyNoteBll.FindListById(PSudyNoteOID);
            else
                list = _IPSudyNoteBll.FindListByForeignKeys(ref jqgridparam, keywords);
            //链表转数组
            var jsonData1 = list.Select(entity => new
            {
                id = entity.PSudyNoteOID,
                text = entity.NoteTitle,
                PSudyNoteOID = entity.PSudyNoteOID,
                NoteTitle = entity.NoteTitle,
            });
            // Returns a bare array of id/text pairs, with the same values repeated under their
            // field names. There is no paging envelope, so the totals written into jqgridparam are
            // not sent.
            return Content(JsonHelper.ToJson(jsonData1));
        }

        #endregion

        #region 读取单实体Json

        /// <summary>
        /// 读取单实体Json
        /// </summary>
        /// <param name="KeyValue">键值</param>
        [HttpPost]
        [ValidateInput(false)]  
        public ActionResult EntityJson(string KeyValue)
        {
            PSudyNote entity = null;
            // Only the exact empty string yields a blank entity. Any other value, null included,
            // reaches Guid.Parse, which throws on null or malformed text, and this action has no
            // catch.
            if (KeyValue != "")
            {
                // If the lookup yields null, the property reads in the projection below throw.
                entity = _IPSudyNoteBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A blank entity lets the same projection serve new-record forms, with the
                // defaults below filling in.
                entity = new PSudyNote();
            }
            // For a blank entity, the Guid.Empty id is replaced by a new Guid on each call, so a
            // new form arrives with its own key. Null strings become "" and null scores and
            // OrderNo become 0. Missing dates become the current server time, in the server's
            // default culture format rather than the invariant pattern used for stored dates. Null
            // flags become true, a null IDN takes the logged-in user's IDN, and IsOverdue is sent
            // as the literal yes or no text.
            var jsonData0 = new
            {
                Sys_CreaterName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty
                                   ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName
                                   : "",
                PSudyNoteOID = entity.PSudyNoteOID == Guid.Empty ? Guid.NewGuid() : entity.PSudyNoteOID,
                NoteTitle = entity.NoteTitle == null ? "" : entity.NoteTitle,
                AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK == Guid.Empty ? Guid.Empty : entity.AnnualStudyPlan_FK,
                AnnualStudyPlanName = entity.AnnualStudyPlanName == null ? "" : entity.AnnualStudyPlanName,
                MonthlyStudyPlan_FK = entity.MonthlyStudyPlan_FK == Guid.Empty ? Guid.Empty : entity.MonthlyStudyPlan_FK,
                MonthlyStudyPlanName = entity.MonthlyStudyPlanName == null ? "" : entity.MonthlyStudyPlanName,
                MonthStudyContent_FK = entity.MonthStudyContent_FK == Guid.Empty ? Guid.Empty : entity.MonthStudyContent_FK,
                MonthStudyContentName = entity.MonthStudyContentName == null ? "" : entity.MonthStudyContentName,
                UserName = entity.UserName == null ? "" : entity.UserName,
                UserID = entity.UserID == Guid.Empty ? Guid.Empty : entity.UserID,
                OrgName = entity.OrgName == null ? "" : entity.OrgName,
                OrgID = entity.OrgID == Guid.Empty ? Guid.Empty : entity.OrgID,
                StudyType = entity.StudyType == null ? "" : entity.StudyType,
                ValidStartTime = entity.ValidStartTime.HasValue ? entity.ValidStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss",DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                ValidFinishTime = entity.ValidFinishTime.HasValue ? entity.ValidFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                SubmitTime = entity.SubmitTime.HasValue ? entity.SubmitTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                IsOverdue = (entity.IsOverdue == true) ? "是" : "否",
                Score = entity.Score==null? 0.0:entity.Score,
                RealScore = entity.RealScore == null ? 0.0 : entity.RealScore,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater == null ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                EditUserId = entity.EditUserId == null ? Guid.Empty : entity.EditUserId,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
            };
            // Serialised as a single object, not a grid envelope.
            var jsonData = JsonHelper.ToJson(jsonData0);
            return Content(jsonData);
        }
        #endregion

        #region 提交表单

        /// <summary>
        /// 提交表单
        /// </summary>
        /// <param name="KeyValue">键值</param>
        /// <param name="formT">表单实体对象</param>
        [HttpPost]
        [ValidateInput(false)]   
        public ActionResult SubmitForm(string KeyValue, PSudyNote formT)
        {
            try
            {
                PSudyNote entity = new PSudyNote();
                // An empty key means a create and is reported with the add-success text; any other
                // key reports edit success.
                string Message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // With a key, the stored record is loaded, so fields not assigned below keep their
                // saved values: CompanyID, the edit stamps, IsTemp, IsChecked, IsValid, DelFlag
                // and OrderNo. Without a key, a fresh entity gets a new Guid and leaves those
                // fields at their defaults.
                if (!KeyValue.IsNullOrEmpty())
                {
                    // Guid.Parse throws on a malformed key, and the catch below turns that into
                    // the failure message.
                    entity = _IPSudyNoteBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PSudyNoteOID = Guid.NewGuid();
                }
				 // Every user-facing field, including UserID, OrgID, the scores and Status, is
				 // copied from the posted form as sent.
				 entity.NoteTitle = formT.NoteTitle;
				 entity.AnnualStudyPlan_FK = formT.AnnualStudyPlan_FK;
				 entity.AnnualStudyPlanName = formT.AnnualStudyPlanName;
				 entity.MonthlyStudyPlan_FK = formT.MonthlyStudyPlan_FK;
				 entity.MonthlyStudyPlanName = formT.MonthlyStudyPlanName;
				 entity.MonthStudyContent_FK = formT.MonthStudyContent_FK;
				 entity.MonthStudyContentName = formT.MonthStudyContentName;
				 entity.UserName = formT.UserName;
				 entity.UserID = formT.UserID;
				 entity.OrgName = formT.OrgName;
				 entity.OrgID = formT.OrgID;
				 entity.StudyType = formT.StudyType;
				 entity.ValidStartTime = formT.ValidStartTime;
				 entity.ValidFinishTime = formT.ValidFinishTime;
				 entity.SubmitTime = formT.SubmitTime;
				 entity.IsOverdue = formT.IsOverdue;
				 entity.Score = formT.Score;
				 entity.RealScore = formT.RealScore;
				 entity.Status = formT.Status;
				 // These values are stamped by the server, not the form: IDN from the login, both
				 // flow flags reset to false, and creation time and creator set to now and the
				 // current user. On an edit this also replaces the stored creation time and
				 // creator.
				 entity.IDN = CurrentLoginUser.IDN;
				 entity.StartFlowFlag = false;
				 entity.IsFlowEnd = false;
				 entity.Sys_CreateTime = System.DateTime.Now;
				 entity.Sys_Creater = CurrentUserId;
				 entity.Backup1 = formT.Backup1;
				 entity.Backup2 = formT.Backup2;
				 entity.Backup3 = formT.Backup3;
				 entity.Backup4 = formT.Backup4;
				 entity.Backup5 = formT.Backup5;
				// One SaveOrUpdate call serves both the freshly keyed entity and the loaded one.
				_IPSudyNoteBll.SaveOrUpdate(entity);

                // Success replies carry Code "1" and the add or edit message chosen at the top.
                var jsonDataSucess = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(jsonDataSucess.ToString());
            }
            catch (Exception ex)
            {
                // Any exception from parsing, loading or saving is reported as Success false with
                // Code "-1", with the exception text appended. Nothing is rethrown, so the HTTP
                // response itself still succeeds.
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }
        #endregion
        #region 手机端上传学习心得
        /// <summary>
        /// 手机端上传学习心得
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <param name="ExprienceContentImg"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitFormExprienceFromMobile(string KeyValue, PSudyNote formT, string ExprienceContentImg)
        {
            try
            {
                //心得属于当前登录人，已有的心得只能由本人修改
                formT.UserID = CurrentUserId;
                // If the key names a stored record owned by someone else, the throw lands in the
                // catch below and the client gets the failure message with that text. When the
                // lookup returns nothing, ?? substitutes CurrentUserId, so the check passes and
                // the key is saved as a new record. A malformed key ends in the same catch through
                // Guid.Parse.
                if (!KeyValue.IsNullOrEmpty() && (_IPSudyNoteBll.FindEntityByGet(Guid.Parse(KeyValue))?.UserID ?? CurrentUserId) != CurrentUserId) throw new Exception("只能修改本人的学习心得");
                // Unlike SubmitForm, the entity is always built fresh, even for an edit. It only
                // borrows the key, so the object handed to SaveOrUpdate carries default values for
                // every field not assigned below.
                PSudyNote entity = new PSudyNote();
                string Message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!KeyValue.IsNullOrEmpty())
                {
                    entity.PSudyNoteOID = Guid.Parse(KeyValue);
                }
                else
                {
                    entity.PSudyNoteOID = Guid.NewGuid();
                }
                entity.NoteTitle = formT.NoteTitle;
                entity.AnnualStudyPlan_FK = formT.AnnualStudyPlan_FK;
                entity.AnnualStudyPlanName = formT.AnnualStudyPlanName;
                entity.MonthlyStudyPlan_FK = formT.MonthlyStudyPlan_FK;
                entity.MonthlyStudyPlanName = formT.MonthlyStudyPlanName;
                entity.MonthStudyContent_FK = formT.MonthStudyContent_FK;
                entity.MonthStudyContentName = formT.MonthStudyContentName;
                entity.UserName = formT.UserName;
                entity.UserID = formT.UserID;
                // Organisation id and name come from the owner's party-branch fields, looked up by
                // UserID. Because UserID was forced to CurrentUserId, the Guid.Empty alternatives
                // apply only when that id is itself empty. The same user record is fetched
                // separately for OrgID, OrgName and IDN.
                entity.OrgID = formT.UserID==Guid.Empty?Guid.Empty: _ITUserBll.FindEntityByGet(formT.UserID).PartyBranch_FK;
                entity.OrgName = formT.UserID == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.UserID).PartyBranchName;
                entity.StudyType = formT.StudyType;
                entity.ValidStartTime = formT.ValidStartTime;
                entity.ValidFinishTime = formT.ValidFinishTime;
                // SubmitTime is always now, which places the record in the isUpload "1" list of
                // ListJsonForGrid.
                entity.SubmitTime = System.DateTime.Now;
                entity.IsOverdue = formT.IsOverdue;
                // CompanyID, unlike the owner and branch fields, is taken from the posted form.
                entity.CompanyID =formT.CompanyID;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.Status = formT.Status;
                // IDN comes from the owner's user record, or -1 when the user id is empty.
                entity.IDN = formT.UserID == Guid.Empty ? -1 : _ITUserBll.FindEntityByGet(formT.UserID).IDN;
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Sys_CreateTime = System.DateTime.Now;
                entity.Sys_Creater = formT.UserID ;
                // The image text is appended to the posted Backup1. C# string concatenation treats
                // a null side as empty, so Backup1 "abc" with image text "xyz" stores "abcxyz",
                // and either part may be missing.
                entity.Backup1 = formT.Backup1 + ExprienceContentImg;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                _IPSudyNoteBll.SaveOrUpdate(entity);

                var jsonDataSucess = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(jsonDataSucess.ToString());
            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }
        #endregion
        #region 移动端上传笔记
        /// <summary>
        /// Mobile note upload: stamps SubmitTime and replaces Backup1 on the note, leaving every
        /// other stored field as loaded.
        /// </summary>
        public ActionResult SubmitFormNoteFromMobile(string KeyValue, PSudyNote formT, string NoteContentImg)
        {
            try
            {
                PSudyNote entity = new PSudyNote();
                string Message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!KeyValue.IsNullOrEmpty())
                {
                    // The note is fetched with FindEntityByGet. If that finds nothing, the
                    // assignments below throw NullReferenceException and the catch reports
                    // failure.
                    entity = _IPSudyNoteBll.FindEntityByGet(Guid.Parse(KeyValue));
                }
                else
                {
                    // Without a key, the new entity carries only an id, SubmitTime and Backup1
                    // into SaveOrUpdate.
                    entity.PSudyNoteOID= Guid.NewGuid();
                }
                // Setting SubmitTime moves the note from the isUpload "0" list to the isUpload "1"
                // list of ListJsonForGrid, which split on whether SubmitTime is null.
                entity.SubmitTime = System.DateTime.Now;
                // Backup1 becomes the posted text followed by NoteContentImg, each treated as
                // empty when null. The previously stored Backup1 is dropped unless the client
                // sends it back in formT.
                entity.Backup1 = formT.Backup1 + NoteContentImg;
                _IPSudyNoteBll.SaveOrUpdate(entity);
                var jsonDataSucess = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(jsonDataSucess.ToString());
            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Web-form counterpart of the mobile experience upload. Owner, branch, company and IDN
        /// come from the login, StudyType is fixed to the experience literal, and SubmitTime is set
        /// to now.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult SubmitFormForExprience(string KeyValue, PSudyNote formT)
        {
            try
            {
                PSudyNote entity = new PSudyNote();
                string Message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!KeyValue.IsNullOrEmpty())
                {
                    // With a key, the stored record is loaded and its fields not assigned below
                    // are kept. The owner fields are then overwritten with the current user,
                    // whatever the record held.
                    entity = _IPSudyNoteBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PSudyNoteOID = Guid.NewGuid();
                }
                entity.NoteTitle = formT.NoteTitle;
                entity.AnnualStudyPlan_FK = formT.AnnualStudyPlan_FK;
                entity.AnnualStudyPlanName = formT.AnnualStudyPlanName;
                entity.MonthlyStudyPlan_FK = formT.MonthlyStudyPlan_FK;
                entity.MonthlyStudyPlanName = formT.MonthlyStudyPlanName;
                entity.MonthStudyContent_FK = formT.MonthStudyContent_FK;
                entity.MonthStudyContentName = formT.MonthStudyContentName;
                entity.UserName = CurrentLoginUser.UserName;
                // Owner, branch and company are all taken from the logged-in user, so the posted
                // form cannot set them.
                entity.UserID = CurrentUserId;
                entity.OrgName = CurrentLoginUser.PartyBranchName;
                entity.OrgID = CurrentLoginUser.PartyBranch_FK;
                // This fixed StudyType text is what the NoteType conditions of the list actions
                // compare against.
                entity.StudyType = "学习心得";
                entity.ValidStartTime = formT.ValidStartTime;
                entity.ValidFinishTime = formT.ValidFinishTime;
                // Every save counts as a submission, so the record lands in the isUpload "1" list.
                entity.SubmitTime = System.DateTime.Now;
                entity.IsOverdue = formT.IsOverdue;
                entity.CompanyID = CurrentLoginUser.CompanyID;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.Status = formT.Status;
                entity.IDN = CurrentLoginUser.IDN;
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // Creation time and creator are reset on edits too, as in SubmitForm.
                entity.Sys_CreateTime = System.DateTime.Now;
                entity.Sys_Creater = CurrentUserId;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                _IPSudyNoteBll.SaveOrUpdate(entity);

                var jsonDataSucess = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(jsonDataSucess.ToString());
            }
            catch (Exception ex)
            {
                // Failures come back as Code "-1" with the exception text, the same shape as the
                // other write actions.
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }
        #region 判断是否可以学习笔记
        /// <summary>
        /// 判断是否可以学习笔记
        /// </summary>
        /// <param name="KeyValue">主键ID</param>
        /// <returns></returns>
        public ActionResult CanUploadStudyNote(string KeyValue)
        {
            try
            {
                IList<TAppendixFile> wordList = new List<TAppendixFile>();
                string[] propertyNames = { TAppendixFile.PropertyNameEntity };
                string[] propertyValues = { KeyValue };
                string[] propertyOperations = { "=" };
                JqGridParam jqgridparam = new JqGridParam();
                // Fetches attachment rows whose entity property equals the note key, using a
                // default JqGridParam, since only the count matters.
                wordList = _ITAppendixFileBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, propertyOperations);
                PSudyNote note = new PSudyNote();
                // A malformed key or a missing note throws here or at the owner check below, and
                // the catch reports failure.
                note = _IPSudyNoteBll.FindEntityByGet(Guid.Parse(KeyValue));
                // Only the note's owner gets past this check; everyone else is told to upload
                // their own note.
                if (note.UserID.Equals(CurrentUserId))
                {
                    // The tests run in order. With no attachment yet and the start time passed,
                    // the answer is yes without looking at the finish time. Otherwise a future
                    // start refuses, a passed finish refuses as overdue, and anything else allows.
                    // Example: start day 1, finish day 30, now day 15, one attachment: the first
                    // test fails on count, the second finds now after start, and the third finds
                    // now before finish, so the final else allows.
                    if (wordList.Count < 1 && DateTime.Compare(DateTime.Now, Convert.ToDateTime(note.ValidStartTime))>0 )
                    {
                        JsonMessage url = new JsonMessage { Success = true, Code = "1", Message = "可以上传" };
                        return Content(url.ToString());
                    }
                    else if(DateTime.Compare(DateTime.Now, Convert.ToDateTime(note.ValidStartTime)) < 0)
                    {
                        // Convert.ToDateTime turns a missing ValidStartTime into
                        // DateTime.MinValue, so a note without a start time never reaches this
                        // refusal.
                        JsonMessage url = new JsonMessage { Success = false, Code = "-1", Message = "还没有开始学习，不能上传学习笔记" };
                        return Content(url.ToString());
                    }
                        
                    else if (DateTime.Compare(DateTime.Now, Convert.ToDateTime(note.ValidFinishTime)) > 0)
                    {
                        // With the start passed, this is reached only when an attachment exists or
                        // now equals the start exactly. A missing ValidFinishTime converts to
                        // DateTime.MinValue, so such a note always lands in this overdue branch.
                        JsonMessage url = new JsonMessage { Success = false, Code = "-1", Message = "已经超时，不能上传学习笔记" };
                        return Content(url.ToString());
                    }
                    else
                    {
                        // Owner, start reached and finish not yet passed: upload allowed.
                        JsonMessage url = new JsonMessage { Success = true, Code = "1", Message = "可以上传" };
                        return Content(url.ToString());
                    }
                }
                else  {
                    // Non-owners get Code "-1" whatever the dates and attachments are.
                    JsonMessage url = new JsonMessage { Success = false, Code = "-1", Message = "请本人上传学习笔记！" };
                    return Content(url.ToString());
                }

            }
            catch (Exception ex)
            {
                // Parse errors, a missing note and service failures all return this failure
                // message.
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }
        #endregion
        #region 删除记录
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                var operatebool = true;//true:删除成功 false：删除有错误
                string message = "删除失败。";
                // KeyValues is a comma-separated list of note Guids. An empty string splits into
                // one empty entry, which Guid.Parse rejects, so nothing is deleted and the failure
                // message is returned.
                string[] idArr = KeyValues.Split(',');
                //执行删除操作
                if (operatebool)
                {
                    // Ids are deleted one at a time. If a later id fails to parse or delete, the
                    // ids before it are already gone when the catch reports failure.
                    foreach (string id in idArr)
                    {
                        _IPSudyNoteBll.Delete(Guid.Parse(id));
                    }
                    message = "删除成功。";
                }
                var jsonData = new JsonMessage { Success = operatebool, Code = "1", Message = message };
                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                // Failures return Code "-1" with the exception text, whether they come from
                // parsing or from deleting.
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }
        #endregion

        #region 页面
        //我的学习笔记
        public ActionResult MyNoteList()
        {
            // Renders the view named after the action, with no model, as do the other page actions
            // below.
            return View();
        }
        //支部学习笔记
        public ActionResult BranchNoteList()
        {
            return View();
        }
        //支部心得
        public ActionResult BranchExprienceList()
        {
            return View();
        }
        //我的心得体会
        public ActionResult MyExprienceList()
        {
            return View();
        }

        //上传我的心得体会
        public ActionResult MyExprienceEdit()
        {
            return View();
        }
        #endregion

        #region 公司心得
        public ActionResult CompanyNoteList()
        {
            return View();
        }
        #region 查看学习笔记
        public ActionResult ViewExprience()
        {
            return View();
        }
        #endregion
        #endregion

        #region 分析学习笔记页面
        public ActionResult AnalysisNote()
        {
            return View();
        }
        public ActionResult AnalysisBranchNote(string Type)
        {
            IList<TOrganize> OrgList = new List<TOrganize>();
            // The logged-in user's CompanyID is looked up as an organisation; whether that
            // organisation has a parent decides the scope of the branch list.
            TOrganize OrgEntity = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
            // Without a parent, the organisation list is fetched with no company id, spanning
            // every organisation that matches the fixed type arguments. With a parent, the list is
            // limited by the user's CompanyID.
            if (OrgEntity.ParentId.IsEmptyGuid())
            {
                OrgList = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", "");
            }
            else
            {
                OrgList = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", CurrentLoginUser.CompanyID.ToString());
            }
            // Three arrays indexed by position in OrgList, so element i of each refers to the same
            // branch. An empty list yields three empty arrays and a Total of 0.
            string[] AllPartyBranchName = new string[OrgList.Count];
            int[] AllPartyBranchCount = new int[OrgList.Count];
            int[] AllCount = new int[OrgList.Count];
            int total = 0;
            for (int i = 0; i < OrgList.Count; i++)
            {
                AllPartyBranchName[i] = OrgList[i].OrgName;
                // Each branch costs two list queries, one with the note literal and one with the
                // experience literal, and only their counts are kept.
                AllPartyBranchCount[i] = _IPSudyNoteBll.FindListByBranchID(OrgList[i].TOrganizeOID.ToString(), "笔记", "", "").Count;
                AllCount[i] = _IPSudyNoteBll.FindListByBranchID(OrgList[i].TOrganizeOID.ToString(), "心得", "", "").Count;
                // Total sums only the first count array. Example: two branches with 3 and 5 notes
                // and 2 and 4 experiences give AllPartyBranchCount [3,5], AllCount [2,4] and Total
                // 8.
                total += AllPartyBranchCount[i];
            }
            var partyCount = new
            {
                AllPartyBranchName=AllPartyBranchName,//支部名称数组
                AllPartyBranchCount = AllPartyBranchCount, //笔记数量数组
                AllCount= AllCount,//心得数量数组
                Total = total,//笔记总数
            };
            // Serialised as one object holding the three parallel arrays and the total.
            var ListResult= JsonHelper.ToJson(partyCount);
            return Content(ListResult);
        }
        #endregion
    }
}
