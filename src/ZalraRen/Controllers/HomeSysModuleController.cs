/*
 * Serves the home shell, login, sign-up, profile lookup and work-item pages of an ASP.NET MVC
 * site. Most JSON answers are built as JsonMessage strings and returned through Content, so
 * callers read Success, Code and Message rather than HTTP status. Both login actions follow the
 * same order: EmptyCurrent, look up the user, AddCurrent with the user's OID, confirm
 * CurrentUserId is set, then write the user's organization and role names and OIDs into four
 * comma-joined cookies. The page actions that read CurrentLoginUser redirect to the Support error
 * page when it is null instead of rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Web;
using System.Web.Mvc;
using System.Web.Security;

using ZalraRen.Utility;
using ZalraRen.Models;
using WorkItemModel = ZalraRen.Areas.SysModule.Models.WorkItemListModel;

using ZalraRen.Data;
using ZalraRen.Service;

namespace ZalraRen.Controllers
{
    /// <summary>
    /// Uses CurrentLoginUser, CurrentUserId, _ITUserBll, EmptyCurrent and AddCurrent from
    /// PublicController; the login actions depend on AddCurrent setting what CurrentUserId later
    /// returns.
    /// </summary>
    public class HomeSysModuleController : PublicController
    {
        /// <summary>
        /// The service properties are public and settable, and no action checks them for null, so
        /// each one used by an action must be assigned before that action runs.
        /// </summary>
        public ITEntityActivityBll _ITEntityActivityBll { get; set; }

        public ITDicDetailBll _ITDicDetailBll { get; set; }

        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }

        public ITOrganizeBll _ITOrganizeBll { get; set; }

        public ITRoleBll _ITRoleBll { get; set; }

        public ITRoleUserMapBll _ITRoleUserMapBll { get; set; }

        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }

        // GET: HomeSysModule
        public ActionResult Index()
        {
            return View();
        }

        public ActionResult Accordionindex() 
        {
            // A null CurrentLoginUser is treated as an expired session rather than an error in the
            // query.
            var CurrentUser = this.CurrentLoginUser;

            if (CurrentUser != null)
            {
                WorkItemModel _WorkItemModel = new WorkItemModel();

                // Passes empty strings for all five filter arguments, while TWorkItemList passes
                // "-" for four of them; both also pass "OASystemFlag".
                _WorkItemModel.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(CurrentUserId, "", "", "", "", "", "OASystemFlag").ToList();

                return View(_WorkItemModel);
            }
            else
            {
                // Redirects to Support/ErrorInit and passes the timeout message and the number 1
                // as route values.
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }

        }

        public ActionResult about()
        {
            return View();
        }

        public ActionResult SignIn()
        {
            return View();
        }
        public ActionResult SupportPage()
        {
            return View();
        }

        public ActionResult PersonCenter()
        {
            return View();
        }

        public ActionResult PersonalPage()
        {
            return View();
        }

        public ActionResult LoadAccordionMenu(string EntityActivityLevel)
        {
            //加载首页左侧菜单
            List<MenuData> menuList1 = new List<MenuData>();
            // Items are sorted by OrderNo before mapping, so the client receives them in menu
            // order.
            List<TEntityActivity> activity = _ITEntityActivityBll.GetTEntityAvtivityMenuByUserOID(CurrentUserId, EntityActivityLevel).OrderBy(i => i.OrderNo).ToList();
            foreach (var item in activity)
            {
                //创建一个新的菜单对象并赋值
                MenuData ndpanel = new MenuData();

                ndpanel.ModuleId = item.TEntityActivityOID.ToString();
                ndpanel.FullName = item.Name;
                ndpanel.Icon = "";
                ndpanel.Location = item.FuncPage;
                // ModuleId and ParentId go out as strings so the client can rebuild the tree by
                // matching each ParentId to another item's ModuleId.
                ndpanel.ParentId = item.ParentId.ToString();
                menuList1.Add(ndpanel);
            }

            // MVC's Json without JsonRequestBehavior.AllowGet refuses GET requests, so this menu
            // must be requested with POST.
            return Json(menuList1);
        }


        /// <summary>
        /// 本地账户登陆
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        public ActionResult SubmitSignin(string UserName, string PassWord)
        {
            // Runs before the credentials are checked, so whatever it resets is reset even when
            // the login then fails.
            EmptyCurrent();

            // MD5 via HashPasswordForStoringInConfigFile gives an uppercase hex string, and the
            // comparison below is an exact string match, so stored passwords must be in that same
            // form.
            string PasswordHashed = FormsAuthentication.HashPasswordForStoringInConfigFile(PassWord, "MD5");

            TUser user = this._ITUserBll.GetUserByLoginId(UserName);

            string errorMsg = "";

            if (user != null)
            {
                if (user.Password == PasswordHashed)
                {

                    this.AddCurrent(user.TUserOID.ToString());

                    // Reading CurrentUserId right after AddCurrent confirms the user was stored;
                    // Guid.Empty means it was not, and the call returns Code -1.
                    if (CurrentUserId != Guid.Empty)
                    {
                        TUser User = this._ITUserBll.FindEntityByGet(CurrentUserId);

                        JqGridParam jp = new JqGridParam();

                        // Each property makes its own FindListByFKTUser_FkKeys call, all sharing
                        // jp by ref. Select is deferred, so the projections run only when
                        // string.Join enumerates them below. key2 repeats the role names and is
                        // not written to any cookie.
                        var loginUserInfo = new
                        {
                            UserName = User.UserName,
                            UserOrganize = this._ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName),
                            UserOrganizeOid = this._ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.TOrganizeOID),
                            UserRole = this._ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                            UserRoleOid = this._ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleOID),
                            key2 = this._ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName)
                        };

                        // Names and OIDs are joined in list order; two organizations "A" and "B"
                        // give "A,B", and a user with no roles gets an empty string.
                        var Organizes = string.Join(",", loginUserInfo.UserOrganize);
                        var OrganizesOid = string.Join(",", loginUserInfo.UserOrganizeOid);
                        var Roles = string.Join(",", loginUserInfo.UserRole);
                        var RolesOid = string.Join(",", loginUserInfo.UserRoleOid);

                        // All four cookies get the same lifetime argument, 1440, so they expire
                        // together.
                        CookieHelper.WriteCookie("UserOrganize", Organizes, 1440);
                        CookieHelper.WriteCookie("UserOrganizeOid", OrganizesOid, 1440);
                        CookieHelper.WriteCookie("UserRole", Roles, 1440);
                        CookieHelper.WriteCookie("UserRoleOid", RolesOid, 1440);
                    }
                    else
                    {
                        var alertErrorData = new JsonMessage { Success = false, Code = "-1", Message = "登陆已经失效", }.ToString();
                        return Content(alertErrorData);
                    }


                    // On success Message stays empty; Code 1 means success, -1 a wrong password or
                    // an unset session, -2 an unknown login id.
                    var alertData = new JsonMessage { Success = true, Code = "1", Message = errorMsg, }.ToString();

                    return Content(alertData);

                }
                else
                {
                    // A wrong password shares Code -1 with the unset-session case, so a client can
                    // only tell them apart by Message.
                    errorMsg = "密码错误";
                    var alertData = new JsonMessage { Success = false, Code = "-1", Message = errorMsg, }.ToString();

                    return Content(alertData);
                }
            }
            else
            {
                errorMsg = "没有这个用户";
                string alertData = new JsonMessage { Success = false, Code = "-2", Message = errorMsg, }.ToString();

                return Content(alertData);
            }


        }

        /// <summary>
        /// 域账户登陆
        /// </summary>
        /// <param name="UserName"></param>
        /// <returns></returns>
        public ActionResult DomainLogin(string UserName)
        {
            EmptyCurrent();

            string errorMsg = "";

            // A null UserName throws here, because Trim is called before any check; only an empty
            // or blank name takes the else branch.
            if (UserName.Trim() != "")
            {
                // Code -3 reports a failed IsDomainUser check and returns before any user lookup
                // or AddCurrent call.
                if (!IsDomainUser(UserName))
                {
                    var alertDomainData = new JsonMessage { Success = false, Code = "-3", Message = "域账户验证失败", }.ToString();
                    return Content(alertDomainData);
                }
                TUser user = this._ITUserBll.GetUserByLoginId(UserName);
                if (user == null)
                {
                    var alertNoUserData = new JsonMessage { Success = false, Code = "-2", Message = "没有这个用户", }.ToString();
                    return Content(alertNoUserData);
                }
                // From here the flow and cookie contents are the same as in SubmitSignin.
                this.AddCurrent(user.TUserOID.ToString());

                if (CurrentUserId != Guid.Empty)
                {
                    TUser User = this._ITUserBll.FindEntityByGet(CurrentUserId);
                    JqGridParam jp = new JqGridParam();

                    var loginUserInfo = new
                    {
                        UserName = User.UserName,
                        UserOrganize = this._ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName),
                        UserOrganizeOid = this._ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.TOrganizeOID),
                        UserRole = this._ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                        UserRoleOid = this._ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleOID),
                        key2 = this._ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName)
                    };

                    var Organizes = string.Join(",", loginUserInfo.UserOrganize);
                    var OrganizesOid = string.Join(",", loginUserInfo.UserOrganizeOid);
                    var Roles = string.Join(",", loginUserInfo.UserRole);
                    var RolesOid = string.Join(",", loginUserInfo.UserRoleOid);

                    CookieHelper.WriteCookie("UserOrganize", Organizes, 1440);
                    CookieHelper.WriteCookie("UserOrganizeOid", OrganizesOid, 1440);
                    CookieHelper.WriteCookie("UserRole", Roles, 1440);
                    CookieHelper.WriteCookie("UserRoleOid", RolesOid, 1440);
                }
                else
                {
                    var alertErrorData = new JsonMessage { Success = false, Code = "-1", Message = "登陆已经失效", }.ToString();
                    return Content(alertErrorData);
                }


                string alertData = new JsonMessage { Success = true, Code = "1", Message = errorMsg, }.ToString();

                return Content(alertData);
            }
            else
            {
                // A blank name returns Success true with Code -1, so callers must check Code, not
                // just Success.
                string alertData = new JsonMessage { Success = true, Code = "-1", Message = errorMsg, }.ToString();
                return Content(alertData);
            }

        }

        /// <summary>
        /// 验证账户并注册表中的方法
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        public ActionResult SubmitSignup(string UserName, string PassWord)
        {
            JqGridParam jp = new JqGridParam();
            // The duplicate check matches on DomainName; any existing match stops registration
            // with Code "2".
            List<TUser> Userlist = _ITUserBll.FindListByDomainName(ref jp, UserName).ToList();
            if (Userlist.Count > 0)
            {
                var alertData = new JsonMessage { Success = false, Code = "2", Message = "注册失败，存在相同的用户名", }.ToString();

                return Content(alertData);
            }
            else
            {
                // Only TUserOID, DomainName and Password are set on the new user; every other
                // field stays at its default.
                TUser UserInfo = new TUser();

                UserInfo.TUserOID = Guid.NewGuid();
                UserInfo.DomainName = UserName;
                UserInfo.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(PassWord, "MD5");

                _ITUserBll.Save(UserInfo);
                // Success answers with the JSON of true, not a JsonMessage, so the client must
                // handle two response shapes.
                return Content(JsonHelper.ToJson(true));
            }

        }

        /// <summary>
        /// 获取个人详细信息
        /// </summary>
        /// <returns></returns>
        public ActionResult getPersoninfo(string userId)
        {
            // IsNullOrEmpty is called as an extension, so a null userId reaches this branch
            // instead of throwing; a null or empty id means "the logged-in user".
            if (userId.IsNullOrEmpty())
            {
                if (CurrentUserId != Guid.Empty)
                {
                    TUser User = this._ITUserBll.FindEntityByGet(CurrentUserId);
                    JqGridParam jp = new JqGridParam();

                    // The self view adds OIDs, department, branch and picture. IsAdmin is the
                    // constant "1" in both branches, and getAdminRole is the call that actually
                    // checks the role. JoinPartyTime is returned as the raw value here.
                    var loginUserInfo = new
                    {
                        UserOID = User.TUserOID,
                        UserName = User.UserName,
                        UserDoamin = User.DomainName,
                        DeptName = User.DeptName,
                        UserOrganize = this._ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName),
                        UserOrganizeOid = this._ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.TOrganizeOID),
                        UserRole = this._ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                        UserRoleOid = this._ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jp, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleOID),
                        IsAdmin = "1",
                        BranchName = User.PartyBranchName,
                        Pic = User.Pic,
                        Signature = User.Signature != null?Convert.ToBase64String(User.Signature):"",
                        JoinPartyTime = User.JoinPartyTime
                    };

                    return Content(JsonHelper.ToJson(loginUserInfo));
                }
                else
                {
                    var alertErrorData = new JsonMessage { Success = false, Code = "-1", Message = "登陆已经失效", }.ToString();
                    return Content(alertErrorData);
                }
            }
            else
            {
                // Guid.Parse throws on an id that is not a GUID, and the result is used without a
                // null check.
                TUser User = this._ITUserBll.FindEntityByGet(Guid.Parse(userId));
                JqGridParam jp = new JqGridParam();

                var loginUserInfo = new
                {
                    UserName = User.UserName,
                    UserDoamin = User.DomainName,
                    UserOrganize = this._ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jp, userId.ToString()).Select(i => i.TOrganize_Fk.OrgName),
                    UserRole = this._ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jp, userId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                    IsAdmin = "1",
                    Signature = User.Signature != null ? Convert.ToBase64String(User.Signature) : "",
                    JoinPartyTime = User.JoinPartyTime.HasValue ? User.JoinPartyTime.ToString().DateFormat("yyyy-MM-dd") : ""
                };

                return Content(JsonHelper.ToJson(loginUserInfo));
            }

        }

        /// <summary>
        /// 判断用户是否问管理组
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public ActionResult getAdminRole(string userId)
        {
            // The three arrays are matched by position: role key = the fixed GUID literal, and
            // user key = userId, both using "=". A match means the user holds that one role.
            List<TRoleUserMap> Rolelist = _ITRoleUserMapBll.FindListByPropertyHql(new string[]{TRoleUserMap.PropertyNameTRole_Fk, TRoleUserMap.PropertyNameTUser_Fk}, 
                                                                                  new string[]{"00000000-0000-0000-0000-000000000001", userId}, 
                                                                                  new string[]{"=","="}, "" ).ToList();

            Boolean isAdmin = false;
            // One or more matching rows make isAdmin true; a null or empty list leaves it false.
            if (Rolelist != null && Rolelist.Count > 0)
            {
                isAdmin = true;
            }

            JsonMessage message = new JsonMessage();
            // The answer is carried only in Success; Code is always "1" and Message always the
            // success text, even when the user is not an admin.
            message.Success = isAdmin;
            message.Code = "1";
            message.Message = "操作成功";
            
            return Content(JsonHelper.ToJson(message));
        }


        public ActionResult TWorkItemList()
        {
            var CurrentUser = this.CurrentLoginUser;

            if (CurrentUser != null)
            {
                WorkItemModel workItemList = new WorkItemModel();

                // Uses "-" for four filters where Accordionindex passes empty strings; the service
                // decides how each value filters the list.
                workItemList.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(CurrentUserId, "-", "-", "-", "", "-", "OASystemFlag").ToList();

                return View(workItemList);
            }
            else
            {
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }

        }

        public ActionResult MyFinishedWorkList(string keyWords, string orderField)
        {
            var CurrentUser = this.CurrentLoginUser;

            if (CurrentUser != null)
            {
                WorkItemModel workItemList = new WorkItemModel();

                // keyWords and orderField are passed through unchanged, and the user id is passed
                // as a string, unlike the Guid used by getMyWorkItemLists.
                workItemList.finishWorkList = _ITEntityWorkItemBll.getMyFinishedWorkList(CurrentUserId.ToString(), keyWords, orderField).ToList();

                return View(workItemList);
            }
            else
            {
                // Same redirect as the other session-checked pages, sent when CurrentLoginUser is
                // null.
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }

        }

    }
}
