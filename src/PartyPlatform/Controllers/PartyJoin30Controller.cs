/*
 * An MVC controller that serves PartyJoin30 records as JSON for a paged grid, a dropdown and a
 * single-record form, and saves and deletes them. Every action goes through _IPartyJoin30Bll. The
 * two grid actions pass jqgridparam by ref so the Bll can fill in the paging totals that go into
 * the response. Both grid actions and EntityJson also look up the creator's user name through
 * _ITUserBll. SubmitForm and Delete catch every exception and answer with a JsonMessage: Success
 * false, Code "-1" and the exception text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Actions write serialized JSON through Content rather than returning a JsonResult, so the
    /// JsonHelper formatting is used throughout.
    /// </summary>
    public class PartyJoin30Controller : PublicController
    {
        /// <summary>
        /// Must be set before any action runs, since every action calls through it without a null
        /// check.
        /// </summary>
        public IPartyJoin30Bll _IPartyJoin30Bll { get; set; }

        /// <summary>
        /// 根据关键字查询列表-返回Json格式
        /// </summary>
        /// <returns>返回Json格式的数据</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, String keywords,string partyJoin30OID)
        {
            // costtime is read from this stopwatch while the response object is built. The rows
            // projection is deferred and only runs during serialization, so the per-row user-name
            // lookups are not counted in it.
            Stopwatch stopwatch = CommonHelper.TimerStart(); //计时器开始

            // jqgridparam is passed by ref so the Bll can update total, page and records. Those
            // values are read after this call, so the query must come first.
            var list = _IPartyJoin30Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = (from r in list
                        select new
                        {
                            // An empty Guid means there is no creator, and the name becomes "".
                            // Otherwise there is one user lookup per row, and its UserName is read
                            // directly from the result.
                            Sys_CreaterName = r.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(r.Sys_Creater).UserName,
                            PartyJoin30OID = r.PartyJoin30OID,
                            Title = r.Title,
                            CheckMark = r.CheckMark,
                            PartyJoin30Content = r.PartyJoin30Content,
                            UserID = r.UserID,
                            UserName = r.UserName,
                            IsFinished = r.IsFinished,
                            FinishTime = r.FinishTime == null ? "" : r.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                            IDN = r.IDN,
                            Sys_CreateTime = r.Sys_CreateTime == null ? "" : r.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                            Sys_Creater = r.Sys_Creater,
                            EditDate = r.EditDate == null ? "" : r.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                            EditUserId = r.EditUserId,
                            IsTemp = r.IsTemp,
                            IsChecked = r.IsChecked,
                            IsValid = r.IsValid,
                            DelFlag = r.DelFlag,
                            OrderNo = r.OrderNo,
                            Backup1 = r.Backup1,
                            Backup2 = r.Backup2,
                            Backup3 = r.Backup3,
                            Backup4 = r.Backup4,
                            Backup5 = r.Backup5
                        })
            };
            // The deferred rows query is enumerated here, so any Bll or user-lookup exception
            // surfaces during serialization, not earlier.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 根据关键字查询列表(议程未开始且个人列表)-返回Json格式
        /// </summary>
        /// <returns>返回Json格式的数据</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, String keywords, string partyJoin30OID)
        {
            // Same timing behaviour as ListJsonForGrid: costtime covers the Bll query but not the
            // row projection.
            Stopwatch stopwatch = CommonHelper.TimerStart(); //计时器开始

            // Only the Bll query differs from ListJsonForGrid. Paging totals come back through the
            // ref parameter in the same way.
            var list = _IPartyJoin30Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = (from r in list
                        select new
                        {
                            // One user lookup per row with a non-empty creator. An empty Guid
                            // gives an empty name.
                            Sys_CreaterName = r.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(r.Sys_Creater).UserName,
                            PartyJoin30OID = r.PartyJoin30OID,
                            Title = r.Title,
                            CheckMark = r.CheckMark,
                            PartyJoin30Content = r.PartyJoin30Content,
                            UserID = r.UserID,
                            UserName = r.UserName,
                            IsFinished = r.IsFinished,
                            FinishTime = r.FinishTime == null ? "" : r.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                            IDN = r.IDN,
                            Sys_CreateTime = r.Sys_CreateTime == null ? "" : r.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                            Sys_Creater = r.Sys_Creater,
                            EditDate = r.EditDate == null ? "" : r.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture),
                            EditUserId = r.EditUserId,
                            IsTemp = r.IsTemp,
                            IsChecked = r.IsChecked,
                            IsValid = r.IsValid,
                            DelFlag = r.DelFlag,
                            OrderNo = r.OrderNo,
                            Backup1 = r.Backup1,
                            Backup2 = r.Backup2,
                            Backup3 = r.Backup3,
                            Backup4 = r.Backup4,
                            Backup5 = r.Backup5
                        })
            };
            // The response has the same JSON shape as ListJsonForGrid, so one grid definition can
            // read either action.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 根据查询条件得到DropDownList的JSON数据
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, String keywords, String PartyJoin30OID)
        {
            // The initial list is replaced in both branches below.
            IList<PartyJoin30> list = new List<PartyJoin30>();
            // A non-empty id selects the lookup by id. Null or "" falls back to the keyword
            // search, which also fills paging data in jqgridparam even though the dropdown output
            // ignores it.
            if (PartyJoin30OID != null && PartyJoin30OID != "")
                list = _IPartyJoin30Bll.FindListById(PartyJoin30OID);
            else
                list = _IPartyJoin30Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each record becomes a dropdown option with text and value set to its id, and label
            // and para set to its Title.
            var json = from r in list
                       select new { text = r.PartyJoin30OID, label = r.Title, value = r.PartyJoin30OID, para = r.Title };

            return Content(JsonHelper.ToJson(json));
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so posted
        /// values containing markup are not rejected before the action runs.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PartyJoin30 entity = null;
            // A non-empty KeyValue must parse as a Guid. Guid.Parse throws FormatException
            // otherwise, and nothing here catches it.
            if (!String.IsNullOrEmpty(KeyValue))
            {
                entity = _IPartyJoin30Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty KeyValue yields a blank entity, and the defaults below turn it into a
                // new-record template.
                entity = new PartyJoin30();
            }
            // The form defaults are: a fresh Guid when the id is empty, so each blank request gets
            // a different id; "" for null strings; 0 for null numbers; true for null flags; and
            // the current login user's IDN. A null date becomes DateTime.Now.ToString(), which
            // uses the current culture. Stored dates use the invariant "yyyy-MM-dd HH:mm:ss"
            // format.
            var jsonData = new
            {
                Sys_CreaterName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName
                   ,
                PartyJoin30OID = entity.PartyJoin30OID == default(Guid) ? System.Guid.NewGuid() : entity.PartyJoin30OID
                   ,
                Title = entity.Title == null ? "" : entity.Title
                   ,
                CheckMark = entity.CheckMark == null ? 0 : entity.CheckMark
                   ,
                PartyJoin30Content = entity.PartyJoin30Content == null ? "" : entity.PartyJoin30Content
                   ,
                UserID = entity.UserID == default(Guid) ? entity.UserID : entity.UserID
                   ,
                UserName = entity.UserName == null ? "" : entity.UserName
                   ,
                IsFinished = entity.IsFinished == null ? true : entity.IsFinished
                   ,
                FinishTime = entity.FinishTime == null ? DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
                   ,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN
                   ,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
                   ,
                Sys_Creater = entity.Sys_Creater == default(Guid) ? entity.Sys_Creater : entity.Sys_Creater
                   ,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
                   ,
                EditUserId = entity.EditUserId == default(Guid) ? entity.EditUserId : entity.EditUserId
                   ,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp
                   ,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked
                   ,
                IsValid = entity.IsValid == null ? true : entity.IsValid
                   ,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag
                   ,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo
                   ,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1
                   ,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2
                   ,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3
                   ,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4
                   ,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5


            };
            // The anonymous object is serialized here.
            string strJson = JsonHelper.ToJson(jsonData);
            return Content(strJson);
        }


        /// <summary>
        /// 提交数据
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">实体</param>
        /// <returns>返回标准Json</returns>
        [HttpPost]
        public ActionResult SubmitForm(String KeyValue, PartyJoin30 formT)
        {

            // Any exception from parsing, loading or saving ends in the failure JSON below rather
            // than an error page.
            try
            {
                PartyJoin30 entity = new PartyJoin30();
                // The success message depends only on whether KeyValue is empty: empty is treated
                // as an add, anything else as an edit.
                string msg = String.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    // If LoadFromId returns null, the first assignment below throws. The catch
                    // then reports the failure.
                    entity = _IPartyJoin30Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record's id is generated here on the server, so any id posted in formT
                    // is ignored.
                    entity.PartyJoin30OID = System.Guid.NewGuid();
                }

                // Only these editable fields come from the posted form. IsTemp, IsChecked,
                // IsValid, DelFlag and OrderNo are not copied, so they keep their loaded values on
                // edit and their type defaults on insert.
                entity.Title = formT.Title;
                entity.CheckMark = formT.CheckMark;
                entity.PartyJoin30Content = formT.PartyJoin30Content;
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                // IDN is always overwritten with the current login user's value, on edits as well
                // as inserts.
                entity.IDN = CurrentLoginUser.IDN;
                // Creation stamps are set only on insert. An edit sets EditDate and EditUserId and
                // leaves the stored creation stamps unchanged.
                if (String.IsNullOrEmpty(KeyValue))
                {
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

                // Both new and loaded entities go through the same persistence call.
                _IPartyJoin30Bll.SaveOrUpdate(entity);

                // Code "1" with Success true is the success shape the client receives. Failures
                // use Code "-1".
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = msg;
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // The exception's Message is appended to the failure text and returned to the
                // client.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">主键，以逗号分隔</param>
        /// <returns>返回标准Json</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // A null KeyValues makes Split throw. That exception, and any parse or delete failure,
            // is turned into the failure JSON.
            try
            {
                bool isReference = true;
                string errMsg = "删除失败。";

                // The ids are split on commas with no trimming. For example, "a,b" gives two
                // deletes. "a,,b" gives an empty entry whose Guid.Parse throws, after "a" has
                // already been passed to Delete.
                string[] values = KeyValues.Split(',');
                foreach (string val in values)
                {
                    errMsg = "有被引用的地方，不能删除。";
                }


                if (isReference)
                {
                    foreach (string val in values)
                    {
                        // Ids are deleted one at a time in list order.
                        _IPartyJoin30Bll.Delete(Guid.Parse(val));
                    }
                    // The success message is set only after every id has been deleted without an
                    // exception.
                    errMsg = "删除成功。";
                }



                // Success is reported with whatever message errMsg holds at this point.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = errMsg;
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // The failure text includes the exception message, and is returned with Code "-1".
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }
    }
}
