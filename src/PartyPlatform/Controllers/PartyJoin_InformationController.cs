/*
 * Serves JSON for the party-join information records to grid and dropdown widgets, and handles
 * create, edit and delete requests for them. Each action asks an injected business-logic object
 * for records, projects them into anonymous objects with flattened related fields, and writes the
 * serialized text with Content. Grid actions pass the JqGridParam by ref so the query can fill in
 * paging totals, which are read back into the response envelope afterwards. Write actions report
 * their outcome as a JsonMessage with Code "1" on success and "-1" when an exception is caught.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Exposes information records linked to a parent PartyJoin_Entity; the user lookup service,
    /// the logged-in user and its id are used here without being declared, so they come from
    /// PublicController.
    /// </summary>
    public class PartyJoin_InformationController : PublicController
    {
        #region InterFace 

        /// <summary>
        /// PartyJoin_InformationController的IPartyJoin_InformationBll
        /// <summary>
        public IPartyJoin_InformationBll _IPartyJoin_InformationBll { get; set; }


        /// <summary>
        /// PartyJoin_InformationController的IPartyJoin_EntityBll
        /// <summary>
        public IPartyJoin_EntityBll _IPartyJoin_EntityBll { get; set; }

        #endregion
        #region Action
        /// <summary>
        /// 某个实体集合的的Json格式（自定义过程组装，自定义字段名称）
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">关键字参数</param>
        /// <param name="PJ_EntityId">（此实体所关联的主实体的主键）非必填项</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string PJ_EntityId, string pJ_InformationOID)
        {
            Stopwatch time = CommonHelper.TimerStart();
            // The grid sends the display column name PJ_EntityIdName, which is not a mapped
            // property, so sorting on it is redirected to the related entity's PJ_ProcessName
            // path; a null sidx skips this and is passed through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "PJ_EntityIdName")
            {
                jqgridparam.sidx = "PJ_EntityId.PJ_ProcessName";
            }
            // jqgridparam goes by ref so the query can write total, page and records into it;
            // those values are read when the envelope is built below, so this call must come
            // first.
            var queryData = _IPartyJoin_InformationBll.FindListByForeignKeys(ref jqgridparam, keywords, PJ_EntityId);
            // Select only describes the projection, so each row, including the creator-name lookup
            // for a non-empty Sys_Creater, is built while JsonHelper serializes it. Sys_Creater_
            // keeps the raw creator id, and a missing parent yields Guid.Empty and an empty
            // process name.
            var JsonData = queryData.Select(entity => new
            {
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PJ_InformationOID = entity.PJ_InformationOID,
                InformationName = entity.InformationName,
                InformationNo = entity.InformationNo,
                InformationNeedNum = entity.InformationNeedNum,
                IDN = entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater_ = entity.Sys_Creater,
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
                Backup5 = entity.Backup5,
                PJ_EntityId_ = entity.PJ_EntityId != null ? entity.PJ_EntityId.PJ_EntityId : Guid.Empty,
                PJ_ProcessName = entity.PJ_EntityId != null ? entity.PJ_EntityId.PJ_ProcessName : ""
            });

            // Envelope in the shape jqGrid reads: total pages, current page, record count and
            // rows, plus costtime from the stopwatch started at the top.
            var JsonData2 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(time),
                rows = JsonData
            };
            // Written with Content rather than Json, so the body is exactly what JsonHelper
            // produces.
            return Content(JsonHelper.ToJson(JsonData2));
        }

        /// <summary>
        /// 获取自己的未开始信息
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="PJ_EntityId"></param>
        /// <param name="pJ_InformationOID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string PJ_EntityId, string pJ_InformationOID)
        {
            // Timing starts before the query so costtime includes it.
            Stopwatch time = CommonHelper.TimerStart();
            
            // Only jqgridparam and keywords reach this query, and no sidx remapping is done here,
            // so sorting on PJ_EntityIdName is passed through as sent.
            var queryData = _IPartyJoin_InformationBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Same row projection as the main grid, so both grids can share one column layout on
            // the client.
            var JsonData = queryData.Select(entity => new
            {
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PJ_InformationOID = entity.PJ_InformationOID,
                InformationName = entity.InformationName,
                InformationNo = entity.InformationNo,
                InformationNeedNum = entity.InformationNeedNum,
                IDN = entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater_ = entity.Sys_Creater,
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
                Backup5 = entity.Backup5,
                PJ_EntityId_ = entity.PJ_EntityId != null ? entity.PJ_EntityId.PJ_EntityId : Guid.Empty,
                PJ_ProcessName = entity.PJ_EntityId != null ? entity.PJ_EntityId.PJ_ProcessName : ""
            });

            // Paging fields are read after the by-ref query has set them.
            var JsonData2 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(time),
                rows = JsonData
            };
            // Serialized the same way as the main grid, without the Json helper of MVC.
            return Content(JsonHelper.ToJson(JsonData2));
        }

        /// <summary>
        /// 已实例化，Json格式（自定义过程组装，自定义字段名称）
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">关键字参数</param>
        /// <param name="PJ_EntityId">（此实体所关联的主实体的主键）非必填项</param>
        /// <param name="PJ_InformationOID">关联的实体id非必填项，传过来则返回Id对应的那一个实体信息</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PJ_EntityId, string PJ_InformationOID)
        {
            // The empty list is replaced on both branches; it only fixes the declared type for
            // them.
            IList<ZalraRen.Data.PartyJoin_Information> queryData = new List<ZalraRen.Data.PartyJoin_Information>();
            // A non-empty PJ_InformationOID takes priority and fetches by id, so an edit form can
            // show its current choice; otherwise keywords and the optional parent id filter the
            // list.
            if (PJ_InformationOID != null && PJ_InformationOID != "")
                queryData = _IPartyJoin_InformationBll.FindListById(PJ_InformationOID);
            else
                queryData = _IPartyJoin_InformationBll.FindListByForeignKeys(ref jqgridparam, keywords, PJ_EntityId);
            // id and text are the generic pair a dropdown reads, and the same values are repeated
            // under their own field names for callers that use those.
            var JsonData = queryData.Select(entity => new
            {
                id = entity.PJ_InformationOID,
                text = entity.InformationName,
                PJ_InformationOID = entity.PJ_InformationOID,
                InformationName = entity.InformationName
            });
            // Returns a bare array with no paging envelope, although the by-ref query can still
            // update jqgridparam.
            return Content(JsonHelper.ToJson(JsonData));
        }

        #region 添加和修改用，编辑
        /// <summary>
        /// 获得一个PartyJoin_Informationity实体的Json格式
        /// </summary>
        /// <param name="KeyValue">PartyJoin_Informationity实体的Id</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Stays null only until one of the branches below assigns it.
            ZalraRen.Data.PartyJoin_Information queryData = null;
            // An empty key means a new form, so a fresh entity supplies defaults; a non-empty key
            // that is not a GUID makes Guid.Parse throw, which this action does not catch.
            if (!String.IsNullOrEmpty(KeyValue))
            {
                queryData = this._IPartyJoin_InformationBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A new entity has an empty creator id, so the creator name below falls back to an
                // empty string.
                queryData = new ZalraRen.Data.PartyJoin_Information();
            }
            // Each field gets a default for a blank form: IDN comes from the logged-in user, flags
            // default to true, numbers to 0 and text to "". Missing times use
            // DateTime.Now.ToString() in the server culture, while stored times use the invariant
            // yyyy-MM-dd HH:mm:ss pattern.
            var JsonData = new
            {
                Sys_Creater = queryData.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(queryData.Sys_Creater).UserName : "",
                PJ_InformationOID = queryData.PJ_InformationOID == Guid.Empty ? Guid.Empty : queryData.PJ_InformationOID,
                InformationName = queryData.InformationName == null ? "" : queryData.InformationName,
                InformationNo = queryData.InformationNo == null ? 0 : queryData.InformationNo,
                InformationNeedNum = queryData.InformationNeedNum == null ? 0 : queryData.InformationNeedNum,
                IDN = queryData.IDN == null ? this.CurrentLoginUser.IDN : queryData.IDN,
                Sys_CreateTime = queryData.Sys_CreateTime == null ? DateTime.Now.ToString() : queryData.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater_ = queryData.Sys_Creater == Guid.Empty ? Guid.Empty : queryData.Sys_Creater,
                EditDate = queryData.EditDate == null ? DateTime.Now.ToString() : queryData.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId = queryData.EditUserId == Guid.Empty ? Guid.Empty : queryData.EditUserId,
                IsTemp = queryData.IsTemp == null ? true : queryData.IsTemp,
                IsChecked = queryData.IsChecked == null ? true : queryData.IsChecked,
                IsValid = queryData.IsValid == null ? true : queryData.IsValid,
                DelFlag = queryData.DelFlag == null ? true : queryData.DelFlag,
                OrderNo = queryData.OrderNo == null ? 0 : queryData.OrderNo,
                Backup1 = queryData.Backup1 == null ? "" : queryData.Backup1,
                Backup2 = queryData.Backup2 == null ? "" : queryData.Backup2,
                Backup3 = queryData.Backup3 == null ? "" : queryData.Backup3,
                Backup4 = queryData.Backup4 == null ? "" : queryData.Backup4,
                Backup5 = queryData.Backup5 == null ? "" : queryData.Backup5,
                PJ_EntityId_ = queryData.PJ_EntityId != null ? queryData.PJ_EntityId.PJ_EntityId : Guid.Empty,
                PJ_ProcessName = queryData.PJ_EntityId != null ? queryData.PJ_EntityId.PJ_ProcessName : ""
            };
            // One object, not an array, is returned so the form can bind its fields directly.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 添加或修改PartyJoin_Informationity实体信息
        /// </summary>
        /// <param name="KeyValue">PartyJoin_Informationity实体的Id</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(String KeyValue ,ZalraRen.Data.PartyJoin_Information formT, String PJ_EntityId)
        {
            // Any exception in the body, such as a bad GUID or a failed save, ends in the catch
            // and is returned as text rather than an error status.
            try
            {
                // Replaced by the loaded entity when editing; kept and given a new id when adding.
                ZalraRen.Data.PartyJoin_Information queryData = new ZalraRen.Data.PartyJoin_Information();
                // Chosen before loading, from KeyValue alone, so the same test decides both the
                // message and the audit fields below.
                string msg = String.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                //判断是否修改
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    // Editing loads the stored record so fields not copied from the form keep
                    // their saved values.
                    queryData = _IPartyJoin_InformationBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key on the server; any id in the posted form is not
                    // copied.
                    queryData.PJ_InformationOID=Guid.NewGuid();
                }
                // Only these form fields are copied; the flags and OrderNo are not taken from the
                // form.
                queryData.InformationName = formT.InformationName;
                queryData.InformationNo = formT.InformationNo;
                queryData.InformationNeedNum = formT.InformationNeedNum;
                // IDN is always set from the current login user, on both add and edit, overriding
                // whatever was stored.
                queryData.IDN = this.CurrentLoginUser.IDN;
                // Creation fields are stamped only on add and edit fields only on edit, so an edit
                // leaves the original creator and time in place.
                if (String.IsNullOrEmpty(KeyValue))
                {
                    queryData.Sys_CreateTime = DateTime.Now;
                    queryData.Sys_Creater = this.CurrentUserId;
                }
                else
                {
                    queryData.EditDate = DateTime.Now;
                    queryData.EditUserId = this.CurrentUserId;
                }
                // Backup fields are copied even when null, so blank form values clear stored ones
                // on edit.
                queryData.Backup1 = formT.Backup1;
                queryData.Backup2 = formT.Backup2;
                queryData.Backup3 = formT.Backup3;
                queryData.Backup4 = formT.Backup4;
                queryData.Backup5 = formT.Backup5;
                // An empty parent id clears the link to the parent; otherwise the parent is loaded
                // by GUID, and a malformed id throws into the catch.
                if(!PJ_EntityId.IsNullOrEmpty())
                {
                queryData.PJ_EntityId = this._IPartyJoin_EntityBll.Get(new Guid(PJ_EntityId));
                }else
                queryData.PJ_EntityId =null;

                // One call covers both insert and update; which one happens is left to
                // SaveOrUpdate.
                _IPartyJoin_InformationBll.SaveOrUpdate(queryData);

                // Code "1" with the add or edit message set above.
                var json = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // The exception message is appended to the failure text shown to the user.
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除PartyJoin_Informationity实体信息
        /// </summary>
        /// <param name="KeyValue">PartyJoin_Informationity实体的Id</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Errors while splitting, parsing or deleting are turned into a failure JsonMessage
            // below.
            try
            {
                bool flag = true;
                string msg = "删除失败。";
                // KeyValues is a comma-separated list of GUIDs, for example "a,b" gives two ids; a
                // null KeyValues throws here and is caught.
                string[] idsToDelete = KeyValues.Split(',');

                foreach (string id in idsToDelete)
                {
                    msg = "有被引用的地方，不能删除。"; break;
                }
                if (flag)
                {
                    // Ids are deleted one at a time, so an invalid id partway through leaves the
                    // earlier ones already deleted before the catch runs.
                    foreach (string id in idsToDelete)
                    {
                        _IPartyJoin_InformationBll.Delete(Guid.Parse(id));
                    }
                    msg = "删除成功。";
                }
                // Success is true here whatever text msg holds at this point.
                var json = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // Code "-1" marks a caught exception, separate from the messages above.
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }

        #endregion


        #region 其他表关联数据
        /// <summary>
        /// 已实例化，Json格式（自定义过程组装，自定义字段名称）
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">关键字参数</param>
        /// <param name="PJ_EntityId">（此实体所关联的主实体的主键）非必填项</param>
        /// <returns></returns>
        public ActionResult PJ_EntityIdListJsonForDdl(JqGridParam jqgridparam, string keywords, string PJ_EntityId)
        {
            // Dropdown source for choosing the parent entity of an information record.
            IList<ZalraRen.Data.PartyJoin_Entity> queryData = new List<ZalraRen.Data.PartyJoin_Entity>();
            // A given parent id returns just that entity, for showing the saved selection;
            // otherwise the list is filtered by keywords with paging read from jqgridparam.
            if (PJ_EntityId != null && PJ_EntityId != "")
                queryData = _IPartyJoin_EntityBll.FindListById(PJ_EntityId);
            else
                queryData = _IPartyJoin_EntityBll.FindListByKeyWords(ref jqgridparam, keywords);
            // Sorted ascending by PJ_ProcessNum after projection, so the dropdown follows process
            // order rather than the order the query returned.
            var JsonData = queryData.Select(entity => new
            {
                id = entity.PJ_EntityId,
                text = entity.PJ_ProcessName,
                PJ_EntityId = entity.PJ_EntityId,
                PJ_ProcessName = entity.PJ_ProcessName,
                PJ_ProcessNum = entity.PJ_ProcessNum
            }).OrderBy(entity => entity.PJ_ProcessNum);
            // Returned as a bare array, like the other dropdown action.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion
        #endregion
    }
}
