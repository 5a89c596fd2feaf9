/*
 * Serves PartyJoin21 records to a grid-and-form page as JSON and saves or deletes them. Grid
 * actions hand a JqGridParam to the business layer by reference, which pages the list and fills in
 * the paging totals. The actions then project each entity into a flat anonymous object with
 * formatted dates and a creator name, and serialize it with JsonHelper. EntityJson fills one form
 * from an existing or empty entity, SubmitForm writes posted fields back through SaveOrUpdate, and
 * Delete removes comma-separated ids one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Web.Mvc;

using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
	/// <summary>
	/// MVC controller whose actions all return content strings rather than typed JSON results.
	/// </summary>
	public class PartyJoin21Controller : PublicController
    {
        /// <summary>
        /// Business-layer dependency; every action except EditView dereferences it, so it must be
        /// assigned before a request reaches them.
        /// </summary>
        public IPartyJoin21Bll _IPartyJoin21Bll { get; set; }

        /// <summary>
        /// Returns one page of all records for the grid.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin21OID)
		{	
			// The stopwatch ends when costtime is evaluated. That comes before rows in the
			// initializer, so the reported time covers the query but not the projection or user
			// lookups.
			Stopwatch watch = CommonHelper.TimerStart();

			IList<PartyJoin21> list = null;

            // jqgridparam is passed by ref so the business layer can write total, page and records
            // back, and these are read just below.
            list = _IPartyJoin21Bll.FindListByForeignKeys(ref jqgridparam, keywords);
			// The anonymous object's property names become the JSON keys the grid reads, so
			// renaming one changes the client contract.
			var JsonData = new
			{
				total = jqgridparam.total,
				page = jqgridparam.page,
				records = jqgridparam.records,
				costtime = CommonHelper.TimerEnd(watch),
				rows = (
					from entity in list
					select new
					{
						// An empty Guid means no creator and yields an empty name. Otherwise one
						// user lookup runs per row, so a page of 20 rows makes up to 20 extra
						// calls.
						Sys_CreaterName =entity.Sys_Creater != default(System.Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater ).UserName:"",
					  
					  
						PartyJoin21OID = entity.PartyJoin21OID,
						Title = entity.Title,
						CheckMark = entity.CheckMark,
						PartyJoin21Content = entity.PartyJoin21Content,
						UserID = entity.UserID,
						UserName = entity.UserName,
						IsFinished = entity.IsFinished,
						FinishTime = entity.FinishTime == null?"": Convert.ToDateTime(entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
						IDN = entity.IDN,
						Sys_CreateTime = entity.Sys_CreateTime == null? "": Convert.ToDateTime(entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
						Sys_Creater = entity.Sys_Creater,
						EditDate = entity.EditDate == null? "" : Convert.ToDateTime(entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
				
					}).ToArray()
			};
			// JsonHelper turns the anonymous object into a string, and Content returns it as plain
			// content.
			return Content(JsonHelper.ToJson(JsonData));
		}

        /// <summary>
        /// Same shape as ListJsonForGrid, but the rows come from FindSelfUnstartInfo, so the grid
        /// shows only the current user's unhandled records.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin21OID)
        {
            Stopwatch watch = CommonHelper.TimerStart();

            //加载本人未处理的记录
            IList<PartyJoin21> list = _IPartyJoin21Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Nullable dates become empty strings; others use a 24-hour invariant pattern, so a
            // time of five past two in the afternoon renders as 14:05:00 whatever the server
            // culture.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (
                   from entity in list
                   select new
                   {
                       // Creator name is resolved per row as in the full grid.
                       Sys_CreaterName = entity.Sys_Creater != default(System.Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                       PartyJoin21OID = entity.PartyJoin21OID,
                       Title = entity.Title,
                       CheckMark = entity.CheckMark,
                       PartyJoin21Content = entity.PartyJoin21Content,
                       UserID = entity.UserID,
                       UserName = entity.UserName,
                       IsFinished = entity.IsFinished,
                       FinishTime = entity.FinishTime == null ? "" : Convert.ToDateTime(entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                       IDN = entity.IDN,
                       Sys_CreateTime = entity.Sys_CreateTime == null ? "" : Convert.ToDateTime(entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                       Sys_Creater = entity.Sys_Creater,
                       EditDate = entity.EditDate == null ? "" : Convert.ToDateTime(entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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

                   }).ToArray()
            };
            // Response keys match ListJsonForGrid, so one grid definition can consume either
            // action.
            return Content(JsonHelper.ToJson(JsonData));
        }

		#region Ajax调用返回json
		/// <summary>
		/// 返回所有对象json字符串数组
		/// </summary>
		/// <returns></returns>
		public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin21OID)
		{
			// Replaced on both branches below; the empty list is only a starting value.
			IList<PartyJoin21> list = new List<PartyJoin21>();

			// A non-empty id narrows the result to FindListById; a null or empty id falls back to
			// the paged, keyword-filtered list.
			if (PartyJoin21OID != null && PartyJoin21OID != "")
				list = _IPartyJoin21Bll.FindListById(PartyJoin21OID);
			else
				list = _IPartyJoin21Bll.FindListByForeignKeys(ref jqgridparam, keywords);

			// Each item carries the key and title twice, as id/text and as tagid/tagText, for a
			// remote drop-down.
			var query = from entity in list
						select new
						{
							//远程下拉国际化需要翻译的字段1.主键2.code或者名字3.值的编码(是他们在翻译的时候会用到，缓存的时候用到)
							id = entity.PartyJoin21OID,
							text = entity.Title,
							tagid = entity.PartyJoin21OID,
							tagText = entity.Title
						};
			// Serializes the query directly, so the LINQ projection runs during serialization.
			return Content(JsonHelper.ToJson(query));
		}
		#endregion


		#region Ajax提交
		/// <summary>
		/// ValidateInput(false) turns off ASP.NET request validation, so markup in posted values is
		/// not rejected before the action runs.
		/// </summary>
		[HttpPost]
        [ValidateInput(false)]
		public ActionResult EntityJson(string KeyValue)
		{
			// Returns one record for the edit form, or a blank record when no key is given.
			PartyJoin21 Entity;
			// Guid.Parse throws FormatException on a malformed key, and nothing here catches it.
			if (!string.IsNullOrEmpty(KeyValue))
			{
				Entity = _IPartyJoin21Bll.LoadFromId(Guid.Parse(KeyValue));
			}
			else
			{
				// A blank entity lets the defaults below supply every form field.
				Entity = new PartyJoin21(); 
			}
		 // Null or empty fields are replaced with form defaults. A new record gets a freshly
		 // generated id that is not saved, flags default to true, and missing dates default to the
		 // current time in the server's default format.
		 var o = new
					      {
					//创建者
					 Sys_CreaterName =Entity.Sys_Creater != default(System.Guid) ? _ITUserBll.FindEntityByGet(Entity.Sys_Creater).UserName:"",
					//ID
					PartyJoin21OID = Entity.PartyJoin21OID == default(System.Guid)?System.Guid.NewGuid():Entity.PartyJoin21OID,
					//标题
					Title = Entity.Title == null?"":Entity.Title,
					//标记
					CheckMark = Entity.CheckMark == null?0:Entity.CheckMark,
					//内容
					PartyJoin21Content = Entity.PartyJoin21Content == null?"":Entity.PartyJoin21Content,
					//审批人ID
					UserID = Entity.UserID == default(System.Guid)?default(System.Guid):Entity.UserID,
					//审批人
					UserName = Entity.UserName == null?"":Entity.UserName,
					//是否办结
					IsFinished = Entity.IsFinished == null?true:Entity.IsFinished,
					//审批时间
					FinishTime = Entity.FinishTime == null ? DateTime.Now.ToString() : Convert.ToDateTime(Entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
					//地域
					IDN = Entity.IDN == null?CurrentLoginUser.IDN:Entity.IDN,
					//创建时间
					Sys_CreateTime = Entity.Sys_CreateTime == null ? DateTime.Now.ToString() : Convert.ToDateTime(Entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
					//创建人
					Sys_Creater = Entity.Sys_Creater == default(System.Guid)?default(System.Guid):Entity.Sys_Creater,
					//编辑日期
					EditDate = Entity.EditDate == null ? DateTime.Now.ToString() : Convert.ToDateTime(Entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
					//编辑人
					EditUserId = Entity.EditUserId == default(System.Guid)?default(System.Guid):Entity.EditUserId,
					//是否临时
					IsTemp = Entity.IsTemp == null?true:Entity.IsTemp,
					//是否审核
					IsChecked = Entity.IsChecked == null?true:Entity.IsChecked,
					//是否有效
					IsValid = Entity.IsValid == null?true:Entity.IsValid,
					//是否删除
					DelFlag = Entity.DelFlag == null?true:Entity.DelFlag,
					//序号
					OrderNo = Entity.OrderNo == null?0:Entity.OrderNo,
					//备用1
					Backup1 = Entity.Backup1 == null?"":Entity.Backup1,
					//备用2
					Backup2 = Entity.Backup2 == null?"":Entity.Backup2,
					//备用3
					Backup3 = Entity.Backup3 == null?"":Entity.Backup3,
					//备用4
					Backup4 = Entity.Backup4 == null?"":Entity.Backup4,
					//备用5
					Backup5 = Entity.Backup5 == null?"":Entity.Backup5
				};
			// The default-filled object is what the form receives, not the raw entity.
			var json = JsonHelper.ToJson(o);
			return Content(json);
		}

		/// <summary>
		/// 保存表单(新加、修改)
		/// </summary>
		/// <param name="KeyValue"></param>
		/// <param name="formT"></param>
		/// <returns></returns>
		[HttpPost]
		public ActionResult SubmitForm(string KeyValue, PartyJoin21 formT)
		{
			// Any exception, including a malformed key or a failed save, becomes a failure message
			// rather than an error page.
			try{
				// Replaced by the loaded record when editing; kept, with a new id, when adding.
				PartyJoin21 Entity = new PartyJoin21();
  
				//修改时操作
				string msg = KeyValue == ""?"新增成功。":"编辑成功。";
				//如果KeyValue不为空的情况下
				if (!string.IsNullOrEmpty(KeyValue))
				{
					// Editing starts from the stored record, so fields not copied below keep their
					// saved values.
					Entity = _IPartyJoin21Bll.LoadFromId(Guid.Parse(KeyValue));
				}
				else
				{
					Entity.PartyJoin21OID = System.Guid.NewGuid(); 
				}
				// Only these fields are taken from the posted form; the id, audit and flag fields
				// never come from formT.
				Entity.Title=formT.Title;
				Entity.CheckMark=formT.CheckMark;
				Entity.PartyJoin21Content=formT.PartyJoin21Content;
				Entity.UserID=formT.UserID;
				Entity.UserName=formT.UserName;
				Entity.IsFinished=formT.IsFinished;
				Entity.FinishTime=formT.FinishTime;
				// The region code always comes from the logged-in user, overriding anything
				// posted.
				Entity.IDN=CurrentLoginUser.IDN;
				// An empty key means a new record, which stamps the creator; an edit stamps the
				// editor, so create fields survive edits.
				if (string.IsNullOrEmpty(KeyValue))
				{
					Entity.Sys_CreateTime = DateTime.Now;
					Entity.Sys_Creater = CurrentUserId;
				}
				else
				{
					Entity.EditDate = DateTime.Now;
					Entity.EditUserId = CurrentUserId;
				}
				// Backup fields are copied as posted, including nulls.
				Entity.Backup1=formT.Backup1;
				Entity.Backup2=formT.Backup2;
				Entity.Backup3=formT.Backup3;
				Entity.Backup4=formT.Backup4;
				Entity.Backup5=formT.Backup5;


				// One call handles both insert and update; the business layer decides which.
				_IPartyJoin21Bll.SaveOrUpdate(Entity);

				// Code "1" signals success and "-1" failure, and Success mirrors it.
				var json = new JsonMessage { Success = true, Code = "1", Message = msg };
				return Content(json.ToString());
			}
			catch (Exception e)
			{
				// The exception text is appended to the failure message shown to the client.
				var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
				return Content(json.ToString());
			}
			
		}
		#endregion

		#region Ajax删除(支持批量删除)
		/// <summary>
		/// 删除对象
		/// </summary>
		/// <param name="KeyValues">ID</param>
		/// <returns>json</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // A null KeyValues makes Split throw, which the catch below reports as a failure.
            try
            {
                // Decides whether the delete loop runs; nothing in this method sets it to false.
                bool success = true;

                string msg = "删除失败。";

                // Ids arrive as one comma-separated string, for example "a,b" yields two ids.
                string[] temargetId = KeyValues.Split(new char[] { ',' });

                // Sets the message once per id; the loop has no other effect.
                foreach (string temp in temargetId)
                {
                    // Overwritten further down whenever the deletes run.
                    msg = "有被引用的地方，不能删除。";
                }

                // Deletes proceed in list order.
                if (success)
                {
                    // Each id is parsed and deleted separately, so a malformed id throws midway
                    // and leaves the earlier deletes in place.
                    foreach (string temp in temargetId)
                    {
                        // Guid.Parse throws FormatException on text that is not a Guid.
                        _IPartyJoin21Bll.Delete(Guid.Parse (temp));
                    }
                    // Reached only after every id has been deleted without an exception.
                    msg = "删除成功。";
                }
                //输出json格式最后记得返回
                var json = new JsonMessage { Success = true, Code = "1", Message = msg };
                // Success is reported as true whatever msg holds.
                return Content(json.ToString());
            }
            catch (Exception e)
            {
                // Failure message carries the exception text, as in SubmitForm.
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(json.ToString());
                
            }

        }
		#endregion

		#region 视图功能
		/// <summary>
		/// Renders the edit page; KeyValues is not read here.
		/// </summary>
		public ActionResult EditView(string KeyValues)
		{

			// Returns the default view with no model, so the form's data must come from a separate
			// request.
			return View();
		}
		#endregion

	}
}
