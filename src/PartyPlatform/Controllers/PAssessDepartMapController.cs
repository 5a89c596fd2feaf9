/*
 * Serves assessment-to-department map records as JSON for a paged grid, a dropdown and an edit
 * form, and accepts create, edit and delete posts. The grid actions pass the jqGrid parameter by
 * ref to the business layer, which fills in its paging totals. Each entity is then projected into
 * an anonymous row, with creator names looked up through the user service and dates written as
 * invariant strings. Every action goes through _IPAssessDepartMapBll, and the write actions report
 * through a JsonMessage with Code "1" on success or "-1" with the exception text.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class PAssessDepartMapController : PublicController
    {
        /// <summary>
        /// Must be set before any action runs, because every action calls it without a null check.
        /// </summary>
        public IPAssessDepartMapBll _IPAssessDepartMapBll { get; set; }

        #region 视图功能
        /// <summary>
        /// 标准列表视图，支持多条件查询，排序，翻页
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="assDepartMapOid"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string assDepartMapOid)
        {
            var watch = CommonHelper.TimerStart(); /* 计时开始 */
            // Passing jqgridparam by ref lets the business layer write total, page and records,
            // which are read back when the result is built.
            var q = _IPAssessDepartMapBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // The Select is deferred, so the per-row user lookup runs only when JsonHelper
            // enumerates the rows. There is one lookup for each row whose creator is not the empty
            // Guid. A missing date becomes "".
            var data = q.Select(entity => new
            {
                CreatorDisplayName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                entity.AssDepartMapOid, entity.Assessment_FK, entity.Department_FK, entity.AssessGroup_Fk
                , entity.isFinish, entity.TotalScore, entity.Status, entity.IDN, entity.StartFlowFlag, entity.IsFlowEnd
                , Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)
                , entity.Sys_Creater
                , EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)
                , entity.EditUserId, entity.IsTemp, entity.IsChecked, entity.IsValid, entity.DelFlag, entity.OrderNo
            });
            // TimerEnd runs before serialization, so costtime covers the query but not the
            // deferred projection or the user lookups.
            var result = new { total = jqgridparam.total, page = jqgridparam.page, records = jqgridparam.records, costtime = CommonHelper.TimerEnd(watch), rows = data };
            return Content(ZalraRen.Utility.JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 自我考核列表视图，支持多条件查询，排序，翻页
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="assDepartMapOid"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string assDepartMapOid)
        {
            var watch = CommonHelper.TimerStart(); /* 计时开始 */
            // Differs from ListJsonForGrid only in the query source; the row shape and paging
            // envelope are the same.
            var q = _IPAssessDepartMapBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var data = q.Select(entity => new
            {
                CreatorDisplayName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                entity.AssDepartMapOid, entity.Assessment_FK, entity.Department_FK, entity.AssessGroup_Fk
                , entity.isFinish, entity.TotalScore, entity.Status, entity.IDN, entity.StartFlowFlag, entity.IsFlowEnd
                , Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)
                , entity.Sys_Creater
                , EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo)
                , entity.EditUserId, entity.IsTemp, entity.IsChecked, entity.IsValid, entity.DelFlag, entity.OrderNo
            });
            var result = new { total = jqgridparam.total, page = jqgridparam.page, records = jqgridparam.records, costtime = CommonHelper.TimerEnd(watch), rows = data };
            return Content(ZalraRen.Utility.JsonHelper.ToJson(result));
        }

        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string AssDepartMapOid)
        {
            IList<PAssessDepartMap> q = new List<PAssessDepartMap>();
            // A non-empty id returns the matching records and ignores keywords and paging.
            // Otherwise the same paged query as the grid is used.
            if (AssDepartMapOid != null && AssDepartMapOid != "") q = _IPAssessDepartMapBll.FindListById(AssDepartMapOid);
            else q = _IPAssessDepartMapBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item pairs the map id with the assessment key under both the key and the text
            // names.
            var data = q.Select(entity => new
            {
                key = entity.AssDepartMapOid
                , keyValue = entity.Assessment_FK
                , txtContent = entity.AssDepartMapOid
                , txtValue = entity.Assessment_FK
            });
            return Content(ZalraRen.Utility.JsonHelper.ToJson(data));
        }
        /// <summary>
        /// 实体信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // With an empty KeyValue, this blank entity is serialized, so the form receives the
            // defaults below.
            var entity = new PAssessDepartMap();
            // A KeyValue that is not a valid Guid makes Guid.Parse throw, and this action has no
            // catch.
            if (!string.IsNullOrEmpty(KeyValue)) entity = _IPAssessDepartMapBll.LoadFromId(Guid.Parse(KeyValue));
            // Null nullable fields are filled with defaults: flags become true, TotalScore and
            // OrderNo become 0, and IDN comes from the logged-in user. A missing date becomes the
            // current time, formatted by DateTime.ToString rather than the invariant pattern.
            var data = new
            {
                CreatorDisplayName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                , entity.AssDepartMapOid, entity.Assessment_FK, entity.Department_FK, entity.AssessGroup_Fk
                , isFinish = entity.isFinish ?? true
                , TotalScore = entity.TotalScore ?? 0d
                , Status = entity.Status ?? ""
                , IDN = entity.IDN ?? CurrentLoginUser.IDN
                , StartFlowFlag = entity.StartFlowFlag ?? true
                , IsFlowEnd = entity.IsFlowEnd ?? true
                , Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString()
                , entity.Sys_Creater
                , EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString()
                , entity.EditUserId
                , IsTemp = entity.IsTemp ?? true
                , IsChecked = entity.IsChecked ?? true
                , IsValid = entity.IsValid ?? true
                , DelFlag = entity.DelFlag ?? true
                , OrderNo = entity.OrderNo ?? 0
            };
            var ret = ZalraRen.Utility.JsonHelper.ToJson(data);//DateTime 需转成 string 类型
            return Content(ret);
        }
        #endregion
        #region 提交数据
        /// <summary>
        /// 功能：创建或修改
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PAssessDepartMap formT)
        {
            try
            {
                var entity = new PAssessDepartMap();
                // The message depends only on whether KeyValue equals "": for example, "" gives
                // the create message and any id gives the edit message.
                var result = (KeyValue == "") ? "新增成功。" : "编辑成功。";
                // An existing record is loaded by key; a new one gets a fresh Guid here, which a
                // non-empty form id then overrides.
                if (!string.IsNullOrEmpty(KeyValue)) entity = _IPAssessDepartMapBll.LoadFromId(Guid.Parse(KeyValue)); else entity.AssDepartMapOid = System.Guid.NewGuid();
                //数据赋值
                if (formT.AssDepartMapOid != Guid.Empty) entity.AssDepartMapOid = formT.AssDepartMapOid;
                entity.Assessment_FK = formT.Assessment_FK;
                entity.Department_FK = formT.Department_FK;
                entity.AssessGroup_Fk = formT.AssessGroup_Fk;
                entity.isFinish = formT.isFinish;
                entity.TotalScore = formT.TotalScore;
                entity.Status = formT.Status;
                // IDN always comes from the current login user, never from the posted form.
                entity.IDN = CurrentLoginUser.IDN;
                // Both flow flags are reset to false on every save, including edits of records
                // already in a flow.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // Creator and creation time are stamped only for new records, so an edit keeps the
                // original creator.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = System.DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                entity.EditDate = System.DateTime.Now;
                entity.EditUserId = CurrentUserId;
                // The same call stores both new and loaded entities.
                _IPAssessDepartMapBll.SaveOrUpdate(entity);
                return Content(new ZalraRen.Utility.JsonMessage { Success = true, Code = "1", Message = result }.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed KeyValue or a save error, is reported as Code
                // "-1" with the exception message.
                return Content(new ZalraRen.Utility.JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
            }
        }

        /// <summary>
        /// 功能：删除
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                var flag = true;
                var result = "删除失败。";
                // Ids arrive as one comma-separated string. An empty string yields one empty part,
                // which Guid.Parse rejects.
                var Arr = KeyValues.Split(',');
                if (flag)
                {
                    foreach (var id in Arr)
                    {
                        // Deletes run one at a time, so ids before a malformed or failing one are
                        // already deleted when the error is returned.
                        _IPAssessDepartMapBll.Delete(Guid.Parse(id));
                    }
                    result = "删除成功。";
                }
                // Success is returned only when every id in the list has been deleted.
                return Content(new ZalraRen.Utility.JsonMessage { Success = true, Code = "1", Message = result }.ToString());
            }
            catch (Exception ex)
            {
                return Content(new ZalraRen.Utility.JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
            }
        }
        #endregion
    }
}
