/*
 * Serves the permission-rule admin screens as JSON endpoints: a paged grid list, a dropdown list,
 * a single-record fetch, create or edit, bulk delete and a file upload. The list, fetch, save and
 * delete actions pass work to the rule service, shape entities into anonymous objects and
 * serialize them with JsonHelper into a Content result. Creator and editor ids become user names
 * through the user service. Save and delete report their outcome as a JsonMessage with Code "1" or
 * "-1", not through the HTTP status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// 控 制 器:权限规则
    /// </summary>
    public class TAuthRuleController : PublicController
    {
        /// <summary>
        /// Rule service for every read and write below; it is a settable property, so it must be
        /// assigned before any rule action runs.
        /// </summary>
        public Service.ITAuthRuleBll _ITAuthRuleBll { get; set; }

        #region Json列表

        /// <summary>
        /// Json列表-带关键字查询
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords ,string tAuthRuleOID)
        {
            #region   单表查询（默认，后期可修改成关联查询）

            //记录开始时间
            Stopwatch watch = CommonHelper.TimerStart();

            //获取列表数据
            IList<Data.TAuthRule> list = _ITAuthRuleBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Paging totals are read from jqgridparam after the query, which takes it by ref. Each
            // row can cost up to two user lookups; an empty Guid gives an empty name with no
            // lookup. Dates use the invariant yyyy-MM-dd HH:mm:ss format, and a missing date
            // becomes an empty string.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = list.Select(entity => new
                {
                    CreateUserName = entity.CreateUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName
,
                    EditUserName = entity.EditUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName
,
                    entity.TAuthRuleOID, entity.AuthRuleName, entity.TAuthRule_Flag, entity.Condition, EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), entity.CreateUserId, entity.EditUserId, entity.EditContent, entity.IsTemp, entity.IsChecked, entity.IsValid, entity.DelFlag, entity.IsFlowEnd, entity.OrderNo
                })
            };
            return Content(Utility.JsonHelper.ToJson(jsonData));
            #endregion
            
        }


        #endregion

        #region Json列表--下拉框
        /// <summary>
        /// Json列表-带关键字查询
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string TAuthRuleOID)
        {
            IList<Data.TAuthRule> list = new List<Data.TAuthRule>();
            // A non-empty id limits the result to that one rule; otherwise keywords and paging
            // drive the search. Guid.Parse throws on a malformed id, and nothing here catches it.
            if (TAuthRuleOID != null && TAuthRuleOID!="")
                list = _ITAuthRuleBll.FindListById(Guid.Parse(TAuthRuleOID));
            else
                list =  _ITAuthRuleBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each rule carries both its own field names and a generic id/text pair with the same
            // values.
            var jsonData = list.Select(entity => new
            {
                
                TAuthRuleOID = entity.TAuthRuleOID,
                TAuthRuleOID_name = entity.AuthRuleName,
                id = entity.TAuthRuleOID,
                text = entity.AuthRuleName
            });
            return Content(Utility.JsonHelper.ToJson(jsonData));

        }
        #endregion


        #region Json数据-Post

        /// <summary>
        /// Request validation is switched off for this action, so ASP.NET does not screen KeyValue
        /// for markup.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // An unparsable KeyValue throws FormatException, which leaves the action because there
            // is no catch.
            Data.TAuthRule entity = _ITAuthRuleBll.LoadFromId(Guid.Parse(KeyValue));

            // Uses the same field shape as one grid row, with the same user-name and date rules.
            var jsonData = new
            {
                CreateUserName = entity.CreateUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName
,
                EditUserName = entity.EditUserId == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName
,
                entity.TAuthRuleOID, entity.AuthRuleName, entity.TAuthRule_Flag, entity.Condition, EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), entity.CreateUserId, entity.EditUserId, entity.EditContent, entity.IsTemp, entity.IsChecked, entity.IsValid, entity.DelFlag, entity.IsFlowEnd, entity.OrderNo
            };

            string json = Utility.JsonHelper.ToJson(jsonData);
            return Content(json);
        }

        #endregion

        #region 提交Form数据

        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, Data.TAuthRule formT)
        {

            try
            {
                Data.TAuthRule entity = new Data.TAuthRule();
                // An empty KeyValue means create and a non-empty one means edit; this choice also
                // drives the branch below.
                string jobActionText = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))//编辑状态
                {
                    entity = _ITAuthRuleBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A fresh id for a new rule, which the form id replaces below if that one is
                    // not empty.
                    entity.TAuthRuleOID = System.Guid.NewGuid();
                }

                // Each audited field is compared before it is overwritten, so the old value is
                // still there to log. In edit mode a change appends user name, current time, field
                // name and old=>new, ending in <br/>. For example, renaming A to B appends the
                // user name and time followed directly by AuthRuleName:A=>B<br/>. On create
                // KeyValue is empty, so nothing is logged.
                entity.EditContent += !string.IsNullOrEmpty(KeyValue) && entity.TAuthRuleOID != formT.TAuthRuleOID ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TAuthRuleOID:" + entity.TAuthRuleOID + "=>" + formT.TAuthRuleOID + "<br/>" : "";
                // An empty form id keeps the loaded or generated id; a non-empty one replaces it.
                if (formT.TAuthRuleOID != Guid.Empty) entity.TAuthRuleOID = formT.TAuthRuleOID; 

                entity.EditContent += !string.IsNullOrEmpty(KeyValue) && entity.AuthRuleName != formT.AuthRuleName ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "AuthRuleName:" + entity.AuthRuleName + "=>" + formT.AuthRuleName + "<br/>" : "";
                entity.AuthRuleName = formT.AuthRuleName; 

                entity.EditContent += !string.IsNullOrEmpty(KeyValue) && entity.TAuthRule_Flag != formT.TAuthRule_Flag ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TAuthRule_Flag:" + entity.TAuthRule_Flag + "=>" + formT.TAuthRule_Flag + "<br/>" : "";
                entity.TAuthRule_Flag = formT.TAuthRule_Flag; 

                entity.EditContent += !string.IsNullOrEmpty(KeyValue) && entity.Condition != formT.Condition ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Condition:" + entity.Condition + "=>" + formT.Condition + "<br/>" : "";
                entity.Condition = formT.Condition; 

                // The same call stores both new and loaded entities.
                _ITAuthRuleBll.SaveOrUpdate(entity);

                JsonMessage rm = new JsonMessage { Success = true, Code = "1", Message = jobActionText };
                return Content(rm.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed KeyValue, is returned as Success false with
                // the exception message appended.
                JsonMessage rm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(rm.ToString());
            }

        }

        #endregion

        #region 删除记录
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool success = true;
                string jobActionText = "删除失败。";
                // KeyValues is a comma-separated list of Guids; a null value throws here and is
                // reported by the catch.
                var keys = KeyValues.Split(',');

                foreach (string id in keys)
                {
                    jobActionText = "有被引用的地方，不能删除。";
                }

                if (success)
                {
                    // Ids are deleted one at a time, so if a later id fails to parse or delete,
                    // the earlier ones stay deleted and the catch reports failure.
                    foreach (string id in keys)
                    {
                        _ITAuthRuleBll.Delete(Guid.Parse(id));
                    }
                    jobActionText = "删除成功。";
                }

                JsonMessage rm = new JsonMessage { Success = true, Code = "1", Message = jobActionText };
                return Content(rm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage rm = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(rm.ToString());
            }

        }
        #endregion

        #region 上传文件
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                //为了方便看到 加载图标效果 停顿一秒钟
                System.Threading.Thread.Sleep(1000);
                string savePath = "";
                // An upload that is missing, has no name or is empty returns 404, and nothing is
                // written.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }

                string fileGuid = CommonHelper.GetGuid;
                long fileSize = Filedata.ContentLength;
                string fileExt = Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper marks as server script are refused with 404 before
                // any path is built.
                if (CommonHelper.IsServerScript(fileExt))
                {
                    return HttpNotFound();
                }
                string uploadDate = DateTime.Now.ToString("yyyyMMdd");
                string userId = "userid";
                // For report.pdf this gives ~/Upload/File/userid/{yyyyMMdd}/{guid}.pdf, so each
                // day has its own folder and each upload has its own name.
                string virtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userId, uploadDate, fileGuid, fileExt);
                string serverFileName = Server.MapPath(virtualPath);//服务器端文件名

                //创建文件夹
                string path = Path.GetDirectoryName(serverFileName);
                // CreateDirectory also creates missing parent folders and does nothing if the
                // folder already exists.
                Directory.CreateDirectory(path);
                // The name is built from a new GUID, so this check skips the save only on a name
                // collision.
                if (!System.IO.File.Exists(serverFileName))
                {
                    Filedata.SaveAs(serverFileName);

                    try
                    {
                    }
                    catch (Exception ex)
                    {
                        savePath = ex.Message;
                    }
                }

                //预加载数据
                var preAttachment = new { FileId = fileGuid, FolderId = FolderId, FileName = Filedata.FileName, SavaPath = virtualPath, FileSize = fileSize.ToString(), FileEextension = fileExt, E1 = "", E2 = "", E3 = "" };
                // Attachment describes the stored file by id, folder, original name, virtual path,
                // size and extension.
                var data = new { FileInfo = savePath, Attachment = preAttachment };

                return Content(Utility.JsonHelper.ToJson(data));
            }
            catch (Exception ex)
            {
                // Errors come back as plain message text, not as JSON.
                return Content(ex.Message);
            }
        }
        #endregion
    }
}
