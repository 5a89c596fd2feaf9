/*
 * An admin area controller that exposes records of type PartyJoin29 as JSON for a grid, a dropdown
 * and an edit form, and that saves and deletes them. The list actions take a paging parameter by
 * reference, so the business layer can fill in its paging counts. They project each entity into a
 * flat object with fixed-format dates and the creator's user name, then serialise it. The form
 * actions share one rule: an empty key means a new record, and a non-empty key is parsed as a Guid
 * and loaded. Save and delete report their outcome as a JsonMessage instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Diagnostics;
using System.Globalization;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class PartyJoin29Controller : PublicController
    {
        /// <summary>
        /// Every action calls through this business object, so it must be assigned before any
        /// request is handled; it is public and settable so it can be set from outside.
        /// </summary>
        public IPartyJoin29Bll _IPartyJoin29Bll { get; set; }
        #region 获取JSON列表
        /// <summary>
        /// 获取JSON列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin29OID)
        {
            // The timer starts before the query, so costtime covers the database call and the
            // projection setup.
            Stopwatch watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, so total, page and records read below are the values
            // as they stand after this call.
            var query = _IPartyJoin29Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Select is deferred, so the per-row user lookup for Creater runs when JsonHelper
            // enumerates rows during serialisation. That happens after costtime has been taken. A
            // Guid.Empty creator yields an empty name with no lookup, and null dates become empty
            // strings.
            var queryData = query.Select(entity =>
                new
                {
                    Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    PartyJoin29OID = entity.PartyJoin29OID,
                    Title = entity.Title,
                    CheckMark = entity.CheckMark,
                    PartyJoin29Content = entity.PartyJoin29Content,
                    UserID = entity.UserID,
                    UserName = entity.UserName,
                    IsFinished = entity.IsFinished,
                    FinishTime = entity.FinishTime == null ? "" : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    IDN = entity.IDN,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater = entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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

            // This is the shape the grid reads: paging counts from jqgridparam, elapsed time, and
            // the projected rows.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryData,
            };

            // The JSON is returned as plain content rather than through Json(), so the
            // serialisation rules are JsonHelper's.
            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion

        #region 获取JSON我的未开支部大会列表
        /// <summary>
        /// 获取JSON列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin29OID)
        {
            // The timing and paging behave as in ListJsonForGrid; only the query differs.
            Stopwatch watch = CommonHelper.TimerStart();
            // The rows come from FindSelfUnstartInfo instead of the general foreign-key query, but
            // they are projected into the same shape, so both grids can share column definitions.
            var query = _IPartyJoin29Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // This projection is field-for-field the same as in ListJsonForGrid: an empty creator
            // Guid gives "", and null dates give "". Otherwise dates are formatted invariantly as
            // year-month-day hour:minute:second.
            var queryData = query.Select(entity =>
                new
                {
                    Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    PartyJoin29OID = entity.PartyJoin29OID,
                    Title = entity.Title,
                    CheckMark = entity.CheckMark,
                    PartyJoin29Content = entity.PartyJoin29Content,
                    UserID = entity.UserID,
                    UserName = entity.UserName,
                    IsFinished = entity.IsFinished,
                    FinishTime = entity.FinishTime == null ? "" : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    IDN = entity.IDN,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater = entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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

            // The response envelope is the same as in ListJsonForGrid, so the grid client handles
            // both actions alike.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryData,
            };

            // The result is serialised by the same helper as the other list.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion
        #region 获取下拉列表JSON
        /// <summary>
        /// 获取下拉列表JSON
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin29OID)
        {
            // This starts as an empty list, so a query result is always assigned before
            // projection.
            IList<PartyJoin29> query = new List<PartyJoin29>();

            #region 自动生成（实体类所有属性，不现实主键）
            // A non-empty id selects the lookup by id. Null or "" falls back to the filtered list,
            // which uses keywords and paging.
            if (PartyJoin29OID != null && PartyJoin29OID != "")
            {
                query = _IPartyJoin29Bll.FindListById(PartyJoin29OID);
            }
            else
            {
                //列表授权数据
                query = _IPartyJoin29Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            #endregion
            // Each item carries both the entity field names and the id/text pair that dropdown
            // widgets expect. Both pairs hold the same values.
            var queryData = query.Select(entity =>
                new
                {
                    PartyJoin29OID= entity.PartyJoin29OID,
                    Title = entity.Title,
                    id = entity.PartyJoin29OID,
                    text = entity.Title
                });

            // A bare JSON array is returned, with no paging envelope.
            return Content(JsonHelper.ToJson(queryData));
        }
        #endregion
    
        #region 获取表单JSON数据
        /// <summary>
        /// 获取表单JSON数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // After the branch below, pModel is either a loaded entity or a fresh one, never null
            // unless LoadFromId returns null.
            PartyJoin29 pModel = null;
            // Guid.Parse throws FormatException on a malformed key. Nothing here catches it, so a
            // bad key fails the request.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                //------------普通方式加载实体----------
                pModel = _IPartyJoin29Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A new, unsaved entity supplies the defaults for an add form.
                pModel = new PartyJoin29();
            }

            #region 自动生成(所有字段)
            // Nulls are replaced by form defaults. An empty key gets a fresh Guid, so the form
            // always has a key. IDN falls back to the current user's. Booleans default to true and
            // numbers to 0. Null dates show the current time via DateTime.Now.ToString(), which
            // uses the current culture rather than the invariant pattern used for stored dates.
            var returnObj = new
                {
                    Creater = pModel.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(pModel.Sys_Creater).UserName,
                    PartyJoin29OID = pModel.PartyJoin29OID == Guid.Empty ? System.Guid.NewGuid() : pModel.PartyJoin29OID,
                    Title = pModel.Title == null ? "" : pModel.Title,
                    CheckMark = pModel.CheckMark == null ? 0 : pModel.CheckMark,
                    PartyJoin29Content = pModel.PartyJoin29Content == null ? "" : pModel.PartyJoin29Content,
                    UserID = pModel.UserID == Guid.Empty ? Guid.Empty : pModel.UserID,
                    UserName = pModel.UserName == null ? "" : pModel.UserName,
                    IsFinished = pModel.IsFinished == null ? true : pModel.IsFinished,
                    FinishTime = pModel.FinishTime == null ? DateTime.Now.ToString() : ((DateTime)pModel.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    IDN = pModel.IDN == null ? CurrentLoginUser.IDN : pModel.IDN,
                    Sys_CreateTime = pModel.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)pModel.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater = pModel.Sys_Creater == Guid.Empty ? Guid.Empty : pModel.Sys_Creater,
                    EditDate = pModel.EditDate == null ? DateTime.Now.ToString() : ((DateTime)pModel.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    EditUserId = pModel.EditUserId == Guid.Empty ? Guid.Empty : pModel.EditUserId,
                    IsTemp = pModel.IsTemp == null ? true : pModel.IsTemp,
                    IsChecked = pModel.IsChecked == null ? true : pModel.IsChecked,
                    IsValid = pModel.IsValid == null ? true : pModel.IsValid,
                    DelFlag = pModel.DelFlag == null ? true : pModel.DelFlag,
                    OrderNo = pModel.OrderNo == null ? 0 : pModel.OrderNo,
                    Backup1 = pModel.Backup1 == null ? "" : pModel.Backup1,
                    Backup2 = pModel.Backup2 == null ? "" : pModel.Backup2,
                    Backup3 = pModel.Backup3 == null ? "" : pModel.Backup3,
                    Backup4 = pModel.Backup4 == null ? "" : pModel.Backup4,
                    Backup5 = pModel.Backup5 == null ? "" : pModel.Backup5
                }
                // The statement ends here because the anonymous object spans the lines above.
                ;

            // The whole default-filled object is serialised in one call.
            string strJson = JsonHelper.ToJson(returnObj);

            // The content is returned without setting a JSON content type.
            return Content(strJson);
            #endregion
        }
        #endregion 

        #region 提交表单
        /// <summary>
        /// 提交表单
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin29 formT)
        {
            // Any exception below, including a bad Guid or a failed save, is turned into a failure
            // message rather than an error page.
            try
            {
                // This fresh instance is kept only when adding; when editing it is replaced by the
                // loaded entity.
                PartyJoin29 pModel = new PartyJoin29();
                string strSuccess = "";
                // The message is chosen by comparing with "" only.
                strSuccess = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // A non-empty key loads the stored entity, so fields not copied below keep their
                // saved values.
                if (!string.IsNullOrEmpty(KeyValue))                    //编辑
                {
                    //-------------------普通加载方式------------------
                    pModel = _IPartyJoin29Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    //----------用于一对多中新增明细作用
                    pModel.PartyJoin29OID = System.Guid.NewGuid();
                }

                // Only these user-editable fields are taken from the posted form. IsTemp,
                // IsChecked, IsValid, DelFlag and OrderNo are never copied.
                pModel.Title = formT.Title;
                pModel.CheckMark = formT.CheckMark;
                pModel.PartyJoin29Content = formT.PartyJoin29Content;
                pModel.UserID = formT.UserID;
                pModel.UserName = formT.UserName;
                pModel.IsFinished = formT.IsFinished;
                pModel.FinishTime = formT.FinishTime;
                // IDN always comes from the logged-in user, not from the form.
                pModel.IDN = CurrentLoginUser.IDN;
                if (string.IsNullOrEmpty(KeyValue))
                {
                    // Creation stamps are set only on add, so an edit never overwrites who created
                    // the record or when.
                    pModel.Sys_CreateTime = DateTime.Now;
                    pModel.Sys_Creater = CurrentUserId;
                }
                else
                {
                    // Edit stamps are set only on update; a new record leaves them at their
                    // defaults.
                    pModel.EditDate = DateTime.Now;
                    pModel.EditUserId = CurrentUserId;
                }
                // The backup fields are overwritten from the form on both add and edit.
                pModel.Backup1 = formT.Backup1;
                pModel.Backup2 = formT.Backup2;
                pModel.Backup3 = formT.Backup3;
                pModel.Backup4 = formT.Backup4;
                pModel.Backup5 = formT.Backup5;

                // One call handles both cases; whether to insert or update is left to the business
                // layer.
                _IPartyJoin29Bll.SaveOrUpdate(pModel);

                // Code "1" marks success for the client, with the add or edit message.
                var returnJson = new JsonMessage { Success = true, Code = "1", Message = strSuccess };
                return Content(returnJson.ToString());
            }
            catch (Exception ex)
            {
                // Code "-1" marks failure, and the exception text follows the fixed prefix.
                var returnJson = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(returnJson.ToString());
            }
        }

        #endregion

        #region 删除数据
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                // The flag is set to true and not changed before the check below.
                bool blFlag = true;
                // The failure text is the default, replaced only after the loop completes.
                string strAlert = "删除失败。";
                // The keys arrive comma-separated. An empty string splits into one empty element,
                // which Guid.Parse rejects; a null value throws here.
                string[] arrId = KeyValues.Split(',');
           
                if (blFlag)
                {

                    #region 循环删除
                    // Deletes run one at a time in input order. If a later id fails to parse, the
                    // earlier ids have already been passed to Delete, and the response still
                    // reports failure.
                    foreach (var item in arrId)
                    {
                        // Each id is parsed as it is reached, not validated up front.
                        _IPartyJoin29Bll.Delete(Guid.Parse(item));
                    }

                    // The success text is reached only when every id has been deleted without an
                    // exception.
                    strAlert = "删除成功。";

                    #endregion
                }

                // Success uses the same JsonMessage shape and code as SubmitForm.
                return Content((new JsonMessage { Success = true, Code = "1", Message = strAlert }).ToString());
            }
            catch (Exception ex)
            {
                // Failures from parsing, splitting or deleting all end here with code "-1".
                return Content((new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }).ToString());
            }
        }
        #endregion
    }
}
