/*
 * Serves the JSON behind a grid, a dropdown and an edit form for PFeeUsage records, and saves and
 * deletes them, writing every response as raw JSON text through Content. The list actions pass a
 * JqGridParam by ref into the _IPFeeUsageBll query and then read its total, page and records back
 * into the reply, so those paging values come from the query call. EntityJson fills the form, with
 * defaults for a new record, and SubmitForm saves what the form posts back. SubmitForm and Delete
 * catch any exception and answer with a JsonMessage instead of failing the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Diagnostics;
using ZalraRen.Service;
using System.Globalization;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Each action returns a string body built by JsonHelper.ToJson or JsonMessage.ToString rather
    /// than a JsonResult, so callers receive text they must parse as JSON.
    /// </summary>
    public class PFeeUsageController : PublicController
    {

		/// <summary>
		/// Every read, save and delete in this controller goes through this service; if it is never
		/// assigned, each call on it throws, and only SubmitForm and Delete turn that into an error
		/// message.
		/// </summary>
		public IPFeeUsageBll _IPFeeUsageBll { get; set; }

		#region 列表

		/// <summary>
        /// 返回实体列表的Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="pFeeUsageOID"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pFeeUsageOID)
        {
            // The stopwatch runs through the query and the creator lookups, and the elapsed value
            // is sent to the client as costint.
            Stopwatch timer = CommonHelper.TimerStart();
            // The query gets jqgridparam by ref; total, page and records are read from it only
            // after this call, so the reply carries whatever paging values the query left there.
            IList<PFeeUsage> list = _IPFeeUsageBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var query = from entity in list
                        select new
                        {
                            // Each row with a creator makes its own user lookup for the display
                            // name, so a page of 20 rows costs up to 20 extra calls; an empty Guid
                            // gives an empty string and no lookup.
                            Sys_Creater_FK = (entity.Sys_Creater==default(Guid))?"":_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            entity.PFeeUsageOID,
                            entity.Title,
                            entity.OrgName,
                            entity.OrgID,
                            entity.Reason,
                            entity.UsagePlan,
                            entity.ApplyMoney,
                            entity.ApproveMoney,
                            entity.PMeeting_FK,
                            entity.MeetingName,
                            entity.Remarks,
                            entity.Status,
                            entity.IDN,
                            entity.StartFlowFlag,
                            entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.EditUserId,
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
                        };
            // The total, page, records and rows names form the reply shape the grid reads;
            // renaming any of them changes what the client receives.
            var jsonData = new
            {
                total = jqgridparam.total,         //总页数
                page = jqgridparam.page,           //当前页码
                records = jqgridparam.records,     //总记录数
                costint = CommonHelper.TimerEnd(timer),
                rows = query
            };

           // The anonymous object is serialized as a whole, and the dates inside it are already
           // strings in the invariant yyyy-MM-dd HH:mm:ss form.
           return    Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 返回用户查询列表的Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="pFeeUsageOID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pFeeUsageOID)
        {
            Stopwatch timer = CommonHelper.TimerStart();
            // Same projection and reply shape as ListJsonForGrid; only the row source differs,
            // since here it is FindSelfUnstartInfo, which also receives jqgridparam by ref.
            IList<PFeeUsage> list = _IPFeeUsageBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var query = from entity in list
                        select new
                        {
                            // The creator lookup works as in ListJsonForGrid: one user call per
                            // row with a non-empty Sys_Creater.
                            Sys_Creater_FK = (entity.Sys_Creater == default(Guid)) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            entity.PFeeUsageOID,
                            entity.Title,
                            entity.OrgName,
                            entity.OrgID,
                            entity.Reason,
                            entity.UsagePlan,
                            entity.ApplyMoney,
                            entity.ApproveMoney,
                            entity.PMeeting_FK,
                            entity.MeetingName,
                            entity.Remarks,
                            entity.Status,
                            entity.IDN,
                            entity.StartFlowFlag,
                            entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.EditUserId,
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
                        };
            // Paging fields are read after FindSelfUnstartInfo returns, for the same by-ref reason
            // as in the grid list.
            var jsonData = new
            {
                total = jqgridparam.total,         //总页数
                page = jqgridparam.page,           //当前页码
                records = jqgridparam.records,     //总记录数
                costint = CommonHelper.TimerEnd(timer),
                rows = query
            };
          return    Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 返回实体列表的Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="PFeeUsageOID"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PFeeUsageOID)
        {
            IList<PFeeUsage> list = new List<PFeeUsage>();
            // A non-empty id selects the single-record lookup; null or "" falls back to the paged
            // keyword search, so one action can both preload a chosen item and fill the whole
            // list.
            if (PFeeUsageOID != null && PFeeUsageOID != ""){

                list = _IPFeeUsageBll.FindListById(PFeeUsageOID);

            }else{

                list = _IPFeeUsageBll.FindListByForeignKeys(ref jqgridparam, keywords);

            }

            // Each record becomes four fields, with id and value both set to the OID and title and
            // text both set to the Title, so the same array can serve controls that expect either
            // naming.
            var query = from entity in list
                        select new
                        {
						    id = entity.PFeeUsageOID,
                            title = entity.Title,
                            value = entity.PFeeUsageOID,
                            text = entity.Title
                        };
           // The array goes out bare, without paging fields, even when the paged search filled
           // jqgridparam.
           return    Content(JsonHelper.ToJson(query));
        }

        #endregion

        #region 表单提交

        /// <summary>
        /// 编辑时填充表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PFeeUsage entity = null;
            // An empty or null key means a new record; a key that is present must parse as a Guid,
            // or Guid.Parse throws and this action has no catch.
            if (!string.IsNullOrEmpty(KeyValue)) // 修改
            {
                 // The loaded entity is used at once in the projection below.
                 entity = _IPFeeUsageBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else		// 新增
            {
                 // A blank entity leaves every field at its default, so each fallback in the
                 // projection below applies.
                 entity = new PFeeUsage();
            }
            // For a new record the OID is a fresh Guid on every call, nullable flags default to
            // true, OrderNo to 0, strings to "" and IDN to the current login user's IDN. A missing
            // date falls back to DateTime.Now.ToString(), which uses the server's culture instead
            // of the invariant pattern used for stored dates.
            var jsonData =
               new
               {

                   Sys_Creater_FK = (entity.Sys_Creater == default(Guid)) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                   PFeeUsageOID = entity.PFeeUsageOID == default(Guid) ? Guid.NewGuid():entity.PFeeUsageOID,
                   Title =entity.Title==null?"":entity.Title,
                   OrgName =entity.OrgName==null?"":entity.OrgName,
                   OrgID = entity.OrgID == default(Guid) ? default(Guid) : entity.OrgID,
                   Reason =entity.Reason==null?"":entity.Reason,
                   UsagePlan =entity.UsagePlan==null?"":entity.UsagePlan,
                   ApplyMoney = entity.ApplyMoney == decimal.Zero ? 0 : entity.ApplyMoney,
                   ApproveMoney = entity.ApproveMoney == decimal.Zero ? 0 : entity.ApproveMoney,
                   PMeeting_FK = entity.PMeeting_FK == default(Guid) ? default(Guid) : entity.PMeeting_FK,
                   MeetingName =entity.MeetingName==null?"":entity.MeetingName,
                   Remarks =entity.Remarks==null?"":entity.Remarks,
                   Status =entity.Status==null?"":entity.Status,
                   IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                   StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                   IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                   Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                   Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                   EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                   EditUserId = entity.EditUserId == default(Guid) ? default(Guid) : entity.EditUserId,
                   IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                   IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                   IsValid = entity.IsValid == null ? true : entity.IsValid,
                   DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                   OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                   Backup1 =entity.Backup1==null?"":entity.Backup1,
                   Backup2 =entity.Backup2==null?"":entity.Backup2,
                   Backup3 =entity.Backup3==null?"":entity.Backup3,
                   Backup4 =entity.Backup4==null?"":entity.Backup4,
                   Backup5 =entity.Backup5==null?"":entity.Backup5,

                };
            var ProgressObj =
                jsonData;

            // The whole form model is sent back as one JSON string that the client fills the form
            // from.
            string str = JsonHelper.ToJson(ProgressObj);
            return Content(str);

        }

       /// <summary>
        /// 提交from表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PFeeUsage formT)
        {
            try
            {
                // On the new path this blank instance is saved; on the edit path it is replaced by
                // the loaded record, so fields the form does not post keep their stored values.
                PFeeUsage entity = new PFeeUsage();
                // The success text is chosen before any work, from the same key test that picks
                // the new or edit path below.
                string how = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue)) // 修改
                {
                    entity= _IPFeeUsageBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else		// 新增
                {
                     // A new record gets its OID here and not from the form, so an OID sent back
                     // by EntityJson in formT is not used.
                     entity.PFeeUsageOID=Guid.NewGuid();
                }
                                entity.Title=formT.Title;
                                entity.OrgName=formT.OrgName;
                                entity.OrgID=formT.OrgID;
                                entity.Reason=formT.Reason;
                                entity.UsagePlan=formT.UsagePlan;
                                entity.ApplyMoney=formT.ApplyMoney;
                                entity.ApproveMoney=formT.ApproveMoney;
                                entity.PMeeting_FK=formT.PMeeting_FK;
                                entity.MeetingName=formT.MeetingName;
                                entity.Remarks=formT.Remarks;
                                entity.Status=formT.Status;
                                // IDN always comes from the current login user on both paths, so
                                // editing a record moves it to the editor's IDN.
                                entity.IDN=CurrentLoginUser.IDN;
                // Creation fields and both flow flags are set only on insert: a new record starts
                // with StartFlowFlag and IsFlowEnd false, and an edit leaves them and the creator
                // untouched.
                if (string.IsNullOrEmpty(KeyValue))
                {
                                entity.StartFlowFlag=false;
                                entity.IsFlowEnd=false;
                                entity.Sys_CreateTime=DateTime.Now;
                                entity.Sys_Creater=CurrentUserId;
                }
                else
                {
                                // Edits stamp only EditDate and EditUserId; Sys_CreateTime and
                                // Sys_Creater keep their loaded values.
                                entity.EditDate=DateTime.Now;
                                entity.EditUserId=CurrentUserId;
                }
                                entity.Backup1=formT.Backup1;
                                entity.Backup2=formT.Backup2;
                                entity.Backup3=formT.Backup3;
                                entity.Backup4=formT.Backup4;
                                entity.Backup5=formT.Backup5;
                 // One call covers both insert and update; the reply is success only if this call
                 // and everything before it return without throwing.
                 _IPFeeUsageBll.SaveOrUpdate(entity);
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = how };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, including a bad Guid key, comes back as Success false with Code
                // -1 and the exception message after the failure prefix.
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }

        }

        #endregion

       #region 删除

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {

            try
            {
                bool flag = true;
                string how = "删除失败。";
                // KeyValues is a comma-separated list of Guids; a null value throws here and lands
                // in the catch.
                string[] PFeeUsageOIDS = KeyValues.Split(',');
                foreach (string PFeeUsageOID in PFeeUsageOIDS)
                {
                    how = "有被引用的地方，不能删除。";
                }
                if (flag)
                {
                    // Records are deleted one at a time in list order; if a later id fails to
                    // parse or delete, the ones before it stay deleted while the reply reports
                    // failure.
                    foreach (string PFeeUsageOID in PFeeUsageOIDS)
                    {
                                            _IPFeeUsageBll.Delete(Guid.Parse(PFeeUsageOID));
                    }
                    how = "删除成功。";
                }

                // When the loop finishes, the reply has Success true with the deletion message.
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = how };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {

                // Errors from parsing or deleting come back in the same JsonMessage shape as
                // SubmitForm failures, with Code -1.
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }
        }
        #endregion

    }
}
