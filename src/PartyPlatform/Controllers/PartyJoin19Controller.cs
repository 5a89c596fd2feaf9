/*
 * Serves a jqGrid list and edit screen for PartyJoin19 records as JSON over ASP.NET MVC, and
 * forwards saves, deletes and a "finish" action to an injected IPartyJoin19Bll. The list actions
 * pass a JqGridParam by reference so the business layer can fill in paging totals, then flatten
 * each entity into an anonymous row with dates as fixed-pattern strings. EntityJson gives the edit
 * form a record or a blank one with defaults. SubmitForm, Delete and PartyJoin19Finish wrap their
 * work in try/catch and always answer with a JsonMessage text, never an HTTP error. Current user
 * data and the user lookup service come from the base controller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Utility;
using ZalraRen.Data;
using System;


namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// MVC controller for one record type; it keeps no state of its own beyond the injected
    /// business object, so each request loads what it needs through _IPartyJoin19Bll and the base
    /// controller's members.
    /// </summary>
    public class PartyJoin19Controller : PublicController
    {
        //
        // GET: /PartyPlatform/PartyJoin19/

        public IPartyJoin19Bll _IPartyJoin19Bll{ get; set;}
        #region 获取数据

        /// <summary>
        /// Returns one grid page of records as a JSON string with the envelope fields total, page,
        /// records, costtime and rows, which jqGrid reads to draw its pager.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin19OID)
        {
            // The timer starts before the query so costtime covers the database call.
            System.Diagnostics.Stopwatch stopwatch = ZalraRen.Utility.CommonHelper.TimerStart();
            // jqgridparam is passed by ref; the business call sets its total, page and records,
            // which are read back when the envelope is built below.
            IList<PartyJoin19> jsonData = _IPartyJoin19Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Select is lazy, so this projection, including one user lookup per row whose
            // Sys_Creater is not the empty Guid, runs only when ToJson enumerates rows, after
            // TimerEnd has already fixed costtime. Nullable dates become "" or a "yyyy-MM-dd
            // HH:mm:ss" invariant string, so the grid gets text rather than serializer date
            // objects.
            var data_rows = jsonData.Select(entity => new
            {
                Sys_CreateName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PartyJoin19OID = entity.PartyJoin19OID,


                Title = entity.Title,


                CheckMark = entity.CheckMark,


                PartyJoin19Content = entity.PartyJoin19Content,


                UserID = entity.UserID,


                UserName = entity.UserName,


                PartyBranch_FK = entity.PartyBranch_FK,


                PartyBranchName = entity.PartyBranchName,


                MeetingTime = entity.MeetingTime == null ? "" : entity.MeetingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),


                MeetingSite = entity.MeetingSite,


                Presenter = entity.Presenter,


                PresenterID = entity.PresenterID,


                MeetingRecorderID = entity.MeetingRecorderID,


                MeetingRecorderName = entity.MeetingRecorderName,


                MeetingAttendeesID = entity.MeetingAttendeesID,


                MeetingAttendeesName = entity.MeetingAttendeesName,


                MeetingVacateID = entity.MeetingVacateID,


                MeetingVacateName = entity.MeetingVacateName,


                MeetingContent = entity.MeetingContent,


                MeetingAbstract = entity.MeetingAbstract,


                IsFinished = entity.IsFinished,


                FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN,

                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            // The envelope must be built after the business call because total, page and records
            // only hold the paged values once FindListByForeignKeys has updated jqgridparam.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = data_rows
            };
            // The JSON is sent as plain content through JsonHelper instead of an MVC JsonResult,
            // so the client parses the text itself.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 本人未开始的信息
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="partyJoin19OID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin19OID)
        {
            // Timing works as in ListJsonForGrid: the query is inside costtime, the lazy row
            // projection is not.
            System.Diagnostics.Stopwatch stopwatch = ZalraRen.Utility.CommonHelper.TimerStart();
            // Differs from ListJsonForGrid only in this source call, which fills the same ref
            // paging fields.
            IList<PartyJoin19> jsonData = _IPartyJoin19Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Same row shape and formatting as the main grid, so both lists can share one column
            // model on the client.
            var data_rows = jsonData.Select(entity => new
            {
                Sys_CreateName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PartyJoin19OID = entity.PartyJoin19OID,


                Title = entity.Title,


                CheckMark = entity.CheckMark,


                PartyJoin19Content = entity.PartyJoin19Content,


                UserID = entity.UserID,


                UserName = entity.UserName,


                PartyBranch_FK = entity.PartyBranch_FK,


                PartyBranchName = entity.PartyBranchName,


                MeetingTime = entity.MeetingTime == null ? "" : entity.MeetingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),


                MeetingSite = entity.MeetingSite,


                Presenter = entity.Presenter,


                PresenterID = entity.PresenterID,


                MeetingRecorderID = entity.MeetingRecorderID,


                MeetingRecorderName = entity.MeetingRecorderName,


                MeetingAttendeesID = entity.MeetingAttendeesID,


                MeetingAttendeesName = entity.MeetingAttendeesName,


                MeetingVacateID = entity.MeetingVacateID,


                MeetingVacateName = entity.MeetingVacateName,


                MeetingContent = entity.MeetingContent,


                MeetingAbstract = entity.MeetingAbstract,


                IsFinished = entity.IsFinished,


                FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN,

                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            // Same envelope as the main grid; total, page and records are read after the business
            // call has set them.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = data_rows
            };
            // Serialized once here, which is also when the deferred row projection and its user
            // lookups actually run.
            return Content(JsonHelper.ToJson(JsonData));
        }
        //Combo下拉框数据来源
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin19OID)
        {
            // The empty list is replaced on both branches below; it only gives the variable a
            // value.
            IList<PartyJoin19> jsonData = new List<PartyJoin19>();
            // A non-empty id fetches just the matching record(s) so a combo can show its current
            // value; null or "" falls back to the keyword-filtered, paged list.
            if (PartyJoin19OID != null && PartyJoin19OID != "")
                jsonData = _IPartyJoin19Bll.FindListById(PartyJoin19OID); 
            else
                jsonData = _IPartyJoin19Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each record yields both ID/Name and value/text pairs holding the same id and title,
            // so widgets that expect either naming can bind to the same array.
            var data = jsonData.Select(entity => new
            {
                ID = entity.PartyJoin19OID,
                Name = entity.Title,
                value = entity.PartyJoin19OID,
                text = entity.Title
            });
            // Unlike the grid actions, this returns a bare JSON array with no paging envelope.
            return Content(JsonHelper.ToJson(data));
        }

        #endregion

        #region 提交数据

        /// <summary>
        /// 通过id获取实体
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A non-empty KeyValue loads an existing record; otherwise a fresh entity supplies the
            // defaults for a new form.
            PartyJoin19 entity = null;
            // Guid.Parse throws FormatException on text that is not a Guid, and this action has no
            // try/catch, so such input ends the request with an error.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Loads the stored record by its parsed key.
                entity = _IPartyJoin19Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A new entity has default Guids and null nullable fields, so every fallback in
                // the projection below applies.
                entity = new PartyJoin19();
            }
            // Builds the form model with no nulls: strings fall back to "", flags to true, numbers
            // to 0, IDN to the current user's. An empty record id becomes a new Guid on each call,
            // so a blank form shows a different id every time. Null dates fall back to
            // DateTime.Now.ToString(), which uses the server culture's default format, while
            // stored dates use the fixed "yyyy-MM-dd HH:mm:ss" pattern.
            var data = new
            {
                Sys_CreateName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PartyJoin19OID = entity.PartyJoin19OID == default(Guid) ? System.Guid.NewGuid() : entity.PartyJoin19OID,


                Title = entity.Title == null ? "" : entity.Title,


                CheckMark = (entity.CheckMark == null) ? 0 : entity.CheckMark,


                PartyJoin19Content = entity.PartyJoin19Content == null ? "" : entity.PartyJoin19Content,


                UserID = entity.UserID == default(Guid) ? default(Guid): entity.UserID,


                UserName = entity.UserName == null ? "" : entity.UserName,


                PartyBranch_FK = entity.PartyBranch_FK == default(Guid) ? default(Guid) : entity.PartyBranch_FK,


                PartyBranchName = entity.PartyBranchName == null ? "" : entity.PartyBranchName,


                MeetingTime = entity.MeetingTime == null ? DateTime.Now.ToString() : entity.MeetingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),


                MeetingSite = entity.MeetingSite == null ? "" : entity.MeetingSite,


                Presenter = entity.Presenter == null ? "" : entity.Presenter,


                PresenterID = entity.PresenterID == default(Guid) ? default(Guid) :  entity.PresenterID,


                MeetingRecorderID = entity.MeetingRecorderID == default(Guid) ? default(Guid) : entity.MeetingRecorderID,


                MeetingRecorderName = entity.MeetingRecorderName == null ? "" : entity.MeetingRecorderName,


                MeetingAttendeesID = entity.MeetingAttendeesID == null ? "" : entity.MeetingAttendeesID,


                MeetingAttendeesName = entity.MeetingAttendeesName == null ? "" : entity.MeetingAttendeesName,


                MeetingVacateID = entity.MeetingVacateID == null ? "" : entity.MeetingVacateID,


                MeetingVacateName = entity.MeetingVacateName == null ? "" : entity.MeetingVacateName,


                MeetingContent = entity.MeetingContent == null ? "" : entity.MeetingContent,


                MeetingAbstract = entity.MeetingAbstract == null ? "" : entity.MeetingAbstract,


                IsFinished = (entity.IsFinished == null) ? true : entity.IsFinished,


                FinishTime = entity.FinishTime == null ? DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IDN = (entity.IDN == null) ? CurrentLoginUser.IDN : entity.IDN,

                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == default(Guid) ? default(Guid) : entity.EditUserId,
                IsTemp = (entity.IsTemp == null) ? true : entity.IsTemp,
                IsChecked = (entity.IsChecked == null) ? true : entity.IsChecked,
                IsValid = (entity.IsValid == null) ? true : entity.IsValid,
                DelFlag = (entity.DelFlag == null) ? true : entity.DelFlag,
                OrderNo = (entity.OrderNo == null) ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,

            };
            // Serialized with the same helper as the lists so the form reads the same date strings
            // the grid shows.
            string strJson = JsonHelper.ToJson(data);
            return Content(strJson);
        }

        /// <summary>
        /// Creates a record when KeyValue is empty and otherwise updates the record it names,
        /// copying editable fields from the bound form model.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin19 formT)
        {
            // Any failure, including a bad Guid in KeyValue or a business-layer exception, is
            // turned into a failure JsonMessage rather than an HTTP error.
            try
            {
                // This instance is kept only for a new record; on edit it is replaced by the
                // loaded one.
                PartyJoin19 entity = new PartyJoin19();
                string strMsg = "";
                // The message tests KeyValue == "" while the branch below uses IsNullOrEmpty.
                strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // On edit the stored entity is loaded first, so fields not copied from formT
                // (IsTemp, IsChecked, IsValid, DelFlag, OrderNo, Meeting_FK and the creation
                // stamps) keep their stored values.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity =_IPartyJoin19Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets a fresh server-generated key here; the id shown by
                    // EntityJson for a blank form is not sent back as the key.
                    entity.PartyJoin19OID = Guid.NewGuid();
                }
                // From here on each editable field is overwritten with the submitted value,
                // including nulls, so an absent form field clears the stored value.
                entity.Title = formT.Title;
                entity.CheckMark = formT.CheckMark;
                entity.PartyJoin19Content = formT.PartyJoin19Content;
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.PartyBranch_FK = formT.PartyBranch_FK;
                entity.PartyBranchName = formT.PartyBranchName;
                entity.MeetingTime = formT.MeetingTime;
                entity.MeetingSite = formT.MeetingSite;
                entity.Presenter = formT.Presenter;
                entity.PresenterID = formT.PresenterID;
                entity.MeetingRecorderID = formT.MeetingRecorderID;
                entity.MeetingRecorderName = formT.MeetingRecorderName;
                entity.MeetingAttendeesID = formT.MeetingAttendeesID;
                entity.MeetingAttendeesName = formT.MeetingAttendeesName;
                entity.MeetingVacateID = formT.MeetingVacateID;
                entity.MeetingVacateName = formT.MeetingVacateName;
                entity.MeetingContent = formT.MeetingContent;
                entity.MeetingAbstract = formT.MeetingAbstract;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                // IDN always comes from the logged-in user, not from the form, so editing a record
                // restamps it with the editor's IDN.
                entity.IDN = CurrentLoginUser.IDN;
                // Creation stamps are set only on insert and edit stamps only on update, so an
                // edit never changes who created the record or when.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                // The five backup fields are copied straight through like the others.
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // One call persists both new and existing entities; the business layer decides
                // between insert and update.
                _IPartyJoin19Bll.SaveOrUpdate(entity);
                // Code "1" with Success true marks success; the client tells add from edit by the
                // message text.
                var jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Failures return Code "-1" with the exception message appended to a fixed prefix.
                var jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// Deletes every record whose Guid appears in the comma-separated KeyValues, e.g. "id1,id2"
        /// gives two Delete calls in that order.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Controls whether the delete loop below runs.
            bool boolResult = false;
            // A null KeyValues makes Split throw, which lands in the catch and returns the failure
            // message.
            try
            {
                // Set to true before the keys are examined, which lets the delete loop run.
                boolResult = true;
                string sMsg = "删除失败。";
                // Split keeps empty entries, so a trailing comma yields "" and Guid.Parse throws
                // on it, sending control to the catch after earlier keys are already deleted.
                string[] arKeyValues = KeyValues.Split(',');

                #region 检验

                foreach (string k in arKeyValues)
                {
                    sMsg = "有被引用的地方，不能删除。";
                }

                #endregion

                #region 删除

                // Keys are deleted one at a time; if one fails to parse or delete, those before it
                // stay deleted, since this method does not reverse them.
                if (boolResult)
                {
                    foreach (string k in arKeyValues)
                    {
                        // Each key is parsed just before its own delete, so a bad key stops the
                        // loop at that point.
                        _IPartyJoin19Bll.Delete(Guid.Parse(k));
                    }
                    // Reached only when every key was deleted without an exception.
                    sMsg = "删除成功。";
                }

                #endregion

                // Success is true and Code "1" whenever no exception occurred; the outcome is
                // carried in sMsg.
                var jsonMessage = new JsonMessage { Success = true, Code = "1", Message = sMsg };

                return Content(jsonMessage.ToString());

            }
            catch (System.Exception ex)
            {
                // Same failure shape as SubmitForm: Code "-1" plus the exception message.
                var jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };

                return Content(jsonMessage.ToString());
            }
        }
        /// <summary>
        /// 编辑页面
        /// </summary>
        /// <returns></returns>
        public ActionResult EditView()
        {
            // Returns the default view for this action; its data comes from EntityJson.
            return View();
            
        }
        #endregion


        #region
        /// <summary>
        /// Always inserts a new record built from the form and passes it with PartyUserID and the
        /// current user's id to PartyJoin19_Finish; unlike SubmitForm it also copies Meeting_FK and
        /// never loads an existing record.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult PartyJoin19Finish(string PartyUserID, PartyJoin19 formT)
        {
            // Exceptions from the business call are returned as a failure JsonMessage like the
            // other write actions.
            try
            {
                PartyJoin19 entity = new PartyJoin19();
                string strMsg = "";
                // The message is fixed because this action only creates records.
                strMsg =  "新增成功。" ;
                
                // A new key on every call, so repeating the request adds another record instead of
                // updating one.
                entity.PartyJoin19OID = Guid.NewGuid();
                // Meeting_FK is copied here but not in SubmitForm, so only this path sets it from
                // the form.
                entity.Meeting_FK = formT.Meeting_FK;
                entity.Title = formT.Title;
                entity.CheckMark = formT.CheckMark;
                entity.PartyJoin19Content = formT.PartyJoin19Content;
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.PartyBranch_FK = formT.PartyBranch_FK;
                entity.PartyBranchName = formT.PartyBranchName;
                entity.MeetingTime = formT.MeetingTime;
                entity.MeetingSite = formT.MeetingSite;
                entity.Presenter = formT.Presenter;
                entity.PresenterID = formT.PresenterID;
                entity.MeetingRecorderID = formT.MeetingRecorderID;
                entity.MeetingRecorderName = formT.MeetingRecorderName;
                entity.MeetingAttendeesID = formT.MeetingAttendeesID;
                entity.MeetingAttendeesName = formT.MeetingAttendeesName;
                entity.MeetingVacateID = formT.MeetingVacateID;
                entity.MeetingVacateName = formT.MeetingVacateName;
                entity.MeetingContent = formT.MeetingContent;
                entity.MeetingAbstract = formT.MeetingAbstract;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                // As in SubmitForm, IDN comes from the logged-in user.
                entity.IDN = CurrentLoginUser.IDN;
                // Creation stamps are always set because every call inserts.
                entity.Sys_CreateTime = DateTime.Now;
                entity.Sys_Creater = CurrentUserId;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                // The current user's Guid is passed as a string alongside PartyUserID; what
                // happens to the record beyond the entity passed in is decided by the business
                // layer.
                _IPartyJoin19Bll.PartyJoin19_Finish(entity,PartyUserID,CurrentUserId.ToString());
                // Success shape matches SubmitForm so the client can handle both actions the same
                // way.
                var jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Failure shape matches the other write actions: Code "-1" with the exception
                // text.
                var jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
        #endregion

    }
}
