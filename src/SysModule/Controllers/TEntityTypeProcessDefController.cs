/*
 * Serves JSON endpoints for process definitions tied to entity types: a jqGrid listing, a dropdown
 * listing, loading one record, saving, deleting, uploading a file, two lookup lists, and a
 * field-uniqueness check. Each action calls one or more business-layer services held in the
 * injected properties, reshapes the returned entities into anonymous objects, and writes them with
 * ToJson as raw content. Saving stamps audit and status fields on the entity. Deleting first
 * checks every requested code against the workflow service before removing any record.
 */
namespace ZalraRen.Areas.SysModule.Controllers
{
	using System;
	using System.IO;
	using System.Web;
	using System.Web.UI;
	using System.Web.SessionState;
	using System.Threading;
	using System.Web.UI.WebControls;
	using System.Web.Security;
	using System.Web.Mvc;
    using System.Globalization;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections;
    using System.Diagnostics;

    using ZalraRen.Data;
    using ZalraRen.Service;
    using ZalraRen.Utility;
    using ZalraRen.Areas.SysModule.Controllers;
    using System.Net.Http;
	
    /// <summary>
    /// User names come from _ITUserBll, and CurrentUserId and CurrentLoginUser are used; none of
    /// these is declared here, so they come from PublicController.
    /// </summary>
    public class TEntityTypeProcessDefController : PublicController
    {
		#region 依赖注入

		/// <summary>
		/// These services are public settable properties, not constructor arguments, so each must
		/// be assigned before any action that uses it runs.
		/// </summary>
		public ITEntityTypeProcessDefBll _ITEntityTypeProcessDefBll { get; set; }
		public ITRoleBll _ITRoleBll { get; set; }
		public ITEntityTypeBll _ITEntityTypeBll {get; set;}
        public IWorkFlow _IWorkFlow { get; set; }
		#endregion

        #region 获取数据
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string entityTypeProcessDefID)
        {
            // The timer runs around the query and the projection, and the elapsed value is sent to
            // the client as costtime.
            Stopwatch stopWatch = CommonHelper.TimerStart();

            // jqgridparam is passed by ref so the business layer can write the paging totals into
            // it, which are read back when the response is built below.
            IList<TEntityTypeProcessDef> queryData = _ITEntityTypeProcessDefBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each row triggers its own lookups: up to two user-name queries and one entity-type
            // query, so a page of 20 rows can cost up to 60 extra calls. An empty creator or
            // editor Guid skips the lookup and yields "". Dates use an invariant yyyy-MM-dd
            // HH:mm:ss format, so output does not vary with the server culture.
            var jsonData = queryData.Select(entity => new
            {

                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                EntityTypeProcessDefID = entity.EntityTypeProcessDefID,
                EntityType = _ITEntityTypeBll.LoadFromId(entity.EntityType).EntityTypeName.ToString(),
                ProcessDefName = entity.ProcessDefName,
                ProcessDefCode = entity.ProcessDefCode,
                RoleType = entity.RoleType,
                Speciality = entity.Speciality,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                OrderNo = entity.OrderNo,
                TEntityTypeProcessDef_Flag = entity.TEntityTypeProcessDef_Flag,
                Sys_Creater = entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
            });

            // total, page, records and rows are the field names a jqGrid JSON reader expects for
            // paging.
            var jsonStr = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopWatch),
                rows = jsonData
            };

            return Content(jsonStr.ToJson());
        }

        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string EntityTypeProcessDefID)
        {
            IList<TEntityTypeProcessDef> queryData = new List<TEntityTypeProcessDef>();
            // A non-empty id selects a lookup by id; otherwise the same paged keyword search as
            // the grid runs, which also updates jqgridparam.
            if (EntityTypeProcessDefID != null && EntityTypeProcessDefID != "")
                queryData = _ITEntityTypeProcessDefBll.FindListById(EntityTypeProcessDefID);
            else
                queryData = _ITEntityTypeProcessDefBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // StudId and StudName repeat the id and the raw entity type value under a second pair
            // of names.
            var jsonData = queryData.Select(entity => new
            {

                EntityTypeProcessDefID = entity.EntityTypeProcessDefID,
                EntityType = entity.EntityType,
                StudId = entity.EntityTypeProcessDefID,
                StudName = entity.EntityType,
            });

            return Content(jsonData.ToJson());
        }
        #endregion

        #region 表单操作

        /// <summary>
        /// 加载实体数据
        /// </summary>
        /// <param name="KeyValue">实体主键</param>
        /// <returns>json字符串</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a malformed key, and this action has no try/catch around it.
            var entity = _ITEntityTypeProcessDefBll.LoadFromId(Guid.Parse(KeyValue));
            // Unlike the grid listing, EntityType is returned as the stored value rather than the
            // resolved type name, so a form control can bind to it.
            var jsonStr = new
            {
                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                EntityTypeProcessDefID = entity.EntityTypeProcessDefID,
                EntityType = entity.EntityType,
                ProcessDefName = entity.ProcessDefName,
                ProcessDefCode = entity.ProcessDefCode,
                RoleType = entity.RoleType,
                Speciality = entity.Speciality,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                OrderNo = entity.OrderNo,
                TEntityTypeProcessDef_Flag = entity.TEntityTypeProcessDef_Flag,
                Sys_Creater = entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
            };

            string data = jsonStr.ToJson();
            return Content(data);

        }


        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary>
        /// <param name="KeyValue">主键值(为空代表新增)</param>
        /// <param name="formT">实体</param>
        /// <returns>json字符串</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TEntityTypeProcessDef formT)
        {

            try
            {
                var entity = new TEntityTypeProcessDef();
                // An empty KeyValue means insert and a non-empty one means update; the same test
                // later decides whether creator fields are set.
                var actionType = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {

                    // On edit, the stored entity is loaded, so fields the form does not copy over,
                    // such as OrderNo and IsChecked, keep their saved values.
                    entity = _ITEntityTypeProcessDefBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.EntityTypeProcessDefID = Guid.NewGuid();
                }
                entity.EntityType = formT.EntityType;
                entity.ProcessDefName = formT.ProcessDefName;
                entity.ProcessDefCode = formT.ProcessDefCode;
                entity.RoleType = formT.RoleType;
                entity.Speciality = formT.Speciality;
                // These flags are forced on every save, whatever the form posted, so saving always
                // leaves the record flagged, not deleted, not temporary and valid.
                entity.TEntityTypeProcessDef_Flag = true;
                // Creator and creation time are set only on insert, so edits keep the original
                // creator.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_Creater = this.CurrentUserId;
                    entity.Sys_CreateTime = System.DateTime.Now;
                }
                entity.EditDate = System.DateTime.Now;
                entity.EditUserId = this.CurrentUserId;
                entity.DelFlag = false;
                entity.IsTemp = false;
                entity.IsValid = true;

                _ITEntityTypeProcessDefBll.SaveOrUpdate(entity);


                // Code "1" marks success and "-1" failure; on failure the exception message is
                // added to the text.
                return Content(new JsonMessage { Success = true, Code = "1", Message = actionType }.ToString());

            }
            catch (Exception ex)
            {
                return Content(new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
            }
        }


        public ActionResult TEntityTypeList()
        {
            // Only entity types whose DelFlag equals "false" are offered, as Value/Text pairs for
            // a dropdown.
            string[] queryPropertyNames = { TEntityType.PropertyNameDelFlag };
            string[] queryPropertyValues = { "false" };
            string[] queryRelations = { "=" };
            var result = _ITEntityTypeBll.FindListByPropertyHql(queryPropertyNames, queryPropertyValues, queryRelations, "");
            var jsonStr = result.Select(entity => new
            {
                Value = entity.TEntityTypeOID,
                Text = entity.EntityTypeName,
            });
            return Content(jsonStr.ToJson());
        }

        /// <summary>
        /// 根据多个ID删除实体
        /// </summary>
        /// <param name="KeyValues">主键集合，以','隔开，如(1,2,3)</param>
        /// <returns>json字符串</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool beforeDelete = true;
                string actionProcessResult = "删除失败。";
                // The ids are checked in one pass and deleted in a second pass, so if any
                // definition is still in use, none of the ids is deleted.
                string[] keyArr = KeyValues.Split(',');

                foreach (string OID in keyArr)
                {
                    string processDefCode = this._ITEntityTypeProcessDefBll.LoadFromId(Guid.Parse(OID.Trim())).ProcessDefCode.Trim();

                    // The scan stops at the first code the workflow service reports as in use, and
                    // the message names only that code.
                    if (this._IWorkFlow.IsLcDefUsered(processDefCode))
                    {
                        actionProcessResult = processDefCode + ",有被引用的地方，不能删除。";
                        beforeDelete = false;
                        break;
                    }
                }

                if (beforeDelete)
                {
                    foreach (string OID in keyArr)
                    {
                        this._ITEntityTypeProcessDefBll.Delete(Guid.Parse(OID));
                    }
                    actionProcessResult = "删除成功。";
                }

                // Success is true whether or not anything was deleted, so the caller tells the
                // outcomes apart by Message. Only a thrown exception gives Success false.
                return Content(new JsonMessage { Success = true, Code = "1", Message = actionProcessResult }.ToString());

            }
            catch (Exception ex)
            {
                return Content(new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
            }
        }

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                System.Threading.Thread.Sleep(1000);

                string errStr = "";

                // A missing file, an empty file name or zero length returns 404 before anything is
                // written.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                else
                {
                    string newFileName = CommonHelper.GetGuid;
                    long i = Filedata.ContentLength;
                    string fileExt = Path.GetExtension(Filedata.FileName); //文件扩展名
                    // An extension that CommonHelper.IsServerScript matches is refused with an
                    // error message and an empty filelink.
                    if (CommonHelper.IsServerScript(fileExt))
                    {
                        return Content(new { errorMsg = "不允许上传该类型的文件。", filelink = "" }.ToJson());
                    }
                    string dateStr = System.DateTime.Now.ToString("yyyyMMdd");
                    string userId = "userid";
                    // The relative path is ~/Upload/File/{user segment}/{yyyyMMdd}/{new
                    // id}{extension}, and Server.MapPath turns it into a physical path.
                    string uploadPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userId, dateStr, newFileName, fileExt);
                    string serverupLoadFile = Server.MapPath(uploadPath);
                    string dir = Path.GetDirectoryName(serverupLoadFile);
                    // Directory.CreateDirectory does nothing if the folder already exists, so
                    // repeated uploads on the same day are fine.
                    Directory.CreateDirectory(dir);
                    // An existing file at the path is not overwritten. The name is a fresh id from
                    // CommonHelper.GetGuid.
                    if (!System.IO.File.Exists(serverupLoadFile))
                    {
                        Filedata.SaveAs(serverupLoadFile);
                    }
                    //filename-1原始文件名称;fileext-2扩展名；filepath-3储存路径；filesize-4大小

                    var jsonStr = new { fileid = newFileName, folderid = FolderId, filename = Filedata.FileName, filepath = uploadPath, filesize = i.ToString(), fileext = fileExt, description = "", cztime = "", czrname = "" };
                    var jsonResult = new { errorMsg = errStr, filelink = jsonStr };

                    return Content(jsonResult.ToJson());

                }

            }
            catch (Exception ex)
            {
                // Errors here come back as the bare exception message, not in the JSON shape used
                // on success.
                return Content(ex.Message);
            }
        }

        public ActionResult ListRole()
        {
            // Roles must have both flags true, RoleTypeCode "2" and the same IDN as the logged-in
            // user, sorted by role name. Appending "" turns a null IDN into an empty string before
            // Trim.
            string[] queryPropertyNames = { TRole.PropertyNameTRole_Flag, TRole.PropertyNameTRole_ActiveFlag, TRole.PropertyNameRoleTypeCode, TRole.PropertyNameIDN };
            string[] queryPropertyValues = { "true", "true", "2", (CurrentLoginUser.IDN + "").Trim() };
            string[] queryRelations = { "=", "=", "=", "=" };
            string orderBy = TRole.PropertyNameTRoleName;
            var result = _ITRoleBll.FindListByPropertyHql(queryPropertyNames, queryPropertyValues, queryRelations, orderBy);
            var jsonStr = result.Select(entity => new
            {
                Value = entity.TRoleOID,
                Text = entity.TRoleName,
            });
            return Content(jsonStr.ToJson());
        }
		#endregion  		

		#region FormValidate checkExist用
		public ActionResult IsFieldValueExist(string fieldName, string recValue)
		 {
			 // Code is "0" when the value is free and "1" when it already exists, which is the
			 // result the form's remote uniqueness check reads.
			 string code = "0";
		     if (_ITEntityTypeProcessDefBll.CheckFieldValueExist<TEntityTypeProcessDef>(fieldName, recValue))
		     {
				 code = "1";
		     }

			return Content(new JsonMessage { Code = code  }.ToString());
		}
		#endregion  
    }
}
