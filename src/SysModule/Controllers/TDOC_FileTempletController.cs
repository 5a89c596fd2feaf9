/*
 * Serves document-template records to a web UI. It returns them as paged grid JSON and dropdown
 * JSON, returns a single record as JSON, and saves form edits while keeping a per-field change
 * log. It also deletes records in batches, stores uploaded attachments on disk, and stores and
 * serves each template's Word file as bytes. Every action follows the same pattern: it calls
 * _ITDOC_FileTempletBll (plus the inherited _ITUserBll for user names), projects the entities into
 * anonymous objects and returns the result through Content, usually as JSON from JsonHelper. The
 * Word flow runs in order: SaveTemplet creates or updates the record and returns its id as the
 * message text. SaveTempletDoc and OpenTempFile both need that id, because each loads an existing
 * record by it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Threading;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.IO;
using System.Diagnostics;
using System.Globalization;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// Inherits CurrentLoginUser and _ITUserBll from PublicController. The actions here read the
    /// signed-in user's name, id, domain name and IDN, and resolve user ids to names.
    /// </summary>
    public class TDOC_FileTempletController : PublicController
    {
        //
        // GET: /TDOC_FileTemplet/
        public ITDOC_FileTempletBll _ITDOC_FileTempletBll { get; set; }

        #region 服务器端获取表格数据

        /// <summary>
        /// Returns one page of records for a jqGrid. The jqgridparam object is passed by ref so the
        /// Bll call can fill in total, page and records, and the anonymous object reads those
        /// values only after that call returns. Time holds the elapsed time measured by
        /// CommonHelper around the query and projection setup.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,string sYS_FileTempletOID)
        {

            Stopwatch time = CommonHelper.TimerStart();  //计时开始
            IList<TDOC_FileTemplet> list = _ITDOC_FileTempletBll.FindListByForeignKeys(ref jqgridparam, keywords);//调用Bll方法获取数据
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                Time = CommonHelper.TimerEnd(time),
                rows = (
                from entity in list
                select new
                {
                    // Each row resolves its creator and editor ids to user names through
                    // _ITUserBll, one lookup per non-empty id. A page of 20 rows can therefore
                    // make up to 40 extra lookups. An id equal to Guid.Empty becomes an empty
                    // string with no lookup.
                    CreateUser =   entity.Sys_Creater == Guid.Empty?"": _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName ,
                    EditUser = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                    SYS_FileTempletOID = entity.SYS_FileTempletOID ,
                    DocTempName = entity.DocTempName ,
                    DocTempType = entity.DocTempType ,
                    DocTplBody = entity.DocTplBody ,
                    IsDocTplBody = entity.IsDocTplBody ,
                    IsUse = entity.IsUse ,
                    Description = entity.Description ,
                    SYS_Created = entity.SYS_Created==null?"": entity.SYS_Created.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    SYS_LAST_UPD = entity.SYS_LAST_UPD == null ? "" : entity.SYS_LAST_UPD.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    SYS_Deleted = entity.SYS_Deleted ,
                    FileType = entity.FileType ,
                    IDN = entity.IDN ,
                    UseUsersName = entity.UseUsersName ,
                    UseUsersOID = entity.UseUsersOID ,
                    varchar1 = entity.varchar1 ,
                    varchar2 = entity.varchar2 ,
                    varchar3 = entity.varchar3 ,
                    SYS_CreatedBy = entity.SYS_CreatedBy ,
                    SYS_REPLACEMENT = entity.SYS_REPLACEMENT ,
                    SYS_POSTN = entity.SYS_POSTN ,
                    SYS_DIVISION = entity.SYS_DIVISION ,
                    SYS_ORG = entity.SYS_ORG ,
                    SYS_LAST_UPD_BY = entity.SYS_LAST_UPD_BY ,
                    TDOC_FileTemplet_Flag = entity.TDOC_FileTemplet_Flag ,
                    TDOC_FileTemplet_ActiveFlag = entity.TDOC_FileTemplet_ActiveFlag ,
                    EditDate = entity.EditDate==null?"": entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    EditContent = entity.EditContent ,
                    EditUserId = entity.EditUserId ,
                    IsTemp = entity.IsTemp ,
                    IsChecked = entity.IsChecked ,
                    IsValid = entity.IsValid ,
                    DelFlag = entity.DelFlag ,
                    OrderNo = entity.OrderNo ,
                    StartFlowFlag = entity.StartFlowFlag ,
                    IsFlowEnd = entity.IsFlowEnd ,
                    Sys_CreateTime = entity.Sys_CreateTime==null?"": entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater = entity.Sys_Creater ,
                    Sys_EditDate = entity.Sys_EditDate==null?"":entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    Sys_EditUserId = entity.Sys_EditUserId ,

                })
            };

            // The LINQ projection is lazy, so the user-name lookups and date formatting actually
            // run while JsonHelper serializes the rows. Any lookup exception surfaces here.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Feeds a dropdown or select control. A given id fetches the matching records directly;
        /// otherwise the same paged keyword search as the grid runs.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string SYS_FileTempletOID)
        {
            IList<TDOC_FileTemplet> list = new List<TDOC_FileTemplet>();
            // Only null and the empty string fall through to the paged search. A whitespace-only
            // id still goes to FindListById.
            if (SYS_FileTempletOID != null && SYS_FileTempletOID != "")
                list = _ITDOC_FileTempletBll.FindListById(SYS_FileTempletOID);
            else
                list = _ITDOC_FileTempletBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row carries the same id and name twice, once as id/text and once as
            // SYS_FileTempletOID/NAME, so callers can read whichever pair of keys they use.
            var JsonData = (
                from entity in list
                select new
                {
                    id = entity.SYS_FileTempletOID,
                    text = entity.DocTempName,
                    SYS_FileTempletOID = entity.SYS_FileTempletOID,
                    NAME = entity.DocTempName,
                }
            );
            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion 


        #region 提交操作（LoadById、AddFrom、EditFrom）
        //表单内容
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a missing or malformed KeyValue. This action has no try/catch,
            // so the exception leaves the action instead of becoming a JSON failure message. The
            // projection below mirrors the grid row: names are resolved the same way, and nullable
            // dates become "yyyy-MM-dd HH:mm:ss" in the invariant culture, or "" when null.
            TDOC_FileTemplet entity = _ITDOC_FileTempletBll.LoadFromId(Guid.Parse(KeyValue));
            var JsonData = new
            {
                CreateUser = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                EditUser = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                 SYS_FileTempletOID = entity.SYS_FileTempletOID ,
                    DocTempName = entity.DocTempName ,
                    DocTempType = entity.DocTempType ,
                    DocTplBody = entity.DocTplBody ,
                    IsDocTplBody = entity.IsDocTplBody ,
                    IsUse = entity.IsUse ,
                    Description = entity.Description ,
                    SYS_Created = entity.SYS_Created==null?"": entity.SYS_Created.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    SYS_LAST_UPD = entity.SYS_LAST_UPD == null ? "" : entity.SYS_LAST_UPD.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    SYS_Deleted = entity.SYS_Deleted ,
                    FileType = entity.FileType ,
                    IDN = entity.IDN ,
                    UseUsersName = entity.UseUsersName ,
                    UseUsersOID = entity.UseUsersOID ,
                    varchar1 = entity.varchar1 ,
                    varchar2 = entity.varchar2 ,
                    varchar3 = entity.varchar3 ,
                    SYS_CreatedBy = entity.SYS_CreatedBy ,
                    SYS_REPLACEMENT = entity.SYS_REPLACEMENT ,
                    SYS_POSTN = entity.SYS_POSTN ,
                    SYS_DIVISION = entity.SYS_DIVISION ,
                    SYS_ORG = entity.SYS_ORG ,
                    SYS_LAST_UPD_BY = entity.SYS_LAST_UPD_BY ,
                    TDOC_FileTemplet_Flag = entity.TDOC_FileTemplet_Flag ,
                    TDOC_FileTemplet_ActiveFlag = entity.TDOC_FileTemplet_ActiveFlag ,
                    EditDate = entity.EditDate==null?"": entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    EditContent = entity.EditContent ,
                    EditUserId = entity.EditUserId ,
                    IsTemp = entity.IsTemp ,
                    IsChecked = entity.IsChecked ,
                    IsValid = entity.IsValid ,
                    DelFlag = entity.DelFlag ,
                    OrderNo = entity.OrderNo ,
                    StartFlowFlag = entity.StartFlowFlag ,
                    IsFlowEnd = entity.IsFlowEnd ,
                    Sys_CreateTime = entity.Sys_CreateTime==null?"": entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater = entity.Sys_Creater ,
                    Sys_EditDate = entity.Sys_EditDate==null?"":entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    Sys_EditUserId = entity.Sys_EditUserId ,

            };
            // Serializes the anonymous object as the full response body. The client gets plain
            // JSON content, not a JsonResult.
            string strJson = JsonHelper.ToJson(JsonData);
            return Content(strJson);
        }
        //保存表单（新增、编辑）
         
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TDOC_FileTemplet formT)
        {
            // Every step, including parsing KeyValue and saving, sits inside the try. Any failure
            // returns Success=false with Code "-1" and the exception text, instead of an error
            // page.
            try
            {
                TDOC_FileTemplet entity = new TDOC_FileTemplet();
                // An empty KeyValue means insert and a non-empty one means edit. The same test
                // chooses the success message and decides whether change-log entries are written
                // below.
                string strMsg = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // On edit, the stored record is loaded first. Fields missing from the copy
                    // list below, such as EditDate, IsValid, OrderNo and EditContent itself, keep
                    // their stored values.
                    entity = _ITDOC_FileTempletBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets a fresh id here. The form value on the next lines replaces
                    // it only when the form posted a non-empty id.
                    entity.SYS_FileTempletOID = Guid.NewGuid();

                }
                // Each field follows a fixed pattern: compare, then log, then assign. The
                // comparison must come before the assignment, because the log entry reads the old
                // value from entity. On edit, a changed field appends the user name, the current
                // time in the server's default format, the field name, and old=>new, ending with
                // "<br/>". For example, renaming "A" to "B" appends
                // "<user><time>DocTempName:A=>B<br/>". On insert, nothing is appended.
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_FileTempletOID != formT.SYS_FileTempletOID ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_FileTempletOID:"+ entity.SYS_FileTempletOID + "=>" + formT.SYS_FileTempletOID+"<br/>" : "";
                // A form that posts Guid.Empty as the id leaves the loaded or freshly generated id
                // untouched.
                if (formT.SYS_FileTempletOID != Guid.Empty) entity.SYS_FileTempletOID = formT.SYS_FileTempletOID;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.DocTempName != formT.DocTempName ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "DocTempName:"+ entity.DocTempName + "=>" + formT.DocTempName+"<br/>" : "";
                entity.DocTempName = formT.DocTempName;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.DocTempType != formT.DocTempType ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "DocTempType:"+ entity.DocTempType + "=>" + formT.DocTempType+"<br/>" : "";
                entity.DocTempType = formT.DocTempType;
                // SaveTempletDoc stores this field as a byte array, so != compares array
                // references rather than contents. The log entry shows each array's ToString text,
                // not its bytes.
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.DocTplBody != formT.DocTplBody ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "DocTplBody:"+ entity.DocTplBody + "=>" + formT.DocTplBody+"<br/>" : "";
                entity.DocTplBody= formT.DocTplBody;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.IsDocTplBody != formT.IsDocTplBody ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "IsDocTplBody:"+ entity.IsDocTplBody + "=>" + formT.IsDocTplBody+"<br/>" : "";
                entity.IsDocTplBody = formT.IsDocTplBody;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.IsUse != formT.IsUse ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "IsUse:"+ entity.IsUse + "=>" + formT.IsUse+"<br/>" : "";
                entity.IsUse = formT.IsUse;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.Description != formT.Description ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "Description:"+ entity.Description + "=>" + formT.Description+"<br/>" : "";
                entity.Description = formT.Description;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_Created != formT.SYS_Created ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_Created:"+ entity.SYS_Created + "=>" + formT.SYS_Created+"<br/>" : "";
                entity.SYS_Created = formT.SYS_Created;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_LAST_UPD != formT.SYS_LAST_UPD ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_LAST_UPD:"+ entity.SYS_LAST_UPD + "=>" + formT.SYS_LAST_UPD+"<br/>" : "";
                entity.SYS_LAST_UPD = formT.SYS_LAST_UPD;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_Deleted != formT.SYS_Deleted ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_Deleted:"+ entity.SYS_Deleted + "=>" + formT.SYS_Deleted+"<br/>" : "";
                entity.SYS_Deleted = formT.SYS_Deleted;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.FileType != formT.FileType ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "FileType:"+ entity.FileType + "=>" + formT.FileType+"<br/>" : "";
                entity.FileType = formT.FileType;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.IDN != formT.IDN ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "IDN:"+ entity.IDN + "=>" + formT.IDN+"<br/>" : "";
                entity.IDN = formT.IDN;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.UseUsersName != formT.UseUsersName ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "UseUsersName:"+ entity.UseUsersName + "=>" + formT.UseUsersName+"<br/>" : "";
                entity.UseUsersName = formT.UseUsersName;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.UseUsersOID != formT.UseUsersOID ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "UseUsersOID:"+ entity.UseUsersOID + "=>" + formT.UseUsersOID+"<br/>" : "";
                entity.UseUsersOID = formT.UseUsersOID;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.varchar1 != formT.varchar1 ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "varchar1:"+ entity.varchar1 + "=>" + formT.varchar1+"<br/>" : "";
                entity.varchar1 = formT.varchar1;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.varchar2 != formT.varchar2 ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "varchar2:"+ entity.varchar2 + "=>" + formT.varchar2+"<br/>" : "";
                entity.varchar2 = formT.varchar2;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.varchar3 != formT.varchar3 ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "varchar3:"+ entity.varchar3 + "=>" + formT.varchar3+"<br/>" : "";
                entity.varchar3 = formT.varchar3;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_CreatedBy != formT.SYS_CreatedBy ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_CreatedBy:"+ entity.SYS_CreatedBy + "=>" + formT.SYS_CreatedBy+"<br/>" : "";
                entity.SYS_CreatedBy = formT.SYS_CreatedBy;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_REPLACEMENT != formT.SYS_REPLACEMENT ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_REPLACEMENT:"+ entity.SYS_REPLACEMENT + "=>" + formT.SYS_REPLACEMENT+"<br/>" : "";
                entity.SYS_REPLACEMENT = formT.SYS_REPLACEMENT;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_POSTN != formT.SYS_POSTN ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_POSTN:"+ entity.SYS_POSTN + "=>" + formT.SYS_POSTN+"<br/>" : "";
                entity.SYS_POSTN = formT.SYS_POSTN;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_DIVISION != formT.SYS_DIVISION ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_DIVISION:"+ entity.SYS_DIVISION + "=>" + formT.SYS_DIVISION+"<br/>" : "";
                entity.SYS_DIVISION = formT.SYS_DIVISION;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_ORG != formT.SYS_ORG ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_ORG:"+ entity.SYS_ORG + "=>" + formT.SYS_ORG+"<br/>" : "";
                entity.SYS_ORG = formT.SYS_ORG;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_LAST_UPD_BY != formT.SYS_LAST_UPD_BY ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "SYS_LAST_UPD_BY:"+ entity.SYS_LAST_UPD_BY + "=>" + formT.SYS_LAST_UPD_BY+"<br/>" : "";
                entity.SYS_LAST_UPD_BY = formT.SYS_LAST_UPD_BY;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.TDOC_FileTemplet_Flag != formT.TDOC_FileTemplet_Flag ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "TDOC_FileTemplet_Flag:"+ entity.TDOC_FileTemplet_Flag + "=>" + formT.TDOC_FileTemplet_Flag+"<br/>" : "";
                entity.TDOC_FileTemplet_Flag = formT.TDOC_FileTemplet_Flag;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.TDOC_FileTemplet_ActiveFlag != formT.TDOC_FileTemplet_ActiveFlag ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "TDOC_FileTemplet_ActiveFlag:"+ entity.TDOC_FileTemplet_ActiveFlag + "=>" + formT.TDOC_FileTemplet_ActiveFlag+"<br/>" : "";
                entity.TDOC_FileTemplet_ActiveFlag = formT.TDOC_FileTemplet_ActiveFlag;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.StartFlowFlag != formT.StartFlowFlag ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "StartFlowFlag:"+ entity.StartFlowFlag + "=>" + formT.StartFlowFlag+"<br/>" : "";
                entity.StartFlowFlag = formT.StartFlowFlag;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.Sys_CreateTime != formT.Sys_CreateTime ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "Sys_CreateTime:"+ entity.Sys_CreateTime + "=>" + formT.Sys_CreateTime+"<br/>" : "";
                entity.Sys_CreateTime = formT.Sys_CreateTime;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.Sys_Creater != formT.Sys_Creater ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "Sys_Creater:"+ entity.Sys_Creater + "=>" + formT.Sys_Creater+"<br/>" : "";
                entity.Sys_Creater = formT.Sys_Creater;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.Sys_EditDate != formT.Sys_EditDate ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "Sys_EditDate:"+ entity.Sys_EditDate + "=>" + formT.Sys_EditDate+"<br/>" : "";
                entity.Sys_EditDate = formT.Sys_EditDate;
                entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.Sys_EditUserId != formT.Sys_EditUserId ? CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "Sys_EditUserId:"+ entity.Sys_EditUserId + "=>" + formT.Sys_EditUserId+"<br/>" : "";
                entity.Sys_EditUserId = formT.Sys_EditUserId;
                // The change log and the copied field values are persisted in a single call. The
                // Bll chooses between insert and update.
                _ITDOC_FileTempletBll.SaveOrUpdate(entity);
                // Success responses use Code "1" and failures use Code "-1". The message text
                // tells the client whether a record was added or edited.
                JsonMessage jsonMsg2 = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(jsonMsg2.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 删除操作
        /// <summary>
        /// KeyValues is a comma-separated list of record ids, and each id is deleted in turn
        /// through the Bll.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // A null KeyValues, or any id that is not a GUID, throws inside the try and returns a
            // failure message. Ids deleted before the bad one stay deleted. For example, with
            // "g1,g2,bad", g1 and g2 are removed and the response reports failure. An empty string
            // splits into one empty entry and fails the same way.
            try
            {
                bool CanBeDeleted = true;   //是否可以删除,false为不可删除
                string strMsg = "删除失败。";
                string[] KeyValue = KeyValues.Split(',');    //获得选择待删除记录的id

                if (CanBeDeleted == true)        //无引用则可以删除
                {
                    foreach (string keyvalue in KeyValue)
                    {
                        // Each id gets its own Bll call, so a list of n ids makes n separate
                        // delete operations. No transaction wraps them here.
                        _ITDOC_FileTempletBll.Delete(Guid.Parse(keyvalue));
                    }
                    strMsg = "删除成功。";
                }
                JsonMessage jsonMsg2 = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(jsonMsg2.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 五个附件上传之一：附件典型的业务逻辑
        /// <summary>
        /// Saves one uploaded file under a dated folder and returns JSON describing it. The file is
        /// stored under a new GUID name, and the client's file name appears only in the response.
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Every upload request is held for one second before any checks run, and this
                // blocks the request thread.
                Thread.Sleep(1000);
                string message = "";
                // A missing file, an empty file name or a zero-byte body returns 404 instead of a
                // JSON message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                else
                {
                    // The stored name comes from a fresh GUID plus the original extension, so two
                    // uploads with the same client file name never share a path.
                    string guid = CommonHelper.GetGuid;
                    long size = Filedata.ContentLength;
                    //创建每日文件夹
                    string fileExtension = Path.GetExtension(Filedata.FileName);
                    // The extension is checked against CommonHelper's server-script list. A match
                    // returns plain text, not JSON.
                    if (CommonHelper.IsServerScript(fileExtension))
                    {
                        return Content("不允许上传该类型的文件。");
                    }
                    // The folder path uses the literal segment "userid" and today's date as
                    // yyyyMMdd. For example, report.pdf is stored as
                    // ~/Upload/File/userid/<yyyyMMdd>/<guid>.pdf.
                    string date = DateTime.Now.ToString("yyyyMMdd"); string uploaduser = "userid";
                    string newVirtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", uploaduser, date, guid, fileExtension);
                    // The virtual path is mapped to a physical path under the application root.
                    // Only its directory part is created on the next lines.
                    string newFullFileName = Server.MapPath(newVirtualPath);
                    string newFileDirectory = Path.GetDirectoryName(newFullFileName);
                    // Directory.CreateDirectory does nothing when the folder already exists, so
                    // the first upload of each day creates that day's folder.
                    Directory.CreateDirectory(newFileDirectory);

                    // An existing file at that path is never overwritten. The response below still
                    // describes the path as saved.
                    if (!System.IO.File.Exists(newFullFileName))
                    {
                        Filedata.SaveAs(newFullFileName);
                    }
                    // The response includes the GUID used as the attachment id, the virtual path
                    // for later download, and the byte size as a string. Description, Remark and
                    // Count are sent empty.
                    var attachmentDataObject = new { Id = guid, FolderId = FolderId, Name = Filedata.FileName, VirtualPath = newVirtualPath, Size = size.ToString(), FileExtension = fileExtension, Description = "", Remark = "", Count = "" };
                    var jsonObject = new { Message = message, AttachmentDataObject = attachmentDataObject };
                    return Content(JsonHelper.ToJson(jsonObject));
                }
            }
            catch (Exception ex)
            {
                // Any exception returns its message as raw text, so the client has to tell this
                // apart from the JSON success body.
                return Content(ex.Message);
            }
        }
        #endregion

        #region 套打

        /// <summary>
        /// Renders the page for creating or editing a Word template. No data is loaded here.
        /// </summary>
        public ActionResult AddTemplet()
        {
            return View();
        }

        //弹出选择模板页面
        public ActionResult SelectTemplet()
        {
            // Renders the template-picker page with no model.
            return View();
        }

        //保存

        [HttpPost]
        public ActionResult SaveTemplet(TDOC_FileTemplet form, string KeyValue)
        {

            // Creates or updates only the template's descriptive fields. The Word bytes are stored
            // separately by SaveTempletDoc.
            TDOC_FileTemplet entity = new TDOC_FileTemplet();
            if (string.IsNullOrEmpty(KeyValue))//新增
            {
                // Only a new record gets an id, a creation time, the creator's user id and the
                // domain name. On edit, these stored values stay as they are.
                entity.SYS_FileTempletOID = Guid.NewGuid();
                entity.SYS_Created = DateTime.Now;
                entity.SYS_CreatedBy = CurrentLoginUser.TUserOID;
                entity.varchar1 = CurrentLoginUser.DomainName;  //存网届id
            }
            else
            {
                // A KeyValue that is not a GUID throws here, because this action has no try/catch.
                entity = _ITDOC_FileTempletBll.FindEntityByGet(Guid.Parse(KeyValue));
            }

            entity.DocTempName = form.DocTempName;
            // The type and file type are always forced to Word values, whatever the form posted.
            entity.DocTempType = "Word";
            entity.Description = form.Description;
            entity.UseUsersOID = form.UseUsersOID;
            entity.FileType = "Office Word";
            entity.UseUsersName = form.UseUsersName;
            entity.TDOC_FileTemplet_ActiveFlag = form.TDOC_FileTemplet_ActiveFlag;
            entity.TDOC_FileTemplet_Flag = form.TDOC_FileTemplet_Flag;
            // IDN is taken from the current user on every save, so editing a record re-stamps it
            // with the editor's IDN.
            entity.IDN = CurrentLoginUser.IDN;

            // The same Save call serves both insert and update. SubmitForm uses SaveOrUpdate
            // instead.
            _ITDOC_FileTempletBll.Save(entity);

            // The message carries the record id, not display text. The client passes this id back
            // as KeyValue to SaveTempletDoc and as fileTempletOID to OpenTempFile.
            JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = entity.SYS_FileTempletOID.ToString() };
            return Content(jsonMsg.ToString());
        }

        //打开模板
        public ActionResult SaveTempletDoc(string KeyValue)
        {
            // Replaces the stored Word file of an existing template with the file posted under the
            // form key EDITFILE. A missing record or a malformed id makes this action fail, since
            // it has no try/catch.
            TDOC_FileTemplet entity = _ITDOC_FileTempletBll.FindEntityByGet(Guid.Parse(KeyValue));

            // If the request has no file under EDITFILE, f is null and the next line throws.
            HttpPostedFileBase f=Request.Files["EDITFILE"];
            Stream sModel = f.InputStream;
            BinaryReader br = new BinaryReader(sModel);
            // Reads the whole upload into memory in one call. The stream length is cast to int, so
            // the body must fit in a single byte array.
            byte[] bt = br.ReadBytes((int)sModel.Length);
            // The new bytes replace any previous body completely. No change-log entry is written
            // here, unlike in SubmitForm.
            entity.DocTplBody = bt;
            _ITDOC_FileTempletBll.Save(entity);
            JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = "添加成功" };
            return Content(jsonMsg.ToString());
        }
        /// <summary>
        /// Sends the stored template bytes back as a download named tempfile.docx. The same name is
        /// used for every template, and the MIME type is application/msword.
        /// </summary>
        public ActionResult OpenTempFile(string fileTempletOID)
        {
            TDOC_FileTemplet entity = _ITDOC_FileTempletBll.FindEntityByGet(Guid.Parse(fileTempletOID));
            return File(entity.DocTplBody,"application/msword","tempfile.docx");
        }
        /// <summary>
        /// Returns the serialized value true without querying any templates.
        /// </summary>
        public ActionResult GetTempletList()
        {
            
                return Content(JsonHelper.ToJson(true));

        }

        #endregion
    }
}
