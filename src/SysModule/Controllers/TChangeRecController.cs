/*
 * Exposes change records to a grid page as MVC actions that return JSON text, along with a related
 * file-upload action. The grid, dropdown and single-record actions load entities through
 * _ITChangeRecBll and turn each one into an anonymous object. Creator and editor Guids are
 * replaced by user names fetched from _ITUserBll. Saving copies eight form fields onto a new or
 * loaded entity, and on edits it appends a line to EditContent for each changed value. The save,
 * delete and upload actions catch exceptions and send the message back in the response instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// 描 述：变更记录控制器类
    /// </summary>
    public class TChangeRecController : PublicController
    {
        #region   数据仓储及业务对象处理层定义

        /// <summary>
        /// Business-layer service behind every action below; it must be assigned before any action
        /// runs, because none of them checks it for null.
        /// </summary>
        public ITChangeRecBll _ITChangeRecBll { get; set; }

        #endregion

        #region   JqGrid基础方法 在这个方法中 因为用到了 URL传过来的参数 作为查询条件 所以要用到 形参接收

        /// <summary>
        /// 不分页列表加载数据 
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, String tChangeRecOID)
        {
            // Select below runs lazily, only when ToJson serialises it at the return, so costtime
            // measures the query alone and not the per-row user lookups or the JSON building.
            Stopwatch watch = CommonHelper.TimerStart();


            // jqgridparam is passed by ref so the service can fill in total, page and records,
            // which the response envelope reads back.
            IList<TChangeRec> entitys = _ITChangeRecBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var JsonData = entitys.Select(
                   entity =>
                   {
                       string CreateUserId = entity.CreateUserId.ToString();
                       // An empty Guid yields an empty name without a lookup; any other Guid is
                       // looked up and its UserName is read straight from the result.
                       var Creater = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName;
                       string EditUserId = entity.EditUserId.ToString();
                       var Editer = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName;

                       Guid TChangeRecOID = entity.TChangeRecOID;
                       string TableNameRec = entity.TableNameRec;
                       string FieldNameRec = entity.FieldNameRec;
                       string FieldDataTypeRec = entity.FieldDataTypeRec;
                       Guid KeyValueRec = entity.KeyValueRec;
                       string RecData = entity.RecData;
                       // A null time becomes an empty string; otherwise it is formatted as
                       // year-month-day and 24-hour time with the invariant culture, so the text
                       // does not change with the server locale.
                       string Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                       Guid Sys_Creater = entity.Sys_Creater;
                       bool? TChangeRec_Flag = entity.TChangeRec_Flag;
                       string EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                       string CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);

                       // The raw Guids are sent as well as the resolved names, so the client has
                       // both the id and the display name.
                       Guid CreateUserId2 = entity.CreateUserId;
                       Guid EditUserId2 = entity.EditUserId;
                       string EditContent = entity.EditContent;
                       bool? IsTemp = entity.IsTemp;
                       bool? IsChecked = entity.IsChecked;
                       bool? IsValid = entity.IsValid;
                       bool? DelFlag = entity.DelFlag;
                       bool? IsFlowEnd = entity.IsFlowEnd;

                       // The anonymous-type property names become the JSON keys, so renaming any
                       // local above changes the field names the grid receives.
                       return
                               new
                               {
                                   Creater,
                                   Editer,

                                   TChangeRecOID,
                                   TableNameRec,
                                   FieldNameRec,
                                   FieldDataTypeRec,
                                   KeyValueRec,
                                   RecData,
                                   Sys_CreateTime,
                                   Sys_Creater,
                                   TChangeRec_Flag,
                                   EditDate,
                                   CreateTime,

                                   CreateUserId2,
                                   EditUserId2,
                                   EditContent,
                                   IsTemp,
                                   IsChecked,
                                   IsValid,
                                   DelFlag,
                                   IsFlowEnd
                               };
                   }
                    );

            // total, page and records come from the service through jqgridparam; rows holds the
            // projected entities, and costtime is the elapsed time captured from the stopwatch.
            var JsonResult = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData
            };

            return Content(JsonResult.ToJson());
        }

        /// <summary>
        /// 列表加载数据 下拉
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, String TChangeRecOID)
        {
            // A non-empty TChangeRecOID loads by that id and ignores keywords; otherwise the
            // keyword query runs. Guid.Parse throws on malformed text, and nothing here catches
            // that.
            IList<TChangeRec> entitys = new List<TChangeRec>();
            if (TChangeRecOID != null && TChangeRecOID != "")
                entitys = _ITChangeRecBll.FindListById(Guid.Parse(TChangeRecOID));
            else
                entitys = _ITChangeRecBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // value and key both carry the id, and text and name both carry TableNameRec, so the
            // same payload fits clients that expect either pair of names.
            var JsonData = entitys.Select(entity => new { value = entity.TChangeRecOID, text = entity.TableNameRec, key = entity.TChangeRecOID, name = entity.TableNameRec });
            return Content(JsonData.ToJson());
        }

        #endregion

        #region   处理Json请求


        /// <summary>
        /// 获取实体 
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a null or malformed KeyValue; the entity that is returned is
            // dereferenced without a check.
            TChangeRec entity = _ITChangeRecBll.LoadFromId(Guid.Parse(KeyValue));
            string CreateUserId = entity.CreateUserId.ToString();
            var Creater = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName;
            string EditUserId = entity.EditUserId.ToString();
            var Editer = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName;

            Guid TChangeRecOID = entity.TChangeRecOID;
            string TableNameRec = entity.TableNameRec;
            string FieldNameRec = entity.FieldNameRec;
            string FieldDataTypeRec = entity.FieldDataTypeRec;
            Guid KeyValueRec = entity.KeyValueRec;
            string RecData = entity.RecData;
            string Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            Guid Sys_Creater = entity.Sys_Creater;
            bool? TChangeRec_Flag = entity.TChangeRec_Flag;
            string EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            string CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);

            Guid CreateUserId2 = entity.CreateUserId;
            Guid EditUserId2 = entity.EditUserId;
            string EditContent = entity.EditContent;
            bool? IsTemp = entity.IsTemp;
            bool? IsChecked = entity.IsChecked;
            bool? IsValid = entity.IsValid;
            bool? DelFlag = entity.DelFlag;
            bool? IsFlowEnd = entity.IsFlowEnd;

            // Same fields and formatting as one grid row from ListJsonForGrid, so the form and the
            // grid see the same shape.
            var JsonData = new
            {

                Creater = Creater,
                Editer = Editer,

                TChangeRecOID = TChangeRecOID,
                TableNameRec = TableNameRec,
                FieldNameRec = FieldNameRec,
                FieldDataTypeRec = FieldDataTypeRec,
                KeyValueRec = KeyValueRec,
                RecData = RecData,
                Sys_CreateTime = Sys_CreateTime,
                Sys_Creater = Sys_Creater,
                TChangeRec_Flag = TChangeRec_Flag,
                EditDate = EditDate,
                CreateTime = CreateTime,

                CreateUserId2 = CreateUserId2,
                EditUserId2 = EditUserId2,
                EditContent = EditContent,
                IsTemp = IsTemp,
                IsChecked = IsChecked,
                IsValid = IsValid,
                DelFlag = DelFlag,
                IsFlowEnd = IsFlowEnd
            };

            var data = JsonData.ToJson();

            return Content(data);
        }

        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary> 
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TChangeRec formT)
        {
            // Loading, copying and saving all sit inside this try, so any exception comes back as
            // a Code "-1" JsonMessage carrying ex.Message.
            try
            {
                TChangeRec entity = new TChangeRec();
                // An empty or null KeyValue means a new record; a non-empty one means an edit. The
                // same test chooses both the message and the branch below.
                string Message = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                // For an edit, the stored entity is loaded so that its current values can be
                // compared with the form before they are overwritten.
                if (!string.IsNullOrEmpty(KeyValue))
                {//主键不为空，修改
                    //获取一个实体
                    entity = _ITChangeRecBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {//否则为新增
                    // A new record gets a fresh Guid here; it stays unless the form supplies a
                    // non-empty TChangeRecOID.
                    entity.TChangeRecOID = System.Guid.NewGuid();
                }


                /*记录日志--开始*/
                entity.EditContent = entity.EditContent +
                    (!string.IsNullOrEmpty(KeyValue) && (entity.TChangeRecOID != formT.TChangeRecOID)
                    ? CurrentLoginUser.UserName + DateTime.Now + "TChangeRecOID:" + entity.TChangeRecOID + "=>" + formT.TChangeRecOID + "<br/>" : "");
                // The form id replaces the current one only when it is not Guid.Empty, so a form
                // posted without an id keeps the generated or loaded key.
                if (formT.TChangeRecOID != Guid.Empty)
                    entity.TChangeRecOID = formT.TChangeRecOID;
                // Each audit segment compares the old value with the form value before the
                // assignment that follows it; assigning first would make them equal and lose the
                // log line. For example, an edit from "A" to "B" appends user name, current time,
                // "TableNameRec:A=>B<br/>".
                entity.EditContent = entity.EditContent +
                    (!string.IsNullOrEmpty(KeyValue) && (entity.TableNameRec != formT.TableNameRec)
                    ? CurrentLoginUser.UserName + DateTime.Now + "TableNameRec:" + entity.TableNameRec + "=>" + formT.TableNameRec + "<br/>" : "");
                // Assigned unconditionally, so a null from the form clears the stored value.
                entity.TableNameRec = formT.TableNameRec;
                entity.EditContent = entity.EditContent +
                    (!string.IsNullOrEmpty(KeyValue) && (entity.FieldNameRec != formT.FieldNameRec)
                    ? CurrentLoginUser.UserName + DateTime.Now + "FieldNameRec:" + entity.FieldNameRec + "=>" + formT.FieldNameRec + "<br/>" : "");
                entity.FieldNameRec = formT.FieldNameRec;
                entity.EditContent = entity.EditContent +
                    (!string.IsNullOrEmpty(KeyValue) && (entity.FieldDataTypeRec != formT.FieldDataTypeRec)
                    ? CurrentLoginUser.UserName + DateTime.Now + "FieldDataTypeRec:" + entity.FieldDataTypeRec + "=>" + formT.FieldDataTypeRec + "<br/>" : "");
                entity.FieldDataTypeRec = formT.FieldDataTypeRec;
                entity.EditContent = entity.EditContent +
                    (!string.IsNullOrEmpty(KeyValue) && (entity.KeyValueRec != formT.KeyValueRec)
                    ? CurrentLoginUser.UserName + DateTime.Now + "KeyValueRec:" + entity.KeyValueRec + "=>" + formT.KeyValueRec + "<br/>" : "");
                entity.KeyValueRec = formT.KeyValueRec;
                entity.EditContent = entity.EditContent +
                    (!string.IsNullOrEmpty(KeyValue) && (entity.RecData != formT.RecData)
                    ? CurrentLoginUser.UserName + DateTime.Now + "RecData:" + entity.RecData + "=>" + formT.RecData + "<br/>" : "");
                entity.RecData = formT.RecData;
                // Nullable comparison: a change between null and a value counts as different and
                // is logged, with null printed as empty text.
                entity.EditContent = entity.EditContent +
                    (!string.IsNullOrEmpty(KeyValue) && (entity.Sys_CreateTime != formT.Sys_CreateTime)
                    ? CurrentLoginUser.UserName + DateTime.Now + "Sys_CreateTime:" + entity.Sys_CreateTime + "=>" + formT.Sys_CreateTime + "<br/>" : "");
                entity.Sys_CreateTime = formT.Sys_CreateTime;
                entity.EditContent = entity.EditContent +
                    (!string.IsNullOrEmpty(KeyValue) && (entity.Sys_Creater != formT.Sys_Creater)
                    ? CurrentLoginUser.UserName + DateTime.Now + "Sys_Creater:" + entity.Sys_Creater + "=>" + formT.Sys_Creater + "<br/>" : "");
                entity.Sys_Creater = formT.Sys_Creater;
                entity.EditContent = entity.EditContent +
                    (!string.IsNullOrEmpty(KeyValue) && (entity.TChangeRec_Flag != formT.TChangeRec_Flag)
                    ? CurrentLoginUser.UserName + DateTime.Now + "TChangeRec_Flag:" + entity.TChangeRec_Flag + "=>" + formT.TChangeRec_Flag + "<br/>" : "");
                // Only these eight fields come from the form; CreateUserId, EditUserId, IsTemp,
                // IsChecked, IsValid, DelFlag, IsFlowEnd and EditDate keep their loaded values, or
                // their defaults for a new record.
                entity.TChangeRec_Flag = formT.TChangeRec_Flag;

                /*记录日志--结束*/


                _ITChangeRecBll.SaveOrUpdate(entity);
                // Code "1" marks success; the client tells it apart from the "-1" sent by the
                // catch.
                JsonMessage json = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }

        /// <summary>
        /// 删除操作
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // A null KeyValues, or any element that is not a Guid, throws inside this try and
            // comes back as a Code "-1" message.
            try
            {
                bool IsOk = true;
                string res = "删除失败。";
                // KeyValues is a comma-separated list of ids; "a,b" gives two elements, and an
                // empty string gives one empty element that Guid.Parse rejects.
                string[] Arr = KeyValues.Split(',');

                foreach (var i in Arr)
                {
                    res = "有被引用的地方，不能删除。";
                }

                //--执行删除
                if (IsOk == true)
                {
                    // Deletes one id at a time with no transaction here, so if a later id fails to
                    // parse, the earlier ones have already been deleted when the catch reports
                    // failure.
                    foreach (var i in Arr)
                    {
                        _ITChangeRecBll.Delete(Guid.Parse(i));
                    }
                    res = "删除成功。";
                }
                JsonMessage json = new JsonMessage { Success = true, Code = "1", Message = res };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }

        #region 文件上传

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Blocks the request thread for one second before any checks run.
                Thread.Sleep(1000);
                string Message = "";

                //判断是否有文件
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    // A missing, nameless or zero-length upload gets a 404 result instead of a
                    // JSON message.
                    return this.HttpNotFound();
                }

                // FileEextension holds a fresh key from CommonHelper.GetGuid; it becomes both the
                // stored file name and FJ_ID, so uploads with the same original name do not
                // collide.
                string FileEextension = CommonHelper.GetGuid;//文件主键
                long size = Filedata.ContentLength;//文件大小
                // filePath holds only the extension, including its leading dot, or an empty string
                // when the name has none.
                string filePath = Path.GetExtension(Filedata.FileName);//文件后缀
                // CommonHelper.IsServerScript decides on the extension alone; a rejected upload
                // returns a JSON Message with no Data.
                if (CommonHelper.IsServerScript(filePath))
                {
                    return Content(new { Message = "不允许上传该类型文件。" }.ToJson());
                }
                string dateTime = DateTime.Now.ToString("yyyyMMdd");    //得到字符串 年月日
                string strUserId = "userid";//用户目录
                // With extension ".pdf" and key K, this gives
                // "~/Upload/File/userid/<yyyyMMdd>/K.pdf"; the user segment is the constant
                // "userid", so all uploads share one tree per day.
                string virtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", strUserId, dateTime, FileEextension, filePath);//相对路径

                string savePath = Server.MapPath(virtualPath);//绝对路径

                //创建文件夹
                string path = Path.GetDirectoryName(savePath);
                // CreateDirectory makes any missing parent folders and does nothing when the
                // folder already exists.
                Directory.CreateDirectory(path);

                //判断是否占用这个文件名
                if (!System.IO.File.Exists(savePath))
                {
                    // An existing file at that path is left as it is; the response below still
                    // reports the path either way.
                    Filedata.SaveAs(savePath);//保存文件到相应目录
                }

                // FJ_SIZE is the byte count as a string, HZM is the extension, and the three SQL
                // and type fields are always empty strings.
                var aaaajson = new
                {
                    FJ_ID = FileEextension,
                    PRO_ID = FolderId,
                    FJ_NAME = Filedata.FileName,
                    SAVE_PATH = virtualPath,
                    FJ_SIZE = size.ToString(),
                    HZM = filePath,
                    SUBMIT_TYPE = "",
                    UPLOAD_SQL = "",
                    DELETE_SQL = ""
                };

                // Message is empty on success, so the client can treat an empty Message with Data
                // as a completed upload.
                var FileResult = new { Message = Message, Data = aaaajson };

                return Content(FileResult.ToJson());
            }
            catch (Exception e)
            {
                // Unlike the other actions, a failure here returns the bare exception message as
                // plain text, not JSON.
                return Content(e.Message);
            }
        }

        #endregion

        #endregion
    }

}
