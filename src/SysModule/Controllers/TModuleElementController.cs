/*
 * Serves the module element records to a jqGrid-driven page as JSON text: grid and dropdown
 * listings, a single record for the edit form, add or edit saving, deletion by id list, file
 * upload, and a dropdown feed for the linked activity. Listing goes through the element service's
 * foreign-key search, which pages using the JqGridParam passed by ref and writes the paging totals
 * back into it. Reads and grid rows share one projection: creator and editor user names come from
 * _ITUserBll, nullable dates use the invariant "yyyy-MM-dd HH:mm:ss" form, and the linked activity
 * is flattened into an id and a name. Saving loads or creates the entity, copies each form field
 * after logging any change into EditContent, resolves the activity link through
 * _ITEntityActivityBll, and persists with one SaveOrUpdate call.
 */
#region NU
using ZalraRen.Utility;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using System.Linq.Expressions;
using System.Data;
#endregion

namespace ZalraRen.Areas.SysModule.Controllers
{
    public class TModuleElementController : PublicController
    {
        #region Property
        /// <summary>
        /// Element service used by the list, form, save and delete actions.
        /// </summary>
        public ITModuleElementBll _ITModuleElementBll { get; set; }
        /// <summary>
        /// Activity service used to resolve the Welraro_Module_Fk id on save and to feed that
        /// field's dropdown.
        /// </summary>
        public ITEntityActivityBll _ITEntityActivityBll { get; set; }
        #endregion

        #region Index

        #region public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string Welraro_Module_Fk, string tModuleElementOID) 获取数据 For列表

        ///<summary>
        /// 获取数据 For列表
        ///</summary>
        ///<param name="jqgridparam">jqgrid的参数,用于分页</param>
        ///<param name="keywords">查询条件</param>
        ///<param name="Welraro_Module_Fk">外键(string id,string text)</param>
        ///<param name="tModuleElementOID">主键</param>
        ///<returns>Json(jqgrid)</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string Welraro_Module_Fk, string tModuleElementOID)
        {
            // Started before the query so that the costtime field in the reply covers both the
            // fetch and the row projection.
            var timer = CommonHelper.TimerStart();
            // The grid shows the flattened column Welraro_Module_FkName, but sorting has to name
            // the navigation path, so a sort on " Welraro_Module_FkName " (trimmed for the test)
            // becomes "Welraro_Module_Fk.Name". Any other sidx passes through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "Welraro_Module_FkName")
            {
                jqgridparam.sidx = "Welraro_Module_Fk.Name";
            }
            // Filters by keywords and the foreign key, then applies jqgridparam's sort and paging.
            // Passing by ref lets the service fill in total, page and records, which the reply
            // reads below.
            var TModuleElements = _ITModuleElementBll.FindListByForeignKeys(ref jqgridparam, keywords, Welraro_Module_Fk);
            // Per row, a creator or editor id that is null or Guid.Empty yields "", and any other
            // id costs one user lookup. Null dates become "". A row with no linked activity gets
            // Guid.Empty and "" for the two Welraro_Module_Fk fields.
            var result = TModuleElements
                .Select(entity =>
                                new
                                {
                                    CreateUserName = entity.CreateUserId == null || entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                                    EditUserName = entity.EditUserId == null || entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                                    entity.TModuleElementOID,
                                    entity.DomId,
                                    entity.DomName,
                                    entity.DomType,
                                    entity.Attr,
                                    entity.Script,
                                    entity.Icon,
                                    entity.ElementClass,
                                    entity.Remark,
                                    entity.Sys_Creater,
                                    Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                                    EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                                    CreateTime = entity.CreateTime.HasValue ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                                    entity.CreateUserId,
                                    entity.EditUserId,
                                    entity.EditContent,
                                    entity.IsTemp,
                                    entity.IsChecked,
                                    entity.IsValid,
                                    entity.DelFlag,
                                    entity.IsFlowEnd,
                                    entity.OrderNo,
                                    entity.TModuleElement_Flag,
                                    entity.TModuleElement_ActiveFlag,
                                    Welraro_Module_Fk = entity.Welraro_Module_Fk == null ? Guid.Empty : entity.Welraro_Module_Fk.TEntityActivityOID,
                                    Welraro_Module_FkName = entity.Welraro_Module_Fk == null ? "" : entity.Welraro_Module_Fk.Name
                                }
                      );
            // Shaped for jqGrid's JSON reader: total pages, current page, record count and rows.
            // costtime is an extra field holding the elapsed time from TimerEnd.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = result
            };
            // The reply is serialized by hand and sent through Content rather than Json(), so
            // MVC's JsonRequestBehavior check does not apply and GET requests get data.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string Welraro_Module_Fk, string TModuleElementOID)  获取数据 For下拉选项

        ///<summary>
        /// 获取数据 For下拉选项
        ///</summary>
        ///<param name="jqgridparam">jqgrid的参数,用于分页</param>
        ///<param name="keywords">查询条件</param>
        ///<param name="Welraro_Module_Fk">外键(string id,string text)</param>
        ///<param name="TModuleElementOID">主键</param>
        ///<returns>Json(jqgrid)</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string Welraro_Module_Fk, string TModuleElementOID)
        {
            // Both branches below replace this empty list; it only gives the variable its declared
            // type.
            IList<TModuleElement> TModuleElements = new List<TModuleElement>();
            // A non-empty key takes priority: keywords, foreign key and paging are ignored, and
            // jqgridparam is left unchanged. A key that is not a valid Guid makes Guid.Parse
            // throw, and nothing here catches it.
            if (TModuleElementOID != null && TModuleElementOID != "")
                TModuleElements = _ITModuleElementBll.FindListById(Guid.Parse(TModuleElementOID));
            else
                TModuleElements = _ITModuleElementBll.FindListByForeignKeys(ref jqgridparam, keywords, Welraro_Module_Fk);
            // id and text are the pair a select widget reads, with DomId as the label. The same
            // values are repeated under their own names for callers that read those fields.
            var result = TModuleElements.Select(entity => new
            {
                id = entity.TModuleElementOID,
                text = entity.DomId,
                entity.TModuleElementOID,
                entity.DomId,
            });
            // Returns a bare array, not the jqGrid envelope, even though jqgridparam was used for
            // the query.
            return Content(JsonHelper.ToJson(result));
        }
        #endregion

        #endregion

        #region Form

        #region public ActionResult EntityJson(string KeyValue) 获取实体信息
        ///<summary>
        /// 获取实体信息
        ///</summary>
        ///<param name="KeyValue">主键</param>
        ///<returns>Json(TModuleElement实体)</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // KeyValue must parse as a Guid or the action throws. The fields below are read
            // straight from whatever LoadFromId returns.
            var TModuleElement = _ITModuleElementBll.LoadFromId(Guid.Parse(KeyValue));
            // Matches the grid row projection field for field, so the form and the grid read the
            // same names and date formats.
            var result = new
            {
                CreateUserName = TModuleElement.CreateUserId == null || TModuleElement.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(TModuleElement.CreateUserId).UserName,
                EditUserName = TModuleElement.EditUserId == null || TModuleElement.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(TModuleElement.EditUserId).UserName,
                TModuleElement.TModuleElementOID,
                TModuleElement.DomId,
                TModuleElement.DomName,
                TModuleElement.DomType,
                TModuleElement.Attr,
                TModuleElement.Script,
                TModuleElement.Icon,
                TModuleElement.ElementClass,
                TModuleElement.Remark,
                TModuleElement.Sys_Creater,
                Sys_CreateTime = TModuleElement.Sys_CreateTime.HasValue ? TModuleElement.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                EditDate = TModuleElement.EditDate.HasValue ? TModuleElement.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                CreateTime = TModuleElement.CreateTime.HasValue ? TModuleElement.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                TModuleElement.CreateUserId,
                TModuleElement.EditUserId,
                TModuleElement.EditContent,
                TModuleElement.IsTemp,
                TModuleElement.IsChecked,
                TModuleElement.IsValid,
                TModuleElement.DelFlag,
                TModuleElement.IsFlowEnd,
                TModuleElement.OrderNo,
                TModuleElement.TModuleElement_Flag,
                TModuleElement.TModuleElement_ActiveFlag,
                Welraro_Module_Fk = TModuleElement.Welraro_Module_Fk == null ? Guid.Empty : TModuleElement.Welraro_Module_Fk.TEntityActivityOID,
                Welraro_Module_FkName = TModuleElement.Welraro_Module_Fk == null ? "" : TModuleElement.Welraro_Module_Fk.Name
            };
            // Sent as Content for the same reason as the grid reply.
            return Content(JsonHelper.ToJson(result));
        }
        #endregion

        #region public ActionResult SubmitForm(string KeyValue,TModuleElement  formT,string Welraro_Module_Fk)  保存表单（新增、修改）

        ///<summary>
        /// 保存表单（新增、修改）
        ///</summary>
        ///<param name="KeyValue">主键</param>
        ///<param name="formT">TModuleElement实体</param>
        ///<param name="Welraro_Module_Fk">外键的id</param>
        ///<returns>Json(JsonMessage)</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TModuleElement formT, string Welraro_Module_Fk)
        {
            // Any failure, including a malformed key or foreign-key id or an error during saving,
            // is answered as a JSON message with Success false and Code "-1" rather than an HTTP
            // error.
            try
            {
                #region 保存信息

                // Kept as is for an add; on an edit it is replaced by the stored entity, so
                // changes are applied to the loaded record.
                var TModuleElement = new TModuleElement();  //初始化实体

                #region 新加或者编辑的相同部分
                // An empty KeyValue means add and anything else means edit; the same test picks
                // the success text and, below, whether changes are logged.
                string message = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    TModuleElement = _ITModuleElementBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    TModuleElement.TModuleElementOID = System.Guid.NewGuid();
                }
                // Each field follows the same two steps, and their order matters: the log entry
                // must read the old value before the assignment overwrites it. Entries are added
                // only on edit and only when the values differ. For example, user "admin" changing
                // DomId from "a" to "b" appends "admin" + the current time + "DomId:a=>b<br/>". A
                // null EditContent acts as "" under string +=.
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.TModuleElementOID != formT.TModuleElementOID) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TModuleElementOID:" + TModuleElement.TModuleElementOID + "=>" + formT.TModuleElementOID + "<br/>" : "");
                TModuleElement.TModuleElementOID = formT.TModuleElementOID;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.DomId != formT.DomId) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "DomId:" + TModuleElement.DomId + "=>" + formT.DomId + "<br/>" : "");
                TModuleElement.DomId = formT.DomId;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.DomName != formT.DomName) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "DomName:" + TModuleElement.DomName + "=>" + formT.DomName + "<br/>" : "");
                TModuleElement.DomName = formT.DomName;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.DomType != formT.DomType) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "DomType:" + TModuleElement.DomType + "=>" + formT.DomType + "<br/>" : "");
                TModuleElement.DomType = formT.DomType;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.Attr != formT.Attr) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Attr:" + TModuleElement.Attr + "=>" + formT.Attr + "<br/>" : "");
                TModuleElement.Attr = formT.Attr;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.Script != formT.Script) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Script:" + TModuleElement.Script + "=>" + formT.Script + "<br/>" : "");
                TModuleElement.Script = formT.Script;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.Icon != formT.Icon) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Icon:" + TModuleElement.Icon + "=>" + formT.Icon + "<br/>" : "");
                TModuleElement.Icon = formT.Icon;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.ElementClass != formT.ElementClass) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "ElementClass:" + TModuleElement.ElementClass + "=>" + formT.ElementClass + "<br/>" : "");
                TModuleElement.ElementClass = formT.ElementClass;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.Remark != formT.Remark) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Remark:" + TModuleElement.Remark + "=>" + formT.Remark + "<br/>" : "");
                TModuleElement.Remark = formT.Remark;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.Sys_Creater != formT.Sys_Creater) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_Creater:" + TModuleElement.Sys_Creater + "=>" + formT.Sys_Creater + "<br/>" : "");
                TModuleElement.Sys_Creater = formT.Sys_Creater;
                // Comparing two nullable DateTimes treats null against a value as a change. Both
                // sides are written into the log with the default current-culture ToString, not
                // the invariant format used for display.
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.Sys_CreateTime != formT.Sys_CreateTime) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_CreateTime:" + TModuleElement.Sys_CreateTime + "=>" + formT.Sys_CreateTime + "<br/>" : "");
                TModuleElement.Sys_CreateTime = formT.Sys_CreateTime;
                // Each flag is compared by value with the lifted != operator, so when one side is
                // nullable, null against any value also counts as a change and is logged.
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.TModuleElement_Flag != formT.TModuleElement_Flag) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TModuleElement_Flag:" + TModuleElement.TModuleElement_Flag + "=>" + formT.TModuleElement_Flag + "<br/>" : "");
                TModuleElement.TModuleElement_Flag = formT.TModuleElement_Flag;
                TModuleElement.EditContent += ((!string.IsNullOrEmpty(KeyValue) && TModuleElement.TModuleElement_ActiveFlag != formT.TModuleElement_ActiveFlag) ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TModuleElement_ActiveFlag:" + TModuleElement.TModuleElement_ActiveFlag + "=>" + formT.TModuleElement_ActiveFlag + "<br/>" : "");
                TModuleElement.TModuleElement_ActiveFlag = formT.TModuleElement_ActiveFlag;
                // A non-empty id reloads the activity and links it; an empty or missing id clears
                // the link. The link change itself is not written to EditContent.
                if (!Welraro_Module_Fk.IsNullOrEmpty())
                {
                    TModuleElement.Welraro_Module_Fk = _ITEntityActivityBll.LoadFromId(Guid.Parse(Welraro_Module_Fk));
                }
                else
                    TModuleElement.Welraro_Module_Fk = null;
                #endregion

                #region 提交表
                // One call covers both paths, so the service decides between insert and update
                // from the entity it receives.
                _ITModuleElementBll.SaveOrUpdate(TModuleElement);
                #endregion
                // Reuses the add or edit text chosen from KeyValue at the start.
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = message };
                return Content(jm.ToString());
                #endregion
            }
            catch (Exception ex)
            {
                // The exception text reaches the client inside the message, after the "操作失败："
                // prefix.
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }
        }
        #endregion

        #region public ActionResult Delete(string KeyValues) 根据主键删除数据
        ///<summary>
        /// 根据主键删除数据
        ///</summary>
        ///<param name="KeyValues">主键</param>
        ///<returns>Json(JsonMessage)</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Errors such as a null KeyValues or an unparseable id are returned as a JSON failure
            // message, not an HTTP error.
            try
            {
                bool delFlag = true;
                string message = "删除失败。";
                // Takes a comma-separated list of keys. Ids are parsed and deleted one by one, so
                // a bad id such as "" (from an empty string, or a trailing comma) throws after the
                // earlier ids are already deleted.
                string[] ids = KeyValues.Split(',');
                foreach (var item in ids)
                {
                    message = "有被引用的地方，不能删除。";
                }
                if (delFlag)
                {
                    // Each delete is a separate service call; nothing here groups them into a
                    // single transaction.
                    foreach (var item in ids)
                    {
                        _ITModuleElementBll.Delete(Guid.Parse(item));
                    }
                    // Replaces the earlier messages, so a run with no exception always reports
                    // success.
                    message = "删除成功。";
                }
                JsonMessage jm = new JsonMessage { Success = true, Code = "1", Message = message };
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jm.ToString());
            }
        }
        #endregion

        #endregion

        #region public ActionResult SubmitUploadify(string folderId, HttpPostedFileBase Filedata)  文件上传处理

        ///<summary>
        /// 文件上传处理
        ///</summary>
        ///<returns>Json</returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Blocks the request thread for one second before the file is looked at.
                System.Threading.Thread.Sleep(1000);

                string message = "";
                // A missing upload, a blank file name or a zero-length body is answered with 404,
                // not a JSON message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                // The stored file is named by a fresh id plus the original extension, so two
                // uploads with the same name do not collide. The original name is only echoed back
                // in the reply.
                string guid = CommonHelper.GetGuid;
                long fileSize = Filedata.ContentLength;
                string fileExtension = System.IO.Path.GetExtension(Filedata.FileName);
                // Extensions for which CommonHelper.IsServerScript returns true are refused with
                // 404 before anything is written to disk.
                if (CommonHelper.IsServerScript(fileExtension))
                {
                    return HttpNotFound();
                }
                // Files land under ~/Upload/File/userid/<yyyyMMdd>/<id><ext>, where the user
                // segment is the literal text "userid". For example, "report.pdf" becomes <id>.pdf
                // in that day's folder.
                string saveDir = DateTime.Now.ToString("yyyyMMdd");
                string userid = "userid";
                string fileUrl = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, saveDir, guid, fileExtension);
                string saveFileName = Server.MapPath(fileUrl);
                // The folder of the mapped path is created if needed; CreateDirectory does nothing
                // when it already exists.
                string returnUrl = System.IO.Path.GetDirectoryName(saveFileName);
                System.IO.Directory.CreateDirectory(returnUrl);
                // An existing file at that path is left untouched, and the reply describes it as
                // if it had just been saved.
                if (!System.IO.File.Exists(saveFileName))
                {
                    Filedata.SaveAs(saveFileName);
                }
                // FileUrl keeps the app-relative "~" form rather than the physical path. FileType,
                // ThumbUrl and Remark are always empty, and Message stays "".
                var resultData = new
                {
                    Message = message,
                    Data = new
                    {
                        FileId = guid,
                        FolderId = FolderId,
                        FileName = Filedata.FileName,
                        FileUrl = fileUrl,
                        FileSize = fileSize.ToString(),
                        FileExtension = fileExtension,
                        FileType = "",
                        ThumbUrl = "",
                        Remark = "",
                    }
                };
                return Content(JsonHelper.ToJson(resultData));
            }
            catch (Exception ex)
            {
                // Failures return the bare exception text rather than the JSON shape above, so a
                // caller must tell the two apart.
                return Content(ex.Message);
            }
        }
        #endregion

        #region 相关外键


        #region public ActionResult Welraro_Module_FkListJsonForDdl(JqGridParam jqgridparam, string keywords,  string TEntityActivityOID)  获取数据 For下拉选项

        ///<summary>
        /// 获取数据 For下拉选项
        ///</summary>
        ///<param name="jqgridparam">jqgrid的参数,用于分页</param>
        ///<param name="keywords">查询条件</param>
        ///<param name="TEntityActivityOID">主键</param>
        ///<returns>Json(jqgrid)</returns>
        public ActionResult Welraro_Module_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string TEntityActivityOID)
        {
            // Follows the same pattern as ListJsonForDdl: a non-empty key returns just that
            // activity, otherwise the keyword search pages through jqgridparam. An invalid key
            // throws from Guid.Parse.
            IList<TEntityActivity> TEntityActivitys = new List<TEntityActivity>();
            if (TEntityActivityOID != null && TEntityActivityOID != "")
                TEntityActivitys = _ITEntityActivityBll.FindListById(Guid.Parse(TEntityActivityOID));
            else
                TEntityActivitys = _ITEntityActivityBll.FindListByKeyWords(ref jqgridparam, keywords);
            // The label is the activity Name, which is the value the grid shows as
            // Welraro_Module_FkName.
            var result = TEntityActivitys.Select(entity => new
            {
                id = entity.TEntityActivityOID,
                text = entity.Name,
                entity.TEntityActivityOID,
                entity.Name,
            });
            return Content(JsonHelper.ToJson(result));
        }
        #endregion

        #endregion

        /// <summary>
        /// 关联一个实体活动
        /// </summary>
        /// <returns></returns>
        public ActionResult ListforEA()
        {
            // Renders the view for this action by its default name, with no model.
            return View();
        }
    }
}
