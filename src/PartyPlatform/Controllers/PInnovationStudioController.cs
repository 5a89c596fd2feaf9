/*
 * Serves AJAX endpoints for innovation studio records: two paged grid lists, a dropdown list, a
 * single-record read, create or edit, delete, and one plain view. Each data action calls the
 * injected `_IPInnovationStudioBll` to query or persist `PInnovationStudio` entities. It resolves
 * user GUIDs to names through `_ITUserBll`, serializes an anonymous object with
 * `JsonHelper.ToJson`, and returns it as raw `Content`. The grid actions pass `JqGridParam` by
 * reference so the paging totals the query leaves in it can be echoed back. `EntityJson` and
 * `SubmitForm` share one convention: an empty `KeyValue` means a new record and a non-empty one
 * must parse as a `Guid` of an existing record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Controller for innovation studio records; it relies on `PublicController` for `_ITUserBll`,
    /// `CurrentLoginUser` and `CurrentUserId`.
    /// </summary>
    public class PInnovationStudioController : PublicController
    {
        /// <summary>
        /// Nothing here assigns this property, yet every data action dereferences it, so it must be
        /// set before any action other than `QueryListForAll` runs.
        /// </summary>
        public IPInnovationStudioBll _IPInnovationStudioBll { set; get; }

        #region 数据列表时的查询
        /// <summary>
        /// 数据列表时的查询
        /// Invoke Mode:ajax
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            // `TimerEnd` runs while the object initializer below is built, and `list.Select` is
            // lazy. So `costtime` covers the BLL query but not the per-row user lookups, which run
            // later during serialization.
            System.Diagnostics.Stopwatch timer = CommonHelper.TimerStart();
            // `jqgridparam` goes by `ref`, and its `total`, `page` and `records` are read right
            // after this call. The grid therefore reports whatever paging state the query left in
            // it.
            IList<PInnovationStudio> list = _IPInnovationStudioBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row triggers up to two user lookups: one for the creator when `Sys_Creater` is
            // not `Guid.Empty`, and one for `PersonInCharge` when `IsGuid()` accepts it. Ten rows
            // can therefore cost up to twenty `FindEntityByGet` calls. Dates use the invariant
            // `yyyy-MM-dd HH:mm:ss` pattern, and a missing date becomes an empty string rather
            // than null.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = list.Select(entity => new
                {
                    Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                       PInnovationStudioOID=entity.PInnovationStudioOID,
                       InnovationStudioName=entity.InnovationStudioName,
                       PersonInCharge=entity.PersonInCharge,
                       PersonInCharge_Text = entity.PersonInCharge.IsGuid() ? this._ITUserBll.FindEntityByGet(Guid.Parse(entity.PersonInCharge)).UserName : "",
                       OrgName=entity.OrgName,
                       Education=entity.Education,
                       WorkTitle=entity.WorkTitle,
                       Post=entity.Post,
                       Phone=entity.Phone,
                       Achievement=entity.Achievement,
                       Prize=entity.Prize,
                       InnovationField=entity.InnovationField,
                       Benefit=entity.Benefit,
                       Score=entity.Score,
                       RealScore=entity.RealScore,
                       Opinion1=entity.Opinion1,
                       Opinion2=entity.Opinion2,
                       Opinion3=entity.Opinion3,
                       Opinion4=entity.Opinion4,
                       Remark=entity.Remark,
                       Status=entity.Status,
                       IDN=entity.IDN,
                       StartFlowFlag=entity.StartFlowFlag,
                       IsFlowEnd=entity.IsFlowEnd,
                       Sys_CreateTime =!entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                       Sys_Creater=entity.Sys_Creater,
                       EditDate =!entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                       EditUserId=entity.EditUserId,
                       IsTemp=entity.IsTemp,
                       IsChecked=entity.IsChecked,
                       IsValid=entity.IsValid,
                       DelFlag=entity.DelFlag,
                       OrderNo=entity.OrderNo,
                       Backup1=entity.Backup1,
                       Backup2=entity.Backup2,
                       Backup3=entity.Backup3,
                       Backup4=entity.Backup4,
                       Backup5=entity.Backup5
                })
            };

            // The deferred row projection is enumerated here, so any exception from a user lookup
            // surfaces during serialization.
            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion
        #region 取得我的创新工作室数据列表
        /// <summary>
        /// 取得数据列表
        /// Invoke Mode:ajax
        /// </summary>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pInnovationStudioOID)
        {
            // Times only the query, as in `ListJsonForGrid`; the row lookups happen after
            // `TimerEnd` is evaluated.
            System.Diagnostics.Stopwatch timer = CommonHelper.TimerStart();
            // Rows come from `FindSelfUnstartInfo` instead of `FindListByForeignKeys`. The JSON
            // shape below matches `ListJsonForGrid` field for field, so a change to one grid's
            // columns should be mirrored in the other.
            IList<PInnovationStudio> list = _IPInnovationStudioBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = list.Select(entity => new
                {
                    Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                       PInnovationStudioOID=entity.PInnovationStudioOID,
                       InnovationStudioName=entity.InnovationStudioName,
                       PersonInCharge=entity.PersonInCharge,
                       PersonInCharge_Text = entity.PersonInCharge.IsGuid() ? this._ITUserBll.FindEntityByGet(Guid.Parse(entity.PersonInCharge)).UserName : "",
                       OrgName=entity.OrgName,
                       Education=entity.Education,
                       WorkTitle=entity.WorkTitle,
                       Post=entity.Post,
                       Phone=entity.Phone,
                       Achievement=entity.Achievement,
                       Prize=entity.Prize,
                       InnovationField=entity.InnovationField,
                       Benefit=entity.Benefit,
                       Score=entity.Score,
                       RealScore=entity.RealScore,
                       Opinion1=entity.Opinion1,
                       Opinion2=entity.Opinion2,
                       Opinion3=entity.Opinion3,
                       Opinion4=entity.Opinion4,
                       Remark=entity.Remark,
                       Status=entity.Status,
                       IDN=entity.IDN,
                       StartFlowFlag=entity.StartFlowFlag,
                       IsFlowEnd=entity.IsFlowEnd,
                       Sys_CreateTime =!entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                       Sys_Creater=entity.Sys_Creater,
                       EditDate =!entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                       EditUserId=entity.EditUserId,
                       IsTemp=entity.IsTemp,
                       IsChecked=entity.IsChecked,
                       IsValid=entity.IsValid,
                       DelFlag=entity.DelFlag,
                       OrderNo=entity.OrderNo,
                       Backup1=entity.Backup1,
                       Backup2=entity.Backup2,
                       Backup3=entity.Backup3,
                       Backup4=entity.Backup4,
                       Backup5=entity.Backup5
                })
            };

            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion
        #region 列表查询Json
        /// <summary>
        /// 数据列表时的查询Json
        /// Invoke Mode:ajax
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PInnovationStudioOID)
        {
            // This initial empty list is always replaced by one of the two branches below.
            IList<PInnovationStudio> list = new List<PInnovationStudio>();
            // A non-null, non-empty id selects that single record through `FindListById`, and
            // `jqgridparam` and `keywords` are ignored. Null or "" falls back to the keyword
            // search, which also fills the paging fields in `jqgridparam`.
            if (PInnovationStudioOID != null && PInnovationStudioOID != "")
                list = _IPInnovationStudioBll.FindListById(PInnovationStudioOID);
            else
                list = _IPInnovationStudioBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Emits the record id twice (`id`, `selectvalue`) and the name twice (`text`,
            // `selecttext`), so either key pair can drive the dropdown. No paging totals are
            // returned.
            var jsonData = list.Select(entity => new
            {
                id = entity.PInnovationStudioOID,
                text = entity.InnovationStudioName,
                selectvalue = entity.PInnovationStudioOID,
                selecttext = entity.InnovationStudioName,
            });

            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion

        #region 获取Json
        /// <summary>
        /// 读取实体
        /// Invoke Mode:ajax
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // `obj` ends up as either a stored record or a blank new one; every field read below
            // is normalized from it.
            PInnovationStudio obj = null;
            // An empty or null key means the form is opening for a new record.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // A non-empty key that is not a valid GUID makes `Guid.Parse` throw
                // `FormatException`. No handler exists in this action, so the exception leaves the
                // action.
                obj = _IPInnovationStudioBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A blank entity lets the default values below fill the add form.
                obj = new PInnovationStudio();
            }
            // The creator name is resolved only for a real creator id; a new record shows an empty
            // name.
            string _Sys_CreaterName = obj.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(obj.Sys_Creater).UserName : "";
            // A new record gets a freshly generated id for display. `SubmitForm` does not read it
            // back, because it creates its own `Guid` whenever `KeyValue` is empty.
            Guid  _PInnovationStudioOID=obj.PInnovationStudioOID==Guid.Empty ? Guid.NewGuid() : obj.PInnovationStudioOID;       string _InnovationStudioName = obj.InnovationStudioName == null ? "" : obj.InnovationStudioName;                string _PersonInCharge = obj.PersonInCharge == null ? "" : obj.PersonInCharge;
            // These are display defaults only and are never saved by this action. Null strings
            // become "", scores become 0.0, `IDN` falls back to the current user's `IDN`,
            // `OrderNo` to 0, and every null flag to true. A missing date becomes
            // `DateTime.Now.ToString()` in the current culture, while stored dates use the
            // invariant pattern.
            string _PersonInCharge_Text = _PersonInCharge.IsGuid()?_ITUserBll.FindEntityByGet(Guid.Parse(obj.PersonInCharge)).UserName:""; string _OrgName = obj.OrgName == null ? "" : obj.OrgName;                string _Education = obj.Education == null ? "" : obj.Education;                string _WorkTitle = obj.WorkTitle == null ? "" : obj.WorkTitle;                string _Post = obj.Post == null ? "" : obj.Post;                string _Phone = obj.Phone == null ? "" : obj.Phone;                string _Achievement = obj.Achievement == null ? "" : obj.Achievement;                string _Prize = obj.Prize == null ? "" : obj.Prize;                string _InnovationField = obj.InnovationField == null ? "" : obj.InnovationField;                string _Benefit = obj.Benefit == null ? "" : obj.Benefit;                double? _Score = obj.Score == null ? 0.0 : obj.Score;                double? _RealScore = obj.RealScore == null ? 0.0 : obj.RealScore;                string _Opinion1 = obj.Opinion1 == null ? "" : obj.Opinion1;                string _Opinion2 = obj.Opinion2 == null ? "" : obj.Opinion2;                string _Opinion3 = obj.Opinion3 == null ? "" : obj.Opinion3;                string _Opinion4 = obj.Opinion4 == null ? "" : obj.Opinion4;                string _Remark = obj.Remark == null ? "" : obj.Remark;                string _Status = obj.Status == null ? "" : obj.Status;                int? _IDN = obj.IDN == null ? CurrentLoginUser.IDN : obj.IDN;                bool? _StartFlowFlag = obj.StartFlowFlag == null ? true : obj.StartFlowFlag;                bool? _IsFlowEnd = obj.IsFlowEnd == null ? true : obj.IsFlowEnd;                string _Sys_CreateTime = obj.Sys_CreateTime.HasValue ? obj.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString();                Guid _Sys_CreaterText = obj.Sys_Creater != Guid.Empty ? obj.Sys_Creater : Guid.Empty;                string _EditDate = obj.EditDate.HasValue ? obj.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString();                Guid _EditUserIdText = obj.EditUserId != Guid.Empty ? obj.EditUserId : Guid.Empty;                bool? _IsTemp = obj.IsTemp == null ? true : obj.IsTemp;                bool? _IsChecked = obj.IsChecked == null ? true : obj.IsChecked;                bool? _IsValid = obj.IsValid == null ? true : obj.IsValid;                bool? _DelFlag = obj.DelFlag == null ? true : obj.DelFlag;                int? _OrderNo = obj.OrderNo == null ? 0 : obj.OrderNo;                string _Backup1 = obj.Backup1 == null ? "" : obj.Backup1;                string _Backup2 = obj.Backup2 == null ? "" : obj.Backup2;                string _Backup3 = obj.Backup3 == null ? "" : obj.Backup3;                string _Backup4 = obj.Backup4 == null ? "" : obj.Backup4;                string _Backup5 = obj.Backup5 == null ? "" : obj.Backup5;

            // `Sys_CreaterText` and `EditUserIdText` carry raw GUIDs, not names; only
            // `Sys_CreaterName` and `PersonInCharge_Text` are resolved names.
            var jsonData = new
            {
                 Sys_CreaterName = _Sys_CreaterName,                 PInnovationStudioOID = _PInnovationStudioOID,                 InnovationStudioName = _InnovationStudioName,                 PersonInCharge = _PersonInCharge,                 PersonInCharge_Text = _PersonInCharge_Text,                 OrgName = _OrgName,                 Education = _Education,                 WorkTitle = _WorkTitle,                 Post = _Post,                 Phone = _Phone,                 Achievement = _Achievement,                 Prize = _Prize,                 InnovationField = _InnovationField,                 Benefit = _Benefit,                 Score = _Score,                 RealScore = _RealScore,                 Opinion1 = _Opinion1,                 Opinion2 = _Opinion2,                 Opinion3 = _Opinion3,                 Opinion4 = _Opinion4,                 Remark = _Remark,                 Status = _Status,                 IDN = _IDN,                 StartFlowFlag = _StartFlowFlag,                 IsFlowEnd = _IsFlowEnd,                 Sys_CreateTime = _Sys_CreateTime,                 Sys_CreaterText = _Sys_CreaterText,                 EditDate = _EditDate,                 EditUserIdText = _EditUserIdText,                 IsTemp = _IsTemp,                 IsChecked = _IsChecked,                 IsValid = _IsValid,                 DelFlag = _DelFlag,                 OrderNo = _OrderNo,                 Backup1 = _Backup1,                 Backup2 = _Backup2,                 Backup3 = _Backup3,                 Backup4 = _Backup4,                 Backup5 = _Backup5
            };
            // The anonymous object's property names become the JSON keys the form binds to, so
            // renaming one changes the client contract.
            var jsonString = JsonHelper.ToJson(jsonData);
            return Content(jsonString);
        }
        #endregion
        #region 提交数据
        /// <summary>
        /// 提交数据
        /// Invoke Mode:ajax
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PInnovationStudio formT)
        {
            // Every failure below, from a malformed `KeyValue` to a save error, is turned into a
            // `Success = false`, Code "-1" reply that carries the exception message.
            try
            {
                // The placeholder instance is kept only for new records; edits replace it with the
                // stored entity.
                PInnovationStudio entity = new PInnovationStudio();
                // Only an exactly empty `KeyValue` picks the add message; a null `KeyValue` picks
                // the edit message.
                string Message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Loading the stored entity first keeps every field that is not copied from
                    // `formT`, such as `IDN`, the flow flags and creation info, at its saved
                    // value.
                    entity =  _IPInnovationStudioBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // New records get their id here, not from any id posted in `formT`.
                    entity.PInnovationStudioOID = Guid.NewGuid();
                }

                    // Posted values overwrite unconditionally, so a field the client leaves out
                    // binds as null and clears the stored value on edit.
                    entity.InnovationStudioName = formT.InnovationStudioName;
                    
                
                // The person in charge is stored as a string; the list and entity actions show a
                // name only when it holds a GUID.
                entity.PersonInCharge = formT.PersonInCharge;
                entity.OrgName = formT.OrgName;
                entity.Education = formT.Education;
                entity.WorkTitle = formT.WorkTitle;
                entity.Post = formT.Post;
                entity.Phone = formT.Phone;
                entity.Achievement = formT.Achievement;
                
                    entity.Prize = formT.Prize;
                    
                
                    entity.InnovationField = formT.InnovationField;
                    
                
                    entity.Benefit = formT.Benefit;
                    
                
                    // `Score` and `RealScore` are copied as posted, including null; `EntityJson`
                    // shows null as 0.0 but does not save that value.
                    entity.Score = formT.Score;
                    
                
                    entity.RealScore = formT.RealScore;
                    
                
                entity.Opinion1 = formT.Opinion1;
                
                    entity.Opinion2 = formT.Opinion2;
                    
                
                    entity.Opinion3 = formT.Opinion3;
                    
                
                    entity.Opinion4 = formT.Opinion4;
                    
                
                    entity.Remark = formT.Remark;
                    
                
                    // `Status` is taken from the form on both create and edit.
                    entity.Status = formT.Status;
                    
                
                // Ownership and flow fields are set only on create. An edit stamps just `EditDate`
                // and `EditUserId`, so creator, creation time and `IDN` never change after the
                // first save.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.IDN = CurrentLoginUser.IDN;

                    // New records start with both flow flags false, unlike the true defaults
                    // `EditDate` shows in the blank form.
                    entity.StartFlowFlag = false;

                    entity.IsFlowEnd = false;

                    // `DateTime.Now` is local server time, and the list actions format it with the
                    // invariant pattern.
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    // Edits record who changed the record and when, leaving the creation stamp
                    // untouched.
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                    // Backup fields are copied on both create and edit, with the same
                    // null-clearing effect as the other posted fields.
                    entity.Backup1 = formT.Backup1;
                    
                    entity.Backup2 = formT.Backup2;
                    
                    entity.Backup3 = formT.Backup3;
                    
                    entity.Backup4 = formT.Backup4;
                    
                    entity.Backup5 = formT.Backup5;
                    
                // One call covers both paths; the entity already carries a fresh id for creates or
                // its loaded id for edits.
                _IPInnovationStudioBll.SaveOrUpdate(entity);
                // `Code` "1" with `Success` true marks success; the failure branch uses "-1".
                JsonMessage json = new JsonMessage {  Success = true, Code = "1", Message = Message };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // The user-facing text is the fixed prefix plus the raw exception message.
                JsonMessage json = new JsonMessage {  Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }
        #endregion
        #region 删除数据
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool IsOk = true;
                string Message = "删除失败。";
                // `KeyValues` is a comma-separated id list: "a,b" yields two ids, while an empty
                // string yields one empty item that `Guid.Parse` rejects. A null list throws
                // before the loop, and the catch below handles it.
                string[] arrary = KeyValues.Split(',');
                foreach (var item in arrary)
                {
                    Message = "有被引用的地方，不能删除。";
                }

                if (IsOk)
                {
                    foreach (var item in arrary)
                    {
                        // Deletes run one at a time in list order. If a later id fails to parse or
                        // delete, the earlier deletions in this request have already been issued,
                        // and the reply reports failure.
                        _IPInnovationStudioBll.Delete(Guid.Parse(item));
                    }
                    Message = "删除成功。";
                }
                // Success replies use `Success` true and `Code` "1" whatever message was set
                // above.
                JsonMessage json = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // Parse and delete errors alike end here as Code "-1".
                JsonMessage json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Renders the default view with no model; the view gets no data from this action.
        /// </summary>
        public ActionResult QueryListForAll()
        {
            return View();
        }

    }
}
