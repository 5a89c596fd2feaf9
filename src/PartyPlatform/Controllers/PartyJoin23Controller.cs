/*
 * Serves PartyJoin23 records as JSON to a paged grid, a dropdown and an edit form, and saves and
 * deletes them, with every data call going through _IPartyJoin23Bll. The three grid actions follow
 * one path: start a timer, run a query that receives jqgridparam by reference, flatten each entity
 * into an anonymous row, then wrap the rows with the paging fields and the elapsed time.
 * EntityJson fills default values for the form, and SubmitForm writes the posted values back.
 * SubmitForm and Delete decide between creating and editing, or which ids to remove, from the key
 * strings. Exceptions in those two actions come back to the client as a JsonMessage with Code "-1"
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
	public class PartyJoin23Controller : PublicController
	{
		#region 属性

		/// <summary>
		/// Business-layer service used by every action here. It is a settable public property that
		/// this class never assigns, so it must be set before any action runs.
		/// </summary>
		public IPartyJoin23Bll _IPartyJoin23Bll { get; set; }

		#endregion

		#region 视图功能方法（Action）
		
		/// <summary>
		/// Grid rows for the keyword search. The partyJoin23OID argument is not read by this
		/// method.
		/// </summary>
		public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords ,string partyJoin23OID )
		{
			var timestart = CommonHelper.TimerStart();
			// jqgridparam is passed by ref so the query can update it; the total, page and records
			// values read at the end come from it after this call.
			var queryData = _IPartyJoin23Bll.FindListByForeignKeys(ref jqgridparam, keywords );
			// Each row with a non-empty Sys_Creater costs one FindEntityByGet call to resolve the
			// creator's name. An empty creator gives "". Nullable dates become "" when they have
			// no value. Otherwise they use a fixed invariant pattern with 24-hour hours, so 3 PM
			// prints as 15.
			var list = queryData.Select(entity=>new { 
				CreaterName = entity.Sys_Creater != null&&entity.Sys_Creater!=Guid.Empty? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
				PartyJoin23OID = entity.PartyJoin23OID,Title = entity.Title,PartyJoin23Content = entity.PartyJoin23Content,UserId = entity.UserId,UserName = entity.UserName,OrderNum = entity.OrderNum,IsFinished = entity.IsFinished,FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),Status = entity.Status,IDN = entity.IDN,StartFlowFlag = entity.StartFlowFlag,IsFlowEnd = entity.IsFlowEnd,Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),Sys_Creater = entity.Sys_Creater,EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),EditUserId = entity.EditUserId,IsTemp = entity.IsTemp,IsChecked = entity.IsChecked,IsValid = entity.IsValid,DelFlag = entity.DelFlag,OrderNo = entity.OrderNo,Backup1 = entity.Backup1,Backup2 = entity.Backup2,Backup3 = entity.Backup3,Backup4 = entity.Backup4,Backup5 = entity.Backup5
            }).ToList();
			// costtime is taken after ToList, so it includes the per-row user lookups.
			var JsonData = new {
					total = jqgridparam.total,
					page = jqgridparam.page,
					records = jqgridparam.records,
					costtime = CommonHelper.TimerEnd(timestart),
					rows = list
			};
			return Content(JsonHelper.ToJson(JsonData));
		}
		/// <summary>
		/// 个人中的获取“待起草活动安排”
		/// </summary>
		/// <param name="jqgridparam"></param>
		/// <param name="keywords"></param>
		/// <param name="partyJoin23OID"></param>
		/// <returns></returns>
		public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin23OID)
		{
			// Same projection and envelope as ListJsonForGrid, but the rows come from
			// FindSelfUnstartInfo instead of the keyword search.
			var timestart = CommonHelper.TimerStart(); var queryData = _IPartyJoin23Bll.FindSelfUnstartInfo(ref jqgridparam, keywords); var list = queryData.Select(entity => new { CreaterName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "", PartyJoin23OID = entity.PartyJoin23OID, Title = entity.Title, PartyJoin23Content = entity.PartyJoin23Content, UserId = entity.UserId, UserName = entity.UserName, OrderNum = entity.OrderNum, IsFinished = entity.IsFinished, FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), Status = entity.Status, IDN = entity.IDN, StartFlowFlag = entity.StartFlowFlag, IsFlowEnd = entity.IsFlowEnd, Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), Sys_Creater = entity.Sys_Creater, EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), EditUserId = entity.EditUserId, IsTemp = entity.IsTemp, IsChecked = entity.IsChecked, IsValid = entity.IsValid, DelFlag = entity.DelFlag, OrderNo = entity.OrderNo, Backup1 = entity.Backup1, Backup2 = entity.Backup2, Backup3 = entity.Backup3, Backup4 = entity.Backup4, Backup5 = entity.Backup5 }).ToList();
			var JsonData = new { total = jqgridparam.total, page = jqgridparam.page, records = jqgridparam.records, costtime = CommonHelper.TimerEnd(timestart), rows = list };
			return Content(JsonHelper.ToJson(JsonData));
		}

		/// <summary>
		/// 获取指定用户的记录
		/// </summary>
		/// <param name="jqgridparam"></param>
		/// <param name="UserId"></param>
		/// <returns></returns>
		public ActionResult GetApplyerList(JqGridParam jqgridparam, string UserId)
		{
			var timestart = CommonHelper.TimerStart();
			// The three arrays are matched by index: property name, value and operator. The result
			// is the single condition UserId = the given UserId.
			var queryData = _IPartyJoin23Bll.FindListByPropertyHql(ref jqgridparam, new string[] { PartyJoin23.PropertyNameUserId }, new string[] { UserId }, new string[] { "=" });
			var list = queryData.Select(entity => new
			{
				CreaterName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
				PartyJoin23OID = entity.PartyJoin23OID,
				Title = entity.Title,
				PartyJoin23Content = entity.PartyJoin23Content,
				UserId = entity.UserId,
				UserName = entity.UserName,
				OrderNum = entity.OrderNum,
				IsFinished = entity.IsFinished,
				FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				Status = entity.Status,
				IDN = entity.IDN,
				StartFlowFlag = entity.StartFlowFlag,
				IsFlowEnd = entity.IsFlowEnd,
				Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				Sys_Creater = entity.Sys_Creater,
				EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
			}).ToList();
			var JsonData = new
			{
				total = jqgridparam.total,
				page = jqgridparam.page,
				records = jqgridparam.records,
				costtime = CommonHelper.TimerEnd(timestart),
				rows = list
			};
			return Content(JsonHelper.ToJson(JsonData));
		}
		
		
		
		/// <summary>
		/// Feeds a dropdown. A non-empty PartyJoin23OID selects lookup by id; otherwise the method
		/// runs the same keyword query as the grid, and only in that case is jqgridparam used.
		/// </summary>
		public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin23OID)
        {
            IList<PartyJoin23> list = new List<PartyJoin23>();
            if (PartyJoin23OID!=null &&PartyJoin23OID != "")
                list = _IPartyJoin23Bll.FindListById(PartyJoin23OID);
            else
                list = _IPartyJoin23Bll.FindListByForeignKeys(ref jqgridparam, keywords);

			// id and name are the pair a dropdown reads. The key and title are repeated under
			// their own names.
			var Jsondata = list.Select(entity => new
			{
				id = entity.PartyJoin23OID,
				name = entity.Title,
				PartyJoin23OID = entity.PartyJoin23OID,
				Title = entity.Title
			}).ToList();
			return Content(JsonHelper.ToJson(Jsondata));
        }
		
		/// <summary>
        /// 取实体
        /// </summary>
        /// <returns></returns>
		[HttpPost]
		[ValidateInput(false)]
		public ActionResult EntityJson(string KeyValue)
		{
            PartyJoin23 entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException on a malformed KeyValue. Nothing here catches
                // it, so the request fails instead of returning JSON.
                entity = _IPartyJoin23Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PartyJoin23();
            }
			// Missing values are replaced so the form always gets a full object. Text fields
			// become "", OrderNum and OrderNo become 0, and the flags become true. IDN falls back
			// to the current user's. An empty key becomes a new Guid, which SubmitForm does not
			// read back. Missing dates use DateTime.Now.ToString(), which follows the current
			// culture rather than the invariant pattern used elsewhere.
			var JsonData = new
			{
				CreaterName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",

				PartyJoin23OID =entity.PartyJoin23OID==Guid.Empty? Guid.NewGuid():entity.PartyJoin23OID,
				Title = entity.Title==null?"":entity.Title,
				PartyJoin23Content = entity.PartyJoin23Content == null ? "" : entity.PartyJoin23Content,
				UserId = entity.UserId==Guid.Empty?Guid.Empty:entity.UserId,
				UserName = entity.UserName==null?"":entity.UserName,
				OrderNum = entity.OrderNum==null?0:entity.OrderNum,
				IsFinished = entity.IsFinished==null?true:entity.IsFinished,
				FinishTime = entity.FinishTime.HasValue? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo):DateTime.Now.ToString(),
				Status = entity.Status==null?"":entity.Status,
				IDN = entity.IDN==null?CurrentLoginUser.IDN:entity.IDN ,
				StartFlowFlag = entity.StartFlowFlag==null?true:entity.StartFlowFlag,
				IsFlowEnd = entity.IsFlowEnd==null?true:entity.IsFlowEnd,
				Sys_CreateTime = entity.Sys_CreateTime.HasValue? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo):DateTime.Now.ToString(),
				Sys_Creater =entity.Sys_Creater==Guid.Empty?Guid.Empty:entity.Sys_Creater,
				EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
				EditUserId =entity.EditUserId==Guid.Empty?Guid.Empty:entity.EditUserId,
				IsTemp = entity.IsTemp==null?true:entity.IsTemp,
				IsChecked = entity.IsChecked==null?true:entity.IsChecked,
				IsValid = entity.IsValid==null?true:entity.IsValid,
				DelFlag = entity.DelFlag==null?true:entity.DelFlag,
				OrderNo = entity.OrderNo==null?0:entity.OrderNo,
				Backup1 = entity.Backup1==null?"":entity.Backup1,
				Backup2 = entity.Backup2==null?"":entity.Backup2,
				Backup3 = entity.Backup3==null?"":entity.Backup3,
				Backup4 = entity.Backup4==null?"":entity.Backup4,
				Backup5 = entity.Backup5 == null ? "" : entity.Backup5
			};
            string json = JsonHelper.ToJson(JsonData);
            return Content(json);
		}
		
		/// <summary>
        /// 提交表单（Action）
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
		public ActionResult SubmitForm(string KeyValue, PartyJoin23 formT)
		{
		    // Any failure below becomes a Code "-1" message, including a bad key, a failed user
		    // lookup or a failed save.
		    try
		    {
				PartyJoin23 entity = new PartyJoin23();
				// The success text is chosen from KeyValue before the entity is loaded. An empty
				// key means an insert.
				string str = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPartyJoin23Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key here. Any key in formT is ignored.
                    entity.PartyJoin23OID = Guid.NewGuid();
                }
				entity.Title=formT.Title;
				entity.PartyJoin23Content=formT.PartyJoin23Content;
				entity.UserId=formT.UserId;
				// UserName is not taken from the form. It is looked up from the user service by
				// UserId, so the stored name always matches that user's record.
				entity.UserName= _ITUserBll.FindEntityByGet(Guid.Parse(formT.UserId.ToString()) ).UserName  ;
				entity.OrderNum=formT.OrderNum;
				entity.IsFinished=formT.IsFinished;
				entity.FinishTime=formT.FinishTime;
				entity.Status=formT.Status;
				// IDN is overwritten with the current user's on both insert and edit.
				entity.IDN = CurrentLoginUser.IDN;
				// Only inserts reset the flow flags to false and stamp the creator. Edits stamp
				// only EditDate and EditUserId, leaving the creation fields as loaded. Fields not
				// copied from formT, such as IsTemp or Backup1, keep their loaded values on edit.
				if (string.IsNullOrEmpty(KeyValue))
				{
					entity.StartFlowFlag = false;
					entity.IsFlowEnd = false;
					entity.Sys_CreateTime = DateTime.Now;
					entity.Sys_Creater = CurrentUserId;
				}
				else
				{
					entity.EditDate = DateTime.Now;
					entity.EditUserId = CurrentUserId;
				}
				// One call covers both cases. The entity is either a loaded record or a fresh one
				// with a new key.
				_IPartyJoin23Bll.SaveOrUpdate(entity);

                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = str;
                // The client reads Success and Code; "1" marks success.
                return Content(jsonMessage.ToString());
		    }
		    catch (Exception ex)
		    {
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                // The exception text is appended to the failure prefix so the client can show the
                // cause.
                return Content(jsonMessage.ToString());
		    }
		}			
		#endregion

		#region 提交数据

		/// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
		[HttpPost]
		public ActionResult Delete(string KeyValues)
		{
		    try
		    {
				bool ResultMsg=true;
				string str="删除失败。";
				// KeyValues is a comma-separated list of Guids; for example, "a,b" yields two ids.
				// Whitespace around an id is not trimmed, so Guid.Parse fails on it.
				var arrKeyValue=KeyValues.Split(',');
				
				// ResultMsg was set to true just above, so the loop runs and str ends as the
				// success text unless an exception occurs.
				if (ResultMsg==true)
				{
					foreach (string subStrValues in arrKeyValue)
		            {
		               // Ids are deleted one at a time in list order. If a later id fails to
		               // parse, the earlier ones have already been passed to Delete.
		               _IPartyJoin23Bll.Delete(Guid.Parse(subStrValues));
		            }
		            str="删除成功。"; 
				}

                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1"; 
                jsonMessage.Message = str;
                return Content(jsonMessage.ToString());
		    }
		    catch (Exception ex)
		    {
                // Any exception, including a null KeyValues at the Split, is returned as a failure
                // message with the exception text.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1"; 
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
		    }
		}
		#endregion
	}
}
