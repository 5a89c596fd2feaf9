/*
 * Serves the jqGrid lists, dropdown data, single-record JSON, save and delete actions for
 * PAssessMentItemMap records, each passing the request on to the injected _IPAssessMentItemMapBll
 * and returning a JSON string through Content. The two grid actions pass the JqGridParam by ref so
 * the business layer can fill in the paging totals that are echoed back to the grid. Each creator
 * id in a response is resolved to a user name through _ITUserBll. Save and delete catch any
 * exception and return it as a JsonMessage with Code "-1" rather than letting it reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using System.Collections;
using System.Diagnostics;
using ZalraRen.Utility;
using ZalraRen.Service;


namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Holds a pair of ids, an item and its parent item, set once through the constructor.
    /// </summary>
    public class ItemTreeRelation
    {
        public Guid ItemId;
        public Guid PItemId;
        public ItemTreeRelation(Guid Item, Guid PItem)
        {
            this.ItemId = Item;
            this.PItemId = PItem;
        }
    }

    public class PAssessMentItemMapController : PublicController
    {
        /// <summary>
        /// Set from outside the controller; every action below dereferences it, so it must be
        /// assigned before any request is handled.
        /// </summary>
        public IPAssessMentItemMapBll _IPAssessMentItemMapBll { get; set; }

        #region 获取绩效考核所有考核项信息JSON
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string assessmentItemMapOId)
        {
            // The timer covers only the query; dataJson is a deferred LINQ query, so the per-row
            // user lookups run later inside JsonHelper.ToJson and are not counted in costtime.
            Stopwatch watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref so the call can write total, page and records, which
            // are read back when building JsonData below.
            IList<PAssessMentItemMap> data = _IPAssessMentItemMapBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var dataJson = from entity in data
                           let sys_Creater = entity.Sys_Creater
                           select new
                           {
                               // Dates are formatted with the invariant "yyyy-MM-dd HH:mm:ss"
                               // pattern, and a missing date becomes an empty string; a creator id
                               // of Guid.Empty yields an empty name instead of a user lookup.
                               AssessmentItemMapOId = entity.AssessmentItemMapOId,
                               Assessment_FK = entity.Assessment_FK,
                               AssessmentItem_FK = entity.AssessmentItem_FK,
                               Status = entity.Status,
                               IDN = entity.IDN,
                               StartFlowFlag = entity.StartFlowFlag,
                               IsFlowEnd = entity.IsFlowEnd,
                               Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                               Sys_Creater = entity.Sys_Creater,
                               EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                               EditUserId = entity.EditUserId,
                               IsTemp = entity.IsTemp,
                               IsChecked = entity.IsChecked,
                               IsValid = entity.IsValid,
                               DelFlag = entity.DelFlag,
                               OrderNo = entity.OrderNo,
                               Sys_CreaterRealname = sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(sys_Creater).UserName : "",
                           };
            // Wraps the rows in the total, page, records and rows shape that jqGrid reads, plus
            // the elapsed time.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = dataJson
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 获取绩效考核当前用户所有审核状态'暂存'考核项信息JSON
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string assessmentItemMapOId)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            // Same as ListJsonForGrid except the rows come from FindSelfUnstartInfo; the
            // projection and paging reply below are identical, so a field change must be made in
            // both actions.
            IList<PAssessMentItemMap> data = _IPAssessMentItemMapBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var dataJson = from entity in data
                           let sys_Creater = entity.Sys_Creater
                           select new
                           {
                               AssessmentItemMapOId = entity.AssessmentItemMapOId,
                               Assessment_FK = entity.Assessment_FK,
                               AssessmentItem_FK = entity.AssessmentItem_FK,
                               Status = entity.Status,
                               IDN = entity.IDN,
                               StartFlowFlag = entity.StartFlowFlag,
                               IsFlowEnd = entity.IsFlowEnd,
                               Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                               Sys_Creater = entity.Sys_Creater,
                               EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                               EditUserId = entity.EditUserId,
                               IsTemp = entity.IsTemp,
                               IsChecked = entity.IsChecked,
                               IsValid = entity.IsValid,
                               DelFlag = entity.DelFlag,
                               OrderNo = entity.OrderNo,
                               Sys_CreaterRealname = sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(sys_Creater).UserName : "",
                           };
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = dataJson
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion
        #region 获取列表
        /// <summary>
        /// 获取绩效考核所有考核项信息JSON
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="AssessmentItemMapOId"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string AssessmentItemMapOId)
        {
            // A non-empty AssessmentItemMapOId selects the lookup by id; null or "" falls back to
            // the paged keyword search, which also updates jqgridparam even though no paging data
            // is returned here.
            IList<PAssessMentItemMap> data = new List<PAssessMentItemMap>();
            if (AssessmentItemMapOId != null && AssessmentItemMapOId != "")
                data = _IPAssessMentItemMapBll.FindListById(AssessmentItemMapOId);
            else
                data = _IPAssessMentItemMapBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var dataJson = from entity in data
                           select new
                           {
                               // id and text both carry the record's own Guid, and Assessment_FK
                               // is sent twice, once under its own name and once as orgParentOid.
                               id = entity.AssessmentItemMapOId,
                               Assessment_FK = entity.Assessment_FK,
                               text = entity.AssessmentItemMapOId,
                               orgParentOid = entity.Assessment_FK
                           };
            return Content(JsonHelper.ToJson(dataJson));
        }
        #endregion
        #region 取得实体JSON
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PAssessMentItemMap entity = null;
            // With no key a blank entity is used, so the defaults below describe a new record; a
            // non-empty key that is not a valid Guid makes Guid.Parse throw, and this action has
            // no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPAssessMentItemMapBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PAssessMentItemMap();
            }
            var sys_Creater = entity.Sys_Creater;

            // Null fields are filled with defaults: IDN from the logged-in user, the boolean flags
            // true, OrderNo 0, and missing dates with the current time formatted by
            // DateTime.ToString(), which follows the server culture rather than the fixed pattern
            // used for stored dates.
            var JsonData = new
            {

                Sys_CreaterRealname = sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                AssessmentItemMapOId = entity.AssessmentItemMapOId == Guid.Empty ? Guid.Empty : entity.AssessmentItemMapOId,
                Assessment_FK = entity.Assessment_FK == Guid.Empty ? Guid.Empty : entity.Assessment_FK,
                AssessmentItem_FK = entity.AssessmentItem_FK == Guid.Empty ? Guid.Empty : entity.AssessmentItem_FK,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN.HasValue ? entity.IDN : CurrentLoginUser.IDN,
                StartFlowFlag = entity.StartFlowFlag.HasValue ? entity.StartFlowFlag : true,
                IsFlowEnd = entity.IsFlowEnd.HasValue ? entity.IsFlowEnd : true,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
                IsTemp = entity.IsTemp.HasValue ? entity.IsTemp : true,
                IsChecked = entity.IsChecked.HasValue ? entity.IsChecked : true,
                IsValid = entity.IsValid.HasValue ? entity.IsValid : true,
                DelFlag = entity.DelFlag.HasValue ? entity.DelFlag : true,
                OrderNo = entity.OrderNo.HasValue ? entity.OrderNo : 0,
            };
            var JsonStr = JsonHelper.ToJson(JsonData);
            return Content(JsonStr);
        }
        #endregion

        #region 提交表单（创建、编辑实体）

        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PAssessMentItemMap formT)
        {
            try
            {
                PAssessMentItemMap entity = new PAssessMentItemMap();
                string optype = "";
                // The message depends on an exact "" match, while the load-or-create choice below
                // uses IsNullOrEmpty.
                optype = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A key loads the stored entity so fields not copied from the form keep their
                // saved values; without one a new Guid is assigned.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPAssessMentItemMapBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.AssessmentItemMapOId = Guid.NewGuid();
                }
                // A non-empty id posted in the form replaces the id chosen above, for both new and
                // loaded entities.
                if (formT.AssessmentItemMapOId != Guid.Empty)
                    entity.AssessmentItemMapOId = formT.AssessmentItemMapOId;
                entity.Assessment_FK = formT.Assessment_FK;
                entity.AssessmentItem_FK = formT.AssessmentItem_FK;
                entity.Status = formT.Status;
                // IDN always comes from the logged-in user, not from the form, and both flow flags
                // are reset to false on every save, including edits.
                entity.IDN = CurrentLoginUser.IDN;
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // The creation time and creator are stamped only for new records, so edits keep
                // the original values.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }

                // One call covers both insert and update; any exception from it or from Guid.Parse
                // above is turned into the failure message in the catch block.
                _IPAssessMentItemMapBll.SaveOrUpdate(entity);
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = optype;
                // Code "1" with Success true marks success; the catch path returns Code "-1" with
                // the exception text appended to the prefix.
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
            }
        }
        #endregion
        #region 删除实体

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                var bln = true;
                string errMsg = "删除失败。";
                // KeyValues is a comma-separated list of Guids; a null KeyValues throws here and
                // is reported through the catch block.
                var belongApp = KeyValues.Split(',');
                foreach (string AssessmentItemMapOId in belongApp)
                {
                    errMsg = "有被引用的地方，不能删除。";
                }
                if (bln)
                {
                    foreach (string AssessmentItemMapOId in belongApp)
                    {
                        // Each id is deleted in turn; if one fails to parse or delete, the ids
                        // before it stay deleted and the reply reports the failure.
                        _IPAssessMentItemMapBll.Delete(Guid.Parse(AssessmentItemMapOId));
                    }
                    // The success message replaces whatever message was set earlier.
                    errMsg = "删除成功。";
                }
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = errMsg;
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
            }
        }
        #endregion
    }
}
