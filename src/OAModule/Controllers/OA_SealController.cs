/*
 * Serves seal-use application records through MVC actions. Three grid actions fetch one page of
 * records, scoped to the caller, to records related to the caller, or to all records, and map each
 * to JSON with user names, dictionary names and invariant timestamps. A dropdown action and two
 * detail actions return lists or single records. SubmitForm creates or updates a record, Delete
 * removes a comma-separated batch, and SubmitUploadify stores one posted file under a per-day
 * folder and returns its metadata. Each data action returns text built by JsonHelper or
 * JsonMessage, and calls the injected services without null checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Diagnostics;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// Takes CurrentUserId, CurrentLoginUser and _ITUserBll from PublicController; the other
    /// services are public settable properties that must be filled before any action runs.
    /// </summary>
    public class OA_SealController : PublicController
    {
        #region 【站点应用】

        /// <summary>
        /// Loads, queries, saves and deletes the records for every action below.
        /// </summary>
        public IOA_SealBll _IOA_SealBll { get; set; }

        /// <summary>
        /// Used only in SubmitForm, to copy an organization's OrgName onto a new record.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }

        /// <summary>
        /// Turns a stored SealUsage code into its display name for grid rows and the detail view;
        /// EntityJson does not call it and returns the raw code.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }

        #endregion

        /// <summary>
        /// JQGrid 获取列表数据  本人申请的用印数据
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string StartFlowFlag, string UseOrg, string SealUsage)
        {
            // costtime is read in the initializer before Rows is built, so it covers the query but
            // not the per-row lookups.
            Stopwatch watch = CommonHelper.TimerStart();
            // The three arrays are parallel: entry i of properties, values and compares forms one
            // condition, e.g. keywords pairs with SealApplyReason and "like", so a new filter
            // needs an entry in all three at the same position.
            string[] spnProperties = new[]
                {
                   OA_Seal.PropertyNameStartFlowFlag,
                   OA_Seal.PropertyNameSealApplyReason,                   
                   OA_Seal.PropertyNameSealUserOID,
                    OA_Seal.PropertyNameSealOrgOID,
                    OA_Seal.PropertyNameSealUsage
                };
            // The current user's id sits at the SealUserOID position, which is what scopes this
            // list to the caller; ListJsonForGridForAll drops exactly this entry.
            string[] spnValues = new[] { StartFlowFlag, keywords, CurrentUserId.ToString(), UseOrg ,SealUsage};
            string[] spnCompares = new[] { "=", "like", " =", "=","="};
            // jqgridparam goes by ref so the query can set total, page and records, which the
            // response reads right after.
            IList<OA_Seal> entities = _IOA_SealBll.FindListByPropertyHql(ref jqgridparam, spnProperties, spnValues, spnCompares);
            // Each row may cost two extra lookups: a user fetch when CreateUserId differs from new
            // Guid(), and a dictionary lookup when SealUsage is non-empty; otherwise the field is
            // "". Null dates become "" and others an invariant yyyy-MM-dd HH:mm:ss string.
            var jsonData = new
            {
                Total = jqgridparam.total,
                Page = jqgridparam.page,
                Records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                Rows =
                entities.Select(entity => new
                {
                    CreateUserName = entity.CreateUserId != new Guid() ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                    entity.OA_SealOID,
                    SealUsage = string.IsNullOrEmpty(entity.SealUsage) ? "" : _ITDicCfgBll.getDicNamebyCode(TDicCfg.Code_OA_SealSealUsage, entity.SealUsage),//用印原因
                    entity.SealApplyReason,
                    entity.SealUserOID,
                    entity.SealUserName,//用印人
                    entity.SealOrgOID,
                    entity.SealOrgName,//用印单位
                    entity.Year,
                    entity.IDN,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                        System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                      System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.CreateUserId,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",
                      System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    entity.IsTemp,
                    entity.Status,
                    entity.IsChecked,
                    entity.IsValid,
                    entity.DelFlag,
                    entity.OrderNo,
                    entity.IsFlowEnd,
                    entity.OA_Seal_Flag,
                    entity.OA_Seal_ActiveFlag,
                    entity.StartFlowFlag
                }).ToList()
            };
            // The JSON is returned as plain text content, so the client parses it itself.
            return Content(JsonHelper.ToJson(jsonData));
        }
      
        /// <summary>
        /// JQGrid 获取列表数据  与本人相关的数据
        /// </summary>
        /// <returns></returns>
        public ActionResult ListRelativeSelfJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            // This local hides the inherited CurrentUserId property with its string form, which is
            // what FindListRelativeMySelf takes.
            string CurrentUserId=this.CurrentUserId.ToString();
            // The configured admin role id goes along with the user id; how it changes the result
            // is decided inside FindListRelativeMySelf.
            string adminRoleIdStr = TConfigHelper.GetAdminRoleId();
            // Passed by ref so the page counts read below are those set by this query.
            IList<OA_Seal> entities = _IOA_SealBll.FindListRelativeMySelf(ref jqgridparam,CurrentUserId, adminRoleIdStr, keywords);
             // The row shape matches ListJsonForGrid field for field; a column change has to be
             // made in all three grid actions.
             var jsonData = new
            {
                Total = jqgridparam.total,
                Page = jqgridparam.page,
                Records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                Rows =
                entities.Select(entity => new
                {
                    CreateUserName = entity.CreateUserId != new Guid() ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                    entity.OA_SealOID,
                    SealUsage = string.IsNullOrEmpty(entity.SealUsage) ? "" : _ITDicCfgBll.getDicNamebyCode(TDicCfg.Code_OA_SealSealUsage, entity.SealUsage),//用印原因
                    entity.SealApplyReason,
                    entity.SealUserOID,
                    entity.SealUserName,//用印人
                    entity.SealOrgOID,
                    entity.SealOrgName,//用印单位
                    entity.Year,
                    entity.IDN,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                        System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                      System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.CreateUserId,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",
                      System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    entity.IsTemp,
                    entity.Status,
                    entity.IsChecked,
                    entity.IsValid,
                    entity.DelFlag,
                    entity.OrderNo,
                    entity.IsFlowEnd,
                    entity.OA_Seal_Flag,
                    entity.OA_Seal_ActiveFlag,
                    entity.StartFlowFlag
                }).ToList()
            };
            return Content(JsonHelper.ToJson(jsonData));
        }
        
        /// <summary>
        /// JQGrid 获取列表数据 
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGridForAll(JqGridParam jqgridparam, string keywords, string StartFlowFlag, string UseOrg, string SealUsage)
        {
            // Same flow as ListJsonForGrid, with the timer read before the rows are mapped.
            Stopwatch watch = CommonHelper.TimerStart();
            // Same filters as ListJsonForGrid minus SealUserOID, so records of every user can be
            // returned.
            string[] spnProperties = new[]
                {
                   OA_Seal.PropertyNameStartFlowFlag,
                   OA_Seal.PropertyNameSealApplyReason,
                    OA_Seal.PropertyNameSealOrgOID,
                    OA_Seal.PropertyNameSealUsage
                };
            // Values align by position with the properties above: StartFlowFlag, keywords, UseOrg,
            // SealUsage.
            string[] spnValues = new[] { StartFlowFlag, keywords, UseOrg ,SealUsage};
            string[] spnCompares = new[] { "=", "like", " =","="};
            // The ref call fills the page counts used in the response.
            IList<OA_Seal> entities = _IOA_SealBll.FindListByPropertyHql(ref jqgridparam, spnProperties, spnValues, spnCompares);
            // Row shape and per-row lookups are the same as in ListJsonForGrid.
            var jsonData = new
            {
                Total = jqgridparam.total,
                Page = jqgridparam.page,
                Records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                Rows =
                entities.Select(entity => new
                {
                    CreateUserName = entity.CreateUserId != new Guid() ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                    entity.OA_SealOID,
                    SealUsage = string.IsNullOrEmpty(entity.SealUsage) ? "" : _ITDicCfgBll.getDicNamebyCode(TDicCfg.Code_OA_SealSealUsage, entity.SealUsage),//用印原因
                    entity.SealApplyReason,
                    entity.SealUserOID,
                    entity.SealUserName,//用印人
                    entity.SealOrgOID,
                    entity.SealOrgName,//用印单位
                    entity.Year,
                    entity.IDN,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                        System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.Sys_Creater,
                    CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",
                      System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.CreateUserId,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",
                      System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    entity.EditUserId,
                    entity.IsTemp,
                    entity.Status,
                    entity.IsChecked,
                    entity.IsValid,
                    entity.DelFlag,
                    entity.OrderNo,
                    entity.IsFlowEnd,
                    entity.OA_Seal_Flag,
                    entity.OA_Seal_ActiveFlag,
                    entity.StartFlowFlag
                }).ToList()
            };
            return Content(JsonHelper.ToJson(jsonData));
        }
       
        /// <summary>
        /// 获取JSON的 List列表 的 下拉列表数据
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OA_SealOID)
        {
            // The empty list is always replaced by one of the two branches below.
            IList<OA_Seal> entities = new List<OA_Seal>();
            // A non-empty id returns just that record; null or "" falls through to the keyword
            // search.
            if (OA_SealOID != null && OA_SealOID != "")//获取具体的DDL值
            {
                entities = _IOA_SealBll.FindListById(OA_SealOID);
            }
            else//获取具体的DDL值集
            {
                // Paging counts set through the ref parameter are not included in this response.
                entities = _IOA_SealBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            // Each item repeats its values as Id/Name and under their own names; Name is the raw
            // SealUsage code, not the dictionary display name.
            var jsonData =
                entities.Select(entity => new { Id = entity.OA_SealOID, Name = entity.SealUsage, entity.OA_SealOID, entity.SealUsage });
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Returns one record for the edit form: SealUsage stays the stored code and dates carry
        /// only yyyy-MM-dd.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a null or malformed KeyValue, and nothing in this action
            // catches it.
            OA_Seal entity = _IOA_SealBll.LoadFromId(Guid.Parse(KeyValue));
            // A user name is looked up only when the id differs from new Guid(); otherwise the
            // name is "".
            string CreateUserIdName = entity.CreateUserId != new Guid() ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "";
            string EditUserIdName = entity.EditUserId != new Guid() ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "";

            var jsonData = new
            {
                CreateUserIdName = CreateUserIdName,
                EditUserIdName = EditUserIdName,
                entity.OA_SealOID,
                entity.SealUsage,
                entity.SealApplyReason,
                entity.SealUserOID,
                entity.SealUserName,
                entity.SealOrgOID,
                entity.SealOrgName,
                entity.Year,
                entity.IDN,

                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.EditUserId,
                entity.IsTemp,
                entity.StartFlowFlag,
                entity.IsChecked,
                entity.Status,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.IsFlowEnd,
                entity.OA_Seal_Flag,
                entity.OA_Seal_ActiveFlag
            };
            // Returned as plain text content, like the list actions.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }

        /// <summary>
        /// 获取指定对象的详情  用于显示时
        /// </summary>
        /// <returns></returns>
        public ActionResult EntityJsonForDetail(string KeyValue)
        {
            // Same as EntityJson except that SealUsage is translated to its dictionary display
            // name for display.
            OA_Seal entity = _IOA_SealBll.LoadFromId(Guid.Parse(KeyValue));
            // Both names follow the same new Guid() test as in EntityJson.
            string CreateUserIdName = entity.CreateUserId != new Guid() ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "";
            string EditUserIdName = entity.EditUserId != new Guid() ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "";

            var jsonData = new
            {
                CreateUserIdName = CreateUserIdName,
                EditUserIdName = EditUserIdName,
                entity.OA_SealOID,
                SealUsage = string.IsNullOrEmpty(entity.SealUsage) ? "" : _ITDicCfgBll.getDicNamebyCode(TDicCfg.Code_OA_SealSealUsage, entity.SealUsage),
                entity.SealApplyReason,
                entity.SealUserOID,
                entity.SealUserName,
                entity.SealOrgOID,
                entity.SealOrgName,
                entity.Year,
                entity.IDN,

                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.EditUserId,
                entity.IsTemp,
                entity.Status,
                entity.StartFlowFlag,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.IsFlowEnd,
                entity.OA_Seal_Flag,
                entity.OA_Seal_ActiveFlag
            };
            // Serialized the same way as EntityJson so the client can read both alike.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }

        /// <summary>
        /// 提交表单  编辑/新增
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OA_Seal formT)
        {
            // Any exception, such as a parse error or a failed lookup, becomes a JsonMessage with
            // Success false and Code "-1" instead of propagating.
            try
            {
                OA_Seal entity = new OA_Seal();
                // An empty KeyValue means create and anything else means edit; the same test picks
                // the branch below.
                string Message = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                // Edit path: only SealUsage and SealApplyReason are taken from the form, plus the
                // edit stamps; other posted fields, SealOrgOID included, are ignored.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IOA_SealBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    entity.SealUsage = formT.SealUsage;
                    entity.SealApplyReason = formT.SealApplyReason;
                }
                else
                {
                    // Create path: the server sets the id, owner, year, creator stamps and flags,
                    // and takes only SealUsage, SealApplyReason and SealOrgOID from the form.
                    entity.OA_SealOID = System.Guid.NewGuid();
                    entity.SealUsage = formT.SealUsage;//用印原因
                    entity.SealApplyReason = formT.SealApplyReason;//用印原因
                    entity.SealUserOID = CurrentUserId;

                    // Stored as the four-digit current year in string form.
                    entity.Year = DateTime.Now.Year.ToString();
                    // IDN and SealUserName come from the logged-in user and are null when there is
                    // none.
                    entity.IDN = CurrentLoginUser == null ? null : CurrentLoginUser.IDN;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                    //登录人
                    entity.SealUserName = CurrentLoginUser != null ? CurrentLoginUser.UserName : null;

                    entity.SealOrgOID = formT.SealOrgOID;
                    // The organization name is copied when the record is created, and the edit
                    // path never refreshes it.
                    entity.SealOrgName = _ITOrganizeBll.FindEntityByGet(formT.SealOrgOID).OrgName;
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurrentUserId;

                    // New records start valid and active, not temporary, with StartFlowFlag false.
                    entity.IsTemp = false;
                    entity.IsValid = true;
                    entity.OA_Seal_Flag = true;
                    entity.OA_Seal_ActiveFlag = true;
                    entity.StartFlowFlag = false;
                }

                // One call saves both paths: the entity was either loaded above or built fresh.
                _IOA_SealBll.SaveOrUpdate(entity);

                // On success the message says whether it was a create or an edit.
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool IsOk = true;
                string Message = "删除失败。";

                // KeyValues is a comma-separated id list, e.g. "a,b" gives two ids; a null value
                // throws here and lands in the catch.
                var Ids = KeyValues.Split(',');
                foreach (var id in Ids)
                {
                    Message = "有被引用的地方，不能删除。";
                }

                if (IsOk)
                {
                    // Ids are parsed and deleted one at a time; if one fails, the deletes already
                    // made are not undone here, and the catch reports failure.
                    foreach (var id in Ids)
                    {
                        _IOA_SealBll.Delete(Guid.Parse(id));
                    }
                    Message = "删除成功。";
                }

                // The reply's Message field carries the outcome text.
                var jsonMsg = new ZalraRen.Utility.JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                var jsonMsg = new ZalraRen.Utility.JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }

        /// <summary>
        /// 文件上传
        /// </summary>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Holds the request thread for one second before the file is handled.
                System.Threading.Thread.Sleep(1000);
                string remark = "";

                // A missing file, empty file name or zero length returns 404 instead of JSON.
                if (Filedata != null && !string.IsNullOrEmpty(Filedata.FileName) && Filedata.ContentLength != 0)
                {
                    // The file is stored under a new GUID name keeping only the client's
                    // extension; the client's name is returned as fileName.
                    string fileGuid = CommonHelper.GetGuid;
                    long fileSize = Filedata.ContentLength;
                    string fileExtension = Path.GetExtension(Filedata.FileName);
                    // Extensions that CommonHelper.IsServerScript flags are refused with a plain
                    // text message.
                    if (CommonHelper.IsServerScript(fileExtension))
                    {
                        return Content("不允许上传此类型的文件。");
                    }
                    // Files are grouped in one folder per day, named yyyyMMdd.
                    string saveDir = DateTime.Now.ToString("yyyyMMdd");

                    //将UserId不分开放在一个文件夹里，分开只是防止一个文件夹中的文件过多
                    string UserId = "userid";
                    // Every upload shares the fixed "userid" segment, so the path is
                    // ~/Upload/File/userid/<yyyyMMdd>/<guid><ext>.
                    string virtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", UserId, saveDir, fileGuid, fileExtension);
                    string filePath = Server.MapPath(virtualPath);
                    // 使用绝对路径保存文件
                    string directoryPath = System.IO.Path.GetDirectoryName(filePath);
                    // CreateDirectory also creates missing parent folders and does nothing when
                    // the folder exists.
                    System.IO.Directory.CreateDirectory(directoryPath);

                    // A file already at the path is left as it is; with a fresh GUID name that
                    // only happens on a collision.
                    if (!System.IO.File.Exists(filePath))
                    {
                        Filedata.SaveAs(filePath);
                    }
                    // The response gives the virtual path, not the physical one, and leaves
                    // remark, TableName and TableOID empty.
                    var jsonData1 = new
                    {
                        fileId = fileGuid,
                        FolderId = FolderId,
                        fileName = Filedata.FileName,
                        filePath = virtualPath,
                        fileSize = fileSize.ToString(),
                        fileType = fileExtension,
                        remark = "",
                        TableName = "",
                        TableOID = ""
                    };
                    var jsonData2 = new { remark, jsonData = jsonData1 };

                    return Content(JsonHelper.ToJson(jsonData2));
                }
                else
                {
                    return HttpNotFound();
                }
            }
            catch (Exception ex)
            {
                // Errors come back as raw message text with a normal success status, so the client
                // must tell them apart from the JSON reply.
                return Content(ex.Message);
            }
        }


        #region 【视图功能】

        /// <summary>
        /// 列表视图
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryList()
        {
            // Returns the view named after this action, with no model.
            return View();
        }
        
        /// <summary>
        /// 列表视图  所有
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryListForAll()
        {
            // Returns its default view with no model.
            return View();
        }
        
        /// <summary>
        /// 列表视图  与本人相关
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryListForRelativeMe()
        {
            // Returns its default view with no model.
            return View();
        }

        #endregion
    }
}
