/*
 * Serves meeting-room bookings to a jqGrid-style web front end as JSON. It covers grid lists,
 * dropdown lists, a single-record form load, save, delete, a time-conflict check, a per-room day
 * schedule and two workflow status updates. Each action calls the booking business layer, plus the
 * room and organisation layers for related records. It projects the entities into anonymous
 * objects and returns them as raw content from JsonHelper or JsonMessage. Dates in list rows use
 * the invariant yyyy-MM-dd HH:mm:ss pattern, and missing links or values become Guid.Empty or "".
 * Write actions report failure through a JsonMessage with Code "-1" and do not throw to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Utility;
using ZalraRen.Service;
using System.Globalization;
/**
* 使用模版： MVCwithEF6
* 版本：V2013
* 说明：MeetRoomBookInfo 控制器类。
* 
* 功能描述：
*   1、由CodeSmith 二次开发生成的代码，根据数据库表一次生成MVC的框架代码，有应用说明文档。(本模板与具体的实体框架无关)
*   2、按照该框架模式，开发人员可以根据需要快速批量地进行业务逻辑代码编写。
*   并快速实现实体的具体 Action 等。
*   3、如果代码表的字段结构有变化（如：添加标准字段、数据类型的修改等），
*   只需重新加载资源库文件和重新生成代码，即可快速满足因需求变化带来的工作量增加。
*
* 日期：2017-09-22 15:11:49
*/
namespace ZalraRen.Areas.BookMRModule.Controllers
{
    /// <summary>
    /// MeetRoomBookInfo 控制器类。
    /// </summary>
    public class MeetRoomBookInfoController : PublicController
    {
        #region 属性
        /// <summary>
        /// 对象
        /// </summary>
        public IMeetRoomBookInfoBll _IMeetRoomBookInfoBll { get; set; }
		/// <summary>
		/// Room business layer, used to load the room link on save, resolve room names for the
		/// schedule and fill the room dropdown. Nothing in this class assigns it or the
		/// organisation layer below, so both must be populated from outside before any action that
		/// uses them runs.
		/// </summary>
		public IMeetRoomInfoBll _IMeetRoomInfoBll { get; set; }
		/// <summary>
		/// Organisation business layer, used to load the host department on save and to fill the
		/// department dropdown.
		/// </summary>
		public ITOrganizeBll _ITOrganizeBll { get; set; }
        #endregion

        #region 视图功能
    	/// <summary>
        /// 搜索的视图 - 唯一通用入口函数，本项目中的搜索视图功能必须通过类型名和表名进行唯一确认。
        /// </summary>
        /// <returns>搜索视图</returns>
        public ActionResult SearchMRBook()
        {
            // Only renders the search view; its data comes from the JSON actions below.
            return View();
        }
		
		/// <summary>
        /// MeetRoomBookInfo页面首页
        /// </summary>
        public ActionResult BookMRHome()
        {
            // Renders the booking home page; like the other view actions it passes no model.
            return View();
        }
		/// <summary>
		/// Renders the edit form view. The form then loads its record through EntityJson and posts
		/// it back through SubmitForm.
		/// </summary>
		public ActionResult EditMRBook()
        {
            // No model is passed; the view relies on the JSON actions for its content.
            return View();
        }
		
		#endregion

		#region 获取JSON数据
        /// <summary>
        /// 根据查询条件分页获取列表(返回jqGrid表格Json数据)。
        /// </summary>
        /// <param name="jqgridparam">传入表格参数对象</param>
        /// <param name="keywords">查询字符串</param>
        /// <param name="MeetRoomInfo_FK">会议室外键</param>
        /// <param name="HostDepartment">预订部门外键</param>
        /// <param name="meetRoomBookInfoOid">实体对象的UID</param>
        /// <returns>Json串</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string MeetRoomInfo_FK, string HostDepartment, string meetRoomBookInfoOid)
        {
            #region 标准写法
            //0、计算耗时(非必要代码，用于参考)
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();
			
			//特殊字段：搜索时所用
			if (jqgridparam.sidx!=null && jqgridparam.sidx.Trim()=="MeetRoomInfo_FKName")
			{
			   // The grid sorts on the display column name, which is not a mapped property, so it
			   // is rewritten to the navigation path. For example, sidx "MeetRoomInfo_FKName"
			   // becomes "MeetRoomInfo_FK.MRName" and the query sorts by room name. Trim allows
			   // padded names to match, and the null check skips this when no sort is requested.
			   jqgridparam.sidx = "MeetRoomInfo_FK.MRName";
			}
			//特殊字段：搜索时所用
			if (jqgridparam.sidx!=null && jqgridparam.sidx.Trim()=="HostDepartmentName")
			{
			   // Same rewrite for the department column: "HostDepartmentName" becomes
			   // "HostDepartment.OrgName". Any other sidx value passes through unchanged.
			   jqgridparam.sidx = "HostDepartment.OrgName";
			}

			//1、结合预编查询条件查询数据库...
            IList<MeetRoomBookInfo> _ListByQuery = _IMeetRoomBookInfoBll.FindListByForeignKeys(ref jqgridparam, keywords, MeetRoomInfo_FK, HostDepartment);
            //如果构造量大时，JSON对象转换会报错，自行上网解决吧。
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in _ListByQuery
                       select new
                       {
                           // rows is a deferred LINQ query over the returned list. The projection,
                           // including one user lookup for each row whose creator is not
                           // Guid.Empty, only runs when JsonHelper enumerates it. By then costtime
                           // has already been taken, so costtime covers the database query but not
                           // this projection. total, page and records are read from jqgridparam
                           // after it was passed by ref to the query.
                           Sys_CreaterName =entity.Sys_Creater==Guid.Empty?"": _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
						   MeetRoomBookInfoOid = entity.MeetRoomBookInfoOid,
						   BookMeetBookName = entity.BookMeetBookName,
						   MeetingSTime = entity.MeetingSTime.HasValue ? entity.MeetingSTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
						   MeetingETime = entity.MeetingETime.HasValue ? entity.MeetingETime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
						   InnerMemberId = entity.InnerMemberId,
						   ExternalMember = entity.ExternalMember,
						   OtherMemner = entity.OtherMemner,
						   IsReception = entity.IsReception,
						   IsSigningSeat = entity.IsSigningSeat,
						   SigningSeatMsg = entity.SigningSeatMsg,
						   IsLeader = entity.IsLeader,
						   MeetingLeaderId = entity.MeetingLeaderId,
						   IsPrtTableSign = entity.IsPrtTableSign,
						   TableSignMsg = entity.TableSignMsg,
						   IsService = entity.IsService,
						   IsScreen = entity.IsScreen,
						   ScreenMsg = entity.ScreenMsg,
						   ScreenMsgUrl = entity.ScreenMsgUrl,
						   IsVoicetube = entity.IsVoicetube,
						   IsPhoto = entity.IsPhoto,
						   IsSecretary = entity.IsSecretary,
						   SecretaryId = entity.SecretaryId,
						   IsReport = entity.IsReport,
						   IsAferReception = entity.IsAferReception,
						   IsTransport = entity.IsTransport,
						   TransportAddr = entity.TransportAddr,
						   TransportMemCount = entity.TransportMemCount,
						   TransportContact = entity.TransportContact,
						   DepLeaderId = entity.DepLeaderId,
						   IsDLAudit = entity.IsDLAudit,
						   DepLeaderView = entity.DepLeaderView,
						   MRManagerId = entity.MRManagerId,
						   IsMRMAudit = entity.IsMRMAudit,
						   MRManagerView = entity.MRManagerView,
						   IsAudit = entity.IsAudit,
						   Sys_Creater = entity.Sys_Creater,
						   Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
						   MeetRoomBookInfo_Flag = entity.MeetRoomBookInfo_Flag,
						   MeetRoomBookInfo_ActiveFlag = entity.MeetRoomBookInfo_ActiveFlag,
						   Delflag = entity.Delflag,
						   StartFlowFlag = entity.StartFlowFlag,
						   IsFlowEnd = entity.IsFlowEnd,
						   Sys_EditDate = entity.Sys_EditDate.HasValue ? entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
						   Sys_EditUserId = entity.Sys_EditUserId,
						   Status = entity.Status,
						   MeetRoomInfo_FK = entity.MeetRoomInfo_FK == null ? Guid.Empty : entity.MeetRoomInfo_FK.MeetRoomInfo_OID,
						   MeetRoomInfo_FKName = entity.MeetRoomInfo_FK!=null ? entity.MeetRoomInfo_FK.MRName : "",
						   HostDepartment = entity.HostDepartment == null ? Guid.Empty : entity.HostDepartment.TOrganizeOID,
						   HostDepartmentName = entity.HostDepartment!=null ? entity.HostDepartment.OrgName : ""
                       }
            };
            // The object is serialised by JsonHelper and returned as plain content, not
            // JsonResult, so the response body is exactly the JSON string.
            return Content(JsonHelper.ToJson(JsonData));
            #endregion
        }
        /// <summary>
        /// 根据查询条件获取自己的未开始的会议列表(返回jqGrid表格Json数据)。
        /// </summary>
        /// <param name="jqgridparam">传入表格参数对象</param>
        /// <param name="keywords">查询字符串</param>
        /// <param name="MeetRoomInfo_FK">会议室外键</param>
        /// <param name="HostDepartment">预订部门外键</param>
        /// <param name="meetRoomBookInfoOid">实体对象的UID</param>
        /// <returns>Json串</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string MeetRoomInfo_FK, string HostDepartment, string meetRoomBookInfoOid)
        {
            #region 标准写法
            //0、计算耗时(非必要代码，用于参考)
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();


            //1、结合预编查询条件查询数据库...
            IList<MeetRoomBookInfo> _ListByQuery = _IMeetRoomBookInfoBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            //如果构造量大时，JSON对象转换会报错，自行上网解决吧。
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in _ListByQuery
                       select new
                       {
                           // Same row shape as ListJsonForGrid, so the same grid columns can bind
                           // to either action. This action does not rewrite sidx, so sorting on
                           // MeetRoomInfo_FKName or HostDepartmentName reaches the query
                           // unchanged. The room and department filters are not forwarded here;
                           // only keywords and paging reach FindSelfUnstartInfo.
                           Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           MeetRoomBookInfoOid = entity.MeetRoomBookInfoOid,
                           BookMeetBookName = entity.BookMeetBookName,
                           MeetingSTime = entity.MeetingSTime.HasValue ? entity.MeetingSTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                           MeetingETime = entity.MeetingETime.HasValue ? entity.MeetingETime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                           InnerMemberId = entity.InnerMemberId,
                           ExternalMember = entity.ExternalMember,
                           OtherMemner = entity.OtherMemner,
                           IsReception = entity.IsReception,
                           IsSigningSeat = entity.IsSigningSeat,
                           SigningSeatMsg = entity.SigningSeatMsg,
                           IsLeader = entity.IsLeader,
                           MeetingLeaderId = entity.MeetingLeaderId,
                           IsPrtTableSign = entity.IsPrtTableSign,
                           TableSignMsg = entity.TableSignMsg,
                           IsService = entity.IsService,
                           IsScreen = entity.IsScreen,
                           ScreenMsg = entity.ScreenMsg,
                           ScreenMsgUrl = entity.ScreenMsgUrl,
                           IsVoicetube = entity.IsVoicetube,
                           IsPhoto = entity.IsPhoto,
                           IsSecretary = entity.IsSecretary,
                           SecretaryId = entity.SecretaryId,
                           IsReport = entity.IsReport,
                           IsAferReception = entity.IsAferReception,
                           IsTransport = entity.IsTransport,
                           TransportAddr = entity.TransportAddr,
                           TransportMemCount = entity.TransportMemCount,
                           TransportContact = entity.TransportContact,
                           DepLeaderId = entity.DepLeaderId,
                           IsDLAudit = entity.IsDLAudit,
                           DepLeaderView = entity.DepLeaderView,
                           MRManagerId = entity.MRManagerId,
                           IsMRMAudit = entity.IsMRMAudit,
                           MRManagerView = entity.MRManagerView,
                           IsAudit = entity.IsAudit,
                           Sys_Creater = entity.Sys_Creater,
                           Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                           MeetRoomBookInfo_Flag = entity.MeetRoomBookInfo_Flag,
                           MeetRoomBookInfo_ActiveFlag = entity.MeetRoomBookInfo_ActiveFlag,
                           Delflag = entity.Delflag,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_EditDate = entity.Sys_EditDate.HasValue ? entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                           Sys_EditUserId = entity.Sys_EditUserId,
                           Status = entity.Status,
                           MeetRoomInfo_FK = entity.MeetRoomInfo_FK == null ? Guid.Empty : entity.MeetRoomInfo_FK.MeetRoomInfo_OID,
                           MeetRoomInfo_FKName = entity.MeetRoomInfo_FK != null ? entity.MeetRoomInfo_FK.MRName : "",
                           HostDepartment = entity.HostDepartment == null ? Guid.Empty : entity.HostDepartment.TOrganizeOID,
                           HostDepartmentName = entity.HostDepartment != null ? entity.HostDepartment.OrgName : ""
                       }
            };
            // As in ListJsonForGrid, the user lookups run during this serialisation and not before
            // costtime is measured.
            return Content(JsonHelper.ToJson(JsonData));
            #endregion
        }
		
        /// <summary>
        /// 根据查询条件分页获取列表(返回jqGrid表格Json数据)。
        /// </summary>
        /// <param name="jqgridparam">传入表格参数对象</param>
        /// <param name="keywords">查询字符串</param>
        /// <param name="MeetRoomInfo_FK">会议室外键</param>
        /// <param name="HostDepartment">预订部门外键</param>
        /// <param name="MeetRoomBookInfoOid">实体对象的UID</param>
        /// <returns>Json串</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam,string keywords, string MeetRoomInfo_FK, string HostDepartment, string MeetRoomBookInfoOid)
        {
			#region 标准写法
            //结合预编查询条件查询数据库...
            IList<MeetRoomBookInfo> _ListByQuery = new List<MeetRoomBookInfo>();
            // A non-empty id takes precedence: the lookup goes by that id alone, and the keyword
            // and foreign-key filters and paging are ignored. Both null and "" fall to the
            // filtered branch.
            if (MeetRoomBookInfoOid != null && MeetRoomBookInfoOid!="")
            {
                // In this branch jqgridparam is not passed anywhere, so its paging fields stay as
                // the binder set them.
                _ListByQuery = _IMeetRoomBookInfoBll.FindListById(MeetRoomBookInfoOid);
            } 
            else 
            {
                // With no id, the same filtered query as the grid is used, but without the sidx
                // rewrites from ListJsonForGrid.
                _ListByQuery = _IMeetRoomBookInfoBll.FindListByForeignKeys(ref jqgridparam, keywords, MeetRoomInfo_FK, HostDepartment);
            } 

            //如果构造量大时，JSON对象转换会报错，自行上网解决吧。
            var JsonData = from entity in _ListByQuery
                           select new
                           {
								// Each item carries the OID under both id and value and the
								// booking name under both text and name. Dropdown code reading
								// either key pair therefore gets the same data.
								id = entity.MeetRoomBookInfoOid,
								text = entity.BookMeetBookName,
                                value = entity.MeetRoomBookInfoOid,
                                name = entity.BookMeetBookName
                           };
            //返回列表Json
            return Content(JsonHelper.ToJson(JsonData));
			#endregion

        }

        /// <summary>
        /// 根据实体对象的键获取单个对象的实体（返回Json对象）
        /// </summary>
        /// <param name="KeyValue">MeetRoomBookInfo实体对象的键</param>
        /// <returns>获取单个对象的实体（返回Json对象）</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
			// Serves two cases. A non-empty KeyValue loads a stored booking, and Guid.Parse throws
			// FormatException for a value that is not a GUID. An empty or null KeyValue yields a
			// fresh entity, so the form opens with the defaults built below.
			MeetRoomBookInfo entity = null;
			if (!string.IsNullOrEmpty(KeyValue)) 
            {
                //1、加载Model
                entity = _IMeetRoomBookInfoBll.LoadFromId(Guid.Parse(KeyValue)); 
            }
			else
			{
				// A new entity has null nullable fields. The projection below turns them into form
				// defaults: flag fields become true, IsAudit, Delflag and TransportMemCount become
				// 0, and strings become "".
				entity = new MeetRoomBookInfo();
			}
			
			// Missing dates fall back to DateTime.Now.ToString(), which uses the current culture's
			// format, not the fixed yyyy-MM-dd HH:mm:ss pattern used for stored dates. The form
			// can therefore receive two date formats. MRCName_value reads the room's
			// MRCName.TUserOID whenever a room is linked.
			var Data=new
			{
                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
				MeetRoomBookInfoOid = entity.MeetRoomBookInfoOid==Guid.Empty ? Guid.Empty : entity.MeetRoomBookInfoOid,
				BookMeetBookName = entity.BookMeetBookName==null ? "" : entity.BookMeetBookName,
				MeetRoomInfo_FK = entity.MeetRoomInfo_FK == null ? Guid.Empty : entity.MeetRoomInfo_FK.MeetRoomInfo_OID,
				HostDepartment = entity.HostDepartment == null ? Guid.Empty : entity.HostDepartment.TOrganizeOID,
				MeetingSTime = entity.MeetingSTime.HasValue ? entity.MeetingSTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
				MeetingETime = entity.MeetingETime.HasValue ? entity.MeetingETime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
				InnerMemberId = entity.InnerMemberId==null ? "" : entity.InnerMemberId,
				ExternalMember = entity.ExternalMember==null ? "" : entity.ExternalMember,
				OtherMemner = entity.OtherMemner==null ? "" : entity.OtherMemner,
				IsReception = entity.IsReception == null ? true : entity.IsReception,
				IsSigningSeat = entity.IsSigningSeat == null ? true : entity.IsSigningSeat,
				SigningSeatMsg = entity.SigningSeatMsg==null ? "" : entity.SigningSeatMsg,
				IsLeader = entity.IsLeader == null ? true : entity.IsLeader,
				MeetingLeaderId = entity.MeetingLeaderId==null ? "" : entity.MeetingLeaderId,
				IsPrtTableSign = entity.IsPrtTableSign == null ? true : entity.IsPrtTableSign,
				TableSignMsg = entity.TableSignMsg==null ? "" : entity.TableSignMsg,
				IsService = entity.IsService == null ? true : entity.IsService,
				IsScreen = entity.IsScreen == null ? true : entity.IsScreen,
				ScreenMsg = entity.ScreenMsg==null ? "" : entity.ScreenMsg,
				ScreenMsgUrl = entity.ScreenMsgUrl==null ? "" : entity.ScreenMsgUrl,
				IsVoicetube = entity.IsVoicetube == null ? true : entity.IsVoicetube,
				IsPhoto = entity.IsPhoto == null ? true : entity.IsPhoto,
				IsSecretary = entity.IsSecretary == null ? true : entity.IsSecretary,
				SecretaryId = entity.SecretaryId==null ? "" : entity.SecretaryId,
				IsReport = entity.IsReport == null ? true : entity.IsReport,
				IsAferReception = entity.IsAferReception == null ? true : entity.IsAferReception,
				IsTransport = entity.IsTransport == null ? true : entity.IsTransport,
				TransportAddr = entity.TransportAddr==null ? "" : entity.TransportAddr,
				TransportMemCount = entity.TransportMemCount == null ? 0 : entity.TransportMemCount,
				TransportContact = entity.TransportContact==null ? "" : entity.TransportContact,
				DepLeaderId = entity.DepLeaderId==null ? "" : entity.DepLeaderId,
				IsDLAudit = entity.IsDLAudit == null ? true : entity.IsDLAudit,
				DepLeaderView = entity.DepLeaderView==null ? "" : entity.DepLeaderView,
				MRManagerId = entity.MRManagerId==null ? "" : entity.MRManagerId,
				IsMRMAudit = entity.IsMRMAudit == null ? true : entity.IsMRMAudit,
				MRManagerView = entity.MRManagerView==null ? "" : entity.MRManagerView,
				IsAudit = entity.IsAudit == null ? 0 : entity.IsAudit,
				Sys_Creater = entity.Sys_Creater==Guid.Empty ? Guid.Empty : entity.Sys_Creater,
				Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
				MeetRoomBookInfo_Flag = entity.MeetRoomBookInfo_Flag == null ? true : entity.MeetRoomBookInfo_Flag,
				MeetRoomBookInfo_ActiveFlag = entity.MeetRoomBookInfo_ActiveFlag == null ? true : entity.MeetRoomBookInfo_ActiveFlag,
				Delflag = entity.Delflag == null ? 0 : entity.Delflag,
				StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
				IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
				Sys_EditDate = entity.Sys_EditDate.HasValue ? entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
				Sys_EditUserId = entity.Sys_EditUserId==Guid.Empty ? Guid.Empty : entity.Sys_EditUserId,
				Status = entity.Status==null ? "" : entity.Status,
				MeetRoomInfo_FKName = entity.MeetRoomInfo_FK!=null ? entity.MeetRoomInfo_FK.MRName : "",
				HostDepartmentName = entity.HostDepartment!=null ? entity.HostDepartment.OrgName : "",
				MRCName_value = entity.MeetRoomInfo_FK == null? "" : entity.MeetRoomInfo_FK.MRCName.TUserOID.ToString(),
			};
			
			//返回Json
			string strJson = JsonHelper.ToJson(Data);
            // [ValidateInput(false)] turns off ASP.NET request validation for this action, so
            // KeyValue is not screened for markup before it reaches Guid.Parse.
            return Content(strJson);
        }
        #endregion

		#region 提交数据
        /// <summary>
        /// 保存表单（新增、编辑）。
        /// </summary>
        /// <param name="KeyValue">MeetRoomBookInfo实体对象的id</param>
        /// <param name="formT">MeetRoomBookInfo实体对象</param>
        /// <returns>返回保存状态Json结果</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, MeetRoomBookInfo formT, string MeetRoomInfo_FK, string HostDepartment)
        {
        // The whole save runs in one try block. Parse errors, failed loads and save errors all end
        // in the catch and become a JsonMessage with Code "-1", never an HTTP error.
        try
            {
				// Starts as a blank entity for the insert path. The edit path replaces it with the
				// stored record, so unchanged columns keep their saved values.
				MeetRoomBookInfo _MeetRoomBookInfo = new MeetRoomBookInfo();

				// Chooses the success text for the two cases: "新增成功。" for a new record and "编辑成功。"
				// for an edit.
				string strMsg=KeyValue=="" ? "新增成功。" : "编辑成功。";
				if (!string.IsNullOrEmpty(KeyValue))
				{ 
					// Edits load the existing row by id so that later assignments update it in
					// place. Guid.Parse throws for a malformed key, and the catch reports that.
					_MeetRoomBookInfo = _IMeetRoomBookInfoBll.LoadFromId(Guid.Parse(KeyValue)); 
				}
				else
				{
					// New records get a fresh key here, not from the form.
					_MeetRoomBookInfo.MeetRoomBookInfoOid=Guid.NewGuid();
					// Workflow fields are set only on insert and are never copied from formT. New
					// bookings therefore start with StartFlowFlag and IsFlowEnd false and IsAudit
					// 0, even though EntityJson shows true for the flow flags on a blank form.
					// Afterwards only WFEndStatusChange and ChangeIsAudit in this class change
					// IsFlowEnd and IsAudit.
					_MeetRoomBookInfo.StartFlowFlag = false;
					_MeetRoomBookInfo.IsFlowEnd = false;
					_MeetRoomBookInfo.IsAudit = 0;
				}
				// From here, only the user-editable booking fields are copied from the posted
				// form. Key, creator, workflow and room or department link values in formT are not
				// used.
				_MeetRoomBookInfo.BookMeetBookName=formT.BookMeetBookName;
				_MeetRoomBookInfo.MeetingSTime=formT.MeetingSTime;
				_MeetRoomBookInfo.MeetingETime=formT.MeetingETime;
				_MeetRoomBookInfo.InnerMemberId=formT.InnerMemberId;
				_MeetRoomBookInfo.ExternalMember=formT.ExternalMember;
				_MeetRoomBookInfo.OtherMemner=formT.OtherMemner;
				_MeetRoomBookInfo.IsReception=formT.IsReception;
				_MeetRoomBookInfo.IsSigningSeat=formT.IsSigningSeat;
				_MeetRoomBookInfo.SigningSeatMsg=formT.SigningSeatMsg;
				_MeetRoomBookInfo.IsLeader=formT.IsLeader;
				_MeetRoomBookInfo.MeetingLeaderId=formT.MeetingLeaderId;
				_MeetRoomBookInfo.IsPrtTableSign=formT.IsPrtTableSign;
				_MeetRoomBookInfo.TableSignMsg=formT.TableSignMsg;
				_MeetRoomBookInfo.IsService=formT.IsService;
				_MeetRoomBookInfo.IsScreen=formT.IsScreen;
				_MeetRoomBookInfo.ScreenMsg=formT.ScreenMsg;
				_MeetRoomBookInfo.ScreenMsgUrl=formT.ScreenMsgUrl;
				_MeetRoomBookInfo.IsVoicetube=formT.IsVoicetube;
				_MeetRoomBookInfo.IsPhoto=formT.IsPhoto;
				_MeetRoomBookInfo.IsSecretary=formT.IsSecretary;
				_MeetRoomBookInfo.SecretaryId=formT.SecretaryId;
				_MeetRoomBookInfo.IsReport=formT.IsReport;
				_MeetRoomBookInfo.IsAferReception=formT.IsAferReception;
				_MeetRoomBookInfo.IsTransport=formT.IsTransport;
				_MeetRoomBookInfo.TransportAddr=formT.TransportAddr;
				_MeetRoomBookInfo.TransportMemCount=formT.TransportMemCount;
				_MeetRoomBookInfo.TransportContact=formT.TransportContact;
				_MeetRoomBookInfo.DepLeaderId=formT.DepLeaderId;
				_MeetRoomBookInfo.IsDLAudit=formT.IsDLAudit;
				_MeetRoomBookInfo.DepLeaderView=formT.DepLeaderView;
				_MeetRoomBookInfo.MRManagerId=formT.MRManagerId;
				_MeetRoomBookInfo.IsMRMAudit=formT.IsMRMAudit;
				_MeetRoomBookInfo.MRManagerView=formT.MRManagerView;
				// Creator and creation time are stamped only on insert, so edits keep the original
				// creator and time.
				if (string.IsNullOrEmpty(KeyValue))
				{
					_MeetRoomBookInfo.Sys_Creater=CurrentUserId;
					_MeetRoomBookInfo.Sys_CreateTime=System.DateTime.Now;
				}
				// Every save, insert or edit, sets both flags to true and stamps the edit time and
				// user. Saving a booking therefore cannot leave these flags false.
				_MeetRoomBookInfo.MeetRoomBookInfo_Flag=true;
				_MeetRoomBookInfo.MeetRoomBookInfo_ActiveFlag=true;
				_MeetRoomBookInfo.Sys_EditDate=System.DateTime.Now;
				_MeetRoomBookInfo.Sys_EditUserId=CurrentUserId;
				// Status is taken from the form as posted, with no check here.
				_MeetRoomBookInfo.Status=formT.Status;
                // The room link comes from the separate string parameter, not from
                // formT.MeetRoomInfo_FK. A non-empty value is parsed and loaded; a malformed GUID
                // throws and is reported by the catch.
                if (!MeetRoomInfo_FK.IsNullOrEmpty())
				{ 
					_MeetRoomBookInfo.MeetRoomInfo_FK = _IMeetRoomInfoBll.LoadFromId(Guid.Parse(MeetRoomInfo_FK));
				}
				else
				{
					// An empty or null room id clears the link rather than keeping the previous
					// room, so an edit posted without a room removes it.
					_MeetRoomBookInfo.MeetRoomInfo_FK = null; 
				}
                // Same rule for the host department: a non-empty id loads the organisation, and an
                // empty one clears the link.
                if (!HostDepartment.IsNullOrEmpty())
				{ 
					_MeetRoomBookInfo.HostDepartment = _ITOrganizeBll.LoadFromId(Guid.Parse(HostDepartment));
				}
				else
				{
					_MeetRoomBookInfo.HostDepartment = null; 
				}

				//保存操作
				_IMeetRoomBookInfoBll.SaveOrUpdate(_MeetRoomBookInfo);

                // Reached only if SaveOrUpdate returned without throwing. Code "1" with Success
                // true is the success signal for the client.
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = strMsg;
                
                // JsonMessage.ToString is returned as the body here, while CheckMeetingTime
                // serialises through JsonHelper instead.
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Any exception above lands here. The exception text is appended to "操作失败：", and
                // Code "-1" marks failure.
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
            }
        }
        #endregion
		
		#region 删除数据
        /// <summary>
        /// 删除操作。
        /// </summary>
        /// <param name="KeyValues">MeetRoomBookInfo实体对象的id</param>
        /// <returns>返回删除状态Json结果</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {   
            // Exceptions from splitting, parsing or deleting are caught below and reported as Code
            // "-1".
            try
            {
				// flag and strReason define the result; with flag true the deletes run and the
				// message becomes "删除成功。".
				bool flag = true;
				string strReason = "删除失败。";

                // KeyValues is a comma-separated id list. For example, "id1,id2" gives two
                // deletes. A trailing comma yields an empty entry that fails Guid.Parse, and a
                // null KeyValues throws here; both go to the catch.
                string[] strIds = KeyValues.Split(',');
                
                if(flag)
                {
                    #region 可以进行删除
                    // Ids are deleted one at a time in list order. If one fails, the loop stops
                    // and the deletes already issued are not undone here, though the response
                    // reports the whole operation as failed.
                    foreach (string strId in strIds)
                    {
                        // Each id is parsed just before its own delete, so a malformed id stops
                        // the loop only when it is reached.
                        _IMeetRoomBookInfoBll.Delete(Guid.Parse(strId));
                    }
                     
                    // The success text is set only after every id has been deleted.
                    strReason = "删除成功。";
                    #endregion
                }

                // Reached when no delete threw; reports success with Code "1".
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = strReason;
                // Same JsonMessage.ToString response form as SubmitForm.
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a partial delete, is reported with Code "-1" and the
                // exception text.
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                // The client sees the error only in this message; no HTTP error status is
                // returned.
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 其他逻辑
        /// <summary>
        /// 检查会议时间是否与同一会议室的其他会议冲突。
        /// </summary>
        /// <param name="MeetRoomBookInfoOid">MeetRoomBookInfo实体对象的id</param>
        /// <param name="MeetRoomInfo_FK">会议室外键</param>
        /// <param name="sTime">开始时间</param>
        /// <param name="eTime">结束时间</param>
        /// <returns>返回检查结果Json</returns>
        public ActionResult CheckMeetingTime(string MeetRoomBookInfoOid, string MeetRoomInfo_FK, string sTime, string eTime)
        {
            // Passes the booking's own id together with the room and the proposed start and end
            // strings, so the business layer decides what counts as an overlap. The raw strings go
            // through unparsed.
            IList<MeetRoomBookInfo> list = _IMeetRoomBookInfoBll.GetSameTimeMeeting(MeetRoomBookInfoOid, MeetRoomInfo_FK, sTime, eTime);
            // Any match counts as a conflict, and the names of all matches are reported.
            if (list.Count > 0)
            { 
                // The conflicting booking names are joined with ", ".
                string name = "";
                foreach (MeetRoomBookInfo entity in list)
                {
                    // Each name gets a trailing ", ", including the last one.
                    name = name + entity.BookMeetBookName + ", ";
                }
                // Removes the last ", ". For example, "A, B, " becomes "A, B". This is safe
                // because list.Count > 0 ensures at least one separator was added.
                name = name.Substring(0, name.Length - 2);
                // Conflict: Success is false with Code "1", so the client tells a clash from Code
                // "2" and not from "-1" as used elsewhere.
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "1";
                // The message tells the user about the clash and lists the conflicting booking
                // names.
                jsonMsg.Message = "您申请的会议与其他会议时间上冲突，请修改。冲突的会议名称为：" + name; ;
                // Serialised through JsonHelper, unlike SubmitForm and Delete, which return
                // JsonMessage.ToString.
                return Content(JsonHelper.ToJson(jsonMsg));
            }
            else
            {
                // No overlap: Success true with Code "2".
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "2";
                jsonMsg.Message = "申请成功"; ;
                // Uses the same JsonHelper serialisation as the conflict branch.
                return Content(JsonHelper.ToJson(jsonMsg));
            }
        }
		
		/// <summary>
        /// 获取会议室会议安排.
        /// </summary>
        /// <returns>返回会议安排Json结果</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GetMeetRoomAxis(string MeetRoomOid, string picktime)
        { 
            // MeetRoomOid is a comma-separated list of room ids. Each room gets its own query and
            // its own name lookup, so the work grows with the number of rooms.
            string[] groups = MeetRoomOid.Split(',');
            // Collects room names for the groupsname field, in the same order as the ids.
            string strGroup = ""; 
            // Bookings from all rooms are gathered into one list, grouped by room in id order.
            List<MeetRoomBookInfo> list = new List<MeetRoomBookInfo>();
            // For each room id, one booking query and one room name lookup.
            foreach (string strMROid in groups)
            {
                // A fresh JqGridParam for each room keeps paging state from one room's query out
                // of the next.
                JqGridParam jqgridparam = new JqGridParam();
                // propertyNames, propertyValues and operations are parallel arrays: index i pairs
                // a property with its value and operator.
                string[] propertyNames = { "MeetingSTime", "MeetingETime", "MeetRoomInfo_FK" };
                // For picktime D this gives MeetingSTime > D, MeetingETime < "D 23:59:00.000" and
                // the room equal to this id. Only bookings that both start after D and end before
                // 23:59 that day are included.
                string[] propertyValues = { picktime, picktime + " 23:59:00.000", strMROid };
                // The operators ">" and "<" are strict, so the boundary values themselves are
                // excluded.
                string[] operations = { ">", "<", "="};
                // ref is required by the method signature, which may update the per-room
                // jqgridparam.
                list.AddRange(_IMeetRoomBookInfoBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, operations));
                // Guid.Parse throws for a malformed id. An empty MeetRoomOid also reaches here as
                // a single empty entry and fails to parse. No try block surrounds this action.
                strGroup = strGroup + _IMeetRoomInfoBll.FindEntityByGet(Guid.Parse(strMROid)).MRName + ",";
            }
            // Removes the trailing comma. For example, "Room1,Room2," becomes "Room1,Room2". The
            // loop always runs at least once, so the string is never empty here.
            strGroup = strGroup.Substring(0, strGroup.Length - 1);
            // Builds one schedule item per booking, reading room id and name from the booking's
            // room link.
            var result = from i in list
                         select new
                         {
                             // Every booking here matched a room id in its query, so
                             // MeetRoomInfo_FK is dereferenced without a null check. The host
                             // department, by contrast, may be missing.
                             axis = i.MeetRoomInfo_FK.MeetRoomInfo_OID,
                             name = i.MeetRoomInfo_FK.MRName,
                             sTime = i.MeetingSTime,
                             eTime = i.MeetingETime,
                             memo = i.BookMeetBookName,
                             @group = i.HostDepartment == null ? "" : i.HostDepartment.OrgName,
                             content = ""
                         };
            // The schedule payload sent back to the client.
            var data = new {
                group = result,
                timeaxis = "",
                prevDate = "<<",
                nextDate = ">>",
                timenum = (groups.Length + 1).ToString(),
                groupsname = strGroup,
                currGroup = MeetRoomOid
            };
            // timenum is the room count plus one. For example, two ids give "3". currGroup echoes
            // the input id list unchanged.
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 修改流程结束的字段
        /// </summary>
        /// <returns>返回修改状态Json结果</returns>
        public ActionResult WFEndStatusChange(string BookMROid)
        {
            // Loads the booking by id and sets only IsFlowEnd, leaving every other field as
            // stored. No try block is present, so a bad id or a missing record throws to the MVC
            // pipeline instead of returning a JsonMessage.
            MeetRoomBookInfo mrbo = _IMeetRoomBookInfoBll.FindEntityByGet(Guid.Parse(BookMROid));
            // Unlike SubmitForm, this path does not touch Sys_EditDate or Sys_EditUserId.
            mrbo.IsFlowEnd = true;
            // The updated booking is written back with SaveOrUpdate.
            _IMeetRoomBookInfoBll.SaveOrUpdate(mrbo);
            // Returns the JSON literal true whenever the save returns.
            return Content(JsonHelper.ToJson(true));
        }

        /// <summary>
        /// 修改会议申请的状态值
        /// </summary>
        /// <returns>返回修改状态Json结果</returns>
        public ActionResult ChangeIsAudit(string BookMROid, string isAudit)
        {
            // Loads the booking by id and updates only IsAudit.
            MeetRoomBookInfo mrbo = _IMeetRoomBookInfoBll.FindEntityByGet(Guid.Parse(BookMROid));
            // isAudit must be an integer string. For example, "2" stores 2, while "" or "yes"
            // makes Int32.Parse throw, uncaught here. No range is enforced in this method.
            mrbo.IsAudit = Int32.Parse(isAudit);
            // Saves without updating the edit timestamp or editor.
            _IMeetRoomBookInfoBll.SaveOrUpdate(mrbo);
            // Returns JSON true when the save returns.
            return Content(JsonHelper.ToJson(true));
        }
        #endregion
		
		#region 验证数据
        /// <summary>
        /// 验证字段值在数据库中已经存在（用于控制唯一性字段不能重复）。
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="recValue"></param>
        /// <returns></returns>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {
            // The answer is carried only in Code: "1" when a stored booking already has recValue
            // in fieldName, otherwise "0". Success and Message are left at their JsonMessage
            // defaults.
            string exist = "0";
            if (_IMeetRoomBookInfoBll.CheckFieldValueExist<MeetRoomBookInfo>(fieldName, recValue))
            {
                // "1" marks that the value already exists.
                exist = "1";//存在
            }
            // The response is a JsonMessage whose Code carries the answer.
            JsonMessage jsonMsg = new JsonMessage();
            jsonMsg.Code = exist;
            // Returned through JsonMessage.ToString, like SubmitForm.
            return Content(jsonMsg.ToString());
        }
        /// <summary>
        /// 验证字段值在数据库中已经存在（用于控制唯一性字段不能重复
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="recValue"></param>
        /// <param name="ScropFieldName"></param>
        /// <param name="ScropFieldVal"></param>
        /// <param name="filterWhere"></param>
        /// <returns></returns>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
        {
            // Same Code "0"/"1" contract as IsFieldValueExist. All the scope arguments are passed
            // straight to the business layer.
            string exist = "0";
            if (_IMeetRoomBookInfoBll.CheckFieldValueExistInScrop<MeetRoomBookInfo>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere))
            {
                // "1" marks that the value exists within the given scope.
                exist = "1";//存在
            }
            // Only Code is set on the response.
            JsonMessage jsonMsg = new JsonMessage();
            jsonMsg.Code = exist;
            // Same response form as IsFieldValueExist.
            return Content(jsonMsg.ToString());
        }
        #endregion
        
        #region 下拉框加载的相关数据绑定
        /// <summary>
        /// ComboTree加载会议室下拉框数据
        /// </summary>
        /// <param name="jqgridparam">传入表格参数对象</param>
        /// <param name="keywords">查询字符串</param>
        /// <param name="MeetRoomInfo_OID">实体对象的UID</param>
        /// <returns>返回实体对象Json</returns>
        public ActionResult MeetRoomInfo_FKListJsonForDdl(JqGridParam jqgridparam, string keywords, string MeetRoomInfo_OID)
        {
            #region 在前端layout.js中通过选择ComboTree树形框，会传入会议室选择按钮的id:ddlMRRoom/MeetRoomBookInfo_FK_Name/ComboTreeBox 
            // A non-empty MeetRoomInfo_OID returns just that room and ignores keywords and paging.
            // Otherwise rooms are searched by keywords, and the ref jqgridparam receives paging
            // from that query.
            IList<MeetRoomInfo> _ListByQuery = new List<MeetRoomInfo>();
            if (MeetRoomInfo_OID != null && MeetRoomInfo_OID != "")
            {
                // Lookup by id only; keywords and paging are not used on this path.
                _ListByQuery = _IMeetRoomInfoBll.FindListById(MeetRoomInfo_OID);
            }
            else
            {
                // Keyword search; jqgridparam is passed by ref for paging.
                _ListByQuery = _IMeetRoomInfoBll.FindListByKeyWords(ref jqgridparam, keywords);
            }

            //如果构造量大时，JSON对象转换会报错，自行上网解决吧。
            var JsonData = from entity in _ListByQuery
                         select new
                         {
                             // Uses the same id/value and text/name duplication as ListJsonForDdl,
                             // so the same dropdown code can bind rooms, departments or bookings.
                             id = entity.MeetRoomInfo_OID,
                             text = entity.MRName,
                             value = entity.MeetRoomInfo_OID,
                             name = entity.MRName
                         };
            //返回列表Json
            return Content(JsonHelper.ToJson(JsonData));
            #endregion
        }
		
		/// <summary>
        /// ComboTree加载部门树形框数据: 可在layout.js通过选择预定部门，会传入整个组织机构表页面的选择按钮的id:MRMDeptName/HostDepartment/ComboTreeBox 
        /// </summary>
        /// <param name="jqgridparam">传入表格参数对象</param>
        /// <param name="keywords">查询字符串</param>
        /// <param name="TOrganizeOID">实体对象的UID</param>
        /// <returns>返回实体对象Json</returns>
        public ActionResult HostDepartmentListJsonForDdl(JqGridParam jqgridparam, string keywords, string TOrganizeOID)
        {
            #region 在前端layout.js中通过选择ComboTree树形框，会传入部门选择按钮的id:MRMDeptName/HostDepartment/ComboTreeBox 
            // Same id-first, keyword-second choice as the room dropdown, applied to the
            // organisation table.
            IList<TOrganize> _ListByQuery = new List<TOrganize>();
            if (TOrganizeOID != null && TOrganizeOID != "")
            {
                // Lookup by id only; keywords and paging are not used on this path.
                _ListByQuery = _ITOrganizeBll.FindListById(TOrganizeOID);
            }
            else
            {
                // Keyword search, with paging passed by ref.
                _ListByQuery = _ITOrganizeBll.FindListByKeyWords(ref jqgridparam, keywords);
            }

            //如果构造量大时，JSON对象转换会报错，自行上网解决吧。
            var JsonData = from entity in _ListByQuery
                         select new
                         {
                             // The organisation OID fills both id and value, and OrgName fills
                             // both text and name.
                             id = entity.TOrganizeOID,
                             text = entity.OrgName,
                             value = entity.TOrganizeOID,
                             name = entity.OrgName
                         };
            //返回列表Json
            return Content(JsonHelper.ToJson(JsonData));
            #endregion
        }
		 
        #endregion
    }
}
