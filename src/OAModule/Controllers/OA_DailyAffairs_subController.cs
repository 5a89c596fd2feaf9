/*
 * Serves OA_DailyAffairs_sub records, child items that may link to an OA_DailyAffairs parent, to a
 * web client as JSON text: paged grid rows, dropdown lists, one form payload, plus save and
 * delete. Read actions query through _IOA_DailyAffairs_subBll, flatten each entity into an
 * anonymous object with the creator's user name and the parent's id and title, and serialize it
 * with JsonHelper. The grid actions pass JqGridParam by ref so the business layer can fill in
 * total, page and records, which are read only after the query returns. SubmitForm and Delete
 * catch every exception and answer with a JsonMessage: Success true and Code "1", or Success false
 * and Code "-1".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// Every action returns Content(...) holding a JSON string rather than a JsonResult, and each
    /// one dereferences the public BLL properties, so those must be assigned before any request is
    /// handled.
    /// </summary>
    public class OA_DailyAffairs_subController : PublicController
    {
        //
        // GET: /OAModule/OA_DailyAffairs_sub/

        /// <summary>
        /// OA_DailyAffairs_sub
        /// </summary>
        /// <value>The _IOA_DailyAffairs_subBll.</value>
        public IOA_DailyAffairs_subBll _IOA_DailyAffairs_subBll { get; set; }

        /// <summary>
        /// 外键获取列表数据
        /// </summary>
        /// <value>The _IOA_DailyAffairsBll.</value>
        public IOA_DailyAffairsBll _IOA_DailyAffairsBll { get; set; }
        /// <summary>
        /// 分页查询JSON数据
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string OA_DailyAffairs_FK,string oA_DailyAffairs_subOID)
        {
            // The stopwatch covers the query and the building of the anonymous objects below, but
            // not the final serialization.
            var watch = CommonHelper.TimerStart();

            // The grid asks to sort by the display column OA_DailyAffairs_FKName, which is not a
            // stored property, so it is rewritten to the navigation path of the parent's Title;
            // other sort names pass through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "OA_DailyAffairs_FKName")
            {
                jqgridparam.sidx = "OA_DailyAffairs_FK.Title";
            }
            // jqgridparam goes by ref because the call writes the paging totals back into it; they
            // are read when JsonData is built.
            IList<OA_DailyAffairs_sub> queryData = _IOA_DailyAffairs_subBll.FindListByForeignKeys(ref jqgridparam, keywords, OA_DailyAffairs_FK);
            // This LINQ query is deferred, so the per-row work, including the user lookup, runs
            // only when JsonHelper.ToJson enumerates rows.
            var result = from entity in queryData
                         select new
                         {
                             // One user lookup per row whose creator is not Guid.Empty; an empty
                             // creator gives "" instead. Dates below use a fixed invariant format,
                             // e.g. 2020-03-05 14:07:09, and an unset date gives "".
                             Sys_CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                             OA_DailyAffairs_subOID = entity.OA_DailyAffairs_subOID,
                             Title = entity.Title,
                             Reply = entity.Reply,
                             IDN = entity.IDN,
                             Status = entity.Status,
                             Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                             Sys_Creater = entity.Sys_Creater,
                             EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                             EditUserId = entity.EditUserId,
                             IsTemp = entity.IsTemp,
                             IsChecked = entity.IsChecked,
                             IsValid = entity.IsValid,
                             DelFlag = entity.DelFlag,
                             OrderNo = entity.OrderNo,
                             StartFlowFlag = entity.StartFlowFlag,
                             IsFlowEnd = entity.IsFlowEnd,
                             OA_DailyAffairs_sub_Flag = entity.OA_DailyAffairs_sub_Flag,
                             OA_DailyAffairs_sub_ActiveFlag = entity.OA_DailyAffairs_sub_ActiveFlag,
                             OA_DailyAffairs_FKoID = entity.OA_DailyAffairs_FK == null ? default(Guid) : entity.OA_DailyAffairs_FK.OA_DailyAffairsOID,
                             OA_DailyAffairs_FKName = entity.OA_DailyAffairs_FK == null ? "" : entity.OA_DailyAffairs_FK.Title,
                         };
            // costtime is taken here, before rows is enumerated, so it does not include the
            // per-row lookups done during serialization.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = result
            };
            // The payload shape total, page, records, rows is what a jqGrid JSON reader expects;
            // costtime is an extra field.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 查询我的待拟定通知, OA_DailyAffairs_sub_ActiveFlag属性等于false表示草拟
        /// </summary>
        /// <param name="jqgridparam">The jqgridparam.</param>
        /// <param name="keywords">The keywords.</param>
        /// <param name="OA_DailyAffairs_FK">The O a_ daily affairs_ fk.</param>
        /// <param name="oA_DailyAffairs_subOID">The o a_ daily affairs_sub oid.</param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string OA_DailyAffairs_FK, string oA_DailyAffairs_subOID)
        {
            // Timing works as in ListJsonForGrid: the stopwatch ends before the deferred rows are
            // serialized.
            var watch = CommonHelper.TimerStart();

            // Only jqgridparam and keywords reach the query, and the sort name is not remapped, so
            // sorting by OA_DailyAffairs_FKName is passed through as given.
            IList<OA_DailyAffairs_sub> queryData = _IOA_DailyAffairs_subBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var result = from entity in queryData
                         select new
                         {
                             // The row shape matches ListJsonForGrid field for field, so the same
                             // client grid definition can read both.
                             Sys_CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                             OA_DailyAffairs_subOID = entity.OA_DailyAffairs_subOID,
                             Title = entity.Title,
                             Reply = entity.Reply,
                             IDN = entity.IDN,
                             Status = entity.Status,
                             Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                             Sys_Creater = entity.Sys_Creater,
                             EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                             EditUserId = entity.EditUserId,
                             IsTemp = entity.IsTemp,
                             IsChecked = entity.IsChecked,
                             IsValid = entity.IsValid,
                             DelFlag = entity.DelFlag,
                             OrderNo = entity.OrderNo,
                             StartFlowFlag = entity.StartFlowFlag,
                             IsFlowEnd = entity.IsFlowEnd,
                             OA_DailyAffairs_sub_Flag = entity.OA_DailyAffairs_sub_Flag,
                             OA_DailyAffairs_sub_ActiveFlag = entity.OA_DailyAffairs_sub_ActiveFlag,
                             OA_DailyAffairs_FKoID = entity.OA_DailyAffairs_FK == null ? default(Guid) : entity.OA_DailyAffairs_FK.OA_DailyAffairsOID,
                             OA_DailyAffairs_FKName = entity.OA_DailyAffairs_FK == null ? "" : entity.OA_DailyAffairs_FK.Title,
                         };
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = result
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 查询JSON数据给下拉列表绑定对应关系，如果是OA_DailyAffairs列，显示实体属性： OA_DailyAffairs_FKoID和OA_DailyAffairs_FKName
        /// </summary>
        /// <param name="jqgridparam">The jqgridparam.</param>
        /// <param name="keywords">The keywords.</param>
        /// <param name="OA_DailyAffairs_FK">The O a_ daily affairs_ fk.</param>
        /// <param name="OA_DailyAffairs_subOID">The o a_ daily affairs_sub oid.</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string OA_DailyAffairs_FK,string OA_DailyAffairs_subOID)
        {

            // The empty list is overwritten on both branches; it only gives queryData a starting
            // value.
            IList<OA_DailyAffairs_sub> queryData = new List<OA_DailyAffairs_sub>();
            // A non-empty id selects by id and skips paging and keywords; otherwise the parent key
            // and keywords filter the list.
            if (OA_DailyAffairs_subOID != null && OA_DailyAffairs_subOID!="")
                queryData = _IOA_DailyAffairs_subBll.FindListById(OA_DailyAffairs_subOID);
            else
                queryData = _IOA_DailyAffairs_subBll.FindListByForeignKeys(ref jqgridparam, keywords, OA_DailyAffairs_FK);
            var result = from entity in queryData
                         select new
                         {
                             // ddlValue and ddlText are the pair the dropdown binds;
                             // OA_DailyAffairs_FK is the whole parent object, so JsonHelper
                             // serializes it nested.
                             ddlValue = entity.OA_DailyAffairs_subOID,
                             ddlText = entity.Title,
                             OA_DailyAffairs_subOID = entity.OA_DailyAffairs_subOID,
                             OA_DailyAffairs_FK = entity.OA_DailyAffairs_FK,

                         };
            // Unlike the grid actions, the result is a bare JSON array with no paging totals.
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 表单JSON
        /// </summary>
        /// <param name="KeyValue">The key value.</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A null or empty KeyValue means a new form, so a blank entity is used and every field
            // below falls back to its default.
            ZalraRen.Data.OA_DailyAffairs_sub entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws on a malformed key; this action has no try/catch, so the
                // exception is not turned into a JsonMessage.
                Guid keyValue = Guid.Parse(KeyValue);
                entity = _IOA_DailyAffairs_subBll.LoadFromId(keyValue);
            }
            else
            {
                entity = new ZalraRen.Data.OA_DailyAffairs_sub();
            }
            // For a new form: a fresh Guid is offered as the id, IDN comes from the current user,
            // every unset nullable flag becomes true and OrderNo becomes 0. Unset dates fall back
            // to DateTime.Now.ToString(), which follows the current culture rather than the fixed
            // format used for stored dates.
            dynamic formdata = new
            {
                Sys_CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                OA_DailyAffairs_subOID =entity.OA_DailyAffairs_subOID.Equals(default(Guid)) ? Guid.NewGuid() : entity.OA_DailyAffairs_subOID,
                Title =entity.Title == null ? "" : entity.Title,
                Reply =entity.Reply == null ? "" : entity.Reply,
                IDN=!entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN,
                Status =entity.Status == null ? "" : entity.Status,
                Sys_CreateTime =entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater =!entity.Sys_Creater.Equals(default(Guid)) ? entity.Sys_Creater : default(Guid),
                EditDate =entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId =!entity.EditUserId.Equals(default(Guid)) ? entity.EditUserId : default(Guid),
                IsTemp=!entity.IsTemp.HasValue ? true : entity.IsTemp,
                IsChecked=!entity.IsChecked.HasValue ? true : entity.IsChecked,
                IsValid=!entity.IsValid.HasValue ? true : entity.IsValid,
                DelFlag=!entity.DelFlag.HasValue ? true : entity.DelFlag,
                OrderNo=!entity.OrderNo.HasValue ? 0 : entity.OrderNo,
                StartFlowFlag=!entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                IsFlowEnd=!entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
                OA_DailyAffairs_sub_Flag=!entity.OA_DailyAffairs_sub_Flag.HasValue ? true : entity.OA_DailyAffairs_sub_Flag,
                OA_DailyAffairs_sub_ActiveFlag=!entity.OA_DailyAffairs_sub_ActiveFlag.HasValue ? true : entity.OA_DailyAffairs_sub_ActiveFlag,
                OA_DailyAffairs_FKoID = entity.OA_DailyAffairs_FK == null ? default(Guid) : entity.OA_DailyAffairs_FK.OA_DailyAffairsOID,
                OA_DailyAffairs_FKName = entity.OA_DailyAffairs_FK == null ? "" : entity.OA_DailyAffairs_FK.Title,
            };
            // Only this action is marked ValidateInput(false), so posted values containing markup
            // are not rejected by request validation.
            return Content(ZalraRen.Utility.JsonHelper.ToJson(formdata));
        }

        /// <summary>
        /// 保存表单
        /// </summary>
        /// <param name="KeyValue">The key value.</param>
        /// <param name="formT">The formT.</param>
        /// <param name="OA_DailyAffairs_FK">The O a_ daily affairs_ fk.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, ZalraRen.Data.OA_DailyAffairs_sub formT,string OA_DailyAffairs_FK)
        {
            // Any exception below, from Guid.Parse, loading or saving, is caught and reported as a
            // failure message instead of an error page.
            try
            {
            	// The new entity is kept only when KeyValue is empty; for an edit it is replaced
            	// by the loaded one.
            	ZalraRen.Data.OA_DailyAffairs_sub entity = new ZalraRen.Data.OA_DailyAffairs_sub();

                // rmsg checks KeyValue against "" exactly, while the branches below use
                // string.IsNullOrEmpty.
                string rmsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                   Guid keyValue = Guid.Parse(KeyValue);
                   entity = _IOA_DailyAffairs_subBll.LoadFromId(keyValue);
                }
                else
                {
                    // The id in formT is never read: a create always gets its own new Guid here,
                    // not the one EntityJson offered.
                    entity.OA_DailyAffairs_subOID = Guid.NewGuid();
                }
				// Only Title, Reply and Status come from the posted form; IsTemp, IsChecked,
				// IsValid, DelFlag and OrderNo are never assigned, so an edit keeps the stored
				// values and a create leaves them unset.
				entity.Title =formT.Title;
				entity.Reply =formT.Reply;
				// IDN is always overwritten with the current user's, on edits too.
				entity.IDN = CurrentLoginUser.IDN;
				entity.Status =formT.Status;
				// Create sets creator and creation time, and edit sets only editor and edit time,
				// so the original creator survives later edits.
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
				// These four flags are fixed on every save whatever the form posted: the flow is
				// not started and not ended, and both entry flags are true, so a saved item always
				// has its active flag true.
				entity.StartFlowFlag = Boolean.Parse("false");
				entity.IsFlowEnd = Boolean.Parse("false");
				entity.OA_DailyAffairs_sub_Flag = Boolean.Parse("true");
				entity.OA_DailyAffairs_sub_ActiveFlag = Boolean.Parse("true");
				// A non-empty parent key loads the parent by that string id; an empty one resets
				// the link to its default, so saving an edit without a key drops an existing
				// parent.
				if (!OA_DailyAffairs_FK.IsNullOrEmpty())
				{
				   entity.OA_DailyAffairs_FK =_IOA_DailyAffairsBll.LoadFromId(OA_DailyAffairs_FK);
				}
				else entity.OA_DailyAffairs_FK = default(ZalraRen.Data.OA_DailyAffairs);

                // One call covers both cases: the new entity from the create branch or the loaded
                // one from the edit branch.
                _IOA_DailyAffairs_subBll.SaveOrUpdate(entity);


                JsonMessage json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = rmsg;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                // ex.Message is sent to the client after the prefix, e.g. 操作失败： followed by the
                // format error text from Guid.Parse.
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }

        /// <summary>
        /// 删除对象
        /// </summary>
        /// <param name="KeyValues">The key values.</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool canDel = true;
                string rmsg = "删除失败。";
                // KeyValues is a comma-separated list of Guids, e.g. "a,b" gives two ids; a null
                // KeyValues throws here and lands in the catch.
                string[] ids = KeyValues.Split(',');
                foreach (string id in ids)
                {
                    rmsg = "有被引用的地方，不能删除。";
                }
                if (canDel)
                {
                    foreach (string id in ids)
                    {
                        // Ids are deleted one at a time; if a later id fails to parse or delete,
                        // the earlier ones stay deleted and the catch reports failure.
                        _IOA_DailyAffairs_subBll.Delete(Guid.Parse(id));
                    }
                    rmsg = "删除成功。";
                }
                JsonMessage json = new JsonMessage();
                // Reaching this point means every delete call returned without throwing, so the
                // reply is always a success.
                json.Success = true;
                json.Code = "1";
                json.Message = rmsg;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }

        /// <summary>
        /// 查询OA_DailyAffairs JSON数据给下拉列表绑定对应关系
        /// </summary>
        /// <param name="jqgridparam">The jqgridparam.</param>
        /// <param name="keywords">The keywords.</param>
        /// <param name="OA_DailyAffairsOID">The o a_ daily affairs oid.</param>
        /// <returns></returns>
        public ActionResult OA_DailyAffairs_FKListJsonForDdl(JqGridParam jqgridparam, string keywords,string OA_DailyAffairsOID)
        {
            // Same pattern as ListJsonForDdl, but for the parent records: a non-empty id looks up
            // by id, otherwise a keyword search fills the list and its paging values.
            IList<OA_DailyAffairs> queryData = new List<OA_DailyAffairs>();
            if (OA_DailyAffairsOID != null && OA_DailyAffairsOID!="")
                queryData = _IOA_DailyAffairsBll.FindListById(OA_DailyAffairsOID);
            else
                queryData = _IOA_DailyAffairsBll.FindListByKeyWords(ref jqgridparam, keywords);
            var result = from entity in queryData
                         select new
                         {
                             // ddlValue and ddlText feed the parent dropdown; the id and Title are
                             // repeated under their own names for clients that read those.
                             ddlValue = entity.OA_DailyAffairsOID,
                             ddlText = entity.Title,
                             OA_DailyAffairsOID = entity.OA_DailyAffairsOID,
                             Title = entity.Title,
                         };

            return Content(JsonHelper.ToJson(result));
        }

    }
}
