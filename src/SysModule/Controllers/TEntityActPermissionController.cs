/*
 * Serves an admin grid for permission records that link an entity type, an entity activity and an
 * action model under a flow action id. The grid and dropdown actions pass the incoming JqGridParam
 * by ref into the business-layer lookups, then read its paging totals back into the JSON they
 * return. SubmitForm replaces every record that shares a flow action id with one new record per
 * selected action model, and marks those models as used. The other actions delete records by
 * comma-separated ids, return form values as JSON, store an uploaded file under a dated folder,
 * and feed the three foreign-key dropdowns.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Areas.SysModule.Controllers;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Collections.Generic;
using ZalraRen.Service;
using System.Threading;

namespace ZalraRen.Areas.SysModule.Controllers
{

    /// <summary>
    /// The business-layer services are public settable properties that nothing in this class
    /// assigns, and every action that uses one calls it without a null check, so they must be set
    /// before any request runs.
    /// </summary>
    public class TEntityActPermissionController : PublicController
    {
        public ITEntityActPermissionBll _ITEntityActPermissionBll { get; set; }

        /// <summary>
        /// Supplies the action models chosen in SubmitForm, and saves a model back when SubmitForm
        /// flips its IsUsed flag.
        /// </summary>
        public ITActModelBll _ITActModelBll{ get; set; }

        public ITEntityActivityBll _ITEntityActivityBll{ get; set; }

        public ITEntityTypeBll _ITEntityTypeBll{ get; set; }

        #region 结果视图
        /// <summary>
        /// Builds one page of grid rows. The grid's display-only foreign-key column names are
        /// rewritten to the related property paths before the lookup, so sorting by a name column
        /// orders by the related entity's field. total, page and records are read from jqgridparam
        /// after the by-ref call, not computed here.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string TEntityType_Fk, string TActModel_Fk, string TEntityActivity_Fk, string tEntityActPermissionOID)
        {
            var watch = CommonHelper.TimerStart();
            // Trim applies only to the comparison, so " TActModel_FkName" also becomes
            // "TActModel_Fk.ActionId", and a name that matches none of the three checks is passed
            // on unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TActModel_FkName")
            {
                jqgridparam.sidx = "TActModel_Fk.ActionId";
            }

            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TEntityActivity_FkName")
            {
                jqgridparam.sidx = "TEntityActivity_Fk.Name";
            }

            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TEntityType_FkName")
            {
                jqgridparam.sidx = "TEntityType_Fk.EntityTypeName";
            }

            var list = _ITEntityActPermissionBll.FindListByForeignKeys(ref jqgridparam, keywords, TEntityType_Fk, TActModel_Fk, TEntityActivity_Fk);

            // A missing related entity gives an empty name instead of a null dereference, and a
            // missing creation time gives an empty string. The invariant culture keeps the time
            // text the same whatever the server culture is.
            var q = list.Select(entity => new
            {
                TEntityActPermissionOID = entity.TEntityActPermissionOID,
                ActionID = entity.ActionID,
                ActionName = entity.ActionName,
                ActionClass = entity.ActionClass,
                TEntityActPermission_Flag = entity.TEntityActPermission_Flag,
                FlowActionID = entity.FlowActionID,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                OrderNo = entity.OrderNo,
                TActModel_FkName = entity.TActModel_Fk != null ? entity.TActModel_Fk.ActionId : "",
                TEntityActivity_FkName = entity.TEntityActivity_Fk != null ? entity.TEntityActivity_Fk.Name : "",
                TEntityType_FkName = entity.TEntityType_Fk != null ? entity.TEntityType_Fk.EntityTypeName : ""
            });
            // Select is deferred, so the per-row mapping has not run yet when costtime is taken.
            // It runs when ToJson walks the rows.
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = q
            };
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// Returns id/text pairs for a dropdown. A non-empty TEntityActPermissionOID switches to
        /// lookup by id and bypasses the keyword and foreign-key filters. Otherwise the same
        /// filtered search as the grid is used. Both id fields carry the key and both text fields
        /// carry ActionID.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TEntityType_Fk, string TActModel_Fk, string TEntityActivity_Fk,
					string TEntityActPermissionOID)
        {
            IList<TEntityActPermission> entities = new List<TEntityActPermission>();
            if (TEntityActPermissionOID != null && TEntityActPermissionOID != "")
                entities = _ITEntityActPermissionBll.FindListById(TEntityActPermissionOID);
            else
                entities = _ITEntityActPermissionBll.FindListByForeignKeys(ref jqgridparam, keywords, TEntityType_Fk, TActModel_Fk, TEntityActivity_Fk);

            var q = entities.Select(entity => new { id = entity.TEntityActPermissionOID, text = entity.ActionID, selectid = entity.TEntityActPermissionOID, selecttext = entity.ActionID });
            return Content(JsonHelper.ToJson(q));
        }

        #endregion

        #region 表单html

        /// <summary>
        /// Returns form values as JSON, built from a new entity that gets a fresh key on each call.
        /// Wherever a related reference is null, its OID field gets a new random Guid and its name
        /// field is empty.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            TEntityActPermission entity = new TEntityActPermission();
			entity.TEntityActPermissionOID = Guid.NewGuid();
			// A creator name is looked up only when Sys_Creater is not Guid.Empty, so an unset
			// creator yields an empty name without calling the user service.
			string h = entity.Sys_Creater==Guid.Empty?"":_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
			string Sys_Creater__Name = entity.Sys_Creater==Guid.Empty?"":_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
			var data = new
            {
                h = h,
				Sys_Creater__Name= Sys_Creater__Name,
				TEntityActPermissionOID= entity.TEntityActPermissionOID,
                ActionID= entity.ActionID,
                ActionName= entity.ActionName,
                ActionClass= entity.ActionClass,
                TEntityActPermission_Flag= entity.TEntityActPermission_Flag,
                FlowActionID= entity.FlowActionID,
                Sys_CreateTime= !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater= entity.Sys_Creater,
                Action= "27507739-b082-4f76-ba32-6155aeb8a557,70385bda-7ae9-4c41-87c2-86de286ea7b2,03a9d6b6-896d-49ed-9025-d0efaeef6cdc,e30fa136-04c2-4f56-8903-34deccfc93a2",					
                OrderNo= entity.OrderNo,
                TActModel_FkTActModelOID= entity.TActModel_Fk!=null? entity.TActModel_Fk.TActModelOID: Guid.NewGuid(),
                TActModel_FkActionName= entity.TActModel_Fk!=null? entity.TActModel_Fk.ActionId: "",
                TEntityActivity_FkTEntityActivityOID= entity.TEntityActivity_Fk!=null? entity.TEntityActivity_Fk.TEntityActivityOID: Guid.NewGuid(),
                TEntityActivity_FkName= entity.TEntityActivity_Fk!=null? entity.TEntityActivity_Fk.Name: "",
                TEntityType_FkTEntityTypeOID= entity.TEntityType_Fk!=null? entity.TEntityType_Fk.TEntityTypeOID: Guid.NewGuid(),
                TEntityType_FkEntityTypeName= entity.TEntityType_Fk!=null? entity.TEntityType_Fk.EntityTypeName: ""				
			};
            var result = JsonHelper.ToJson(data);
            return Content(result);
        }
        #endregion

        #region 提交数据
        /// <summary>
        /// Replaces the permissions of one flow action. ActModelLst is a comma-separated list of
        /// action model ids, and each piece is trimmed before parsing. For example "a, b" gives two
        /// ids. The model ids, the activity id and the type id are all parsed before anything is
        /// cleared, so a malformed Guid or a null field reaches the catch before stored data is
        /// touched.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TEntityActPermission formT, string TEntityType_Fk, string TActModel_Fk, string TEntityActivity_Fk)
        {
            try
            {
                var flowActionID = formT.FlowActionID.Trim();
                var idslist = formT.ActModelLst.Split(',');
                var modelIds = idslist.Select(s => Guid.Parse(s.Trim())).ToList();
                var activityId = Guid.Parse(TEntityActivity_Fk);
                var typeId = Guid.Parse(TEntityType_Fk);
                if (idslist.Length > 0)
                {
                     // Existing records with this flow action id are removed first. On success,
                     // the stored set for the flow action is exactly the selected models: with ids
                     // a and b, two records remain.
                     _ITEntityActPermissionBll.ClearDataByFlowAction(flowActionID);
                    foreach (var TActModel_Fk1 in modelIds)
                    {
                        // The loaded model is dereferenced below for ActionId and ActionName,
                        // which are copied onto the new record.
                        var ACTModel = _ITActModelBll.LoadFromId(TActModel_Fk1);
                        var entity = new TEntityActPermission();
                        entity.TEntityActPermissionOID = Guid.NewGuid();
                        entity.TEntityActPermission_Flag = true;
                        // Both ids are fixed before the loop, so every record written in it points
                        // at the same activity and entity type.
                        entity.TEntityActivity_Fk = _ITEntityActivityBll.LoadFromId(activityId);
                        entity.TEntityType_Fk = _ITEntityTypeBll.LoadFromId(typeId);
                        entity.TActModel_Fk = ACTModel;
                        entity.FlowActionID = flowActionID;
                        entity.ActionClass = formT.ActionClass;
                        entity.Sys_CreateTime = System.DateTime.Now;
                        entity.Sys_Creater = CurrentUserId;
                        // Every record from this form gets OrderNo 1, so ordering by OrderNo does
                        // not separate them.
                        entity.OrderNo = 1;
                        entity.ActionID = ACTModel.ActionId;
                        entity.ActionName = ACTModel.ActionName;

                        _ITEntityActPermissionBll.SaveOrUpdate(entity);

                        // IsUsed is nullable. A model is marked used and saved only when the flag
                        // holds false. A null flag stays null, and a flag that is already true
                        // causes no extra save.
                        if (ACTModel.IsUsed.HasValue && ACTModel.IsUsed != true)
                        {
                            ACTModel.IsUsed = true;
                            _ITActModelBll.SaveOrUpdate(ACTModel);
                        }
                    }
                }

                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = "成功保存" };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Failures come back as ordinary content with Success false and the exception
                // message appended, not as an HTTP error status, so the client must check Success.
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 删除记录

        /// <summary>
        /// KeyValues is a comma-separated list of ids handled one at a time. The first id that
        /// fails to parse or delete ends the loop: earlier ids stay deleted, later ones are kept,
        /// and the error message is returned.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                string msg = "删除失败。";
                string[] ids = KeyValues.Split(',');
                foreach (var id in ids)
                {
                    var entity = _ITEntityActPermissionBll.LoadFromId(Guid.Parse(id.Trim()));
                    _ITEntityActPermissionBll.Delete(Guid.Parse(id));
                }

                msg = "成功删除";
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 文件组上传
        /// <summary>
        /// Stores one uploaded file and returns its metadata as JSON. Missing, nameless or
        /// zero-length uploads, and extensions that CommonHelper.IsServerScript flags, get a 404
        /// rather than a JSON error.
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Each call holds the request thread for one second before any check runs.
                Thread.Sleep(1000);
                string reason = "";
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }

                string fileId = CommonHelper.GetGuid;
                long size = Filedata.ContentLength;
                string ext = Path.GetExtension(Filedata.FileName);
                if (CommonHelper.IsServerScript(ext))
                {
                    return HttpNotFound();
                }
                string foldPath = DateTime.Now.ToString("yyyyMMdd");
                string userid = "userid";
                // The path is built from the literal segment "userid", a folder named by the
                // current date in yyyyMMdd form, and a new GUID plus the original extension. Two
                // uploads with the same file name therefore land at different paths.
                string newVirtualPath = $"~/Upload/File/{userid}/{foldPath}/{fileId}{ext}";//文件虚拟目录

                string serverPath = Server.MapPath(newVirtualPath);//获取要保存文件的目录
                string FilePath = Path.GetDirectoryName(serverPath);
                // CreateDirectory makes every missing folder on the path and does nothing for
                // existing ones, so the first upload of a day creates that day's folder.
                Directory.CreateDirectory(FilePath);

                // An existing file at this path is not overwritten, yet the same metadata is still
                // returned.
                if (!System.IO.File.Exists(serverPath))//是否存在相同的文件
                {
                    Filedata.SaveAs(serverPath);
                    try
                    {

                    }
                    catch (Exception ex)
                    {
                        reason = ex.Message;
                    }
                }

                //序列化成Json对象
                var item = new
                {
                    id = fileId,
                    FolderId = FolderId,
                    FileName = Filedata.FileName,
                    FilePath = newVirtualPath,
                    Size = size.ToString(),
                    FileExtensions = ext,
                    Dir1 = "",
                    Dir2 = "",
                    Remark1 = ""
                };

                // The client receives reason under success, so an empty string there means no
                // error was recorded.
                var data = new { success = reason, data = item };
                return Content(JsonHelper.ToJson(data));
            }
            catch (Exception ex)
            {
                // Unlike the other posting actions, failures here return the bare exception
                // message as text, not a JsonMessage.
                return Content(ex.Message);
            }
        }
        #endregion

        #region 下拉框数据

        /// <summary>
        /// Dropdown source for action models. A non-empty TActModelOID narrows the list to that id.
        /// Otherwise a keyword search runs with paging through jqgridparam. The text shown is
        /// ActionName, while the grid column shows ActionId.
        /// </summary>
        public ActionResult TActModel_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TActModelOID)
        {
            IList<TActModel> entities = new List<TActModel>();
            if (TActModelOID != null && TActModelOID != "")
                entities = _ITActModelBll.FindListById(TActModelOID);
            else
                entities = _ITActModelBll.FindListByKeyWords(ref jqgridparam, keywords);
            
            var q = entities.Select(entity => new { id = entity.TActModelOID, text =entity.ActionName, selectid = entity.TActModelOID, selecttext = entity.ActionName });
            return Content(JsonHelper.ToJson(q));
        }

        public ActionResult TEntityActivity_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TEntityActivityOID)
        {
            IList<TEntityActivity> entities = new List<TEntityActivity>();
            // The names, values and operators are parallel arrays, so entry i of each forms one
            // condition. The query keeps only activities whose top-level, active-flag and flag
            // properties all equal 1, and all three arrays must keep the same length and order.
            string[] propertyNames = { TEntityActivity.PropertyNameIsToplevel, TEntityActivity.PropertyNameTEntityActivity_ActiveFlag, TEntityActivity.PropertyNameTEntityActivity_Flag };
            string[] values = { "1","1","1"};
            string[] operators = { "=", "=", "=" };
            entities = _ITEntityActivityBll.FindListByPropertyHql(ref jqgridparam, propertyNames, values, operators);
            var q = entities.Select(entity => new { id = entity.TEntityActivityOID, text = entity.Name, selectid = entity.TEntityActivityOID, selecttext = entity.Name });
            return Content(JsonHelper.ToJson(q));
        }

        /// <summary>
        /// Uses the same id-or-keyword pattern as the action-model dropdown, showing EntityTypeName
        /// as the text.
        /// </summary>
        public ActionResult TEntityType_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TEntityTypeOID)
        {
            IList<TEntityType> entities = new List<TEntityType>();
            if (TEntityTypeOID != null && TEntityTypeOID != "")
                entities = _ITEntityTypeBll.FindListById(TEntityTypeOID);
            else
                entities = _ITEntityTypeBll.FindListByKeyWords(ref jqgridparam, keywords);
            
            var q = entities.Select(entity => new { id = entity.TEntityTypeOID, text =entity.EntityTypeName, selectid = entity.TEntityTypeOID, selecttext = entity.EntityTypeName });
            return Content(JsonHelper.ToJson(q));
        }
        #endregion
    }
}
