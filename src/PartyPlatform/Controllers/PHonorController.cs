/*
 * Serves the PHonor pages of an MVC area: JSON for jqGrid tables and dropdowns, one record's JSON
 * for the edit form, and actions that save or delete records. The list actions fetch entities
 * through _IPHonorBll, which fills the paging totals in the shared JqGridParam passed by ref. They
 * then project each row, looking up the creator's user name through _ITUserBll and the class and
 * type display names through _ITDicCfgBll. Every action returns its JSON as a raw Content string
 * rather than a JsonResult.
 */
using Newtonsoft.Json;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class PHonorController : PublicController
    {
        public IPHonorBll _IPHonorBll { get; set; }
        public ITDicCfgBll _ITDicCfgBll { get; set; }


        /// <summary>
        /// Grid data for PHonor rows; a non-empty TUserOId restricts rows to records whose OwnerID
        /// equals it, otherwise keywords drive a foreign-key search.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pHonorOID,string TUserOId)
        {
            // The stopwatch feeds the costtime field of the response.
            Stopwatch stopwatch = CommonHelper.TimerStart();
            
            IList<PHonor> list = new List<PHonor>();
            if(!string.IsNullOrEmpty(TUserOId))
            {
                // Filters are given as three parallel arrays (property names, values, operators),
                // each matched by index, so they must stay the same length.
                list = _IPHonorBll.FindListByPropertyHql(ref jqgridparam, new string[] { PHonor.PropertyNameOwnerID },
                    new string[] { TUserOId }, new string[] { " = " });
            }
            else
            {
                list = _IPHonorBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            // q is a deferred LINQ query, so the per-row lookups run only when it is enumerated
            // during serialization. That is after costtime has already been read, so costtime does
            // not include them. Each row costs one user fetch plus up to two dictionary lookups.
            // Null dates become "" and the others are written as invariant "yyyy-MM-dd HH:mm:ss",
            // e.g. 2021-03-05 14:07:00.
            var q = from entity in list
                    let sys_Creater_TUserName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                    select new { sys_Creater_TUserName = sys_Creater_TUserName, entity.PHonorOID, entity.HonorName, entity.HonorClass, HonorClass_Name = !string.IsNullOrEmpty(entity.HonorClass) ? _ITDicCfgBll.getDicNamebyCode("PHonorHonorClass", entity.HonorClass) : "", HonorType_Name = !string.IsNullOrEmpty(entity.HonorType) ? _ITDicCfgBll.getDicNamebyCode("PHonorHonorType", entity.HonorType) : "", entity.HonorType, entity.HonorFileName, entity.Owner, entity.OwnerID, entity.AwardUnit, AwardDate = entity.AwardDate == null ? "" : entity.AwardDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), entity.Score, entity.RealScore, entity.Status, entity.IDN, entity.StartFlowFlag, entity.IsFlowEnd, Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), entity.Sys_Creater, EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), entity.EditUserId, entity.IsTemp, entity.IsChecked, entity.IsValid, entity.DelFlag, entity.OrderNo, entity.Backup1, entity.Backup2, entity.Backup3, entity.Backup4, entity.Backup5 };
            // total, page and records are read after the BLL call because it sets them through the
            // ref parameter.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = q
            };
            return Content(JsonHelper.ToJson(jsonData));
        }


        /// <summary>
        /// Same grid shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo with only the
        /// keywords filter applied.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pHonorOID)
        {
            Stopwatch stopwatch = CommonHelper.TimerStart();
            IList<PHonor> list = _IPHonorBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // The projection matches ListJsonForGrid field for field, apart from where HonorType
            // sits, so a grid can use either action.
            var q = from entity in list
                    let sys_Creater_TUserName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                    select new { sys_Creater_TUserName = sys_Creater_TUserName, entity.PHonorOID, entity.HonorName, entity.HonorClass, entity.HonorType, HonorClass_Name = !string.IsNullOrEmpty(entity.HonorClass) ? _ITDicCfgBll.getDicNamebyCode("PHonorHonorClass", entity.HonorClass) : "", HonorType_Name = !string.IsNullOrEmpty(entity.HonorType) ? _ITDicCfgBll.getDicNamebyCode("PHonorHonorType", entity.HonorType) : "", entity.HonorFileName, entity.Owner, entity.OwnerID, entity.AwardUnit, AwardDate = entity.AwardDate == null ? "" : entity.AwardDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), entity.Score, entity.RealScore, entity.Status, entity.IDN, entity.StartFlowFlag, entity.IsFlowEnd, Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), entity.Sys_Creater, EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), entity.EditUserId, entity.IsTemp, entity.IsChecked, entity.IsValid, entity.DelFlag, entity.OrderNo, entity.Backup1, entity.Backup2, entity.Backup3, entity.Backup4, entity.Backup5 };
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopwatch),
                rows = q
            };
            return Content(JsonHelper.ToJson(jsonData));
        }


        /// <summary>
        /// 获取列表数据
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PHonorOID)
        {
            // Serves dropdown data; a non-empty PHonorOID fetches by id, otherwise the keyword
            // search is used.
            IList<PHonor> list = new List<PHonor>();
            if (PHonorOID != null && PHonorOID != "")
                list = _IPHonorBll.FindListById(PHonorOID);
            else
                list = _IPHonorBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // value and text are the pair a select list binds to, and the id and name are repeated
            // under their own field names.
            var q = from entity in list
                    select new { value = entity.PHonorOID, text = entity.HonorName, PHonorOID = entity.PHonorOID, HonorName = entity.HonorName };
            return Content(JsonHelper.ToJson(q));
        }


        /// <summary>
        /// 获取编辑表单实体对象Json
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A non-empty KeyValue must parse as a Guid; Guid.Parse throws otherwise, and this
            // action has no catch.
            PHonor entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPHonorBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty KeyValue yields a blank entity, so the form opens with the defaults
                // filled in below.
                entity = new PHonor();
            }
            // The creator's name is looked up only for a non-empty creator id, so new records get
            // "".
            var Sys_Creater_TUserName = entity.Sys_Creater != null && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "";
            var t = new
            {
                sys_Creater_TUserName = Sys_Creater_TUserName,
                PHonorOID = entity.PHonorOID == Guid.Empty ? Guid.NewGuid() : entity.PHonorOID,
                HonorName = entity.HonorName == null ? "" : entity.HonorName,
                HonorClass = entity.HonorClass == null ? "" : entity.HonorClass,
                HonorType = entity.HonorType == null ? "" : entity.HonorType,
                HonorFileName = entity.HonorFileName == null ? "" : entity.HonorFileName,
                Owner = entity.Owner == null ? "" : entity.Owner,
                OwnerID = entity.OwnerID == null ? Guid.Empty : entity.OwnerID,
                AwardUnit = entity.AwardUnit == null ? "" : entity.AwardUnit,
                AwardDate = entity.AwardDate == null ? DateTime.Now.ToString() : entity.AwardDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Score = entity.Score == null ? 0.00 : entity.Score,
                RealScore = entity.RealScore == null ? 0.00 : entity.RealScore,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == null ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == null ? Guid.Empty : entity.EditUserId,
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
            string jsonData = JsonHelper.ToJson(t);
            return Content(jsonData);
        }
        /// <summary>
        /// 保存新增、编辑的数据
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PHonor formT)
        {
            try
            {
                // entity starts as a new PHonor and is replaced by the loaded one when editing, so
                // one set of assignments below serves both paths.
                var entity = new PHonor();
                // The message depends on KeyValue being exactly ""; the branch below uses
                // IsNullOrEmpty.
                string strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPHonorBll.LoadFromId(Guid.Parse(KeyValue));
                    // When editing, Owner is taken from the form as posted.
                    entity.Owner = formT.Owner;
                }
                else
                {
                    entity.PHonorOID = Guid.NewGuid();
                    // When creating, Owner is the user name looked up from formT.OwnerID. Creation
                    // time and creator are set only on this path, so edits keep the original
                    // values.
                    entity.Owner = _ITUserBll.FindEntityByGet(formT.OwnerID).UserName;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
				entity.HonorName = formT.HonorName;
				entity.HonorClass = formT.HonorClass;
				entity.HonorType = formT.HonorType;
				entity.HonorFileName = formT.HonorFileName;
				entity.OwnerID = formT.OwnerID;
				entity.AwardUnit = formT.AwardUnit;
				entity.AwardDate = formT.AwardDate;
				entity.Score = formT.Score;
				entity.RealScore = formT.RealScore;
				entity.Status = formT.Status;
				// IDN always comes from the current login user, not the form, so saving reassigns
				// the record to the saver's IDN.
				entity.IDN = CurrentLoginUser.IDN;
				// Both flow flags are reset to false on every save, including edits.
				entity.StartFlowFlag = false;
				entity.IsFlowEnd = false;
				entity.Backup1 = formT.Backup1;
				entity.Backup2 = formT.Backup2;
				entity.Backup3 = formT.Backup3;
				entity.Backup4 = formT.Backup4;
				entity.Backup5 = formT.Backup5;
                // Any exception from loading, lookup or saving is caught below and returned as
                // Code "-1" with the exception message.
                _IPHonorBll.SaveOrUpdate(entity);
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool IsOk = true;
                string strMsg = "删除失败。";
                // KeyValues is a comma-separated list of Guids. A null value or an item that fails
                // Guid.Parse throws, and the catch reports the failure. Ids processed before the
                // bad one have already been passed to Delete.
                var delids = KeyValues.Split(',');
                foreach (string item in delids)
                {
                        strMsg = "有被引用的地方，不能删除。";
                }
                if (IsOk)
                {
                    // Each id is deleted by its own BLL call, one at a time in list order.
                    foreach (string item in delids)
                    {
                        _IPHonorBll.Delete(Guid.Parse(item));
                    }
                    strMsg = "删除成功。";
                }
                // The response carries Success = true with whatever message was set last.
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        /// <summary>
        /// Returns the view matched by action name, with no model; its data comes from the JSON
        /// actions above.
        /// </summary>
        public ActionResult SubList()
        {
            return View();
        }
        public ActionResult SubEdit()
        {
            return View();
        }

        

    }
}
