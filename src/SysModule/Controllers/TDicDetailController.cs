/*
 * Serves dictionary detail entries to a web client as JSON, and also lists their parent
 * dictionaries and stores uploaded files. Each action takes request values, calls one of two
 * service properties assigned from outside (detail entries and dictionaries), and projects the
 * results into anonymous objects. Those objects are serialized by JsonHelper and returned as raw
 * content. Saving and deleting catch every exception and reply with a JsonMessage whose Success
 * and Code show the outcome. Saving an existing entry also appends a per-field change log to the
 * entry's EditContent.
 */
namespace ZalraRen.Areas.SysModule.Controllers
{
    using ZalraRen.Data;
    using ZalraRen.Service;
    using ZalraRen.Utility;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// TDicDetailController 的摘要说明
    /// </summary>
    public class TDicDetailController : PublicController
    {
        #region 绑定操作

        /// <summary>
        /// Property-set service for the detail entries; every action that reads or writes entries
        /// goes through it, so it must be assigned before any request.
        /// </summary>
        public ZalraRen.Service.ITDicDetailBll _ITDicDetailBll { get; set; }
        /// <summary>
        /// Property-set service for the parent dictionaries, used to resolve TDic_Fk on save and to
        /// feed the parent dropdown.
        /// </summary>
        public ZalraRen.Service.ITDicBll _ITDicBll { get; set; }

        /// <summary>
        /// The tDicDetailOID parameter is accepted but not used here; filtering comes only from
        /// keywords and TDic_Fk.
        /// </summary>
        public ActionResult ListJsonForGrid(ZalraRen.Utility.JqGridParam jqgridparam, string keywords, string TDic_Fk, string tDicDetailOID)
        {
            var timer = CommonHelper.TimerStart();

                        // The grid's TDic_FkName sort column is rewritten to the property path of
                        // the parent's TCategory_Fk before querying, so the service receives a
                        // sortable member path.
                        if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TDic_FkName")
                        {
                            jqgridparam.sidx = "TDic_Fk.TCategory_Fk";
                        }
            // jqgridparam goes by ref, and total, page and records are read back from it below, so
            // the paging totals reported to the grid come from this call.
            IList<TDicDetail> ilistT = _ITDicDetailBll.FindListByForeignKeys(ref jqgridparam, keywords,TDic_Fk);
            // Each row costs up to two extra user lookups, and a Guid.Empty user id gives an empty
            // name without a lookup. Null dates become empty strings and non-null ones use a fixed
            // invariant format, for example 2023-05-07 14:03:09. A missing parent gives Guid.Empty
            // for TDic_Fk.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = ilistT.Select(entity => new
                {
                    CreateUserName = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                    EditUserName = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                                        TDicDetailOID = entity.TDicDetailOID,
                                        DicDetailValue = entity.DicDetailValue,
                                        DicDetailText = entity.DicDetailText,
                                        Description = entity.Description,
                                        TDicDetail_Flag = entity.TDicDetail_Flag,
                                        TDicDetail_ActiveFlag = entity.TDicDetail_ActiveFlag,
                                        IsRef = entity.IsRef,
                                        EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                                        CreateTime = entity.CreateTime != null ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                                        CreateUserId = entity.CreateUserId,
                                        EditUserId = entity.EditUserId,
                                        EditContent = entity.EditContent,
                                        IsTemp = entity.IsTemp,
                                        IsChecked = entity.IsChecked,
                                        IsValid = entity.IsValid,
                                        OrderNo = entity.OrderNo,
                                        DelFlag = entity.DelFlag,
                                        IsFlowEnd = entity.IsFlowEnd,
                                        TDic_Fk = entity.TDic_Fk == null ? Guid.Empty : entity.TDic_Fk.TDicOID,
                })
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        public ActionResult ListJsonForDdl(ZalraRen.Utility.JqGridParam jqgridparam, string keywords, string TDic_Fk, string TDicDetailOID)
        {            
            // A non-empty TDicDetailOID selects one entry by id and ignores keywords and TDic_Fk.
            // Otherwise the same keyword and parent filter as the grid applies. A malformed id
            // throws a FormatException that this action does not catch.
            IList<TDicDetail> ilistT =new List<TDicDetail>();
            if (TDicDetailOID != null && TDicDetailOID != "")
                ilistT = _ITDicDetailBll.FindListById(Guid.Parse(TDicDetailOID));
            else            
            ilistT = _ITDicDetailBll.FindListByForeignKeys(ref jqgridparam, keywords,TDic_Fk);            

            // The id and value pair is emitted under two sets of key names, so a control reading
            // either id/text or comboBox_value/comboBox_text can bind. The label is
            // DicDetailValue, not DicDetailText.
            var JsonData = ilistT.Select(entity => new
            {
                id = entity.TDicDetailOID,
                text = entity.DicDetailValue,
                comboBox_value = entity.TDicDetailOID,
                comboBox_text = entity.DicDetailValue,


            });
            return Content(JsonHelper.ToJson(JsonData));
        }
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A KeyValue that is not a GUID throws here, before any JSON is built. The projection
            // below matches a grid row, so the edit form and the grid share the same field names
            // and formats.
            var entity = _ITDicDetailBll.LoadFromId(Guid.Parse(KeyValue));
            var jsonResult = new
            {
                CreateUserName = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                TDicDetailOID = entity.TDicDetailOID,
                DicDetailValue = entity.DicDetailValue,
                DicDetailText = entity.DicDetailText,
                Description = entity.Description,
                TDicDetail_Flag = entity.TDicDetail_Flag,
                TDicDetail_ActiveFlag = entity.TDicDetail_ActiveFlag,
                IsRef = entity.IsRef,
                EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                CreateTime = entity.CreateTime != null ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                OrderNo = entity.OrderNo,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,
                TDic_Fk = entity.TDic_Fk == null ? Guid.Empty : entity.TDic_Fk.TDicOID,
            };
            string strJson = JsonHelper.ToJson(jsonResult);
            return Content(strJson);
        }



        #endregion

        #region 提交数据

        /// <summary>
        /// 表单提交
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TDicDetail formT, string TDic_Fk)
        {
            try
            {
                // A new entity is built for the insert path and replaced by the stored one when
                // KeyValue is given.
                TDicDetail entityT = new TDicDetail();
                // The reply text is chosen by comparing with the empty string only.
                var OpType = KeyValue == "" ? "新增成功。" : "编辑成功。";


                if (!String.IsNullOrEmpty(KeyValue))
                {
                    entityT = _ITDicDetailBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entityT.TDicDetailOID = Guid.NewGuid();
                }

                // Each log line is built before its field is assigned, so the old value is still
                // present to record. Lines are added only when editing and only when the value
                // changed. For example, DicDetailValue going from A to B appends the user name,
                // the current time, then DicDetailValue:A=>B<br/>.
                entityT.EditContent += (!string.IsNullOrEmpty(KeyValue) && entityT.TDicDetailOID != formT.TDicDetailOID ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TDicDetailOID:" + entityT.TDicDetailOID + "=>" + formT.TDicDetailOID + "<br/>" : "");
                // The id is taken from the form only when the form sends a non-empty GUID. This
                // keeps the freshly generated or loaded id when the form leaves it blank.
                if (formT.TDicDetailOID != Guid.Empty) entityT.TDicDetailOID = formT.TDicDetailOID;
                entityT.EditContent += (!string.IsNullOrEmpty(KeyValue) && entityT.DicDetailValue != formT.DicDetailValue ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "DicDetailValue:" + entityT.DicDetailValue + "=>" + formT.DicDetailValue + "<br/>" : "");
                entityT.DicDetailValue = formT.DicDetailValue;
                entityT.EditContent += (!string.IsNullOrEmpty(KeyValue) && entityT.DicDetailText != formT.DicDetailText ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "DicDetailText:" + entityT.DicDetailText + "=>" + formT.DicDetailText + "<br/>" : "");
                entityT.DicDetailText = formT.DicDetailText;
                entityT.EditContent += (!string.IsNullOrEmpty(KeyValue) && entityT.Description != formT.Description ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Description:" + entityT.Description + "=>" + formT.Description + "<br/>" : "");
                entityT.Description = formT.Description;
                entityT.EditContent += (!string.IsNullOrEmpty(KeyValue) && entityT.TDicDetail_Flag != formT.TDicDetail_Flag ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TDicDetail_Flag:" + entityT.TDicDetail_Flag + "=>" + formT.TDicDetail_Flag + "<br/>" : "");
                entityT.TDicDetail_Flag = formT.TDicDetail_Flag;
                entityT.EditContent += (!string.IsNullOrEmpty(KeyValue) && entityT.TDicDetail_ActiveFlag != formT.TDicDetail_ActiveFlag ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TDicDetail_ActiveFlag:" + entityT.TDicDetail_ActiveFlag + "=>" + formT.TDicDetail_ActiveFlag + "<br/>" : "");
                entityT.TDicDetail_ActiveFlag = formT.TDicDetail_ActiveFlag;
                entityT.EditContent += (!string.IsNullOrEmpty(KeyValue) && entityT.IsRef != formT.IsRef ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "IsRef:" + entityT.IsRef + "=>" + formT.IsRef + "<br/>" : "");
                entityT.IsRef = formT.IsRef;


                // An empty TDic_Fk detaches the entry from any parent. Otherwise the parent is
                // loaded by its string key before saving.
                if (TDic_Fk.IsNullOrEmpty())
                    entityT.TDic_Fk = null;
                else
                    entityT.TDic_Fk = _ITDicBll.LoadFromId(TDic_Fk);


                // One call covers both paths; the entity's state decides between insert and update
                // inside the service.
                _ITDicDetailBll.SaveOrUpdate(entityT);
                var jsmsg = new JsonMessage { Success = true, Code = "1", Message = OpType };
                return Content(jsmsg.ToString());

            }
            catch (Exception e)
            {
                // Any failure, including a bad GUID or a service error, becomes Success false,
                // Code -1 and the exception message prefixed with the failure text.
                var jsmsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsmsg.ToString());
            }
        }


        #endregion

        #region 删除数据

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                var suc = true;
                var mes = "删除失败。";
                              


                // KeyValues is a comma-separated list of GUIDs. An empty segment, such as one from
                // a trailing comma, fails to parse.
                string[] idList = KeyValues.Split(',');

                                foreach (string skey in idList)
                {
                    mes = "有被引用的地方，不能删除。";
                }

                if (suc)
                {
                    // Deletes run one at a time, so a failure partway leaves the earlier ids
                    // deleted while the reply reports failure.
                    foreach (string skey in idList)
                    {
                        _ITDicDetailBll.Delete(Guid.Parse(skey));
                    }
                    mes = "删除成功。";
                }

                var jsmsg = new JsonMessage { Success = true, Code = "1", Message = mes };
                return Content(jsmsg.ToString());
            }
            catch (Exception e)
            {
                var jsmsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsmsg.ToString());
            }

        }



        #endregion

                #region 上传图片

        /// <summary>
        /// 批量上传图片
        /// </summary>
        /// <param name="FolderId">文件夹Id</param>
        /// <param name="Filedata">文件</param>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                //延时1秒执行(因为 uploadify 组件提交完文件后，并不会马上跳出执行完成提示，存在卡顿现象【可能是跨域原因】,所以设置等待1秒钟执行后续操作)
                System.Threading.Thread.Sleep(1000);

                string trueWriteFile = "";//记录写入到文件中文件信息的标识。
                // A null file, a file without a name, or an empty body gets a 404. When Filedata
                // is null the first test is already true, so ContentLength is never read.
                if (!(Filedata != null && !string.IsNullOrEmpty(Filedata.FileName)) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }

                #region 文件上传

                string fileGuid = CommonHelper.GetGuid;//文件Guid
                long fileSize = Filedata.ContentLength;//文件大小
                string fileExtension = Path.GetExtension(Filedata.FileName); //文件后缀名
                // Extensions that CommonHelper classes as server scripts are refused with a 404
                // before anything is written.
                if (CommonHelper.IsServerScript(fileExtension))
                {
                    return HttpNotFound();
                }
                // The stored name is a new GUID plus the original extension, so report.pdf is
                // saved as that GUID followed by .pdf. The client's name survives only in the
                // reply.
                string newFileName = fileGuid + fileExtension;//新文件名称
                // Files are grouped into one folder per calendar day, named in yyyyMMdd form,
                // under a fixed per-user segment.
                string uploadDate = DateTime.Now.ToString("yyyyMMdd");
                string userId = "userid";
                string filePath = string.Format("~/Upload/File/{0}/{1}/{2}", userId, uploadDate, newFileName);
                string fileServerPath = Server.MapPath(filePath);
                string virtualPath = Path.GetDirectoryName(fileServerPath);
                // CreateDirectory builds any missing folders along the path and does nothing if
                // they already exist.
                Directory.CreateDirectory(virtualPath);
                // An existing file at the same path is never overwritten.
                if (!System.IO.File.Exists(fileServerPath))
                {
                    Filedata.SaveAs(fileServerPath);
                }

                // error carries trueWriteFile, which stays empty on this path. The client receives
                // the app-relative path, not the server's physical path.
                var JsonData = new
                {
                    error = trueWriteFile,
                    attachment = new
                    {
                        FileId = fileGuid, //文件id
                        FolderId = FolderId,//文件夹id
                        FileName = Filedata.FileName,//文件名称
                        Path = filePath,//相对路径
                        Size = fileSize.ToString(),//文件大小
                        Ext = fileExtension,//文件后缀名
                        FileNameServer = "",
                        IconPath = "",
                        UploadUserId = "",
                    }
                };
                return Content(JsonHelper.ToJson(JsonData));
                #endregion
            }
            catch (Exception ex)
            {
                // Failures here return the bare exception message as plain text, not a JsonMessage
                // like the other actions.
                return Content(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Lists parent dictionaries for a dropdown. A non-empty TDicOID selects one by id;
        /// otherwise keyword search applies with jqgridparam passed by ref. The label is the
        /// dictionary's TCategory_Fk value, matching the column the grid sorts on for TDic_FkName.
        /// </summary>
        public ActionResult TDic_FkListJsonForDdl(ZalraRen.Utility.JqGridParam jqgridparam, string keywords, string TDicOID)
        {
            IList<TDic> ilistT = new List<TDic>();
            if (TDicOID != null && TDicOID != "")
                ilistT = _ITDicBll.FindListById(Guid.Parse(TDicOID));
            else
                ilistT = _ITDicBll.FindListByKeyWords(ref jqgridparam, keywords);
            var JsonData = ilistT.Select(entity => new
            {
                id = entity.TDicOID,
                text = entity.TCategory_Fk,
                comboBox_value = entity.TDicOID,
                comboBox_text = entity.TCategory_Fk,
            });
            return Content(JsonHelper.ToJson(JsonData));
        }
    }
}
