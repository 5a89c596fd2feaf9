/*
 * Serves the HTTP actions for TGroup records: a paged grid listing, a dropdown data source, a
 * single-record JSON read, create/edit, batch delete and a file upload. Reads go through the
 * injected _ITGroupBll, are projected into anonymous objects, serialized with ToJson and returned
 * as raw content. The grid and single-record reads also resolve creator and editor names through
 * _ITUserBll, one lookup per non-empty user id. SubmitForm loads or creates an entity, copies form
 * fields onto it while appending a change log to EditContent, then saves it. Write actions always
 * answer with a JsonMessage, whether they succeed or fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using System.Threading;

namespace ZalraRen.Areas.SysModule.Controllers
{
	public class TGroupController : PublicController
	{
        /// <summary>
        /// Every action below calls through this property, so it must be populated before any
        /// request reaches the controller.
        /// </summary>
        public ITGroupBll _ITGroupBll { get; set; } // 接口对象，并自动注入

        /// <summary>
        /// 展示jqgrid数据
        /// </summary>
        /// <returns>jqgrid格式的json数据</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string tGroupOID)
        {
            //记时
            var time = CommonHelper.TimerStart();
            //获得数据
            var tGroups = _ITGroupBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row costs up to two user lookups, one for the creator and one for the editor,
            // and a Guid.Empty id yields an empty name instead of a lookup. Nullable dates become
            // "" when unset, otherwise "yyyy-MM-dd HH:mm:ss" in the invariant culture, so the grid
            // text is the same whatever the server's locale.
            var jsonData = new
            {
                Rows = from entity in tGroups
                       select new
                       {
                           CreatorName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                           EditorName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                           entity.TGroupOID,
                           entity.GroupName,
                           entity.UnitType,
                           entity.TargetTableName,
                           entity.LinkField_Fk,
                           entity.IDN,
                           entity.GroupUnit,
                           entity.Sys_Creater,
                           Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",DateTimeFormatInfo.InvariantInfo),
                           entity.TGroup_Flag,
                           entity.TGroup_ActiveFlag,
                           EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",DateTimeFormatInfo.InvariantInfo),
                           CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",DateTimeFormatInfo.InvariantInfo),
                           entity.CreateUserId,
                           entity.EditUserId,
                           entity.EditContent,
                           entity.IsTemp,
                           entity.IsChecked,
                           entity.IsValid,
                           entity.OrderNo,
                           entity.DelFlag,
                           entity.IsFlowEnd

                       }
            };
            // jqgridparam was passed by ref to FindListByForeignKeys, so total, page and records
            // here are the values that call set, and costtime is the time elapsed since the timer
            // started on entry.
            var content = new { total = jqgridparam.total, page = jqgridparam.page, records = jqgridparam.records, costtime = CommonHelper.TimerEnd(time), rows = jsonData.Rows };
            return Content(content.ToJson());
        }
        /// <summary>
        /// 下拉框数据源
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TGroupOID)
        {
            // Starts as an empty list so the projection below always has a sequence to enumerate.
            IList<TGroup> tGroups = new List<TGroup>();
            // A non-empty TGroupOID switches from the keyword search to an id lookup. Guid.Parse
            // throws FormatException on malformed text, and nothing here catches it.
            if (TGroupOID != null && TGroupOID != "")
                tGroups = _ITGroupBll.FindListById(Guid.Parse(TGroupOID));
            else
                tGroups = _ITGroupBll.FindListByForeignKeys(ref jqgridparam, keywords);

            var jsonData = from entity in tGroups
                           select new
                           {
                               // Each option carries the same id and name twice, under Id/Text and
                               // under group/item, so callers may read either pair of keys.
                               Id = entity.TGroupOID,
                               Text = entity.GroupName,
                               @group = entity.TGroupOID,
                               item = entity.GroupName
                           };
            return Content(jsonData.ToJson());
        }

        /// <summary>
        /// 获取选中实体
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // There is no try block, so a malformed KeyValue, or an exception raised by the load,
            // propagates out of the action.
            var entity = _ITGroupBll.LoadFromId(Guid.Parse(KeyValue));
            // Has the same shape and date formatting as a grid row, so a form filled from this
            // JSON sees the same fields as the list.
            var visitor = new
               {
                   CreatorName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                   EditorName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                   entity.TGroupOID,
                   entity.GroupName,
                   entity.UnitType,
                   entity.TargetTableName,
                   entity.LinkField_Fk,
                   entity.IDN,
                   entity.GroupUnit,
                   entity.Sys_Creater,
                   Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",DateTimeFormatInfo.InvariantInfo),
                   entity.TGroup_Flag,
                   entity.TGroup_ActiveFlag,
                   EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                   CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                   entity.CreateUserId,
                   entity.EditUserId,
                   entity.EditContent,
                   entity.IsTemp,
                   entity.IsChecked,
                   entity.IsValid,
                   entity.OrderNo,
                   entity.DelFlag,
                   entity.IsFlowEnd

               };

            string data = visitor.ToJson();
            return Content(data);
        }

        /// <summary>
        /// 表单提交
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TGroup formT)
        {
            // Any exception, including a bad KeyValue or a failed save, is turned into a failure
            // JsonMessage instead of an error page.
            try
            {
                var entity = new TGroup();
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A non-empty KeyValue means edit and loads the stored record. A null or empty one
                // means create, with a fresh Guid as the key.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITGroupBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.TGroupOID = Guid.NewGuid();
                }
                // A form posted without an id takes the entity's id, so the TGroupOID comparison
                // below sees no change and writes no log entry.
                if (formT.TGroupOID == Guid.Empty) formT.TGroupOID = entity.TGroupOID;

                // Each field follows the same pattern: log, then assign. A log entry is written
                // only when editing and the stored value differs from the posted one, and it must
                // run before the assignment or the old value would already be gone. For example,
                // renaming GroupName from A to B appends the user name, the current time and
                // "GroupName:A=>B<br/>".
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TGroupOID == formT.TGroupOID ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "TGroupOID:" + entity.TGroupOID + "=>" + formT.TGroupOID + "<br/>";
                entity.TGroupOID  = formT.TGroupOID; 
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.GroupName == formT.GroupName ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "GroupName:" + entity.GroupName + "=>" + formT.GroupName + "<br/>";
                entity.GroupName  = formT.GroupName; 
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.UnitType == formT.UnitType ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "UnitType:" + entity.UnitType + "=>" + formT.UnitType + "<br/>";
                entity.UnitType  = formT.UnitType; 
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TargetTableName == formT.TargetTableName ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "TargetTableName:" + entity.TargetTableName + "=>" + formT.TargetTableName + "<br/>";
                entity.TargetTableName  = formT.TargetTableName; 
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.LinkField_Fk == formT.LinkField_Fk ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "LinkField_Fk:" + entity.LinkField_Fk + "=>" + formT.LinkField_Fk + "<br/>";
                entity.LinkField_Fk  = formT.LinkField_Fk; 
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.IDN == formT.IDN ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "IDN:" + entity.IDN + "=>" + formT.IDN + "<br/>";
                entity.IDN  = formT.IDN; 
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.GroupUnit == formT.GroupUnit ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "GroupUnit:" + entity.GroupUnit + "=>" + formT.GroupUnit + "<br/>";
                entity.GroupUnit  = formT.GroupUnit; 
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Sys_Creater == formT.Sys_Creater ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_Creater:" + entity.Sys_Creater + "=>" + formT.Sys_Creater + "<br/>";
                entity.Sys_Creater  = formT.Sys_Creater; 
                // This comparison is on the nullable DateTime values; when they differ, their
                // default string forms are written into the log.
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Sys_CreateTime == formT.Sys_CreateTime ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_CreateTime:" + entity.Sys_CreateTime + "=>" + formT.Sys_CreateTime + "<br/>";
                entity.Sys_CreateTime  = formT.Sys_CreateTime; 
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TGroup_Flag == formT.TGroup_Flag ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "TGroup_Flag:" + entity.TGroup_Flag + "=>" + formT.TGroup_Flag + "<br/>";
                entity.TGroup_Flag  = formT.TGroup_Flag; 
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TGroup_ActiveFlag == formT.TGroup_ActiveFlag ? "" : CurrentLoginUser.UserName + DateTime.Now.ToString() + "TGroup_ActiveFlag:" + entity.TGroup_ActiveFlag + "=>" + formT.TGroup_ActiveFlag + "<br/>";
                // Only the ten fields handled above are copied from the form. Fields such as
                // IsValid or OrderNo keep their loaded values, or their defaults for a new record.
                entity.TGroup_ActiveFlag  = formT.TGroup_ActiveFlag; 

                // Handles both the new and the loaded entity, so creation and editing share a
                // single persistence call.
                _ITGroupBll.SaveOrUpdate(entity);

                //操作成功
                JsonMessage dataSuc = new JsonMessage { Success = true, Code = "1", Message = msg };
                // The body is the text of JsonMessage.ToString(), and msg says whether the request
                // was treated as an add or an edit.
                return Content(dataSuc.ToString());
            }
            catch (Exception ex)
            {
                //操作失败
                JsonMessage dataErr = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(dataErr.ToString());
            }
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Any failure, including a malformed id, comes back as a failure JsonMessage.
            try
            {
                //执行操作
                bool isSubmit = true;
                // msg is changed to the success text only after every id has been processed.
                string msg = "删除失败。";
                // 以,分割的批量id字符串转换为id列表
                string[] ids = KeyValues.Split(',');

                if (isSubmit)
                {
                    // Ids are handled one at a time in the order given. If one fails to parse, for
                    // example an empty entry from "a,,b", the loop stops, and every id before it
                    // has already been passed to Delete.
                    foreach (string id in ids)
                    {
                        //硬删除
                        _ITGroupBll.Delete(Guid.Parse(id));
                    }

                    msg = "删除成功。";
                }
                //操作成功
                JsonMessage dataSuc = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(dataSuc.ToString());
            }
            catch (Exception ex)
            {
                //操作失败
                JsonMessage dataErr = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(dataErr.ToString());
            }
        }

        /// <summary>
        /// 表单提交（上传附件）
        /// </summary>
        /// <param name="FolderId"></param>
        /// <param name="Filedata"></param>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            // An exception is answered with its bare message text, not with the JSON shape used on
            // success.
            try
            {
                // Blocks the request thread for one second before the upload is inspected.
                Thread.Sleep(1000);
                string ErrMsg = "";
                #region 提交表单
                //接收附件
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    // A missing file, an empty file name or a zero-length body ends the request
                    // with 404 and saves nothing.
                    return HttpNotFound();
                }
                //获取参数
                string myFileId = CommonHelper.GetGuid;//文件Id

                long myFileLen = Filedata.ContentLength;//文件大小
                string myFileExt = Path.GetExtension(Filedata.FileName);//文件扩展类型
                // The check uses only the extension from the client's file name; a rejected type
                // gets an ErrCode message and an empty Rows.
                if (CommonHelper.IsServerScript(myFileExt))
                {
                    return Content(new { ErrCode = "不允许上传该类型文件", Rows = "" }.ToJson());
                }
                string dateNow = DateTime.Now.ToString("yyyyMMdd");
                string userid = "userid";
                // Produces a path such as ~/Upload/File/userid/<yyyyMMdd>/<new guid>.pdf. Because
                // the file is named by a new GUID, uploads with the same original name get
                // different paths.
                var appVirPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, dateNow, myFileId, myFileExt);
                var fullSavePath = Server.MapPath(appVirPath);

                var dirPath = Path.GetDirectoryName(fullSavePath);
                // CreateDirectory also creates any missing parent folders and does nothing if the
                // folder already exists.
                Directory.CreateDirectory(dirPath);
                // An existing file at the target path is left as it is rather than overwritten.
                if (!System.IO.File.Exists(fullSavePath))
                {
                    //文件上传
                    Filedata.SaveAs(fullSavePath);
                }
                #endregion
                // FilePath is the app-relative virtual path, not the mapped disk path.
                // NewFileName, DirectoryName and CombinFlag are always returned empty.
                var fileUp = new { FileId = myFileId, FolderId = FolderId, FileName = Filedata.FileName, FilePath = appVirPath, FileSize = myFileLen.ToString(), FileExt = myFileExt, NewFileName = "", DirectoryName = "", CombinFlag = "" };

                // ErrCode is empty on success, which is how the success response is told apart
                // from the rejected-type response above.
                var ReturnResult = new { ErrCode = ErrMsg, Rows = fileUp };

                return Content(ReturnResult.ToJson());
            }
            catch (Exception ex) {
                return Content(ex.Message);
            }
        }

	}
}
