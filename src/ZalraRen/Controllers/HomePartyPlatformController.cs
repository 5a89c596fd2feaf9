/*
 * Serves the party platform's web pages and the small JSON or text endpoints behind them. Most
 * actions just return their view with no model. The rest handle password sign-in, domain sign-in,
 * sign-up, profile data, the accordion menu, work-item lists and a party statistics summary. The
 * business services are public settable properties, so they must be assigned before any action
 * runs. `_ITUserBll`, `CurrentUserId`, `CurrentLoginUser`, `AddCurrent`, `EmptyCurrent` and
 * `IsDomainUser` are inherited from `PublicController`. Both sign-in paths clear the current user,
 * verify the user, record the user with `AddCurrent`, then write the user's organisations and
 * roles into comma-joined cookies that the client reads later.
 */
using ZalraRen.Data;
using ZalraRen.Models;
using WorkItemModel = ZalraRen.Areas.SysModule.Models.WorkItemListModel;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;

namespace ZalraRen.Controllers
{
    /// <summary>
    /// Inherits its session helpers and the user service from `PublicController`; every service
    /// property declared below is null until something outside this class sets it.
    /// </summary>
    public class HomePartyPlatformController : PublicController
    {
        /// <summary>
        /// 活动设置业务处理类
        /// </summary>
        public ITEntityActivityBll _ITEntityActivityBll { set; get; }

        /// <summary>
        /// 数据字典业务处理类
        /// </summary>
        public ITDicDetailBll _ITDicDetailBll { set; get; }

        /// <summary>
        /// 组织机构和用户的关系表业务处理类
        /// </summary>
        public ITOrgUserMapBll _ITOrgUserMapBll { set; get; }

        /// <summary>
        /// 组织业务处理类
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { set; get; }

        /// <summary>
        /// 角色业务处理类
        /// </summary>
        public ITRoleBll _ITRoleBll { set; get; }

        /// <summary>
        /// 角色和用户的关系表业务处理类
        /// </summary>
        public ITRoleUserMapBll _ITRoleUserMapBll { set; get; }

        /// <summary>
        /// 三会一课会议业务处理类
        /// </summary>
        public IPMeetingBll _IPMeetingBll { set; get; }

        /// <summary>
        /// 新闻业务处理类
        /// </summary>
        public IPNewsBll _IPNewsBll { set; get; }

        /// <summary>
        /// 活动业务处理类
        /// </summary>
        public IPActivityBll _IPActivityBll { set; get; }

        /// <summary>
        /// 工作任务业务处理类
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { set; get; }

        /// <summary>
        /// 学习笔记业务处理类
        /// </summary>
        public IPSudyNoteBll _IPSudyNoteBll { set; get; }

        /// <summary>
        /// 微任务业务处理类
        /// </summary>
        public IPTaskBll _IPTaskBll { set; get; }

        /// <summary>
        /// 我的学习资料业务处理类
        /// </summary>
        public IKStudyBll _IKStudyBll { set; get; }

        /// <summary>
        /// Renders the default `Index` view with no model and no login check.
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 手风琴index
        /// </summary>
        /// <returns></returns>
        public ActionResult Accordionindex()
        {
            // `CurrentLoginUser` is null when no user is recorded for the request, and that case
            // is treated as a session timeout.
            TUser tuser = CurrentLoginUser;
            if (tuser != null)
            {
                WorkItemModel work = new WorkItemModel();
                // Passes empty strings for the five filter arguments, where `TWorkItemList` passes
                // "-" for four of them; how the two forms differ is decided inside
                // `getMyWorkItemLists`, so keep each caller's values as they are.
                work.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(CurrentUserId, "", "", "", "", "", "OASystemFlag").ToList<TWorkItemList>(); // 我的任务数

                return View(work);
            }
            else
            {
                // Sends the user to `Support/ErrorInit`, with route values built from an
                // `ErrorViewModels` that carries the timeout message and the value 1.
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }

        /// <summary>
        /// 关于我们
        /// </summary>
        /// <returns>关于我们视图</returns>
        public ActionResult about()
        {
            // Like most actions in this controller, it renders a view and passes it nothing, so
            // the page must load any data on its own.
            return View();
        }

        /// <summary>
        /// 登录页面
        /// </summary>
        /// <returns>登录页面视图</returns>
        public ActionResult SignIn()
        {
            return View();
        }

        /// <summary>
        /// 技术支持
        /// </summary>
        /// <returns>技术支持页面</returns>
        public ActionResult SupportPage()
        {
            return View();
        }

        /// <summary>
        /// 个人中心
        /// </summary>
        /// <returns>个人中心视图</returns>
        public ActionResult PersonCenter()
        {
            return View();

        }

        /// <summary>
        /// 个人主页
        /// </summary>
        /// <returns>个人主页视图</returns>
        public ActionResult PersonalPage()
        {
            return View();
        }

        /// <summary>
        /// 政党首页
        /// </summary>
        /// <returns>政党首页视图</returns>
        [Authorize]
        public ActionResult Party()
        {
            // Unlike the neighbouring page actions, this one carries `[Authorize]`, so an
            // unauthenticated request is turned away before the view renders.
            return View();
        }

        /// <summary>
        /// 机构首页
        /// </summary>
        /// <returns>机构首页视图</returns>
        public ActionResult Organization()
        {
            return View();
        }

        /// <summary>
        /// 机构组织结构图
        /// </summary>
        /// <returns>机构组织结构图视图</returns>
        public ActionResult OrganizationOrgChart()
        {
            return View();
        }

        /// <summary>
        /// 政党平台入口
        /// </summary>
        /// <returns>政党平台入口视图</returns>
        public ActionResult PartyPlatformEntrance()
        {
            return View();
        }

        /// <summary>
        /// 政党基层首页
        /// </summary>
        /// <returns>政党基层首页视图</returns>
        public ActionResult InnerHomePage()
        {
            return View();
        }

        /// <summary>
        /// 新闻详细信息
        /// </summary>
        /// <returns>新闻详细信息视图</returns>
        public ActionResult PartyNewsDetail()
        {
            return View();
        }

        /// <summary>
        /// 査询
        /// </summary>
        /// <returns>査询视图</returns>
        public ActionResult PartyNARTDSearch()
        {
            return View();
        }

        /// <summary>
        /// 活动详细信息
        /// </summary>
        /// <returns>活动详细信息视图</returns>
        public ActionResult PartyActivityDetail()
        {
            return View();
        }

        /// <summary>
        /// 三会一课详细信息
        /// </summary>
        /// <returns>三会一课详细信息视图</returns>
        public ActionResult PartyMeetingDetail()
        {
            return View();
        }

        /// <summary>
        /// 学习笔记详细信息
        /// </summary>
        /// <returns>学习笔记详细信息视图</returns>
        public ActionResult PartyNoteDetail()
        {
            return View();
        }

        /// <summary>
        /// 制度详细信息
        /// </summary>
        /// <returns>制度详细信息视图</returns>
        public ActionResult PartyRulesDetail()
        {
            return View();
        }

        /// <summary>
        /// 学习园地-党员党性详细信息
        /// </summary>
        /// <returns>学习园地-党员党性详细信息视图</returns>
        public ActionResult PartyRegimeDetail()
        {
            return View();
        }

        /// <summary>
        /// 组织建设详细信息
        /// </summary>
        /// <returns>组织建设详细信息视图</returns>
        public ActionResult PartyPositionConstructionDetail()
        {
            return View();
        }

        /// <summary>
        /// 书记主题党日详细信息
        /// </summary>
        /// <returns>书记主题党日详细信息视图</returns>
        public ActionResult PartySupervisionDetail()
        {
            return View();
        }

        /// <summary>
        /// 三会一课统计首页
        /// </summary>
        /// <returns>三会一课统计首页视图</returns>
        public ActionResult PartyMeetingStatistics()
        {
            return View();
        }

        /// <summary>
        /// 三会一课统计详细页
        /// </summary>
        /// <returns></returns>
        public ActionResult PartyMeetingStatisticsMeetType()
        {
            return View();
        }

        /// <summary>
        /// 与您交流详细信息
        /// </summary>
        /// <returns>与您交流详细信息视图</returns>
        public ActionResult PartyConnectDetail()
        {
            return View();
        }
        /// <summary>
        /// A conversation detail page with the same plain-view pattern as `PartyConnectDetail`
        /// above it.
        /// </summary>
        public ActionResult PartyConversationDetail()
        {
            return View();
        }

        /// <summary>
        /// 媒体中心
        /// </summary>
        /// <returns>媒体中心视图</returns>
        public ActionResult PartyMediaCenter()
        {
            return View();
        }
        /// <summary>
        /// 新闻列表
        /// </summary>
        /// <returns>新闻列表视图</returns>
        public ActionResult PartyPositionMoreList()
        {
            return View();
        }

        /// <summary>
        /// 新闻列表
        /// </summary>
        /// <returns>新闻列表视图</returns>
        public ActionResult PartyNewsMoreList()
        {
            return View();
        }

        /// <summary>
        /// 活动列表
        /// </summary>
        /// <returns>活动列表视图</returns>
        public ActionResult PartyActicityMoreList()
        {
            return View();
        }

        /// <summary>
        /// 三会一课列表
        /// </summary>
        /// <returns>三会一课列表视图</returns>
        public ActionResult PartyMeetingMoreList()
        {
            return View();
        }

        /// <summary>
        /// 与您交流列表
        /// </summary>
        /// <returns>与您交流列表视图</returns>
        public ActionResult PartyConnectMoreList()
        {
            return View();
        }

        /// <summary>
        /// 与您交流列表
        /// </summary>
        /// <returns>与您交流列表视图</returns>
        public ActionResult PartyConversationMoreList()
        {
            return View();
        }

        /// <summary>
        /// 媒体详细
        /// </summary>
        /// <returns>媒体详细视图</returns>
        public ActionResult PartyMediaDetail()
        {
            return View();
        }

        /// <summary>
        /// 学习笔记列表
        /// </summary>
        /// <returns>学习笔记列表视图</returns>
        public ActionResult PartyNoteMoreList()
        {
            return View();
        }
     
        /// <summary>
        /// Renders the multi-party page with no model; `MultiPartyOrg` below is a separate view.
        /// </summary>
        public ActionResult MultiParty()
        {
            return View();
        }
        /// <summary>
        /// 多党派首页
        /// </summary>
        /// <returns>多党派首页视图</returns>
        public ActionResult MultiPartyOrg()
        {
            return View();
        }

        public ActionResult PartyRulesMoreList()
        {
            return View();
        }

        /// <summary>
        /// This chart page and the chart actions that follow pass no data to their views.
        /// </summary>
        public ActionResult MemberChart()
        {
            return View();
        }
        public ActionResult OtherPartyMemberChart()
        {
            return View();
        }

        public ActionResult LeaderChart()
        {
            return View();
        }


        public ActionResult ActivityChart()
        {
            return View();
        }

        public ActionResult SHYKChart()
        {
            return View();
        }

        public ActionResult SHYKDetailChart()
        {
            return View();
        }
           /// <summary>
        /// 机构职能图
        /// </summary>
        /// <returns></returns>
        
        public ActionResult DWHChart()
        {
            // Renders the organisation-function chart view with no model.
            return View();
        }



        /// <summary>
        /// 手风琴菜单
        /// </summary>
        /// <returns></returns>
        public ActionResult LoadAccordionMenu(string EntityActivityLevel)
        {
            // Fetches the activity entries visible to the current user at the requested
            // `EntityActivityLevel`, then maps each one to a `MenuData` node whose `ParentId` is
            // the parent's id as a string, so the client can rebuild the tree.
            var data = _ITEntityActivityBll.GetTEntityAvtivityMenuByUserOID(CurrentUserId, EntityActivityLevel).ToList<TEntityActivity>();
            List<MenuData> ts = new List<MenuData>();
            foreach (TEntityActivity s in data)
            {
                MenuData t = new MenuData();
                t.ModuleId = s.TEntityActivityOID.ToString();
                t.FullName = s.Name;
                // The icon is always empty; the menu entries carry no icon.
                t.Icon = "";
                t.Location = s.FuncPage;
                t.ParentId = s.ParentId.ToString();
                ts.Add(t);
            }
            // `Json(object)` without `JsonRequestBehavior.AllowGet` refuses GET requests in
            // ASP.NET MVC, so the menu must be loaded with a POST.
            return Json(ts);
        }

        public ActionResult SubmitSignin(string UserName, string PassWord)
        {
            // Runs before any check, so a failed attempt still clears whatever user was recorded
            // before.
            EmptyCurrent();
            //验证用户名与密码是否合法
            string errorMsg = "";
            //密码加密
            string pwd = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(PassWord, "MD5");
            //判断用户名和密码
            var user = _ITUserBll.GetUserByLoginId(UserName);
            // `pwd` holds the MD5 digest of the typed password as uppercase hex, as
            // `HashPasswordForStoringInConfigFile` returns it. It is compared with `==`, so the
            // stored `Password` must match that exact text, case included, as `SubmitSignup`
            // writes it.
            if (user != null)
            {
                //判断密码是否正确
                if (user.Password == pwd)
                {
              
                    // Records the matched user's OID as the current user; every later lookup in
                    // this branch reads `CurrentUserId`, so this call must come first.
                    AddCurrent(user.TUserOID.ToString());

                    if (CurrentUserId.ToString() != null)
                    {
                        // Reloads the user by OID to read `UserName` for the anonymous object
                        // below.
                        TUser temppp = _ITUserBll.FindEntityByGet(user.TUserOID);

                        // A single `JqGridParam` is passed by ref to every mapping lookup below,
                        // so any paging or count state one call leaves in it is seen by the next.
                        JqGridParam jparam = new JqGridParam();
                         
                        // The organisation mapping is queried twice and the role mapping three
                        // times, once per projected property. The `Select` projections run lazily
                        // when `string.Join` walks them below.
                        var sd = new
                        {
                            DomianName = temppp.UserName,
                            UserOrganize = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jparam, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName), //UserOrgName;
                            UserOrganizeOid = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jparam, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.TOrganizeOID),// UserOrganizeOid
                            Branchid = _ITUserBll.Get(CurrentUserId).PartyBranch_FK, 
                                                                                                                                                                                                                                                               //支部id

                            UserRole = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                            UserRoleOid = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleOID),
                            RoleName = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),

                        };
                        // Joins names in the order the mapping lookup returns them, e.g. two
                        // organisations "A" and "B" give "A,B". A user with no mappings gets an
                        // empty string.
                        string UserOrganize = string.Join(",", sd.UserOrganize);                         //当前用户的单位名称信息
                        string UserOrganizeOid = string.Join(",", sd.UserOrganizeOid);                   //当前用户的单位所对应的OID
                        string UserRole = string.Join(",", sd.UserRole);                                 //当前用户的角色名称
                        string UserRoleOid = string.Join(",", sd.UserRoleOid);                           //当前用户的角色所对应的OID
                        string UserBranchId = string.Join(",", sd.Branchid);                             //当前用户的支部
                        //写入一个Cookie值  
                        CookieHelper.WriteCookie("UserOrganize", UserOrganize, 1440);
                        // All five cookies are written with the same lifetime value, 1440, through
                        // `CookieHelper`.
                        CookieHelper.WriteCookie("UserOrganizeOid", UserOrganizeOid, 1440);
                        CookieHelper.WriteCookie("UserRole", UserRole, 1440);
                        CookieHelper.WriteCookie("UserRoleOid", UserRoleOid, 1440);
                        // Only this password sign-in writes `UserBranchId`; `DomainLogin` leaves
                        // that cookie as it was.
                        CookieHelper.WriteCookie("UserBranchId", UserBranchId, 1440);

                    }
                    else
                    {
                        var jsonm1 = new JsonMessage { Success = false, Code = "-1", Message = "登陆已经失效" };
                        return Content(jsonm1.ToString());
                    }
                    // Code "1" marks success; `errorMsg` is still empty here, so the message is
                    // blank.
                    var jsonm = new JsonMessage { Success = true, Code = "1", Message = errorMsg };
                    return Content(jsonm.ToString());
                }
                else
                {
                    // A wrong password answers code "-1" and an unknown user answers "-2", so the
                    // client can tell the two apart.
                    errorMsg = "密码错误";
                    var jsonm = new JsonMessage { Success = false, Code = "-1", Message = errorMsg };
                    return Content(jsonm.ToString());
                }
            }
            else
            {
                // Reached when `GetUserByLoginId` finds no user for the given `UserName`.
                errorMsg = "没有这个用户";
                var jsonm = new JsonMessage { Success = false, Code = "-2", Message = errorMsg };
                return Content(jsonm.ToString());
            }
        }
        /// <summary>
        /// 域登陆
        /// </summary>
        /// <returns></returns>
        public ActionResult DomainLogin(string UserName)
        {
            // Clears the current user first, as `SubmitSignin` does, so every exit below starts
            // from a cleared state.
            EmptyCurrent();
            string errorMsg = "";

            // Calls `Trim` directly, so a request without `UserName` (null after binding) throws
            // here. A blank name skips verification and answers code "-1" with an empty message.
            if (UserName.Trim() != "")
            {
                // The domain account is checked through the inherited `IsDomainUser` before any
                // database lookup. Failure answers code "-3", a code only this action uses.
                if (!IsDomainUser(UserName))
                {
                    var jsonm2 = new JsonMessage { Success = false, Code = "-3", Message = "域账户验证失败" };
                    return Content(jsonm2.ToString());
                }
                // The name must also exist in the local user table; a domain-valid account with no
                // local row answers code "-2".
                TUser user = _ITUserBll.GetUserByLoginId(UserName);
                if (user == null)
                {
                    var jsonm3 = new JsonMessage { Success = false, Code = "-2", Message = "没有这个用户" };
                    return Content(jsonm3.ToString());
                }
                // Records the user as current; this path needs no password because the domain
                // check above stands in for it.
                AddCurrent(user.TUserOID.ToString());
                if (CurrentUserId.ToString() != null)
                {
                    // Reads the user back through `CurrentUserId`, which `AddCurrent` has just
                    // set, rather than through `user.TUserOID`.
                    TUser temppp = _ITUserBll.FindEntityByGet(CurrentUserId);
                    JqGridParam jparam1 = new JqGridParam();


                    // Same projection as in `SubmitSignin` but without `Branchid`, so only four
                    // cookies are written here.
                    var sd = new
                    {
                        DomianName = temppp.UserName,
                        UserOrganize = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jparam1, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName),
                        UserOrganizeOid = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jparam1, CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.TOrganizeOID),
                        UserRole = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jparam1, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                        UserRoleOid = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jparam1, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleOID),
                        RoleName = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jparam1, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName)

                    };
                    string UserOrganize = string.Join(",", sd.UserOrganize);
                    string UserOrganizeOid = string.Join(",", sd.UserOrganizeOid);
                    string UserRole = string.Join(",", sd.UserRole);
                    string UserRoleOid = string.Join(",", sd.UserRoleOid);
                    //写入一个Cookie值  
                    CookieHelper.WriteCookie("UserOrganize", UserOrganize, 1440);
                    // Cookie names and the 1440 lifetime match `SubmitSignin`, so code that reads
                    // these cookies works the same after either sign-in path.
                    CookieHelper.WriteCookie("UserOrganizeOid", UserOrganizeOid, 1440);
                    CookieHelper.WriteCookie("UserRole", UserRole, 1440);
                    CookieHelper.WriteCookie("UserRoleOid", UserRoleOid, 1440);
                }


                else
                {
                    var jsonm1 = new JsonMessage { Success = false, Code = "-1", Message = "登陆已经失效" };
                    return Content(jsonm1.ToString());
                }
                // Success uses code "1", the same as the password sign-in.
                var jsonm = new JsonMessage { Success = true, Code = "1", Message = errorMsg };
                return Content(jsonm.ToString());
            }
            else
            {
                var jsonm = new JsonMessage { Success = true, Code = "-1", Message = errorMsg };
                return Content(jsonm.ToString());
            }
        }
     

        /// <summary>
        /// Rejects the name when `FindListByDomainName` returns any row, answering code "2".
        /// Otherwise it saves a new user keyed by a fresh GUID.
        /// </summary>
        public ActionResult SubmitSignup(string UserName, string PassWord)
        {
            JqGridParam jparam = new JqGridParam();
            List<TUser> temp = _ITUserBll.FindListByDomainName(ref jparam, UserName).ToList<TUser>();
            if (temp.Count > 0)
            {
                var json = new JsonMessage { Success = false, Code = "2", Message = "注册失败，存在相同的用户名" };
                return Content(json.ToString());
            }
            else
            {
                TUser tuser = new TUser();
                tuser.TUserOID = Guid.NewGuid();
                tuser.DomainName = UserName;
                // Stores the uppercase-hex MD5 digest, the form `SubmitSignin` compares against;
                // only `TUserOID`, `DomainName` and `Password` are set on the new user.
                tuser.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(PassWord, "MD5");
                _ITUserBll.Save(tuser);
                // Success returns a serialized `true` rather than a `JsonMessage`, so callers must
                // handle two response shapes.
                return Content(JsonHelper.ToJson(true));
            }
        }

        /// <summary>
        /// Returns the current user's name, domain name, organisation names and role names as JSON
        /// for the personal pages; `Upload` is always the string "1".
        /// </summary>
        public ActionResult getPersoninfo()
        {
            if (CurrentUserId.ToString() != null)
            {
                // Loads the user by `CurrentUserId`; a user recorded but missing from the table
                // would leave `tuser` null and throw on the property reads below.
                TUser tuser = _ITUserBll.FindEntityByGet(CurrentUserId);
                JqGridParam jparam = new JqGridParam();

                var sd = new
                {
                    UserName = tuser.UserName,
                    UserDomain = tuser.DomainName,
                    UserOrganize =_ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jparam,CurrentUserId.ToString()).Select(i => i.TOrganize_Fk.OrgName),
                    UserRole = _ITRoleUserMapBll.FindListByFKTUser_FkKeys(ref jparam, CurrentUserId.ToString()).Select(i => i.TRole_Fk.TRoleName),
                    Upload = "1"

                };

                return Content(JsonHelper.ToJson(sd));
            }
            else
            {
                var jsonm1 = new JsonMessage { Success = false, Code = "-1", Message = "登陆已经失效" };
                return Content(jsonm1.ToString());
            }
        }


        /// <summary>
        /// 工作台 显示工作任务信息
        /// </summary>
        /// <returns></returns>
        public ActionResult TWorkItemList()
        {
            // Same timeout handling and model as `Accordionindex`, but it passes "-" instead of ""
            // for four of the filter arguments.
            TUser tuser = CurrentLoginUser;
            if (tuser != null)
            {

                WorkItemModel work = new WorkItemModel();
                work.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(CurrentUserId, "-", "-", "-", "", "-", "OASystemFlag").ToList<TWorkItemList>(); // 我的任务数

                return View(work);

            }
            else
            {
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }

        /// <summary>
        /// 显示我主办结束的任务
        /// </summary>
        /// <returns></returns>
        public ActionResult MyFinishedWorkList(String keyWords, string orderField)
        {
            // `keyWords` and `orderField` go to the service unchanged; either is null when the
            // request omits it.
            TUser tuser = CurrentLoginUser;
            if (tuser != null)
            {

                WorkItemModel work = new WorkItemModel();
                // Fills `finishWorkList` rather than `workItemList`, so the view must read that
                // property.
                work.finishWorkList = _ITEntityWorkItemBll.getMyFinishedWorkList(CurrentUserId.ToString(), keyWords, orderField).ToList<FinishWorkList>();

                return View(work);

            }
            else
            {
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }


        /// <summary>
        /// 党内统计
        /// </summary>
        /// <returns></returns>
        [Authorize]
        public ActionResult StatisticForParty()
        {
            // Each counter stays 0 unless its query below succeeds; they are only read after the
            // try block completes.
            int DWGTS = 0; //党委个数
            int DYGTS = 0;//党员个数
            int DTHD = 0;//党团活动
            int XWZX = 0;//新闻资讯
            int DYHD = 0;//党员活动
            int XXBJ = 0; //学习笔记
            int XXXD = 0; //学习心得 

            int WRSL = 0; //微任务数量
            int WKSL = 0;//微课数量

            // Any exception in the block returns just `ex.Message` as plain text instead of JSON,
            // so the client must check whether the reply parses. A null `CurrentLoginUser` or a
            // missing company also lands there.
            try
            {
                IList<TOrganize> organizePArtyList = new List<TOrganize>();

                //判断当前登陆人员是机构还是政党
                TOrganize temporg = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
                // A company whose `ParentId` is the empty GUID counts every type "2" organisation.
                // Any other company counts only the type "2" organisations under its own
                // `CompanyID`.
                if (MyExtensions.IsEmptyGuid(temporg.ParentId)) //直接取下级单位
                {
                    organizePArtyList = _ITOrganizeBll.FindOrgsByOrganizeType("2", "", "", "");
                }
                else  //机构类型取当前查看党委的直接下级
                {
                    organizePArtyList = _ITOrganizeBll.FindOrgsByOrganizeType("2", "", "", CurrentLoginUser.CompanyID.ToString());
                }
                // The number of party committees is the size of whichever list the branch above
                // produced.
                DWGTS = organizePArtyList.Count;
                //这里不考虑下级的活动等信息
                IList<TUser> tUserList = new List<TUser>();
                JqGridParam jgridParam = new JqGridParam();
                // The member count is simply how many users this lookup returns with these fixed
                // arguments.
                tUserList = _ITUserBll.FindListByForeignKeys(ref jgridParam, "", 1, "", null);
                DYGTS = tUserList.Count;

                //党内活动情况
                JqGridParam jqgridParam = new JqGridParam();

                IList<PMeeting> meetings1 = new List<PMeeting>();
                // The four meeting types "1" to "4" are fetched separately with one shared
                // `jqgridParam`. Their counts are added, e.g. 3, 2, 0 and 5 give `DTHD` = 10.
                meetings1 = _IPMeetingBll.FindMeetingByType(ref jqgridParam, "", "1");
                IList<PMeeting> meetings2 = new List<PMeeting>();
                meetings2 = _IPMeetingBll.FindMeetingByType(ref jqgridParam, "", "2");
                IList<PMeeting> meetings3 = new List<PMeeting>();
                meetings3 = _IPMeetingBll.FindMeetingByType(ref jqgridParam, "", "3");
                IList<PMeeting> meetings4 = new List<PMeeting>();
                meetings4 = _IPMeetingBll.FindMeetingByType(ref jqgridParam, "", "4");

                DTHD = meetings1.Count + meetings2.Count + meetings3.Count + meetings4.Count;
                // News, activities, micro-tasks and micro-courses are each counted as the size of
                // that service's `FindAll` result.
                XWZX = _IPNewsBll.FindAll().Count();//新闻资讯
                DYHD = _IPActivityBll.FindAll().Count(); //党员活动

                IList<PSudyNote> psuylist = new List<PSudyNote>();
                // The three arrays are parallel: property name, value and operator at the same
                // index. This one selects study notes whose `StudyType` is "like" the text "学习笔记".
                string[] tempArr = { PSudyNote.PropertyNameStudyType };
                string[] tempArr1 = { "学习笔记" };
                string[] tempArr2 = { "like" };
                JqGridParam jqparam = new JqGridParam();
                psuylist = _IPSudyNoteBll.FindListByPropertyHql(ref jqparam,tempArr, tempArr1, tempArr2);
                XXBJ = psuylist.Count();

                IList<PSudyNote> psuylist1 = new List<PSudyNote>();
                string[] tempArr3 = { PSudyNote.PropertyNameStudyType };
                string[] tempArr4 = { "学习心得" };
                string[] tempArr5 = { "like" };
                JqGridParam jqparam1 = new JqGridParam();
                // The same query with "学习心得" gives the study-insight count; each query gets its
                // own `JqGridParam`.
                psuylist1 = _IPSudyNoteBll.FindListByPropertyHql(ref jqparam1,tempArr3, tempArr4, tempArr5);
                XXXD = psuylist1.Count();

                WRSL = _IPTaskBll.FindAll().Count(); //微任务数量
                WKSL = _IKStudyBll.FindAll().Count(); //微课数量

            }
            catch (Exception ex)
            {

                return Content(ex.Message);
            }

            // The pinyin property names form the JSON contract the statistics page reads, so
            // renaming any of them breaks that page.
            var data = new
            {
                DangWeiGeShu = DWGTS,
                DangYuanGeShu = DYGTS,
                DangNeiHuoDongQingKuang = DTHD,
                XinWenZiXun = XWZX,
                DangYuanHuoDong = DYHD,
                XueXiBiJi = XXBJ,
                XueXiXinDe = XXXD,
                WeiRenWu = WRSL,
                WeiKe = WKSL

            };

            return Content(JsonHelper.ToJson(data));

        }

      
        
    }
}
