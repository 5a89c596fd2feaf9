/*
 * Serves a party-membership record type to grid, dropdown and form pages as JSON, and handles its
 * save, delete, approval-form and completion-check requests. Read actions fetch entities through
 * the injected business-layer properties and the inherited user lookup. They project each entity
 * into an anonymous object, turn nullable dates into "yyyy-MM-dd HH:mm:ss" strings with invariant
 * formatting, serialize through JsonHelper and return the text as Content. Write and check actions
 * reply with a JsonMessage whose Code is "1" on success, "-1" when an exception was caught and
 * "-2" when a precondition fails. The approval-form read answers "-2" until a workflow process
 * instance exists for the record.
 */
using Newtonsoft.Json;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Data;
using System.Web.Configuration;
using System.Diagnostics;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Inherits _ITUserBll, CurrentLoginUser and CurrentUserId from PublicController; creator
    /// names, IDN defaults and creation stamps below all come from those members.
    /// </summary>
    public class PartyJoin16Controller : PublicController
    {

        #region 属性
        /// <summary>
        /// Public settable business-layer services assigned from outside the controller; every
        /// action dereferences one of them, so they must be set before any action runs.
        /// </summary>
        public IPartyJoin16Bll _IPartyJoin16Bll { get; set; }
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }
        #endregion

        #region 获取数据列表JSON

        /// <summary>
        /// 获取数据列表JSON
        /// </summary>
        /// <param name="jqgridparam">jqGrid通用参数对象</param>
        /// <param name="keywords">查询键字</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin16OID)
        {


            // The query below is deferred LINQ, so TimerEnd at the response builder measures only
            // the list lookup; the projection and its per-row user lookups run later, during
            // ToJson.
            Stopwatch Watch = CommonHelper.TimerStart();

            // jqgridparam goes by ref, so the total, page and records values written into the
            // response are whatever the object holds after this call.
            IList<PartyJoin16> list = _IPartyJoin16Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            var query = from entity in list
                        select new
                        {

                            // Each row with a non-null, non-empty creator costs one user lookup; a
                            // null or Guid.Empty creator yields an empty name instead.
                            Sys_CreaterName = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            PartyJoin16OID = entity.PartyJoin16OID,
                            UserID = entity.UserID,
                            UserName = entity.UserName,
                            Post = entity.Post,
                            PartyBranch_FK = entity.PartyBranch_FK,
                            IsFinished = entity.IsFinished,
                            FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            IDN = entity.IDN,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                        };

            // Shape expected by a jqGrid-style client: paging counters, elapsed time and the rows.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(Watch),
                rows = query
            };

            return Content(JsonHelper.ToJson(JsonData));

        }



        /// <summary>
        /// 获取数据列表JSON
        /// </summary>
        /// <param name="jqgridparam">jqGrid通用参数对象</param>
        /// <param name="keywords">查询键字</param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords,string PartyUserID)
        {


            Stopwatch Watch = CommonHelper.TimerStart();
            IList<PartyJoin16> list;
            // A given PartyUserID selects that user's records by UserID equality without paging,
            // so jqgridparam keeps the values bound from the request; otherwise a paged lookup
            // runs with the keywords.
            if (!string.IsNullOrEmpty(PartyUserID))
            {
                list = _IPartyJoin16Bll.FindListByPropertyHql(new string[] { "UserID" }, new string[] { PartyUserID }, new string[] { "=" }, "");
            }
            else
            {
                list = _IPartyJoin16Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            }

            // new Guid throws FormatException when PartyUserID is not a GUID. Without a user id, a
            // blank TUser is used, so PartyBranchName comes from a default instance.
            var user = string.IsNullOrEmpty(PartyUserID) ? new Data.TUser() : _ITUserBll.FindEntityByGet(new Guid(PartyUserID));

            var query = from entity in list
                        select new
                        {

                            // new Guid() equals Guid.Empty, so this test matches the one in
                            // ListJsonForGrid.
                            Sys_CreaterName = entity.Sys_Creater == null || entity.Sys_Creater== new Guid() ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            PartyJoin16OID = entity.PartyJoin16OID,
                            UserID = entity.UserID,
                            UserName = entity.UserName,
                            Post = entity.Post,
                            PartyBranch_FK = entity.PartyBranch_FK,
                            PartyBranchName=user.PartyBranchName,
                            IsFinished = entity.IsFinished,
                            FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            IDN = entity.IDN,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                        };

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(Watch),
                rows = query
            };

            return Content(JsonHelper.ToJson(JsonData));

        }

        #endregion

        #region 获取下拉框JSON
        /// <summary>
        /// 获取数据列表JSON
        /// </summary>
        /// <param name="jqgridparam">jqGrid通用参数对象</param>
        /// <param name="keywords">查询键字</param>
        /// <param name="PartyJoin16OID">PartyJoin16OID</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin16OID)
        {
            IList<PartyJoin16> list = new List<PartyJoin16>();
            // A non-empty id narrows the dropdown to the matches from FindListById; a null or
            // empty id falls back to the paged keyword search.
            if (PartyJoin16OID != null && PartyJoin16OID != "")
                list = _IPartyJoin16Bll.FindListById(PartyJoin16OID);
            else
                list = _IPartyJoin16Bll.FindListByForeignKeys(ref jqgridparam, keywords);


            var query = from entity in list
                        select new
                        {
                            // Value carries the record id while Text carries UserID, a GUID, so
                            // the dropdown shows ids rather than names.
                            Value = entity.PartyJoin16OID,
                            UserID = entity.UserID,
                            PartyJoin16OID = entity.PartyJoin16OID,
                            Text = entity.UserID
                        };

            // Returns a bare array with no paging counters, unlike the grid actions.
            return Content(query.ToJson());

        }
        #endregion

        #region 通过号获取实体数据

        /// <summary>
        /// 通过号获取实体数据
        /// </summary>
        // GET: PartyBaseInfoManage/PartyJoin16/EntityJson?KeyValue=id
        // POST:PartyUserID = '@Model.User.UserId',
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue, string PartyUserID)
        {
            PartyJoin16 entity = null;
            // Record source by priority: the first record found for PartyUserID, else the record
            // whose id is KeyValue, else a blank entity for a new form.
            if (!string.IsNullOrEmpty(PartyUserID))
            {
                // Sys_CreateTime is passed to the property search for this lookup, and
                // FirstOrDefault plus ?? give a blank entity when the user has no record.
                entity = _IPartyJoin16Bll.FindListByPropertyHql(new string[] { "UserID" }, new string[] { PartyUserID }, new string[] { "=" }, "Sys_CreateTime").ToList().FirstOrDefault() ?? new PartyJoin16();
            }
            else
            {
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Guid.Parse throws on a malformed KeyValue; nothing here catches it, so the
                    // exception leaves the action.
                    entity = _IPartyJoin16Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity = new PartyJoin16();
                }
            }

            // Fills defaults so the form always gets a complete object. A missing id becomes a
            // fresh Guid.NewGuid on every load, flags default to true, OrderNo to 0 and IDN to the
            // login user's. A missing date becomes DateTime.Now.ToString(), which follows the
            // server culture rather than the fixed format used for stored dates.
            var data = new
            {
                Sys_CreaterName = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PartyJoin16OID = entity.PartyJoin16OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin16OID,
                UserID = entity.UserID == null || entity.UserID == Guid.Empty ? Guid.Empty : entity.UserID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                Post = entity.Post == null ? "" : entity.Post,
                PartyBranch_FK = entity.PartyBranch_FK == null || entity.PartyBranch_FK == Guid.Empty ? Guid.Empty : entity.PartyBranch_FK,
                IsFinished = entity.IsFinished == null ? true : entity.IsFinished,
                FinishTime = entity.FinishTime == null ?  DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString(): entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate == null ?  DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == null || entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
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
            var json = ZalraRen.Utility.JsonHelper.ToJson(data);
            return Content(json);
        }

        #endregion
        
        #region 材料审批表 读取材料信息

        /// <summary>
        /// 读取材料审批表数据及审批意见
        /// </summary>
        // GET: PartyBaseInfoManage/PartyJoin16/EntityJsonMaterialsForm?PartyJoin16OID=id
        public ActionResult EntityJsonMaterialsForm(string PartyJoin16OID)
        {
            PartyJoin16 entity = null;
            // Guid.Parse and Get run outside any try block, so a malformed id raises an exception
            // instead of returning a JsonMessage.
            entity = _IPartyJoin16Bll.Get(Guid.Parse(PartyJoin16OID));

            // The workflow process instance is found by the record id as a string; its first
            // table's first row supplies FlowInstanceId.
            var DataSet = _ITEntityWorkItemBll.GetProcessInstByObjInstance(PartyJoin16OID);
            
            // No instance rows means no flow has started for this record. The reply sets Success
            // true with Code "-2", so callers must test Code and not only Success.
            if (DataSet == null || DataSet.Tables == null || DataSet.Tables[0].Rows.Count == 0)
            {
                string message = "请先启动流程!";
                var jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "-2";
                jsonMessage.Message = message;
                return Content(jsonMessage.ToString());

            }
            var ProceIntId = _ITEntityWorkItemBll.GetProcessInstByObjInstance(PartyJoin16OID).Tables[0].Rows[0]["FlowInstanceId"].ToString();
            string[] strField = new string[] { "proceIntId" };
            string[] strWhere = new string[] { ProceIntId };
            string[] oo = new string[] { "=" };
            // A default JqGridParam is created only because the opinion query takes one by ref;
            // its paging values are not read afterwards.
            JqGridParam jqgridparam = new JqGridParam();
            IList<TEntityWorkItemOpinion> entity2 = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridparam, strField, strWhere, oo);
            // Three slots for opinion, approver and date, each empty until an opinion for its
            // activity is found.
            string ProcessCheckIdea1 = "", ProcessCheckPerson1 = "", ProceeCheckDate1 = "";
            string ProcessCheckIdea2 = "", ProcessCheckPerson2 = "", ProceeCheckDate2 = "";
            string ProcessCheckIdea3 = "", ProcessCheckPerson3 = "", ProceeCheckDate3 = "";
            foreach (var item in entity2)
            {
                // Each activity id fills one slot, 1 to 3; opinions from other activities are
                // ignored. If two opinions share an activity, the later one in list order
                // overwrites the earlier.
                switch (item.ActDefId)
                {
                    case "PartyJoin_Wor5_Act2":
                        ProcessCheckIdea1 = item.Opinion;
                        ProcessCheckPerson1 = item.DomainName;
                        // CreateTime.ToString() uses the server's current culture, unlike the
                        // fixed "yyyy-MM-dd HH:mm:ss" format of the record dates.
                        ProceeCheckDate1 = item.CreateTime.ToString();
                        break;
                    case "PartyJoin_Wor5_Act3":
                        ProcessCheckIdea2 = item.Opinion;
                        ProcessCheckPerson2 = item.DomainName;
                        ProceeCheckDate2 = item.CreateTime.ToString();
                        break;
                    case "PartyJoin_Wor5_Act4":
                        ProcessCheckIdea3 = item.Opinion;
                        ProcessCheckPerson3 = item.DomainName;
                        ProceeCheckDate3 = item.CreateTime.ToString();
                        break;
                }
            }

            // Same defaulting projection as EntityJson, plus the three approval slots.
            var data = new
            {
                Sys_CreaterName = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PartyJoin16OID = entity.PartyJoin16OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin16OID,
                UserID = entity.UserID == null || entity.UserID == Guid.Empty ? Guid.Empty : entity.UserID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                Post = entity.Post == null ? "" : entity.Post,
                PartyBranch_FK = entity.PartyBranch_FK == null || entity.PartyBranch_FK == Guid.Empty ? Guid.Empty : entity.PartyBranch_FK,
                IsFinished = entity.IsFinished == null ? true : entity.IsFinished,
                FinishTime = entity.FinishTime == null ?  DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime == null ?  DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate == null ?  DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == null || entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,


                ProcessCheckIdea1 = ProcessCheckIdea1,
                ProcessCheckPerson1 = ProcessCheckPerson1,
                ProceeCheckDate1 = ProceeCheckDate1,

                ProcessCheckIdea2 = ProcessCheckIdea2,
                ProcessCheckPerson2 = ProcessCheckPerson2,
                ProceeCheckDate2 = ProceeCheckDate2,

                ProcessCheckIdea3 = ProcessCheckIdea3,
                ProcessCheckPerson3 = ProcessCheckPerson3,
                ProceeCheckDate3 = ProceeCheckDate3

            };

            // The serialized data is put inside Message as a string, so the client must parse the
            // reply and then parse Message again.
            var json = ZalraRen.Utility.JsonHelper.ToJson(data);
            var jsonMessage1 = new JsonMessage();
            jsonMessage1.Success = true;
            jsonMessage1.Code = "1";
            jsonMessage1.Message = json;
            return Content(jsonMessage1.ToString());

        }


        /// <summary>
        /// 材料审批表界面
        /// </summary>
        public ActionResult MaterialsForm(string PartyJoin16OID)
        {
            return View();
        }

        #endregion

       
        #region 通用保存数据

        /// <summary>
        /// 通用保存数据
        /// </summary>
        /// <param name="KeyValue">控件中返回的值</param>
        /// <param name="formT">实体对象</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin16 formT)
        {
            try
            {
                PartyJoin16 entity = new PartyJoin16();
                // An empty KeyValue picks the add message; any other value picks the edit message.
                string message = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored record, so fields not copied below, such as
                    // IsTemp, IsChecked, IsValid, DelFlag, OrderNo, EditDate and EditUserId, keep
                    // their stored values. A new entity leaves them at their defaults.
                    entity = _IPartyJoin16Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // The server makes the id here, so an id generated earlier by EntityJson for a
                    // blank form is not used.
                    entity.PartyJoin16OID = Guid.NewGuid();
                }

                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.Post = formT.Post;
                entity.PartyBranch_FK = formT.PartyBranch_FK;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                // IDN is always overwritten with the login user's value, on edit too, whatever the
                // form posted.
                entity.IDN = CurrentLoginUser.IDN;
                // Creation time and creator are set only when adding, so an edit keeps the
                // original stamp.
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

                // One call covers insert and update; the entity's origin, new or loaded, decides
                // which takes place.
                _IPartyJoin16Bll.SaveOrUpdate(entity);

                var jsonData = new JsonMessage();
                jsonData.Success = true;
                jsonData.Code = "1";
                jsonData.Message = message;

                return Content(jsonData.ToString());

            }
            catch (Exception ex)
            {
                // Any failure, such as a malformed KeyValue in Guid.Parse or an error while
                // saving, becomes Code "-1" with the exception text appended.
                var jsonData = new JsonMessage();
                jsonData.Success = false;
                jsonData.Code = "-1";
                jsonData.Message = "操作失败：" + ex.Message;
                return Content(jsonData.ToString());
            }

        }

        #endregion

        #region 通用删除
        /// <summary>
        /// 通用删除
        /// </summary>
        /// <param name="KeyValues">以逗号分隔的主键</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool CanDel = true;
                string message = "删除失败。";
                // A null KeyValues throws here and lands in the catch. An empty string splits into
                // one empty id, which Guid.Parse rejects.
                string[] IdGroup = KeyValues.Split(',');
                //删除之前 判断需不需要判断能不能删除

                foreach (string uu in IdGroup)
                {
                    message = "有被引用的地方，不能删除。";
                }
                if (CanDel == true)
                {
                    foreach (string uu in IdGroup)
                    {
                        // Ids are deleted one by one with no transaction here. If an id fails to
                        // parse partway, the earlier ones are already deleted and the reply is
                        // Code "-1".
                        _IPartyJoin16Bll.Delete(Guid.Parse(uu));
                    }
                    message = "删除成功。";
                }
                JsonMessage JsonMessage = new JsonMessage();
                JsonMessage.Success = true;
                JsonMessage.Code = "1";
                JsonMessage.Message = message;
                return Content(JsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage JsonMessage = new JsonMessage();
                JsonMessage.Success = false;
                JsonMessage.Code = "-1";
                JsonMessage.Message = "操作失败：" + ex.Message;
                return Content(JsonMessage.ToString());
            }
        }
        #endregion

        #region 管理界面 编辑界面
        public ActionResult EditView()
        {
            return View();
        }
        #endregion

        #region WORK6启动
        public ActionResult CheckInformationCompleteAndSave(string PartyJoin16OID, string PartyUserID)
        {
            string message = "";
            // The completeness check works on the record id, while the completion call below takes
            // the member's user id and the acting user's id.
            bool strState = _IPartyJoin16Bll.CheckInformationComplete(PartyJoin16OID);
            // Incomplete materials give Success true with Code "-2", the same convention as the
            // approval-form read.
            if (!strState)
            {
                message = "材料未齐全, 无法启动流程!";
                var jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "-2";
                jsonMessage.Message = message;
                return Content(jsonMessage.ToString());
            }
            else
            {
                // Runs only after the check passes. The success reply carries Code "1" and an
                // empty message, because message is still "".
                _IPartyJoin16Bll.PartyJoin16_Finish(PartyUserID, CurrentUserId.ToString());

                var jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = message;
                return Content(jsonMessage.ToString());
            }
        }
        #endregion

    }

}
