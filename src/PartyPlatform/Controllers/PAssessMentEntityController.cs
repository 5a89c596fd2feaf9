/*
 * Serves JSON endpoints for maintaining assessment entity records: two paged grid listings, a
 * dropdown listing, loading one record, saving, and batch deleting. Data access goes through the
 * injected _IPAssessMentEntityBll, and every action returns serialized text through Content. The
 * grid actions flatten each record into an anonymous object with invariant-formatted dates and the
 * creator's user name, then wrap the rows with the paging fields held in jqgridparam. EntityJson
 * fills an edit form, substituting defaults for blanks. SubmitForm writes the form back as an
 * insert or an update depending on KeyValue, and both it and Delete report their outcome as
 * JsonMessage text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Utility;
using ZalraRen.Data;
using System.Diagnostics;
using System.Collections;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 考核实体控制器类
    /// </summary>
    public class PAssessMentEntityController : PublicController
    {

        #region 初始化函数
        /// <summary>
        /// 用户业务逻辑接口  通过Spring.Net的类型自动匹配原理自动赋值
        /// 在Spring.Net中配置，不用通过构造函数传参赋值
        /// </summary>
        public IPAssessMentEntityBll _IPAssessMentEntityBll { get; set; }
        #endregion

        #region 视图功能方法
        /// <summary>
        /// 查询列表方法
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string assessEntityOid)
        {
            #region 创建计时器
            // The stopwatch started here is stopped before the response is serialized, and its
            // formatted result is sent to the client as costtime.
            Stopwatch stopWatch = CommonHelper.TimerStart();
            #endregion
            // jqgridparam is passed by ref, and the total, page and records values put into the
            // envelope below are read back from this same object after the call.
            IList<PAssessMentEntity> lstPAssessMentEntity = _IPAssessMentEntityBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Select is deferred, so this lambda runs only when JsonHelper.ToJson enumerates the
            // rows at the return. That happens after TimerEnd, so costtime covers the query but
            // not the projection. Each row with a non-empty creator causes one _ITUserBll lookup,
            // so 20 such rows cost 20 lookups.
            var JsonData = lstPAssessMentEntity.Select(entity =>
            {
                // Null dates become empty strings. Other dates use the fixed yyyy-MM-dd HH:mm:ss
                // pattern with the invariant culture, so the output does not depend on server
                // locale and uses a 24-hour clock.
                return new
                {
                    sys_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                    entity.AssessEntityOid,
                    entity.EntityTitle,
                    entity.EntityTableName,
                    entity.SearchUrl,
                    entity.Status,
                    entity.IDN,
                    entity.StartFlowFlag,
                    entity.IsFlowEnd,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    entity.IsTemp,
                    entity.IsChecked,
                    entity.IsValid,
                    entity.DelFlag,
                    entity.OrderNo,
                };
            });
            #region 输出计时器结果
            String outRes = CommonHelper.TimerEnd(stopWatch);
            #endregion
            // The envelope uses the total, page, records and rows keys that jqGrid's default JSON
            // reader looks for, plus the extra costtime.
            var JsonDatas = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = outRes,
                rows = JsonData
            };
            return Content(JsonHelper.ToJson(JsonDatas));
        }
        /// <summary>
        /// 查询列表方法
        /// </summary>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string assessEntityOid)
        {
            #region 创建计时器
            Stopwatch stopWatch = CommonHelper.TimerStart();
            #endregion
            // The only difference from ListJsonForGrid is the query method. The row shape, the
            // timing and the envelope are the same, so a change to one method's projection usually
            // needs to be made in the other as well.
            IList<PAssessMentEntity> lstPAssessMentEntity = _IPAssessMentEntityBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // The same deferred evaluation applies here: the per-row user lookups run during
            // serialization, after the timer has been read.
            var JsonData = lstPAssessMentEntity.Select(entity =>
            {
                return new
                {
                    sys_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                    entity.AssessEntityOid,
                    entity.EntityTitle,
                    entity.EntityTableName,
                    entity.SearchUrl,
                    entity.Status,
                    entity.IDN,
                    entity.StartFlowFlag,
                    entity.IsFlowEnd,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    entity.IsTemp,
                    entity.IsChecked,
                    entity.IsValid,
                    entity.DelFlag,
                    entity.OrderNo,
                };
            });
            #region 输出计时器结果
            String outRes = CommonHelper.TimerEnd(stopWatch);
            #endregion
            var JsonDatas = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = outRes,
                rows = JsonData
            };
            return Content(JsonHelper.ToJson(JsonDatas));
        }
        /// <summary>
        /// 查询列表方法
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string AssessEntityOid)
        {
            IList<PAssessMentEntity> lstPAssessMentEntity = new List<PAssessMentEntity>();
            // A non-empty AssessEntityOid selects FindListById, which ignores keywords and paging.
            // A null or empty id falls back to the keyword search, which is passed jqgridparam by
            // ref.
            if (AssessEntityOid != null && AssessEntityOid != "")
                lstPAssessMentEntity = _IPAssessMentEntityBll.FindListById(AssessEntityOid);
            else
                lstPAssessMentEntity = _IPAssessMentEntityBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item carries the same GUID under both id and value and the same title under
            // both text and name. The output is a bare array with no paging envelope.
            var JsonData = lstPAssessMentEntity.Select(entity => new
            {
                id = entity.AssessEntityOid,
                text = entity.EntityTitle,
                value = entity.AssessEntityOid,
                name = entity.EntityTitle
            });
            return Content(JsonHelper.ToJson(JsonData));
        }
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(String KeyValue)
        {

            PAssessMentEntity ePAssessMentEntity = null;
            // An empty key yields a fresh entity, so a new-record form is prefilled with the
            // defaults below. Otherwise Guid.Parse runs with no try block here, so a malformed key
            // throws out of the action.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                ePAssessMentEntity = _IPAssessMentEntityBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                ePAssessMentEntity = new PAssessMentEntity();
            }
            // Null booleans are reported as true, OrderNo as 0, and IDN as the current login
            // user's. Null times become DateTime.Now.ToString(), which uses the server culture's
            // format rather than the fixed pattern used for stored times. A blank form therefore
            // shows StartFlowFlag and IsFlowEnd as true, although SubmitForm stores false for new
            // records.
            var JsonData = new
            {
                sys_Creater = ePAssessMentEntity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(ePAssessMentEntity.Sys_Creater).UserName : "",
                AssessEntityOid = ePAssessMentEntity.AssessEntityOid == Guid.Empty ? Guid.Empty : ePAssessMentEntity.AssessEntityOid,
                EntityTitle = ePAssessMentEntity.EntityTitle == null ? "" : ePAssessMentEntity.EntityTitle,
                EntityTableName = ePAssessMentEntity.EntityTableName == null ? "" : ePAssessMentEntity.EntityTableName,
                SearchUrl = ePAssessMentEntity.SearchUrl == null ? "" : ePAssessMentEntity.SearchUrl,
                Status = ePAssessMentEntity.Status == null ? "" : ePAssessMentEntity.Status,
                IDN = ePAssessMentEntity.IDN == null ? CurrentLoginUser.IDN : ePAssessMentEntity.IDN,
                StartFlowFlag = ePAssessMentEntity.StartFlowFlag == null ? true : ePAssessMentEntity.StartFlowFlag,
                IsFlowEnd = ePAssessMentEntity.IsFlowEnd == null ? true : ePAssessMentEntity.IsFlowEnd,
                Sys_CreateTime = ePAssessMentEntity.Sys_CreateTime == null ? System.DateTime.Now.ToString() : ePAssessMentEntity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = ePAssessMentEntity.Sys_Creater == Guid.Empty ? Guid.Empty : ePAssessMentEntity.Sys_Creater,
                EditDate = ePAssessMentEntity.EditDate == null ? System.DateTime.Now.ToString() : ePAssessMentEntity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = ePAssessMentEntity.EditUserId == Guid.Empty ? Guid.Empty : ePAssessMentEntity.EditUserId,
                IsTemp = ePAssessMentEntity.IsTemp == null ? true : ePAssessMentEntity.IsTemp,
                IsChecked = ePAssessMentEntity.IsChecked == null ? true : ePAssessMentEntity.IsChecked,
                IsValid = ePAssessMentEntity.IsValid == null ? true : ePAssessMentEntity.IsValid,
                DelFlag = ePAssessMentEntity.DelFlag == null ? true : ePAssessMentEntity.DelFlag,
                OrderNo = ePAssessMentEntity.OrderNo == null ? 0 : ePAssessMentEntity.OrderNo,
            };
            string resultStr = JsonHelper.ToJson(JsonData);
            return Content(resultStr);
        }


        /// <summary>
        /// 用户修改与添加方法功能
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(String KeyValue, PAssessMentEntity formT)
        {
            // Any exception, including a Guid.Parse failure or a save error, is turned into a
            // Success false, Code -1 message that carries the exception text.
            try
            {
                //显示成功消息
                //前台接收后台参数为json对象{"Success":"true","Message":"消息"} 
                PAssessMentEntity entityPAssessMentEntity = new PAssessMentEntity();
                string msgCZ = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // In edit mode the stored entity is loaded, and only the fields assigned below are
                // overwritten, so Sys_CreateTime, Sys_Creater and the flow flags keep their saved
                // values.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    //编辑加载原实体

                    entityPAssessMentEntity = _IPAssessMentEntityBll.LoadFromId(Guid.Parse(KeyValue)); ;
                }
                else
                {
                    //添加创建一个初始的ID
                    entityPAssessMentEntity.AssessEntityOid = Guid.NewGuid();
                }
                // A non-empty posted AssessEntityOid replaces both the generated id and the loaded
                // one. For example, an add that posts id X is saved under X rather than under the
                // new GUID.
                if (formT.AssessEntityOid != Guid.Empty)
                    entityPAssessMentEntity.AssessEntityOid = formT.AssessEntityOid;
                entityPAssessMentEntity.EntityTitle = formT.EntityTitle;
                entityPAssessMentEntity.EntityTableName = formT.EntityTableName;
                entityPAssessMentEntity.SearchUrl = formT.SearchUrl;
                entityPAssessMentEntity.Status = formT.Status;
                // IDN always comes from the current login user, never from the form, for both add
                // and edit.
                entityPAssessMentEntity.IDN = CurrentLoginUser.IDN;
                // Only new records receive creation stamps, and their flow flags start false.
                // Edits receive only EditDate and EditUserId.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entityPAssessMentEntity.StartFlowFlag = false;
                    entityPAssessMentEntity.IsFlowEnd = false;
                    entityPAssessMentEntity.Sys_CreateTime = DateTime.Now;
                    entityPAssessMentEntity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entityPAssessMentEntity.EditDate = DateTime.Now;
                    entityPAssessMentEntity.EditUserId = CurrentUserId;
                }
                // The same call persists both paths, so whether an insert or an update happens is
                // decided inside the business layer.
                _IPAssessMentEntityBll.SaveOrUpdate(entityPAssessMentEntity);
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = msgCZ };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }


        }


        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="KeyValues">id字符串拼接 逗号隔开</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(String KeyValues)
        {
            try
            {
                Boolean isSuccess = true;
                String resMessage = "删除失败。";
                // "a,b" yields two ids. A trailing comma yields an empty element, and Guid.Parse
                // rejects it with an exception caught below. Any ids earlier in the list have
                // already been passed to Delete by then.
                String[] IdArr = KeyValues.Split(',');
                foreach (String id in IdArr)
                {
                    resMessage = "有被引用的地方，不能删除。";
                }
                if (isSuccess == true)
                {
                    foreach (String id in IdArr)
                    {
                        // Records are deleted one call at a time in list order, with no grouping
                        // of the calls in this method.
                        _IPAssessMentEntityBll.Delete(Guid.Parse(id));
                    }
                    resMessage = "删除成功。";
                }
                // This reply always reports Success true with Code 1. The message is whatever
                // resMessage holds at this point.
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = resMessage };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }

        }
        #endregion
    }
}
