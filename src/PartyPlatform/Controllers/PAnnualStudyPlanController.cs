/*
 * Serves annual study plans to a web front end as JSON: grid listings, a dropdown list, a
 * single-record form payload, and save and delete actions that answer with a success or failure
 * message. Listings come from the annual-plan service and are flattened into anonymous rows, with
 * the creator's user name looked up for each row. Saving a new plan reads its year from Backup1,
 * stores that year's first and last day as the plan span, and then writes twelve monthly plans
 * linked to it. Edits and deletes first check that the record belongs to the current user and
 * company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Data;
using System.Linq.Expressions;
using ZalraRen.Service;
using System.Diagnostics;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// MVC controller whose actions all return raw JSON text through Content rather than views. The
    /// service properties are set from outside, since no constructor assigns them.
    /// </summary>
    public class PAnnualStudyPlanController : PublicController
    {
        /// <summary> 年度学习计划表表服务接口</summary>
        public IPAnnualStudyPlanBll _IPAnnualStudyPlanBll { get; set; }

        /// <summary> 组织表服务接口</summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary> 月份学习计划表表服务接口</summary>
        public IPMonthlyStudyPlanBll _IPMonthlyStudyPlanBll { get; set; }

        /// <summary>
        /// 得到年度学习计划Json格式
        /// </summary>
        /// <param name="jqgridparam">jqGrid参数</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pAnnualStudyPlanOID)
        {
            // The stopwatch is started before the query and stopped while building the response,
            // so costtime covers the lookup and the projection.
            Stopwatch clock = CommonHelper.TimerStart();
            IList<PAnnualStudyPlan> list = new List<PAnnualStudyPlan>();
            // The three arrays are matched by position: creator equals the current user, PlanName
            // matched with " like " against keywords, and CompanyID equals the user's company. The
            // rows are therefore limited to plans the current user created in their own company.
            string[] propertyNames = { PAnnualStudyPlan.PropertyNameSys_Creater, PAnnualStudyPlan.PropertyNamePlanName, PAnnualStudyPlan.PropertyNameCompanyID };
            string[] propertyValues = { CurrentUserId.ToString(), keywords, CurrentLoginUser.CompanyID.ToString() };
            string[] oparate = { "=", " like ", "=" };
            // The grid parameter is not passed to this query, so paging is not applied here, and
            // the whole filtered list is returned.
            list = _IPAnnualStudyPlanBll.FindListByPropertyHql(propertyNames, propertyValues, oparate, "");
            // Each row with a non-empty creator costs one user lookup to fill Sys_CreaterName, so
            // a list of 50 plans can mean up to 50 extra calls. Dates are written as "yyyy-MM-dd"
            // with invariant culture, or "" when null.
            var query = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PAnnualStudyPlanOID = entity.PAnnualStudyPlanOID,
                PlanName = entity.PlanName,
                GeneralPartyBranch = entity.GeneralPartyBranch,
                GeneralPartyBranchID = entity.GeneralPartyBranchID,
                PartyBranch = entity.PartyBranch,
                PartyBranchID = entity.PartyBranchID,
                PlanContent = entity.PlanContent,
                PersonInCharge = entity.PersonInCharge,
                PersonInChargeID = entity.PersonInChargeID,
                StudyStyle = entity.StudyStyle,
                Participants = entity.Participants,
                PMeeting_FK = entity.PMeeting_FK,
                MeetingName = entity.MeetingName,
                EntityType = entity.EntityType,
                PlanType = entity.PlanType,
                PlanStartDate = entity.PlanStartDate == null ? "" : entity.PlanStartDate.Value.ToString("yyyy-MM-dd",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanEndDate = entity.PlanEndDate == null ? "" : entity.PlanEndDate.Value.ToString("yyyy-MM-dd",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd",System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            // total, page and records are echoed from the incoming grid parameter unchanged,
            // because nothing in this action writes to it.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(clock),
                rows = query
            };
            // The anonymous object is serialised by JsonHelper, so its property names are the
            // field names the grid reads.
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// 得到本人年度学习计划Json格式
        /// </summary>
        /// <param name="jqgridparam">jqGrid参数</param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pAnnualStudyPlanOID)
        {
            // Same timing pattern as the full listing: costtime spans the service call and the row
            // projection.
            Stopwatch clock = CommonHelper.TimerStart();
            // The grid parameter is passed by ref, so any total, page or records values the
            // service writes come back in the response below. The keywords string is handed over
            // as is.
            IList<PAnnualStudyPlan> list = _IPAnnualStudyPlanBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Same row shape as ListJsonForGrid, but dates carry the time as well ("yyyy-MM-dd
            // HH:mm:ss"). A client reading both listings should not expect identical date strings.
            var query = list.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PAnnualStudyPlanOID = entity.PAnnualStudyPlanOID,
                PlanName = entity.PlanName,
                GeneralPartyBranch = entity.GeneralPartyBranch,
                GeneralPartyBranchID = entity.GeneralPartyBranchID,
                PartyBranch = entity.PartyBranch,
                PartyBranchID = entity.PartyBranchID,
                PlanContent = entity.PlanContent,
                PersonInCharge = entity.PersonInCharge,
                PersonInChargeID = entity.PersonInChargeID,
                StudyStyle = entity.StudyStyle,
                Participants = entity.Participants,
                PMeeting_FK = entity.PMeeting_FK,
                MeetingName = entity.MeetingName,
                EntityType = entity.EntityType,
                PlanType = entity.PlanType,
                PlanStartDate = entity.PlanStartDate == null ? "" : entity.PlanStartDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanEndDate = entity.PlanEndDate == null ? "" : entity.PlanEndDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            // Unlike the full listing, these paging values reflect whatever FindSelfUnstartInfo
            // left in the ref parameter.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(clock),
                rows = query
            };
            // Serialised with the same helper and envelope as the other grid action, so the client
            // can handle both alike.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 得到JSON格式(用于Ddl)
        /// </summary>
        /// <param name="jqgridparam">jqGrid参数</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PAnnualStudyPlanOID)
        {
            // 获取数据实体列表           
            IList<PAnnualStudyPlan> list = new List<PAnnualStudyPlan>();
            // A non-null, non-empty id selects the by-id lookup. Otherwise the keyword search runs
            // with the grid parameter by ref, and keywords are ignored when an id is given.
            if (PAnnualStudyPlanOID != null && PAnnualStudyPlanOID != "")
                list = _IPAnnualStudyPlanBll.FindListById(PAnnualStudyPlanOID);
            else
                list = _IPAnnualStudyPlanBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Projects each plan into a dropdown item: the plan name is the visible text and the
            // plan id is the value.
            var query = from entity in list
                        select new
                        {
                            // rel repeats the id and data repeats the name, so a client can read
                            // either pair.
                            Text = entity.PlanName,
                            Value = entity.PAnnualStudyPlanOID,
                            rel = entity.PAnnualStudyPlanOID,
                            data = entity.PlanName,// 用于扩展属性

                        };
            // Returns a bare JSON array, with no paging envelope or timing, unlike the grid
            // actions.
            return Content(JsonHelper.ToJson(query));
        }
        /// <summary>
        /// 获取年度学习计划详细信息JSON
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Holds either the stored plan or a blank one, so the projection below always has an
            // object to read.
            PAnnualStudyPlan testbedStorage = null;
            // A non-empty KeyValue must be a valid GUID. Guid.Parse throws FormatException
            // otherwise, and no catch in this action turns it into a message.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                testbedStorage = _IPAnnualStudyPlanBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // With no key, a blank plan is built so the form can open for a new record with
                // the defaults filled in below.
                testbedStorage = new PAnnualStudyPlan();

            }
            // Fills the form payload with defaults for missing values. An empty id becomes a
            // freshly generated GUID, null strings become "", null flags become true and null
            // OrderNo becomes 0, and a missing IDN falls back to the current user's. Null dates
            // fall back to DateTime.Now.ToString(), which follows the server culture instead of
            // the "yyyy-MM-dd HH:mm:ss" pattern used for stored dates.
            var jsonData = new
            {
                Sys_CreaterName = testbedStorage.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(testbedStorage.Sys_Creater).UserName,
                PAnnualStudyPlanOID = testbedStorage.PAnnualStudyPlanOID == Guid.Empty ? System.Guid.NewGuid() : testbedStorage.PAnnualStudyPlanOID,
                PlanName = (testbedStorage.PlanName == null ? "" : testbedStorage.PlanName),
                GeneralPartyBranch = (testbedStorage.GeneralPartyBranch == null ? "" : testbedStorage.GeneralPartyBranch),
                GeneralPartyBranchID = testbedStorage.GeneralPartyBranchID == Guid.Empty ? Guid.Empty : testbedStorage.GeneralPartyBranchID,
                PartyBranch = (testbedStorage.PartyBranch == null ? "" : testbedStorage.PartyBranch),
                PartyBranchID = testbedStorage.PartyBranchID == Guid.Empty ? Guid.Empty : testbedStorage.PartyBranchID,
                PlanContent = (testbedStorage.PlanContent == null ? "" : testbedStorage.PlanContent),
                PersonInCharge = (testbedStorage.PersonInCharge == null ? "" : testbedStorage.PersonInCharge),
                PersonInChargeID = testbedStorage.PersonInChargeID == Guid.Empty ? Guid.Empty : testbedStorage.PersonInChargeID,
                StudyStyle = (testbedStorage.StudyStyle == null ? "" : testbedStorage.StudyStyle),
                Participants = (testbedStorage.Participants == null ? "" : testbedStorage.Participants),
                PMeeting_FK = testbedStorage.PMeeting_FK == Guid.Empty ? Guid.Empty : testbedStorage.PMeeting_FK,
                MeetingName = (testbedStorage.MeetingName == null ? "" : testbedStorage.MeetingName),
                EntityType = testbedStorage.EntityType == Guid.Empty ? Guid.Empty : testbedStorage.EntityType,
                PlanType = testbedStorage.PlanType == Guid.Empty ? Guid.Empty : testbedStorage.PlanType,
                PlanStartDate = testbedStorage.PlanStartDate == null ? DateTime.Now.ToString() : testbedStorage.PlanStartDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PlanEndDate = testbedStorage.PlanEndDate == null ? DateTime.Now.ToString() : testbedStorage.PlanEndDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Status = (testbedStorage.Status == null ? "" : testbedStorage.Status),
                IDN = testbedStorage.IDN == null ? CurrentLoginUser.IDN : testbedStorage.IDN,
                StartFlowFlag = testbedStorage.StartFlowFlag == null ? true : testbedStorage.StartFlowFlag,
                IsFlowEnd = testbedStorage.IsFlowEnd == null ? true : testbedStorage.IsFlowEnd,
                Sys_CreateTime = testbedStorage.Sys_CreateTime == null ? DateTime.Now.ToString() : testbedStorage.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = testbedStorage.Sys_Creater == Guid.Empty ? Guid.Empty : testbedStorage.Sys_Creater,
                EditDate = testbedStorage.EditDate == null ? DateTime.Now.ToString() : testbedStorage.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = testbedStorage.EditUserId == Guid.Empty ? Guid.Empty : testbedStorage.EditUserId,
                IsTemp = testbedStorage.IsTemp == null ? true : testbedStorage.IsTemp,
                IsChecked = testbedStorage.IsChecked == null ? true : testbedStorage.IsChecked,
                IsValid = testbedStorage.IsValid == null ? true : testbedStorage.IsValid,
                DelFlag = testbedStorage.DelFlag == null ? true : testbedStorage.DelFlag,
                OrderNo = testbedStorage.OrderNo == null ? 0 : testbedStorage.OrderNo,
                Backup1 = (testbedStorage.Backup1 == null ? "" : testbedStorage.Backup1),
                Backup2 = (testbedStorage.Backup2 == null ? "" : testbedStorage.Backup2),
                Backup3 = (testbedStorage.Backup3 == null ? "" : testbedStorage.Backup3),
                Backup4 = (testbedStorage.Backup4 == null ? "" : testbedStorage.Backup4),
                Backup5 = (testbedStorage.Backup5 == null ? "" : testbedStorage.Backup5),
            };
            // Sent as plain JSON text, like every other action here.
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// 保存年度学习计划
        /// </summary>
        /// <param name="KeyValue"> 主键值(Guid)</param>
        /// <param name="formT">实体</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PAnnualStudyPlan formT)
        {
            // Every failure in both branches, including a rejected ownership check, a bad GUID or
            // a bad year, ends in the catch. The catch reports it as a -1 message instead of an
            // HTTP error.
            try
            {
                // Starts as a new entity for the insert branch. The edit branch replaces it with
                // the stored record, so fields the form does not set keep their saved values.
                PAnnualStudyPlan storage = new PAnnualStudyPlan();
                // The success text is chosen up front from whether a key was supplied: "新增成功。" for
                // insert, "编辑成功。" for edit.
                string operType = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // KeyValue must parse as a GUID, and a FormatException is reported through the
                    // catch.
                    storage = _IPAnnualStudyPlanBll.LoadFromId(Guid.Parse(KeyValue));
                    // Edits are allowed only when the record exists, was created by the current
                    // user and belongs to their company. Any other case throws, and nothing is
                    // changed.
                    if (storage == null || storage.Sys_Creater != CurrentUserId || storage.CompanyID != CurrentLoginUser.CompanyID)
                        throw new Exception("无权编辑该记录。");
                    storage.PlanName = formT.PlanName;
                    storage.GeneralPartyBranchID = formT.GeneralPartyBranchID;
                    // Branch and person names are looked up again from the submitted ids, not
                    // taken from the form. An empty id stores "" instead of calling the lookup.
                    storage.GeneralPartyBranch = formT.GeneralPartyBranchID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(formT.GeneralPartyBranchID).OrgName;
                    storage.PartyBranchID = formT.PartyBranchID;
                    storage.PartyBranch = formT.PartyBranchID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(formT.PartyBranchID).OrgName;
                    storage.PlanContent = formT.PlanContent;
                    storage.PersonInChargeID = formT.PersonInChargeID;
                    storage.PersonInCharge = formT.PersonInChargeID == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.PersonInChargeID).UserName;
                    storage.StudyStyle = formT.StudyStyle;
                    storage.Participants = formT.Participants;
                    storage.PMeeting_FK = formT.PMeeting_FK;
                    storage.MeetingName = formT.MeetingName;
                    storage.EntityType = formT.EntityType;
                    storage.PlanType = formT.PlanType;
                    // The year typed into Backup1 sets the span. For example, "2024" gives the
                    // first and last day of 2024. A null Backup1 converts to 0, and a non-numeric
                    // one throws FormatException. Year 0 is outside DateTime's range and throws,
                    // so both end as a failure message.
                    storage.PlanStartDate = new  DateTime(Convert.ToInt32(formT.Backup1), 1, 1);
                    storage.PlanEndDate = new DateTime(Convert.ToInt32(formT.Backup1), 12, 31);
                    // IDN and CompanyID are overwritten with the editor's values. Status, the flow
                    // flags and the creator fields are not touched in this branch, and the
                    // existing monthly plans are not regenerated.
                    storage.IDN = CurrentLoginUser.IDN;
                    storage.CompanyID = CurrentLoginUser.CompanyID;
                    storage.Backup1 = formT.Backup1;
                    storage.Backup2 = formT.Backup2;
                    storage.Backup3 = formT.Backup3;
                    storage.Backup4 = formT.Backup4;
                    storage.Backup5 = formT.Backup5;
                    // Saves the loaded record with the form values merged into it.
                    _IPAnnualStudyPlanBll.SaveOrUpdate(storage);
                }
                else
                {
                    // A new id is made here, not taken from the form, so the monthly plans below
                    // can reference it through AnnualStudyPlan_FK.
                    storage.PAnnualStudyPlanOID = System.Guid.NewGuid();
                    storage.PlanName = formT.PlanName;
                    storage.GeneralPartyBranchID = formT.GeneralPartyBranchID;
                    storage.GeneralPartyBranch = formT.GeneralPartyBranchID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(formT.GeneralPartyBranchID).OrgName;
                    storage.PartyBranchID = formT.PartyBranchID;
                    storage.PartyBranch = formT.PartyBranchID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(formT.PartyBranchID).OrgName;
                    storage.PlanContent = formT.PlanContent;
                    storage.PersonInChargeID = formT.PersonInChargeID;
                    storage.PersonInCharge = formT.PersonInChargeID == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.PersonInChargeID).UserName;
                    storage.StudyStyle = formT.StudyStyle;
                    storage.Participants = formT.Participants;
                    storage.PMeeting_FK = formT.PMeeting_FK;
                    storage.MeetingName = formT.MeetingName;
                    storage.EntityType = formT.EntityType;
                    storage.PlanType = formT.PlanType;
                    // Same year-from-Backup1 rule as the edit branch: January 1 to December 31 of
                    // the given year.
                    storage.PlanStartDate = new DateTime(Convert.ToInt32(formT.Backup1), 1, 1);
                    storage.PlanEndDate = new DateTime(Convert.ToInt32(formT.Backup1), 12, 31);
                    storage.Status = formT.Status;
                    storage.IDN = CurrentLoginUser.IDN;
                    storage.CompanyID = CurrentLoginUser.CompanyID;
                    // A new plan starts with both flow flags false and the current user as
                    // creator. The ownership check on later edits and deletes compares against
                    // this creator.
                    storage.StartFlowFlag = false;
                    storage.IsFlowEnd = false;
                    storage.Sys_CreateTime = DateTime.Now;
                    storage.Sys_Creater = CurrentUserId;
                    storage.Backup1 = formT.Backup1;
                    storage.Backup2 = formT.Backup2;
                    storage.Backup3 = formT.Backup3;
                    storage.Backup4 = formT.Backup4;
                    storage.Backup5 = formT.Backup5;
                    // The annual plan is saved before the monthly plans, and they copy its id,
                    // name, branches and person in charge.
                    _IPAnnualStudyPlanBll.SaveOrUpdate(storage);


                    // One reused variable, rebuilt on each pass, so exactly twelve new monthly
                    // records are written, one per month 1 to 12.
                    PMonthlyStudyPlan pMonthlyStudyPlan = null;
                    for(int i=1;i<=12;i++)
                    {
                        pMonthlyStudyPlan = new PMonthlyStudyPlan();
                        pMonthlyStudyPlan.PMonthlyStudyPlanOID = System.Guid.NewGuid();
                        // The title joins the year text with the month number. With Backup1 "2024"
                        // and i = 3 it reads "2024年度3月份学习计划", while Month below stores the
                        // zero-padded "03".
                        pMonthlyStudyPlan.MonthlyStudyTitle = storage.Backup1 + "年度" + i.ToString() + "月份学习计划";
                        pMonthlyStudyPlan.AnnualStudyPlan_FK = storage.PAnnualStudyPlanOID;
                        pMonthlyStudyPlan.AnnualStudyPlanName = storage.PlanName;
                        pMonthlyStudyPlan.GeneralPartyBranchID = storage.GeneralPartyBranchID;
                        pMonthlyStudyPlan.GeneralPartyBranch = storage.GeneralPartyBranch;
                        pMonthlyStudyPlan.PartyBranchID = storage.PartyBranchID;
                        pMonthlyStudyPlan.PartyBranch = storage.PartyBranch;
                        pMonthlyStudyPlan.PlanContent = "";
                        pMonthlyStudyPlan.PersonInChargeID = storage.PersonInChargeID;
                        pMonthlyStudyPlan.PersonInCharge = storage.PersonInCharge;
                        pMonthlyStudyPlan.Year = storage.Backup1;
                        pMonthlyStudyPlan.Month = i.ToString("00");
                        pMonthlyStudyPlan.StudyStyle = storage.StudyStyle;
                        pMonthlyStudyPlan.Participants = storage.Participants;
                        // Month start is day 1 of month i in the plan's year. The end is that
                        // start plus one month minus one day, so it lands on the month's last day.
                        // For i = 2 in a leap year, that is the 1st of March minus a day, which is
                        // the 29th.
                        pMonthlyStudyPlan.PlanStartDate = new DateTime(Convert.ToInt32(storage.Backup1), i, 1);
                        pMonthlyStudyPlan.PlanEndDate = Convert.ToDateTime(pMonthlyStudyPlan.PlanStartDate).AddMonths(1).AddDays(-1);
                        pMonthlyStudyPlan.IDN = CurrentLoginUser.IDN;
                        pMonthlyStudyPlan.CompanyID = CurrentLoginUser.CompanyID;
                        // Each monthly plan is marked valid and stamped with the current user,
                        // time, IDN and company. Its content starts empty, to be filled in later.
                        pMonthlyStudyPlan.IsValid = true;
                        pMonthlyStudyPlan.Sys_Creater = CurrentUserId;
                        pMonthlyStudyPlan.Sys_CreateTime = DateTime.Now;
                        _IPMonthlyStudyPlanBll.SaveOrUpdate(pMonthlyStudyPlan);
                    }


                }
                // Code "1" with Success true marks the outcome. The message is the insert or edit
                // text chosen at the start.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = operType;
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // The exception text is appended after "操作失败：", so the client sees the underlying
                // reason.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }
        /// <summary>
        /// 删除年度学习计划
        /// </summary>
        /// <param name="KeyValues"> 主键值(Guid)，逗号分隔</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // KeyValues must be non-null. A null value makes Split throw inside the try, which is
            // reported as a failure message.
            try
            {
                // The flag is fixed at true, so both blocks below always run: the ownership check
                // first, then the deletes.
                bool hasSubItem = true;
                string operType = "删除失败。";
                // Ids are split on commas with no trimming. A space or empty entry fails
                // Guid.Parse, and the request is reported as failed.
                string[] idArr = KeyValues.Split(',');
                if (hasSubItem)
                {
                    // Every id is checked before any delete runs. One missing record, or one
                    // created by another user or in another company, throws and stops the request
                    // with nothing deleted.
                    foreach (string id in idArr)
                    {
                        PAnnualStudyPlan plan = _IPAnnualStudyPlanBll.LoadFromId(Guid.Parse(id));
                        if (plan == null || plan.Sys_Creater != CurrentUserId || plan.CompanyID != CurrentLoginUser.CompanyID)
                            throw new Exception("无权删除该记录。");
                        operType = "有被引用的地方，不能删除。";
                    }
                }
                if (hasSubItem)
                {
                    // Deletes run one id at a time, after all ids have passed the checks above.
                    foreach (string id in idArr)
                    {
                        _IPAnnualStudyPlanBll.Delete(Guid.Parse(id));
                    }
                    // Set only after the loop finishes every delete without an exception.
                    operType = "删除成功。";
                }

                // A success reply always carries code "1" and the text left in operType.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = operType;
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, from parsing, the ownership check or a delete, becomes a -1 reply
                // with the exception message appended.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }
    }
}
