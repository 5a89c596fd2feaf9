/*
 * Serves a list-maintenance screen for TDOCNOInitRes records as JSON endpoints: a paged grid
 * listing, a value/text list for dropdowns, a single-record read, a create-or-edit save, a bulk
 * delete and a file upload. Every read endpoint turns each entity into an anonymous object that is
 * serialized with JsonHelper and returned as plain content, not as a JsonResult. Reads and writes
 * go through the injected _ITDOCNOInitResBll, and creator and editor names are resolved through
 * _ITUserBll. Save and delete report their outcome in a JsonMessage whose Code is "1" on success
 * and "-1" when an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;


namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// TDOCNOInitRes管理 
    /// </summary>
    public class TDOCNOInitResController : PublicController
    {
        #region Bll注入
        /// <summary>
        /// TDOCNOInitRes管理
        /// </summary>
        public ITDOCNOInitResBll _ITDOCNOInitResBll { get; set; }
        #endregion



        /// <summary>
        /// 自动Grid数据
        /// </summary>
        /// <returns>返回JSON</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, String keywords, String dOCNOInitResOID)
        {
            // The stopwatch spans the query and projection, and its elapsed time is returned to
            // the grid as costtime.
            Stopwatch sw = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, so the total, page and records values read later in
            // this method are taken from that object after the query has run.
            IList<TDOCNOInitRes> list = _ITDOCNOInitResBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // The projection runs lazily during serialization and makes up to two user lookups per
            // row. An id equal to Guid.Empty yields an empty name instead of a lookup, and null
            // timestamps become "" instead of an invariant yyyy-MM-dd HH:mm:ss string.
            var data = list.Select(entity => new
            {
                CreateUserName = entity.CreateUserId != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = entity.EditUserId != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                entity.DOCNOInitResOID,
                entity.NUMM,
                entity.Status,
                entity.Year,
                entity.Mon,
                entity.OADOCNOInit_FK,
                CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.EditUserId,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.IsFlowEnd
            });
            // Keys are lowercase total, page, records and rows, plus the extra costtime field.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = data
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 自动下拉绑定数据
        /// </summary>
        /// <returns>返回JSON</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, String keywords, String DOCNOInitResOID)
        {
            // Starts as an empty list, but both branches below replace it.
            IList<TDOCNOInitRes> list = new List<TDOCNOInitRes>();

            // A non-empty id selects the by-id lookup. A null or empty id falls back to the
            // keyword search with paging.
            if (DOCNOInitResOID != null && DOCNOInitResOID != "")
                list = _ITDOCNOInitResBll.FindListById(DOCNOInitResOID);
            else
                list = _ITDOCNOInitResBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each item carries the key and NUMM twice, once under their own names and once as
            // value and text for dropdown binding.
            var data = list.Select(entity => new
            {
                entity.DOCNOInitResOID,
                entity.NUMM,

                value = entity.DOCNOInitResOID,
                text = entity.NUMM
            });
            // Only the bare array is returned, with no paging totals.
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 数据Json格式
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(String KeyValue)
        {
            // Guid.Parse throws on a null or malformed key. There is no catch here, so that
            // exception leaves the action.
            var entity = _ITDOCNOInitResBll.LoadFromId(Guid.Parse(KeyValue));
            // Uses the same field set and formatting as the grid rows, so one record reads the
            // same way in both places.
            var data = new
            {
                CreateUserName = entity.CreateUserId != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = entity.EditUserId != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                entity.DOCNOInitResOID,
                entity.NUMM,
                entity.Status,
                entity.Year,
                entity.Mon,
                entity.OADOCNOInit_FK,
                CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.EditUserId,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.DelFlag,
                entity.OrderNo,
                entity.IsFlowEnd
            };
            String res = JsonHelper.ToJson(data);
            return Content(res);
        }


        /// <summary>
        /// 提交表单-AJAX异步提交。
        /// </summary>
        /// <returns>返回 添加成功或者失败</returns>
        [HttpPost]
        public ActionResult SubmitForm(String KeyValue, TDOCNOInitRes formT)
        {
            // Any exception from parsing, loading or saving is turned into a failure message
            // instead of propagating.
            try
            {
                TDOCNOInitRes entity = new TDOCNOInitRes();

                // The message is chosen from KeyValue alone: an empty key means create, any other
                // key means edit.
                string str = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // In edit mode the stored record is loaded, so fields not assigned below keep
                    // their saved values.
                    entity = _ITDOCNOInitResBll.LoadFromId(Guid.Parse(KeyValue));

                }
                else
                {
                    entity.DOCNOInitResOID = Guid.NewGuid();
                }

                // Each field follows the same pattern: compare first, then assign. The compare is
                // done first so the audit text holds the old value. In edit mode a change from
                // NUMM 5 to 6 appends the user name, the current time, "NUMM:5=>6" and "<br/>". On
                // create, or when a value is unchanged, "" is appended.
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.DOCNOInitResOID == formT.DOCNOInitResOID ? "" : this.CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "DOCNOInitResOID:" + entity.DOCNOInitResOID + "=>" + formT.DOCNOInitResOID + "<br/>";
                // An empty key in the form leaves the loaded or generated key in place.
                if (formT.DOCNOInitResOID != Guid.Empty) entity.DOCNOInitResOID = formT.DOCNOInitResOID;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.NUMM == formT.NUMM ? "" : this.CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "NUMM:" + entity.NUMM + "=>" + formT.NUMM + "<br/>";
                // Unlike the key, NUMM and the fields below are always overwritten, even when the
                // form value is null or default.
                entity.NUMM = formT.NUMM;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Status == formT.Status ? "" : this.CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "Status:" + entity.Status + "=>" + formT.Status + "<br/>";
                entity.Status = formT.Status;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Year == formT.Year ? "" : this.CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "Year:" + entity.Year + "=>" + formT.Year + "<br/>";
                entity.Year = formT.Year;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Mon == formT.Mon ? "" : this.CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "Mon:" + entity.Mon + "=>" + formT.Mon + "<br/>";
                entity.Mon = formT.Mon;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.OADOCNOInit_FK == formT.OADOCNOInit_FK ? "" : this.CurrentLoginUser.UserName + System.DateTime.Now.ToString() + "OADOCNOInit_FK:" + entity.OADOCNOInit_FK + "=>" + formT.OADOCNOInit_FK + "<br/>";
                entity.OADOCNOInit_FK = formT.OADOCNOInit_FK;

                // One call covers both cases; which one applies depends on whether the key already
                // exists in storage.
                _ITDOCNOInitResBll.SaveOrUpdate(entity);

                JsonMessage json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = str;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // The exception text is shown to the client after the "操作失败：" prefix.
                JsonMessage json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <returns>返回JSON</returns>
        [HttpPost]
        public ActionResult Delete(String KeyValues)
        {
            try
            {

                // flagrad controls whether the delete loop below runs.
                bool flagrad = true;
                string str = "删除失败。";
                // KeyValues is a comma-separated list of keys; for example, "k1,k2" gives two ids.
                // A null KeyValues throws and ends up in the catch.
                string[] keyvalues = KeyValues.Split(',');
                foreach (string _id in keyvalues)
                {
                    str = "有被引用的地方，不能删除。";
                }
                if (flagrad)
                {
                    foreach (string _id in keyvalues)
                    {
                        // Deletes run one at a time. If a later id fails to parse or delete, the
                        // earlier ones are already removed and the reply is the failure message.
                        _ITDOCNOInitResBll.Delete(Guid.Parse(_id));
                    }
                    // Replaces any message set in the first loop.
                    str = "删除成功。";
                }

                JsonMessage json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = str;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }

        /// <summary>
        /// Ajax提交上传文件
        /// </summary>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Every upload waits one second before it is handled.
                System.Threading.Thread.Sleep(1000);
                string errMsg = "";
                // A missing file, empty file name or zero-length body gets a 404 instead of a JSON
                // error.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }

                string FileId = CommonHelper.GetGuid;
                long fileSize = Filedata.ContentLength;
                string fileExtension = System.IO.Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper treats as server scripts are rejected with ErrMsg
                // set and File null.
                if (CommonHelper.IsServerScript(fileExtension))
                {
                    return Content(JsonHelper.ToJson(new { ErrMsg = "不允许上传该类型的文件。", File = (object)null }));
                }
                // Files are grouped into one folder per day under a fixed user segment, for
                // example ~/Upload/File/userid/yyyyMMdd/<FileId>.ext.
                string dir = System.DateTime.Now.ToString("yyyyMMdd");
                string userId = "userid";
                string newVirtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userId, dir, FileId, fileExtension);
                string newPhysicalPath = Server.MapPath(newVirtualPath);
                string newPhysicalDir = System.IO.Path.GetDirectoryName(newPhysicalPath);
                // CreateDirectory creates any missing parent folders and does nothing if the
                // folder already exists.
                System.IO.Directory.CreateDirectory(newPhysicalDir);

                // An existing file at the target path is not overwritten. The JSON below is
                // returned either way.
                if (!System.IO.File.Exists(newPhysicalPath))
                {
                    Filedata.SaveAs(newPhysicalPath);
                }
                // FileNameWithoutExtension holds the full client file name, extension included.
                // ClassNumber, ParentId and DataKey are always empty.
                var obj = new { FileId = FileId, FolderId = FolderId, FileNameWithoutExtension = Filedata.FileName, FileVirtualPath = newVirtualPath, FileSize = fileSize.ToString(), FileExtension = fileExtension, ClassNumber = "", ParentId = "", DataKey = "" };
                var jsonData = new { ErrMsg = errMsg, File = obj };
                return Content(JsonHelper.ToJson(jsonData));
            }
            catch (Exception ex)
            {
                // Errors here come back as the raw exception text, not as JSON.
                return Content(ex.Message);
            }
        }
    }
}
