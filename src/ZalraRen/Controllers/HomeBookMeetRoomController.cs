/*
 * Serves the home pages of the office site and the actions that sign a user in, register a user
 * and read the signed-in user's data. SubmitSignin and DomainLogin follow one path: they clear the
 * current login, find the user by login id and check them, then call AddCurrent and read
 * CurrentUserId back. They then write the user's organization and role names and ids into four
 * comma-joined cookies and answer with a JsonMessage. The other actions read CurrentLoginUser or
 * CurrentUserId to fill views with work items or to build the accordion menu as JSON.
 */
using WorkItemModel = ZalraRen.Areas.SysModule.Models.WorkItemListModel;

using ZalraRen.Data;
using ZalraRen.Models;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Security;
using FromBody = System.Web.Http.FromBodyAttribute;
namespace ZalraRen.Controllers
{
    /// <summary>
    /// Members used here but not declared, such as CurrentUserId, CurrentLoginUser, _ITUserBll,
    /// AddCurrent, EmptyCurrent and IsDomainUser, come from PublicController.
    /// </summary>
    public class HomeBookMeetRoomController : PublicController
    {

        /// <summary>
        /// 活动业务逻辑注入
        /// </summary>
        public ITEntityActivityBll _ITEntityActivityBll { get; set; }

        /// <summary>
        /// 字典业务逻辑注入
        /// </summary>
        public ITDicDetailBll _ITDicDetailBll { get; set; }

        /// <summary>
        /// 会议室预定
        /// </summary>
        /// <returns></returns>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Set from outside like the services above; an action that uses one left unset fails with
        /// a NullReferenceException.
        /// </summary>
        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        public ITRoleBll _ITRoleBll { get; set; }
        public ITRoleUserMapBll _ITRoleUserMapBll { get; set; }
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }


        /// <summary>
        /// 手风琴布局页面
        /// </summary>
        /// <returns></returns>
        public ActionResult Accordionindex()
        {
            // A null CurrentLoginUser means no one is signed in, so the action redirects to the
            // support error page instead of loading work items.
            TUser loginUser = CurrentLoginUser;
            if(loginUser!=null)
            {
                WorkItemModel workItemModel = new WorkItemModel();
                // Loads every work item for the current user, passing empty strings for all filter
                // arguments; TWorkItemList makes the same call with "-" in most of them.
                workItemModel.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(CurrentUserId,"","","","","","OASystemFlag").ToList();
                return View(workItemModel);
            }            
            else
            {
                // The error page gets the timeout message and the number 1 through
                // ErrorViewModels.
                return this.RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }

        /// <summary>
        /// 关于我们
        /// </summary>
        /// <returns></returns>
        public ActionResult about()
        {
            return View();
        }
        /// <summary>
        /// 登陆页面
        /// </summary>
        /// <returns></returns>
        public ActionResult SignIn()
        {
            return View();
        }
        /// <summary>
        /// 帮助页面
        /// </summary>
        /// <returns></returns>
        public ActionResult SupportPage()
        {
            return View();
        }

        /// <summary>
        /// 个人设置
        /// </summary>
        /// <returns></returns>
        public ActionResult PersonCenter()
        {
            return View();
        }

        public ActionResult PersonalPage()
        {
            return View();
        }
        /// <summary>
        /// 加载手风琴布局
        /// </summary>
        /// <param name="EntityActivityLevel"></param>
        /// <returns></returns>
        public ActionResult LoadAccordionMenu(string EntityActivityLevel)
        {
            //从T_EntityActivity 中读取该用户的活动任务树

            List<TEntityActivity> list = _ITEntityActivityBll.GetTEntityAvtivityMenuByUserOID(CurrentUserId, EntityActivityLevel).ToList();
            // Turns each activity into a flat MenuData record; the client rebuilds the tree from
            // ModuleId and ParentId.
            List<MenuData> tree = new List<MenuData>();
            foreach (TEntityActivity item in list)
            {
                MenuData tree1 = new MenuData();
                tree1.ModuleId = item.TEntityActivityOID.ToString();
                tree1.FullName = item.Name; ;
                // Activities carry no icon here, so every menu node gets an empty one.
                tree1.Icon = "";
                tree1.Location = item.FuncPage;
                // ParentId is sent as a string so it matches the string ModuleId of the parent
                // node.
                tree1.ParentId = item.ParentId.ToString();
                tree.Add(tree1);
            }
            // Json without JsonRequestBehavior.AllowGet refuses GET requests in ASP.NET MVC, so
            // the menu loads only through POST.
            return Json(tree);
        }

        /// <summary>
        /// 接受手机端登陆
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        public ActionResult SubmitSignin(String UserName, String PassWord)
        {
            // Clears any earlier login first, so a failed attempt leaves no user signed in.
            EmptyCurrent();
            // The stored password is an MD5 hash from the same call, so the typed password is
            // hashed and then compared as a string.
            String hashPassW = FormsAuthentication.HashPasswordForStoringInConfigFile(PassWord, "MD5");

            // Looks the user up by login id, not by domain name.
            TUser entity = _ITUserBll.GetUserByLoginId(UserName);//用户登录id 改为loginid
            String msg = "";
            JsonMessage JsonMessages;
            if (entity != null)
            {
                if (entity.Password == hashPassW)
                {
                    // AddCurrent has to run before CurrentUserId is read, since that property
                    // returns the user just stored.
                    AddCurrent(entity.TUserOID.ToString());
                    Guid uid = CurrentUserId;
                    if (uid != null)
                    {
                        TUser user = _ITUserBll.FindEntityByGet(CurrentUserId);
                        JqGridParam jqgridparam = new JqGridParam();
                        // Each member calls FindListByFKTUser_FkKeys again, so the org and role
                        // maps are read five times; all calls share jqgridparam by ref.
                        var userInfo = new
                        {
                            UserName = user.UserName,
                            UserOrganize = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName),
                            UserOrganizeOid = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.TOrganizeOID),
                            UserRole = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                            UserRoleOid = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleOID),
                            RoleNames = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName)
                        };

                        // Joins the values with commas, so organizations "Sales" and "HR" become
                        // "Sales,HR"; with no rows the cookie value is an empty string.
                        string StrOrgNames = string.Join(",", userInfo.UserOrganize);
                        string StrOrgOidList = string.Join(",", userInfo.UserOrganizeOid);
                        string RoleOrgNames = string.Join(",", userInfo.UserRole);
                        string RoleOidList = string.Join(",", userInfo.UserRoleOid);
                        // Each of the four cookies is written with the lifetime argument 1440;
                        // RoleNames is built but not written.
                        CookieHelper.WriteCookie("UserOrganize", StrOrgNames, 1440);
                        CookieHelper.WriteCookie("UserOrganizeOid", StrOrgOidList, 1440);
                        CookieHelper.WriteCookie("UserRole", RoleOrgNames, 1440);
                        CookieHelper.WriteCookie("UserRoleOid", RoleOidList, 1440);
                    }
                    else
                    {
                        JsonMessages = new JsonMessage() { Success = false, Code = "-1", Message = "登陆已经失效" };
                        return Content(JsonMessages.ToString());
                    }
                    // Success answers with code "1" and an empty message.
                    JsonMessages = new JsonMessage() { Success = true, Code = "1", Message = msg };
                    return Content(JsonMessages.ToString());
                }
                else
                {
                    // A wrong password answers code "-1", and an unknown user answers code "-2",
                    // so the client can tell the two apart.
                    msg = "密码错误";
                    JsonMessages = new JsonMessage() { Success = false, Code = "-1", Message = msg };
                    return Content(JsonMessages.ToString());
                }
            }
            else
            {
                msg = "没有这个用户";
                JsonMessages = new JsonMessage() { Success = false, Code = "-2", Message = msg };
                return Content(JsonMessages.ToString());
            }
        }


        /// <summary>
        /// Signs a user in by login id with no password; the check is IsDomainUser on the name
        /// instead.
        /// </summary>
        public ActionResult DomainLogin(String UserName)
        {
            EmptyCurrent();
            String msg = "";
            JsonMessage JsonMessages;

            // A name that is empty after trimming skips every lookup and answers code "-1" with an
            // empty message.
            if (UserName.Trim() != "")
            {
                TUser user = _ITUserBll.GetUserByLoginId(UserName);//用户登录id 改为loginid
                // A missing user gets code "-2", as in SubmitSignin, before any domain check is
                // made.
                if (user == null)
                {
                    JsonMessages = new JsonMessage() { Success = false, Code = "-2", Message = "没有这个用户" };
                    return Content(JsonMessages.ToString());
                }
                // A name that fails the domain check gets its own code, "-3".
                if (!IsDomainUser(UserName))
                {
                    JsonMessages = new JsonMessage() { Success = false, Code = "-3", Message = "域账户验证失败" };
                    return Content(JsonMessages.ToString());
                }
                // From here the steps match SubmitSignin: store the user, read it back, write the
                // four cookies.
                AddCurrent(user.TUserOID.ToString());
                Guid uid = CurrentUserId;
                if (uid != null)
                {
                    TUser Currentuser = _ITUserBll.FindEntityByGet(CurrentUserId);
                    JqGridParam jqgridparam = new JqGridParam();
                    var userInfo = new
                    {
                        UserName = Currentuser.UserName,
                        UserOrganize = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName),
                        UserOrganizeOid = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.TOrganizeOID),
                        UserRole = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                        UserRoleOid = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleOID),
                        RoleNames = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName)
                    };

                    string StrOrgNames = string.Join(",", userInfo.UserOrganize);
                    string StrOrgOidList = string.Join(",", userInfo.UserOrganizeOid);
                    string RoleOrgNames = string.Join(",", userInfo.UserRole);
                    string RoleOidList = string.Join(",", userInfo.UserRoleOid);
                    CookieHelper.WriteCookie("UserOrganize", StrOrgNames, 1440);
                    CookieHelper.WriteCookie("UserOrganizeOid", StrOrgOidList, 1440);
                    CookieHelper.WriteCookie("UserRole", RoleOrgNames, 1440);
                    CookieHelper.WriteCookie("UserRoleOid", RoleOidList, 1440);
                }
                else
                {
                    JsonMessages = new JsonMessage() { Success = false, Code = "-1", Message = "登陆已经失效" };
                    return Content(JsonMessages.ToString());
                }
                JsonMessages = new JsonMessage() { Success = true, Code = "1", Message = msg };
                return Content(JsonMessages.ToString());
            }
            else
            {

                // This reply sets Success to true while its code is "-1".
                JsonMessages = new JsonMessage() { Success = true, Code = "-1", Message = msg };
                return Content(JsonMessages.ToString());
            }
        }
        /// <summary>
        /// 接受手机端注册
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        public ActionResult SubmitSignup(String UserName, String PassWord)
        {

            // The duplicate check searches the DomainName field, and DomainName is also where the
            // new name is stored.
            JqGridParam jqgridparam = new JqGridParam();
            List<TUser> userlists = _ITUserBll.FindListByDomainName(ref jqgridparam, UserName).ToList();
            if (userlists.Count > 0)
            {
                JsonMessage JsonMessages = new JsonMessage() { Success = false, Code = "2", Message = "注册失败，存在相同的用户名" };
                return Content(JsonMessages.ToString());
            }
            else
            {
                // The new user gets only an id, a domain name and a password hash; all other
                // fields keep their defaults.
                TUser entity = new TUser();
                entity.TUserOID = Guid.NewGuid();
                entity.DomainName = UserName;
                entity.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(PassWord, "MD5");
                _ITUserBll.Save(entity);
                // On success the reply is a bare JSON true, not a JsonMessage like the other
                // replies.
                return Content(JsonHelper.ToJson(true));
            }
        }

        /// <summary>
        /// Returns the current user's name, domain name and organization and role names as one JSON
        /// object.
        /// </summary>
        public ActionResult getPersoninfo()
        {
            Guid uid = CurrentUserId;
            if (uid != null)
            {
                JqGridParam jqgridparam = new JqGridParam();
                TUser user = _ITUserBll.FindEntityByGet(CurrentUserId);
                return Content(JsonHelper.ToJson(new
                {
                    UserName = user.UserName,
                    DomainName = user.DomainName,
                    OrgNames = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName),
                    RoleNames = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jqgridparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                    OrgIdList = "1",
                }));
            }
            else
            {
                JsonMessage JsonMessages = new JsonMessage() { Success = false, Code = "-1", Message = "登陆已经失效" };
                return Content(JsonMessages.ToString());
            }
        }

        /// <summary>
        /// Same view model as Accordionindex, but "-" is passed in the filter arguments where that
        /// action passes empty strings.
        /// </summary>
        public ActionResult TWorkItemList()
        {
            TUser loginUser = CurrentLoginUser;
            if (loginUser != null)
            {
                WorkItemModel workItemModel = new WorkItemModel();
                workItemModel.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(CurrentUserId, "-", "-", "-", "", "-", "OASystemFlag").ToList();
                return View(workItemModel);
            }
            else
            {
                return this.RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }

        /// <summary>
        /// keyWords and orderField are passed on unchanged; the result fills finishWorkList, not
        /// workItemList.
        /// </summary>
        public ActionResult MyFinishedWorkList(string keyWords, string orderField)
        {
            TUser loginUser = CurrentLoginUser;
            if (loginUser != null)
            {
                WorkItemModel workItemModel = new WorkItemModel();
                // The user id goes in as a string here, while getMyWorkItemLists takes the Guid.
                workItemModel.finishWorkList = _ITEntityWorkItemBll.getMyFinishedWorkList(CurrentUserId.ToString(), keyWords, orderField).ToList();
                return View(workItemModel);
            }
            else
            {
                return this.RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }
    }
}
