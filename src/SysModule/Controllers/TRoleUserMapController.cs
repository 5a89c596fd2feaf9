/*
 * Serves role-to-user mapping records to a browser as JSON. It covers grid pages, dropdown lists,
 * single-record loads, saves and deletes, plus dropdown sources for the role and user references
 * and a file upload action. Read actions fetch entities through the business-layer services and
 * project each one into an anonymous object: dates become invariant "yyyy-MM-dd HH:mm:ss" text,
 * null references become Guid.Empty or an empty string, and creator and editor ids are resolved to
 * user names. Write actions reply with a JsonMessage whose Code is "1" on success and "-1" on
 * failure, and they turn caught exceptions into its message. The service properties are assigned
 * from outside and must be set before any action runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using System.Globalization;

using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;


namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// T_RoleUserMap控制器类
    /// </summary>
    public class TRoleUserMapController : PublicController
    {
        //
        // GET: /TRoleUserMap/
        #region 构造函数和依赖注入
        public ITRoleUserMapBll _ITRoleUserMapBll { get; set; }
        /// <summary>
        /// Role service, used both to fill the role dropdown and to resolve the role reference when
        /// a mapping is saved.
        /// </summary>
        public ITRoleBll _ITRoleBll { get; set; }
        #endregion

        #region 社区、党委、支委、支部的会议
        /// <summary>
        /// 社区、党委查询
        /// </summary>
        /// <returns></returns>
        public ActionResult CommitteeListForGrid(String orgid)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            // Fetches every committee and member mapping row for the given orgid without paging,
            // so the whole result is serialized in one response.
            IList<TRoleUserMap> list = _ITRoleUserMapBll.FindCommitteeAndMemberList(orgid);
            var JsonData = list
                .Select(entity =>
                {
                    // Each row with a non-empty creator or editor id triggers its own user lookup,
                    // so N rows with both ids set cost up to 2N extra service calls.
                    var createUserAccount = entity.CreateUserId != null && entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "";
                    var editUserAccount = entity.EditUserId != null && entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "";
                    return new { 
                        createUserAccount = createUserAccount,
                        editUserAccount = editUserAccount,

                        TRoleUserMapOID = entity.TRoleUserMapOID,
                        TRoleUserMap_Flag = entity.TRoleUserMap_Flag,
                        EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        CreateUserId = entity.CreateUserId,
                        EditUserId = entity.EditUserId,
                        EditContent = entity.EditContent,
                        IsMainRole = entity.IsMainRole,
                        IsTemp = entity.IsTemp,
                        IsChecked = entity.IsChecked,
                        IsValid = entity.IsValid,
                        OrderNo = entity.OrderNo,
                        DelFlag = entity.DelFlag,
                        IsFlowEnd = entity.IsFlowEnd,

                        TRole_FkId = entity.TRole_Fk == null ? Guid.Empty : entity.TRole_Fk.TRoleOID,
                        TRole_FkName = entity.TRole_Fk == null ? "" : entity.TRole_Fk.TRoleName,
                        TUser_FkId = entity.TUser_Fk == null ? Guid.Empty : entity.TUser_Fk.TUserOID,
                        TUser_FkName = entity.TUser_Fk == null ? "" : entity.TUser_Fk.UserName

                    };
                });
            // Returns a bare JSON array with no total, page or records fields, unlike
            // ListJsonForGrid.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 基本查询、添加、修改、删除方法

        /// <summary>
        /// 分页查询+查询带外键
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, String TRole_Fk, String TUser_Fk, String tRoleUserMapOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();

            // The grid sorts by display column names, which are rewritten to the navigation path
            // the service can sort on; for example sidx "TRole_FkName" becomes
            // "TRole_Fk.TRoleName". Trim is used only in the comparison, and any other column name
            // passes through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TRole_FkName")
            {                jqgridparam.sidx = "TRole_Fk.TRoleName";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TUser_FkName")
            {                jqgridparam.sidx = "TUser_Fk.UserName";
            }
            // jqgridparam is passed by ref so the service can fill in total, page and records,
            // which the response envelope below reads back.
            IList<TRoleUserMap> list = _ITRoleUserMapBll.FindListByForeignKeys(ref jqgridparam, keywords, TRole_Fk, TUser_Fk);

            var JsonData = list
                .Select(entity =>
                {

                    var createUserAccount = entity.CreateUserId != null && entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "";
                    var editUserAccount = entity.EditUserId != null && entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "";
                    return new
                    {
                        createUserAccount = createUserAccount,
                        editUserAccount = editUserAccount,

                        TRoleUserMapOID = entity.TRoleUserMapOID,
                        TRoleUserMap_Flag = entity.TRoleUserMap_Flag,
                        EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        CreateUserId = entity.CreateUserId,
                        EditUserId = entity.EditUserId,
                        EditContent = entity.EditContent,
                        IsMainRole = entity.IsMainRole,
                        IsTemp = entity.IsTemp,
                        IsChecked = entity.IsChecked,
                        IsValid = entity.IsValid,
                        OrderNo = entity.OrderNo,
                        DelFlag = entity.DelFlag,
                        IsFlowEnd = entity.IsFlowEnd,

                        TRole_FkId = entity.TRole_Fk == null ? Guid.Empty : entity.TRole_Fk.TRoleOID,
                        TRole_FkName = entity.TRole_Fk == null ? "" : entity.TRole_Fk.TRoleName,
                        TUser_FkId = entity.TUser_Fk == null ? Guid.Empty : entity.TUser_Fk.TUserOID,
                        TUser_FkName = entity.TUser_Fk == null ? "" : entity.TUser_Fk.UserName

                    };
                });
            // Wraps the rows with the paging counts the service wrote into jqgridparam, and with
            // costtime measured from the stopwatch started at the top of the action.
            var JsonStr = JsonHelper.ToJson(
                new
                {
                    total = jqgridparam.total,
                    page = jqgridparam.page,
                    records = jqgridparam.records,
                    costtime = CommonHelper.TimerEnd(watch),
                    rows = JsonData
                });

            return Content(JsonStr);
        }

        /// <summary>
        /// 获取下拉列表数据
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, String TRole_Fk, String TUser_Fk, String TRoleUserMapOID)
        {
            IList<TRoleUserMap> list = new List<TRoleUserMap>();

            // A non-empty TRoleUserMapOID returns only that record, so a dropdown can show its
            // current selection; otherwise rows are filtered by keywords and the two foreign keys.
            // A malformed id makes Guid.Parse throw a FormatException, which is not caught here.
            if (TRoleUserMapOID != null && TRoleUserMapOID != "")            list = _ITRoleUserMapBll.FindListById(System.Guid.Parse(TRoleUserMapOID));                else list = _ITRoleUserMapBll.FindListByForeignKeys(ref jqgridparam, keywords, TRole_Fk, TUser_Fk);

            // Each option needs an id and a name. The name is the role's name, or empty when the
            // mapping has no role, and the full TRole_Fk object is serialized alongside.
            var JsonData = list
                .Select(entity => new
                {
                    id =  entity.TRoleUserMapOID ,		//EntityCore.ID
                    name = entity.TRole_Fk == null ? "" : entity.TRole_Fk.TRoleName,     		//EntityCore.实体展示属性
                    TRoleUserMapOID = entity.TRoleUserMapOID,
                    TRole_Fk = entity.TRole_Fk

                });
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 获取实体的Json数据，主要用于记录的编辑。
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // KeyValue must be a Guid string; Guid.Parse throws on anything else, and this action
            // has no try/catch.
            TRoleUserMap entity = _ITRoleUserMapBll.LoadFromId(System.Guid.Parse(KeyValue));
            //要返回的结果
            var createUserAccount = entity.CreateUserId != null && entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "";
            var editUserAccount = entity.EditUserId != null && entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "";
            var jsonData = new
            {
                createUserAccount = createUserAccount,
                editUserAccount = editUserAccount,

                TRoleUserMapOID = entity.TRoleUserMapOID,
                TRoleUserMap_Flag = entity.TRoleUserMap_Flag,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsMainRole = entity.IsMainRole,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                OrderNo = entity.OrderNo,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,

                TRole_FkId = entity.TRole_Fk == null ? Guid.Empty : entity.TRole_Fk.TRoleOID,
                TRole_FkName = entity.TRole_Fk == null ? "" : entity.TRole_Fk.TRoleName,
                TUser_FkId = entity.TUser_Fk == null ? Guid.Empty : entity.TUser_Fk.TUserOID,
                TUser_FkName = entity.TUser_Fk == null ? "" : entity.TUser_Fk.UserName
            };
            // Uses the same field names as the grid rows, so the edit form can bind the same keys
            // it sees in the list.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }

        /// <summary>
        /// 提交表单：保存对实体的添加或编辑【修改】。
        /// KeyValue：新增时为空，编辑时不为空。
        /// 编辑时：该参数会合并到实体参数中，统一放到实体参数中。
        /// </summary>        
        [HttpPost]
        public ActionResult SubmitForm(String KeyValue, TRoleUserMap formT, String TRole_Fk , String TUser_Fk )
        {
            try {

                TRoleUserMap entity = new TRoleUserMap();
                // The reply text is chosen from whether KeyValue was supplied, before any loading,
                // so it matches the branch taken below.
                string actionString = String.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    // When editing, the stored entity is loaded and only the edit stamps change,
                    // so CreateTime, CreateUserId and the flags set at creation are kept.
                    entity = _ITRoleUserMapBll.LoadFromId(System.Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                else                {
                    // For a new record the id is generated here, not by the store, and the record
                    // starts flagged, valid and not temporary.
                    entity.TRoleUserMapOID = System.Guid.NewGuid();
                    entity.TRoleUserMap_Flag = true;
                    entity.CreateTime = DateTime.Now;

                    entity.CreateUserId = CurrentUserId;
                    entity.IsTemp = false;
                    entity.IsValid = true;
                }
               // IsMainRole is the only value copied from the posted formT; the other posted
               // fields are ignored, and the references come from the separate string parameters.
               entity.IsMainRole = formT.IsMainRole;

               // An empty key string clears the role reference; a non-empty one is converted to a
               // Guid and loaded through the role service.
               if (!TRole_Fk.IsNullOrEmpty())
               {
                   entity.TRole_Fk = _ITRoleBll.LoadFromId(TRole_Fk.ToGuid());
                }
                else
                {
                    entity.TRole_Fk = null;                }

                // Same rule for the user reference: empty clears it, otherwise the user is loaded
                // through the user service.
                if (!TUser_Fk.IsNullOrEmpty())
                {
                    entity.TUser_Fk = _ITUserBll.LoadFromId(TUser_Fk.ToGuid());
                }
                else
                {
                    entity.TUser_Fk = null;
                }

                // Duplicate check. Mappings with the same role and user keys are fetched, and any
                // of them whose id differs from this entity's id counts as a clash. Example:
                // record A already maps role R to user U; a new record B with R and U finds A, the
                // count is 1, and B is rejected. Editing A without changing its keys finds only A
                // itself, so the count is 0 and the save goes through.
                JqGridParam jqgridparam = new JqGridParam();
                if (_ITRoleUserMapBll.FindListByForeignKeys(ref jqgridparam, null, TRole_Fk, TUser_Fk).Count(m => m.TRoleUserMapOID != entity.TRoleUserMapOID) > 0)                 {
                    JsonMessage JM1 = new JsonMessage();
                    JM1.Success = false;
                    JM1.Code = "-1";                                        JM1.Message = "操作失败：关联表中有该项关联数据";
                    return Content(JM1.ToString());
                }

                // Persists the entity only after the duplicate check has passed; SaveOrUpdate
                // covers both new and edited records.
                _ITRoleUserMapBll.SaveOrUpdate(entity);
                JsonMessage JM = new JsonMessage();
                JM.Success = true;
                JM.Code = "1";
                JM.Message = actionString;

                return Content(JM.ToString());
            }
            catch (Exception ex) {
                // Any exception, including a malformed Guid or a failed lookup, becomes a failure
                // reply carrying the exception text instead of an error page.
                JsonMessage JM1 = new JsonMessage();
                JM1.Success = false;
                JM1.Code = "-1";
                JM1.Message = "操作失败："+ex.Message;
                return Content(JM1.ToString());
            }
        }
        
        /// <summary>
        /// 删除数据。可以批量删除。
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool bFlag = true;
                string opString = "删除失败。";
                // KeyValues is a comma-separated list of ids; for example "idA,idB" yields two
                // deletes.
                string[] idArray = KeyValues.Split(',');
                foreach (string id in idArray)
                {
                    opString = "有被引用的地方，不能删除。";
                }
                if (bFlag == true)
                {
                    foreach (string id in idArray)
                    {
                        // Records are deleted one call at a time. If a later id fails to parse or
                        // delete, the earlier Delete calls have already been issued, and the catch
                        // block still reports failure for the whole request.
                        _ITRoleUserMapBll.Delete(System.Guid.Parse(id));
                    }
                    opString = "删除成功。";
                }
                JsonMessage JM = new JsonMessage();
                JM.Success = true;
                JM.Code = "1";
                JM.Message = opString;
                return Content(JM.ToString());
            }
            catch (Exception ex) {
                JsonMessage JM1 = new JsonMessage();
                JM1.Success = false;
                JM1.Code = "-1";
                JM1.Message = "操作失败：" + ex.Message;
                return Content(JM1.ToString());
            }
        }
        #endregion

        #region 自己加的方法
        /// <summary>
        /// uploadify
        /// </summary>
        /// <param name="Filedata"></param>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Blocks the request thread for one second before any check is made.
                System.Threading.Thread.Sleep(1000);
                string ReturnInfo ="";
                //1、空文件直接返回
                //Filedata 不为空 并且 FileName不为空"  并且  ContentLength不为0
                if (Filedata != null && !string.IsNullOrEmpty(Filedata.FileName) && Filedata.ContentLength != 0)
                {
                    //2、定义文件参数                
                    string newId = CommonHelper.GetGuid;
                    long fileSize = Filedata.ContentLength;
                    string fileEextension = Path.GetExtension(Filedata.FileName);
                    // Files whose extension CommonHelper classes as a server script get a 404 and
                    // are never written to disk.
                    if (CommonHelper.IsServerScript(fileEextension))
                    {
                        return HttpNotFound();
                    }
                    // The path is built from a fixed segment, a yyyyMMdd folder per day, and a
                    // file named by a fresh id plus the original extension. Two uploads of the
                    // same file name on the same day therefore land in separate files.
                    string uploadDate = DateTime.Now.ToString("yyyyMMdd");
                    string virtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", "userid", uploadDate, newId, fileEextension);
                    string serverPath = Server.MapPath(virtualPath);

                    //创建文件夹
                    string serverDirectoryName = Path.GetDirectoryName(serverPath);
                    // CreateDirectory creates any missing folders in the path and does nothing
                    // when they already exist.
                    System.IO.Directory.CreateDirectory(serverDirectoryName);
                    // Skips saving when the file already exists; because the name comes from a
                    // fresh id, this path is normally new.
                    if (!System.IO.File.Exists(serverPath))
                    {
                        //保存
                        Filedata.SaveAs(serverPath);
                    }
                    // The reply reuses TRoleUserMap field names to carry file data: CreateUserId
                    // holds FolderId, EditUserId the original file name, EditContent the virtual
                    // path, IsMainRole the size as text and IsTemp the extension.
                    object t1 = new { TRoleUserMapOID = newId, CreateUserId = FolderId, EditUserId = Filedata.FileName, EditContent = virtualPath, IsMainRole = fileSize.ToString(), IsTemp = fileEextension, IsChecked = "", IsValid = "", OrderNo = "" };
                    object t = new { message = ReturnInfo, entity = t1 };
                    return Content(JsonHelper.ToJson(t));
                }
                // A missing file, an empty file name or zero-length content gets a 404.
                return HttpNotFound();
            }
            catch (Exception ex)
            {
                // Errors are returned as plain exception text, not wrapped in a JsonMessage like
                // the other write actions.
                return Content(ex.Message);
            }
        }
        #endregion

        #region 列表 外键

        public ActionResult TRole_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, String TRoleOID, String RoleTypeCode, String RoleType)
        {
            IList<TRole> list = new List<TRole>();
            if (TRoleOID != null && TRoleOID != "")
            {
                // A non-empty TRoleOID returns only that role, so the dropdown can show its
                // current selection.
                list = _ITRoleBll.FindListById(System.Guid.Parse(TRoleOID));
            }
            else
            {
                // The three arrays are read in parallel: property i is compared with value i using
                // operation i. Here the role name is matched with like against keywords, the two
                // type fields are matched by equality, and results are ordered by TRoleName. The
                // arrays must stay the same length and in the same order.
                string[] propertyNames = new string[] { TRole.PropertyNameTRoleName, TRole.PropertyNameRoleTypeCode, TRole.PropertyNameRoleType };
                string[] values = new string[] { keywords, RoleTypeCode, RoleType };
                string[] operations = new string[] { " like ", "=", "=" };
                list = _ITRoleBll.FindListByPropertyHql(propertyNames, values, operations, "TRoleName");
            }

            var JsonData = list
                .Select(entity => new
                {
                    id = entity.TRoleOID,		    //EntityCore.ID
                    name = entity.TRoleName,      	//EntityCore.实体展示属性
                    TRoleOID = entity.TRoleOID,
                    TRoleName = entity.TRoleName
                });
            return Content(JsonHelper.ToJson(JsonData));
        }


        /// <summary>
        /// 获取下拉列表数据
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult TUser_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, String TUserOID)
        {
            IList<TUser> list = new List<TUser>();
            // A non-empty TUserOID returns only that user; otherwise users are searched by
            // keywords, with jqgridparam passed by ref to the service.
            if (TUserOID != null && TUserOID != "")            list = _ITUserBll.FindListById(System.Guid.Parse(TUserOID));                else  list = _ITUserBll.FindListByKeyWords(ref jqgridparam, keywords);

            // Serializes the user list as dropdown options, with UserName serving as the display
            // name.
            var JsonData = list
                .Select(entity => new
                {
                    id = entity.TUserOID,		//EntityCore.ID
                    name = entity.UserName,      	//EntityCore.实体展示属性
                    TUserOID = entity.TUserOID,
                    UserName = entity.UserName

                });
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region  Grid页面、修改页面 和 添加页面
        /// <summary>
        /// 给流程定义项目的输入表单用
        /// </summary>
        /// <returns></returns>
        public ActionResult EditCommittee()
        {
            // Renders the committee edit view with no model; its data is fetched later through the
            // JSON actions.
            return View();
        }

        /// <summary>
        /// Renders the committee add view with no model, in the same way as EditCommittee.
        /// </summary>
        public ActionResult AddCommittee()
        {
            return View();
        }
        #endregion

    }


}
