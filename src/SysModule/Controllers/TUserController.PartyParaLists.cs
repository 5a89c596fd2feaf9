/*
 * Builds JSON row data for a jqGrid-style table of user records on the party-building screens.
 * Each action starts a timer and asks the user business layer for one page of users, passing the
 * logged-in user's company ID and passing jqgridparam by ref so the layer can write the paging
 * totals back into it. Each returned user is projected into an anonymous row that adds display
 * names for the creator, editor and company, dictionary labels for party type, work title and work
 * status, and dates as text. The paging figures, elapsed time and rows are then serialized with
 * JsonHelper and returned as content. The two actions differ only in their query call and filters:
 * party stage plus org id in the first, a numeric party type in the second.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public partial class TUserController : PublicController
    {
        // 党建系统根据党建状态查询用户详情
        public ActionResult ListJsonForGridByPartyPara(JqGridParam jqgridparam, string keywords, string partyStagePara, string orgid)
        {
            // The value returned here is handed to TimerEnd when the envelope is built, and that
            // result is sent to the client as costtime.
            var begin = CommonHelper.TimerStart();
            TUser TUserEntity = _ITUserBll.Get(CurrentUserId);
            IList<TUser> QueryData = new List<TUser>();

            // jqgridparam goes in by ref, so this call must run before the envelope reads
            // jqgridparam.total, page and records; those fields hold what the business layer wrote
            // during the query.
            QueryData = _ITUserBll.SearchListByPara(ref jqgridparam, keywords, partyStagePara, orgid, CurrentLoginUser.CompanyID.ToString());

            // This LINQ projection is deferred, so nothing below runs until JsonHelper enumerates
            // rows during serialization. As a result, costtime covers the search call but not the
            // per-row lookups. Each row can make up to three entity lookups (creator, editor,
            // company) and three dictionary lookups, so a page of 20 rows can issue up to 120
            // calls.
            var queryData = from entity in QueryData
                            select new
                            {
                                // Guid.Empty in CreateUserId, EditUserId or CompanyID yields an
                                // empty name without any lookup. PartyType is checked with
                                // IsNullOrEmpty, but WorkTitle and WorkStatus are checked only for
                                // null, so an empty WorkTitle or WorkStatus is still sent to the
                                // dictionary. Nullable dates become an empty string when null.
                                // Otherwise they use the fixed pattern "yyyy-MM-dd HH:mm:ss" with
                                // invariant culture, which always gives a 19-character string
                                // whatever the server's culture is.
                                CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                                EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                                PartyTypeName = !string.IsNullOrEmpty(entity.PartyType) ? _ITDicCfgBll.getDicNamebyCode("TUserPartyType", entity.PartyType) : "",

                                entity.TUserOID,
                                entity.UserName,
                                entity.UserCode,
                                entity.DomainName,     //网站域名
                                entity.Account,
                                entity.PartyBranch_FK,
                                entity.PartyBranchName,     //党支部
                                entity.FinancialNo,    //财务编号
                                entity.DeptID,
                                entity.DeptName,
                                entity.Specialism,       //专业特长
                                entity.IdentificationNo,    //身份证
                                entity.Gender,
                                entity.Peoples,       //民族
                                entity.NativePlace,    //籍贯
                                CalendarBirth = entity.CalendarBirth == null ? "" : ((DateTime)entity.CalendarBirth).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                entity.GraduateSchool,    //毕业院校
                                entity.EduBackground,   //学历
                                entity.Major,        //专业
                                entity.PoliticalStatus,  //政治面貌
                                JoinPartyTime = entity.JoinPartyTime == null ? "" : ((DateTime)entity.JoinPartyTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),     //入党时间
                                FormalPartyMemberTime = entity.FormalPartyMemberTime == null ? "" : ((DateTime)entity.FormalPartyMemberTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),     //预备党员转正时间
                                JoinWorkTime = entity.JoinWorkTime == null ? "" : ((DateTime)entity.JoinWorkTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                JoinCompanyTime = entity.JoinCompanyTime == null ? "" : ((DateTime)entity.JoinCompanyTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),    //进公司时间
                                entity.PeopleType,

                                entity.WorkTitle,
                                entity.WorkStatus,

                                WorkTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                                WorkStatusName = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                                entity.Telephone,
                                entity.Phone,
                                entity.Address,
                                entity.Post,
                                entity.Pic,
                                entity.PartyType,
                                entity.IsRPCPartyMem,       //是否人大代表和政协委员
                                entity.PartyStage,
                                entity.IsYouthLeague,
                                entity.IsUnionMem,
                                entity.IsYouthCommandos,       //是否青年突击队队长
                                entity.IsReserve,      //是否储备员工
                                entity.Sys_CreaterId,
                                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                entity.TUser_Flag,
                                entity.TUser_ActiveFlag,
                                entity.CompanyID,

                                CompanyName = entity.CompanyID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName,

                                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                                entity.CreateUserId,
                                entity.EditUserId,
                                entity.EditContent,
                                entity.IsTemp,
                                entity.IsChecked,
                                entity.IsValid,
                                entity.OrderNo,
                                entity.DelFlag,
                                entity.IsFlowEnd,
                            };

            // total, page, records and rows are the field names jqGrid's default JSON reader looks
            // for, so renaming them would leave the grid empty or unpaged. costtime is an extra
            // field that sits next to them.
            var jsonData = new
            {

                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(begin),
                rows = queryData
            };
            // Serialization enumerates queryData here, so any lookup that fails inside the
            // projection fails at this point, not at the query. The client receives the JSON as a
            // plain content string.
            return Content(Utility.JsonHelper.ToJson(jsonData));
        }

        // All
        public ActionResult ListJsonForGridByPartyParaAll(JqGridParam jqgridparam, string keywords, int partyTypePara)
        {
            // Starts the timing used for costtime, in the same way as the party-stage action.
            var begin = CommonHelper.TimerStart();
            IList<TUser> QueryData = new List<TUser>();

            // This variant filters by an integer party type instead of a party-stage string and
            // org id, and it passes null as the last argument. jqgridparam again goes in by ref,
            // so the paging totals read in the envelope below come from this call.
            QueryData = _ITUserBll.FindListByForeignKeys(ref jqgridparam, keywords, partyTypePara, CurrentLoginUser.CompanyID.ToString(), null);

            // The row shape matches the party-stage action field for field. A column added to or
            // removed from one projection must be changed in the other if both feed the same grid
            // layout. This projection is also deferred until serialization.
            var queryData = from entity in QueryData
                            select new
                            {
                                // Same rules as above: an empty Guid gives an empty name, a null
                                // or empty PartyType gives an empty label, and null dates become
                                // empty strings.
                                CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                                EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                                PartyTypeName = !string.IsNullOrEmpty(entity.PartyType) ? _ITDicCfgBll.getDicNamebyCode("TUserPartyType", entity.PartyType) : "",

                                entity.TUserOID,
                                entity.UserName,
                                entity.UserCode,
                                entity.DomainName,     //网站域名
                                entity.Account,
                                entity.PartyBranch_FK,
                                entity.PartyBranchName,     //党支部
                                entity.FinancialNo,    //财务编号
                                entity.DeptID,
                                entity.DeptName,
                                entity.Specialism,       //专业特长
                                entity.IdentificationNo,    //身份证
                                entity.Gender,
                                entity.Peoples,       //民族
                                entity.NativePlace,    //籍贯
                                CalendarBirth = entity.CalendarBirth == null ? "" : ((DateTime)entity.CalendarBirth).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                entity.GraduateSchool,    //毕业院校
                                entity.EduBackground,   //学历
                                entity.Major,        //专业
                                entity.PoliticalStatus,  //政治面貌
                                JoinPartyTime = entity.JoinPartyTime == null ? "" : ((DateTime)entity.JoinPartyTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),     //入党时间
                                FormalPartyMemberTime = entity.FormalPartyMemberTime == null ? "" : ((DateTime)entity.FormalPartyMemberTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),     //预备党员转正时间
                                JoinWorkTime = entity.JoinWorkTime == null ? "" : ((DateTime)entity.JoinWorkTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                JoinCompanyTime = entity.JoinCompanyTime == null ? "" : ((DateTime)entity.JoinCompanyTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),    //进公司时间
                                entity.PeopleType,

                                entity.WorkTitle,
                                entity.WorkStatus,

                                WorkTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                                WorkStatusName = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                                entity.Telephone,
                                entity.Phone,
                                entity.Address,
                                entity.Post,
                                entity.Pic,
                                entity.PartyType,
                                entity.IsRPCPartyMem,       //是否人大代表和政协委员
                                entity.PartyStage,
                                entity.IsYouthLeague,
                                entity.IsUnionMem,
                                entity.IsYouthCommandos,       //是否青年突击队队长
                                entity.IsReserve,      //是否储备员工
                                entity.Sys_CreaterId,
                                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                entity.TUser_Flag,
                                entity.TUser_ActiveFlag,
                                entity.CompanyID,

                                CompanyName = entity.CompanyID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName,

                                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                                CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                                entity.CreateUserId,
                                entity.EditUserId,
                                entity.EditContent,
                                entity.IsTemp,
                                entity.IsChecked,
                                entity.IsValid,
                                entity.OrderNo,
                                entity.DelFlag,
                                entity.IsFlowEnd,
                            };

            // Unlike the other action, this envelope is built with no blank line before total, but
            // its fields and their meaning are the same. costtime stops before the rows are
            // enumerated.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(begin),
                rows = queryData
            };
            // Enumerating the rows here runs the per-row name and dictionary lookups, then the
            // JSON text is returned as content.
            return Content(Utility.JsonHelper.ToJson(jsonData));
        }


    }
}
