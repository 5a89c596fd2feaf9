/*
 * Serves the loan-application screens of the OA module and the JSON they call: grid lists,
 * single-record loads for editing and printing, form saves, partial amount updates, deletion,
 * attachment and uniqueness checks, and the end-of-flow flag. Every action works through the
 * injected business services and returns a content string built by JsonHelper or JsonMessage.
 * Records are keyed by GUID strings. EntityJson hands out a fresh GUID for a new record, and
 * SubmitForm later receives that value and inserts or updates depending on whether a row with it
 * already exists. SubmitForm also stores the posted detail ids in Backup1, which
 * GetDetailsOIDbyBorrowMoneyOid reads back, and it sets the flow flags to false on insert;
 * ApplyLoanWorkFlowEnd later sets IsFlowEnd to true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Diagnostics;
using System.Globalization;

namespace ZalraRen.Areas.OAModule.Controllers
{
	/// <summary>
	/// 审批借款申请单控制器
	/// 因为需要，不采用共用的。
	/// </summary>
	public class OABorrowMoneyController : PublicController
	{
		/// <summary>
		/// Business service for the loan records. Like the other services below, it is assigned
		/// through a public property rather than created here, so it must be set before any action
		/// runs or the calls throw NullReferenceException.
		/// </summary>
		public IOABorrowMoneyBll _IOABorrowMoneyBll { get; set; }
		/// <summary>
		/// Only SubmitForm uses this, to turn the posted DeptID into the stored department name.
		/// </summary>
		public ITOrganizeBll _ITOrganizeBll { get; set; }
        /// <summary>
        /// Turns stored codes into display names. The dictionary key depends on the caller:
        /// "OABorrowMoneyType" for BorrowType, and "LoanPayType" or "OABorrowMoneyPayType" for
        /// PayType.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        /// <summary>
        /// Supplies the per-step approval opinions that EntityJsonForPrint sorts into the signature
        /// slots of the printed form.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }
        /// <summary>
        /// Answers CheckBorrowLoanHasAppdixFile.
        /// </summary>
        public ITAppendixFileBll _ITAppendixFileBll { get; set; }

        #region 视图功能
        /// <summary>
        /// 我要申请借款
        /// </summary>
        /// <returns></returns>
        public ActionResult ApplyLoan()
        {
            // Renders the view named after the action and passes no model; the three view actions
            // below do the same.
            return View();
        }

        /// <summary>
        /// 查看我申请借款
        /// </summary>
        /// <returns></returns>
        public ActionResult MyApplyLoan()
        {
            return View();
        }

        /// <summary>
        /// 借款页面
        /// </summary>
        /// <returns></returns>
        public ActionResult LoanPage()
        {
            return View();
        }

        /// <summary>
        /// 查看所有借款信息
        /// </summary>
        /// <returns></returns>
        public ActionResult AllApplyLoan()
        {
            return View();
        }
        #endregion

        #region 获取数据
        /// <summary>
        /// 取得OABorrowMoney的分页列表JSON数据
        /// </summary>
        /// <param name="jqgridparam">jqgrid插件提交的参数对象</param>
        /// <param name="keywords">查询参与，多个参数之间用“,”半角逗号分隔</param>
        /// <param name="oABorrowMoneyOID">查询一条记录实体：前台只送回主键值、父字段值（外键约束）</ param >
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string oABorrowMoneyOID)
        {
            // The timer starts before the query, so costtime covers the database call. It stops
            // while the anonymous object is built, which is before the deferred rows query is
            // enumerated during serialisation, so the per-row user lookups are not counted.
            Stopwatch timer = CommonHelper.TimerStart();//声明计时器，并开始计时 
            // jqgridparam is passed by ref so the service can write back total, page and records.
            // That is why the response object is built only after this call: built earlier, it
            // would carry the values the client sent.
            IList<OABorrowMoney> ListData = _IOABorrowMoneyBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row copies the entity's columns and adds SYS_CreateUserName through its own
            // user lookup, or an empty string when the creator is the empty GUID. Dates use
            // yyyy-MM-dd HH:mm:ss with the invariant culture, and null dates become empty strings.
            // BorrowType is sent here as the raw code.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),//停止计时
                rows = from entity in ListData
                       select new { SYS_CreateUserName = entity.SYS_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.SYS_Creater).UserName : "", entity.OABorrowMoneyOID, entity.BorrowTitle, entity.Borrower, entity.FlowInstanceId, entity.BorrowMoney, entity.SureMoney, entity.BorrowReason, entity.BorrowType, entity.PayType, entity.ContraceCode, entity.AccountCode, entity.AccordingTo, entity.ContractAmount, entity.PayBankName, entity.CompernyName, entity.DeptName, entity.Backup1, entity.BillAddr, entity.OABusiTripApply_Fk, entity.PrjName, entity.PhoneNumber, entity.BusinessAddr, entity.RepaymentBalance, SYS_CreateTime = entity.SYS_CreateTime == null ? "" : entity.SYS_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.SYS_Creater, entity.SYS_DIVISION, entity.Status, entity.StartFlowFlag, entity.IsFlowEnd, Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.Sys_EditUserId, entity.OABorrowMoney_Flag, entity.OABorrowMoney_ActiveFlag, entity.IDN },
            };
            // The rows query is enumerated here, so a user lookup that throws fails the whole
            // response at this point.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 取得OABorrowMoney的分页列表JSON数据
        /// </summary>
        /// <param name="jqgridparam">jqgrid插件提交的参数对象</param>
        /// <param name="keywords">查询参与，多个参数之间用“,”半角逗号分隔</param>
        /// <param name="oABorrowMoneyOID">查询一条记录实体：前台只送回主键值、父字段值（外键约束）</ param >
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string oABorrowMoneyOID)
        {
            Stopwatch timer = CommonHelper.TimerStart();//声明计时器，并开始计时 
            // Uses FindSelfUnstartInfo instead of the foreign-key search; paging write-back works
            // as in ListJsonForGrid.
            IList<OABorrowMoney> ListData = _IOABorrowMoneyBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Differs from ListJsonForGrid only in BorrowType: a non-empty code is replaced by its
            // name from the "OABorrowMoneyType" dictionary, and a null or empty code becomes "".
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),//停止计时
                rows = from entity in ListData
                       select new { SYS_CreateUserName = entity.SYS_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.SYS_Creater).UserName : "", entity.OABorrowMoneyOID, entity.BorrowTitle, entity.Borrower, entity.FlowInstanceId, entity.BorrowMoney, entity.SureMoney, entity.BorrowReason, BorrowType = !string.IsNullOrEmpty(entity.BorrowType) ? _ITDicCfgBll.getDicNamebyCode("OABorrowMoneyType", entity.BorrowType) : "", entity.PayType, entity.ContraceCode, entity.AccountCode, entity.AccordingTo, entity.ContractAmount, entity.PayBankName, entity.CompernyName, entity.DeptName, entity.Backup1, entity.BillAddr, entity.OABusiTripApply_Fk, entity.PrjName, entity.PhoneNumber, entity.BusinessAddr, entity.RepaymentBalance, SYS_CreateTime = entity.SYS_CreateTime == null ? "" : entity.SYS_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.SYS_Creater, entity.SYS_DIVISION, entity.Status, entity.StartFlowFlag, entity.IsFlowEnd, Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.Sys_EditUserId, entity.OABorrowMoney_Flag, entity.OABorrowMoney_ActiveFlag, entity.IDN },
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取当前登陆人的关联的需要审批的借款申请（发起人一样，主键一样）,非流程结束的
        /// </summary>
        /// <param name="jqgridparam">jqgrid插件提交的参数对象</param>
        /// <param name="keywords">查询参与，多个参数之间用“,”半角逗号分隔</param>
        /// <returns></returns>
        public ActionResult ListRelativeSelfJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            Stopwatch timer = CommonHelper.TimerStart();//声明计时器，并开始计时 
            // Passes the current user id as a string, a fixed GUID string and the keywords to
            // FindListRelativeMySelf. The rows are shaped exactly as in ListJsonForGrid, with
            // BorrowType left as a code.
            IList<OABorrowMoney> ListData = _IOABorrowMoneyBll.FindListRelativeMySelf(ref jqgridparam, CurrentUserId.ToString(), "d41d404c-7003-4d01-bef2-8cc8d1891c76", keywords);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),//停止计时
                rows = from entity in ListData
                       select new { SYS_CreateUserName = entity.SYS_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.SYS_Creater).UserName : "", entity.OABorrowMoneyOID, entity.BorrowTitle, entity.Borrower, entity.FlowInstanceId, entity.BorrowMoney, entity.SureMoney, entity.BorrowReason, entity.BorrowType, entity.PayType, entity.ContraceCode, entity.AccountCode, entity.AccordingTo, entity.ContractAmount, entity.PayBankName, entity.CompernyName, entity.DeptName, entity.Backup1, entity.BillAddr, entity.OABusiTripApply_Fk, entity.PrjName, entity.PhoneNumber, entity.BusinessAddr, entity.RepaymentBalance, SYS_CreateTime = entity.SYS_CreateTime == null ? "" : entity.SYS_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.SYS_Creater, entity.SYS_DIVISION, entity.Status, entity.StartFlowFlag, entity.IsFlowEnd, Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.Sys_EditUserId, entity.OABorrowMoney_Flag, entity.OABorrowMoney_ActiveFlag, entity.IDN },
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 已申请借款管理列表数据(不含已删除)
        /// </summary>
        /// <param name="jqgridparam">jqgrid插件提交的参数对象</param>
        /// <param name="keywords">查询参与，多个参数之间用“,”半角逗号分隔</param>
        /// <param name="oABorrowMoneyOID">查询一条记录实体：前台只送回主键值、父字段值（外键约束）</ param >
        /// <returns></returns>
        public ActionResult GetMyApplyLoanJsonForGrid(JqGridParam jqgridparam, string keywords, string oABorrowMoneyOID, string PayType)
        {
            Stopwatch timer = CommonHelper.TimerStart();//声明计时器，并开始计时 
            // The three arrays are read by position, so the i-th name, value and operator form one
            // condition, and a new filter must be appended to all three at the same index. Here
            // the conditions are: SYS_Creater equals the current user's TUserOID, BorrowTitle is
            // like keywords, and BorrowType equals the value of the PayType parameter.
            string[] isnames = { "SYS_Creater", "BorrowTitle", "BorrowType" };
            string[] values = { CurrentLoginUser.TUserOID.ToString(), keywords, PayType };
            string[] expressions = { "=", "like", "=" };
            IList<OABorrowMoney> ListData = _IOABorrowMoneyBll.FindListByPropertyHql(ref jqgridparam, isnames, values, expressions);
            // Both codes are translated, with different guards. BorrowType is looked up only when
            // non-empty. PayType is looked up whenever it is not null, so an empty PayType is
            // still sent to the "LoanPayType" dictionary.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),//停止计时
                rows = from entity in ListData
                       select new { SYS_CreateUserName = entity.SYS_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.SYS_Creater).UserName : "", entity.OABorrowMoneyOID, entity.BorrowTitle, entity.Borrower, entity.FlowInstanceId, entity.BorrowMoney, entity.SureMoney, entity.BorrowReason, BorrowType = !string.IsNullOrEmpty(entity.BorrowType) ? _ITDicCfgBll.getDicNamebyCode("OABorrowMoneyType", entity.BorrowType) : "", PayType = entity.PayType != null ? _ITDicCfgBll.getDicNamebyCode("LoanPayType", entity.PayType) : "", entity.ContraceCode, entity.AccountCode, entity.AccordingTo, entity.ContractAmount, entity.PayBankName, entity.CompernyName, entity.DeptName, entity.Backup1, entity.BillAddr, entity.OABusiTripApply_Fk, entity.PrjName, entity.PhoneNumber, entity.BusinessAddr, entity.RepaymentBalance, SYS_CreateTime = entity.SYS_CreateTime == null ? "" : entity.SYS_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.SYS_Creater, entity.SYS_DIVISION, entity.Status, entity.StartFlowFlag, entity.IsFlowEnd, Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.Sys_EditUserId, entity.OABorrowMoney_Flag, entity.OABorrowMoney_ActiveFlag, entity.IDN },
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 已申请借款管理列表数据（不含已删除）
        /// </summary>
        /// <param name="jqgridparam">jqgrid插件提交的参数对象</param>
        /// <param name="keywords">查询参与，多个参数之间用“,”半角逗号分隔</param>
        /// <param name="oABorrowMoneyOID">查询一条记录实体：前台只送回主键值、父字段值（外键约束）</ param >
        /// <returns></returns>
        public ActionResult GetAllApplyLoanJsonForGrid(JqGridParam jqgridparam, string keywords, string oABorrowMoneyOID, string PayType)
        {
            Stopwatch timer = CommonHelper.TimerStart();//声明计时器，并开始计时 
            // Same as GetMyApplyLoanJsonForGrid without the creator condition, so records of every
            // user are listed. The arrays stay index-aligned with two entries each.
            string[] isnames = { "BorrowTitle", "BorrowType" };
            string[] values = { keywords, PayType };
            string[] expressions = { "like", "=" };
            IList<OABorrowMoney> ListData = _IOABorrowMoneyBll.FindListByPropertyHql(ref jqgridparam, isnames, values, expressions);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),//停止计时
                rows = from entity in ListData
                       select new { SYS_CreateUserName = entity.SYS_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.SYS_Creater).UserName : "", entity.OABorrowMoneyOID, entity.BorrowTitle, entity.Borrower, entity.FlowInstanceId, entity.BorrowMoney, entity.SureMoney, entity.BorrowReason, BorrowType = !string.IsNullOrEmpty(entity.BorrowType) ? _ITDicCfgBll.getDicNamebyCode("OABorrowMoneyType", entity.BorrowType) : "", PayType = entity.PayType != null ? _ITDicCfgBll.getDicNamebyCode("LoanPayType", entity.PayType) : "", entity.ContraceCode, entity.AccountCode, entity.AccordingTo, entity.ContractAmount, entity.PayBankName, entity.CompernyName, entity.DeptName, entity.Backup1, entity.BillAddr, entity.OABusiTripApply_Fk, entity.PrjName, entity.PhoneNumber, entity.BusinessAddr, entity.RepaymentBalance, SYS_CreateTime = entity.SYS_CreateTime == null ? "" : entity.SYS_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.SYS_Creater, entity.SYS_DIVISION, entity.Status, entity.StartFlowFlag, entity.IsFlowEnd, Sys_EditDate = entity.Sys_EditDate == null ? "" : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), entity.Sys_EditUserId, entity.OABorrowMoney_Flag, entity.OABorrowMoney_ActiveFlag, entity.IDN },
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 取得分页列表JSON数据
        /// </summary>
        /// <param name="jqgridparam">jqgrid插件提交的参数对象</param>
        /// <param name="keywords">查询关键字，多个关键词之间用“，”半角逗号分隔</param>
        /// <param name="OABorrowMoneyOID">特定格式的查询，多个关键词之间用“，”半角逗号分隔</param>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OABorrowMoneyOID)
		{
            // A non-empty OABorrowMoneyOID selects records by id. Otherwise the keywords drive the
            // paged search, so both null and "" take the search branch.
            IList<OABorrowMoney> ListData = new List<OABorrowMoney>();
            if (OABorrowMoneyOID != null && OABorrowMoneyOID != "")
                ListData = _IOABorrowMoneyBll.FindListById(OABorrowMoneyOID);
            else
                ListData = _IOABorrowMoneyBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each record carries value/text for a dropdown plus the same data under its original
            // field names. The paging totals written into jqgridparam are not returned.
            var JsonData = from entity in ListData
                           select new { value = entity.OABorrowMoneyOID, text = entity.BorrowTitle, entity.OABorrowMoneyOID, entity.BorrowTitle };
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 提交数据
        /// <summary>
        /// 加载借款申请单实体JSON数据
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
		{
			OABorrowMoney entity = null;
			// A null or empty KeyValue yields a blank entity, so the form opens for a new record.
			// A non-empty value must parse as a GUID; otherwise Guid.Parse throws, and nothing
			// here catches it.
			if (!string.IsNullOrEmpty(KeyValue))
			{
				entity = _IOABorrowMoneyBll.LoadFromId(Guid.Parse(KeyValue));
			}
			else
			{
				entity = new OABorrowMoney();
			}

			// Each field listed gets a fallback so the form receives no nulls: strings become "",
			// null flags become true, unset dates become DateTime.Now in the current culture's
			// format rather than the invariant pattern, and IDN falls back to the logged-in
			// user's. An empty OABorrowMoneyOID or DeptID is replaced by Guid.NewGuid, so a new
			// record arrives with an id the page can post back to SubmitForm. BorrowType and
			// PayType are sent both as codes and as names.
			var JsonData = new
			{
                SYS_CreateUserName = entity.SYS_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.SYS_Creater).UserName : "",

				OABorrowMoneyOID = entity.OABorrowMoneyOID == default(Guid) ? Guid.NewGuid() : entity.OABorrowMoneyOID,
                BorrowTitle = entity.BorrowTitle == null ? "" : entity.BorrowTitle,
                Borrower = entity.Borrower == null ? "" : entity.Borrower,
                FlowInstanceId = entity.FlowInstanceId == null ? 0 : entity.FlowInstanceId,
                BorrowMoney = (double)(entity.BorrowMoney.ToString() == null ? 0 : double.Parse(entity.BorrowMoney.ToString())),
                SureMoney = (double)(entity.SureMoney.ToString() == null ? 0 : double.Parse(entity.SureMoney.ToString())),
                BorrowReason = entity.BorrowReason == null ? "" : entity.BorrowReason,
                BorrowType = entity.BorrowType == null ? "" : entity.BorrowType,
                BorrowTypeName = entity.BorrowType == null ? "" : _ITDicCfgBll.getDicNamebyCode("OABorrowMoneyType", entity.BorrowType),
                PayType = entity.PayType == null ? "" : entity.PayType,
                PayTypeName = entity.PayType == null ? "" : _ITDicCfgBll.getDicNamebyCode("OABorrowMoneyPayType", entity.PayType),
                ContraceCode = entity.ContraceCode == null ? "" : entity.ContraceCode,
                AccountCode = entity.AccountCode == null ? "" : entity.AccountCode,
                AccordingTo = entity.AccordingTo == null ? "" : entity.AccordingTo,
                ContractAmount = (double)(entity.ContractAmount.ToString() == null ? 0 : double.Parse(entity.ContractAmount.ToString())),
                PayBankName = entity.PayBankName == null ? "" : entity.PayBankName,
                CompernyName = entity.CompernyName == null ? "" : entity.CompernyName,
                DeptID = entity.DeptID == default(Guid) ? Guid.NewGuid() : entity.DeptID,
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                BillAddr = entity.BillAddr == null ? "" : entity.BillAddr,
                OABusiTripApply_Fk = entity.OABusiTripApply_Fk == null ? "" : entity.OABusiTripApply_Fk,
                PrjName = entity.PrjName == null ? "" : entity.PrjName,
                PhoneNumber = entity.PhoneNumber == null ? "" : entity.PhoneNumber,
                BusinessAddr = entity.BusinessAddr == null ? "" : entity.BusinessAddr,
                RepaymentBalance = (double)(entity.RepaymentBalance.ToString() == null ? 0 : double.Parse(entity.RepaymentBalance.ToString())),
                SYS_CreateTime = entity.SYS_CreateTime == null ? DateTime.Now.ToString() : entity.SYS_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                SYS_Creater = entity.SYS_Creater == null ? System.Guid.Empty : entity.SYS_Creater,
                SYS_DIVISION = (Guid)(entity.SYS_DIVISION == null ? System.Guid.Empty : entity.SYS_DIVISION),
                Status = entity.Status == null ? "" : entity.Status,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_EditDate = entity.Sys_EditDate == null ? DateTime.Now.ToString() : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_EditUserId = (Guid)(entity.Sys_EditUserId == null ? System.Guid.Empty : entity.Sys_EditUserId),
                OABorrowMoney_Flag = entity.OABorrowMoney_Flag == null ? true : entity.OABorrowMoney_Flag,
                OABorrowMoney_ActiveFlag = entity.OABorrowMoney_ActiveFlag == null ? true : entity.OABorrowMoney_ActiveFlag,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
			};
            String strJson = JsonHelper.ToJson(JsonData);
			return Content(strJson);
		}

        /// <summary>
        /// 加载借款申请单打印用的实体JSON数据（含各节点审批意见）
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns></returns>
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            // Loads the entity the same way as EntityJson. The opinions are then fetched using
            // KeyValue as the entity reference, so an empty KeyValue queries with an empty value.
            OABorrowMoney entity = new OABorrowMoney();
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IOABorrowMoneyBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new OABorrowMoney();
            }

            string[] isnames = { TEntityWorkItemOpinion.PropertyNameEntity };
            string[] values = { KeyValue};
            string[] expressions = { "=" };
            // A fresh default object, needed only because the query method takes jqgridparam by
            // ref.
            JqGridParam jqgridparam = new JqGridParam();
            IList<TEntityWorkItemOpinion> ListData = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridparam, isnames, values, expressions);

            // Each slot stays "" unless an opinion with the matching activity id is found, so a
            // step not yet approved prints blank.
            string SignatureOpinionC1 = "";
            string SignatureOpinionC2 = "";
            string SignatureOpinionH1 = "";
            string SignatureOpinionG1 = "";
            string SignatureOpinionX2 = "";
            string ManagerAuditOpinion = "";
            string SignatureDate = "";

            // The activity id decides which slot receives the opinion's DomainName. Ids not listed
            // are ignored, and when several opinions share one id, the last one in the list wins.
            foreach (TEntityWorkItemOpinion CWorkItemOpinion in ListData)
            {
                if (CWorkItemOpinion.ActDefId == "OA_ApplyLoan_Wor1_Act3")
                {
                    SignatureOpinionC1 = CWorkItemOpinion.DomainName;//专题部主管审核意见
                }
                else if (CWorkItemOpinion.ActDefId == "OA_ApplyLoan_Wor1_Act4")
                {
                    SignatureOpinionC2 = CWorkItemOpinion.DomainName;//项目经理审核意见
                }
                else if (CWorkItemOpinion.ActDefId == "OA_ApplyLoan_Wor1_Act6")
                {
                    SignatureOpinionH1 = CWorkItemOpinion.DomainName;//制作工艺经理审核意见
                }
                else if (CWorkItemOpinion.ActDefId == "OA_ApplyLoan_Wor1_Act5")
                {
                    SignatureOpinionG1 = CWorkItemOpinion.DomainName;//专题部部长审批意见
                }
                else if (CWorkItemOpinion.ActDefId == "OA_ApplyLoan_Wor1_Act8")
                {
                    SignatureOpinionX2 = CWorkItemOpinion.DomainName;//副总经理审批意见
                }
                else if (CWorkItemOpinion.ActDefId == "OA_ApplyLoan_Wor1_Act7")
                {
                    ManagerAuditOpinion = CWorkItemOpinion.DomainName;//总经理审批意见
                }
            }
            // SignatureDate is filled from the DomainName property of the creator's user record.
            SignatureDate = _ITUserBll.FindEntityByGet(entity.SYS_Creater).DomainName;

			// Uses the same fallbacks as EntityJson, with three differences: PayType carries the
			// dictionary name from "OABorrowMoneyPayType" instead of the code, BorrowType and
			// DeptID are left out, and the opinion slots and SignatureDate are appended.
			var JsonData = new
			{
                SYS_CreateUserName = entity.SYS_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.SYS_Creater).UserName : "",

				OABorrowMoneyOID = entity.OABorrowMoneyOID == default(Guid) ? Guid.NewGuid() : entity.OABorrowMoneyOID,
                BorrowTitle = entity.BorrowTitle == null ? "" : entity.BorrowTitle,
                Borrower = entity.Borrower == "" ? "" : entity.Borrower,
                FlowInstanceId = entity.FlowInstanceId == null ? 0 : entity.FlowInstanceId,
                BorrowMoney = (double)(entity.BorrowMoney.ToString() == null ? 0 : double.Parse(entity.BorrowMoney.ToString())),
                SureMoney = (double)(entity.SureMoney.ToString() == null ? 0 : double.Parse(entity.SureMoney.ToString())),
                BorrowReason = entity.BorrowReason == null ? "" : entity.BorrowReason,
                PayType = entity.PayType == null ? "" : _ITDicCfgBll.getDicNamebyCode("OABorrowMoneyPayType",entity.PayType),
                ContraceCode = entity.ContraceCode == null ? "" : entity.ContraceCode,
                AccountCode = entity.AccountCode == null ? "" : entity.AccountCode,
                AccordingTo = entity.AccordingTo == null ? "" : entity.AccordingTo,
                ContractAmount = (double)(entity.ContractAmount.ToString() == null ? 0 : double.Parse(entity.ContractAmount.ToString())),
                PayBankName = entity.PayBankName == null ? "" : entity.PayBankName,
                CompernyName = entity.CompernyName == null ? "" : entity.CompernyName,
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                BillAddr = entity.BillAddr == null ? "" : entity.BillAddr,
                OABusiTripApply_Fk = entity.OABusiTripApply_Fk == null ? "" : entity.OABusiTripApply_Fk,
                PrjName = entity.PrjName == null ? "" : entity.PrjName,
                PhoneNumber = entity.PhoneNumber == null ? "" : entity.PhoneNumber,
                BusinessAddr = entity.BusinessAddr == null ? "" : entity.BusinessAddr,
                RepaymentBalance = (double)(entity.RepaymentBalance.ToString() == null ? 0 : double.Parse(entity.RepaymentBalance.ToString())),
                SYS_CreateTime = entity.SYS_CreateTime == null ? DateTime.Now.ToString() : entity.SYS_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                SYS_Creater = entity.SYS_Creater == null ? System.Guid.Empty : entity.SYS_Creater,
                SYS_DIVISION = (Guid)(entity.SYS_DIVISION == null ? System.Guid.Empty : entity.SYS_DIVISION),
                Status = entity.Status == null ? "" : entity.Status,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_EditDate = entity.Sys_EditDate == null ? DateTime.Now.ToString() : entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_EditUserId = (Guid)(entity.Sys_EditUserId == null ? System.Guid.Empty : entity.Sys_EditUserId),
                OABorrowMoney_Flag = entity.OABorrowMoney_Flag == null ? true : entity.OABorrowMoney_Flag,
                OABorrowMoney_ActiveFlag = entity.OABorrowMoney_ActiveFlag == null ? true : entity.OABorrowMoney_ActiveFlag,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                 
                SignatureOpinionC1 = SignatureOpinionC1,
                SignatureOpinionC2 = SignatureOpinionC2,
                SignatureOpinionH1 = SignatureOpinionH1,
                SignatureOpinionG1 = SignatureOpinionG1,
                SignatureOpinionX2 = SignatureOpinionX2,
                ManagerAuditOpinion = ManagerAuditOpinion,
                SignatureDate = SignatureDate
            };
            String strJson = JsonHelper.ToJson(JsonData);
            return Content(strJson);
        }

        /// <summary>
        /// 把当前登录用户信息返回前端
        /// </summary>
        /// <returns></returns>
        public ActionResult EntityUser()
        {
            // CURRENTUSERDEPT is the first entry of CurrentUserOrg.
            var JsonData = new
            {
                CURRENTUSER = CurrentLoginUser.UserName,
                CURRENTUSERDEPT = CurrentUserOrg[0],
            };
            String strJson = JsonHelper.ToJson(JsonData);
            return Content(strJson);
        }

        /// <summary>
        /// 提交借款申请单表单（新增/修改）
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <param name="formT">OABorrowMoney实体</ param >
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OABorrowMoney formT, String detOids)
        { 
			// Any exception in this block, such as a bad GUID, a missing organisation or a save
			// error, is returned as a failed JsonMessage with Code "-1" and the exception text.
			try
			{
                // KeyValue must be a GUID string; EntityJson supplies one for new records. A null
                // result means no row exists yet, and the existing == null checks below then
                // switch to insert behaviour.
                OABorrowMoney existing = _IOABorrowMoneyBll.FindEntityByGet(Guid.Parse(KeyValue));
                OABorrowMoney entity = existing ?? new OABorrowMoney();
                string strResult = KeyValue == "" ? "录入成功。" : "录入成功。";
                // The key is written even on update, so the saved id always equals KeyValue.
                entity.OABorrowMoneyOID = Guid.Parse(KeyValue);
                // The creation time and creator are set only on insert; an update keeps the
                // originals.
                if (existing == null)
                {
                    entity.SYS_CreateTime = DateTime.Now;
                    entity.SYS_Creater = CurrentUserId;
                }
                // Posted values overwrite the stored ones field by field, so a field absent from
                // the post replaces the stored value with whatever the model binder left in formT.
                entity.BorrowTitle = formT.BorrowTitle;
                entity.Borrower = formT.Borrower;
                entity.FlowInstanceId = formT.FlowInstanceId;
                entity.BorrowMoney = formT.BorrowMoney;
                entity.SureMoney = formT.SureMoney;
                entity.BorrowReason = formT.BorrowReason;
                entity.BorrowType = formT.BorrowType;
                entity.PayType = formT.PayType;
                entity.ContraceCode = formT.ContraceCode;
                entity.AccountCode = formT.AccountCode;
                entity.AccordingTo = formT.AccordingTo;
                entity.ContractAmount = formT.ContractAmount;
                entity.PayBankName = formT.PayBankName;
                entity.CompernyName = formT.CompernyName;
                entity.DeptID = formT.DeptID;
                // DeptName is looked up from the organisation record for DeptID instead of taken
                // from the form. If no organisation row exists, this line throws, and the catch
                // reports it.
                entity.DeptName = _ITOrganizeBll.FindEntityByGet(formT.DeptID).OrgName;
                // Backup1 stores the raw detOids string, which GetDetailsOIDbyBorrowMoneyOid later
                // returns as orderIds.
                entity.Backup1 = detOids;
                entity.BillAddr = formT.BillAddr;
                entity.OABusiTripApply_Fk = formT.OABusiTripApply_Fk;
                entity.PrjName = formT.PrjName;
                entity.PhoneNumber = formT.PhoneNumber;
                entity.BusinessAddr = formT.BusinessAddr;
                entity.RepaymentBalance = formT.RepaymentBalance;
                entity.SYS_DIVISION = formT.SYS_DIVISION;
                entity.Status = formT.Status;
                // The flow flags start false only for new records; an update leaves StartFlowFlag
                // and IsFlowEnd as they were.
                if (existing == null)
                {
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                }
                // The edit stamp, both active flags and IDN are rewritten on every save, insert or
                // update.
                entity.Sys_EditDate = DateTime.Now;
                entity.Sys_EditUserId = CurrentUserId;
                entity.OABorrowMoney_Flag = true;
                entity.OABorrowMoney_ActiveFlag = true;
                entity.IDN = CurrentLoginUser.IDN;

                
                _IOABorrowMoneyBll.SaveOrUpdate(entity);
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strResult };
                return Content(jsonMessage.ToString());
			}
			catch(Exception ex)
			{
				JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
				return Content(jsonMessage.ToString());
			}
		}

        /// <summary>
        /// 后台部分保存数据（专门回写值）（新增/修改）
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns></returns>
        public ActionResult SaveAgreeAmount(String KeyValue,String SureMoney)
        {
            // Partial update: only SureMoney changes, and every other column keeps its loaded
            // value. decimal.Parse uses the current culture. There is no try/catch, so an
            // unparsable id or amount ends in an unhandled exception rather than a JsonMessage.
            // Success returns a bare JSON true.
            OABorrowMoney entity = new OABorrowMoney();
            entity = _IOABorrowMoneyBll.LoadFromId(Guid.Parse(KeyValue));
            entity.SureMoney = decimal.Parse(SureMoney);
            _IOABorrowMoneyBll.SaveOrUpdate(entity);
            
            return Content(JsonHelper.ToJson(true));
        }

        /// <summary>
        /// 财务审核修改金额
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="BorrowMoney"></param>
        /// <returns></returns>
        public ActionResult SaveBorrowAmount(String KeyValue, String BorrowMoney)
        {
            // Same partial-update pattern as SaveAgreeAmount, applied to BorrowMoney.
            OABorrowMoney entity = new OABorrowMoney();
            entity = _IOABorrowMoneyBll.LoadFromId(Guid.Parse(KeyValue));
            entity.BorrowMoney = decimal.Parse(BorrowMoney);
            _IOABorrowMoneyBll.SaveOrUpdate(entity);

            return Content(JsonHelper.ToJson(true));
        }

        /// <summary>
        /// 删除借款申请单数据
        /// </summary>
        /// <param name="KeyValues">多个用逗号分开</param>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool deleteAllflag = true;
                string strResult = "删除失败。";
                // KeyValues must not be null. For example, "a,b" splits into two keys, while a
                // trailing comma adds an empty key on which Guid.Parse throws.
                String[] aKeys = KeyValues.Split(',');

                #region 检查一对多
                foreach (String strKeyTemp in aKeys)
                {
                    strResult = "有被引用的地方，不能删除。";
                }
                #endregion
                if(deleteAllflag)
                {
                    #region 检查与限定从表都通过后才执行
                    // Keys are deleted one at a time in the order given. If a key fails to parse,
                    // the loop stops after the earlier keys have already been passed to Delete,
                    // and the catch returns the failure message.
                    foreach (String strKeyTemp in aKeys)
                    {
                        _IOABorrowMoneyBll.Delete(Guid.Parse(strKeyTemp));
                    }
                    strResult = "删除成功。";
                    #endregion
                }
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strResult };
                return Content(jsonMessage.ToString());
            }
            catch(Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
        #endregion
        #region 业务逻辑
        /// <summary>
        /// 借款申请是否有相关附件
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult CheckBorrowLoanHasAppdixFile(string KeyValue)
        {
            // Returns the service's result as JSON true or false.
            bool flag = _ITAppendixFileBll.IsEntityHasAppdixFile(KeyValue);
            if (flag == false)
            {
                return Content(JsonHelper.ToJson(false));
            }
            else
                return Content(JsonHelper.ToJson(true));

        }

        /// <summary>
        /// 后台根据BorrowMoneyOid获取Detail表OID值
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult GetDetailsOIDbyBorrowMoneyOid(String KeyValue)
        {
            OABorrowMoney entity = new OABorrowMoney();
            // If the lookup returns null, reading Backup1 below throws.
            entity = _IOABorrowMoneyBll.FindEntityByGet(Guid.Parse(KeyValue));
            // orderIds is the Backup1 string that SubmitForm saved from detOids; BorrowMoney1 is
            // always an empty string.
            var JsonData = new
            {
                orderIds = entity.Backup1,
                BorrowMoney1 = ""
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 检查字段值是否存在（做约束型字段校验专用的）【以后可增加更复杂的校验】
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="recValue">要判断的字段内容（主字段符合条件记录的Id值）</param>
        /// <returns>1（存在，不可用）；0（不存在，可用）</returns>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {

            // Code "1" means the value already exists and cannot be used; "0" means it is free.
            // Only Code is set on the message.
            string Code = "0";//不存在
            if (_IOABorrowMoneyBll.CheckFieldValueExist<OABorrowMoney>(fieldName, recValue))
            {
                Code = "1";//存在
            }
            JsonMessage jsonMessage = new JsonMessage { Code=Code };
            return Content(jsonMessage.ToString());
        }

		/// <summary>
		/// 检查字段值是否存在（做约束型字段校验专用的）【以后可增加更复杂的校验】
		/// </summary>
		/// <param name="recValue">要判断的字段内容（主字段符合条件记录的Id值）</param>
		/// <param name="ScropFieldName">约束字段名</param>
		/// <param name="ScropFieldVal">约束字段值</param>
		/// <param name="fieldName">字段名</param>
		/// <returns>1（存在，不可用）；0（不存在，可用）</returns>
		public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
		{
			string Code = "0";//不存在
			// Same "1"/"0" contract as IsFieldValueExist, but the service limits the check to
			// records matching ScropFieldName and ScropFieldVal, plus the filterWhere text it
			// receives.
			if (_IOABorrowMoneyBll.CheckFieldValueExistInScrop<OABorrowMoney>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere))
			{
				Code = "1";//存在
			}
			JsonMessage jsonMessage = new JsonMessage { Code = Code };
			return Content(jsonMessage.ToString());
		}

        /// <summary>
        /// 借款申请流程结束
        /// </summary>
        /// <param name="BorrowMoneyOid"></param>
        /// <returns></returns>
        public ActionResult ApplyLoanWorkFlowEnd(string BorrowMoneyOid)
        {
            // Marks the record's flow as finished. It is the only action in this controller that
            // sets IsFlowEnd to true after SubmitForm set it to false on insert. A lookup that
            // returns null throws on the next line, and nothing here catches it.
            OABorrowMoney u = _IOABorrowMoneyBll.FindEntityByGet(Guid.Parse(BorrowMoneyOid));
            u.IsFlowEnd = true;
            _IOABorrowMoneyBll.SaveOrUpdate(u);
            JsonMessage JsonMessage = new JsonMessage();
            JsonMessage.Success = true;
            JsonMessage.Code = "1";
            JsonMessage.Message = "成功了";
                        
            // Serialised through JsonHelper.ToJson, whereas the other actions return
            // jsonMessage.ToString().
            return Content(JsonHelper.ToJson(JsonMessage));
        }
        #endregion
	}
}
