/*
 * Serves PFile records over HTTP: parameterless actions that return the pages for several business
 * categories, jqGrid and dropdown list endpoints, a form-loading endpoint, and save and delete
 * endpoints. Each list action passes a JqGridParam by ref into the injected PFile business layer,
 * which fills in paging totals. The action then projects the returned entities into anonymous rows
 * and serialises them with JsonHelper into a plain content string. Save actions copy posted form
 * fields onto an entity, take the owner IDN from the logged-in user, reset both flow flags to
 * false and call SaveOrUpdate. Save and delete actions reply with a JsonMessage whose Code is "1"
 * on success or "-1" with the exception text on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using Newtonsoft.Json;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// CurrentLoginUser, CurrentUserId and _ITUserBll are used below but not declared in this
    /// class, so they come from PublicController or one of its bases.
    /// </summary>
    public class PFileController : PublicController
    {
        //
        // GET: /PartyPlatform/PFile/

        #region 页面分离
        //供应分离页面渲染(列表)
        public ActionResult SupList()
        {
            // Each view action here renders the view named after the action with no model, so the
            // page gets no server data through this call.
            return View();
        }
        //供应分离页面渲染(编辑)
        public ActionResult SupEdit()
        {
            return View();
        }
        //供应分离页面渲染(详情)
        public ActionResult SupDetail()
        {
            return View();
        }
        //供应分离页面渲染(审核)
        public ActionResult SupCheck() 
        {
            return View();
        }
        //供应分离页面渲染(发起流程)
        public ActionResult SupStart() 
        {
            return View();
        }
        #endregion

        #region 劳动监察页面分离
        //劳动监察页面分离页面渲染(列表)
        public ActionResult LaborInspecList()
        {
            return View();
        }
        //劳动监察页面分离页面渲染(编辑)
        public ActionResult LaborInspecEdit()
        {
            return View();
        }
        //劳动监察页面分离页面渲染(详情)
        public ActionResult LaborInspecDetail()
        {
            return View();
        }
        //劳动监察页面分离页面渲染(审核)
        public ActionResult LaborInspecCheck()
        {
            return View();
        }
        //劳动监察页面分离页面渲染(发起流程)
        public ActionResult LaborInspecStart()
        {
            return View();
        }

        #endregion

        #region 劳动纠纷处置(劳动侵权) 页面分离
        //劳动纠纷处置(劳动侵权) 页面分离页面渲染(列表)
        public ActionResult LaborRightList()
        {
            return View();
        }
        //劳动纠纷处置(劳动侵权) 页面分离页面渲染(编辑)
        public ActionResult LaborRightEdit()
        {
            return View();
        }
        //劳动纠纷处置(劳动侵权) 页面分离页面渲染(详情)
        public ActionResult LaborRightDetail()
        {
            return View();
        }
        //劳动纠纷处置(劳动侵权) 页面分离页面渲染(审核)
        public ActionResult LaborRightCheck()
        {
            return View();
        }
        //劳动纠纷处置(劳动侵权) 页面分离页面渲染(发起流程)
        public ActionResult LaborRightStart()
        {
            return View();
        }

        #endregion

        #region 化解维护稳定风险项目(重大集团事件) 页面分离
        //页面分离页面渲染(列表)
        public ActionResult RiskControlList()
        {
            // Unlike the other groups, this risk-control group also has separate Add and QueryList
            // views next to the usual list, edit, detail, check and start pages.
            return View();
        }
        //页面分离页面渲染(编辑)
        public ActionResult RiskControlEdit()
        {
            return View();
        }
        //页面分离页面渲染(新增)
        public ActionResult RiskControlAdd()
        {
            return View();
        }
        //页面分离页面渲染(详情)
        public ActionResult RiskControlDetail()
        {
            return View();
        }
        //页面分离页面渲染(审核)
        public ActionResult RiskControlCheck()
        {
            return View();
        }
        //页面分离页面渲染(发起流程)
        public ActionResult RiskControlStart()
        {
            return View();
        }
        //页面分离页面渲染(查询)
        public ActionResult RiskControlQueryList()
        {
            return View();
        }

        #endregion

        #region Ioc
        /// <summary>
        /// 注入PFileBLL(文件表)
        /// </summary>
        public IPFileBll _IPFileBll { get; set; }
        //注入ITDicCfgBll(字典配置)
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        #endregion

        #region 页面渲染

        /// <summary>
        /// 登录用户的文件列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListFileByBusinessType(JqGridParam jqgridparam, string keywords, string BusiType, string FileType)
        {

            // The timer starts before the query. TimerEnd runs while the anonymous object is
            // built, before the deferred rows query is enumerated. So costtime covers the
            // business-layer query but not the per-row lookups, which run later during
            // serialisation.
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();
            IList<PFile> listPFile = new List<PFile>();

            // The three arrays are index-aligned: property i is compared with value i using
            // operator i. The first entry pins IDN to the current user, so this grid lists only
            // records stamped with that user's IDN. Keywords are matched with like; the business
            // type and file type are matched with equality.
            string[] _filterProperty = { PFile.PropertyNameIDN, PFile.PropertyNameFileName, PFile.PropertyNameBusinessType, PFile.PropertyNameFileType };
            string[] _filterValue = { CurrentLoginUser.IDN.ToString(), keywords, BusiType, FileType };
            string[] _filterType = { " = ", " like ", "=", "=" };

            // jqgridparam goes by ref because the business layer writes total, page and records
            // back into it, and the JSON below reads those values.
            listPFile = _IPFileBll.FindListByPropertyHql(ref jqgridparam, _filterProperty, _filterValue, _filterType);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from r in listPFile
                       select new
                       {
                           // Each row whose creator Guid is set triggers its own user lookup, so a
                           // page of 20 rows can cost up to 20 extra queries. Rows with an empty
                           // Guid get an empty name. The lookups run when JsonHelper enumerates
                           // rows.
                           Sys_CreaterName = r.Sys_Creater != null && r.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(r.Sys_Creater).UserName : "",
                           PFileOID = r.PFileOID,
                           FileName = r.FileName,
                           FromOrg = r.FromOrg,
                           FileNo = r.FileNo,
                           Keywords = r.Keywords,

                           FileType = r.FileType == "" ? "" : _ITDicCfgBll.getDicNamebyCode("PLaborRightType", r.FileType),
                           BusinessType = r.BusinessType == "" ? "" : _ITDicCfgBll.getDicNamebyCode("PFileFileType", r.BusinessType),

                           Score = r.Score,
                           RealScore = r.RealScore,
                           Status = r.Status,
                           IDN = r.IDN,
                           StartFlowFlag = r.StartFlowFlag,
                           IsFlowEnd = r.IsFlowEnd,
                           Sys_CreateTime = !r.Sys_CreateTime.HasValue ? "" : r.Sys_CreateTime.Value.ToString("yyyy-MM-dd"),
                           Sys_Creater = r.Sys_Creater,
                           EditDate = !r.EditDate.HasValue ? "" : r.EditDate.Value.ToString("yyyy-MM-dd"),
                           EditUserId = r.EditUserId,
                           IsTemp = r.IsTemp,
                           IsChecked = r.IsChecked,
                           IsValid = r.IsValid,
                           DelFlag = r.DelFlag,
                           OrderNo = r.OrderNo,
                           Backup1 = r.Backup1,
                           Backup2 = r.Backup2,
                           Backup3 = r.Backup3,
                           Backup4 = r.Backup4,
                           Backup5 = r.Backup5
                       }
            };

            // The JSON string is built by JsonHelper and returned as raw content rather than
            // through a JsonResult, so the client has to parse the body itself.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Grid列表页面rows:[]中的内容
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();
            // The search here takes only the keywords and paging. No current-user filter is added
            // in this action, unlike the IDN filter in ListFileByBusinessType.
            IList<PFile> listPFile = _IPFileBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from r in listPFile
                       select new
                       {
                           Sys_CreaterName = r.Sys_Creater != null && r.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(r.Sys_Creater).UserName : "",
                           PFileOID = r.PFileOID,
                           FileName = r.FileName,
                           FromOrg = r.FromOrg,
                           FileNo = r.FileNo,
                           Keywords = r.Keywords,
                           FileType = r.FileType,
                           BusinessType = r.BusinessType,
                           Score = r.Score,
                           RealScore = r.RealScore,
                           Status = r.Status,
                           IDN = r.IDN,
                           StartFlowFlag = r.StartFlowFlag,
                           IsFlowEnd = r.IsFlowEnd,
                           Sys_CreateTime = !r.Sys_CreateTime.HasValue ? "" : r.Sys_CreateTime.Value.ToString("yyyy-MM-dd"),
                           Sys_Creater = r.Sys_Creater,
                           EditDate = !r.EditDate.HasValue ? "" : r.EditDate.Value.ToString("yyyy-MM-dd"),
                           EditUserId = r.EditUserId,
                           IsTemp = r.IsTemp,
                           IsChecked = r.IsChecked,
                           IsValid = r.IsValid,
                           DelFlag = r.DelFlag,
                           OrderNo = r.OrderNo,
                           Backup1 = r.Backup1,
                           Backup2 = r.Backup2,
                           Backup3 = r.Backup3,
                           Backup4 = r.Backup4,
                           Backup5 = r.Backup5
                       }
            };

            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 得到个人节点为审批的内容
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords,string pFileOID)
        {
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();
            // Rows come from the business layer's FindSelfUnstartInfo query; only jqgridparam and
            // keywords are passed to it.
            IList<PFile> listPFile = _IPFileBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from r in listPFile
                       select new
                       {
                           Sys_CreaterName = r.Sys_Creater != null && r.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(r.Sys_Creater).UserName : "",
                           PFileOID = r.PFileOID,
                           FileName = r.FileName,
                           FromOrg = r.FromOrg,
                           FileNo = r.FileNo,
                           Keywords = r.Keywords,
                           FileType = r.FileType,
                           BusinessType = r.BusinessType,
                           Score = r.Score,
                           RealScore = r.RealScore,
                           Status = r.Status,
                           IDN = r.IDN,
                           StartFlowFlag = r.StartFlowFlag,
                           IsFlowEnd = r.IsFlowEnd,
                           Sys_CreateTime = !r.Sys_CreateTime.HasValue ? "" : r.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                           Sys_Creater = r.Sys_Creater,
                           EditDate = !r.EditDate.HasValue ? "" : r.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                           EditUserId = r.EditUserId,
                           IsTemp = r.IsTemp,
                           IsChecked = r.IsChecked,
                           IsValid = r.IsValid,
                           DelFlag = r.DelFlag,
                           OrderNo = r.OrderNo,
                           Backup1 = r.Backup1,
                           Backup2 = r.Backup2,
                           Backup3 = r.Backup3,
                           Backup4 = r.Backup4,
                           Backup5 = r.Backup5
                       }
            };

            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 下拉列表中的内容
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PFileOID)
        {
            IList<PFile> listPFile = new List<PFile>();
            // A non-empty PFileOID switches to a lookup by id, which ignores keywords and leaves
            // jqgridparam untouched. Otherwise the same keyword search as ListJsonForGrid is used.
            if (PFileOID != null && PFileOID != "")
                listPFile = _IPFileBll.FindListById(PFileOID);
            else
                listPFile = _IPFileBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // The result is a bare array of options with no total, page or records wrapper.
            var jsonData = from r in listPFile
                           select new
                           {
                               // Each option carries the same id and name twice, as id/text and as
                               // key/value.
                               id = r.PFileOID,
                               text = r.FileName,
                               key = r.PFileOID,
                               value = r.FileName
                           };

            return Content(JsonHelper.ToJson(jsonData));
        }

        #endregion

        #region 方法实体
        /// <summary>
        /// 得到 PFile 表的json实例，以表单方式进入编辑增加接入点
        /// </summary>
        /// <returns>json对象</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // An empty KeyValue, or an id with no stored record, falls back to a blank PFile, so
            // the caller always gets a filled form object. A KeyValue that is not a Guid makes
            // Guid.Parse throw, and nothing in this action catches it.
            PFile entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPFileBll.LoadFromId(Guid.Parse(KeyValue)) ?? new PFile();

            }
            else
            {
                entity = new PFile();
            }
            // Null fields are replaced with empty strings, 0 or true. A blank entity gets a fresh
            // PFileOID here, so a new form already holds a key before it is first saved;
            // SubmitFormForAdd takes that key as KeyValue.
            var obj = new
            {

                Sys_CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PFileOID = entity.PFileOID == default(Guid) ? Guid.NewGuid() : entity.PFileOID,
                FileName = entity.FileName == null ? "" : entity.FileName,
                FromOrg = entity.FromOrg == null ? "" : entity.FromOrg,
                FileNo = entity.FileNo == null ? "" : entity.FileNo,
                Keywords = entity.Keywords == null ? "" : entity.Keywords,
                FileType = entity.FileType == null ? "" : entity.FileType,
                BusinessType = entity.BusinessType == null ? "" : entity.BusinessType,
                Score = entity.Score == null ? 0 : entity.Score,
                RealScore = entity.RealScore == null ? 0 : entity.RealScore,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater != default(Guid) ? entity.Sys_Creater : default(Guid),
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                EditUserId = entity.EditUserId != default(Guid) ? entity.EditUserId : default(Guid),
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5

            };

            // The anonymous object goes through the same JsonHelper serialiser as the list
            // actions.
            string returnjsonstr = JsonHelper.ToJson(obj);
            return Content(returnjsonstr);
        }
        #endregion

        #region 提交表单
        /// <summary>
        /// 新增提交表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <param name="BusiType"></param>
        /// <returns></returns>
        public ActionResult SubmitFormForAdd(string KeyValue, PFile formT, string BusiType)
        {
            // Parse errors, a null form and save failures all land in the catch block below and
            // come back as Code "-1" rather than as an HTTP error.
            try
            {
                var entity = new PFile();
                // The primary key is taken from the caller instead of being generated here, so
                // KeyValue must be a valid Guid string, such as the PFileOID returned by
                // EntityJson.
                entity.PFileOID = Guid.Parse(KeyValue);
                // Creation time and creator come from the server clock and the session user, not
                // from the posted form.
                entity.Sys_CreateTime = DateTime.Now;
                entity.Sys_Creater = CurrentUserId;

                entity.FileName = formT.FileName;
                entity.FromOrg = formT.FromOrg;
                entity.FileNo = formT.FileNo;
                entity.Keywords = formT.Keywords;
                entity.FileType = formT.FileType;//文件类型                
                entity.BusinessType = BusiType;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.Status = formT.Status;
                // The owner IDN is always the logged-in user's. That is the value
                // ListFileByBusinessType filters on, so the new record appears in the saving
                // user's own list.
                entity.IDN = CurrentLoginUser.IDN;
                // A new record starts with both flow flags false, whatever the form sent.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                // The saved entity holds only the fields set above; EditDate and EditUserId are
                // left at their defaults on this path.
                _IPFileBll.SaveOrUpdate(entity);
                var jm = new JsonMessage()
                {
                    Success = true,
                    Code = "1",
                    Message = "新增成功"
                };
                // The success reply is the JsonMessage rendered as a string, with Code "1".
                return Content(jm.ToString());
            }
            catch (Exception e)
            {
                // The exception message is appended to the reply, so callers see the underlying
                // error text.
                var jm = new JsonMessage()
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message
                };
                return Content(jm.ToString());
            }

        }

        /// <summary>
        /// 新增，编辑提交表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <param name="BusiType"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PFile formT, string BusiType)
        {
            try
            {
                var entity = new PFile();
                // The reply text is chosen from KeyValue before any loading: empty means an
                // insert, anything else an edit.
                var isNewRecord = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // The edit path updates the stored entity in place. EditDate and EditUserId
                    // are copied from the posted form rather than stamped by the server.
                    entity = _IPFileBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = formT.EditDate;
                    entity.EditUserId = formT.EditUserId;
                }
                else
                {
                    // The insert path generates the key on the server, unlike SubmitFormForAdd,
                    // which takes it from the caller.
                    entity.PFileOID = Guid.NewGuid();
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }

                // Every field below overwrites the stored value, so a field missing from the post
                // clears the stored one.
                entity.FileName = formT.FileName;
                entity.FromOrg = formT.FromOrg;
                entity.FileNo = formT.FileNo;
                entity.Keywords = formT.Keywords;
                entity.FileType = formT.FileType;//文件类型                
                entity.BusinessType = BusiType;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.Status = formT.Status;
                // IDN is reset to the current user on edits too. A record edited by another user
                // therefore moves into that user's IDN-filtered list.
                entity.IDN = CurrentLoginUser.IDN;
                // Saving an edit also sets both flow flags back to false, whatever state the
                // stored record had.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                // One SaveOrUpdate call covers both the insert and the edit branches.
                _IPFileBll.SaveOrUpdate(entity);
                var jm = new JsonMessage()
                {
                    Success = true,
                    Code = "1",
                    Message = isNewRecord
                };
                return Content(jm.ToString());
            }
            catch (Exception e)
            {
                var jm = new JsonMessage()
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message
                };
                return Content(jm.ToString());
            }

        }

        #endregion

        #region 删除记录

        /// <summary>
        /// 删除（一条或者多条记录）
        /// </summary>
        /// <param name="KeyValues">主键，以，相隔</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                var flag = true;
                var msg = "删除失败。";
                // KeyValues is a comma-separated list, so "a,b" yields two ids. A trailing comma
                // leaves an empty id that Guid.Parse rejects, and a null KeyValues throws; both
                // land in the catch block.
                var ids = KeyValues.Split(',');
                foreach (string id in ids)
                {
                    msg = "有被引用的地方，不能删除。";
                }
                if (flag)
                {
                    // Records are deleted one at a time. If a later id fails to parse or delete,
                    // the earlier deletions stay done and the reply is Code "-1".
                    foreach (string id in ids)
                    {
                        _IPFileBll.Delete(Guid.Parse(id));
                    }
                    // This message is reached only after every id in the list has been deleted.
                    msg = "删除成功。";
                }

                // The reply reports Success true with whatever message was set above.
                var jm = new JsonMessage()
                {
                    Success = true,
                    Code = "1",
                    Message = msg
                };
                return Content(jm.ToString());
            }
            catch (Exception e)
            {
                // The failure reply carries the exception text, the same way as the save actions.
                var jm = new JsonMessage()
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message
                };
                return Content(jm.ToString());
            }


        }
        #endregion

    }
}
