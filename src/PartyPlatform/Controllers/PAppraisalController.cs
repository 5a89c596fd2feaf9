/*
 * Serves the appraisal screens of a party platform as JSON: grid, dropdown and single-record reads
 * of appraisals, plus saving, deleting and publishing them. The grid actions all follow one
 * pattern: build a filter or keyword query, let the business service page it through the shared
 * JqGridParam passed by ref, then project each entity into an anonymous row and serialise it with
 * JsonHelper. Publishing is the step that links appraisals to their detail rows: SetIsPublic
 * creates one PAppraisalDetail per pair of branch members. The progress, percent and tally actions
 * then read those detail rows back, grouped by appraiser or by the person appraised.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Security;
using ZalraRen.Utility;
using ZalraRen.Service;
using ZalraRen.Data;
using System.Collections;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 描 述：评议表
    /// </summary>
    public class PAppraisalController : PublicController
    {
        #region 属性注入
        /// <summary>
        /// These services are set by property injection rather than through a constructor, so every
        /// action assumes the container has filled them before it runs.
        /// </summary>
        public IPAppraisalBll _IPAppraisalBll { get; set; }
        public IPAppraisalItemBll _IPAppraisalItemBll { get; set; }
        public IPAppraisalDetailBll _IPAppraisalDetailBll { get; set; }
        /// <summary>
        /// Dictionary service; every action here asks it to turn a numeric PersonnelType code into
        /// a display name under the category "PAppraisalerType".
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }

        #endregion

        #region 视图功能

        #region  评议表编辑

        /// <summary>
        /// 列表数据
        /// </summary>
        /// <param name="jqgridparam">jqgrid封装参数</param>
        /// <param name="keywords">查询关键字</param>
        /// <param name="PAppraisalItem_FK">外键PAppraisalItem_FK</param>
        /// <returns>Json格式数据</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string PAppraisalItem_FK, string pAppraisalOID)
        {
            // The timer covers the query and the building of the anonymous result. The LINQ
            // projection below is deferred, so the per-row user and dictionary lookups run later,
            // during ToJson, and are not counted in costtime.
            Stopwatch stopWatch = CommonHelper.TimerStart();

            // 获取数据
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "PAppraisalItem_FKName") jqgridparam.sidx = "PAppraisalItem_FK.Title";
            // jqgridparam is passed by ref so the service can write total, page and records back
            // into it. Those fields are read into JsonData only after this call returns, so the
            // query must come first. The line above maps the grid's display column
            // "PAppraisalItem_FKName" to the related item's Title, so a sort on that column orders
            // by the linked item's title.
            IList<PAppraisal> lstPAppraisal = _IPAppraisalBll.FindListByForeignKeys(ref jqgridparam, keywords, PAppraisalItem_FK);
            var JsonList = from entity in lstPAppraisal
                           select new
                           {
                               #region 列

                               // rn holds the creator's user name, fetched with one user lookup
                               // per row. An empty creator Guid gives "" without any lookup. The
                               // nullable dates below use the invariant "yyyy-MM-dd HH:mm:ss"
                               // format, and null becomes "". A missing appraisal item gives
                               // Guid.Empty and an empty name.
                               rn = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                               PAppraisalOID = entity.PAppraisalOID,
                               Title = entity.Title,  
                               Org_Fk = entity.Org_Fk,
                               OrgName = entity.OrgName,  
                               PersonnelType = entity.PersonnelType,
                                PersonnelTypeName = string.IsNullOrEmpty(entity.PersonnelType.ToString())?"":_ITDicCfgBll.getDicNamebyCode("PAppraisalerType", entity.PersonnelType.ToString()),
                               PAppraisalDate = entity.PAppraisalDate == null ? "" : entity.PAppraisalDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),  
                               IsPublic = entity.IsPublic,  
                                 Status = entity.Status,  
                               IDN = entity.IDN,                                
                               StartFlowFlag = entity.StartFlowFlag,  
                               IsFlowEnd = entity.IsFlowEnd,  
                               Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),  
                               Sys_Creater = entity.Sys_Creater,  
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
                               PAppraisalItem_FK = entity.PAppraisalItem_FK==null?Guid.Empty : entity.PAppraisalItem_FK.PAppraislItemOID,                                
                     PAppraisalItemName =  entity.PAppraisalItem_FK==null?"":entity.PAppraisalItem_FK.Title,
                     #endregion
                           };

            // 返回结果
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopWatch),
                rows = JsonList
            };
            // The response has the jqGrid shape {total, page, records, costtime, rows}, and rows
            // is enumerated at this point.
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 获取当前用户所参与的测评
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="PAppraisalItem_FK"></param>
        /// <param name="pAppraisalOID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string PAppraisalItem_FK, string pAppraisalOID)
        {
            // Same projection and response shape as ListJsonForGrid. The list comes from
            // FindSelfUnstartInfo, which takes only the keywords, and no sort column is remapped
            // here.
            Stopwatch stopWatch = CommonHelper.TimerStart();

            // 获取数据
            IList<PAppraisal> lstPAppraisal = _IPAppraisalBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var JsonList = from entity in lstPAppraisal
                           select new
                           {
                               #region 列

                               // One user lookup and one dictionary lookup run per row while the
                               // JSON is written, so the cost grows with the page size.
                               rn = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                               PAppraisalOID = entity.PAppraisalOID,
                               Title = entity.Title,
                               Org_Fk = entity.Org_Fk,
                               OrgName = entity.OrgName,
                               PersonnelType = entity.PersonnelType,
                               PersonnelTypeName = string.IsNullOrEmpty(entity.PersonnelType.ToString()) ? "" : _ITDicCfgBll.getDicNamebyCode("PAppraisalerType", entity.PersonnelType.ToString()),
                               PAppraisalDate = entity.PAppraisalDate == null ? "" : entity.PAppraisalDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               IsPublic = entity.IsPublic,
                               Status = entity.Status,
                               IDN = entity.IDN,
                               StartFlowFlag = entity.StartFlowFlag,
                               IsFlowEnd = entity.IsFlowEnd,
                               Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               Sys_Creater = entity.Sys_Creater,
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
                               PAppraisalItem_FK = entity.PAppraisalItem_FK == null ? Guid.Empty : entity.PAppraisalItem_FK.PAppraislItemOID,
                               PAppraisalItemName = entity.PAppraisalItem_FK == null ? "" : entity.PAppraisalItem_FK.Title,
                               #endregion
                           };

            // 返回结果
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopWatch),
                rows = JsonList
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Lists the appraisals of one organisation by matching Org_Fk exactly to BranchID. Paging
        /// and sorting still come from jqgridparam.
        /// </summary>
        public ActionResult GetAppraisalListByOrgId(JqGridParam jqgridparam, string BranchID)
        {
            Stopwatch stopWatch = CommonHelper.TimerStart();
            // The three filter arrays are parallel: entry i of each gives property, value and
            // operator for one condition, so they must keep the same length.
            string[] _filterProperty = new string[] { PAppraisal.PropertyNameOrg_Fk };
            string[] _filterValue = new string[] { BranchID };
            string[] _filterOp = new string[] { "=" };

            // With a single condition this returns every appraisal whose Org_Fk equals BranchID,
            // and the paging totals are written back into jqgridparam.
            IList<PAppraisal> lstPAppraisal = _IPAppraisalBll.FindListByPropertyHql(ref jqgridparam, _filterProperty, _filterValue, _filterOp);
            var JsonList = from entity in lstPAppraisal
                           select new
                           {
                               #region 列

                               // Row projection identical to the other grid actions, so a column
                               // change has to be copied into all four.
                               rn = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                               PAppraisalOID = entity.PAppraisalOID,
                               Title = entity.Title,
                               Org_Fk = entity.Org_Fk,
                               OrgName = entity.OrgName,
                               PersonnelType = entity.PersonnelType,
                               PersonnelTypeName = string.IsNullOrEmpty(entity.PersonnelType.ToString()) ? "" : _ITDicCfgBll.getDicNamebyCode("PAppraisalerType", entity.PersonnelType.ToString()),
                               PAppraisalDate = entity.PAppraisalDate == null ? "" : entity.PAppraisalDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               IsPublic = entity.IsPublic,
                               Status = entity.Status,
                               IDN = entity.IDN,
                               StartFlowFlag = entity.StartFlowFlag,
                               IsFlowEnd = entity.IsFlowEnd,
                               Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               Sys_Creater = entity.Sys_Creater,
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
                               PAppraisalItem_FK = entity.PAppraisalItem_FK == null ? Guid.Empty : entity.PAppraisalItem_FK.PAppraislItemOID,
                               PAppraisalItemName = entity.PAppraisalItem_FK == null ? "" : entity.PAppraisalItem_FK.Title,
                               #endregion
                           };

            // 返回结果
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopWatch),
                rows = JsonList
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取测评组织列表
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="PAppraisalItem_FK"></param>
        /// <param name="pAppraisalOID"></param>
        /// <returns></returns>
        public ActionResult GetMyOrgAppraisalList(ZalraRen.Utility.JqGridParam jqgridparam, string keywords, string PAppraisalItem_FK, string pAppraisalOID)
        {
            // Builds a list of the published appraisals of the logged-in user's own branch. The
            // query needs the branch id from CurrentLoginUser.PartyBranch_FK.
            Stopwatch stopWatch = CommonHelper.TimerStart();
            // Three parallel conditions: Org_Fk equals the user's branch, IsPublic equals "1", and
            // PAppraisalDate is earlier than now plus three days. For example, at noon on day 10
            // an appraisal dated day 12 is listed, but one dated day 14 is not.
            string[] _filterProperty = new string[] { "Org_Fk", "IsPublic", "PAppraisalDate" };
            string[] _filterValue = new string[] { CurrentLoginUser.PartyBranch_FK.ToString(),"1",DateTime.Now.AddDays(3).ToString() };
            string[] _filterOp = new string[] { "=", "=" ,"<"};

            // All three conditions apply together, and the grid's paging totals come back through
            // the ref parameter.
            IList<PAppraisal> lstPAppraisal = _IPAppraisalBll.FindListByPropertyHql(ref jqgridparam, _filterProperty, _filterValue, _filterOp);
            var JsonList = from entity in lstPAppraisal
                           select new
                           {
                               #region 列

                               // Same row projection as ListJsonForGrid.
                               rn = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                               PAppraisalOID = entity.PAppraisalOID,
                               Title = entity.Title,
                               Org_Fk = entity.Org_Fk,
                               OrgName = entity.OrgName,
                               PersonnelType = entity.PersonnelType,
                               PersonnelTypeName = string.IsNullOrEmpty(entity.PersonnelType.ToString()) ? "" : _ITDicCfgBll.getDicNamebyCode("PAppraisalerType", entity.PersonnelType.ToString()),
                               PAppraisalDate = entity.PAppraisalDate == null ? "" : entity.PAppraisalDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               IsPublic = entity.IsPublic,
                               Status = entity.Status,
                               IDN = entity.IDN,
                               StartFlowFlag = entity.StartFlowFlag,
                               IsFlowEnd = entity.IsFlowEnd,
                               Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               Sys_Creater = entity.Sys_Creater,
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
                               PAppraisalItem_FK = entity.PAppraisalItem_FK == null ? Guid.Empty : entity.PAppraisalItem_FK.PAppraislItemOID,
                               PAppraisalItemName = entity.PAppraisalItem_FK == null ? "" : entity.PAppraisalItem_FK.Title,
                               #endregion
                           };

            // 返回结果
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopWatch),
                rows = JsonList
            };
            // Returns the standard jqGrid envelope, with the timer stopped before the rows are
            // enumerated.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 列表数据【默认下拉框格式】
        /// </summary>
        /// <param name="jqgridparam">jqgrid封装参数</param>
        /// <param name="keywords">查询关键字</param>
        /// <param name="PAppraisalItem_FK">外键PAppraisalItem_FK</param>
        /// <returns>Json格式数据</returns>
        public ActionResult ListJsonForDdl(ZalraRen.Utility.JqGridParam jqgridparam, string keywords, string PAppraisalItem_FK, string PAppraisalOID)
        {
            // Dropdown source. A non-empty PAppraisalOID looks up that single appraisal by id, for
            // example to show the current choice. Otherwise the keyword and foreign-key search is
            // used, as in the grid.
            IList<PAppraisal> lstPAppraisal = new List<PAppraisal>();
            if (PAppraisalOID != null && PAppraisalOID != "") lstPAppraisal = _IPAppraisalBll.FindListById(PAppraisalOID);
            else lstPAppraisal = _IPAppraisalBll.FindListByForeignKeys(ref jqgridparam, keywords, PAppraisalItem_FK);
            var JsonList = from entity in lstPAppraisal
                           select new
                           {
                               #region 列

                               // Each option carries value and text for the dropdown widget, plus
                               // the same two fields under their entity names. Unlike the grid
                               // actions, no paging totals are returned.
                               value = entity.PAppraisalOID,
                               text = entity.Title,
                               PAppraisalOID = entity.PAppraisalOID,
                               Title = entity.Title,
                               #endregion
                           };

            // Serialises a bare array, not the jqGrid envelope.
            return Content(JsonHelper.ToJson(JsonList));
        }

        /// <summary>
        /// 获取测评组织成员信息
        /// </summary>
        /// <param name="PAppraisal_FK"></param>
        /// <param name="OrgId"></param>
        /// <returns></returns>
        public ActionResult GetOrgProcessList(string PAppraisal_FK, string OrgId)
        {
            // Loads every user whose PartyBranch_FK equals OrgId. These users act as the
            // appraisers whose progress is reported.
            string[] _filterProperty1 = new string[] { TUser.PropertyNamePartyBranch_FK };
            string[] _filterValue1 = new string[] { OrgId };
            string[] _filterOp1 = new string[] { "=" };
            List<TUser> ulist = _ITUserBll.FindListByPropertyHql(_filterProperty1, _filterValue1, _filterOp1, "").ToList();
            

            // process is parallel to ulist: entry i belongs to ulist[i], and the projection below
            // finds it again through IndexOf.
            List<string> process = new List<string>();
            foreach (var user in ulist)
            {
                // For each branch user, fetch the detail rows of this appraisal in which that user
                // is the appraiser.
                string[] _filterProperty = new string[] { PAppraisalDetail.PropertyNamePAppraisal_FK,PAppraisalDetail.PropertyNameAppraiserOid };
                string[] _filterValue = new string[] { PAppraisal_FK,user.TUserOID.ToString() };
                string[] _filterOp = new string[] { "=","=" };
                var detailList = _IPAppraisalDetailBll.FindListByPropertyHql(_filterProperty,_filterValue,_filterOp,"");
                // n counts the rows where IsAppraisal is true, that is, the people this appraiser
                // has already rated.
                int n=0;
                foreach(var detail in detailList)
                {
                    if (detail.IsAppraisal == false) continue ;
                    else
                    n++;
                }
                // The denominator is the branch size, not the number of detail rows, because
                // publishing gives each member one row per branch member. For example, with 5
                // members and 3 ratings done, the entry is "3/5".
                process.Add(n.ToString() + "/" + ulist.Count);
            }
            // Each output row shows the appraiser's id and progress under the fixed name "匿名人员评议",
            // so the response does not expose appraiser names.
            var oergentcallout = from e in ulist
                                 select new
                                 {
                                     AppraiserOid = e.TUserOID,
                                     process=process[ulist.IndexOf(e)],
                                     UserName="匿名人员评议"                                     
                                 };
            return Content(JsonHelper.ToJson(oergentcallout));
        }

        /// <summary>
        /// 获取备案每个人员的测评记录
        /// </summary>
        /// <param name="PAppraisal_FK"></param>
        /// <param name="AppraisalerOid"></param>
        /// <returns></returns>
        public ActionResult GetSoneAppraisalList(string PAppraisal_FK, string AppraisalerOid)
        {
            // Fetches every rating one appraiser gave in one appraisal: the two conditions match
            // PAppraisal_FK and AppraiserOid together.
            string[] _filterProperty1 = new string[] { PAppraisalDetail.PropertyNamePAppraisal_FK, PAppraisalDetail.PropertyNameAppraiserOid };
            string[] _filterValue1 = new string[] { PAppraisal_FK,AppraisalerOid };
            string[] _filterOp1 = new string[] { "=" ,"="};
            var detailList = _IPAppraisalDetailBll.FindListByPropertyHql(_filterProperty1, _filterValue1, _filterOp1, "");

            // Each row gives the person rated (UserName, UserID), the appraiser, the owning
            // appraisal's id and the PAppraisalItemPrice recorded for that rating.
            var jsonobj = from e in detailList
                          select new
                          {
                              UserName=e.UserName,
                              UserOid=e.UserID,
                              AppraiserOid = e.AppraiserOid,
                              PAppraisalOID=e.PAppraisal_FK.PAppraisalOID,
                              PAppraisalItemPrice=e.PAppraisalItemPrice
                          };
            
            return Content(JsonHelper.ToJson(jsonobj));
        }
        /// <summary>  
        /// 获取单个对象的JSON数据  
        /// </summary>  
        /// <param name="KeyValue">参数</param>  
        /// <returns></returns>  
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // An empty KeyValue produces a blank PAppraisal for a new form. Otherwise the key must
            // parse as a Guid before the entity is loaded.
            PAppraisal entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPAppraisalBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PAppraisal();
            }
            // The creator name is looked up only when Sys_Creater is set; a new entity gives "".
            var CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
            // Defaults for the edit form are filled in here. A new entity gets a fresh Guid on
            // every call, because its OID is Guid.Empty, and gets the current user's IDN. Missing
            // dates fall back to DateTime.Now.ToString(), null flags to true, and null numbers to
            // 0.
            var jsonData = new
            {
                CreaterName = CreaterName,
                PAppraisalOID = entity.PAppraisalOID == Guid.Empty ? Guid.NewGuid() : entity.PAppraisalOID,
                Title = entity.Title == null ? "" : entity.Title,
                Org_Fk = entity.Org_Fk == Guid.Empty ? Guid.Empty : entity.Org_Fk,
                OrgName = entity.OrgName == null ? "" : entity.OrgName,
                PersonnelType = entity.PersonnelType == null ? 0 : entity.PersonnelType,
                PersonnelTypeName = string.IsNullOrEmpty(entity.PersonnelType.ToString()) ? "" : _ITDicCfgBll.getDicNamebyCode("PAppraisalerType", entity.PersonnelType.ToString()),
                PAppraisalDate = entity.PAppraisalDate == null ? DateTime.Now.ToString() : entity.PAppraisalDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                PAppraisalItem_FK = entity.PAppraisalItem_FK == null ? Guid.Empty : entity.PAppraisalItem_FK.PAppraislItemOID,
                PAppraisalItemName = entity.PAppraisalItem_FK == null ? "" : entity.PAppraisalItem_FK.Title,

            };
            // Returns one flat object, not an array.
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// 获取评议完成百分比
        /// </summary>
        /// <param name="PAppraisal_FK"></param>
        /// <returns></returns>
        public ActionResult GetProcessPercent(string PAppraisal_FK)
        {

            // Loads every detail row of the given appraisal, across all appraisers and all people
            // rated.
            string[] _filterProperty1 = new string[] { PAppraisalDetail.PropertyNamePAppraisal_FK };
            string[] _filterValue1 = new string[] { PAppraisal_FK };
            string[] _filterOp1 = new string[] { "=" };
            var detailList = _IPAppraisalDetailBll.FindListByPropertyHql(_filterProperty1, _filterValue1, _filterOp1, "");
  
            // n counts the completed ratings. It is a float so that the division below is not
            // integer division.
            float n = 0;
            foreach (var detail in detailList)
            {
                if (detail.IsAppraisal == true)
                    n++;
                else continue;
            }
            // The percentage of completed rows, rounded down. For example, 3 done of 8 rows gives
            // 37.5, and Math.Floor makes it "37".
            float a = n / float.Parse(detailList.Count.ToString()) * 100;
            var jsonData = new
            {
                percent =Math.Floor(a).ToString()
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 获取个人评议详情
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="OrgId"></param>
        /// <returns></returns>
        public ActionResult GetAppraisalPageJson(string KeyValue, string OrgId)
        {
            // Loads the branch members, who here are the people rated rather than the appraisers.
            string[] _filterProperty1 = new string[] { TUser.PropertyNamePartyBranch_FK };
            string[] _filterValue1 = new string[] { OrgId };
            string[] _filterOp1 = new string[] { "=" };
            List<TUser> ulist = _ITUserBll.FindListByPropertyHql(_filterProperty1, _filterValue1, _filterOp1, "").ToList();


            // Three lists parallel to ulist, holding each member's totals as strings.
            List<string> goodno = new List<string>();
            List<string> passno = new List<string>();
            List<string> unpassno = new List<string>();
            foreach (var user in ulist)
            {
                // Selects the detail rows of appraisal KeyValue in which this member is the person
                // rated (UserID), whoever rated them.
                string[] _filterProperty = new string[] { PAppraisalDetail.PropertyNamePAppraisal_FK, PAppraisalDetail.PropertyNameUserID };
                string[] _filterValue = new string[] { KeyValue, user.TUserOID.ToString() };
                string[] _filterOp = new string[] { "=", "=" };
                var detailList = _IPAppraisalDetailBll.FindListByPropertyHql(_filterProperty, _filterValue, _filterOp, "");


                // Sums each count over all the ratings this member received. For example, GoodNo
                // values 1, 0 and 1 over three rows give MAN = 2.
                int MAN = 0, FAM = 0, NUNAM = 0;
                foreach (var detail in detailList)
                {
                    MAN += int.Parse(detail.GoodNo.ToString());
                    FAM += int.Parse(detail.PassNo.ToString());
                    NUNAM += int.Parse(detail.UnPassNo.ToString());
                }


                // Added in the same order as ulist, so index i of each list belongs to ulist[i].
                goodno.Add(MAN.ToString());
                passno.Add(FAM.ToString());
                unpassno.Add(NUNAM.ToString());
            }

            // index is the 1-based position in ulist, and the totals are looked up by the same
            // position.
            var oergentcallout = from e in ulist
                                 select new
                                 {
                                     index = ulist.IndexOf(e)+1,
                                     UserOid=e.TUserOID,
                                     UserName = e.UserName,
                                     GoodNo = goodno[ulist.IndexOf(e)],
                                     PassNo = passno[ulist.IndexOf(e)],
                                     UnPassNo = unpassno[ulist.IndexOf(e)]
                                 };
            return Content(JsonHelper.ToJson(oergentcallout));
        }

        /// <summary>
        /// 添加或修改实体
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <param name="formT">实体对象</param>
        /// <returns>操作结果Json</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PAppraisal formT, string PAppraisalItem_FK)
        {
            // Creates or updates an appraisal. An empty KeyValue means create; otherwise the
            // existing entity is loaded and overwritten field by field from formT.
            PAppraisal entity;
            try
            {
                // The new instance is replaced when KeyValue is set; it is only kept, with a fresh
                // OID, on create.
                entity = new PAppraisal();
                var message = (string.IsNullOrEmpty(KeyValue)) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Guid.Parse throws on a malformed key. The catch below turns that into a Code
                    // "-1" reply.
                    entity = _IPAppraisalBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PAppraisalOID = Guid.NewGuid();
                }
                // Only these fields are copied from the form. IsPublic is never copied, so saving
                // the form does not change publish state; only SetIsPublic sets it.
                entity.Title = formT.Title;
                entity.Org_Fk = formT.Org_Fk;
                entity.OrgName = formT.OrgName;
                entity.PersonnelType = formT.PersonnelType;
                entity.PAppraisalDate = formT.PAppraisalDate;
                entity.Status = formT.Status;
                // Each save stamps the current user's IDN and resets both flow flags to false,
                // whatever the form sent.
                entity.IDN = CurrentLoginUser.IDN;
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // The creation stamp is written only on create, and the edit stamp only on update,
                // so an edit keeps the original creator and time.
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
                // A non-empty PAppraisalItem_FK is loaded as the linked item. An empty one clears
                // the link.
                if (!PAppraisalItem_FK.IsNullOrEmpty()) entity.PAppraisalItem_FK = _IPAppraisalItemBll.LoadFromId(Guid.Parse( PAppraisalItem_FK ));
                else entity.PAppraisalItem_FK = null;
                // The same call persists both new and loaded entities.
                _IPAppraisalBll.SaveOrUpdate(entity);
                #region 构造返回值
                // Success reply with Code "1" and a message that depends on create or edit.
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = message;
                return Content(jsonMsg.ToString());
                #endregion
            }
            catch (Exception ex)
            {
                #region 返回错误
                // Any exception while loading, parsing or saving gives Code "-1" with the
                // exception text added.
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
                #endregion
            }

        }

        /// <summary>  
        /// 直接从后台删除多条记录  
        /// </summary>  
        /// <param name="KeyValues">参数</param>  
        /// <returns></returns>  
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // KeyValues is a comma-separated list of Guids.
            try
            {
                bool result = true;
                string msg = "删除失败。";
                // Split keeps empty parts, so a trailing comma gives an empty key, and Guid.Parse
                // on it throws into the catch.
                string[] _Arry = KeyValues.Split(',');

                foreach (string key in _Arry)
                {
                    msg = "有被引用的地方，不能删除。";
                }
                // Keys are deleted one at a time in list order. If a later key fails to parse or
                // delete, the earlier ones have already been removed while the reply reports
                // failure.
                if (result == true)
                {
                    foreach (string key in _Arry)
                    {
                        _IPAppraisalBll.Delete((Guid.Parse(key)));
                    }
                    msg = "删除成功。";
                }

                #region 构造返回值
                // Success reply, Code "1", with the message set above.
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = msg;
                return Content(jsonMsg.ToString());
                #endregion
            }
            catch (Exception ex)
            {
                #region 返回错误
                // Failure reply, Code "-1", with the exception message.
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
                #endregion
            }
        }

        /// <summary>
        /// Publishes an appraisal and creates its rating grid. KeyValue must be a Guid of an
        /// existing appraisal.
        /// </summary>
        public ActionResult SetIsPublic(string KeyValue)
        {
            PAppraisal pAppraisal = _IPAppraisalBll.FindEntityByGet(Guid.Parse(KeyValue));
            // An appraisal that is already published is refused with Code "-2", so its detail rows
            // are not generated twice through this path.
            if (pAppraisal.IsPublic == true)
            {
                JsonMessage message = new JsonMessage();
                message.Success = false;
                message.Code = "-2";
                message.Message = "评议已经发布，不能再次发布！";

                return Content(JsonHelper.ToJson(message));

            }
            else 
            {
                pAppraisal.IsPublic = true;
                // Fetches the branch's party members. The same list supplies both the appraisers
                // and the people rated.
                IList<TUser> resultlist = _ITUserBll.FindBranchPartyMembers("", pAppraisal.Org_Fk.ToString());
                // The nested loops create one detail row for every ordered pair of members,
                // including each member with themself. For example, 4 members give 16 rows, all
                // with IsAppraisal false. The progress and percent actions count these rows.
                foreach (TUser tUser in resultlist)
                {
                    foreach (TUser user in resultlist)
                    {
                        PAppraisalDetail pAppraisalDetail = new PAppraisalDetail();
                        pAppraisalDetail.PAppraisalDetailOID = Guid.NewGuid();
                        pAppraisalDetail.AppraiserOid = tUser.TUserOID;
                        pAppraisalDetail.AppraiserName = tUser.UserName;
                        pAppraisalDetail.UserID = user.TUserOID;
                        pAppraisalDetail.UserName = user.UserName;
                        pAppraisalDetail.PAppraisal_FK = pAppraisal;
                        pAppraisalDetail.IsAppraisal = false;
                        _IPAppraisalDetailBll.SaveOrUpdate(pAppraisalDetail);
                    }
                }

                // The IsPublic flag is saved only after all detail rows have been written.
                _IPAppraisalBll.SaveOrUpdate(pAppraisal);
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = "评议已发布！";
                // This action replies through JsonHelper.ToJson(message), while the other actions
                // use jsonMsg.ToString().
                return Content(JsonHelper.ToJson(jsonMsg));
            }
        }
                #endregion
        #region 外键列表数据源

                #region 列表数据【交互界面表】

        /// <summary>
        /// 外键超级下拉查询【交互界面表】
        /// </summary>
        /// <param name="jqgridparam">jqgrid封装参数</param>
        /// <param name="keywords">查询关键字</param>
        /// <returns>Json格式数据</returns>
        public ActionResult PAppraisalItem_FKListJsonForDdl(ZalraRen.Utility.JqGridParam jqgridparam, string keywords, string PAppraislItemOID)
        {
            // Dropdown source of appraisal items for the PAppraisalItem_FK field. A non-empty
            // PAppraislItemOID selects that single item; otherwise a paged keyword search runs.
            IList<PAppraisalItem> lstPAppraisalItem = new List<PAppraisalItem>();
            if (PAppraislItemOID != null && PAppraislItemOID != "") lstPAppraisalItem = _IPAppraisalItemBll.FindListById(PAppraislItemOID);
            else lstPAppraisalItem = _IPAppraisalItemBll.FindListByKeyWords(ref jqgridparam, keywords);
            var JsonList = from entity in lstPAppraisalItem
                           select new
                           {
                               #region 列

                               // Options carry value and text plus the item's own id and title
                               // fields. The response is a bare array.
                               value = entity.PAppraislItemOID,
                               text = entity.Title,
                               PAppraislItemOID = entity.PAppraislItemOID,
                               Title = entity.Title,
                               #endregion
                           };

            return Content(JsonHelper.ToJson(JsonList));
        }

        #endregion
        #endregion
        #endregion
        #region 页面

        /// <summary>
        /// 查看评议
        /// </summary>
        /// <returns></returns>
        public ActionResult ReviewAppraisal()
        {
            // Renders the view with no model.
            return View();
        }

        /// <summary>
        /// 查看评议流程
        /// </summary>
        /// <returns></returns>
        public ActionResult AppraisalProcess()
        {
            // Renders the view with no model.
            return View();
        }

        /// <summary>
        /// 个人评议详情页面
        /// </summary>
        /// <returns></returns>
        public ActionResult AppraisalPage()
        {
            // Renders the view with no model.
            return View();
        }

        /// <summary>
        /// 返回组织列表页面
        /// </summary>
        /// <returns></returns>
        public ActionResult OrgAppraisalList()
        {
            // Renders the view with no model.
            return View();
        }
        #endregion
    }
}
