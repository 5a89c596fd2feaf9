/*
 * Serves PartyJoin03 records to the web front end as JSON: paged grid lists, dropdown pairs, a
 * single record with form defaults, a print view that merges workflow opinions, saves from two
 * different forms, bulk delete, and a lookup of a user's personal details. Each action calls one
 * of the injected business-layer properties, or _ITUserBll and the current-user values inherited
 * from PublicController. It projects the entities into an anonymous object and returns text built
 * by JsonHelper.ToJson or JsonMessage.ToString. Stored dates are written with the invariant
 * culture, while missing dates in single-record responses fall back to DateTime.Now in the
 * server's current culture. EntityJsonForPrint also writes the branch opinion back to the record
 * before answering, so later list calls show it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Web;
using Microsoft.Office.Interop.Excel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.POIFS.FileSystem;
using System.Globalization;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Inherits PublicController, which supplies _ITUserBll, CurrentLoginUser and CurrentUserId
    /// used below. The save and delete actions catch every exception and answer with a JsonMessage
    /// whose Code is "-1" instead of an error page.
    /// </summary>
    public class PartyJoin03Controller : PublicController
    {

        #region // 依赖注入

        /// <summary>
        /// TPartyJoin03Bll
        /// </summary>
        public IPartyJoin03Bll _IPartyJoin03Bll {get;set;}

        /// <summary>
        /// Used only by GetDeveloperInfo to find the user's PartyJoin01 application, whose creation
        /// time is returned as BranchDate.
        /// </summary>
        public IPartyJoin01Bll _IPartyJoin01Bll { get; set; }

        /// <summary>
        /// Used only by EntityJsonForPrint to find the workflow process attached to a record id.
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }

        /// <summary>
        /// Used only by EntityJsonForPrint to read the opinions recorded in that workflow process.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }

        /// <summary>
        /// Used only by GetDeveloperInfo to turn the stored Peoples code into its display name.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        #endregion

        #region // 查询
        
        /// <summary>
        /// 查询 列表
        /// </summary>
        // ListJsonForGrid
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam,string keywords,string partyJoin03OID)
        {
            // Anonymous-object members are evaluated in the order written, so costtime is taken
            // before rows is built. It therefore covers the query but not the per-row projection
            // and the user lookups inside it.
            var watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, and its total, page and records are read back from it
            // afterwards, so the paging figures returned come from this call.
            IList<PartyJoin03> queryData =_IPartyJoin03Bll.FindListByForeignKeys(ref jqgridparam,keywords);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (
                    from entity in queryData
                    select new
                    {
                        
                        // One user lookup is made per row to show the creator's name; an empty
                        // creator GUID yields "" without a lookup.
                        Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                        PartyJoin03OID = entity.PartyJoin03OID,
                        UserID = entity.UserID,
                        UserName = entity.UserName,
                        OrgID = entity.OrgID,
                        OrgName = entity.OrgName,
                        Gender = entity.Gender,
                        Peoples = entity.Peoples,
                        NativePlace = entity.NativePlace,
                        CalendarBirth = !entity.CalendarBirth.HasValue ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Post = entity.Post,
                        JoinYouthLeagueTime = !entity.JoinYouthLeagueTime.HasValue ? "" : entity.JoinYouthLeagueTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        ApplyJoinPartyTime = !entity.ApplyJoinPartyTime.HasValue ? "" : entity.ApplyJoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        RefereeOpinoin = entity.RefereeOpinoin,
                        RefereeID = entity.RefereeID,
                        RefereeName = entity.RefereeName,
                        ReferDate = !entity.ReferDate.HasValue ? "" : entity.ReferDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        BranchOpinion = entity.BranchOpinion,
                        SecretaryID = entity.SecretaryID,
                        SecretaryName = entity.SecretaryName,
                        BranchDate = !entity.BranchDate.HasValue ? "" : entity.BranchDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        IsFinished = entity.IsFinished,
                        FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Status = entity.Status,
                        IDN = entity.IDN,
                        StartFlowFlag = entity.StartFlowFlag,
                        IsFlowEnd = entity.IsFlowEnd,
                        Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = entity.Sys_Creater,
                        EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                    }).ToArray()
            };
            // Returned as plain content text built by JsonHelper, not as an MVC JsonResult, so
            // JsonHelper's serializer decides the output format.
            return Content(JsonHelper.ToJson(JsonData));
        }


        /// <summary>
        /// 查询 列表
        /// </summary>
        // ListSelfJsonForGrid
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam,string keywords,string partyJoin03OID)
        {
            // Same shape and timing as ListJsonForGrid; only the query differs, with keywords and
            // paging going to FindSelfUnstartInfo instead.
            var watch = CommonHelper.TimerStart();
            IList<PartyJoin03> queryData =_IPartyJoin03Bll.FindSelfUnstartInfo(ref jqgridparam,keywords);
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (
                    from entity in queryData
                    select new
                    {
                        
                        // As in ListJsonForGrid, this costs one user lookup per row whose creator
                        // is not Guid.Empty.
                        Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                        PartyJoin03OID = entity.PartyJoin03OID,
                        UserID = entity.UserID,
                        UserName = entity.UserName,
                        OrgID = entity.OrgID,
                        OrgName = entity.OrgName,
                        Gender = entity.Gender,
                        Peoples = entity.Peoples,
                        NativePlace = entity.NativePlace,
                        CalendarBirth = !entity.CalendarBirth.HasValue ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Post = entity.Post,
                        JoinYouthLeagueTime = !entity.JoinYouthLeagueTime.HasValue ? "" : entity.JoinYouthLeagueTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        ApplyJoinPartyTime = !entity.ApplyJoinPartyTime.HasValue ? "" : entity.ApplyJoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        RefereeOpinoin = entity.RefereeOpinoin,
                        RefereeID = entity.RefereeID,
                        RefereeName = entity.RefereeName,
                        ReferDate = !entity.ReferDate.HasValue ? "" : entity.ReferDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        BranchOpinion = entity.BranchOpinion,
                        SecretaryID = entity.SecretaryID,
                        SecretaryName = entity.SecretaryName,
                        BranchDate = !entity.BranchDate.HasValue ? "" : entity.BranchDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        IsFinished = entity.IsFinished,
                        FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Status = entity.Status,
                        IDN = entity.IDN,
                        StartFlowFlag = entity.StartFlowFlag,
                        IsFlowEnd = entity.IsFlowEnd,
                        Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = entity.Sys_Creater,
                        EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                    }).ToArray()
            };
            return Content(JsonHelper.ToJson(JsonData));
        }



        /// <summary>
        /// 查询 列表
        /// </summary>
        // ListJsonForDdl
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam,string keywords,string PartyJoin03OID)
        {
            // The empty list is replaced on both branches below, so it only fixes the declared
            // type.
            IList<PartyJoin03> queryData =new List<PartyJoin03>();
            // A non-empty id switches to a lookup by id that ignores keywords and paging. Null or
            // "" falls back to the paged foreign-key search.
            if(PartyJoin03OID != null && PartyJoin03OID  != "")
                    queryData = _IPartyJoin03Bll.FindListById(PartyJoin03OID);
            else
                queryData =_IPartyJoin03Bll.FindListByForeignKeys(ref jqgridparam,keywords);

            // Each row becomes a Key/Value pair of record id and UserID, and the same two values
            // are repeated under their own property names. Paging totals are not returned, only
            // the rows.
            var JsonData =
                    from entity in queryData
                    select new
                    {
                        Key= entity.PartyJoin03OID,
                        Value= entity.UserID,
                        PartyJoin03OID= entity.PartyJoin03OID,
                        UserID= entity.UserID
                    }
                ;
            // The LINQ query is deferred and runs when JsonHelper.ToJson enumerates it.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region // 编辑

        /// <summary>
        /// 查询 实体
        /// </summary>
        // EntityJson
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PartyJoin03 entity = null;
            
            // An empty KeyValue means a new form. A non-empty value goes to Guid.Parse, which
            // throws FormatException for text that is not a GUID.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPartyJoin03Bll.LoadFromId(Guid.Parse(KeyValue));

            }
            else
            {
                entity = new PartyJoin03();
            }
             var Sys_Creater = entity.Sys_Creater;
            // Form defaults: an empty record id gets a fresh GUID, so two calls for a new form
            // return different ids. Missing strings become "", missing nullable flags become true,
            // OrderNo becomes 0 and IDN comes from the logged-in user. Missing dates become
            // DateTime.Now.ToString() in the current culture, while stored dates use the invariant
            // "yyyy-MM-dd HH:mm:ss" pattern.
            var JsonData = new { 
            
                    Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    PartyJoin03OID = entity.PartyJoin03OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin03OID,
                    UserID = entity.UserID == Guid.Empty ? Guid.Empty : entity.UserID,
                    UserName = entity.UserName == null ? "" : entity.UserName,
                    OrgID = entity.OrgID == Guid.Empty ? Guid.Empty : entity.OrgID,
                    OrgName = entity.OrgName == null ? "" : entity.OrgName,
                    Gender = !entity.Gender.HasValue ? true : entity.Gender,
                    Peoples = entity.Peoples == null ? "" : entity.Peoples,
                    NativePlace = entity.NativePlace == null ? "" : entity.NativePlace,
                    CalendarBirth = !entity.CalendarBirth.HasValue ? DateTime.Now.ToString() : entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    Post = entity.Post == null ? "" : entity.Post,
                    JoinYouthLeagueTime = !entity.JoinYouthLeagueTime.HasValue ? DateTime.Now.ToString() : entity.JoinYouthLeagueTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    ApplyJoinPartyTime = !entity.ApplyJoinPartyTime.HasValue ? DateTime.Now.ToString() : entity.ApplyJoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    RefereeOpinoin = entity.RefereeOpinoin == null ? "" : entity.RefereeOpinoin,
                    RefereeID = entity.RefereeID == Guid.Empty ? Guid.Empty : entity.RefereeID,
                    RefereeName = entity.RefereeName == null ? "" : entity.RefereeName,
                    ReferDate = !entity.ReferDate.HasValue ? DateTime.Now.ToString() : entity.ReferDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    BranchOpinion = entity.BranchOpinion == null ? "" : entity.BranchOpinion,
                    SecretaryID = entity.SecretaryID == Guid.Empty ? Guid.Empty : entity.SecretaryID,
                    SecretaryName = entity.SecretaryName == null ? "" : entity.SecretaryName,
                    BranchDate = !entity.BranchDate.HasValue ? DateTime.Now.ToString() : entity.BranchDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    IsFinished = !entity.IsFinished.HasValue ? true : entity.IsFinished,
                    FinishTime = !entity.FinishTime.HasValue ? DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    Status = entity.Status == null ? "" : entity.Status,
                    IDN =!entity.IDN.HasValue ? CurrentLoginUser.IDN: entity.IDN,
                    StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                    IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                    EditDate = !entity.EditDate.HasValue ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
                    IsTemp = !entity.IsTemp.HasValue ? true : entity.IsTemp,
                    IsChecked = !entity.IsChecked.HasValue ? true : entity.IsChecked,
                    IsValid = !entity.IsValid.HasValue ? true : entity.IsValid,
                    DelFlag = !entity.DelFlag.HasValue ? true : entity.DelFlag,
                    OrderNo = !entity.OrderNo.HasValue ? 0 : entity.OrderNo,
                    Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                    Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                    Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                    Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                    Backup5 = entity.Backup5 == null ? "" : entity.Backup5
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 提交数据

        /// <summary>
        /// 提交 保存
        /// </summary>
        // SubmitForm
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue,PartyJoin03 formT)
        {
            // Any exception, including a malformed KeyValue GUID or a failed save, becomes a
            // failure JsonMessage carrying the exception text.
            try
            {
               PartyJoin03 entity=new PartyJoin03();
               // Exactly "" selects the add message; any other value selects the edit message.
               string resultMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing loads the stored record and overwrites it from formT. Fields not
                    // copied below keep their stored values: OrderNo, IsTemp, IsChecked, IsValid,
                    // DelFlag, EditDate, EditUserId, the flow flags and the creator fields.
                    entity = _IPartyJoin03Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its id here on the server; any PartyJoin03OID posted in
                    // formT is not read.
                    entity.PartyJoin03OID = System.Guid.NewGuid();
                }

                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.OrgID = formT.OrgID;
                entity.OrgName = formT.OrgName;
                entity.Gender = formT.Gender;
                entity.Peoples = formT.Peoples;
                entity.NativePlace = formT.NativePlace;
                entity.CalendarBirth = formT.CalendarBirth;
                entity.Post = formT.Post;
                entity.JoinYouthLeagueTime = formT.JoinYouthLeagueTime;
                entity.ApplyJoinPartyTime = formT.ApplyJoinPartyTime;
                entity.RefereeOpinoin = formT.RefereeOpinoin;
                entity.RefereeID = formT.RefereeID;
                entity.RefereeName = formT.RefereeName;
                entity.ReferDate = formT.ReferDate;
                entity.BranchOpinion = formT.BranchOpinion;
                entity.SecretaryID = formT.SecretaryID;
                entity.SecretaryName = formT.SecretaryName;
                entity.BranchDate = formT.BranchDate;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                entity.Status = formT.Status;
                // IDN is always taken from the logged-in user, replacing whatever the stored
                // record or the form held.
                entity.IDN = CurrentLoginUser.IDN;
                // These are creation-only values: both flow flags start false, and the creator and
                // creation time are stamped once. Edits leave them untouched.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // The same SaveOrUpdate call is made for both new and loaded entities.
                _IPartyJoin03Bll.SaveOrUpdate(entity);
                
                
                // Success is Code "1" with Success true; the catch below answers with Code "-1"
                // and Success false.
                var JsonData = new JsonMessage { Success = true, Code = "1", Message = resultMsg };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                var JsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonData.ToString());
            }
        }


        #endregion

       #region //入党申请表单
        /// <summary>
        /// Builds the print data for one application and, as a side effect, saves the branch
        /// opinion found in its workflow into the record.
        /// </summary>
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            PartyJoin03 entity = null;
            
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws for a malformed KeyValue, and this action has no catch of its
                // own.
                entity = _IPartyJoin03Bll.LoadFromId(Guid.Parse(KeyValue));

            }
            else
            {
                // With an empty KeyValue the entity is blank, and the workflow lookup below still
                // runs with the empty key.
                entity = new PartyJoin03();
            }
            //思想汇报节点显示审核意见
            var procTable = _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue).Tables[0];
            // Only the first process row's FlowInstanceId is used. With no rows the id stays "",
            // and the opinion query below is skipped in favour of an empty list.
            string proceIntId = procTable.Rows.Count > 0 ? procTable.Rows[0]["FlowInstanceId"].ToString() : "";
            // These three parallel arrays form a single filter: property "proceIntId", the
            // instance id as its value, and "=" as the operator.
            string[] keyStr = new string[] { "proceIntId" };
            string[] keyIds = new string[] { proceIntId };
            string[] method = new string[] {"="};
            JqGridParam jqgridparam_entityWorkItemOpinion=new JqGridParam();
            IList<TEntityWorkItemOpinion> queryTEntityWorkItemOpinion = proceIntId == "" ? new List<TEntityWorkItemOpinion>() : _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridparam_entityWorkItemOpinion, keyStr, keyIds, method);
            // These locals stay "" unless a matching opinion exists. They are sent to the client
            // as Backup6, DomainName and OpinionLocation.
            string Backup6 ="";
            string DomainName ="";
            string OpinionLocation ="";
            foreach (TEntityWorkItemOpinion entityWorkItemOpinion in queryTEntityWorkItemOpinion)
            {
                // Only activity "PartyJoin_Wor1_Act2" is used, and all other opinions are ignored.
                // If several match, each one is saved in turn, so the last one in list order is
                // what remains in both the record and the locals.
                switch (entityWorkItemOpinion.ActDefId)
                {
                    case "PartyJoin_Wor1_Act2":
                        Backup6=entityWorkItemOpinion.Opinion;
                        DomainName = entityWorkItemOpinion.DomainName;
                        // Holds the opinion's creation time as formatted by DateTime.ToString() in
                        // the current culture.
                        OpinionLocation = entityWorkItemOpinion.CreateTime.ToString();
                        entity.BranchOpinion = entityWorkItemOpinion.Opinion;
                        entity.BranchDate = entityWorkItemOpinion.CreateTime;
                        // Because the save sits inside the loop, this read-style action writes to
                        // the database on every call that finds a matching opinion.
                        _IPartyJoin03Bll.SaveOrUpdate(entity);//预先修改表中信息 以后查询直接输出
                        break;
                    default:
                        break;
                }
            }

             var Sys_Creater = entity.Sys_Creater;
            // Unlike EntityJson, dates here use "yyyy-MM-dd" only and Gender becomes text.
            // BranchOpinion is not included, and its text reaches the client as Backup6.
            var JsonData = new { 
            
                    Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    PartyJoin03OID = entity.PartyJoin03OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin03OID,
                    UserID = entity.UserID == Guid.Empty ? Guid.Empty : entity.UserID,
                    UserName = entity.UserName == null ? "" : entity.UserName,//预先把申请人姓名插入，后续编辑时间改变，会丢失
                    OrgID = entity.OrgID == Guid.Empty ? Guid.Empty : entity.OrgID,
                    OrgName = entity.OrgName == null ? "" : entity.OrgName,
                    Gender =entity.Gender==true?"男":"女",
                    Peoples = entity.Peoples == null ? "" : entity.Peoples,
                    NativePlace = entity.NativePlace == null ? "" : entity.NativePlace,
                    CalendarBirth = !entity.CalendarBirth.HasValue ? DateTime.Now.ToString() : entity.CalendarBirth.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                    Post = entity.Post == null ? "" : entity.Post,
                    JoinYouthLeagueTime = !entity.JoinYouthLeagueTime.HasValue ? DateTime.Now.ToString() : entity.JoinYouthLeagueTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                    ApplyJoinPartyTime = !entity.ApplyJoinPartyTime.HasValue ? DateTime.Now.ToString() : entity.ApplyJoinPartyTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                    RefereeOpinoin = entity.RefereeOpinoin == null ? "" : entity.RefereeOpinoin,
                    RefereeID = entity.RefereeID == Guid.Empty ? Guid.Empty : entity.RefereeID,
                    RefereeName = entity.RefereeName == null ? "" : entity.RefereeName,
                    ReferDate = !entity.ReferDate.HasValue ? DateTime.Now.ToString() : entity.ReferDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                    SecretaryID = entity.SecretaryID == Guid.Empty ? Guid.Empty : entity.SecretaryID,
                    SecretaryName = entity.SecretaryName == null ? "" : entity.SecretaryName,
                    BranchDate = !entity.BranchDate.HasValue ? DateTime.Now.ToString() : entity.BranchDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                    IsFinished = !entity.IsFinished.HasValue ? true : entity.IsFinished,
                    FinishTime = !entity.FinishTime.HasValue ? DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                    Status = entity.Status == null ? "" : entity.Status,
                    IDN =!entity.IDN.HasValue ? CurrentLoginUser.IDN: entity.IDN,
                    StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                    IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                    EditDate = !entity.EditDate.HasValue ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
                    EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
                    IsTemp = !entity.IsTemp.HasValue ? true : entity.IsTemp,
                    IsChecked = !entity.IsChecked.HasValue ? true : entity.IsChecked,
                    IsValid = !entity.IsValid.HasValue ? true : entity.IsValid,
                    DelFlag = !entity.DelFlag.HasValue ? true : entity.DelFlag,
                    OrderNo = !entity.OrderNo.HasValue ? 0 : entity.OrderNo,
                    Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                    Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                    Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                    Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                    Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
                    Backup6=Backup6,
                    DomainName=DomainName,
                    OpinionLocation=OpinionLocation
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion

        #region//加入申请人提交入党申请表单

        /// <summary>
        /// 提交 保存
        /// </summary>
        // SubmitFormForPartyJoin
        public ActionResult SubmitFormForPartyJoin(string KeyValue,PartyJoin03 formT)
        {
            try
            {
               // An existing record with this id is reused; otherwise a new instance is filled.
               // The same action therefore inserts or updates without a separate flag.
               PartyJoin03 entity=_IPartyJoin03Bll.FindListById(KeyValue).FirstOrDefault() ?? new PartyJoin03();
               string resultMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                TUser tUser=new TUser();
                // Name, department and gender come from the user account of formT.UserID rather
                // than from the form, so those posted fields are not read.
                tUser = _ITUserBll.FindEntityByGet(formT.UserID);
                
                // KeyValue must be a GUID. An empty or malformed value throws here and ends in the
                // failure response, before anything is saved.
                entity.PartyJoin03OID = Guid.Parse(KeyValue);
                entity.UserID = formT.UserID;
                entity.UserName = tUser.UserName;
                entity.OrgID = tUser.DeptID;
                entity.OrgName = tUser.DeptName;
                entity.Gender = tUser.Gender.ToBoolean();
                entity.Peoples = formT.Peoples;
                entity.NativePlace = formT.NativePlace;
                entity.CalendarBirth = formT.CalendarBirth;
                entity.Post = formT.Post;
                entity.JoinYouthLeagueTime = formT.JoinYouthLeagueTime;
                entity.ApplyJoinPartyTime = formT.ApplyJoinPartyTime;
                entity.RefereeOpinoin = formT.RefereeOpinoin;
                // The referee fields are stamped with the logged-in user and the current time, and
                // the record is marked finished at the same moment.
                entity.RefereeID = CurrentUserId;
                entity.RefereeName = CurrentLoginUser.UserName;
                entity.ReferDate = DateTime.Now;
                entity.IsFinished= true;
                entity.FinishTime = DateTime.Now;
                entity.IDN = CurrentLoginUser.IDN;
                // A record with no creation time, including a new one, gets the creation-only
                // values. Records that already have one keep their flow flags and creator.
                if (entity.Sys_CreateTime == null)
                {
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                _IPartyJoin03Bll.SaveOrUpdate(entity);
                
                
                // On success, Message carries the saved record id as text rather than a status
                // sentence.
                var JsonData = new JsonMessage { Success = true, Code = "1", Message = entity.PartyJoin03OID.ToString() };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                var JsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonData.ToString());
            }
        }


        #endregion

       #region // 删除

        /// <summary>
        /// 删除 记录
        /// </summary>
        // Delete
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Ids are deleted one at a time with separate Delete calls. A bad id or a failed
            // delete stops the loop, deletions already made remain, and the caller gets the
            // failure message.
            try
            {
                bool deleteOk = true;
                string resultMsg = "删除失败。";
                // Split keeps empty pieces, so "a,,b" or a trailing comma makes Guid.Parse throw
                // on "". A null KeyValues throws here too, and both cases land in the catch.
                string[] Ids = KeyValues.Split(',');
                foreach (string keyValue in Ids)
                {
                    resultMsg = "有被引用的地方，不能删除。";
                }
                if (deleteOk)
                {
                    foreach (string keyValue in Ids)
                    {
                        _IPartyJoin03Bll.Delete(Guid.Parse(keyValue));
                    }
                    // This message is set only after every id has gone through Delete without an
                    // exception.
                    resultMsg = "删除成功。";
                }
                var JsonData = new JsonMessage { Success = true, Code = "1", Message = resultMsg };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                var JsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonData.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Returns personal details for one user, plus the creation date of that user's PartyJoin01
        /// application as BranchDate. This action has no try/catch.
        /// </summary>
        public ActionResult GetDeveloperInfo(string KeyValue)
        {
            TUser tUser =new TUser();
            // An empty KeyValue means the logged-in user; otherwise it must parse as a GUID. The
            // PartyJoin01 lookup below applies the same default but takes the id as a string.
            tUser=_ITUserBll.FindEntityByGet(KeyValue.IsNullOrEmpty()? CurrentUserId : Guid.Parse(KeyValue));

            PartyJoin01 line =new PartyJoin01();
            // Only the first application found is used. If none is found, line is null and
            // BranchDate becomes "".
            line = _IPartyJoin01Bll.FindPartyApplyByUserID(KeyValue.IsNullOrEmpty() ? CurrentUserId.ToString() : KeyValue).FirstOrDefault();

            // SEX is the raw stored Gender value, not translated to text, and CALENDARBIRTH uses
            // the invariant "yyyy-MM-dd" pattern or "" when missing.
            var JsonData = new
            {
              SEX=tUser.Gender,
              PEOPLES=tUser.Peoples.IsNullOrEmpty()?"":_ITDicCfgBll.getDicNamebyCode("ChinesePeoples",tUser.Peoples),//表中存有代号，内容显示汉语
              NATIVEPLACE=tUser.NativePlace,
              CALENDARBIRTH=!tUser.CalendarBirth.HasValue ? "" : tUser.CalendarBirth.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo),
              ORGID=tUser.DeptID,
              POST=tUser.Post,
              ORGNAME =tUser.DeptName,
              BranchDate =  line == null || !line.Sys_CreateTime.HasValue ? "" : line.Sys_CreateTime.Value.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo)
            };
             
            
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Renders the action's default view with no model.
        /// </summary>
        public ActionResult RecommendPrintTable()
        {
            return View();
        }

        
    }
}
