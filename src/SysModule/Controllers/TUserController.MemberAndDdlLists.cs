/*
 * Serves user lists as JSON for a jqGrid-style grid and for dropdown and member pickers. The two
 * grid actions first fill in a default organization. A business-layer query then pages the users
 * and writes the paging totals back through the ref JqGridParam. Each user is projected into a
 * flat row with formatted dates and looked-up names, then serialized with the elapsed time. The
 * three list actions either fetch one user by id or filter users by several properties, and return
 * each user as id/text plus valueField/textField pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc; 
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Diagnostics;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public partial class TUserController : PublicController
    {

        #region 动作

        /// <summary>
        /// 获取基本表的Grid的Json代码，有查询和分页处理
        /// </summary>
        /// <param name="jqgridparam">JqGrid设置</param>
        /// <returns>分页JSON数据</returns>
        public ActionResult MemberListForGrid(JqGridParam jqgridparam, string keywords, Guid? orgid)
        {
            // The stopwatch starts before any query, so costtime covers the organization fallback
            // and the paged fetch; it is read when jsonData is built.
            Stopwatch sw = CommonHelper.TimerStart();

            // A missing id and Guid.Empty are treated alike: both fall back to the organization
            // found from the login user's CompanyID.
            if (orgid == null || orgid==Guid.Empty)
            {
                orgid = _ITOrganizeBll.FindCurrentDW(CurrentLoginUser.CompanyID);
            }
            // jqgridparam is passed by ref because the query fills in total, page and records,
            // which jsonData reads below. Building jsonData before this call would send stale
            // paging values.
            var pmsEntity = _ITUserBll.FindMemberList(ref jqgridparam, keywords, orgid);//json待分页集合

            // The projection is deferred: it runs when the rows are enumerated, so the per-row
            // lookups below happen during serialization, after costtime has already been captured.
            var jsonEntity = from entity in pmsEntity
                             select new
                             {
                                 // Each row makes its own lookups: two user fetches for the
                                 // creator and editor names, one organization fetch for
                                 // CompanyName, and up to two dictionary lookups for the WorkTitle
                                 // and WorkStatus codes. A Guid.Empty id or a null code yields an
                                 // empty string instead of a lookup. Nullable dates become empty
                                 // strings when null, otherwise yyyy-MM-dd text, or yyyy-MM-dd
                                 // HH:mm:ss for the create and edit timestamps. Comparing with
                                 // default(DateTime?) is the same as comparing with null.
                                 CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                                 EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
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
                                 CalendarBirth = entity.CalendarBirth == null ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd"),
                                 GraduateSchool = entity.GraduateSchool,
                                 EduBackground = entity.EduBackground,
                                 Major = entity.Major,
                                 PoliticalStatus = entity.PoliticalStatus,
                                 JoinPartyTime = entity.JoinPartyTime == null ? "" : entity.JoinPartyTime.Value.ToString("yyyy-MM-dd"),
                                 FormalPartyMemberTime = entity.FormalPartyMemberTime == null ? "" : entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd"),
                                 JoinWorkTime = entity.JoinWorkTime == null ? "" : entity.JoinWorkTime.Value.ToString("yyyy-MM-dd"),
                                 JoinCompanyTime = entity.JoinCompanyTime == null ? "" : entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd"),
                                 PeopleType = entity.PeopleType,
                                 WorkTitle = entity.WorkTitle,
                                 WorkStatus = entity.WorkStatus,
                                 WorkTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                                 WorkStatusName = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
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
                                 Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                 TUser_Flag = entity.TUser_Flag,
                                 TUser_ActiveFlag = entity.TUser_ActiveFlag,
                                 CompanyID = entity.CompanyID,
                                 CompanyName = entity.CompanyID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName,
                                 EditDate = entity.EditDate == default(DateTime?) ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                 CreateTime = entity.CreateTime == default(DateTime?) ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                 entity.CreateUserId,
                                 entity.EditUserId,
                                 entity.EditContent,
                                 entity.IsTemp,
                                 entity.IsChecked,
                                 entity.IsValid,
                                 entity.OrderNo,
                                 entity.DelFlag,
                                 entity.IsFlowEnd
                             };
            // total, page and records are the values the query wrote into jqgridparam, and
            // costtime is the elapsed time at the moment this object is built.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = jsonEntity
            };
            // Content wraps the serialized string as the response body, so the client receives
            // exactly what ToJson produces for this envelope.
            return Content(jsonData.ToJson());
        }
        #endregion

        /// <summary>
        /// Uses the same row shape and paging envelope as MemberListForGrid. Here, though, the
        /// organization arrives as a string and users are fetched by organization rather than
        /// through the member query.
        /// </summary>
        public ActionResult UserListForGrid(JqGridParam jqgridparam, string keywords, string orgid)
        {

            Stopwatch sw = CommonHelper.TimerStart();

            // A null or empty orgid falls back to a fixed organization id. Any other value must be
            // a valid GUID string, since new Guid throws FormatException otherwise.
            if (string.IsNullOrEmpty(orgid))
                orgid = "62FEB8E0-F241-4691-AD93-952F85FC011D";
            //总局
            var pmsEntity = _ITUserBll.FindUserListByOrg(ref jqgridparam, keywords, new Guid(orgid));//json待分页集合
            // Keeps the same fields, formats and empty-string rules as MemberListForGrid, lookups
            // included; changing only one of the two projections leaves the two grids returning
            // different row shapes.
            var jsonEntity = from entity in pmsEntity
                             select new
                             {
                                 CreateUserName = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                                 EditUserName = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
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
                                 CalendarBirth = entity.CalendarBirth == null ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd"),
                                 GraduateSchool = entity.GraduateSchool,
                                 EduBackground = entity.EduBackground,
                                 Major = entity.Major,
                                 PoliticalStatus = entity.PoliticalStatus,
                                 JoinPartyTime = entity.JoinPartyTime == null ? "" : entity.JoinPartyTime.Value.ToString("yyyy-MM-dd"),
                                 FormalPartyMemberTime = entity.FormalPartyMemberTime == null ? "" : entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd"),
                                 JoinWorkTime = entity.JoinWorkTime == null ? "" : entity.JoinWorkTime.Value.ToString("yyyy-MM-dd"),
                                 JoinCompanyTime = entity.JoinCompanyTime == null ? "" : entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd"),
                                 PeopleType = entity.PeopleType,
                                 WorkTitle = entity.WorkTitle,
                                 WorkStatus = entity.WorkStatus,
                                 WorkTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                                 WorkStatusName = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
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
                                 Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                 TUser_Flag = entity.TUser_Flag,
                                 TUser_ActiveFlag = entity.TUser_ActiveFlag,
                                 CompanyID = entity.CompanyID,
                                 CompanyName = entity.CompanyID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName,
                                 EditDate = entity.EditDate == default(DateTime?) ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                 CreateTime = entity.CreateTime == default(DateTime?) ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                                 entity.CreateUserId,
                                 entity.EditUserId,
                                 entity.EditContent,
                                 entity.IsTemp,
                                 entity.IsChecked,
                                 entity.IsValid,
                                 entity.OrderNo,
                                 entity.DelFlag,
                                 entity.IsFlowEnd
                             };
            // jqgridparam has been updated by FindUserListByOrg, so these paging values describe
            // the organization query.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = jsonEntity
            };

            // The response is the same JSON envelope as the member grid: paging values, costtime
            // and the projected rows.
            return Content(jsonData.ToJson());
        }

        //方法 ListJsonForDdl
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TUserOID, string companyID)
        {
            // Both branches below replace this empty list, so the initial value only fixes the
            // declared type.
            IList<TUser> query = new List<TUser>();
            // The login user is loaded up front because its IDN is one of the filter values in the
            // search branch.
            var loginUser = _ITUserBll.LoadFromId(CurrentUserId);
            // A non-empty TUserOID takes priority: keywords and companyID are then ignored and the
            // lookup is by id. Guid.Parse throws FormatException on text that is not a GUID.
            if (TUserOID != null && TUserOID != "")
            {
                query = _ITUserBll.FindListById(Guid.Parse(TUserOID));
            }
            else
            {
                // The three arrays are parallel: position i pairs a property, a value and an
                // operator. This gives IDN = login user's IDN, TUser_Flag = 1, TUser_ActiveFlag =
                // 1, UserName like keywords and CompanyID = companyID. Adding a filter means
                // adding one entry to each array at the same position. companyID is passed as
                // given.
                query = _ITUserBll.FindListByPropertyHql(ref jqgridparam, new[] { TUser.PropertyNameIDN, TUser.PropertyNameTUser_Flag, TUser.PropertyNameTUser_ActiveFlag, TUser.PropertyNameUserName, TUser.PropertyNameCompanyID },
                                                                                            new[] { loginUser.IDN.ToString(), "1", "1", keywords, companyID },
                                                                                            new[] { "=", "=", "=", " like ", "=" });
            }


            // Each user becomes an object carrying the same id and name twice, as id/text and as
            // valueField/textField, so a client reading either pair of keys gets the same choices.
            var queryData = from entity in query
                            select new
                            {
                                id = entity.TUserOID,
                                text = entity.UserName,
                                valueField = entity.TUserOID,
                                textField = entity.UserName
                            };

            // The result is a bare JSON array with no paging envelope, even though jqgridparam is
            // passed to the query by ref.
            return Content(queryData.ToJson());
        }

        //方法 ListJsonForDdlForCompany
        public ActionResult ListJsonForDdlForCompany(JqGridParam jqgridparam, string keywords, string TUserOID, string companyID)
        {
            // Both branches below replace this empty list, so the initial value only fixes the
            // declared type.
            IList<TUser> query = new List<TUser>();
            // Loaded for the same reason as in ListJsonForDdl: its IDN is the first filter value
            // in the search branch.
            var loginUser = _ITUserBll.LoadFromId(CurrentUserId);
            // As in ListJsonForDdl, a non-empty TUserOID wins, and a non-GUID value makes
            // Guid.Parse throw FormatException.
            if (TUserOID != null && TUserOID != "")
            {
                query = _ITUserBll.FindListById(Guid.Parse(TUserOID));
            }
            else
            {
                // The one difference from ListJsonForDdl is that an empty companyID is replaced by
                // the login user's CompanyID. Without a company argument, the search is therefore
                // limited to the caller's own company. When a value is given, the filters match
                // ListJsonForDdl exactly, still pairing each property, value and operator by
                // position.
                query = _ITUserBll.FindListByPropertyHql(ref jqgridparam, new[] { TUser.PropertyNameIDN, TUser.PropertyNameTUser_Flag, TUser.PropertyNameTUser_ActiveFlag, TUser.PropertyNameUserName, TUser.PropertyNameCompanyID },
                                                                                            new[] { loginUser.IDN.ToString(), "1", "1", keywords, companyID.IsNullOrEmpty()?CurrentLoginUser.CompanyID.ToString():companyID },
                                                                                            new[] { "=", "=", "=", " like ", "=" });
            }


            // Same id/text and valueField/textField pairs as ListJsonForDdl, both holding TUserOID
            // and UserName.
            var queryData = from entity in query
                            select new
                            {
                                id = entity.TUserOID,
                                text = entity.UserName,
                                valueField = entity.TUserOID,
                                textField = entity.UserName
                            };

            // Returned as a bare JSON array, with no paging fields.
            return Content(queryData.ToJson());
        }

        /// <summary>
        /// 获取支部成员
        /// </summary>
        public ActionResult ListBranchMembers(JqGridParam jqgridparam,string BranchID)
        {
             
            // Both branches below replace this empty list, so the initial value only fixes the
            // declared type.
            IList<TUser> query = new List<TUser>();

            // An empty BranchID falls back to the login user's PartyBranch_FK converted to text,
            // so members of the caller's own branch are listed. The first argument is an empty
            // string on both paths, so only the branch value varies.
            if (string.IsNullOrEmpty(BranchID))
            {  
                query = _ITUserBll.FindBranchPartyMembers("", CurrentLoginUser.PartyBranch_FK.ToString());
            }
            else
            {
                query = _ITUserBll.FindBranchPartyMembers("", BranchID );
            }
            var queryData = from entity in query
                            select new
                            {
                                // Besides the id/text and valueField/textField pairs, each item
                                // repeats TUserOID and UserName under their own property names.
                                id = entity.TUserOID,
                                text = entity.UserName,
                                valueField = entity.TUserOID,
                                textField = entity.UserName,
                                entity.TUserOID,
                                entity.UserName
                            };

            // Like the dropdown actions, the response is a bare JSON array without paging fields,
            // holding every member the branch query returned.
            return Content(queryData.ToJson());
        }

    }
}
