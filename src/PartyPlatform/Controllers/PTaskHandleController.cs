/*
 * Serves JSON endpoints and views for task-handle records: grid lists, dropdown sources, a
 * single-record form payload, saving, scoring, deletion and per-month statistics. Each action
 * turns a request into calls on the handle service, or on the task service for parent-task
 * choices. It then projects the entities into anonymous objects and returns them as JSON text
 * through JsonHelper or JsonMessage. The three grid actions share one row shape and one paging
 * envelope, whose counts the service fills through the ref grid parameter. The scoring, submit and
 * delete actions catch any exception and report it as a failure message with code -1 instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Data;
using System.Diagnostics;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Controller whose actions are reached over HTTP; the user service, current user id and login
    /// user it reads are not declared here and come from PublicController.
    /// </summary>
    public class PTaskHandleController : PublicController
    {

        /// <summary>
        /// Handle service behind almost every read and write in this controller; it is a settable
        /// property never assigned in this class, so it has to be set before any action runs.
        /// </summary>
        public IPTaskHandleBll _IPTaskHandleBll { get; set; }
        /// <summary>
        /// Parent task service, used only by PTask_FKListJsonForDdl to list tasks for the dropdown.
        /// </summary>
        public IPTaskBll _IPTaskBll { get; set; }

        #region 列表信息
        /// <summary>
        /// Returns one page of handle rows for a grid, optionally filtered by keywords and parent
        /// task, and fills in missing handlers before projecting the rows.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string PTask_FK, string pTaskHandleOID)
        {
            // Started before the query, so costtime covers the lookup and the handler repair loop.
            Stopwatch timer = CommonHelper.TimerStart();
            // The grid sorts by its column name PTask_FKName, which is remapped to the parent
            // task's TaskName path; other sort columns pass through unchanged, and a null sidx
            // skips the check so Trim is never called on null.
            if (jqgridparam.sidx != null)
            {
                if (jqgridparam.sidx.Trim() == "PTask_FKName")
                {
                    jqgridparam.sidx = "PTask_FK.TaskName";
                }
            }
            // Passed by ref so the service can set total, page and records, which the envelope
            // below reads back.
            IList<PTaskHandle> listEntity = _IPTaskHandleBll.FindListByForeignKeys(ref jqgridparam, keywords, PTask_FK);
            //修正当处理人为空值时，通过接收单位自动判定处理人
            foreach (var entityNull in listEntity)
            {
                // A row with an empty handler takes a person in charge of its receiving department
                // and is saved at once, so this read request writes to the store; if the
                // department yields no one, the row stays as it was and is shown with an empty
                // handler.
                if (entityNull.HandlerID.IsEmptyGuid())
                {
                    IList<TUser> tUsers = new List<TUser>();
                    tUsers = _ITUserBll.FindPersonInChargeListForCenternOrg(entityNull.ReceiveDeptID);
                    if (tUsers.Count>=1)
                    {
                        // Only the first match is used, so with several people in charge the order
                        // returned by the service decides who becomes handler.
                        entityNull.Handler = tUsers[0].UserName.ToString();
                        entityNull.HandlerID = tUsers[0].TUserOID;
                        // The IDN is copied from the same user along with the name and id, so all
                        // three handler fields stay consistent.
                        entityNull.IDN = tUsers[0].IDN;
                        _IPTaskHandleBll.SaveOrUpdate(entityNull);
                    }

                   
                }

            }
            //修正当处理人为空值时，，通过接收单位自动判定处理人

            var jsonData = listEntity.Select(entity => new
            {
                WFCreatePersonName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PTaskHandleOID = entity.PTaskHandleOID,
                TaskName = entity.TaskName,
                TaskDescription = entity.TaskDescription,
                AssignDate = entity.AssignDate != null ? entity.AssignDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                LimitDate = entity.LimitDate != null ? entity.LimitDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                ReceiveDept = entity.ReceiveDept,
                ReceiveDeptID = entity.ReceiveDeptID,
                Handler = entity.Handler,
                HandlerID = entity.HandlerID,
                Result = entity.Result,
                HandleTime = entity.HandleTime != null ? entity.HandleTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                IsOverdue = entity.IsOverdue,
                Score = entity.Score,
                RealScore = entity.RealScore,
                ScoreReason = entity.ScoreReason,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime_str = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate_str = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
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
                PTask_FK = entity.PTask_FK == null ? Guid.Empty : entity.PTask_FK.PTaskOID,
            //临时作为显示    
                PTask_FK_Name = entity.PTask_FK == null ? "" : entity.PTask_FK.TaskName,

            });
            // Each row costs one user lookup for the creator name, skipped when Sys_Creater is
            // empty; null dates become empty strings and the others are written as yyyy-MM-dd with
            // the invariant culture, so the output does not depend on server culture.
            var jsonData1 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = jsonData
            };
            // The Select above is lazy, so the per-row creator lookups run here during
            // serialization, after costtime was already taken when the envelope was built.
            return Content(JsonHelper.ToJson(jsonData1));

        }
        #endregion

        #region 当前登录人员处理任务列表信息
        /// <summary>
        /// Lists the handle rows assigned to one receiver, defaulting to the signed-in user, in the
        /// main grid's row shape plus a State text.
        /// </summary>
        public ActionResult ListTaskForHandler(JqGridParam jqgridparam, string keywords, string ReceiverID)
        {
            Stopwatch timer = CommonHelper.TimerStart();
            // Same remap of the PTask_FKName sort column as in ListJsonForGrid.
            if (jqgridparam.sidx != null)
            {
                if (jqgridparam.sidx.Trim() == "PTask_FKName")
                {
                    jqgridparam.sidx = "PTask_FK.TaskName";
                }
            }
            IList<PTaskHandle> listEntity = new List<PTaskHandle>();
            // A null or empty ReceiverID falls back to CurrentUserId as a string, so without the
            // parameter the list shows the caller's own tasks.
            var receiverID = (ReceiverID.IsNullOrEmpty() ? CurrentUserId.ToString() : ReceiverID);
            // The fourth argument is passed as an empty string; paging totals come back through
            // the ref grid parameter.
            listEntity = _IPTaskHandleBll.FindTaskByHandlers(ref jqgridparam, keywords, receiverID, "");
            // State reads 已办理 when HandleTime is set and 未办理 otherwise, so a row counts as handled
            // as soon as it has a handle time, whatever its Status field holds.
            var jsonData = listEntity.Select(entity => new
            {
                WFCreatePersonName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PTaskHandleOID = entity.PTaskHandleOID,
                TaskName = entity.TaskName,
                TaskDescription = entity.TaskDescription,
                AssignDate = entity.AssignDate != null ? entity.AssignDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                LimitDate = entity.LimitDate != null ? entity.LimitDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                ReceiveDept = entity.ReceiveDept,
                ReceiveDeptID = entity.ReceiveDeptID,
                Handler = entity.Handler,
                HandlerID = entity.HandlerID,
                Result = entity.Result,
                HandleTime = entity.HandleTime != null ? entity.HandleTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                State = entity.HandleTime != null ? "已办理" : "未办理",
                IsOverdue = entity.IsOverdue,
                Score = entity.Score,
                RealScore = entity.RealScore,
                ScoreReason = entity.ScoreReason,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime_str = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate_str = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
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
                PTask_FK = entity.PTask_FK == null ? Guid.Empty : entity.PTask_FK.PTaskOID,
                //临时作为显示    
                PTask_FK_Name = entity.PTask_FK == null ? "" : entity.PTask_FK.TaskName,

            });
            // As in the main grid, costtime is measured before the lazily built rows are
            // serialized by JsonHelper.
            var jsonData1 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = jsonData
            };
            return Content(JsonHelper.ToJson(jsonData1));

        }
        #endregion

        #region 我提交的任务
        /// <summary>
        /// Lists the records FindSelfUnstartInfo returns for the keywords, in the same row shape as
        /// the main grid.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string PTask_FK, string pTaskHandleOID)
        {
            Stopwatch timer = CommonHelper.TimerStart();
           
            // No sort-column remap runs here; sidx reaches the service exactly as the grid sent
            // it, and paging counts come back through the ref parameter.
            IList<PTaskHandle> listEntity = _IPTaskHandleBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
           
            // Creator names cost one user lookup per row, made when the rows are serialized;
            // missing dates become empty strings.
            var jsonData = listEntity.Select(entity => new
            {
                WFCreatePersonName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PTaskHandleOID = entity.PTaskHandleOID,
                TaskName = entity.TaskName,
                TaskDescription = entity.TaskDescription,
                AssignDate = entity.AssignDate != null ? entity.AssignDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                LimitDate = entity.LimitDate != null ? entity.LimitDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                ReceiveDept = entity.ReceiveDept,
                ReceiveDeptID = entity.ReceiveDeptID,
                Handler = entity.Handler,
                HandlerID = entity.HandlerID,
                Result = entity.Result,
                HandleTime = entity.HandleTime != null ? entity.HandleTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                IsOverdue = entity.IsOverdue,
                Score = entity.Score,
                RealScore = entity.RealScore,
                ScoreReason = entity.ScoreReason,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime_str = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate_str = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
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
                PTask_FK = entity.PTask_FK == null ? Guid.Empty : entity.PTask_FK.PTaskOID,
                //临时作为显示    
                PTask_FK_Name = entity.PTask_FK == null ? "" : entity.PTask_FK.TaskName,

            });
            // Paging fields come from the values the service wrote into jqgridparam; costtime
            // stops before the rows are enumerated.
            var jsonData1 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = jsonData
            };
            return Content(JsonHelper.ToJson(jsonData1));

        }
        #endregion

        #region 关联父表的下拉框列表返回
        /// <summary>
        /// Feeds a dropdown from handle rows: a given PTaskHandleOID loads those rows by id,
        /// otherwise the rows come from the keyword and parent-task search.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PTask_FK, string PTaskHandleOID)
        {
            IList<PTaskHandle> listEntity = new List<PTaskHandle>();
            // Both null and empty ids take the search branch.
            if (PTaskHandleOID !=null && PTaskHandleOID!="")
            {
                //显示查询出来的数据
                listEntity = _IPTaskHandleBll.FindListById(PTaskHandleOID);
            }
            else
            {
                //用于外键下拉框列表
                listEntity = _IPTaskHandleBll.FindListByForeignKeys(ref jqgridparam, keywords, PTask_FK);
            }

            // value and text come from the parent task, not from the handle itself, so several
            // handles of one task give repeated options; a handle without a parent task gives an
            // empty Guid and empty text.
            var jsonData = listEntity.Select(entity => new
                {
                    PTaskHandleOID = entity.PTaskHandleOID,
                    value = entity.PTask_FK == null ? Guid.Empty : entity.PTask_FK.PTaskOID,
                    text = entity.PTask_FK == null ? "" : entity.PTask_FK.TaskName,


                });

            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion

        #region 表对象的实体Json返回
        /// <summary>
        /// Builds the form payload for one handle, or for a blank new one when KeyValue is empty.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PTaskHandle eneity = null;

            // A non-empty key must parse as a Guid; a malformed key makes Guid.Parse throw out of
            // the action, as nothing here catches it.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                eneity = _IPTaskHandleBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                eneity = new PTaskHandle();
            }
            // The creator name needs a user lookup, skipped for a new entity whose Sys_Creater is
            // Guid.Empty.
            var userName = eneity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(eneity.Sys_Creater).UserName : "";
            // Nulls are replaced with form defaults: strings become empty, numbers zero, nullable
            // flags true and IDN the signed-in user's IDN; an empty id is replaced with a freshly
            // generated Guid, and a missing date falls back to DateTime.Now in the current
            // culture's default format rather than yyyy-MM-dd. IsOverdue becomes the text 是 only
            // when it is true, so both false and null give 否.
            var jsonData = new
            {
            WFCreatePersonName = userName,
PTaskHandleOID = (eneity.PTaskHandleOID == Guid.Empty) ? Guid.NewGuid() : eneity.PTaskHandleOID,
TaskName = (eneity.TaskName == null) ? "" : eneity.TaskName,
TaskDescription = (eneity.TaskDescription == null) ? "" : eneity.TaskDescription,
AssignDate = (eneity.AssignDate != null) ? eneity.AssignDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
LimitDate = (eneity.LimitDate != null) ? eneity.LimitDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
ReceiveDept = (eneity.ReceiveDept == null) ? "" : eneity.ReceiveDept,
ReceiveDeptID = (eneity.ReceiveDeptID == null) ? "" : eneity.ReceiveDeptID,
Handler = (eneity.Handler == null) ? "" : eneity.Handler,
HandlerID = (eneity.HandlerID == Guid.Empty) ? Guid.Empty : eneity.HandlerID,
Result = (eneity.Result == null) ? "" : eneity.Result,
HandleTime = (eneity.HandleTime != null) ? eneity.HandleTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
IsOverdue = true == eneity.IsOverdue ? "是" : "否", 
Score = (eneity.Score == null) ? 0.0 : eneity.Score,
RealScore = (eneity.RealScore == null) ? 0.0 : eneity.RealScore,
ScoreReason = (eneity.ScoreReason == null) ? "" : eneity.ScoreReason,
Status = (eneity.Status == null) ? "" : eneity.Status,
IDN = (eneity.IDN == null) ? CurrentLoginUser.IDN : eneity.IDN,
StartFlowFlag = (eneity.StartFlowFlag == null) ? true : eneity.StartFlowFlag,
IsFlowEnd = (eneity.IsFlowEnd == null) ? true : eneity.IsFlowEnd,
Sys_CreateTime_str = (eneity.Sys_CreateTime != null) ? eneity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
Sys_Creater = (eneity.Sys_Creater == Guid.Empty) ? Guid.Empty : eneity.Sys_Creater,
EditDate_str = (eneity.EditDate != null) ? eneity.EditDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
EditUserId = (eneity.EditUserId == Guid.Empty) ? Guid.Empty : eneity.EditUserId,
IsTemp = (eneity.IsTemp == null) ? true : eneity.IsTemp,
IsChecked = (eneity.IsChecked == null) ? true : eneity.IsChecked,
IsValid = (eneity.IsValid == null) ? true : eneity.IsValid,
DelFlag = (eneity.DelFlag == null) ? true : eneity.DelFlag,
OrderNo = (eneity.OrderNo == null) ? 0 : eneity.OrderNo,
Backup1 = (eneity.Backup1 == null) ? "" : eneity.Backup1,
Backup2 = (eneity.Backup2 == null) ? "" : eneity.Backup2,
Backup3 = (eneity.Backup3 == null) ? "" : eneity.Backup3,
Backup4 = (eneity.Backup4 == null) ? "" : eneity.Backup4,
Backup5 = (eneity.Backup5 == null) ? "" : eneity.Backup5,
PTask_FK = eneity.PTask_FK == null ? Guid.Empty : eneity.PTask_FK.PTaskOID,
//临时作为显示    
PTask_FK_Name = eneity.PTask_FK == null ? "" : eneity.PTask_FK.TaskName,

            };
            string strJson = JsonHelper.ToJson(jsonData);
            return Content(strJson);

        }
        #endregion

        #region 打分评估
        /// <summary>
        /// Records a score on an existing handle: only RealScore and ScoreReason are copied from
        /// the form, and every other field keeps its stored value.
        /// </summary>
        public ActionResult SubmitCheckResult(string KeyValue, PTaskHandle formT)
        {
            try
            {
                var entity = new PTaskHandle();
                // Without a key there is nothing to score, so the action reports failure with code
                // -1 and saves nothing.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // The stored entity is loaded first so the save writes its other fields back
                    // unchanged; an unparsable key throws into the catch below.
                    entity = _IPTaskHandleBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.RealScore = formT.RealScore;
                    entity.ScoreReason = formT.ScoreReason;
                    _IPTaskHandleBll.SaveOrUpdate(entity);
                    var jsonData = new JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "打分成功!"
                    };
                    return Content(jsonData.ToString());
                }
                else
                {
                    var jsonData = new JsonMessage
                    {
                        Success = false,
                        Code = "-1",
                        Message = "打分失败，请检查"
                    };
                    return Content(jsonData.ToString());
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a bad key or a failed load or save, comes back as a -1
                // message carrying the exception text.
                var jsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message
                };
                return Content(jsonData.ToString());
            }
        }
        #endregion

        #region 保存表单数据[新增/编辑]
        /// <summary>
        /// Saves the form: with a key it records a handling result on the existing row, without one
        /// it creates a new row from the posted fields.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PTaskHandle formT, string PTask_FK)
        {
            try
            {
                var entity = new PTaskHandle();
                // The success text is chosen up front from the same KeyValue test that picks the
                // branch below.
                string text = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPTaskHandleBll.LoadFromId(Guid.Parse(KeyValue));
                    // Only Result, HandleTime and IsOverdue change on an existing row; the other
                    // posted fields are ignored.
                    entity.Result = formT.Result;
                    // HandleTime is the server's current time, not a posted value.
                    entity.HandleTime = DateTime.Now;
                    // IsOverdue is true when now is later than LimitDate. A null LimitDate boxes
                    // to null and Convert.ToDateTime turns it into DateTime.MinValue, so a row
                    // with no limit is always marked overdue; handling at exactly the limit
                    // instant counts as on time because Compare returns 0.
                    if (DateTime.Compare(DateTime.Now, Convert.ToDateTime(entity.LimitDate)) > 0)
                    {
                        entity.IsOverdue = true;
                    }
                    else
                    {
                        entity.IsOverdue = false;
                    }
                }
                else
                {
                    // A new row gets a fresh id, the creation time, the signed-in user as creator
                    // and that user's IDN; the two workflow flags start false whatever the form
                    // sent.
                    entity.PTaskHandleOID = Guid.NewGuid();
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                    entity.IDN = CurrentLoginUser.IDN;
                    entity.TaskName = formT.TaskName;
                    entity.TaskDescription = formT.TaskDescription;
                    entity.AssignDate = formT.AssignDate;
                    entity.LimitDate = formT.LimitDate;
                    entity.ReceiveDept = formT.ReceiveDept;
                    entity.ReceiveDeptID = formT.ReceiveDeptID;
                    entity.Handler = formT.Handler;
                    entity.HandlerID = formT.HandlerID;
                    entity.Result = formT.Result;
                    entity.HandleTime = formT.HandleTime;
                    entity.IsOverdue = formT.IsOverdue;
                    entity.Score = formT.Score;
                    entity.RealScore = formT.RealScore;
                    entity.ScoreReason = formT.ScoreReason;
                    entity.Status = formT.Status;
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Backup1 = formT.Backup1;
                    entity.Backup2 = formT.Backup2;
                    entity.Backup3 = formT.Backup3;
                    entity.Backup4 = formT.Backup4;
                    entity.Backup5 = formT.Backup5;
                }
                this._IPTaskHandleBll.SaveOrUpdate(entity);
                var jsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = text
                };
                return Content(jsonData.ToString());
            }
            catch (Exception e)
            {
                // Exceptions from parsing, loading or saving come back as a -1 message with the
                // exception text.
                var jsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message
                };
                return Content(jsonData.ToString());
            }
        }
        #endregion

        #region 删除数据
        /// <summary>
        /// Deletes the handles whose ids arrive as one comma-separated string.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool isSubmit = true;
                string message = "删除失败。";
                // Splitting keeps empty pieces, so an empty string, a trailing comma or a doubled
                // comma yields an empty item that Guid.Parse rejects; a null KeyValues throws when
                // Split is called.
                string[] KeyValueArray = KeyValues.Split(new char[] { ',' });
                foreach (string item in KeyValueArray)
                {
                    message = "有被引用的地方，不能删除。";
                }
                if (isSubmit)
                {
                    // Ids are parsed and deleted one at a time in list order; if one fails, those
                    // before it stay deleted and the catch reports the failure.
                    foreach (string item in KeyValueArray)
                    {
                        this._IPTaskHandleBll.Delete(Guid.Parse(item));
                    }
                    message = "删除成功。";
                }
                var jsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = message
                };
                return Content(jsonData.ToString());
            }
            catch (Exception e)
            {
                var jsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message
                };
                return Content(jsonData.ToString());
            }
        }
        #endregion

        #region 父表的下拉框数据返回
        /// <summary>
        /// Feeds the parent-task dropdown: a given PTaskOID loads those tasks by id, otherwise
        /// tasks matching the keywords are fetched through the ref grid parameter; each option
        /// pairs PTaskOID with TaskName.
        /// </summary>
        public ActionResult PTask_FKListJsonForDdl(JqGridParam jqgridparam, string keywords, string PTaskOID)
        {
            IList<PTask> listEntity = new List<PTask>();
            if (PTaskOID !=null && PTaskOID !="")
            {//显示查询的数据
                listEntity = _IPTaskBll.FindListById(PTaskOID);
            }
            else
            {//用于绑定表对象
                // The service may update the paging fields through ref, but this action returns
                // only the option list without them.
                listEntity = _IPTaskBll.FindListByKeyWords(ref jqgridparam, keywords);
            }

            var jsonData = listEntity.Select(entity => new
            {

                value = entity.PTaskOID,
                text = entity.TaskName
            });
            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion

        #region 页面权限设置
        /// <summary>
        /// Each of these three actions only renders the view of the same name, with no model.
        /// </summary>
        public ActionResult DealTask()
        {
            return View();
        }
        public ActionResult ViewTaskCheck()
        {
            return View();
        }
        public ActionResult CheckTask()
        {
            return View();
        }
        #endregion
        #region 数据分析

        /// <summary>
        /// Builds twelve monthly series for the current year, one slot per calendar month, and
        /// returns them as a chart payload.
        /// </summary>
        public ActionResult AnalysisTaskHandleRate()
        {
            string[] taskMonth = new string[12];
            int[] MonthlyTaskAssignNumber = new int[12];
            int[] MonthlyTaskComplatedNumber = new int[12];
            int[] MonthlyTaskDelayedNumber = new int[12];
            int[] MonthlyTaskInProcessNumber = new int[12];
            // nowMonth holds DateTime.Now.Year, which supplies the year of each month's first day
            // below.
            int nowMonth = DateTime.Now.Year;
            for (int i = 0; i < 12; ++i)
            {
                // Slot i is month i + 1, stored as its first day in the current culture's short
                // date format; for i = 1 the range runs from day 1 of month 2 to day 28 or 29,
                // because adding one month and subtracting one day lands on the month's last day.
                taskMonth[i] = new DateTime(nowMonth, i + 1, 1).ToShortDateString();
                // Each of these four lines calls GetMonthlyTaskAssignNumber with the same start
                // and end strings and keeps one element: index 0 for the assign series, 1
                // completed, 2 delayed and 3 in process, so the result must hold at least four
                // entries; the service is called 48 times per request.
                MonthlyTaskAssignNumber[i] = _IPTaskHandleBll.GetMonthlyTaskAssignNumber(taskMonth[i].ToString(), taskMonth[i].ToDateTime().AddMonths(1).AddDays(-1).ToString())[0];
                MonthlyTaskComplatedNumber[i] = _IPTaskHandleBll.GetMonthlyTaskAssignNumber(taskMonth[i].ToString(), taskMonth[i].ToDateTime().AddMonths(1).AddDays(-1).ToString())[1];
                MonthlyTaskDelayedNumber[i] = _IPTaskHandleBll.GetMonthlyTaskAssignNumber(taskMonth[i].ToString(), taskMonth[i].ToDateTime().AddMonths(1).AddDays(-1).ToString())[2];
                MonthlyTaskInProcessNumber[i] = _IPTaskHandleBll.GetMonthlyTaskAssignNumber(taskMonth[i].ToString(), taskMonth[i].ToDateTime().AddMonths(1).AddDays(-1).ToString())[3];
            }

            // The chart keys differ from the array names: taskMonthes carries the assign counts,
            // taskRecord completed, taskRecordes delayed and cont in process.
            var jsonData = new 
            {

                taskMonth = taskMonth,
                taskMonthes = MonthlyTaskAssignNumber,
                taskRecord = MonthlyTaskComplatedNumber,
                taskRecordes = MonthlyTaskDelayedNumber,
                cont = MonthlyTaskInProcessNumber

            };
            return Content(JsonHelper.ToJson(jsonData));

        }
        #endregion

    }
}
