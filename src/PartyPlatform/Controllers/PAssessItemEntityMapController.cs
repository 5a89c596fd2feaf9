/*
 * Serves assessment-item-to-entity mapping records to a grid-based web UI as JSON, and handles
 * creating, editing and deleting them. Every action goes through the injected
 * _IPAssessItemEntityMapBll for data access. Read actions turn entities into anonymous objects,
 * swapping the creator GUID for a user name via _ITUserBll, and serialize them with JsonHelper.
 * Write actions return a JsonMessage: Code "1" on success, or Code "-1" with the exception text
 * when anything throws.
 */
using System;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Relies on PublicController for _ITUserBll, CurrentLoginUser and CurrentUserId;
    /// _IPAssessItemEntityMapBll is a settable property, so it must be assigned before any action
    /// runs.
    /// </summary>
    public class PAssessItemEntityMapController : PublicController
    {
        //评估指标明细实体关联
        public IPAssessItemEntityMapBll _IPAssessItemEntityMapBll { get; set; }


        #region 获取数据

        /// <summary>
        /// 返回列表分页json数据
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string assItemEntityMapOid)
        {
            // The timer covers the query and the projection setup, and its elapsed value is sent
            // to the client as costtime.
            var timer = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, so total, page and records are read only after this
            // call, letting them reflect whatever the query set.
            var list = _IPAssessItemEntityMapBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = from entity in list
                       select new
                       {
                           // An empty creator GUID gives an empty name; any other value triggers
                           // one user lookup per row while the rows are enumerated during
                           // serialization.
                           Sys_CreaterID = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           AssItemEntityMapOid = entity.AssItemEntityMapOid,
                           AssEntity_FK = entity.AssEntity_FK,
                           AssItem_FK = entity.AssItem_FK,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           EditUserId = entity.EditUserId,
                           IsTemp = entity.IsTemp,
                           IsChecked = entity.IsChecked,
                           IsValid = entity.IsValid,
                           DelFlag = entity.DelFlag,
                           OrderNo = entity.OrderNo
                       }
            };

            // The JSON string is returned through Content rather than Json, so the response goes
            // out as plain content produced by JsonHelper.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Same row shape and paging envelope as ListJsonForGrid, but rows come from
        /// FindSelfUnstartInfo instead of FindListByForeignKeys.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string assItemEntityMapOid)
        {
            var timer = CommonHelper.TimerStart();
            var list = _IPAssessItemEntityMapBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = from entity in list
                       select new
                       {
                           Sys_CreaterID = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           AssItemEntityMapOid = entity.AssItemEntityMapOid,
                           AssEntity_FK = entity.AssEntity_FK,
                           AssItem_FK = entity.AssItem_FK,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           EditUserId = entity.EditUserId,
                           IsTemp = entity.IsTemp,
                           IsChecked = entity.IsChecked,
                           IsValid = entity.IsValid,
                           DelFlag = entity.DelFlag,
                           OrderNo = entity.OrderNo
                       }
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string AssItemEntityMapOid)
        {
            IList<PAssessItemEntityMap> list = new List<PAssessItemEntityMap>();
            // A non-empty id selects the records for that one mapping; a null or empty id falls
            // back to the paged, keyword-filtered list.
            if(AssItemEntityMapOid != null && AssItemEntityMapOid != "" )
            {
                list = _IPAssessItemEntityMapBll.FindListById(AssItemEntityMapOid);
            }
            else
            {
                list = _IPAssessItemEntityMapBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            
            // Each row is shaped for a dropdown: id carries the mapping key and text carries the
            // entity foreign key, which is also repeated under its own name.
            var JsonData = from entity in list
                           select new
                           {
                               id = entity.AssItemEntityMapOid,
                               text = entity.AssEntity_FK,
                               AssItemEntityMapOid = entity.AssItemEntityMapOid,
                               AssEntity_FK = entity.AssEntity_FK
                           };
            // On the paged branch, the paging totals in jqgridparam are left out and only the row
            // array is returned.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 实体json
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PAssessItemEntityMap entity = null;
            // A non-empty KeyValue must parse as a GUID, or Guid.Parse throws, and this action has
            // no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                //编辑情况
                entity = _IPAssessItemEntityMapBll.LoadFromId(System.Guid.Parse(KeyValue));
            }
            else
            {
                // Returning a blank entity lets the form load defaults for a new record through
                // the same projection used for edits.
                entity = new PAssessItemEntityMap();
            }

            // Nullable fields fall back to form defaults: IDN comes from the logged-in user,
            // boolean flags become true and OrderNo becomes 0. For example, a new entity gets
            // IsValid true and OrderNo 0.
            var JsonData = new
            {
                Sys_CreaterID = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                AssItemEntityMapOid = entity.AssItemEntityMapOid == Guid.Empty ? Guid.Empty : entity.AssItemEntityMapOid,
                AssEntity_FK = entity.AssEntity_FK == Guid.Empty ? Guid.Empty : entity.AssEntity_FK,
                AssItem_FK = entity.AssItem_FK == Guid.Empty ? Guid.Empty : entity.AssItem_FK,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = (!entity.IDN.HasValue) ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = (!entity.StartFlowFlag.HasValue) ? true : entity.StartFlowFlag,
                IsFlowEnd = (!entity.IsFlowEnd.HasValue) ? true : entity.IsFlowEnd,

                Sys_CreateTime = entity.Sys_CreateTime == null ? System.DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? System.DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
                IsTemp = (!entity.IsTemp.HasValue) ? true : entity.IsTemp,
                IsChecked = (!entity.IsChecked.HasValue) ? true : entity.IsChecked,
                IsValid = (!entity.IsValid.HasValue) ? true : entity.IsValid,
                DelFlag = (!entity.DelFlag.HasValue) ? true : entity.DelFlag,
                OrderNo = (!entity.OrderNo.HasValue) ? 0 : entity.OrderNo
            };

            var json = JsonHelper.ToJson(JsonData);
            return Content(json);
        }

        #endregion

        #region 基本方法

        /// <summary>
        /// 操作提交
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PAssessItemEntityMap formT)
        {
            try
            {
                PAssessItemEntityMap entity = new PAssessItemEntityMap();
                // The message depends only on whether KeyValue equals the empty string, while the
                // new-or-edit branching below uses string.IsNullOrEmpty.
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";


                // Editing loads the stored entity so that fields not copied from formT keep their
                // saved values.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    //编辑情况
                    entity = _IPAssessItemEntityMapBll.LoadFromId(System.Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets a fresh GUID, which the next check can still replace.
                    entity.AssItemEntityMapOid = Guid.NewGuid();
                }

                // On create, a non-empty key posted in formT takes priority over the generated
                // GUID, so the client can choose the key for a new record.
                if (string.IsNullOrEmpty(KeyValue) && formT.AssItemEntityMapOid != Guid.Empty)
                    entity.AssItemEntityMapOid = formT.AssItemEntityMapOid;
                // Only the two foreign keys and Status are taken from the form; the other fields
                // are set by the server.
                entity.AssEntity_FK = formT.AssEntity_FK;
                entity.AssItem_FK = formT.AssItem_FK;
                entity.Status = formT.Status;

                // On create, the flow flags start as false, which differs from the true defaults
                // EntityJson shows, and the creator audit fields are stamped.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.IDN = CurrentLoginUser.IDN;
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = System.DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    // On edit, only the edit audit fields are updated, so the original creator and
                    // creation time are left unchanged.
                    entity.EditDate = System.DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }

                // A single SaveOrUpdate call covers both cases, depending on whether the entity
                // was loaded or newly built.
                _IPAssessItemEntityMapBll.SaveOrUpdate(entity);
                var jm = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a KeyValue that is not a GUID, is reported to the client
                // as Code "-1" with the exception message instead of an HTTP error.
                var jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// KeyValues is a comma-separated list of mapping GUIDs, which lets one call delete several
        /// records.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                // canDelete is never changed after this line, so the delete loop always runs.
                bool canDelete = true;

                string msg = "删除失败。";
                // For example, "a1...,b2..." splits into two ids. A trailing comma yields an empty
                // entry, which Guid.Parse rejects.
                string[] ids = KeyValues.Split(',');//批量删除有用

                // The message set inside this loop is replaced by the success message once the
                // deletes below finish.
                foreach (var item in ids)
                {
                    msg = "有被引用的地方，不能删除。";
                }

                if (canDelete)
                {
                    foreach (var item in ids)
                    {
                        // Ids are deleted one by one in input order, so if a later id fails to
                        // parse or delete, the earlier ones have already been deleted when the
                        // catch block runs.
                        _IPAssessItemEntityMapBll.Delete(System.Guid.Parse(item));
                    }
                    msg = "删除成功。";
                }
                // Reaching this line means every id was deleted without an exception.
                var jm = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                // Errors are reported the same way as in SubmitForm, with Code "-1" and the
                // exception text.
                var jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }
        }

        #endregion 
    }
}
