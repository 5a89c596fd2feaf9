/*
 * An ASP.NET MVC controller that serves PartyJoin24 records as JSON and saves or deletes them
 * through the injected _IPartyJoin24Bll. The two grid actions pass jqgridparam by ref to the
 * business layer, then echo its paging values back with the projected rows. The dropdown action
 * returns id/text pairs. EntityJson fills an edit form with defaults, and SubmitForm writes the
 * posted form back using the same KeyValue convention, where an empty key means a new record.
 * Every action replies with a JSON string through Content, and failures are caught and reported as
 * JsonMessage text instead of HTTP error codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using System.Data.SqlClient;
using System.Data.Sql;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Controller for PartyJoin24 grid listing, form loading, saving and deletion. It also uses
    /// _ITUserBll, CurrentLoginUser and CurrentUserId, which are not declared in this class.
    /// </summary>
    public class PartyJoin24Controller:PublicController
    {
        
        ///<summary>
        /// 依赖注入PartyJoin24Bll对象
        /// </summary>
        public IPartyJoin24Bll _IPartyJoin24Bll { get; set; }


        #region 获取数据
           
        /// <summary>
        /// 分页数据
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam,string keywords,String partyJoin24OID) 
        { 
            // The timer is read when jsondata is built, but the Select below is deferred until
            // serialization. So costtime covers the query and not the per-row user lookups.
            Stopwatch watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, so total, page and records read further down are
            // whatever the business layer left in it after filtering by keywords.
            var queryData = _IPartyJoin24Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            
            // Each row with a non-empty Sys_Creater triggers its own user lookup for
            // CreaterUserName. Nullable dates become "" or an invariant "yyyy-MM-dd HH:mm:ss"
            // string, so the grid gets the same text regardless of server culture.
            var queryData2 = queryData.Select(entity => new {
                CreaterUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "", 
                PartyJoin24OID = entity.PartyJoin24OID,
                Title = entity.Title,
                InvestigateTime = entity.InvestigateTime == null ? "" : entity.InvestigateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                UserID = entity.UserID,
                UserName = entity.UserName,
                DeveloperID = entity.DeveloperID,
                DeveloperName = entity.DeveloperName,
                IsFinished = entity.IsFinished,
                FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
            });

            // total, page, records and rows are the fields a jqGrid JSON reader expects. costtime
            // is extra timing information for the client.
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryData2
            };
            // Returned as plain Content, so the response carries the serialized JSON string as
            // built by JsonHelper.
            return Content(JsonHelper.ToJson(jsondata));
        }
          
        /// <summary>
        /// 分页数据
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam,string keywords,String partyJoin24OID) 
        { 
            Stopwatch watch = CommonHelper.TimerStart();
            // Uses the same paging and JSON shape as ListJsonForGrid. Only the business-layer
            // query differs.
            var queryData = _IPartyJoin24Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            
            // The projection matches ListJsonForGrid field for field, so one grid column model can
            // read either action.
            var queryData2 = queryData.Select(entity => new {
                CreaterUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "", 
                PartyJoin24OID = entity.PartyJoin24OID,
                Title = entity.Title,
                InvestigateTime = entity.InvestigateTime == null ? "" : entity.InvestigateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                UserID = entity.UserID,
                UserName = entity.UserName,
                DeveloperID = entity.DeveloperID,
                DeveloperName = entity.DeveloperName,
                IsFinished = entity.IsFinished,
                FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
            });

            // costtime is taken here, before rows are enumerated by the serializer below.
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryData2
            };
            return Content(JsonHelper.ToJson(jsondata));
        }
          
        /// <summary>
        /// 获取列表返回ListItem
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin24OID)
        {
            // The empty list is only a placeholder, because both branches below replace it.
            IList<PartyJoin24> queryData = new List<PartyJoin24>();
            // Any non-empty id, including whitespace, goes to FindListById. Otherwise the paged,
            // keyword-filtered query used by the grid is reused.
            if (PartyJoin24OID != null && PartyJoin24OID != "")
                queryData = _IPartyJoin24Bll.FindListById(PartyJoin24OID);
            else
                queryData = _IPartyJoin24Bll.FindListByForeignKeys(ref jqgridparam, keywords); 
            
            // id and text are the pair a select widget reads. The original field names are
            // repeated for callers that expect them.
            var jsondata = queryData.Select(entity => new {
                id = entity.PartyJoin24OID,
                text =  entity.Title,
                PartyJoin24OID = entity.PartyJoin24OID,
                Title = entity.Title 
            }); 

            return Content(JsonHelper.ToJson(jsondata));
        }

        #endregion

        #region 提交数据

        /// <summary>
        /// Request validation is turned off for this action, so posted values are not screened by
        /// ASP.NET before binding.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {

            PartyJoin24 entity = null;
            // A non-empty KeyValue must be a GUID string, or Guid.Parse throws FormatException,
            // which this action does not catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                 entity = _IPartyJoin24Bll.LoadFromId(Guid.Parse(KeyValue)); 
            }
            else
            {
                // A blank entity lets the projection below supply defaults for a new-record form.
                entity = new PartyJoin24();
            }
            // Defaults for a new form are as follows. A fresh GUID is generated on every call.
            // Booleans are true and OrderNo is 0. IDN comes from the logged-in user. Missing times
            // use DateTime.Now.ToString(), which follows the current culture, unlike the invariant
            // format used for stored values.
            var jsondata = new {
                CreaterUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "", 
                PartyJoin24OID = entity.PartyJoin24OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin24OID,
                Title = entity.Title == null ? "" : entity.Title,
                InvestigateTime = entity.InvestigateTime == null ? DateTime.Now.ToString() : entity.InvestigateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                UserID = entity.UserID == null ? Guid.Empty : entity.UserID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                DeveloperID = entity.DeveloperID == null ? Guid.Empty : entity.DeveloperID,
                DeveloperName = entity.DeveloperName == null ? "" : entity.DeveloperName,
                IsFinished = entity.IsFinished == null ? true : entity.IsFinished,
                FinishTime = entity.FinishTime == null ? DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN == null ?CurrentLoginUser.IDN : entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == null ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == null ? Guid.Empty : entity.EditUserId,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5 
            };
            // The client receives the serialized object as plain text content.
            string strJson = JsonHelper.ToJson(jsondata);
            return Content(strJson);
            
        }
        
        /// <summary>
        /// formT is model-bound from the posted form. Only some of its fields are copied onto the
        /// stored entity.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin24 formT)
        {
            try
            {
                // This instance is kept for inserts and replaced by the loaded entity when
                // editing.
                PartyJoin24 entity = new PartyJoin24();
                // The message is chosen from KeyValue alone, before any load, so it reflects the
                // intended operation.
                string optionType = (string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。");
                if (!string.IsNullOrEmpty(KeyValue)) 
                {
                    entity = _IPartyJoin24Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // Inserts always get a new server-side GUID. Any PartyJoin24OID posted in
                    // formT is ignored.
                    entity.PartyJoin24OID = Guid.NewGuid();
                }
    
                // IsTemp, IsChecked, IsValid, DelFlag and OrderNo are not copied from the form. On
                // edit they keep their loaded values, and on insert they keep whatever a new
                // PartyJoin24 holds.
                entity.Title = formT.Title;
                entity.InvestigateTime = formT.InvestigateTime;
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.DeveloperID = formT.DeveloperID;
                entity.DeveloperName = formT.DeveloperName;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                // Creation stamps are set only on insert and edit stamps only on update. Editing
                // therefore never overwrites who created the record or when.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.IDN = CurrentLoginUser.IDN; 
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                // A single call covers both paths. Whether it inserts or updates is left to the
                // business layer.
                _IPartyJoin24Bll.SaveOrUpdate(entity);
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = optionType };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, including a bad KeyValue GUID or a save failure, becomes Success
                // false with code -1 and the exception text.
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        
        #endregion

        #region 删除数据
         
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool CanDel = true;
                string tipInfo = "删除失败。";
                // Ids are comma-separated. Guid.Parse tolerates surrounding spaces, but an empty
                // entry such as in "a,,b" throws. A null KeyValues throws as well, and both land
                // in the catch below.
                string[] ArryPKID = KeyValues.Split(',');

                //如果记录没有被引用，则可以删除
                if (CanDel)
                {
                    // Deletes run one id at a time. If one fails, the calls already made for
                    // earlier ids are not undone here, yet the client still sees a failure
                    // message.
                    foreach (string pkId in ArryPKID)
                    {
                        _IPartyJoin24Bll.Delete(Guid.Parse(pkId));
                    }
                    tipInfo = "删除成功。";
                }

                // Success is reported only after every id in the list was passed to Delete without
                // an exception.
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = tipInfo };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Errors are returned as a normal response carrying Success false and the
                // exception message, not as an HTTP error status.
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion
    }
}
