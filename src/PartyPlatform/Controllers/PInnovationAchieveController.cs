/*
 * Serves the innovation achievement records to a web front end as JSON: two paged grid lists, a
 * dropdown list, one record loaded into a form, saving a form, and batch deletion. The grid
 * actions pass a JqGridParam by ref to the injected _IPInnovationAchieveBll so it can write back
 * paging counts, then wrap the projected rows with those counts and a timing value. EntityJson
 * fills a blank entity with defaults for a new form, while SubmitForm copies posted fields onto a
 * loaded or new entity, stamps owner, creator or editor, and saves it. The write actions answer
 * with a JsonMessage, Code "1" on success and "-1" with the exception text on failure. _ITUserBll,
 * CurrentLoginUser and CurrentUserId come from the base controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalraRen.Utility;
using ZalraRen.Service;
using ZalraRen.Data;
using System.Globalization;
using System.Diagnostics;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 创新成果的控制器（创新表彰管理）
    /// </summary>
    public class PInnovationAchieveController : PublicController
    {
        #region 公共变量集合
        //子表的Bll接口
        public IPInnovationAchieveBll _IPInnovationAchieveBll { get; set; }
        #endregion

        #region 视图功能方法
        /// <summary>
        /// Returns the view named after this action, with no model passed to it.
        /// </summary>
        public ActionResult QueryListForAll()
        {
            return View();
        }
        #endregion

        #region 获取数据
        /// <summary>
        /// 获取创新成果实体的列表Json数据（查询+单位条件）
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pInnovationAchieveOID)
        {
            // The stopwatch is read when JsonData2 is built below, and the Select projection is
            // deferred until JsonHelper.ToJson enumerates it, so costTime covers the Bll query but
            // not the per-row user lookups.
            Stopwatch stopwatch = CommonHelper.TimerStart();

            // jqgridparam goes by ref so the Bll can write paging values back into it; total, page
            // and records are read from it afterwards, so the query must run before the envelope
            // is built.
            IList<PInnovationAchieve> queryData = _IPInnovationAchieveBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row is flattened into an anonymous object whose property names become the JSON
            // keys the grid columns must match, including the lower-case patentAuthDate. Nullable
            // dates become "yyyy-MM-dd HH:mm:ss" strings with invariant formatting, or "" when
            // null. CreatorName costs one user lookup per row and is "" when Sys_Creater is
            // Guid.Empty.
            var JsonData = queryData.Select(entity => new
            {
                CreatorName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,

                entity.PInnovationAchieveOID,
                entity.AchieveName,
                entity.AchieveOwner,
                entity.AchieveOrg,
                entity.Appraisal,
                entity.PatentClassifyNo,
                entity.PatentApplicant,
                PatentApplyDate = !entity.PatentApplyDate.HasValue ? "" : entity.PatentApplyDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                patentAuthDate = !entity.patentAuthDate.HasValue ? "" : entity.patentAuthDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.TechTransfer,
                entity.Achievements,
                entity.Benefit,
                entity.Opinion1,
                entity.Score,
                entity.RealScore,
                entity.HitRate,
                entity.PV,
                entity.GoodHit,
                entity.BadHit,
                entity.CanComment,
                entity.Remark,
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                entity.Backup5,
            });

            // Envelope in the jqGrid reader shape: total, page and records from the by-ref
            // parameter, rows as the still-lazy projection, plus costTime.
            var JsonData2 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(stopwatch),
                rows = JsonData,
            };

            // Serialised with JsonHelper and returned as plain content rather than a JsonResult,
            // so the client parses the text itself.
            return Content(JsonHelper.ToJson(JsonData2));
        }

        /// <summary>
        /// 获取创新成果实体的列表Json数据（查询+单位条件）
        /// </summary>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pInnovationAchieveOID)
        {
            // Timing works as in ListJsonForGrid: it is read before the lazy rows are serialised.
            Stopwatch stopwatch = CommonHelper.TimerStart();

            // Only the data source differs from ListJsonForGrid; the projection and envelope below
            // are copies, so a change to one grid's columns has to be repeated in the other.
            IList<PInnovationAchieve> queryData = _IPInnovationAchieveBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Same projection as ListJsonForGrid: invariant date strings or "", and one user
            // lookup per row for CreatorName.
            var JsonData = queryData.Select(entity => new
            {
                CreatorName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,

                entity.PInnovationAchieveOID,
                entity.AchieveName,
                entity.AchieveOwner,
                entity.AchieveOrg,
                entity.Appraisal,
                entity.PatentClassifyNo,
                entity.PatentApplicant,
                PatentApplyDate = !entity.PatentApplyDate.HasValue ? "" : entity.PatentApplyDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                patentAuthDate = !entity.patentAuthDate.HasValue ? "" : entity.patentAuthDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.TechTransfer,
                entity.Achievements,
                entity.Benefit,
                entity.Opinion1,
                entity.Score,
                entity.RealScore,
                entity.HitRate,
                entity.PV,
                entity.GoodHit,
                entity.BadHit,
                entity.CanComment,
                entity.Remark,
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                entity.Backup5,
            });

            // Same envelope shape as ListJsonForGrid, with paging values written by
            // FindSelfUnstartInfo.
            var JsonData2 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(stopwatch),
                rows = JsonData,
            };

            // Returned as plain JSON text, like the other grid action.
            return Content(JsonHelper.ToJson(JsonData2));
        }

        /// <summary>
        /// 获取创新成果实体的列表Json数据（下拉框专用）
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PInnovationAchieveOID)
        {
            //如果用户选中某个记录了，则该列表只显示这一个记录；否则，显示所有
            IList<PInnovationAchieve> queryData = new List<PInnovationAchieve>();
            // A non-empty id narrows the list to FindListById, which takes neither keywords nor
            // jqgridparam, so paging is not applied. Null and "" both fall through to the full
            // keyword query.
            if (PInnovationAchieveOID != null && PInnovationAchieveOID != "")
                queryData = _IPInnovationAchieveBll.FindListById(PInnovationAchieveOID);
            else
	            queryData = _IPInnovationAchieveBll.FindListByForeignKeys(ref jqgridparam, keywords);
            
            // Each item carries an id/text pair for the dropdown widget plus the same two values
            // under their entity names, so client code can read either pair.
            var JsonData = queryData.Select(entity => new
            {
                id = entity.PInnovationAchieveOID,
                text = entity.AchieveName,
                PInnovationAchieveOID = entity.PInnovationAchieveOID,
                AchieveName = entity.AchieveName,
            });

            // A bare JSON array with no paging envelope.
            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion

        #region 表单页面及表单操作方法

        /// <summary>
        /// 获取创新成果的表单Json数据
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        //[ValidateInput(false)] 的作用是解除 .Net 对表单提交操作的限制
        //因为用户的数据中，可能存在 HTML 标签（比如 <h1>mytest</h1>），由于 Asp.Net 对表单数据有一个验证，如果发现其中含有 HTML 将不允许用户提交。
        //ValidateInput(false) 的作用就是让某个 Action 不进行表单数据验证（比如在对富文本编辑器传过来的数据进行处理时就需要进行解除验证）。
        public ActionResult EntityJson(string KeyValue)
        {
            // With no key a new entity is built, so the projection below always has an object to
            // read from.
            PInnovationAchieve entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // A malformed KeyValue makes Guid.Parse throw, and this action has no catch.
                entity = _IPInnovationAchieveBll.LoadFromId(System.Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PInnovationAchieve();
            }

            // For a new record every missing value gets a form default: strings become "", numbers
            // 0, flags true, IDN the current user's, and dates the current time via
            // DateTime.Now.ToString(), which uses the server culture's format rather than the
            // fixed pattern. The OID default is a fresh Guid on every call, and SubmitForm
            // generates its own id for new records rather than using it.
            var JsonData = new
            {
                CreatorName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,

                PInnovationAchieveOID = entity.PInnovationAchieveOID == Guid.Empty ? Guid.NewGuid() : entity.PInnovationAchieveOID,//新建情况下，要设置默认的系统编码
                AchieveName = entity.AchieveName == null ? "" : entity.AchieveName,
                AchieveOwner = entity.AchieveOwner == null ? "" : entity.AchieveOwner,
                AchieveOrg = entity.AchieveOrg == null ? "" : entity.AchieveOrg,
                Appraisal = entity.Appraisal == null ? "" : entity.Appraisal,
                PatentClassifyNo = entity.PatentClassifyNo == null ? "" : entity.PatentClassifyNo,
                PatentApplicant = entity.PatentApplicant == null ? "" : entity.PatentApplicant,
                PatentApplyDate = entity.PatentApplyDate.HasValue ? entity.PatentApplyDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                patentAuthDate = entity.patentAuthDate.HasValue ? entity.patentAuthDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                TechTransfer = entity.TechTransfer == null ? "" : entity.TechTransfer,
                Achievements = entity.Achievements == null ? "" : entity.Achievements,
                Benefit = entity.Benefit == null ? "" : entity.Benefit,
                Opinion1 = entity.Opinion1 == null ? "" : entity.Opinion1,
                Score = !entity.Score.HasValue ? 0 : entity.Score,
                RealScore = !entity.RealScore.HasValue ? 0 : entity.RealScore,
                HitRate = !entity.HitRate.HasValue ? 0 : entity.HitRate,
                PV = !entity.PV.HasValue ? 0 : entity.PV,
                GoodHit = !entity.GoodHit.HasValue ? 0 : entity.GoodHit,
                BadHit = !entity.BadHit.HasValue ? 0 : entity.BadHit,
                CanComment = !entity.CanComment.HasValue ? true : entity.CanComment,
                Remark = entity.Remark == null ? "" : entity.Remark,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN,//文挡拥有者
                StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,

                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? entity.Sys_Creater : Guid.Empty,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                EditUserId = entity.EditUserId != Guid.Empty ? entity.EditUserId : Guid.Empty,
                IsTemp = !entity.IsTemp.HasValue ? true : entity.IsTemp,
                IsChecked = !entity.IsChecked.HasValue ? true : entity.IsChecked,
                IsValid = !entity.IsValid.HasValue ? true : entity.IsValid,
                DelFlag = !entity.DelFlag.HasValue ? true : entity.DelFlag,
                OrderNo = !entity.OrderNo.HasValue ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,//备用字段1，默认“”
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,//备用字段2，默认“”
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,//备用字段3，默认“”
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,//备用字段4，默认“”
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,//备用字段5，默认“”
            };

            // Serialised with the same helper as the list actions and returned as text.
            string jsonOut = JsonHelper.ToJson(JsonData);
            return Content(jsonOut);
        }

        /// <summary>
        /// 提交创新成果的表单数据
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">创新成果实体对象</param>
        /// <returns></returns>
        [HttpPost]//如果防止用户直接输入网址访问，可以在方法上面加上属性：[HttpPost]，这样用户只能用表单post提交访问方法。
        public ActionResult SubmitForm(string KeyValue, PInnovationAchieve formT)
        {
            //使用（AJAX）表单提交数据 helper.Beginform可以将表单数据提交到控制器，而下面的是将表单数据自动转换为对象：
            //1、不需要写这么多的赋值代码；
            //2、属性能自动匹配上（前台表单属性的name属性要跟实体类型的属性名称一样）；
            //3、如果实体类属性个数与表单属性个数不一样多，则不发生关系
            try
            {
                // Placeholder for a new record; in edit mode it is replaced by the loaded entity.
                PInnovationAchieve entity = new PInnovationAchieve();
                // Only an empty string selects the add message; any other value, null included,
                // selects the edit message.
                string faceText = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))//编辑状态
                {
                    // A bad key or a failed load throws here and is turned into a "-1" JsonMessage
                    // by the catch below.
                    entity = _IPInnovationAchieveBll.LoadFromId(System.Guid.Parse(KeyValue));
                }
                else//新建状态
                {
                    // The id is always generated on the server; any id bound into formT is
                    // ignored.
                    entity.PInnovationAchieveOID = System.Guid.NewGuid();//新建情况下，要设置默认的系统编码
                }

                // Fields are copied one by one from the bound formT. Fields not copied (the OID,
                // the Sys_ and Edit stamps, IsTemp, IsChecked, IsValid, DelFlag, OrderNo) keep the
                // loaded entity's values on edit, or the new entity's defaults on create.
                entity.AchieveName = formT.AchieveName;
                entity.AchieveOwner = formT.AchieveOwner;
                entity.AchieveOrg = formT.AchieveOrg;
                entity.Appraisal = formT.Appraisal;
                entity.PatentClassifyNo = formT.PatentClassifyNo;
                entity.PatentApplicant = formT.PatentApplicant;
                entity.PatentApplyDate = formT.PatentApplyDate;
                entity.patentAuthDate = formT.patentAuthDate;
                entity.TechTransfer = formT.TechTransfer;
                entity.Achievements = formT.Achievements;
                entity.Benefit = formT.Benefit;
                entity.Opinion1 = formT.Opinion1;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.HitRate = formT.HitRate;
                entity.PV = formT.PV;
                entity.GoodHit = formT.GoodHit;
                entity.BadHit = formT.BadHit;
                entity.CanComment = formT.CanComment;
                entity.Remark = formT.Remark;
                entity.Status = formT.Status;
                // Ownership is set to the current user on every save, edits included.
                entity.IDN = CurrentLoginUser.IDN;//文挡拥有者
                // Both flow flags are reset to false on every save, so saving an edited record
                // also clears any flow state it held.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // The creator stamp is written only on create and the editor stamp only on edit,
                // so an edit keeps the original creator and time.
                if (string.IsNullOrEmpty(KeyValue))//新建状态
                {
                    entity.Sys_CreateTime = System.DateTime.Now;
                    entity.Sys_Creater = CurrentUserId ;
                }
                else//编辑状态
                {
                    entity.EditDate = System.DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // One call serves both create and edit; the Bll decides between insert and update.
                _IPInnovationAchieveBll.SaveOrUpdate(entity);

                //返回成功的标志
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = faceText };
                // JsonMessage.ToString() produces the text the client reads for Success, Code and
                // Message.
                return Content(jsonMessage.ToString());
            }
            catch (System.Exception ex)
            {
                //返回失败的标志
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                // Any exception in the block, including a parse or save failure, is reported with
                // the "操作失败：" prefix and the exception message.
                return Content(jsonMessage.ToString());
            }
        }
        #endregion

        #region 根据KeyValue,Code删除对应的记录，可以批量删除。

        /// <summary>
        /// 删除创新成果的表单数据
        /// </summary>
        /// <param name="KeyValues">主键</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // KeyValues is a comma-separated list of Guid strings, for example "id1,id2", which
            // splits into two items.
            try
            {
                bool CanCascade = true;
                string FaceText = "删除失败。";
                // A null KeyValues throws here; an empty string yields one empty item that
                // Guid.Parse rejects. Both end in the catch below.
                string[] codeSplit = KeyValues.Split(',');
                foreach (string item in codeSplit)
                {
                    FaceText = "有被引用的地方，不能删除。";
                }

                if (CanCascade)
                {
                    // Items are deleted one at a time. If a parse or a delete fails partway, the
                    // items before it have already been passed to Delete, and the response still
                    // reports failure.
                    foreach (string item in codeSplit)
                    {
                        _IPInnovationAchieveBll.Delete(System.Guid.Parse(item));
                    }
                    // The success message is set only after every item has been processed.
                    FaceText = "删除成功。";
                }

                //返回成功的标志
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = FaceText };
                // The success reply uses the same Code "1" convention as SubmitForm.
                return Content(jsonMessage.ToString());
            }
            catch (System.Exception ex)
            {
                //返回失败的标志
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                // The same failure format as SubmitForm: Code "-1" plus the exception message.
                return Content(jsonMessage.ToString());
            }
        }
        #endregion
        }
}
