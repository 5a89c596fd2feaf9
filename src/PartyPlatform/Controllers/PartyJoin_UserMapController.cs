/*
 * Serves the JSON and pages for a per-user party-joining workflow. Each user has one
 * PartyJoin_UserMap row per PartyJoin_Entity step definition, and each row holds a step number
 * (OrderNo) and a nullable Status that the handlers read as 0 (not reached), 1 (open) or 2 (done).
 * InitialProcesses builds a user's rows and opens step 1; the step actions expect those rows to
 * exist. Most step handlers load one row through GetUserMapByOrderNo and reply with a JsonMessage
 * whose Success, Code and Message tell the caller whether the step is closed, open or finished,
 * often appending "##&##" and an id. Finish and marker actions move steps forward through
 * SetPartyJoinUserMapStatus or the per-step services, while the grid, dropdown, load, save and
 * delete actions give generic access to the same rows.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;
using System.Data;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
	/// <summary>
	/// 控制器类：PartyJoin_UserMapController
    /// 1、调用服务层对象时候，可以params关联定义对象。
    /// </summary>
    public class PartyJoin_UserMapController : PublicController
    {
        /// <summary>
        /// Bll属性：业务逻辑
        /// </summary>
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }
		/// <summary>
		/// Business-relation service; only PartyJoin_GetConnectPeopleId reads it, searching a step
		/// row's id in either the BusiEntity or the MeetActiEntity column.
		/// </summary>
		public IPBusinessRelationBll _IPBusinessRelationBll { get; set; }
		/// <summary>
		/// Step-definition service: InitialProcesses counts its FindAll result to decide whether a
		/// user's rows need rebuilding, SubmitForm loads the linked step from it, and
		/// PJ_EntityIdListJsonForDdl lists its rows.
		/// </summary>
		public IPartyJoin_EntityBll _IPartyJoin_EntityBll { get; set; }
		/// <summary>
		/// Used by PartyJoin03_ConfirmDeveloper to fetch the applicant's first PartyJoin01 record,
		/// and by ListJoinPartyUser as the paged source of applicants.
		/// </summary>
		public IPartyJoin01Bll _IPartyJoin01Bll { get; set; }
		/// <summary>
		/// Read only by PrintTotalDevelopTable, which takes PartyName from the first PartyJoin05
		/// row found for each printed user.
		/// </summary>
		public IPartyJoin05Bll _IPartyJoin05Bll { get; set; }
		/// <summary>
		/// Queried by UserOID in CanAddNewPartyJoin11 and GetConfirmDevelopTableOid; a match there
		/// means the step-11 form already exists for that user.
		/// </summary>
		public IPartyJoin11Bll _IPartyJoin11Bll { get; set; }
		/// <summary>
		/// PartyJoin13Handler saves a new PartyJoin13 marker row through this service and then
		/// calls its PartyJoin13_Finish.
		/// </summary>
		public IPartyJoin13Bll _IPartyJoin13Bll { get; set; }
		/// <summary>
		/// Called from two handlers: the open case of PartyJoin14Handler runs InitPartyJoin15, and
		/// the open case of PartyJoin15Handler runs PartyJoin15_Finish.
		/// </summary>
		public IPartyJoin15Bll _IPartyJoin15Bll { get; set; }
		/// <summary>
		/// PartyJoin16Handler calls PartyJoin16_Finish on it when step 16 is open.
		/// </summary>
		public IPartyJoin16Bll _IPartyJoin16Bll { get; set; }
		public IPartyJoin17Bll _IPartyJoin17Bll { get; set; }
		/// <summary>
		/// Read by PartyJoin19_ConfirmDeveloper, which sends the Meeting_FK of the user's first
		/// PartyJoin19 row once step 19 is done.
		/// </summary>
		public IPartyJoin19Bll _IPartyJoin19Bll { get; set; }
		/// <summary>
		/// PartyJoin21Handler calls PartyJoin21_Finish on it when step 21 is open.
		/// </summary>
		public IPartyJoin21Bll _IPartyJoin21Bll { get; set; }
		public IPartyJoin22Bll _IPartyJoin22Bll { get; set; }
		/// <summary>
		/// Queried by UserID in CanAddNewPartyJoin14 and GetPj14TableOid to find the user's step-14
		/// record.
		/// </summary>
		public IPartyJoin14Bll _IPartyJoin14Bll { get; set; }
		/// <summary>
		/// PartyJoin25Handler saves a PartyJoin25 marker through it and then calls
		/// PartyJoin25_Finish, in that order.
		/// </summary>
		public IPartyJoin25Bll _IPartyJoin25Bll { get; set; }
		/// <summary>
		/// PartyJoin29Handler saves a PartyJoin29 marker through it and then calls
		/// PartyJoin29_Finish.
		/// </summary>
		public IPartyJoin29Bll _IPartyJoin29Bll { get; set; }
		/// <summary>
		/// PartyJoin30Handler saves a PartyJoin30 marker through it, calls PartyJoin30_Finish, and
		/// then flags the applicant as a member.
		/// </summary>
		public IPartyJoin30Bll _IPartyJoin30Bll { get; set; }


        /// <summary>
        /// 加载Grid数据
        /// </summary>
        /// <param name="jqgridparam">jqGrid参数</param>
        /// <param name="keywords">输入的查询关键字</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string PJ_EntityId, string pJ_UserMapId)
        {
            //查询代码执行时间
            var watch = CommonHelper.TimerStart();
            // jqGrid sends the name of the display column as sidx; sorting on that name is
            // redirected to a property the query can order by. The null check is needed because
            // sidx may be null when no sort is set, and Trim lets a value with surrounding spaces
            // still match.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "PJ_EntityIdName")
            {
                // The path goes through the PJ_EntityId reference, so sorting on the step-name
                // column orders rows by the linked step's process number.
                jqgridparam.sidx = "PJ_EntityId.PJ_ProcessNum";//外键
            }
                // jqgridparam is passed by ref, so the paging totals the service writes into it
                // are the ones read back into the envelope below. Select is deferred: the
                // projection, including one user lookup per row whose Sys_Creater is not
                // Guid.Empty, runs only when JsonHelper serializes the result, which is after
                // TimerEnd, so costTime covers the query but not those lookups. Dates use the
                // invariant culture with a 24-hour pattern, so the text is the same whatever
                // culture the server runs under.
                var rows = _IPartyJoin_UserMapBll.FindListByForeignKeys(ref jqgridparam, keywords, PJ_EntityId) // 注意，这个不是lambda表达式，而是将列表数据变身为另外一个对象
            .Select(entity => new
            {
                Sys_Creater1 = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                  PJ_UserMapId=entity.PJ_UserMapId,
                 UserId=entity.UserId,
                 Status=entity.Status,
                 FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                 Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                 Sys_Creater=entity.Sys_Creater,
                 EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                 EditUserId=entity.EditUserId,
                 IsTemp=entity.IsTemp,
                 IsChecked=entity.IsChecked,
                 IsValid=entity.IsValid,
                 DelFlag=entity.DelFlag,
                 OrderNo=entity.OrderNo,
                 Backup1=entity.Backup1,
                 Backup2=entity.Backup2,
                 Backup3=entity.Backup3,
                 Backup4=entity.Backup4,
                 Backup5=entity.Backup5,
                pj_EntityId=entity.PJ_EntityId!=null? entity.PJ_EntityId:null,
            });
            //输出查询执行时间
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = rows
            };
            // total, page and records come from the grid parameter as updated by the ref call;
            // rows is enumerated during ToJson, which is when the projection runs.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
	    /// 加载自己入党流程Grid数据
	    /// </summary>
	    /// <param name="jqgridparam">jqGrid参数</param>
	    /// <param name="keywords">输入的查询关键字</param>
	    /// <returns></returns>
	    public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string PJ_EntityId, string pJ_UserMapId)
        {
            //查询代码执行时间
            var watch = CommonHelper.TimerStart();
            // Same row shape as ListJsonForGrid, but the rows come from FindSelfUnstartInfo, which
            // receives only the grid parameter and the keywords.
            var rows = _IPartyJoin_UserMapBll.FindSelfUnstartInfo(ref jqgridparam, keywords) // 注意，这个不是lambda表达式，而是将列表数据变身为另外一个对象
            .Select(entity => new
            {
                Sys_Creater1 = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PJ_UserMapId = entity.PJ_UserMapId,
                UserId = entity.UserId,
                Status = entity.Status,
                FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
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
                pj_EntityId = entity.PJ_EntityId != null ? entity.PJ_EntityId : null,
            });
            //输出查询执行时间
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = rows
            };
            // Same total/page/records/costTime/rows envelope as ListJsonForGrid, so a grid reading
            // one can read the other.
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 加载实体
        /// </summary>
        /// <param name="UserId">用户Id</param>
        /// <param name="OrderNo">步骤序号</param>
        /// <returns></returns>
        public ActionResult EntityJsonByOrderNo(string UserId,string OrderNo)

        {
            //查询代码执行时间
            var rows = _IPartyJoin_UserMapBll.FindListByPropertyHql(new string[] { "UserId", "OrderNo" }, new string[] { UserId, OrderNo },
                new string[] { "=", "=" }, "")
                .ToList().Select(entity => new
                {
                    Sys_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                    PJ_UserMapId = entity.PJ_UserMapId,
                    UserId = entity.UserId,
                    Status = entity.Status,
                    FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                    Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                    Sys_Creater1 = entity.Sys_Creater,
                    EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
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
                    BusiEntityId=entity.BusiEntityId,
                    pj_EntityId = entity.PJ_EntityId != null ? entity.PJ_EntityId.PJ_EntityId : Guid.Empty,
                }).FirstOrDefault();
            // The query filters on UserId equal to UserId and OrderNo equal to OrderNo, both
            // passed as strings, and only the first match is projected; with no match rows is null
            // and null is what gets serialized. Unlike the grid actions, Sys_Creater here carries
            // the creator's user name and Sys_Creater1 the raw id, BusiEntityId is included, and
            // pj_EntityId is the linked step's Guid or Guid.Empty rather than the step object.
            return Content(JsonHelper.ToJson(rows));
        }

        /// <summary>
		/// 列表JSON
		/// </summary>
		/// <param name="jqgridparam">jqGrid参数</param>
		/// <param name="KeyWords">输入的查询关键字</param>
		/// <returns></returns>
		public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PJ_EntityId, string PJ_UserMapId)
        {
            //查询代码执行时间
            IList<PartyJoin_UserMap> entities = new List<PartyJoin_UserMap>();
            // A non-empty PJ_UserMapId selects the id lookup and ignores paging and keywords; null
            // and "" both fall through to the keyword and step filter.
            if (PJ_UserMapId != null && PJ_UserMapId != "")
                entities = _IPartyJoin_UserMapBll.FindListById(PJ_UserMapId);
            else
                entities = _IPartyJoin_UserMapBll.FindListByForeignKeys(ref jqgridparam, keywords, PJ_EntityId);
            // Each row carries id and Value for a dropdown, where Value is the user's Guid, plus
            // the same two values under their own property names.
            var rows = entities.Select(entity => new
            {
                id = entity.PJ_UserMapId,// 注意，这个不是lambda表达式，而是将列表数据变身为另外一个对象
                Value = entity.UserId,
                PJ_UserMapId = entity.PJ_UserMapId,
                UserId = entity.UserId,
            });

            // Returns a bare JSON array, without the paging envelope the grid actions use.
            return Content(JsonHelper.ToJson(rows));
        }


        /// <summary>
        /// 获取用户信息的JSON对象
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        [HttpPost]
		[ValidateInput(false)]
		public ActionResult EntityJson(string KeyValue)
        {
            // Holds either the stored record or a blank one; every property read below goes
            // through this variable.
            PartyJoin_UserMap entity = null;
            // An empty KeyValue opens a blank form; a non-empty one must be a Guid string, since
            // Guid.Parse throws FormatException on anything else and nothing in this method
            // catches it.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPartyJoin_UserMapBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A new entity supplies the form defaults: whatever its constructor leaves unset
                // is replaced by the fallbacks below.
                entity = new PartyJoin_UserMap();
             
            }
            // Form defaults: a missing Status or OrderNo becomes 0, missing IsTemp, IsChecked,
            // IsValid and DelFlag become true, missing Backup strings become "", and missing dates
            // become the current server time. Those fallback times use DateTime.ToString() in the
            // server culture, not the yyyy-MM-dd HH:mm:ss pattern used for stored dates, so the
            // two can look different on the same form.
            var entityObj = new
            {

                Sys_Creater1 = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PJ_UserMapId = entity.PJ_UserMapId != Guid.Empty ? entity.PJ_UserMapId : Guid.Empty,
                UserId = entity.UserId != Guid.Empty ? entity.UserId : Guid.Empty,
                Status = !entity.Status.HasValue ? 0 : entity.Status,
                FinishTime =entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo):DateTime.Now.ToString(),
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? entity.Sys_Creater : Guid.Empty,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = entity.EditUserId != Guid.Empty ? entity.EditUserId : Guid.Empty,
                IsTemp = !entity.IsTemp.HasValue ? true : entity.IsTemp,
                IsChecked = !entity.IsChecked.HasValue ? true : entity.IsChecked,
                IsValid = !entity.IsValid.HasValue ? true : entity.IsValid,
                DelFlag = !entity.DelFlag.HasValue ? true : entity.DelFlag,
                OrderNo = !entity.OrderNo.HasValue ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
                pj_EntityId = entity.PJ_EntityId != null ? entity.PJ_EntityId:null,
            };

            // The anonymous object goes to the client as it is, with no JsonMessage wrapper.
            var JsonData = entityObj;
            // Serialized with JsonHelper, while SubmitForm and Delete send JsonMessage.ToString()
            // instead.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 保存表单（新增或编辑）
        /// </summary>
        /// <param name="KeyValue">主键，为空时新增</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin_UserMap formT, string PJ_EntityId)
        {
            // Any exception from loading, copying or saving becomes a Success=false, Code "-1"
            // reply carrying ex.Message, so the caller gets content rather than an error page.
            try
            {

                 // Starts as a new entity; for an edit it is replaced by the stored record, so
                 // fields the form does not copy keep their stored values.
                 PartyJoin_UserMap entity = new PartyJoin_UserMap();
                // Only an exact "" picks the add text; any other value, null included, picks the
                // edit text.
                string pSuccess = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // From here on, null and "" are both treated as "new record".
                if (!string.IsNullOrEmpty(KeyValue))
                {   
                  // A non-empty KeyValue must parse as a Guid; a bad value throws and ends in the
                  // catch block's Code "-1" reply.
                  entity = _IPartyJoin_UserMapBll.LoadFromId(Guid.Parse(KeyValue)); 
                }
                else
                {
                    // A new record gets a fresh Guid here, which the posted id on the next step
                    // can still replace.
                    entity.PJ_UserMapId = Guid.NewGuid() ;
                    

                }
                // A posted non-empty PJ_UserMapId overrides the key for both new and edited
                // records; Guid.Empty leaves the key as it was.
                if (formT.PJ_UserMapId != Guid.Empty) entity. PJ_UserMapId=formT.PJ_UserMapId; 
                // UserId, Status and FinishTime are copied exactly as posted, empty values
                // included, so a form that omits them clears them on edit.
                entity. UserId=formT.UserId; 
                entity. Status=formT.Status; 
                entity. FinishTime=formT.FinishTime; 
                // Creation stamps are set only for new records and edit stamps only for existing
                // ones, both from the server clock and the base controller's CurrentUserId.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    // Server local time, the same clock the other actions use for FinishTime and
                    // Sys_CreateTime.
                    entity.Sys_CreateTime=DateTime.Now;
                    entity.Sys_Creater=CurrentUserId;
                }
                else
                {
                    // Edits leave Sys_CreateTime and Sys_Creater untouched, since the entity came
                    // from storage.
                    entity.EditDate=DateTime.Now;
                    entity.EditUserId=CurrentUserId;
                }
                // Backup1 to Backup5 are overwritten as posted; IsTemp, IsChecked, IsValid,
                // DelFlag and OrderNo are never copied, so an edit keeps their stored values and a
                // new record keeps its constructor values.
                entity.Backup1=formT.Backup1; 
                entity.Backup2=formT.Backup2; 
                entity.Backup3=formT.Backup3; 
                entity.Backup4=formT.Backup4; 
                entity.Backup5=formT.Backup5; 
				// IsNullOrEmpty is called as an extension on the string, the same helper used
				// below as MyExtensions.IsNullOrEmpty; an empty PJ_EntityId clears the step link
				// instead of keeping the old one.
				if (!PJ_EntityId.IsNullOrEmpty())
                {
                   // The step reference is set by loading the PartyJoin_Entity object from its
                   // string id, not by assigning a Guid.
                   entity.PJ_EntityId = _IPartyJoin_EntityBll.LoadFromId(PJ_EntityId);
                }
                else 
                   entity.PJ_EntityId =null;
                // One SaveOrUpdate call covers both the insert path and the update path.
                _IPartyJoin_UserMapBll.SaveOrUpdate(entity);
                // Success reply with Code "1" and the add or edit text chosen at the top.
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = pSuccess,
					};
                // The body is JsonMessage.ToString(), unlike the step actions that pass their
                // message through JsonHelper.ToJson.
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // ex.Message reaches the client after the fixed "操作失败：" prefix.
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message,
                };
                return Content(JsonData.ToString());
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="KeyValues">关键字集合,多个以逗号分隔</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Failures anywhere in the method, including in Split or Guid.Parse, are turned into a
            // Code "-1" reply by the catch block.
            try
            {
                bool hasRefrence = true;
                string pSuccess = "删除失败。";
                // Ids are comma-separated, so "a,b" yields two ids; a null KeyValues throws here,
                // and a trailing comma leaves an empty last entry that fails Guid.Parse.
                string[] _Ids = KeyValues.Split(','); 
                foreach (string _Id in _Ids)
                {
					pSuccess = "有被引用的地方，不能删除。";
				}
                if (hasRefrence)
                {
                    foreach (string _Id in _Ids)
                    {
						 // Ids are deleted one by one in the given order; if one fails to parse or
						 // delete, the ids before it have already been passed to Delete when the
						 // catch block answers.
						 _IPartyJoin_UserMapBll.Delete(Guid.Parse(_Id));
                    }
                    // The success text is set only after every id in the loop has been processed.
                    pSuccess = "删除成功。";
                }
                // Success true, Code "1", with the message left by the code above.
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = pSuccess,
                };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // Failure reply: Success false, Code "-1", and the exception text.
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message,
                };
                return Content(JsonData.ToString());
            }
        }

        /// <summary>
        /// 二级党组织联系人确定一级党组织谈话人阶段，选择谈话人时调用
        /// </summary>
        /// <param name="KeyValue">用户userId</param>
        /// <returns></returns>
        public ActionResult PartyJoin02_ConfirmDeveloper(string KeyValue)
        {
            // Fetches the user's step-2 row by user id string and step number; the reply depends
            // only on its Status and BusiEntityId.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(KeyValue, 2);
            // Status is nullable, so a null Status, like any value other than 0, 1 or 2, matches
            // no case and reaches the bare false at the end.
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Step 2 uses Code "-1" for "not reached", while most later handlers use "-2"
                    // or "0" for the same case.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-1",
                        Message = "入党流程未到此步，您不能录入谈话内容。",
                    };
                    // Each reply is built with JsonHelper.ToJson, so the client receives the
                    // JsonMessage fields as JSON properties.
                    return Content(JsonHelper.ToJson(JsonData));
                //刚进入此阶段
                case 1:
                    // Open step: Success true and Code "1" mean the talk content may be entered.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "可以录入谈话内容",
                    };
                    return Content(JsonHelper.ToJson(JsonData2));
                    //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "-2" here marks a finished step 2, and the text after
                    // "##&##" is the BusiEntityId stored on the row, so splitting the Message on
                    // that marker yields the text and the id.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "-2",
                        Message = "谈话内容已经录入。请查看信息##&##" + entity.BusiEntityId,
                    };
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Reached only for a null Status or a value outside 0 to 2; the body is then the JSON
            // literal false, not a JsonMessage.
            return Content(JsonHelper.ToJson(false));
        }

        /// <summary>
        /// 进入结束阶段
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin02_Finish(string UserId)
        {
            // Any exception from the status update is reported as Code "-1" with the raw
            // ex.Message, without the prefix SubmitForm adds.
            try
            {
                // Passes step 2 and an empty business id, so nothing links the finished step to a
                // business record here.
                _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(UserId, 2, "");
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = false,
                    Code = "1",
                    Message = "确认第二步党组织派人谈话已经结束。",
                };
                // Serialized with JsonHelper.ToJson, like the other step actions.
                return Content(JsonHelper.ToJson(JsonData));
            }
            catch (Exception ex)
            {
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = ex.Message,
                };
                return Content(JsonHelper.ToJson(JsonData));
            }
        }
        /// <summary>
        /// 党组织联系人确定能否发展预备党员
        /// </summary>
        /// <param name="KeyValue">用户userId</param>
        /// <returns></returns>
        public ActionResult PartyJoin03_ConfirmDeveloper(string KeyValue)
        {
            // Same pattern as step 2, on the user's step-3 row.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(KeyValue, 3);
            // A null Status or a value outside 0 to 2 skips all cases and ends in the bare false
            // below.
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // "Not reached" uses Code "-2" from step 3 onward.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能推荐积极分子。",
                    };
                    // The client gets Success false with the "not reached" text.
                    return Content(JsonHelper.ToJson(JsonData));
                //刚进入此阶段
                case 1:
                    //选择性显示本阶段指定的业务表表单
                   var pj01 =new PartyJoin01();
                    // First() throws InvalidOperationException when the user has no PartyJoin01
                    // application, and nothing here catches it, so an open step 3 needs an
                    // existing application record.
                    pj01=  _IPartyJoin01Bll.FindPartyApplyByUserID(KeyValue).First();
                    TimeSpan ts = DateTime.Now - Convert.ToDateTime(pj01.Sys_CreateTime);
                    // Open step: Success true, Code "1", and a prompt to fill in the activist
                    // recommendation form.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "可以填写入党积极分子推荐表",
                    };
                    return Content(JsonHelper.ToJson(JsonData2));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2", with the step row's BusiEntityId after the "##&##"
                    // marker.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经填写入党积极分子推荐表。请查看信息##&##" + entity.BusiEntityId,
                    }; 
                    // Same serialization as the other cases.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Fallback for a null or unknown Status.
            return Content(JsonHelper.ToJson(false));
        }
        /// <summary>
        /// 进入结束阶段
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin03_Finish(string UserId)
        {
            // Errors from the status call become Code "-1" replies with ex.Message.
            try
            {
                // Same finish call as PartyJoin02_Finish, for step 3, again with an empty business
                // id.
                _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(UserId, 3,"");
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = false,
                    Code = "1",
                    Message = "推荐入党积极分子完成。",
                };
                // The reply text confirms the recommendation is finished.
                return Content(JsonHelper.ToJson(JsonData));
            }
            catch (Exception ex)
            {
                // Failure reply: Success false, Code "-1", raw exception text.
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = ex.Message,
                };
                return Content(JsonHelper.ToJson(JsonData));
            }
        }

        /// <summary>
        /// 党组织联系人确定征求意见人选
        /// </summary>
        /// <param name="KeyValue">用户userId</param>
        /// <returns></returns>
        public ActionResult PartyJoin04_ConfirmDeveloper(string KeyValue)
        {
            // Step-4 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(KeyValue, 4);
           // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                    //未进入此阶段
                case 0:
                    // Code "-2" with the step-4 "not reached" text.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能征求党内外群众意见。",
                    };
                    // Returned immediately; nothing is written for a step that is not reached.
                    return Content(JsonHelper.ToJson(JsonData));
                //刚进入此阶段
                case 1:
                      //选择性显示本阶段指定的业务表表单
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "请您填写党内外人员意见。##&##" + entity.PJ_UserMapId,
                    };
                    // Open step 4 appends the row's own PJ_UserMapId, not a BusiEntityId, so the
                    // caller gets the key of the step row to attach opinions to.
                    return Content(JsonHelper.ToJson(JsonData2));
                    //已完成，返回Business实体Guid
                case 2:
                    // Done step also appends PJ_UserMapId, so the same key serves for viewing the
                    // finished opinions.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经征求了党内外群众意见。请查看信息。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" marks the finished state.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Null or unknown Status ends here with JSON false.
            return Content(JsonHelper.ToJson(false));
        }

        /// <summary>
        /// 党组织联系人确认一级上级党委审查合格登记备案
        /// </summary>
        /// <param name="KeyValue">用户userId</param>
        /// <returns></returns>
        public ActionResult PartyJoin05_ConfirmDeveloper(string KeyValue)
        {
            // Steps 5, 6 and 7 send the same three texts; only the step number passed to
            // GetUserMapByOrderNo differs.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(KeyValue, 5);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" and the filing "not reached" text.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能进行上级党委备案。",
                    };
                    // Nothing is written in any case of this handler.
                    return Content(JsonHelper.ToJson(JsonData));
                //刚进入此阶段
                case 1:
                    //选择性显示本阶段指定的业务表表单
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "请您填写确定入党积极分子备案登记表。",
                    };
                    // Open step: a prompt only, with no id attached.
                    return Content(JsonHelper.ToJson(JsonData2));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: the BusiEntityId of the step-5 row follows the "##&##" marker.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经填写了入党积极分子备案登记表。请查看信息。##&##" + entity.BusiEntityId,
                    };
                    // Code "2" for a finished step.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Fallback for a null or unknown Status.
            return Content(JsonHelper.ToJson(false));
        }

        /// <summary>
        /// 一级党组织联系人确认二级上级党委审查合格登记备案
        /// </summary>
        /// <param name="KeyValue">用户userId</param>
        /// <returns></returns>
        public ActionResult PartyJoin06_ConfirmDeveloper(string KeyValue)
        {
            // Step-6 row; replies match step 5 word for word.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(KeyValue, 6);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" with the shared filing "not reached" text.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能进行上级党委备案。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData));
                //刚进入此阶段
                case 1:
                    //选择性显示本阶段指定的业务表表单
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "请您填写确定入党积极分子备案登记表。",
                    };
                    // Open step: prompt only, Code "1".
                    return Content(JsonHelper.ToJson(JsonData2));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: BusiEntityId of the step-6 row after the marker.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经填写了入党积极分子备案登记表。请查看信息。##&##" + entity.BusiEntityId,
                    };
                    // Code "2" for a finished step.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Null or unknown Status gives JSON false.
            return Content(JsonHelper.ToJson(false));
        }
        /// <summary>
        /// 支部书记信息
        /// </summary>
        /// <param name="KeyValue">用户userId</param>
        /// <returns></returns>
        public ActionResult PartyJoin07_ConfirmDeveloper(string KeyValue)
        {
            // Step-7 row; same replies as steps 5 and 6.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(KeyValue, 7);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" with the same text as steps 5 and 6.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能进行上级党委备案。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData));
                //刚进入此阶段
                case 1:
                    //选择性显示本阶段指定的业务表表单
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "请您填写确定入党积极分子备案登记表。",
                    };
                    // Open step: prompt only.
                    return Content(JsonHelper.ToJson(JsonData2));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: BusiEntityId of the step-7 row.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经填写了入党积极分子备案登记表。请查看信息。##&##" + entity.BusiEntityId,
                    };
                    // Code "2" for a finished step.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Fallback JSON false.
            return Content(JsonHelper.ToJson(false));
        }

        /// <summary>
        /// 党组织秘书处理，选择谈话人
        /// </summary>
        /// <param name="KeyValue">用户userId</param>
        /// <returns></returns>
        public ActionResult PartyJoin08_ConfirmDeveloper(string KeyValue)
        {
            // Step-8 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(KeyValue, 8);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" with the inspection-form "not reached" text.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能填写考察登记表。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData));
                //刚进入此阶段
                case 1:
                    // Open step: Code "1" and a prompt for the inspection registration form.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "请您填写确定入党积极分子考察登记表。",
                    };
                    // Code "1" response for status 1.
                    return Content(JsonHelper.ToJson(JsonData2));
                // Status 2 sends exactly the same Success, Code and text as status 1, so for step
                // 8 the caller cannot tell an open step from a finished one by this reply.
                case 2:
                    // Same JsonMessage values as the status 1 reply.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "请您填写确定入党积极分子考察登记表。",
                    };
                    // Code "1" response for status 2.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Null or unknown Status gives JSON false.
            return Content(JsonHelper.ToJson(false));
        }

        /// <summary>
        /// 确定拟发展党员
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult ConfirmIsDeveloper(string UserId)
        {
            // Step-9 row, the step that confirms the proposed member.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 9);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" with the step-9 "not reached" text.
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能确定拟发展党员。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    var p = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 5);
                    TimeSpan ts = DateTime.Now - Convert.ToDateTime(p.FinishTime); //得到的就是两个日期变量的时间间隔
                    // Open step: Success true, Code "1", and the step row's PJ_UserMapId after the
                    // marker.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "可以进行“确定拟发展党员”！##&##" + entity.PJ_UserMapId,
                    };

                    // The open reply is returned after the step-5 row has been loaded.
                    return Content(JsonHelper.ToJson(JsonData2));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the same row id, for viewing.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "确定拟发展党员步骤已经完成。请查看信息。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step 9.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Null or unknown Status gives JSON false.
            return Content(JsonHelper.ToJson(false));
        }

        /// <summary>
        /// 进入结束阶段
        /// 确定拟发展预备党员，并初始化第10步
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin09_Finish(string UserId)
        {
           // Loads the step-9 row that this action completes.
           var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 9);
            // The guard reads PJ_OrderNo from the step definition linked to the row, not the row's
            // own OrderNo; a row with no linked definition makes PJ_EntityId null and this read
            // throws, and nothing here catches it.
            if (entity.PJ_EntityId.PJ_OrderNo != 9)
            {
                // Refused: Code "-2", and no row is changed.
                var JsonData1 = new ZalraRen.Utility.JsonMessage
                {
                    Success = false,
                    Code = "-2",
                    Message = "入党流程不在此步，您不能确定拟发展党员。",
                };
                // Returns before any save when the guard fails.
                return Content(JsonHelper.ToJson(JsonData1));
            }
            else
            {
                // Step 9 is completed directly on the entity, with the server clock as FinishTime,
                // rather than through SetPartyJoinUserMapStatus.
                entity.FinishTime = DateTime.Now;
                // Status 2 is the value the handlers read as finished.
                entity.Status = 2;
                // Step 9 is saved before step 10 is touched; the two saves are separate calls, so
                // if the second one fails, nothing in this method undoes the first.
                _IPartyJoin_UserMapBll.SaveOrUpdate(entity);
                //初始化第10步状态为1
                var entity2 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 10);
                // Step 10 becomes 1 (open), not 2, so PartyJoin10Handler then answers with the
                // form prompt.
                entity2.Status = 1;
                // Saves the newly opened step-10 row.
                _IPartyJoin_UserMapBll.SaveOrUpdate(entity2);

                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = false,
                    Code = "1",
                    Message = "确定拟发展党员流程已经结束。",
                };
                // The completion text follows both saves.
                return Content(JsonHelper.ToJson(JsonData));

            }
        }

        /// <summary>
        /// 党组织联系人确认征求第10步党内外人员意见
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin10Handler(string UserId)
        {
            // Step-10 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 10);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" with the step-10 opinion "not reached" text.
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能征求党内外人员意见。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Open step: the row's PJ_UserMapId after the marker serves as the key for
                    // entering opinions.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "请您填写党内外人员意见。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData2));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the same row id.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // The fallback here returns JSON true, whereas the step 2 to 9 handlers return false.
            return Content(JsonHelper.ToJson(true));
        }

        /// <summary>
        /// 第n步，进行此步骤的人员方才可以调用，调用此方法可以刷新页面并显示下一步已经完成。
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="Step"></param>
        /// <returns></returns>
        public ActionResult StepFinish(string userid,string step)
        {
            // int.Parse throws on a null or non-numeric step and nothing here catches it, so such
            // a request fails instead of returning a JsonMessage. MVC binding matches userid and
            // step to request values regardless of letter case.
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(userid, int.Parse(step), "");
            // Success reply once the status call has returned.
            var JsonData = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "1",
                Message = "成功"
            };
            // Sent with ToString, like SubmitForm and InitialProcesses.
            return Content(JsonData.ToString());
        }


        /// <summary>
        /// 第10步 党组织联系人确认录入党内外人员意见
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin10StatusChanger(string UserId)
        {
            // Fixed to step 10 with an empty business id; it makes the same service call as
            // StepFinish with step "10".
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(UserId, 10, "");
            // Success reply with a fixed text.
            var JsonData = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "1",
                Message = "Okay"
            };
            // Sent through JsonHelper.ToJson.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 根据ORderno和UserId返回对应的ID
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public ActionResult PartyJoin_GetConnectPeopleId(string UserId, int step)
        {
            // step binds as an int; the row's PJ_UserMapId is the value searched for in the
            // relation table below.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, step);

             // First search: a relation whose BusiEntity is the row id; if found, the answer is
             // its MeetActiEntity.
             var Entity_UserMap = _IPBusinessRelationBll.FindListByPropertyHql(new string[] { PBusinessRelation.PropertyNameBusiEntity }, new string[] { entity.PJ_UserMapId.ToString() }, new string[] { "=" }, "").FirstOrDefault();
            // Second search, the reverse direction: a relation whose MeetActiEntity is the row id
            // answers with its BusiEntity. Both queries run even when the first already matched.
            var Entity_Meet = _IPBusinessRelationBll.FindListByPropertyHql(new string[] { PBusinessRelation.PropertyNameMeetActiEntity }, new string[] { entity.PJ_UserMapId.ToString() }, new string[] { "=" }, "").FirstOrDefault();

            // The first search wins. For row id R, a relation (BusiEntity R, MeetActiEntity M)
            // yields M; only if none exists does a relation (MeetActiEntity R, BusiEntity B) yield
            // B; with neither, the error text is sent.
            var msg = Entity_UserMap != null ? Entity_UserMap.MeetActiEntity.ToString() : Entity_Meet != null ? Entity_Meet.BusiEntity.ToString() : "错误：没有实体ID";
            // Success is true when either search matched, while Code stays "1" in every outcome,
            // so callers must read Success.
            var JsonData = new ZalraRen.Utility.JsonMessage
            {
                Success = Entity_UserMap != null || Entity_Meet != null,
                Code = "1",
                Message = msg
            };
            // Message holds either the linked id as text or the error text.
            return Content(JsonHelper.ToJson(JsonData));
          
        }


        /// <summary>
        /// 党组织联系人确定征求第11步拟发展对象备案登记表
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin11Handler(string UserId)
        {
            // Step-11 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 11);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" with the step-11 "not reached" text.
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能填写《确定拟发展对象备案登记表》。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Open step: Code "1" with a prompt to fill in the step-11 registration form.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "1",
                        Message = "请填写《确定拟发展对象备案登记表》。",
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Success true, Code "2", and the step row's PJ_UserMapId.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Any Status other than 0, 1 or 2, null included, gets Code "3" with the row id
            // instead of a bare true or false.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "3",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // This fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }

        /// <summary>
        /// 得到第1、5、10步的完成时间
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult GetEveryTime(string UserId)
        {
            // Loads the user's rows for steps 1, 5 and 10, one lookup each.
            var pj01 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 1);
            // Step 5 is loaded the same way, by user id and step number.
            var pj05 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 5);
            // Step 10 is the third lookup.
            var pj10 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 10);

            // FinishTime is nullable, and its ToString gives "" when it has no value, so an
            // unfinished step comes back as an empty string; set times use the server culture's
            // default text, not the yyyy-MM-dd HH:mm:ss pattern of the grid actions.
            var TimeInfo = new
            {
                FinishTime01 = pj01.FinishTime.ToString(),
                FinishTime05 = pj05.FinishTime.ToString(),
                FinishTime10 = pj10.FinishTime.ToString(),
            };
            // Returns a plain object with the three strings, no JsonMessage.
            return Content(JsonHelper.ToJson(TimeInfo));
        }


        /// <summary>
        /// 判断是否是可以跳转到第十一步添加新的记录
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult CanAddNewPartyJoin11(string UserId)
        {
            // Any PartyJoin11 row with UserOID equal to the given id counts; only the first is
            // fetched.
            var pj11 = _IPartyJoin11Bll.FindListByPropertyHql(new string[] { PartyJoin11.PropertyNameUserOID }, new string[] { UserId }, new string[] { "=" }, "").FirstOrDefault();
            // Success true means no step-11 form exists yet and a new one may be added.
            bool result = pj11 == null ? true : false;
            // Code stays "1" and the text stays "完成" either way, so only Success carries the
            // answer.
            var JsonData = new ZalraRen.Utility.JsonMessage
            {
                Success = result,
                Code = "1",
                Message = "完成"
            };
            // Serialized with JsonHelper.ToJson.
            return Content(JsonHelper.ToJson(JsonData));

        }

        /// <summary>
        /// 得到《确定拟发展对象备案登记表》实体11的Oid
        /// </summary>
        /// <returns></returns>
        public ActionResult GetConfirmDevelopTableOid(string UserId)
        {
            // Same UserOID lookup as CanAddNewPartyJoin11.
            var entity = _IPartyJoin11Bll.FindListByPropertyHql(new string[] {PartyJoin11.PropertyNameUserOID },new string[] { UserId.ToString() },
                new string[] { "="},"").FirstOrDefault();
            // true when the user already has a step-11 form.
            var result = entity == null ? false : true;
            // The form's PartyJoin11OID as text when found, otherwise the error text.
            var msg =  entity == null ? "错误：没有实体ID" : entity.PartyJoin11OID.ToString();
            // Here a found record gets Code "-2" and a missing one Code "1", so Success is the
            // field that tells the two apart.
            if (result)
            {
                // Found: Success true, Code "-2", and the OID as Message.
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = result,
                    Code = "-2",
                    Message = msg
                };
                // Code "-2" reply for a found form.
                return Content(JsonHelper.ToJson(JsonData));

            }
            else
            {
                // Not found: Success false, Code "1", and the error text.
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = result,
                    Code = "1",
                    Message = msg
                };
                // Code "1" reply for a missing form.
                return Content(JsonHelper.ToJson(JsonData));
            }
            
            
        }

        #region 12号

        /// <summary>
        /// Step-12 handler: it only reports state, and status 1 prompts for the record of the
        /// introducers' talk without writing anything.
        /// </summary>
        public ActionResult PartyJoin12Handler(string UserId)
        {
            // Step-12 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 12);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" with the step-12 "not reached" text.
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能记录入党介绍人与拟发展对象谈话。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Open step: Code "1" with a prompt to record the talk.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "1",
                        Message = "请记录入党介绍人与拟发展对象谈话",
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Null or unknown Status: Code "3" with the row id, the same fallback as step 11.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "3",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }
        #endregion

        #region 13号

        /// <summary>
        /// Step-13 handler: when the step is open, one request both writes a PartyJoin13 marker and
        /// calls the service's finish method.
        /// </summary>
        public ActionResult PartyJoin13Handler(string UserId)
        {
            // Step-13 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 13);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // "Not reached" uses Code "0" in this handler.
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "0",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately, before any marker is created.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // New marker record for step 13.
                    var Entity13 = new PartyJoin13();
                    // The marker gets its own fresh key.
                    Entity13.PartyJoin13OID = Guid.NewGuid();
                    // UserId must be a Guid string, or Guid.Parse throws here and nothing in the
                    // method catches it.
                    Entity13.UserID = Guid.Parse(UserId);
                    // FindEntityByGet's UserName is read directly, so the id must name an existing
                    // user.
                    Entity13.UserName = _ITUserBll.FindEntityByGet(Guid.Parse(UserId)).UserName;
                    // Marker starts with CheckMark 0.
                    Entity13.CheckMark = 0;
                    // IDN is taken from the logged-in user, not from the applicant.
                    Entity13.IDN = CurrentLoginUser.IDN; 
                    // Creator stamps record the current user and server time.
                    Entity13.Sys_Creater = CurrentUserId;
                    // Creation time from the server clock.
                    Entity13.Sys_CreateTime = DateTime.Now;
                    // The marker is saved before the finish call, so if PartyJoin13_Finish throws,
                    // the marker stays saved.
                    _IPartyJoin13Bll.SaveOrUpdate(Entity13);
                    // Finish receives the applicant id and the current user id, both as strings.
                    _IPartyJoin13Bll.PartyJoin13_Finish(UserId, CurrentUserId.ToString());
                    // Reply sent once both calls have returned.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    // Code "1" reply after marking.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" and the row id; a second request for a finished step
                    // creates no new marker.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "标记已存在。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Null or unknown Status also gets Code "2", the same code as a finished step.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }
        #endregion

        #region 14号

        /// <summary>
        /// Step-14 handler: when the step is open it calls InitPartyJoin15 on the step-15 service;
        /// no step-14 record is written in this method.
        /// </summary>
        public ActionResult PartyJoin14Handler(string UserId)
        {
            // Step-14 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 14);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "0" for "not reached", like step 13.
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "0",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:            
                    // Receives the applicant id and the current user id as strings; exceptions
                    // from it are not caught here.
                    _IPartyJoin15Bll.InitPartyJoin15(UserId, CurrentUserId.ToString());
                    // Success reply after the step-15 initialization call.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    // Code "1" reply after the call.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: the Message ends in "##&##" with nothing after it, unlike
                    // handlers that append the row id, so a split yields an empty second part.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "标记已存在。##&##",
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // The fallback also ends in a bare "##&##".
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##",
            };
            // Code "2" fallback reply.
            return Content(JsonHelper.ToJson(JsonData3));
        }

        /// <summary>
        /// 判断是否是可以跳转到第十四步添加新的记录
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult CanAddNewPartyJoin14(string UserId)
        {
            // Same rule as CanAddNewPartyJoin11, matching PartyJoin14 rows on UserID.
            var pj14 = _IPartyJoin14Bll.FindListByPropertyHql(new string[] { PartyJoin14.PropertyNameUserID }, new string[] { UserId }, new string[] { "=" }, "").FirstOrDefault();
            // true means no step-14 record exists yet.
            bool result = pj14 == null ? true : false;
            // Only Success varies; Code and Message are fixed.
            var JsonData = new ZalraRen.Utility.JsonMessage
            {
                Success = result,
                Code = "1",
                Message = "完成"
            };
            // Serialized with JsonHelper.ToJson.
            return Content(JsonHelper.ToJson(JsonData));

        }

        /// <summary>
        /// 得到本人情况的数据
        /// </summary>
        /// <returns></returns>
        public ActionResult GetPersonalInfoForPj14(string UserId)
        {
            // Guid.Parse throws on a malformed id; the user's fields are copied as they are,
            // without the date formatting used elsewhere.
            var user = _ITUserBll.FindEntityByGet(Guid.Parse(UserId));
            // Finish times of steps 5 and 10 become server-culture text, or "" when unset.
            var pj05 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 5);
            // Step-10 row, read for its FinishTime only.
            var pj10 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 10);

            // A plain object, not a JsonMessage.
            var PersonalInfo = new
            {
               UserName=user.UserName,
               CalendarBirth=user.CalendarBirth,
               EduBackground=user.EduBackground,
               Gender=user.Gender,
               JoinWorkTime=user.JoinWorkTime,
               Post=user.Post,
               FinishTime05=pj05.FinishTime.ToString(),
               FinishTime10=pj10.FinishTime.ToString(),

            };
            // Serialized with JsonHelper.ToJson.
            return Content(JsonHelper.ToJson(PersonalInfo));
        }


        /// <summary>
        /// 得到考察登记表实体14的Oid
        /// </summary>
        /// <returns></returns>
        public ActionResult GetPj14TableOid(string UserId)
        {
            // First PartyJoin14 record whose UserID matches.
            var entity = _IPartyJoin14Bll.FindListByPropertyHql(new string[] { PartyJoin14.PropertyNameUserID },
                new string[] { UserId.ToString() },
                new string[] { "="}, "").FirstOrDefault();
            // The record's PartyJoin14OID as text when found, otherwise the error text.
            var msg =  entity == null ? "错误：没有实体ID" : entity.PartyJoin14OID.ToString();

            // Success is true even when no record exists; only the Message text distinguishes the
            // two cases.
            var JsonData = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "1",
                Message = msg
            };
            // Serialized with JsonHelper.ToJson.
            return Content(JsonHelper.ToJson(JsonData));
            
        }

        #endregion


        #region 15号

        /// <summary>
        /// Step-15 handler: when the step is open it calls PartyJoin15_Finish with the applicant
        /// and current user ids.
        /// </summary>
        public ActionResult PartyJoin15Handler(string UserId)
        {
            // Step-15 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 15);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" for "not reached" in this handler.
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Exceptions from the finish call are not caught in this action.
                    _IPartyJoin15Bll.PartyJoin15_Finish(UserId, CurrentUserId.ToString());
                    // Success reply after the finish call.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    // Code "1" reply after finishing.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Null or unknown Status: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }


        #endregion


        #region 16

        /// <summary>
        /// Step-16 handler: same shape as step 15, calling PartyJoin16_Finish when the step is
        /// open.
        /// </summary>
        public ActionResult PartyJoin16Handler(string UserId)
        {
            // Step-16 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 16);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Receives the applicant id and the current user id; exceptions propagate.
                    _IPartyJoin16Bll.PartyJoin16_Finish(UserId, CurrentUserId.ToString());
                    // Success reply after the finish call.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    // Code "1" reply after finishing.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }

        #endregion



        #region 17

        /// <summary>
        /// Step-17 handler: it only reports state; status 1 returns a short text and writes
        /// nothing.
        /// </summary>
        public ActionResult PartyJoin17Handler(string UserId)
        {
            // Step-17 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 17);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
             
                    // Open step: Success true, Code "1", no id attached.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "入党志愿书。",
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }

        #endregion


        #region 18

        /// <summary>
        /// Step-18 handler mirrors PartyJoin10Handler: the open reply carries the row id for the
        /// opinion form, and the fallback returns JSON true.
        /// </summary>
        public ActionResult PartyJoin18Handler(string UserId)
        {
            // Step-18 row; GetProbationaryTime reads this same step's FinishTime.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 18);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能征求党内外人员意见。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Open step: Code "1" with the row id after the marker.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "请您填写党内外人员意见。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData2));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Null or unknown Status gives JSON true.
            return Content(JsonHelper.ToJson(true));
        }
        #endregion

        #region 19
        /// <summary>
        /// 党组织联系人选择会商会议主题
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult PartyJoin19_ConfirmDeveloper(string KeyValue)
        {
            // Step-19 row; this handler takes the user id as KeyValue.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(KeyValue, 19);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能关联支部党员大会",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Open step: prompt for the branch meeting record, no id.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "请您填写支部大会接收预备党员会议记录。",
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // The done case reads the first PartyJoin19 row whose UserID equals KeyValue;
                    // Entity is used without a null check, so a finished step 19 with no
                    // PartyJoin19 row throws on the next line.
                    var Entity = _IPartyJoin19Bll.FindListByPropertyHql(new string[] { "UserID" }, new string[] { KeyValue }, new string[] { "="}, "").ToList().FirstOrDefault();

                    // The meeting key Meeting_FK, not the step row id, follows the marker.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经填写了支部大会接收预备党员会议记录。请查看信息。##&##" + Entity.Meeting_FK,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Null or unknown Status gives JSON false.
            return Content(JsonHelper.ToJson(false));
        }
        #endregion

        #region 20


        /// <summary>
        /// 得到《确定拟发展对象备案登记表》
        /// </summary>
        /// <returns></returns>
        public ActionResult PartyJoin20Handler(string UserId)
        {
            // Step-20 row; the replies use the same texts as step 17.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 20);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Open step: Code "1", no id attached.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "入党志愿书。",
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }

        #endregion

        #region 21

        /// <summary>
        /// Step-21 handler: when the step is open it calls PartyJoin21_Finish with the applicant
        /// and current user ids.
        /// </summary>
        public ActionResult PartyJoin21Handler(string UserId)
        {
            // Step-21 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 21);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Exceptions from the finish call are not caught here.
                    _IPartyJoin21Bll.PartyJoin21_Finish(UserId, CurrentUserId.ToString());
                    // Success reply after the finish call.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    // Code "1" reply after finishing.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }



        #endregion

        #region 22

        /// <summary>
        /// Step-22 handler: it only reports state; status 1 returns the filing-form text and writes
        /// nothing.
        /// </summary>
        public ActionResult PartyJoin22Handler(string UserId)
        {
            // Step-22 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 22);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能处理。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Open step: Code "1", no id attached.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "预备党员备案表。",
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }
        #endregion


        #region 23

        /// <summary>
        /// 支部书记确认分配党支部内容
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin23Handler(string UserId)
        {
            // Step-23 row; this handler writes nothing, since the branch itself is written by
            // DistributeParty.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 23);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "0" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "0",
                        Message = "入党流程未到此步，您不能分配党支部。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:                
                    // Status 1 answers with "标记已完成" without any write in this method.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "已经结束了。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }

        /// <summary>
        /// 分配党支部
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="pName"></param>
        /// <param name="pFK"></param>
        /// <returns></returns>
        public ActionResult DistributeParty(string UserId, string pName, string pFK)
        {
            // Both UserId and pFK must be Guid strings; Guid.Parse throws otherwise, and nothing
            // in this action catches it.
            var modifyUser = _ITUserBll.FindEntityByGet(Guid.Parse(UserId));
            // The branch key comes from pFK and the display name from pName, and the two are not
            // checked against each other.
            modifyUser.PartyBranch_FK = Guid.Parse(pFK);
            // Branch name as passed in pName.
            modifyUser.PartyBranchName = pName;
            // The user record is saved before any step status changes.
            _ITUserBll.SaveOrUpdate(modifyUser);
            // One assignment moves two steps: step 23 and then step 24, each with an empty
            // business id; nothing here checks that step 23 is open first.
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(UserId, 23, "");
            // Step 24 is updated right after step 23 in the same request.
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(UserId, 24, "");
            // Success reply after all three writes.
            var JsonData = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "1",
                Message = "成功分配！"
            };
            // Serialized with JsonHelper.ToJson.
            return Content(JsonHelper.ToJson(JsonData));

        }

        #endregion

        #region 25

        /// <summary>
        /// Step-25 handler follows the step-13 pattern: create a PartyJoin25 marker, then call
        /// PartyJoin25_Finish.
        /// </summary>
        public ActionResult PartyJoin25Handler(string UserId)
        {
            // Step-25 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 25);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "0" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "0",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately, before any marker is created.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // New marker record for step 25.
                    var Entity25 = new PartyJoin25();
                    // Fresh key for the marker.
                    Entity25.PartyJoin25OID = Guid.NewGuid();
                    // UserId must be a Guid string, or Guid.Parse throws.
                    Entity25.UserID = Guid.Parse(UserId);
                    // The applicant must exist, since UserName is read directly from the lookup.
                    Entity25.UserName = _ITUserBll.FindEntityByGet(Guid.Parse(UserId)).UserName;
                    // Marker starts with CheckMark 0.
                    Entity25.CheckMark = 0;
                    // IDN from the logged-in user, not the applicant.
                    Entity25.IDN = CurrentLoginUser.IDN;
                    // Creator stamp is the current user.
                    Entity25.Sys_Creater = CurrentUserId;
                    // Creation time from the server clock.
                    Entity25.Sys_CreateTime = DateTime.Now;
                    // Saved before the finish call; a failure in that call leaves the marker in
                    // place.
                    _IPartyJoin25Bll.SaveOrUpdate(Entity25);
                    // Finish receives the applicant id and the current user id as strings.
                    _IPartyJoin25Bll.PartyJoin25_Finish(UserId, CurrentUserId.ToString());
                    // Success reply after both calls.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    // Code "1" reply after marking.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id, and no new marker.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "标记已存在。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }


        #endregion

        #region 预备期超过一年的提示

        /// <summary>
        /// Measures the days since the user's step 18 finished and warns once more than 365 have
        /// passed.
        /// </summary>
        public ActionResult GetProbationaryTime(string UserId)
        {
            // Step 18's FinishTime is the start point of the measured period.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 18);
            // A null FinishTime means step 18 is not finished, which yields Code "-2".
            bool result = (entity.FinishTime == null ? false : true);
            // Only a set FinishTime reaches the day count.
            if (result)
            {
                // TotalDays is fractional: a FinishTime 36 hours ago gives 1.5, and the message
                // then ends in "1.5天".
                TimeSpan ts = DateTime.Now - Convert.ToDateTime(entity.FinishTime); //得到的就是两个日期变量的时间间隔
                // Only strictly more than 365 days triggers the warning: 400 days gives Code "2",
                // while exactly 365.0 still gets the day count with Code "1". Leap years are not
                // treated differently.
                if (ts.TotalDays > 365)
                {
                    // Warning reply: Success true, Code "2".
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = result,
                        Code = "2",
                        Message = "申请人成为预备党员已经超过一年了。",
                    };
                    // Code "2" reply for more than 365 days.
                    return Content(JsonHelper.ToJson(JsonData));
                }
                else
                {
                    // Under the limit: Success true, Code "1", with the raw TotalDays value in the
                    // text.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = result,
                        Code = "1",
                        Message = "申请人成为预备党员已经：" + ts.TotalDays.ToString() + "天",
                    };
                    // Code "1" reply with the day count.
                    return Content(JsonHelper.ToJson(JsonData));
                }
            }
            else
            {
                // No finish time: Success false, Code "-2".
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = result,
                    Code = "-2",
                    Message = "记录不存在！",
                };
                // Code "-2" reply when step 18 has no finish time.
                return Content(JsonHelper.ToJson(JsonData));
            }
        }
        #endregion

        #region 27

        /// <summary>
        /// Step-27 handler: it only reports state; status 1 answers "标记已完成" without writing.
        /// </summary>
        public ActionResult PartyJoin27Handler(string UserId)
        {
            // Step-27 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 27);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "0" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "0",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:                
                    // Open step: Code "1", nothing written.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "标记已存在。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }


        #endregion

        #region 28


        /// <summary>
        /// 支部书记确认关联支部大会
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin28Handler(string UserId)
        {
            // Step-28 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 28);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "-2" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "入党流程未到此步，您不能关联支部大会。",
                    };
                    // Returned immediately for an unreached step.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Open step: Code "1" with the row id, used to link a branch meeting to this
                    // step.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "可以关联“支部大会”！##&##" + entity.PJ_UserMapId,
                    };
                    // Code "1" reply for an open step.
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the same row id.
                    var JsonData3 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "关联支部大会步骤已经完成。请查看信息。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData3));

            }
            // Null or unknown Status gives JSON false.
            return Content(JsonHelper.ToJson(false));
        }

        #endregion

        #region 29

        /// <summary>
        /// 标记组织秘书已经处理好关联支部大会的内容
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin29Handler(string UserId)
        {
            // Step-29 row for the user.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 29);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "0" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "0",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately, before any marker is created.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Step-29 marker, built like the step-13 and step-25 markers.
                    var Entity29 = new PartyJoin29();
                    // Fresh key for the marker.
                    Entity29.PartyJoin29OID = Guid.NewGuid();
                    // UserId must be a Guid string, or Guid.Parse throws.
                    Entity29.UserID = Guid.Parse(UserId);
                    // The applicant must exist, since UserName is read directly from the lookup.
                    Entity29.UserName = _ITUserBll.FindEntityByGet(Guid.Parse(UserId)).UserName;
                    // Marker starts with CheckMark 0.
                    Entity29.CheckMark = 0;
                    // IDN from the logged-in user, not the applicant.
                    Entity29.IDN = CurrentLoginUser.IDN;
                    // Creator stamp is the current user.
                    Entity29.Sys_Creater = CurrentUserId;
                    // Creation time from the server clock.
                    Entity29.Sys_CreateTime = DateTime.Now;
                    // Saved before the finish call, in the same order as step 13.
                    _IPartyJoin29Bll.SaveOrUpdate(Entity29);
                    // Finish receives the applicant id and the current user id.
                    _IPartyJoin29Bll.PartyJoin29_Finish(UserId, CurrentUserId.ToString());
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id, and no new marker.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "标记已存在。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }

        #endregion

        #region 30

        /// <summary>
        /// 标记组织秘书已经处理好拟转转正申请表备案登记表内容
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public ActionResult PartyJoin30Handler(string UserId)
        {
            // Step-30 row; finishing this step also flags the applicant as a member.
            var entity = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(UserId, 30);
            // 0：未进入此阶段，1：刚进入此阶段，2：已完成，返回Business实体Guid，3：正在查看
            switch (entity.Status)
            {
                //未进入此阶段
                case 0:
                    // Code "0" for "not reached".
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "0",
                        Message = "入党流程未到此步，您不能标记状态。",
                    };
                    // Returned immediately, before any write.
                    return Content(JsonHelper.ToJson(JsonData1));
                //刚进入此阶段
                case 1:
                    // Step-30 marker, built like the other marker steps.
                    var Entity30 = new PartyJoin30();
                    // Fresh key for the marker.
                    Entity30.PartyJoin30OID = Guid.NewGuid();
                    // UserId must be a Guid string, or Guid.Parse throws.
                    Entity30.UserID = Guid.Parse(UserId);
                    // The applicant must exist, since UserName is read directly from the lookup.
                    Entity30.UserName = _ITUserBll.FindEntityByGet(Guid.Parse(UserId)).UserName;
                    // Marker starts with CheckMark 0.
                    Entity30.CheckMark = 0;
                    // IDN from the logged-in user.
                    Entity30.IDN = CurrentLoginUser.IDN;
                    // Creator stamp is the current user.
                    Entity30.Sys_Creater = CurrentUserId;
                    // Creation time from the server clock.
                    Entity30.Sys_CreateTime = DateTime.Now;
                    // Marker saved first, then the finish call, then the user update; a failure at
                    // any point leaves the earlier writes in place.
                    _IPartyJoin30Bll.SaveOrUpdate(Entity30);
                    // Finish receives the applicant id and the current user id.
                    _IPartyJoin30Bll.PartyJoin30_Finish(UserId, CurrentUserId.ToString());
                    // The applicant is loaded again to set the member flags.
                    var Entity_user = _ITUserBll.FindEntityByGet(Guid.Parse(UserId));
                    // PartyType "1" is stored on the user record.
                    Entity_user.PartyType = "1";
                    // InitialProcesses refuses to start a new process for a logged-in user whose
                    // IsRPCPartyMem is true, so this flag closes the workflow for that user.
                    Entity_user.IsRPCPartyMem = true;
                    // The user record is saved last.
                    _ITUserBll.SaveOrUpdate(Entity_user);
                    var JsonData = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "1",
                        Message = "标记已完成。",
                    };
                    return Content(JsonHelper.ToJson(JsonData));
                //已完成，返回Business实体Guid
                case 2:
                    // Done step: Code "2" with the row id; the member flags are not written again.
                    var JsonData2 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "标记已存在。##&##" + entity.PJ_UserMapId,
                    };
                    // Code "2" reply for a finished step.
                    return Content(JsonHelper.ToJson(JsonData2));

            }
            // Fallback: Code "2" with the row id.
            var JsonData3 = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "2",
                Message = "已经结束了。##&##" + entity.PJ_UserMapId,
            };
            // The fallback reply is a full JsonMessage.
            return Content(JsonHelper.ToJson(JsonData3));
        }

        #endregion








        /// <summary>
        /// 获取PJ_EntityIdDropDown列表JSON
        /// </summary>
        /// <param name="jqgridparam">jqGrid参数</param>
        /// <param name="KeyWords">输入的查询关键字</param>
        /// <returns></returns>
        public ActionResult PJ_EntityIdListJsonForDdl(JqGridParam jqgridparam, string keywords, string PJ_EntityId)
        {
            //查询代码执行时间

            IList<PartyJoin_Entity> entities = new List<PartyJoin_Entity>();
            // A non-empty PJ_EntityId selects the id lookup; otherwise a keyword search with
            // paging by ref runs, although only the rows, not the updated totals, are returned.
            if (PJ_EntityId != null && PJ_EntityId != "")
                entities = _IPartyJoin_EntityBll.FindListById(PJ_EntityId);
            else
                entities = _IPartyJoin_EntityBll.FindListByKeyWords(ref jqgridparam, keywords);
            //列表转换成下拉 列表
            var rows = entities.Select(entity => new
            {
                id = entity.PJ_EntityId,// 注意，这个不是lambda表达式，而是将列表数据变身为另外一个对象
                Value = entity.PJ_ProcessNum,
                PJ_EntityId = entity.PJ_EntityId,
                PJ_ProcessNum = entity.PJ_ProcessNum
            });

            // Bare JSON array of id/Value pairs, where Value is the step's process number.
            return Content(JsonHelper.ToJson(rows));
        }


        /// <summary>
        /// 进入"入党流程"页面时候执行
        /// </summary>
        /// <returns></returns>
        public ActionResult EnterPartyProcess()
        {
            // These page actions return the default view for their action name with no model.
            return View();
           

        }

        /// <summary>
        /// 进入入党申请
        /// </summary>
        /// <returns></returns>
        public ActionResult JoinParty()
        {
            // Default view with no model.
            return View();
        }

        /// <summary>
        /// 进入"党组织联系人指定人员谈话"时候执行
        /// </summary>
        /// <returns></returns>
        public ActionResult PartyJoin09_ConfirmDeveloper()
        {
            // Takes no parameters; it is a separate action from the step-9 JSON actions.
            return View();
        }

        /// <summary>
        /// 分配党支部页面
        /// </summary>
        /// <returns></returns>
        public ActionResult PartyJoin23_DistributeParty()
        {
            // Default view with no model.
            return View();
        }

        /// <summary>
        /// 关联支部大会页面
        /// </summary>
        /// <returns></returns>
        public ActionResult PartyJoin28_ConnectMeeting()
        {
            // Default view with no model.
            return View();
        }

        /// <summary>
        /// 发展党员总排查登记表页面
        /// </summary>
        /// <returns></returns>
        public ActionResult TotalDevelopTable()
        {
            // Default view with no model.
            return View();
        }

        /// <summary>
        /// 入党人员列表页面
        /// </summary>
        /// <returns></returns>
        public ActionResult UserJoinList()
        {
            // Default view with no model.
            return View();
        }

        /// <summary>
        /// 入党流程明细页面
        /// </summary>
        /// <returns></returns>
        public ActionResult UserMapProcessDetail()
        {
            // Default view with no model.
            return View();
        }

        /// <summary>
        /// 初始化入党流程的所有步骤
        /// </summary>
        /// <param name="KeyValue">用户userId，为空时取当前登录用户</param>
        /// <returns></returns>
        public ActionResult InitialProcesses(string KeyValue)
        {
            //判断——0,导入数据；1，获取id；ps：只有第一次来的用户才会执行insert方法，否则只是查询出数据
            try
            {
                //判断登录用户是不是已经是党员，如果是党员，返回提示信息不需要申请入党
                if (CurrentLoginUser.IsRPCPartyMem == true)
                {
                    // The member check looks at the logged-in user even when KeyValue names
                    // someone else; a member gets Code "-2" and nothing is read or written.
                    var JsonData1 = new ZalraRen.Utility.JsonMessage
                    {
                        Success = false,
                        Code = "-2",
                        Message = "您已经是党员，不需要申请入党。"
                    };
                    // Sent with ToString, like the other replies of this action.
                    return Content(JsonData1.ToString());
                }
                //注：这里会初始化所有步骤的实体。
                //1首先得到这个用户申请入党的历史记录
                IList<PartyJoin_UserMap> Entitys = new List<PartyJoin_UserMap>();
                // Loads every existing row of the target user, ordered by Sys_CreateTime; an empty
                // KeyValue targets the logged-in user.
                Entitys = _IPartyJoin_UserMapBll.FindListByPropertyHql(new string[] { PartyJoin_UserMap.PropertyNameUserId },
                 new string[] { MyExtensions.IsNullOrEmpty(KeyValue) ? CurrentUserId.ToString() : KeyValue }, new string[] { "=" }, " Sys_CreateTime");
                // List of step definitions.
                IList<PartyJoin_Entity> entitys = new List<PartyJoin_Entity>();
                // Every step definition; their count is the number of rows a complete process
                // needs.
                entitys = _IPartyJoin_EntityBll.FindAll().ToList();
                // Rows are rebuilt only when the user has fewer rows than there are definitions.
                // With 30 definitions, a user with 0 rows gets 30 new ones, a user with 12 has
                // those 12 deleted and 30 inserted, and a user with 30 or more is left as is, so
                // repeated calls keep progress.
                if (Entitys.Count < entitys.Count)
                {
                    // Deletion runs only when earlier rows exist.
                    if (Entitys.Count > 0)
                    {
                        foreach (var IDS in Entitys)
                        {
                            // Partial sets are deleted with their progress, so a rebuilt process
                            // always restarts at step 1.
                            _IPartyJoin_UserMapBll.Delete(IDS);
                        }
                    }
                     // One row per definition, in the order FindAll returned them.
                     for (var i = 0; i < entitys.Count; i++)
                    {
                        // New row for one step definition.
                        var entity = new PartyJoin_UserMap();
                        // Fresh key for the row.
                        entity.PJ_UserMapId = Guid.NewGuid();
                        // A non-empty KeyValue must parse as a Guid; a bad value throws after the
                        // deletes above, and the catch reports Code "-1".
                        entity.UserId = MyExtensions.IsNullOrEmpty(KeyValue) ? CurrentUserId : Guid.Parse(KeyValue);
                        // Links the row to its step definition object.
                        entity.PJ_EntityId = entitys[i];
                        // Every row starts as not reached; the check below opens step 1.
                        entity.Status = 0;
                        // The creator is always the logged-in user, even when rows are built for
                        // another user.
                        entity.Sys_Creater = CurrentUserId;
                        // Creation time from the server clock; the lookup above orders by this
                        // field.
                        entity.Sys_CreateTime = DateTime.Now;
                        // OrderNo copies PJ_ProcessNum, the step number the other actions pass as
                        // the step.
                        entity.OrderNo = entitys[i].PJ_ProcessNum;
                              
                        // Only the definition with PJ_ProcessNum 1 starts open with Status 1;
                        // every other row stays 0, so its handler reports the step as not reached.
                        if (entitys[i].PJ_ProcessNum == 1)
                        {
                            // Step 1 becomes open.
                            entity.Status = 1;
                        }
                        // Each row is saved separately; if one save fails, the partial set has
                        // fewer rows than definitions, so the next call rebuilds it.
                        _IPartyJoin_UserMapBll.SaveOrUpdate(entity);
                    }
                }
                // On success the Message carries the target user id, whether or not rows were
                // created.
                var JsonData = new ZalraRen.Utility.JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = MyExtensions.IsNullOrEmpty(KeyValue)? CurrentUserId.ToString() : KeyValue
                };
                // Sent with ToString.
                return Content(JsonData.ToString());

            }
            catch (Exception ex)
            {
                
                    // Failure reply with ex.Message; rows deleted earlier in this call are not
                    // restored here.
                    var JsonData = new ZalraRen.Utility.JsonMessage
                   {
                       Success = false,
                       Code = "-1",
                       Message = "操作失败：" + ex.Message,
                   };
                    // Sent with ToString, like the success reply.
                    return Content(JsonData.ToString());
            }
        }

        /// <summary>
        /// 判断是否能进入该步的入党流程步骤
        /// </summary>
        /// <param name="UserId">用户userId</param>
        /// <returns></returns>
        public ActionResult CheckEnterProcess(string UserId)
        {
            
                //判断登录用户当前人入党的状态 0代表没有相关记录1代表可以进入相关步骤
                //OrderNo代表当前步骤的顺序
                var entity = _IPartyJoin_UserMapBll.CheckEnterProcess(UserId);
                // Only OrderNo and Status of the row chosen by the service are sent;
                // ListJoinPartyUser uses the same service call to show progress.
                var JsonData = new
                {
                    OrderNo = entity.OrderNo,
                    Status = entity.Status,
                };
                // Serialized with JsonHelper.ToJson.
                return Content(JsonHelper.ToJson(JsonData));
              
        }

        /// <summary>
        /// 标记本步骤已经完成
        /// </summary>
        /// <param name="UserId">用户userId</param>
        /// <returns></returns>
        public ActionResult PartyJoin_StatusChanger(string UserId,int currentStep,string busiEntityId)
        {
            // General form of the step finishers, with the step number and business id taken from
            // the request; currentStep is a non-nullable int, so a request without it fails before
            // the method body runs.
            _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(UserId, currentStep, busiEntityId);
            // Success reply once the status call has returned.
            var JsonData = new ZalraRen.Utility.JsonMessage
            {
                Success = true,
                Code = "1",
                Message = "本步骤完成"
            };
            // Serialized with JsonHelper.ToJson.
            return Content(JsonHelper.ToJson(JsonData));

        }

        #region 第3步选择入党积极分子候选人

        /// <summary>
        ///判断登录用户当前人入党的状态 0代表没有相关记录1代表可以进入相关步骤
        /// </summary>
        /// <param name="OrgID">组织ID</param>
        /// <returns></returns>
        public ActionResult ListJoinPartyUser(JqGridParam jqgridparam, string UserName, string OrgID)
        {

            //查询代码执行时间
            var watch = CommonHelper.TimerStart();


            // Holds the page of applicant records returned by the paged query.
            IList<PartyJoin01> Entitys = new List<PartyJoin01>();

            // Three parallel arrays, where position i of the names, values and operators forms one
            // condition.
            string[] _PropertyNames = new string[] { PartyJoin01.PropertyNameCompanyID, PartyJoin01.PropertyNameUserName, PartyJoin01.PropertyNameOrgOID };
            // The company value is always the logged-in user's CompanyID, so the list is limited
            // to that company; UserName and OrgID come from the request.
            string[] _FilterValues = new string[] { CurrentLoginUser.CompanyID.ToString(), UserName, OrgID };
            // UserName is compared with " like" (leading space as written) and the other two with
            // "=".
            string[] _Operators = new string[] { "=", " like", "=" };

            // jqgridparam by ref lets the service fill in the paging totals used in the envelope
            // below.
            Entitys = _IPartyJoin01Bll.FindListByPropertyHql(ref jqgridparam, _PropertyNames, _FilterValues, _Operators);
            // Deferred projection: each row triggers a user lookup and two CheckEnterProcess calls
            // during serialization. Process is text such as "7/30", the current step's OrderNo
            // over a fixed 30.
            var rows = Entitys.Select(entity => new
            {
                Sys_Creater1 = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PartyJoin01OID = entity.PartyJoin01OID,
                UserOID = entity.UserOID,
                UserName = entity.UserName,
                OrgOID = entity.OrgOID,
                OrgName = entity.OrgName,
                ApplyDate = entity.ApplyDate.HasValue ? entity.ApplyDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                PartyID = entity.PartyID,
                PartyName = entity.PartyName,
                IsFinished = entity.IsFinished,
                FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                ApplyForm_FK = entity.ApplyForm_FK,
                PersonalIntro_FK = entity.PersonalIntro_FK,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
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
                PJ_ProcessName = _IPartyJoin_UserMapBll.CheckEnterProcess(entity.UserOID).PJ_EntityId.PJ_ProcessName,
                Process = _IPartyJoin_UserMapBll.CheckEnterProcess(entity.UserOID).OrderNo + "/30"
            });
            //输出查询执行时间
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = rows
            };
            // Same paging envelope as the other grid actions.
            return Content(JsonHelper.ToJson(JsonData));

        }

        #endregion

        /// <summary>
        /// Builds print rows for the given users, keeping only those whose steps 5 and 11 are both
        /// at Status 2.
        /// </summary>
        public ActionResult PrintTotalDevelopTable(string UserOids)
        {
            // Comma-separated user ids; ids that fail the status checks are skipped without any
            // message.
            var oids = UserOids.Split(',');
            // Users that pass both checks, in the order of the input ids.
            IList<ZalraRen.Data.TUser> ewq = new List<ZalraRen.Data.TUser>();
            // Each id costs one or two step lookups before any user is loaded.
            foreach (var id in oids)
            {
                //进入第5步
                var IsGoTo5 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(id, 5).Status;
                //需要满足完成了谈话这一步骤
                if (IsGoTo5 == 2)
                {
                    // Step 11 is checked only for users already past the step-5 test.
                    var IsGoTo11 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(id, 11).Status;
                    //第11步必须已完成，才能打印
                    if (IsGoTo11 == 2)
                       ewq.Add(_ITUserBll.FindEntityByGet(Guid.Parse(id)));
                    else continue;
                }
                else continue;
            }
            // The query is deferred, so the per-user lookups below run while JsonHelper enumerates
            // it.
            var JsonData = from e in ewq
                           select new
                           {
                               // CalendarBirth.Value, both FinishTime.Value reads and
                               // FirstOrDefault().PartyName are taken without null checks, so one
                               // listed user lacking a birth date, a finish time or a PartyJoin05
                               // row makes the whole request throw. PartyJoin21 is the fixed text
                               // "无".
                               UserName = e.UserName,
                               Gender = e.Gender,
                               Peoples = e.Peoples,
                               CalendarBirth = e.CalendarBirth.Value.ToString("yyyy-MM-dd"),
                               EduBackground = e.EduBackground,
                               Post = e.Post,
                               FinishTime05 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(e.TUserOID.ToString(), 5).FinishTime.Value.ToString("yyyy-MM-dd"),
                               PartyJoin05=_IPartyJoin05Bll.FindListByPropertyHql(new string[] { PartyJoin05.PropertyNameUserID }, new string[] { e.TUserOID.ToString() }, new string[] { "="}, "").FirstOrDefault().PartyName,
                               FinishTime11 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(e.TUserOID.ToString(), 11).FinishTime.Value.ToString("yyyy-MM-dd"),
                               PartyJoin21="无"

                           };
            // Serializes the projected rows, which is when their lookups run.
            var jsonAll = JsonHelper.ToJson(JsonData);
          // Returns the JSON array as the response body.
          return Content(jsonAll);

        }

        /// <summary>
        /// 获取用户已完成的入党流程明细
        /// </summary>
        /// <param name="KeyValue">用户userId</param>
        /// <returns></returns>
        public ActionResult GetUserMapProcessDetail(string KeyValue)
        {
            // Holds the user's finished step rows.
            IList<PartyJoin_UserMap> Entitys = new List<PartyJoin_UserMap>();
            // Passes "2", the status the handlers treat as finished, as a string.
            Entitys = _IPartyJoin_UserMapBll.GetUserMapPrpcessDetail(KeyValue, "2");
            // Builds one line per finished step.
            var detail = new StringBuilder();
            // Numbering starts at 1 and follows the order the service returns.
            int index = 1;
            foreach (var item in Entitys)
            {
                // Each line reads "1、<finish time>完成了<step name>;", with the finish time in the
                // server culture's default text; AppendLine adds Environment.NewLine after each
                // line.
                detail.AppendLine(index + "、" + item.FinishTime + "完成了" + item.PJ_EntityId.PJ_ProcessName + ";");
                // Keeps the line numbers consecutive.
                index++;
            }
            // The whole text goes out as one string field.
            var JsonData = new
            {
                ProcessDetail = detail.ToString()
            };
            // Serialized with JsonHelper.ToJson.
            var jsonAll = JsonHelper.ToJson(JsonData);
            // An empty list yields an empty ProcessDetail string.
            return Content(jsonAll);
        }
    }
}
