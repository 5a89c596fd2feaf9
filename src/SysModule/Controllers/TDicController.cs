/*
 * Serves JSON for an admin screen over TDic dictionary entries: grid rows, dropdown options, one
 * entry, saves that keep a per-field change log, deletes, and file uploads. Each action calls the
 * injected business-logic services, shapes entities into anonymous objects, serializes them with
 * JsonHelper and returns the text through Content. Each entry may link to a TCategory, which is
 * flattened to its id and name on output and looked up from an id string on save. Write actions
 * wrap their work in try/catch and report the outcome as a JsonMessage with Code "1" or "-1".
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
namespace ZalraRen.Areas.SysModule.Controllers
{
   
    /// <summary>
    /// MVC controller whose TDic and TCategory services are set through public properties by
    /// dependency injection, while user-name lookups go through _ITUserBll from the base
    /// controller.
    /// </summary>
    public class TDicController : PublicController
    {
        #region 依赖注入
        //TDic
        public ITDicBll _ITDicBll { get; set; }

        //TCategory
        public ITCategoryBll _ITCategoryBll { get; set; }
        #endregion
        /// <summary>
        /// Returns one jqGrid page of entries filtered by keywords and category, plus paging totals
        /// and the time the request took.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,System.String TCategory_Fk, System.String tDicOID)
        {
            var watch = CommonHelper.TimerStart();
            //如果排序字段是外键名称，需要转换成主表能排序的字段，如:FK_ModuleId转换成b.ModuleName
            if (string.IsNullOrEmpty(jqgridparam.sidx) == false && jqgridparam.sidx.Trim() == "TCategory_FkName")
            {
                // The grid column shows the category name, so sorting on it must name the joined
                // category's CategoryName, which the data layer can order by.
                jqgridparam.sidx = "TCategory_Fk.CategoryName";
            }

            //将lambda转换成IList集合
            IList<TDic> list = _ITDicBll.FindListByForeignKeys(ref  jqgridparam, keywords,TCategory_Fk);

            // Each row costs up to two extra user lookups, and an empty creator or editor id
            // yields an empty name instead of a lookup; a missing category becomes an empty Guid
            // and an empty name.
            var ToList = list.Select(entity => new
            {
                CreateUserName = entity.CreateUserId == CommonHelper.GetEmptyGuid ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,//创建人
                EditUserName = entity.EditUserId == CommonHelper.GetEmptyGuid ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,//修改人
                 
                   TDicOID = entity.TDicOID,
                   DicName = entity.DicName,
                  DicEnglishName = entity.DicEnglishName,
                   TDicDesc = entity.TDicDesc,
                    IDN = entity.IDN,
                     Sys_Creater = entity.Sys_Creater,
                   Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    TDic_Flag = entity.TDic_Flag,
                     TDic_ActiveFlag = entity.TDic_ActiveFlag,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                     CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                      CreateUserId = entity.CreateUserId,
                      EditUserId = entity.EditUserId,
                      EditContent = entity.EditContent,
                     IsTemp = entity.IsTemp,
                     IsChecked = entity.IsChecked,
                     OrderNo = entity.OrderNo,
                     IsValid = entity.IsValid,
                     DelFlag = entity.DelFlag,
                     IsFlowEnd = entity.IsFlowEnd,
                      TDic_Category_FK = entity.TCategory_Fk == null ? new Guid() : entity.TCategory_Fk.TCategoryOID,
                      TDic_Category_FKName = entity.TCategory_Fk == null ? "" : entity.TCategory_Fk.CategoryName,
            });
            //序列化成Json字符串
            string json = JsonHelper.ToJson(new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = ToList
            });
            // total, page and records are read after FindListByForeignKeys, which takes
            // jqgridparam by ref, so they reflect the filtered query.
            return Content(json);
        }

        /// <summary>
        /// Feeds a dropdown with value/text pairs: a non-empty TDicOID loads just that entry,
        /// otherwise the keyword and category filter applies.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,System.String TCategory_Fk,System.String TDicOID)
        {

             IList<TDic> list=new List<TDic>();
            // Null and empty string both fall through to the filtered load; any other text must
            // parse as a Guid or Guid.Parse throws, and this action has no catch.
            if (TDicOID != null && TDicOID != "")
            {
                list=_ITDicBll.FindListById(Guid.Parse(TDicOID));

            }else{
            //按条件加载
           list = _ITDicBll.FindListByForeignKeys(ref  jqgridparam, keywords,TCategory_Fk);
            }
            // Unlike the grid, TDic_Category_FK here holds the whole category object, so it
            // serializes as a nested object rather than a Guid.
            var ToList = list.Select(entity => new
            {
                value = entity.TDicOID,
                text = entity.DicName,
                TDicOID = entity.TDicOID,
                 TDic_Category_FK = entity.TCategory_Fk,
            });
            //序列化成Json字符串
            string json = JsonHelper.ToJson(ToList);
            return Content(json);
        }
        /// <summary>
        /// Request validation is turned off for this action, so KeyValue is not screened by ASP.NET
        /// for markup.
        /// </summary>
        [HttpPost]
        [ValidateInputAttribute(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // KeyValue must be a Guid string; the result has the same field names and date format
            // as a grid row so one form can fill from either.
            TDic entity = _ITDicBll.LoadFromId(Guid.Parse(KeyValue));
            var EntityJson = new
            {
                CreateUserName = entity.CreateUserId == CommonHelper.GetEmptyGuid ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                EditUserName = entity.EditUserId == CommonHelper.GetEmptyGuid ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                TDicOID = entity.TDicOID,
                DicName = entity.DicName,
                DicEnglishName = entity.DicEnglishName,
                TDicDesc = entity.TDicDesc,
                IDN = entity.IDN,
                Sys_Creater = entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TDic_Flag = entity.TDic_Flag,
                TDic_ActiveFlag = entity.TDic_ActiveFlag,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                OrderNo = entity.OrderNo,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,

                   TDic_Category_FK=entity.TCategory_Fk==null?new Guid():entity.TCategory_Fk.TCategoryOID,
                 TDic_Category_FKName=entity.TCategory_Fk==null?"":entity.TCategory_Fk.CategoryName
                
            };
            string json = JsonHelper.ToJson(EntityJson);
            //返回json字符串
            return Content(json);
        }
        /// <summary>
        /// Creates an entry when KeyValue is empty, otherwise edits the stored one, copying each
        /// form field across and logging changes into EditContent.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TDic formT,System.String TCategory_Fk)
        {
            try
            {
                TDic entity = new TDic();
                // The message is chosen by comparison with the empty string only, separately from
                // the null-or-empty test below.
                string Msg = (KeyValue == "" ? "新增" : "编辑") + "成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITDicBll.LoadFromId(Guid.Parse(KeyValue));
                }else{
                   
                    // A new entry gets a fresh id here, but a non-empty TDicOID sent in the form
                    // replaces it just after.
                    entity.TDicOID = Guid.NewGuid();
                }
                // Each audit step appends "user, timestamp, field:old=>new<br/>" only when editing
                // and the value differs; for example DicName "A" changed to "B" adds
                // "DicName:A=>B" after the user name and time.
                entity.EditContent = entity.EditContent + ((!string.IsNullOrEmpty(KeyValue) && entity.TDicOID != formT.TDicOID) ? (CurrentLoginUser.UserName + DateTime.Now.ToString() + "TDicOID:" + entity.TDicOID + "=>" + formT.TDicOID + "<br/>") : "");
                 // An empty Guid from the form leaves the existing or freshly made id in place.
                 if (formT.TDicOID != Guid.Empty) entity.TDicOID=formT.TDicOID;
                  
                entity.EditContent = entity.EditContent + ((!string.IsNullOrEmpty(KeyValue) && entity.DicName != formT.DicName) ? (CurrentLoginUser.UserName + DateTime.Now.ToString() + "DicName:" + entity.DicName + "=>" + formT.DicName + "<br/>") : "");
                 entity.DicName=formT.DicName;
                  
                entity.EditContent = entity.EditContent + ((!string.IsNullOrEmpty(KeyValue) && entity.DicEnglishName != formT.DicEnglishName) ? (CurrentLoginUser.UserName + DateTime.Now.ToString() + "DicEnglishName:" + entity.DicEnglishName + "=>" + formT.DicEnglishName + "<br/>") : "");
                 entity.DicEnglishName=formT.DicEnglishName;
                  
                entity.EditContent = entity.EditContent + ((!string.IsNullOrEmpty(KeyValue) && entity.TDicDesc != formT.TDicDesc) ? (CurrentLoginUser.UserName + DateTime.Now.ToString() + "TDicDesc:" + entity.TDicDesc + "=>" + formT.TDicDesc + "<br/>") : "");
                 entity.TDicDesc=formT.TDicDesc;
                  
                entity.EditContent = entity.EditContent + ((!string.IsNullOrEmpty(KeyValue) && entity.IDN != formT.IDN) ? (CurrentLoginUser.UserName + DateTime.Now.ToString() + "IDN:" + entity.IDN + "=>" + formT.IDN + "<br/>") : "");
                 entity.IDN=formT.IDN;
                  
                entity.EditContent = entity.EditContent + ((!string.IsNullOrEmpty(KeyValue) && entity.Sys_Creater != formT.Sys_Creater) ? (CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_Creater:" + entity.Sys_Creater + "=>" + formT.Sys_Creater + "<br/>") : "");
                 entity.Sys_Creater=formT.Sys_Creater;
                  
                // Sys_CreateTime is taken from the form like any other field, so a blank form
                // value clears it.
                entity.EditContent = entity.EditContent + ((!string.IsNullOrEmpty(KeyValue) && entity.Sys_CreateTime != formT.Sys_CreateTime) ? (CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_CreateTime:" + entity.Sys_CreateTime + "=>" + formT.Sys_CreateTime + "<br/>") : "");
                 entity.Sys_CreateTime=formT.Sys_CreateTime;
                  
                entity.EditContent = entity.EditContent + ((!string.IsNullOrEmpty(KeyValue) && entity.TDic_Flag != formT.TDic_Flag) ? (CurrentLoginUser.UserName + DateTime.Now.ToString() + "TDic_Flag:" + entity.TDic_Flag + "=>" + formT.TDic_Flag + "<br/>") : "");
                 entity.TDic_Flag=formT.TDic_Flag;
                  
                entity.EditContent = entity.EditContent + ((!string.IsNullOrEmpty(KeyValue) && entity.TDic_ActiveFlag != formT.TDic_ActiveFlag) ? (CurrentLoginUser.UserName + DateTime.Now.ToString() + "TDic_ActiveFlag:" + entity.TDic_ActiveFlag + "=>" + formT.TDic_ActiveFlag + "<br/>") : "");
                 entity.TDic_ActiveFlag=formT.TDic_ActiveFlag;
                  
                 
                   
                // An empty category string detaches the entry from its category; otherwise the
                // category is loaded by the id string.
                if (!TCategory_Fk.IsNullOrEmpty())
                {
                   entity.TCategory_Fk = _ITCategoryBll.LoadFromId(TCategory_Fk);
                }else entity.TCategory_Fk = null;

                    // One call covers both insert and update; any exception here or above is
                    // turned into the failure message below.
                    _ITDicBll.SaveOrUpdate(entity);
                
                var jsonMessage = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = Msg
                };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // The failure reply carries the exception text after the fixed prefix, so service
                // errors reach the client.
                var jsonMessage = new JsonMessage
                 {
                     Success = false,
                     Code = "-1",
                     Message = "操作失败：" + ex.Message
                 };
                return Content(jsonMessage.ToString());
            }
        }
        /// <summary>
        /// KeyValues is a comma-separated list of entry ids.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                Boolean falg=true;  string messge="删除失败。";
                string[] values = KeyValues.Split(',');
               foreach (string id in values)
            {
               messge="有被引用的地方，不能删除。";
}
            if (falg){
            // Ids are parsed and deleted one at a time, so a malformed id throws after earlier ids
            // are already deleted, and the reply is then the failure message.
            foreach (string id in values)
            {
                _ITDicBll.Delete(Guid.Parse(id));
            }
                messge = "删除成功。";
            }
                var jsonMessage = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = messge
                };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                var jsonMessage = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// Stores one uploaded file under a new GUID name and returns its details as JSON; no
        /// database record is written here.
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                System.Threading.Thread.Sleep(1000);
                string svrMsg = "";
                // A missing file, empty file name or zero-length body yields a 404 rather than a
                // JSON error.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                //获取新的文件名
                string FileEextension = CommonHelper.GetGuid;
                //文件大小
                long fileSize = Filedata.ContentLength;
                //获取文件扩展名
                string extension = Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper.IsServerScript flags are refused with the same 404.
                if (CommonHelper.IsServerScript(extension))
                {
                    return HttpNotFound();
                }
                // Files are grouped into one folder per day, named in yyyyMMdd form from the
                // server's local time.
                string fileDir = DateTime.Now.ToString("yyyyMMdd");
                // 组合新的文件路径
                string userid = "userid";
                // The stored name is the new GUID plus the original extension, so the client's
                // file name is kept only in the JSON reply.
                string virtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, fileDir, FileEextension, extension);
                string fullFileName = Server.MapPath(virtualPath);

                string filePath = Path.GetDirectoryName(fullFileName);
                // CreateDirectory does nothing if the day folder already exists.
                Directory.CreateDirectory(filePath);
                // 保存文件
                if (!System.IO.File.Exists(fullFileName))
                {
                    // An existing file at that path is not overwritten, yet the reply still
                    // reports the path as if saved.
                    Filedata.SaveAs(fullFileName);
                }
                // FileId is the GUID used as the stored name, which the client needs to find the
                // file again.
                var filePathName = new
                {
                    FileId = FileEextension,
                    FileFolder = FolderId,
                    FileName=Filedata.FileName,
                    VirtualPath = virtualPath,
                    FileSize = fileSize.ToString(),
                    FileType = extension.ToString(),
                    OfficeSignFlag="",
                    FromType="",
                    FileMemo=""


                };
                var jsonMessage = new
                {
                    SvrMessage = svrMsg,//服务器端消息
                    FileVirtualPath = filePathName
                };
                return Content(JsonHelper.ToJson(jsonMessage));
            }
            catch (Exception ex)
            {
                // Failures return the bare exception message as plain text, not the JSON shape the
                // success path uses.
                return Content(ex.Message);
            }
        }
        //FK TCategory_Fk
        public ActionResult TCategory_FkListJsonForDdl(JqGridParam jqgridparam, string keywords,System.String TCategoryOID)
        {
             
            // Same lookup pattern as ListJsonForDdl, but for categories: one by id when given,
            // otherwise filtered by keywords.
            IList<TCategory> list=new List<TCategory>();
            if (TCategoryOID != null && TCategoryOID != "")
            {
                list=_ITCategoryBll.FindListById(Guid.Parse(TCategoryOID));

            }else{
            //按条件加载
           list = _ITCategoryBll.FindListByKeyWords(ref  jqgridparam, keywords);

            }
            // The id and name are emitted twice, as value/text for the dropdown and under prefixed
            // names for filling the entry form.
            var ToList = list.Select(entity => new
            {
                value = entity.TCategoryOID,
                text = entity.CategoryName,
                TCategory_FkTCategoryOID = entity.TCategoryOID,
                TCategory_FkCategoryName = entity.CategoryName,
            });
            //序列化成Json字符串
            string json = JsonHelper.ToJson(ToList);
            return Content(json);
        }
    }
}
