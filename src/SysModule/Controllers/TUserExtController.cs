/*
 * Maintains TUserExt records, which pair a Welraro_User_Fk value with a telephone, through JSON
 * endpoints for a grid, a dropdown, single-record loading, saving and deleting, plus a file upload
 * handler. Reads go through ITUserExtBll and resolve creator and editor names via _ITUserBll.
 * Dates are rendered as invariant yyyy-MM-dd HH:mm:ss text, and null dates as empty strings.
 * During an edit, SubmitForm appends each changed form field to EditContent before overwriting it.
 * Saving and deleting catch all exceptions and report them as a JsonMessage with Success false and
 * Code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.Mvc;
using System.Globalization;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Diagnostics;

namespace ZalraRen.Areas.SysModule.Controllers
{
	   public class TUserExtController : PublicController
    {
        public ITUserExtBll _ITUserExtBll { get; set; }

        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string tUserExtOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, and total, page and records are read back from it
            // afterwards for the paging fields.
            var listData = _ITUserExtBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row can trigger two extra FindEntityByGet lookups, one for the creator name and
            // one for the editor name. An all-zero Guid yields an empty name without a lookup.
            var listDataMetadata = listData.Select(entity => new
            {
                CreateUserCN = entity.CreateUserId != default(Guid) ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserCN = entity.EditUserId != default(Guid) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                entity.TUserExtOID,
                entity.Welraro_User_Fk,
                entity.Telephone,
                EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                CreateTime = entity.CreateTime != null ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                entity.CreateUserId,
                entity.EditUserId,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.OrderNo,
                entity.DelFlag,
                entity.IsFlowEnd
            });
            var myresult = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = listDataMetadata
            };
            return Content(myresult.ToJson());
        }

        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TUserExtOID)
        {
            IList<TUserExt> listData = new List<TUserExt>();
            // A non-empty TUserExtOID returns only that record, and Guid.Parse throws an uncaught
            // FormatException on a malformed id. A null or empty TUserExtOID falls back to the
            // keyword search.
            if (TUserExtOID != null && TUserExtOID != "")
                listData = _ITUserExtBll.FindListById(Guid.Parse(TUserExtOID));
            else
                listData = _ITUserExtBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each option carries the key twice (id, keyvalue) and the Welraro_User_Fk value twice
            // (val, text), so both naming pairs are present in every item.
            var myresult = listData.Select(entity => new
            {
                id = entity.TUserExtOID,
                val = entity.Welraro_User_Fk,
                keyvalue = entity.TUserExtOID,
                text = entity.Welraro_User_Fk
            });
            return Content(myresult.ToJson());
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so markup in
        /// posted values is not rejected before binding.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a malformed KeyValue, and because nothing here catches it, the
            // request fails without a JSON message.
            var entity = _ITUserExtBll.LoadFromId(Guid.Parse(KeyValue));
            var CreateUserCN = entity.CreateUserId != default(Guid) ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "";
            var EditUserCN = entity.EditUserId != default(Guid) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "";
            var myresult = new
            {
                CreateUserCN,
                EditUserCN,
                entity.TUserExtOID,
                entity.Welraro_User_Fk,
                entity.Telephone,
                EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                CreateTime = entity.CreateTime != null ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
            var json = myresult.ToJson();
            return Content(json);
        }

  [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TUserExt formT)
        {
            try
            {
                TUserExt entity = new TUserExt();
                string operMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A null or empty KeyValue creates a record with a fresh Guid. Otherwise the
                // stored record is loaded and changed in place.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITUserExtBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.TUserExtOID = Guid.NewGuid();
                }


                // Each field is logged before it is assigned, so the old value is still on the
                // entity. For example, changing Telephone from 123 to 456 appends the user name,
                // the current time, Telephone:123=>456 and <br/>. New records log nothing because
                // KeyValue is empty.
                entity.EditContent += (!string.IsNullOrEmpty(KeyValue) && entity.TUserExtOID != formT.TUserExtOID ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TUserExtOID:" + entity.TUserExtOID + "=>" + formT.TUserExtOID + "<br/>" : "");
// An all-zero posted id keeps the entity's current key, whether it was loaded or just generated.
if (formT.TUserExtOID != Guid.Empty) entity.TUserExtOID = formT.TUserExtOID;entity.EditContent += (!string.IsNullOrEmpty(KeyValue) && entity.Welraro_User_Fk != formT.Welraro_User_Fk ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Welraro_User_Fk:" + entity.Welraro_User_Fk + "=>" + formT.Welraro_User_Fk + "<br/>" : "");
entity.Welraro_User_Fk = formT.Welraro_User_Fk;entity.EditContent += (!string.IsNullOrEmpty(KeyValue) && entity.Telephone != formT.Telephone ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Telephone:" + entity.Telephone + "=>" + formT.Telephone + "<br/>" : "");
entity.Telephone = formT.Telephone;

                _ITUserExtBll.SaveOrUpdate(entity);
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = operMsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool hasRelation = true;
                string operMsg = "删除失败。";
                // KeyValues is a comma-separated id list. An empty string splits into one empty
                // item, Guid.Parse then throws, and the failure message is returned.
                string[] arrayId = KeyValues.Split(',');
                foreach (string strId in arrayId)
                {
                    operMsg = "有被引用的地方，不能删除。";
                }
                if (hasRelation)
                {
                    // Ids are deleted one at a time, so if a later id fails to parse or delete,
                    // the earlier ones have already been passed to Delete.
                    foreach (string strId in arrayId)
                    {
                        _ITUserExtBll.Delete(Guid.Parse(strId));
                    }
                    operMsg = "删除成功。";
                }
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = operMsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                //防止 Uploadify 无法提交上传文件问题
                System.Threading.Thread.Sleep(1000);
                string FileNameOut = "";
                // A missing, nameless or zero-length upload returns 404 rather than a JSON error.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }

                var ResourceId = CommonHelper.GetGuid;
                //获取源文件大小
                long FileSize = Filedata.ContentLength;
                //获取文件扩展名(格式.rar；._doc)
                string strFileExtension = Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper.IsServerScript flags get a 404 before anything is
                // written to disk.
                if (CommonHelper.IsServerScript(strFileExtension)) return HttpNotFound();
                //年月日
                string ymd = DateTime.Now.ToString("yyyyMMdd");
                //操作用户
                string fileUserId = "userid";

                //生成新文件名
                string NewFileName = string.Format("~/Upload/File/{0}/{1}/{2}{3}", fileUserId, ymd, ResourceId, strFileExtension);

                //路径
                var FileSavePath = Server.MapPath(NewFileName);
                var FileSaveFolder = Path.GetDirectoryName(FileSavePath);
                // CreateDirectory builds any missing folders of the per-day path and does nothing
                // when they already exist.
                Directory.CreateDirectory(FileSaveFolder);

                // A file already at this path is not overwritten, yet the response below still
                // reports the path as the upload's location.
                if (!System.IO.File.Exists(FileSavePath))
                {
                    Filedata.SaveAs(FileSavePath);

                    try
                    {
                    }
                    catch (System.Exception ex)
                    {
                        FileNameOut = ex.Message;
                    }
                }

                // res is empty when saving worked. data gives the client the app-relative path,
                // the size in bytes as a string and the extension with its dot.
                var result = new
                {
                    res = FileNameOut,
                    data = new
                    {
                        ResourceId,
                        FolderId,
                        EnterFileName = Filedata.FileName,
                        FilePath = NewFileName,
                        FileSize = FileSize.ToString(),
                        FileExtension = strFileExtension,
                        FolderName = "",
                        CreatorOName = "",
                        CreatorUName = ""
                    }
                };
                return Content(result.ToJson());
            }
            catch (Exception ex)
            {
                // Failures return the bare exception message as plain text rather than the JSON
                // shape above, so callers get two response formats.
                return Content(ex.Message);
            }
        }
    }
}
