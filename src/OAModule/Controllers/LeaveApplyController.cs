/*
 * Serves leave applications to the web front end as JSON and saves them. Grid actions page through
 * records with the leave-apply service. Each record becomes a flat row with dates as invariant
 * yyyy-MM-dd strings and dictionary codes turned into display names. Entity actions return a
 * single form and create a fresh id when no key is given. Submit actions rebuild a record from the
 * posted form and the current login user, carry over workflow and creation fields from any stored
 * copy, and save it. The print action joins a record with its workflow opinions, choosing fields
 * by activity id for each person type, while smaller actions patch single fields or delete
 * records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Data;
using System.Globalization;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// Every action answers with a Content string of JSON, or with a view for the page actions at
    /// the end, so callers parse the body themselves rather than relying on a JSON content type.
    /// </summary>
    public class LeaveApplyController : PublicController
    {
        /// <summary>
        /// None of the service properties is assigned anywhere in this class, yet every action
        /// dereferences the ones it uses directly, so they must be set before any action runs.
        /// </summary>
        public ILeaveApplyBll _ILeaveApplyBll {get; set;}
        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }
        /// <summary>
        /// Converts stored codes into display names under the "LeaveApplyPersonType" and
        /// "LeaveApplyLeaveType" categories for grid rows, EntityJson and the print action.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        /// <summary>
        /// Used only by EntityJsonForPrint, to find the workflow instance that belongs to a leave
        /// record.
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        /// <summary>
        /// Used only by EntityJsonForPrint, to read the opinions recorded against that workflow
        /// instance.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }
        /// <summary>
        /// Resolves the organisation name from the posted ApplyOrgID in both submit actions.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        /// <summary>
        /// Consulted only by SubmitForm, to check whether an attachment is stored under the
        /// record's key before a LeaveType "3" form is accepted.
        /// </summary>
        public ITAppendixFileBll _ITAppendixFileBll { get; set; }
        /// <summary>
        /// 与自己相关的请假记录（包含自己申请/录入的、自己有审批过的）
        /// </summary>
        /// <param name="jqgridparam">jqgrid提交信息</param>
        /// <param name="keywords">关键字</param>
        /// <returns>返回Json</returns>
        public ActionResult ListRelativeSelfJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            // The stopwatch starts before the query, and TimerEnd runs while the anonymous object
            // is being built, so costtime covers the data fetch only.
            Stopwatch watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref so the service can fill in total, page and records,
            // which the JSON reads back. The current user id, the fixed id string and the keywords
            // are passed unchanged to the service's own query.
            IList<LeaveApply> queryList = _ILeaveApplyBll.FindListRelativeMySelf(ref jqgridparam, CurrentUserId.ToString(), "72e7cc10-faa1-4bdd-acfe-0b2256e0d694", keywords);
            // Each row carries the creator's UserName under Sys_CreateTimeMy, looked up once per
            // row and left "" when Sys_Creater is null or Guid.Empty. Null dates become "" and
            // PersonType/LeaveType codes become dictionary names. For a page of 20 records that
            // each have a creator and both codes, that comes to 20 user lookups and 40 dictionary
            // lookups.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryList.Select(
                     entity => new
                     {
                         Sys_CreateTimeMy = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                         LeaveApplyOID = entity.LeaveApplyOID,
                         ApplyUserName = entity.ApplyUserName,
                         ApplyUserID = entity.ApplyUserID,
                         ApplyOrgID = entity.ApplyOrgID,
                         ApplyOrgName = entity.ApplyOrgName,
                         LeaveUserName = entity.LeaveUserName,
                         LeaveUserID = entity.LeaveUserID,
                         LeaveOrgID = entity.LeaveOrgID,
                         LeaveOrgName = entity.LeaveOrgName,
                         JoinWorkTime = entity.JoinWorkTime == null ? "" : ((DateTime)entity.JoinWorkTime).ToString("yyyy-MM-dd",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                         PersonType = entity.PersonType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyPersonType", entity.PersonType) : "",
                         LeaveType = entity.LeaveType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyLeaveType", entity.LeaveType) : "",
                         Telephone = entity.Telephone,
                         Address = entity.Address,
                         ContractPerson = entity.ContractPerson,
                         ContractPersonPhone = entity.ContractPersonPhone,
                         PlanStartDate = entity.PlanStartDate == null ? "" : ((DateTime)entity.PlanStartDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                         PlanFinishDate = entity.PlanFinishDate == null ? "" : ((DateTime)entity.PlanFinishDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                         ApplyReason = entity.ApplyReason,
                         RealStartDate = entity.RealStartDate == null ? "" : ((DateTime)entity.RealStartDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                         RealFinishDate = entity.RealFinishDate == null ? "" : ((DateTime)entity.RealFinishDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                         Status = entity.Status,
                         IDN = entity.IDN,
                         StartFlowFlag = entity.StartFlowFlag,
                         IsFlowEnd = entity.IsFlowEnd,
                         Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                         Sys_Creater = entity.Sys_Creater,
                         EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                         EditUserId = entity.EditUserId,
                         IsTemp = entity.IsTemp,
                         IsChecked = entity.IsChecked,
                         IsValid = entity.IsValid,
                         DelFlag = entity.DelFlag,
                         LeaveDaytime = entity.LeaveDaytime,
                         OrderNo = entity.OrderNo,
                         LeaveApply_Flag = entity.LeaveApply_Flag,
                         LeaveApply_ActiveFlag = entity.LeaveApply_ActiveFlag


                     }
                 )
            };

            // The rows Select is deferred, so the per-row user and dictionary lookups run here
            // while ToJson enumerates it, after costtime was already taken; their time is not in
            // costtime.
            string str_Json = jsonData.ToJson();
            return Content(str_Json);
        }
        /// <summary>
        /// 根据条件，返回某页记录
        /// </summary>
        /// <param name="jqgridparam">jqgrid提交信息</param>
        /// <returns>返回Json</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string StartFlowFlag, string leaveType, string personType)
        {
            // Same timing pattern as ListRelativeSelfJsonForGrid: costtime measures the paged
            // query only.
            Stopwatch watch = CommonHelper.TimerStart();
            // _filter, _value and _anyFlag are parallel arrays read by index. For example, index 1
            // pairs ApplyUserName with keywords and " like ". A new filter must be added at the
            // same position in all three arrays.
            string[] _filter = { LeaveApply.PropertyNameApplyUserID, LeaveApply.PropertyNameApplyUserName, LeaveApply.PropertyNameStartFlowFlag, LeaveApply.PropertyNameLeaveType ,LeaveApply.PropertyNamePersonType};
            // Index 0 binds ApplyUserID to the current user, so this grid only lists leave
            // applications the logged-in user applied for.
            string[] _value = { CurrentUserId.ToString(), keywords, StartFlowFlag, leaveType, personType };
            string[] _anyFlag = { " = ", " like ", "=", "=", "=" };
            // Paging totals come back through the ref parameter. How empty filter values are
            // treated is up to FindListByPropertyHql.
            IList<LeaveApply> queryList = _ILeaveApplyBll.FindListByPropertyHql(ref jqgridparam, _filter, _value, _anyFlag);
            // Rows have the same shape and formatting as ListRelativeSelfJsonForGrid, including
            // Status and dictionary display names.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryList.Select(
                     entity => new
                     {
                         Sys_CreateTimeMy = entity.Sys_Creater != null && entity.Sys_Creater!=Guid.Empty ? _ITUserBll.FindEntityByGet( entity.Sys_Creater).UserName:"",
                         LeaveApplyOID = entity.LeaveApplyOID,
                         ApplyUserName = entity.ApplyUserName,
                         ApplyUserID = entity.ApplyUserID,
                         ApplyOrgID = entity.ApplyOrgID,
                         ApplyOrgName = entity.ApplyOrgName,
                         LeaveUserName = entity.LeaveUserName,
                         LeaveUserID = entity.LeaveUserID,
                         LeaveOrgID = entity.LeaveOrgID,
                         LeaveOrgName = entity.LeaveOrgName,
                         JoinWorkTime = entity.JoinWorkTime == null ? "" : ((DateTime)entity.JoinWorkTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         PersonType = entity.PersonType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyPersonType", entity.PersonType) : "",
                         LeaveType = entity.LeaveType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyLeaveType", entity.LeaveType) : "",
                         Telephone = entity.Telephone,
                         Address = entity.Address,
                         ContractPerson = entity.ContractPerson,
                         ContractPersonPhone = entity.ContractPersonPhone,
                         PlanStartDate = entity.PlanStartDate == null ? "" : ((DateTime)entity.PlanStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         PlanFinishDate = entity.PlanFinishDate == null ? "" : ((DateTime)entity.PlanFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         ApplyReason = entity.ApplyReason,
                         RealStartDate = entity.RealStartDate == null ? "" : ((DateTime)entity.RealStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         RealFinishDate = entity.RealFinishDate == null ? "" : ((DateTime)entity.RealFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         Status = entity.Status,
                         IDN = entity.IDN,
                         StartFlowFlag = entity.StartFlowFlag,
                         IsFlowEnd = entity.IsFlowEnd,
                         Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         Sys_Creater = entity.Sys_Creater,
                         EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         EditUserId = entity.EditUserId,
                         IsTemp = entity.IsTemp,
                         IsChecked = entity.IsChecked,
                         IsValid = entity.IsValid,
                         DelFlag = entity.DelFlag,
                         LeaveDaytime = entity.LeaveDaytime,
                         OrderNo = entity.OrderNo,
                         LeaveApply_Flag = entity.LeaveApply_Flag,
                         LeaveApply_ActiveFlag = entity.LeaveApply_ActiveFlag


                     }
                 )
            };

            // Serialising here triggers the deferred per-row lookups.
            string str_Json = jsonData.ToJson();
            return Content(str_Json);
        }
        /// <summary>
        /// 根据条件，返回某页记录
        /// </summary>
        /// <param name="jqgridparam">jqgrid提交信息</param>
        /// <returns>返回Json</returns>
        public ActionResult ListJsonForGridForAll(JqGridParam jqgridparam, string keywords, string StartFlowFlag, string leaveType, string personType)
        {
            // Unlike ListJsonForGrid, there is no ApplyUserID entry, so records of every applicant
            // that match the other filters are returned.
            Stopwatch watch = CommonHelper.TimerStart();
            // Four filter properties, so the value and operator arrays below must also hold
            // exactly four entries in the same order.
            string[] _filter = { LeaveApply.PropertyNameApplyUserName, LeaveApply.PropertyNameStartFlowFlag, LeaveApply.PropertyNameLeaveType, LeaveApply.PropertyNamePersonType };
            string[] _value = { keywords, StartFlowFlag, leaveType, personType };
            // Index 0 matches applicant names with " like " against keywords, and the remaining
            // three compare StartFlowFlag, LeaveType and PersonType with "=".
            string[] _anyFlag = { " like ", "=", "=", "=" };
            // Paging totals are filled in through the ref parameter, as in the other grids.
            IList<LeaveApply> queryList = _ILeaveApplyBll.FindListByPropertyHql(ref jqgridparam, _filter, _value, _anyFlag);
            // Same row projection as the other two grid actions.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryList.Select(
                     entity => new
                     {
                         Sys_CreateTimeMy = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                         LeaveApplyOID = entity.LeaveApplyOID,
                         ApplyUserName = entity.ApplyUserName,
                         ApplyUserID = entity.ApplyUserID,
                         ApplyOrgID = entity.ApplyOrgID,
                         ApplyOrgName = entity.ApplyOrgName,
                         LeaveUserName = entity.LeaveUserName,
                         LeaveUserID = entity.LeaveUserID,
                         LeaveOrgID = entity.LeaveOrgID,
                         LeaveOrgName = entity.LeaveOrgName,
                         JoinWorkTime = entity.JoinWorkTime == null ? "" : ((DateTime)entity.JoinWorkTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         PersonType = entity.PersonType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyPersonType", entity.PersonType) : "",
                         LeaveType = entity.LeaveType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyLeaveType", entity.LeaveType) : "",
                         Telephone = entity.Telephone,
                         Address = entity.Address,
                         ContractPerson = entity.ContractPerson,
                         ContractPersonPhone = entity.ContractPersonPhone,
                         PlanStartDate = entity.PlanStartDate == null ? "" : ((DateTime)entity.PlanStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         PlanFinishDate = entity.PlanFinishDate == null ? "" : ((DateTime)entity.PlanFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         ApplyReason = entity.ApplyReason,
                         RealStartDate = entity.RealStartDate == null ? "" : ((DateTime)entity.RealStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         RealFinishDate = entity.RealFinishDate == null ? "" : ((DateTime)entity.RealFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         Status = entity.Status,
                         IDN = entity.IDN,
                         StartFlowFlag = entity.StartFlowFlag,
                         IsFlowEnd = entity.IsFlowEnd,
                         Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         Sys_Creater = entity.Sys_Creater,
                         EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                         EditUserId = entity.EditUserId,
                         IsTemp = entity.IsTemp,
                         IsChecked = entity.IsChecked,
                         IsValid = entity.IsValid,
                         DelFlag = entity.DelFlag,
                         LeaveDaytime = entity.LeaveDaytime,
                         OrderNo = entity.OrderNo,
                         LeaveApply_Flag = entity.LeaveApply_Flag,
                         LeaveApply_ActiveFlag = entity.LeaveApply_ActiveFlag


                     }
                 )
            };

            // Per-row creator and dictionary lookups run during this serialisation.
            string str_Json = jsonData.ToJson();
            return Content(str_Json);
        }
        /// <summary>
        /// 自己的未发起记录
        /// </summary>
        /// <param name="jqgridparam">jqgrid提交信息</param>
        /// <returns>返回Json</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords,string leaveApplyOID)
        {
             // costtime again covers only the service call, because the row projection is
             // deferred.
             Stopwatch watch = CommonHelper.TimerStart();
            // Only jqgridparam and keywords reach the service, which applies its own selection of
            // records.
            IList<LeaveApply> queryList = _ILeaveApplyBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // These rows differ from the other grids: dates carry the time as yyyy-MM-dd HH:mm:ss,
            // PersonType and LeaveType are raw codes rather than dictionary names, and there is no
            // Status field.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryList.Select(
                     entity => new
                     {
                         Sys_CreateTimeMy = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet( entity.Sys_Creater).UserName:"",
                         LeaveApplyOID = entity.LeaveApplyOID,
                         ApplyUserName = entity.ApplyUserName,
                         ApplyUserID = entity.ApplyUserID,
                         ApplyOrgID = entity.ApplyOrgID,
                         ApplyOrgName = entity.ApplyOrgName,
                         LeaveUserName = entity.LeaveUserName,
                         LeaveUserID = entity.LeaveUserID,
                         LeaveOrgID = entity.LeaveOrgID,
                         LeaveOrgName = entity.LeaveOrgName,
                         JoinWorkTime = entity.JoinWorkTime == null ? "" : ((DateTime)entity.JoinWorkTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                         PersonType = entity.PersonType,
                         LeaveType = entity.LeaveType,
                         Telephone = entity.Telephone,
                         Address = entity.Address,
                         ContractPerson = entity.ContractPerson,
                         ContractPersonPhone = entity.ContractPersonPhone,
                         PlanStartDate = entity.PlanStartDate == null ? "" : ((DateTime)entity.PlanStartDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                         PlanFinishDate = entity.PlanFinishDate == null ? "" : ((DateTime)entity.PlanFinishDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                         ApplyReason = entity.ApplyReason,
                         RealStartDate = entity.RealStartDate == null ? "" : ((DateTime)entity.RealStartDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                         RealFinishDate = entity.RealFinishDate == null ? "" : ((DateTime)entity.RealFinishDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                         IDN = entity.IDN,
                         StartFlowFlag = entity.StartFlowFlag,
                         IsFlowEnd = entity.IsFlowEnd,
                         LeaveDaytime = entity.LeaveDaytime,
                         Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                         Sys_Creater = entity.Sys_Creater,
                         EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                         EditUserId = entity.EditUserId,
                         IsTemp = entity.IsTemp,
                         IsChecked = entity.IsChecked,
                         IsValid = entity.IsValid,
                         DelFlag = entity.DelFlag,
                         OrderNo = entity.OrderNo,
                         LeaveApply_Flag = entity.LeaveApply_Flag,
                         LeaveApply_ActiveFlag = entity.LeaveApply_ActiveFlag


                     }
                 )
            };

            // Creator lookups for Sys_CreateTimeMy run during this serialisation.
            string str_Json = jsonData.ToJson();
            return Content(str_Json);
        }

        /// <summary>
        /// 根据外键条件，返回记录
        /// </summary>
        /// <param name="jqgridparam">jqgrid提交信息</param>
        /// <returns>返回Json</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string LeaveApplyOID)
        {
            // The empty list is always replaced by one of the two branches below.
            IList<LeaveApply> queryList = new List<LeaveApply>();
                // A non-empty LeaveApplyOID selects records by id and ignores keywords and paging.
                // Null and "" both fall through to the keyword lookup, which uses jqgridparam.
                if (LeaveApplyOID != null && LeaveApplyOID != "")
                    queryList = _ILeaveApplyBll.FindListById(LeaveApplyOID);
                else
                    queryList = _ILeaveApplyBll.FindListByForeignKeys(ref jqgridparam, keywords); 
            // Each record appears twice for dropdown binding, as id/text and as Value/Text. Both
            // pairs hold LeaveApplyOID and ApplyUserName. The result is a bare array with no
            // paging totals.
            var jsonData = queryList.Select(
                     entity => new
                     {
                         id = entity.LeaveApplyOID,
                         text = entity.ApplyUserName,
                         Value = entity.LeaveApplyOID,
                         Text = entity.ApplyUserName
                     }
                 );

            // Serialises the dropdown items as a JSON array.
            string str_Json = jsonData.ToJson();
            return Content(str_Json);
        }
        /// <summary>
        /// 根据id返回实例
        /// </summary>
        /// <param name="KeyValue">id值</param>
        /// <returns>返回实例的json数据</returns>
        [HttpPost]
        [ValidateInputAttribute(false)]
        public ActionResult EntityJsonForStart(string KeyValue)
        {

            // Stays null only until one of the two branches assigns it.
            LeaveApply form = null;
            // Null or "" yields a blank form. Any other value must be a GUID string, because
            // Guid.Parse throws FormatException otherwise, and nothing here catches it.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Loads the stored application for the parsed id.
                form = _ILeaveApplyBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A blank entity, whose Guid.Empty id is handled in the projection below.
                form = new LeaveApply();
            }
            // PersonType and LeaveType are returned as raw codes, with "" for null, unlike
            // EntityJson, which returns display names. When the id is Guid.Empty, a new
            // Guid.NewGuid() is sent instead, and it is not stored, so two calls for a blank form
            // return two different ids. SubmitForm later parses whatever id comes back.
            var jsonData = new
            {
                Sys_CreateTimeMy = form.Sys_Creater != null && form.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet( form.Sys_Creater).UserName:"",
                LeaveApplyOID = form.LeaveApplyOID == Guid.Empty ? Guid.NewGuid() : form.LeaveApplyOID,
                ApplyUserName = form.ApplyUserName,
                ApplyUserID = form.ApplyUserID,
                ApplyOrgID = form.ApplyOrgID,
                ApplyOrgName = form.ApplyOrgName,
                LeaveUserName = form.LeaveUserName,
                LeaveUserID = form.LeaveUserID,
                LeaveOrgID = form.LeaveOrgID,
                LeaveOrgName =form.LeaveOrgName,
                JoinWorkTime = form.JoinWorkTime == null ? "" : ((DateTime)form.JoinWorkTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                PersonType = form.PersonType != null ? form.PersonType : "",
                LeaveType = form.LeaveType != null ? form.LeaveType : "",
                Telephone = form.Telephone,
                Address = form.Address,
                ContractPerson = form.ContractPerson,
                ContractPersonPhone = form.ContractPersonPhone,
                PlanStartDate = form.PlanStartDate == null ? "" : ((DateTime)form.PlanStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                PlanFinishDate = form.PlanFinishDate == null ? "" : ((DateTime)form.PlanFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                ApplyReason = form.ApplyReason,
                LeaveDaytime=form.LeaveDaytime,
                RealStartDate = form.RealStartDate == null ? "" : ((DateTime)form.RealStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                RealFinishDate = form.RealFinishDate == null ? "" : ((DateTime)form.RealFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                IDN = form.IDN,
                StartFlowFlag = form.StartFlowFlag,
                IsFlowEnd = form.IsFlowEnd,
                Sys_CreateTime = form.Sys_CreateTime == null ? "" : ((DateTime)form.Sys_CreateTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = form.Sys_Creater,
                EditDate = form.EditDate == null ? "" : ((DateTime)form.EditDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                EditUserId = form.EditUserId,
                IsTemp = form.IsTemp,
                IsChecked = form.IsChecked,
                IsValid = form.IsValid,
                DelFlag = form.DelFlag,
                OrderNo = form.OrderNo,
                LeaveApply_Flag = form.LeaveApply_Flag,
                LeaveApply_ActiveFlag = form.LeaveApply_ActiveFlag
            };
            // ToJson serialises the anonymous object built above.
            string str_Json = jsonData.ToJson();
            return Content(str_Json);
        }

        /// <summary>
        /// 根据id返回实例
        /// </summary>
        /// <param name="KeyValue">id值</param>
        /// <returns>返回实例的json数据</returns>
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            // KeyValue is parsed without an empty check, so it must be a valid GUID string.
            LeaveApply form = _ILeaveApplyBll.LoadFromId(Guid.Parse(KeyValue));
            // Takes FlowInstanceId from the first row of the first table, so the record must
            // already have a workflow instance. With no row, the indexer throws and the request
            // fails.
            var FlowInstanceId = _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue).Tables[0].Rows[0]["FlowInstanceId"].ToString();
            // A single equality filter on proceIntId, set to the workflow instance id found above.
            string[] _filter4 = new string[] { "proceIntId" };
            string[] _value4 = new string[] { FlowInstanceId };
            string[] _anyFlag4 = new string[] { "=" };
            // A fresh JqGridParam is passed, so paging is whatever that class defaults to.
            JqGridParam jp = new JqGridParam();
           // Holds every opinion recorded for this workflow instance, which the PersonType
           // branches below sort into print fields.
           IList<TEntityWorkItemOpinion> listEntityWi = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jp, _filter4, _value4, _anyFlag4);
            // Every print field starts as "", so an activity with no matching opinion prints
            // blank.
            var Person11Acolsultstatus = "";
            var Person11Acolsultpersonname = "";
            var Person11Acommendtime = "";
            var OfficeOpinion = "";
            var OfficePerson = "";
            var OfficeTime = "";
            var Person11Bcarryoutresult = "";
            var Person11Bcarryoutpersonname = "";
            var Person11Bcarryouttime = "";
            var Person11BReceiveperson = "";
            var Person11BReceivetime = "";
            var Person11BApplyPerson = "";
            var Person11BApplyTime = "";
            var Person12BReceiveperson = "";
            var Person12BReceivetime = "";


            // The branch is chosen by the raw PersonType code. Any value other than "1" to "4",
            // including null, leaves all print fields "".
            if (form.PersonType == "1")
            {
                // Assignments overwrite, so when two opinions share an ActDefId, the one later in
                // list order wins. For example, two LeaveApply_Wor1_Act2 opinions leave the second
                // one's Opinion in Person11Acolsultstatus.
                foreach (TEntityWorkItemOpinion item in listEntityWi)
                {
                    // PersonType "1" maps six activities. Act2, Act3 and Act10 contribute Opinion
                    // text, while Act5, Act6 and Act7 contribute only a name and a time.
                    if (item.ActDefId == "LeaveApply_Wor1_Act2")
                    {
                        Person11Acolsultstatus = item.Opinion;
                        Person11Acolsultpersonname = item.DomainName;
                        // CreateTime.ToString() uses the server culture's default format, unlike
                        // the invariant yyyy-MM-dd used for the record's own dates.
                        Person11Acommendtime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor1_Act3")
                    {
                        OfficeOpinion = item.Opinion;
                        OfficePerson = item.DomainName;
                        OfficeTime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor1_Act5")
                    {
                        Person11BReceiveperson = item.DomainName;
                        Person11BReceivetime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor1_Act6")
                    {
                        Person11BApplyPerson = item.DomainName;
                        Person11BApplyTime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor1_Act7")
                    {
                        Person12BReceiveperson = item.DomainName;
                        Person12BReceivetime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor1_Act10")
                    {
                        Person11Bcarryoutresult = item.Opinion;
                        Person11Bcarryoutpersonname = item.DomainName;
                        Person11Bcarryouttime = item.CreateTime.ToString();
                    }
                }
            }
            else if (form.PersonType == "2")
            {
                // PersonType "2" maps four activities, so the Person11A fields and the
                // Person11BApply fields stay "".
                foreach (TEntityWorkItemOpinion item in listEntityWi)
                {
                    // Wor2_Act3 fills the office fields, Act7 the carry-out fields, Act5 the first
                    // receiver and Act6 the second receiver.
                    if (item.ActDefId == "LeaveApply_Wor2_Act3")
                    {
                        OfficeOpinion = item.Opinion;
                        OfficePerson = item.DomainName;
                        OfficeTime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor2_Act7")
                    {
                        Person11Bcarryoutresult = item.Opinion;
                        Person11Bcarryoutpersonname = item.DomainName;
                        Person11Bcarryouttime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor2_Act5")
                    {
                        Person11BReceiveperson = item.DomainName;
                        Person11BReceivetime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor2_Act6")
                    {
                        Person12BReceiveperson = item.DomainName;
                        Person12BReceivetime = item.CreateTime.ToString();
                    }
                }
            }
            else if(form.PersonType=="3")
            {
                // PersonType "3" maps three activities, so only the office fields and the two
                // receiver fields can be filled.
                foreach (TEntityWorkItemOpinion item in listEntityWi)
                {
                    if (item.ActDefId == "LeaveApply_Wor3_Act2")
                    {
                        // In this branch, OfficeOpinion takes DomainName and OfficePerson takes
                        // OpePersonName, unlike the other branches, which use Opinion and
                        // DomainName.
                        OfficeOpinion = item.DomainName;
                        OfficePerson = item.OpePersonName;
                        OfficeTime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor3_Act4")
                    {
                        Person11BReceiveperson = item.DomainName;
                        Person11BReceivetime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor3_Act5")
                    {
                        Person12BReceiveperson = item.DomainName;
                        Person12BReceivetime = item.CreateTime.ToString();
                    }
                }
            }
            else if (form.PersonType=="4")
            {
                // PersonType "4" fills the office fields from either of two activity ids; if both
                // appear, the later one in the list wins.
                foreach (TEntityWorkItemOpinion item in listEntityWi)
                {
                    if (item.ActDefId == "LeaveApply_Wor5_Act2" || item.ActDefId == "LeaveApply_Wor4_Act3")
                    {
                        OfficeOpinion = item.Opinion;
                        OfficePerson = item.DomainName;
                        OfficeTime = item.CreateTime.ToString();
                    }
                    else if (item.ActDefId == "LeaveApply_Wor3_Act5")
                    {
                        Person12BReceiveperson = item.DomainName;
                        Person12BReceivetime = item.CreateTime.ToString();
                        // Person11BReceiveperson is set to the applicant's name only when a
                        // LeaveApply_Wor3_Act5 opinion exists; otherwise it stays "".
                        Person11BReceiveperson = form.ApplyUserName;
                    }
                }
            }
            // The creator is looked up twice, once for UserName and once for DomainName, and both
            // results are "" when Sys_Creater is null or Guid.Empty.
            string Sys_CreateTimeMy = form.Sys_Creater != null && form.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(form.Sys_Creater).UserName : "";
            string Sys_CreaterNameSys_Creater = form.Sys_Creater != null && form.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(form.Sys_Creater).DomainName : "";
            // Merges the record, with dictionary names for PersonType and LeaveType and no Status
            // field, with all fifteen print fields collected above.
            var jsonData = new
            {
                Sys_CreateTimeMy = Sys_CreateTimeMy,
                Sys_CreaterNameSys_Creater = Sys_CreaterNameSys_Creater,
                LeaveApplyOID = form.LeaveApplyOID,
                ApplyUserName = form.ApplyUserName,
                ApplyUserID = form.ApplyUserID,
                ApplyOrgID = form.ApplyOrgID,
                ApplyOrgName = form.ApplyOrgName,
                LeaveUserName = form.LeaveUserName,
                LeaveUserID = form.LeaveUserID,
                LeaveOrgID = form.LeaveOrgID,
                LeaveOrgName = form.LeaveOrgName,
                JoinWorkTime = form.JoinWorkTime == null ? "" : ((DateTime)form.JoinWorkTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                PersonType = form.PersonType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyPersonType", form.PersonType) : "",
                LeaveType = form.LeaveType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyLeaveType", form.LeaveType) : "",
                Telephone = form.Telephone,
                Address = form.Address,
                ContractPerson = form.ContractPerson,
                ContractPersonPhone = form.ContractPersonPhone,
                PlanStartDate = form.PlanStartDate == null ? "" : ((DateTime)form.PlanStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                PlanFinishDate = form.PlanFinishDate == null ? "" : ((DateTime)form.PlanFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                ApplyReason = form.ApplyReason,
                LeaveDaytime = form.LeaveDaytime,
                RealStartDate = form.RealStartDate == null ? "" : ((DateTime)form.RealStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                RealFinishDate = form.RealFinishDate == null ? "" : ((DateTime)form.RealFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                IDN = form.IDN,
                StartFlowFlag = form.StartFlowFlag,
                IsFlowEnd = form.IsFlowEnd,
                Sys_CreateTime = form.Sys_CreateTime == null ? "" : ((DateTime)form.Sys_CreateTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = form.Sys_Creater,
                EditDate = form.EditDate == null ? "" : ((DateTime)form.EditDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                EditUserId = form.EditUserId,
                IsTemp = form.IsTemp,
                IsChecked = form.IsChecked,
                IsValid = form.IsValid,
                DelFlag = form.DelFlag,
                OrderNo = form.OrderNo,
                LeaveApply_Flag = form.LeaveApply_Flag,
                LeaveApply_ActiveFlag = form.LeaveApply_ActiveFlag,
                Person11Acolsultstatus = Person11Acolsultstatus,
                Person11Acolsultpersonname = Person11Acolsultpersonname,
                Person11Acommendtime = Person11Acommendtime,
                OfficeOpinion = OfficeOpinion,
                OfficePerson = OfficePerson,
                OfficeTime = OfficeTime,
                Person11BReceiveperson = Person11BReceiveperson,
                Person11BReceivetime = Person11BReceivetime,
                Person11BApplyPerson = Person11BApplyPerson,
                Person11BApplyTime = Person11BApplyTime,
                Person12BReceiveperson = Person12BReceiveperson,
                Person12BReceivetime = Person12BReceivetime,
                Person11Bcarryoutresult = Person11Bcarryoutresult,
                Person11Bcarryoutpersonname = Person11Bcarryoutpersonname,
                Person11Bcarryouttime = Person11Bcarryouttime
            };
            // ToJson serialises the merged record and print fields.
            string str_Json = jsonData.ToJson();
            return Content(str_Json);
        }
        /// <summary>
        /// 根据id返回实例
        /// </summary>
        /// <param name="KeyValue">id值</param>
        /// <returns>返回实例的json数据</returns>
        public ActionResult EntityJson(string KeyValue)
        {
            // Filled by one of the branches below.
            LeaveApply form = null;
            // Same key handling as EntityJsonForStart: a blank form for null or "", and a GUID
            // parse for anything else, uncaught on failure.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                form = _ILeaveApplyBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A blank entity; its Guid.Empty id is swapped for a new GUID in the output.
                form = new LeaveApply();
            }
            // Unlike EntityJsonForStart, this returns dictionary display names for PersonType and
            // LeaveType and also includes Status.
            var jsonData = new
            {
                Sys_CreateTimeMy = form.Sys_Creater != null && form.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(form.Sys_Creater).UserName : "",
                LeaveApplyOID = form.LeaveApplyOID == Guid.Empty ? Guid.NewGuid() : form.LeaveApplyOID,
                ApplyUserName = form.ApplyUserName,
                ApplyUserID = form.ApplyUserID,
                ApplyOrgID = form.ApplyOrgID,
                ApplyOrgName = form.ApplyOrgName,
                LeaveUserName = form.LeaveUserName,
                LeaveUserID = form.LeaveUserID,
                LeaveOrgID = form.LeaveOrgID,
                LeaveOrgName =form.LeaveOrgName,
                JoinWorkTime = form.JoinWorkTime == null ? "" : ((DateTime)form.JoinWorkTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                PersonType = form.PersonType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyPersonType", form.PersonType) : "",
                LeaveType = form.LeaveType != null ? _ITDicCfgBll.getDicNamebyCode("LeaveApplyLeaveType", form.LeaveType) : "",
                Telephone = form.Telephone,
                Address = form.Address,
                ContractPerson = form.ContractPerson,
                ContractPersonPhone = form.ContractPersonPhone,
                PlanStartDate = form.PlanStartDate == null ? "" : ((DateTime)form.PlanStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                PlanFinishDate = form.PlanFinishDate == null ? "" : ((DateTime)form.PlanFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                ApplyReason = form.ApplyReason,
                LeaveDaytime=form.LeaveDaytime,
                RealStartDate = form.RealStartDate == null ? "" : ((DateTime)form.RealStartDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                RealFinishDate = form.RealFinishDate == null ? "" : ((DateTime)form.RealFinishDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                IDN = form.IDN,
                StartFlowFlag = form.StartFlowFlag,
                IsFlowEnd = form.IsFlowEnd,
                Sys_CreateTime = form.Sys_CreateTime == null ? "" : ((DateTime)form.Sys_CreateTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = form.Sys_Creater,
                EditDate = form.EditDate == null ? "" : ((DateTime)form.EditDate).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                EditUserId = form.EditUserId,
                IsTemp = form.IsTemp,
                IsChecked = form.IsChecked,
                IsValid = form.IsValid,
                Status = form.Status,
                DelFlag = form.DelFlag,
                OrderNo = form.OrderNo,
                LeaveApply_Flag = form.LeaveApply_Flag,
                LeaveApply_ActiveFlag = form.LeaveApply_ActiveFlag
            };
            // ToJson serialises the projection above.
            string str_Json = jsonData.ToJson();
            return Content(str_Json);
        }
        /// <summary>
        /// 保存请假时长
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult SaveLeaveDaytime(string KeyValue, string RealDaytime)
        {
            // This placeholder is replaced before use whenever KeyValue is non-empty.
            LeaveApply form = new LeaveApply();

            // An empty or null key returns "failed" without touching the store.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                form = _ILeaveApplyBll.LoadFromId(Guid.Parse(KeyValue));
                // Convert.ToInt32 turns null into 0 and "3" into 3. "1.5" or "abc" throws
                // FormatException, which is not caught here, so only whole numbers succeed.
                form.LeaveDaytime = Convert.ToInt32(RealDaytime);
                // Saves the loaded record with only LeaveDaytime changed.
                _ILeaveApplyBll.SaveOrUpdate(form);
                // The reply carries just a Message property, not the JsonMessage shape used by the
                // submit actions.
                return Content(new { Message = "success" }.ToJson());
            }
            else
            {
                return Content(new { Message = "failed" }.ToJson());
            }
        }
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">实例</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, LeaveApply formT)
        {
            // This check runs before the try block, so an exception thrown inside it is not turned
            // into a failure message. Only LeaveType "3" is checked, with a message saying sick
            // leave needs a sick-note attachment, and the attachment must already be stored under
            // the same KeyValue.
            if (!_ITAppendixFileBll.IsEntityHasAppdixFile(KeyValue) && formT.LeaveType == "3")
            {
                var json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "病假必须上传病假条附件";
                return Content(json.ToString());
            }
            // Any exception below, such as a bad key or a failed lookup or save, becomes Success
            // false, Code "-1", and the exception message after the failure prefix.
            try
            {
                LeaveApply info = new LeaveApply();
                // The message depends only on whether KeyValue is "" and is chosen before the key
                // is parsed.
                var strMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // KeyValue must parse as a GUID, or the catch block answers with a failure.
                info.LeaveApplyOID = Guid.Parse(KeyValue);
                // The applicant is always the logged-in user; any applicant name or id in the
                // posted form is ignored.
                info.ApplyUserName = CurrentLoginUser.UserName;
                info.ApplyUserID = CurrentUserId;
                info.ApplyOrgID = formT.ApplyOrgID;
                // The organisation name is read from the organisation service for the posted
                // ApplyOrgID and then copied to the leave organisation, because applicant and
                // leave-taker are the same user here.
                info.ApplyOrgName = _ITOrganizeBll.FindEntityByGet(formT.ApplyOrgID).OrgName;
                info.LeaveOrgID = formT.ApplyOrgID;
                info.LeaveOrgName = info.ApplyOrgName;

                //编辑时(已存的请假单)保留原申请人单位、流程状态与创建人、创建时间
                LeaveApply stored = _ILeaveApplyBll.LoadFromId(info.LeaveApplyOID);
                // stored is null for a new key. In that case IDN comes from the login user, both
                // flow flags are false, the create time is now and the creator is the current
                // user. Otherwise these values come from the stored copy. info is a new object, so
                // fields not assigned in this method are not carried over from stored.
                info.IDN = stored == null ? CurrentLoginUser.IDN : stored.IDN;
                info.StartFlowFlag = stored == null ? false : stored.StartFlowFlag;
                info.IsFlowEnd = stored == null ? false : stored.IsFlowEnd;
                info.Sys_CreateTime = stored == null ? DateTime.Now : stored.Sys_CreateTime;
                info.Sys_Creater = stored == null ? CurrentUserId : stored.Sys_Creater;
                // These four flags are set the same way on every save, so resubmitting a record
                // marks it active, valid, not temporary and not deleted.
                info.LeaveApply_Flag = true;
                info.LeaveApply_ActiveFlag = true;
                info.IsTemp = false;
                info.IsValid = true;
                info.DelFlag = false;
                // The leave-taker is also the logged-in user, matching ApplyUserName and
                // ApplyUserID.
                info.LeaveUserName = CurrentLoginUser.UserName;
                info.LeaveUserID = CurrentUserId;
                // These form fields are copied from the post as submitted, with no validation
                // here.
                info.JoinWorkTime = formT.JoinWorkTime;
                info.PersonType = formT.PersonType;
                info.LeaveType = formT.LeaveType;
                info.Telephone = formT.Telephone;
                info.Address = formT.Address;
                info.ContractPerson = formT.ContractPerson;
                info.ContractPersonPhone = formT.ContractPersonPhone;
                info.PlanStartDate = formT.PlanStartDate;
                info.PlanFinishDate = formT.PlanFinishDate;
                info.ApplyReason = formT.ApplyReason;

                // The actual start is set to the planned start on every submit.
                // SavePlanLeaveFinishDate changes only the plan dates, so the two can drift apart
                // until the next submit.
                info.RealStartDate = formT.PlanStartDate;
                // LeaveDaytime is copied only when the post supplies it; otherwise info keeps its
                // initial value.
                if (formT.LeaveDaytime != null)
                {
                    info.LeaveDaytime = formT.LeaveDaytime;
                }
                // Whether this inserts or updates is decided by the service, based on the id.
                _ILeaveApplyBll.SaveOrUpdate(info);
                // The success reply reuses the message chosen before parsing.
                var json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = strMessage;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // Failure replies have the same shape in every action that catches exceptions.
                var json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }


        /// <summary>
        /// Builds and saves the record exactly as SubmitForm does, but without the attachment check
        /// for LeaveType "3". It has no HttpPost attribute, so GET requests reach it too. Changes
        /// to either method's record building should be mirrored in the other.
        /// </summary>
        public ActionResult SubmitFormForMobile(string KeyValue, LeaveApply formT)
        {
            try
            {
                LeaveApply info = new LeaveApply();
                var strMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // The same GUID precondition as SubmitForm, with failures reported through the
                // catch block.
                info.LeaveApplyOID = Guid.Parse(KeyValue);
                info.ApplyUserName = CurrentLoginUser.UserName;
                info.ApplyUserID = CurrentUserId;
                info.LeaveUserName = CurrentLoginUser.UserName;
                info.LeaveUserID = CurrentUserId;
                info.ApplyOrgID = formT.ApplyOrgID;
                info.LeaveOrgID = formT.ApplyOrgID;
                info.ApplyOrgName = _ITOrganizeBll.FindEntityByGet(formT.ApplyOrgID).OrgName;
                info.LeaveOrgName = info.ApplyOrgName;
                //编辑时(已存的请假单)保留原申请人单位、流程状态与创建人、创建时间
                LeaveApply stored = _ILeaveApplyBll.LoadFromId(info.LeaveApplyOID);
                // The same preservation rule as SubmitForm: create and flow fields come from the
                // stored copy when one exists.
                info.IDN = stored == null ? CurrentLoginUser.IDN : stored.IDN;
                info.StartFlowFlag = stored == null ? false : stored.StartFlowFlag;
                info.IsFlowEnd = stored == null ? false : stored.IsFlowEnd;
                info.Sys_CreateTime = stored == null ? DateTime.Now : stored.Sys_CreateTime;
                info.Sys_Creater = stored == null ? CurrentUserId : stored.Sys_Creater;
                info.LeaveApply_Flag = true;
                info.LeaveApply_ActiveFlag = true;
                info.IsTemp = false;
                info.IsValid = true;
                info.DelFlag = false;
                info.JoinWorkTime = formT.JoinWorkTime;
                info.PersonType = formT.PersonType;
                info.LeaveType = formT.LeaveType;
                info.Telephone = formT.Telephone;
                info.Address = formT.Address;
                info.ContractPerson = formT.ContractPerson;
                info.ContractPersonPhone = formT.ContractPersonPhone;
                info.PlanStartDate = formT.PlanStartDate;
                info.PlanFinishDate = formT.PlanFinishDate;
                info.ApplyReason = formT.ApplyReason;
                info.RealStartDate = formT.PlanStartDate;
                if (formT.LeaveDaytime != null)
                {
                    info.LeaveDaytime = formT.LeaveDaytime;
                }
                // Insert or update is left to the service.
                _ILeaveApplyBll.SaveOrUpdate(info);
                var json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = strMessage;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // Failures produce the same reply shape as SubmitForm.
                var json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">主键</param>
        /// <returns>返回操作结果</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)

        {
            // Any exception, including an id that is not a GUID, becomes a failure reply.
            try
            {
                bool result = true;
                var strMessage = "删除失败。";


                // KeyValues is a comma-separated list of ids; for example, two ids joined by a
                // comma give two entries.
                string[] array = KeyValues.Split(',');
                foreach (var item in array)
                {
                    strMessage = "有被引用的地方，不能删除。";
                }
                if (result)
                {
                    // Ids are deleted one at a time in list order. If a later id fails to parse,
                    // the earlier ones have already been passed to Delete when the failure reply
                    // is sent.
                    foreach (var item in array)
                    {
                        _ILeaveApplyBll.Delete(Guid.Parse(item));
                    }
                    // Reached only after every id in the list has been processed.
                    strMessage = "删除成功。";
                }
                // This success reply is sent whenever the loop completes without an exception.
                var json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = strMessage;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // A parse or delete error anywhere in the list ends here, with the exception
                // message appended.
                var json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }

        }
        /// <summary>
        /// 保存请假实际结束时间
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult SaveRealLeaveFinishDate(string KeyValue)
        {
            // This placeholder is replaced before use whenever KeyValue is non-empty.
            LeaveApply form = new LeaveApply();
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Uses FindEntityByGet rather than LoadFromId. The key must be a GUID string,
                // because the parse is not guarded here.
                form = _ILeaveApplyBll.FindEntityByGet(Guid.Parse(KeyValue));
                // Stamps the server's local time and overwrites any earlier value, so each call
                // moves the actual end to the moment of the call.
                form.RealFinishDate = DateTime.Now;
                _ILeaveApplyBll.SaveOrUpdate(form);
                // Serialised with ToJson, not with the ToString used by the submit actions.
                return Content(new JsonMessage { Message = "保存实际请假结束时间成功" }.ToJson());
            }
            else
            {
                // An empty key changes nothing and returns only a message.
                return Content(new JsonMessage { Message = "保存实际请假结束时间失败" }.ToJson());
            }
        }
        /// <summary>
        /// 保存请假计划起止时间
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult SavePlanLeaveFinishDate(string KeyValue, LeaveApply formT)
        {
            // This placeholder is replaced before use whenever KeyValue is non-empty.
            LeaveApply form = new LeaveApply();
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // The key must be a GUID string, because the parse is not guarded here.
                form = _ILeaveApplyBll.FindEntityByGet(Guid.Parse(KeyValue));
                // Both planned dates are taken from the posted form, even if one was left out.
                // RealStartDate, which SubmitForm copies from PlanStartDate, is not touched.
                form.PlanStartDate = formT.PlanStartDate;
                form.PlanFinishDate = formT.PlanFinishDate;
                // Saves the loaded record with only the two plan dates changed.
                _ILeaveApplyBll.SaveOrUpdate(form);
                return Content(new JsonMessage { Message = "保存计划请假结束时间成功" }.ToJson());
            }
            else
            {
                // An empty key changes nothing and returns only a message.
                return Content(new JsonMessage { Message = "保存计划请假结束时间失败" }.ToJson());
            }
        }
        /// <summary>
        /// 退回页
        /// </summary>
        /// <returns></returns>
        public ActionResult ReportBack()
        {
            // Returns the view named after this action.
            return View();
        }

        /// <summary>
        /// 请假
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryList()
        {
            // Returns the view named after this action.
            return View();
        }

        /// <summary>
        /// 请假
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryListForAll()
        {
            // Returns the view named after this action.
            return View();
        }
        /// <summary>
        /// 请假管理
        /// </summary>
        /// <returns></returns>
        public ActionResult LeavePage()
        {
            // Returns the view named after this action.
            return View();
        }
        /// <summary>
        /// 请假
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryListForRelativeMe()
        {
            // Returns the view named after this action.
            return View();
        }
    }
}
