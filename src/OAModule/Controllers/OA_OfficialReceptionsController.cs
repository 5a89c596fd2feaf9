/*
 * Serves the official reception records to grid pages as JSON and loads, saves and deletes them
 * through the injected business-layer services. The five list actions differ only in how they
 * select records (by bill sheet, by handler and flow flag, by flow flag alone, by a related-to-me
 * query, or unstarted own records). They share one row projection and one paged envelope whose
 * totals come from the JqGridParam the query was given. SubmitForm builds a record from the posted
 * form plus the logged-in user and resolves display names by id. EntityJsonForPrint adds workflow
 * opinion text found through the record's process instance. The last few actions only return their
 * views.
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
using System.Globalization;
using DataSet = System.Data.DataSet;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// Controller for official reception records; the user service, CurrentUserId and
    /// CurrentLoginUser it uses are inherited members, not declared here.
    /// </summary>
    public class OA_OfficialReceptionsController : PublicController
    {
        /// <summary>
        /// Business-layer services assigned through public setters; no action checks them for null,
        /// so each must be set before an action that uses it runs.
        /// </summary>
        public IOA_OfficialReceptionsBll _IOA_OfficialReceptionsBll { get; set; }
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }
        public IOA_BillSheetBll _IOA_BillSheetBll { get; set; }
        /// <summary>
        /// Used only by EntityJsonForPrint to find the workflow process instance belonging to a
        /// record.
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        /// <summary>
        /// Used only by EntityJsonForPrint to read the opinions recorded in that process instance.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }

        #region 公务接待单管理

        /// <summary>
        /// 根据接待单Id获取公务接待单列表
        /// </summary>
        /// <param name="jqgridparam">JqGrid参数</param>
        /// <param name="ReceptionBillSheetOID"></param>
        /// <returns>Json</returns>
        public ActionResult ListOfficialReceptionByReceptionBillSheet(JqGridParam jqgridparam, string ReceptionBillSheetOID)
        {
            // Timer for the costtime field; because the LINQ projection below is deferred,
            // costtime is taken before any row is projected and leaves out the per-row creator
            // lookups made during serialization.
            Stopwatch sw = CommonHelper.TimerStart();
            // These defaults let an empty ReceptionBillSheetOID produce an empty rows array
            // instead of a null list.
            OA_BillSheet billsheet = new OA_BillSheet();
            IList<OA_OfficialReceptions> OfficeReceptionInfo = new List<OA_OfficialReceptions>();
            if (!string.IsNullOrEmpty(ReceptionBillSheetOID))
            {
                // new Guid throws FormatException on a malformed id; nothing here catches it, so
                // the request fails.
                billsheet = this._IOA_BillSheetBll.FindEntityByGet(new Guid(ReceptionBillSheetOID));
                // The bill sheet's reception foreign key selects which reception records are
                // listed.
                OfficeReceptionInfo = _IOA_OfficialReceptionsBll.FindListById(billsheet.OA_OfficialReceptions_FK);
            }
            var query = from entity in OfficeReceptionInfo
                        select new
                        {
                            // One user lookup per row to show the creator's name; an unset creator
                            // (Guid.Empty) gives "" and skips the lookup, so N rows cost up to N
                            // lookups.
                            SysCreaterName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            entity.OA_OfficialReceptionsOID,
                            entity.HandlerUserName,
                            entity.HandlerUser_FK,
                            entity.HandlerOrgName,
                            entity.HandlerOrg_FK,
                            entity.GuestUnit,
                            entity.GuestCount,
                            entity.AccomppanyPeopleIDs,
                            entity.AccomppanyPeople,
                            entity.AccomppanyPeopleCount,
                            entity.ReceptionStandard,
                            entity.EstimatedCost,
                            entity.ActualCost,
                            entity.IDN,
                            entity.Status,
                            entity.StartFlowFlag,
                            entity.IsHandled,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            entity.Sys_Creater,
                            entity.IsFlowEnd,
                            entity.OA_OfficialReceptions_Flag,
                            entity.OA_OfficialReceptions_ActiveFlag
                        };
            // This action passes jqgridparam to no query, so total, page and records echo whatever
            // the request bound.
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = query
            };
            return Content(JsonHelper.ToJson(json));
        }
        /// <summary>
        /// 获取公务接待单单列表JSON
        /// </summary>
        /// <param name="jqgridparam">JqGrid参数</param>
        /// <param name="keywords">查询关键字</param>
        /// <returns>Json</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string StartFlowFlag)
        {
            Stopwatch sw = CommonHelper.TimerStart();

            // The three arrays are parallel: index i of each forms one condition, here
            // HandlerUser_FK = current user and StartFlowFlag = the requested value, so only the
            // caller's own records are listed.
            String[] propertyNames = new string[] { OA_OfficialReceptions.PropertyNameHandlerUser_FK, OA_OfficialReceptions.PropertyNameStartFlowFlag };
            String[] values = new string[] { CurrentUserId.ToString(), StartFlowFlag };
            string[] operaters = new string[] { "=", "=" };

            // jqgridparam is passed by ref so the query can set the paging totals that the JSON
            // envelope reads below.
            IList<OA_OfficialReceptions> entities = _IOA_OfficialReceptionsBll.FindListByPropertyHql(ref jqgridparam, propertyNames, values, operaters);

            var query = from entity in entities
                        select new
                        {
                            SysCreaterName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            entity.OA_OfficialReceptionsOID,
                            entity.HandlerUserName,
                            entity.HandlerUser_FK,
                            entity.HandlerOrgName,
                            entity.HandlerOrg_FK,
                            entity.GuestUnit,
                            entity.GuestCount,
                            entity.AccomppanyPeopleIDs,
                            AccomppanyPeople = entity.AccomppanyPeople,
                            entity.AccomppanyPeopleCount,
                            entity.ReceptionStandard,
                            entity.EstimatedCost,
                            entity.ActualCost,
                            entity.IDN,
                            entity.Status,
                            entity.StartFlowFlag,
                            entity.IsHandled,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            entity.Sys_Creater,
                            entity.IsFlowEnd,
                            entity.OA_OfficialReceptions_Flag,
                            entity.OA_OfficialReceptions_ActiveFlag
                        };
            // total, page and records are read after the query has set them through ref.
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = query
            };
            return Content(JsonHelper.ToJson(json));
        }


        /// <summary>
        /// 获取公务接待单单列表JSON
        /// </summary>
        /// <param name="jqgridparam">JqGrid参数</param>
        /// <param name="keywords">查询关键字</param>
        /// <returns>Json</returns>
        public ActionResult ListRelativeSelfJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // Records related to the current user, with keywords; the fixed identifier string is
            // passed to the query verbatim.
            IList<OA_OfficialReceptions> entities = _IOA_OfficialReceptionsBll.FindListRelativeMySelf(ref jqgridparam, CurrentUserId.ToString(), "331556c4-c79f-4d5e-9541-916fe8c795ae", keywords); 
            var query = from entity in entities
                        select new
                        {
                            SysCreaterName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            entity.OA_OfficialReceptionsOID,
                            entity.HandlerUserName,
                            entity.HandlerUser_FK,
                            entity.HandlerOrgName,
                            entity.HandlerOrg_FK,
                            entity.GuestUnit,
                            entity.GuestCount,
                            entity.AccomppanyPeopleIDs,
                            AccomppanyPeople = entity.AccomppanyPeople,
                            entity.AccomppanyPeopleCount,
                            entity.ReceptionStandard,
                            entity.EstimatedCost,
                            entity.ActualCost,
                            entity.IDN,
                            entity.Status,
                            entity.StartFlowFlag,
                            entity.IsHandled,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            entity.Sys_Creater,
                            entity.IsFlowEnd,
                            entity.OA_OfficialReceptions_Flag,
                            entity.OA_OfficialReceptions_ActiveFlag
                        };
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = query
            };
            return Content(JsonHelper.ToJson(json));
        }

        /// <summary>
        /// 获取公务接待单单列表JSON
        /// </summary>
        /// <param name="jqgridparam">JqGrid参数</param>
        /// <param name="keywords">查询关键字</param>
        /// <returns>Json</returns>
        public ActionResult ListJsonForGridForAll(JqGridParam jqgridparam, string keywords, string StartFlowFlag)
        {
            Stopwatch sw = CommonHelper.TimerStart();

            // Same as ListJsonForGrid but with only the StartFlowFlag condition, so records of
            // every handler are listed.
            String[] propertyNames = new string[] { OA_OfficialReceptions.PropertyNameStartFlowFlag };
            String[] values = new string[] { StartFlowFlag };
            string[] operaters = new string[] { "=" };

            IList<OA_OfficialReceptions> entities = _IOA_OfficialReceptionsBll.FindListByPropertyHql(ref jqgridparam, propertyNames, values, operaters);

            var query = from entity in entities
                        select new
                        {
                            SysCreaterName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            entity.OA_OfficialReceptionsOID,
                            entity.HandlerUserName,
                            entity.HandlerUser_FK,
                            entity.HandlerOrgName,
                            HandlerOrg_FK = entity.HandlerOrg_FK,
                            entity.GuestUnit,
                            entity.GuestCount,
                            entity.AccomppanyPeopleIDs,
                            AccomppanyPeople = entity.AccomppanyPeople,
                            entity.AccomppanyPeopleCount,
                            entity.ReceptionStandard,
                            entity.EstimatedCost,
                            entity.ActualCost,
                            entity.IDN,
                            entity.Status,
                            entity.StartFlowFlag,
                            entity.IsHandled,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            entity.Sys_Creater,
                            entity.IsFlowEnd,
                            entity.OA_OfficialReceptions_Flag,
                            entity.OA_OfficialReceptions_ActiveFlag
                        };
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = query
            };
            return Content(JsonHelper.ToJson(json));
        }

        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string oA_OfficialReceptionsOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // Unstarted records from FindSelfUnstartInfo filtered by keywords; the query also
            // fills the paging totals through ref.
            IList<OA_OfficialReceptions> entities = this._IOA_OfficialReceptionsBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var query = from entity in entities
                        select new
                        {
                            SysCreaterName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            entity.OA_OfficialReceptionsOID,
                            entity.HandlerUserName,
                            entity.HandlerUser_FK,
                            entity.HandlerOrgName,
                            entity.HandlerOrg_FK,
                            entity.GuestUnit,
                            entity.GuestCount,
                            entity.AccomppanyPeopleIDs,
                            AccomppanyPeople = entity.AccomppanyPeople,
                            entity.AccomppanyPeopleCount,
                            entity.ReceptionStandard,
                            entity.EstimatedCost,
                            entity.ActualCost,
                            entity.IDN,
                            entity.Status,
                            entity.StartFlowFlag,
                            entity.IsHandled,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            entity.Sys_Creater,
                            entity.IsFlowEnd,
                            entity.OA_OfficialReceptions_Flag,
                            entity.OA_OfficialReceptions_ActiveFlag
                        };
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = query
            };
            return Content(JsonHelper.ToJson(json));
        }

        /// <summary>
        /// 获取不含分页的公务接待单集合JSON
        /// </summary>
        /// <param name="keywords">查询关键字</param>
        /// <returns>Json</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OA_OfficialReceptionsOID)
        {
            // Empty default so the projection always has a list to enumerate.
            IList<OA_OfficialReceptions> entities = new List<OA_OfficialReceptions>();
            // A non-empty id selects by id without paging; otherwise the keyword query fills
            // jqgridparam through ref, though this action does not read its totals.
            if (OA_OfficialReceptionsOID != null && OA_OfficialReceptionsOID != "")
                entities = _IOA_OfficialReceptionsBll.FindListById(OA_OfficialReceptionsOID);
            else
                entities = _IOA_OfficialReceptionsBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Dropdown pairs: id and value carry the record id and handler name, which are
            // repeated under their own property names for callers that read either form.
            var query = from entity in entities
                        select new
                        {
                            id = entity.OA_OfficialReceptionsOID,
                            value = entity.HandlerUserName,
                            OA_OfficialReceptionsOID = entity.OA_OfficialReceptionsOID,
                            HandlerUserName = entity.HandlerUserName
                        };
            // Returns a bare JSON array, with none of the paging envelope or costtime the grid
            // actions return.
            return Content(JsonHelper.ToJson(query));
        }

        #endregion

        #region 提交数据

        /// <summary>
        /// 获取公务接待单单信息
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Filled either from storage or as a blank record, so the JSON below always has an
            // object to read.
            OA_OfficialReceptions entity = null;
            #region 构建json数据,适应easyui插件
            // Empty KeyValue means a new form: the blank entity makes every field below fall back
            // to its default; Guid.Parse throws on a malformed key and is not caught.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IOA_OfficialReceptionsBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new OA_OfficialReceptions();
            }
            // opDescription carries the creator's user name. A record with no id gets a fresh Guid
            // on each call, so two loads of a blank form return different ids. IDN falls back to
            // the logged-in user's value, the nullable flags fall back to true and null counts to
            // 0. A missing create time uses DateTime.Now.ToString(), which follows the current
            // culture, while stored times use the invariant "yyyy-MM-dd HH:mm:ss" format.
            var json = new
            {
                opDescription = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                OA_OfficialReceptionsOID = entity.OA_OfficialReceptionsOID == default(Guid) ? System.Guid.NewGuid() : entity.OA_OfficialReceptionsOID,
                HandlerUserName = entity.HandlerUserName == null ? "" : entity.HandlerUserName,
                HandlerUser_FK = entity.HandlerUser_FK == default(Guid) ? default(Guid) : entity.HandlerUser_FK,
                HandlerOrgName = entity.HandlerOrgName == null ? "" : entity.HandlerOrgName,
                HandlerOrg_FK = entity.HandlerOrg_FK == default(Guid) ? default(Guid) : entity.HandlerOrg_FK,
                GuestUnit = entity.GuestUnit == null ? "" : entity.GuestUnit,
                GuestCount = !entity.GuestCount.HasValue ? 0 : entity.GuestCount,
                AccomppanyPeopleIDs = entity.AccomppanyPeopleIDs == null ? "" : entity.AccomppanyPeopleIDs,
                AccomppanyPeople = entity.AccomppanyPeople == null ? "" : entity.AccomppanyPeople,
                AccomppanyPeopleCount = !entity.AccomppanyPeopleCount.HasValue ? 0 : entity.AccomppanyPeopleCount,
                ReceptionStandard = entity.ReceptionStandard == default(Decimal) ? 0 : entity.ReceptionStandard,
                EstimatedCost = entity.EstimatedCost == default(Decimal) ? 0 : entity.EstimatedCost,
                ActualCost = entity.ActualCost == default(Decimal) ? 0 : entity.ActualCost,
                IDN = !entity.IDN.HasValue ? this.CurrentLoginUser.IDN : entity.IDN,
                Status = entity.Status == null ? "" : entity.Status,
                StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                IsHandled = !entity.IsHandled.HasValue ? true : entity.IsHandled,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
                OA_OfficialReceptions_Flag = !entity.OA_OfficialReceptions_Flag.HasValue ? true : entity.OA_OfficialReceptions_Flag,
                OA_OfficialReceptions_ActiveFlag = !entity.OA_OfficialReceptions_ActiveFlag.HasValue ? true : entity.OA_OfficialReceptions_ActiveFlag
            };
            // Serialized as text and returned with Content rather than JsonResult, as in the other
            // actions.
            string jsondata = JsonHelper.ToJson(json);
            return Content(jsondata);
            #endregion
        }

        /// <summary>
        /// 获取公务接待单单信息
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            // Filled from storage, or a blank record when KeyValue is empty.
            OA_OfficialReceptions entity = null;
            #region 构建json数据,适应easyui插件
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IOA_OfficialReceptionsBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new OA_OfficialReceptions();
            }
            DataSet dt = _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue);
            string proceIntId = dt.Tables[0].Rows[0]["FlowInstanceId"].ToString();
            // One condition, proceIntId = the flow instance id, selects every opinion in that
            // process instance.
            String[] propertyNames = new string[] { "proceIntId" };
            string[] vals = new string[] { proceIntId };
            string[] operaters = new string[] { "=" };
            // A fresh JqGridParam only satisfies the ref parameter; its default paging settings
            // are what the opinion query receives.
            JqGridParam jqgridparams = new JqGridParam();
            IList<TEntityWorkItemOpinion> opinionList = this._ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridparams, propertyNames, vals, operaters);
            string deptView = "";
            string orgView = "";
            string departmentMajorName = "";
            // Scans all opinions; an opinion at activity ..._Act3 fills deptView and one at
            // ..._Act4 fills orgView, each with the opinion's DomainName. If an activity has
            // several opinions, the last one in list order wins; opinions at other activities are
            // ignored.
            foreach (TEntityWorkItemOpinion item in opinionList)
            {
                switch (item.ActDefId)
                {
                    case "OA_OfficialReceptions_Wor1_Act3":
                        deptView = item.DomainName;
                        break;
                    case "OA_OfficialReceptions_Wor1_Act4":
                        orgView = item.DomainName;
                        break;
                }
            }
            // Taken from the handler user's record; on a blank entity HandlerUser_FK is Guid.Empty
            // and the lookup still runs.
            departmentMajorName = this._ITUserBll.FindEntityByGet(entity.HandlerUser_FK).DomainName;
            // Differs from EntityJson: Sys_Creater carries the creator's name, Sys_OrgCode carries
            // the creator's id, and the create time is date-only "yyyy-MM-dd". The three opinion
            // strings are added at the end.
            var json = new
            {
                Sys_Creater = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                OA_OfficialReceptionsOID = entity.OA_OfficialReceptionsOID == default(Guid) ? System.Guid.NewGuid() : entity.OA_OfficialReceptionsOID,
                HandlerUserName = entity.HandlerUserName == null ? "" : entity.HandlerUserName,
                HandlerUser_FK = entity.HandlerUser_FK == default(Guid) ? default(Guid) : entity.HandlerUser_FK,
                HandlerOrgName = entity.HandlerOrgName == null ? "" : entity.HandlerOrgName,
                HandlerOrg_FK = entity.HandlerOrg_FK == default(Guid) ? default(Guid) : entity.HandlerOrg_FK,
                GuestUnit = entity.GuestUnit == null ? "" : entity.GuestUnit,
                GuestCount = !entity.GuestCount.HasValue ? 0 : entity.GuestCount,
                AccomppanyPeopleIDs = entity.AccomppanyPeopleIDs == null ? "" : entity.AccomppanyPeopleIDs,
                AccomppanyPeople = entity.AccomppanyPeople == null ? "" : entity.AccomppanyPeople,
                AccomppanyPeopleCount = !entity.AccomppanyPeopleCount.HasValue ? 0 : entity.AccomppanyPeopleCount,
                ReceptionStandard = entity.ReceptionStandard == default(Decimal) ? 0 : entity.ReceptionStandard,
                EstimatedCost = entity.EstimatedCost == default(Decimal) ? 0 : entity.EstimatedCost,
                ActualCost = entity.ActualCost == default(Decimal) ? 0 : entity.ActualCost,
                IDN = !entity.IDN.HasValue ? this.CurrentLoginUser.IDN : entity.IDN,
                Status = entity.Status == null ? "" : entity.Status,
                StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                IsHandled = !entity.IsHandled.HasValue ? true : entity.IsHandled,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                Sys_OrgCode = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
                OA_OfficialReceptions_Flag = !entity.OA_OfficialReceptions_Flag.HasValue ? true : entity.OA_OfficialReceptions_Flag,
                OA_OfficialReceptions_ActiveFlag = !entity.OA_OfficialReceptions_ActiveFlag.HasValue ? true : entity.OA_OfficialReceptions_ActiveFlag,
                deptView = deptView,
                orgView = orgView,
                departmentMajorName = departmentMajorName
            };
            // Same text-content response as EntityJson.
            string jsondata = JsonHelper.ToJson(json);
            return Content(jsondata);
            #endregion
        }

        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary> 
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">公务接待单实体</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OA_OfficialReceptions formT)
        {
            // Any exception below, including a malformed Guid or a failed lookup, is turned into a
            // failure message instead of an error page.
            try
            {

                OA_OfficialReceptions entity = new OA_OfficialReceptions();

                // The result message is picked by comparing KeyValue with "": an empty string
                // gives the add message, any other value the edit message.
                string isNew = KeyValue == "" ? "新增成功。" : "编辑成功。";
                #region 取得和构造实体
                // Editing loads the stored record so fields the form does not set keep their
                // values; a new record only gets a fresh id.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IOA_OfficialReceptionsBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.OA_OfficialReceptionsOID = System.Guid.NewGuid();
                }
                // The handler is always the logged-in user, on edits as well, whatever the form
                // posted.
                entity.HandlerUserName = this.CurrentLoginUser.UserName;
                entity.HandlerUser_FK = this.CurrentUserId;

                var jqgridParam = new JqGridParam();
                // The org name is looked up by the posted HandlerOrg_FK rather than taken from the
                // form, so stored name and key stay consistent.
                entity.HandlerOrgName = this._ITOrganizeBll.FindEntityByGet(formT.HandlerOrg_FK).OrgName;
                entity.HandlerOrg_FK = formT.HandlerOrg_FK;
                entity.GuestUnit = formT.GuestUnit;
                entity.GuestCount = formT.GuestCount;
                entity.AccomppanyPeopleIDs = formT.AccomppanyPeopleIDs;
                // Reset before rebuilding so an edit never appends to the stored names and the
                // Length check below never sees null.
                entity.AccomppanyPeople = "";
                // The ids are comma-separated Guids, each turned into a user name followed by a
                // comma; e.g. ids "a,b" build "NameA,NameB,". An empty or malformed entry makes
                // Guid.Parse throw, and the save fails through the catch.
                if (!string.IsNullOrEmpty(formT.AccomppanyPeopleIDs))
                {
                    List<string> userKeys = new List<string>();
                    userKeys = formT.AccomppanyPeopleIDs.Split(',').ToList<string>();
                    foreach (var item in userKeys)
                    {
                        entity.AccomppanyPeople += this._ITUserBll.FindEntityByGet(Guid.Parse(item)).UserName + ",";
                    }
                }
                // Drops the trailing comma: "NameA,NameB," becomes "NameA,NameB"; with no ids the
                // value stays "".
                if (entity.AccomppanyPeople.Length > 0)
                    entity.AccomppanyPeople = entity.AccomppanyPeople.Substring(0, entity.AccomppanyPeople.Length - 1);
                // The count is taken from the form as posted, not computed from the id list.
                entity.AccomppanyPeopleCount = formT.AccomppanyPeopleCount;
                entity.ReceptionStandard = formT.ReceptionStandard;
                entity.EstimatedCost = formT.EstimatedCost;
                entity.ActualCost = formT.ActualCost;
                entity.Status = formT.Status;
                entity.IsHandled = formT.IsHandled;
                // Only new records get the creator, create time, IDN and the two flow flags set to
                // false; on edits the loaded values stay.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.IDN = this.CurrentLoginUser.IDN;
                    entity.StartFlowFlag = false;
                    entity.Sys_CreateTime = System.DateTime.Now;
                    entity.Sys_Creater = this.CurrentUserId;
                    entity.IsFlowEnd = false;
                }
                // Both record flags are set to true on every save, new or edited.
                entity.OA_OfficialReceptions_Flag = true;
                entity.OA_OfficialReceptions_ActiveFlag = true;
                #endregion

                // One call stores both new and edited records; a failure here is also reported
                // through the catch.
                this._IOA_OfficialReceptionsBll.SaveOrUpdate(entity);
                JsonMessage jm = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = isNew
                };
                // The success reply carries Code "1" and the add or edit message chosen at the
                // start.
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                // Failure reply: Code "-1" with the exception text appended to the prefix.
                JsonMessage jm = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(jm.ToString());
            }
        }

        #endregion

        #region 删除

        /// <summary>
        /// 删除公务接待单
        /// </summary>
        /// <param name="KeyValues">选中项</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool hasNotBeUsed = true;
                string deleteMsg = "删除失败。";
                // Ids arrive comma-separated; a null KeyValues throws here and ends in the failure
                // reply.
                string[] OfficialReceptionsOIDs = KeyValues.Split(',');
                foreach (var s in OfficialReceptionsOIDs)
                {
                    deleteMsg = "有被引用的地方，不能删除。";
                }
                #region 执行删除
                if (hasNotBeUsed)  // 如 果没有被引用
                {
                    // Deletes in list order; if an id fails to parse partway through, the Delete
                    // calls already made for earlier ids are not undone, and the reply reports
                    // failure.
                    foreach (var s in OfficialReceptionsOIDs)
                    {
                        this._IOA_OfficialReceptionsBll.Delete(Guid.Parse(s));
                    }
                    deleteMsg = "删除成功。";
                }

                #endregion
                // Success is reported with whatever text deleteMsg holds at this point.
                JsonMessage jm = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = deleteMsg
                };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(jm.ToString());
            }

        }

        #endregion

        #region 视图功能


        /// <summary>
        /// 公务接待单单管理表单(与具体的工作流相关度很高)
        /// </summary>
        /// <returns>ActionResult</returns>
        public ActionResult OfficialReceptionForBillSheet()
        {
            // Returns the view named after the action by MVC convention, with no model; the page
            // loads its data through the JSON actions above.
            return View();
        }

        /// <summary>
        /// 公务接待单单管理表单(与具体的工作流相关度很高)
        /// </summary>
        /// <returns>ActionResult</returns>
        public ActionResult OfficialReceptionsPage()
        {
            return View();
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <returns>ActionResult</returns>
        public ActionResult QueryList()
        {
            // View only; its grid data comes from ListJsonForGrid.
            return View();
        }
        /// <summary>
        /// 查询列表
        /// </summary>
        /// <returns>ActionResult</returns>
        public ActionResult QueryListForAll()
        {
            // View only; its grid data comes from ListJsonForGridForAll.
            return View();
        }
        /// <summary>
        /// 查询相关的列表
        /// </summary>
        /// <returns>ActionResult</returns>
        public ActionResult QueryListForRelativeMe()
        {
            // View only; its grid data comes from ListRelativeSelfJsonForGrid.
            return View();
        }
        #endregion
    }
}
