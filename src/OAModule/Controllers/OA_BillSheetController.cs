/*
 * Serves the bill-sheet (OA_BillSheet) pages: grid and dropdown JSON feeds, single-record JSON for
 * the edit, trip and print forms, save and delete endpoints, and the pages themselves. Reads go
 * through _IOA_BillSheetBll, and each row or record is projected into an anonymous object. In that
 * object, creator ids become user names through _ITUserBll and type codes become display names
 * through _ITDicCfgBll, and the object is then serialized with ToJson. Saves load a sheet by key
 * or build a new one, copy the posted fields, stamp the current user, site IDN and edit time,
 * reset the workflow flags, call SaveOrUpdate and answer with a JsonMessage. The BillType codes
 * written by the save actions ("1", "2", "3", and "3" with sub type "4") are the same codes the
 * query and print actions branch on. The trip save also writes a cross-linked OATripSheet, and the
 * print action collects DomainName values from workflow opinions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Diagnostics;
using System.Globalization;
using System.Web.Configuration;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// MVC controller for OA_BillSheet records. The public Bll properties declared below, together
    /// with _ITUserBll and the current-user members CurrentUserId, CurrentLoginUser and
    /// CurrentUserOrg, supply all data access. Every JSON action hands its serialized text to
    /// Content(...) instead of returning a JsonResult.
    /// </summary>
    public class OA_BillSheetController : PublicController
    {
        #region IBll属性

        /// <summary>
        /// IOA_BillSheet业务
        /// </summary>
        public IOA_BillSheetBll _IOA_BillSheetBll { get; set; }

        /// <summary>
        /// ITOrganize业务
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary>
        /// ITOrgUserMap业务
        /// </summary>
        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }

        /// <summary>
        /// ITDicCfg业务
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }

        /// <summary>
        /// IOATripSheet业务
        /// </summary>
        public IOATripSheetBll _IOATripSheetBll { get; set; }

        /// <summary>
        /// IOABusiTripApply业务
        /// </summary>
        public IOABusiTripApplyBll _IOABusiTripApplyBll { get; set; }

        /// <summary>
        /// ITEntityWorkItem业务
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }

        /// <summary>
        /// ITEntityWorkItemOpinion业务
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }
        #endregion

        #region 列表公共方法

        /// <summary>
        /// 列表内容
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,string OA_BillSheetOID)
        {
            //计时开始
            Stopwatch watch = CommonHelper.TimerStart();
            //页面数据绑定
            IList<OA_BillSheet> list = _IOA_BillSheetBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // This projection is a deferred LINQ query, so the per-row user and dictionary lookups
            // run only when the result is serialized on the return line. That happens after
            // TimerEnd, so costtime measures the FindListByForeignKeys call only. jqgridparam was
            // passed by ref, and the total, page and records values read into the result are the
            // ones it holds after that call.
            var data = from entity in list
                       select new
                       {
                           // An all-zero creator GUID gives an empty name without any lookup. Any
                           // other value costs one _ITUserBll call per row, so a 20-row page makes
                           // up to 20 user lookups. Sys_CreaterId further down keeps the raw GUID
                           // beside this display name, so the client receives both.
                           Sys_Creater = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           OA_BillSheetOID = entity.OA_BillSheetOID,
                           BillSheetTitle = entity.BillSheetTitle,
                           ContraceCode = entity.ContraceCode,
                           AccountCode = entity.AccountCode,
                           AccordingTo = entity.AccordingTo,
                           ContractAmount = entity.ContractAmount,
                           AlreadyPay = entity.AlreadyPay,
                           PayBankName = entity.PayBankName,
                           TicketNum = entity.TicketNum,
                           BillReason1 = entity.BillReason1,
                           BillReason2 = entity.BillReason2,
                           BillReason3 = entity.BillReason3,
                           BillReason4 = entity.BillReason4,
                           BillReason5 = entity.BillReason5,
                           NeedAmount1 = entity.NeedAmount1,
                           NeedAmount2 = entity.NeedAmount2,
                           NeedAmount3 = entity.NeedAmount3,
                           NeedAmount4 = entity.NeedAmount4,
                           NeedAmount5 = entity.NeedAmount5,
                           AgreeAmount1 = entity.AgreeAmount1,
                           AgreeAmount2 = entity.AgreeAmount2,
                           AgreeAmount3 = entity.AgreeAmount3,
                           AgreeAmount4 = entity.AgreeAmount4,
                           AgreeAmount5 = entity.AgreeAmount5,
                           TolNeedAmount = entity.TolNeedAmount,
                           TolAgreeAmount = entity.TolAgreeAmount,
                           BillType = string.IsNullOrEmpty(entity.BillType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetBXType", entity.BillType),
                           BillSubType = string.IsNullOrEmpty(entity.BillSubType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetbxlm", entity.BillSubType),
                           IsTrip = entity.IsTrip,
                           backup1 = entity.backup1,
                           backup2 = entity.backup2,
                           backup3 = entity.backup3,
                           Handler = entity.Handler,
                           DeptName = entity.DeptName,
                           DeptID = entity.DeptID,
                           CompernyName = entity.CompernyName,
                           BorrowAmount = entity.BorrowAmount,
                           OABorrowMoney_Fk = entity.OABorrowMoney_Fk,
                           OATripSheet_FK = entity.OATripSheet_FK,
                           OABusiTripApply_FK = entity.OABusiTripApply_FK,
                           OA_AssetApply_FK = entity.OA_AssetApply_FK,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_CreaterId = entity.Sys_Creater,
                           IDN = entity.IDN,
                           Status = entity.Status,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_EditUserId = entity.Sys_EditUserId,
                           OABillSheet_Flag = entity.OABillSheet_Flag,
                           OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag
                       };
            //取总时间
            var result = new
             {
                 total = jqgridparam.total,
                 page = jqgridparam.page,
                 records = jqgridparam.records,
                 costtime = CommonHelper.TimerEnd(watch),
                 rows = data
             };
            // Answers with one JSON object holding the jqGrid paging fields (total, page,
            // records), the elapsed time and the rows array. The rows are produced at this point
            // by enumerating the deferred projection.
            return Content(result.ToJson());
        }
        /// <summary>
        /// 列表内容
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListRelativeSelfJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            //计时开始
            Stopwatch watch = CommonHelper.TimerStart();
            //页面数据绑定
            IList<OA_BillSheet> list = _IOA_BillSheetBll.FindListRelativeMySelf(ref jqgridparam, CurrentUserId.ToString(), "72638810-ca31-47b5-b8c0-b195800d02d9", keywords);

            // Rows come from FindListRelativeMySelf, which receives the current user's id, a fixed
            // identifier string and the keywords. The projection matches ListJsonForGrid, with two
            // additions: the raw codes billtype and billsubtype are sent beside their dictionary
            // names, so the client receives both the code and the display text.
            var data = from entity in list
                       select new
                       {
                           // The creator-name rule is the same as in ListJsonForGrid: Guid.Empty
                           // gives "", and any other id is resolved per row when the JSON is
                           // written.
                           Sys_Creater = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           OA_BillSheetOID = entity.OA_BillSheetOID,
                           BillSheetTitle = entity.BillSheetTitle,
                           ContraceCode = entity.ContraceCode,
                           AccountCode = entity.AccountCode,
                           AccordingTo = entity.AccordingTo,
                           ContractAmount = entity.ContractAmount,
                           AlreadyPay = entity.AlreadyPay,
                           PayBankName = entity.PayBankName,
                           TicketNum = entity.TicketNum,
                           BillReason1 = entity.BillReason1,
                           BillReason2 = entity.BillReason2,
                           BillReason3 = entity.BillReason3,
                           BillReason4 = entity.BillReason4,
                           BillReason5 = entity.BillReason5,
                           NeedAmount1 = entity.NeedAmount1,
                           NeedAmount2 = entity.NeedAmount2,
                           NeedAmount3 = entity.NeedAmount3,
                           NeedAmount4 = entity.NeedAmount4,
                           NeedAmount5 = entity.NeedAmount5,
                           AgreeAmount1 = entity.AgreeAmount1,
                           AgreeAmount2 = entity.AgreeAmount2,
                           AgreeAmount3 = entity.AgreeAmount3,
                           AgreeAmount4 = entity.AgreeAmount4,
                           AgreeAmount5 = entity.AgreeAmount5,
                           TolNeedAmount = entity.TolNeedAmount,
                           TolAgreeAmount = entity.TolAgreeAmount,
                           BillType = string.IsNullOrEmpty(entity.BillType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetBXType", entity.BillType),
                           billtype = entity.BillType,
                           BillSubType = string.IsNullOrEmpty(entity.BillSubType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetbxlm", entity.BillSubType),
                           billsubtype = entity.BillSubType,
                           IsTrip = entity.IsTrip,
                           backup1 = entity.backup1,
                           backup2 = entity.backup2,
                           backup3 = entity.backup3,
                           Handler = entity.Handler,
                           DeptName = entity.DeptName,
                           DeptID = entity.DeptID,
                           CompernyName = entity.CompernyName,
                           BorrowAmount = entity.BorrowAmount,
                           OABorrowMoney_Fk = entity.OABorrowMoney_Fk,
                           OATripSheet_FK = entity.OATripSheet_FK,
                           OABusiTripApply_FK = entity.OABusiTripApply_FK,
                           OA_AssetApply_FK = entity.OA_AssetApply_FK,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_CreaterId = entity.Sys_Creater,
                           IDN = entity.IDN,
                           Status = entity.Status,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_EditUserId = entity.Sys_EditUserId,
                           OABillSheet_Flag = entity.OABillSheet_Flag,
                           OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag
                       };
            //取总时间
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = data
            };
            // Same envelope as the other grid actions. costtime again covers only the list query,
            // because the row projection is enumerated here, after TimerEnd.
            return Content(result.ToJson());
        }
        /// <summary>
        /// Grid feed over FindSelfUnstartInfo, filtered by the keywords. It shares the envelope and
        /// most of the row shape of ListJsonForGrid, but it also sends OA_OfficialReceptions_FK,
        /// the link that SubmitFormForOfficialReceptions fills in.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords,string oA_BillSheetOID)
        {
            //计时开始
            Stopwatch watch = CommonHelper.TimerStart();
            //页面数据绑定
            IList<OA_BillSheet> list = _IOA_BillSheetBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Deferred projection. Only dictionary names are sent for BillType and BillSubType
            // here, not the raw codes.
            var data = from entity in list
                       select new
                       {
                           // Creator name is resolved per row and only for a non-empty GUID.
                           Sys_Creater = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           OA_BillSheetOID = entity.OA_BillSheetOID,
                           BillSheetTitle = entity.BillSheetTitle,
                           ContraceCode = entity.ContraceCode,
                           AccountCode = entity.AccountCode,
                           AccordingTo = entity.AccordingTo,
                           ContractAmount = entity.ContractAmount,
                           AlreadyPay = entity.AlreadyPay,
                           PayBankName = entity.PayBankName,
                           TicketNum = entity.TicketNum,
                           BillReason1 = entity.BillReason1,
                           BillReason2 = entity.BillReason2,
                           BillReason3 = entity.BillReason3,
                           BillReason4 = entity.BillReason4,
                           BillReason5 = entity.BillReason5,
                           NeedAmount1 = entity.NeedAmount1,
                           NeedAmount2 = entity.NeedAmount2,
                           NeedAmount3 = entity.NeedAmount3,
                           NeedAmount4 = entity.NeedAmount4,
                           NeedAmount5 = entity.NeedAmount5,
                           AgreeAmount1 = entity.AgreeAmount1,
                           AgreeAmount2 = entity.AgreeAmount2,
                           AgreeAmount3 = entity.AgreeAmount3,
                           AgreeAmount4 = entity.AgreeAmount4,
                           AgreeAmount5 = entity.AgreeAmount5,
                           TolNeedAmount = entity.TolNeedAmount,
                           TolAgreeAmount = entity.TolAgreeAmount,
                           BillType = string.IsNullOrEmpty(entity.BillType) ?"":_ITDicCfgBll.getDicNamebyCode("OA_BillSheetBXType",entity.BillType),
                           BillSubType = string.IsNullOrEmpty(entity.BillSubType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetbxlm",entity.BillSubType),
                           IsTrip = entity.IsTrip,
                           backup1 = entity.backup1,
                           backup2 = entity.backup2,
                           backup3 = entity.backup3,
                           Handler = entity.Handler,
                           DeptName = entity.DeptName,
                           DeptID = entity.DeptID,
                           CompernyName = entity.CompernyName,
                           BorrowAmount = entity.BorrowAmount,
                           OABorrowMoney_Fk = entity.OABorrowMoney_Fk,
                           OATripSheet_FK = entity.OATripSheet_FK,
                           OABusiTripApply_FK = entity.OABusiTripApply_FK,
                           OA_AssetApply_FK = entity.OA_AssetApply_FK,
                           OA_OfficialReceptions_FK = entity.OA_OfficialReceptions_FK,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_CreaterId = entity.Sys_Creater,
                           IDN = entity.IDN,
                           Status = entity.Status,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_EditDate =entity.Sys_EditDate==null?"":entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_EditUserId = entity.Sys_EditUserId,
                           OABillSheet_Flag = entity.OABillSheet_Flag,
                           OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag

                       };
            //取总时间
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = data
            };
            // Serializes the grid envelope. This is the moment the rows above are actually built.
            return Content(result.ToJson());
        }

        /// <summary>
        /// Builds an HQL filter from three parallel arrays, read position by position. The
        /// conditions are: title like keywords, StartFlowFlag = "0", creator = current user, and
        /// BillType and BillSubType equal to the request values. The arrays must keep the same
        /// length and order, because index i of each array describes one condition. Adding a filter
        /// therefore means appending to all three arrays at the same position.
        /// </summary>
        public ActionResult ListSelfJsonForGridByBillType(JqGridParam jqgridparam, string keywords, string BillType, string BillSubType)
        {
            //计时开始
            Stopwatch watch = CommonHelper.TimerStart();
            //页面数据绑定
            string[] propertyN = new string[] { OA_BillSheet.PropertyNameBillSheetTitle, OA_BillSheet.PropertyNameStartFlowFlag, OA_BillSheet.PropertyNameSys_Creater, OA_BillSheet.PropertyNameBillType, OA_BillSheet.PropertyNameBillSubType };
            // StartFlowFlag is compared with the string "0" here, while the two query actions
            // compare it with "1". Every save action in this controller writes StartFlowFlag =
            // false. CurrentUserId limits the results to sheets the caller created.
            string[] propertyV = new string[] { keywords, "0",CurrentUserId.ToString(), BillType, BillSubType };
            // Each operator pairs with the property and value at the same index: " like " applies
            // to the title, and "=" applies to the other four conditions.
            string[] operation = new string[] { " like ", "=", "=", "=", "=" };
            // The paging totals read into the result below are the ones jqgridparam holds after
            // this filtered query.
            IList<OA_BillSheet> list = _IOA_BillSheetBll.FindListByPropertyHql(ref jqgridparam, propertyN, propertyV, operation);
            // Same row shape as ListSelfJsonForGrid, including OA_OfficialReceptions_FK.
            // Dictionary names replace the BillType and BillSubType codes.
            var data = from entity in list
                       select new
                       {
                           // Empty creator GUID gives an empty name. Otherwise one user lookup is
                           // made per row during serialization.
                           Sys_Creater = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           OA_BillSheetOID = entity.OA_BillSheetOID,
                           BillSheetTitle = entity.BillSheetTitle,
                           ContraceCode = entity.ContraceCode,
                           AccountCode = entity.AccountCode,
                           AccordingTo = entity.AccordingTo,
                           ContractAmount = entity.ContractAmount,
                           AlreadyPay = entity.AlreadyPay,
                           PayBankName = entity.PayBankName,
                           TicketNum = entity.TicketNum,
                           BillReason1 = entity.BillReason1,
                           BillReason2 = entity.BillReason2,
                           BillReason3 = entity.BillReason3,
                           BillReason4 = entity.BillReason4,
                           BillReason5 = entity.BillReason5,
                           NeedAmount1 = entity.NeedAmount1,
                           NeedAmount2 = entity.NeedAmount2,
                           NeedAmount3 = entity.NeedAmount3,
                           NeedAmount4 = entity.NeedAmount4,
                           NeedAmount5 = entity.NeedAmount5,
                           AgreeAmount1 = entity.AgreeAmount1,
                           AgreeAmount2 = entity.AgreeAmount2,
                           AgreeAmount3 = entity.AgreeAmount3,
                           AgreeAmount4 = entity.AgreeAmount4,
                           AgreeAmount5 = entity.AgreeAmount5,
                           TolNeedAmount = entity.TolNeedAmount,
                           TolAgreeAmount = entity.TolAgreeAmount,
                           BillType = string.IsNullOrEmpty(entity.BillType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetBXType", entity.BillType),
                           BillSubType = string.IsNullOrEmpty(entity.BillSubType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetbxlm", entity.BillSubType),
                           IsTrip = entity.IsTrip,
                           backup1 = entity.backup1,
                           backup2 = entity.backup2,
                           backup3 = entity.backup3,
                           Handler = entity.Handler,
                           DeptName = entity.DeptName,
                           DeptID = entity.DeptID,
                           CompernyName = entity.CompernyName,
                           BorrowAmount = entity.BorrowAmount,
                           OABorrowMoney_Fk = entity.OABorrowMoney_Fk,
                           OATripSheet_FK = entity.OATripSheet_FK,
                           OABusiTripApply_FK = entity.OABusiTripApply_FK,
                           OA_AssetApply_FK = entity.OA_AssetApply_FK,
                           OA_OfficialReceptions_FK = entity.OA_OfficialReceptions_FK,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_CreaterId = entity.Sys_Creater,
                           IDN = entity.IDN,
                           Status = entity.Status,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_EditUserId = entity.Sys_EditUserId,
                           OABillSheet_Flag = entity.OABillSheet_Flag,
                           OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag

                       };
            //取总时间
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = data
            };
            // Returns the grid envelope. The filtered rows are projected while this line
            // serializes them.
            return Content(result.ToJson());
        }

        /// <summary>
        /// 单据流程通用查询
        /// BillType =1差旅 =2资产 =3通用
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="BillType"></param>
        /// <param name="BillSubType"></param>
        /// <returns></returns>
        public ActionResult ListJsonForQueryByBillType(JqGridParam jqgridparam, string keywords, string BillType, string BillSubType)
        {
            //计时开始
            Stopwatch watch = CommonHelper.TimerStart();
            //页面数据绑定
            IList<OA_BillSheet> list = null;
                
            // For BillType "1" or "2" (the codes written by SubmitFormForBusiTrip and
            // SubmitFormForAssetApply), the sub-type slot receives an empty string instead of the
            // request's BillSubType. Neither of those two save actions assigns BillSubType. Every
            // other BillType passes BillSubType through, for example "3" with "4".
            if (BillType == "1" || BillType == "2")
            {
                // Both branches use the same five properties and operators. Only the last value
                // differs.
                string[] propertyN = new string[] { OA_BillSheet.PropertyNameBillSheetTitle, OA_BillSheet.PropertyNameStartFlowFlag, OA_BillSheet.PropertyNameSys_Creater, OA_BillSheet.PropertyNameBillType, OA_BillSheet.PropertyNameBillSubType };
                // StartFlowFlag is compared with "1", the opposite of the "0" used by
                // ListSelfJsonForGridByBillType. CurrentUserId still limits rows to the caller's
                // own sheets.
                string[] propertyV = new string[] { keywords, "1", CurrentUserId.ToString(), BillType, "" };
                // Operators pair index by index with propertyN and propertyV: a like match on the
                // title and equality for the rest.
                string[] operation = new string[] { " like ", "=", "=", "=", "=" };
                // jqgridparam is passed by ref, so the totals reported below describe this
                // branch's query.
                list = _IOA_BillSheetBll.FindListByPropertyHql(ref jqgridparam, propertyN, propertyV, operation);
            }
            else
            {
                // The non-travel, non-asset branch keeps the caller's BillSubType as the fifth
                // condition.
                string[] propertyN = new string[] { OA_BillSheet.PropertyNameBillSheetTitle, OA_BillSheet.PropertyNameStartFlowFlag, OA_BillSheet.PropertyNameSys_Creater, OA_BillSheet.PropertyNameBillType, OA_BillSheet.PropertyNameBillSubType };
                // With BillType "3" and BillSubType "4", this selects the pair that
                // SubmitFormForOfficialReceptions writes. With "3" and another sub type, it
                // selects sheets saved by SubmitFormForNormalBill or SubmitForm under that sub
                // type.
                string[] propertyV = new string[] { keywords, "1", CurrentUserId.ToString(), BillType, BillSubType };
                string[] operation = new string[] { " like ", "=", "=", "=", "=" };
                // Same call as the first branch, with only the sub-type value changed.
                list = _IOA_BillSheetBll.FindListByPropertyHql(ref jqgridparam, propertyN, propertyV, operation);
            }

            // Rows carry both the dictionary names and the raw codes (billtype, billsubtype), as
            // in ListRelativeSelfJsonForGrid, plus OA_OfficialReceptions_FK.
            var data = from entity in list
                       select new
                       {
                           // Creator display name: empty for Guid.Empty, otherwise looked up per
                           // row.
                           Sys_Creater = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           OA_BillSheetOID = entity.OA_BillSheetOID,
                           BillSheetTitle = entity.BillSheetTitle,
                           ContraceCode = entity.ContraceCode,
                           AccountCode = entity.AccountCode,
                           AccordingTo = entity.AccordingTo,
                           ContractAmount = entity.ContractAmount,
                           AlreadyPay = entity.AlreadyPay,
                           PayBankName = entity.PayBankName,
                           TicketNum = entity.TicketNum,
                           BillReason1 = entity.BillReason1,
                           BillReason2 = entity.BillReason2,
                           BillReason3 = entity.BillReason3,
                           BillReason4 = entity.BillReason4,
                           BillReason5 = entity.BillReason5,
                           NeedAmount1 = entity.NeedAmount1,
                           NeedAmount2 = entity.NeedAmount2,
                           NeedAmount3 = entity.NeedAmount3,
                           NeedAmount4 = entity.NeedAmount4,
                           NeedAmount5 = entity.NeedAmount5,
                           AgreeAmount1 = entity.AgreeAmount1,
                           AgreeAmount2 = entity.AgreeAmount2,
                           AgreeAmount3 = entity.AgreeAmount3,
                           AgreeAmount4 = entity.AgreeAmount4,
                           AgreeAmount5 = entity.AgreeAmount5,
                           TolNeedAmount = entity.TolNeedAmount,
                           TolAgreeAmount = entity.TolAgreeAmount,
                           BillType = string.IsNullOrEmpty(entity.BillType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetBXType", entity.BillType),
                           billtype = entity.BillType,
                           BillSubType = string.IsNullOrEmpty(entity.BillSubType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetbxlm", entity.BillSubType),
                           billsubtype = entity.BillSubType,
                           IsTrip = entity.IsTrip,
                           backup1 = entity.backup1,
                           backup2 = entity.backup2,
                           backup3 = entity.backup3,
                           Handler = entity.Handler,
                           DeptName = entity.DeptName,
                           DeptID = entity.DeptID,
                           CompernyName = entity.CompernyName,
                           BorrowAmount = entity.BorrowAmount,
                           OABorrowMoney_Fk = entity.OABorrowMoney_Fk,
                           OATripSheet_FK = entity.OATripSheet_FK,
                           OABusiTripApply_FK = entity.OABusiTripApply_FK,
                           OA_AssetApply_FK = entity.OA_AssetApply_FK,
                           OA_OfficialReceptions_FK = entity.OA_OfficialReceptions_FK,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_CreaterId = entity.Sys_Creater,
                           IDN = entity.IDN,
                           Status = entity.Status,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_EditUserId = entity.Sys_EditUserId,
                           OABillSheet_Flag = entity.OABillSheet_Flag,
                           OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag

                       };
            //取总时间
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = data
            };
            // Returns the grid envelope with the per-row lookups performed during serialization.
            return Content(result.ToJson());
        }


        /// <summary>
        /// 单据流程通用查询-全部
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="BillType"></param>
        /// <param name="BillSubType"></param>
        /// <returns></returns>
        public ActionResult ListJsonForQueryByBillTypeForAll(JqGridParam jqgridparam, string keywords, string BillType, string BillSubType)
        {
            //计时开始
            Stopwatch watch = CommonHelper.TimerStart();
            //页面数据绑定
            IList<OA_BillSheet> list = null;

            // Same branching as ListJsonForQueryByBillType but without the creator condition.
            // Sheets of every user with the given type and StartFlowFlag "1" are therefore listed,
            // and the arrays hold four entries instead of five.
            if (BillType == "1" || BillType == "2")
            {
                // No Sys_Creater entry, so ownership does not restrict this list.
                string[] propertyN = new string[] { OA_BillSheet.PropertyNameBillSheetTitle, OA_BillSheet.PropertyNameStartFlowFlag, OA_BillSheet.PropertyNameBillType, OA_BillSheet.PropertyNameBillSubType };
                // For types "1" and "2", the sub-type slot again receives an empty string instead
                // of the request value.
                string[] propertyV = new string[] { keywords, "1", BillType, "" };
                // Four operators for four conditions. Index 0 is the like match on the title.
                string[] operation = new string[] { " like ", "=", "=", "=" };
                // The totals in the result come from jqgridparam after this call.
                list = _IOA_BillSheetBll.FindListByPropertyHql(ref jqgridparam, propertyN, propertyV, operation);
            }
            else
            {
                // Any other BillType keeps the sub-type filter.
                string[] propertyN = new string[] { OA_BillSheet.PropertyNameBillSheetTitle, OA_BillSheet.PropertyNameStartFlowFlag, OA_BillSheet.PropertyNameBillType, OA_BillSheet.PropertyNameBillSubType };
                // The caller's BillSubType is used as given, for example "4" together with
                // BillType "3".
                string[] propertyV = new string[] { keywords, "1", BillType, BillSubType };
                // Operators stay aligned with the four property names above.
                string[] operation = new string[] { " like ", "=", "=", "=" };
                // Same query call, now including the sub-type condition.
                list = _IOA_BillSheetBll.FindListByPropertyHql(ref jqgridparam, propertyN, propertyV, operation);
            }

            // Row shape matches ListJsonForQueryByBillType, so one grid layout can serve both
            // lists.
            var data = from entity in list
                       select new
                       {
                           // Per-row creator name. Guid.Empty is skipped.
                           Sys_Creater = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           OA_BillSheetOID = entity.OA_BillSheetOID,
                           BillSheetTitle = entity.BillSheetTitle,
                           ContraceCode = entity.ContraceCode,
                           AccountCode = entity.AccountCode,
                           AccordingTo = entity.AccordingTo,
                           ContractAmount = entity.ContractAmount,
                           AlreadyPay = entity.AlreadyPay,
                           PayBankName = entity.PayBankName,
                           TicketNum = entity.TicketNum,
                           BillReason1 = entity.BillReason1,
                           BillReason2 = entity.BillReason2,
                           BillReason3 = entity.BillReason3,
                           BillReason4 = entity.BillReason4,
                           BillReason5 = entity.BillReason5,
                           NeedAmount1 = entity.NeedAmount1,
                           NeedAmount2 = entity.NeedAmount2,
                           NeedAmount3 = entity.NeedAmount3,
                           NeedAmount4 = entity.NeedAmount4,
                           NeedAmount5 = entity.NeedAmount5,
                           AgreeAmount1 = entity.AgreeAmount1,
                           AgreeAmount2 = entity.AgreeAmount2,
                           AgreeAmount3 = entity.AgreeAmount3,
                           AgreeAmount4 = entity.AgreeAmount4,
                           AgreeAmount5 = entity.AgreeAmount5,
                           TolNeedAmount = entity.TolNeedAmount,
                           TolAgreeAmount = entity.TolAgreeAmount,
                           BillType = string.IsNullOrEmpty(entity.BillType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetBXType", entity.BillType),
                           billtype = entity.BillType,
                           BillSubType = string.IsNullOrEmpty(entity.BillSubType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetbxlm", entity.BillSubType),
                           billsubtype = entity.BillSubType,
                           IsTrip = entity.IsTrip,
                           backup1 = entity.backup1,
                           backup2 = entity.backup2,
                           backup3 = entity.backup3,
                           Handler = entity.Handler,
                           DeptName = entity.DeptName,
                           DeptID = entity.DeptID,
                           CompernyName = entity.CompernyName,
                           BorrowAmount = entity.BorrowAmount,
                           OABorrowMoney_Fk = entity.OABorrowMoney_Fk,
                           OATripSheet_FK = entity.OATripSheet_FK,
                           OABusiTripApply_FK = entity.OABusiTripApply_FK,
                           OA_AssetApply_FK = entity.OA_AssetApply_FK,
                           OA_OfficialReceptions_FK = entity.OA_OfficialReceptions_FK,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_CreaterId = entity.Sys_Creater,
                           IDN = entity.IDN,
                           Status = entity.Status,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_EditUserId = entity.Sys_EditUserId,
                           OABillSheet_Flag = entity.OABillSheet_Flag,
                           OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag

                       };
           
            //取总时间
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = data
            };
            // Serializes the envelope. The rows from all creators are projected here.
            return Content(result.ToJson());
        }
        /// <summary>
        /// 列表内容
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListSelfNormalJsonForGrid(JqGridParam jqgridparam, string keywords, string oA_BillSheetOID)
        {
            //计时开始
            Stopwatch watch = CommonHelper.TimerStart();
            //页面数据绑定
            IList<OA_BillSheet> list = _IOA_BillSheetBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Uses the same source as ListSelfJsonForGrid (FindSelfUnstartInfo with the keywords).
            // The row shape leaves out OA_OfficialReceptions_FK.
            var data = from entity in list
                       select new
                       {
                           // Creator name is resolved only for a non-empty GUID.
                           Sys_Creater = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           OA_BillSheetOID = entity.OA_BillSheetOID,
                           BillSheetTitle = entity.BillSheetTitle,
                           ContraceCode = entity.ContraceCode,
                           AccountCode = entity.AccountCode,
                           AccordingTo = entity.AccordingTo,
                           ContractAmount = entity.ContractAmount,
                           AlreadyPay = entity.AlreadyPay,
                           PayBankName = entity.PayBankName,
                           TicketNum = entity.TicketNum,
                           BillReason1 = entity.BillReason1,
                           BillReason2 = entity.BillReason2,
                           BillReason3 = entity.BillReason3,
                           BillReason4 = entity.BillReason4,
                           BillReason5 = entity.BillReason5,
                           NeedAmount1 = entity.NeedAmount1,
                           NeedAmount2 = entity.NeedAmount2,
                           NeedAmount3 = entity.NeedAmount3,
                           NeedAmount4 = entity.NeedAmount4,
                           NeedAmount5 = entity.NeedAmount5,
                           AgreeAmount1 = entity.AgreeAmount1,
                           AgreeAmount2 = entity.AgreeAmount2,
                           AgreeAmount3 = entity.AgreeAmount3,
                           AgreeAmount4 = entity.AgreeAmount4,
                           AgreeAmount5 = entity.AgreeAmount5,
                           TolNeedAmount = entity.TolNeedAmount,
                           TolAgreeAmount = entity.TolAgreeAmount,
                           BillType = string.IsNullOrEmpty(entity.BillType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetBXType", entity.BillType),
                           BillSubType = string.IsNullOrEmpty(entity.BillSubType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetbxlm", entity.BillSubType),
                           IsTrip = entity.IsTrip,
                           backup1 = entity.backup1,
                           backup2 = entity.backup2,
                           backup3 = entity.backup3,
                           Handler = entity.Handler,
                           DeptName = entity.DeptName,
                           DeptID = entity.DeptID,
                           CompernyName = entity.CompernyName,
                           BorrowAmount = entity.BorrowAmount,
                           OABorrowMoney_Fk = entity.OABorrowMoney_Fk,
                           OATripSheet_FK = entity.OATripSheet_FK,
                           OABusiTripApply_FK = entity.OABusiTripApply_FK,
                           OA_AssetApply_FK = entity.OA_AssetApply_FK,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_CreaterId = entity.Sys_Creater,
                           IDN = entity.IDN,
                           Status = entity.Status,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           Sys_EditUserId = entity.Sys_EditUserId,
                           OABillSheet_Flag = entity.OABillSheet_Flag,
                           OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag

                       };
            //取总时间
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = data
            };
            // Returns the standard grid envelope.
            return Content(result.ToJson());
        }
        /// <summary>
        /// 获取下拉列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OA_BillSheetOID)
        {
            IList<OA_BillSheet> list=new List<OA_BillSheet>();
            // A non-empty OA_BillSheetOID returns only the sheets FindListById finds for that key.
            // A null or empty value falls back to the keyword search, which also fills
            // jqgridparam.
            if (OA_BillSheetOID != null && OA_BillSheetOID != "")
            {
                // The key is passed as text, without GUID parsing in this action.
                list = _IOA_BillSheetBll.FindListById(OA_BillSheetOID);
            }
            else
            {
                // Same paged search as ListJsonForGrid.
                list = _IOA_BillSheetBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }

            // Each option sends the title and key as text and id, and repeats the same values
            // under their entity property names.
            var data = from entity in list
                       select (new
                       {
                           text = entity.BillSheetTitle,
                           id = entity.OA_BillSheetOID,
                           OA_BillSheetOID = entity.OA_BillSheetOID,
                           BillSheetTitle = entity.BillSheetTitle
                       });
            // Unlike the grid actions, the answer is a bare JSON array with no paging envelope and
            // no timing.
            return Content(data.ToJson());
        }
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <returns></returns>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // Empty or null KeyValue yields a blank OA_BillSheet, so the form receives defaults.
            // Any non-empty value must be GUID text. Otherwise Guid.Parse throws FormatException,
            // and with no catch here the request fails.
            OA_BillSheet entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Loads the stored sheet by its parsed key.
                entity = _IOA_BillSheetBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // Blank entity: its key, creator and link fields are all Guid.Empty, and that
                // drives the defaults below.
                entity = new OA_BillSheet();
            }

            // For a blank entity, OA_BillSheetOID is Guid.Empty, so a freshly generated key is
            // sent instead. SubmitForm copies any non-empty posted OA_BillSheetOID onto the entity
            // it saves. Null strings become "", null flags become true, and a null IDN takes the
            // logged-in user's IDN. Missing timestamps become DateTime.Now.ToString(), which uses
            // the current culture instead of the yyyy-MM-dd HH:mm:ss invariant format used for
            // stored times.
            var result = new
            {
                /// <summary>
                /// 创建人名称
                /// </summary>
                Sys_Creater = entity.Sys_Creater != (new Guid()) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                OA_BillSheetOID = entity.OA_BillSheetOID == new Guid() ? Guid.NewGuid() : entity.OA_BillSheetOID,
                /// <summary>
                /// 报单标题
                /// </summary>
                BillSheetTitle = entity.BillSheetTitle == null ? "" : entity.BillSheetTitle,
                /// <summary>
                /// 合同编号
                /// </summary>
                ContraceCode = entity.ContraceCode == null ? "" : entity.ContraceCode,
                /// <summary>
                /// 会计科目
                /// </summary>
                AccountCode = entity.AccountCode == null ? "" : entity.AccountCode,
                /// <summary>
                /// 支付依据
                /// </summary>
                AccordingTo = entity.AccordingTo == null ? "" : entity.AccordingTo,
                /// <summary>
                /// 合同金额
                /// </summary>
                ContractAmount = entity.ContractAmount == 0 ? 0 : entity.ContractAmount,
                /// <summary>
                /// 已付金额
                /// </summary>
                AlreadyPay = entity.AlreadyPay == 0 ? 0 : entity.AlreadyPay,
                /// <summary>
                /// 付款银行
                /// </summary>
                PayBankName = entity.PayBankName == null ? "" : entity.PayBankName,
                /// <summary>
                /// 发票张数
                /// </summary>
                TicketNum = entity.TicketNum == null ? 0 : entity.TicketNum,
                /// <summary>
                /// 报销原因1
                /// </summary>
                BillReason1 = entity.BillReason1 == null ? "" : entity.BillReason1,
                /// <summary>
                /// 报销原因2
                /// </summary>
                BillReason2 = entity.BillReason2 == null ? "" : entity.BillReason2,
                /// <summary>
                /// 报销原因3
                /// </summary>
                BillReason3 = entity.BillReason3 == null ? "" : entity.BillReason3,
                /// <summary>
                /// 报销原因4
                /// </summary>
                BillReason4 = entity.BillReason4 == null ? "" : entity.BillReason4,
                /// <summary>
                /// 报销原因5
                /// </summary>
                BillReason5 = entity.BillReason5 == null ? "" : entity.BillReason5,
                /// <summary>
                /// 需要金额1
                /// </summary>
                NeedAmount1 = entity.NeedAmount1 == 0 ? 0 : entity.NeedAmount1,
                /// <summary>
                /// 需要金额2
                /// </summary>
                NeedAmount2 = entity.NeedAmount2 == 0 ? 0 : entity.NeedAmount2,
                /// <summary>
                /// 需要金额3
                /// </summary>
                NeedAmount3 = entity.NeedAmount3 == 0 ? 0 : entity.NeedAmount3,
                /// <summary>
                /// 需要金额4
                /// </summary>
                NeedAmount4 = entity.NeedAmount4 == 0 ? 0 : entity.NeedAmount4,
                /// <summary>
                /// 需要金额5
                /// </summary>
                NeedAmount5 = entity.NeedAmount5 == 0 ? 0 : entity.NeedAmount5,
                /// <summary>
                /// 同意金额1
                /// </summary>
                AgreeAmount1 = entity.AgreeAmount1 == 0 ? 0 : entity.AgreeAmount1,
                /// <summary>
                /// 同意金额2
                /// </summary>
                AgreeAmount2 = entity.AgreeAmount2 == 0 ? 0 : entity.AgreeAmount2,
                /// <summary>
                /// 同意金额3
                /// </summary>
                AgreeAmount3 = entity.AgreeAmount3 == 0 ? 0 : entity.AgreeAmount3,
                /// <summary>
                /// 同意金额4
                /// </summary>
                AgreeAmount4 = entity.AgreeAmount4 == 0 ? 0 : entity.AgreeAmount4,
                /// <summary>
                /// 同意金额5
                /// </summary>
                AgreeAmount5 = entity.AgreeAmount5 == 0 ? 0 : entity.AgreeAmount5,
                /// <summary>
                /// 需要金额合计
                /// </summary>
                TolNeedAmount = entity.TolNeedAmount == 0 ? 0 : entity.TolNeedAmount,
                /// <summary>
                /// 同意金额合计
                /// </summary>
                TolAgreeAmount = entity.TolAgreeAmount == 0 ? 0 : entity.TolAgreeAmount,
                /// <summary>
                /// 报销类型
                /// </summary>
                BillType = entity.BillType == null ? "" : entity.BillType,
                /// <summary>
                /// 报销类目
                /// </summary>
                BillSubType = entity.BillSubType == null ? "" : entity.BillSubType,
                /// <summary>
                /// 是否出差
                /// </summary>
                IsTrip = entity.IsTrip == null ? true : entity.IsTrip,
                /// <summary>
                /// 备用字段2
                /// </summary>
                backup2 = entity.backup2 == null ? "" : entity.backup2,
                /// <summary>
                /// 备用字段3
                /// </summary>
                backup3 = entity.backup3 == null ? "" : entity.backup3,
                /// <summary>
                /// 经办人
                /// </summary>
                Handler = entity.Handler == null ? "" : entity.Handler,
                /// <summary>
                /// 部门名称
                /// </summary>
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
                /// <summary>
                /// 部门ID
                /// </summary>
                DeptID = entity.DeptID == (new Guid()) ? (new Guid()) : entity.DeptID,
                /// <summary>
                /// 公司名称
                /// </summary>
                CompernyName = entity.CompernyName == null ? "" : entity.CompernyName,
                /// <summary>
                /// 借款金额
                /// </summary>
                BorrowAmount = entity.BorrowAmount == 0 ? 0 : entity.BorrowAmount,
                /// <summary>
                /// 借款金额外键
                /// </summary>
                OABorrowMoney_Fk = entity.OABorrowMoney_Fk == null ? "" : entity.OABorrowMoney_Fk,
                /// <summary>
                /// 出差单外键
                /// </summary>
                OATripSheet_FK = entity.OATripSheet_FK == (new Guid()) ? (new Guid()) : entity.OATripSheet_FK,
                OA_OfficialReceptions_FK =entity.OA_OfficialReceptions_FK,
                /// <summary>
                /// 业务申请单外键
                /// </summary>
                OABusiTripApply_FK = entity.OABusiTripApply_FK ==new Guid()?(new Guid()):entity.OABusiTripApply_FK,
                OA_AssetApply_FK = entity.OA_AssetApply_FK == new Guid() ? (new Guid()) : entity.OA_AssetApply_FK,
                /// <summary>
                /// 创建时间
                /// </summary>
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                /// <summary>
                /// 创建人
                /// </summary>
                Sys_CreaterId = entity.Sys_Creater == new Guid() ? (new Guid()) : entity.Sys_Creater,
                /// <summary>
                /// 站点标识;0:总站点
                /// </summary>
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                /// <summary>
                /// 当前状态
                /// </summary>
                Status = entity.Status == null ? "" : entity.Status,
                /// <summary>
                /// 是否启动流程
                /// </summary>
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                /// <summary>
                /// 流程是否完成
                /// </summary>
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                /// <summary>
                /// 编辑时间
                /// </summary>
                Sys_EditDate = entity.Sys_EditDate == null ? DateTime.Now.ToString() : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                /// <summary>
                /// 编辑人
                /// </summary>
                Sys_EditUserId = entity.Sys_EditUserId == new Guid() ? (new Guid()) : entity.Sys_EditUserId,
                OABillSheet_Flag = entity.OABillSheet_Flag == null ? true : entity.OABillSheet_Flag,
                OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag == null ? true : entity.OABillSheet_ActiverFlag,
                isTrain = entity.OABusiTripApply_FK==new Guid()?"0": getBuisTripTypeIsTrain(entity.OABusiTripApply_FK.ToString())
            };

            // isTrain is "0" when no business-trip apply is linked. Otherwise
            // getBuisTripTypeIsTrain loads that apply and answers "1" only if its TripType,
            // lowercased, equals "pxcc".
            return Content(result.ToJson());
        }
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <returns></returns>
        public ActionResult EntityJsonForPrint(string KeyValue, string billSheetType, string BillSheetSbuType)
        {
            // Print payload: the same record fields as EntityJson, plus the DomainName recorded on
            // workflow opinions at specific activity steps, and the creator's DomainName.
            string strResult = "";
            OA_BillSheet entity = new OA_BillSheet();
            // An empty KeyValue leaves a blank entity. The workflow lookup below still runs, using
            // that empty key.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Non-empty KeyValue must be GUID text, or Guid.Parse throws. There is no catch in
                // this action.
                entity = _IOA_BillSheetBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new OA_BillSheet();
            }
            // Takes FlowInstanceId from the first row of the first table that
            // GetProcessInstByObjInstance returns for this sheet key. The action needs at least
            // one such row, because Rows[0] on an empty table throws and nothing here catches it.
            var proceIntId = _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue).Tables[0].Rows[0]["FlowInstanceId"].ToString();
            // One-condition filter: opinions whose proceIntId equals the flow instance id found
            // above.
            string[] propertyNopinion = new string[] { "proceIntId" };
            string[] propertyVopinion = new string[] { proceIntId };
            string[] operationopinion = new string[] { "=" };
            // A fresh JqGridParam is used, so this opinion query carries no paging values from the
            // request.
            JqGridParam jqgridparamopinion = new JqGridParam();
            // All opinions of this flow instance. Their ActDefId decides which slot each
            // DomainName fills.
            IList<TEntityWorkItemOpinion> list2 = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridparamopinion, propertyNopinion, propertyVopinion, operationopinion);
            // Seven slots, one per approval step shown on the printout. A slot stays "" when no
            // opinion matches its activity id.
            string strZhengwu = "";
            string strZhuren = "";
            string strSuwugly = "";
            string strGongzt = "";
            string strQitagzt = "";
            string strZhengwushouci = "";
            string strHuigao = "";
            string DomainName = "";
            // Reads the creator's DomainName, which is returned as DomainName in the result.
            DomainName = _ITUserBll.FindEntityByGet(entity.Sys_Creater).DomainName;

            // billSheetType selects which set of activity ids fills the seven slots. "1" and "2"
            // each use their own set, "3" with sub type "4" uses a third, and any other
            // combination falls back to the last set. Equals is called on the parameters
            // themselves, so a null billSheetType throws. BillSheetSbuType is read only when
            // billSheetType is "3".
            if (billSheetType.Equals("1"))
            {
                // Opinions are visited in list order and each match overwrites its slot. If one
                // activity id appears in several opinions, the last one in the list wins.
                foreach (var list in list2)
                {
                    // Activity ids without a case are skipped. This set has a case for all seven
                    // slots.
                    switch (list.ActDefId)
                    {
                        case "OA_AssetBillSheet_Wor5_Act3":
                            strZhengwu = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor5_Act7":
                            strZhuren = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor5_Act8":
                            strGongzt = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor5_Act9":
                            strSuwugly = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor5_Act6":
                            strQitagzt = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor5_Act10":
                            strZhengwushouci = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor5_Act4":
                            strHuigao = list.DomainName;
                            break;
                    }
                }
            }
            else if (billSheetType.Equals("2"))
            {
                // Type "2" set. It has no case for strHuigao, so that slot stays "" for this type.
                foreach (var list in list2)
                {
                    // Same overwrite-in-order rule as the type "1" loop.
                    switch (list.ActDefId)
                    {
                        case "OA_AssetBillSheet_Wor1_Act2":
                            strZhengwu = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor1_Act5":
                            strZhuren = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor1_Act6":
                            strGongzt = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor1_Act7":
                            strSuwugly = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor1_Act4":
                            strQitagzt = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor1_Act8":
                            strZhengwushouci = list.DomainName;
                            break;
                    }
                }
            }
            else if (billSheetType.Equals("3") && BillSheetSbuType.Equals("4"))
            {
                // Type "3" with sub type "4", the pair written by SubmitFormForOfficialReceptions.
                // This set has no case for strZhengwushouci, so that slot stays empty.
                foreach (var list in list2)
                {
                    // Six activity ids are mapped here. Any other id is ignored.
                    switch (list.ActDefId)
                    {
                        case "OA_AssetBillSheet_Wor4_Act2":
                            strZhengwu = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor4_Act6":
                            strZhuren = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor4_Act8":
                            strGongzt = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor4_Act7":
                            strSuwugly = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor4_Act5":
                            strQitagzt = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor4_Act3":
                            strHuigao = list.DomainName;
                            break;
                    }
                }
            }
            else
            {
                // Fallback for type "3" with any other sub type and for unrecognized types. All
                // seven slots have a case.
                foreach (var list in list2)
                {
                    // Last-match-wins again, for opinions sharing an activity id.
                    switch (list.ActDefId)
                    {
                        case "OA_AssetBillSheet_Wor3_Act2":
                            strZhengwu = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor3_Act6":
                            strZhuren = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor3_Act7":
                            strGongzt = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor3_Act8":
                            strSuwugly = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor3_Act5":
                            strQitagzt = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor3_Act9":
                            strZhengwushouci = list.DomainName;
                            break;
                        case "OA_AssetBillSheet_Wor3_Act3":
                            strHuigao = list.DomainName;
                            break;
                    }
                }
            }

            // Field for field this mirrors EntityJson, except that OA_OfficialReceptions_FK is not
            // part of this payload. The seven collected slots and the creator's DomainName are
            // appended at the end.
            var result = new
            {
                /// <summary>
                /// 创建人名称
                /// </summary>
                Sys_Creater = entity.Sys_Creater != (new Guid()) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                OA_BillSheetOID = entity.OA_BillSheetOID == new Guid() ? Guid.NewGuid() : entity.OA_BillSheetOID,
                /// <summary>
                /// 报单标题
                /// </summary>
                BillSheetTitle = entity.BillSheetTitle == null ? "" : entity.BillSheetTitle,
                /// <summary>
                /// 合同编号
                /// </summary>
                ContraceCode = entity.ContraceCode == null ? "" : entity.ContraceCode,
                /// <summary>
                /// 会计科目
                /// </summary>
                AccountCode = entity.AccountCode == null ? "" : entity.AccountCode,
                /// <summary>
                /// 支付依据
                /// </summary>
                AccordingTo = entity.AccordingTo == null ? "" : entity.AccordingTo,
                /// <summary>
                /// 合同金额
                /// </summary>
                ContractAmount = entity.ContractAmount == 0 ? 0 : entity.ContractAmount,
                /// <summary>
                /// 已付金额
                /// </summary>
                AlreadyPay = entity.AlreadyPay == 0 ? 0 : entity.AlreadyPay,
                /// <summary>
                /// 付款银行
                /// </summary>
                PayBankName = entity.PayBankName == null ? "" : entity.PayBankName,
                /// <summary>
                /// 发票张数
                /// </summary>
                TicketNum = entity.TicketNum == null ? 0 : entity.TicketNum,
                /// <summary>
                /// 报销原因1
                /// </summary>
                BillReason1 = entity.BillReason1 == null ? "" : entity.BillReason1,
                /// <summary>
                /// 报销原因2
                /// </summary>
                BillReason2 = entity.BillReason2 == null ? "" : entity.BillReason2,
                /// <summary>
                /// 报销原因3
                /// </summary>
                BillReason3 = entity.BillReason3 == null ? "" : entity.BillReason3,
                /// <summary>
                /// 报销原因4
                /// </summary>
                BillReason4 = entity.BillReason4 == null ? "" : entity.BillReason4,
                /// <summary>
                /// 报销原因5
                /// </summary>
                BillReason5 = entity.BillReason5 == null ? "" : entity.BillReason5,
                /// <summary>
                /// 需要金额1
                /// </summary>
                NeedAmount1 = entity.NeedAmount1 == 0 ? 0 : entity.NeedAmount1,
                /// <summary>
                /// 需要金额2
                /// </summary>
                NeedAmount2 = entity.NeedAmount2 == 0 ? 0 : entity.NeedAmount2,
                /// <summary>
                /// 需要金额3
                /// </summary>
                NeedAmount3 = entity.NeedAmount3 == 0 ? 0 : entity.NeedAmount3,
                /// <summary>
                /// 需要金额4
                /// </summary>
                NeedAmount4 = entity.NeedAmount4 == 0 ? 0 : entity.NeedAmount4,
                /// <summary>
                /// 需要金额5
                /// </summary>
                NeedAmount5 = entity.NeedAmount5 == 0 ? 0 : entity.NeedAmount5,
                /// <summary>
                /// 同意金额1
                /// </summary>
                AgreeAmount1 = entity.AgreeAmount1 == 0 ? 0 : entity.AgreeAmount1,
                /// <summary>
                /// 同意金额2
                /// </summary>
                AgreeAmount2 = entity.AgreeAmount2 == 0 ? 0 : entity.AgreeAmount2,
                /// <summary>
                /// 同意金额3
                /// </summary>
                AgreeAmount3 = entity.AgreeAmount3 == 0 ? 0 : entity.AgreeAmount3,
                /// <summary>
                /// 同意金额4
                /// </summary>
                AgreeAmount4 = entity.AgreeAmount4 == 0 ? 0 : entity.AgreeAmount4,
                /// <summary>
                /// 同意金额5
                /// </summary>
                AgreeAmount5 = entity.AgreeAmount5 == 0 ? 0 : entity.AgreeAmount5,
                /// <summary>
                /// 需要金额合计
                /// </summary>
                TolNeedAmount = entity.TolNeedAmount == 0 ? 0 : entity.TolNeedAmount,
                /// <summary>
                /// 同意金额合计
                /// </summary>
                TolAgreeAmount = entity.TolAgreeAmount == 0 ? 0 : entity.TolAgreeAmount,
                /// <summary>
                /// 报销类型
                /// </summary>
                BillType = entity.BillType == null ? "" : entity.BillType,
                /// <summary>
                /// 报销类目
                /// </summary>
                BillSubType = entity.BillSubType == null ? "" : entity.BillSubType,
                /// <summary>
                /// 是否出差
                /// </summary>
                IsTrip = entity.IsTrip == null ? true : entity.IsTrip,
                /// <summary>
                /// 备用字段2
                /// </summary>
                backup2 = entity.backup2 == null ? "" : entity.backup2,
                /// <summary>
                /// 备用字段3
                /// </summary>
                backup3 = entity.backup3 == null ? "" : entity.backup3,
                /// <summary>
                /// 经办人
                /// </summary>
                Handler = entity.Handler == null ? "" : entity.Handler,
                /// <summary>
                /// 部门名称
                /// </summary>
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
                /// <summary>
                /// 部门ID
                /// </summary>
                DeptID = entity.DeptID == (new Guid()) ? (new Guid()) : entity.DeptID,
                /// <summary>
                /// 公司名称
                /// </summary>
                CompernyName = entity.CompernyName == null ? "" : entity.CompernyName,
                /// <summary>
                /// 借款金额
                /// </summary>
                BorrowAmount = entity.BorrowAmount == 0 ? 0 : entity.BorrowAmount,
                /// <summary>
                /// 借款金额外键
                /// </summary>
                OABorrowMoney_Fk = entity.OABorrowMoney_Fk == null ? "" : entity.OABorrowMoney_Fk,
                /// <summary>
                /// 出差单外键
                /// </summary>
                OATripSheet_FK = entity.OATripSheet_FK == (new Guid()) ? (new Guid()) : entity.OATripSheet_FK,
                /// <summary>
                /// 业务申请单外键
                /// </summary>
                OABusiTripApply_FK = entity.OABusiTripApply_FK == new Guid() ? (new Guid()) : entity.OABusiTripApply_FK,
                OA_AssetApply_FK = entity.OA_AssetApply_FK == new Guid() ? (new Guid()) : entity.OA_AssetApply_FK,
                /// <summary>
                /// 创建时间
                /// </summary>
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                /// <summary>
                /// 创建人
                /// </summary>
                Sys_CreaterId = entity.Sys_Creater == new Guid() ? (new Guid()) : entity.Sys_Creater,
                /// <summary>
                /// 站点标识;0:总站点
                /// </summary>
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                /// <summary>
                /// 当前状态
                /// </summary>
                Status = entity.Status == null ? "" : entity.Status,
                /// <summary>
                /// 是否启动流程
                /// </summary>
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                /// <summary>
                /// 流程是否完成
                /// </summary>
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                /// <summary>
                /// 编辑时间
                /// </summary>
                Sys_EditDate = entity.Sys_EditDate == null ? DateTime.Now.ToString() : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                /// <summary>
                /// 编辑人
                /// </summary>
                Sys_EditUserId = entity.Sys_EditUserId == new Guid() ? (new Guid()) : entity.Sys_EditUserId,
                OABillSheet_Flag = entity.OABillSheet_Flag == null ? true : entity.OABillSheet_Flag,
                OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag == null ? true : entity.OABillSheet_ActiverFlag,
                isTrain = entity.OABusiTripApply_FK == new Guid() ? "0" : getBuisTripTypeIsTrain(entity.OABusiTripApply_FK.ToString()),
                strZhengwu = strZhengwu,
                strZhuren = strZhuren,
                strSuwugly = strSuwugly,
                strGongzt = strGongzt,
                strQitagzt = strQitagzt,
                strZhengwushouci = strZhengwushouci,
                strHuigao = strHuigao,
                DomainName = DomainName
            };

            // Serializes the print payload as one JSON object.
            return Content(result.ToJson());
        }

        /// <summary>
        /// 获取实体
        /// </summary>
        /// <returns></returns>
        public ActionResult EntityJsonForTrip(string KeyValue)
        {
            OA_BillSheet entity = null;
            // Empty KeyValue gives a blank entity. Any other value must parse as a GUID, or the
            // action throws.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IOA_BillSheetBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new OA_BillSheet();
            }

            // When no trip sheet is linked, OATripSheetOID is a newly generated GUID.
            // SubmitFormForBusiTrip creates an OATripSheet under any OATripSheetOID it cannot
            // find, so posting this value back creates the trip sheet with this key. TripAddr is
            // read from the linked business-trip apply, or is "" when OABusiTripApply_FK is empty.
            // The apply key is sent twice, as OA_BusiTripApply_FK and as OABusiTripApply_FK.
            var result = new
            {
                /// <summary>
                /// 创建人名称
                /// </summary>
                Sys_Creater = entity.Sys_Creater != (new Guid()) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                OA_BillSheetOID = entity.OA_BillSheetOID == new Guid() ? Guid.NewGuid() : entity.OA_BillSheetOID,
                /// <summary>
                /// 出差单ID
                /// </summary>
                OATripSheetOID = entity.OATripSheet_FK == new Guid() ? Guid.NewGuid() : entity.OATripSheet_FK,
                /// <summary>
                /// 业务申请单外键
                /// </summary>
                OA_BusiTripApply_FK = entity.OABusiTripApply_FK == new Guid() ? (new Guid()) : entity.OABusiTripApply_FK,
                TripAddr = entity.OABusiTripApply_FK == new Guid() ? "" : _IOABusiTripApplyBll.FindEntityByGet(entity.OABusiTripApply_FK).TripAddr,
                /// <summary>
                /// 报单标题
                /// </summary>
                BillSheetTitle = entity.BillSheetTitle == null ? "" : entity.BillSheetTitle,
                /// <summary>
                /// 合同编号
                /// </summary>
                ContraceCode = entity.ContraceCode == null ? "" : entity.ContraceCode,
                /// <summary>
                /// 会计科目
                /// </summary>
                AccountCode = entity.AccountCode == null ? "" : entity.AccountCode,
                /// <summary>
                /// 支付依据
                /// </summary>
                AccordingTo = entity.AccordingTo == null ? "" : entity.AccordingTo,
                /// <summary>
                /// 合同金额
                /// </summary>
                ContractAmount = entity.ContractAmount == 0 ? 0 : entity.ContractAmount,
                /// <summary>
                /// 已付金额
                /// </summary>
                AlreadyPay = entity.AlreadyPay == 0 ? 0 : entity.AlreadyPay,
                /// <summary>
                /// 付款银行
                /// </summary>
                PayBankName = entity.PayBankName == null ? "" : entity.PayBankName,
                /// <summary>
                /// 发票张数
                /// </summary>
                TicketNum = entity.TicketNum == null ? 0 : entity.TicketNum,
                /// <summary>
                /// 报销原因1
                /// </summary>
                BillReason1 = entity.BillReason1 == null ? "" : entity.BillReason1,
                /// <summary>
                /// 报销原因2
                /// </summary>
                BillReason2 = entity.BillReason2 == null ? "" : entity.BillReason2,
                /// <summary>
                /// 报销原因3
                /// </summary>
                BillReason3 = entity.BillReason3 == null ? "" : entity.BillReason3,
                /// <summary>
                /// 报销原因4
                /// </summary>
                BillReason4 = entity.BillReason4 == null ? "" : entity.BillReason4,
                /// <summary>
                /// 报销原因5
                /// </summary>
                BillReason5 = entity.BillReason5 == null ? "" : entity.BillReason5,
                /// <summary>
                /// 需要金额1
                /// </summary>
                NeedAmount1 = entity.NeedAmount1 == 0 ? 0 : entity.NeedAmount1,
                /// <summary>
                /// 需要金额2
                /// </summary>
                NeedAmount2 = entity.NeedAmount2 == 0 ? 0 : entity.NeedAmount2,
                /// <summary>
                /// 需要金额3
                /// </summary>
                NeedAmount3 = entity.NeedAmount3 == 0 ? 0 : entity.NeedAmount3,
                /// <summary>
                /// 需要金额4
                /// </summary>
                NeedAmount4 = entity.NeedAmount4 == 0 ? 0 : entity.NeedAmount4,
                /// <summary>
                /// 需要金额5
                /// </summary>
                NeedAmount5 = entity.NeedAmount5 == 0 ? 0 : entity.NeedAmount5,
                /// <summary>
                /// 同意金额1
                /// </summary>
                AgreeAmount1 = entity.AgreeAmount1 == 0 ? 0 : entity.AgreeAmount1,
                /// <summary>
                /// 同意金额2
                /// </summary>
                AgreeAmount2 = entity.AgreeAmount2 == 0 ? 0 : entity.AgreeAmount2,
                /// <summary>
                /// 同意金额3
                /// </summary>
                AgreeAmount3 = entity.AgreeAmount3 == 0 ? 0 : entity.AgreeAmount3,
                /// <summary>
                /// 同意金额4
                /// </summary>
                AgreeAmount4 = entity.AgreeAmount4 == 0 ? 0 : entity.AgreeAmount4,
                /// <summary>
                /// 同意金额5
                /// </summary>
                AgreeAmount5 = entity.AgreeAmount5 == 0 ? 0 : entity.AgreeAmount5,
                /// <summary>
                /// 需要金额合计
                /// </summary>
                TolNeedAmount = entity.TolNeedAmount == 0 ? 0 : entity.TolNeedAmount,
                /// <summary>
                /// 同意金额合计
                /// </summary>
                TolAgreeAmount = entity.TolAgreeAmount == 0 ? 0 : entity.TolAgreeAmount,
                /// <summary>
                /// 报销类型
                /// </summary>
                BillType = entity.BillType == null ? "" : entity.BillType,
                /// <summary>
                /// 报销类目
                /// </summary>
                BillSubType = entity.BillSubType == null ? "" : entity.BillSubType,
                /// <summary>
                /// 是否出差
                /// </summary>
                IsTrip = entity.IsTrip == null ? true : entity.IsTrip,
                /// <summary>
                /// 备用字段1
                /// </summary>
                backup1 = entity.backup1 == null ? "" : entity.backup1,
                /// <summary>
                /// 备用字段2
                /// </summary>
                backup2 = entity.backup2 == null ? "" : entity.backup2,
                /// <summary>
                /// 备用字段3
                /// </summary>
                backup3 = entity.backup3 == null ? "" : entity.backup3,
                /// <summary>
                /// 经办人
                /// </summary>
                Handler = entity.Handler == null ? "" : entity.Handler,
                /// <summary>
                /// 部门名称
                /// </summary>
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
                /// <summary>
                /// 部门ID
                /// </summary>
                DeptID = entity.DeptID == (new Guid()) ? (new Guid()) : entity.DeptID,
                /// <summary>
                /// 公司名称
                /// </summary>
                CompernyName = entity.CompernyName == null ? "" : entity.CompernyName,
                /// <summary>
                /// 借款金额
                /// </summary>
                BorrowAmount = entity.BorrowAmount == 0 ? 0 : entity.BorrowAmount,
                /// <summary>
                /// 借款金额外键
                /// </summary>
                OABorrowMoney_Fk = entity.OABorrowMoney_Fk == null ? "" : entity.OABorrowMoney_Fk,
                /// <summary>
                /// 出差单外键
                /// </summary>
                OATripSheet_FK = entity.OATripSheet_FK == (new Guid()) ? (new Guid()) : entity.OATripSheet_FK,
                /// <summary>
                /// 业务申请单外键
                /// </summary>
                OABusiTripApply_FK = entity.OABusiTripApply_FK == new Guid() ? (new Guid()) : entity.OABusiTripApply_FK,
                OA_AssetApply_FK = entity.OA_AssetApply_FK == new Guid() ? (new Guid()) : entity.OA_AssetApply_FK,
                /// <summary>
                /// 创建时间
                /// </summary>
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                /// <summary>
                /// 创建人
                /// </summary>
                Sys_CreaterId = entity.Sys_Creater == new Guid() ? (new Guid()) : entity.Sys_Creater,
                /// <summary>
                /// 站点标识;0:总站点
                /// </summary>
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                /// <summary>
                /// 当前状态
                /// </summary>
                Status = entity.Status == null ? "" : entity.Status,
                /// <summary>
                /// 是否启动流程
                /// </summary>
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                /// <summary>
                /// 流程是否完成
                /// </summary>
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                /// <summary>
                /// 编辑时间
                /// </summary>
                Sys_EditDate = entity.Sys_EditDate == null ? DateTime.Now.ToString() : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                /// <summary>
                /// 编辑人
                /// </summary>
                Sys_EditUserId = entity.Sys_EditUserId == new Guid() ? (new Guid()) : entity.Sys_EditUserId,
                OABillSheet_Flag = entity.OABillSheet_Flag == null ? true : entity.OABillSheet_Flag,
                OABillSheet_ActiverFlag = entity.OABillSheet_ActiverFlag == null ? true : entity.OABillSheet_ActiverFlag

            };

            // Unlike EntityJson, this payload includes backup1 and the trip fields above, and it
            // has no isTrain value.
            return Content(result.ToJson());
        }


        /// <summary>
        /// 获取实体
        /// </summary>
        /// <returns></returns>
        public ActionResult UserJson()
        {
            // Returns the logged-in user's name and the text of the first entry in CurrentUserOrg.
            // First() throws InvalidOperationException when that sequence is empty.
            var result = new
            {
                userName = CurrentLoginUser.UserName,
                userDept = CurrentUserOrg.First().ToString(),
            };

            return Content(result.ToJson());
        }
        #endregion

        #region 表单公共方法
        /// <summary>
        /// 保存出差单数据
        /// </summary>
        /// <param name="BillSheetOID"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        public ActionResult UpdateBTripillSheet(string BillSheetOID, OA_BillSheet formT)
        {
            // Updates only the five agreed amounts and their total on an existing sheet. Requested
            // amounts, flags and audit fields stay as stored. TolAgreeAmount is taken from the
            // form as sent and is not summed here: AgreeAmount1 to AgreeAmount5 of 100, 50, 0, 0,
            // 0 with a posted total of 150 store 150.
            OA_BillSheet entity = new OA_BillSheet();
            // BillSheetOID must be GUID text. If FindEntityByGet returns null, the next line
            // throws. With no try block, either failure surfaces as an unhandled exception instead
            // of a JsonMessage.
            entity = _IOA_BillSheetBll.FindEntityByGet(Guid.Parse(BillSheetOID));
            entity.AgreeAmount1 = formT.AgreeAmount1;
            entity.AgreeAmount2 = formT.AgreeAmount2;
            entity.AgreeAmount3 = formT.AgreeAmount3;
            entity.AgreeAmount4 = formT.AgreeAmount4;
            entity.AgreeAmount5 = formT.AgreeAmount5;
            entity.TolAgreeAmount = formT.TolAgreeAmount;
            // Saves the same entity instance, so only the fields assigned above change.
            _IOA_BillSheetBll.SaveOrUpdate(entity);
            // Always reports Success with Code "1". This action has no failure message of its own.
            var JsonData = new JsonMessage
            {
                Success = true,
                Code = "1",
                Message = "保存成功"
            };
            return Content(JsonData.ToString());
        }
        /// <summary>
        /// 保存BusiTrip数据对于填报
        /// </summary>
        /// <returns></returns>

        public ActionResult SubmitFormForBusiTrip(JqGridParam jq, OA_BillSheet formT, String BusiTripApplyOID, String OA_BillSheetOID, String OATripSheetOID)
        {
            #region 保存出差报单
            // Saves the travel bill sheet first and then its trip sheet, linking both to each
            // other and to the business-trip apply. The client supplies all three keys. A sheet or
            // trip sheet that does not exist is created under the supplied key, so ids handed out
            // by EntityJsonForTrip become the stored keys.
            OA_BillSheet _BillSheet = new OA_BillSheet();
            // Guid.Parse throws on a malformed OA_BillSheetOID, and there is no catch in this
            // action.
            _BillSheet = _IOA_BillSheetBll.FindEntityByGet(Guid.Parse(OA_BillSheetOID));

            // A null result from FindEntityByGet means a new sheet, and the posted key becomes its
            // primary key.
            if (_BillSheet == null)
            {
                _BillSheet = new OA_BillSheet();
                _BillSheet.OA_BillSheetOID = Guid.Parse(OA_BillSheetOID);
            }
            // Title, contract data, the five reason lines and all amounts, including both totals,
            // are copied from the form unchanged. No totals are computed in this action.
            _BillSheet.BillSheetTitle = formT.BillSheetTitle;
            _BillSheet.ContraceCode = formT.ContraceCode;
            _BillSheet.AccountCode = formT.AccountCode;
            _BillSheet.AccordingTo = formT.AccordingTo;
            _BillSheet.ContractAmount = formT.ContractAmount;
            _BillSheet.AlreadyPay = formT.AlreadyPay;
            _BillSheet.PayBankName = formT.PayBankName;
            _BillSheet.TicketNum = formT.TicketNum;
            _BillSheet.BillReason1 = formT.BillReason1;
            _BillSheet.BillReason2 = formT.BillReason2;

            _BillSheet.BillReason3 = formT.BillReason3;
            _BillSheet.BillReason4 = formT.BillReason4;
            _BillSheet.BillReason5 = formT.BillReason5;
            _BillSheet.NeedAmount1 = formT.NeedAmount1;
            _BillSheet.NeedAmount2 = formT.NeedAmount2;
            _BillSheet.NeedAmount3 = formT.NeedAmount3;
            _BillSheet.NeedAmount4 = formT.NeedAmount4;
            _BillSheet.NeedAmount5 = formT.NeedAmount5;
            _BillSheet.AgreeAmount1 = formT.AgreeAmount1;
            _BillSheet.AgreeAmount2 = formT.AgreeAmount2;
            _BillSheet.AgreeAmount3 = formT.AgreeAmount3;
            _BillSheet.AgreeAmount4 = formT.AgreeAmount4;
            _BillSheet.AgreeAmount5 = formT.AgreeAmount5;
            _BillSheet.TolNeedAmount = formT.TolNeedAmount;
            _BillSheet.TolAgreeAmount = formT.TolAgreeAmount;
            // BillType "1" places the sheet in the type-"1" branches of the query and print
            // actions. IsTrip is forced to true regardless of the form.
            _BillSheet.BillType = "1";
            _BillSheet.IsTrip = true;
            // Handler is the current user's name, not a posted value.
            _BillSheet.Handler = CurrentLoginUser.UserName;
            // DeptName is re-read from the organization chosen by formT.DeptID instead of being
            // taken from the form. The lookup result is dereferenced, so that organization must
            // exist.
            _BillSheet.DeptName = _ITOrganizeBll.FindEntityByGet(formT.DeptID).OrgName;
            _BillSheet.DeptID = formT.DeptID;

            // CompernyName is the OrgName of the first organization mapped to the current user.
            // First() throws if the user has no mapping, and jq is passed by ref to that lookup.
            _BillSheet.CompernyName = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jq, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName).First();

            _BillSheet.BorrowAmount = formT.BorrowAmount;
            // new Guid(string) throws FormatException on malformed text. These two keys link the
            // sheet to the apply and to the trip sheet saved below.
            _BillSheet.OABusiTripApply_FK = new Guid(BusiTripApplyOID);
            _BillSheet.OATripSheet_FK = new Guid(OATripSheetOID);
            // IDN comes from the logged-in user on every save, replacing any stored value.
            _BillSheet.IDN = CurrentLoginUser.IDN;
            // Every save resets StartFlowFlag and IsFlowEnd to false, including for a sheet that
            // had them set.
            _BillSheet.StartFlowFlag = false;
            _BillSheet.IsFlowEnd = false;
            // Creator and creation time are kept when the sheet already has them. They are filled
            // from the current user and clock only for a new or unstamped sheet, so re-saving
            // never changes these two fields.
            _BillSheet.Sys_Creater = _BillSheet.Sys_Creater == new Guid() ? CurrentUserId : _BillSheet.Sys_Creater;
            _BillSheet.Sys_CreateTime = _BillSheet.Sys_CreateTime ?? DateTime.Now;
            // Edit stamps are refreshed on every save.
            _BillSheet.Sys_EditDate = DateTime.Now;
            _BillSheet.Sys_EditUserId = CurrentUserId;
            _BillSheet.OABillSheet_Flag = formT.OABillSheet_Flag;
            _BillSheet.OABillSheet_ActiverFlag = formT.OABillSheet_ActiverFlag;
            // The sheet is saved before the trip sheet is touched. Nothing in this action undoes
            // this save if the trip-sheet part below throws.
            _IOA_BillSheetBll.SaveOrUpdate(_BillSheet);
            #endregion

            #region 保存出差单
            OATripSheet _TripSheet = new OATripSheet();
            // Same find-or-create pattern as above, keyed by OATripSheetOID.
            _TripSheet = _IOATripSheetBll.FindEntityByGet(Guid.Parse(OATripSheetOID));

            if (_TripSheet == null)
            {
                _TripSheet = new OATripSheet();
                _TripSheet.OATripSheetOID = Guid.Parse(OATripSheetOID);
            }
            // The trip sheet's DeptID takes the logged-in user's CompanyID, while DeptName takes
            // the posted DeptName. The bill sheet above used formT.DeptID and the organization's
            // name instead.
            _TripSheet.DeptID = CurrentLoginUser == null ? new Guid() : CurrentLoginUser.CompanyID;
            _TripSheet.DeptName = formT.DeptName;
            _TripSheet.OperatorPerson = CurrentLoginUser.UserName;
            // TolMount copies the sheet's requested total: a TolNeedAmount of 1200 stores 1200
            // here.
            _TripSheet.TolMount = formT.TolNeedAmount;
            // Back-links: the trip sheet points to the apply and to the bill sheet, whose
            // OATripSheet_FK points back here, so each record can reach the other.
            _TripSheet.OABusiTripApply_FK = Guid.Parse(BusiTripApplyOID);
            _TripSheet.OABillSheet_FK = Guid.Parse(OA_BillSheetOID);
            // Creation stamps follow the same keep-if-present rule as the bill sheet.
            _TripSheet.Sys_CreateTime = _TripSheet.Sys_CreateTime ?? DateTime.Now;
            _TripSheet.Sys_Creater = _TripSheet.Sys_Creater == new Guid() ? CurrentUserId : _TripSheet.Sys_Creater;

            // Both workflow flags start false on each save, and both trip-sheet flags are forced
            // to true, independent of the posted bill-sheet flags.
            _TripSheet.IDN = CurrentLoginUser.IDN;
            _TripSheet.StartFlowFlag = false;
            _TripSheet.IsFlowEnd = false;
            _TripSheet.OATripSheet_Flag = true;
            _TripSheet.OATripSheet_ActiverFlag = true;
            // Second save. After it, both records exist and reference each other.
            _IOATripSheetBll.SaveOrUpdate(_TripSheet);
            #endregion

            // The success message is fixed. Failures are not turned into a JsonMessage here,
            // because there is no catch.
            var JsonData = new JsonMessage
            {
                Success = true,
                Code = "1",
                Message = "保存成功"
            };
            return Content(JsonData.ToString());
        }
        /// <summary>
        /// 保存AssetApply数据对于填报
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        public ActionResult SubmitFormForAssetApply(JqGridParam jq, string KeyValue, OA_BillSheet formT, String AssetApplyOID)
        {
            // The whole save sits in try/catch, so parse, lookup and save failures come back as
            // Success=false, Code "-1" and the exception message.
            try
            {
                OA_BillSheet entity = new OA_BillSheet();
                // The reply text is chosen from KeyValue alone, before any load or save happens.
                string result = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // With a key, the stored sheet is loaded and keeps its own creator and creation
                // time. Without one, a new key and the creation stamps are set here and are not
                // touched again below.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IOA_BillSheetBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.OA_BillSheetOID = Guid.NewGuid();
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                entity.BillSheetTitle = formT.BillSheetTitle;
                entity.ContraceCode = formT.ContraceCode;
                entity.AccountCode = formT.AccountCode;
                entity.AccordingTo = formT.AccordingTo;
                entity.ContractAmount = formT.ContractAmount;
                entity.AlreadyPay = formT.AlreadyPay;
                entity.PayBankName = formT.PayBankName;
                entity.TicketNum = formT.TicketNum;
                // Asset sheets carry one reason line. NeedAmount1 supplies the agreed amount and
                // both totals, so NeedAmount1 = 800 stores 800 in AgreeAmount1, TolNeedAmount and
                // TolAgreeAmount, whatever agreed or total values were posted.
                entity.BillReason1 = formT.BillReason1;
                entity.NeedAmount1 = formT.NeedAmount1;
                entity.AgreeAmount1 = formT.NeedAmount1;
                entity.TolNeedAmount = formT.NeedAmount1;
                entity.TolAgreeAmount = formT.NeedAmount1;
                // BillType "2" is the code the query actions treat like "1", sending an empty
                // sub-type condition.
                entity.BillType = "2";
                // IsTrip comes from the form here, unlike the travel save, which forces true.
                entity.IsTrip = formT.IsTrip;
                entity.Handler = CurrentLoginUser.UserName;
                // The department name is looked up from formT.DeptID, and the organization must
                // exist.
                entity.DeptName = _ITOrganizeBll.FindEntityByGet(formT.DeptID).OrgName;
                entity.DeptID = formT.DeptID;
                // First organization mapped to the current user. This throws if there is none, and
                // the catch then reports it.
                entity.CompernyName = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jq, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName).First();
                entity.BorrowAmount = formT.BorrowAmount;
                // Links the sheet to the asset apply. A malformed AssetApplyOID throws and lands
                // in the catch.
                entity.OA_AssetApply_FK = new Guid(AssetApplyOID);
                entity.IDN = CurrentLoginUser.IDN;
                // Workflow flags are reset to false on every save.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Sys_EditDate = DateTime.Now;
                entity.Sys_EditUserId = CurrentUserId;
                entity.OABillSheet_Flag = formT.OABillSheet_Flag;
                entity.OABillSheet_ActiverFlag = formT.OABillSheet_ActiverFlag;
                // Any exception from the save itself is reported through the catch below.
                _IOA_BillSheetBll.SaveOrUpdate(entity);
                var JsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = result
                };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // Failure reply with Code "-1" and the exception text appended to a fixed prefix.
                var JsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(JsonData.ToString());
            }
        }
        /// <summary>
        /// 保存OfficialReceptions数据对于填报
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        public ActionResult SubmitFormForOfficialReceptions(JqGridParam jq, string KeyValue, OA_BillSheet formT, String ReceptionOID)
        {
            // Same structure as SubmitFormForAssetApply, writing a reception-linked sheet of type
            // "3" and sub type "4".
            try
            {
                OA_BillSheet entity = new OA_BillSheet();
                string result = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // Existing key loads the sheet. Otherwise a new key and the creation stamps are
                // assigned once, here.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IOA_BillSheetBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.OA_BillSheetOID = Guid.NewGuid();
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                entity.BillSheetTitle = formT.BillSheetTitle;
                entity.ContraceCode = formT.ContraceCode;
                entity.AccountCode = formT.AccountCode;
                entity.AccordingTo = formT.AccordingTo;
                entity.ContractAmount = formT.ContractAmount;
                entity.AlreadyPay = formT.AlreadyPay;
                entity.PayBankName = formT.PayBankName;
                entity.TicketNum = formT.TicketNum;
                entity.BillReason1 = formT.BillReason1;
                entity.BillReason2 = formT.BillReason2;
                entity.BillReason3 = formT.BillReason3;
                entity.BillReason4 = formT.BillReason4;
                entity.BillReason5 = formT.BillReason5;
                // All five requested amounts and AgreeAmount2 to AgreeAmount5 come from the form,
                // but AgreeAmount1 and both totals take NeedAmount1. With NeedAmount1 = 300 and
                // NeedAmount2 = 200, TolNeedAmount and TolAgreeAmount are both 300.
                entity.NeedAmount1 = formT.NeedAmount1;
                entity.NeedAmount2 = formT.NeedAmount2;
                entity.NeedAmount3 = formT.NeedAmount3;
                entity.NeedAmount4 = formT.NeedAmount4;
                entity.NeedAmount5 = formT.NeedAmount5;
                entity.AgreeAmount1 = formT.NeedAmount1;
                entity.AgreeAmount2 = formT.AgreeAmount2;
                entity.AgreeAmount3 = formT.AgreeAmount3;
                entity.AgreeAmount4 = formT.AgreeAmount4;
                entity.AgreeAmount5 = formT.AgreeAmount5;
                entity.TolNeedAmount = formT.NeedAmount1;
                entity.TolAgreeAmount = formT.NeedAmount1;
                // BillType "3" with BillSubType "4" is the pair that the print action maps to its
                // own set of approval steps, and that the query actions select with those two
                // values.
                entity.BillType = "3";
                entity.BillSubType = "4";
                entity.IsTrip = formT.IsTrip;
                entity.Handler = CurrentLoginUser.UserName;
                // Department name comes from the organization lookup, not the form.
                entity.DeptName = _ITOrganizeBll.FindEntityByGet(formT.DeptID).OrgName;
                entity.DeptID = formT.DeptID;
                // Company name is the OrgName of the current user's first mapped organization.
                entity.CompernyName = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jq, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName).First();
                entity.BorrowAmount = formT.BorrowAmount;
                // Malformed ReceptionOID text throws inside the try and is reported as a failure.
                entity.OA_OfficialReceptions_FK = new Guid(ReceptionOID);
                entity.IDN = CurrentLoginUser.IDN;
                // Flags are reset on every save, so re-saving a sheet restarts its workflow state.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Sys_EditDate = DateTime.Now;
                entity.Sys_EditUserId = CurrentUserId;
                entity.OABillSheet_Flag = formT.OABillSheet_Flag;
                entity.OABillSheet_ActiverFlag = formT.OABillSheet_ActiverFlag;
                // Single save. Nothing else is written by this action.
                _IOA_BillSheetBll.SaveOrUpdate(entity);
                var JsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = result
                };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // Failure reply in the same shape as the asset save.
                var JsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(JsonData.ToString());
            }
        }
        /// <summary>
        /// 保存得到普通单据
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitFormForNormalBill(string KeyValue, OA_BillSheet formT)
        {
            // Generic type-"3" save whose title is generated instead of posted. Failures are
            // caught and returned as Code "-1".
            try
            {
                OA_BillSheet entity = new OA_BillSheet();
                // Reply text depends only on KeyValue.
                string result = KeyValue == "" ? ("新增成功。") : ("编辑成功。");

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // KeyValue must be GUID text. A parse error goes to the catch.
                    entity = _IOA_BillSheetBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // New sheets get a fresh key here. Creator and creation time are filled
                    // further down by the ?? and empty-GUID rules, which also cover a loaded sheet
                    // that lacks them.
                    entity.OA_BillSheetOID = Guid.NewGuid();
                }
                // Title = user name + " " + the dictionary name of the posted sub type + "报销". A
                // user with a sub type named N gets "<UserName> N报销". An empty sub type gives
                // "<UserName> 报销", with the dictionary lookup skipped.
                entity.BillSheetTitle = CurrentLoginUser.UserName + " " + (string.IsNullOrEmpty(formT.BillSubType) ? "" : _ITDicCfgBll.getDicNamebyCode("OA_BillSheetbxlm", formT.BillSubType)) + "报销";
                entity.ContraceCode = formT.ContraceCode;
                entity.AccountCode = formT.AccountCode;
                entity.AccordingTo = formT.AccordingTo;
                entity.ContractAmount = formT.ContractAmount;
                entity.AlreadyPay = formT.AlreadyPay;
                entity.PayBankName = formT.PayBankName;
                entity.TicketNum = formT.TicketNum;
                entity.BillReason1 = formT.BillReason1;
                entity.BillReason2 = formT.BillReason2;
                entity.BillReason3 = formT.BillReason3;
                entity.BillReason4 = formT.BillReason4;
                entity.BillReason5 = formT.BillReason5;
                entity.NeedAmount1 = formT.NeedAmount1;
                entity.NeedAmount2 = formT.NeedAmount2;
                entity.NeedAmount3 = formT.NeedAmount3;
                entity.NeedAmount4 = formT.NeedAmount4;
                entity.NeedAmount5 = formT.NeedAmount5;
                // Agreed amounts and both totals are copied from the form as posted, with no
                // recomputation.
                entity.AgreeAmount1 = formT.AgreeAmount1;
                entity.AgreeAmount2 = formT.AgreeAmount2;
                entity.AgreeAmount3 = formT.AgreeAmount3;
                entity.AgreeAmount4 = formT.AgreeAmount4;
                entity.AgreeAmount5 = formT.AgreeAmount5;
                entity.TolNeedAmount = formT.TolNeedAmount;
                entity.TolAgreeAmount = formT.TolAgreeAmount;
                // Type is fixed to "3", while the sub type is whatever the form posts. That sub
                // type is also the one shown in the generated title.
                entity.BillType = "3";
                entity.BillSubType = formT.BillSubType;
                entity.IsTrip = formT.IsTrip;
                entity.backup1 = formT.backup1;
                entity.backup2 = formT.backup2;
                entity.backup3 = formT.backup3;
                // Handler is the posted value here, whereas the travel and asset saves use the
                // current user's name.
                entity.Handler = formT.Handler;
                // Department name is re-read from formT.DeptID, so that organization must exist.
                entity.DeptName = _ITOrganizeBll.FindEntityByGet(formT.DeptID).OrgName;
                entity.DeptID = formT.DeptID;
                // Company name is taken from the form instead of the organization mapping used by
                // the travel and asset saves.
                entity.CompernyName = formT.CompernyName;
                entity.BorrowAmount = formT.BorrowAmount;
                // Link keys are copied as posted. OA_OfficialReceptions_FK is not assigned, so a
                // loaded sheet keeps its stored value.
                entity.OABorrowMoney_Fk = formT.OABorrowMoney_Fk;
                entity.OATripSheet_FK = formT.OATripSheet_FK;
                entity.OABusiTripApply_FK = formT.OABusiTripApply_FK;
                entity.OA_AssetApply_FK = formT.OA_AssetApply_FK;

                // Existing creation stamps survive the save. Missing ones are filled with the
                // current user and time.
                entity.Sys_CreateTime = entity.Sys_CreateTime ?? DateTime.Now;
                entity.Sys_Creater = entity.Sys_Creater == new Guid() ? CurrentUserId : entity.Sys_Creater;
                entity.IDN = CurrentLoginUser.IDN;
                // Status is copied from the form and is the only action here that writes it
                // besides SubmitForm.
                entity.Status = formT.Status;
                // Workflow flags are reset to false.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Sys_EditDate = DateTime.Now;
                entity.Sys_EditUserId = CurrentUserId;
                entity.OABillSheet_Flag = formT.OABillSheet_Flag;
                entity.OABillSheet_ActiverFlag = formT.OABillSheet_ActiverFlag;
                // Save. Any exception becomes the Code "-1" reply below.
                _IOA_BillSheetBll.SaveOrUpdate(entity);
                var JsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = result
                };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                var JsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(JsonData.ToString());
            }
        }

        /// <summary>
        /// 保存表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OA_BillSheet formT)
        {
            // Most general save: BillType and BillSubType come from the form, so this action can
            // write any sheet type. Failures return Code "-1".
            try
            {
                OA_BillSheet entity = new OA_BillSheet();
                string result = KeyValue == "" ? ("新增成功。") : ("编辑成功。");

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Loads the existing sheet. A non-GUID KeyValue throws into the catch.
                    entity = _IOA_BillSheetBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // Generated key for a new sheet. The next line may replace it.
                    entity.OA_BillSheetOID = Guid.NewGuid();
                }
                // A non-empty posted OA_BillSheetOID overrides both the loaded key and the one
                // just generated. For example, the fresh GUID that EntityJson sends for a blank
                // form becomes the new sheet's key when the form posts it back.
                if (formT.OA_BillSheetOID != Guid.Empty) entity.OA_BillSheetOID = formT.OA_BillSheetOID;
                entity.BillSheetTitle = formT.BillSheetTitle;
                entity.ContraceCode = formT.ContraceCode;
                entity.AccountCode = formT.AccountCode;
                entity.AccordingTo = formT.AccordingTo;
                entity.ContractAmount = formT.ContractAmount;
                entity.AlreadyPay = formT.AlreadyPay;
                entity.PayBankName = formT.PayBankName;
                entity.TicketNum = formT.TicketNum;
                entity.BillReason1 = formT.BillReason1;
                entity.BillReason2 = formT.BillReason2;
                entity.BillReason3 = formT.BillReason3;
                entity.BillReason4 = formT.BillReason4;
                entity.BillReason5 = formT.BillReason5;
                entity.NeedAmount1 = formT.NeedAmount1;
                entity.NeedAmount2 = formT.NeedAmount2;
                entity.NeedAmount3 = formT.NeedAmount3;
                entity.NeedAmount4 = formT.NeedAmount4;
                entity.NeedAmount5 = formT.NeedAmount5;
                entity.AgreeAmount1 = formT.AgreeAmount1;
                entity.AgreeAmount2 = formT.AgreeAmount2;
                entity.AgreeAmount3 = formT.AgreeAmount3;
                entity.AgreeAmount4 = formT.AgreeAmount4;
                entity.AgreeAmount5 = formT.AgreeAmount5;
                entity.TolNeedAmount = formT.TolNeedAmount;
                entity.TolAgreeAmount = formT.TolAgreeAmount;
                // Type and sub type are taken as posted and decide which query and print branches
                // the sheet falls into.
                entity.BillType = formT.BillType;
                entity.BillSubType = formT.BillSubType;
                entity.IsTrip = formT.IsTrip;
                entity.backup1 = formT.backup1;
                entity.backup2 = formT.backup2;
                entity.backup3 = formT.backup3;
                entity.Handler = formT.Handler;
                // Department name is looked up from formT.DeptID.
                entity.DeptName = _ITOrganizeBll.FindEntityByGet(formT.DeptID).OrgName;
                entity.DeptID = formT.DeptID;
                entity.CompernyName = formT.CompernyName;
                entity.BorrowAmount = formT.BorrowAmount;
                // Link keys are copied as posted. OA_OfficialReceptions_FK is not assigned, so a
                // loaded sheet keeps its stored value.
                entity.OABorrowMoney_Fk = formT.OABorrowMoney_Fk;
                entity.OATripSheet_FK = formT.OATripSheet_FK;
                entity.OABusiTripApply_FK = formT.OABusiTripApply_FK;
                entity.OA_AssetApply_FK = formT.OA_AssetApply_FK;

                // Creation stamps are kept when present and filled when missing.
                entity.Sys_CreateTime = entity.Sys_CreateTime ?? DateTime.Now;
                entity.Sys_Creater = entity.Sys_Creater == new Guid() ? CurrentUserId : entity.Sys_Creater;
                entity.IDN = CurrentLoginUser.IDN;
                entity.Status = formT.Status;
                // Workflow flags are reset to false on every save.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Sys_EditDate = DateTime.Now;
                entity.Sys_EditUserId = CurrentUserId;
                entity.OABillSheet_Flag = formT.OABillSheet_Flag;
                entity.OABillSheet_ActiverFlag = formT.OABillSheet_ActiverFlag;
                // Single SaveOrUpdate for new and existing sheets alike.
                _IOA_BillSheetBll.SaveOrUpdate(entity);
                var JsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = result
                };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // Failure reply: Success=false, Code "-1", exception text appended.
                var JsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(JsonData.ToString());
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(String KeyValues)
        {
            // KeyValues is a comma-separated list of sheet keys: "a,b" deletes a, then b. Each key
            // is parsed and deleted in order. If a key fails to parse or delete, the keys before
            // it stay deleted and the catch reports failure with the exception message.
            try
            {
                bool bRef = true;                //是否允许删除
                String result = "删除失败。";
                // Split keeps empty entries, so a trailing comma yields an empty string, which
                // Guid.Parse rejects.
                String[] array = KeyValues.Split(',');

                if (bRef)
                {
                    foreach (String item in array)
                    {
                        // One Delete call per key. There is no batching.
                        _IOA_BillSheetBll.Delete(Guid.Parse(item));
                    }
                    result = "删除成功。";
                }
                // Reaching this point means every listed key was processed. Message carries the
                // text set above.
                var JsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = result
                };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // Failure reply with Code "-1" and the exception text.
                var JsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(JsonData.ToString());
            }
        }

        /// <summary>
        /// 保存核定报销金额
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="AgreeAmount1"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult  SaveAgreeAmount(string KeyValue, string AgreeAmount1)
        {
            // Stores one agreed amount as both AgreeAmount1 and TolAgreeAmount. The other agreed
            // amounts are left as stored.
            try
            {
                OA_BillSheet entity = new OA_BillSheet();
                // new Guid(KeyValue) throws on malformed text, and a missing sheet makes the next
                // line throw. Both land in the catch.
                entity = _IOA_BillSheetBll.FindEntityByGet(new Guid(KeyValue));
                // An empty string stores 0. Otherwise Convert.ToDecimal parses with the current
                // culture, so "1250.50" stores 1250.50 where "." is the decimal separator. A null
                // string also gives 0, because Convert.ToDecimal(string) returns 0 for null.
                entity.AgreeAmount1 = AgreeAmount1 == "" ? 0 :Convert.ToDecimal(AgreeAmount1);
                // The same value goes into the total, so after this action TolAgreeAmount equals
                // AgreeAmount1 whatever AgreeAmount2 to AgreeAmount5 hold.
                entity.TolAgreeAmount = AgreeAmount1 == "" ? 0 : Convert.ToDecimal(AgreeAmount1);
                // Saves the loaded instance with only these two fields changed.
                _IOA_BillSheetBll.SaveOrUpdate(entity);
                var JsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = "已保存核定金额"
                };
                return Content(JsonData.ToString());
            }
            catch(Exception e){
                // Failure uses Code "0", where the other save actions use "-1", and a fixed
                // message without the exception text.
                var JsonData = new JsonMessage
                {
                    Success = false,
                    Code = "0",
                    Message = "保存核定报销金额失败"
                };
                return Content(JsonData.ToString());
            }
            
        }
        #endregion
        #region 自定义方法
        /// <summary>
        /// Returns "1" when the business-trip apply with this key has TripType "pxcc" in any letter
        /// case (for example "PXCC"), otherwise "0". An empty string returns "0" without a lookup.
        /// Both callers here pass Guid.ToString() only for a non-empty GUID. Non-GUID text throws
        /// from Guid.Parse, and a null TripType throws from ToLower.
        /// </summary>
        public string getBuisTripTypeIsTrain(string OABusiTripApplyOID)
        {
            string isTrain = "0";
            // Guards only the empty string. A null argument would reach the comparison as not
            // equal and then fail in Guid.Parse.
            if (OABusiTripApplyOID != "")
            {
                OABusiTripApply entity = _IOABusiTripApplyBll.LoadFromId(Guid.Parse(OABusiTripApplyOID));
                // Lowercasing first makes the comparison case-insensitive.
                if (entity.TripType.ToLower() == "pxcc")
                {
                    isTrain = "1";
                }
            }
            // The result is a string flag, "0" or "1", placed directly into the isTrain JSON
            // field.
            return isTrain;
        }
        #endregion

        /// <summary>
        /// Returns the given sheet's OATripSheet_FK as { OATripSheetOID }. An all-zero GUID means
        /// no trip sheet is linked. Guid.Parse throws on bad input, a missing sheet throws on the
        /// property read, and there is no catch.
        /// </summary>
        public ActionResult GetOATripSheetOIDbyBillSheetOID(JqGridParam jq, String BillSheetOID)
        {
            OA_BillSheet _BillSheet = new OA_BillSheet();
            _BillSheet = _IOA_BillSheetBll.FindEntityByGet(Guid.Parse(BillSheetOID));

            var result = new
            {
                OATripSheetOID = _BillSheet.OATripSheet_FK
            };
            // Serialized as a single-field JSON object.
            return Content(result.ToJson());
        }

        #region 视图功能   
        /// <summary>
        /// Each action in this region renders the view named after itself, by the MVC convention,
        /// without passing a model. Asset pages: check, detail, edit, list and start.
        /// </summary>
        public ActionResult AssetCheck()
        {
            return View();
        }

        public ActionResult AssetDetail()
        {
            return View();
        }

        public ActionResult AssetEdit()
        {
            return View();
        }

        public ActionResult AssetList()
        {
            return View();
        }

        public ActionResult AssetStart()
        {
            return View();
        }

        /// <summary>
        /// Reception pages, following the same check, detail, edit, list and start pattern as the
        /// asset pages.
        /// </summary>
        public ActionResult ReceptionCheck()
        {
            return View();
        }

        public ActionResult ReceptionDetail()
        {
            return View();
        }

        public ActionResult ReceptionEdit()
        {
            return View();
        }

        public ActionResult ReceptionList()
        {
            return View();
        }

        public ActionResult ReceptionStart()
        {
            return View();
        }
        /// <summary>
        /// Pages for the generic type-"3" sheets, following the same pattern as above.
        /// </summary>
        public ActionResult NormalStart()
        {
            return View();
        }
        public ActionResult NormalCheck()
        {
            return View();
        }
        public ActionResult NormalDetail()
        {
            return View();
        }
        public ActionResult NormalEdit()
        {
            return View();
        }
        public ActionResult NormalList()
        {
            return View();
        }

        /// <summary>
        /// Trip pages. TripCheckModify below is an additional view beside TripCheck.
        /// </summary>
        public ActionResult TripStart()
        {
            return View();
        }

        public ActionResult TripCheck()
        {
            return View();
        }

        public ActionResult TripDetail()
        {
            return View();
        }

        public ActionResult TripEdit()
        {
            return View();
        }

        public ActionResult TripList()
        {
            return View();
        }

        public ActionResult TripCheckModify()
        {
            return View();
        }
        //单据列表
        public ActionResult BillSheetPage()
        {
            // Renders the bill-sheet list page, without a model.
            return View();
        }
        /// <summary>
        /// 通用单据流程查询
        /// </summary>
        /// <returns></returns>
        public ActionResult GeneralQueryList()
        {
            // Renders the query page for the current user's sheets.
            return View();
        }
        /// <summary>
        /// 通用单据流程查询--全部
        /// </summary>
        /// <returns></returns>
        public ActionResult GeneralQueryListForAll()
        {
            // Renders the query page covering every user's sheets.
            return View();
        }
        /// <summary>
        /// 通用单据流程查询--我参与的
        /// </summary>
        /// <returns></returns>
        public ActionResult GeneralQueryListForRelativeMe()
        {
            // Renders the query page for sheets the current user takes part in.
            return View();
        }

        #endregion

    }
}
