/*
 * Serves entity type records as JSON for a jqGrid list, a dropdown and an edit form, saves posted
 * forms as inserts or updates, deletes records by comma-separated ids, and stores uploaded files
 * on disk. The list and detail actions flatten each entity into an anonymous object. In doing so
 * they resolve the creator and editor ids to user names through _ITUserBll and format dates as
 * invariant "yyyy-MM-dd HH:mm:ss" text. Paging state travels in a JqGridParam passed by ref, and
 * the bll fills its totals before they are read. Save and delete reply with a JsonMessage whose
 * Code is "1" on success or "-1" with the exception text on failure.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Threading;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// Tentitytype控制器
    /// </summary>
    public class TEntityTypeController : PublicController
    {
        /// <summary>
        /// 注入Tentitytype bll
        /// </summary>
        public ITEntityTypeBll _ITEntityTypeBll { get; set; }
        /// <summary>
        /// 数据列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">查询条件</param>
        /// <returns>返回分页列表</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string tEntityTypeOID)
        {
            // Select is lazy, so the rows and their user-name lookups run only inside ToJson,
            // after TimerEnd has already been read; costtime therefore measures the bll query
            // alone.
            var watch = CommonHelper.TimerStart();
            // jqgridparam goes by ref, and the total, page and records values read below are the
            // ones the bll wrote back into it.
            IList<TEntityType> entitys = _ITEntityTypeBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row can make up to two user lookups, so a page of 20 rows with both ids set
            // costs 40 calls; Guid.Empty yields an empty name instead of a lookup.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = entitys.Select(entity => new
                {
                    CreateUserName = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                    EditUserName = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                    TEntityTypeOID = entity.TEntityTypeOID,
                    EntityTypeName = entity.EntityTypeName,
                    EntityTypeCode = entity.EntityTypeCode,
                    EntityTypeClass = entity.EntityTypeClass,
                    IsNeedCoding = entity.IsNeedCoding,
                    IsNeedPlan = entity.IsNeedPlan,
                    EntitiyTable = entity.EntitiyTable,
                    EntityFieldTitle = entity.EntityFieldTitle,
                    IsCalculation = entity.IsCalculation,
                    EntityObjSqlStr = entity.EntityObjSqlStr,
                    IsSubEntity = entity.IsSubEntity,
                    SubEntityTable = entity.SubEntityTable,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    CreateUserId = entity.CreateUserId,
                    EditUserId = entity.EditUserId,
                    IsTemp = entity.IsTemp,
                    IsChecked = entity.IsChecked,
                    IsValid = entity.IsValid,
                    DelFlag = entity.DelFlag,
                    IsFlowEnd = entity.IsFlowEnd,
                    OrderNo = entity.OrderNo
                })
            };
            // The serialised string is returned through Content, so the client receives it as
            // plain content rather than through a JsonResult.
            return Content(jsonData.ToJson());
        }

        /// <summary>
        /// 数据列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">查询条件</param>
        /// <returns>返回列表</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TEntityTypeOID)
        {
            // This empty list is replaced in both branches below.
            IList<TEntityType> entitys = new List<TEntityType>();
            // A non-empty id takes precedence over paging and keywords, and in that case
            // jqgridparam is left as posted.
            if (TEntityTypeOID != null && TEntityTypeOID != "")
            {

                entitys = _ITEntityTypeBll.FindListById(TEntityTypeOID);
            }
            else
            {
                entitys = _ITEntityTypeBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }

            // id and name repeat the OID and the name, so callers can read either the short keys
            // or the full field names.
            var jsonData = entitys.Select(entity => new
            {
                id = entity.TEntityTypeOID,
                name = entity.EntityTypeName,
                TEntityTypeOID = entity.TEntityTypeOID,
                EntityTypeName = entity.EntityTypeName,
            });
            return Content(jsonData.ToJson());

        }



        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so a posted
        /// value containing markup is not rejected before it reaches Guid.Parse.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a null or malformed KeyValue, and nothing in this action
            // catches that exception.
            var entity = _ITEntityTypeBll.LoadFromId(Guid.Parse(KeyValue));
            var jsonData = new
            {
                CreateUserName = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                TEntityTypeOID = entity.TEntityTypeOID,
                EntityTypeName = entity.EntityTypeName,
                EntityTypeCode = entity.EntityTypeCode,
                EntityTypeClass = entity.EntityTypeClass,
                IsNeedCoding = entity.IsNeedCoding,
                IsNeedPlan = entity.IsNeedPlan,
                EntitiyTable = entity.EntitiyTable,
                EntityFieldTitle = entity.EntityFieldTitle,
                IsCalculation = entity.IsCalculation,
                EntityObjSqlStr = entity.EntityObjSqlStr,
                IsSubEntity = entity.IsSubEntity,
                SubEntityTable = entity.SubEntityTable,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,
                OrderNo = entity.OrderNo
            };
            var json = jsonData.ToJson();
            return Content(json);
        }
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TEntityType formT)
        {
            try
            {
                var entity = new TEntityType();
                // An empty KeyValue means insert, and any other value means update; the same test
                // chooses both the message and the branch below.
                string msgTip = String.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    // Updating starts from the stored entity, so fields that are not copied from
                    // formT keep their saved values.
                    entity = _ITEntityTypeBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                else
                {
                    // New ids are generated on the server, so any OID posted in formT is ignored.
                    entity.TEntityTypeOID = Guid.NewGuid();
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurrentUserId;
                }
        
                // Only these five fields come from the form. Other posted values such as
                // IsNeedCoding or IsSubEntity are dropped, and on insert they keep the defaults of
                // a new TEntityType.
                entity.EntityTypeName = formT.EntityTypeName;
                entity.EntityTypeCode = formT.EntityTypeCode;
                entity.EntityTypeClass = formT.EntityTypeClass;
                entity.EntitiyTable = formT.EntitiyTable;
                entity.EntityFieldTitle = formT.EntityFieldTitle;
               
                // These flags are set on every save, including updates, so an edited record is
                // always marked as non-temporary, valid and not deleted.
                entity.IsTemp = false;
                entity.IsValid = true;
                entity.DelFlag = false;
                _ITEntityTypeBll.SaveOrUpdate(entity);
              
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = msgTip };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // The exception text is appended to the failure message and sent to the client.
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        /// <summary>
        /// 删除表单数据
        /// </summary>
        /// <param name="KeyValues">逗号,分隔</param>
        [HttpPost]
        public ActionResult Delete(string  KeyValues)
        {
            try
            {
                var b = true;
                var msgTip = "删除失败。";
                // "a,b" yields two ids. An empty KeyValues yields one empty element, Guid.Parse
                // then throws, and the catch replies with Code "-1".
                var arr = KeyValues.Split(',');
                foreach (var id in arr)
                {
                    msgTip = "有被引用的地方，不能删除。";                   
                }
                if (b == true)
                {
                    // Ids are deleted one at a time. If the third one fails, the first two stay
                    // deleted while the reply still reports failure.
                    foreach (var id in arr)
                    {
                        _ITEntityTypeBll.Delete(Guid.Parse(id));
                    }
                    msgTip = "删除成功。";
                }
              
                // The reply carries Code "1" whenever no exception was thrown.
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = msgTip };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        /// <summary>
        /// 全局图标封面上传
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                //为了看上传进度条而判断
                Thread.Sleep(1000);
                string folderId = FolderId;
                string errorInfo = "";
                //1、接收Uploadify上传的文件
                if (Filedata == null || String.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    // A missing, unnamed or empty file ends the request with a 404 rather than a
                    // JSON error.
                    return HttpNotFound();
                }
                //2、文件上传到相应路径并返回上传后的路径
                string uid = ZalraRen.Utility.CommonHelper.GetGuid;
                // ContentLength is the size in bytes and is echoed back as text in filesizeView.
                long filesize = Filedata.ContentLength;
                // The extension keeps its leading dot, for example ".png", and is empty when the
                // file name has none.
                string extension = Path.GetExtension(Filedata.FileName);
                // Rejected extensions get a plain-text reply, not the JSON shape the success path
                // returns.
                if (CommonHelper.IsServerScript(extension))
                {
                    return Content("不允许上传该类型的文件。");
                }
                //存储的文件夹——年月日（20131220）注：文件不分开存取
                string filefolder = DateTime.Now.ToString("yyyyMMdd");
                //重新以ID生成文件名
                string userid = "userid";
                // With uid "abc" and extension ".png", the result is
                // "~/Upload/File/userid/{yyyyMMdd}/abc.png", an application-relative path that
                // Server.MapPath turns into a physical one.
                string filePath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, filefolder, uid, extension);
                //上传到哪儿
                string path = Server.MapPath(filePath);
                //创建文件目录
                string filedir = Path.GetDirectoryName(path);
                // CreateDirectory creates any missing parent folders and does nothing if the
                // folder already exists.
                Directory.CreateDirectory(filedir);
                //重复文件名判断(大小写视为不同文件)
                if (!System.IO.File.Exists(path))
                {
                    // When a file already sits at the path, the save is skipped, yet the reply
                    // below still describes the upload as stored.
                    Filedata.SaveAs(path);   //保存上传文件
                }
                // fileurl keeps the "~/" form, so the client receives the application-relative
                // path rather than the physical one.
                var jsonData = new
                {
                    oFile = new
                    {
                        attachOID = uid,
                        folderId = folderId,
                        name = Filedata.FileName,
                        fileurl = filePath,
                        filesizeView = filesize.ToString(),
                        fileExtensions = extension,
                        userid = "",
                        username = "",
                        uploadtime = ""
                    },
                    msg = errorInfo
                };
                return Content(jsonData.ToJson());
            }
            catch (Exception ex)
            {
                // Any exception returns only its message as plain text, without the oFile and msg
                // structure.
                return Content(ex.Message);
            }
        }
    }
}
