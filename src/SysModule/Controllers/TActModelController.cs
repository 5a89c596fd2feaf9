/*
 * Serves TActModel records as JSON to grid and form views, and saves, deletes and uploads on their
 * behalf. Read actions fetch entities through _ITActModelBll, replace creator and editor ids with
 * user names looked up through _ITUserBll, turn nullable dates into strings and serialize with
 * ToJson. SubmitForm and Delete wrap their work in try/catch and report the outcome as a
 * JsonMessage string. SubmitUploadify writes an uploaded file under a dated folder and returns its
 * stored path without touching the BLL.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Web.Mvc;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Diagnostics;
using System.Data;
using System.Globalization;
using System.Threading;
using System.IO; 
using System.Data.SqlClient;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public class TActModelController : PublicController
    {
        /// <summary>
        /// Set from outside this class; every action except SubmitUploadify calls through it, so it
        /// must be assigned before any request reaches them.
        /// </summary>
        public ITActModelBll _ITActModelBll { get; set; }
        /// <summary>
        /// jqgrid首页列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">查询关键词</param>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,string tActModelOID)
        {

            Stopwatch sw = CommonHelper.TimerStart();

            // jqgridparam is passed by ref, so the total, page and records written into the
            // response are whatever it holds after this call.
            IList<TActModel> queryData = _ITActModelBll.FindListByForeignKeys(ref jqgridparam, keywords);            
            // Each row costs up to two user lookups; an empty Guid skips the lookup and yields "".
            // Nullable dates become "" or a fixed-format, culture-invariant string, so output does
            // not vary with server culture.
            var query = queryData.Select(entity => new
            {
                CreateUserName = entity.CreateUserId != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = entity.EditUserId != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                TActModelOID = entity.TActModelOID,
                ActionId = entity.ActionId,
                ActionName = entity.ActionName,
                ObjectType = entity.ObjectType,
                ActionClass = entity.ActionClass,
                IsUsed = entity.IsUsed,
                Memo = entity.Memo,
                ActMethod = entity.ActMethod,
                TActModel_Flag = entity.TActModel_Flag,
                TActModel_ActiveFlag = entity.TActModel_ActiveFlag,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,
                OrderNo = entity.OrderNo,
            });

            // The Select above is deferred, so costtime measures the BLL fetch but not the per-row
            // user lookups, which run only when ToJson enumerates rows.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = query
            };

            return Content(jsonData.ToJson());
        }

        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string TActModelOID)
        {
            IList<TActModel> queryData = new List<TActModel>();
            // A non-empty id switches to FindListById, which ignores keywords and paging; an empty
            // or null id falls back to the keyword query.
            if (TActModelOID != null && TActModelOID != "")
                queryData = _ITActModelBll.FindListById(TActModelOID);
            else
                queryData = _ITActModelBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each row carries value/text pairs for the key and ActionName, plus the same two
            // fields under their own names.
            var query = queryData.Select(entity => new
            {               
                value = entity.TActModelOID,
                text = entity.ActionName,
                TActModelOID = entity.TActModelOID,
                ActionName = entity.ActionName,
            });
            return Content(query.ToJson());
        }
         
        /// <summary>
        /// form表单对象json
        /// </summary>
        /// <param name="KeyValue">主键Id</param>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a null or malformed KeyValue; nothing here catches it, so the
            // request fails instead of returning JSON.
            TActModel entity = _ITActModelBll.LoadFromId(Guid.Parse(KeyValue));
             
            var query = new
            {
                CreateUserName = entity.CreateUserId != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = entity.EditUserId != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                ObjectType = (entity.ObjectType==null)?"1":entity.ObjectType,
                TActModelOID = entity.TActModelOID,
                ActionId = entity.ActionId,
                ActionName = entity.ActionName,
                ActionClass = entity.ActionClass,
                IsUsed = entity.IsUsed,
                Memo = entity.Memo,
                ActMethod = entity.ActMethod,
                TActModel_Flag = entity.TActModel_Flag,
                TActModel_ActiveFlag = entity.TActModel_ActiveFlag,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,
                OrderNo = entity.OrderNo,
            };


            string json = query.ToJson();

            return Content(json);
        }
        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <param name="formT">表单对象</param>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TActModel formT)
        {
          
            try
            {
                TActModel model = new TActModel();
                // The message is chosen from KeyValue before saving: empty means a new record
                // ("新增成功。"), otherwise an edit ("编辑成功。").
                string actionMsg = (string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。");
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored record, so fields not copied from formT
                    // below, such as Memo, keep their stored values.
                    model = _ITActModelBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key here, before any field is copied.
                    model.TActModelOID = Guid.NewGuid();
                }
                model.ActionClass = "1";
                model.ActionId = formT.ActionId;
                model.ActionName = formT.ActionName;
                model.ObjectType = formT.ObjectType;
                model.ActionClass = formT.ActionClass;
                model.IsUsed = formT.IsUsed;
                model.ActMethod = formT.ActMethod;

                // Creation stamps are set only for new records, so an edit keeps the original
                // creator and creation times.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    model.CreateTime = DateTime.Now;
                    model.Sys_Creater = CurrentUserId;
                    model.Sys_CreateTime = DateTime.Now;
                    model.CreateUserId = CurrentUserId;
                }
                // These flags, the edit stamps and OrderNo are overwritten on every save, new or
                // edit, whatever the stored record held.
                model.TActModel_Flag = true;

                model.TActModel_ActiveFlag = true;
                model.EditDate = DateTime.Now;
                model.EditUserId = CurrentUserId;
                model.IsTemp = false;
                model.IsChecked = false;
                model.IsValid = true;
                model.DelFlag = false;

               model.OrderNo = 1;

                // Any exception from parsing, loading or saving lands in the catch below and
                // returns Code "-1" with the exception text.
                _ITActModelBll.SaveOrUpdate(model);
                var jsonData = new JsonMessage { Success = true, Code = "1", Message = actionMsg };
                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }
         
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">主键，以逗号隔开</param>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                string actionMsg = "删除失败。";
                // Split keeps empty entries: "a,b" yields two ids, but a trailing comma yields an
                // empty id whose Guid.Parse throws, sending control to the catch after earlier ids
                // were already passed to Delete.
                string[] ids = KeyValues.Split(',');
                foreach (string id in ids)
                {
                    TActModel model = _ITActModelBll.LoadFromId(Guid.Parse(id.Trim()));
                    // Only records with IsUsed false are deleted; used ones are skipped with a
                    // refusal message.
                    if (model.IsUsed == false)
                    {
                        _ITActModelBll.Delete(Guid.Parse(id));
                        // actionMsg is overwritten on each pass, so the reply names only the last
                        // id's outcome; for "x,y" with x deleted and y in use, it reports only y's
                        // refusal, still with Success true.
                        actionMsg = model.ActionName + " 成功删除。";
                    }
                    else
                    {
                        actionMsg = model.ActionName + " 有被引用的地方，不能删除。";
                    }
                }
                var jsonData = new JsonMessage { Success = true, Code = "1", Message = actionMsg };
                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }

        /// <summary>
        /// 图片上传控件自动提交到该Action
        /// </summary>
        /// <param name="FolderId">相关联的文件夹ID</param>
        /// <param name="Filedata">上传文件</param>

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                //通过Linux创建的文件，windows操作不了？需要等一会
                //这儿只能停一会让父线程打开文件流了，不然会报错
                Thread.Sleep(1000); 
                string errorMsg = "";
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    // A missing or empty upload gets a 404 result rather than a JSON status.
                    return HttpNotFound();
                }
                var GuidHelper1 = CommonHelper.GetGuid;
                var fileSize = Filedata.ContentLength;
                var extension = Path.GetExtension(Filedata.FileName);
                // Extensions judged to be server scripts are refused before anything is written to
                // disk.
                if (CommonHelper.IsServerScript(extension))
                {
                    return Content(new { Status = "不允许上传该类型的文件。", Data = "" }.ToJson());
                }

                string datetime = DateTime.Now.ToString("yyyyMMdd");
                //文件存放位置
                var userid = "userid";
                // With extension ".png" this gives "~/Upload/File/userid/" plus the yyyyMMdd day
                // folder, then the new GUID followed by ".png".
                string path = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, datetime, GuidHelper1, extension);

                //实际物理路径
                var physicalPath = Server.MapPath(path);
                //创建目录
                var directory = Path.GetDirectoryName(physicalPath);
                // CreateDirectory creates all missing folders and does nothing if they already
                // exist.
                Directory.CreateDirectory(directory);

                // An existing file at that path is left untouched, yet the reply below still
                // reports the path as if saved.
                if (!System.IO.File.Exists(physicalPath))
                {
                    Filedata.SaveAs(physicalPath);
                }

                // FileType, FileNewName and AllFilePath are always sent empty; ControlOID reuses
                // the GUID that names the stored file.
                var bdata = new { ControlOID = GuidHelper1, FolderOID = FolderId, FileOldName = Filedata.FileName, FileNewPath = path, FileSize = fileSize.ToString(), FileExName = extension, FileType = "", FileNewName = "", AllFilePath = "" };

                var jsonData = new { Status = errorMsg, Data = bdata };

                return Content(jsonData.ToJson());
            }
            catch (Exception ex)
            {
                // Failures return the bare exception message as plain text, not JSON, so the
                // caller must handle a non-JSON reply.
                return Content(ex.Message);
            }
        }
    }
}
