/*
 * Serves organisation records as JSON for grids, dropdowns, trees, org charts and statistics, and
 * saves, deletes, splits and merges them. Read actions query the injected service objects, turn
 * each entity into an anonymous object or a hand-built JSON string, and return it through Content.
 * SubmitForm saves the organisation first and then creates or updates its extension record, which
 * is found by the organisation's id used as a foreign key. Tree-grid and org-chart output is built
 * by recursing over one flat list from GetTOrganizeChildNodeTree, where each pass picks the items
 * whose parent is the current node. TreeGridJson also reads and changes two counter fields on the
 * controller instance, so the numbers it writes depend on earlier calls made on that instance.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text;
using System.IO;
using System.Threading;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// Each action uses the public service properties below, which are set from outside the class.
    /// A property left unset gives a NullReferenceException on the first action that uses it.
    /// </summary>
    public class TOrganizeController : PublicController
    {
       
        #region 依赖注入
        /// <summary>
        /// Main organisation service. It handles id lookups, subtree loading, property/operator HQL
        /// queries, type-based searches, save, delete, Branch and Merge.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        /// <summary>
        /// Service for the extension records that SubmitForm keeps next to each organisation, found
        /// by the organisation id as a foreign key.
        /// </summary>
        public ITOrganizeExtBll _ITOrganizeExtBll { get; set; }
        /// <summary>
        /// TIDN lookups for IDNListJsonForDdl, which uses integer keys rather than GUIDs.
        /// </summary>
        public ITIDNBll _ITIDNBll { get; set; }
        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }
        /// <summary>
        /// Gives the committee-and-member role mappings of an organisation, used by the org chart
        /// and by GetOrgPeopleInfo.
        /// </summary>
        public ITRoleUserMapBll _ITRoleUserMapBll { get; set; }
        /// <summary>
        /// Resolves role names for each mapping in GetUserRole.
        /// </summary>
        public ITRoleBll _ITRoleBll { get; set; }
        #endregion

        #region 数据读取区
        #region 获取Grid列表

        /// <summary>
        /// 描述：获取Grid的List
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string IDN, string tOrganizeOID)
        {
            // The timer is read at 77 to fill the costtime field that goes back to the grid.
            var watch = CommonHelper.TimerStart();
            // IDNName is a projected column, not a property of TOrganize. The sort key is
            // rewritten to the association path so the query can order by the linked record's
            // OrganizeName. The null check comes before Trim so a request with no sort column does
            // not throw.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "IDNName")
                jqgridparam.sidx = "IDN.OrganizeName";
            // jqgridparam is passed by ref so the query can write back total, page and records.
            // The response at 72 reads those values.
            IList<TOrganize> list = _ITOrganizeBll.FindListByForeignKeys(ref jqgridparam, keywords, IDN);
            // Select is deferred, so the per-row user lookups run when the sequence is enumerated
            // during serialisation at 80. A Guid.Empty creator or editor id gives "" without any
            // lookup. Null dates become "", and other dates use the invariant yyyy-MM-dd HH:mm:ss
            // pattern.
            var queryData = list.Select(entity => new
            {
                CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                TOrganizeOID = entity.TOrganizeOID,
                OrgName = entity.OrgName,
                ParentId = entity.ParentId,
                OrganizeType = entity.OrganizeType,
                OrganizeCode = entity.OrganizeCode,
                RootOrgOID = entity.RootOrgOID,
                TOrganize_Flag = entity.TOrganize_Flag,
                TOrganize_ActiveFlag = entity.TOrganize_ActiveFlag,
                OrganizeLevel = entity.OrganizeLevel,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                OrderNo = entity.OrderNo,
                IsFlowEnd = entity.IsFlowEnd,
                Enable = entity.Enable,
                TIDNOID = entity.IDN != null ? entity.IDN.TIDNOID : 0,
                IDNName = entity.IDN != null ? entity.IDN.OrganizeName : ""
            });

            // Field names match the jqGrid JSON reader: total pages, current page, total records,
            // and the rows array.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryData
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 描述：获取Grid的List
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string IDN, string TOrganizeOID)
        {
            // When an id is given, that lookup replaces the keyword search, and the paging
            // arguments are not used. Guid.Parse throws a FormatException for a malformed id, and
            // nothing here catches it.
            IList<TOrganize> list = new List<TOrganize>();
            if (TOrganizeOID != null && TOrganizeOID != "")
                list = _ITOrganizeBll.FindListById(Guid.Parse(TOrganizeOID));
            else
                list = _ITOrganizeBll.FindListByForeignKeys(ref jqgridparam, keywords, IDN);
            // parentId is kept so the client can nest the options. id and value both carry the
            // organisation GUID, and text and name both carry its name.
            var queryData = list.Select(entity => new
            {
                id = entity.TOrganizeOID,
                text = entity.OrgName,
                parentId = entity.ParentId,
                value = entity.TOrganizeOID,
                name = entity.OrgName
            });
            return Content(JsonHelper.ToJson(queryData));
        }


        /// <summary>
        /// 描述：获取党组织列表
        /// </summary>
        /// <returns></returns>
        public ActionResult GetPartyOrgByTypeForDdl(JqGridParam jq, string Type)
        {
            IList<TOrganize> list = new List<TOrganize>();
            // The three arrays work in parallel, so index i of each one forms one condition. Here
            // [0] gives CompanyID = current user's company and [1] gives OrganizeCode = Type. For
            // Type "3" the query matches this company's organisations whose code is "3".
            var pArray = new string[] { TOrganize.PropertyNameCompanyID, TOrganize.PropertyNameOrganizeCode };
            var vArray = new string[] { CurrentLoginUser.CompanyID.ToString(), Type };
            var oArray = new string[] { "=", " = " };
            // The ordering text is passed to the query as written, so names come back in
            // descending order.
            list = _ITOrganizeBll.FindListByPropertyHql(pArray, vArray, oArray, " OrgName DESC ");
            // key and label repeat id and name, so the same list can feed widgets that expect
            // either pair of field names.
            var queryData = list.Select(entity => new
            {
                id = entity.TOrganizeOID,
                text = entity.OrgName,
                value = entity.TOrganizeOID,
                name = entity.OrgName,
                key = entity.TOrganizeOID,
                label = entity.OrgName
            });
            return Content(JsonHelper.ToJson(queryData));
        }


        /// <summary>
        /// 描述：获取组织机构列表
        /// </summary>
        /// <returns></returns>
        public ActionResult GetOrgByTypeForDdl(JqGridParam jq, string Type,string Code,string Level)
        {
            IList<TOrganize> list = new List<TOrganize>();
            // Four conditions, matched by position with vArray and oArray: company = current
            // user's company, OrganizeType = Type, OrganizeCode = Code, OrganizeLevel = Level.
            var pArray = new string[] { TOrganize.PropertyNameCompanyID, TOrganize.PropertyNameOrganizeType, TOrganize.PropertyNameOrganizeCode,TOrganize.PropertyNameOrganizeLevel };
            var vArray = new string[] { CurrentLoginUser.CompanyID.ToString(), Type, Code, Level };
            var oArray = new string[] { "=", " = ", "=", " = " };
            // Results come back in descending name order, mapped to the same id/text/value/name
            // shape as the other dropdown actions.
            list = _ITOrganizeBll.FindListByPropertyHql(pArray, vArray, oArray, "OrgName Desc");
            var queryData = list.Select(entity => new
            {
                id = entity.TOrganizeOID,
                text = entity.OrgName,
                value = entity.TOrganizeOID,
                name = entity.OrgName
            });
            return Content(JsonHelper.ToJson(queryData));
        }

        /// <summary>
        /// 描述：获取所有组织机构列表
        /// </summary>
        /// <returns></returns>
        public ActionResult GetAllOrgByTypeForDdl(JqGridParam jq, string Type, string Code, string Level)
        {
            IList<TOrganize> list = new List<TOrganize>();
            // All filtering is left to the service method with the three raw values. Unlike
            // GetOrgByTypeForDdl, this action adds no company condition of its own.
            list = _ITOrganizeBll.GetAllOrgByTypeForDdl(Type, Code, Level);
            var queryData = list.Select(entity => new
            {
                id = entity.TOrganizeOID,
                text = entity.OrgName,
                value = entity.TOrganizeOID,
                name = entity.OrgName
            });
            return Content(JsonHelper.ToJson(queryData));
        }

        /// <summary>
        /// 描述：获取当前用户所在最高级别单位,现在因为是巡视的，不分单位，故不启用
        /// </summary>
        /// <returns></returns>
        public ActionResult ListCurrentOrganizeForDdl(JqGridParam jq)
        {
            List<TOrganize> list = new List<TOrganize>();
            IList<TOrganize> firstTOrg= new List<TOrganize>();
            // Two conditions: IDN equal to the current user's IDN, and ParentId matched with
            // "like" against the empty-GUID text. Together they pick parentless organisations
            // within that IDN.
            var pArray1 = new string[] { TOrganize.PropertyNameIDN, TOrganize.PropertyNameParentId };
            var vArray1 = new string[] { CurrentLoginUser.IDN.ToString(), "00000000-0000-0000-0000-000000000000" };
            var expArray1 = new string[] { "=", " like " };
            // This overload takes jq by ref, so the paging values in jq apply to this lookup.
            firstTOrg = _ITOrganizeBll.FindListByPropertyHql(ref jq, pArray1, vArray1, expArray1);
            // Only the first match is expanded into its subtree. With no match the list stays
            // empty, and the action returns an empty JSON array.
            if (firstTOrg.Count>0)
            {
                list =_ITOrganizeBll.GetTOrganizeChildNodeTree(firstTOrg[0].TOrganizeOID).ToList();
            }          
            var queryData = list.Select(entity => new
            {
                id = entity.TOrganizeOID,
                text = entity.OrgName,
                value = entity.TOrganizeOID,
                name = entity.OrgName
            });
            return Content(JsonHelper.ToJson(queryData));
        }

        /// <summary>
        /// 描述：获取当前用户所在最高级别单位,现在因为是巡视的，不分单位，故不启用
        /// </summary>
        /// <returns></returns>
        public ActionResult ListCompanyForDdl()
        {
            IList<TOrganize> list = new List<TOrganize>();
            // One condition, ParentId equal to the empty GUID, selects every organisation with no
            // parent across all companies. The empty ordering text leaves the order to the query.
            var pArray1 = new string[] { TOrganize.PropertyNameParentId };
            var vArray1 = new string[] { "00000000-0000-0000-0000-000000000000" };
            var expArray1 = new string[] { "=" };
            list = _ITOrganizeBll.FindListByPropertyHql(pArray1, vArray1, expArray1,"");

            var queryData = list.Select(entity => new
            {
                id = entity.TOrganizeOID,
                text = entity.OrgName,
                value = entity.TOrganizeOID,
                name = entity.OrgName
            });
            return Content(JsonHelper.ToJson(queryData));
        }
        
        #endregion

        /// <summary>
        /// 　描述：根据实体主键获取实体
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a malformed KeyValue, and this action has no try/catch, so the
            // error goes back to the caller unhandled. ValidateInput(false) turns off ASP.NET
            // request validation for this post.
            var TOrganize = _ITOrganizeBll.LoadFromId(Guid.Parse(KeyValue));
            // Same rule as the grid: an empty creator or editor id gives "" instead of a user
            // lookup.
            var createpeople = TOrganize.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(TOrganize.CreateUserId).UserName;
            var editpeople = TOrganize.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(TOrganize.EditUserId).UserName;
            var JsonData = new
            {
                createpeople = createpeople,
                editpeople = editpeople,
                TOrganizeOID = TOrganize.TOrganizeOID,
                OrgName = TOrganize.OrgName,
                ParentId = TOrganize.ParentId,
                OrganizeType = TOrganize.OrganizeType,
                OrganizeCode = TOrganize.OrganizeCode,
                RootOrgOID = TOrganize.RootOrgOID,
                TOrganize_Flag = TOrganize.TOrganize_Flag == true ? "有效" : "无效",
                TOrganize_ActiveFlag = TOrganize.TOrganize_ActiveFlag == true ? "有效" : "无效",
                OrganizeLevel = TOrganize.OrganizeLevel,
                EditDate = TOrganize.EditDate == null ? "" : ((DateTime)TOrganize.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateTime = TOrganize.CreateTime == null ? "" : ((DateTime)TOrganize.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateUserId = TOrganize.CreateUserId,
                EditUserId = TOrganize.EditUserId,
                EditContent = TOrganize.EditContent,
                IsTemp = TOrganize.IsTemp,
                IsChecked = TOrganize.IsChecked,
                IsValid = TOrganize.IsValid,
                DelFlag = TOrganize.DelFlag,
                OrderNo = TOrganize.OrderNo,
                IsFlowEnd = TOrganize.IsFlowEnd,
                Enable = TOrganize.Enable,
                CompanyID = TOrganize.CompanyID,
                TIDNOID = TOrganize.IDN != null ? TOrganize.IDN.TIDNOID : 0,
                IDNName = TOrganize.IDN != null ? TOrganize.IDN.OrganizeName : ""
            };
            var json = JsonHelper.ToJson(JsonData);
            return Content(json);
        }

        #endregion

        #region 提交数据
        /// <summary>
        /// 　描述：提交表单（新增、编辑）
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, string ParentOID, TOrganize formT,TOrganizeExt formT2, string IDN)
        {
            // Every exception from the save path is caught and sent back as a JsonMessage with
            // Success false, Code "-1" and the exception text after 操作失败：.
            try
            {
                var newOrUpdateMsg = "";
                //将实体补充完整
                var TOrganize = new TOrganize();
                // An empty KeyValue means create and a non-empty one means edit. The same test
                // picks the timestamp fields at 302.
                newOrUpdateMsg = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // On edit the stored entity is loaded, so fields not copied from the form
                    // below, such as IDN and RootOrgOID, keep their saved values.
                    TOrganize = _ITOrganizeBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // The id is generated here, before saving, so the extension record below can
                    // use it as its foreign key.
                    TOrganize.TOrganizeOID = Guid.NewGuid();
                    // A new child takes IDN and RootOrgOID from the organisation named by
                    // ParentOID. These two fields are never read from the form, and without
                    // ParentOID they stay unset.
                    if (!string.IsNullOrEmpty(ParentOID))
                    {
                        var parentTOrganizeEntity = _ITOrganizeBll.FindEntityByGet(Guid.Parse(ParentOID));
                        TOrganize.IDN = parentTOrganizeEntity.IDN != null ? parentTOrganizeEntity.IDN : null;
                        TOrganize.RootOrgOID = parentTOrganizeEntity.RootOrgOID;
                    }
                }
                // These form fields overwrite the entity on both create and edit. ParentId comes
                // from the posted form, not from ParentOID.
                TOrganize.ParentId = formT.ParentId;
                TOrganize.OrgName = formT.OrgName;
                TOrganize.OrganizeType = formT.OrganizeType;
                TOrganize.OrganizeCode = formT.OrganizeCode;
                TOrganize.OrganizeLevel = formT.OrganizeLevel;
                TOrganize.CompanyID = formT.CompanyID;
                // Both flags, and IsTemp/IsValid/Enable below, are set to fixed values on every
                // save, whatever the form posted.
                TOrganize.TOrganize_Flag = true;
                TOrganize.TOrganize_ActiveFlag = true;
                // Create stamps CreateTime and CreateUserId. Edit stamps only EditDate and
                // EditUserId, so the original creator and time stay in place.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    TOrganize.CreateTime = DateTime.Now;
                    TOrganize.CreateUserId = CurrentUserId;
                }
                else
                {
                    TOrganize.EditDate = DateTime.Now;
                    TOrganize.EditUserId = CurrentUserId;
                }
                TOrganize.IsTemp = false;
                TOrganize.IsValid = true;
                TOrganize.Enable = true;
                
                // The organisation is saved before its extension so the extension's foreign key
                // refers to a stored row.
                _ITOrganizeBll.SaveOrUpdate(TOrganize);


                var TOrganizeExt = new TOrganizeExt();
                //如果不存在与之相应的TOrganizeExt
                JqGridParam jq = new JqGridParam();
                // A fresh JqGridParam is used only because the lookup needs one by ref. A count
                // below one means no extension exists yet, so a new one is built. Otherwise the
                // existing one is updated.
                if (_ITOrganizeExtBll.FindListByForeignKeys(ref jq, TOrganize.TOrganizeOID.ToString()).Count < 1)
                {
                    TOrganizeExt.TOrganizeExtOID = Guid.NewGuid();
                    TOrganizeExt.TOrganize_Fk = TOrganize.TOrganizeOID;
                    // Each text field gets "" when the form value is null or empty, so new
                    // extension rows never store null in these columns.
                    TOrganizeExt.TOrganizeExtDESC = string.IsNullOrEmpty(formT2.TOrganizeExtDESC) ? "" : formT2.TOrganizeExtDESC;
                    TOrganizeExt.TelephoneNO = string.IsNullOrEmpty(formT2.TelephoneNO) ? "" : formT2.TelephoneNO;
                    TOrganizeExt.Fax = string.IsNullOrEmpty(formT2.Fax) ? "" : formT2.Fax;
                    TOrganizeExt.EMail = string.IsNullOrEmpty(formT2.EMail) ? "" : formT2.EMail;
                    TOrganizeExt.WEBAddress = string.IsNullOrEmpty(formT2.WEBAddress) ? "" : formT2.WEBAddress;
                    TOrganizeExt.Address = string.IsNullOrEmpty(formT2.Address) ? "" : formT2.Address;
                    TOrganizeExt.PostCode = string.IsNullOrEmpty(formT2.PostCode) ? "" : formT2.PostCode;
                    TOrganizeExt.Contacter = string.IsNullOrEmpty(formT2.Contacter) ? "" : formT2.Contacter;
                    TOrganizeExt.VorgType = string.IsNullOrEmpty(formT2.VorgType) ? "" : formT2.VorgType;
                    TOrganizeExt.AreaCode = string.IsNullOrEmpty(formT2.AreaCode) ? "" : formT2.AreaCode;
                    TOrganizeExt.TradeType = string.IsNullOrEmpty(formT2.TradeType) ? "" : formT2.TradeType;
                    TOrganizeExt.ORGStyle = string.IsNullOrEmpty(formT2.ORGStyle) ? "" : formT2.ORGStyle;
                    TOrganizeExt.ORGKind = string.IsNullOrEmpty(formT2.ORGKind) ? "" : formT2.ORGKind;
                    TOrganizeExt.JuridicalPerson = string.IsNullOrEmpty(formT2.JuridicalPerson) ? "" : formT2.JuridicalPerson;
                    TOrganizeExt.LiscenseNO = string.IsNullOrEmpty(formT2.LiscenseNO) ? "" : formT2.LiscenseNO;
                    TOrganizeExt.EnrollAddr = string.IsNullOrEmpty(formT2.EnrollAddr) ? "" : formT2.EnrollAddr;
                    TOrganizeExt.BankName = string.IsNullOrEmpty(formT2.BankName) ? "" : formT2.BankName;
                    TOrganizeExt.BankAccountNO = string.IsNullOrEmpty(formT2.BankAccountNO) ? "" : formT2.BankAccountNO;
                    TOrganizeExt.TaxNO = string.IsNullOrEmpty(formT2.TaxNO) ? "" : formT2.TaxNO;
                    TOrganizeExt.TaxRate = string.IsNullOrEmpty(formT2.TaxRate) ? "" : formT2.TaxRate;
                    TOrganizeExt.InvoiceHeader = string.IsNullOrEmpty(formT2.InvoiceHeader) ? "" : formT2.InvoiceHeader;
                    TOrganizeExt.MoneyType = string.IsNullOrEmpty(formT2.MoneyType) ? "" : formT2.MoneyType;
                    TOrganizeExt.ForeignName = string.IsNullOrEmpty(formT2.ForeignName) ? "" : formT2.ForeignName;
                    TOrganizeExt.SubjectNO = string.IsNullOrEmpty(formT2.SubjectNO) ? "" : formT2.SubjectNO;
                    TOrganizeExt.CreditClass = string.IsNullOrEmpty(formT2.CreditClass) ? "" : formT2.CreditClass;
                    TOrganizeExt.CreditMax = string.IsNullOrEmpty(formT2.BankAccountNO) ? 0M : formT2.BankAccountNO.ToDecimal();
                    // A new extension gets both the Sys_ creator/time pair and the general
                    // CreateTime/CreateUserId pair, all stamped with the same user and the current
                    // time.
                    TOrganizeExt.Sys_Creater = CurrentUserId;
                    TOrganizeExt.Sys_CreateTime = DateTime.Now;
                    TOrganizeExt.CreateTime = DateTime.Now;
                    TOrganizeExt.CreateUserId = CurrentUserId;
                    TOrganizeExt.IsTemp = false;
                    TOrganizeExt.IsValid = true;
                    // The same SaveOrUpdate call handles the new row here and the loaded row at
                    // 394.
                    _ITOrganizeExtBll.SaveOrUpdate(TOrganizeExt);
                }
                else
                {
                    //存在则会修改信息
                    TOrganizeExt = _ITOrganizeExtBll.FindListByForeignKeys(ref jq, TOrganize.TOrganizeOID.ToString()).First();
                    // The record edited is the first one returned by a second run of the same
                    // foreign-key query. Every field is overwritten, with "" for empty input, just
                    // as on create.
                    TOrganizeExt.TOrganizeExtDESC = string.IsNullOrEmpty(formT2.TOrganizeExtDESC) ? "" : formT2.TOrganizeExtDESC;
                    TOrganizeExt.TelephoneNO = string.IsNullOrEmpty(formT2.TelephoneNO) ? "" : formT2.TelephoneNO;
                    TOrganizeExt.Fax = string.IsNullOrEmpty(formT2.Fax) ? "" : formT2.Fax;
                    TOrganizeExt.EMail = string.IsNullOrEmpty(formT2.EMail) ? "" : formT2.EMail;
                    TOrganizeExt.WEBAddress = string.IsNullOrEmpty(formT2.WEBAddress) ? "" : formT2.WEBAddress;
                    TOrganizeExt.Address = string.IsNullOrEmpty(formT2.Address) ? "" : formT2.Address;
                    TOrganizeExt.PostCode = string.IsNullOrEmpty(formT2.PostCode) ? "" : formT2.PostCode;
                    TOrganizeExt.Contacter = string.IsNullOrEmpty(formT2.Contacter) ? "" : formT2.Contacter;
                    TOrganizeExt.VorgType = string.IsNullOrEmpty(formT2.VorgType) ? "" : formT2.VorgType;
                    TOrganizeExt.AreaCode = string.IsNullOrEmpty(formT2.AreaCode) ? "" : formT2.AreaCode;
                    TOrganizeExt.TradeType = string.IsNullOrEmpty(formT2.TradeType) ? "" : formT2.TradeType;
                    TOrganizeExt.ORGStyle = string.IsNullOrEmpty(formT2.ORGStyle) ? "" : formT2.ORGStyle;
                    TOrganizeExt.ORGKind = string.IsNullOrEmpty(formT2.ORGKind) ? "" : formT2.ORGKind;
                    TOrganizeExt.JuridicalPerson = string.IsNullOrEmpty(formT2.JuridicalPerson) ? "" : formT2.JuridicalPerson;
                    TOrganizeExt.LiscenseNO = string.IsNullOrEmpty(formT2.LiscenseNO) ? "" : formT2.LiscenseNO;
                    TOrganizeExt.EnrollAddr = string.IsNullOrEmpty(formT2.EnrollAddr) ? "" : formT2.EnrollAddr;
                    TOrganizeExt.BankName = string.IsNullOrEmpty(formT2.BankName) ? "" : formT2.BankName;
                    TOrganizeExt.BankAccountNO = string.IsNullOrEmpty(formT2.BankAccountNO) ? "" : formT2.BankAccountNO;
                    TOrganizeExt.TaxNO = string.IsNullOrEmpty(formT2.TaxNO) ? "" : formT2.TaxNO;
                    TOrganizeExt.TaxRate = string.IsNullOrEmpty(formT2.TaxRate) ? "" : formT2.TaxRate;
                    TOrganizeExt.InvoiceHeader = string.IsNullOrEmpty(formT2.InvoiceHeader) ? "" : formT2.InvoiceHeader;
                    TOrganizeExt.MoneyType = string.IsNullOrEmpty(formT2.MoneyType) ? "" : formT2.MoneyType;
                    TOrganizeExt.ForeignName = string.IsNullOrEmpty(formT2.ForeignName) ? "" : formT2.ForeignName;
                    TOrganizeExt.SubjectNO = string.IsNullOrEmpty(formT2.SubjectNO) ? "" : formT2.SubjectNO;
                    TOrganizeExt.CreditClass = string.IsNullOrEmpty(formT2.CreditClass) ? "" : formT2.CreditClass;
                    TOrganizeExt.CreditMax = string.IsNullOrEmpty(formT2.BankAccountNO) ? 0M : formT2.BankAccountNO.ToDecimal();
                    // Edit stamps only EditDate and EditUserId on the extension and leaves its
                    // creation fields as they were.
                    TOrganizeExt.EditDate = DateTime.Now;
                    TOrganizeExt.EditUserId = CurrentUserId;
                    TOrganizeExt.IsTemp = false;
                    TOrganizeExt.IsValid = true;
                    _ITOrganizeExtBll.SaveOrUpdate(TOrganizeExt);
                }

                // Success is reported with Code "1" and either 新增成功。 or 编辑成功。, depending on
                // whether KeyValue was empty.
                var json = new JsonMessage { Success = true, Code = "1", Message = newOrUpdateMsg };
                return Content(json.ToString());

            }
            catch (Exception ex)
            {
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }

        }
        /// <summary>
        /// 　描述：删除
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                var DeleteFalg = true;
                string DeleteMsg = "删除失败。";
                // KeyValues is a comma-separated list of GUID strings. For example, "a,b" becomes
                // two ids that are deleted one after the other.
                var the = KeyValues.Split(',');
                foreach (var t in the)
                {
                    DeleteMsg = "有被引用的地方，不能删除。";
                }
                if (DeleteFalg)
                {
                    foreach (var t in the)
                    {
                        // Each id is parsed and deleted on its own. If a parse or delete throws
                        // partway through, the ids before it stay deleted and the catch returns
                        // Success false.
                        _ITOrganizeBll.Delete(Guid.Parse(t));
                    }
                    DeleteMsg = "删除成功。";
                }
                // Reaching this line always gives Success true. Only the message text changes with
                // DeleteFalg.
                var json = new JsonMessage { Success = true, Code = "1", Message = DeleteMsg };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }
        #endregion
        #region 其他操作
        public ActionResult InputName(Guid id)
        {
            // The id is passed to the view only through ViewBag.Id. The view gets no model.
            ViewBag.Id = id;

            return View();
        }

        [HttpPost]
        public ActionResult Branch(Guid key, String name)
        {
            try
            {
                // The split is fully handled by the service, which receives the current user id.
                // Success returns an empty message, and any exception becomes a Success false
                // message.
                _ITOrganizeBll.Branch(key, name, CurrentUserId);
                var json = new JsonMessage { Success = true, Code = "1", Message = "" };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }

        [HttpPost]
        public ActionResult Merge(Guid id)
        {
            try
            {
                // Merge also goes fully to the service, with the same success and failure JSON
                // shape as Branch.
                _ITOrganizeBll.Merge(id);
                var json = new JsonMessage { Success = true, Code = "1", Message = "" };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }
        #endregion

        #region Uploadify 文件上传

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                Thread.Sleep(1000);

                var strMsg = "";

                // A missing file, an empty file name or a zero-length upload gets a 404 and not a
                // JSON error.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }

                var fileGuid = CommonHelper.GetGuid;
                var fileSize = Filedata.ContentLength;
                var fileExtension = Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper.IsServerScript rejects also get a 404, and that
                // check runs before anything is written to disk.
                if (CommonHelper.IsServerScript(fileExtension)) return HttpNotFound();
                // The stored name is a new GUID plus the original extension. For example,
                // "report.pdf" becomes "<guid>.pdf", so client file names never decide the path on
                // disk.
                var saveName = fileGuid + fileExtension;
                var session = DateTime.Now.ToString("yyyyMMdd");

                // The per-user folder segment is the fixed text "userid". Uploads are therefore
                // grouped only by the yyyyMMdd day folder.
                var userName = "userid";
                var uploadDir = string.Format("~/Upload/File/{0}/{1}/", userName, session);
                var res = uploadDir + saveName;

                // Server.MapPath turns the app-relative ~/ path into a physical path.
                // CreateDirectory then makes any missing folders and does nothing when they
                // already exist.
                var saveFullPath = Server.MapPath(res);
                var fileDir = Path.GetDirectoryName(saveFullPath);

                Directory.CreateDirectory(fileDir);
                // An existing file at the same path is never overwritten. The GUID name makes such
                // a clash unlikely.
                if (!System.IO.File.Exists(saveFullPath))
                {
                    Filedata.SaveAs(saveFullPath);
                }
                // isSuccess holds strMsg, which is still "" on every path that reaches this line.
                // The client gets the GUID, the relative path, the original name, the byte size as
                // text and the extension.
                var bllResult = new
                {
                    isSuccess = strMsg,
                    resultValue = new
                    {
                        FileId = fileGuid,
                        FolderId = FolderId,
                        FileName = Filedata.FileName,
                        RelaPath = res,
                        FileSize = fileSize.ToString(),
                        FileType = fileExtension,
                        TDocumentOID = "",
                        SavName = "",
                        IsTemp = ""

                    }
                };
                var jsonMes = JsonHelper.ToJson(bllResult);
                return Content(jsonMes);
            }
            catch (Exception ex)
            {
                // Failures return the bare exception message as plain content, not the JsonMessage
                // shape used by the other write actions.
                return Content(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 描述：获取Grid的List
        /// </summary>
        /// <returns></returns>
        public ActionResult IDNListJsonForDdl(JqGridParam jqgridparam, string keywords, string TIDNOID)
        {
            IList<TIDN> list = new List<TIDN>();
            // TIDN keys are integers, so Int32.Parse is used here and a non-numeric TIDNOID
            // throws. Without an id, the lookup is a paged keyword search.
            if (TIDNOID != null && TIDNOID != "")
                list = _ITIDNBll.FindListById(Int32.Parse(TIDNOID));
            else
                list = _ITIDNBll.FindListByKeyWords(ref jqgridparam, keywords);
            var queryData = list.Select(entity => new
            {
                id = entity.TIDNOID,
                text = entity.OrganizeName,
                value = entity.TIDNOID,
                name = entity.OrganizeName
            });
            return Content(JsonHelper.ToJson(queryData));
        }

        /// <summary>
        /// 描述：获取树数据
        /// </summary>
        /// <returns></returns>
        public ActionResult TreeJson(string SelectedOrg, string OrgTypes, string Cascade = "1")
        {
            // SelectedOrg is a comma-separated GUID list used in non-cascade mode. OrgTypes is a
            // comma-separated list of OrganizeType values. An empty input leaves each list null.
            var selected = string.IsNullOrEmpty(SelectedOrg) ? null : SelectedOrg.Split(',').Select(Guid.Parse).ToList();
            var types = string.IsNullOrEmpty(OrgTypes) ? null : OrgTypes?.Split(',').ToList();
            var data = new List<TOrganize>();
            // In cascade mode, the result is the subtree under SelectedOrg, or under the user's
            // company when it is empty. Here SelectedOrg must be a single GUID, because the whole
            // string goes to Guid.Parse.
            if (Cascade == "1")
            {
                data = _ITOrganizeBll.GetTOrganizeChildNodeTree(String.IsNullOrEmpty(SelectedOrg) ? CurrentLoginUser.CompanyID : Guid.Parse(SelectedOrg)).ToList();
            }
            else
            {
                // Without cascade: explicit ids first. Otherwise the given types, limited to the
                // user's IDN and company. Otherwise every organisation. All three branches load
                // everything and filter in memory.
                if (selected?.Any() == true)
                    data = _ITOrganizeBll.FindAll().Where(i => selected.Contains(i.TOrganizeOID)).ToList();
                else if (types?.Any() == true)
                    data = _ITOrganizeBll.FindAll().Where(i => types.Contains(i.OrganizeType)).Where(i => i.IDN.TIDNOID == CurrentLoginUser.IDN).Where(i => i.CompanyID == CurrentLoginUser.CompanyID).ToList();
                else
                    data = _ITOrganizeBll.FindAll().ToList();
            }
            //如果是顶层机构
            if (_ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID).ParentId.IsEmptyGuid())
            {
                // When the user's company organisation has an empty parent GUID, the result chosen
                // above is replaced with every organisation. The earlier filtering therefore only
                // affects users whose company has a parent.
                data = _ITOrganizeBll.FindAll().ToList();
            }


            // Nodes are added in OrderNo order. hasChildren only looks at the returned set, so a
            // node whose children were filtered out shows as a leaf. Each node scans the whole
            // list.
            var treeList = new List<TreeJsonEntity>();
            foreach (var item in data.OrderBy(i => i.OrderNo))
            {
                var tOrganizeOID = item.TOrganizeOID;
                var hasChildren = data.FindAll(t => t.ParentId == tOrganizeOID).Any();
                var tree = new TreeJsonEntity();
                tree.id = tOrganizeOID.ToString();
                tree.text = item.OrgName;
                tree.value = item.TOrganizeOID.ToString();
                // Every node is sent expanded, fully loaded and with a checkbox, so the client
                // never asks for children lazily.
                tree.isexpand = true;
                tree.complete = true;
                tree.showcheck = true;
                tree.hasChildren = hasChildren;
                // parentId is the parent GUID as text. TreeToJson uses it to rebuild the hierarchy
                // from this flat list.
                tree.parentId = item.ParentId.ToString();
                treeList.Add(tree);
            }
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(treeList));
        }

        //该方法送给Json方法唯一的参数一般都是当前用户的CompanyID或者是ID ，具体与业务相关。
        public Guid FindCurrentDW(Guid companyid)
        {
            // Returns the id of the first organisation in the given company with OrganizeType "2"
            // and OrganizeCode "1", or Guid.Empty when none matches. The value is used as a
            // subtree root at 645.
            IList<TOrganize> list = new List<TOrganize>();
            var pArray = new string[] { TOrganize.PropertyNameCompanyID, TOrganize.PropertyNameOrganizeType, TOrganize.PropertyNameOrganizeCode };
            var vArray = new string[] { companyid.ToString(), "2", "1" };
            var oArray = new string[] { "=", "=", "=" };
            list = _ITOrganizeBll.FindListByPropertyHql(pArray, vArray, oArray,"");
            if (list != null && list.Count > 0)
                return list.First().TOrganizeOID;
            else
                return Guid.Empty;
        }

        /// <summary>
        /// 描述：获取树数据
        /// </summary>
        /// <returns></returns>
        public ActionResult TreeJsonForSelectPerson(string SelectedOrg, string OrgTypes, string Cascade = "1")
        {
            var selected = string.IsNullOrEmpty(SelectedOrg) ? null : SelectedOrg.Split(',').Select(Guid.Parse).ToList();
            var types = string.IsNullOrEmpty(OrgTypes) ? null : OrgTypes?.Split(',').ToList();
            var data = new List<TOrganize>();
            // Cascade mode chooses by the raw OrgTypes text. "1" gives the company subtree, "2"
            // gives the subtree under FindCurrentDW, and empty gives all organisations. Any other
            // value, such as "1,2", leaves the list empty and gives an empty tree.
            if (Cascade == "1")
            {
                if (OrgTypes == "1")
                {
                    data = _ITOrganizeBll.GetTOrganizeChildNodeTree(String.IsNullOrEmpty(SelectedOrg) ? CurrentLoginUser.CompanyID : Guid.Parse(SelectedOrg)).ToList();
                }
                else if (OrgTypes == "2")
                {                  
                    // An explicit SelectedOrg always wins over the FindCurrentDW root, and it must
                    // be one GUID.
                    data = _ITOrganizeBll.GetTOrganizeChildNodeTree(String.IsNullOrEmpty(SelectedOrg) ? FindCurrentDW(CurrentLoginUser.CompanyID) : Guid.Parse(SelectedOrg)).ToList();                          
                }
                else if(string.IsNullOrEmpty(OrgTypes)) 
                {
                    data = _ITOrganizeBll.FindAll().ToList();
                }
            }
            else
            {
                // The non-cascade rules match TreeJson. Unlike TreeJson, no top-level override
                // follows, so the filtered set is what gets returned.
                if (selected?.Any() == true)
                    data = _ITOrganizeBll.FindAll().Where(i => selected.Contains(i.TOrganizeOID)).ToList();
                else if (types?.Any() == true)
                    data = _ITOrganizeBll.FindAll().Where(i => types.Contains(i.OrganizeType)).Where(i => i.IDN.TIDNOID == CurrentLoginUser.IDN).Where(i => i.CompanyID == CurrentLoginUser.CompanyID).ToList();
                else
                    data = _ITOrganizeBll.FindAll().ToList();

            }
            // Same node building as TreeJson: OrderNo order, hasChildren checked within the
            // returned set, and every node expanded with a checkbox.
            var treeList = new List<TreeJsonEntity>();            
            foreach (var item in data.OrderBy(i => i.OrderNo))
            {
                var tOrganizeOID = item.TOrganizeOID;
                var hasChildren = data.FindAll(t => t.ParentId == tOrganizeOID).Any();
                var tree = new TreeJsonEntity();
                tree.id = tOrganizeOID.ToString();
                tree.text = item.OrgName;
                tree.value = item.TOrganizeOID.ToString();
                tree.isexpand = true;
                tree.complete = true;
                tree.showcheck = true;
                tree.hasChildren = hasChildren;
                tree.parentId = item.ParentId.ToString();
                treeList.Add(tree);
            }
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(treeList));
        }
        /// <summary>
        /// 描述：获取树数据
        /// </summary>
        /// <returns></returns>
        public ActionResult TreeJsonForSystem(string OrgTypes)
        {
            var data = new List<TOrganize>();
            // One condition, OrganizeType equal to the whole OrgTypes string, with no company or
            // IDN limit. A comma list is treated as one value, not split.
            var pArray1 = new string[] { TOrganize.PropertyNameOrganizeType };
            var vArray1 = new string[] { OrgTypes };
            var expArray1 = new string[] { "=" };
            data = _ITOrganizeBll.FindListByPropertyHql(pArray1, vArray1, expArray1, "").ToList();


            // The tree is built the same way as in the other tree actions, so parents outside the
            // matched type leave their children without a parent in the output.
            var treeList = new List<TreeJsonEntity>();
            foreach (var item in data.OrderBy(i => i.OrderNo))
            {
                var tOrganizeOID = item.TOrganizeOID;
                var hasChildren = data.FindAll(t => t.ParentId == tOrganizeOID).Any();
                var tree = new TreeJsonEntity();
                tree.id = tOrganizeOID.ToString();
                tree.text = item.OrgName;
                tree.value = item.TOrganizeOID.ToString();
                tree.isexpand = true;
                tree.complete = true;
                tree.showcheck = true;
                tree.hasChildren = hasChildren;
                tree.parentId = item.ParentId.ToString();
                treeList.Add(tree);
            }
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(treeList));
        }
        /// <summary>
        /// 描述：获取TreeGrid的List
        /// </summary>
        /// <returns></returns>
        public ActionResult TreeGridListJson(string tOrganizeOID)
        {
            // With no id the response is an empty string, not a JSON object. Otherwise the root's
            // subtree is wrapped as {"rows":[...]} for a tree grid.
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(tOrganizeOID))
            {
                var ListData = _ITOrganizeBll.GetTOrganizeChildNodeTree(Guid.Parse(tOrganizeOID)).ToList();
                sb.Append("{ \"rows\": [");
                // Starting at -1 makes the root level 0 after the first increment inside
                // TreeGridJson. first=true makes the first pass match the root by its own id.
                sb.Append(TreeGridJson(ListData, -1, tOrganizeOID.ToString(), true));
                sb.Append("]}");
            }
            return Content(sb.ToString());
        }


        /// <summary>
        /// 描述：按照tOrganizeOID获取整梯
        /// </summary>
        /// <param name="ListData"></param>
        /// <param name="ParentId"></param>
        /// <returns></returns>
        public string TreeGridJson(List<TOrganize> ListData, int index, string ParentId = "00000000-0000-0000-0000-000000000000", bool first = true)
        {
            // Recursive pre-order writer. On the first call it selects the node whose own id is
            // ParentId. Each later call selects the nodes whose ParentId matches it. The output
            // for a node is followed at once by its descendants.
            StringBuilder sb = new StringBuilder();
            List<TOrganize> data = new List<TOrganize>();
            if (first)
            {
                data = ListData.FindAll(t => t.TOrganizeOID == Guid.Parse(ParentId));
                // first is cleared before the loop and passed into each recursive call. Only the
                // top call matches by id, and every deeper call matches by parent.
                first = false;
            }
            else
            {
                data = ListData.FindAll(t => t.ParentId == Guid.Parse(ParentId));
            }

            if (data.Count > 0)
            {
                // index grows once per non-empty level, so depth follows recursion. For example,
                // the root is level 0, its children 1 and grandchildren 2.
                index++;
            }
            foreach (var entity in data)
            {
                var JsonData = new
                {
                    TOrganizeOID = entity.TOrganizeOID,
                    OrgName = entity.OrgName,
                    ParentId = entity.ParentId,
                    OrganizeType = entity.OrganizeType,
                    OrganizeCode = entity.OrganizeCode,
                    RootOrgOID = entity.RootOrgOID,
                    TOrganize_Flag = entity.TOrganize_Flag,
                    TOrganize_ActiveFlag = entity.TOrganize_ActiveFlag,
                    OrganizeLevel = entity.OrganizeLevel,
                    EditDate = entity.EditDate,
                    CreateTime = entity.CreateTime,
                    CreateUserId = entity.CreateUserId,
                    EditUserId = entity.EditUserId,
                    EditContent = entity.EditContent,
                    IsTemp = entity.IsTemp,
                    IsChecked = entity.IsChecked,
                    IsValid = entity.IsValid,
                    DelFlag = entity.DelFlag,
                    OrderNo = entity.OrderNo,
                    IsFlowEnd = entity.IsFlowEnd,
                    Enable = entity.Enable,
                    TIDNOID = entity.IDN != null ? entity.IDN.TIDNOID : 0,
                    IDNName = entity.IDN != null ? entity.IDN.OrganizeName : ""
                };
                var strJson = JsonHelper.ToJson(JsonData);
                // Each Insert goes at position 1, right after the opening brace, pushing earlier
                // inserts to the right. The final key order is rgt, lft, expanded, isLeaf, level,
                // OrgName, then the serialised fields. The name is JavaScript-string encoded here.
                strJson = strJson.Insert(1, "\"" + TOrganize.PropertyNameOrgName + "\":\"" + HttpUtility.JavaScriptStringEncode(entity.OrgName) + "\",");
                strJson = strJson.Insert(1, "\"level\":" + index + ",");
                // isLeaf checks the whole list for any item whose parent is this node.
                // bool.ToString gives "True"/"False", which is lowercased into a JSON literal.
                strJson = strJson.Insert(1, "\"isLeaf\":" + (ListData.Count(t => t.ParentId == entity.TOrganizeOID)==0).ToString().ToLower() + ",");
                strJson = strJson.Insert(1, "\"expanded\":true,");
                // lft counts up from 1 and rgt down from 1000000, one step per node written. For
                // example, the first node gets 1/1000000 and the second 2/999999, in pre-order.
                // Both are fields, so values carry over between calls on the same instance.
                strJson = strJson.Insert(1, "\"lft\":" + (lft++) + ",");
                strJson = strJson.Insert(1, "\"rgt\":" + (rgt--) + ",");

                sb.Append(strJson);
                // The child output is appended right after its parent object, which gives the flat
                // pre-order list that tree grids read.
                sb.Append(TreeGridJson(ListData, index, entity.TOrganizeOID.ToString(), first));
            }
            // Objects are appended with no separator. Replacing every "}{" with "},{" adds the
            // commas the rows array needs.
            return sb.ToString().Replace("}{", "},{");
        }
        /// <summary>
        /// Counter fields shared by every TreeGridJson call on this controller instance. They are
        /// never reset here.
        /// </summary>
        private int lft = 1;
        private int rgt = 1000000;

        /// <summary>
        /// 描述：获取组织结构树数据
        /// </summary>
        /// <returns></returns>
        public ActionResult OrgChartTreeJson(string tOrganizeOID = "00000000-0000-0000-0000-000000000000",string tBranchOid= "00000000-0000-0000-0000-000000000000")
        {
            //根节点组织          
            var firstArray1 = new string[] { TOrganize.PropertyNameTOrganizeOID };
            // The root is looked up by TOrganizeOID equal to tOrganizeOID. Each defaulted
            // parameter is the empty GUID text.
            var firstArray2 = new string[] { tOrganizeOID };
            var firstArray3 = new string[] { "=" };
            var firstNode = new TOrganize();
            // When a branch id is given, the match is kept only if its id also equals tBranchOid.
            // The query has already limited the result to tOrganizeOID, so a node is found only
            // when the two ids are equal.
            if (tBranchOid== "00000000-0000-0000-0000-000000000000"|| string.IsNullOrEmpty(tBranchOid))
            {
                firstNode = _ITOrganizeBll.FindListByPropertyHql(firstArray1, firstArray2, firstArray3,"").FirstOrDefault();
            }
            else//如果指定了支部
            {
                 firstNode = _ITOrganizeBll.FindListByPropertyHql(firstArray1, firstArray2, firstArray3, "").Where(
                     e=>e.TOrganizeOID==Guid.Parse(tBranchOid)
                    ).ToList().FirstOrDefault();
            }


            // firstNode is used without a null check, so no match gives a NullReferenceException
            // here.
            var ListData = _ITOrganizeBll.GetTOrganizeChildNodeTree(firstNode.TOrganizeOID).ToList();
            // Children are looked up by tOrganizeOID as text. Their objects come back
            // concatenated, and 823 adds the commas, including those between userrole entries.
            var children = OrgChartChildrenNode(tOrganizeOID, ListData);

            children = children.ToString().Replace("}{", "},{");

            var org = _ITOrganizeBll.FindEntityByGet(Guid.Parse(tOrganizeOID));
            // The root object holds only id, name and the children array. Both values are inserted
            // as they are.
            var json = "{\"id\":\"" + org.TOrganizeOID + "\",\"name\":\"" + org.OrgName + "\", \"children\":[" + children + "]}";


            return Content(json);
        }

        /// <summary>
        /// 描述：按照tOrganizeOID获取整梯
        /// </summary>
        /// <param name="ListData"></param>
        /// <param name="tOrganizeOID"></param>
        /// <returns></returns>
        public string OrgChartChildrenNode(string tOrganizeOID, List<TOrganize> ListData)
        {
            // For each call, the whole flat list is scanned for items whose ParentId text equals
            // tOrganizeOID. Guid.ToString gives lowercase hyphenated text, so an id written in
            // another format matches nothing.
            StringBuilder sb = new StringBuilder();
            foreach (var item in ListData)
            {
                if (item.ParentId.ToString() == tOrganizeOID)
                {

                    var childrenhtml = "";


                    // Nodes with children get name, title, userrole and a recursive children
                    // array. Leaves get userrole and title but no children key. Both kinds call
                    // FindCommitteeAndMemberList twice.
                    if (OrgChartHasChildren(item.TOrganizeOID.ToString(), ListData))
                    {
                        // title is 支部委员： followed by the committee list count and 名. For example,
                        // three mappings give 支部委员：3名.
                        childrenhtml = childrenhtml + "{\"id\":\"" + item.TOrganizeOID + "\",\"name\":\"" + item.OrgName +
                                       "\",\"title\":\"支部委员：" + _ITRoleUserMapBll.FindCommitteeAndMemberList(
                                           item.TOrganizeOID.ToString()).Count
                                       + "名\",\"userrole\":[" +
                                       GetUserRole(
                                           _ITRoleUserMapBll.FindCommitteeAndMemberList(item.TOrganizeOID.ToString())
                                               .ToList()) +
                                       "],\"children\":[" + OrgChartChildrenNode(
                                           item.TOrganizeOID.ToString(), ListData) + "]}";
                        sb.Append(childrenhtml);

                    }
                    else
                    {
                        childrenhtml = childrenhtml + "{\"id\":\"" + item.TOrganizeOID + "\",\"name\":\"" + item.OrgName +
                                       "\",\"userrole\":[" +
                                       GetUserRole(
                                           _ITRoleUserMapBll.FindCommitteeAndMemberList(item.TOrganizeOID.ToString())
                                               .ToList()) + "],\"title\":\"支部委员：" + _ITRoleUserMapBll.FindCommitteeAndMemberList(
                                           item.TOrganizeOID.ToString()).Count
                                       + "名\"}";
                        sb.Append(childrenhtml);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 检查子节点是否存在子节点
        /// </summary>
        /// <param name="tOrganizeOID"></param>
        /// <param name="ListData"></param>
        /// <returns></returns>
        public bool OrgChartHasChildren(string tOrganizeOID, List<TOrganize> ListData)
        {
            bool result = false;
            // True when any item in the list names tOrganizeOID, as text, as its parent. The same
            // lowercase GUID text rule as at 840 applies.
            result = ListData.Any(i => i.ParentId.ToString() == tOrganizeOID);
            return result;

        }

        /// <summary>
        /// 描述：获取组织结构树数据
        /// </summary>
        /// <returns></returns>
        public ActionResult OrgChartMobileTreeJson(string tOrganizeOID = "00000000-0000-0000-0000-000000000000")
        {
            // Here the argument is used as a parent id. The start node is the first organisation
            // whose ParentId equals it, so the default empty GUID picks the first parentless
            // organisation.
            var roldid = tOrganizeOID;

            //根节点组织          
            var firstArray1 = new string[] { TOrganize.PropertyNameParentId }; //只查找从根部开始的节点
            var firstArray2 = new string[] { roldid };
            var firstArray3 = new string[] { "=" };
            var firstNode = _ITOrganizeBll.FindListByPropertyHql(firstArray1, firstArray2, firstArray3, "").FirstOrDefault();
            // With no matching organisation, firstNode is null and this line throws a
            // NullReferenceException.
            var ListData = _ITOrganizeBll.GetTOrganizeChildNodeTree(firstNode.TOrganizeOID).ToList();
            
                // Only the start node's children are written, not the start node itself. The
                // client gets an array of its direct children, each with its own descendants.
                var children = OrgChartMobileChildrenNode(firstNode.TOrganizeOID.ToString(), ListData);

                // The concatenated objects are wrapped in brackets, and the replace on the next
                // line adds commas between neighbours at every depth.
                children = children.Insert(0, "[");
                children = children.Insert(children.Length, "]");
                string json = children.ToString().Replace("}{", "},{");
                return Content(json);
            
        }


        public string OrgChartMobileChildrenNode(string tOrganizeOID, List<TOrganize> ListData)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in ListData)
            {
                if (item.ParentId.ToString() == tOrganizeOID)
                {

                    var childrenhtml = "";


                    if (OrgChartMobileHasChildren(item.TOrganizeOID.ToString(), ListData))
                    {
                        // Each node carries text, orgid and pid. Nodes with children get a nested
                        // nodes array from recursion, and leaves get "leafnode":true.
                        childrenhtml = childrenhtml + "{\"text\":\"" + item.OrgName + "\",\"orgid\":\"" + item.TOrganizeOID + "\",\"pid\":\"" + item.ParentId + "\",\"nodes\":[" +
                                       OrgChartMobileChildrenNode(item.TOrganizeOID.ToString(), ListData) + "]}";
                        sb.Append(childrenhtml);

                    }
                    else
                    {
                        childrenhtml = childrenhtml + "{\"text\":\"" + item.OrgName + "\",\"orgid\":\"" + item.TOrganizeOID + "\",\"pid\":\"" + item.ParentId + "\",\"leafnode\":true}";
                        sb.Append(childrenhtml);
                    }
                }

            }
            return sb.ToString();
        }

        /// <summary>
        /// 检查子节点是否存在子节点
        /// </summary>
        /// <param name="tOrganizeOID"></param>
        /// <param name="ListData"></param>
        /// <returns></returns>
        public bool OrgChartMobileHasChildren(string tOrganizeOID, List<TOrganize> ListData)
        {
            bool result = false;
            // Same rule as OrgChartHasChildren: any item whose ParentId text equals the id counts
            // as a child.
            result = ListData.Any(i => i.ParentId.ToString() == tOrganizeOID);
            return result;

        }

        /// <summary>
        /// 描述：得到字符串  1：书记
        /// </summary>
        /// <param name="urlist"></param>
        /// <returns></returns>
        public string GetUserRole(List<TRoleUserMap> urlist)
        {
            // An empty list gives "", which leaves an empty userrole array in the org chart.
            if (urlist.Count() == 0)
            {
                return "";
            }
            var result = "";
            foreach (var item in urlist)
            {
                result += "{";
                // Each mapping becomes its own one-key object, with its list position as the key.
                // For example, two mappings give {"0":"R:U"}{"1":"R:U"}, and OrgChartTreeJson
                // later adds the comma between them.
                result = result + "\"" + urlist.IndexOf(item) + "\":";
                // Each entry needs two more lookups, one for the role name and one for the user
                // name, both by the ids in the mapping.
                result = result + "\"" + _ITRoleBll.FindEntityByGet(item.TRole_Fk.TRoleOID).TRoleName + ":" + _ITUserBll.FindEntityByGet(item.TUser_Fk.TUserOID).UserName + "\"";
                result += "}";

            }
            return result;
        }

        /// <summary>
        /// 描述：查询组织基本信息
        /// </summary>
        /// <param name="TOrganizeOID"></param>
        /// <returns></returns>
        public ActionResult GetOrgPeopleInfo(string TOrganizeOID)
        {
            // The committee-and-member mappings give each person's id, name, role name and
            // picture.
            var urlist = _ITRoleUserMapBll.FindCommitteeAndMemberList(TOrganizeOID);
            var queryData = urlist.Select(entity => new
            {
                userid = entity.TUser_Fk.TUserOID,
                username = entity.TUser_Fk.UserName,
                rolename = entity.TRole_Fk.TRoleName,
                pic = entity.TUser_Fk.Pic
            });
            // userCount counts every user whose PartyBranch_FK equals the id, which is a separate
            // query from the committee list above.
            var usercount = _ITUserBll.FindListByPropertyHql(new string[] { TUser.PropertyNamePartyBranch_FK }, new string[] { TOrganizeOID }, new string[] { "=" }, "").Count();
            var res = "{\"userCount\":" + usercount + ", \"data\":" + JsonHelper.ToJson(queryData) + " }";
            // The body is put together by hand around the serialised data, and unlike most actions
            // here it sets the application/json content type explicitly.
            return Content(res, "application/json");
        }

        #region 其他操作

        /// <summary>
        /// 描述：得到选择人员的视图
        /// </summary>
        /// <returns></returns>
        public ActionResult SelectPerson()
        {
            // This action and the ones below only return the view named after the action, with no
            // model and no data access.
            return View();
        }

        public ActionResult ListForDocNum()
        {
            return View();
        }

        /// <summary>
        /// 描述：得到选择组织机构的视图
        /// </summary>
        /// <returns></returns>
        public ActionResult SelectOrg()
        {
            return View();
        }

        public ActionResult SelectOrgRback()
        {
            return View();
        }

        /// <summary>
        /// 描述：得到选择组织机构树状列表嵌套的视图
        /// </summary>
        /// <returns></returns>
        public ActionResult ListTreeParty()
        {
            return View();
        }

        /// <summary>
        /// 描述：得到选择组织机构树状列表嵌套的视图
        /// </summary>
        /// <returns></returns>
        public ActionResult ListTreePartyMember()
        {
            return View();
        }

        /// <summary>
        /// 描述：得到选择组织机构树状列表嵌套的视图
        /// </summary>
        /// <returns></returns>
        public ActionResult ListTreePartyCommittee()
        {
            return View();
        }

        /// <summary>
        /// 描述：查看详细，来自后台使用
        /// </summary>
        /// <returns></returns>
        public ActionResult ListTreeForBackground()
        {
            return View();
        }

        #endregion

        /// <summary>
        /// 描述：统计各种类型的支部的数量
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisBranchTypeNumber()
        {
            // Four counters sit in fixed positions 0 to 3, and their total is sent with them.
            Int32[] ListData = new int[4];
            Int32 sumNumber = 0;
            IList<TOrganize> ListData1 = new List<TOrganize>();
            IList<TOrganize> ListData2 = new List<TOrganize>();
            IList<TOrganize> ListData3 = new List<TOrganize>();
            IList<TOrganize> ListData4 = new List<TOrganize>();
            //如果是联网用户
            var _org = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
            // A company organisation with an empty parent GUID gets counts across all companies,
            // shown by the empty last argument. Any other company passes its own id to limit each
            // count.
            if (_org.ParentId.IsEmptyGuid())
            {
                // The first three queries differ only in their second argument, "1", "2" and "3".
                // The fourth passes "2" in the third position with the first two empty.
                ListData1 = _ITOrganizeBll.FindOrgsByOrganizeType("2", "1", "", "");
                ListData2 = _ITOrganizeBll.FindOrgsByOrganizeType("2", "2", "", "");
                ListData3 = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", "");
                ListData4 = _ITOrganizeBll.FindOrgsByOrganizeType("", "", "2", "");
            }
            else
            {
                ListData1 = _ITOrganizeBll.FindOrgsByOrganizeType("2", "1", "", CurrentLoginUser.CompanyID.ToString());
                ListData2 = _ITOrganizeBll.FindOrgsByOrganizeType("2", "2", "", CurrentLoginUser.CompanyID.ToString());
                ListData3 = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", CurrentLoginUser.CompanyID.ToString());
                ListData4 = _ITOrganizeBll.FindOrgsByOrganizeType("", "", "2", CurrentLoginUser.CompanyID.ToString());
            }

            ListData[0] = ListData1.Count;
            ListData[1] = ListData2.Count;
            ListData[2] = ListData3.Count;
            ListData[3] = ListData4.Count;
            // For example, counts 3, 5, 2 and 1 give sum 11 and numberdetail [3,5,2,1].
            for (var a = 0; a < ListData.Length; a++)
            {
                sumNumber = sumNumber + ListData[a];
            }
            var JsonData = new
            {
                sum = sumNumber,
                numberdetail = ListData
            };
            var json = JsonHelper.ToJson(JsonData);
            return Content(json);
        }

        /// <summary>
        /// 描述：统计支部下的党员情况
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisPartyNumberInBranch()
        {
            IList<TOrganize> ListData = new List<TOrganize>();
            var _org = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
            // The same top-level rule as AnalysisBranchTypeNumber decides whether the "2","3"
            // search is limited to the user's company.
            if (_org.ParentId.IsEmptyGuid())
            {
                ListData = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", "");
            }
            else
            {
                ListData = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", CurrentLoginUser.CompanyID.ToString());
            }


            // Three parallel arrays share one index, so branchname[a], branchid[a] and
            // numberdetail[a] all describe the same organisation.
            string[] branchname = new string[ListData.Count];
            string[] branchid = new string[ListData.Count];
            Int32[] ListData1 = new Int32[ListData.Count];
            Int32 SumNum = 0;
            for (var a = 0; a < ListData.Count; a++)
            {
                branchname[a] = ListData[a].OrgName;
                branchid[a] = ListData[a].TOrganizeOID.ToString();
                // Each organisation's id goes in the second argument of FindBranchPartyMembers.
                // For example, counts 4 and 6 give sum 10.
                ListData1[a] = _ITUserBll.FindBranchPartyMembers("", ListData[a].TOrganizeOID.ToString()).Count;
                SumNum = SumNum + ListData1[a];
            }
            var JsonData = new
            {
                branchname = branchname,
                branchid = branchid,
                numberdetail = ListData1,
                sum = SumNum
            };
            var json = JsonHelper.ToJson(JsonData);
            return Content(json);
        }


        /// <summary>
        /// 描述：统计支部下的党员情况
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisPartyNumberForAll()
        {
            IList<TOrganize> ListData = new List<TOrganize>();
            // No company limit is applied here. The search uses "1" and "1" in the first and third
            // positions and an empty company argument.
            ListData = _ITOrganizeBll.FindOrgsByOrganizeType("1", "", "1", "");
            string[] branchname = new string[ListData.Count];
            string[] branchid = new string[ListData.Count];
            Int32[] ListData1 = new Int32[ListData.Count];
            Int32 SumNum = 0;
            for (var a = 0; a < ListData.Count; a++)
            {
                branchname[a] = ListData[a].OrgName;
                branchid[a] = ListData[a].TOrganizeOID.ToString();
                // Here the organisation id goes in the first argument of FindBranchPartyMembers,
                // the opposite position to AnalysisPartyNumberInBranch.
                ListData1[a] = _ITUserBll.FindBranchPartyMembers(branchid[a], "").Count;
                SumNum = SumNum + ListData1[a];
            }
            var JsonData = new
            {
                branchname = branchname,
                branchid = branchid,
                numberdetail = ListData1,
                sum = SumNum
            };
            var json = JsonHelper.ToJson(JsonData);
            return Content(json);
        }


        /// <summary>
        /// 获取单位下面的支部信息
        /// </summary>
        /// <returns></returns>
        public ActionResult GetCompanyPartyBranck()
        {

            // Two conditions, OrganizeType "2" and OrganizeCode "1", with no company limit,
            // ordered by OrderNo. Only id and text are returned for each match.
            var pArray = new string[] { TOrganize.PropertyNameOrganizeType, TOrganize.PropertyNameOrganizeCode };
            var vArray = new string[] { "2", "1" };
            var oArray = new string[] { "=", "=" };
            IList<TOrganize> list = _ITOrganizeBll.FindListByPropertyHql(pArray, vArray, oArray, "OrderNo");
            var queryData = list.Select(entity => new
            {
                id = entity.TOrganizeOID,
                text = entity.OrgName
            });
            return Content(JsonHelper.ToJson(queryData));
        }
    }
}
