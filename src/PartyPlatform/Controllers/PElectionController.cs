/*
 * An MVC controller that serves election records as JSON for grid, dropdown and form views, and
 * handles create, edit and delete posts. The list actions ask the injected business layer for
 * entities and project each one into an anonymous row. Each row gets its creator's user name and
 * has its dates formatted as invariant "yyyy-MM-dd HH:mm:ss" strings. EntityJson returns one
 * stored or freshly defaulted record for a form, and SubmitForm copies form fields onto a loaded
 * or new entity before saving it. Both write actions answer with a JsonMessage whose Code is "1"
 * on success and "-1" when an exception was caught.
 */
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.Diagnostics;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class PElectionController : PublicController  
    {
        /// <summary>
        /// 属性注入
        /// </summary>
        public IPElectionBll _IPElectionBll { get; set; }

        #region Grid样式列表JSON
        /// <summary>
        /// Paging and filter state travel in jqgridparam, which FindListByForeignKeys receives by
        /// ref, so total, page and records are read only after that call has filled them.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pElectionOID)
        {
            // The elapsed time is taken while the anonymous object is built, but rows is a
            // deferred LINQ query, so costtime covers the fetch and not the per-row projection.
            Stopwatch watch = CommonHelper.TimerStart();

            IList<PElection> list = _IPElectionBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (
                from  entity in list
                select new
                {
                    // An all-zero Guid means no creator is recorded, giving an empty name;
                    // otherwise each row triggers its own _ITUserBll lookup, and this runs during
                    // serialization because the query is deferred.
                    EditUser = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                    PElectionOID = entity.PElectionOID,
                    Title = entity.Title,
                    EleContent = entity.EleContent,
                    ElectionType = entity.ElectionType,
                    Vote = entity.Vote,
                    Result = entity.Result,
                    OrgName = entity.OrgName,
                    OrgID = entity.OrgID,
                    IsPublic = entity.IsPublic,
                    PMeeting_FK = entity.PMeeting_FK,
                    MeetingName = entity.MeetingName,
                    Status = entity.Status,
                    IDN = entity.IDN,
                    StartFlowFlag = entity.StartFlowFlag,
                    IsFlowEnd = entity.IsFlowEnd,
                    Sys_CreateTime = (!entity.Sys_CreateTime.HasValue) ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater = entity.Sys_Creater,
                    EditDate = (!entity.EditDate.HasValue) ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                })
            };

            // ToJson enumerates rows here, which is when the projection and the user-name lookups
            // actually execute.
            return Content(JsonHelper.ToJson(json));
        }

        /// <summary>
        /// 自己未开始的内容
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="pElectionOID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords,string pElectionOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            // Same paging contract as the grid list: the ref parameter carries the page counts
            // back out of the business layer.
            IList<PElection> list = _IPElectionBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // The row shape is identical to ListJsonForGrid field by field; when a field is added
            // to one projection, the other should be kept in step.
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (
                 from entity in list
                 select new
                 {
                     EditUser = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                     PElectionOID = entity.PElectionOID,
                     Title = entity.Title,
                     EleContent = entity.EleContent,
                     ElectionType = entity.ElectionType,
                     Vote = entity.Vote,
                     Result = entity.Result,
                     OrgName = entity.OrgName,
                     OrgID = entity.OrgID,
                     IsPublic = entity.IsPublic,
                     PMeeting_FK = entity.PMeeting_FK,
                     MeetingName = entity.MeetingName,
                     Status = entity.Status,
                     IDN = entity.IDN,
                     StartFlowFlag = entity.StartFlowFlag,
                     IsFlowEnd = entity.IsFlowEnd,
                     Sys_CreateTime = (!entity.Sys_CreateTime.HasValue) ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                     Sys_Creater = entity.Sys_Creater,
                     EditDate = (!entity.EditDate.HasValue) ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                 })
            };
            return Content(JsonHelper.ToJson(json));
        }
        #endregion 

        #region 列表JSON

        /// <summary>
        /// 列表JSON
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="PElectionOID"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string PElectionOID)
        {
            // The empty list is always replaced by one of the two branches below.
            IList<PElection> OrderList = new List<PElection>();
            // Both null and "" count as no id, so either one falls through to the paged
            // foreign-key query; any other string goes to FindListById.
            if (PElectionOID != null && PElectionOID != "")
            {
                OrderList = _IPElectionBll.FindListById(PElectionOID);
            }
            else
            {
                OrderList = _IPElectionBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            // Only the key and title are projected, so this response stays small however many
            // fields the entity has.
            var json = (
                from entity in OrderList
                select new
                {
                    // The id and text keys carry the same values as PElectionOID and Title, so a
                    // client can read either pair.
                    id = entity.PElectionOID,
                    text = entity.Title,
                    PElectionOID = entity.PElectionOID,
                    Title = entity.Title
                });
            return Content(JsonHelper.ToJson(json));
        }
        #endregion

        #region 添加或修改时 内容字段默认设定
        /// <summary>
        /// 加载实体JSON
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            PElection entity = null;
            // A non-empty KeyValue must be a valid Guid string; Guid.Parse throws FormatException
            // otherwise, and nothing here catches it.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPElectionBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty key yields an unsaved entity, and every field in the JSON below then
                // takes its default branch.
                entity = new PElection();//设置默认值
            }
            // For a new record, nullable flags default to true, OrderNo to 0 and IDN to the
            // logged-in user's IDN. Missing dates use DateTime.Now.ToString(), which follows the
            // server culture, unlike the invariant format used for stored dates.
            var json = new
            {
            EditUser = entity.Sys_Creater != new Guid() ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
            PElectionOID = entity.PElectionOID == new Guid() ? Guid.NewGuid() : entity.PElectionOID,
            Title = (entity.Title == null) ? "" : entity.Title,
            EleContent = (entity.EleContent == null) ? "" : entity.EleContent,
            ElectionType = (entity.ElectionType == null) ? "" : entity.ElectionType,
            Vote = (entity.Vote == null) ? "" : entity.Vote,
            Result = (entity.Result == null) ? "" : entity.Result,
            OrgName = (entity.OrgName == null) ? "" : entity.OrgName,
            OrgID = entity.OrgID == new Guid() ? new Guid() : entity.OrgID,
            IsPublic = !entity.IsPublic.HasValue ? true : entity.IsPublic,
            PMeeting_FK = entity.PMeeting_FK == new Guid() ? new Guid() : entity.PMeeting_FK,
            MeetingName = (entity.MeetingName == null) ? "" : entity.MeetingName,
            Status = (entity.Status == null) ? "" : entity.Status,
            IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN,
            StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
            IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
            Sys_CreateTime = (!entity.Sys_CreateTime.HasValue) ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
            Sys_Creater = entity.Sys_Creater == new Guid() ? new Guid() : entity.Sys_Creater,
            EditDate = (!entity.EditDate.HasValue) ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
            EditUserId = entity.EditUserId == new Guid() ? new Guid() : entity.EditUserId,
            IsTemp = !entity.IsTemp.HasValue ? true : entity.IsTemp,
            IsChecked = !entity.IsChecked.HasValue ? true : entity.IsChecked,
            IsValid = !entity.IsValid.HasValue ? true : entity.IsValid,
            DelFlag = !entity.DelFlag.HasValue ? true : entity.DelFlag,
            OrderNo = !entity.OrderNo.HasValue ? 0 : entity.OrderNo,
            Backup1 = (entity.Backup1 == null) ? "" : entity.Backup1,
            Backup2 = (entity.Backup2 == null) ? "" : entity.Backup2,
            Backup3 = (entity.Backup3 == null) ? "" : entity.Backup3,
            Backup4 = (entity.Backup4 == null) ? "" : entity.Backup4,
            Backup5 = (entity.Backup5 == null) ? "" : entity.Backup5,
            };
            return Content(JsonHelper.ToJson(json));
        }
        #endregion 

        #region 提交
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PElection formT)
        {
            // Any exception, including a bad Guid in KeyValue or a failed save, is turned into a
            // Code "-1" message instead of an HTTP error.
            try
            {
                PElection entity = new PElection();
                string strRes = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // On edit, the stored entity is loaded so that fields not copied from formT,
                    // such as creation stamps, IsTemp, IsChecked, IsValid, DelFlag and OrderNo,
                    // keep their saved values.
                    entity = _IPElectionBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                { 
                    // New records get a server-generated key; formT.PElectionOID is never read.
                    entity.PElectionOID = Guid.NewGuid();
                }

                entity.Title = formT.Title;
                entity.EleContent = formT.EleContent;
                entity.ElectionType = formT.ElectionType;
                entity.Vote = formT.Vote;
                entity.Result = formT.Result;
                entity.OrgName = formT.OrgName;
                entity.OrgID = formT.OrgID;
                entity.IsPublic = formT.IsPublic;
                entity.PMeeting_FK = formT.PMeeting_FK;
                entity.MeetingName = formT.MeetingName;
                entity.Status = formT.Status;
                // IDN always comes from the current login user, so an edit by another user
                // overwrites the stored value.
                entity.IDN = CurrentLoginUser.IDN;
                entity.StartFlowFlag = false;//新建不需要审核
                // Both flow flags are reset to false on every save, edits included.
                entity.IsFlowEnd = false;
                // Creation stamps are written only on insert and edit stamps only on update, so a
                // new record has no EditDate and the grid shows "" for it.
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
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // One call covers both cases; whether it inserts or updates is decided inside the
                // business layer from the entity passed in.
                _IPElectionBll.SaveOrUpdate(entity);

                //写消息
                JsonMessage res = new JsonMessage();
                res.Success = true;
                res.Code = "1";
                res.Message = strRes;
                return Content(res.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage res = new JsonMessage();
                res.Success = false;
                res.Code = "-1";
                res.Message = "操作失败：" + ex.Message;
                return Content(res.ToString());
            }
        }
        #endregion 

        #region 删除
        /// <summary>
        /// KeyValues is a comma-separated list of Guid strings, for example "id1,id2", which leads
        /// to two Delete calls in that order.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool IsOK = true;
                string strRes = "删除失败。";
                // A null KeyValues throws here, and an empty string splits into one empty item
                // that Guid.Parse rejects; both reach the catch block and return Code "-1".
                string[] arr = KeyValues.Split(',');
                foreach (string str in arr)
                {
                    strRes = "有被引用的地方，不能删除。";
                }
                //开始执行删除方法
                if (IsOK)
                {
                    foreach (string s in arr)
                    {
                        // Deletions run one at a time, so an unparsable item aborts the loop after
                        // the earlier items have already been passed to Delete.
                        _IPElectionBll.Delete(Guid.Parse(s));
                    }
                    strRes = "删除成功。";
                }
               
                // Reached only when every item was deleted without an exception, so the message is
                // always the success text set just above.
                JsonMessage res = new JsonMessage();
                res.Success = true;
                res.Code = "1";
                res.Message = strRes;
                return Content(res.ToString());
            }
            catch (Exception ex)
            {
                // The exception text is appended to the reply, so the client sees why a delete or
                // parse step failed.
                JsonMessage res = new JsonMessage();
                res.Success = false;
                res.Code = "-1";
                res.Message = "操作失败：" + ex.Message;
                return Content(res.ToString());
            }
        }
        #endregion 
    }
}
