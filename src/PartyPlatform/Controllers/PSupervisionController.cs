/*
 * Serves supervision records to the web front end as JSON and handles their create, edit and
 * delete requests. The list actions ask _IPSupervisionBll for rows, project each row into an
 * anonymous object (looking up the creator's user name) and serialize it with JsonHelper, adding
 * jqGrid-style paging fields where a grid needs them. EntityJson supplies one record, or defaults
 * for a new one, to fill a form. SubmitForm copies the posted form onto a loaded or new entity,
 * stamps user, company and time fields, and saves it. Delete removes each comma-separated id in
 * turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class PSupervisionController : PublicController
    {
        #region 初始化数据
        /// <summary>
        /// Service behind every read, save and delete of PSupervision records in this controller.
        /// </summary>
        public IPSupervisionBll _IPSupervisionBll { get; set; }
        /// <summary>
        /// Used only by SubmitForm, to turn each selected department ID into its OrgName.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary>
        ///  加载获取列表数据的Json
        /// </summary>
        /// <param name="jqgridparam">翻页实体对象</param>
        /// <param name="keywords">搜索关键字</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pSupervisionOID)
        {
            var watch = CommonHelper.TimerStart();
           
            // jqgridparam is passed by ref, and total, page and records are read back from it
            // after this call to build the paging fields of the response.
            var list = _IPSupervisionBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var messageData = from entity in list
                              select new
                              {
                                  #region
                                  // Each row with a non-empty creator costs one user lookup; a
                                  // creator of Guid.Empty yields "". This grid formats
                                  // Sys_CreateTime as date only, while EditDate keeps the time.
                                  Sys_Creater_UserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName, //创建人
                                  PSupervisionOID = entity.PSupervisionOID,
                                  Title = entity.Title,
                                  SupervisionUnit = entity.SupervisionUnit,
                                  Responsible = entity.Responsible,
                                  DeptID = entity.DeptID,
                                  DeptName = entity.DeptName,
                                  SupervisionType = entity.SupervisionType,
                                  Result = entity.Result,
                                  QRcode = entity.QRcode,
                                  IsPublic = entity.IsPublic,
                                  IsReport = entity.IsReport,
                                  Score = entity.Score,
                                  RealScore = entity.RealScore,
                                  EntityType = entity.EntityType,
                                  CompanyID = entity.CompanyID,
                                  Status = entity.Status,
                                  IDN = entity.IDN,
                                  StartFlowFlag = entity.StartFlowFlag,
                                  IsFlowEnd = entity.IsFlowEnd,
                                  Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                                  Sys_Creater = entity.Sys_Creater,
                                  EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                                  Backup5 = entity.Backup5
                                  #endregion
                              };
            // total, page, records and rows form the paging envelope the grid reads; costtime is
            // reported alongside it.
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = messageData
            };
            return Content(JsonHelper.ToJson(json));
        }

        /// <summary>
        ///加载自己的未开始的考核信息
        /// </summary>
        /// <param name="jqgridparam">翻页实体对象</param>
        /// <param name="keywords">搜索关键字</param>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pSupervisionOID)
        {
            var watch = CommonHelper.TimerStart();

            // Rows come from FindSelfUnstartInfo instead of the keyword search. The projection
            // matches ListJsonForGrid except that Sys_CreateTime here includes the time of day.
            var list = _IPSupervisionBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var messageData = from entity in list
                              select new
                              {
                                  #region
                                  Sys_Creater_UserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName, //创建人
                                  PSupervisionOID = entity.PSupervisionOID,
                                  Title = entity.Title,
                                  SupervisionUnit = entity.SupervisionUnit,
                                  Responsible = entity.Responsible,
                                  DeptID = entity.DeptID,
                                  DeptName = entity.DeptName,
                                  SupervisionType = entity.SupervisionType,
                                  Result = entity.Result,
                                  QRcode = entity.QRcode,
                                  IsPublic = entity.IsPublic,
                                  IsReport = entity.IsReport,
                                  Score = entity.Score,
                                  RealScore = entity.RealScore,
                                  EntityType = entity.EntityType,
                                  CompanyID = entity.CompanyID,
                                  Status = entity.Status,
                                  IDN = entity.IDN,
                                  StartFlowFlag = entity.StartFlowFlag,
                                  IsFlowEnd = entity.IsFlowEnd,
                                  Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),  
                                  Sys_Creater = entity.Sys_Creater,
                                  EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                                  Backup5 = entity.Backup5
                                  #endregion
                              };
            var json = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = messageData
            };
            return Content(JsonHelper.ToJson(json));
        }

                     /// <summary>
        /// 加载获取List列表数据的Json
        /// </summary>
        /// <param name="PSupervisionOID">PSupervision标识ID</param>
        /// <returns>根据实体返回Json数据</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PSupervisionOID)
        {
            // Both branches replace this empty list, so it only fixes the declared type as
            // IList<PSupervision>.
            IList<PSupervision> list = new List<PSupervision>();
            // A non-empty id selects that record by id and ignores keywords and paging. A null or
            // empty id falls back to the same paged keyword search the grid uses.
            if (PSupervisionOID!=null&&PSupervisionOID!="")
            {
                list= _IPSupervisionBll.FindListById(PSupervisionOID);
            }
            else
            {
                list = _IPSupervisionBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            var messageData = from entity in list
                              select new
                              {
                                  // Each record is reduced to an id/text pair, with the title as
                                  // the display text.
                                  id = entity.PSupervisionOID,
                                  text = entity.Title

                              };

            // Serialized as a bare array with no paging fields, unlike the grid actions.
            return Content(JsonHelper.ToJson(messageData));
        }
        #endregion

        #region 提交数据
        /// <summary>
        /// 根据实体返回Json数据
        /// </summary>
        /// <param name="KeyValue">PSupervision标识ID</param>
        /// <returns>根据实体返回Json数据</returns>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // A non-empty KeyValue must parse as a Guid. Guid.Parse throws on anything else, and
            // this action has no catch.
            PSupervision entity = null;
            //修改，新增
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPSupervisionBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty KeyValue returns a fresh entity, so the form receives defaults rather
                // than stored values.
                entity = new PSupervision();
            }

            // Null fields are replaced with form defaults: "" for text, 0 for numbers, true for
            // the flags, and the logged-in user's IDN. An empty PSupervisionOID gets a new Guid,
            // so a new form already carries the id it will be saved under. Missing dates become
            // DateTime.Now.ToString() in the current culture, while stored dates use the invariant
            // yyyy-MM-dd HH:mm:ss pattern.
            var json = new
            {
                Sys_Creater_UserName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName, //创建人
                #region
                PSupervisionOID = entity.PSupervisionOID == Guid.Empty ? Guid.NewGuid() : entity.PSupervisionOID,
                Title = entity.Title == null ? "" : entity.Title,
                SupervisionUnit = entity.SupervisionUnit == null ? "" : entity.SupervisionUnit,
                Responsible = entity.Responsible == null ? "" : entity.Responsible,
                DeptID = entity.DeptID == null ? "" : entity.DeptID,
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
                SupervisionType = entity.SupervisionType == null ? 0 : entity.SupervisionType,
                Result = entity.Result == null ? "" : entity.Result,
                QRcode = entity.QRcode == null ? "" : entity.QRcode,
                IsPublic = entity.IsPublic == null ? true : entity.IsPublic,
                IsReport = entity.IsReport == null ? true : entity.IsReport,
                Score = entity.Score == null ? 0 : entity.Score,
                RealScore = entity.RealScore == null ? 0 : entity.RealScore,
                EntityType = entity.EntityType == Guid.Empty ? Guid.Empty : entity.EntityType,
                CompanyID = entity.CompanyID == Guid.Empty ? Guid.Empty : entity.CompanyID,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate =entity.EditDate == null ? DateTime.Now.ToString() : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss",DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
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
                #endregion
            };

            // The whole object goes out as one JSON object, without the grid's paging envelope.
            var jsonStr = JsonHelper.ToJson(json);

            return Content(jsonStr);
        }

        /// <summary>
        /// 验证表单提交
        /// </summary>
        /// <param name="KeyValue">PSupervision标识ID</param> 
        /// <param name="formT">表单对象</param> 
        /// <returns>Json信息</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PSupervision formT)
        {
            // Any exception, including a malformed KeyValue or department id, is turned into a
            // Success=false, Code "-1" message carrying ex.Message.
            try
            {
                PSupervision entity = new PSupervision();
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A key loads the stored record, so fields not assigned below keep their saved
                // values. Without a key, a new entity gets a fresh Guid as its id.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPSupervisionBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PSupervisionOID = Guid.NewGuid();
                }
                
             
                        // Title, unit and responsible person are copied straight from the form
                        // with no checks.
                        entity.Title = formT.Title;
         
                        entity.SupervisionUnit = formT.SupervisionUnit;
         
                        entity.Responsible = formT.Responsible;
         
                // DeptID arrives comma-separated. Blank segments are skipped, each id is resolved
                // to its OrgName, and the trailing comma is cut off. For "a,,b," this gives DeptID
                // "a,b" and DeptName "NameA,NameB". An empty DeptID leaves the entity's stored
                // DeptID and DeptName unchanged.
                string departmentID = "";
                string departmentName = "";
                if (!formT.DeptID.IsNullOrEmpty())
                {
                    var departmentIDs = formT.DeptID.Split(new char[] { ',' });
                    foreach (string id in departmentIDs)
                    {
                        if (!id.IsNullOrEmpty())
                        {
                            departmentID += id + ",";
                            // Every non-blank id must parse as a Guid, and each one costs an
                            // organization lookup.
                            departmentName += _ITOrganizeBll.FindEntityByGet(Guid.Parse(id)).OrgName + ",";
                        }
                    }
                    // If DeptID contains only commas, both strings are still empty here,
                    // Substring(0, -1) throws, and the catch reports failure.
                    entity.DeptID = departmentID.Substring(0, departmentID.Length - 1);
                    entity.DeptName = departmentName.Substring(0, departmentName.Length - 1);
                }
         
                        entity.SupervisionType = formT.SupervisionType;
         
                        entity.Result = formT.Result;
         
                        entity.QRcode = formT.QRcode;
         
                        entity.IsPublic = formT.IsPublic;
         
                        entity.IsReport = formT.IsReport;
         
                        entity.Score = formT.Score;
         
                        entity.RealScore = formT.RealScore;
         
                        entity.EntityType = formT.EntityType;
                        // CompanyID and IDN always come from the logged-in user, not the form.
                        // Both flow flags are reset to false on every save, including edits.
                        entity.CompanyID = CurrentLoginUser.CompanyID;
                        entity.Status = formT.Status;
                        entity.IDN = CurrentLoginUser.IDN;
                        entity.StartFlowFlag = false;
                        entity.IsFlowEnd = false;
                        // Creation time and creator are set only for new records, and edit time
                        // and editor only for edits, so each save leaves the other pair as it was.
                        if (string.IsNullOrEmpty(KeyValue)) entity.Sys_CreateTime = DateTime.Now; else entity.EditDate = DateTime.Now;
         
                        if (string.IsNullOrEmpty(KeyValue)) entity.Sys_Creater = CurrentUserId; else entity.EditUserId = CurrentUserId;
                        // IsTemp, IsChecked, IsValid, DelFlag and OrderNo are not assigned
                        // anywhere in this method, so an edit keeps the loaded values.
                        entity.Backup1 = formT.Backup1;
                        entity.Backup2 = formT.Backup2;
                        entity.Backup3 = formT.Backup3;
                        entity.Backup4 = formT.Backup4;
                        entity.Backup5 = formT.Backup5;
                // One call persists both new and edited entities; success is reported only if it
                // returns without throwing.
                _IPSupervisionBll.SaveOrUpdate(entity);

                JsonMessage jsonMessage = new JsonMessage() { Success = true, Code = "1", Message = msg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">PSupervision标识ID</param>
        /// <returns>Json信息</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool isCanDel = true;
                string msg = "删除失败。";

                // KeyValues is split on commas, with no filtering of blank segments. A trailing
                // comma yields an empty segment, and Guid.Parse("") throws.
                string[] ids = KeyValues.Split(new char[] { ',' });

                //如果所有的ID都可以被删除，才可以删除成功
                if (isCanDel)
                {
                    // Ids are deleted one at a time. If a parse or delete throws, the loop stops
                    // and the catch reports failure; ids handled before that point have already
                    // been passed to Delete.
                    foreach (string id in ids)
                    {
                        _IPSupervisionBll.Delete(Guid.Parse(id));
                    }
                    msg = "删除成功。";
                }

                // The response reports success with the message set above.
                JsonMessage jsonMessage = new JsonMessage() { Success = true, Code = "1", Message = msg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Returns the default view with no model; its data is fetched through the JSON actions
        /// above.
        /// </summary>
        public ActionResult QueryList()
        {
            return View();
        }

    }
}
