/*
 * Serves paged user lists as JSON for a jqGrid table. Both actions query users through _ITUserBll,
 * which also fills the paging counters of the JqGridParam passed by ref. Each TUser is then
 * projected into an anonymous row with display text: creator, editor and company names looked up
 * by id, and dictionary descriptions looked up by code. Nullable dates become "yyyy-MM-dd
 * HH:mm:ss" strings in the invariant culture, and missing values become empty strings. The service
 * properties are set from outside the class, and those with private getters can only be read from
 * inside this class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;



namespace ZalraRen.Areas.SysModule.Controllers
{
    public partial class TUserController : PublicController
    {
        #region 对象声明
        /// <summary>
        /// <see cref="TUser_ExtBll"/>的对象<see cref="_ITUserExtBll"/>
        /// </summary>
        public ITUserExtBll _ITUserExtBll { get; set; }

        public ITRoleUserMapBll _ITRoleUserMapBll { get; set; }

        public ITRoleBll _ITRoleBll { get; set; }

        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }

        /// <summary>
        /// Both actions use this to turn a row's CompanyID into CompanyDesc via
        /// FindEntityByGet(...).OrgName.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        public ITDataDictionaryDetailBll TDataDictionaryDetailBll
        {
            // The getter is private, so code outside this class can assign the service but not
            // read it back.
            private get;
            set;
        }
        /// <summary>
        /// Used only by ListJsonForGrid, for PartyTypeDesc. _TDicCfgBll has the same type but a
        /// separate instance, so both properties must be set for that action to work.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll
        {
            private get;
            set;
        }

        ///<summary>
        ///机构
        ///</summary>
        public ITOrganizeBll _TOrganizeBll
        {
            // As with the other private-getter properties, outside code can set this but not read
            // it.
            private get;
            set;
        }
        ///<summary>
        ///字典
        ///</summary>
        public ITDicCfgBll _TDicCfgBll
        {
            // Both actions use this for WorkTitleDesc and WorkStatusDesc, so it must be set before
            // either action runs.
            private get;
            set;
        }
        ///<summary>
        /// <see cref="PTalent"/>的对象<see cref="_IPTalentBll"/>
        /// </summary>
        public IPTalentBll _IPTalentBll { get; set; }
        /// <summary>
        /// <see cref="PLeader"/>的对象<see cref="_IPLeaderBll"/>.
        /// </summary>
        public IPLeaderBll _IPLeaderBll { get; set; }
        /// <summary>
        /// <see cref="TDataDictionaryDetail"/>的对象<see cref="_ITDataDictionaryDetailBll"/>
        /// </summary>
        public ITDataDictionaryDetailBll _ITDataDictionaryDetailBll { get; set; }

        #endregion

        /// <summary>
        /// 通过用户名关键词和党员类型分页查询用户
        /// </summary>
        /// <param name="jqgridparam">JqGrid需要参数</param>
        /// <param name="keywords">查询关键词</param>
        /// <param name="PartyType">党员类型</param>
        /// <returns>实体列表的JSON</returns>
        public ActionResult ListPartyUserByPartyType(JqGridParam jqgridparam, string keywords, string PartyType)
        {
            // The watch starts before the query, so costtime in the response includes the database
            // call.
            Stopwatch watch = CommonHelper.TimerStart(); //计时器开始
            IList<TUser> listTUsers = new List<TUser>();
            // propertyNames, propertyValues and judgements are parallel arrays, and index i of
            // each forms one condition. Here that gives UserName like keywords and PartyType =
            // PartyType. Reordering one array without the others would pair a value with the wrong
            // column or operator.
            string[] propertyNames = { TUser.PropertyNameUserName, TUser.PropertyNamePartyType };
            string[] propertyValues = { keywords, PartyType };
            string[] judgements = { " like ", "=" };
            // jqgridparam is passed by ref so the query can write total, page and records back
            // into it. The response below reads those fields from it.
            listTUsers = _ITUserBll.FindListByPropertyHql(ref jqgridparam, propertyNames, propertyValues, judgements);
            // Select is deferred, so the per-row lookups run only when rows is enumerated during
            // serialization. That happens after costtime has been taken. Each row can cost up to
            // five extra lookups: creator, editor, company, work title and work status. An id of
            // Guid.Empty or a null code skips its lookup and yields "" instead.
            var tUserpageModels = listTUsers.Select(
                entity => new
                {

                    Sys_CreaterName =   //获取创建人名称
                        entity.CreateUserId == Guid.Empty
                        ? ""
                        : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                      Sys_EditorName = //获取修改人名称
                        entity.EditUserId == Guid.Empty
                        ? ""
                        : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                    TUserOID = entity.TUserOID,
                    UserName = entity.UserName,
                    UserCode = entity.UserCode,
                    DomainName = entity.DomainName,
                    Account = entity.Account,
                    PartyBranch_FK = entity.PartyBranch_FK,
                    PartyBranchName = entity.PartyBranchName,
                    FinancialNo = entity.FinancialNo,
                    DeptID = entity.DeptID,
                    DeptName = entity.DeptName,
                    Specialism = entity.Specialism,
                    IdentificationNo = entity.IdentificationNo,
                    Gender = entity.Gender,
                    Peoples = entity.Peoples,
                    NativePlace = entity.NativePlace,
                    CalendarBirth = entity.CalendarBirth.HasValue ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", GraduateSchool = entity.GraduateSchool,
                    EduBackground = entity.EduBackground,
                    Major = entity.Major,
                    PoliticalStatus = entity.PoliticalStatus,
                    JoinPartyTime = entity.JoinPartyTime.HasValue ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", FormalPartyMemberTime = entity.FormalPartyMemberTime.HasValue ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", JoinWorkTime = entity.JoinWorkTime.HasValue ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", JoinCompanyTime = entity.JoinCompanyTime.HasValue ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", PeopleType = entity.PeopleType,
                    WorkTitle = entity.WorkTitle,
                    WorkStatus = entity.WorkStatus,
                    WorkTitleDesc = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                    WorkStatusDesc = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                    Telephone = entity.Telephone,
                    Phone = entity.Phone,
                    Address = entity.Address,
                    Post = entity.Post,
                    Pic = entity.Pic,
                    PartyType = entity.PartyType,
                    IsRPCPartyMem = entity.IsRPCPartyMem,
                    PartyStage = entity.PartyStage,
                    IsYouthLeague = entity.IsYouthLeague,
                    IsUnionMem = entity.IsUnionMem,
                    IsYouthCommandos = entity.IsYouthCommandos,
                    IsReserve = entity.IsReserve,
                    Sys_CreaterId = entity.Sys_CreaterId,
                    Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", TUser_Flag = entity.TUser_Flag,
                    TUser_ActiveFlag = entity.TUser_ActiveFlag,
                    CompanyID = entity.CompanyID,
                    CompanyDesc = (entity.CompanyID == Guid.Empty) ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                    CreateUserId = entity.CreateUserId,
                    EditUserId = entity.EditUserId,

                    EditContent = entity.EditContent,
                    IsTemp = entity.IsTemp,
                    IsChecked = entity.IsChecked,

                    IsValid = entity.IsValid,
                    OrderNo = entity.OrderNo,
                    DelFlag = entity.DelFlag,
                    IsFlowEnd = entity.IsFlowEnd,

                });
            // total, page, records and rows follow the jqGrid JSON reader. costtime is the
            // stopwatch result, so it reflects the query and projection setup but not the deferred
            // per-row lookups.
            return Content(JsonHelper.ToJson(new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = tUserpageModels
            }));
        }
        /// <summary>
        /// Produces the same grid JSON as ListPartyUserByPartyType, with one extra field,
        /// PartyTypeDesc. Rows come from FindListByForeignKeys rather than property conditions, and
        /// partyTypePara is an int here instead of a string code.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, int partyTypePara)
        {
            // The timer starts before the query so costtime covers it.
            Stopwatch watch = CommonHelper.TimerStart(); //计时器开始
            IList<TUser> listTUsers = new List<TUser>();
            // Passes keywords, partyTypePara, the logged-in user's CompanyID as a string, and null
            // for the last argument. jqgridparam is by ref so its paging counters come back
            // filled.
            listTUsers = _ITUserBll.FindListByForeignKeys(ref jqgridparam, keywords, partyTypePara, CurrentLoginUser.CompanyID.ToString(), null);
            // PartyTypeDesc skips the lookup for both null and empty codes. WorkTitleDesc and
            // WorkStatusDesc skip it only for null. So PartyType "" gives "" with no call, while
            // WorkTitle "" still calls getDicNamebyCode("TUserWorkTitle", ""). The creator, editor
            // and company names use the same Guid.Empty checks as the other action.
            var tUserpageModels = listTUsers.Select(
                entity => new
                {
                      Sys_CreaterName =   //获取创建人名称
                        entity.CreateUserId == Guid.Empty
                        ? ""
                        : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                      Sys_EditorName = //获取修改人名称
                        entity.EditUserId == Guid.Empty
                        ? ""
                        : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName, 
                      PartyTypeDesc = 
                          !string.IsNullOrEmpty(entity.PartyType)
                        ? _ITDicCfgBll.getDicNamebyCode("TUserPartyType", entity.PartyType)
                        : "",
                    TUserOID = entity.TUserOID,
                    UserName = entity.UserName,
                    UserCode = entity.UserCode,
                    DomainName = entity.DomainName,
                    Account = entity.Account,
                    PartyBranch_FK = entity.PartyBranch_FK,
                    PartyBranchName = entity.PartyBranchName,
                    FinancialNo = entity.FinancialNo,
                    DeptID = entity.DeptID,
                    DeptName = entity.DeptName,
                    Specialism = entity.Specialism,
                    IdentificationNo = entity.IdentificationNo,
                    Gender = entity.Gender,
                    Peoples = entity.Peoples,
                    NativePlace = entity.NativePlace,
                    CalendarBirth = entity.CalendarBirth.HasValue ? entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", GraduateSchool = entity.GraduateSchool,
                    EduBackground = entity.EduBackground,
                    Major = entity.Major,
                    PoliticalStatus = entity.PoliticalStatus,
                    JoinPartyTime = entity.JoinPartyTime.HasValue ? entity.JoinPartyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", FormalPartyMemberTime = entity.FormalPartyMemberTime.HasValue ? entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", JoinWorkTime = entity.JoinWorkTime.HasValue ? entity.JoinWorkTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", JoinCompanyTime = entity.JoinCompanyTime.HasValue ? entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", PeopleType = entity.PeopleType,
                    WorkTitle = entity.WorkTitle,
                    WorkStatus = entity.WorkStatus,
                    WorkTitleDesc = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                    WorkStatusDesc = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                    Telephone = entity.Telephone,
                    Phone = entity.Phone,
                    Address = entity.Address,
                    Post = entity.Post,
                    Pic = entity.Pic,
                    PartyType = entity.PartyType,
                    IsRPCPartyMem = entity.IsRPCPartyMem,
                    PartyStage = entity.PartyStage,
                    IsYouthLeague = entity.IsYouthLeague,
                    IsUnionMem = entity.IsUnionMem,
                    IsYouthCommandos = entity.IsYouthCommandos,
                    IsReserve = entity.IsReserve,
                    Sys_CreaterId = entity.Sys_CreaterId,
                    Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", TUser_Flag = entity.TUser_Flag,
                    TUser_ActiveFlag = entity.TUser_ActiveFlag,
                    CompanyID = entity.CompanyID,
                    CompanyDesc = (entity.CompanyID == Guid.Empty) ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName,
                    EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    CreateTime = entity.CreateTime == null ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                    CreateUserId = entity.CreateUserId,
                    EditUserId = entity.EditUserId,

                    EditContent = entity.EditContent,
                    IsTemp = entity.IsTemp,
                    IsChecked = entity.IsChecked,

                    IsValid = entity.IsValid,
                    OrderNo = entity.OrderNo,
                    DelFlag = entity.DelFlag,
                    IsFlowEnd = entity.IsFlowEnd



                });
            // The envelope matches ListPartyUserByPartyType, so one grid configuration can read
            // either action. The rows are enumerated, and their lookups run, only while
            // JsonHelper.ToJson serializes them.
            return Content(JsonHelper.ToJson(new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = tUserpageModels
            }));
        }
    }
}
