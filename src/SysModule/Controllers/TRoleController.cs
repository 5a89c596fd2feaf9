/*
 * Serves role administration over HTTP: grid, tree and dropdown JSON for roles, form handlers that
 * create or edit roles, bulk deletion, and editors for the users and entity activities linked to a
 * role. Each action reads request values, calls the BLL service properties, shapes the entities
 * into anonymous objects and returns the serialized text through Content, or returns a view. Most
 * add paths save the TRole first and then a TOrgRoleMap pointing to it, so the mapping always
 * refers to a stored role. The save, delete and assignment actions catch exceptions and answer
 * with a JsonMessage whose Code is "1" or "-1". TreeGridJson keeps running numbers in the lft and
 * rgt fields across its recursive calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Text;
using System.IO;


namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// Actions are grouped by output: JSON list builders first, then the Submit* handlers that
    /// write roles and their organization mappings, then deletion, upload, the user and activity
    /// assignment editors, and the plain view actions at the end.
    /// </summary>
    public class TRoleController : PublicController
    {
        /// <summary>
        /// Service objects that the actions call. They are public settable properties and nothing
        /// in this class assigns them, so they must be set before an action runs, otherwise the
        /// first call through one throws NullReferenceException.
        /// </summary>
        public ITRoleBll _ITRoleBll { get; set; }
        public ITIDNBll _ITIDNBll { get; set; }
        public ITRoleEntityMapBll _ITRoleEntityMapBll { get; set; }
        public ITEntityActivityBll _ITEntityActivityBll { get; set; }
        public ITRoleUserMapBll _ITRoleUserMapBll { get; set; }
        public ITOrgRoleMapBll _ITOrgRoleMapBll { get; set; }
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary>
        /// WebGrid列表：通过角色类型和机构类型的查询
        /// </summary>
        /// <param name="jqgridparam">JqgridParam对象</param>
        /// <param name="keywords">角色名称拼音简写，用于查询</param>        
        /// <param name="IDN">IDN</param>
        /// <param name="roleTypeCode">角色类型</param>
        /// <param name="roleType">角色分类</param>
        /// <returns>WebGrid列表Json</returns>
        public ActionResult ListRolesByRoleTypeCode(JqGridParam jqgridparam, string keywords, string IDN, string roleTypeCode, string roleType)
        {
            var starTime = CommonHelper.TimerStart();
            // The grid sends the projected column name IDNName as its sort index, but TRole has no
            // such property, so it is rewritten to the association path IDN.OrganizeName before
            // the query builds its ordering. The null check lets requests with no sort column pass
            // unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "IDNName")
            {
                jqgridparam.sidx = "IDN.OrganizeName";
            }
            // jqgridparam goes in by ref so the BLL can write the paging figures back into it;
            // total, page and records read below come from this call.
            IList<TRole> entitys = _ITRoleBll.FindListByRoleTypeCode(ref jqgridparam, keywords, IDN, roleTypeCode, roleType);

            // The query is deferred, so the rows, and the CompanyName lookup for each row, are
            // produced only when JsonHelper.ToJson enumerates res. An empty CompanyID yields ""
            // with no lookup, and a null IDN yields IDNOID 0 and IDNName "". Example: 20 rows of
            // which 15 have a CompanyID cause 15 FindEntityByGet calls during serialization.
            var res = from entity in entitys
                      select new
                      {
                          TRoleOID = entity.TRoleOID,
                          TRoleName = entity.TRoleName,
                          RoleCode = entity.RoleCode,
                          OrderNo = entity.OrderNo,
                          ParentId = entity.ParentId,
                          RoleType = entity.RoleType,
                          RoleDesc = entity.RoleDesc,
                          ClassLevel = entity.ClassLevel,
                          IsMainRole = entity.IsMainRole,
                          Sys_Creater = entity.Sys_Creater,
                          TRole_Flag = entity.TRole_Flag,
                          TRole_ActiveFlag = entity.TRole_ActiveFlag,
                          RoleLevel = entity.RoleLevel,
                          CreateUserId = entity.CreateUserId,
                          EditUserId = entity.EditUserId,
                          EditContent = entity.EditContent,
                          IsTemp = entity.IsTemp,
                          IsChecked = entity.IsChecked,
                          IsValid = entity.IsValid,
                          DelFlag = entity.DelFlag,
                          IsFlowEnd = entity.IsFlowEnd,
                          Enable = entity.Enable,
                          IsFlowFlag = entity.IsFlowFlag,
                          IDNOID = (entity.IDN == null) ? 0 : entity.IDN.TIDNOID,
                          IDNName = (entity.IDN == null) ? "" : entity.IDN.OrganizeName,
                          CompanyOID = entity.CompanyID,
                          CompanyName = entity.CompanyID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName,
                      };
            // CommonHelper.TimerEnd runs while this object is built, which is before serialization
            // enumerates res, so costtime covers the BLL query but not the per-row organization
            // lookups.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(starTime),
                rows = res,
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// WebGrid列表
        /// </summary>
        /// <param name="jqgridparam">JqgridParam对象</param>
        /// <param name="keywords">角色名称拼音简写，用于查询</param>        
        /// <param name="IDN">IDN</param>
        /// <param name="tRoleOID">父角色</param>
        /// <returns>WebGrid列表Json</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string IDN, string tRoleOID)
        {
            var starTime = CommonHelper.TimerStart();
            // Same sort-index rewrite as in ListRolesByRoleTypeCode, so sorting by the IDN column
            // works here too.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "IDNName")
            {
                jqgridparam.sidx = "IDN.OrganizeName";
            }
            // The filter uses only keywords and IDN; the BLL fills the paging figures in
            // jqgridparam.
            IList<TRole> entitys = _ITRoleBll.FindListByForeignKeys(ref jqgridparam, keywords, IDN);

            // Deferred like the other grid queries, and each row can trigger up to four lookups:
            // creator and editor names through _ITUserBll, organization and company names through
            // _ITOrganizeBll, each skipped when its Guid is empty. Nullable dates become
            // "yyyy-MM-dd HH:mm:ss" with the invariant culture, so a time of 14:05:09 always
            // prints as "14:05:09" whatever the server culture, and a missing date becomes "".
            var res = from entity in entitys
                      select new
                      {
                          CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                          EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                          TRoleOID = entity.TRoleOID,
                          TRoleName = entity.TRoleName,
                          RoleCode = entity.RoleCode,
                          OrderNo = entity.OrderNo,
                          ParentId = entity.ParentId,
                          RoleType = entity.RoleType,
                          RoleDesc = entity.RoleDesc,
                          ClassLevel = entity.ClassLevel,
                          IsMainRole = entity.IsMainRole,
                          Sys_Creater = entity.Sys_Creater,
                          Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                          TRole_Flag = entity.TRole_Flag,
                          TRole_ActiveFlag = entity.TRole_ActiveFlag,
                          RoleLevel = entity.RoleLevel,
                          EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                          CreateTime = entity.CreateTime.HasValue ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                          CreateUserId = entity.CreateUserId,
                          EditUserId = entity.EditUserId,
                          EditContent = entity.EditContent,
                          IsTemp = entity.IsTemp,
                          IsChecked = entity.IsChecked,
                          IsValid = entity.IsValid,
                          DelFlag = entity.DelFlag,
                          IsFlowEnd = entity.IsFlowEnd,
                          Enable = entity.Enable,
                          IsFlowFlag = entity.IsFlowFlag,
                          IDNOID = (entity.IDN == null) ? 0 : entity.IDN.TIDNOID,
                          IDNName = (entity.IDN == null) ? "" : entity.IDN.OrganizeName,
                          OrganizeOID = entity.OrganizeID,
                          OrganizeName = entity.OrganizeID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.OrganizeID).OrgName,
                          CompanyOID = entity.CompanyID,
                          CompanyName = entity.CompanyID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName
                      };
            // costtime is taken before the rows are enumerated, so the per-row lookups above are
            // not included in it.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(starTime),
                rows = res,
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// WebGrid角色列表（含所属机构）
        /// </summary>
        /// <param name="jqgridparam">JqgridParam对象</param>
        /// <param name="keywords">角色名称拼音简写，用于查询</param>        
        /// <param name="IDN">IDN</param>
        /// <param name="tRoleOID">父角色</param>
        /// <returns>WebGrid列表Json</returns>
        public ActionResult ListRoleJsonForGrid(JqGridParam jqgridparam, string keywords, string IDN, string tRoleOID)
        {
            var starTime = CommonHelper.TimerStart();
            // Same rewrite of the IDNName sort column to the IDN.OrganizeName path.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "IDNName")
            {
                jqgridparam.sidx = "IDN.OrganizeName";
            }
            IList<TRole> entitys = _ITRoleBll.FindListByForeignKeys(ref jqgridparam, keywords, IDN);

            // Same row shape as ListJsonForGrid without OrganizeOID and OrganizeName, so each row
            // needs at most three lookups: creator, editor and company.
            var res = from entity in entitys
                      select new
                      {
                          CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                          EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                          TRoleOID = entity.TRoleOID,
                          TRoleName = entity.TRoleName,
                          RoleCode = entity.RoleCode,
                          OrderNo = entity.OrderNo,
                          ParentId = entity.ParentId,
                          RoleType = entity.RoleType,
                          RoleDesc = entity.RoleDesc,
                          ClassLevel = entity.ClassLevel,
                          IsMainRole = entity.IsMainRole,
                          Sys_Creater = entity.Sys_Creater,
                          Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                          TRole_Flag = entity.TRole_Flag,
                          TRole_ActiveFlag = entity.TRole_ActiveFlag,
                          RoleLevel = entity.RoleLevel,
                          EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                          CreateTime = entity.CreateTime.HasValue ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                          CreateUserId = entity.CreateUserId,
                          EditUserId = entity.EditUserId,
                          EditContent = entity.EditContent,
                          IsTemp = entity.IsTemp,
                          IsChecked = entity.IsChecked,
                          IsValid = entity.IsValid,
                          DelFlag = entity.DelFlag,
                          IsFlowEnd = entity.IsFlowEnd,
                          Enable = entity.Enable,
                          IsFlowFlag = entity.IsFlowFlag,
                          IDNOID = (entity.IDN == null) ? 0 : entity.IDN.TIDNOID,
                          IDNName = (entity.IDN == null) ? "" : entity.IDN.OrganizeName,
                          CompanyOID = entity.CompanyID,
                          CompanyName = entity.CompanyID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName
                      };
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(starTime),
                rows = res,
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取角色树型菜单JSON
        /// </summary>
        /// <returns>Json</returns>
        public ActionResult TreeJson()
        {
            // names, values and operators are parallel arrays. Position i of each forms one
            // condition, for example CompanyID = value, so all three must keep the same length and
            // order.
            string[] names = { TRole.PropertyNameCompanyID, TRole.PropertyNameRoleTypeCode, TRole.PropertyNameRoleType };
            string[] values = { "", "2", "0" };
            // A super admin keeps the empty company value; any other user is limited to the
            // CompanyID of the logged-in user, which is written into values[0].
            if (_ITRoleBll.isSuperAdmin(CurrentUserId.ToString()))
            {
                values[0] = "";
            }
            else
            {
                values[0] = CurrentLoginUser.CompanyID.ToString();
            }
            string[] operators = { "=", "=", "=" };
            // Sorting by OrderNo ASC fixes the sibling order in the tree, and ToList gives the
            // List needed for FindAll below.
            List<TRole> entitys = _ITRoleBll.FindListByPropertyHql(names, values, operators, "OrderNo ASC").ToList();
            //显示的节点（一level一级）
            List<TreeJsonEntity> tree = new List<TreeJsonEntity>();
            foreach (TRole entity in entitys)
            {
                Guid tRoleOID = entity.TRoleOID;
                bool hasChildren = false;
                // Each role scans the whole list for children, so n roles cost n×n comparisons.
                // Only children inside this filtered list count. Example: with A, then B and C
                // whose ParentId is A, A gets hasChildren true and B and C get false.
                var tempList = entitys.FindAll(t => t.ParentId == tRoleOID);
                if (tempList.Count > 0)
                {
                    hasChildren = true;
                }
                TreeJsonEntity tree1 = new TreeJsonEntity();
                tree1.id = tRoleOID.ToString();
                tree1.text = entity.TRoleName;
                tree1.value = entity.TRoleOID.ToString();
                // Every node is sent expanded, complete and with a checkbox. Only hasChildren and
                // the ids differ from node to node.
                tree1.isexpand = true;
                tree1.complete = true;
                tree1.showcheck = true;
                tree1.hasChildren = hasChildren;
                // The list stays flat here. Each node only carries its parent's id as text, and
                // TreeJson.TreeToJson receives the whole list at once.
                tree1.parentId = entity.ParentId.ToString();
                tree.Add(tree1);
            }
            return Content(ZalraRen.Utility.TreeJson.TreeToJson(tree));
        }
        /// <summary>
        /// 树表格角色表格
        /// </summary>
        /// <param name="tRoleOID">角色主键</param>
        /// <returns>角色表格Json</returns>
        public ActionResult TreeGridListJson(string tRoleOID)
        {
            StringBuilder sb = new StringBuilder();
            // With no role id the response body is an empty string, not an empty {"rows":[]}
            // object.
            if (!string.IsNullOrEmpty(tRoleOID))
            {
                // Guid.Parse throws FormatException for a malformed id, and nothing in this action
                // catches it.
                List<TRole> listData = _ITRoleBll.GetTRoleChildNodeTree(Guid.Parse(tRoleOID), null).ToList();
                sb.Append("{ \"rows\": [");
                // The start index -1 and the default first=true make the selected role the first
                // row at level 0, followed by its descendants.
                sb.Append(TreeGridJson(listData, -1, tRoleOID.ToString()));
                sb.Append("]}");
            }
            return Content(sb.ToString());
        }

        /// <summary>
        /// 树表格角色表格
        /// </summary>
        /// <param name="ListData">角色集合</param>
        /// <param name="index">级数标示（表格展开功能使用）</param>
        /// <param name="ParentId">父节点</param>
        /// <param name="first">是否第一层</param>
        /// <returns>角色表格Json </returns>
        public string TreeGridJson(List<TRole> ListData, int index, string ParentId = "00000000-0000-0000-0000-000000000000", bool first = true)
        {
            // Each call emits the rows for one level and recurses into each row's children. It
            // returns them as adjacent JSON objects without the surrounding brackets, which
            // TreeGridListJson adds.
            var entitys = new List<TRole>();
            StringBuilder sb = new StringBuilder();
            //获取树形结构列表
            if (first)
            {
                // The first call selects the start node itself by its own id. first is then set to
                // false and passed down, so every deeper call selects the children of ParentId.
                // The Guid is parsed again for each element compared, and a malformed ParentId
                // throws here.
                entitys = ListData.FindAll(t => t.TRoleOID == Guid.Parse(ParentId));
                first = false;
            }
            else
            {
                entitys = ListData.FindAll(t => t.ParentId == Guid.Parse(ParentId));
            }
            if (entitys.Count > 0)
            {
                // The level rises only when this call found rows. Example: the root call turns -1
                // into 0, its children's call turns 0 into 1, and grandchildren get 2.
                index = index + 1;
            }
            // Rows are written in pre-order: each row is followed at once by its whole subtree
            // (see the recursive call at the end of the loop), so descendants always follow their
            // ancestor in the output.
            foreach (TRole entity in entitys)
            {
                //申明匿名类拼接成树形数据
                var expandoObject = new
                {
                    TRoleOID = entity.TRoleOID,
                    TRoleName = entity.TRoleName,
                    RoleCode = entity.RoleCode,
                    OrderNo = entity.OrderNo,
                    ParentId = entity.ParentId,
                    RoleType = entity.RoleType,
                    RoleDesc = entity.RoleDesc,
                    ClassLevel = entity.ClassLevel,
                    OrganizeID = entity.OrganizeID,
                    IsMainRole = entity.IsMainRole,
                    Sys_Creater = entity.Sys_Creater,
                    Sys_CreateTime = entity.Sys_CreateTime,
                    TRole_Flag = entity.TRole_Flag,
                    TRole_ActiveFlag = entity.TRole_ActiveFlag,
                    CompanyID = entity.CompanyID,
                    RoleLevel = entity.RoleLevel,
                    EditDate = entity.EditDate,
                    CreateTime = entity.CreateTime,
                    CreateUserId = entity.CreateUserId,
                    EditUserId = entity.EditUserId,
                    EditContent = entity.EditContent,
                    IsTemp = entity.IsTemp,
                    IsChecked = entity.IsChecked,
                    IsValid = entity.IsValid,
                    DelFlag = entity.DelFlag,
                    IsFlowEnd = entity.IsFlowEnd,
                    Enable = entity.Enable,
                    IsFlowFlag = entity.IsFlowFlag,
                    IDNOID = (entity.IDN == null) ? 0 : entity.IDN.TIDNOID,
                    IDNName = (entity.IDN == null) ? "" : entity.IDN.OrganizeName

                };
                // The entity is serialized first, and the extra grid keys are spliced into the
                // resulting text.
                string strJson = JsonHelper.ToJson(expandoObject);
                //name首字符大写，与表格列名对应
                strJson = strJson.Insert(1, "\"" + TRole.PropertyNameTRoleName + "\":\"" + HttpUtility.JavaScriptStringEncode(entity.TRoleName) + "\",");
                strJson = strJson.Insert(1, $"\"level\":{index},");
                // Children are counted across all of ListData for each row. bool.ToString gives
                // "True" or "False", and ToLower turns it into a JSON literal true or false.
                strJson = strJson.Insert(1, $"\"isLeaf\":{(ListData.Count(t => t.ParentId == entity.TRoleOID) == 0).ToString().ToLower()},");
                strJson = strJson.Insert(1, "\"expanded\":true,");
                // lft is post-incremented and rgt post-decremented, so in pre-order the first row
                // gets lft 1 and rgt 1000000, the second lft 2 and rgt 999999, and so on.
                strJson = strJson.Insert(1, $"\"lft\":{lft++},");
                strJson = strJson.Insert(1, $"\"rgt\":{rgt--},");
                sb.Append(strJson);
                // The subtree text goes right after its parent row, which keeps the pre-order
                // layout.
                sb.Append(TreeGridJson(ListData, index, entity.TRoleOID.ToString(), first));
            }
            // Adjacent objects are joined with commas at every level. Example: A has children B
            // and C. The inner call returns "{B}{C}", which becomes "{B},{C}"; the outer buffer
            // "{A}{B},{C}" then becomes "{A},{B},{C}".
            return sb.ToString().Replace("}{", "},{");
        }

        /// <summary>
        /// Running counters for TreeGridJson. They are instance fields and TreeGridJson never
        /// resets them, so a second call on the same controller instance continues from where the
        /// last one stopped.
        /// </summary>
        private int lft = 1;
        private int rgt = 1000000;
        /// <summary>
        /// 下拉列表
        /// </summary>
        /// <param name="jqgridparam">JqgridParam对象</param>
        /// <param name="keywords">角色名称拼音简写，用于查询</param>        
        /// <param name="IDN">机构行政区划主键</param>
        /// <param name="TRoleOID">角色主键</param>
        /// <returns>下拉列表Json</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string IDN, string TRoleOID)
        {
            IList<TRole> entitys = new List<TRole>();
            // With a role id only that role is returned; otherwise the keyword and IDN search is
            // used. Guid.Parse throws for a malformed id, and this action does not catch it.
            if (TRoleOID != null && TRoleOID != "")
                entitys = _ITRoleBll.FindListById(Guid.Parse(TRoleOID));
            else
                entitys = _ITRoleBll.FindListByForeignKeys(ref jqgridparam, keywords, IDN);

            var res = from entity in entitys
                      select new
                      {
                          // id and name both carry the key, and text and value both carry the role
                          // name, so a client reading either pair gets the same data.
                          id = entity.TRoleOID,
                          text = entity.TRoleName,
                          name = entity.TRoleOID,
                          value = entity.TRoleName
                      };
            return Content(res.ToJson());
        }
        /// <summary>
        /// 获取当前登录用户对应的机构下的角色信息
        /// </summary>
        /// <returns></returns>
        public ActionResult ListOrgRoleForDdl()
        {
            IList<TRole> entitys = new List<TRole>();

            // Selects roles with RoleTypeCode 2 and RoleType "1" inside the current user's IDN.
            // These are the values SubmitFormForOrgRoles writes for the roles it creates. An empty
            // ordering string is passed.
            string[] names = { TRole.PropertyNameRoleTypeCode, TRole.PropertyNameRoleType, TRole.PropertyNameIDN };
            string[] values = { "2", "1", CurrentLoginUser.IDN.ToString() };
            string[] operators = { "=", "=", "=" };
            entitys = _ITRoleBll.FindListByPropertyHql(names, values, operators, "");

            var res = from entity in entitys
                      select new
                      {
                          id = entity.TRoleOID,
                          text = entity.TRoleName,
                          name = entity.TRoleOID,
                          value = entity.TRoleName
                      };
            return Content(res.ToJson());
        }
        /// <summary>
        /// 获取实体JSON
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns>主键值Json</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A malformed KeyValue makes Guid.Parse throw, and the exception is not caught in this
            // action.
            TRole entity = _ITRoleBll.LoadFromId(Guid.Parse(KeyValue));
            //仅供该页面使用
            var entityExpand = new
            {
                CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                TRoleOID = entity.TRoleOID,
                TRoleName = entity.TRoleName,
                RoleCode = entity.RoleCode,
                OrderNo = entity.OrderNo,
                ParentId = entity.ParentId,
                RoleType = entity.RoleType,
                RoleDesc = entity.RoleDesc,
                ClassLevel = entity.ClassLevel,
                OrganizeOID = entity.OrganizeID,
                OrganizeName = entity.OrganizeID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.OrganizeID).OrgName,
                IsMainRole = entity.IsMainRole,
                Sys_Creater = entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                TRole_Flag = entity.TRole_Flag,
                TRole_ActiveFlag = entity.TRole_ActiveFlag,
                CompanyOID = entity.CompanyID,
                CompanyName = entity.CompanyID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName,
                RoleLevel = entity.RoleLevel,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                CreateTime = entity.CreateTime.HasValue ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Enable = entity.Enable,
                IsFlowFlag = entity.IsFlowFlag,
                RolePost = entity.RolePost,
                IDNOID = (entity.IDN == null) ? 0 : entity.IDN.TIDNOID,
                IDNName = (entity.IDN == null) ? "" : entity.IDN.OrganizeName
            };
            string strJson = JsonHelper.ToJson(entityExpand);
            return Content(strJson);
        }
        /// <summary>
        /// 保存表单数据
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <param name="IDN">IDN主键</param>
        /// <returns>保存表单数据Json</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, string ParentOID, TRole formT, string IDN)
        {
            try
            {
                TRole entity = new TRole();
                // The reply text is chosen from KeyValue alone: an empty string gives the add
                // text, and any other value gives the edit text.
                string strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing overwrites only the listed form fields. OrganizeID, CompanyID, IDN
                    // and ParentId keep their stored values.
                    entity = _ITRoleBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.TRoleName = formT.TRoleName;
                    entity.RoleCode = formT.RoleCode;
                    entity.RoleType = formT.RoleType;
                    entity.RoleDesc = formT.RoleDesc;
                    entity.ClassLevel = formT.ClassLevel;
                    entity.RoleLevel = formT.RoleLevel;
                    entity.IsMainRole = formT.IsMainRole;
                    _ITRoleBll.SaveOrUpdate(entity);
                    IList<TOrgRoleMap> rolemaps = new List<TOrgRoleMap>();
                    JqGridParam jqgridparam = new JqGridParam();
                    // The role's mapping is looked up under its stored OrganizeID. IsMainRole is
                    // copied to it only when exactly one mapping is found; with zero or several,
                    // no mapping is changed.
                    rolemaps = _ITOrgRoleMapBll.FindListByForeignKeys(ref jqgridparam, "", entity.OrganizeID.ToString(), entity.TRoleOID.ToString());
                    if (rolemaps.Count == 1)
                    {
                        rolemaps[0].IsMainRole = formT.IsMainRole;
                        _ITOrgRoleMapBll.SaveOrUpdate(rolemaps[0]);
                    }
                }
                else
                {
                    entity.TRoleOID = Guid.NewGuid();
                    TOrganize owner = new TOrganize();
                    // When an organization is chosen, the role takes that organization's IDN and
                    // uses its RootOrgOID as CompanyID. Otherwise owner stays the freshly
                    // constructed TOrganize, and that object is what the mapping below receives.
                    if (formT.OrganizeID != null && formT.OrganizeID != Guid.Empty)
                    {
                        entity.OrganizeID = formT.OrganizeID;
                        owner = _ITOrganizeBll.FindEntityByGet(formT.OrganizeID);
                        entity.IDN = owner.IDN;
                        entity.CompanyID = owner.RootOrgOID;
                    }
                    // new Guid(string) throws FormatException for a malformed ParentOID, and the
                    // catch block below turns that into a "-1" reply.
                    if (!string.IsNullOrEmpty(ParentOID))
                    {
                        entity.ParentId = new Guid(ParentOID);
                    }

                    entity.TRoleName = formT.TRoleName;
                    entity.RoleCode = formT.RoleCode;
                    entity.RoleType = formT.RoleType;
                    entity.RoleDesc = formT.RoleDesc;
                    entity.ClassLevel = formT.ClassLevel;
                    entity.IsMainRole = formT.IsMainRole;
                    // Roles from this form always get RoleTypeCode 2, the value that TreeJson
                    // filters on.
                    entity.RoleTypeCode = 2;
                    entity.Sys_Creater = CurrentUserId;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.TRole_Flag = true;
                    entity.TRole_ActiveFlag = true;
                    entity.RoleLevel = formT.RoleLevel;
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurrentUserId;
                    entity.IsTemp = false;
                    entity.IsValid = true;
                    entity.Enable = true;
                    // The role is saved before the mapping is built, so TRole_Fk refers to a
                    // stored role.
                    _ITRoleBll.SaveOrUpdate(entity);
                    TOrgRoleMap maps = new TOrgRoleMap();
                    maps.TOrgRoleMappOID = Guid.NewGuid();
                    maps.TOrganize_Fk = owner;
                    maps.TRole_Fk = entity;
                    maps.TOrgRoleMap_Flag = true;
                    maps.CreateTime = DateTime.Now;
                    maps.CreateUserId = CurrentUserId;
                    maps.IsMainRole = formT.IsMainRole;
                    maps.IsTemp = false;
                    maps.IsValid = true;
                    _ITOrgRoleMapBll.SaveOrUpdate(maps);
                }
                // Reached after either branch; the reply carries Code "1" and the text chosen at
                // the top.
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = strMsg;
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                // Any exception from parsing, lookups or saves ends here. Saves that already ran
                // in this request are not undone by this method.
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// 保存表单数据
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns>保存表单数据Json</returns>
        public ActionResult SubmitFormForOrgPost(string KeyValue, string ParentOID, TRole formT)
        {
            try
            {
                TRole entity = new TRole();
                // The reply text depends only on whether KeyValue is an empty string.
                string strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITRoleBll.LoadFromId(Guid.Parse(KeyValue));
                    IList<TOrgRoleMap> rolemaps = new List<TOrgRoleMap>();
                    JqGridParam jqgridparam = new JqGridParam();
                    // The mapping is found under the OrganizeID stored before this edit. The
                    // assignment further down overwrites OrganizeID, so moving that update above
                    // this lookup would search under the new organization.
                    rolemaps = _ITOrgRoleMapBll.FindListByForeignKeys(ref jqgridparam, "", entity.OrganizeID.ToString(), entity.TRoleOID.ToString());
                    // With exactly one mapping, it is moved to the organization chosen on the
                    // form. With zero or several, a new mapping is created instead.
                    if (rolemaps.Count == 1)
                    {
                        rolemaps[0].IsMainRole = formT.IsMainRole;
                        rolemaps[0].TOrganize_Fk = _ITOrganizeBll.FindEntityByGet(formT.OrganizeID);
                        _ITOrgRoleMapBll.SaveOrUpdate(rolemaps[0]);
                    }
                    else
                    {
                        TOrgRoleMap maps = new TOrgRoleMap();
                        maps.TOrgRoleMappOID = Guid.NewGuid();
                        maps.TOrganize_Fk = _ITOrganizeBll.FindEntityByGet(formT.OrganizeID);
                        maps.TRole_Fk = entity;
                        maps.IsMainRole = formT.IsMainRole;
                        maps.TOrgRoleMap_Flag = true;
                        maps.CreateTime = DateTime.Now;
                        // This mapping records CurrentLoginUser.TUserOID as creator, where the
                        // other paths use CurrentUserId.
                        maps.CreateUserId = CurrentLoginUser.TUserOID;
                        maps.IsTemp = false;
                        maps.IsValid = true;
                        _ITOrgRoleMapBll.SaveOrUpdate(maps);
                    }

                    // The role fields, including the new OrganizeID, are written only after the
                    // mapping step above.
                    entity.TRoleName = formT.TRoleName;
                    entity.RoleCode = formT.RoleCode;
                    entity.RolePost = formT.RolePost;
                    entity.RoleDesc = formT.RoleDesc;
                    entity.ClassLevel = formT.ClassLevel;
                    entity.RoleLevel = formT.RoleLevel;
                    entity.OrganizeID = formT.OrganizeID;
                    entity.IsMainRole = formT.IsMainRole;
                    _ITRoleBll.SaveOrUpdate(entity);
                }
                else
                {
                    entity.TRoleOID = Guid.NewGuid();
                    TOrganize owner = new TOrganize();
                    // Here CompanyID comes from the organization's CompanyID, where SubmitForm
                    // uses RootOrgOID.
                    if (formT.OrganizeID != null && formT.OrganizeID != Guid.Empty)
                    {
                        entity.OrganizeID = formT.OrganizeID;
                        owner = _ITOrganizeBll.FindEntityByGet(formT.OrganizeID);
                        entity.IDN = owner.IDN;
                        entity.CompanyID = owner.CompanyID;
                    }
                    if (!string.IsNullOrEmpty(ParentOID))
                    {
                        entity.ParentId = new Guid(ParentOID);
                    }

                    entity.TRoleName = formT.TRoleName;
                    entity.RoleCode = formT.RoleCode;
                    // Post roles created here always get RoleType "0" and RoleTypeCode 2.
                    entity.RoleType = "0";
                    entity.RoleDesc = formT.RoleDesc;
                    entity.ClassLevel = formT.ClassLevel;
                    entity.IsMainRole = formT.IsMainRole;
                    entity.RoleTypeCode = 2;
                    // RolePost is set only for a non-empty Guid, so an empty post on the form
                    // leaves the property as the new entity has it.
                    if (formT.RolePost != Guid.Empty)
                    {
                        entity.RolePost = formT.RolePost;
                    }
                    entity.Sys_Creater = CurrentUserId;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.TRole_Flag = true;
                    entity.TRole_ActiveFlag = true;
                    entity.RoleLevel = formT.RoleLevel;
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurrentUserId;
                    entity.IsTemp = false;
                    entity.IsValid = true;
                    entity.Enable = true;
                    _ITRoleBll.SaveOrUpdate(entity);
                    TOrgRoleMap maps = new TOrgRoleMap();
                    maps.TOrgRoleMappOID = Guid.NewGuid();
                    maps.TOrganize_Fk = owner;
                    maps.TRole_Fk = entity;
                    maps.TOrgRoleMap_Flag = true;
                    maps.CreateTime = DateTime.Now;
                    maps.CreateUserId = CurrentUserId;
                    maps.IsMainRole = formT.IsMainRole;
                    maps.IsTemp = false;
                    maps.IsValid = true;
                    _ITOrgRoleMapBll.SaveOrUpdate(maps);
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = strMsg;
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }
        /// <summary>
        /// 保存表单数据
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns>保存表单数据Json</returns>
        [HttpPost]
        public ActionResult SubmitFormForOrgRoles(string KeyValue, string ParentOID, TRole formT)
        {
            try
            {
                TRole entity = new TRole();
                string strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing touches only name, code, description and the two level fields.
                    // RoleType, company, IDN and the organization mapping stay as stored.
                    entity = _ITRoleBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.TRoleName = formT.TRoleName;
                    entity.RoleCode = formT.RoleCode;
                    entity.RoleDesc = formT.RoleDesc;
                    entity.ClassLevel = formT.ClassLevel;
                    entity.RoleLevel = formT.RoleLevel;
                    _ITRoleBll.SaveOrUpdate(entity);
                }
                else
                {
                    entity.TRoleOID = Guid.NewGuid();

                    entity.TRoleName = formT.TRoleName;
                    entity.RoleCode = formT.RoleCode;
                    // New organization roles get a fixed parent Guid. The system-role and
                    // relative-role add paths use the same value.
                    entity.ParentId = new Guid("00000000-0000-0000-0000-000000000001");
                    entity.RoleType = "1";
                    entity.RoleDesc = formT.RoleDesc;
                    entity.ClassLevel = formT.ClassLevel;
                    // Roles from this form are never main roles, and their mapping below is
                    // created with IsMainRole false as well.
                    entity.IsMainRole = false;
                    entity.RoleTypeCode = 2;
                    // Company and IDN come from the logged-in user, and the IDN entity is loaded
                    // through _ITIDNBll from CurrentLoginUser.IDN.
                    entity.CompanyID = CurrentLoginUser.CompanyID;
                    entity.IDN = _ITIDNBll.FindEntityByGet(CurrentLoginUser.IDN);
                    entity.Sys_Creater = CurrentUserId;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.TRole_Flag = true;
                    entity.TRole_ActiveFlag = true;
                    entity.RoleLevel = formT.RoleLevel;
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurrentUserId;
                    entity.IsTemp = false;
                    entity.IsValid = true;
                    entity.Enable = true;
                    _ITRoleBll.SaveOrUpdate(entity);
                    TOrgRoleMap maps = new TOrgRoleMap();
                    maps.TOrgRoleMappOID = Guid.NewGuid();
                    // The mapping points at the organization loaded by the user's CompanyID.
                    maps.TOrganize_Fk = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
                    maps.TRole_Fk = entity;
                    maps.TOrgRoleMap_Flag = true;
                    maps.CreateTime = DateTime.Now;
                    maps.CreateUserId = CurrentUserId;
                    maps.IsMainRole = false;
                    maps.IsTemp = false;
                    maps.IsValid = true;
                    _ITOrgRoleMapBll.SaveOrUpdate(maps);
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = strMsg;
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// 保存表单数据
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns>保存表单数据Json</returns>
        [HttpPost]
        public ActionResult SubmitFormForSystemRoles(string KeyValue, TRole formT)
        {
            try
            {
                TRole entity = new TRole();
                string strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITRoleBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.TRoleName = formT.TRoleName;
                    entity.RoleCode = formT.RoleCode;
                    // Every edit through this form clears RoleType to null, whatever the form
                    // sends.
                    entity.RoleType = null;
                    entity.RoleDesc = formT.RoleDesc;
                    entity.ClassLevel = formT.ClassLevel;
                    entity.RoleLevel = formT.RoleLevel;
                    _ITRoleBll.SaveOrUpdate(entity);
                }
                else
                {
                    // Looks for roles whose CompanyID equals the OrganizeID on the form and whose
                    // RoleTypeCode is "0".
                    string[] names = { TRole.PropertyNameCompanyID, TRole.PropertyNameRoleTypeCode };
                    string[] values = { formT.OrganizeID.ToString(), "0" };
                    string[] operators = { "=", "=" };
                    JqGridParam comParam = new JqGridParam();
                    var entitys = _ITRoleBll.FindListByPropertyHql(ref comParam, names, values, operators);
                    // When such a role exists, only the message text changes and nothing is saved.
                    // The reply still has Success true and Code "1", so the caller has to read the
                    // message to see that nothing was created.
                    if (entitys.Count > 0)
                    {
                        strMsg = "只能创建一个机构管理员角色，该机构已存在管理员";
                    }
                    else
                    {
                        entity.TRoleOID = Guid.NewGuid();
                        TOrganize owner = new TOrganize();
                        if (formT.OrganizeID != null && formT.OrganizeID != Guid.Empty)
                        {
                            entity.OrganizeID = formT.OrganizeID;
                            owner = _ITOrganizeBll.FindEntityByGet(formT.OrganizeID);
                            entity.IDN = owner.IDN;
                            entity.CompanyID = owner.RootOrgOID;
                        }
                        entity.ParentId = new Guid("00000000-0000-0000-0000-000000000001");
                        entity.TRoleName = formT.TRoleName;
                        entity.RoleCode = formT.RoleCode;
                        entity.RoleType = formT.RoleType;
                        entity.RoleDesc = formT.RoleDesc;
                        entity.ClassLevel = formT.ClassLevel;
                        entity.IsMainRole = formT.IsMainRole;
                        // This is the RoleTypeCode that the check above searches for on later
                        // requests.
                        entity.RoleTypeCode = 0;
                        entity.Sys_Creater = CurrentUserId;
                        entity.Sys_CreateTime = DateTime.Now;
                        entity.TRole_Flag = true;
                        entity.TRole_ActiveFlag = true;
                        entity.RoleLevel = formT.RoleLevel;
                        entity.CreateTime = DateTime.Now;
                        entity.CreateUserId = CurrentUserId;
                        entity.IsTemp = false;
                        entity.IsValid = true;
                        entity.Enable = true;
                        _ITRoleBll.SaveOrUpdate(entity);
                        TOrgRoleMap maps = new TOrgRoleMap();
                        maps.TOrgRoleMappOID = Guid.NewGuid();
                        maps.TOrganize_Fk = owner;
                        maps.TRole_Fk = entity;
                        maps.TOrgRoleMap_Flag = true;
                        maps.CreateTime = DateTime.Now;
                        maps.CreateUserId = CurrentUserId;
                        maps.IsMainRole = formT.IsMainRole;
                        maps.IsTemp = false;
                        maps.IsValid = true;
                        _ITOrgRoleMapBll.SaveOrUpdate(maps);
                    }
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = strMsg;
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }
        /// <summary>
        /// 保存表单数据
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <returns>保存表单数据Json</returns>
        [HttpPost]
        public ActionResult SubmitFormForRelativeRoles(string KeyValue, TRole formT)
        {
            try
            {
                TRole entity = new TRole();
                string strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing takes RoleType from the form, while the add branch below sets it to
                    // null.
                    entity = _ITRoleBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.TRoleName = formT.TRoleName;
                    entity.RoleCode = formT.RoleCode;
                    entity.RoleType = formT.RoleType;
                    entity.RoleDesc = formT.RoleDesc;
                    entity.ClassLevel = formT.ClassLevel;
                    entity.RoleLevel = formT.RoleLevel;
                    _ITRoleBll.SaveOrUpdate(entity);
                }
                else
                {
                    // The add path writes only the TRole with RoleTypeCode 1. It sets no
                    // organization, company or IDN and creates no TOrgRoleMap. Its workflow and
                    // state flags are set to false explicitly.
                    entity.TRoleOID = Guid.NewGuid();
                    entity.ParentId = new Guid("00000000-0000-0000-0000-000000000001");
                    entity.TRoleName = formT.TRoleName;
                    entity.RoleCode = formT.RoleCode;
                    entity.RoleType = null;
                    entity.RoleDesc = formT.RoleDesc;
                    entity.ClassLevel = formT.ClassLevel;
                    entity.RoleLevel = formT.RoleLevel;
                    entity.IsMainRole = false;
                    entity.RoleTypeCode = 1;
                    entity.Sys_Creater = CurrentUserId;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.TRole_Flag = true;
                    entity.TRole_ActiveFlag = true;
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurrentUserId;
                    entity.IsTemp = false;
                    entity.IsValid = true;
                    entity.Enable = true;
                    entity.IsChecked = false;
                    entity.DelFlag = false;
                    entity.IsFlowEnd = false;
                    entity.IsFlowFlag = false;
                    _ITRoleBll.SaveOrUpdate(entity);
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = strMsg;
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }
        /// <summary>
        /// 删除实体
        /// </summary>
        /// <param name="KeyValues">主键值，逗号连接</param>
        /// <returns>删除实体Json</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool canDel = true;
                string strMsg = "删除失败。";
                // Keys are comma separated, for example "k1,k2" gives two keys. A null KeyValues
                // throws here, and the catch block below answers with a "-1" reply.
                string[] arraykey = KeyValues.Split(',');

                foreach (string key in arraykey)
                {
                    strMsg = "有被引用的地方，不能删除。";
                }
                if (canDel)
                {
                    foreach (string key in arraykey)
                    {
                        // One JqGridParam is shared by the three lookups for this key.
                        JqGridParam jqgridparam = new JqGridParam();
                        IList<TOrgRoleMap> entitys1 = new List<TOrgRoleMap>();
                        // Organization mappings, user mappings and entity mappings are deleted
                        // before the role itself, so no mapping is left pointing at a deleted
                        // role.
                        entitys1 = _ITOrgRoleMapBll.FindListByFKTRole_FkKeys(ref jqgridparam, key);//部门角色
                        foreach (TOrgRoleMap entity1 in entitys1)
                        {
                            _ITOrgRoleMapBll.Delete(entity1);
                        }
                        IList<TRoleUserMap> entitys2 = new List<TRoleUserMap>();
                        entitys2 = _ITRoleUserMapBll.FindListByFKTRole_FkKeys(ref jqgridparam, key);//角色用户
                        foreach (TRoleUserMap entity2 in entitys2)
                        {
                            _ITRoleUserMapBll.Delete(entity2);
                        }
                        IList<TRoleEntityMap> entitys3 = new List<TRoleEntityMap>();
                        entitys3 = _ITRoleEntityMapBll.FindListByFKTRole_FkKeys(ref jqgridparam, key);//角色菜单
                        foreach (TRoleEntityMap entity3 in entitys3)
                        {
                            _ITRoleEntityMapBll.Delete(entity3);
                        }
                        // Guid.Parse throws for a malformed key, and the catch block below handles
                        // it.
                        _ITRoleBll.Delete(Guid.Parse(key));
                    }
                    // Set only after every key was processed without an exception.
                    strMsg = "删除成功。";
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = strMsg;
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                // Keys processed before the failure stay deleted; this method does nothing to
                // restore them.
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// 上传附件
        /// </summary>
        /// <param name="FolderId">文件夹ID</param>
        /// <returns>上传附件Json</returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Every upload waits one second on the request thread before any check runs.
                System.Threading.Thread.Sleep(1000);
                string msg = "";
                // A missing file, an empty file name or a zero-length body gets a 404 rather than
                // an error message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                // The stored file name is a new guid plus the original extension, so the client's
                // file name never becomes part of the path on disk.
                string guid = CommonHelper.GetGuid;
                long fileSize = Filedata.ContentLength;
                string fileExtension = Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper.IsServerScript reports as true are refused with a
                // 404 before anything is written.
                if (CommonHelper.IsServerScript(fileExtension))
                {
                    return HttpNotFound();
                }
                string localPart = DateTime.Now.ToString("yyyyMMdd");
                string localPath = "userid";
                // The path has a fixed "userid" folder and then a yyyyMMdd folder. Example:
                // "a.pdf" goes to ~/Upload/File/userid/<yyyyMMdd>/<guid>.pdf.
                string virtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", localPath, localPart, guid, fileExtension);
                string filePath = Server.MapPath(virtualPath);
                string folderPath = Path.GetDirectoryName(filePath);
                // Directory.CreateDirectory creates any missing intermediate folders and does
                // nothing when the folder already exists.
                Directory.CreateDirectory(folderPath);
                //保存文件
                if (!System.IO.File.Exists(filePath))
                {
                    Filedata.SaveAs(filePath);
                }
                // filePath in the reply is the virtual "~/" path, not the physical path. FolderId
                // is echoed back unchanged.
                var docData = new
                {
                    guid = guid,
                    fId = FolderId,
                    fileName = Filedata.FileName,
                    filePath = virtualPath,
                    fileSize = fileSize.ToString(),
                    fileExtension = fileExtension,
                    isAttr = "",
                    emergency = "",
                    fileType = "",
                };
                var jsonResult = new
                {
                    msg = msg,
                    data = docData
                };
                return Content(JsonHelper.ToJson(jsonResult));
            }
            catch (Exception ex)
            {
                // Errors return the bare exception message as plain text, not a JsonMessage.
                return Content(ex.Message);
            }
        }
        /// <summary>
        /// IDN下拉列表JSON
        /// </summary>
        /// <returns>Json</returns>
        public ActionResult IDNListJsonForDdl(JqGridParam jqgridparam, string keywords, string TIDNOID)
        {
            IList<TIDN> entitys = new List<TIDN>();
            // TIDNOID is parsed with int.Parse, so the IDN key is numeric. Non-numeric text
            // throws, and this action does not catch it.
            if (TIDNOID != null && TIDNOID != "")
                entitys = _ITIDNBll.FindListById(int.Parse(TIDNOID));
            else
                entitys = _ITIDNBll.FindListByKeyWords(ref jqgridparam, keywords);

            var res = from entity in entitys
                      select new
                      {
                          // Same id/text and name/value pairing as the role dropdowns, built from
                          // TIDNOID and OrganizeName.
                          id = entity.TIDNOID,
                          text = entity.OrganizeName,
                          name = entity.TIDNOID,
                          value = entity.OrganizeName
                      };
            return Content(res.ToJson());
        }

        /// <summary>
        /// 查询使用限制
        /// </summary>
        /// <param name="tRoleOID">角色主键</param>
        /// <returns>查询使用限制Json</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GetTEntityActivityJson(string tRoleOID)
        {
            // Lists the activities already linked to the role. GetTEntityActivityNoTypeJson
            // returns the remaining ones, so together they split all activities into assigned and
            // not assigned.
            JqGridParam jqgridparam = new JqGridParam();
            //根据ID获取对象
            IList<TRoleEntityMap> entitys = _ITRoleEntityMapBll.FindListByFKTRole_FkKeys(ref jqgridparam, tRoleOID);
            //仅供该页面使用
            var entityExpand = from entity in entitys
                               select new
                               {
                                   // TModule_Fk holds the TEntityActivity attached in
                                   // TEntityActivitySubmitForm, so its key and Name are read from
                                   // it.
                                   id = entity.TModule_Fk.TEntityActivityOID,
                                   text = entity.TModule_Fk.Name
                               };
            string strJson = JsonHelper.ToJson(entityExpand);
            return Content(strJson);
        }

        /// <summary>
        /// 查询使用限制 未选择列表
        /// </summary>
        /// <param name="tRoleOID">角色主键</param>
        /// <returns>查询使用限制 未选择列表</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GetTEntityActivityNoTypeJson(string tRoleOID)
        {
            // total is needed for the out parameter and is then discarded. The arguments 0, -1 and
            // "" are passed through as they stand.
            int total = 0;
            //根据ID获取对象
            IList<TEntityActivity> entitys = _ITEntityActivityBll.FindTEntityActivityListByTRoleNot(Guid.Parse(tRoleOID), 0, -1, "", out total);
            //仅供该页面使用
            var entityExpand = from entity in entitys
                               select new
                               {
                                   id = entity.TEntityActivityOID,
                                   text = entity.Name
                               };
            string strJson = JsonHelper.ToJson(entityExpand);
            return Content(strJson);
        }

        /// <summary>
        /// 查询使用限制表单提交
        /// </summary>
        /// <param name="tRoleOID">角色主键</param>
        /// <param name="tEntityActivityStr">查询使用限制主键，逗号连接</param>
        /// <returns>查询使用限制表单提交</returns>
        [HttpPost]
        public ActionResult TEntityActivitySubmitForm(string tRoleOID, string tEntityActivityStr)
        {
            try
            {
                //先删除已有对象
                JqGridParam jqgridparam = new JqGridParam();
                // The assignment is replaced, not merged: every existing mapping of the role is
                // deleted before the new list is inserted.
                IList<TRoleEntityMap> entitys2 = _ITRoleEntityMapBll.FindListByFKTRole_FkKeys(ref jqgridparam, tRoleOID);
                foreach (TRoleEntityMap entitys in entitys2)
                {
                    _ITRoleEntityMapBll.Delete(entitys);
                }
                //循环增加新的人员
                ArrayList array = new ArrayList(tEntityActivityStr.Split(','));
                // Splitting "" gives one empty element, so Count > 0 alone is not enough. The !=
                // "" check keeps Guid.Parse away from it. Example: "" leaves the role with no
                // activities, while "a,b" creates two mappings.
                if (array.Count > 0 && tEntityActivityStr != "")
                {
                    // One mapping is created per id, and duplicate ids create duplicate mappings.
                    // A malformed id throws after the old mappings were already deleted, which
                    // leaves only the mappings saved so far.
                    foreach (String eaOID in array)
                    {
                        TRoleEntityMap entity = new TRoleEntityMap();
                        entity.TRoleModuleMapOID = Guid.NewGuid();
                        // The role is reloaded for every element of the list.
                        entity.TRole_Fk = _ITRoleBll.LoadFromId(Guid.Parse(tRoleOID));
                        entity.TModule_Fk = _ITEntityActivityBll.LoadFromId(Guid.Parse(eaOID));

                        _ITRoleEntityMapBll.SaveOrUpdate(entity);
                    }
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = "操作成功";
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// 获取用户JSON
        /// </summary>
        /// <param name="tRoleOID">角色主键</param>
        /// <returns>用户Json</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GetTUserJson(string tRoleOID)
        {
            // On success this returns a bare JSON array, and on failure a JsonMessage object, so
            // the caller has to handle both shapes.
            try
            {
                JqGridParam jqgridparam = new JqGridParam();
                //根据ID获取对象
                IList<TRoleUserMap> entitys = _ITRoleUserMapBll.FindListByFKTRole_FkKeys(ref jqgridparam, tRoleOID);
                //仅供该页面使用
                var entityExpand = from entity in entitys
                                   select new
                                   {
                                       // Each mapping's TUser_Fk supplies the user's key and
                                       // UserName.
                                       id = entity.TUser_Fk.TUserOID,
                                       text = entity.TUser_Fk.UserName
                                   };
                string strJson = JsonHelper.ToJson(entityExpand);

                return Content(strJson);
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// 未选择用户列表
        /// </summary>
        /// <param name="tRoleOID">角色主键</param>
        /// <returns>未选择用户列表</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult GetTUserNoTypeJson(string tRoleOID)
        {
            // Returns the users not linked to the role, the counterpart of GetTUserJson. total is
            // read through the out parameter and then discarded.
            int total = 0;
            //根据ID获取对象
            IList<TUser> entitys = _ITUserBll.FindTUserListByTRoleNot(Guid.Parse(tRoleOID), 0, -1, "", out total);
            //仅供该页面使用
            var entityExpand = from entity in entitys
                               select new
                               {
                                   id = entity.TUserOID,
                                   text = entity.UserName
                               };
            string strJson = JsonHelper.ToJson(entityExpand);
            return Content(strJson);
        }

        /// <summary>
        /// 用户表单提交
        /// </summary>
        /// <param name="tRoleOID">角色主键</param>
        /// <param name="tUserStr">用户主键，逗号连接</param>
        /// <returns>用户表单提交</returns>
        [HttpPost]
        public ActionResult TUserSubmitForm(string tRoleOID, string tUserStr)
        {
            try
            {
                //先删除已有对象
                JqGridParam jqgridparam = new JqGridParam();
                // Like TEntityActivitySubmitForm, this replaces the whole user list: all current
                // mappings are deleted first.
                IList<TRoleUserMap> entitys2 = _ITRoleUserMapBll.FindListByFKTRole_FkKeys(ref jqgridparam, tRoleOID);
                foreach (TRoleUserMap entitys in entitys2)
                {
                    _ITRoleUserMapBll.Delete(entitys);
                }
                //循环增加新的人员
                ArrayList array = new ArrayList(tUserStr.Split(','));
                // The empty-string check stops "" from reaching Guid.Parse. Each remaining id
                // creates one mapping, and a malformed id throws after the old mappings are
                // already gone.
                if (array.Count > 0 && tUserStr != "")
                {
                    foreach (String userOID in array)
                    {
                        TRoleUserMap entity = new TRoleUserMap();
                        entity.TRoleUserMapOID = Guid.NewGuid();
                        entity.TRole_Fk = _ITRoleBll.LoadFromId(Guid.Parse(tRoleOID));
                        entity.TUser_Fk = _ITUserBll.LoadFromId(Guid.Parse(userOID));
                        // New user mappings are always saved with the flag set to true.
                        entity.TRoleUserMap_Flag = true;
                        _ITRoleUserMapBll.SaveOrUpdate(entity);
                    }
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = "操作成功";
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        //角色管理列表
        public ActionResult PlatformRelativeRoleList()
        {
            // Each of these page actions returns the view named after the action by MVC
            // convention; the pages then load their data from the JSON actions above.
            return View();
        }
        //角色管理编辑
        public ActionResult PlatformRelativeRoleEdit()
        {
            return View();
        }

        //系统角色列表
        public ActionResult PlatformSystemRoleList()
        {
            return View();
        }
        //系统角色编辑
        public ActionResult PlatformSystemRoleEdit()
        {
            return View();
        }

        //部门角色列表
        public ActionResult RoleList()
        {
            // The department role pages go with SubmitForm and the role grid actions. The post
            // pages further down go with SubmitFormForOrgPost.
            return View();
        }
        //部门角色编辑
        public ActionResult RoleEdit()
        {
            return View();
        }

        //岗位角色列表
        public ActionResult PostList()
        {
            return View();
        }
        //岗位角色编辑
        public ActionResult PostEdit()
        {
            return View();
        }
    }
}
