/*
 * Serves the pages that record and list contact-person talks for party organizations: grid,
 * dropdown, edit-form and print data as JSON, plus saving, cascading delete and plain views. The
 * list actions build matching property, operator and value arrays, run them through the injected
 * PConnectPeople business object, and map each entity to a flat row that adds the creator's user
 * name and a dictionary label for the talked-user type. EntityJson fills the edit form with
 * defaults and a fresh key for new records, and SubmitForm or SubmitFormForPartyJoin save under
 * that key, keeping the stored creator, creation time, IDN and flow flags when a record already
 * exists. Delete removes each record's PConnectPeopleContent detail rows before the record itself,
 * and the print action returns those rows together with a QR image that points at the OpinionTable
 * page.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
	/// <summary>
	/// 组建及提交分党委（分党委委员会）联系人员情况控制器
	/// </summary>
	public class PConnectPeopleController : PublicController
	{
        #region 属性依赖注入

        /// <summary>
        /// Business objects for the talk records and their detail rows; they are set through public
        /// setters by property injection, so they stay null until the container assigns them.
        /// </summary>
        public IPConnectPeopleBll _IPConnectPeopleBll { get; set; }
        public IPConnectPeopleContentBll _IPConnectPeopleContentBll { get; set; }

        /// <summary>
        /// Lookups used while building rows and saving: the dictionary turns stored type codes into
        /// display names, and the organize object turns an org or company id into its OrgName.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }

        #endregion 属性依赖注入

        /// <summary>
        /// Read once for each controller instance and used as the prefix of the QR code address in
        /// EntityJsonForPrint; the relative path is appended with no separator, so the configured
        /// value has to end with a slash.
        /// </summary>
        string _redirect = ConfigurationManager.AppSettings["Redirect"];//重定向

        #region 展现列表

        /// <summary>
        /// GridList联系人员情况
        /// </summary>
        /// <returns>返回json数据</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string StartFlowFlag, string keywords, string TalkedUserType, string PeopleOrgId)
        {
            // Started before the query so that costtime in the response covers both the query and
            // the row projection.
            Stopwatch countTime = CommonHelper.TimerStart();
            IList<PConnectPeople> entityList = new List<PConnectPeople>();
            // The three arrays are built in the same order, one condition per index: flow flag,
            // theme, creator, talked-user type, org id. Adding a condition means adding an entry
            // at the same index in all three.
            string[] property = new string[] { PConnectPeople.PropertyNameStartFlowFlag, PConnectPeople.PropertyNamePConnectPeopleTheme, PConnectPeople.PropertyNameSys_Creater, PConnectPeople.PropertyNameTalkedUserType, PConnectPeople.PropertyNameOrgID };
            // Theme uses "like" so keywords match part of the theme; every other condition is an
            // equality.
            string[] operation = new string[] { "=", "like", " = ", " = ", "=" };
            // Creator is fixed to the current user, so this grid only ever shows records the
            // caller created, whatever the other filters say.
            string[] value = new string[] { StartFlowFlag, keywords, CurrentUserId.ToString(), TalkedUserType, PeopleOrgId };
            // jqgridparam is passed by ref; its total, page and records are read back from it
            // after this call to build the grid response.
            entityList = _IPConnectPeopleBll.FindListByPropertyHql(ref jqgridparam, property, value, operation);
            // Projects each entity to the row shape the grid expects, turning nullable dates into
            // invariant-culture strings ("yyyy-MM-dd" for TalkingTime, "yyyy-MM-dd HH:mm:ss" for
            // create and edit times) and a null date into "". TalkedUserType is shown as its name
            // from the "PConnectPeopleTalkedUserType" dictionary, or "" when the code is null.
            var list = from entity in entityList
                       select new
                       {
                           // Each row with a creator costs one user lookup; an empty creator Guid
                           // gives "" and skips the lookup.
                           NameClass = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           id = entity.PConnectPeopleOID,
                           PConnectPeopleTheme = entity.PConnectPeopleTheme,
                           ConnectUserName = entity.ConnectUserName,
                           ConnecUserID = entity.ConnecUserID,
                           OrgID=entity.OrgID,
                           OrgName = entity.OrgName,
                           TalkedUserType = entity.TalkedUserType != null ? _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", entity.TalkedUserType) : "",
                           Post = entity.Post,
                           TalkingTime = entity.TalkingTime == null ? "" : entity.TalkingTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TalkingAddr = entity.TalkingAddr,
                           Host = entity.Host,
                           ParticipantsNumber = entity.ParticipantsNumber,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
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
                           Backup5 = entity.Backup5,
                       };

            // Response in the shape jqGrid reads: paging totals from jqgridparam, elapsed time
            // from the stopwatch, and the projected rows.
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(countTime),
                rows = list
            };
            // JsonHelper.ToJson produces the text and Content sends it as a plain string, not as a
            // JsonResult.
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// Same grid as ListJsonForGrid, but the last condition filters on BranchID instead of
        /// OrgID, and the creator condition still limits rows to the current user.
        /// </summary>
        public ActionResult ListJsonForBranch(JqGridParam jqgridparam, string StartFlowFlag, string keywords, string TalkedUserType,string BranchId)
        {
            Stopwatch countTime = CommonHelper.TimerStart();
            IList<PConnectPeople> entityList = new List<PConnectPeople>();
            // Conditions in order: flow flag, theme, creator, talked-user type, branch id; the
            // value array below must keep this order.
            string[] property = new string[] { PConnectPeople.PropertyNameStartFlowFlag, PConnectPeople.PropertyNamePConnectPeopleTheme, PConnectPeople.PropertyNameSys_Creater, PConnectPeople.PropertyNameTalkedUserType, PConnectPeople.PropertyNameBranchID };
            string[] operation = new string[] { "=", "like", " = ", " = ", "=" };
            // An empty BranchId falls back to the logged-in user's PartyBranch_FK, so a page that
            // sends "" sees its own branch; a null BranchId is not equal to "" and is passed on as
            // null.
            string[] value = new string[] { StartFlowFlag, keywords, CurrentUserId.ToString(), TalkedUserType, (BranchId == "" ? CurrentLoginUser.PartyBranch_FK.ToString() : BranchId) };
            // Fills jqgridparam by ref for the paging fields read back below.
            entityList = _IPConnectPeopleBll.FindListByPropertyHql(ref jqgridparam, property, value, operation);
            // Projection identical to ListJsonForGrid's, so both grids can share one column
            // layout.
            var list = from entity in entityList
                       select new
                       {
                           // One user lookup for each row that has a non-empty creator.
                           NameClass = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           id = entity.PConnectPeopleOID,
                           PConnectPeopleTheme = entity.PConnectPeopleTheme,
                           ConnectUserName = entity.ConnectUserName,
                           ConnecUserID = entity.ConnecUserID,
                           OrgID = entity.OrgID,
                           OrgName = entity.OrgName,
                           TalkedUserType = entity.TalkedUserType != null ? _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", entity.TalkedUserType) : "",
                           Post = entity.Post,
                           TalkingTime = entity.TalkingTime == null ? "" : entity.TalkingTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TalkingAddr = entity.TalkingAddr,
                           Host = entity.Host,
                           ParticipantsNumber = entity.ParticipantsNumber,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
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
                           Backup5 = entity.Backup5,
                       };

            // Wraps paging info, elapsed time and rows for jqGrid.
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(countTime),
                rows = list
            };
            // Returned as plain content text built by JsonHelper.
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// Company-wide grid: records are limited to the current user's CompanyID rather than to
        /// the creator, and can be narrowed further by org and by branch.
        /// </summary>
        public ActionResult ListJsonForGridForCompany(JqGridParam jqgridparam, string StartFlowFlag, string keywords, string TalkedUserType, string PeopleOrgId,string branchId)
        {
            Stopwatch countTime = CommonHelper.TimerStart();
            IList<PConnectPeople> entityList = new List<PConnectPeople>();
            // Six conditions in order: flow flag, theme, company id, talked-user type, org id,
            // branch id; the operation and value arrays below have six matching entries.
            string[] property = new string[] { PConnectPeople.PropertyNameStartFlowFlag, PConnectPeople.PropertyNamePConnectPeopleTheme, PConnectPeople.PropertyNameCompanyID, PConnectPeople.PropertyNameTalkedUserType, PConnectPeople.PropertyNameOrgID, PConnectPeople.PropertyNameBranchID };
            string[] operation = new string[] { "=", "like", " = ", " = ", "=", "=" };
            // Company id comes from the login, not from the request, so the caller cannot choose
            // another company; branchId here has no fallback, unlike ListJsonForBranch.
            string[] value = new string[] { StartFlowFlag, keywords, CurrentLoginUser.CompanyID.ToString(), TalkedUserType, PeopleOrgId, branchId };
            // jqgridparam comes back with the paging totals used in the result.
            entityList = _IPConnectPeopleBll.FindListByPropertyHql(ref jqgridparam, property, value, operation);
            var list = from entity in entityList
                       select new
                       {
                           // Creator name resolved per row, "" for an empty creator id.
                           NameClass = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           id = entity.PConnectPeopleOID,
                           PConnectPeopleTheme = entity.PConnectPeopleTheme,
                           ConnectUserName = entity.ConnectUserName,
                           ConnecUserID = entity.ConnecUserID,
                           OrgID = entity.OrgID,
                           OrgName = entity.OrgName,
                           TalkedUserType = entity.TalkedUserType != null ? _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", entity.TalkedUserType) : "",
                           Post = entity.Post,
                           TalkingTime = entity.TalkingTime == null ? "" : entity.TalkingTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TalkingAddr = entity.TalkingAddr,
                           Host = entity.Host,
                           ParticipantsNumber = entity.ParticipantsNumber,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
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
                           Backup5 = entity.Backup5,
                       };

            // Same response shape as the other grid actions.
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(countTime),
                rows = list
            };
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// GridList个人自己登记联系人员情况
        /// </summary>
        /// <returns>返回json数据</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pConnectPeopleOID)
        {
            // Times the query plus projection for costtime.
            Stopwatch countTime = CommonHelper.TimerStart();
            // Rows come from FindSelfUnstartInfo with only the keywords and paging; the
            // pConnectPeopleOID argument is not used in this action.
            IList<PConnectPeople> entityList = _IPConnectPeopleBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Same columns as the other grids, except that Sys_CreateTime and EditDate are cut to
            // "yyyy-MM-dd" with no time part.
            var list = from entity in entityList
                       select new
                       {
                           // User lookup only when the record has a creator.
                           NameClass = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           id = entity.PConnectPeopleOID,
                           PConnectPeopleTheme = entity.PConnectPeopleTheme,
                           ConnectUserName = entity.ConnectUserName,
                           ConnecUserID = entity.ConnecUserID,
                           OrgID=entity.OrgID,
                           OrgName = entity.OrgName,
                           TalkedUserType = entity.TalkedUserType != null ? _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", entity.TalkedUserType) : "",
                           Post = entity.Post,
                           TalkingTime = entity.TalkingTime == null ? "" : entity.TalkingTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           TalkingAddr = entity.TalkingAddr,
                           Host = entity.Host,
                           ParticipantsNumber = entity.ParticipantsNumber,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                       };

            // Paging fields are read from jqgridparam after FindSelfUnstartInfo has had it by ref.
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(countTime),
                rows = list
            };
            return Content(JsonHelper.ToJson(result));
        }
        #endregion

        #region 获取数据列表
        /// <summary>
        /// 列表下拉框
        /// </summary>
        /// <param name="keywords">关键字</param>
        /// <param name="PConnectPeopleOID">主键</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PConnectPeopleOID)
        {
            // Replaced in both branches below; the empty list is only a starting value.
            IList<PConnectPeople> entityList = new List<PConnectPeople>();
            // A non-empty PConnectPeopleOID selects one specific record, for example to preselect
            // the current value; otherwise the keyword search with paging is used.
            if (PConnectPeopleOID != null && PConnectPeopleOID != "")
                entityList = _IPConnectPeopleBll.FindListById(PConnectPeopleOID);
            else
                entityList = _IPConnectPeopleBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item carries the key as both id and value and the theme as both text and name,
            // so dropdown code that reads either pair of names works.
            var list = from entity in entityList
                       select new
                       {
                           // id and value are the same Guid.
                           id = entity.PConnectPeopleOID,
                           text = entity.PConnectPeopleTheme,
                           value = entity.PConnectPeopleOID,
                           name = entity.PConnectPeopleTheme
                       };
            // Returns a bare JSON array, with no paging wrapper, unlike the grid actions.
            return Content(JsonHelper.ToJson(list));
        }
        #endregion

        #region 获取详细集合
        /// <summary>
        /// 获取详细集合
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // Either the stored record or a blank one; the blank one yields the defaults below for
            // a new form.
            PConnectPeople pConnectPeople = null;
            // Empty or null KeyValue means a new record.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse requires GUID text; any other non-empty text throws FormatException.
                pConnectPeople = _IPConnectPeopleBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A blank entity, so every field below takes its default branch.
                pConnectPeople = new PConnectPeople();
            }
            // Turns the entity into form data with no null values: null strings become "", Score,
            // RealScore and OrderNo become 0, the boolean flags become true, and missing dates
            // become DateTime.Now.ToString() in the server's culture, while stored dates use the
            // invariant "yyyy-MM-dd HH:mm:ss". A new record gets a fresh Guid.NewGuid() key, which
            // the form sends back as KeyValue to SubmitForm. SubmitForm does not read
            // StartFlowFlag, IsFlowEnd, IDN or the create fields from the form, so these defaults
            // only matter for display.
            var ClassJson = new
            {
                NameClass = (pConnectPeople.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(pConnectPeople.Sys_Creater).UserName : ""),
                PConnectPeopleOID = (pConnectPeople.PConnectPeopleOID == Guid.Empty || pConnectPeople.PConnectPeopleOID == null) ? Guid.NewGuid() : pConnectPeople.PConnectPeopleOID,
                PConnectPeopleTheme = pConnectPeople.PConnectPeopleTheme == null ? "" : pConnectPeople.PConnectPeopleTheme,
                ConnectUserName = pConnectPeople.ConnectUserName == null ? "" : pConnectPeople.ConnectUserName,
                ConnecUserID = pConnectPeople.ConnecUserID == Guid.Empty ? Guid.Empty : pConnectPeople.ConnecUserID,
                OrgID = pConnectPeople.OrgID == Guid.Empty ? Guid.Empty : pConnectPeople.OrgID,
                OrgName = pConnectPeople.OrgName == null ? "" : pConnectPeople.OrgName,
                TalkedUserType =  pConnectPeople.TalkedUserType == null ? "" : pConnectPeople.TalkedUserType,
                Post = pConnectPeople.Post == null ? "" : pConnectPeople.Post,
                TalkingTime = pConnectPeople.TalkingTime == null ? DateTime.Now.ToString() : pConnectPeople.TalkingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TalkingAddr = pConnectPeople.TalkingAddr == null ? "" : pConnectPeople.TalkingAddr,
                Host = pConnectPeople.Host == null ? "" : pConnectPeople.Host,
                ParticipantsNumber = pConnectPeople.ParticipantsNumber == null ? "" : pConnectPeople.ParticipantsNumber,
                Score = pConnectPeople.Score == null ? 0 : pConnectPeople.Score,
                RealScore = pConnectPeople.RealScore == null ? 0 : pConnectPeople.RealScore,
                Status = pConnectPeople.Status == null ? "" : pConnectPeople.Status,                
                IDN = pConnectPeople.IDN == null ? CurrentLoginUser.IDN : pConnectPeople.IDN,
                StartFlowFlag = pConnectPeople.StartFlowFlag == null ? true : pConnectPeople.StartFlowFlag,
                IsFlowEnd = pConnectPeople.IsFlowEnd == null ? true : pConnectPeople.IsFlowEnd,
                Sys_CreateTime = pConnectPeople.Sys_CreateTime == null ? DateTime.Now.ToString() : pConnectPeople.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = pConnectPeople.Sys_Creater == Guid.Empty ? Guid.Empty : pConnectPeople.Sys_Creater,
                EditDate = pConnectPeople.EditDate == null ? DateTime.Now.ToString() : pConnectPeople.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = pConnectPeople.EditUserId == Guid.Empty ? Guid.Empty : pConnectPeople.EditUserId,
                IsTemp = pConnectPeople.IsTemp == null ? true : pConnectPeople.IsTemp,
                IsChecked = pConnectPeople.IsChecked == null ? true : pConnectPeople.IsChecked,
                IsValid = pConnectPeople.IsValid == null ? true : pConnectPeople.IsValid,
                DelFlag = pConnectPeople.DelFlag == null ? true : pConnectPeople.DelFlag,
                OrderNo = pConnectPeople.OrderNo == null ? 0 : pConnectPeople.OrderNo,
                Backup1 = pConnectPeople.Backup1 == null ? "" : pConnectPeople.Backup1,
                Backup2 = pConnectPeople.Backup2 == null ? "" : pConnectPeople.Backup2,
                Backup3 = pConnectPeople.Backup3 == null ? "" : pConnectPeople.Backup3,
                Backup4 = pConnectPeople.Backup4 == null ? "" : pConnectPeople.Backup4,
                Backup5 = pConnectPeople.Backup5 == null ? "" : pConnectPeople.Backup5,
            };

            // Serialized with JsonHelper and returned as plain text.
            var strJson = JsonHelper.ToJson(ClassJson);
            return Content(strJson);
        }
        #endregion

        #region 打印
        /// <summary>
        /// Builds the data for the printable sheet: the record with its type label, its detail
        /// rows, the creator's branch, the company name and a QR code image path.
        /// </summary>
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            PConnectPeople pConnectPeople = null;
            // Stays empty when no key is given, so the print data then has no detail rows.
            IList<PConnectPeopleContent> pConnectPeopleContentList = new List<PConnectPeopleContent>();
            // A key is needed to load both the record and its detail rows.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                pConnectPeople = _IPConnectPeopleBll.LoadFromId(Guid.Parse(KeyValue));
                // Detail rows are found by their PConnectPeople_FK equal to KeyValue as given, as
                // a string.
                string[] property = new string[] { PConnectPeopleContent.PropertyNamePConnectPeople_FK };
                string[] value = new string[] { KeyValue } ;
                string[] operation = new string[] { "= " };
                // Details are sorted newest first by Sys_CreateTime; Delete uses the same query to
                // find the rows it removes.
                pConnectPeopleContentList = _IPConnectPeopleContentBll.FindListByPropertyHql(property, value, operation, "Sys_CreateTime desc");
            }
            else
            {
                pConnectPeople = new PConnectPeople();
            }
            // Stays "" when no QR image path comes back.
            string imgPath = "";

            #region 二维码生成方式
            // Address encoded into the QR code, for example key K gives the configured prefix
            // followed by PartyPlatform/PConnectPeople/OpinionTable?ConnectPeopleID=K, which is
            // the OpinionTable action below.
            string UrlActivate = _redirect + "PartyPlatform/PConnectPeople/OpinionTable?ConnectPeopleID=" + KeyValue;
            // A new generator object for each print request.
            QRCodeImage qrCodeImage = new QRCodeImage();
            // Generates the image for the address and passes the record key along with it; the
            // returned string is used as the image path for the print page.
            string strFileLogo = qrCodeImage.genQRCodeImage(UrlActivate, KeyValue);
            // A null or empty result keeps imgPath at "".
            if (!string.IsNullOrEmpty(strFileLogo))
            {
                imgPath = strFileLogo;
            }
            #endregion
            // Print fields differ from EntityJson: the type is shown as its dictionary name,
            // TalkingTime gets the "填表日期： " label and only the date part, score and flag fields
            // are left out, and BranchName is read from the creator's user record through a second
            // lookup. The detail list is embedded as entities, and UnitName looks up the record's
            // CompanyID in the organize table.
            var ClassJson = new
            {
                NameClass = (pConnectPeople.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(pConnectPeople.Sys_Creater).UserName : ""),
                PConnectPeopleOID = (pConnectPeople.PConnectPeopleOID == Guid.Empty || pConnectPeople.PConnectPeopleOID == null) ? Guid.NewGuid() : pConnectPeople.PConnectPeopleOID,
                PConnectPeopleTheme = pConnectPeople.PConnectPeopleTheme == null ? "" : pConnectPeople.PConnectPeopleTheme,
                ConnectUserName = pConnectPeople.ConnectUserName == null ? "" : pConnectPeople.ConnectUserName,
                ConnecUserID = pConnectPeople.ConnecUserID == Guid.Empty ? Guid.Empty : pConnectPeople.ConnecUserID,
                OrgID = pConnectPeople.OrgID == Guid.Empty ? Guid.Empty : pConnectPeople.OrgID,
                OrgName = pConnectPeople.OrgName == null ? "" : pConnectPeople.OrgName,
                TalkedUserType = pConnectPeople.TalkedUserType == null ? "" : _ITDicCfgBll.getDicNamebyCode("PConnectPeopleTalkedUserType", pConnectPeople.TalkedUserType),
                Post = pConnectPeople.Post == null ? "" : pConnectPeople.Post,
                TalkingTime = pConnectPeople.TalkingTime == null ? DateTime.Now.ToString() : ("填表日期： "+pConnectPeople.TalkingTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo)),
                TalkingAddr = pConnectPeople.TalkingAddr == null ? "" : pConnectPeople.TalkingAddr,
                Host = pConnectPeople.Host == null ? "" : pConnectPeople.Host,
                ParticipantsNumber = pConnectPeople.ParticipantsNumber == null ? "" : pConnectPeople.ParticipantsNumber,         
                IDN = pConnectPeople.IDN == null ? CurrentLoginUser.IDN : pConnectPeople.IDN,
                Sys_CreateTime = pConnectPeople.Sys_CreateTime == null ? DateTime.Now.ToString() : pConnectPeople.Sys_CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = pConnectPeople.Sys_Creater == Guid.Empty ? Guid.Empty : pConnectPeople.Sys_Creater,
                BranchName = (pConnectPeople.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(pConnectPeople.Sys_Creater).PartyBranchName : ""),           
                PConnectPeopleContentList = pConnectPeopleContentList,
                imgPath = imgPath,
                UnitName = _ITOrganizeBll.FindEntityByGet(pConnectPeople.CompanyID).OrgName,
                          
            };

            // Returned as plain JSON text.
            var strJson = JsonHelper.ToJson(ClassJson);
            return Content(strJson);
        }
        #endregion

        #region 保存表单（新增、修改）

        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PConnectPeople formT)
        {
            // Any exception, including a failed Guid.Parse or a failed lookup, is turned into a
            // failure message with code "-1" and the exception text.
            try
            {
                // A new entity is filled field by field rather than changing the stored one;
                // fields not assigned here, such as EditDate, EditUserId, IsTemp, IsChecked,
                // IsValid, DelFlag and OrderNo, keep whatever a new PConnectPeople holds when it
                // is saved.
                PConnectPeople pConnectPeopleEntity = new PConnectPeople();
                // Picks the add or edit message from KeyValue alone, not from whether a stored
                // record is found.
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // The key comes from KeyValue, normally the Guid that EntityJson made for a new
                // form; null or non-GUID text throws and ends in the catch block.
                pConnectPeopleEntity.PConnectPeopleOID = Guid.Parse(KeyValue);
                pConnectPeopleEntity.PConnectPeopleTheme = formT.PConnectPeopleTheme;
                // The display name is looked up from the selected user id instead of trusting a
                // name posted by the form; an empty id stores "".
                pConnectPeopleEntity.ConnectUserName = formT.ConnecUserID != Guid.Empty ? _ITUserBll.FindEntityByGet(formT.ConnecUserID).UserName : "";
                pConnectPeopleEntity.ConnecUserID = formT.ConnecUserID;
                pConnectPeopleEntity.OrgID = formT.OrgID;
                // OrgName is likewise taken from the organize table for the chosen OrgID, or ""
                // when the id is empty.
                pConnectPeopleEntity.OrgName = formT.OrgID.IsEmptyGuid() ? "" : _ITOrganizeBll.FindEntityByGet(formT.OrgID).OrgName;
                pConnectPeopleEntity.TalkedUserType = formT.TalkedUserType;
                pConnectPeopleEntity.Post = formT.Post;
                pConnectPeopleEntity.TalkingTime = formT.TalkingTime;
                pConnectPeopleEntity.TalkingAddr = formT.TalkingAddr;
                pConnectPeopleEntity.Host = formT.Host;
                pConnectPeopleEntity.ParticipantsNumber = formT.ParticipantsNumber;
                // Company and branch always come from the current login, so saving someone else's
                // record moves it to the saver's company and branch.
                pConnectPeopleEntity.CompanyID = CurrentLoginUser.CompanyID;
                pConnectPeopleEntity.BranchID = CurrentLoginUser.PartyBranch_FK;
                pConnectPeopleEntity.BranchName = CurrentLoginUser.PartyBranchName;
                // Scores and status are taken from the form as they are, with no range check here.
                pConnectPeopleEntity.Score = formT.Score;
                pConnectPeopleEntity.RealScore = formT.RealScore;
                pConnectPeopleEntity.Status = formT.Status;
                //编辑已存的记录时保留原单位、流程状态与创建人、创建时间
                PConnectPeople stored = _IPConnectPeopleBll.LoadFromId(pConnectPeopleEntity.PConnectPeopleOID);
                // An existing record keeps its IDN, while a new one takes the saver's IDN; the
                // stored record is loaded once and reused for the five fields below.
                pConnectPeopleEntity.IDN = stored == null ? CurrentLoginUser.IDN : stored.IDN;
                // The flow flags are never taken from the form: a new record starts with
                // StartFlowFlag false and IsFlowEnd false, and an edit keeps the stored values, so
                // editing cannot restart or finish the flow.
                pConnectPeopleEntity.StartFlowFlag = stored == null ? false : stored.StartFlowFlag;
                pConnectPeopleEntity.IsFlowEnd = stored == null ? false : stored.IsFlowEnd;
                pConnectPeopleEntity.Backup1 = formT.Backup1;
                pConnectPeopleEntity.Backup2 = formT.Backup2;
                pConnectPeopleEntity.Backup3 = formT.Backup3;
                pConnectPeopleEntity.Backup4 = formT.Backup4;
                pConnectPeopleEntity.Backup5 = formT.Backup5;
                // Creation time and creator are kept on edit and set to now and the current user
                // on insert, which keeps the creator filter of the grid actions stable.
                pConnectPeopleEntity.Sys_CreateTime = stored == null ? DateTime.Now : stored.Sys_CreateTime;
                pConnectPeopleEntity.Sys_Creater = stored == null ? CurrentUserId : stored.Sys_Creater;
                // One call covers both insert and update, decided by the business object for this
                // key.
                _IPConnectPeopleBll.SaveOrUpdate(pConnectPeopleEntity);
                // Code "1" marks success for the page script.
                JsonMessage jmsg = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(jmsg.ToString());
            }
            catch (Exception ex)
            {
                // Code "-1" with the exception message added after "操作失败：".
                JsonMessage jmsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jmsg.ToString());
            }
        }

        /// <summary>
        /// Same save as SubmitForm, used from the party-join form; the stored record is loaded
        /// before the other fields are copied, and currentStep is not used in this action.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitFormForPartyJoin(string KeyValue, PConnectPeople formT,string currentStep)
        {
            try
            {
                // Fresh entity; unassigned fields keep the defaults of a new PConnectPeople.
                PConnectPeople pConnectPeopleEntity = new PConnectPeople();
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // Throws on non-GUID KeyValue, which the catch below turns into a failure message.
                pConnectPeopleEntity.PConnectPeopleOID = Guid.Parse(KeyValue);
                //编辑已存的记录时保留原单位、流程状态与创建人、创建时间
                PConnectPeople stored = _IPConnectPeopleBll.LoadFromId(pConnectPeopleEntity.PConnectPeopleOID);
                // Existing records keep their creation time and creator; new ones get now and the
                // current user.
                pConnectPeopleEntity.Sys_CreateTime = stored == null ? DateTime.Now : stored.Sys_CreateTime;
                pConnectPeopleEntity.Sys_Creater = stored == null ? CurrentUserId : stored.Sys_Creater;
                pConnectPeopleEntity.PConnectPeopleTheme = formT.PConnectPeopleTheme;
                // User name resolved from the posted user id, "" when none is chosen.
                pConnectPeopleEntity.ConnectUserName = formT.ConnecUserID != Guid.Empty ? _ITUserBll.FindEntityByGet(formT.ConnecUserID).UserName : "";
                pConnectPeopleEntity.ConnecUserID = formT.ConnecUserID;
                pConnectPeopleEntity.OrgID = formT.OrgID;
                pConnectPeopleEntity.OrgName = formT.OrgID.IsEmptyGuid() ? "" : _ITOrganizeBll.FindEntityByGet(formT.OrgID).OrgName;
                pConnectPeopleEntity.TalkedUserType = formT.TalkedUserType;
                pConnectPeopleEntity.Post = formT.Post;
                pConnectPeopleEntity.TalkingTime = formT.TalkingTime;
                pConnectPeopleEntity.TalkingAddr = formT.TalkingAddr;
                pConnectPeopleEntity.Host = formT.Host;
                pConnectPeopleEntity.ParticipantsNumber = formT.ParticipantsNumber;
                // Company and branch come from the logged-in user, not from the form.
                pConnectPeopleEntity.CompanyID = CurrentLoginUser.CompanyID;
                pConnectPeopleEntity.BranchID = CurrentLoginUser.PartyBranch_FK;
                pConnectPeopleEntity.BranchName = CurrentLoginUser.PartyBranchName;
                pConnectPeopleEntity.Score = formT.Score;
                pConnectPeopleEntity.RealScore = formT.RealScore;
                pConnectPeopleEntity.Status = formT.Status;
                // IDN and both flow flags follow the same rule as SubmitForm: stored values on
                // edit, the login IDN and false flags on insert.
                pConnectPeopleEntity.IDN = stored == null ? CurrentLoginUser.IDN : stored.IDN;
                pConnectPeopleEntity.StartFlowFlag = stored == null ? false : stored.StartFlowFlag;
                pConnectPeopleEntity.IsFlowEnd = stored == null ? false : stored.IsFlowEnd;
                pConnectPeopleEntity.Backup1 = formT.Backup1;
                pConnectPeopleEntity.Backup2 = formT.Backup2;
                pConnectPeopleEntity.Backup3 = formT.Backup3;
                pConnectPeopleEntity.Backup4 = formT.Backup4;
                pConnectPeopleEntity.Backup5 = formT.Backup5;
                // Insert or update under the posted key.
                _IPConnectPeopleBll.SaveOrUpdate(pConnectPeopleEntity);

                JsonMessage jmsg = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(jmsg.ToString());
            }
            catch (Exception ex)
            {
                // Failure reply with code "-1" and the exception text.
                JsonMessage jmsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jmsg.ToString());
            }
        }

        #endregion

        #region 删除数据
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">主键</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Any exception from parsing, lookup or deletion is answered with a failure message
            // instead of an error page.
            try
            {
                bool isOK = true;
                string msg = "删除失败。";
                // KeyValues is a comma-separated key list; "a,b" gives two keys, while an empty
                // string gives one empty key.
                string[] keyList = KeyValues.Split(',');
                //删除联系人员明细
                foreach (string key in keyList)
                {

                    // Detail rows go first, for every key, and the parent records are deleted only
                    // after this loop. For example, keys a and b with three and zero details give
                    // three detail deletes, then two record deletes.
                    IList<PConnectPeopleContent> pConnectPeopleContentList = new List<PConnectPeopleContent>();
                    string[] property = new string[] { PConnectPeopleContent.PropertyNamePConnectPeople_FK };
                    string[] value = new string[] { key };
                    string[] operation = new string[] { "= " };
                    // Same foreign-key query as the print action, matching the key string against
                    // PConnectPeople_FK.
                    pConnectPeopleContentList = _IPConnectPeopleContentBll.FindListByPropertyHql(property, value, operation, "Sys_CreateTime desc");
                    foreach (PConnectPeopleContent pConnectPeopleContent in pConnectPeopleContentList)
                    {
                        // Detail rows are deleted one entity at a time.
                        _IPConnectPeopleContentBll.Delete(pConnectPeopleContent);
                    }
                }
                if (isOK)
                {
                    foreach (string key in keyList)
                    {
                        // Parent records are deleted by parsed Guid, so a key that is not GUID
                        // text throws here and ends in the catch block.
                        _IPConnectPeopleBll.Delete(Guid.Parse(key));
                    }
                    // Success text is set only after every parent delete has returned.
                    msg = "删除成功。";
                }
                // Reports success with code "1" and the message set above.
                JsonMessage jmsg = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(jmsg.ToString());
            }
            catch (Exception ex)
            {

                // Failure reply with the exception message.
                JsonMessage jmsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jmsg.ToString());
            }
        }
        #endregion

        #region ================意见表==============
        /// <summary>
        /// 意见表
        /// </summary>
        /// <returns></returns>
        public ActionResult OpinionTable()
        {
            // Page reached through the QR code address built in EntityJsonForPrint, which carries
            // the record key as ConnectPeopleID.
            return View();
        }
        #endregion

        #region================入党填表人界面==============
        /// <summary>
        /// 入党报名表填表页面
        /// </summary>
        /// <returns></returns>
        public ActionResult PartyJoinEdit()
        {
            // Renders the party-join form view; saving from that form goes to
            // SubmitFormForPartyJoin.
            return View();
        }
        #endregion


        /// <summary>
        /// 基层党委查看列表页面
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryListForBranch()
        {
            // Renders the branch-level list view with no data; the rows come from a separate JSON
            // request.
            return View();
        }
        /// <summary>
        /// 党委部门查看列表页面
        /// </summary>
        /// <returns></returns>
        public ActionResult QueryListForCompany()
        {
            // Renders the company-level list view; like the branch view it returns only the page,
            // with no data.
            return View();
        }
    }

}
