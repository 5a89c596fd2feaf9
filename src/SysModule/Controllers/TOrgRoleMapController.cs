/*
 * Serves JSON endpoints for records that link an organization to a role: a paged grid list, a
 * dropdown list, a single-record read, create/edit, a comma-separated delete, a file upload, and
 * dropdown sources for organizations and roles. Each endpoint returns its result as text through
 * Content, serialized with ToJson or JsonMessage.ToString. The grid list and the single read
 * flatten a mapping in the same way. Creator and editor ids become user names, dates become
 * invariant strings, and the linked organization and role become an OID and a name, with empty
 * defaults when the link is null. Create/edit and delete catch every exception and answer with
 * Code "1" on success or "-1" on failure.
 */
namespace ZalraRen.Areas.SysModule.Controllers
{
    using ZalraRen.Data;
    using ZalraRen.Service;
    using ZalraRen.Utility;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// Every action writes its own response string instead of returning a JsonResult, so the client
    /// receives plain content that it parses itself.
    /// </summary>
    public class TOrgRoleMapController : PublicController
    {
        /// <summary>
        /// Mapping service, used by every action except the upload and the two foreign-key
        /// dropdowns.
        /// </summary>
        public ZalraRen.Service.ITOrgRoleMapBll _ITOrgRoleMapBll { get; set; }

        /// <summary>
        /// Resolves the organization id in SubmitForm and feeds the organization dropdown.
        /// </summary>
        public ZalraRen.Service.ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary>
        /// Resolves the role id in SubmitForm and feeds the role dropdown.
        /// </summary>
        public ZalraRen.Service.ITRoleBll _ITRoleBll { get; set; }

        public ZalraRen.Service.ITRoleUserMapBll _ITRoleUserMapBll { get; set; }

        /// <summary>
        /// jqgridparam carries paging and sorting in, and through ref the service fills total, page
        /// and records, which are copied into the response afterwards.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string TOrganize_Fk, string TRole_Fk, string tOrgRoleMappOID)
        {
            var timerStart = CommonHelper.TimerStart();
            // TOrganize_FkName and TRole_FkName exist only as flattened row fields, so the sort
            // key is rewritten to a path on the related entity. For example, " TRole_FkName "
            // trims to a match and sidx becomes "TRole_Fk.TRoleName".
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TOrganize_FkName")
            {
                jqgridparam.sidx = "TOrganize_Fk.OrgName";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TRole_FkName")
            {
                jqgridparam.sidx = "TRole_Fk.TRoleName";
            }
            // This call must run before the response is built, because it sets the paging totals
            // on jqgridparam.
            var tOrgRoleMapBlls = _ITOrgRoleMapBll.FindListByForeignKeys(ref jqgridparam, keywords, TOrganize_Fk, TRole_Fk);
            // Select is deferred, so the projection and its user lookups run only when ToJson
            // enumerates rows. The costtime taken when the response is built therefore excludes
            // them.
            var timeout = tOrgRoleMapBlls.Select(entity =>
            {
                Guid createUserId = entity.CreateUserId;
                // An unset id (default(Guid)) gives an empty name. Otherwise each row makes one
                // lookup per id, so a 20-row page can make up to 40 lookups.
                string userName = entity.CreateUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName;
                Guid editUserId = entity.EditUserId;
                string str2 = entity.EditUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName;
                Guid orgRoleMappOID = entity.TOrgRoleMappOID;
                bool? isMainRole = entity.IsMainRole;
                bool? tOrgRoleMapFlag = entity.TOrgRoleMap_Flag;
                string editDate = "";
                if (entity.EditDate.HasValue)
                {
                    // Invariant formatting keeps the year-month-day 24-hour text the same whatever
                    // the server culture is.
                    editDate = entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                }
                string createTime = "";
                if (entity.CreateTime.HasValue)
                {
                    createTime = entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                }
                // The raw ids are sent again as CreateUserId1 and EditUserId1, because
                // CreateUserId and EditUserId now hold names.
                Guid createUserId1 = entity.CreateUserId;
                Guid userid = entity.EditUserId;
                string editContent = entity.EditContent;
                bool? isTemp = entity.IsTemp;
                bool? isChecked = entity.IsChecked;
                bool? isValid = entity.IsValid;
                int? orderNo = entity.OrderNo;
                bool? delFlag = entity.DelFlag;
                bool? isFlowEnd = entity.IsFlowEnd;
                // A missing organization gives Guid.Empty and an empty name rather than null; the
                // role below is handled the same way.
                Guid tOrganizeOID = new Guid();
                if (entity.TOrganize_Fk != null)
                    tOrganizeOID = entity.TOrganize_Fk.TOrganizeOID;
                string orgName = entity.TOrganize_Fk == null ? "" : entity.TOrganize_Fk.OrgName;
                Guid tRoleOID = new Guid();
                if (entity.TRole_Fk != null)
                    tRoleOID = entity.TRole_Fk.TRoleOID;
                string tRoleName = entity.TRole_Fk == null ? "" : entity.TRole_Fk.TRoleName;
                // TOrganize_FkName and TRole_FkName here are the names that the sort rewrite above
                // expects.
                return new
                {
                    CreateUserId = userName,
                    EditUserId = str2,
                    TOrgRoleMappOID = orgRoleMappOID,
                    IsMainRole = isMainRole,
                    TOrgRoleMap_Flag = tOrgRoleMapFlag,
                    EditDate = editDate,
                    CreateTime = createTime,
                    CreateUserId1 = createUserId1,
                    EditUserId1 = userid,
                    EditContent = editContent,
                    IsTemp = isTemp,
                    IsChecked = isChecked,
                    IsValid = isValid,
                    OrderNo = orderNo,
                    DelFlag = delFlag,
                    IsFlowEnd = isFlowEnd,
                    TOrganize_FkOID = tOrganizeOID,
                    TOrganize_FkName = orgName,
                    TRole_FkOID = tRoleOID,
                    TRole_FkName = tRoleName
                };
            });
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerStart),
                rows = timeout
            };
            return Content(data.ToJson());
        }

        /// <summary>
        /// A non-empty TOrgRoleMappOID takes priority: the keywords and the foreign-key filters are
        /// then ignored.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TOrganize_Fk, string TRole_Fk, string TOrgRoleMappOID)
        {
            IList<TOrgRoleMap> maps = new List<TOrgRoleMap>();
            if ((TOrgRoleMappOID != null) && (TOrgRoleMappOID != ""))
            {
                // Guid.Parse throws on a malformed id, and this action does not catch it.
                maps = this._ITOrgRoleMapBll.FindListById(Guid.Parse(TOrgRoleMappOID));
            }
            else
            {
                maps = this._ITOrgRoleMapBll.FindListByForeignKeys(ref jqgridparam, keywords, TOrganize_Fk, TRole_Fk);
            }
            var timeout = from entity in maps
                          select new { id = entity.TOrgRoleMappOID, text = entity.TOrganize_Fk, value = entity.TOrgRoleMappOID, property = entity.TOrganize_Fk };
            return Content(timeout.ToJson());
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action. A null or
        /// malformed KeyValue makes Guid.Parse throw, and that is not caught here.
        /// </summary>
        [ValidateInput(false), HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // After the load, the fields are flattened the same way as a grid row, so both
            // endpoints send the same shape.
            var entity = _ITOrgRoleMapBll.LoadFromId(Guid.Parse(KeyValue));
            Guid createUserId = entity.CreateUserId;
            string userName = entity.CreateUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName;
            Guid editUserId = entity.EditUserId;
            string str2 = entity.EditUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName;
            Guid tOrgRoleMappOID = entity.TOrgRoleMappOID;
            bool? isMainRole = entity.IsMainRole;
            bool? tOrgRoleMapFlag = entity.TOrgRoleMap_Flag;
            string editDate = "";
            if (entity.EditDate.HasValue)
            {
                editDate = entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
            }
            string createTime = "";
            if (entity.CreateTime.HasValue)
            {
                createTime = entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
            }
            Guid createUserId1 = entity.CreateUserId;
            Guid userid = entity.EditUserId;
            string editContent = entity.EditContent;
            bool? isTemp = entity.IsTemp;
            bool? isChecked = entity.IsChecked;
            bool? isValid = entity.IsValid;
            int? orderNo = entity.OrderNo;
            bool? delFlag = entity.DelFlag;
            bool? isFlowEnd = entity.IsFlowEnd;

            Guid tOrganizeOID = new Guid();
            if (entity.TOrganize_Fk != null)
                tOrganizeOID = entity.TOrganize_Fk.TOrganizeOID;
            string orgName = entity.TOrganize_Fk == null ? "" : entity.TOrganize_Fk.OrgName;
            Guid tRoleOID = new Guid();
            if (entity.TRole_Fk != null)
                tRoleOID = entity.TRole_Fk.TRoleOID;
            string tRoleName = entity.TRole_Fk == null ? "" : entity.TRole_Fk.TRoleName;
            var data = new
            {
                CreateUserId = userName,
                EditUserId = str2,
                TOrgRoleMappOID = tOrgRoleMappOID,
                IsMainRole = isMainRole,
                TOrgRoleMap_Flag = tOrgRoleMapFlag,
                EditDate = editDate,
                CreateTime = createTime,
                CreateUserId1 = createUserId1,
                EditUserId1 = userid,
                EditContent = editContent,
                IsTemp = isTemp,
                IsChecked = isChecked,
                IsValid = isValid,
                OrderNo = orderNo,
                DelFlag = delFlag,
                IsFlowEnd = isFlowEnd,
                TOrganize_FkOID = tOrganizeOID,
                TOrganize_FkName = orgName,
                TRole_FkOID = tRoleOID,
                TRole_FkName = tRoleName
            };
            var timeout = data.ToJson();
            return Content(timeout);
        }

        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TOrgRoleMap formT, string TOrganize_Fk, string TRole_Fk)
        {
            try
            {
                TOrgRoleMap entity = new TOrgRoleMap();
                string str = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Loading the existing entity keeps the stored values that the form does not
                    // send; only the edit stamp and editor change.
                    entity = this._ITOrgRoleMapBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = new DateTime?(DateTime.Now);
                    entity.EditUserId = this.CurrentUserId;
                }
                else
                {
                    // A new record gets a fresh id, a creation stamp and creator, TOrgRoleMap_Flag
                    // and IsValid set to true, and IsTemp set to false.
                    entity.TOrgRoleMappOID = Guid.NewGuid();
                    entity.CreateTime = new DateTime?(DateTime.Now);
                    entity.CreateUserId = this.CurrentUserId;
                    entity.TOrgRoleMap_Flag = true;
                    entity.IsValid = true;
                    entity.IsTemp = false;
                }
                entity.IsMainRole = formT.IsMainRole;
                // An empty foreign-key string clears the link. For example, TRole_Fk "" sets
                // TRole_Fk to null, while a malformed id throws and ends in the failure message.
                if (!TOrganize_Fk.IsNullOrEmpty<string>())
                {
                    entity.TOrganize_Fk = _ITOrganizeBll.LoadFromId(Guid.Parse(TOrganize_Fk));
                }
                else
                {
                    entity.TOrganize_Fk = null;
                }
                if (!TRole_Fk.IsNullOrEmpty<string>())
                {
                    entity.TRole_Fk = _ITRoleBll.LoadFromId(Guid.Parse(TRole_Fk));
                }
                else
                {
                    entity.TRole_Fk = null;
                }
                // The save is the last step that can fail; the success message is built only after
                // it returns.
                this._ITOrgRoleMapBll.SaveOrUpdate(entity);
                var data = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = str
                };
                return Content(data.ToString());
            }
            catch (Exception exception)
            {
                // Any exception, including a Guid parse error, is reported with Success false,
                // Code "-1", and the exception text appended to the failure prefix.
                var data = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + exception.Message
                };
                return Content(data.ToString());
            }
        }

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool success = true;
                string message = "删除失败。";
                // Split keeps empty entries, so "a,b," yields a trailing "". Guid.Parse throws on
                // it after a and b are already deleted, and the reply is the failure message.
                var array = KeyValues.Split(new char[] { ',' });
                foreach (var str2 in array)
                {
                    message = "有被引用的地方，不能删除。";
                }
                if (success)
                {
                    // Deletes are not grouped, so ids before a failing one stay deleted.
                    foreach (string str3 in array)
                    {
                        _ITOrgRoleMapBll.Delete(Guid.Parse(str3));
                    }
                    message = "删除成功。";
                }
                var data = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = message
                };
                return Content(data.ToString());
            }
            catch (Exception exception)
            {
                var mg = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + exception.Message
                };
                return Content(mg.ToString());
            }
        }

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                Thread.Sleep(1000);
                string errorMsg = "";
                
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    // A missing file, a missing name or zero bytes all count as no upload.
                    return HttpNotFound();
                }
                var FileEextension = Path.GetExtension(Filedata.FileName);
                // CommonHelper.IsServerScript decides which extensions are refused.
                if (CommonHelper.IsServerScript(FileEextension))
                {
                    return HttpNotFound();
                }
                // The stored name is a new value rather than the client's file name; OriginName
                // keeps the client's name in the reply.
                string newFileName = CommonHelper.GetGuid;
                var UploadEditorFolder = "userid";
                // 文件保存目录
                string ImgFolder = DateTime.Now.ToString("yyyyMMdd");
                // The path is a fixed folder segment, then a yyyyMMdd date folder, then the new
                // name plus the original extension.
                string uploadpath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", UploadEditorFolder, ImgFolder, newFileName, FileEextension);

                var savePath = Server.MapPath(uploadpath);
                var dirPath = Path.GetDirectoryName(savePath);
                // CreateDirectory does nothing if the folder already exists, so repeated uploads
                // on the same day share it.
                Directory.CreateDirectory(dirPath);
                // If a file already exists at that path, nothing is written, but the reply still
                // describes it.
                if (!System.IO.File.Exists(savePath))
                {
                    Filedata.SaveAs(savePath);//保存上传的文件。
                }
                // Success holds errorMsg, which stays an empty string on this path.
                var data = new
                {
                    Success = errorMsg,
                    data = new
                    {
                        id = newFileName,
                        TForeignKey = FolderId,
                        OriginName = Filedata.FileName,
                        LinkPath = uploadpath,
                        Size = Filedata.ContentLength.ToString(),
                        Ext = FileEextension,
                        CreateTime = "",
                        UserId = "",
                        UserName = ""
                    }
                };
                return Content(data.ToJson());
            }
            catch (Exception ex)
            {
                // On an exception the reply is the bare exception message, not JSON.
                return Content(ex.Message);
            }
        }

        #region 外键下拉

        /// <summary>
        /// A non-empty TOrganizeOID loads that organization; otherwise the service returns a
        /// keyword-filtered page. Each item uses the OID as id and value and OrgName as text and
        /// property.
        /// </summary>
        public ActionResult TOrganize_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TOrganizeOID)
        {
            IList<TOrganize> organizes = new List<TOrganize>();
            if ((TOrganizeOID != null) && (TOrganizeOID != ""))
            {
                organizes = this._ITOrganizeBll.FindListById(Guid.Parse(TOrganizeOID));
            }
            else
            {
                organizes = this._ITOrganizeBll.FindListByKeyWords(ref jqgridparam, keywords);
               
            }
            var timeout = from entity in organizes 
            select new { id = entity.TOrganizeOID, text = entity.OrgName, value = entity.TOrganizeOID, property = entity.OrgName };
            return Content(timeout.ToJson());
        }
       


        /// <summary>
        /// Same pattern as the organization dropdown. A non-empty TRoleOID wins; otherwise a
        /// keyword page is returned, with the OID as id and value and TRoleName as text and
        /// property.
        /// </summary>
        public ActionResult TRole_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TRoleOID)
        {
            IList<TRole> roles = new List<TRole>();
            if ((TRoleOID != null) && (TRoleOID != ""))
            {
                roles = this._ITRoleBll.FindListById(Guid.Parse(TRoleOID));
            }
            else
            {
                roles = this._ITRoleBll.FindListByKeyWords(ref jqgridparam, keywords);
               
            }
            var timeout = from entity in roles 
            select new { id = entity.TRoleOID, text = entity.TRoleName, value = entity.TRoleOID, property = entity.TRoleName };
            return Content(timeout.ToJson());
        }
        #endregion

    }
}
