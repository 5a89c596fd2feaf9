/*
 * Serves leader birth records as JSON for a paged grid, a dropdown and an edit form, and saves and
 * deletes them through _IKLeaderBirthBll. The grid actions pass jqgridparam by ref so the service
 * can fill in paging totals, which are read back only after the query call. Row projections are
 * lazy LINQ, so per-row creator-name lookups through _ITUserBll run while the result is
 * serialized. SubmitForm loads or creates the entity, checks the HeadImg markup for a single png,
 * gif or jpg link, then copies a few form fields before saving. Every action answers with a JSON
 * string through Content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Text.RegularExpressions;
using System.Diagnostics;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.ExaminationSystem.Controllers
{
    public class KLeaderBirthController : PublicController
    {

        /// <summary>
        /// Public and settable so it can be assigned after construction; every action calls through
        /// it without a null check.
        /// </summary>
        public IKLeaderBirthBll _IKLeaderBirthBll { get; set; }

        #region 获取JSON

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid列表的表格对象</param>
        /// <param name="keywords">搜索关键字</param>
        /// <param name="pLeaderBirthOID">外键值</param>
        /// <returns>string(json类型)</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pLeaderBirthOID)
        {
            // costtime is measured from here to the building of JsonData, so it covers the service
            // query but not the deferred row projection.
            Stopwatch sw = CommonHelper.TimerStart();

            // jqgridparam goes by ref so the service can write total, page and records back into
            // it for the response below.
            IList<KLeaderBirth> list = _IKLeaderBirthBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Age counts whole 365-day blocks from Birthday to DieDate, or to now when DieDate is
            // null, by integer division; e.g. 1900-01-01 to 1980-01-01 is 29219 days, 29219 / 365
            // = 80. A missing Birthday gives 0.
            var q = from entity in list
                    select new
                    {
                        // An empty creator id gives an empty name; any other id costs one
                        // _ITUserBll lookup per row, run during serialization.
                        Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                        entity.PLeaderBirthOID,
                        entity.Leader,
                        entity.HeadImg,
                        Birthday = entity.Birthday == null ? "" : entity.Birthday.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        DieDate = entity.DieDate == null ? "" : entity.DieDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        Age = entity.Birthday == null? 0 : ((entity.DieDate ?? DateTime.Now) - entity.Birthday.Value).Days / 365,
                        entity.BriefIntro,
                        entity.LifeIntro,
                        entity.PV,
                        entity.CompanyID,
                        entity.Status,
                        entity.IDN,
                        entity.StartFlowFlag,
                        entity.IsFlowEnd,
                        Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        entity.Sys_Creater,
                        EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        entity.EditUserId,
                        entity.IsTemp,
                        entity.IsChecked,
                        entity.IsValid,
                        entity.DelFlag,
                        entity.OrderNo,
                        entity.Backup1,
                        entity.Backup2,
                        entity.Backup3,
                        entity.Backup4,
                        entity.Backup5

                    };
            // total, page and records must be read after the service call, since that call sets
            // them through the ref parameter.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = q
            };
            // Serializing enumerates q, so the per-row projection and user lookups happen here.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid列表的表格对象</param>
        /// <param name="keywords">搜索关键字</param>
        /// <param name="pLeaderBirthOID">外键值</param>
        /// <returns>string(json类型)</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pLeaderBirthOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();

            // Same response shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo, and
            // the projection drops HeadImg and Age and formats Birthday and DieDate with a time
            // part.
            IList<KLeaderBirth> list = _IKLeaderBirthBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var q = from entity in list
                    select new
                    {
                        Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                        entity.PLeaderBirthOID,
                        entity.Leader,
                        Birthday = entity.Birthday == null ? "" : entity.Birthday.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        DieDate = entity.DieDate == null ? "" : entity.DieDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        entity.BriefIntro,
                        entity.LifeIntro,
                        entity.PV,
                        entity.CompanyID,
                        entity.Status,
                        entity.IDN,
                        entity.StartFlowFlag,
                        entity.IsFlowEnd,
                        Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        entity.Sys_Creater,
                        EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                        entity.EditUserId,
                        entity.IsTemp,
                        entity.IsChecked,
                        entity.IsValid,
                        entity.DelFlag,
                        entity.OrderNo,
                        entity.Backup1,
                        entity.Backup2,
                        entity.Backup3,
                        entity.Backup4,
                        entity.Backup5

                    };
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = q
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid列表的表格对象</param>
        /// <param name="keywords">搜索关键字</param>
        /// <param name="PLeaderBirthOID">外键值</param>
        /// <returns>string(json类型)</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PLeaderBirthOID)
        {
            // This starting value is replaced in both branches below.
            IList<KLeaderBirth> list = new List<KLeaderBirth>();
            // A non-empty id loads rows by id and ignores keywords and paging; a null or empty id
            // falls back to the keyword query, which also updates jqgridparam, although that is
            // not sent back.
            if (PLeaderBirthOID != null && PLeaderBirthOID != "")
                list = _IKLeaderBirthBll.FindListById(PLeaderBirthOID);
            else
                list = _IKLeaderBirthBll.FindListByForeignKeys(ref jqgridparam, keywords);

            var q = from entity in list

                    select new
                    {
                        // Value and Text are the pairs a dropdown binds to; the raw id and name
                        // are repeated under their own names.
                        Value = entity.PLeaderBirthOID,
                        Text = entity.Leader,
                        PLeaderBirthOID = entity.PLeaderBirthOID,
                        Leader = entity.Leader

                    };
            return Content(JsonHelper.ToJson(q));
        }


        

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="KeyValue">主键(ID)</param>
        /// <returns>string(json类型)</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A blank KeyValue returns a new, unsaved entity filled with the defaults below, which
            // serves as the empty form for adding.
            var q = new KLeaderBirth();
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException on a malformed key, and nothing in this action
                // catches it.
                q = _IKLeaderBirthBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                q = new KLeaderBirth();
            }
            // Same creator-name rule as the grid: an empty id gives an empty string, otherwise one
            // user lookup.
            var Sys_CreaterName =  q.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(q.Sys_Creater).UserName : "";
            // Null fields get form defaults: empty strings, 0 for numbers, true for flags, the
            // current user's IDN, and DateTime.Now.ToString() for dates, which follows the server
            // culture rather than the invariant format used for stored dates.
            var query = new
            {
                Sys_CreaterName = Sys_CreaterName,
                PLeaderBirthOID = q.PLeaderBirthOID == Guid.Empty ? System.Guid.Empty : q.PLeaderBirthOID,
                HeadImg = q.HeadImg == null ? "" : q.HeadImg,
                Leader = q.Leader == null ? "" : q.Leader,
                Birthday = q.Birthday == null ? DateTime.Now.ToString() : q.Birthday.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                DieDate = q.DieDate == null ? DateTime.Now.ToString() : q.DieDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                BriefIntro = q.BriefIntro == null ? "" : q.BriefIntro,
                LifeIntro = q.LifeIntro == null ? "" : q.LifeIntro,
                PV = q.PV == null ? 0 : q.PV,
                CompanyID = q.CompanyID == Guid.Empty ? System.Guid.Empty : q.CompanyID,
                Status = q.Status == null ? "" : q.Status,
                IDN = q.IDN == null ? CurrentLoginUser.IDN : q.IDN,
                StartFlowFlag = q.StartFlowFlag == null ? true : q.StartFlowFlag,
                IsFlowEnd = q.IsFlowEnd == null ? true : q.IsFlowEnd,
                Sys_CreateTime = q.Sys_CreateTime == null ? DateTime.Now.ToString() : q.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = q.Sys_Creater == Guid.Empty ? System.Guid.Empty : q.Sys_Creater,
                EditDate = q.EditDate == null ? DateTime.Now.ToString() : q.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = q.EditUserId == Guid.Empty ? System.Guid.Empty : q.EditUserId,
                IsTemp = q.IsTemp == null ? true : q.IsTemp,
                IsChecked = q.IsChecked == null ? true : q.IsChecked,
                IsValid = q.IsValid == null ? true : q.IsValid,
                DelFlag = q.DelFlag == null ? true : q.DelFlag,
                OrderNo = q.OrderNo == null ? 0 : q.OrderNo,
                Backup1 = q.Backup1 == null ? "" : q.Backup1,
                Backup2 = q.Backup2 == null ? "" : q.Backup2,
                Backup3 = q.Backup3 == null ? "" : q.Backup3,
                Backup4 = q.Backup4 == null ? "" : q.Backup4,
                Backup5 = q.Backup5 == null ? "" : q.Backup5
            };
            // Returned as raw content, so the client must parse the text as JSON itself.
            string StrJson = ZalraRen.Utility.JsonHelper.ToJson(query);
            return Content(StrJson);
        }

        #endregion


        #region 提交数据

        /// <summary>
        /// 保存表单(新增、修改),带验证
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">表单对象</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, KLeaderBirth formT)
        {
            try
            {
                // On edit this instance is replaced by the loaded entity, so the form data never
                // becomes the saved object directly.
                KLeaderBirth entity = new KLeaderBirth();
                // The message is chosen only by whether KeyValue equals the empty string.
                string message = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IKLeaderBirthBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // Only new records get a fresh id, zero PV, creation time, creator and IDN;
                    // edits keep the stored values.
                    entity.PLeaderBirthOID = System.Guid.NewGuid();
                    entity.PV = 0;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                    entity.IDN = CurrentLoginUser.IDN;
                }

                // Each "</a>" counts as one uploaded link; null HeadImg is treated as empty,
                // giving 0.
                int count = Regex.Matches(formT.HeadImg ?? "", "</a>").Count;
                List<string> lstExt = new List<string>();
                lstExt.Add("png");
                lstExt.Add("gif");
                lstExt.Add("jpg");
                // More than one link is rejected with code -2 before anything is saved.
                if (count > 1)
                {
                    JsonMessage resmsg = new JsonMessage();
                    resmsg.Success = false;
                    resmsg.Code = "-2";
                    resmsg.Message = "上传失败，只能上传一张手机轮播图！";
                    return Content(JsonHelper.ToJson(resmsg).ToString());
                }
                // Takes the first href value, non-greedy, so it stops at the first closing quote.
                Regex r = new Regex("href=\"(.+?)\"");
                Match mc = r.Match(formT.HeadImg ?? "");
                // With no href in the markup, HeadImg is left as is: the stored value on edit,
                // unset on add.
                if (mc.Success)
                {
                    // The extension is the text after the last dot, lower-cased; e.g.
                    // href="/up/a.PNG" gives "png" and is accepted, while "/up/a.bmp" is rejected.
                    if (lstExt.Contains(mc.Groups[1].Value.Split('.').Last().ToLower()))
                    {
                        entity.HeadImg = mc.Groups[1].Value;
                    }
                    else
                    {
                        JsonMessage resmsg = new JsonMessage();
                        resmsg.Success = false;
                        resmsg.Code = "-2";
                        resmsg.Message = "上传失败，上传的文件格式只能是：png gif jpg！";
                        return Content(JsonHelper.ToJson(resmsg).ToString());
                    }
                }
                // Only these five fields are copied from the form; every other field keeps its
                // loaded or initialized value.
                entity.Leader = formT.Leader;
                entity.Birthday = formT.Birthday ;
                entity.DieDate = formT.DieDate;
                entity.BriefIntro = formT.BriefIntro;
                entity.LifeIntro = formT.LifeIntro;

                _IKLeaderBirthBll.SaveOrUpdate(entity);

                JsonMessage msg = new JsonMessage();
                msg.Success = true;
                msg.Code = "1";
                msg.Message = message;
                // Success replies come from msg.ToString(), while the image errors above use
                // JsonHelper.ToJson.
                return Content(msg.ToString());

            }
            catch (Exception e)
            {
                // A bad key, a failed load or a save error all end here with code -1 and the
                // exception message.
                JsonMessage msg = new JsonMessage();
                msg.Success = false;
                msg.Code = "-1";
                msg.Message = "操作失败：" + e.Message;
                return Content(msg.ToString());
            }

        }


        #endregion

        #region 删除数据


        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                //外键有主表的，先判断关联是否未删除， True未删除，False已删除

                bool IsComplete = true;
                string message = "删除失败。";
                // KeyValues is a comma-separated list of ids; a null value throws here and is
                // answered through the catch block with code -1.
                string[] arr = KeyValues.Split(',');

                foreach (string item in arr)
                {
                    message = "有被引用的地方，不能删除。";

                }


                //删除记录
                if (IsComplete)
                {
                    // Ids are deleted one by one; if a later id fails to parse, the earlier
                    // deletions have already happened and the reply is code -1.
                    foreach (string item in arr)
                    {
                        _IKLeaderBirthBll.Delete(Guid.Parse(item));
                    }
                    message = "删除成功。";
                }

                // Any run that reaches this point reports Success true with code 1.
                JsonMessage msg = new JsonMessage();
                msg.Success = true;
                msg.Code = "1";
                msg.Message = message;
                return Content(msg.ToString());

            }
            catch (Exception e)
            {
                JsonMessage msg = new JsonMessage();
                msg.Success = false;
                msg.Code = "-1";
                msg.Message = "操作失败：" + e.Message;
                return Content(msg.ToString());
            }
        }

        #endregion
    }
}
