/*
 * Serves the JSON endpoints behind a grid, dropdowns and an edit form for records that link a role
 * to an entity activity (the TModule_Fk side), plus a generic file upload. Reads go through the
 * injected _ITRoleEntityMapBll, _ITEntityActivityBll and _ITRoleBll properties and are flattened
 * into anonymous objects, with creator and editor names looked up through _ITUserBll. Saving loads
 * or creates a record, appends a change log to EditContent, resolves both foreign keys from their
 * id strings, rejects a role/module pair already held by another record, and then persists. Write
 * actions answer with a JsonMessage whose Code is "1" on success and "-1" on failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.XPath;
using ZalraRen.Data;
using ZalraRen.Utility;
using ZalraRen.Service;
using System.Threading;
using Newtonsoft.Json;
using Common.Model;
namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// TRoleEntityMap控制器
    /// </summary>	
    public class TRoleEntityMapController : PublicController
    {
        #region 属性

        /// <summary>
        /// TRoleEntityMapBLL
        /// </summary>
        public ITRoleEntityMapBll _ITRoleEntityMapBll { get; set; }
        /// <summary>
        /// TEntityActivityBLL
        /// </summary>
        public ITEntityActivityBll _ITEntityActivityBll { get; set; }
        /// <summary>
        /// TRoleBLL
        /// </summary>
        public ITRoleBll _ITRoleBll { get; set; }

        #endregion

        #region  Ajax请求

        /// <summary>
		/// 列表Json格式
		/// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string TRole_Fk, string TModule_Fk, string tRoleModuleMapOID)
        {
            var timerStart = CommonHelper.TimerStart();
            // The grid sorts by its flattened column names, which are not entity properties, so
            // they are mapped to navigation paths; for example "TModule_FkName" becomes
            // "TModule_Fk.Name". Any other sidx is passed through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TModule_FkName")
            {
                jqgridparam.sidx = "TModule_Fk.Name";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TRole_FkName")
            {
                jqgridparam.sidx = "TRole_Fk.TRoleName";
            }
            // jqgridparam is passed by ref, and the total, page and records values read when the
            // result is built are whatever this call leaves in it.
            IList<TRoleEntityMap> listEntity = _ITRoleEntityMapBll.FindListByForeignKeys(ref jqgridparam, keywords, TRole_Fk, TModule_Fk);
            var JsonData = new
                {
                    rows = from entity in listEntity
                           select new
                           {
                               // An empty Guid means no user is recorded, so the lookup is skipped
                               // and an empty name is sent. Otherwise each row costs up to two
                               // user lookups.
                               CreateUserIdName = (entity.CreateUserId != new Guid()) ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                               EditUserIdName = (entity.EditUserId != new Guid()) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                               TRoleModuleMapOID = entity.TRoleModuleMapOID,
                               TRoleModuleMap_Flag = entity.TRoleModuleMap_Flag,
                               EditDateString = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                               CreateTimeString = entity.CreateTime.HasValue ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                               CreateUserId = entity.CreateUserId,
                               EditUserId = entity.EditUserId,
                               EditContent = entity.EditContent,
                               IsTemp = entity.IsTemp,
                               IsChecked = entity.IsChecked,
                               IsValid = entity.IsValid,
                               OrderNo = entity.OrderNo,
                               DelFlag = entity.DelFlag,
                               IsFlowEnd = entity.IsFlowEnd,
                               TModule_Fk = (entity.TModule_Fk == null) ? new Guid() : entity.TModule_Fk.TEntityActivityOID,
                               TModule_Fk_TEntityActivityOID_Text = (entity.TModule_Fk == null) ? "" : entity.TModule_Fk.Name,
                               TRole_Fk = (entity.TRole_Fk == null) ? new Guid() : entity.TRole_Fk.TRoleOID,
                               TRole_Fk_TRoleOID_Text = (entity.TRole_Fk == null) ? "" : entity.TRole_Fk.TRoleName,
                           }
                }; var jsonPageResul = new JsonPageResul<Object>(jqgridparam.total, jqgridparam.page, jqgridparam.records, CommonHelper.TimerEnd(timerStart), JsonData.rows);
            return Content(jsonPageResul.ToJson());
        }
        /// <summary>
		/// 列表Json格式--DDL
		/// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TRole_Fk, string TModule_Fk, string TRoleModuleMapOID)
        {
            IList<TRoleEntityMap> listEntity = new List<TRoleEntityMap>();
            // A non-empty id selects that single record and ignores keywords and foreign-key
            // filters. Guid.Parse throws FormatException on a non-Guid string, and this action
            // does not catch it.
            if (TRoleModuleMapOID != null && TRoleModuleMapOID != "")
                listEntity = _ITRoleEntityMapBll.FindListById(Guid.Parse(TRoleModuleMapOID));
            else
                listEntity = _ITRoleEntityMapBll.FindListByForeignKeys(ref jqgridparam, keywords, TRole_Fk, TModule_Fk);
            var ddlData = from entity in listEntity
                          select new
                          {
                              Id = entity.TRoleModuleMapOID,
                              Text = (entity.TRole_Fk == null) ? "" : entity.TRole_Fk.TRoleName,
                              TRoleModuleMapOID = entity.TRoleModuleMapOID,
                              TRole_Fk = entity.TRole_Fk,
                          };
            return Content(ddlData.ToJson());
        }

        /// <summary>
		/// 列表Json格式--Entity
		/// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // KeyValue must be a Guid string, or Guid.Parse throws. The object below has the same
            // shape as a grid row, so the form can bind the same field names.
            var toEntity = _ITRoleEntityMapBll.LoadFromId(Guid.Parse(KeyValue));
            var entity = new
            {
                CreateUserIdName = (toEntity.CreateUserId != new Guid()) ? _ITUserBll.FindEntityByGet(toEntity.CreateUserId).UserName : "",
                EditUserIdName = (toEntity.EditUserId != new Guid()) ? _ITUserBll.FindEntityByGet(toEntity.EditUserId).UserName : "",
                TRoleModuleMapOID = toEntity.TRoleModuleMapOID,
                TRoleModuleMap_Flag = toEntity.TRoleModuleMap_Flag,
                EditDateString = toEntity.EditDate.HasValue ? toEntity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                CreateTimeString = toEntity.CreateTime.HasValue ? toEntity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                CreateUserId = toEntity.CreateUserId,
                EditUserId = toEntity.EditUserId,
                EditContent = toEntity.EditContent,
                IsTemp = toEntity.IsTemp,
                IsChecked = toEntity.IsChecked,
                IsValid = toEntity.IsValid,
                OrderNo = toEntity.OrderNo,
                DelFlag = toEntity.DelFlag,
                IsFlowEnd = toEntity.IsFlowEnd,
                TModule_Fk = (toEntity.TModule_Fk == null) ? new Guid() : toEntity.TModule_Fk.TEntityActivityOID,
                TModule_Fk_TEntityActivityOID_Text = (toEntity.TModule_Fk == null) ? "" : toEntity.TModule_Fk.Name,
                TRole_Fk = (toEntity.TRole_Fk == null) ? new Guid() : toEntity.TRole_Fk.TRoleOID,
                TRole_Fk_TRoleOID_Text = (toEntity.TRole_Fk == null) ? "" : toEntity.TRole_Fk.TRoleName,
            };
            string resFormat = JsonHelper.ToJson(entity);
            return Content(resFormat);
        }

        /// <summary>
		/// 保存
		/// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TRoleEntityMap formT, string TRole_Fk, string TModule_Fk)
        {
            try
            {
                // The fresh instance is kept only for a new record. When editing it is replaced by
                // the stored entity, so fields the form does not post keep their stored values.
                TRoleEntityMap toUpdate = new TRoleEntityMap();
                string dialogMessage = (KeyValue == "" ? "新增成功。" : "编辑成功。");
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    toUpdate = _ITRoleEntityMapBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key here, before the duplicate check at the end
                    // compares keys.
                    toUpdate.TRoleModuleMapOID = System.Guid.NewGuid();
                }
                // Only edits are logged, one entry per changed field, each entry being user name,
                // current time, "Field:old=>new" and a line break. For example, changing the flag
                // from A to B appends "...TRoleModuleMap_Flag:A=>B<br/>". New records add an empty
                // string.
                toUpdate.EditContent +=
                    ( (!string.IsNullOrEmpty(KeyValue))
                       && (toUpdate.TRoleModuleMapOID != formT.TRoleModuleMapOID)
                       ?
                         CurrentLoginUser.UserName +
                         DateTime.Now.ToString() +
                         "TRoleModuleMapOID:" + toUpdate.TRoleModuleMapOID + "=>" + formT.TRoleModuleMapOID +
                         "<br/>"
                       : "") +
                    ((!string.IsNullOrEmpty(KeyValue))
                       && (toUpdate.TRoleModuleMap_Flag != formT.TRoleModuleMap_Flag)
                       ?
                         CurrentLoginUser.UserName +
                         DateTime.Now.ToString() +
                         "TRoleModuleMap_Flag:" + toUpdate.TRoleModuleMap_Flag + "=>" + formT.TRoleModuleMap_Flag +
                         "<br/>"
                       : "");
                // A posted empty Guid leaves the loaded or newly generated key in place, so a form
                // without an id field does not blank the key.
                if (formT.TRoleModuleMapOID != Guid.Empty)
                    toUpdate.TRoleModuleMapOID = formT.TRoleModuleMapOID;
                toUpdate.TRoleModuleMap_Flag = formT.TRoleModuleMap_Flag;
                // An empty id string clears the reference instead of keeping the old one.
                if (!TModule_Fk.IsNullOrEmpty())
                {
                    toUpdate.TModule_Fk = _ITEntityActivityBll.LoadFromId(TModule_Fk);
                }
                else
                    toUpdate.TModule_Fk = null;
                if (!TRole_Fk.IsNullOrEmpty())
                {
                    toUpdate.TRole_Fk = _ITRoleBll.LoadFromId(TRole_Fk);
                }
                else
                    toUpdate.TRole_Fk = null; JqGridParam jqListParam = new JqGridParam();
                // A default JqGridParam is used for this lookup with no keywords. Any matching
                // record with a different key counts as a duplicate pair, while the record being
                // edited matches itself and passes.
                if (_ITRoleEntityMapBll.FindListByForeignKeys(ref jqListParam, null, TRole_Fk, TModule_Fk).Any(m => m.TRoleModuleMapOID != toUpdate.TRoleModuleMapOID))
                {
                    JsonMessage jm = new JsonMessage();
                    jm.Success = false;
                    jm.Code = "-1";
                    jm.Message = "操作失败：关联表中有该项关联数据";
                    return Content(jm.ToString());
                }
                // Nothing is written until every step above has passed, so a rejected duplicate
                // leaves the store unchanged.
                _ITRoleEntityMapBll.SaveOrUpdate(toUpdate); JsonMessage jm1 = new JsonMessage();
                jm1.Success = true;
                jm1.Code = "1";
                jm1.Message = dialogMessage;
                return Content(jm1.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, including a Guid.Parse failure or a failed lookup, becomes a
                // failure message carrying the exception text.
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
		/// 删除
		/// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool res = true;
                string message = "删除失败。";

                // KeyValues is a comma-separated list of Guid strings, so "a,b" yields two ids.
                string[] idList = KeyValues.Split(',');
                foreach (string id in idList)
                {
                    message = "有被引用的地方，不能删除。";
                }

                if (res)
                {
                    // Ids are deleted one at a time. If a later id fails to parse or delete, the
                    // earlier deletes have already run and the catch reports failure.
                    foreach (string id in idList)
                    {
                        _ITRoleEntityMapBll.Delete(Guid.Parse(id));
                    }
                    message = "删除成功。";
                } JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = message;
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
        /// 上传文件。
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Blocks the request thread for one second before any checks run.
                Thread.Sleep(1000); string msg = "";
                // A missing file, a missing name or zero length returns 404 instead of a JSON
                // message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                } string id = CommonHelper.GetGuid;
                long size = Filedata.ContentLength; string extension = Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper classes as server script are refused with a
                // plain-text reply.
                if (CommonHelper.IsServerScript(extension))
                {
                    return Content("不允许上传该类型的文件。");
                }
                string dateFolder = DateTime.Now.ToString("yyyyMMdd");
                string userId = "userid";
                // The stored file goes under a per-day folder named yyyyMMdd, as Guid plus
                // original extension, for example "~/Upload/File/userid/{day}/{id}.pdf".
                string newVirtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userId, dateFolder, id, extension);
                string uploadfilepath = Server.MapPath(newVirtualPath);
                // Directory.CreateDirectory does nothing if the folder already exists, so repeat
                // uploads on the same day do not fail here.
                string path = Path.GetDirectoryName(uploadfilepath); Directory.CreateDirectory(path);
                // An existing file at this path is not overwritten, but its path is still
                // returned.
                if (!System.IO.File.Exists(uploadfilepath))
                {
                    Filedata.SaveAs(uploadfilepath);
                }
                // The client receives the generated id, the virtual path and the size as a string.
                // The process-related fields are always empty here.
                var JsonData = new { id = id, FolderId = FolderId, FILE_NAME = Filedata.FileName, NEW_VIRTUAL_PATH = newVirtualPath, FILE_SIZE = size.ToString(), FILE_TYPE = extension, ProcName = "", EptTableId = "", ProcActivity = "" };
                var jsonPageResul = new { Message = msg, JsonData };
                return Content(jsonPageResul.ToJson());
            }
            catch (Exception ex)
            {
                // Unlike the other actions, errors come back as bare message text rather than a
                // JsonMessage.
                return Content(ex.Message);
            }
        }

        #endregion

        #region  下拉框数据源

        /// <summary>
        /// 关联列表Json格式--DDL
        /// </summary>
        public ActionResult TModule_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TEntityActivityOID)
        {
            IList<TEntityActivity> listEntity = new List<TEntityActivity>();
            // This follows the same pattern as ListJsonForDdl: an id selects one activity, and
            // otherwise a keyword search runs with paging passed by ref.
            if (TEntityActivityOID != null && TEntityActivityOID != "")
                listEntity = _ITEntityActivityBll.FindListById(Guid.Parse(TEntityActivityOID));
            else
                listEntity = _ITEntityActivityBll.FindListByKeyWords(ref jqgridparam, keywords);
            var ddlData = from entity in listEntity
                          select new
                          {
                              // Id and Text are the generic dropdown fields. The activity's own
                              // key and name are repeated under their real names.
                              Id = entity.TEntityActivityOID,
                              Text = entity.Name,
                              TEntityActivityOID = entity.TEntityActivityOID,
                              Name = entity.Name,
                          };
            return Content(ddlData.ToJson());
        }

        /// <summary>
        /// 关联列表Json格式--DDL
        /// </summary>
        public ActionResult TRole_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TRoleOID)
        {
            IList<TRole> listEntity = new List<TRole>();
            // A non-empty TRoleOID must parse as a Guid, and otherwise the roles are searched by
            // keywords.
            if (TRoleOID != null && TRoleOID != "")
                listEntity = _ITRoleBll.FindListById(Guid.Parse(TRoleOID));
            else
                listEntity = _ITRoleBll.FindListByKeyWords(ref jqgridparam, keywords);
            var ddlData = from entity in listEntity
                          select new
                          {
                              // Roles map to the same Id/Text dropdown shape, with the role's key
                              // and name also sent under their own names.
                              Id = entity.TRoleOID,
                              Text = entity.TRoleName,
                              TRoleOID = entity.TRoleOID,
                              TRoleName = entity.TRoleName,
                          };
            return Content(ddlData.ToJson());
        }

        #endregion

    }

}
