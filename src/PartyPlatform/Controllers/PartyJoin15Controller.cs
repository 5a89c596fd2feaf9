/*
 * Serves JSON for a jqGrid-style list, a dropdown and an edit form over PartyJoin15 records, and
 * takes form submissions and comma-separated deletions. Every action goes through the business
 * object in _IPartyJoin15Bll. Rows that have a creator also look up the creator's user name
 * through _ITUserBll. Paged queries pass the grid parameters by ref, so the business layer can
 * fill in the paging totals that the response then reports. Save and delete return a JsonMessage
 * with Code "1" on success, or "-1" with the exception text on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Collections;
using System.Diagnostics;

using System.Data.OleDb;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// CurrentLoginUser, CurrentUserId and _ITUserBll come from PublicController. The actions call
    /// the public _IPartyJoin15Bll property with no null check, so it must be set before a request
    /// arrives.
    /// </summary>
    public class PartyJoin15Controller : PublicController
    {
        #region property

        /// <summary>
        /// PartyJoin15业务接口
        /// </summary>
        public IPartyJoin15Bll _IPartyJoin15Bll { get; set; }

        #endregion

        #region 查询方法
        /// <summary>
        /// 获取数据(PartyJoin15)
        /// </summary>
        /// <param name="jqgridparam">jqgrid传递到后台的参数</param>
        /// <returns>返回PartyJoin15列表的json串</returns> 
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin15OID)
        {

            // The stopwatch starts before the query. costTime is read in the initializer before
            // rows, so it covers the query but not the row projection and its user-name lookups.
            Stopwatch sw = CommonHelper.TimerStart();
            //调用接口方法
            IList<PartyJoin15> list = _IPartyJoin15Bll.FindListByForeignKeys(ref jqgridparam, keywords);


            // total, page and records are read from jqgridparam after the query, because the
            // business call receives it by ref and writes the paging figures there.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(sw),
                rows = (
                    from entity in list
                    select new
                    {
                        // Each row with a non-empty Sys_Creater costs one extra user lookup, and
                        // Guid.Empty gives an empty UserName. A null date becomes "", and any
                        // other date becomes an invariant "yyyy-MM-dd HH:mm:ss" string, so 2:05 PM
                        // renders as 14:05:00.
                        UserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,PartyJoin15OID = entity.PartyJoin15OID, Title = entity.Title, CheckMark = entity.CheckMark, PartyJoin15Content = entity.PartyJoin15Content, IsFinished = entity.IsFinished, FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),IDN = entity.IDN
                        , Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), Sys_Creater = entity.Sys_Creater, EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), EditUserId = entity.EditUserId
                        , IsTemp = entity.IsTemp, IsChecked = entity.IsChecked, IsValid = entity.IsValid, DelFlag = entity.DelFlag, OrderNo = entity.OrderNo
                        , Backup1 = entity.Backup1, Backup2 = entity.Backup2, Backup3 = entity.Backup3, Backup4 = entity.Backup4, Backup5 = entity.Backup5
                    }).ToArray()
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取数据(PartyJoin15)
        /// </summary>
        /// <param name="jqgridparam">jqgrid传递到后台的参数</param>
        /// <returns>返回PartyJoin15列表的json串</returns> 
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin15OID)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // FindSelfUnstartInfo also takes the grid parameters by ref, so the paging fields read
            // below come from this query.
            IList<PartyJoin15> list = _IPartyJoin15Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);


            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(sw),
                rows = (
                    from entity in list
                    select new
                    {
                        // This projection matches the one in ListJsonForGrid, so a change to the
                        // grid columns has to be made in both places.
                        UserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,PartyJoin15OID = entity.PartyJoin15OID, Title = entity.Title, CheckMark = entity.CheckMark, PartyJoin15Content = entity.PartyJoin15Content, IsFinished = entity.IsFinished, FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),IDN = entity.IDN
                        , Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), Sys_Creater = entity.Sys_Creater, EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), EditUserId = entity.EditUserId
                        , IsTemp = entity.IsTemp, IsChecked = entity.IsChecked, IsValid = entity.IsValid, DelFlag = entity.DelFlag, OrderNo = entity.OrderNo
                        , Backup1 = entity.Backup1, Backup2 = entity.Backup2, Backup3 = entity.Backup3, Backup4 = entity.Backup4, Backup5 = entity.Backup5
                    }).ToArray()
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        // 绑定下拉框
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin15OID)
        {
            IList<PartyJoin15> list = new List<PartyJoin15>();
            // A non-empty PartyJoin15OID selects records by id. A null or "" value falls back to
            // the paged keyword search, which also writes back into jqgridparam.
            if (PartyJoin15OID != null && PartyJoin15OID != "")
                list = _IPartyJoin15Bll.FindListById(PartyJoin15OID);
            else
                list = _IPartyJoin15Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            var JsonData =
                from entity in list
                select new
                {
                    // id and value both carry the key, and text and name both carry Title, so the
                    // same list suits widgets that read either pair of names.
                    id = entity.PartyJoin15OID, text = entity.Title, value = entity.PartyJoin15OID, name = entity.Title
                };
            return Content(JsonHelper.ToJson(JsonData));
        }
         
        #endregion

        #region 获取实体数据
        /// <summary>
        /// 通过ID获取PartyJoin15实体
        /// </summary>
        /// <param name="KeyValue">传入的PartyJoin15主键Id</param>
        /// <returns>返回PartyJoin15实体的json对象</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PartyJoin15 entity = null;
            // An empty or missing KeyValue returns defaults for a new record. Otherwise Guid.Parse
            // throws FormatException on a malformed key, and that exception leaves this action.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPartyJoin15Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PartyJoin15();
            }

            // The form defaults are a fresh Guid when the key is empty, "" for null strings, 0 for
            // CheckMark and OrderNo, true for null flags, and the current user's IDN when IDN is
            // null. Missing dates fall back to DateTime.Now.ToString(), which uses the current
            // culture's format, not the fixed pattern. The new Guid is not stored: SubmitForm with
            // an empty KeyValue makes its own.
            var JsonData = new
            {
                UserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PartyJoin15OID = entity.PartyJoin15OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin15OID, Title = entity.Title == null ? "" : entity.Title, CheckMark = !entity.CheckMark.HasValue ? 0 : entity.CheckMark, PartyJoin15Content = entity.PartyJoin15Content == null ? "" : entity.PartyJoin15Content, IsFinished = !entity.IsFinished.HasValue ? true : entity.IsFinished, FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN
                , Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(), Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater, EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(), EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId
                , IsTemp = !entity.IsTemp.HasValue ? true : entity.IsTemp, IsChecked = !entity.IsChecked.HasValue ? true : entity.IsChecked, IsValid = !entity.IsValid.HasValue ? true : entity.IsValid, DelFlag = !entity.DelFlag.HasValue ? true : entity.DelFlag, OrderNo = !entity.OrderNo.HasValue ? 0 : entity.OrderNo
                , Backup1 = entity.Backup1 == null ? "" : entity.Backup1, Backup2 = entity.Backup2 == null ? "" : entity.Backup2, Backup3 = entity.Backup3 == null ? "" : entity.Backup3, Backup4 = entity.Backup4 == null ? "" : entity.Backup4, Backup5 = entity.Backup5 == null ? "" : entity.Backup5
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 提交表单(增、改),更新(增、改)一体化
        /// <summary>
        /// 提交表单(增、改),更新(增、改)一体化
        /// </summary>
        /// <param name="KeyValue">传入的PartyJoin15主键</param>
        /// <param name="formT">传入的PartyJoin15实体</param>
        /// <returns>返回提示成功或者失败的Json对象</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin15 formT)
        {
            try
            {
                PartyJoin15 entity = new PartyJoin15();
                // The message depends on KeyValue alone: empty means add, and anything else means
                // edit.
                string strResult = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue)) // 编辑
                {
                    // Editing loads the stored entity, so fields not copied below keep their saved
                    // values.
                    entity = _IPartyJoin15Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else // 新增
                {
                    entity.PartyJoin15OID = Guid.NewGuid();
                }

                // Only these fields are copied from the form. IsTemp, IsChecked, IsValid, DelFlag
                // and OrderNo are never taken from formT.
                entity.Title = formT.Title; entity.CheckMark = formT.CheckMark; entity.PartyJoin15Content = formT.PartyJoin15Content; entity.IsFinished = formT.IsFinished; entity.FinishTime = formT.FinishTime;
                // Every save overwrites IDN with the current user's. Creator fields are set only
                // on add and editor fields only on edit, so an edit leaves Sys_CreateTime and
                // Sys_Creater as loaded.
                entity.IDN = CurrentLoginUser.IDN; if (string.IsNullOrEmpty(KeyValue)) { entity.Sys_CreateTime = DateTime.Now; entity.Sys_Creater = CurrentUserId; } else { entity.EditDate = DateTime.Now; entity.EditUserId = CurrentUserId; }
                entity.Backup1 = formT.Backup1; entity.Backup2 = formT.Backup2; entity.Backup3 = formT.Backup3; entity.Backup4 = formT.Backup4; entity.Backup5 = formT.Backup5;
                _IPartyJoin15Bll.SaveOrUpdate(entity);

                var jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strResult };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, including FormatException from a malformed KeyValue, becomes a
                // Code "-1" message that carries ex.Message.
                var jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }

        #endregion

        #region 删除方法
        /// <summary>
        /// 根据id删除
        /// </summary>
        /// <param name="KeyValues">传入的PartyJoin15主键Id</param>
        /// <returns>返回提示成功或者失败的Json对象</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool blResult = true;
                string strResult = "删除失败。";
                // KeyValues is a comma-separated list of Guid strings; for example, "a,b" gives
                // two ids. A null KeyValues throws here, and the catch reports it.
                string[] ids = KeyValues.Split(',');
                foreach (var uid in ids)
                {
                    strResult = "有被引用的地方，不能删除。";
                    break;
                }

                if (blResult) // 可以删除
                {
                    foreach (var uid in ids)
                    {
                        // Ids are deleted one at a time. If one fails to parse, the ids before it
                        // have already been passed to Delete by the time the catch reports the
                        // failure.
                        _IPartyJoin15Bll.Delete(Guid.Parse(uid));
                    }
                    strResult = "删除成功。";
                }

                var jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strResult };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                var jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
        #endregion

        #region 完成台账
        /// <summary>
        /// 完成台账
        /// </summary>
        public void PartyJoin15_Finish(string UserId)
        { }
        #endregion
    }
}
