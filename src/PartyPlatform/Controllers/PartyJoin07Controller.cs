/*
 * Serves JSON to a jqGrid-based front end for PartyJoin07 records: paged grid lists, a value/text
 * list for drop-downs, single records for an edit form and a print form, a create-or-edit submit,
 * a comma-separated delete, and a lookup that builds developer details from the user, PartyJoin01
 * and PartyJoin05 services. Every action reads through the injected Bll properties and the
 * inherited _ITUserBll, CurrentLoginUser and CurrentUserId, then serializes an anonymous object
 * with JsonHelper.ToJson and returns it as raw content. SubmitForm returns the saved record's id
 * in its message. EntityJsonForPrint reads workflow opinions for the record and writes the
 * matching ones back into it before answering, so a print request also updates stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Data.SqlClient;
using System.Web.UI;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Each action returns Content rather than Json, so the client receives the string JsonHelper
    /// produces and must parse it itself; the writes also go through JsonMessage.ToString() rather
    /// than through a serializer here.
    /// </summary>
    public class PartyJoin07Controller : PublicController
    {
        #region 自动生成,不允许修改
        /// <summary>
        /// The service properties are public and settable, and nothing in this class assigns them,
        /// so they must be filled before any action runs or the first call on them throws
        /// NullReferenceException.
        /// </summary>
        public IPartyJoin07Bll _IPartyJoin07Bll { get; set; }
        /// <summary>
        /// Read only by GetDeveloperInfo, which takes the first apply record found for the user and
        /// uses its creation time as the apply date.
        /// </summary>
        public IPartyJoin01Bll _IPartyJoin01Bll { get; set; }//申请
        /// <summary>
        /// Read only by GetDeveloperInfo, which loads the PartyJoin05 row through the user map
        /// entry with order number 5.
        /// </summary>
        public IPartyJoin05Bll _IPartyJoin05Bll { get; set; }//发展
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        /// <summary>
        /// Maps a user key and an order number to a business entity id; GetDeveloperInfo asks it
        /// for order 5 and treats a null result as "no PartyJoin05 record".
        /// </summary>
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }
        /// <summary>
        /// Used only by EntityJsonForPrint to find the workflow instance tied to the record id.
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        /// <summary>
        /// Used only by EntityJsonForPrint to fetch every opinion of that workflow instance.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }



        /// <summary>
        /// jqgridparam is passed by ref so FindListByForeignKeys can fill total, page and records,
        /// which are read only after the call returns; reading them earlier would give the
        /// request's values, not the query's.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin07OID)
        {

            // costtime is taken when the anonymous object is built, but rows is a deferred LINQ
            // query that only runs while JsonHelper serializes it, so the time covers the Bll
            // query and not the row projection or the per-row user lookups.
            var watch = CommonHelper.TimerStart();
            IList<PartyJoin07> listT = _IPartyJoin07Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Nullable dates become "" when null and otherwise a 24-hour "yyyy-MM-dd HH:mm:ss"
            // string with invariant culture, so the output does not depend on the server's
            // regional settings; non-date fields are passed through unchanged, including nulls.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in listT
                       select new
                       {
                           // One _ITUserBll lookup runs per row whose creator is not Guid.Empty,
                           // so a page of 20 rows can cost 20 extra calls; an empty creator gives
                           // "" without a lookup.
                           Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           PartyJoin07OID = entity.PartyJoin07OID,
                           UserID = entity.UserID,
                           UserName = entity.UserName,
                           Gender = entity.Gender,
                           CalendarBirth = entity.CalendarBirth == null ? "" : Convert.ToDateTime(entity.CalendarBirth).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Edication = entity.Edication,
                           JoinWorkTime = entity.JoinWorkTime == null ? "" : Convert.ToDateTime(entity.JoinWorkTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           JoinYouthLeagueTime = entity.JoinYouthLeagueTime == null ? "" : Convert.ToDateTime(entity.JoinYouthLeagueTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           ApplyJoinPartyTime = entity.ApplyJoinPartyTime == null ? "" : Convert.ToDateTime(entity.ApplyJoinPartyTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Post = entity.Post,
                           PartyActivistsTime = entity.PartyActivistsTime == null ? "" : Convert.ToDateTime(entity.PartyActivistsTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TrainStartDate = entity.TrainStartDate == null ? "" : Convert.ToDateTime(entity.TrainStartDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TrainFinishDate = entity.TrainFinishDate == null ? "" : Convert.ToDateTime(entity.TrainFinishDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TrainDay = entity.TrainDay,
                           TrainAdd = entity.TrainAdd,
                           TrainType = entity.TrainType,
                           TrainOrgUnit = entity.TrainOrgUnit,
                           TrainContent = entity.TrainContent,
                           TrainCheckResult = entity.TrainCheckResult,
                           PersonalSummary = entity.PersonalSummary,
                           PersonalSummaryTime = entity.PersonalSummaryTime == null ? "" : Convert.ToDateTime(entity.PersonalSummaryTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PartyOpinion = entity.PartyOpinion,
                           PartyPersonID = entity.PartyPersonID,
                           PartyPersonName = entity.PartyPersonName,
                           PartyOpinionTime = entity.PartyOpinionTime == null ? "" : Convert.ToDateTime(entity.PartyOpinionTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           IsFinished = entity.IsFinished,
                           FinishTime = entity.FinishTime == null ? "" : Convert.ToDateTime(entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : Convert.ToDateTime(entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : Convert.ToDateTime(entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                       }
            };
            // The JSON has the jqGrid paging fields total, page and records at the top level and
            // the records under rows.
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// Same response shape and row projection as ListJsonForGrid; only the data source differs,
        /// so a change to one projection has to be copied to the other to keep the grids
        /// consistent.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin07OID)
        {

            var watch = CommonHelper.TimerStart();
            // FindSelfUnstartInfo also fills the paging fields of jqgridparam through ref, which
            // the JSON reads afterwards.
            IList<PartyJoin07> listT = _IPartyJoin07Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in listT
                       select new
                       {
                           // As in ListJsonForGrid, a non-empty creator triggers a user lookup for
                           // each row during serialization.
                           Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           PartyJoin07OID = entity.PartyJoin07OID,
                           UserID = entity.UserID,
                           UserName = entity.UserName,
                           Gender = entity.Gender,
                           CalendarBirth = entity.CalendarBirth == null ? "" : Convert.ToDateTime(entity.CalendarBirth).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Edication = entity.Edication,
                           JoinWorkTime = entity.JoinWorkTime == null ? "" : Convert.ToDateTime(entity.JoinWorkTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           JoinYouthLeagueTime = entity.JoinYouthLeagueTime == null ? "" : Convert.ToDateTime(entity.JoinYouthLeagueTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           ApplyJoinPartyTime = entity.ApplyJoinPartyTime == null ? "" : Convert.ToDateTime(entity.ApplyJoinPartyTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Post = entity.Post,
                           PartyActivistsTime = entity.PartyActivistsTime == null ? "" : Convert.ToDateTime(entity.PartyActivistsTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TrainStartDate = entity.TrainStartDate == null ? "" : Convert.ToDateTime(entity.TrainStartDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TrainFinishDate = entity.TrainFinishDate == null ? "" : Convert.ToDateTime(entity.TrainFinishDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TrainDay = entity.TrainDay,
                           TrainAdd = entity.TrainAdd,
                           TrainType = entity.TrainType,
                           TrainOrgUnit = entity.TrainOrgUnit,
                           TrainContent = entity.TrainContent,
                           TrainCheckResult = entity.TrainCheckResult,
                           PersonalSummary = entity.PersonalSummary,
                           PersonalSummaryTime = entity.PersonalSummaryTime == null ? "" : Convert.ToDateTime(entity.PersonalSummaryTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PartyOpinion = entity.PartyOpinion,
                           PartyPersonID = entity.PartyPersonID,
                           PartyPersonName = entity.PartyPersonName,
                           PartyOpinionTime = entity.PartyOpinionTime == null ? "" : Convert.ToDateTime(entity.PartyOpinionTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           IsFinished = entity.IsFinished,
                           FinishTime = entity.FinishTime == null ? "" : Convert.ToDateTime(entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : Convert.ToDateTime(entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : Convert.ToDateTime(entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                       }
            };
            // Serialization here is what actually enumerates listT and runs the projection above.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Returns a flat array for drop-downs; with an id it returns whatever FindListById yields
        /// for that id, otherwise the paged, keyword-filtered list.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin07OID)
        {
            // The empty list is replaced in both branches below, so it only fixes the declared
            // type.
            IList<PartyJoin07> listT = new List<PartyJoin07>();
            // Both null and "" fall to the paged query; a string of spaces counts as an id and
            // goes to FindListById.
            if (PartyJoin07OID != null && PartyJoin07OID != "")
                listT = _IPartyJoin07Bll.FindListById(PartyJoin07OID);
            else
                listT = _IPartyJoin07Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item carries both the named fields and a Value/Text pair for the control; Text
            // is the UserID Guid, not a user name.
            var JsonData = from entity in listT
                           select new
                           {
                               PartyJoin07OID = entity.PartyJoin07OID,
                               UserID = entity.UserID,
                               Value = entity.PartyJoin07OID,
                               Text = entity.UserID

                           };
            // No paging fields are returned here, even when the paged branch ran.
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so markup in
        /// posted values is not rejected before the action runs.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // An empty or null KeyValue yields a fresh PartyJoin07 so the form can open blank; a
            // KeyValue that is not a Guid makes Guid.Parse throw FormatException, which nothing
            // here catches.
            PartyJoin07 entityT = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entityT = _IPartyJoin07Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entityT = new PartyJoin07();
            }
            // Fills every field for the form: null text becomes "", null numbers become 0, null
            // booleans become true, and IDN falls back to the logged-in user's IDN. A null date
            // becomes DateTime.Now.ToString() in the server's current culture, while a stored date
            // uses the invariant "yyyy-MM-dd HH:mm:ss" format, so the two can differ in layout. A
            // record without an id gets a new Guid each call, so two loads of a blank form show
            // different ids.
            var JsonData = new
            {

                Sys_CreaterName = entityT.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entityT.Sys_Creater).UserName,
                PartyJoin07OID = entityT.PartyJoin07OID == Guid.Empty ? Guid.NewGuid() : entityT.PartyJoin07OID,
                UserID = (entityT.UserID == Guid.Empty) ? Guid.Empty : entityT.UserID,
                UserName = (entityT.UserName == null) ? "" : entityT.UserName,
                Gender = (entityT.Gender == null) ? true : entityT.Gender,
                CalendarBirth = (entityT.CalendarBirth == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.CalendarBirth).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Edication = (entityT.Edication == null) ? "" : entityT.Edication,
                JoinWorkTime = (entityT.JoinWorkTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.JoinWorkTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JoinYouthLeagueTime = (entityT.JoinYouthLeagueTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.JoinYouthLeagueTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                ApplyJoinPartyTime = (entityT.ApplyJoinPartyTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.ApplyJoinPartyTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Post = (entityT.Post == null) ? "" : entityT.Post,
                PartyActivistsTime = (entityT.PartyActivistsTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.PartyActivistsTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TrainStartDate = (entityT.TrainStartDate == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.TrainStartDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TrainFinishDate = (entityT.TrainFinishDate == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.TrainFinishDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TrainDay = (entityT.TrainDay == null) ? 0 : entityT.TrainDay,
                TrainAdd = (entityT.TrainAdd == null) ? "" : entityT.TrainAdd,
                TrainType = (entityT.TrainType == null) ? "" : entityT.TrainType,
                TrainOrgUnit = (entityT.TrainOrgUnit == null) ? "" : entityT.TrainOrgUnit,
                TrainContent = (entityT.TrainContent == null) ? "" : entityT.TrainContent,
                TrainCheckResult = (entityT.TrainCheckResult == null) ? "" : entityT.TrainCheckResult,
                PersonalSummary = (entityT.PersonalSummary == null) ? "" : entityT.PersonalSummary,
                PersonalSummaryTime = (entityT.PersonalSummaryTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.PersonalSummaryTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PartyOpinion = (entityT.PartyOpinion == null) ? "" : entityT.PartyOpinion,
                PartyPersonID = (entityT.PartyPersonID == Guid.Empty) ? Guid.Empty : entityT.PartyPersonID,
                PartyPersonName = (entityT.PartyPersonName == null) ? "" : entityT.PartyPersonName,
                PartyOpinionTime = (entityT.PartyOpinionTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.PartyOpinionTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IsFinished = (entityT.IsFinished == null) ? true : entityT.IsFinished,
                FinishTime = (entityT.FinishTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Status = (entityT.Status == null) ? "" : entityT.Status,
                IDN = (entityT.IDN == null) ? CurrentLoginUser.IDN : entityT.IDN,
                StartFlowFlag = (entityT.StartFlowFlag == null) ? true : entityT.StartFlowFlag,
                IsFlowEnd = (entityT.IsFlowEnd == null) ? true : entityT.IsFlowEnd,
                Sys_CreateTime = (entityT.Sys_CreateTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entityT.Sys_Creater == Guid.Empty ? Guid.Empty : entityT.Sys_Creater,
                EditDate = entityT.EditDate == null ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entityT.EditUserId == Guid.Empty ? Guid.Empty : entityT.EditUserId,
                IsTemp = entityT.IsTemp == null ? true : entityT.IsTemp,
                IsChecked = entityT.IsChecked == null ? true : entityT.IsChecked,
                IsValid = entityT.IsValid == null ? true : entityT.IsValid,
                DelFlag = entityT.DelFlag == null ? true : entityT.DelFlag,
                OrderNo = entityT.OrderNo == null ? 0 : entityT.OrderNo,
                Backup1 = (entityT.Backup1 == null) ? "" : entityT.Backup1,
                Backup2 = (entityT.Backup2 == null) ? "" : entityT.Backup2,
                Backup3 = (entityT.Backup3 == null) ? "" : entityT.Backup3,
                Backup4 = (entityT.Backup4 == null) ? "" : entityT.Backup4,
                Backup5 = (entityT.Backup5 == null) ? "" : entityT.Backup5,
            };
            // Serialized the same way as the list actions and returned as raw content.
            string strJson = JsonHelper.ToJson(JsonData);
            return Content(strJson);
        }
        /// <summary>
        /// 提供打印json
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            // Same loading rule as EntityJson: empty key gives a new entity, a malformed key
            // throws from Guid.Parse.
            PartyJoin07 entityT = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entityT = _IPartyJoin07Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entityT = new PartyJoin07();
            }
            //流程id
            var procTable = _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue).Tables[0];
            // Only the first row's FlowInstanceId is used; no rows gives "", which later skips the
            // opinion query entirely.
            string proceIntId = procTable.Rows.Count > 0 ? procTable.Rows[0]["FlowInstanceId"].ToString() : "";
            //根据流程Id查询申请书拼接审核意见， act2 act3
            string[] fieldNames = new string[] { "proceIntId" };
            // The three arrays line up by index: property proceIntId, compared with "=", against
            // the instance id found above.
            string[] fieldValues = new string[] { proceIntId };
            string[] relation2 = new string[] { "=" };
            // A fresh JqGridParam is passed by ref only because the Bll signature requires it; its
            // paging values are not read afterwards.
            JqGridParam jqgridparam = new JqGridParam();
            IList<TEntityWorkItemOpinion> entityTList;
            // With no workflow instance the list is empty, so the loop below does nothing and the
            // record is not saved.
            entityTList = proceIntId == "" ? new List<TEntityWorkItemOpinion>() : _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridparam, fieldNames, fieldValues, relation2);
            string actDefId2 = "";
            string domainName2 = "";
            string createTime2 = "";
            string actDefId3 = "";
            string domainName3 = "";
            string createTime3 = "";
            // Each opinion from activity Act2 is copied into PersonalSummary and its time, each
            // from Act3 into PartyOpinion and its time, and the entity is saved after every match;
            // if one activity has several opinions, the last one in list order is what remains
            // stored and printed.
            foreach (TEntityWorkItemOpinion itemOp in entityTList)
            {
                // Opinions whose ActDefId matches neither case are ignored.
                switch (itemOp.ActDefId)
                {
                    //个人小结
                    case "PartyJoin_Wor4_Act2":
                        actDefId2 = itemOp.Opinion;
                        domainName2 = itemOp.DomainName;
                        createTime2 = itemOp.CreateTime.ToString();
                        // Writing the opinion into the entity before the JSON is built is what
                        // makes the printed summary and its date come from the workflow rather
                        // than from the form.
                        entityT.PersonalSummary = itemOp.Opinion;
                        entityT.PersonalSummaryTime = itemOp.CreateTime;
                        // The save happens inside the loop, so a record with both opinions is
                        // written twice in one request.
                        _IPartyJoin07Bll.SaveOrUpdate(entityT);
                        break;
                    case "PartyJoin_Wor4_Act3":
                        actDefId3 = itemOp.Opinion;
                        domainName3 = itemOp.DomainName;
                        createTime3 = itemOp.CreateTime.ToString();
                        // Same pattern as the Act2 case, for the party opinion text and its time.
                        entityT.PartyOpinion = itemOp.Opinion;
                        entityT.PartyOpinionTime = itemOp.CreateTime;
                        _IPartyJoin07Bll.SaveOrUpdate(entityT);
                        break;
                    default:
                        break;
                }
            }

            // Same defaults as EntityJson, with two print-oriented differences: Gender true
            // becomes "男" and anything else, including null, becomes "女"; and stored dates are cut
            // to "yyyy-MM-dd", while null dates still become the full DateTime.Now.ToString()
            // text.
            var JsonData = new
            {

                Sys_CreaterName = entityT.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entityT.Sys_Creater).UserName,
                PartyJoin07OID = entityT.PartyJoin07OID == Guid.Empty ? Guid.NewGuid() : entityT.PartyJoin07OID,
                UserID = (entityT.UserID == Guid.Empty) ? Guid.Empty : entityT.UserID,
                UserName = (entityT.UserName == null) ? "" : entityT.UserName,
                Gender = (entityT.Gender == true) ? "男" : "女",
                CalendarBirth = (entityT.CalendarBirth == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.CalendarBirth).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Edication = (entityT.Edication == null) ? "" : entityT.Edication,
                JoinWorkTime = (entityT.JoinWorkTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.JoinWorkTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JoinYouthLeagueTime = (entityT.JoinYouthLeagueTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.JoinYouthLeagueTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                ApplyJoinPartyTime = (entityT.ApplyJoinPartyTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.ApplyJoinPartyTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Post = (entityT.Post == null) ? "" : entityT.Post,
                PartyActivistsTime = (entityT.PartyActivistsTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.PartyActivistsTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TrainStartDate = (entityT.TrainStartDate == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.TrainStartDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TrainFinishDate = (entityT.TrainFinishDate == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.TrainFinishDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TrainDay = (entityT.TrainDay == null) ? 0 : entityT.TrainDay,
                TrainAdd = (entityT.TrainAdd == null) ? "" : entityT.TrainAdd,
                TrainType = (entityT.TrainType == null) ? "" : entityT.TrainType,
                TrainOrgUnit = (entityT.TrainOrgUnit == null) ? "" : entityT.TrainOrgUnit,
                TrainContent = (entityT.TrainContent == null) ? "" : entityT.TrainContent,
                TrainCheckResult = (entityT.TrainCheckResult == null) ? "" : entityT.TrainCheckResult,
                PersonalSummary = (entityT.PersonalSummary == null) ? "" : entityT.PersonalSummary,
                PersonalSummaryTime = (entityT.PersonalSummaryTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.PersonalSummaryTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PartyOpinion = (entityT.PartyOpinion == null) ? "" : entityT.PartyOpinion,
                PartyPersonID = (entityT.PartyPersonID == Guid.Empty) ? Guid.Empty : entityT.PartyPersonID,
                PartyPersonName = (entityT.PartyPersonName == null) ? "" : entityT.PartyPersonName,
                PartyOpinionTime = (entityT.PartyOpinionTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.PartyOpinionTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IsFinished = (entityT.IsFinished == null) ? true : entityT.IsFinished,
                FinishTime = (entityT.FinishTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.FinishTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Status = (entityT.Status == null) ? "" : entityT.Status,
                IDN = (entityT.IDN == null) ? CurrentLoginUser.IDN : entityT.IDN,
                StartFlowFlag = (entityT.StartFlowFlag == null) ? true : entityT.StartFlowFlag,
                IsFlowEnd = (entityT.IsFlowEnd == null) ? true : entityT.IsFlowEnd,
                Sys_CreateTime = (entityT.Sys_CreateTime == null) ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.Sys_CreateTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entityT.Sys_Creater == Guid.Empty ? Guid.Empty : entityT.Sys_Creater,
                EditDate = entityT.EditDate == null ? System.DateTime.Now.ToString() : Convert.ToDateTime(entityT.EditDate).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entityT.EditUserId == Guid.Empty ? Guid.Empty : entityT.EditUserId,
                IsTemp = entityT.IsTemp == null ? true : entityT.IsTemp,
                IsChecked = entityT.IsChecked == null ? true : entityT.IsChecked,
                IsValid = entityT.IsValid == null ? true : entityT.IsValid,
                DelFlag = entityT.DelFlag == null ? true : entityT.DelFlag,
                OrderNo = entityT.OrderNo == null ? 0 : entityT.OrderNo,
                Backup1 = (entityT.Backup1 == null) ? "" : entityT.Backup1,
                Backup2 = (entityT.Backup2 == null) ? "" : entityT.Backup2,
                Backup3 = (entityT.Backup3 == null) ? "" : entityT.Backup3,
                Backup4 = (entityT.Backup4 == null) ? "" : entityT.Backup4,
                Backup5 = (entityT.Backup5 == null) ? "" : entityT.Backup5,
            };
            // The returned values reflect the opinions copied in by the loop above.
            string strJson = JsonHelper.ToJson(JsonData);
            return Content(strJson);
        }
        /// <summary>
        /// Handles both create (empty KeyValue) and edit (KeyValue is the record's Guid); any
        /// exception, including FormatException from a bad key, is turned into a failure message
        /// instead of an error page.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin07 formT)
        {
            try
            {
                // On edit this new object is replaced by the loaded record, so only the create
                // path keeps it.
                PartyJoin07 entityT = new PartyJoin07();
                string reStr = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored record, so fields not assigned below, such as
                    // EditDate and EditUserId, keep their stored values.
                    entityT = _IPartyJoin07Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // The id is generated here, before saving, so SaveOrUpdate receives a record
                    // that already has its key and the same value can be returned to the client.
                    entityT.PartyJoin07OID = Guid.NewGuid();
                }
                //表单，直接前台传过来
                entityT.UserID = formT.UserID;
                //第二中方法:从user表中关联
                entityT.UserName = (formT.UserID == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(formT.UserID).UserName;
                // From here every form field is copied as posted; a field the client omits arrives
                // with the value a newly constructed PartyJoin07 holds and overwrites the stored
                // value. UserName above is looked up from UserID rather than taken from the form,
                // and an empty UserID gives "".
                entityT.Gender = formT.Gender;
                entityT.CalendarBirth = formT.CalendarBirth;
                entityT.Edication = formT.Edication;
                entityT.JoinWorkTime = formT.JoinWorkTime;
                entityT.JoinYouthLeagueTime = formT.JoinYouthLeagueTime;
                entityT.ApplyJoinPartyTime = formT.ApplyJoinPartyTime;
                entityT.Post = formT.Post;
                entityT.PartyActivistsTime = formT.PartyActivistsTime;
                entityT.TrainStartDate = formT.TrainStartDate;
                entityT.TrainFinishDate = formT.TrainFinishDate;
                entityT.TrainDay = formT.TrainDay;
                entityT.TrainAdd = formT.TrainAdd;
                entityT.TrainType = formT.TrainType;
                entityT.TrainOrgUnit = formT.TrainOrgUnit;
                entityT.TrainContent = formT.TrainContent;
                entityT.TrainCheckResult = formT.TrainCheckResult;
                entityT.PersonalSummary = formT.PersonalSummary;
                entityT.PersonalSummaryTime = formT.PersonalSummaryTime;
                entityT.PartyOpinion = formT.PartyOpinion;
                entityT.PartyPersonID = formT.PartyPersonID;
                entityT.PartyPersonName = formT.PartyPersonName;
                entityT.PartyOpinionTime = formT.PartyOpinionTime;
                entityT.IsFinished = formT.IsFinished;
                entityT.FinishTime = formT.FinishTime;
                entityT.Status = formT.Status;
                // IDN is always reset to the logged-in user's IDN, on edit as well as create, so
                // saving someone else's record changes its IDN to the editor's.
                entityT.IDN = CurrentLoginUser.IDN;
                // Only a new record gets the flow flags set to false and the creation time and
                // creator stamped; an edit keeps whatever those fields held when loaded,
                // regardless of the form.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entityT.StartFlowFlag = false;
                    entityT.IsFlowEnd = false;
                    entityT.Sys_CreateTime = DateTime.Now;
                    entityT.Sys_Creater = CurrentUserId;
                }
                entityT.Backup1 = formT.Backup1;
                entityT.Backup2 = formT.Backup2;
                entityT.Backup3 = formT.Backup3;
                entityT.Backup4 = formT.Backup4;
                entityT.Backup5 = formT.Backup5;
                // One SaveOrUpdate call covers both paths; the Bll decides between insert and
                // update.
                _IPartyJoin07Bll.SaveOrUpdate(entityT);

                // On success Message is the record's id, not a text message, so callers read the
                // id from it.
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = entityT.PartyJoin07OID.ToString() };
                return Content(jsonMessage.ToString());
            }
            catch (Exception e)
            {
                // Code "-1" with Success false marks failure; the exception text is appended to
                // the prefix "操作失败：".
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// KeyValues is a comma-separated list of record Guids; a null value throws inside the try
        /// and is reported as a failure.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool flag = true;
                string reStr = "删除失败。";
                // Split keeps empty entries, so a trailing comma or ",," yields "" and Guid.Parse
                // throws on it.
                string[] idList = KeyValues.Split(',');
                foreach (string ids in idList)
                {
                    reStr = "有被引用的地方，不能删除。";
                }
                if (flag)
                {
                    // Records are deleted one at a time in list order; if one id fails to parse or
                    // delete, the ids before it are already gone while the response reports
                    // failure.
                    foreach (string ids in idList)
                    {
                        _IPartyJoin07Bll.Delete(Guid.Parse(ids));
                    }
                    reStr = "删除成功。";
                }
                // A full pass reports Success true with "删除成功。".
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = reStr };
                return Content(jsonMessage.ToString());
            }
            catch (Exception e)
            {
                // Failure reuses the same code and prefix as SubmitForm.
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsonMessage.ToString());
            }

        }

        //读取发展对象的个人信息
        public ActionResult GetDeveloperInfo(string KeyValue)
        {
            // An empty KeyValue means the logged-in user; otherwise KeyValue must be a user Guid
            // or Guid.Parse throws, and nothing here catches it.
            TUser entityT = new TUser();
            // The same user key, as a string, drives the apply and user-map lookups below.
            string userKey = KeyValue.IsNullOrEmpty() ? CurrentUserId.ToString() : KeyValue;
            entityT = _ITUserBll.FindEntityByGet(KeyValue.IsNullOrEmpty() ? CurrentUserId : Guid.Parse(KeyValue));

            PartyJoin01 entityT2 = new PartyJoin01();
            // FirstOrDefault gives null when the user has no apply record, which the JSON handles
            // by returning an empty apply date.
            entityT2 = _IPartyJoin01Bll.FindPartyApplyByUserID(userKey).FirstOrDefault();

            PartyJoin05 entityT5 = new PartyJoin05();
            // Order number 5 selects the user's PartyJoin05 entry from the map; with no map entry
            // entityT5 stays null and no PartyJoin05 lookup is made.
            var userMap5 = _IPartyJoin_UserMapBll.GetUserMapByOrderNo(userKey, 5);
            entityT5 = userMap5 == null ? null : _IPartyJoin05Bll.FindEntityByGet(userMap5.BusiEntityId);

            // Personal fields come from the user record with null or empty text turned into "",
            // and Age is 0 without a birth date. JoinYouthLeagueTime comes from the PartyJoin05
            // record, PartyActivistsTime is that record's creation time, and ApplyJoinPartyTime is
            // the apply record's creation time; each is "" when its source record or date is
            // missing. All dates use invariant "yyyy-MM-dd".
            var JsonData = new
            {
                Gender = entityT.Gender.IsNullOrEmpty() ? "" : entityT.Gender,
                Peoples = entityT.Peoples.IsNullOrEmpty() ? "" : entityT.Peoples,
                NativePlace = entityT.NativePlace.IsNullOrEmpty() ? "" : entityT.NativePlace,
                Age = entityT.CalendarBirth == null ? 0 : _ITUserBll.GetAgeByBirthdate(Convert.ToDateTime(entityT.CalendarBirth)),
                CalendarBirth = entityT.CalendarBirth == null ? "" : Convert.ToDateTime(entityT.CalendarBirth).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JoinWorkTime = entityT.JoinWorkTime == null ? "" : Convert.ToDateTime(entityT.JoinWorkTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JoinCompanyTime = entityT.JoinCompanyTime == null ? "" : Convert.ToDateTime(entityT.JoinCompanyTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Post = entityT.Post.IsNullOrEmpty() ? "" : entityT.Post,
                DeptID = !entityT.DeptID.IsEmptyGuid() ? entityT.DeptID : new Guid(),
                DeptName = entityT.DeptName.IsNullOrEmpty() ? "" : entityT.DeptName,
                EduBackground = entityT.EduBackground.IsNullOrEmpty() ? "" : entityT.EduBackground,
                JoinYouthLeagueTime = (entityT5 == null || entityT5.JoinYouthLeagueTime == null) ? "" : entityT5.JoinYouthLeagueTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PartyActivistsTime = (entityT5 == null || entityT5.Sys_CreateTime == null) ? "" : entityT5.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                ApplyJoinPartyTime = (entityT2 == null || entityT2.Sys_CreateTime == null) ? "" : entityT2.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo)
            };
            // Serialized and returned as raw content like the other read actions.
            string strJson = JsonHelper.ToJson(JsonData);
            return Content(strJson);

        }

        /// <summary>
        /// 培训记录打印
        /// </summary>
        /// <returns></returns>
        public ActionResult TrainPrintTable()
        {

            // Returns the default view with no model, so anything the page shows has to come from
            // other requests.
            return View();

        }
        #endregion
    }
}
