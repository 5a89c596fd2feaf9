/*
 * Serves JSON and view endpoints for user accounts. It covers password changes, user lookups by
 * id, by id list or by name fragment, organisation lists for select boxes, and profile and flag
 * edits for several member groups. The profile write actions load the stored TUser, either by
 * KeyValue or from the current login. They then copy a chosen set of posted fields, stamp EditDate
 * and EditUserId, and save through _ITUserBll.SaveOrUpdate. Write replies are JsonMessage strings
 * where Code "1" marks success and "-1" a caught exception or a missing id; the password check
 * adds "-2" and "-3". Read actions build anonymous objects and serialize them with
 * JsonHelper.ToJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using ZalraRen.Service.Helper;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// 用户管理控制器
    /// </summary>
    public partial class TUserController : PublicController
    {
        #region TUser管理
        /// <summary>
        /// 密码重置
        /// </summary>
        /// <param name="OldPassword"></param>
        /// <param name="NewPassword1"></param>
        /// <returns></returns>
        public ActionResult ChangeUserPassword(string OldPassword, string NewPassword1)
        {
            try
            {
                // Works on the CurrentLoginUser instance itself. The old password is checked
                // against that object's Password, and the new hash is set on the same object
                // before saving.
                TUser entity;
                entity = CurrentLoginUser;
                // HashPasswordForStoringInConfigFile returns the MD5 digest as uppercase hex, and
                // Equals is case-sensitive. The stored Password must therefore be in that same
                // uppercase hex form for a correct old password to match. A null OldPassword makes
                // the hash call throw, and the catch turns that into Code -1.
                string msg = FormsAuthentication.HashPasswordForStoringInConfigFile(OldPassword, "MD5");
                if (!msg.Equals(CurrentLoginUser.Password))
                {
                    // A wrong old password still replies with Success true, and only Code -2 marks
                    // the failed check, so a caller has to branch on Code rather than Success.
                    JsonMessage jsonMess1 = new JsonMessage();
                    jsonMess1.Success = true;
                    jsonMess1.Code = "-2";
                    jsonMess1.Message = "旧密码不一致，请核对";
                    return Content(jsonMess1.ToString());
                }

                // This check runs after the old-password check, so a wrong old password combined
                // with an empty new one reports -2, not -3.
                if (NewPassword1.IsNullOrEmpty())
                {
                    JsonMessage jsonMess1 = new JsonMessage();
                    jsonMess1.Success = true;
                    jsonMess1.Code = "-3";
                    jsonMess1.Message = "新密码不能为空";
                    return Content(jsonMess1.ToString());
                }
                
                // The new password is hashed the same way as in the comparison above, so the next
                // old-password check against this stored value works.
                entity.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(NewPassword1, "MD5");
                _ITUserBll.SaveOrUpdate(entity);

                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = "密码重置成功";
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "密码重置失败:" + e.Message;
                return Content(jsonMess.ToString());
            }
        }
        /// <summary>
        /// 密码重置
        /// </summary>
        /// <param name="NewPassword"></param>
        /// <returns></returns>
        public ActionResult ChangeSelfUserPassword(string NewPassword)
        {
            try
            {
                // Unlike ChangeUserPassword, this action reloads the user by CurrentUserId and
                // asks for neither the old password nor a non-empty new one. Whatever NewPassword
                // holds is hashed and stored, and a null value throws inside the hash call and
                // comes back as Code -1.
                TUser entity = new TUser();
                // The freshly constructed TUser above is replaced at once by the loaded entity, so
                // only the stored record is changed and saved.
                entity = _ITUserBll.LoadFromId(CurrentUserId);
                entity.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(NewPassword, "MD5");
                _ITUserBll.SaveOrUpdate(entity);

                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = "密码重置成功";
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "密码重置失败:" + e.Message;
                return Content(jsonMess.ToString());
            }
        }

        public ActionResult getPersoninfoByID(string userOID)
        {
            // An empty or null id is answered as an expired login with Code -1, and no lookup is
            // made.
            if (!string.IsNullOrEmpty(userOID))
            {
                // new Guid throws FormatException for a string that is not a GUID, and this action
                // has no try, so that exception leaves the method.
                var entity = _ITUserBll.FindEntityByGet(new Guid(userOID));
                // The same JqGridParam is passed by ref to both mapping queries below, so whatever
                // the first query writes into it is what the second one receives.
                JqGridParam jq = new JqGridParam();
                // orgName takes the first mapped organisation's name and post the first mapped
                // role name. With no mapping, FirstOrDefault gives null and the JSON carries null.
                // success is the string "1", not a boolean.
                var result = new
                {
                    userName =  entity.UserName,

                    orgName = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jq, userOID).Select(i => i.TOrganize_Fk.OrgName).FirstOrDefault(),
                    post = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jq, userOID).Select(i => i.TRole_Fk.TRoleName).FirstOrDefault(),

                    success = "1"
                };
                return Content(JsonHelper.ToJson(result));
            }
            else
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "登陆已经失效";
                return Content(jsonMess.ToString());
            }
        }


        public ActionResult GetUserInfoByIDFromTUser(string userOID)
        {
            // Uses the same id guard and reply as getPersoninfoByID but reads only TUser columns
            // plus two derived values.
            if (!string.IsNullOrEmpty(userOID))
            {
                var entity = _ITUserBll.FindEntityByGet(new Guid(userOID));
                JqGridParam jq = new JqGridParam();
                // workTitleName looks the code up in the TUserWorkTitle dictionary only when
                // WorkTitle is set, and is an empty string otherwise. Age comes from
                // GetAgeByBirthdate when CalendarBirth has a value and is 0 otherwise, so a 0 can
                // mean either no birthdate or a computed age of zero.
                var result = new
                {
                    userName = entity.UserName,
                    deptName = entity.DeptName,
                    deptId = entity.DeptID,
                    post = entity.Post,
                    workTitle = entity.WorkTitle,
                    workTitleName = entity.WorkTitle == null ? "" : _TDicCfgBll.getDicNamebyCode("TUserWorkTitle", entity.WorkTitle),
                    telephone = entity.Telephone,
                    eduBackground = entity.EduBackground,
                    Age = entity.CalendarBirth != null ? _ITUserBll.GetAgeByBirthdate(entity.CalendarBirth.Value) : 0,
                    success = "1"
                };
                return Content(JsonHelper.ToJson(result));
            }
            else
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "登陆已经失效";
                return Content(jsonMess.ToString());
            }
        }
        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        public ActionResult getPersonInfoByUserList(string userLists)
        {
            // Turns a comma-separated list of ids into a quoted list for the " in " operator.
            // Apostrophes are doubled first, then each comma becomes ',' and the whole string is
            // wrapped in quotes. For example, a,b'c becomes a,b''c, then a','b''c, then
            // 'a','b''c'. A null userLists throws here, and with no try it leaves the action.
            userLists = userLists.Replace("'", "''");
            if (userLists.Contains(","))
            {
                userLists = userLists.Replace(",", "','");
                userLists = "'" + userLists + "'";
            }
            else
            {
                // Both branches add the outer quotes, and only the comma branch inserts
                // separators, so a single id x comes out as 'x'.
                userLists = "'" + userLists + "'";
            }
            // The three arrays are parallel: position 0 pairs the TUserOID property with the
            // quoted list and the " in " operator.
            string[] propertyNames = { TUser.PropertyNameTUserOID.ToString() };
            string[] names = { userLists };
            string[] oper = { " in " };
            var entity = _ITUserBll.FindListByPropertyHql(propertyNames, names, oper, "");
            JqGridParam jq = new JqGridParam();
            // Each found user becomes OID, userName, orgOID from DeptID, orgName from DeptName and
            // phone from Telephone. Ids with no matching user simply produce no entry, and the
            // order is whatever FindListByPropertyHql returns.
            var result = from o in entity select new { OID = o.TUserOID, userName = o.UserName, orgOID = o.DeptID, orgName = o.DeptName, phone = o.Telephone };
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 获取当前登录用户基本信息
        /// </summary>
        /// <returns></returns>
        public ActionResult GetUserBasicInfo()
        {
            // Everything here is read from the current login. cur_Company_OID is filled from
            // DomainName, and curUserOrg and curUserOrgOid pass through whatever CurrentUserOrg
            // and CurrentUserOrgOid hold.
            var result = new
            {
                userName = CurrentLoginUser.UserName,
                curUserOrg = CurrentUserOrg,
                curUserOrgOid = CurrentUserOrgOid,
                cur_Company_OID = CurrentLoginUser.DomainName
            };
            return Content(JsonHelper.ToJson(result));
        }

        public ActionResult GetUserOrgListForSelect2()
        {
            List<TOrganize> orglist = new List<TOrganize>();
            // Each entry of CurrentUserOrgOid is parsed as a Guid and fetched one at a time, so
            // the list keeps CurrentUserOrgOid's order. An entry that is not a GUID makes
            // Guid.Parse throw FormatException out of the action, since there is no try.
            foreach(var item in CurrentUserOrgOid)
            {
                orglist.Add(_ITOrganizeBll.FindEntityByGet(Guid.Parse(item)));
            }
            // id and key both hold TOrganizeOID, and text and value both hold OrgName, so every
            // organisation appears under both key pairs in one payload.
            var result = orglist.Select(entity => new
            {
                id = entity.TOrganizeOID,
                text = entity.OrgName,
                key = entity.TOrganizeOID,
                value = entity.OrgName
            });
            return Content(JsonHelper.ToJson(result));
        }

        public ActionResult GetUserOrgLstForSelect(string userOID)
        {
            List<TOrganize> orglist = new List<TOrganize>();
            // The organisations come from the user's org mappings through each mapping's
            // TOrganize_Fk reference rather than a separate lookup per id. This overload takes no
            // JqGridParam.
            var enity = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(userOID);
            foreach(var item in enity)
            {
                orglist.Add(item.TOrganize_Fk);
            }
            // Uses the same four-field shape as GetUserOrgListForSelect2.
            var result = orglist.Select(entity => new
            {
                id = entity.TOrganizeOID,
                text = entity.OrgName,
                key = entity.TOrganizeOID,
                value = entity.OrgName
            });
            return Content(JsonHelper.ToJson(result));
        }

        public ActionResult GetUserByLetter(string letter)
        {
            TUser user = new TUser();
            JqGridParam jqGridParam = new JqGridParam();
            // Matches UserName against letter with the like operator; whether wildcards are added
            // around letter is decided inside FindListByPropertyHql.
            string[] propertyNames = { "UserName" };
            string[] names = { letter };
            string[] oper = { "like" };
            var entityList = _ITUserBll.FindListByPropertyHql(ref jqGridParam, propertyNames, names, oper);
            // Each matching user becomes a label holding UserName and an id holding TUserOID.
            var result = entityList.Select(entity => new
            {
                label = entity.UserName,
                id = entity.TUserOID
            });
            return Content(JsonHelper.ToJson(result));
        }

        #region 党员端


        #region 获取页面
        /// <summary>
        /// The page actions in these regions return the view matching the action name and pass no
        /// model.
        /// </summary>
        public ActionResult PartyUserList()
        {
            return View();
        }


        public ActionResult PartyUserEdit()
        {
            return View();
        }
        public ActionResult PartyUserAdd()
        {
            return View();
        }

        public ActionResult PartyUserDetails()
        {
            return View();
        }
        #endregion


        /// <summary>
        /// 编辑or添加党员流动信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult PartyUserUpd(string KeyValue, TUser formT)
        {
            try
            {
                // Only IsReserve is taken from the form. msg stays at the add text even when an
                // existing record is edited. With an empty KeyValue no record is loaded or saved,
                // and the reply is still Code 1.
                TUser entity = new TUser();
                string msg = "新增成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Guid.Parse throws for a malformed KeyValue, and the catch reports it as Code
                    // -1 with the exception text.
                    entity = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    entity.IsReserve = formT.IsReserve;
                    _ITUserBll.SaveOrUpdate(entity);
                }

                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = msg;
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "操作失败：" + e.Message;
                return Content(jsonMess.ToString());
            }
        }

        [HttpPost]
        public ActionResult PartyUserSubmitForm(string KeyValue, TUser formT)
        {
            try
            {
                TUser entity = new TUser();
                // The message test compares with "", while the save test uses IsNullOrEmpty. So ""
                // gives the add text and null gives the edit text, and in both cases nothing is
                // saved.
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // The stored row is loaded and only the fields named below are overwritten, so
                    // columns not assigned here, such as UserName and Password, keep their stored
                    // values.
                    entity = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    //党组织关系转入
                    entity.PartyBranch_FK = formT.PartyBranch_FK;
                    // PartyBranchName is derived rather than posted. Guid.Empty yields an empty
                    // name, and any other id is looked up through _TOrganizeBll.Get and its
                    // OrgName copied. A lookup returning null would throw on .OrgName and be
                    // reported as Code -1.
                    entity.PartyBranchName = formT.PartyBranch_FK!=Guid.Empty? _TOrganizeBll.Get(formT.PartyBranch_FK).OrgName:"";
                    //入党时间
                    entity.JoinPartyTime = formT.JoinPartyTime;
                    //参加工作时间
                    entity.JoinWorkTime = formT.JoinWorkTime;
                    //本企业工作时间
                    entity.JoinCompanyTime = formT.JoinCompanyTime;

                    // The remaining fields are copied one for one, so a field left out of the post
                    // overwrites the stored value with whatever the model binder produced for it.
                    entity.FinancialNo = formT.FinancialNo;
                    entity.IdentificationNo = formT.IdentificationNo;
                    entity.Gender = formT.Gender;
                    entity.Peoples = formT.Peoples;
                    entity.NativePlace = formT.NativePlace;
                    entity.CalendarBirth = formT.CalendarBirth;
                    entity.GraduateSchool = formT.GraduateSchool;
                    entity.EduBackground = formT.EduBackground;
                    entity.Major = formT.Major;
                    entity.Post = formT.Post;
                    entity.PoliticalStatus = formT.PoliticalStatus;
                    entity.FormalPartyMemberTime = formT.FormalPartyMemberTime;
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
                }
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = msg;
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "操作失败：" + e.Message;
                return Content(jsonMess.ToString());
            }
        }

        public ActionResult SubmitFormPersonalInfo(TUser formT)
        {
            try
            {
                // Edits the logged-in user's own record. entity is CurrentLoginUser itself, so the
                // changes land on that instance as well as in storage.
                TUser entity = new TUser();
                entity = CurrentLoginUser;
                entity.EditDate = DateTime.Now;
                entity.EditUserId = CurrentUserId;
                //参加工作时间
                entity.JoinWorkTime = formT.JoinWorkTime;
                //本企业工作时间
                entity.JoinCompanyTime = formT.JoinCompanyTime;

                entity.FinancialNo = formT.FinancialNo;
                entity.IdentificationNo = formT.IdentificationNo;
                entity.Gender = formT.Gender;
                entity.Peoples = formT.Peoples;
                entity.NativePlace = formT.NativePlace;
                entity.CalendarBirth = formT.CalendarBirth;
                entity.GraduateSchool = formT.GraduateSchool;
                entity.EduBackground = formT.EduBackground;
                entity.Major = formT.Major;
                entity.Post = formT.Post;
                entity.PoliticalStatus = formT.PoliticalStatus;
                entity.FormalPartyMemberTime = formT.FormalPartyMemberTime;
                entity.PeopleType = formT.PeopleType;
                entity.WorkTitle = formT.WorkTitle;
                entity.WorkStatus = formT.WorkStatus;
                entity.Telephone = formT.Telephone;
                entity.Phone = formT.Phone;
                entity.Address = formT.Address;
                _ITUserBll.SaveOrUpdate(entity);

                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = "操作成功";
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "操作失败：" + e.Message;
                return Content(jsonMess.ToString());
            }
        }
        #endregion


        #region 非党员端


        #region 获取页面


        [LoginAuthorize]
        public ActionResult OtherPartyUserList()
        {            
            return View();
        }


        [LoginAuthorize]
        public ActionResult OtherPartyUserEdit()
        {           
            return View();
        }


        [LoginAuthorize]
        public ActionResult OtherPartyUserAdd()
        {          
            return View();
        }
        #endregion

        /// <summary>
        /// 编辑or添加非党员流动信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult OtherPartyUpd(string KeyValue, TUser formT)
        {
            try
            {
                // Follows the same flow as PartyUserUpd, including the fixed add message, but
                // copies PartyType and IsRPCPartyMem instead of IsReserve.
                TUser entity = new TUser();
                string msg = "新增成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    entity.PartyType = formT.PartyType;
                    entity.IsRPCPartyMem = formT.IsRPCPartyMem;
                    _ITUserBll.SaveOrUpdate(entity);
                }

                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = msg;
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "操作失败：" + e.Message;
                return Content(jsonMess.ToString());
            }
        }

        
        [HttpPost]
        public ActionResult OtherPartySubmitForm(string KeyValue, TUser formT)
        {
            try
            {
                TUser entity = new TUser();
                // Uses the same message rule as PartyUserSubmitForm: "" gives the add text, null
                // gives the edit text, and neither saves.
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    // Compared with PartyUserSubmitForm, this field set leaves out the party
                    // branch and its name, IsRPCPartyMem and PartyStage.
                    entity.FinancialNo = formT.FinancialNo;
                    entity.IdentificationNo = formT.IdentificationNo;
                    entity.Gender = formT.Gender;
                    entity.Peoples = formT.Peoples;
                    entity.NativePlace = formT.NativePlace;
                    entity.CalendarBirth = formT.CalendarBirth;
                    entity.GraduateSchool = formT.GraduateSchool;
                    entity.EduBackground = formT.EduBackground;
                    entity.Major = formT.Major;
                    entity.PoliticalStatus = formT.PoliticalStatus;
                    entity.JoinPartyTime = formT.JoinPartyTime;
                    entity.JoinWorkTime = formT.JoinWorkTime;
                    entity.JoinCompanyTime = formT.JoinCompanyTime;
                    entity.FormalPartyMemberTime = formT.FormalPartyMemberTime;
                    entity.PeopleType = formT.PeopleType;
                    entity.WorkTitle = formT.WorkTitle;
                    entity.WorkStatus = formT.WorkStatus;
                    entity.Telephone = formT.Telephone;
                    entity.Phone = formT.Phone;
                    entity.Address = formT.Address;
                    entity.PartyType = formT.PartyType;
                    entity.Post = formT.Post;
                    // CompanyID is taken from the current login user, not from the form, so saving
                    // puts the record under the editor's CompanyID.
                    entity.CompanyID = CurrentLoginUser.CompanyID;
                    _ITUserBll.SaveOrUpdate(entity);
                }
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = msg;
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "操作失败：" + e.Message;
                return Content(jsonMess.ToString());
            }
        }
        #endregion

        #region 突击队成员端


        #region 获取页面
        [LoginAuthorize]
        public ActionResult YouthShookBrigadeUserList()
        {
            return View();
        }


        [LoginAuthorize]
        public ActionResult YouthShookBrigadeUserEdit()
        {          
            return View();
        }


        [LoginAuthorize]
        public ActionResult YouthShookBrigadeUserAdd()
        {         
            return View();
        }
        #endregion

        /// <summary>
        /// 编辑突击队成员信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult YouthShookBrigadeUpd(string KeyValue, TUser formT)
        {
            try
            {
                // Only IsYouthCommandos changes. This action and YouthShookBrigadeUserSubmitForm
                // write the same field and differ only in the reply message.
                TUser entity = new TUser();
                string msg = "新增成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    entity.IsYouthCommandos = formT.IsYouthCommandos;
                    _ITUserBll.SaveOrUpdate(entity);
                }

                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = msg;
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "操作失败：" + e.Message;
                return Content(jsonMess.ToString());
            }
        }


        /// <summary>
        /// 编辑突击队成员信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult YouthShookBrigadeUserSubmitForm(string KeyValue, TUser formT)
        {
            try
            {
                TUser entity = new TUser();
                // "" yields the add text and any other value, null included, the edit text, while
                // the save below runs only for a non-empty KeyValue.
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    entity.IsYouthCommandos = formT.IsYouthCommandos;
                    _ITUserBll.SaveOrUpdate(entity);
                }
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = msg;
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "操作失败：" + e.Message;
                return Content(jsonMess.ToString());
            }
        }
        #endregion


        #region 预备党员成员端


        #region 获取页面
        [LoginAuthorize]
        public ActionResult ReserveUserList()
        {            
            return View();
        }


        [LoginAuthorize]
        public ActionResult ReserveUserEdit()
        {           
            return View();
        }


        [LoginAuthorize]
        public ActionResult ReserveUserAdd()
        {           
            return View();
        }
        #endregion


        /// <summary>
        /// 编辑预备党员信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult ReserveUserUpd(string KeyValue, TUser formT)
        {
            try
            {
                // IsReserve alone is written, the same single field PartyUserUpd sets. The reply
                // is the fixed add message whether or not a record was saved.
                TUser entity = new TUser();
                string msg = "新增成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    entity.IsReserve = formT.IsReserve;
                    _ITUserBll.SaveOrUpdate(entity);
                }

                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = msg;
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "操作失败：" + e.Message;
                return Content(jsonMess.ToString());
            }
        }

        /// <summary>
        /// 编辑预备党员信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult ReserveUserSubmitForm(string KeyValue, TUser formT)
        {
            try
            {
                TUser entity = new TUser();
                // The message and save conditions follow the same rule as the other SubmitForm
                // actions, so an empty or null KeyValue returns Code 1 without saving.
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITUserBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                    entity.IsReserve = formT.IsReserve;
                    _ITUserBll.SaveOrUpdate(entity);
                }
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = true;
                jsonMess.Code = "1";
                jsonMess.Message = msg;
                return Content(jsonMess.ToString());
            }
            catch (Exception e)
            {
                JsonMessage jsonMess = new JsonMessage();
                jsonMess.Success = false;
                jsonMess.Code = "-1";
                jsonMess.Message = "操作失败：" + e.Message;
                return Content(jsonMess.ToString());
            }
        }
        #endregion


        #region 群团成员端


        #region 获取页面
        /// <summary>
        /// These three actions only return their views; no write action for this member group
        /// appears here.
        /// </summary>
        [LoginAuthorize]
        public ActionResult UnionMemUserList()
        {           
            return View();
        }


        [LoginAuthorize]
        public ActionResult UnionMemUserEdit()
        {           
            return View();
        }


        [LoginAuthorize]
        public ActionResult UnionMemUserAdd()
        {          
            return View();
        }
        #endregion
        #endregion
        #endregion
    }
}
