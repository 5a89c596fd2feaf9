/*
 * Serves the reward records of a jqGrid-style page as JSON and handles their create, edit and
 * delete posts. The two grid actions pass the grid parameters by ref to the business layer, which
 * fills in the paging totals that are then copied into the response, and each row is flattened
 * into display strings. EntityJson feeds the edit form, with defaults for a new record, and
 * SubmitForm writes the posted fields back. SubmitForm and Delete catch any exception and report
 * it as a JsonMessage with Code "-1" instead of letting it escape.
 */
using System;
using System.Collections.Generic;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Web.Mvc;
using ZalraRen.Utility;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Diagnostics;
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Actions return Content with hand-built JSON rather than JsonResult, so the serialization in
    /// JsonHelper decides the output shape.
    /// </summary>
    public class PRewardController : PublicController
    {
        /// <summary>
        /// Must be assigned before any action runs; every action dereferences it without a null
        /// check.
        /// </summary>
        public IPRewardBll _IPRewardBll { get; set; }
        /// <summary>
        /// Only ListJsonForGrid uses it, to turn the RewordType code into its display name.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }


        /// <summary>
        /// Filters by exact match of UserID to keywords, since the property, value and operator
        /// arrays line up by index: UserID, keywords, " = ".
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pRewardOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, so the paging fields read when JsonData is built are
            // the values the query left in it.
            IList<PReward> entityList = _IPRewardBll.FindListByPropertyHql(ref jqgridparam, new []{PReward.PropertyNameUserID}, new []{keywords}, new []{" = "});
            // Select is lazy, so these per-row lookups run only when ToJson enumerates the rows;
            // each row with a creator costs one user lookup.
            var list = entityList.Select(entity => new 
                        { 
                            Sys_Creater =  entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PRewardOID = entity.PRewardOID, 
                            RewardName = entity.RewardName, 
                            UserID = entity.UserID, 
                            UserName = entity.UserName, 
                            RewardTime = entity.RewardTime.HasValue ? entity.RewardTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            RewordType = entity.RewordType, 
                            RewordTypeName= entity.RewordType != null && entity.RewordType != "" ? _ITDicCfgBll.getDicNamebyCode("PRewardRewordType", entity.RewordType) : "",
                            RewardUnit = entity.RewardUnit, 
                            RewardReason = entity.RewardReason, 
                            Status = entity.Status, 
                            IDN = entity.IDN, 
                            StartFlowFlag = entity.StartFlowFlag, 
                            IsFlowEnd = entity.IsFlowEnd, 
                            Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Sys_CreaterId = entity.Sys_Creater, 
                            EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            EditUserId = entity.EditUserId, 
                            IsTemp = entity.IsTemp, 
                            IsChecked = entity.IsChecked, 
                            IsValid = entity.IsValid, 
                            DelFlag = entity.DelFlag, 
                            OrderNo = entity.OrderNo, 
                            Backup1 = entity.Backup1, 
                            Backup2 = entity.Backup2, 
                            Backup3 = entity.Backup3, 
                            Backup4 = entity.Backup4, 
                            Backup5 = entity.Backup5, 
                        });
            // TimerEnd runs here, before serialization, so costtime covers the query but not the
            // lazy row projection that ToJson triggers.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = list
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Same response shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo and carry
        /// no RewordTypeName.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pRewardOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            // keywords goes to the business method as a whole string rather than being matched
            // against UserID here.
            IList<PReward> entityList = _IPRewardBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var list = entityList.Select(entity => new 
						{ 
							Sys_Creater =  entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PRewardOID = entity.PRewardOID, 
                            RewardName = entity.RewardName, 
                            UserID = entity.UserID, 
                            UserName = entity.UserName, 
                            RewardTime = entity.RewardTime.HasValue ? entity.RewardTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            RewordType = entity.RewordType, 
                            RewardUnit = entity.RewardUnit, 
                            RewardReason = entity.RewardReason, 
                            Status = entity.Status, 
                            IDN = entity.IDN, 
                            StartFlowFlag = entity.StartFlowFlag, 
                            IsFlowEnd = entity.IsFlowEnd, 
                            Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Sys_CreaterId = entity.Sys_Creater, 
                            EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            EditUserId = entity.EditUserId, 
                            IsTemp = entity.IsTemp, 
                            IsChecked = entity.IsChecked, 
                            IsValid = entity.IsValid, 
                            DelFlag = entity.DelFlag, 
                            OrderNo = entity.OrderNo, 
                            Backup1 = entity.Backup1, 
                            Backup2 = entity.Backup2, 
                            Backup3 = entity.Backup3, 
                            Backup4 = entity.Backup4, 
                            Backup5 = entity.Backup5, 
						});
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = list
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// A non-empty PRewardOID takes precedence and loads by id; jqgridparam and keywords are
        /// only used when it is null or empty.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PRewardOID)
        {
            IList<PReward> entityList = new List<PReward>();
            if (PRewardOID != null && PRewardOID != "")
                entityList = _IPRewardBll.FindListById(PRewardOID);
            else
                entityList = _IPRewardBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row carries both a generic id/text pair and the named fields, so one list fits
            // callers that expect either form.
            var list = entityList.Select(entity => new { id = entity.PRewardOID, text = entity.RewardName, PRewardOID = entity.PRewardOID, RewardName = entity.RewardName});
            return Content(JsonHelper.ToJson(list));
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so KeyValue
        /// is not screened for markup.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PReward entity = null;
            // A non-empty KeyValue must be a valid Guid; otherwise Guid.Parse throws, and this
            // action has no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPRewardBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PReward();
            }
            // Nulls become "" or fixed defaults so the form binds to every field, and booleans not
            // yet set show as true.
            var data = new
            { 
				            Sys_Creater =  entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
				            PRewardOID = ((entity.PRewardOID==Guid.Empty) ? (Guid?)Guid.NewGuid() : entity.PRewardOID), 
                            RewardName = (entity.RewardName==null? "" : entity.RewardName), 
                            UserID = entity.UserID, 
                            UserName = (entity.UserName==null? "" : entity.UserName), 
                            RewardTime =  entity.RewardTime.HasValue ? entity.RewardTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                            RewordType = (entity.RewordType==null? "" : entity.RewordType), 
                            RewardUnit = (entity.RewardUnit==null? "" : entity.RewardUnit), 
                            RewardReason = (entity.RewardReason==null? "" : entity.RewardReason), 
                            Status = (entity.Status==null? "" : entity.Status), 
                            IDN = (entity.IDN==null? CurrentLoginUser.IDN : entity.IDN), 
                            StartFlowFlag = (entity.StartFlowFlag==null? true : entity.StartFlowFlag), 
                            IsFlowEnd = (entity.IsFlowEnd==null? true : entity.IsFlowEnd), 
                            Sys_CreateTime =  entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                            Sys_CreaterId = entity.Sys_Creater, 
                            EditDate =  entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                            EditUserId = entity.EditUserId, 
                            IsTemp = (entity.IsTemp==null? true : entity.IsTemp), 
                            IsChecked = (entity.IsChecked==null? true : entity.IsChecked), 
                            IsValid = (entity.IsValid==null? true : entity.IsValid), 
                            DelFlag = (entity.DelFlag==null? true : entity.DelFlag), 
                            OrderNo = (entity.OrderNo==null? 0 : entity.OrderNo), 
                            Backup1 = (entity.Backup1==null? "" : entity.Backup1), 
                            Backup2 = (entity.Backup2==null? "" : entity.Backup2), 
                            Backup3 = (entity.Backup3==null? "" : entity.Backup3), 
                            Backup4 = (entity.Backup4==null? "" : entity.Backup4), 
                            Backup5 = (entity.Backup5==null? "" : entity.Backup5), 
            };
            string JsonData = JsonHelper.ToJson(data);
            return Content(JsonData);
        }

        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PReward formT)
        {
            try
            {
                PReward entity = new PReward();
                // The prompt checks KeyValue against "" exactly, while the create-or-edit branch
                // below uses IsNullOrEmpty.
                string CsPrompt = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing loads the stored entity, so fields not copied below, such as
                    // EditDate and OrderNo, keep their stored values.
                    entity = _IPRewardBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
					// A new record gets its key here, before SaveOrUpdate, so the business layer
					// sees it as a new id.
					entity.PRewardOID = Guid.NewGuid();
                }

						entity.RewardName = formT.RewardName;
						entity.UserID = formT.UserID;
						entity.UserName = formT.UserName;
						entity.RewardTime = formT.RewardTime;
						entity.RewordType = formT.RewordType;
						entity.RewardUnit = formT.RewardUnit;
						entity.RewardReason = formT.RewardReason;
						entity.Status = formT.Status;
						// IDN comes from the current login, not from the form, on both create and
						// edit.
						entity.IDN = CurrentLoginUser.IDN;
						// Every save, including an edit, resets both flow flags to false whatever
						// the entity held before.
						entity.StartFlowFlag = false;
						entity.IsFlowEnd = false;
						// Creator and creation time are set only on create, so an edit keeps the
						// original values.
						if (string.IsNullOrEmpty(KeyValue))
						{
							entity.Sys_CreateTime = DateTime.Now;
							entity.Sys_Creater = CurrentUserId;
						}
						entity.Backup1 = formT.Backup1;
						entity.Backup2 = formT.Backup2;
						entity.Backup3 = formT.Backup3;
						entity.Backup4 = formT.Backup4;
						entity.Backup5 = formT.Backup5;

                // An exception thrown here or during parsing is reported by the catch below as
                // Success false, with the exception message after the prefix.
                _IPRewardBll.SaveOrUpdate(entity);

                var json = new JsonMessage { Success = true, Code = "1", Message = CsPrompt};
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool canJsonExcu = true;			
                string CsPrompt = "删除失败。";
				// Ids are comma-separated; an empty string still gives one empty element, which
				// Guid.Parse rejects.
				string[] idss = KeyValues.Split(new char[] { ',' });
                // This loop only assigns the prompt text; it does not change canJsonExcu.
                foreach (string ids in idss)
                {
                    CsPrompt = "有被引用的地方，不能删除。";
                } 

                if (canJsonExcu)
                {
                    // Deletes run one at a time; if a later id fails to parse or delete, the
                    // earlier ones stay deleted and the catch reports failure.
                    foreach (string ids in idss)
                    {
                        _IPRewardBll.Delete(Guid.Parse(ids));
                    }
                    CsPrompt = "删除成功。";
                }
                // Reaching here always reports Success true with Code "1"; the message holds
                // whichever prompt was assigned last.
                var json = new JsonMessage { Success = true, Code = "1", Message = CsPrompt };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }

    }
}
