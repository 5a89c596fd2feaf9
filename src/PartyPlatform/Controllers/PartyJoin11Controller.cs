/*
 * Serves one record type to a web grid and form as JSON: two paged listings, a dropdown source, a
 * single-record load, a save and a batch delete, plus the page view. All data goes through the
 * injected business-layer interfaces. The listings format nullable times as fixed invariant
 * strings and look up each creator's user name row by row. Loading and saving share one key rule:
 * an empty KeyValue means a new record; otherwise the string is parsed as a Guid and that record
 * is loaded. Save and delete reply with a JsonMessage whose Code is "1" on success and "-1" on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Script.Serialization;
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Security.Cryptography;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Besides its own two properties, the actions use _ITUserBll, CurrentLoginUser and
    /// CurrentUserId, which are not declared here and so must come from the base controller.
    /// </summary>
    public class PartyJoin11Controller : PublicController
    {
        /// <summary>
        /// Public settable properties, so they are filled from outside the class; every action
        /// dereferences them without a null check, so they must be set before any request runs.
        /// </summary>
        public IPartyJoin11Bll _IPartyJoin11Bll { get; set; }
        /// <summary>
        /// Used only in EntityJson, to turn a user's CompanyID into an organization name.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
		#region 获取数据
        
        /// <summary>
        /// Builds the jqGrid payload from the filtered, paged list. The partyJoin11OID argument is
        /// not read.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin11OID)
        {
            // Started before the query so that costtime in the reply covers both the query and the
            // row projection.
            var watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, so the call can write back the paging totals that are
            // read into the reply below.
            IList<PartyJoin11> queryData = _IPartyJoin11Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each row with a non-empty creator triggers its own user lookup, so a page of 20 such
            // rows makes 20 extra calls. Null times become "" rather than null, and set ones use a
            // fixed invariant pattern, so 9:05 in the evening is written as 21:05:00 whatever the
            // server culture.
            var jsonData = queryData.Select(entity => new
            {
                Sys_Creater_Text = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
				
                entity.PartyJoin11OID,
				entity.Title,
        entity.UserOID,
        entity.UserName,
        entity.OrgOID,
        entity.OrgName,
        entity.TeacherOID,
        entity.TeacherName,
        ApplyTime = !entity.ApplyTime.HasValue ? "" : entity.ApplyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
        PositiveTime = !entity.PositiveTime.HasValue ? "" : entity.PositiveTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
        DevelopTime = !entity.DevelopTime.HasValue ? "" : entity.DevelopTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				entity.PartySuggestion,
				entity.TeacherSuggestion,
        MeetingTime = !entity.MeetingTime.HasValue ? "" : entity.MeetingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				entity.MeetingPeople,
				entity.MeetingSuggestion,
		entity.IsFinished,
        FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				entity.Status,
		entity.IDN,
		entity.StartFlowFlag,
		entity.IsFlowEnd,
        Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				entity.Sys_Creater,
        EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				entity.EditUserId,
		entity.IsTemp,
		entity.IsChecked,
		entity.IsValid,
		entity.DelFlag,
		entity.OrderNo,
				entity.Backup1,
				entity.Backup2,
				entity.Backup3,
				entity.Backup4,
				entity.Backup5

            }).ToList();
			// The keys total, page, records and rows match what jqGrid reads; costtime is an extra
			// field holding the elapsed time.
			var jsonData1 = new 
			{
					total = jqgridparam.total,
					page = jqgridparam.page,
					records = jqgridparam.records,
					costtime = CommonHelper.TimerEnd(watch),
					rows = jsonData
			};
            // JsonHelper output is sent with Content rather than Json, so the serializer and
            // content type are those of the helper and Content.
            return Content(JsonHelper.ToJson(jsonData1));
        }
        
        /// <summary>
        /// 获取当前用户可见的未发起的入党申请流程
        /// </summary>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin11OID)
        {
            var watch = CommonHelper.TimerStart();
            // Same projection and paging as ListJsonForGrid; only the query differs, using
            // FindSelfUnstartInfo instead of the foreign-key filter.
            IList<PartyJoin11> queryData = _IPartyJoin11Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Kept field for field identical to the ListJsonForGrid projection, so one grid
            // definition can read either listing.
            var jsonData = queryData.Select(entity => new
            {
                Sys_Creater_Text = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",

                entity.PartyJoin11OID,
                entity.Title,
                entity.UserOID,
                entity.UserName,
                entity.OrgOID,
                entity.OrgName,
                entity.TeacherOID,
                entity.TeacherName,
                ApplyTime = !entity.ApplyTime.HasValue ? "" : entity.ApplyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PositiveTime = !entity.PositiveTime.HasValue ? "" : entity.PositiveTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                DevelopTime = !entity.DevelopTime.HasValue ? "" : entity.DevelopTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.PartySuggestion,
                entity.TeacherSuggestion,
                MeetingTime = !entity.MeetingTime.HasValue ? "" : entity.MeetingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.MeetingPeople,
                entity.MeetingSuggestion,
                entity.IsFinished,
                FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.EditUserId,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.Backup1,
                entity.Backup2,
                entity.Backup3,
                entity.Backup4,
                entity.Backup5

            }).ToList();


            // Read after the query and projection, so the paging fields hold the values the by-ref
            // call left in jqgridparam.
            var jsonData1 = new 
			{
					total = jqgridparam.total,
					page = jqgridparam.page,
					records = jqgridparam.records,
					costtime = CommonHelper.TimerEnd(watch),
					rows = jsonData
			};
            return Content(JsonHelper.ToJson(jsonData1));
        }
		
		//绑定下拉列表
		public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin11OID)
        {
            // A non-empty PartyJoin11OID selects the by-id lookup; null or "" falls back to the
            // paged, keyword-filtered list, which still updates jqgridparam though the totals are
            // not returned.
            IList<PartyJoin11> queryData = new List<PartyJoin11>();
            if (PartyJoin11OID != null && PartyJoin11OID != "")
                queryData = _IPartyJoin11Bll.FindListById(PartyJoin11OID);
            else
             //总数
            queryData = _IPartyJoin11Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each item carries its id and title twice: once under the entity's own names and once
            // as id/text, the pair commonly read by dropdown widgets.
            var jsonData = queryData.Select(entity => new
            {
                entity.PartyJoin11OID,
                entity.Title,
                id = entity.PartyJoin11OID,
                text = entity.Title
            }).ToList();
            return Content(JsonHelper.ToJson(jsonData));          
        }

        #endregion
		
		#region 提交数据
        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // There is no try/catch here, so a KeyValue that is not a valid Guid makes Guid.Parse
            // throw out of the action.
            PartyJoin11 entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPartyJoin11Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PartyJoin11();
            }

            // Computed before the anonymous object so the creator lookup runs once. A new entity's
            // Sys_Creater is expected to be Guid.Empty, which gives "".
            string Sys_Creater_Text = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "";
            // Sends defaults for a blank form. A new record gets a fresh Guid each call, null
            // strings become "", null flags become true, OrderNo becomes 0 and IDN falls back to
            // the logged-in user's. Null times become DateTime.Now.ToString(), which uses the
            // current culture's default format, while stored times use the fixed pattern.
            // UserName_Text chains two lookups: the user by UserOID, then the organization by that
            // user's CompanyID, and reads its OrgName.
            var jsondata = new
            {
				Sys_Creater_Text = Sys_Creater_Text,
				
                PartyJoin11OID = entity.PartyJoin11OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin11OID,
				Title = entity.Title == null ? "" : entity.Title,
UserOID = entity.UserOID == Guid.Empty ? Guid.Empty : entity.UserOID,
UserName =entity.UserName == null ? "" :entity.UserName,
OrgOID = entity.OrgOID == Guid.Empty ? Guid.Empty : entity.OrgOID,
OrgName =entity.OrgName == null ? "" :entity.OrgName,
TeacherOID = entity.TeacherOID == Guid.Empty ? Guid.Empty : entity.TeacherOID,
TeacherName =entity.TeacherName == null ? "" :entity.TeacherName,
ApplyTime = (entity.ApplyTime != null ? entity.ApplyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()),
PositiveTime = (entity.PositiveTime != null ? entity.PositiveTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()),
DevelopTime = (entity.DevelopTime != null ? entity.DevelopTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()),
PartySuggestion =entity.PartySuggestion == null ? "" :entity.PartySuggestion,
TeacherSuggestion =entity.TeacherSuggestion == null ? "" :entity.TeacherSuggestion,
MeetingTime = (entity.MeetingTime != null ? entity.MeetingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()),
MeetingPeople =entity.MeetingPeople == null ? "" :entity.MeetingPeople,
MeetingSuggestion =entity.MeetingSuggestion == null ? "" :entity.MeetingSuggestion,
IsFinished = entity.IsFinished == null ? true : entity.IsFinished,
FinishTime = (entity.FinishTime != null ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()),
Status =entity.Status == null ? "" :entity.Status,
IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
Sys_CreateTime = (entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()),
Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
EditDate = (entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()),
EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
IsValid = entity.IsValid == null ? true : entity.IsValid,
DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
				Backup1 =entity.Backup1 == null ? "" :entity.Backup1,
				Backup2 =entity.Backup2 == null ? "" :entity.Backup2,
				Backup3 =entity.Backup3 == null ? "" :entity.Backup3,
				Backup4 =entity.Backup4 == null ? "" :entity.Backup4,
				Backup5 =entity.Backup5 == null ? "" :entity.Backup5

				,
				UserName_Text = entity.UserOID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(_ITUserBll.FindEntityByGet(entity.UserOID).CompanyID).OrgName
            };
            // Serialized to a string first, then returned as plain content like the other actions.
            string tjsondata = JsonHelper.ToJson(jsondata);
            return Content(tjsondata);
			
        }
		
		/// <summary>
        /// 提交表单
        /// </summary>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin11 formT)
        {
            // Any exception in loading, parsing or saving is caught below and turned into a Code
            // "-1" reply rather than an error page.
            try
            {
                PartyJoin11 entity = new PartyJoin11();
                // Chosen from KeyValue before loading, so the message reports add or edit by
                // whether a key was sent, not by whether the load found a record.
                string Info = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

				if (!string.IsNullOrEmpty(KeyValue))
                {
                    // For an edit, the stored entity is loaded so that the fields not copied from
                    // the form keep their saved values.
                    entity = _IPartyJoin11Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
					// A new record takes its id here; the id sent by EntityJson's form is not
					// used, because formT.PartyJoin11OID is never read.
					entity.PartyJoin11OID = Guid.NewGuid();
                }

                // Only the fields below are taken from the form. EditDate, EditUserId, IsTemp,
                // IsChecked, IsValid, DelFlag and OrderNo are never assigned, so an edit keeps
                // their stored values and a new record keeps the constructor's.
                entity.Title = formT.Title;
                entity.UserOID = formT.UserOID;
                entity.UserName = formT.UserName;
                entity.OrgOID = formT.OrgOID;
                entity.OrgName = formT.OrgName;
                entity.TeacherOID = formT.TeacherOID;
                entity.TeacherName = formT.TeacherName;
                entity.ApplyTime = formT.ApplyTime;
                entity.PositiveTime = formT.PositiveTime;
                entity.DevelopTime = formT.DevelopTime;
                entity.PartySuggestion = formT.PartySuggestion;
                entity.TeacherSuggestion = formT.TeacherSuggestion;
                entity.MeetingTime = formT.MeetingTime;
                entity.MeetingPeople = formT.MeetingPeople;
                entity.MeetingSuggestion = formT.MeetingSuggestion;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                entity.Status = formT.Status;
                // IDN is taken from the logged-in user on every save, edits included, never from
                // the form.
                entity.IDN = CurrentLoginUser.IDN;
                // Creation-only fields: a new record starts with StartFlowFlag and IsFlowEnd false
                // and records its creation time and creator. An edit leaves all four as stored.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
 
                //保存
                _IPartyJoin11Bll.SaveOrUpdate(entity);
				
				
				
				// The reply is the JsonMessage rendered with its ToString, sent as content.
				var jsonDatasuccess = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = Info
                };
				
                return Content(jsonDatasuccess.ToString());
            }
            catch (Exception ex)
            {
				// The exception text is appended after the fixed failure prefix and returned to
				// the client.
				var jsonDataerr = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(jsonDataerr.ToString());               
            }
        }
		
        #endregion
		
		#region 删除数据

		/// <summary>
		/// Takes comma-separated Guid strings. For example, "a1…,b2…" is split into two items and
		/// each is deleted in turn.
		/// </summary>
		[HttpPost]
		public ActionResult Delete(string KeyValues)//删除
        {
			// A null KeyValues makes Split throw, and an empty string splits into one empty item
			// that Guid.Parse rejects; both end in the catch below with Code "-1".
			try
            {
				bool DeleteLink = true;
                string Msg = "删除失败。";
                string[] arry = KeyValues.Split(',');
                foreach (string item in arry)
                {
                    Msg = "有被引用的地方，不能删除。";
                } 
                if (DeleteLink)
                {
                    foreach (string item in arry)
                    {
                        // Deletes run one by one, so if a later item fails to parse or delete, the
                        // deletes issued for earlier items in the loop have already gone through
                        // before the error reply is sent.
                        _IPartyJoin11Bll.Delete(Guid.Parse(item));
                    }
					Msg = "删除成功。";
                }

                var jsonDatasuccess = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = Msg
                };
                return Content(jsonDatasuccess.ToString());
            }
            catch (Exception ex)
            {
				// Same failure shape as SubmitForm: Success false, Code "-1" and the exception
				// message after the fixed prefix.
				var JsonDataErr = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(JsonDataErr.ToString());               
            }
		}
        #endregion
        
        #region 页面        
        /// <summary>
        /// Returns the view for this action, with no model passed.
        /// </summary>
        public ActionResult PartyJoin11Table()
        {
            return View();
        }
        #endregion
    }
}
