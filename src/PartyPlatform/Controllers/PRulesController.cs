/*
 * Serves a rules grid and its edit form as JSON. The list actions query rules through _IPRulesBll,
 * turn each entity into an anonymous object with dictionary names, creator user names and
 * invariant-culture date strings, and serialize it with JsonHelper along with paging figures from
 * the JqGridParam. EntityJson returns one rule, or defaults for a new one, to fill the form.
 * SubmitForm copies posted fields onto a loaded or new entity and saves it, and Delete removes a
 * comma-separated set of keys. The write actions report their outcome in a JsonMessage with Code
 * "1" or "-1" rather than through the HTTP status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;

using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{ 
    /// <summary>
    /// Both BLL members are set by property injection; an action that calls a member left null
    /// throws NullReferenceException.
    /// </summary>
    public class PRulesController : PublicController
    {
		/// <summary>
		/// Rule queries and persistence used by every data action below.
		/// </summary>
		public IPRulesBll _IPRulesBll { get; set; }
		/// <summary>
		/// Turns stored RulesType codes into display names under the "PRulesRulesType" dictionary
		/// category.
		/// </summary>
		public ITDicCfgBll _ITDicCfgBll { get; set; }

		/// <summary>
		/// Builds a grid page of rules filtered by name, exact type and the logged-in user's
		/// company, and returns rows plus paging totals as one JSON object.
		/// </summary>
		public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string rulesType)
        {
            // costtime is measured from here to the TimerEnd call inside JsonData.
            Stopwatch timer = CommonHelper.TimerStart();

            // The three arrays are parallel. Entry i of the names, the values and the operator
            // array passed below forms one condition, so this reads RulesName like keywords,
            // RulesType = rulesType and CompanyID = the current company.
            string[] propertyNames = { PRules.PropertyNameRulesName, PRules.PropertyNameRulesType ,PRules.PropertyNameCompanyID};
            string[] propertyValues = { keywords, rulesType, CurrentLoginUser.CompanyID.ToString() };

            // jqgridparam is passed by ref so the BLL can fill total, page and records after
            // paging. JsonData reads those fields afterwards, so it must be built after this call.
            IList<PRules> list = _IPRulesBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, new string[] { " like ", "=", "=" });
            // The query is deferred. The user and dictionary lookups for each row run only when
            // JsonHelper enumerates rows, which happens after costtime has already been taken.
            var IEnumerable = from entity in list
                              let ssys_creater = entity.Sys_Creater
                              select new
                              {
                                  // Guid.Empty means no creator and yields "". Any other value
                                  // costs one user lookup per row.
                                  sys_creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                                  pRulesOID = entity.PRulesOID,
                                  rulesName = entity.RulesName,
                                  rulesContent=entity.RulesContent,
                                  rulesType = entity.RulesType != null ? _ITDicCfgBll.getDicNamebyCode("PRulesRulesType", entity.RulesType.ToString()) : "",
                                  releaseDate = entity.ReleaseDate == null ? "" : ((DateTime)entity.ReleaseDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                  releaseUnit = entity.ReleaseUnit,
                                  branchID = entity.BranchID,
                                  branchName = entity.BranchName,
                                  score = entity.Score,
                                  realScore = entity.RealScore,
                                  companyID = entity.CompanyID,
                                  status = entity.Status,
                                  iDN = entity.IDN,
                                  startFlowFlag = entity.StartFlowFlag,
                                  isFlowEnd = entity.IsFlowEnd,
                                  sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                  sys_Creater = entity.Sys_Creater,
                                  editDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                  editUserId = entity.EditUserId,
                                  isTemp = entity.IsTemp,
                                  isChecked = entity.IsChecked,
                                  isValid = entity.IsValid,
                                  delFlag = entity.DelFlag,
        
                                  orderNo = entity.OrderNo,
                                  backup1 = entity.Backup1,
                                  backup2 = entity.Backup2,
                                  backup3 = entity.Backup3,
                                  backup4 = entity.Backup4,
                                  backup5 = entity.Backup5,
                              };

            // The paging fields here are the ones the BLL filled by ref. costtime covers the
            // database query but not the deferred row lookups.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = IEnumerable
            };
            // Returned as raw content rather than JsonResult, with the serialization done by
            // JsonHelper.
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// Same row shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo, which
        /// receives keywords and RuleType directly instead of property arrays.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string RuleType)
        {
            Stopwatch timer = CommonHelper.TimerStart();

            // jqgridparam is passed by ref so the paging totals read below reflect this query.
            IList<PRules> list = _IPRulesBll.FindSelfUnstartInfo( ref jqgridparam, keywords, RuleType);
            // Deferred as in ListJsonForGrid: the per-row lookups run during serialization.
            var IEnumerable = from entity in list
                              let ssys_creater = entity.Sys_Creater
                              select new
                              {
                                  // An empty creator Guid gives "" and skips the user lookup.
                                  sys_creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                                  pRulesOID = entity.PRulesOID,
                                  rulesName = entity.RulesName,
                                  rulesContent = entity.RulesContent,
                                  rulesType = entity.RulesType != null ? _ITDicCfgBll.getDicNamebyCode("PRulesRulesType", entity.RulesType.ToString()) : "",
                                  releaseDate = entity.ReleaseDate == null ? "" : ((DateTime)entity.ReleaseDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                  releaseUnit = entity.ReleaseUnit,
                                  branchID = entity.BranchID,
                                  branchName = entity.BranchName,
                                  score = entity.Score,
                                  realScore = entity.RealScore,
                                  companyID = entity.CompanyID,
                                  status = entity.Status,
                                  iDN = entity.IDN,
                                  startFlowFlag = entity.StartFlowFlag,
                                  isFlowEnd = entity.IsFlowEnd,
                                  sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                  sys_Creater = entity.Sys_Creater,
                                  editDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                  editUserId = entity.EditUserId,
                                  isTemp = entity.IsTemp,
                                  isChecked = entity.IsChecked,
                                  isValid = entity.IsValid,
                                  delFlag = entity.DelFlag,

                                  orderNo = entity.OrderNo,
                                  backup1 = entity.Backup1,
                                  backup2 = entity.Backup2,
                                  backup3 = entity.Backup3,
                                  backup4 = entity.Backup4,
                                  backup5 = entity.Backup5,
                              };

            // Paging fields are read after FindSelfUnstartInfo has set them.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = IEnumerable
            };
            // Serialized with the same envelope as the main grid, so one client grid can consume
            // either action.
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// Feeds a dropdown. Each rule becomes id/text, and the same values are repeated as
        /// pRulesOID/rulesName.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PRulesOID)
        {
            // The initial empty list is always replaced by one of the two branches.
            IList<PRules> list = new List<PRules>();
            // A non-empty PRulesOID selects by id, while null or "" falls through to the paged
            // keyword search.
            if (PRulesOID != null && PRulesOID !="") 
            { list = _IPRulesBll.FindListById(PRulesOID); } 
            else { list = _IPRulesBll.FindListByForeignKeys(ref jqgridparam, keywords);}
       

            var IEnumerable = from entity in list
                              select new
                              {
                                  // The id/text pair is the shape the dropdown binds to.
                                  id = entity.PRulesOID,
                                  text = entity.RulesName,
                                  pRulesOID = entity.PRulesOID,
                                  rulesName = entity.RulesName
                              };
            // A bare array with no paging envelope, unlike the grid actions.
            return Content(JsonHelper.ToJson(IEnumerable));
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so posted
        /// values containing markup are not rejected.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A null or empty KeyValue gives a blank PRules, so the form gets default values.
            PRules entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // A non-empty key must be a Guid. Guid.Parse throws FormatException otherwise, and
                // nothing here catches it.
                entity = _IPRulesBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PRules();
            }
            // default(Guid) is Guid.Empty, so a new entity skips the creator lookup and gets "".
            var Sys_Creater1 = entity.Sys_Creater;
            // Null fields map to form defaults: strings become "", numbers 0, flags true and
            // missing dates DateTime.Now.ToString(), which uses the current culture unlike the
            // invariant formats used for stored dates. An empty key gets a fresh Guid on every
            // call.
            var Json = new
            {
                sys_Creater1 = Sys_Creater1 != default(Guid) ?_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",            
                pRulesOID = entity.PRulesOID == Guid.Empty ? Guid.NewGuid() : entity.PRulesOID,
                rulesName = entity.RulesName == null ? "" : entity.RulesName,
                rulesContent = entity.RulesContent == null ? "" : entity.RulesContent,
                rulesType = entity.RulesType == null ? 0 : entity.RulesType,
                releaseDate = entity.ReleaseDate == null ? DateTime.Now.ToString() : ((DateTime)entity.ReleaseDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                releaseUnit = entity.ReleaseUnit == null ? "" : entity.ReleaseUnit,                
                branchID = entity.BranchID == Guid.Empty ? Guid.Empty: entity.BranchID,
                branchName = entity.BranchName == null ? "" : entity.BranchName,
                score = entity.Score == null ? 0 : entity.Score,
                realScore = entity.RealScore == null ? 0 : entity.RealScore,      
                companyID = entity.CompanyID == Guid.Empty? Guid.Empty : entity.CompanyID,
                status = entity.Status == null ? "" : entity.Status,
                iDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                startFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                isFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), 
                sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,           
                editDate = entity.EditDate == null ? DateTime.Now.ToString() : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                editUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId, 
                isTemp = entity.IsTemp == null ? true : entity.IsTemp,
                isChecked = entity.IsChecked == null ? true : entity.IsChecked, 
                isValid = entity.IsValid == null ? true : entity.IsValid, 
                delFlag = entity.DelFlag == null ? true : entity.DelFlag, 
                orderNo = entity.OrderNo == null ? 0 : entity.OrderNo, 
                backup1 = entity.Backup1 == null ? "" : entity.Backup1, 
                backup2 = entity.Backup2 == null ? "" : entity.Backup2, 
                backup3 = entity.Backup3 == null ? "" : entity.Backup3, 
                backup4 = entity.Backup4 == null ? "" : entity.Backup4, 
                backup5 = entity.Backup5 == null ? "" : entity.Backup5, 
            };
            // Serialized with the same helper the grids use.
            string strJson = JsonHelper.ToJson(Json);
            return Content(strJson);
        }

        /// <summary>
        /// Creates a rule when KeyValue is empty and updates the loaded rule otherwise. Any
        /// exception comes back as a failure message instead of an error page.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PRules formT)
        {
            try
            {
                // This blank entity is replaced by the loaded one when editing.
                PRules entity = new PRules();
                // "新增成功。" is the add message and "编辑成功。" the edit message, chosen by comparing
                // KeyValue with "".
                string message = (KeyValue == "") ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // A malformed key throws here and is reported by the catch block.
                    entity = _IPRulesBll.LoadFromId(Guid.Parse(KeyValue));          
                }
                else
                {
                    // A new rule gets a server-side Guid, not the one EntityJson sent to the form.
                    entity.PRulesOID = Guid.NewGuid();                    
                }

                // Posted values overwrite the entity field by field, including nulls.
                entity.RulesName = formT.RulesName;
                entity.RulesContent = formT.RulesContent;
                entity.RulesType = formT.RulesType;
                entity.ReleaseDate = formT.ReleaseDate;
                entity.ReleaseUnit = formT.ReleaseUnit;
                entity.BranchID = formT.BranchID;
                entity.BranchName = formT.BranchName;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                // Company and IDN always come from the logged-in user, and any posted values for
                // them are ignored.
                entity.CompanyID = CurrentLoginUser.CompanyID;
                entity.Status = formT.Status;
                entity.IDN = CurrentLoginUser.IDN;
                // Every save, add or edit, resets both flow flags to false.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // Creation stamps are set only on add and edit stamps only on edit, so an edit
                // keeps the original creator and time.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                // The five backup fields are copied from the form as they are.
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                // SaveOrUpdate is called with the new or loaded entity, whose id was assigned
                // above.
                _IPRulesBll.SaveOrUpdate(entity);

                // Code "1" with Success true marks a completed save.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = message;
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Code "-1" marks failure, and the exception text is appended to "操作失败：" and sent
                // to the client.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// Deletes each Guid in a comma-separated list, e.g. "a,b" gives two Delete calls.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool msg = true;
                string message = "删除失败。";
                // A null KeyValues throws here and is caught below. A trailing comma yields an
                // empty entry that Guid.Parse rejects.
                string[] ss = KeyValues.Split(',');
                foreach (var s in ss)
                {
                    message = "有被引用的地方，不能删除。";
                }
                if (msg)
                {
                    // Keys are deleted in list order. If one fails to parse or delete, the loop
                    // stops there after earlier keys have already gone to Delete.
                    foreach (var key in ss)
                    {
                        _IPRulesBll.Delete(Guid.Parse(key));

                    }
                    // Set once every key in the loop has been processed.
                    message = "删除成功。";
                }

                // Success is reported with Code "1".
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = message;
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a bad key, is returned with Code "-1" and the exception
                // message.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }

		/// <summary>
		/// Returns the default view with no model.
		/// </summary>
		public ActionResult ViewRules()
        {
            return View();
        }

        /// <summary>
        /// Returns the default view with no model; its data is loaded through the JSON actions
        /// above.
        /// </summary>
        public ActionResult QueryList() 
        {
            return View();
        }
    }
}
