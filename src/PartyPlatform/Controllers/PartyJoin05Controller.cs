/*
 * Serves party-membership-development records (PartyJoin05) to grid pages, edit forms and print
 * pages, and accepts changes to them, always answering with JSON text through Content. Read
 * actions query the injected Bll services, map each entity to an anonymous object and serialize it
 * with JsonHelper.ToJson. Stored dates are formatted with the invariant culture, as "yyyy-MM-dd
 * HH:mm:ss" on grids and forms and "yyyy-MM-dd" on print output. Write actions copy a posted
 * PartyJoin05 onto a new or loaded entity, look up display names by id, stamp the current user's
 * IDN and save with SaveOrUpdate. The print action also reads the workflow opinions linked to the
 * record and writes one of them back to the stored entity before answering. _ITUserBll,
 * CurrentLoginUser and CurrentUserId are used but not declared in this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.Globalization;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using ZalraRen.Areas.PartyPlatform.Models;

namespace ZalraRen.Areas.PartyPlatform.Controllers {
	/// <summary>
	/// 发展党员信息表 控制器。
	/// </summary>
	public class PartyJoin05Controller : PublicController 
    {
        /// <summary>
        /// The Bll properties are public settable properties with no initializer here, so something
        /// outside the class must set them; every action uses them without a null check, so each
        /// one must be set before a request reaches the controller. This one reads and writes the
        /// PartyJoin05 records themselves.
        /// </summary>
        public IPartyJoin05Bll _IPartyJoin05Bll { get; set; }
        /// <summary>
        /// Used only by GetDeveloperInfo, to find the application record whose creation time
        /// becomes applyPartyTime.
        /// </summary>
        public IPartyJoin01Bll _IPartyJoin01Bll { get; set; }
        /// <summary>
        /// Resolves a posted PartyID to the OrgName stored as PartyName in both submit actions.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        /// <summary>
        /// Used only by the print action, to find the workflow instance row tied to a record key.
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        /// <summary>
        /// Used only by the print action, to load the opinions recorded under that workflow
        /// instance.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }
        /// <summary>
        /// Used only by SubmitFormForPartyJoin, to look up MeetingName from Meeting_FK.
        /// </summary>
        public IPMeetingBll _IPMeetingBll{ get; set; }

		/// <summary>
		/// 查询 PartyJoin05 返回 JSON 数据,给jqGrid使用。
		/// </summary>
		/// <returns>返回 PartyJoin05 的JSON 数据。</returns>
		public ActionResult ListJsonForGrid(JqGridParam jqgridparam,string keywords,string partyJoin05OID)
        {
            // The timer starts before the query, but costtime is read while the anonymous object
            // is built. Select is deferred, so the per-row creator lookups run later inside ToJson
            // and are not counted in costtime. FindListByForeignKeys takes jqgridparam by ref and
            // is expected to fill total, page and records, which are read straight after it.
            // Sys_Creater_Text costs one user lookup per row whose creator is not the empty Guid;
            // a 20-row page with known creators makes 20 lookups.
            Stopwatch stopWatch = CommonHelper.TimerStart();
            
            // 查询数据
            IList<PartyJoin05> entities = _IPartyJoin05Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            // 输出到客户端
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopWatch),
                rows = entities.Select(entity =>
                    new {
                        Sys_Creater_Text = entity.Sys_Creater==default(Guid)?"":_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName
                        ,PartyJoin05OID = entity.PartyJoin05OID
                        ,UserID = entity.UserID
                        ,UserName = entity.UserName
                        ,OrgID = entity.OrgID
                        ,OrgName = entity.OrgName
                        ,Gender = entity.Gender
                        ,Peoples = entity.Peoples
                        ,NativePlace = entity.NativePlace
                        ,Age = entity.Age
                        ,CalendarBirth = !entity.CalendarBirth.HasValue ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,Edication = entity.Edication
                        ,JoinWorkTime = !entity.JoinWorkTime.HasValue ? "" : entity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,JoinCompanyTime = !entity.JoinCompanyTime.HasValue ? "" : entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,Post = entity.Post
                        ,WorkTitle = entity.WorkTitle
                        ,JoinYouthLeagueTime = !entity.JoinYouthLeagueTime.HasValue ? "" : entity.JoinYouthLeagueTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,YouthLeaguePost = entity.YouthLeaguePost
                        ,ApplyJoinPartyTime = !entity.ApplyJoinPartyTime.HasValue ? "" : entity.ApplyJoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,PartyID = entity.PartyID
                        ,PartyName = entity.PartyName
                        ,Meeting_FK = entity.Meeting_FK
                        ,MeetingName = entity.MeetingName
                        ,MeetingTime = !entity.MeetingTime.HasValue ? "" : entity.MeetingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,MeetingAttendeesID = entity.MeetingAttendeesID
                        ,MeetingAttendeesName = entity.MeetingAttendeesName
                        ,MeetingContent = entity.MeetingContent
                        ,DeveloperID = entity.DeveloperID
                        ,DeveloperName = entity.DeveloperName
                        ,OrgDeptOpinion = entity.OrgDeptOpinion
                        ,OrgDeptOpinionTime = !entity.OrgDeptOpinionTime.HasValue ? "" : entity.OrgDeptOpinionTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,IsFinished = entity.IsFinished
                        ,FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,Status = entity.Status
                        ,IDN = entity.IDN
                        ,StartFlowFlag = entity.StartFlowFlag
                        ,IsFlowEnd = entity.IsFlowEnd
                        ,Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,Sys_Creater = entity.Sys_Creater
                        ,EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,EditUserId = entity.EditUserId
                        ,IsTemp = entity.IsTemp
                        ,IsChecked = entity.IsChecked
                        ,IsValid = entity.IsValid
                        ,DelFlag = entity.DelFlag
                        ,OrderNo = entity.OrderNo
                        ,Backup1 = entity.Backup1
                        ,Backup2 = entity.Backup2
                        ,Backup3 = entity.Backup3
                        ,Backup4 = entity.Backup4
                        ,Backup5 = entity.Backup5
                    }
                )
            };

            // 返回JSON结果
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 查询 PartyJoin05 返回 JSON 数据,给jqGrid使用。
        /// </summary>
        /// <returns>返回 PartyJoin05 的JSON 数据。</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin05OID)
        {
            // Same response shape and per-row mapping as ListJsonForGrid; only the query differs,
            // coming from FindSelfUnstartInfo. A column added to one grid action has to be added
            // to the other by hand to keep them alike. The paging figures again come back through
            // the ref jqgridparam, and costtime again excludes the deferred creator lookups.
            Stopwatch stopWatch = CommonHelper.TimerStart();

            // 查询数据
            IList<PartyJoin05> entities = _IPartyJoin05Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // 输出到客户端
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(stopWatch),
                rows = entities.Select(entity =>
                    new {
                        Sys_Creater_Text = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName
                        ,PartyJoin05OID = entity.PartyJoin05OID
                        ,UserID = entity.UserID
                        ,UserName = entity.UserName
                        ,OrgID = entity.OrgID
                        ,OrgName = entity.OrgName
                        ,Gender = entity.Gender
                        ,Peoples = entity.Peoples
                        ,NativePlace = entity.NativePlace
                        ,Age = entity.Age
                        ,CalendarBirth = !entity.CalendarBirth.HasValue ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,Edication = entity.Edication
                        ,JoinWorkTime = !entity.JoinWorkTime.HasValue ? "" : entity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,JoinCompanyTime = !entity.JoinCompanyTime.HasValue ? "" : entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,Post = entity.Post
                        ,WorkTitle = entity.WorkTitle
                        ,JoinYouthLeagueTime = !entity.JoinYouthLeagueTime.HasValue ? "" : entity.JoinYouthLeagueTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,YouthLeaguePost = entity.YouthLeaguePost
                        ,ApplyJoinPartyTime = !entity.ApplyJoinPartyTime.HasValue ? "" : entity.ApplyJoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,PartyID = entity.PartyID
                        ,PartyName = entity.PartyName
                        ,Meeting_FK = entity.Meeting_FK
                        ,MeetingName = entity.MeetingName
                        ,MeetingTime = !entity.MeetingTime.HasValue ? "" : entity.MeetingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,MeetingAttendeesID = entity.MeetingAttendeesID
                        ,MeetingAttendeesName = entity.MeetingAttendeesName
                        ,MeetingContent = entity.MeetingContent
                        ,DeveloperID = entity.DeveloperID
                        ,DeveloperName = entity.DeveloperName
                        ,OrgDeptOpinion = entity.OrgDeptOpinion
                        ,OrgDeptOpinionTime = !entity.OrgDeptOpinionTime.HasValue ? "" : entity.OrgDeptOpinionTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,IsFinished = entity.IsFinished
                        ,FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,Status = entity.Status
                        ,IDN = entity.IDN
                        ,StartFlowFlag = entity.StartFlowFlag
                        ,IsFlowEnd = entity.IsFlowEnd
                        ,Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,Sys_Creater = entity.Sys_Creater
                        ,EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)
                        ,EditUserId = entity.EditUserId
                        ,IsTemp = entity.IsTemp
                        ,IsChecked = entity.IsChecked
                        ,IsValid = entity.IsValid
                        ,DelFlag = entity.DelFlag
                        ,OrderNo = entity.OrderNo
                        ,Backup1 = entity.Backup1
                        ,Backup2 = entity.Backup2
                        ,Backup3 = entity.Backup3
                        ,Backup4 = entity.Backup4
                        ,Backup5 = entity.Backup5
                    }
                )
            };

            // 返回JSON结果
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 用于外键下拉选项使用。查询 PartyJoin05 返回 JSON 数据,给jqGrid使用。
        /// </summary>
        /// <returns>返回 PartyJoin05 的JSON 数据。</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin05OID)
        {
            // With a non-null, non-empty PartyJoin05OID the list comes from FindListById and
            // paging and keywords are ignored. With null or "" the paged keyword search is used.
            // Only a bare array of rows is returned, with no total, page or records. Each row's
            // Name holds the UserID Guid, not a user name, so a dropdown shows that id as its
            // text.
            IList<PartyJoin05> entities = new List<PartyJoin05>();
            // 查询数据
            if (PartyJoin05OID != null && PartyJoin05OID != "")
                entities = _IPartyJoin05Bll.FindListById(PartyJoin05OID);
            else
                entities = _IPartyJoin05Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            // 输出到客户端
            var JsonData = entities.Select(entity =>
                    new {
                        id = entity.PartyJoin05OID
                       ,Name = entity.UserID
                       , PartyJoin05OID = entity.PartyJoin05OID

                       , UserID = entity.UserID
                    }
                );

            // 返回JSON结果
            return Content(JsonHelper.ToJson(JsonData));
        }

		/// <summary>
		/// 获取 PartyJoin05 表单数据。
		/// </summary>
        /// <param name="KeyValue">实体的Key值。</param>
		/// <returns>返回 PartyJoin05 的JSON 数据。</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A non-empty KeyValue goes through Guid.Parse, which throws FormatException for text
            // that is not a Guid; nothing here catches it. An empty key yields a blank entity, and
            // the JSON then carries a fresh Guid.NewGuid() as PartyJoin05OID, so two calls for a
            // new form return two different ids. Missing dates are sent as DateTime.Now.ToString()
            // in the server's current culture, not the invariant "yyyy-MM-dd HH:mm:ss" used for
            // stored dates, so a client can get both formats. Missing booleans become true,
            // missing Age and OrderNo become 0, and a missing IDN takes the logged-in user's IDN.
            PartyJoin05 targetEntity = null;

            // 根据主键查询实体。
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // 根据主键查询实体。
                targetEntity = _IPartyJoin05Bll.LoadFromId(Guid.Parse(KeyValue));

            }
            else
            {
                // 新增加的实体。
                targetEntity = new PartyJoin05();
            }

            // JSON返回指定属性。
            var jsonData =
                    new
                    {
                        Sys_Creater_Text = targetEntity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(targetEntity.Sys_Creater).UserName,
                        PartyJoin05OID = targetEntity.PartyJoin05OID == default(Guid) ? Guid.NewGuid() : targetEntity.PartyJoin05OID,
                        UserID = targetEntity.UserID == default(Guid) ? default(Guid) : targetEntity.UserID,
                        UserName = (targetEntity.UserName) ?? "",
                        OrgID = targetEntity.OrgID == default(Guid) ? default(Guid) : targetEntity.OrgID,
                        OrgName = (targetEntity.OrgName) ?? "",
                        Gender = !targetEntity.Gender.HasValue ? true : targetEntity.Gender,
                        Peoples = (targetEntity.Peoples) ?? "",
                        NativePlace = (targetEntity.NativePlace) ?? "",
                        Age = !targetEntity.Age.HasValue ? 0 : targetEntity.Age,
                        CalendarBirth = !targetEntity.CalendarBirth.HasValue ? DateTime.Now.ToString() : targetEntity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Edication = (targetEntity.Edication) ?? "",
                        JoinWorkTime = !targetEntity.JoinWorkTime.HasValue ? DateTime.Now.ToString() : targetEntity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        JoinCompanyTime = !targetEntity.JoinCompanyTime.HasValue ? DateTime.Now.ToString() : targetEntity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Post = (targetEntity.Post) ?? "",
                        WorkTitle = (targetEntity.WorkTitle) ?? "",
                        JoinYouthLeagueTime = !targetEntity.JoinYouthLeagueTime.HasValue ? DateTime.Now.ToString() : targetEntity.JoinYouthLeagueTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        YouthLeaguePost = (targetEntity.YouthLeaguePost) ?? "",
                        ApplyJoinPartyTime = !targetEntity.ApplyJoinPartyTime.HasValue ? DateTime.Now.ToString() : targetEntity.ApplyJoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        PartyID = targetEntity.PartyID == default(Guid) ? default(Guid) : targetEntity.PartyID,
                        PartyName = (targetEntity.PartyName) ?? "",
                        Meeting_FK = targetEntity.Meeting_FK == default(Guid) ? default(Guid) : targetEntity.Meeting_FK,
                        MeetingName = (targetEntity.MeetingName) ?? "",
                        MeetingTime = !targetEntity.MeetingTime.HasValue ? DateTime.Now.ToString() : targetEntity.MeetingTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        MeetingAttendeesID = (targetEntity.MeetingAttendeesID) ?? "",
                        MeetingAttendeesName = (targetEntity.MeetingAttendeesName) ?? "",
                        MeetingContent = (targetEntity.MeetingContent) ?? "",
                        DeveloperID = targetEntity.DeveloperID == default(Guid) ? default(Guid) : targetEntity.DeveloperID,
                        DeveloperName = (targetEntity.DeveloperName) ?? "",
                        OrgDeptOpinion = (targetEntity.OrgDeptOpinion) ?? "",
                        OrgDeptOpinionTime = !targetEntity.OrgDeptOpinionTime.HasValue ? DateTime.Now.ToString() : targetEntity.OrgDeptOpinionTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        IsFinished = !targetEntity.IsFinished.HasValue ? true : targetEntity.IsFinished,
                        FinishTime = !targetEntity.FinishTime.HasValue ? DateTime.Now.ToString() : targetEntity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Status = (targetEntity.Status) ?? "",
                        IDN = !targetEntity.IDN.HasValue ? CurrentLoginUser.IDN : targetEntity.IDN,
                        StartFlowFlag = !targetEntity.StartFlowFlag.HasValue ? true : targetEntity.StartFlowFlag,
                        IsFlowEnd = !targetEntity.IsFlowEnd.HasValue ? true : targetEntity.IsFlowEnd,
                        Sys_CreateTime = !targetEntity.Sys_CreateTime.HasValue ? DateTime.Now.ToString() : targetEntity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = targetEntity.Sys_Creater == default(Guid) ? default(Guid) : targetEntity.Sys_Creater,
                        EditDate = !targetEntity.EditDate.HasValue ? DateTime.Now.ToString() : targetEntity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        EditUserId = targetEntity.EditUserId == default(Guid) ? default(Guid) : targetEntity.EditUserId,
                        IsTemp = !targetEntity.IsTemp.HasValue ? true : targetEntity.IsTemp,
                        IsChecked = !targetEntity.IsChecked.HasValue ? true : targetEntity.IsChecked,
                        IsValid = !targetEntity.IsValid.HasValue ? true : targetEntity.IsValid,
                        DelFlag = !targetEntity.DelFlag.HasValue ? true : targetEntity.DelFlag,
                        OrderNo = !targetEntity.OrderNo.HasValue ? 0 : targetEntity.OrderNo,
                        Backup1 = (targetEntity.Backup1) ?? "",
                        Backup2 = (targetEntity.Backup2) ?? "",
                        Backup3 = (targetEntity.Backup3) ?? "",
                        Backup4 = (targetEntity.Backup4) ?? "",
                        Backup5 = (targetEntity.Backup5) ?? ""
                    };

            // 返回JSON格式数据对象。
            string JsonString = JsonHelper.ToJson(jsonData);

            // The JSON is returned as plain string Content rather than a JsonResult, so the page
            // has to parse the text itself.
            return Content(JsonString);
        }

        //打印
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            // Loads the record the same way as EntityJson: a non-empty key is parsed with
            // Guid.Parse, which throws on bad text, and an empty key gives a blank entity.
            PartyJoin05 targetEntity = null;

            //根据主键查询实体。
            if (!string.IsNullOrEmpty(KeyValue))
            {
                //根据主键查询实体。
                targetEntity = _IPartyJoin05Bll.LoadFromId(Guid.Parse(KeyValue));

            }
            else
            {
                //新增加的实体。
                targetEntity = new PartyJoin05();
            }
            // Looks up the workflow instance by the raw KeyValue string, even when it is empty,
            // and reads only the first table of the returned DataSet. Only the first row's
            // FlowInstanceId is used; with no rows the id is "", which later skips the opinion
            // query.
            DataTable flowTable = _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue).Tables[0];
            string flowInstId = flowTable.Rows.Count > 0 ? flowTable.Rows[0]["FlowInstanceId"].ToString() : "";

            // The three arrays are read together by index to form one condition, proceIntId =
            // flowInstId. More conditions would need an entry at the same position in each array.
            string[] fieldName1 = { "proceIntId" };
            string[] fieldValue1 = { flowInstId };
            string[] option1 = { "=" };
            // A fresh JqGridParam is passed by ref only because the opinion query requires one;
            // its paging values after the call are never read.
            JqGridParam jqgridpara = new JqGridParam();

            // When no workflow instance was found the query is skipped and an empty list keeps all
            // six opinion strings at "".
            var opinionList = flowInstId == "" ? new List<TEntityWorkItemOpinion>() : _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridpara, fieldName1, fieldValue1, option1);

            // These stay "" unless an opinion with the matching activity id is found, and they are
            // sent as "" in that case.
            string partyBranchOpinion = "";
            string partyBranchOpinionPersonName = "";
            string partyBranchOpinionTime = "";

            string orgOpinion = "";
            string orgOpinionPersonName = "";
            string orgOpinionTime = "";

            // Opinions are applied in the order the query returns them. When several share an
            // activity id the last one wins: with two opinions for the first activity id, the
            // second one's text, name and time are printed.
            foreach (var i in opinionList)
            {
                // Only two activity ids are acted on; opinions from any other activity are
                // ignored.
                switch (i.ActDefId)
                {
                    // Fills the partyBranch* output fields. CreateTime.ToString() uses the
                    // server's current culture, unlike the fixed "yyyy-MM-dd" used for the
                    // entity's own dates.
                    case "PartyJoin_Wor2_Act2":
                        partyBranchOpinion = i.Opinion;
                        partyBranchOpinionPersonName = i.DomainName;
                        partyBranchOpinionTime = i.CreateTime.ToString();
                        break;
                    // Fills the orgOpinion* fields, and also copies the opinion and its time onto
                    // the entity and saves it. Building this print output therefore changes the
                    // stored record, and it saves once for every matching opinion. The JSON below
                    // then shows the updated OrgDeptOpinion and OrgDeptOpinionTime.
                    case "PartyJoin_Wor2_Act3":

                        orgOpinion = i.Opinion;
                        orgOpinionPersonName = i.DomainName;
                        orgOpinionTime = i.CreateTime.ToString();
                        // These assignments come before SaveOrUpdate so the save carries the
                        // opinion; moving them below the save would leave the stored record
                        // unchanged.
                        targetEntity.OrgDeptOpinion = i.Opinion;
                        targetEntity.OrgDeptOpinionTime = i.CreateTime;
                        _IPartyJoin05Bll.SaveOrUpdate(targetEntity);
                        break;
                    default:
                        break;
                }
             
            }
            //JSON返回指定属性。
            var jsonData =
                    new
                    {
                        Sys_Creater_Text = targetEntity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(targetEntity.Sys_Creater).UserName,
                        PartyJoin05OID = targetEntity.PartyJoin05OID == default(Guid) ? Guid.NewGuid() : targetEntity.PartyJoin05OID,
                        UserID = targetEntity.UserID == default(Guid) ? default(Guid) : targetEntity.UserID,
                        UserName = (targetEntity.UserName) ?? "",
                        OrgID = targetEntity.OrgID == default(Guid) ? default(Guid) : targetEntity.OrgID,
                        OrgName = (targetEntity.OrgName) ?? "",
                        Gender = targetEntity.Gender==true?"男":"女" ,
                        Peoples = (targetEntity.Peoples) ?? "",
                        NativePlace = (targetEntity.NativePlace) ?? "",
                        Age = !targetEntity.Age.HasValue ? 0 : targetEntity.Age,
                        CalendarBirth = !targetEntity.CalendarBirth.HasValue ? DateTime.Now.ToString() : targetEntity.CalendarBirth.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        Edication = (targetEntity.Edication) ?? "",
                        JoinWorkTime = !targetEntity.JoinWorkTime.HasValue ? DateTime.Now.ToString() : targetEntity.JoinWorkTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        JoinCompanyTime = !targetEntity.JoinCompanyTime.HasValue ? DateTime.Now.ToString() : targetEntity.JoinCompanyTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        Post = (targetEntity.Post) ?? "",
                        WorkTitle = (targetEntity.WorkTitle) ?? "",
                        JoinYouthLeagueTime = !targetEntity.JoinYouthLeagueTime.HasValue ? DateTime.Now.ToString() : targetEntity.JoinYouthLeagueTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        YouthLeaguePost = (targetEntity.YouthLeaguePost) ?? "",
                        ApplyJoinPartyTime = !targetEntity.ApplyJoinPartyTime.HasValue ? DateTime.Now.ToString() : targetEntity.ApplyJoinPartyTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        PartyID = targetEntity.PartyID == default(Guid) ? default(Guid) : targetEntity.PartyID,
                        PartyName = (targetEntity.PartyName) ?? "",
                        Meeting_FK = targetEntity.Meeting_FK == default(Guid) ? default(Guid) : targetEntity.Meeting_FK,
                        MeetingName = (targetEntity.MeetingName) ?? "",
                        MeetingTime = !targetEntity.MeetingTime.HasValue ? DateTime.Now.ToString() : targetEntity.MeetingTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        MeetingAttendeesID = (targetEntity.MeetingAttendeesID) ?? "",
                        MeetingAttendeesName = (targetEntity.MeetingAttendeesName) ?? "",
                        MeetingContent = (targetEntity.MeetingContent) ?? "",
                        DeveloperID = targetEntity.DeveloperID == default(Guid) ? default(Guid) : targetEntity.DeveloperID,
                        DeveloperName = (targetEntity.DeveloperName) ?? "",
                        OrgDeptOpinion = (targetEntity.OrgDeptOpinion) ?? "",
                        OrgDeptOpinionTime = !targetEntity.OrgDeptOpinionTime.HasValue ? DateTime.Now.ToString() : targetEntity.OrgDeptOpinionTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        IsFinished = !targetEntity.IsFinished.HasValue ? true : targetEntity.IsFinished,
                        FinishTime = !targetEntity.FinishTime.HasValue ? DateTime.Now.ToString() : targetEntity.FinishTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        Status = (targetEntity.Status) ?? "",
                        IDN = !targetEntity.IDN.HasValue ? CurrentLoginUser.IDN : targetEntity.IDN,
                        StartFlowFlag = !targetEntity.StartFlowFlag.HasValue ? true : targetEntity.StartFlowFlag,
                        IsFlowEnd = !targetEntity.IsFlowEnd.HasValue ? true : targetEntity.IsFlowEnd,
                        Sys_CreateTime = !targetEntity.Sys_CreateTime.HasValue ? DateTime.Now.ToString() : targetEntity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = targetEntity.Sys_Creater == default(Guid) ? default(Guid) : targetEntity.Sys_Creater,
                        EditDate = !targetEntity.EditDate.HasValue ? DateTime.Now.ToString() : targetEntity.EditDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                        EditUserId = targetEntity.EditUserId == default(Guid) ? default(Guid) : targetEntity.EditUserId,
                        IsTemp = !targetEntity.IsTemp.HasValue ? true : targetEntity.IsTemp,
                        IsChecked = !targetEntity.IsChecked.HasValue ? true : targetEntity.IsChecked,
                        IsValid = !targetEntity.IsValid.HasValue ? true : targetEntity.IsValid,
                        DelFlag = !targetEntity.DelFlag.HasValue ? true : targetEntity.DelFlag,
                        OrderNo = !targetEntity.OrderNo.HasValue ? 0 : targetEntity.OrderNo,
                        Backup1 = (targetEntity.Backup1) ?? "",
                        Backup2 = (targetEntity.Backup2) ?? "",
                        Backup3 = (targetEntity.Backup3) ?? "",
                        Backup4 = (targetEntity.Backup4) ?? "",
                        Backup5 = (targetEntity.Backup5) ?? "",
                        partyBranchOpinion = partyBranchOpinion,
                        partyBranchOpinionPersonName = partyBranchOpinionPersonName,
                        partyBranchOpinionTime = partyBranchOpinionTime,
                        orgOpintion = (orgOpinion) ?? "",
                        orgOpintionPersonName = (orgOpinionPersonName) ?? "",
                        orgOpintionTime = (orgOpinionTime) ?? "",
                    };

            // 返回JSON格式数据对象。
            string JsonString = JsonHelper.ToJson(jsonData);

            // Unlike EntityJson, Gender is sent as "男" when true and "女" for false or null, and
            // stored dates use "yyyy-MM-dd". The org opinion keys are spelled orgOpintion,
            // orgOpintionPersonName and orgOpintionTime, and the print page must read those exact
            // names.
            return Content(JsonString);
        }
        /// <summary>
        /// 提交 PartyJoin05 表单数据。
        /// </summary>
        /// <param name="KeyValue">实体的Key值。</param>
        /// <param name="formT">实体数据。</param>
        /// <returns>返回消息字符串。</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PartyJoin05 formT, String Gender1)
        {
            // Every failure inside, including a bad KeyValue for Guid.Parse or a failed lookup or
            // save, is caught and turned into a Code "-1" message instead of an error response.
            try
            {
                // 获取实体。
                PartyJoin05 targetEntity = new PartyJoin05();

                // 操作名称。
                string actionTitle = "";

                //根据主键值标识进行阅读编辑数据。
                if (string.IsNullOrEmpty(KeyValue))
                {
                    // 新增。
                    actionTitle = "新增成功。";
                    // A new record's id is always generated here, so any PartyJoin05OID posted in
                    // formT is ignored. On edit, the loaded entity keeps stored values for fields
                    // not assigned below: IsTemp, IsChecked, DelFlag, OrderNo, EditDate and
                    // EditUserId.
                    targetEntity.PartyJoin05OID = Guid.NewGuid();
                }
                else
                {
                    // 编辑。
                    actionTitle = "编辑成功。";
                    // 得到实体对象。
                    targetEntity = _IPartyJoin05Bll.LoadFromId(Guid.Parse(KeyValue));
                }

                //自动更改属性

                TUser user = new TUser();
                // An empty UserID gives a blank TUser, so UserName, OrgID and OrgName are taken
                // from that blank object. Otherwise all three come from the user record and never
                // from the posted form.
                user = formT.UserID.IsEmptyGuid() ? new TUser() : _ITUserBll.FindEntityByGet(formT.UserID);

                targetEntity.UserID = formT.UserID;
                targetEntity.UserName = user.UserName;
                targetEntity.OrgID = user.DeptID;
                targetEntity.OrgName = user.DeptName;
                // Gender comes from the separate Gender1 value rather than formT. Only the exact
                // string "1" gives true; "0", null or any other text gives false.
                targetEntity.Gender = Gender1 == "1" ? true : false;
                targetEntity.Peoples = formT.Peoples;
                targetEntity.NativePlace = formT.NativePlace;
                targetEntity.Age = formT.Age;
                targetEntity.CalendarBirth = formT.CalendarBirth;
                targetEntity.Edication = formT.Edication;
                targetEntity.JoinWorkTime = formT.JoinWorkTime;
                targetEntity.JoinCompanyTime = formT.JoinCompanyTime;
                targetEntity.Post = formT.Post;
                targetEntity.WorkTitle = formT.WorkTitle;
                targetEntity.JoinYouthLeagueTime = formT.JoinYouthLeagueTime;
                targetEntity.YouthLeaguePost = formT.YouthLeaguePost;
                targetEntity.ApplyJoinPartyTime = formT.ApplyJoinPartyTime;
                targetEntity.PartyID = formT.PartyID;
                // The party name is looked up from the organization, not taken from the form; an
                // empty PartyID stores "".
                targetEntity.PartyName = formT.PartyID.IsEmptyGuid() ? "" : _ITOrganizeBll.FindEntityByGet(formT.PartyID).OrgName;
                targetEntity.Meeting_FK = formT.Meeting_FK;
                // Here MeetingName comes straight from the form, unlike SubmitFormForPartyJoin,
                // which looks it up from Meeting_FK.
                targetEntity.MeetingName = formT.MeetingName;
                targetEntity.MeetingTime = formT.MeetingTime;
                targetEntity.MeetingAttendeesID = formT.MeetingAttendeesID;
                targetEntity.MeetingAttendeesName = formT.MeetingAttendeesName;
                targetEntity.MeetingContent = formT.MeetingContent;
                targetEntity.DeveloperID = formT.DeveloperID;
                // The developer's name is looked up from the user record; an empty DeveloperID
                // stores "".
                targetEntity.DeveloperName = formT.DeveloperID.IsEmptyGuid() ? "" : _ITUserBll.FindEntityByGet(formT.DeveloperID).UserName;
                targetEntity.OrgDeptOpinion = formT.OrgDeptOpinion;
                targetEntity.OrgDeptOpinionTime = formT.OrgDeptOpinionTime;
                // IsFinished is set to true and FinishTime to the current time on every submit,
                // edits included, so FinishTime moves forward with each save.
                targetEntity.IsFinished = true;
                targetEntity.FinishTime = DateTime.Now;
                targetEntity.Status = formT.Status;
                // IDN is overwritten with the submitting user's IDN on every save, so editing
                // someone else's record moves it to the editor's IDN.
                targetEntity.IDN = CurrentLoginUser.IDN;
                // Flow flags and creation stamps are set only for a new record; edits keep the
                // stored creator, creation time and flow state.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    targetEntity.StartFlowFlag = false;
                    targetEntity.IsFlowEnd = false;
                    targetEntity.Sys_CreateTime = DateTime.Now;
                    targetEntity.Sys_Creater = CurrentUserId;
                }
                // IsValid is forced to true on every save, whatever the stored value was.
                targetEntity.IsValid = true;
                targetEntity.Backup1 = formT.Backup1;
                targetEntity.Backup2 = formT.Backup2;
                targetEntity.Backup3 = formT.Backup3;
                targetEntity.Backup4 = formT.Backup4;
                targetEntity.Backup5 = formT.Backup5;

               
                // One SaveOrUpdate call serves both insert and update, chosen by the service.
                _IPartyJoin05Bll.SaveOrUpdate(targetEntity);

                // 返回JSON数据。
                JsonMessage jsonMessage = new JsonMessage()
                {
                    Success = true,
                    Code = "1",
                    Message = targetEntity.PartyJoin05OID.ToString()
                };
              
                // On success the record id is sent in Message, so the caller learns the generated
                // id of a new record.
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // 返回JSON数据。
                JsonMessage jsonMessage = new JsonMessage()
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                // The exception text is appended to the fixed failure prefix and returned with
                // Success false.
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// Always builds a new entity whose id is the caller-supplied KeyValue, so the client
        /// decides the id. Fields not assigned below keep the defaults of a fresh PartyJoin05
        /// rather than any stored values. Creation time, creator and flow flags are reset on every
        /// call, unlike SubmitForm, and there is no HttpPost attribute on this action.
        /// </summary>
        public ActionResult SubmitFormForPartyJoin(string KeyValue, PartyJoin05 formT, String Gender1)
        {
            try
            {
                // 获取实体。
                PartyJoin05 targetEntity = new PartyJoin05();


                // 新增。
                targetEntity.PartyJoin05OID = Guid.Parse(KeyValue);


                //自动更改属性

                TUser user = new TUser();
                // Same user lookup as SubmitForm: UserName, OrgID and OrgName come from the user
                // record, or from a blank TUser when UserID is empty.
                user = formT.UserID.IsEmptyGuid() ? new TUser() : _ITUserBll.FindEntityByGet(formT.UserID);

                targetEntity.UserID = formT.UserID;
                targetEntity.UserName = user.UserName;
                targetEntity.OrgID = user.DeptID;
                targetEntity.OrgName = user.DeptName;
                targetEntity.Gender = Gender1 == "1" ? true : false;
                targetEntity.Peoples = formT.Peoples;
                targetEntity.NativePlace = formT.NativePlace;
                targetEntity.Age = formT.Age;
                targetEntity.CalendarBirth = formT.CalendarBirth;
                targetEntity.Edication = formT.Edication;
                targetEntity.JoinWorkTime = formT.JoinWorkTime;
                targetEntity.JoinCompanyTime = formT.JoinCompanyTime;
                targetEntity.Post = formT.Post;
                targetEntity.WorkTitle = formT.WorkTitle;
                targetEntity.JoinYouthLeagueTime = formT.JoinYouthLeagueTime;
                targetEntity.YouthLeaguePost = formT.YouthLeaguePost;
                targetEntity.ApplyJoinPartyTime = formT.ApplyJoinPartyTime;
                targetEntity.PartyID = formT.PartyID;
                targetEntity.PartyName = formT.PartyID.IsEmptyGuid() ? "" : _ITOrganizeBll.FindEntityByGet(formT.PartyID).OrgName;
                targetEntity.Meeting_FK = formT.Meeting_FK;
                // The posted MeetingName is ignored. The name is fetched from the meeting when
                // Meeting_FK is not the empty Guid, and stays null otherwise.
                targetEntity.MeetingName = formT.Meeting_FK != default(Guid) && formT.Meeting_FK != null ? _IPMeetingBll.FindEntityByGet(formT.Meeting_FK).MeetingName : null;
                targetEntity.MeetingTime = formT.MeetingTime;
                targetEntity.MeetingAttendeesID = formT.MeetingAttendeesID;
                targetEntity.MeetingAttendeesName = formT.MeetingAttendeesName;
                targetEntity.MeetingContent = formT.MeetingContent;
                targetEntity.DeveloperID = formT.DeveloperID;
                targetEntity.DeveloperName = formT.DeveloperID.IsEmptyGuid() ? "" : _ITUserBll.FindEntityByGet(formT.DeveloperID).UserName;
                targetEntity.OrgDeptOpinion = formT.OrgDeptOpinion;
                targetEntity.OrgDeptOpinionTime = formT.OrgDeptOpinionTime;
                targetEntity.IsFinished = true;
                targetEntity.FinishTime = DateTime.Now;
                targetEntity.Status = formT.Status;
                targetEntity.IDN = CurrentLoginUser.IDN;
                // Flow flags and creation stamps are set unconditionally here, because this action
                // always treats the record as new.
                targetEntity.StartFlowFlag = false;
                targetEntity.IsFlowEnd = false;
                targetEntity.Sys_CreateTime = DateTime.Now;
                targetEntity.Sys_Creater = CurrentUserId;
                targetEntity.IsValid = true;
                targetEntity.Backup1 = formT.Backup1;
                targetEntity.Backup2 = formT.Backup2;
                targetEntity.Backup3 = formT.Backup3;
                targetEntity.Backup4 = formT.Backup4;
                targetEntity.Backup5 = formT.Backup5;


                // The same save call as SubmitForm; the service decides whether this id is
                // inserted or updated.
                _IPartyJoin05Bll.SaveOrUpdate(targetEntity);

                // 返回JSON数据。
                JsonMessage jsonMessage = new JsonMessage()
                {
                    Success = true,
                    Code = "1",
                    Message = targetEntity.PartyJoin05OID.ToString()
                };

                // The success message carries the caller-supplied id back as Message.
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // 返回JSON数据。
                JsonMessage jsonMessage = new JsonMessage()
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                // As in SubmitForm, any exception is reported as Code "-1" with its message
                // appended.
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// 删除 PartyJoin05 表单数据。
        /// </summary>
        /// <param name="KeyValues">实体Key值的ID字符，以逗号隔开。</param>
        /// <returns>返回消息字符串。</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // KeyValues is a comma-separated list of ids, for example "id1,id2", which leads to
            // two Delete calls. A null KeyValues or an id that Guid.Parse rejects throws and is
            // reported as Code "-1". Deletions done before the bad id are not rolled back here.
            try
            {
                // 默认成功。
                bool successFlag = true;

                // 返回操作消息。
                string message = "删除失败。";

                // 将多个ID分割成数组。
                string[] values = KeyValues.Split(',');
                foreach (string t in values)
                {
                    message = "有被引用的地方，不能删除。";
                }

                // 代表删除成功标识。
                if (successFlag)
                {
                    //循环删除多个实体。
                    foreach (string t in values)
                    {

                        // 执行删除实体操作。
                        _IPartyJoin05Bll.Delete(Guid.Parse(t));

                    }

                    // Reached only after every id was deleted without an exception; the response
                    // then reports success.
                    message = "删除成功。";
                }

                // 返回JSON数据。
                JsonMessage jsonMessage = new JsonMessage()
                {
                    Success = true,
                    Code = "1",
                    Message = message
                };
                // Success is always true on this path; failures only reach the catch block.
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // 返回JSON数据。
                JsonMessage jsonMessage = new JsonMessage()
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(jsonMessage.ToString());
            }
        }


        /// <summary>
        /// An empty or null KeyValue means the logged-in user; otherwise it must parse as a Guid.
        /// Nothing is caught, so a bad id surfaces as an error response. The result pre-fills a
        /// form from the user's profile, with "" for missing text and dates and the empty Guid for
        /// a missing department.
        /// </summary>
        public ActionResult GetDeveloperInfo(String KeyValue)
        {
            
            TUser developInDeptChargeUser = new TUser();

            // One user lookup serves every field below; the code assumes it returns an object, and
            // each field is read from it without a null check.
            developInDeptChargeUser = _ITUserBll.FindEntityByGet(KeyValue.IsNullOrEmpty() ? CurrentUserId : Guid.Parse(KeyValue));
            PartyJoin01 partyApply = new PartyJoin01();
            // Only the first application found for the user is used. When there is none,
            // FirstOrDefault gives null and applyPartyTime is sent as "".
            partyApply = _IPartyJoin01Bll.FindPartyApplyByUserID(KeyValue.IsNullOrEmpty() ? CurrentUserId.ToString() : KeyValue).FirstOrDefault();

            // Age is computed from the birth date by GetAgeByBirthdate, not copied from stored
            // data, and is 0 when there is no birth date. Dates are "yyyy-MM-dd" in the invariant
            // culture.
            var json = new
            {
                gender = developInDeptChargeUser.Gender.IsNullOrEmpty() ? "" : developInDeptChargeUser.Gender,
                peoples = developInDeptChargeUser.Peoples.IsNullOrEmpty() ? "" : developInDeptChargeUser.Peoples,
                nativePlace = developInDeptChargeUser.NativePlace.IsNullOrEmpty() ? "" : developInDeptChargeUser.NativePlace,
                age = developInDeptChargeUser.CalendarBirth.HasValue ? _ITUserBll.GetAgeByBirthdate(Convert.ToDateTime(developInDeptChargeUser.CalendarBirth)) : 0,
                calendarBirth = developInDeptChargeUser.CalendarBirth.HasValue ? developInDeptChargeUser.CalendarBirth.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : "",
                joinWorkTime = developInDeptChargeUser.JoinWorkTime.HasValue ? developInDeptChargeUser.JoinWorkTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : "",
                joinCompanyTime = developInDeptChargeUser.JoinCompanyTime.HasValue ? developInDeptChargeUser.JoinCompanyTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : "",
                post = developInDeptChargeUser.Post.IsNullOrEmpty() ? "" : developInDeptChargeUser.Post,
                deptId = developInDeptChargeUser.DeptID.IsEmptyGuid()?default(Guid):developInDeptChargeUser.DeptID,
                deptName = developInDeptChargeUser.DeptName.IsNullOrEmpty()?"":developInDeptChargeUser.DeptName,
                eduBackground = developInDeptChargeUser.EduBackground.IsNullOrEmpty()?"":developInDeptChargeUser.EduBackground,
                applyPartyTime = partyApply == null || !partyApply.Sys_CreateTime.HasValue ? "" : partyApply.Sys_CreateTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo)
            };
            // Serialized the same way as the other read actions and returned as text.
            return Content(JsonHelper.ToJson(json));
        }
        /// <summary>
        /// UserOids is a comma-separated list of user ids. Each one is looked up with
        /// FindPartyJoin05ByUserId, and ids with no record are skipped. For "u1,u2,u3" where u2 has
        /// no record the table has 2 rows. A null UserOids throws, since nothing here catches it.
        /// </summary>
        public ActionResult PrintTotalRecommendTable(string UserOids)
        {
            string[] userOids = UserOids.Split(',');

            IList<PartyJoin05> entites = new List<PartyJoin05>();
            foreach (string j in userOids)
            {
          
               PartyJoin05 partyJoin05 = _IPartyJoin05Bll.FindPartyJoin05ByUserId(j);
               if (partyJoin05!=null)
               {
                   entites.Add(partyJoin05);
               }
            }
            // The table has one row per found record and 10 columns, in this order: sequence,
            // name, gender, ethnic field, birth date, education, post, apply date, finish date and
            // a fixed last column.
            string[,] totalTable = new string[entites.Count, 10];
            for (int j = 0; j < entites.Count; j++)
            {
                // The sequence number is the 1-based position among found records, not in the
                // input. In the example above u3 is numbered "2".
                totalTable[j, 0] = (Convert.ToInt32(j) + 1).ToString();
                totalTable[j, 1] = entites[j].UserName;
                // A null Gender prints as "女", the same as false.
                totalTable[j, 2] = entites[j].Gender == true ? "男" : "女";
                totalTable[j, 3] = entites[j].Peoples;
                totalTable[j, 4] = !entites[j].CalendarBirth.HasValue ? "" : entites[j].CalendarBirth.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                totalTable[j, 5] = entites[j].Edication;
                totalTable[j, 6] = entites[j].Post;
                totalTable[j, 7] = !entites[j].ApplyJoinPartyTime.HasValue ? "" : entites[j].ApplyJoinPartyTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                // The eighth and ninth columns come from ApplyJoinPartyTime and FinishTime, with
                // "" for missing dates.
                totalTable[j, 8] = !entites[j].FinishTime.HasValue ? "" : entites[j].FinishTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
                // The last column is always the same fixed text for every row.
                totalTable[j, 9] = "无";

            }

            // The table is wrapped under the key totalRecommendTable, and how the 2D array appears
            // in the JSON depends on JsonHelper.ToJson.
            var json = new
            {
                totalRecommendTable = totalTable
            };

            return Content(JsonHelper.ToJson(json));
        }

        /// <summary>
        /// Returns the default view with no model, so this action supplies no record data to the
        /// page.
        /// </summary>
        public ActionResult PrintTable()
        {
            return View();
        }

        /// <summary>
        /// Returns the default view with no model; the table rows come from
        /// PrintTotalRecommendTable, not from this action.
        /// </summary>
        public ActionResult TotalRecommendTable()
        {
            return View();
        }

	}
}
