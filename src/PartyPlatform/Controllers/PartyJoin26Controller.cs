/*
 * Serves PartyJoin26 records as JSON to a grid-based page. It offers paged grid lists, a list
 * filtered by user, dropdown items, a single record for an edit form, and save and delete actions.
 * Each read action asks IPartyJoin26Bll for entities, passing JqGridParam by reference so the
 * service can fill in the paging counts. It then projects each entity to an anonymous object, with
 * dates as strings and the creator's name looked up through _ITUserBll, and serializes it with
 * JsonHelper. Write actions answer with a JsonMessage whose Success and Code tell the page whether
 * the operation worked.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{

	/// <summary>
	/// Controller whose service is set by property injection, so _IPartyJoin26Bll must be assigned
	/// before any action runs; _ITUserBll, CurrentLoginUser and CurrentUserId are inherited
	/// members.
	/// </summary>
	public	class PartyJoin26Controller : PublicController
	{
//Class Begin

 
	#region 自定义的属性


		#region 组件注入

		/// <summary>
		/// 属性注入（依赖注入）：ZalraRen.Service.IPartyJoin26Bll
		/// </summary>
		public	IPartyJoin26Bll _IPartyJoin26Bll {get;set;}
	#endregion

	#endregion


		#region UI
	 
		/// <summary>
		/// Returns one grid page of records matching keywords, shaped as total, page, records,
		/// costtime and rows.
		/// </summary>
		public	ActionResult	ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin26OID)
		{
		Stopwatch	stopWatch	= CommonHelper.TimerStart();
		// jqgridparam goes by ref, so the total, page and records that jsonData reads below are
		// the values the service wrote during this query.
		IList< PartyJoin26	> listT = _IPartyJoin26Bll.FindListByForeignKeys( ref jqgridparam, keywords);

		// When Sys_Creater is set, each row costs one extra user lookup; an empty Guid gives an
		// empty creator name. Null dates become "", and other dates use the fixed invariant
		// pattern yyyy-MM-dd HH:mm:ss, so the output does not depend on the server culture.
		var data = listT.Select(
		entity => new {
				F_Creater =   entity.Sys_Creater != Guid.Empty ?   _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName  : "" ,
					PartyJoin26OID = entity.PartyJoin26OID,
						Title = entity.Title,
						CheckMark = entity.CheckMark,
						UserID = entity.UserID,
						UserName = entity.UserName,
						PartyJoin26Content = entity.PartyJoin26Content,
						IsFinished = entity.IsFinished,
						FinishTime = entity.FinishTime==null?"":entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
						IDN = entity.IDN
						,F_CreateDate	= entity.Sys_CreateTime==null?"":entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
						F_CreateUserId	= entity.Sys_Creater,
						F_ModifyDate	= entity.EditDate==null?"":entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
						F_ModifyUserId	= entity.EditUserId,
						IsTemp	= entity.IsTemp,
						IsChecked	= entity.IsChecked,
						IsValid	= entity.IsValid,
						DelFlag=entity.DelFlag,
						OrderNo=	entity.OrderNo
						,Backup1	= entity.Backup1,
						Backup2	= entity.Backup2,
						Backup3	= entity.Backup3,
						Backup4	= entity.Backup4,
						Backup5	= entity.Backup5,
			
				}
			);
		// costtime is read from the stopwatch started at entry, but Select is deferred, so it
		// covers the query and not the row projection.
		var jsonData = new
		{
		    total =	jqgridparam.total,
			page =	jqgridparam.page,
			records = jqgridparam.records,
			costtime= CommonHelper.TimerEnd(stopWatch) ,
			rows  = data
		};
		// Serialization enumerates the deferred Select, so the per-row user lookups run here,
		// after costtime was taken.
		return Content(JsonHelper.ToJson(jsonData)); 
		}
		
		/// <summary>
		/// 根据UserId查询出对应的，申请人信息(根据UserId获取个人申请原因内容主表)
		/// </summary>
		/// <param name="jqgridparam"></param>
		/// <param name="UserId"></param>
		/// <returns></returns>
		public ActionResult	GetApplyerList(JqGridParam jqgridparam, string UserId)
		{
			Stopwatch stopWatch = CommonHelper.TimerStart();
			//注释：创建对应的属性数组与值数组和条件数组
			string[] _PropertyNames = { PartyJoin26.PropertyNameUserID };//对应的属性数组
			// The three arrays are read index by index: entry 0 of each forms the single condition
			// UserID = UserId.
			string[] _values = { UserId };//对应的值数组
			string[] _compares = { "=" };//对应的条件数组

			// Only rows of that one user come back, still paged and counted through jqgridparam.
			IList<PartyJoin26> listT = _IPartyJoin26Bll.FindListByPropertyHql(ref jqgridparam, _PropertyNames, _values, _compares);

			//注释：转换为匿名对象的集合
			var data = listT.Select(
				entity => new
				{
					F_Creater =entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "" ,
                    PartyJoin26OID = entity.PartyJoin26OID,
                    Title = entity.Title,
                    CheckMark = entity.CheckMark,
                    UserID = entity.UserID,
                    UserName = entity.UserName,
                    PartyJoin26Content = entity.PartyJoin26Content,
                    IsFinished = entity.IsFinished,
                    FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    IDN = entity.IDN
						,F_CreateDate	= entity.Sys_CreateTime==null?"":entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
						F_CreateUserId	= entity.Sys_Creater,
						F_ModifyDate	= entity.EditDate==null?"":entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
						F_ModifyUserId	= entity.EditUserId,
						IsTemp	= entity.IsTemp,
						IsChecked	= entity.IsChecked,
						IsValid	= entity.IsValid,
						DelFlag=entity.DelFlag,
						OrderNo=	entity.OrderNo
						,Backup1	= entity.Backup1,
						Backup2	= entity.Backup2,
						Backup3	= entity.Backup3,
						Backup4	= entity.Backup4,
						Backup5	= entity.Backup5,

				}
			);
			var jsonData = new
			{
				total = jqgridparam.total,
				page = jqgridparam.page,
				records = jqgridparam.records,
				costtime = CommonHelper.TimerEnd(stopWatch),
				rows = data
			};
			return Content(JsonHelper.ToJson(jsonData));
		}



		/// <summary>
		/// 获取个人未开始的入党申请信息
		/// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="partyJoin26OID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin26OID)
        {
            Stopwatch stopWatch = CommonHelper.TimerStart();
            // The service picks the rows; the result is shaped exactly like the rows of
            // ListJsonForGrid, so the same grid columns can show it.
            IList<PartyJoin26> listT = _IPartyJoin26Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var data = listT.Select(
            entity => new
            {
                F_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PartyJoin26OID = entity.PartyJoin26OID,
                Title = entity.Title,
                CheckMark = entity.CheckMark,
                UserID = entity.UserID,
                UserName = entity.UserName,
                PartyJoin26Content = entity.PartyJoin26Content,
                IsFinished = entity.IsFinished,
                FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN
                        ,
                F_CreateDate = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                F_CreateUserId = entity.Sys_Creater,
                F_ModifyDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                F_ModifyUserId = entity.EditUserId,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                OrderNo = entity.OrderNo
                        ,
                Backup1 = entity.Backup1,
                Backup2 = entity.Backup2,
                Backup3 = entity.Backup3,
                Backup4 = entity.Backup4,
                Backup5 = entity.Backup5,

            }
            );
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopWatch),
                rows = data
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

		/// <summary>
		/// datagrid用户加载DropDownList
		/// </summary>
		public ActionResult	ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin26OID)
		{
			IList< PartyJoin26 > listT = new List<PartyJoin26>();
			// A non-empty id takes precedence and ignores keywords and paging; null or "" falls
			// back to the paged keyword search.
			if (PartyJoin26OID != null && PartyJoin26OID != "")
				listT = _IPartyJoin26Bll.FindListById(PartyJoin26OID);
			else
				listT = _IPartyJoin26Bll.FindListByForeignKeys( ref jqgridparam, keywords);

			// Each item carries the key under both id and value and the title under both text and
			// label.
			var data = listT.Select(
				entity => new {
					id=entity.PartyJoin26OID,
					text = entity.Title,
					value = entity.PartyJoin26OID,
					label = entity.Title,
				}
				);
			return Content(JsonHelper.ToJson(data));
		}
		
		[HttpPost]
		public	ActionResult	EntityJson(string KeyValue)
		{
			PartyJoin26	entity	=	 null ;
			if (!string.IsNullOrEmpty(KeyValue))
			{
				// Guid.Parse throws FormatException for a malformed key, and this action does not
				// catch it.
				entity = _IPartyJoin26Bll.LoadFromId((Guid.Parse(KeyValue)));
			}
			else
			{
				// An empty key yields a blank entity, so the form opens with the defaults filled
				// in below.
				entity = new PartyJoin26();	
			}
			
			// Nulls are replaced with defaults. For a blank entity the result has a freshly
			// generated PartyJoin26OID, Title "", CheckMark 0, IsFinished true and the logged-in
			// user's IDN. Missing dates fall back to DateTime.Now.ToString(), which follows the
			// current culture rather than the fixed pattern used for stored dates.
			var jsonData = new {
				
F_Creater=(entity.Sys_Creater!=Guid.Empty?_ITUserBll.FindEntityByGet((Guid)entity.Sys_Creater).UserName:""),
				
				PartyJoin26OID=(entity.PartyJoin26OID==Guid.Empty?Guid.NewGuid():entity.PartyJoin26OID),
				
				Title=(entity.Title==null?"":entity.Title),
				
				CheckMark=(entity.CheckMark==null?0:entity.CheckMark),
				
				UserID=(entity.UserID==null?Guid.Empty:entity.UserID),
				
				UserName=(entity.UserName==null?"":entity.UserName),
				
				PartyJoin26Content=(entity.PartyJoin26Content==null?"":entity.PartyJoin26Content),
				
				IsFinished=(entity.IsFinished==null?true:entity.IsFinished),
				
				FinishTime=(entity.FinishTime==null?DateTime.Now.ToString():entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
				
				IDN=(entity.IDN==null?CurrentLoginUser.IDN:entity.IDN),
				F_CreateDate	= (entity.Sys_CreateTime==null?DateTime.Now.ToString():entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
				F_CreateUserId	= (entity.Sys_Creater==null?Guid.Empty:(Guid)entity.Sys_Creater),
				F_ModifyDate	= (entity.EditDate==null?DateTime.Now.ToString():entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
				F_ModifyUserId	= (entity.EditUserId==null?Guid.Empty:(Guid)entity.EditUserId),
				IsTemp	= (entity.IsTemp==null?true:entity.IsTemp),
				IsChecked	= (entity.IsChecked==null?true:entity.IsChecked),
				IsValid	= (entity.IsValid==null?true:entity.IsValid),
				DelFlag	= (entity.DelFlag==null?true:entity.DelFlag),
				OrderNo	= (entity.OrderNo==null?0:entity.OrderNo),
				Backup1	= (entity.Backup1==null?"":entity.Backup1),
				Backup2	= (entity.Backup2==null?"":entity.Backup2),
				Backup3	= (entity.Backup3==null?"":entity.Backup3),
				Backup4	= (entity.Backup4==null?"":entity.Backup4),
				Backup5	= (entity.Backup5==null?"":entity.Backup5),
			};
			string json = JsonHelper.ToJson(jsonData);
			return Content(json);
		}


		/// <summary>
		/// ValidateInput(false) lets posted fields containing markup pass request validation; formT
		/// is bound from the posted form fields.
		/// </summary>
		[HttpPost]
		[ValidateInput(false)]
		public	ActionResult	SubmitForm(string KeyValue,PartyJoin26 formT)
		{
			try
			{
	    		PartyJoin26	entity = new PartyJoin26();
				// The success message is chosen up front, from whether a key was given.
				string errorCode= string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

				if (!string.IsNullOrEmpty(KeyValue))
				{
					// Editing loads the stored entity, so only the fields assigned below change,
					// and IsTemp, IsChecked, IsValid, DelFlag and OrderNo keep their stored
					// values.
					entity = _IPartyJoin26Bll.LoadFromId((Guid.Parse(KeyValue))); ;
				}
				else
				{
					// A new record gets its key here rather than from the form.
					entity.PartyJoin26OID = Guid.NewGuid();
				}

				entity.Title=	formT.Title;
				entity.CheckMark=	formT.CheckMark;
				entity.UserID=	formT.UserID;
				// UserName is not taken from the form but looked up from UserID through the user
				// service, so a UserID with no matching user fails the whole save.
				entity.UserName = _ITUserBll.FindEntityByGet((Guid.Parse(formT.UserID.ToString()))).UserName;
				entity.PartyJoin26Content=	formT.PartyJoin26Content;
				entity.IsFinished=	formT.IsFinished;
				entity.FinishTime=	formT.FinishTime;
				// IDN always comes from the logged-in user, replacing any stored value on edit.
				entity.IDN =CurrentLoginUser.IDN;
				if (string.IsNullOrEmpty(KeyValue))
				{
					// Creation stamps are set only for new records and edit stamps only for
					// existing ones, so an edit leaves Sys_CreateTime unchanged.
					entity.Sys_CreateTime = DateTime.Now;
					entity.Sys_Creater = CurrentUserId;
				}
				else
				{
					entity.EditDate = DateTime.Now;
					entity.EditUserId = CurrentUserId;
				}
				entity.Backup1=	formT.Backup1;
				entity.Backup2=	formT.Backup2;
				entity.Backup3=	formT.Backup3;
				entity.Backup4=	formT.Backup4;
				entity.Backup5=	formT.Backup5;

				// One call both inserts new entities and updates loaded ones.
				_IPartyJoin26Bll.SaveOrUpdate(entity);


				JsonMessage		model= new JsonMessage {Success = true, Code="1", Message=errorCode };
				return            Content(model.ToString());

			}
			catch (Exception ex)
			{
				// Any failure, such as a bad key, a failed user lookup or a failed save, returns
				// Success false with Code -1 and the exception message appended.
				var	model = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
				return            Content(model.ToString());
			}

		}

		[HttpPost]
		public ActionResult Delete(string KeyValues)
		{

			try
			{
				bool sign = true;
				string errorCode = "删除失败。";

				// KeyValues is a comma-separated key list: "a,b" gives two ids, and "" gives one
				// empty id that Guid.Parse rejects. A null KeyValues throws inside the try and is
				// reported as a failure.
				string[]    idset	= KeyValues.Split(',');
				foreach (var    id	in    idset	)
				{
					errorCode= "有被引用的地方，不能删除。";
				 }

				if (sign)
				{
				foreach (var    id	in    idset	)
					{
					   // Ids are deleted one at a time; if a later id fails to parse or delete,
					   // the catch reports failure while the earlier ids stay deleted.
					   _IPartyJoin26Bll.Delete(Guid.Parse(id));
					} 
				  errorCode = "删除成功。";
				}

				// Reached only after every id was deleted, with the message set to the success
				// text.
				JsonMessage    model	= new JsonMessage {Success = true, Code="1", Message=errorCode };
				return            Content(model.ToString());
			}
			catch (Exception ex)
			{
				JsonMessage    model = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
				return            Content(model.ToString());
			}
		}


		#endregion

//Class End
	}
}
