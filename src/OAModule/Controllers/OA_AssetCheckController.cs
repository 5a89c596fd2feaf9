/*
 * Serves purchase acceptance check records as JSON for grids, dropdowns, edit forms and a print
 * view, and handles form posts that create, edit, delete and finish those records. The grid,
 * dropdown and entity actions load entities through the business-layer properties. They project
 * them into anonymous objects, serialize them with JsonHelper and return the string as Content. A
 * check is linked to purchase-request detail lines through mapping rows. SubmitForm rewrites those
 * rows, Delete removes them before the checks, and SetCheckResult walks them to copy good counts
 * onto the details and mark the parent requests inspected. The print view also finds the workflow
 * instance attached to the check and folds its recorded opinions into fixed approval slots, while
 * each write action catches any exception and replies with a failed JsonMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Utility;
using ZalraRen.Service;
using System.Collections;
using System.Globalization;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// Controller whose actions return either a view or a string body; it keeps no state between
    /// requests apart from its service properties, so every action reloads what it needs.
    /// </summary>
    public class OA_AssetCheckController : PublicController
    {
        /// <summary>
        /// The service properties are public and settable, and no action assigns them, so each one
        /// must already be set when an action that uses it runs; a null one fails at first use,
        /// which inside a try block becomes a failed message and elsewhere an unhandled error.
        /// </summary>
        public IOA_AssetCheckBll _IOA_AssetCheckBll { get; set; }
        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }

        /// <summary>
        /// Turns an organization ID into its OrgName, both when a check is saved and when approval
        /// rows are printed.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary>
        /// Used by SetCheckResult to save a parent request after its IsInspected flag is set.
        /// </summary>
        public IOA_AssetApplyBll _IOA_AssetApplyBll { get; set; }

        /// <summary>
        /// Resolves detail GUIDs into entities for new mapping rows and saves details updated by
        /// SetCheckResult.
        /// </summary>
        public IOA_AssetApplyDetailBll _IOA_AssetApplyDetailBll { get; set; }

        /// <summary>
        /// Mapping rows between a check and request detail lines; they are read, deleted and
        /// rebuilt by the actions below.
        /// </summary>
        public IOA_AssetAppChkMapBll _IOA_AssetAppChkMapBll { get; set; }

        /// <summary>
        /// Translates a stored AssetType code into its display name under the dictionary category
        /// "OA_AssetApplyAssetType".
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }

        /// <summary>
        /// Used by the print view to find the workflow instance attached to a check's key.
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }

        /// <summary>
        /// Reads the opinions recorded under that workflow instance.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }

        #region 查看验收申请工作界面功能
        //QueryList页面为查看验收申请的内嵌列表视图（作为独立界面）
        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">模糊关键词</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,string StartFlowFlag, string AssetType)
        {
            // The timer starts before the query, and costtime is taken while JsonData is built.
            // Because rows is a deferred Select, the per-row user and dictionary lookups only run
            // later, when ToJson enumerates it, so they are not counted in costtime.
            var watch = CommonHelper.TimerStart();

            //精确查询
            string[] propertyName = new string[] { OA_AssetCheck.PropertyNameStartFlowFlag, OA_AssetCheck.PropertyNameCheckTheme, OA_AssetCheck.PropertyNameCheckUser_FK, OA_AssetCheck.PropertyNameAssetType };
            // The three arrays are parallel, so entry i of names, values and operators forms one
            // condition, and a new filter must be added at the same position in all three. The
            // fourth condition pins CheckUser_FK to the current user, which limits this grid to
            // checks where they are the check user.
            string[] propertyParam = new string[] { StartFlowFlag, keywords, CurrentUserId.ToString(), AssetType };
            string[] operation = new string[] { "=", "like", " = ", " = " };

            // jqgridparam is passed by ref, and the total, page and records written to the
            // response are read back from it afterwards, so this call must run before JsonData is
            // built.
            IList<OA_AssetCheck> list = _IOA_AssetCheckBll.FindListByPropertyHql(ref jqgridparam, propertyName, propertyParam, operation);

            // Each row repeats the entity fields with three changes: creater is looked up by
            // Sys_Creater (one user query per row, "" for an empty GUID), AssetType becomes its
            // dictionary name unless null or empty, and PurchaseDate and Sys_CreateTime are
            // formatted with the invariant culture as yyyy-MM-dd and yyyy-MM-dd HH:mm:ss, with
            // null giving "".
            var rows = list.Select(entity => new
            {
                creater = entity.Sys_Creater != Guid.Empty ? (_ITUserBll.FindEntityByGet(entity.Sys_Creater)).UserName : "",
                OA_AssetCheckOID = entity.OA_AssetCheckOID,
                CheckTheme = entity.CheckTheme,
                CheckUserName = entity.CheckUserName,
                CheckUser_FK = entity.CheckUser_FK,
                CheckOrgName = entity.CheckOrgName,
                CheckOrg_FK = entity.CheckOrg_FK,
                AssetType = !string.IsNullOrEmpty(entity.AssetType) ? _ITDicCfgBll.getDicNamebyCode("OA_AssetApplyAssetType", entity.AssetType) : "",
                ManufacturingNo = entity.ManufacturingNo,
                Specification = entity.Specification,
                SinglePrice = entity.SinglePrice,
                TotalPrice = entity.TotalPrice,
                PurchaseDate = entity.PurchaseDate == null ? "" : entity.PurchaseDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),//输出json串时间格式调整
                Manufacturer = entity.Manufacturer,
                TechnicalParam = entity.TechnicalParam,
                Quantity = entity.Quantity,
                AttachedDoc = entity.AttachedDoc,
                InstallAndDebug = entity.InstallAndDebug,
                Conclusion = entity.Conclusion,
                IDN = entity.IDN,
                Status = entity.Status,
                StartFlowFlag = entity.StartFlowFlag,
                IsInspected = entity.IsInspected,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                IsFlowEnd = entity.IsFlowEnd,
                OA_AssetCheck_Flag = entity.OA_AssetCheck_Flag,
                OA_AssetCheck_ActiveFlag = entity.OA_AssetCheck_ActiveFlag
            });

            // The jqGrid paging fields come from the ref-updated parameter, costtime is the
            // elapsed milliseconds string from TimerEnd, and rows is still unevaluated at this
            // point.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = rows
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        //QueryList页面为查看验收申请的内嵌列表视图（和其他界面的内嵌 列表）
        /// <summary>
        /// “与我相关的”验收申请界面的内嵌列表视图的查询
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">模糊关键词</param>
        /// <returns></returns>
        public ActionResult ListRelativeSelfJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            var watch = CommonHelper.TimerStart();

            // Filtering is done entirely inside FindListRelativeMySelf, from the current user ID,
            // a fixed GUID string passed through unchanged, and the keywords; there are no
            // property, value and operator arrays here.
            IList<OA_AssetCheck> list = _IOA_AssetCheckBll.FindListRelativeMySelf(ref jqgridparam, CurrentUserId.ToString(), "f7f17231-9a18-4c40-8d83-1084158208f0",keywords);

            // This projection is identical to the one in ListJsonForGrid, so a field added to one
            // grid has to be added to every copy for the pages to agree.
            var rows = list.Select(entity => new
            {
                creater = entity.Sys_Creater != Guid.Empty ? (_ITUserBll.FindEntityByGet(entity.Sys_Creater)).UserName : "",
                OA_AssetCheckOID = entity.OA_AssetCheckOID,
                CheckTheme = entity.CheckTheme,
                CheckUserName = entity.CheckUserName,
                CheckUser_FK = entity.CheckUser_FK,
                CheckOrgName = entity.CheckOrgName,
                CheckOrg_FK = entity.CheckOrg_FK,
                AssetType = !string.IsNullOrEmpty(entity.AssetType) ? _ITDicCfgBll.getDicNamebyCode("OA_AssetApplyAssetType", entity.AssetType) : "",
                ManufacturingNo = entity.ManufacturingNo,
                Specification = entity.Specification,
                SinglePrice = entity.SinglePrice,
                TotalPrice = entity.TotalPrice,
                PurchaseDate = entity.PurchaseDate == null ? "" : entity.PurchaseDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),//输出json串时间格式调整
                Manufacturer = entity.Manufacturer,
                TechnicalParam = entity.TechnicalParam,
                Quantity = entity.Quantity,
                AttachedDoc = entity.AttachedDoc,
                InstallAndDebug = entity.InstallAndDebug,
                Conclusion = entity.Conclusion,
                IDN = entity.IDN,
                Status = entity.Status,
                StartFlowFlag = entity.StartFlowFlag,
                IsInspected = entity.IsInspected,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                IsFlowEnd = entity.IsFlowEnd,
                OA_AssetCheck_Flag = entity.OA_AssetCheck_Flag,
                OA_AssetCheck_ActiveFlag = entity.OA_AssetCheck_ActiveFlag
            });

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = rows
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        //QueryListForAll页面为查看验收申请的内嵌列表视图（独立界面）
        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">模糊关键词</param>
        /// <returns></returns>
        public ActionResult ListJsonForGridForAll(JqGridParam jqgridparam, string keywords, string StartFlowFlag, string AssetType)
        {
            var watch = CommonHelper.TimerStart();

            //精确查询
            string[] propertyName = new string[] { OA_AssetCheck.PropertyNameStartFlowFlag, OA_AssetCheck.PropertyNameCheckTheme, OA_AssetCheck.PropertyNameAssetType };
            // Same as ListJsonForGrid minus the check-user condition, so checks of every user
            // match, narrowed only by flow flag, theme keyword and asset type.
            string[] propertyParam = new string[] { StartFlowFlag, keywords, AssetType };
            string[] operation = new string[] { "=", "like", " = "};
            
            IList<OA_AssetCheck> list = _IOA_AssetCheckBll.FindListByPropertyHql(ref jqgridparam, propertyName, propertyParam, operation);

            var rows = list.Select(entity => new
            {
                creater = entity.Sys_Creater != Guid.Empty ? (_ITUserBll.FindEntityByGet(entity.Sys_Creater)).UserName : "",
                OA_AssetCheckOID = entity.OA_AssetCheckOID,
                CheckTheme = entity.CheckTheme,
                CheckUserName = entity.CheckUserName,
                CheckUser_FK = entity.CheckUser_FK,
                CheckOrgName = entity.CheckOrgName,
                CheckOrg_FK = entity.CheckOrg_FK,
                AssetType = !string.IsNullOrEmpty(entity.AssetType) ? _ITDicCfgBll.getDicNamebyCode("OA_AssetApplyAssetType", entity.AssetType) : "",
                ManufacturingNo = entity.ManufacturingNo,
                Specification = entity.Specification,
                SinglePrice = entity.SinglePrice,
                TotalPrice = entity.TotalPrice,
                PurchaseDate = entity.PurchaseDate == null ? "" : entity.PurchaseDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),//输出json串时间格式调整
                Manufacturer = entity.Manufacturer,
                TechnicalParam = entity.TechnicalParam,
                Quantity = entity.Quantity,
                AttachedDoc = entity.AttachedDoc,
                InstallAndDebug = entity.InstallAndDebug,
                Conclusion = entity.Conclusion,
                IDN = entity.IDN,
                Status = entity.Status,
                StartFlowFlag = entity.StartFlowFlag,
                IsInspected = entity.IsInspected,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                IsFlowEnd = entity.IsFlowEnd,
                OA_AssetCheck_Flag = entity.OA_AssetCheck_Flag,
                OA_AssetCheck_ActiveFlag = entity.OA_AssetCheck_ActiveFlag
            });

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = rows
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        //AssetCheckPage页面为选择验收申请的内嵌列表视图（独立界面）
        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">模糊关键词</param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords,string oA_AssetCheckOID)
        {
            // Only the keywords and the paging reach FindSelfUnstartInfo, and the rule for which
            // records are returned is decided there.
            var watch = CommonHelper.TimerStart();

            //模糊查询
            IList<OA_AssetCheck> list = _IOA_AssetCheckBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Same projection as the other grids, except that Sys_CreateTime is date only
            // (yyyy-MM-dd) here.
            var rows = list.Select(entity => new
            {
                creater = entity.Sys_Creater != Guid.Empty ? (_ITUserBll.FindEntityByGet(entity.Sys_Creater)).UserName : "",
                OA_AssetCheckOID = entity.OA_AssetCheckOID,
                CheckTheme = entity.CheckTheme,
                CheckUserName = entity.CheckUserName,
                CheckUser_FK = entity.CheckUser_FK,
                CheckOrgName = entity.CheckOrgName,
                CheckOrg_FK = entity.CheckOrg_FK,
                AssetType = !string.IsNullOrEmpty(entity.AssetType) ? _ITDicCfgBll.getDicNamebyCode("OA_AssetApplyAssetType", entity.AssetType) : "",
                ManufacturingNo = entity.ManufacturingNo,
                Specification = entity.Specification,
                SinglePrice = entity.SinglePrice,
                TotalPrice = entity.TotalPrice,
                PurchaseDate = entity.PurchaseDate == null ? "" : entity.PurchaseDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),//输出json串时间格式调整
                Manufacturer = entity.Manufacturer,
                TechnicalParam = entity.TechnicalParam,
                Quantity = entity.Quantity,
                AttachedDoc = entity.AttachedDoc,
                InstallAndDebug = entity.InstallAndDebug,
                Conclusion = entity.Conclusion,
                IDN = entity.IDN,
                Status = entity.Status,
                StartFlowFlag = entity.StartFlowFlag,
                IsInspected = entity.IsInspected,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                IsFlowEnd = entity.IsFlowEnd,
                OA_AssetCheck_Flag = entity.OA_AssetCheck_Flag,
                OA_AssetCheck_ActiveFlag = entity.OA_AssetCheck_ActiveFlag
            });

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = rows
            };

            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion
        #region 查询资产购置验收申请JSON
        /// <summary>
        /// 查询资产购置验收申请JSON 用于生成下拉框
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">模糊查询关键字</param>
        /// <param name="OA_AssetCheckOID">验收申请OID</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string OA_AssetCheckOID)
        {
            // Starts as an empty list; both branches below replace it.
            IList<OA_AssetCheck> list = new List<OA_AssetCheck>();

            // A non-null, non-empty OA_AssetCheckOID looks that check up by ID and ignores
            // keywords and paging; otherwise a paged keyword search runs and updates jqgridparam.
            if (OA_AssetCheckOID != null && OA_AssetCheckOID != "")
                list = _IOA_AssetCheckBll.FindListById(OA_AssetCheckOID);
            else
                list = _IOA_AssetCheckBll.FindListByForeignKeys(ref jqgridparam,keywords);

            // Each item carries the same pair twice, as id/name and as Key/Value; for example, a
            // check themed "Lab scale" yields {id: its OID, name: "Lab scale", Key: its OID,
            // Value: "Lab scale"}.
            var theme = list.Select(entity => new
            {
                id = entity.OA_AssetCheckOID,
                name = entity.CheckTheme,
                Key = entity.OA_AssetCheckOID,
                Value = entity.CheckTheme
            });
 
            return Content(JsonHelper.ToJson(theme));
        }

        #endregion
        
        /// <summary>
        /// 取得当前验收申请实体展示于详细页用于打印
        /// </summary>
        /// <param name="jqGridParam">分页参数</param>
        /// <param name="KeyValue">验收申请OID</param>
        /// <returns>返回JSON格式的</returns>
        public ActionResult EntityJsonForPrint(JqGridParam jqGridParam, string KeyValue)
        {
            // Starts as a blank entity, so an empty KeyValue still produces a complete object of
            // default values.
            OA_AssetCheck entity = new OA_AssetCheck();

            IList<OA_AssetAppChkMap> ListMap = new List<OA_AssetAppChkMap>();

            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException for a non-GUID KeyValue, and this action has
                // no try/catch, so that error leaves the action unhandled.
                entity = _IOA_AssetCheckBll.LoadFromId(Guid.Parse(KeyValue));

                ListMap = _IOA_AssetAppChkMapBll.FindListByFKOA_AssetCheck_FKKeys(ref jqGridParam, KeyValue);
            }
            #region 审批过程
            //用于存储审核记录
            List<String[]> apps = new List<String[]>();
            // Three slot groups each hold one opinion: check for activity 3, charge for the first
            // of activities 4 to 6 met, and user for the last of those after it.
            string checkComment = "";
            string checkOrg = "";
            string checkTime = "";

            string chargeComment = "";
            string chargeOrg = "";
            string chargeTime = "";

            string userComment = "";
            string userOrg = "";
            string userTime = "";

            // Stays empty unless an Act2 opinion is found.
            string requestCreatTime = "";//审批发起时间
            //获取工作流实例ID
            var procInstTable = string.IsNullOrEmpty(KeyValue) ? null : _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue).Tables[0];
            // Takes the FlowInstanceId from the first row only. With no KeyValue, or with no row,
            // the ID stays "" and the opinion query below is skipped.
            string proceIntId = procInstTable != null && procInstTable.Rows.Count > 0 ? procInstTable.Rows[0]["FlowInstanceId"].ToString() : "";
            //根绝工作流实例ID获取该工作流实例下的所有处理意见
            string[] StrproceIntId = new string[] { "proceIntId" };
            // A single condition, proceIntId equal to the instance ID, in the same parallel-array
            // form as the grid filters.
            string[] Valued = new string[] { proceIntId };
            string[] Operationed = new string[] { "=" };
            // A fresh paging object that is also reused for the domain-name lookups further down;
            // its values after those calls are not read.
            JqGridParam jqgridpa = new JqGridParam();
            // With no instance ID no query runs, so the loop sees an empty list and every slot
            // keeps its empty default.
            IList<TEntityWorkItemOpinion> EntityWorkOpion = proceIntId == "" ? new List<TEntityWorkItemOpinion>() : _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridpa, StrproceIntId, Valued, Operationed);
            //遍历当前工作流实例下的所有意见并按书序封装审批记录
            foreach (TEntityWorkItemOpinion t in EntityWorkOpion)
            {

                // Opinions are handled in the order the query returns them, and that order decides
                // which opinion ends up in each slot.
                switch (t.ActDefId)
                {

                    case "OA_AssetCheck_Wor1_Act2":  //对应审批发起人角色
                        // Each initiator opinion appends a row of [org name, domain name, "1",
                        // operator name]; the org name starts as "" and is filled in by the loop
                        // after this one.
                        apps.Add(new String[] { "", t.DomainName, "1", t.OpePersonName });
                        // Every Act2 opinion overwrites this value, so the last one returned wins;
                        // it is formatted date only.
                        requestCreatTime = MyExtensions.DateFormat(t.CreateTime, "yyyy-MM-dd");
                        break;
                    case "OA_AssetCheck_Wor1_Act3":  //对应逐级处理角色
                        // Every Act3 opinion overwrites the check slot, so the last one wins.
                        // CreateTime.ToString() uses the server's current culture, unlike the
                        // fixed pattern used for requestCreatTime.
                        checkComment = t.Opinion;
                        checkOrg = t.DomainName;
                        checkTime = t.CreateTime.ToString();
                        break;
                    case "OA_AssetCheck_Wor1_Act4":  //对应分管领导角色
                    case "OA_AssetCheck_Wor1_Act5":  //对应归口管理处室角色
                    case "OA_AssetCheck_Wor1_Act6":  //对应归口管理员角色
                        // chargeTime doubles as the marker that the charge slot is filled: the
                        // first of Act4 to Act6 fills it, and every later one overwrites the user
                        // slot. For example, opinions Act4, Act5, Act6 in that order give charge =
                        // Act4 and user = Act6, with Act5 overwritten.
                        if (chargeTime == "")
                        {
                            chargeComment = t.Opinion;
                            chargeOrg = t.DomainName;
                            chargeTime = t.CreateTime.ToString();
                        }
                        else
                        {
                            userComment = t.Opinion;
                            userOrg = t.DomainName;
                            userTime = t.CreateTime.ToString();
                        }
                        break;

                }
            }

            // Replaces the empty app[0] by resolving the domain name to a user, then that user's
            // CompanyID to an organization name.
            foreach (String[] app in apps)
            {
                // The first matching user is used; an empty match list makes the [0] index throw,
                // and nothing in this action catches it.
                Guid orgId = _ITUserBll.FindListByDomainName(ref jqgridpa, app[1])[0].CompanyID;
                app[0] = _ITOrganizeBll.FindEntityByGet(orgId).OrgName;
            }
            #endregion

            // Defaults match EntityJson: null strings become "", null flags become true, a missing
            // key gets a newly generated GUID, and a null IDN falls back to the logged-in user's
            // IDN. Dates are date only here, and a null date falls back to DateTime.Now.ToString()
            // in the server culture.
            var jsonData = new
            {

                creater = entity.Sys_Creater != Guid.Empty ? (_ITUserBll.FindEntityByGet(entity.Sys_Creater)).UserName : "",
                OA_AssetCheckOID = entity.OA_AssetCheckOID == Guid.Empty ? Guid.NewGuid() : entity.OA_AssetCheckOID,
                CheckTheme = entity.CheckTheme == null ? "" : entity.CheckTheme,
                CheckUserName = entity.CheckUserName == null ? "" : entity.CheckUserName,
                CheckUser_FK = entity.CheckUser_FK == Guid.Empty ? Guid.Empty : entity.CheckUser_FK,
                CheckOrgName = entity.CheckOrgName == null ? "" : entity.CheckOrgName,
                CheckOrg_FK = entity.CheckOrg_FK == Guid.Empty ? Guid.Empty : entity.CheckOrg_FK,
                AssetType = entity.AssetType == null ? "" : entity.AssetType,
                ManufacturingNo = entity.ManufacturingNo == null ? "" : entity.ManufacturingNo,
                Specification = entity.Specification == null ? "" : entity.Specification,
                SinglePrice = entity.SinglePrice == decimal.Zero ? 0 : entity.SinglePrice,
                TotalPrice = entity.TotalPrice == decimal.Zero ? 0 : entity.TotalPrice,
                PurchaseDate = entity.PurchaseDate != null ? entity.PurchaseDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Manufacturer = entity.Manufacturer == null ? "" : entity.Manufacturer,
                TechnicalParam = entity.TechnicalParam == null ? "" : entity.TechnicalParam,
                Quantity = entity.Quantity == null ? 0 : entity.Quantity,
                AttachedDoc = entity.AttachedDoc == null ? "" : entity.AttachedDoc,
                InstallAndDebug = entity.InstallAndDebug == null ? "" : entity.InstallAndDebug,
                Conclusion = entity.Conclusion == null ? "" : entity.Conclusion,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                Status = entity.Status == null ? "" : entity.Status,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsInspected = entity.IsInspected == null ? true : entity.IsInspected,
                Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                OA_AssetCheck_Flag = entity.OA_AssetCheck_Flag == null ? true : entity.OA_AssetCheck_Flag,
                OA_AssetCheck_ActiveFlag = entity.OA_AssetCheck_ActiveFlag == null ? true : entity.OA_AssetCheck_ActiveFlag,

                details = apps.ToArray(),
                CheckComment = checkComment,
                CheckOrg = checkOrg,
                CheckTime = checkTime,
                ChargeComment = chargeComment,
                ChargeOrg = chargeOrg,
                ChargTime = chargeTime,
                userComment = userComment,
                userOrg = userOrg,
                userTime = userTime,
                requestCreatTime = requestCreatTime
            };
            string json = JsonHelper.ToJson(jsonData);
            return Content(json);
        }
        #region 填写验收界面功能

        #region 实体管理
        /// <summary>
        /// 获取OA_AssetCheckOID实体用于编辑 EntityJson页面为经过编辑之后的验收申请界面工作界面
        /// </summary>
        /// <param name="KeyValue">OA_AssetCheckOID字段的Guid</param>
        /// <returns>Json格式的购置验收申请实体</returns>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // Set by exactly one of the two branches below.
            OA_AssetCheck entity = null;

            // A non-empty KeyValue loads the stored check for editing; otherwise a blank entity
            // supplies the new-form defaults.
            if (!string.IsNullOrEmpty(KeyValue))//编辑状态下,取出编辑对象   
            {

                entity = _IOA_AssetCheckBll.LoadFromId(Guid.Parse(KeyValue));

            }
            else//新建状态下
            {
                entity = new OA_AssetCheck();//实例化entity

            }

            // For a blank entity the returned OA_AssetCheckOID is a new random GUID on every call;
            // SubmitForm with an empty KeyValue generates its own GUID instead of reading this
            // one. PurchaseDate and Sys_CreateTime carry the full timestamp here.
            var jsonData = new
            {

                creater = entity.Sys_Creater != Guid.Empty ? (_ITUserBll.FindEntityByGet(entity.Sys_Creater)).UserName : "",
                OA_AssetCheckOID = entity.OA_AssetCheckOID == Guid.Empty ? Guid.NewGuid() : entity.OA_AssetCheckOID,
                CheckTheme = entity.CheckTheme == null ? "" : entity.CheckTheme,
                CheckUserName = entity.CheckUserName == null ? "" : entity.CheckUserName,
                CheckUser_FK = entity.CheckUser_FK == Guid.Empty ? Guid.Empty : entity.CheckUser_FK,
                CheckOrgName = entity.CheckOrgName == null ? "" : entity.CheckOrgName,
                CheckOrg_FK = entity.CheckOrg_FK == Guid.Empty ? Guid.Empty : entity.CheckOrg_FK,
                AssetType = entity.AssetType == null ? "" : entity.AssetType,
                ManufacturingNo = entity.ManufacturingNo == null ? "" : entity.ManufacturingNo,
                Specification = entity.Specification == null ? "" : entity.Specification,
                SinglePrice = entity.SinglePrice == decimal.Zero ? 0 : entity.SinglePrice,
                TotalPrice = entity.TotalPrice == decimal.Zero ? 0 : entity.TotalPrice,
                PurchaseDate = entity.PurchaseDate != null ? entity.PurchaseDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Manufacturer = entity.Manufacturer == null ? "" : entity.Manufacturer,
                TechnicalParam = entity.TechnicalParam == null ? "" : entity.TechnicalParam,
                Quantity = entity.Quantity == null ? 0 : entity.Quantity,
                AttachedDoc = entity.AttachedDoc == null ? "" : entity.AttachedDoc,
                InstallAndDebug = entity.InstallAndDebug == null ? "" : entity.InstallAndDebug,
                Conclusion = entity.Conclusion == null ? "" : entity.Conclusion,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                Status = entity.Status == null ? "" : entity.Status,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsInspected = entity.IsInspected == null ? true : entity.IsInspected,

                Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                OA_AssetCheck_Flag = entity.OA_AssetCheck_Flag == null ? true : entity.OA_AssetCheck_Flag,
                OA_AssetCheck_ActiveFlag = entity.OA_AssetCheck_ActiveFlag == null ? true : entity.OA_AssetCheck_ActiveFlag
            };

            string json = JsonHelper.ToJson(jsonData);

            return Content(json);
        }


        /// <summary>
        /// /ASYNC查看实体页面调用
        /// </summary>
        /// <param name="KeyValue">OA_AssetCheckOID字段的Guid</param>
        /// <returns>Json格式的购置验收申请实体</returns>
        public ActionResult EntityJsonForCheck(string KeyValue)
        {
            // Loads the entity the same way as EntityJson; only the output differs.
            OA_AssetCheck entity = null;

            if (!string.IsNullOrEmpty(KeyValue))//编辑状态下,取出编辑对象   
            {

                entity = _IOA_AssetCheckBll.LoadFromId(Guid.Parse(KeyValue));

            }
            else//新建状态下
            {
                entity = new OA_AssetCheck();//实例化entity

            }

            // Unlike EntityJson, AssetType is returned as its dictionary display name rather than
            // the stored code. Only null skips the lookup, so an empty code is still looked up.
            var jsonData = new
            {

                creater = entity.Sys_Creater != Guid.Empty ? (_ITUserBll.FindEntityByGet(entity.Sys_Creater)).UserName : "",
                OA_AssetCheckOID = entity.OA_AssetCheckOID == Guid.Empty ? Guid.NewGuid() : entity.OA_AssetCheckOID,
                CheckTheme = entity.CheckTheme == null ? "" : entity.CheckTheme,
                CheckUserName = entity.CheckUserName == null ? "" : entity.CheckUserName,
                CheckUser_FK = entity.CheckUser_FK == Guid.Empty ? Guid.Empty : entity.CheckUser_FK,
                CheckOrgName = entity.CheckOrgName == null ? "" : entity.CheckOrgName,
                CheckOrg_FK = entity.CheckOrg_FK == Guid.Empty ? Guid.Empty : entity.CheckOrg_FK,
                AssetType = entity.AssetType == null ? "" : _ITDicCfgBll.getDicNamebyCode("OA_AssetApplyAssetType", entity.AssetType),
                ManufacturingNo = entity.ManufacturingNo == null ? "" : entity.ManufacturingNo,
                Specification = entity.Specification == null ? "" : entity.Specification,
                SinglePrice = entity.SinglePrice == decimal.Zero ? 0 : entity.SinglePrice,
                TotalPrice = entity.TotalPrice == decimal.Zero ? 0 : entity.TotalPrice,
                PurchaseDate = entity.PurchaseDate != null ? entity.PurchaseDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Manufacturer = entity.Manufacturer == null ? "" : entity.Manufacturer,
                TechnicalParam = entity.TechnicalParam == null ? "" : entity.TechnicalParam,
                Quantity = entity.Quantity == null ? 0 : entity.Quantity,
                AttachedDoc = entity.AttachedDoc == null ? "" : entity.AttachedDoc,
                InstallAndDebug = entity.InstallAndDebug == null ? "" : entity.InstallAndDebug,
                Conclusion = entity.Conclusion == null ? "" : entity.Conclusion,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                Status = entity.Status == null ? "" : entity.Status,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsInspected = entity.IsInspected == null ? true : entity.IsInspected,

                Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                OA_AssetCheck_Flag = entity.OA_AssetCheck_Flag == null ? true : entity.OA_AssetCheck_Flag,
                OA_AssetCheck_ActiveFlag = entity.OA_AssetCheck_ActiveFlag == null ? true : entity.OA_AssetCheck_ActiveFlag
            };

            string json = JsonHelper.ToJson(jsonData);

            return Content(json);
        }
        #endregion

        #region 数据保存删除

        //编辑完之后保存 EntityJson页面编辑之后的的验收申请界面工作界面
        //QueryList页面和AssetCheckPage页面内嵌列表删除为一样(复用)
        /// <summary>
        /// 保存表单（新建，编辑）
        /// </summary>
        /// <param name="formT">接收表单实体</param>
        /// <param name="KeyValue">接收实体的OID
        /// 唯一主键,如果为空则为新增状态，否则为编辑状态</param>
        /// <returns>成功则返回message 否则则返回错误message</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue,OA_AssetCheck formT,string AssetApplyDetails,string AssetType)
        {
            // The whole save runs inside one try. Any exception, including a malformed GUID in
            // KeyValue or AssetApplyDetails, returns Success false with Code "-1" and the
            // exception text, and this method does not undo the steps that ran before the failure.
            try
            {
                OA_AssetCheck entity = new OA_AssetCheck();
                // The message is picked from the same empty-KeyValue test that chooses the branch
                // below.
                string message = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // When editing, the loaded check keeps its check user, IDN, status, flags and
                    // creation data, and only the fields below are copied from the form;
                    // TotalPrice is taken as posted and is not recomputed here.
                    entity = _IOA_AssetCheckBll.LoadFromId(Guid.Parse(KeyValue));

                    entity.CheckTheme= formT.CheckTheme;
                    entity.CheckOrg_FK= formT.CheckOrg_FK;
                    // CheckOrgName is always re-read from the organization by CheckOrg_FK, so a
                    // name posted in the form is never used.
                    entity.CheckOrgName= _ITOrganizeBll.FindEntityByGet(formT.CheckOrg_FK).OrgName;
                    entity.AssetType= formT.AssetType;
                    entity.ManufacturingNo= formT.ManufacturingNo;
                    entity.Specification= formT.Specification;
                    entity.SinglePrice= formT.SinglePrice;
                    entity.TotalPrice= formT.TotalPrice;
                    entity.PurchaseDate= formT.PurchaseDate;
                    entity.Manufacturer= formT.Manufacturer;
                    entity.TechnicalParam= formT.TechnicalParam;
                    entity.Quantity= formT.Quantity;
                    entity.AttachedDoc= formT.AttachedDoc;
                    entity.InstallAndDebug= formT.InstallAndDebug;
                    entity.Conclusion= formT.Conclusion;
                    
                    // The check is saved before its mappings are rebuilt, because each new mapping
                    // row fetches the check by ID.
                    _IOA_AssetCheckBll.SaveOrUpdate(entity); //保存数据
                    //删除原请购明细映射
                    JqGridParam jgp = new JqGridParam();
                    IList<OA_AssetAppChkMap> map=new List<OA_AssetAppChkMap>();
                    // All existing mapping rows of this check are deleted and rebuilt from
                    // AssetApplyDetails, so the posted list replaces the old set instead of
                    // merging with it.
                    map= _IOA_AssetAppChkMapBll.FindListByFKOA_AssetCheck_FKKeys(ref jgp, entity.OA_AssetCheckOID.ToString());

                    foreach (OA_AssetAppChkMap item in map)
                    {
                        _IOA_AssetAppChkMapBll.Delete(item);
                    }

                    //修改购置验收申请明细权限表
                    string[] Str = AssetApplyDetails.Split(',');

                    // AssetApplyDetails is a comma-separated list of detail GUIDs, and each piece
                    // becomes one mapping row, so two GUIDs give two rows and a repeated GUID
                    // gives a repeated row. An empty string splits into one empty piece that fails
                    // to parse, and null throws at Split; either way the old rows are already
                    // deleted when the catch reports failure.
                    foreach (var item in Str)
                    {
                        // 购置验收申请明细 和原请购申请详情 保存到 中间表
                        OA_AssetAppChkMap map2 = new OA_AssetAppChkMap();

                        map2.OA_AssetAppChkMapOID = Guid.NewGuid();

                        // The check is fetched again by ID for every row rather than reusing
                        // entity.
                        map2.OA_AssetCheck_FK = _IOA_AssetCheckBll.FindEntityByGet(entity.OA_AssetCheckOID);

                        map2.OA_AssetApplyDetail_FK = _IOA_AssetApplyDetailBll.FindEntityByGet(new Guid(item));

                        // New rows start uninspected, with InspectedNum 0 and the flow not ended;
                        // SetCheckResult is what later fills these in.
                        map2.IsInspected = false;

                        map2.InspectedNum = 0;

                        map2.IDN = CurrentLoginUser.IDN;

                        map2.Sys_Creater = CurrentUserId;

                        map2.Sys_CreateTime = DateTime.Now;

                        map2.IsFlowEnd = false;

                        map2.OA_AssetAppChkMap_ActiveFlag = true;

                        map2.OA_AssetAppChkMap_Flag = true;
                        _IOA_AssetAppChkMapBll.SaveOrUpdate(map2);
                    }
                }
                else
                {
                    // For a new check the ID is generated here, and the check user and user name
                    // come from the logged-in user rather than from the form.
                    entity.OA_AssetCheckOID = Guid.NewGuid();
                    entity.CheckTheme = formT.CheckTheme;
                    entity.CheckUser_FK = CurrentUserId;
                    entity.CheckUserName = CurrentLoginUser.UserName;
                    entity.CheckOrg_FK = formT.CheckOrg_FK;
                    JqGridParam jqGridParam = new JqGridParam();
                    // The org name is looked up by ID as in the edit branch. The next line takes
                    // AssetType from the separate AssetType argument, whereas editing copies
                    // formT.AssetType.
                    entity.CheckOrgName = _ITOrganizeBll.FindEntityByGet(formT.CheckOrg_FK).OrgName;
                    //资产类型
                    entity.AssetType = AssetType;
                    entity.ManufacturingNo = formT.ManufacturingNo;
                    entity.Specification = formT.Specification;
                    entity.SinglePrice = formT.SinglePrice;
                    //总价 = 单价 * 数量
                    entity.TotalPrice = Convert.ToDecimal(formT.SinglePrice * formT.Quantity);
                    entity.PurchaseDate = formT.PurchaseDate;
                    entity.Manufacturer = formT.Manufacturer;
                    entity.TechnicalParam = formT.TechnicalParam;
                    entity.Quantity = formT.Quantity;
                    entity.AttachedDoc = formT.AttachedDoc;
                    entity.InstallAndDebug = formT.InstallAndDebug;
                    entity.Conclusion = formT.Conclusion;
                    entity.IDN = CurrentLoginUser.IDN;
                    entity.Status = formT.Status;
                    // A new check starts with StartFlowFlag false, uninspected, the flow not
                    // ended, and both flags true; SetCheckResult is what sets IsInspected and
                    // IsFlowEnd to true.
                    entity.StartFlowFlag = false;
                    //验收状态
                    entity.IsInspected = false;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                    entity.IsFlowEnd = false;
                    entity.OA_AssetCheck_Flag = true;
                    entity.OA_AssetCheck_ActiveFlag = true;

                    // Saved first so that the mapping rows below can fetch the check by ID.
                    _IOA_AssetCheckBll.SaveOrUpdate(entity); //保存数据

                    // The same rules as the edit branch apply: each comma-separated GUID becomes
                    // one row, and an empty or malformed piece aborts the loop after the check
                    // itself has already been saved.
                    string[] Str = AssetApplyDetails.Split(',');

                    foreach (var item in Str)
                    {
                        // 购置验收申请明细 和原请购申请详情 保存到 中间表
                        OA_AssetAppChkMap map = new OA_AssetAppChkMap();

                        map.OA_AssetAppChkMapOID = Guid.NewGuid();

                        map.OA_AssetCheck_FK = _IOA_AssetCheckBll.FindEntityByGet(entity.OA_AssetCheckOID);

                        map.OA_AssetApplyDetail_FK = _IOA_AssetApplyDetailBll.FindEntityByGet(new Guid(item));

                        map.IsInspected = false;

                        map.InspectedNum = 0;

                        map.IDN = CurrentLoginUser.IDN;

                        map.Sys_Creater = CurrentUserId;

                        map.Sys_CreateTime = DateTime.Now;

                        map.IsFlowEnd = false;

                        map.OA_AssetAppChkMap_ActiveFlag = true;

                        map.OA_AssetAppChkMap_Flag = true;
                        _IOA_AssetAppChkMapBll.SaveOrUpdate(map);
                    }
                }

                // Code "1" marks success and "-1" marks failure in every write action of this
                // controller.
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = message };

                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };

                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// 删除表单
        /// </summary>
        /// <param name="jqGridParam">分页参数</param>
        /// <param name="KeyValues">OID的Guid字符串用逗号分割数组</param>
        /// <returns>返回成功或则失败的json的message</returns>
        [HttpPost]
        public ActionResult Delete(JqGridParam jqGridParam, string KeyValues)
        {
            try
            {
                bool isDelete = true;
                string message = "删除失败。";

                // KeyValues is a comma-separated list of check GUIDs.
                string[] intIds = KeyValues.Split(',');

                // The first pass removes every mapping row of every listed check before any check
                // is deleted, so no mapping row is left pointing at a deleted check.
                foreach (string intId in intIds)//购置验收申请实体中多条上报明细实体
                {
                    IList<OA_AssetAppChkMap> ListMap = new List<OA_AssetAppChkMap>();

                    ListMap = _IOA_AssetAppChkMapBll.FindListByFKOA_AssetCheck_FKKeys(ref jqGridParam, intId);

                    if (ListMap.Count > 0)
                    {
                        foreach (OA_AssetAppChkMap map in ListMap)
                        {
                            _IOA_AssetAppChkMapBll.Delete(map);
                        }
                    }
                }

                if (isDelete)
                {
                    foreach (string intId in intIds)//购置验收申请实体
                    {
                        // A malformed ID fails here at the latest, at Guid.Parse; checks listed
                        // before it are already deleted by then, and the catch reports failure.
                        _IOA_AssetCheckBll.Delete(Guid.Parse(intId));
                    }

                    message = "删除成功。";
                }

                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = message };

                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };

                return Content(jm.ToString());//返回错误message
            }
        }
        #endregion
        #region 资产申请验收完成
        

        /// <summary>
        /// 对未通过验收流程的数据进行保存的处理
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult SetCheckResult(JqGridParam jq, string KeyValue)
        {
            try
            {
                string message = "操作成功。";
                OA_AssetCheck entity = new OA_AssetCheck();
                // new Guid throws on a null or malformed KeyValue, and the catch below turns that
                // into a failed message.
                entity = _IOA_AssetCheckBll.FindEntityByGet(new Guid(KeyValue));

                // The check is closed first, marked inspected with its flow ended, and saved
                // before its mapping rows are processed.
                entity.IsInspected = true;
                //把isflowend改为true
                entity.IsFlowEnd = true;

                _IOA_AssetCheckBll.SaveOrUpdate(entity);
                //获取资产验收明细映射表对应的购置申请明细
                IList<OA_AssetAppChkMap> ListMap = new List<OA_AssetAppChkMap>();
                // The caller's jq is passed by ref to the mapping lookup.
                ListMap = _IOA_AssetAppChkMapBll.FindListByFKOA_AssetCheck_FKKeys(ref jq, KeyValue);
                // For each mapping row, three records are updated in order: the request detail,
                // the mapping row, then the parent request.
                foreach (OA_AssetAppChkMap map in ListMap)
                {
                    OA_AssetApplyDetail detail = new OA_AssetApplyDetail();
                    detail = map.OA_AssetApplyDetail_FK;
                    //验收数改为合格数
                    detail.InspectedNum = detail.GoodNum;
                    detail.IsFlowEnd = true;
                    _IOA_AssetApplyDetailBll.SaveOrUpdate(detail);
                    //现验收申请明细映射表（完成验收明细与本次验收的映射信息
                    map.IsInspected = true;
                    // Read after the detail update, so the mapping row holds the same count as the
                    // detail.
                    map.InspectedNum = detail.InspectedNum;

                    map.IsFlowEnd = true;
                    
                    _IOA_AssetAppChkMapBll.SaveOrUpdate(map);
                    

                    OA_AssetApply  apply = new OA_AssetApply();
                    // The parent request is reached through the detail; when several details
                    // belong to one request, it is saved once per detail with the same value.
                    apply = map.OA_AssetApplyDetail_FK.OA_AssetApply_FK;
                    apply.IsInspected = true;
                    _IOA_AssetApplyBll.SaveOrUpdate(apply);
                    

                }
                
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = message };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }


        }

        //获取购置验收申请申请人相关组织
        public ActionResult GetApplyOrgByAssetCheckOID(string checkOID)
        {
            IList<OA_AssetAppChkMap> ListMap = new List<OA_AssetAppChkMap>();
            JqGridParam jqgridpa = new JqGridParam();
            // Every mapping row of the check is read, using a fresh paging object.
            ListMap = _IOA_AssetAppChkMapBll.FindListByFKOA_AssetCheck_FKKeys(ref jqgridpa, checkOID);
            string Org = "";
            foreach(OA_AssetAppChkMap map in ListMap)
            {
                // Adds one applying-organization ID per mapping row, each followed by a comma;
                // rows whose details share a request repeat that request's ID.
                Org = Org + map.OA_AssetApplyDetail_FK.OA_AssetApply_FK.ApplyOrgID.ToString() + ",";
            }
            // Trims the trailing comma, so two rows with org IDs A and B give "A,B", and no rows
            // give "".
            if (Org.Length > 0)
                Org = Org.Substring(0, Org.Length - 1);
            // Returned as an object with the single property ApplyOrgID.
            var obj = new
            {
                ApplyOrgID = Org
            };
            return Content(JsonHelper.ToJson(obj));
        }

        #endregion
        #endregion
        #region 页面
        #region 验收申请视窗口
        //验收申请查看独立界面
        /// <summary>
        /// QueryList为列表界面
        /// </summary>
        /// <returns>View视图</returns>
        public ActionResult QueryList()
        {
            // View() with no model renders the view named after the action, so anything the page
            // shows has to be fetched by the page separately.
            return View();
        }
        //验收申请查看独立界面
        /// <summary>
        /// QueryListForAll为列表界面
        /// </summary>
        /// <returns>View视图</returns>
        public ActionResult QueryListForAll()
        {
            return View();
        }
        //验收申请选择独立界面
        /// <summary>
        /// AssetCheckPage为验收选择界面
        /// </summary>
        /// <returns></returns>
        public ActionResult AssetCheckPage()
        {
            return View();
        }

        /// <summary>
        /// 战友与我相关列表界面
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryListForRelativeMe()
        {
            return View();
        }
        #endregion
        #endregion
    }
}
