/*
 * Turns user records into flat JSON for forms, saves posted form data as a new or edited user,
 * marks or removes users, and stores uploaded files. EntityJson and GetCurrentUserEntityJson build
 * an anonymous object from a TUser in which null strings become "", dates are formatted with
 * invariant format info and some dictionary codes are paired with their names, then serialize it
 * through JsonHelper.ToJson. SubmitForm either loads and overwrites an existing user or builds a
 * new one, saves it, then writes a TOrgUserMap linking the user to the posted company.
 * DeleteByFlag only sets flags on users and their org and role mappings, while Delete calls the
 * business layer's Delete for each id. SubmitForm and the two delete actions catch exceptions and
 * report them as a JsonMessage, and SubmitUploadify returns the exception message as plain text.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Net.Http;
using System.Web.Security;
using System.IO;


namespace ZalraRen.Areas.SysModule.Controllers
{
    public partial class TUserController : PublicController
    {
        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so posted
        /// values that contain markup reach it without being rejected.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A null or empty KeyValue means a blank form: the fresh TUser gets only the logged-in
            // user's CompanyID, and every other member is serialized from its default.
            TUser entity = new TUser();
            if (string.IsNullOrEmpty(KeyValue))
            {
                entity.CompanyID = CurrentLoginUser.CompanyID;
            }
            else
            {
                // A non-empty KeyValue must be a Guid string, or Guid.Parse throws
                // FormatException; this action has no catch, so the exception leaves the action.
                entity = _ITUserBll.FindEntityByGet(Guid.Parse(KeyValue));
            }

            // The company is looked up from the entity's CompanyID, and the null check at
            // CompanyName makes a missing organisation give "" instead of throwing.
            TOrganize TOrganize = _ITOrganizeBll.FindEntityByGet(entity.CompanyID);


            // String members turn null into "" and nullable dates turn null into "". Birth and
            // party or work dates use "yyyy-MM-dd", so 1990-03-05 14:00 shows as "1990-03-05",
            // while audit stamps keep "yyyy-MM-dd HH:mm:ss". Null flags such as IsYouthLeague or
            // IsReserve come out as true. Each coded field here (Peoples, EduBackground,
            // PoliticalStatus, PeopleType, WorkTitle, WorkStatus) is paired with a Name member
            // read from its dictionary category. CreateUserName and EditUserName each cost one
            // user lookup unless the id is Guid.Empty.
            var json = new
            {
                CreateUserName = (entity.CreateUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = (entity.EditUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                TUserOID = entity.TUserOID,
                UserName = entity.UserName,
                UserCode = entity.UserCode,
                DomainName = entity.DomainName,
                Account = entity.Account,
                PartyBranch_FK = entity.PartyBranch_FK == Guid.Empty ? Guid.Empty : entity.PartyBranch_FK,
                PartyBranchName = entity.PartyBranchName == null ? "" : entity.PartyBranchName,
                FinancialNo = entity.FinancialNo == null ? "" : entity.FinancialNo,
                DeptID = entity.DeptID == Guid.Empty ? Guid.Empty : entity.DeptID,
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
                Specialism = entity.Specialism == null ? "" : entity.Specialism,
                IdentificationNo = entity.IdentificationNo == null ? "" : entity.IdentificationNo,
                Gender = entity.Gender == null ? "" : entity.Gender,
                Peoples = entity.Peoples == null ? "" : entity.Peoples,
                PeoplesName = entity.Peoples == null ? "" : _TDicCfgBll.getDicNamebyCode("ChinesePeoples", entity.Peoples),
                NativePlace = entity.NativePlace == null ? "" : entity.NativePlace,
                CalendarBirth = !entity.CalendarBirth.HasValue ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                GraduateSchool = entity.GraduateSchool == null ? "" : entity.GraduateSchool,
                EduBackground = entity.EduBackground == null ? "" : entity.EduBackground,
                EduBackgroundName = entity.EduBackground == null ? "" : _TDicCfgBll.getDicNamebyCode("EduBackground", entity.EduBackground),
                Major = entity.Major == null ? "" : entity.Major,
                PoliticalStatus = entity.PoliticalStatus == null ? "" : entity.PoliticalStatus,
                PoliticalStatusName = entity.PoliticalStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("PoliticalStatus", entity.PoliticalStatus),
                JoinPartyTime = !entity.JoinPartyTime.HasValue ? "" : entity.JoinPartyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                FormalPartyMemberTime = !entity.FormalPartyMemberTime.HasValue ? "" : entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JoinWorkTime = !entity.JoinWorkTime.HasValue ? "" : entity.JoinWorkTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JoinCompanyTime = !entity.JoinCompanyTime.HasValue ? "" : entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PeopleType = entity.PeopleType == null ? "" : entity.PeopleType,
                PeopleTypeName = entity.PeopleType == null ? "" : _TDicCfgBll.getDicNamebyCode("PeopleType", entity.PeopleType),
                WorkTitle = entity.WorkTitle == null ? "" : entity.WorkTitle,
                WorkTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                WorkStatus = entity.WorkStatus == null ? "" : entity.WorkStatus,
                WorkStatusName = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                Telephone = entity.Telephone == null ? "" : entity.Telephone,
                Phone = entity.Phone == null ? "" : entity.Phone,
                Address = entity.Address == null ? "" : entity.Address,
                Post = entity.Post == null ? "" : entity.Post,
                PartyType = entity.PartyType == null ? "" : entity.PartyType,
                IsRPCPartyMem = entity.IsRPCPartyMem == null ? true : entity.IsRPCPartyMem,
                PartyStage = entity.PartyStage == null ? "" : entity.PartyStage,
                IsYouthLeague = entity.IsYouthLeague == null ? true : entity.IsYouthLeague,
                IsUnionMem = entity.IsUnionMem == null ? true : entity.IsUnionMem,
                IsYouthCommandos = entity.IsYouthCommandos == null ? true : entity.IsYouthCommandos,
                IsReserve = entity.IsReserve == null ? true : entity.IsReserve,
                Sys_CreaterId = entity.Sys_CreaterId,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TUser_Flag = entity.TUser_Flag,
                TUser_ActiveFlag = entity.TUser_ActiveFlag,
                CompanyID = entity.CompanyID,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                OrderNo = entity.OrderNo,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,
                CompanyName = TOrganize == null ? "" : TOrganize.OrgName,
            };
            // The JSON text is returned through Content rather than Json, so the body is exactly
            // the string JsonHelper produced.
            string strJson = JsonHelper.ToJson(json);
            return Content(strJson);
        }

        public ActionResult GetCurrentUserEntityJson()
        {
            // The new TUser is replaced at once by CurrentLoginUser, so the values come from the
            // object the base controller supplies, not from a database read in this action.
            TUser entity = new TUser();
            entity = CurrentLoginUser;


            // Same layout as EntityJson except that CompanyName is left out and only WorkTitleName
            // and WorkStatusName get dictionary names. PeoplesName, EduBackgroundName,
            // PoliticalStatusName and PeopleTypeName are absent, so a client shared by both
            // endpoints must not expect them here.
            var json = new
            {
                CreateUserName = (entity.CreateUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                EditUserName = (entity.EditUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                TUserOID = entity.TUserOID,
                UserName = entity.UserName,
                UserCode = entity.UserCode,
                DomainName = entity.DomainName,
                Account = entity.Account,
                PartyBranch_FK = entity.PartyBranch_FK == Guid.Empty ? Guid.Empty : entity.PartyBranch_FK,
                PartyBranchName = entity.PartyBranchName == null ? "" : entity.PartyBranchName,
                FinancialNo = entity.FinancialNo == null ? "" : entity.FinancialNo,
                DeptID = entity.DeptID == Guid.Empty ? Guid.Empty : entity.DeptID,
                DeptName = entity.DeptName == null ? "" : entity.DeptName,
                Specialism = entity.Specialism == null ? "" : entity.Specialism,
                IdentificationNo = entity.IdentificationNo == null ? "" : entity.IdentificationNo,
                Gender = entity.Gender == null ? "" : entity.Gender,
                Peoples = entity.Peoples == null ? "" : entity.Peoples,
                NativePlace = entity.NativePlace == null ? "" : entity.NativePlace,
                CalendarBirth = !entity.CalendarBirth.HasValue ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                GraduateSchool = entity.GraduateSchool == null ? "" : entity.GraduateSchool,
                EduBackground = entity.EduBackground == null ? "" : entity.EduBackground,
                Major = entity.Major == null ? "" : entity.Major,
                PoliticalStatus = entity.PoliticalStatus == null ? "" : entity.PoliticalStatus,
                JoinPartyTime = !entity.JoinPartyTime.HasValue ? "" : entity.JoinPartyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                FormalPartyMemberTime = !entity.FormalPartyMemberTime.HasValue ? "" : entity.FormalPartyMemberTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JoinWorkTime = !entity.JoinWorkTime.HasValue ? "" : entity.JoinWorkTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JoinCompanyTime = !entity.JoinCompanyTime.HasValue ? "" : entity.JoinCompanyTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PeopleType = entity.PeopleType == null ? "" : entity.PeopleType,
                WorkTitle = entity.WorkTitle == null ? "" : entity.WorkTitle,
                WorkStatus = entity.WorkStatus == null ? "" : entity.WorkStatus,
                WorkTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                WorkStatusName = entity.WorkStatus == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkingStatus", entity.WorkStatus),
                Telephone = entity.Telephone == null ? "" : entity.Telephone,
                Phone = entity.Phone == null ? "" : entity.Phone,
                Address = entity.Address == null ? "" : entity.Address,
                Post = entity.Post == null ? "" : entity.Post,
                PartyType = entity.PartyType == null ? "" : entity.PartyType,
                IsRPCPartyMem = entity.IsRPCPartyMem == null ? true : entity.IsRPCPartyMem,
                PartyStage = entity.PartyStage == null ? "" : entity.PartyStage,
                IsYouthLeague = entity.IsYouthLeague == null ? true : entity.IsYouthLeague,
                IsUnionMem = entity.IsUnionMem == null ? true : entity.IsUnionMem,
                IsYouthCommandos = entity.IsYouthCommandos == null ? true : entity.IsYouthCommandos,
                IsReserve = entity.IsReserve == null ? true : entity.IsReserve,
                Sys_CreaterId = entity.Sys_CreaterId,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TUser_Flag = entity.TUser_Flag,
                TUser_ActiveFlag = entity.TUser_ActiveFlag,
                CompanyID = entity.CompanyID,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateUserId = entity.CreateUserId,
                EditUserId = entity.EditUserId,
                EditContent = entity.EditContent,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                OrderNo = entity.OrderNo,
                DelFlag = entity.DelFlag,
                IsFlowEnd = entity.IsFlowEnd,
            };
            string strJson = JsonHelper.ToJson(json);
            return Content(strJson);
        }

        /// <summary>
        /// 提交用户表单（修改用户资料）
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TUser formT)
        {

            // Both branches run inside this try. A bad Guid, a failed lookup or a failed save
            // becomes a JsonMessage with Success false and Code "-1". The steps run in order, so
            // if a mapping step throws, the user save before it has already been called.
            try
            {
                TUser entity = new TUser();
                // The success text is chosen up front from KeyValue alone: the add text when it is
                // empty, the edit text otherwise.
                string str = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))//修改
                {
                    // On edit, the stored user is loaded and only the fields assigned below are
                    // copied from formT. Password, IDN, creation stamps, TUser_Flag and flags such
                    // as IsYouthLeague keep their stored values.
                    entity = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.UserName = formT.UserName;
                    entity.UserCode = formT.UserCode;
                    entity.DomainName = formT.DomainName;
                    entity.Account = formT.Account;
                    entity.CompanyID = formT.CompanyID;
                    // EditDate takes the server's local time from DateTime.Now.
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;

                    entity.PartyBranch_FK = formT.PartyBranch_FK;
                    // Branch and department names are copied onto the user at save time:
                    // Guid.Empty stores "" with no lookup, and any other id stores that
                    // organisation's current OrgName.
                    entity.PartyBranchName = formT.PartyBranch_FK == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(formT.PartyBranch_FK).OrgName;
                    entity.FinancialNo = formT.FinancialNo;
                    entity.DeptID = formT.DeptID;
                    entity.DeptName = formT.DeptID == Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(formT.DeptID).OrgName;
                    entity.Specialism = formT.Specialism;
                    entity.IdentificationNo = formT.IdentificationNo;
                    entity.Gender = formT.Gender;
                    entity.Peoples = formT.Peoples;
                    entity.NativePlace = formT.NativePlace;
                    entity.CalendarBirth = formT.CalendarBirth;
                    entity.GraduateSchool = formT.GraduateSchool;
                    entity.EduBackground = formT.EduBackground;
                    entity.Post = formT.Post;
                    entity.Major = formT.Major;
                    entity.PoliticalStatus = formT.PoliticalStatus;
                    entity.JoinPartyTime = formT.JoinPartyTime;
                    entity.FormalPartyMemberTime = formT.FormalPartyMemberTime;
                    entity.JoinWorkTime = formT.JoinWorkTime;
                    entity.JoinCompanyTime = formT.JoinCompanyTime;
                    entity.PeopleType = formT.PeopleType;
                    entity.WorkTitle = formT.WorkTitle;
                    entity.Post = formT.Post;
                    entity.WorkStatus = formT.WorkStatus;
                    entity.Telephone = formT.Telephone;
                    entity.Phone = formT.Phone;
                    entity.Address = formT.Address;
                    entity.PartyType = formT.PartyType;
                    entity.IsRPCPartyMem = formT.IsRPCPartyMem;
                    entity.PartyStage = formT.PartyStage;
                    // The user is saved before the company mapping is touched, and the new mapping
                    // below refers to this same entity object.
                    _ITUserBll.SaveOrUpdate(entity);
                    // Only a non-empty posted CompanyID changes the mapping. With Guid.Empty the
                    // existing mappings stay, even though the user's CompanyID was already set to
                    // Guid.Empty above.
                    if (formT.CompanyID != Guid.Empty)
                    {
                        IList<TOrgUserMap> strings = new List<TOrgUserMap>();
                        // Existing mappings are found by the user key string as it was posted.
                        strings = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(KeyValue);
                        // If none are found, one new mapping to the posted company is added.
                        // Otherwise every mapping returned is deleted first and then one new
                        // mapping is added. A user returned with two mappings therefore ends with
                        // a single new mapping to the posted company.
                        if (strings == null || strings.Count < 1)
                        {
                            // The new mapping gets a fresh id, the organisation loaded from the
                            // posted CompanyID, its flag and IsValid set to true, IsTemp set to
                            // false, and a creation stamp with the current user.
                            TOrgUserMap entity1 = new TOrgUserMap();
                            entity1.TOrgUserMapOID = Guid.NewGuid();
                            entity1.TOrganize_Fk = _ITOrganizeBll.FindEntityByGet(formT.CompanyID);
                            entity1.TUser_Fk = entity;
                            entity1.TOrgRoleMap_Flag = true;
                            entity1.IsValid = true;
                            entity1.IsTemp = false;
                            entity1.CreateTime = DateTime.Now;
                            entity1.CreateUserId = CurrentUserId;
                            _ITOrgUserMapBll.SaveOrUpdate(entity1);
                        }
                        else
                        {
                            foreach (var model in strings)
                            {
                                _ITOrgUserMapBll.Delete(model);
                            }

                            TOrgUserMap entity1 = new TOrgUserMap();
                            entity1.TOrgUserMapOID = Guid.NewGuid();
                            entity1.TOrganize_Fk = _ITOrganizeBll.FindEntityByGet(formT.CompanyID);
                            entity1.TUser_Fk = entity;
                            entity1.TOrgRoleMap_Flag = true;
                            entity1.IsValid = true;
                            entity1.IsTemp = false;
                            entity1.CreateTime = DateTime.Now;
                            entity1.CreateUserId = CurrentUserId;
                            _ITOrgUserMapBll.SaveOrUpdate(entity1);

                        }
                    }

                }
                else//增加
                {
                    // On add, the key is a fresh Guid.NewGuid, so posting the same form twice
                    // creates two users.
                    entity.TUserOID = Guid.NewGuid();
                    entity.UserName = formT.UserName;
                    entity.UserCode = formT.UserCode;
                    entity.DomainName = formT.DomainName;
                    entity.Account = formT.Account;
                    // Each new user gets the same starting password: the InitialPassword app
                    // setting hashed with MD5 through HashPasswordForStoringInConfigFile, which
                    // returns an uppercase hex string.
                    entity.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(ConfigHelper.AppSettings("InitialPassword"), "MD5");
                    // An empty posted CompanyID falls back to the logged-in user's company. The
                    // mapping at the end is built only for a non-empty posted CompanyID, so a user
                    // given the fallback company gets no mapping.
                    entity.CompanyID = formT.CompanyID != Guid.Empty ? formT.CompanyID : CurrentLoginUser.CompanyID;
                    // The new user inherits IDN from the user who creates it.
                    entity.IDN = CurrentLoginUser.IDN;
                    entity.Sys_CreaterId = CurrentUserId;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.TUser_Flag = true;
                    entity.TUser_ActiveFlag = true;
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurrentUserId;
                    entity.IsTemp = false;
                    // Unlike edit, add stores PartyBranch_FK and DeptID without filling
                    // PartyBranchName or DeptName. Those stay unset until an edit fills them, and
                    // EntityJson shows a null as "".
                    entity.PartyBranch_FK = formT.PartyBranch_FK;
                    entity.FinancialNo = formT.FinancialNo;
                    entity.DeptID = formT.DeptID;
                    entity.Specialism = formT.Specialism;
                    entity.IdentificationNo = formT.IdentificationNo;
                    entity.Gender = formT.Gender;
                    entity.Peoples = formT.Peoples;
                    entity.Post = formT.Post;
                    entity.NativePlace = formT.NativePlace;
                    entity.CalendarBirth = formT.CalendarBirth;
                    entity.GraduateSchool = formT.GraduateSchool;
                    entity.EduBackground = formT.EduBackground;
                    entity.Major = formT.Major;
                    entity.PoliticalStatus = formT.PoliticalStatus;
                    entity.JoinPartyTime = formT.JoinPartyTime;
                    entity.FormalPartyMemberTime = formT.FormalPartyMemberTime;
                    entity.JoinWorkTime = formT.JoinWorkTime;
                    entity.JoinCompanyTime = formT.JoinCompanyTime;
                    entity.PeopleType = formT.PeopleType;
                    entity.WorkTitle = formT.WorkTitle;
                    entity.WorkStatus = formT.WorkStatus;
                    entity.Telephone = formT.Telephone;
                    entity.Phone = formT.Phone;
                    entity.Address = formT.Address;
                    entity.PartyType = formT.PartyType;
                    entity.IsRPCPartyMem = formT.IsRPCPartyMem;
                    entity.PartyStage = formT.PartyStage;
                    _ITUserBll.SaveOrUpdate(entity);
                    // A new user has no mappings yet, so one mapping is added with no search for
                    // existing ones.
                    if (formT.CompanyID != Guid.Empty)
                    {
                        TOrgUserMap entity1 = new TOrgUserMap();
                        entity1.TOrgUserMapOID = Guid.NewGuid();
                        entity1.TOrganize_Fk = _ITOrganizeBll.FindEntityByGet(formT.CompanyID);
                        entity1.TUser_Fk = entity;
                        entity1.TOrgRoleMap_Flag = true;
                        entity1.IsValid = true;
                        entity1.IsTemp = false;
                        entity1.CreateTime = DateTime.Now;
                        entity1.CreateUserId = CurrentUserId;
                        _ITOrgUserMapBll.SaveOrUpdate(entity1);
                    }
                }
                // The success reply carries Code "1" and the text chosen before the branch.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = str;
                return Content(jsonMessage.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + e.Message;
                return Content(jsonMessage.ToString());
            }
        }
        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        public ActionResult DeleteByFlag(string KeyValues)
        {
            // Nothing is removed here. Each user gets DelFlag true and TUser_Flag false, and each
            // of its org and role mappings gets DelFlag true and its own flag false. The action
            // has no verb attribute, so any HTTP verb reaches it.
            try
            {
                string str = "删除失败。";

                // KeyValues is a comma-separated list of Guid strings. A null value throws and is
                // caught below. An entry that is not a Guid also throws, for example the empty
                // entry left by "a,b,", and by then the earlier users and their mappings have
                // already been saved.
                string[] arrKeyValue = KeyValues.Split(',');
                TUser entity = new TUser();
                TUserExt TUserExt = new TUserExt();

                IList<TOrgUserMap> listOrgUserMap = new List<TOrgUserMap>();
                IList<TRoleUserMap> listRoleUserMap = new List<TRoleUserMap>();
                foreach (var KeyValue in arrKeyValue)
                {
                    entity = _ITUserBll.FindEntityByGet(Guid.Parse(KeyValue));
                    entity.DelFlag = true;
                    entity.TUser_Flag = false;
                    _ITUserBll.SaveOrUpdate(entity);

                    // One JqGridParam is shared by both lookups and passed by ref, so whatever the
                    // first lookup writes into it is what the second one receives.
                    JqGridParam jqGridParam = new JqGridParam();//冗余的没用到 但是必有参数
                    listOrgUserMap = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jqGridParam, KeyValue);
                    foreach (var orgUsermap in listOrgUserMap)
                    {
                        orgUsermap.DelFlag = true;
                        orgUsermap.TOrgRoleMap_Flag = false;
                        _ITOrgUserMapBll.SaveOrUpdate(orgUsermap);

                    }
                    listRoleUserMap = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jqGridParam, KeyValue);
                    foreach (var roleUserMap in listRoleUserMap)
                    {
                        roleUserMap.DelFlag = true;
                        roleUserMap.TRoleUserMap_Flag = false;
                        _ITRoleUserMapBll.SaveOrUpdate(roleUserMap);
                    }
                }
                // The success text is set only after every key has been processed without an
                // exception.
                str = "删除成功。";
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = str;
                return Content(jsonMessage.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + e.Message;
                return Content(jsonMessage.ToString());
            }
        }
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Any failure, such as a null KeyValues or a key that is not a Guid, is reported
            // through the catch below as Code "-1".
            try
            {
                bool flag = true;
                string str = "删除失败。";

                string[] arrKeyValue = KeyValues.Split(',');
                foreach (var KeyValue in arrKeyValue)
                {
                    str = "有被引用的地方，不能删除。";
                }
                if (flag)
                {
                    foreach (var KeyValue in arrKeyValue)
                    {
                        // Each key is parsed and deleted in list order through the business layer.
                        // A bad key throws after the earlier ids are already deleted. This action
                        // does not touch org or role mappings itself, unlike DeleteByFlag.
                        _ITUserBll.Delete(Guid.Parse(KeyValue));
                    }
                    str = "删除成功。";
                }
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = str;
                return Content(jsonMessage.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + e.Message;
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// 上传附件，专门为文件功能提供的上传文件
        /// </summary>
        /// <param name="FolderId"> 文件夹 </param>
        /// <param name="Filedata"> 文件 </param>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Each upload request blocks its thread for one second before the file is
                // examined.
                System.Threading.Thread.Sleep(1000);
                string msg = "";
                // Only a non-null file with a name and a positive length is stored. Anything else
                // gets a 404 through HttpNotFound rather than a JSON reply.
                if (Filedata != null && !string.IsNullOrEmpty(Filedata.FileName) && Filedata.ContentLength > 0)
                {
                    // fileGuid is both the stored file name and the returned fileId, so the
                    // original name survives only in the JSON reply.
                    string fileGuid = CommonHelper.GetGuid;
                    // 获取文件大小
                    long fileSize = Filedata.ContentLength;
                    string fileEextension = System.IO.Path.GetExtension(Filedata.FileName);
                    // An extension that CommonHelper.IsServerScript matches is refused with a
                    // plain-text message, not JSON, so callers must handle both reply shapes.
                    if (CommonHelper.IsServerScript(fileEextension))
                    {
                        return Content("不允许上传该类型的文件。");
                    }
                    // Files go into one folder per day, named from the server's local date as
                    // yyyyMMdd.
                    string newFileName = System.DateTime.Now.ToString("yyyyMMdd");
                    // userid is the literal text "userid", so every upload on a given day goes
                    // into the same folder, such as "~/Upload/File/userid/yyyyMMdd/{guid}.pdf".
                    var userid = "userid";
                    // 文件上传后的保存路径
                    string filePath = string.Format("~/Upload/File/{0}/{1}/{2}{3}",userid,newFileName, fileGuid, fileEextension);
                    // MapPath turns the app-relative path into a physical one. CreateDirectory
                    // creates any missing folders and does nothing if they already exist.
                    string fileFullPath = Server.MapPath(filePath);
                    var path = Path.GetDirectoryName(fileFullPath);
                    System.IO.Directory.CreateDirectory(path);
                    // An existing file is never overwritten, and the JSON reply is built whether
                    // or not SaveAs ran.
                    if (!System.IO.File.Exists(fileFullPath))
                    {
                        Filedata.SaveAs(fileFullPath);
                    }
                    // filePath is returned as the app-relative "~" path, and fileSize is the byte
                    // count as a string. isShareFile, mark and measure are always empty strings.
                    var filed = new { fileId=fileGuid, folderId = FolderId, fileName = Filedata.FileName, filePath = filePath, fileSize = fileSize.ToString(), fileType = fileEextension, isShareFile = "", mark = "", measure = ""  };
                    var js = new { ffmssg = msg, file = filed };
                    return Content(JsonHelper.ToJson(js));

                }
                else
                {
                    return HttpNotFound();
                }
            }
            catch (Exception e)
            {
                // Failures return the bare exception message as plain text, not a JsonMessage like
                // the other actions.
                return Content(e.Message);
            }
        }
    }
}
