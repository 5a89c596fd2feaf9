/*
 * Serves JSON to a jqGrid-style front end for the study-content rows attached to a monthly study
 * plan, and saves, deletes and prints those rows. The three grid actions pick rows through
 * different BLL queries but share one projection and one paging envelope; the BLL fills the paging
 * counts through the by-ref JqGridParam. EntityJson gives an edit form its defaults, and
 * SubmitForm writes the form back. On insert, SubmitForm copies the plan's annual-plan and branch
 * links into the row and creates one study note per branch member. The print action builds a
 * title, a four-column table and a QR code whose URL points back at ExportStudyContent.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Every action answers with a Content string rather than JsonResult, so the client receives
    /// JSON text produced by JsonHelper.
    /// </summary>
    public class PMonthStudyContentController : PublicController
    {
        //本类涉及的接口与实现类
        #region  Bll接口
        public IPMonthStudyContentBll _IPMonthStudyContentBll { get; set; }
        /// <summary>
        /// Monthly-plan lookups feed the print title and the links copied into new content rows in
        /// SubmitForm.
        /// </summary>
        public IPMonthlyStudyPlanBll _IPMonthlyStudyPlanBll { get; set; }
        /// <summary>
        /// Only used by SubmitForm's insert branch to create the per-member study notes.
        /// </summary>
        public IPSudyNoteBll _IPSudyNoteBll { get; set; }
        #endregion
        // GET: /制度建设/月学习计划(附表)内容/

        public ActionResult ListStudyContentByMonthPlan(JqGridParam jqgridparam, string MonthPlanID)
        {
            // The timer is read again when the envelope is built, before the lazy Select below
            // runs, so costtime leaves out the per-row user lookups done during serialization.
            var watch = CommonHelper.TimerStart();
            #region 获取数据列表 
            // The three arrays are parallel: entry i says property i compared with operator i
            // against value i, so here the only filter is MonthStudyPlan_FK = MonthPlanID.
            string[] parameters = { PMonthStudyContent.PropertyNameMonthStudyPlan_FK };
            string[] propertyValues = { MonthPlanID };
            string[] comparisonOperators = { "=" };
            // jqgridparam is passed by ref so the BLL can set total, page and records, which the
            // envelope below then reports.
            IList<PMonthStudyContent> list = _IPMonthStudyContentBll.FindListByPropertyHql(ref jqgridparam, parameters, propertyValues, comparisonOperators);
            // The creator's user name costs one user lookup per row, skipped when Sys_Creater is
            // null or empty. Dates in this action are formatted date-only with the invariant
            // culture, and a missing date becomes an empty string.
            var ListToJson = list.Select(entity => new
            {
                CreateRealName = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                entity.PMonthStudyContentOID,
                entity.ContentTitle,
                entity.AnnualStudyPlan_FK,
                entity.AnnualStudyPlanName,
                entity.MonthStudyPlan_FK,
                entity.MonthStudyPlanName,
                entity.GeneralPartyBranch,
                entity.GeneralPartyBranchID,
                entity.PartyBranch,
                entity.PartyBranchID,
                entity.StudyContent,
                entity.PersonInCharge,
                entity.PersonInChargeID,
                entity.StudyStyle,
                entity.Participants,
                StudyDate = !entity.StudyDate.HasValue ? "" : entity.StudyDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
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
            });
            // The keys total, page, records and rows are the envelope this grid endpoint returns;
            // costtime is extra timing data sent alongside them.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = ListToJson
            };
            // Serialization enumerates ListToJson, so the per-row user lookups run here.
            return Content(JsonHelper.ToJson(jsonData));
            #endregion
        }

        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pMonthStudyContentOID)
        {
            // Same timing pattern as above: the projection runs only when JsonHelper serializes
            // it, after costtime has been taken.
            var watch = CommonHelper.TimerStart();
            #region 获取数据列表
            // Rows come from a keyword search rather than a plan filter, and the paging counts
            // again come back through the by-ref jqgridparam.
            IList<PMonthStudyContent> list = _IPMonthStudyContentBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Same shape as the plan-filtered list, except these dates keep the time of day
            // ("yyyy-MM-dd HH:mm:ss"), so clients cannot assume one date format across the grid
            // endpoints.
            var ListToJson = list.Select(entity => new
            {
                CreateRealName = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                entity.PMonthStudyContentOID,
                entity.ContentTitle,
                entity.AnnualStudyPlan_FK,
                entity.AnnualStudyPlanName,
                entity.MonthStudyPlan_FK,
                entity.MonthStudyPlanName,
                entity.GeneralPartyBranch,
                entity.GeneralPartyBranchID,
                entity.PartyBranch,
                entity.PartyBranchID,
                entity.StudyContent,
                entity.PersonInCharge,
                entity.PersonInChargeID,
                entity.StudyStyle,
                entity.Participants,
                StudyDate = !entity.StudyDate.HasValue ? "" : entity.StudyDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                entity.Backup5
            });
            // Same envelope as the other grid actions, so the same client grid code can read any
            // of them.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = ListToJson
            };
            return Content(JsonHelper.ToJson(jsonData));
            #endregion
        }

        /// <summary>
        /// The same grid response as ListJsonForGrid, with rows chosen by FindSelfUnstartInfo
        /// instead of the keyword search.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pMonthStudyContentOID)
        {
            var watch = CommonHelper.TimerStart();
            #region 获取数据列表
            // keywords is passed straight to the BLL and the paging counts come back through
            // jqgridparam.
            IList<PMonthStudyContent> list = _IPMonthStudyContentBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Projection and date formats match ListJsonForGrid, so a client can swap between the
            // two endpoints without changing columns.
            var ListToJson = list.Select(entity => new
            {
                CreateRealName = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                entity.PMonthStudyContentOID,
                entity.ContentTitle,
                entity.AnnualStudyPlan_FK,
                entity.AnnualStudyPlanName,
                entity.MonthStudyPlan_FK,
                entity.MonthStudyPlanName,
                entity.GeneralPartyBranch,
                entity.GeneralPartyBranchID,
                entity.PartyBranch,
                entity.PartyBranchID,
                entity.StudyContent,
                entity.PersonInCharge,
                entity.PersonInChargeID,
                entity.StudyStyle,
                entity.Participants,
                StudyDate = !entity.StudyDate.HasValue ? "" : entity.StudyDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                entity.Backup5
            });
            // Identical paging envelope, filled from the counts the BLL set.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = ListToJson
            };
            return Content(JsonHelper.ToJson(jsonData));
            #endregion
        }

        /// <summary>
        /// Feeds a dropdown. A non-empty id returns that record's list; a null or empty id falls
        /// back to the keyword search.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, String PMonthStudyContentOID)
        {
            // The empty list is replaced on both branches.
            IList<PMonthStudyContent> list = new List<PMonthStudyContent>();
            if (PMonthStudyContentOID != null && PMonthStudyContentOID != "")
                list = _IPMonthStudyContentBll.FindListById(PMonthStudyContentOID);
            else
                list = _IPMonthStudyContentBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // id/text and attr1/attr2 carry the same key and title, so the output suits both kinds
            // of dropdown consumer. There is no paging envelope, only a bare array.
            var ListToJson = list.Select(entity => new
            {
                attr1 = entity.PMonthStudyContentOID,
                attr2 = entity.ContentTitle,
                id = entity.PMonthStudyContentOID,
                text = entity.ContentTitle
            });
            // The result is a plain JSON array, unlike the grid actions.
            return Content(JsonHelper.ToJson(ListToJson));
        }
        /// <summary>
        /// Builds the data for a printed monthly plan as a title, the plan's participants, a row
        /// table of the plan's content items and a base64 QR image.
        /// </summary>
        public ActionResult EntityJsonForPrint(string MonthStudyPlanID)
        {
            PMonthlyStudyPlan entity = new PMonthlyStudyPlan();
            // Guid.Parse throws on a null or malformed id, and nothing here catches it, so the
            // request fails rather than returning JSON.
            entity = _IPMonthlyStudyPlanBll.FindEntityByGet(Guid.Parse(MonthStudyPlanID));
            // The title is built from general branch, branch, year and month, followed by the
            // fixed suffix text.
            var qctitle = entity.GeneralPartyBranch + entity.PartyBranch + entity.Year + "年" + entity.Month + "月学习计划内容";
            var qparticipants = entity.Participants;
            string[] parameters = { PMonthStudyContent.PropertyNameMonthStudyPlan_FK };
            string[] propertyValues = { MonthStudyPlanID };
            string[] comparisonOperators = { "=" };
            // The query API takes the grid parameters by ref, so a fresh instance is supplied even
            // though this print response sends no paging data back.
            JqGridParam jqgridparam = new JqGridParam(); //获得一个jqgridparam实例
            IList<PMonthStudyContent> qdatalist = _IPMonthStudyContentBll.FindListByPropertyHql(ref jqgridparam, parameters, propertyValues, comparisonOperators);
            // The table is rows × 4; with no content rows it is a 0×4 array and the print data has
            // an empty table.
            string[,] qdata = new string[qdatalist.Count, 4];
            for (int i = 0; i < qdatalist.Count; i++)
            {
                // The columns are fixed: 0 date, 1 content, 2 person in charge, 3 study style. A
                // print template reading by index depends on this order.
                qdata[i, 0] = qdatalist[i].StudyDate.ToString().DateFormat("yyyy-MM-dd");
                qdata[i, 1] = qdatalist[i].StudyContent;
                qdata[i, 2] = qdatalist[i].PersonInCharge;
                qdata[i, 3] = qdatalist[i].StudyStyle;
            }
            // imgurl stays empty unless the QR generator returns a non-empty string, so the QR key
            // is always present in the output.
            string imgurl = "";
            string QRCodeImageURL = "";
            // _redirect is concatenated with no separator, so the configured value has to carry
            // its own trailing slash. The QR encodes a link to ExportStudyContent with the plan id
            // as KeyValue.
            QRCodeImageURL = _redirect + "PartyPlatform/PMonthStudyContent/ExportStudyContent?KeyValue=" + MonthStudyPlanID;
            ZalraRen.Utility.QRCodeImage QRCodeImage = new Utility.QRCodeImage();
            // The plan id is passed along with the URL; the result is used only as a base64 image
            // string.
            var Base64QRCodeImageURL = QRCodeImage.genQRCodeImage(QRCodeImageURL, MonthStudyPlanID);
            if (!string.IsNullOrEmpty(Base64QRCodeImageURL))
            {
                imgurl = Base64QRCodeImageURL;
            }
            // Four keys: title, participants, the 2-D data table and the QR image.
            var ListToJson = new
            {
                title = qctitle,
                participants = qparticipants,
                data = qdata,
                QR = imgurl
            };
            var jsonData = JsonHelper.ToJson(ListToJson);
            return Content(jsonData);
        }
        #region 提交表单
        /// <summary>
        /// Request validation is switched off for this action, matching SubmitForm.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // With a key the stored row is loaded; without one a blank entity gives the form its
            // defaults.
            PMonthStudyContent entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPMonthStudyContentBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PMonthStudyContent();
            }
            // Turns nulls into form-friendly defaults: strings become "", nullable flags become
            // true, and OrderNo becomes 0. For a new record a fresh Guid is issued on each call,
            // so reopening a blank form yields a different id each time.
            var ListToJson = new
            {
                CreateUserName = !(entity.Sys_Creater != Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PMonthStudyContentOID = entity.PMonthStudyContentOID == Guid.Empty ? Guid.NewGuid() : entity.PMonthStudyContentOID,
                ContentTitle = entity.ContentTitle == null ? "" : entity.ContentTitle,
                AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK != Guid.Empty ? entity.AnnualStudyPlan_FK : Guid.Empty,
                AnnualStudyPlanName = entity.AnnualStudyPlanName == null ? "" : entity.AnnualStudyPlanName,
                MonthStudyPlan_FK = entity.MonthStudyPlan_FK != Guid.Empty ? entity.MonthStudyPlan_FK : Guid.Empty,
                MonthStudyPlanName = entity.MonthStudyPlanName == null ? "" : entity.MonthStudyPlanName,
                GeneralPartyBranch = entity.GeneralPartyBranch == null ? "" : entity.GeneralPartyBranch,
                GeneralPartyBranchID = entity.GeneralPartyBranchID != Guid.Empty ? entity.GeneralPartyBranchID : Guid.Empty,
                PartyBranch = entity.PartyBranch == null ? "" : entity.PartyBranch,
                PartyBranchID = entity.PartyBranchID != Guid.Empty ? entity.PartyBranchID : Guid.Empty,
                StudyContent = entity.StudyContent == null ? "" : entity.StudyContent,
                PersonInCharge = entity.PersonInCharge == null ? "" : entity.PersonInCharge,
                PersonInChargeID = entity.PersonInChargeID != Guid.Empty ? entity.PersonInChargeID : Guid.Empty,
                StudyStyle = entity.StudyStyle == null ? "" : entity.StudyStyle,
                Participants = entity.Participants == null ? "" : entity.Participants,
                StudyDate = entity.StudyDate.HasValue ? entity.StudyDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? entity.Sys_Creater : Guid.Empty,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = entity.EditUserId != Guid.Empty ? entity.EditUserId : Guid.Empty,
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
            // Stored dates use invariant "yyyy-MM-dd HH:mm:ss", while missing dates fall back to
            // DateTime.Now.ToString() in the server culture, so the two cases can differ in
            // format.
            var jsonData = JsonHelper.ToJson(ListToJson);
            return Content(jsonData);
        }
        /// <summary>
        /// Handles both insert and edit. An empty KeyValue means insert, and MonthStudyPlanId is
        /// read only on insert.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PMonthStudyContent formT, string MonthStudyPlanId)
        {
            // Any exception, including a bad Guid, is turned into a JSON failure message with Code
            // "-1" instead of an error page.
            try
            {
                // This instance is kept only on insert; the edit branch replaces it with the
                // loaded row.
                PMonthStudyContent entity = new PMonthStudyContent();
                // The success text is chosen up front from the same KeyValue test that picks the
                // branch below.
                var message = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.PMonthStudyContentOID = Guid.NewGuid();
                    PMonthlyStudyPlan MonthStudyplanEntity = new PMonthlyStudyPlan();

                    // Without a plan id the plan stays a blank object, so the links copied below
                    // take that blank object's default values.
                    if (!string.IsNullOrEmpty(MonthStudyPlanId))
                    {
                        MonthStudyplanEntity = _IPMonthlyStudyPlanBll.FindEntityByGet(Guid.Parse(MonthStudyPlanId));
                    }
                    entity.ContentTitle = formT.ContentTitle;

                    //制定月学习计划时，自动给年度学习计划ID，名字赋值
                    entity.AnnualStudyPlan_FK = MonthStudyplanEntity.AnnualStudyPlan_FK;
                    entity.AnnualStudyPlanName = MonthStudyplanEntity.AnnualStudyPlanName;
                    // The month link comes from the loaded plan's own key, not from the
                    // MonthStudyPlanId string, so both agree only when the plan was found.
                    entity.MonthStudyPlan_FK = MonthStudyplanEntity.PMonthlyStudyPlanOID;
                    entity.MonthStudyPlanName = MonthStudyplanEntity.MonthlyStudyTitle;
                    entity.GeneralPartyBranch = MonthStudyplanEntity.GeneralPartyBranch;
                    entity.GeneralPartyBranchID = MonthStudyplanEntity.GeneralPartyBranchID;
                    entity.PartyBranch = MonthStudyplanEntity.PartyBranch;
                    entity.PartyBranchID = MonthStudyplanEntity.PartyBranchID;

                    entity.StudyContent = formT.StudyContent;
                    entity.PersonInChargeID = formT.PersonInChargeID;
                    // The display name is looked up from the chosen user id, so a client-sent
                    // PersonInCharge name is ignored. An empty id stores "".
                    entity.PersonInCharge = entity.PersonInChargeID != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.PersonInChargeID).UserName : "";
                    entity.StudyStyle = formT.StudyStyle;
                    entity.StudyDate = formT.StudyDate;

                    entity.IDN = CurrentLoginUser.IDN;
                    entity.CompanyID = CurrentLoginUser.CompanyID;
                    // New rows start with no flow started, not finished and valid. IsTemp,
                    // IsChecked, DelFlag and OrderNo are left as the entity defaults.
                    entity.StartFlowFlag = false;
                    entity.IsValid = true;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                    entity.Backup1 = formT.Backup1;
                    entity.Backup2 = formT.Backup2;
                    entity.Backup3 = formT.Backup3;
                    entity.Backup4 = formT.Backup4;
                    entity.Backup5 = formT.Backup5;

                    // The content row is saved before any note. A later note failure jumps to the
                    // catch with the content row already saved; nothing here undoes it.
                    _IPMonthStudyContentBll.SaveOrUpdate(entity);
                    //自动生成学习笔记
                    IList<TUser> branchMembers = new List<TUser>();
                    // Members are looked up by the branch id copied from the plan, so a blank plan
                    // sends an empty-Guid string to this query.
                    branchMembers = _ITUserBll.FindBranchPartyMembers("", entity.PartyBranchID.ToString());
                    // One note per member returned; an empty member list saves the content with no
                    // notes.
                    foreach (TUser tu in branchMembers)
                    {
                        PSudyNote SudyNote = new PSudyNote();
                        SudyNote.PSudyNoteOID = Guid.NewGuid();
                        SudyNote.NoteTitle = entity.ContentTitle;
                        SudyNote.AnnualStudyPlan_FK = entity.AnnualStudyPlan_FK;
                        SudyNote.AnnualStudyPlanName = entity.AnnualStudyPlanName;
                        SudyNote.MonthlyStudyPlan_FK = entity.MonthStudyPlan_FK;
                        SudyNote.MonthlyStudyPlanName = entity.MonthStudyPlanName;
                        SudyNote.MonthStudyContent_FK = entity.PMonthStudyContentOID;
                        // The note's content name is the study text, not the title; NoteTitle
                        // carries the title.
                        SudyNote.MonthStudyContentName = entity.StudyContent;
                        SudyNote.UserName = tu.UserName;
                        SudyNote.UserID = tu.TUserOID;
                        SudyNote.OrgID = entity.PartyBranchID;
                        SudyNote.OrgName = entity.PartyBranch;
                        SudyNote.CompanyID = entity.CompanyID;
                        SudyNote.StudyType = "学习笔记";

                        // A note opens on the study date and closes on the 5th of the following
                        // month.
                        SudyNote.ValidStartTime = entity.StudyDate;
                        // A study date of the 18th of month M gives "M-05"; adding a month below
                        // gives the 5th of M+1, and a December date rolls into January of the next
                        // year. A null StudyDate converts to DateTime.MinValue, giving the 5th of
                        // February of year 1.
                        var intervalString = Convert.ToDateTime(entity.StudyDate).ToString("yyyy-MM") + "-05";
                        var intervalTime = DateTime.Parse(intervalString).AddMonths(1);
                        SudyNote.ValidFinishTime = intervalTime;
                        SudyNote.IDN = entity.IDN;
                        SudyNote.Sys_Creater = CurrentUserId;
                        SudyNote.Sys_CreateTime = DateTime.Now;
                        SudyNote.IsValid = true;
                        _IPSudyNoteBll.SaveOrUpdate(SudyNote);
                    }
                }
                else
                {
                    // Edit changes only title, content, person in charge, style and date. Plan
                    // links, branch, creator and flags keep their stored values, and no notes are
                    // created or updated.
                    entity = _IPMonthStudyContentBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.ContentTitle = formT.ContentTitle;
                    entity.StudyContent = formT.StudyContent;
                    entity.PersonInChargeID = formT.PersonInChargeID;
                    entity.PersonInCharge = entity.PersonInChargeID != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.PersonInChargeID).UserName : "";
                    entity.StudyStyle = formT.StudyStyle;
                    entity.StudyDate = formT.StudyDate;
                    _IPMonthStudyContentBll.SaveOrUpdate(entity);
                }
                // Success replies carry Code "1", which the client can tell apart from the "-1"
                // failure code.
                JsonMessage jmsg = new JsonMessage();
                jmsg.Success = true;
                jmsg.Code = "1";
                jmsg.Message = message;
                return Content(jmsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jmsg = new JsonMessage();
                jmsg.Success = false;
                jmsg.Code = "-1";
                jmsg.Message = "操作失败：" + ex.Message;
                return Content(jmsg.ToString());
            }
        }
        #endregion
        #region 删除记录
        /// <summary>
        /// KeyValues is a comma-separated list of Guids; each is deleted in order.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                // c is never set false, so the deletion loop always runs. The text assigned in the
                // first loop is overwritten with the success message.
                bool c = true;
                string code = "删除失败。";
                string[] strArray = KeyValues.Split(',');
                foreach (var id in strArray)
                {
                    code = "有被引用的地方，不能删除。";
                }

                if (c)
                {
                    foreach (var id in strArray)
                    {
                        // A malformed id makes Guid.Parse throw at that point. Ids earlier in the
                        // list have already been deleted, yet the reply reports failure.
                        _IPMonthStudyContentBll.Delete(Guid.Parse(id));
                    }
                    code = "删除成功。";
                }
                JsonMessage jmsg = new JsonMessage();
                jmsg.Success = true;
                jmsg.Code = "1";
                jmsg.Message = code;
                return Content(jmsg.ToString());
            }
            catch (Exception ex)
            {
                // A null KeyValues also ends here, because Split is called on null before any
                // deletion.
                JsonMessage jmsg = new JsonMessage();
                jmsg.Success = false;
                jmsg.Code = "-1";
                jmsg.Message = "操作失败：" + ex.Message;
                return Content(jmsg.ToString());
            }
        }
        /// <summary>
        /// Read once per controller instance from the "Redirect" app setting. Only the print QR URL
        /// uses it.
        /// </summary>
        private string _redirect = System.Configuration.ConfigurationManager.AppSettings["Redirect"];
        /// <summary>
        /// This is the page the print QR link opens. The action itself does not read the KeyValue
        /// query value and only returns its default view.
        /// </summary>
        public ActionResult ExportStudyContent()
        {
            return View();
        }
        #endregion
    }
}
