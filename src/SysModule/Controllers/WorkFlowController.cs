/*
 * Exposes workflow operations as MVC actions that return JSON text or views: it lists process
 * definitions the current user's roles may start, lists the user's pending work items in several
 * shapes, starts process instances, routes work items, and reads or writes process context values.
 * Almost every action passes its parameters to the `_IWorkFlow` engine or to one of the injected
 * business-layer services and wraps the result with `Content`. The four start actions share one
 * sequence: reject a blank definition code, refuse an entity already in a flow, create the
 * instance, optionally assign context values, call `startProcess`, then call
 * `ChangeBusinessFlowStart`. Failures come back as a `JsonMessage` with `Code` "-1". For one
 * engine error that reports a node with no executor, the braced activity id is copied out of the
 * exception text into the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Newtonsoft.Json;
using ZalraRen.Data;
using ZalraRen.Models;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Configuration;
using Newtonsoft.Json.Linq;
using ZalraRen.Areas.SysModule.Models;
using WorkItemModel = ZalraRen.Areas.SysModule.Models.WorkItemListModel;


namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// The services below are public settable properties, and nothing in this file assigns them, so
    /// they must be set from outside before an action uses them. `CurrentUserId`,
    /// `CurrentLoginUser` and `_ITUserBll` are used here but not declared here.
    /// </summary>
    public class WorkFlowController : PublicController
    {
        /// <summary>
        /// Each property is used only through its interface methods. An action that touches a
        /// property left null fails with a NullReferenceException.
        /// </summary>
        public ITEntityTypeBll _ITEntityTypeBll { get; set; }
        public IWorkFlow _IWorkFlow { get; set; }
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        public ITProjectTeamBll _ITProjectTeamBll { get; set; }
        public ITRoleBll _ITRoleBll { get; set; }
        public ITRoleUserMapBll _ITRoleUserMapBll { get; set; }
        public ITActModelBll _ITActModelBll { get; set; }
        public ITEntityActPermissionBll _ITEntityActPermissionBll { get; set; }
        public ILeaveApplyBll _ILeaveApplyBll { get; set; }

        /// <summary>
        /// 工作流列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ProcessList(string entityTypeId)
        {
            // Loads every process definition tied to the entity type. Filtering by role happens in
            // memory below, not in the query.
            IList<TEntityTypeProcessDef> entityTypeProcessDefs = _IWorkFlow.GetLcInfo(entityTypeId);

            IList<TRole> roles = _ITRoleBll.FindTRoleListByTUser(this.CurrentUserId);

            // Builds a comma-joined list of the user's role ids, for example "idA,idB", which is
            // the format `CompareStringArray` splits again.
            string rolelst = string.Join(",", roles.Select(entity => entity.TRoleOID));

            // A definition is kept if its `RoleType` text contains the fixed GUID literal as a
            // substring, or if it shares at least one role id with the user. Only the code and
            // name are sent to the client.
            var modelRoles = from entity in entityTypeProcessDefs.Where(wh => wh.RoleType.Contains("00000000-0000-0000-0000-000000000000") || CompareStringArray(wh.RoleType, rolelst))
                             select new { ProcessDefCode = entity.ProcessDefCode, ProcessDefName = entity.ProcessDefName };

            return Content(modelRoles.ToJson());

        }

        /// <summary>
        /// Returns true when any trimmed element of the first comma list equals any trimmed element
        /// of the second. For example, "r1, r2" and "r3,r2" match on "r2". Two empty strings each
        /// split into one empty element and therefore also match. A null first argument throws on
        /// `Split`.
        /// </summary>
        private bool CompareStringArray(string arrayStr1, string arrayStr2)
        {
            bool oneinarray2 = false;
            string[] arry1 = arrayStr1.Split(',');
            var arry1sort = from x in arry1
                            orderby x
                            select x;

            string[] arry2 = arrayStr2.Split(',');
            foreach (var ele1 in arry1sort)
            {
                foreach (var ele2 in arry2)
                {
                    // Trimming both sides lets lists written with spaces after the commas still
                    // match.
                    if (ele1.ToString().Trim() == ele2.ToString().Trim())
                    {
                        oneinarray2 = true;
                        // The `break` leaves only the inner loop, so the outer loop keeps
                        // scanning. The flag is never reset once set, so the result does not
                        // change.
                        break;
                    }
                }

            }

            return oneinarray2;
        }





        /// <summary>
        /// Renders the pending-work view for the logged-in user. A missing login redirects to the
        /// error page instead.
        /// </summary>
        public ActionResult TWorkItemList()
        {
            TUser curUser = this.CurrentLoginUser;
            if (curUser != null)
            {

                WorkItemModel wim = new WorkItemModel();
                // This argument pattern is repeated in the JSON, calendar, count and mobile
                // actions below, so they all see the same item set. `WorkListNeedToDo` differs
                // only in the keyword and order field it passes.
                wim.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(this.CurrentUserId, "-", "-", "-", "", "-", "OASystemFlag").ToList();

                return View(wim);
            }
            else
            {
                // Sends the user to `Support/ErrorInit` with the timeout message and code 1. The
                // JSON actions below do the same, so an AJAX caller receives a redirect rather
                // than JSON.
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }

        /// <summary>
        /// Returns the pending items as a JSON array for a list grid.
        /// </summary>
        public ActionResult GetWorkItemListJsonData()
        {
            TUser curUser = this.CurrentLoginUser;
            if (curUser != null)
            {

                WorkItemModel wim = new WorkItemModel();
                wim.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(this.CurrentUserId, "-", "-", "-", "", "-", "OASystemFlag").ToList();
                // Renames the item fields to the property names the client reads, such as
                // `theObject`, `theOpeName` and `workItemId`.
                var modelwims = from i in wim.workItemList
                                select new { CTime = i.CTime, EntityTypeName = i.EntityTypeName, IsChanged = i.IsChanged, IsDelayed = i.IsDeleted, theObject = i.ObjName, theOpeName = i.OpeName, theSpecs = i.SpecsName, theSubPjtName = i.SubPjtName, workItemId = i.workItemId };

                return Content(modelwims.ToJson());
            }
            else
            {
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }

        public ActionResult GetWorkItemListJsonDataForCalendar()
        {
            TUser curUser = this.CurrentLoginUser;
            if (curUser != null)
            {

                WorkItemModel wim = new WorkItemModel();
                wim.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(this.CurrentUserId, "-", "-", "-", "", "-", "OASystemFlag").ToList();
                // Shapes each item as a calendar event with `id`, `title` and a date-only `start`.
                // `DateTime.Parse` uses the current culture, and a `CTime` it cannot parse throws,
                // which fails the whole response. A `CTime` that includes a time of day keeps only
                // the day, written in yyyy-MM-dd form.
                var modelwims = from i in wim.workItemList
                                select new { id = i.workItemId, title = i.ObjName, start = DateTime.Parse(i.CTime).ToString("yyyy-MM-dd") };

                return Content(modelwims.ToJson());
            }
            else
            {
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }

        public ActionResult GetWorkItemCount()
        {
            TUser curUser = this.CurrentLoginUser;
            if (curUser != null)
            {

                WorkItemModel wim = new WorkItemModel();
                wim.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(this.CurrentUserId, "-", "-", "-", "", "-", "OASystemFlag").ToList();

                // Returns the count as a JSON number, taken from the same list the other actions
                // build.
                return Content(new { count = wim.workItemList.Count() }.ToJson());
            }
            else
            {
                // With no logged-in user this returns a count of the string "0" rather than
                // redirecting. Clients therefore see a string in one case and a number in the
                // other.
                return Content(new { count = "0" }.ToJson());
            }
        }


        public ActionResult GetWorkItemforMobile()
        {
            TUser curUser = this.CurrentLoginUser;
            if (curUser != null)
            {

                WorkItemModel wim = new WorkItemModel();
                wim.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(this.CurrentUserId, "-", "-", "-", "", "-", "OASystemFlag").ToList();
                // Same projection as `GetWorkItemListJsonData`, except that the deleted flag is
                // emitted under the name `IsDeleted`.
                var modelwims = from i in wim.workItemList
                                select new { CTime = i.CTime, EntityTypeName = i.EntityTypeName, IsChanged = i.IsChanged, IsDeleted = i.IsDeleted, theObject = i.ObjName, theOpeName = i.OpeName, theSpecs = i.SpecsName, theSubPjtName = i.SubPjtName, workItemId = i.workItemId };
                return Content(modelwims.ToJson());
            }
            else
            {
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }


        public ActionResult getStartRolelist(string orgId)
        {
            // Gets the current user's roles from the role-user map with the fixed arguments "2"
            // and "0". These roles feed the role picker used when starting a process.
            IList<TRole> roles = _ITRoleUserMapBll.FindRolesByUserOID(this.CurrentUserId.ToString(), "2", "0");

            // The organization filter applies only when `orgId` is non-empty. A malformed `orgId`
            // makes `Guid.Parse` throw, and nothing here catches it.
            if (!String.IsNullOrEmpty(orgId))
                roles = roles.Where(i => i.OrganizeID == Guid.Parse(orgId)).ToList();

            var modelroles = from entity in roles
                             select new { TRole = entity.TRoleOID, TRoleName = entity.TRoleName };
            return Content(modelroles.ToJson());

        }

        /// <summary>
        /// Completes a work item according to its current status code. An id that finds no row
        /// changes nothing, yet the response still reports `Code` "1".
        /// </summary>
        public ActionResult SubmitWorkItem(string userId, string EntityId, string EntityTypeId, string procInstId, string workItemId, string CurActId, string appId)
        {


            //能找到workitem表，则让状态向下流转，否则建立workitem表
            string[] workitemfileldnames = new string[] { TEntityWorkItem.PropertyNameWorkItemId };
            string[] workitemfileldvalues = new string[] { workItemId };

            try
            {
                // Looks the item up by id alone. Only the first match is used.
                IList<TEntityWorkItem> workItemList = _ITEntityWorkItemBll.FindByProperty(workitemfileldnames, workitemfileldvalues, "");

                if (workItemList.Count != 0)
                {
                    TEntityWorkItem workItem = workItemList[0];
                    // The status code selects the engine call. The three special statuses are
                    // checked first, and every other status falls through to a normal submit.
                    string workItemStatus = workItemList[0].EntityWorkItemStatusCode.EntityWorkItemStatusCode;

                    if (workItemStatus == "open.running.reading")//知会类别
                    {
                        // A read-only notification item is simply closed with "closed.completed",
                        // and the flow does not advance.
                        _IWorkFlow.ChangWorkItemState(workItemId, "closed.completed");
                    }
                    else if (workItemStatus == "open.running.helping")//协办类别
                    {
                        // The helping and add-signed branches act as the logged-in user and ignore
                        // the `userId` parameter.
                        _IWorkFlow.WF_Help_SubmitWorkItem(this.CurrentUserId.ToString(), workItemId, appId);
                    }

                    else if (workItemStatus == "open.running.addsigned")//加签类别
                    {
                        _IWorkFlow.WF_ADDSIGN_SubmitWorkItem(this.CurrentUserId.ToString(), workItemId, appId);

                    }
                    else
                    {
                        // A normal submit passes the caller-supplied `userId` together with the
                        // process instance, current activity and application ids.
                        _IWorkFlow.SubmitWorkItem(userId, EntityId, EntityTypeId, procInstId, CurActId, workItemId, appId);
                    }

                }
                // `Code` "1" marks success. `Success` is true on both paths, so clients must read
                // `Code`.
                JsonMessage jsonmsg = new JsonMessage();
                jsonmsg.Success = true;
                jsonmsg.Code = "1";
                jsonmsg.Message = "提交成功";
                return Content(jsonmsg.ToString());
            }
            catch (Exception ex)
            {
                string errInfo = "";
                string activDefId = "";
                // When the engine reports that no executor satisfies a node, the text from the
                // first '{' to the first '}' inclusive is prepended to the hint. For example,
                // "...{act7}..." gives "{act7}". A brace at index 0 is not extracted, because the
                // check requires `lftE > 0`.
                if (ex.Message.Contains("获取不到满足该节点定义的执行人"))
                {
                    int lftE = ex.Message.IndexOf('{');
                    int rgtE = ex.Message.IndexOf('}');
                    if (lftE > 0 && rgtE > lftE)
                    {
                        activDefId = ex.Message.Substring(lftE, rgtE - lftE + 1);
                    }

                    errInfo = activDefId + "流程节点没有配置执行人";
                }
                JsonMessage jsonmsg = new JsonMessage();
                // On failure `Code` is "-1" while `Success` is still true, matching the success
                // path above.
                jsonmsg.Success = true;
                jsonmsg.Code = "-1";
                jsonmsg.Message = "提交失败！" + errInfo;

                return Content(jsonmsg.ToString());
            }
        }



        /// <summary>
        /// Accepts POST only. The engine fills `App` and `Operations` through `ref`, and only the
        /// first application's URL is returned.
        /// </summary>
        [HttpPost]
        public ActionResult getWorkItemAppUrl(string workitemid)
        {
            string userId = this.CurrentUserId.ToString();

            IList<WfApplicationData> App = new List<WfApplicationData>();
            IList<WfOperationData> Operations = new List<WfOperationData>();

            try
            {

                _IWorkFlow.GetWfAppList(Guid.Parse(userId), workitemid, "", ref App, ref Operations);
            }
            catch
            {
                // Any engine failure is reported as an empty `appUrl`, not as an error.
                return Content(new { appUrl = "" }.ToJson());
            }


            if (App.Count > 0)
            {
                // Turns an application-relative path into a site-root path. For example,
                // "~/Leave/Edit" becomes "/Leave/Edit".
                return Content(new { appUrl = App[0].Url.ToString().Replace("~/", "/") }.ToJson());
            }
            else
                return Content(new { appUrl = "" }.ToJson());
        }


        /// <summary>
        /// Mobile variant. It reads `appUrl` instead of `Url` and splits that URL into a JSON
        /// object of its query values. There is no try block, so engine failures propagate.
        /// </summary>
        public ActionResult getWorkItemAppUrlForMobile(string workitemid)
        {
            string userId = this.CurrentUserId.ToString();

            IList<WfApplicationData> App = new List<WfApplicationData>();
            IList<WfOperationData> Operations = new List<WfOperationData>();

            _IWorkFlow.GetWfAppList(Guid.Parse(userId), workitemid, "", ref App, ref Operations);

            if (App.Count > 0)
            {
                // For example, "/a/b?id=5&mode=view" yields {"id":"5","mode":"view","url":"/a/b"}.
                // Without a '?', only `url` is set.
                string[] strGetUrl = App[0].appUrl.Split('?');

                string theurl = strGetUrl[0];

                string[] lstVals = strGetUrl.Length > 1 ? strGetUrl[1].Split('&') : new string[0];

                JObject jsobj = new JObject();
                foreach (string strval in lstVals)
                {
                    // A pair with no '=' stores its own text as both key and value. For a value
                    // containing '=', only the part after the last '=' is kept. A repeated key
                    // keeps its last value.
                    string valName = strval.Split('=').First();
                    string valText = strval.Split('=').Last();
                    jsobj[valName] = valText;
                }

                // `url` is written last, so a query parameter named "url" is overwritten by the
                // path.
                jsobj["url"] = theurl;
                return Content(jsobj.ToString());
            }

            else
                return Content(new { appUrl = "" }.ToJson());

        }

        /// <summary>
        /// 启动流程
        /// </summary>
        /// <param name="entityid">对应的编制ID</param>
        /// <param name="EntityTypeId">编制类型Id</param>
        /// <param name="Role">参与对象的角色</param>
        /// <param name="EntityTitle">实体任务名称</param>
        /// <param name="ProcessDefCode">流程定义代码</param>
        /// <returns></returns>
        public ActionResult StartProcess(string entityid, string EntityTypeId, string Role, string EntityTitle, string ProcessDefCode, string ProcessDefName)
        {
            // A blank definition code returns the "select a process" message. A null code throws
            // on `Trim` outside the try block.
            if (ProcessDefCode.Trim() != "")
            {
                // Refuses a second instance for an entity that is already in a flow, so each
                // entity gets at most one start through these actions.
                if (_IWorkFlow.isEntityExistInFlow(entityid))
                {
                    JsonMessage jsonMsg1 = new JsonMessage();
                    jsonMsg1.Success = true;
                    jsonMsg1.Code = "-1";
                    jsonMsg1.Message = "已经启动流程了";
                    return Content(jsonMsg1.ToString());
                }
                else
                {
                    try
                    {
                        // Any exception from here on, including a malformed GUID or a missing
                        // entity type, is caught below and reported as a start failure.
                        string typeCode = _ITEntityTypeBll.FindEntityByGet(Guid.Parse(EntityTypeId)).EntityTypeCode;
                        // Creates the instance for the current user in the chosen role. An empty
                        // returned id means creation failed and the instance is not started.
                        string procId = _IWorkFlow.CreateProcessByDesId(ProcessDefCode, ProcessDefName, entityid.ToString(), Guid.Parse(EntityTypeId), CurrentLoginUser.TUserOID, Guid.Parse(Role));
                        if (procId != "")
                        {
                            // The instance is started first, and only then is the business record
                            // marked with flow-start flag "1".
                            _IWorkFlow.startProcess(procId, entityid.ToString(), Guid.Parse(EntityTypeId), EntityTitle);
                            _IWorkFlow.ChangeBusinessFlowStart(procId, "1");
                            JsonMessage jsonMsg1 = new JsonMessage();
                            jsonMsg1.Success = true;
                            jsonMsg1.Code = "1";
                            jsonMsg1.Message = "流程已成功启动";
                            return Content(jsonMsg1.ToString());
                        }
                        else
                        {
                            JsonMessage jsonMsg1 = new JsonMessage();
                            jsonMsg1.Success = true;
                            jsonMsg1.Code = "-1";
                            jsonMsg1.Message = "流程实例创建产生错误";
                            return Content(jsonMsg1.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        string errInfo = "";
                        string activDefId = "";
                        if (ex.Message.Contains("获取不到满足该节点定义的执行人"))
                        {
                            int lftE = ex.Message.IndexOf('{');
                            int rgtE = ex.Message.IndexOf('}');
                            if (lftE > 0 && rgtE > lftE)
                            {
                                // Extracts the braced activity id exactly as in `SubmitWorkItem`,
                                // for example "{act7}" from "...{act7}...".
                                activDefId = ex.Message.Substring(lftE, rgtE - lftE + 1);
                            }

                            errInfo = activDefId + "流程节点没有配置执行人";
                        }


                        JsonMessage jsonmsg = new JsonMessage();
                        jsonmsg.Success = true;
                        jsonmsg.Code = "-1";
                        jsonmsg.Message = "启动失败：原因是" + errInfo;


                        return Content(jsonmsg.ToString());
                    }
                }
            }
            else
            {
                JsonMessage jsonMsg1 = new JsonMessage();
                jsonMsg1.Success = true;
                jsonMsg1.Code = "-1";
                jsonMsg1.Message = "请选择流程！";
                return Content(jsonMsg1.ToString());
            }
        }

        /// <summary>
        /// Same flow as `StartProcess`, but it writes the context values "user" and "UserDivPost"
        /// before `startProcess`. This puts them in the instance's context before the engine begins
        /// running it.
        /// </summary>
        public ActionResult StartProcessAndSetRelativeData(string entityid, string EntityTypeId, string Role, string EntityTitle, string ProcessDefCode, string ProcessDefName, string dataValue, string dataValue2)
        {
            if (ProcessDefCode.Trim() != "")
            {
                if (_IWorkFlow.isEntityExistInFlow(entityid))
                {
                    JsonMessage jsonMsg1 = new JsonMessage();
                    jsonMsg1.Success = true;
                    jsonMsg1.Code = "-1";
                    jsonMsg1.Message = "已经启动流程了";
                    return Content(jsonMsg1.ToString());
                }
                else
                {
                    try
                    {
                        string typeCode = _ITEntityTypeBll.FindEntityByGet(Guid.Parse(EntityTypeId)).EntityTypeCode;
                        string procId = _IWorkFlow.CreateProcessByDesId(ProcessDefCode, ProcessDefName, entityid.ToString(), Guid.Parse(EntityTypeId), CurrentLoginUser.TUserOID, Guid.Parse(Role));
                        if (procId != "")
                        {
                            // These assignments must stay ahead of `startProcess` to keep that
                            // ordering.
                            _IWorkFlow.AssionContextByProcId(procId, "user", dataValue);
                            _IWorkFlow.AssionContextByProcId(procId, "UserDivPost", dataValue2);
                            _IWorkFlow.startProcess(procId, entityid.ToString(), Guid.Parse(EntityTypeId), EntityTitle);
                            _IWorkFlow.ChangeBusinessFlowStart(procId, "1");
                            JsonMessage jsonMsg1 = new JsonMessage();
                            jsonMsg1.Success = true;
                            jsonMsg1.Code = "1";
                            jsonMsg1.Message = "流程已成功启动";
                            return Content(jsonMsg1.ToString());
                        }
                        else
                        {
                            JsonMessage jsonMsg1 = new JsonMessage();
                            jsonMsg1.Success = true;
                            jsonMsg1.Code = "-1";
                            jsonMsg1.Message = "流程实例创建失败";
                            return Content(jsonMsg1.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        string errInfo = "";
                        string activDefId = "";
                        if (ex.Message.Contains("获取不到满足该节点定义的执行人"))
                        {
                            int lftE = ex.Message.IndexOf('{');
                            int rgtE = ex.Message.IndexOf('}');
                            if (lftE > 0 && rgtE > lftE)
                            {
                                activDefId = ex.Message.Substring(lftE, rgtE - lftE + 1);
                            }

                            errInfo = activDefId + "流程节点没有配置执行人";
                        }


                        JsonMessage jsonmsg = new JsonMessage();
                        jsonmsg.Success = true;
                        jsonmsg.Code = "-1";
                        jsonmsg.Message = "启动失败：原因是" + errInfo;


                        return Content(jsonmsg.ToString());
                    }
                }
            }
            else
            {
                JsonMessage jsonMsg1 = new JsonMessage();
                jsonMsg1.Success = true;
                jsonMsg1.Code = "-1";
                jsonMsg1.Message = "请选择流程！";
                return Content(jsonMsg1.ToString());
            }
        }

        /// <summary>
        /// Same flow as `StartProcess`, with one or two caller-named context values assigned before
        /// the start.
        /// </summary>
        public ActionResult StartProcessForPartyJoin(string entityid, string EntityTypeId, string Role, string EntityTitle, string ProcessDefCode, string ProcessDefName, string dataName, string dataValue, string dataName2, string dataValue2)
        {
            if (ProcessDefCode.Trim() != "")
            {
                if (_IWorkFlow.isEntityExistInFlow(entityid))
                {
                    JsonMessage jsonMsg1 = new JsonMessage();
                    jsonMsg1.Success = true;
                    jsonMsg1.Code = "-1";
                    jsonMsg1.Message = "已经启动流程了";
                    return Content(jsonMsg1.ToString());
                }
                else
                {
                    try
                    {
                        string typeCode = _ITEntityTypeBll.FindEntityByGet(Guid.Parse(EntityTypeId)).EntityTypeCode;
                        string procId = _IWorkFlow.CreateProcessByDesId(ProcessDefCode, ProcessDefName, entityid.ToString(), Guid.Parse(EntityTypeId), CurrentLoginUser.TUserOID, Guid.Parse(Role));
                        if (procId != "")
                        {
                            _IWorkFlow.AssionContextByProcId(procId, dataName, dataValue);
                            // The second value is assigned only when `dataName2` is neither null
                            // nor empty. The first value is assigned even when its name is empty.
                            if (!dataName2.IsNullOrEmpty())
                            {
                                _IWorkFlow.AssionContextByProcId(procId, dataName2, dataValue2);
                            }

                            _IWorkFlow.startProcess(procId, entityid.ToString(), Guid.Parse(EntityTypeId), EntityTitle);
                            _IWorkFlow.ChangeBusinessFlowStart(procId, "1");
                            JsonMessage jsonMsg1 = new JsonMessage();
                            jsonMsg1.Success = true;
                            jsonMsg1.Code = "1";
                            jsonMsg1.Message = "流程已成功启动";
                            return Content(jsonMsg1.ToString());
                        }
                        else
                        {
                            JsonMessage jsonMsg1 = new JsonMessage();
                            jsonMsg1.Success = true;
                            jsonMsg1.Code = "-1";
                            jsonMsg1.Message = "流程实例创建失败";
                            return Content(jsonMsg1.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        string errInfo = "";
                        string activDefId = "";
                        if (ex.Message.Contains("获取不到满足该节点定义的执行人"))
                        {
                            int lftE = ex.Message.IndexOf('{');
                            int rgtE = ex.Message.IndexOf('}');
                            if (lftE > 0 && rgtE > lftE)
                            {
                                activDefId = ex.Message.Substring(lftE, rgtE - lftE + 1);
                            }

                            errInfo = activDefId + "流程节点没有配置执行人";
                        }


                        JsonMessage jsonmsg = new JsonMessage();
                        jsonmsg.Success = true;
                        jsonmsg.Code = "-1";
                        jsonmsg.Message = "启动失败：原因是" + errInfo;


                        return Content(jsonmsg.ToString());
                    }
                }
            }
            else
            {
                JsonMessage jsonMsg1 = new JsonMessage();
                jsonMsg1.Success = true;
                jsonMsg1.Code = "-1";
                jsonMsg1.Message = "请选择流程！";
                return Content(jsonMsg1.ToString());
            }
        }

        /// <summary>
        /// 批量赋上下文启动流程
        /// </summary>
        /// <param name="entityid"></param>
        /// <param name="EntityTypeId"></param>
        /// <param name="Role"></param>
        /// <param name="EntityTitle"></param>
        /// <param name="ProcessDefCode"></param>
        /// <param name="ProcessDefName"></param>
        /// <param name="RelativeDatas"></param>
        /// <returns></returns>
        public ActionResult BatchAssignRelativeDataAndStartProcess(string entityid, string EntityTypeId, string Role, string EntityTitle, string ProcessDefCode, string ProcessDefName, string RelativeDatas)
        {
            // Starts a process after assigning any number of context values passed as one
            // "name=value&name=value" string.
            if (ProcessDefCode.Trim() != "")
            {
                if (_IWorkFlow.isEntityExistInFlow(entityid))
                {
                    JsonMessage jsonMsg1 = new JsonMessage();
                    jsonMsg1.Success = true;
                    jsonMsg1.Code = "-1";
                    jsonMsg1.Message = "已经启动流程了";
                    return Content(jsonMsg1.ToString());
                }
                else
                {
                    try
                    {
                        string typeCode = _ITEntityTypeBll.FindEntityByGet(Guid.Parse(EntityTypeId)).EntityTypeCode;
                        string procId = _IWorkFlow.CreateProcessByDesId(ProcessDefCode, ProcessDefName, entityid.ToString(), Guid.Parse(EntityTypeId), CurrentLoginUser.TUserOID, Guid.Parse(Role));
                        if (procId != "")
                        {
                            //对流程赋值
                            string[] strGetArray = RelativeDatas.Split('&');
                            foreach (string strGet in strGetArray)
                            {
                                string[] strGetName = strGet.Split('=');
                                // Values are assigned in input order, so a repeated name ends with
                                // its last value if the engine overwrites.
                                _IWorkFlow.AssionContextByProcId(procId, strGetName.First(), strGetName.Last());
                            }


                            //启动流程
                            _IWorkFlow.startProcess(procId, entityid.ToString(), Guid.Parse(EntityTypeId), EntityTitle);
                            _IWorkFlow.ChangeBusinessFlowStart(procId, "1");
                            JsonMessage jsonMsg1 = new JsonMessage();
                            jsonMsg1.Success = true;
                            jsonMsg1.Code = "1";
                            jsonMsg1.Message = "流程已成功启动";
                            return Content(jsonMsg1.ToString());
                        }
                        else
                        {
                            JsonMessage jsonMsg1 = new JsonMessage();
                            jsonMsg1.Success = true;
                            jsonMsg1.Code = "-1";
                            jsonMsg1.Message = "流程实例创建失败";
                            return Content(jsonMsg1.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        string errInfo = "";
                        string activDefId = "";
                        if (ex.Message.Contains("获取不到满足该节点定义的执行人"))
                        {
                            int lftE = ex.Message.IndexOf('{');
                            int rgtE = ex.Message.IndexOf('}');
                            if (lftE > 0 && rgtE > lftE)
                            {
                                activDefId = ex.Message.Substring(lftE, rgtE - lftE + 1);
                            }

                            errInfo = activDefId + "流程节点没有配置执行人";
                        }


                        JsonMessage jsonmsg = new JsonMessage();
                        jsonmsg.Success = true;
                        jsonmsg.Code = "-1";
                        jsonmsg.Message = "启动失败：原因是" + errInfo;


                        return Content(jsonmsg.ToString());
                    }
                }
            }
            else
            {
                JsonMessage jsonMsg1 = new JsonMessage();
                jsonMsg1.Success = true;
                jsonMsg1.Code = "-1";
                jsonMsg1.Message = "请选择流程！";
                return Content(jsonMsg1.ToString());
            }
        }



        public ActionResult WF_READ(string workItemid, string operaterstr)
        {
            // The comma list becomes the array of recipients. A null `operaterstr` throws here,
            // before the try block, so it is not turned into JSON.
            string[] opers = operaterstr.Split(',');
            string msgback = "";

            string getState = "0";
            try
            {
                if (opers.Length != 0)
                {
                    // Sends the item to each listed operator for reading. `isSubmmit` becomes "1"
                    // only after the call returns.
                    _IWorkFlow.WF_ReadWorkItem(this.CurrentUserId.ToString(), workItemid, opers);
                    msgback = "成功知会";
                    getState = "1";
                }
            }
            catch (Exception ex)
            {

                msgback = "调用知会发生错误," + ex.Message;
            }
            // Every routing action below replies with the same shape: an empty `appUrl`, a
            // message, and `isSubmmit` "1" or "0".
            return Content(JsonHelper.ToJson(new { appUrl = "", msg = msgback, isSubmmit = getState }));

        }

        public ActionResult WF_ADDSIGN(string workItemid, string operaterstr)
        {
            // As in `WF_READ`, splitting happens outside the try block.
            string[] opers = operaterstr.Split(',');
            string userId = this.CurrentUserId.ToString();

            string msgback = "";

            string getState = "0";
            try
            {
                if (opers.Length != 0)
                {
                    // Adds the listed operators as extra signers on the item, acting as the
                    // current user. The `userId` local above is not passed.
                    _IWorkFlow.WF_AddSignItem(this.CurrentUserId.ToString(), workItemid, opers);

                    msgback = "成功加签";
                    getState = "1";

                }
            }
            catch (Exception ex)
            {

                msgback = "调用下一步发生错误," + ex.Message;

            }
            return Content(JsonHelper.ToJson(new { appUrl = "", msg = msgback, isSubmmit = getState }));
        }
        public ActionResult WF_HELP(string workItemid, string operaterstr)
        {
            // Hands the item to the listed operators as helpers. A failure reuses the same error
            // prefix text as `WF_READ`.
            string[] opers = operaterstr.Split(',');

            string msgback = "";
            string getState = "0";
            try
            {
                if (opers.Length != 0)
                {
                    _IWorkFlow.WF_HelpWorkItem(this.CurrentUserId.ToString(), workItemid, opers);

                    msgback = "成功分配";
                    getState = "1";
                }
            }
            catch (Exception ex)
            {
                msgback = "调用知会发生错误," + ex.Message;
            }
            return Content(JsonHelper.ToJson(new { appUrl = "", msg = msgback, isSubmmit = getState }));
        }
        public ActionResult WF_SIGNTO(string workItemid, string operaterstr, string appId)
        {
            string[] opers = operaterstr.Split(',');
            string theMsgToUser = "";
            string isSubmmit = "0";
            try
            {
                if (opers.Length != 0)
                {
                    // Transfers the item to the listed operators and also passes `appId` to the
                    // engine.
                    _IWorkFlow.WF_SignToItem(this.CurrentUserId.ToString(), workItemid, opers,appId);
                    theMsgToUser = "成功转签";
                    isSubmmit = "1";
                }
            }
            catch (Exception ex)
            {
                theMsgToUser = "调用转签发生错误," + ex.Message;
            }
            return Content(JsonHelper.ToJson(new { appUrl = "", msg = theMsgToUser, isSubmmit = isSubmmit }));
        }
        public ActionResult WF_NEXT(string workItemid, string operaters, string appID)
        {
            //根据意愿流向选中的用户

            string userId = this.CurrentUserId.ToString();

            string msgback = "";
            string getState = "0";
            try
            {
                // Unlike the other routing actions, the operator string is passed unsplit. An
                // empty string skips the call and returns `isSubmmit` "0" with an empty message.
                if (operaters.Length > 0)
                {
                    _IWorkFlow.WF_NextItem(userId, workItemid, operaters,appID);
                    msgback = "成功分配";
                    getState = "1";
                }
            }
            catch (Exception ex)
            {

                msgback = "调用下一步发生错误," + ex.Message;

            }
            return Content(JsonHelper.ToJson(new { appUrl = "", msg = msgback, isSubmmit = getState }));

        }
        /// <summary>
        /// 回退
        /// </summary>
        /// <param name="workItemId"></param>
        /// <returns></returns>
        public ActionResult WF_BACK(string workItemId, string tarGetActDefID)
        {
            // Sends the item back to the activity definition `tarGetActDefID` as the current user.
            // The success text is preset and replaced only on failure.
            string userId = this.CurrentUserId.ToString();

            string msgback = "成功回退";
            string getState = "0";
            try
            {
                _IWorkFlow.backWorkItemToBackAct(workItemId, userId, tarGetActDefID);
                getState = "1";
            }
            catch (Exception ex)
            {

                msgback = "回退任务失败，" + ex.Message;
            }
            return Content(JsonHelper.ToJson(new { appUrl = "", msg = msgback, isSubmmit = getState }));

        }

        public ActionResult WF_ABORT(string workItemId)
        {
            // Terminates the whole process that owns the work item, not just the item itself.
            string userId = this.CurrentUserId.ToString();

            string msgback = "成功终止";

            string getState = "0";
            try
            {
                _IWorkFlow.TerminalProcessByWorkItemId(userId, workItemId);
                getState = "1";
            }
            catch (Exception ex)
            {
                msgback = "流程终止失败，" + ex.Message;
            }
            return Content(JsonHelper.ToJson(new { appUrl = "", msg = msgback, isSubmmit = getState }));

        }

        /// <summary>
        /// Returns the candidate executors for a process activity as JSON.
        /// </summary>
        public ActionResult getActersForCurActivity(string procActId)
        {
            ArrayList sltList = null;
            try
            {
                sltList = _IWorkFlow.findActerListForFlowActivity(procActId);
            }
            catch (Exception ex)
            {
                // A failure is rethrown with a prefixed message, so the caller receives a server
                // error rather than JSON.
                throw new Exception("调用获取当前活动执行人时发生异常," + ex.Message + "");
            }

            return Content(JsonHelper.ToJson(sltList));
        }

        /// <summary>
        /// Stores the approval decision under the context name "IsAgree". There is no try block, so
        /// an engine error propagates instead of producing `isSubmmit` "0".
        /// </summary>
        public ActionResult SaveIdea(string procInstId, string IdeaCode)
        {
            string getState = "0";
            string msgback = "";
            getState = "1";
            _IWorkFlow.AssionContextByProcId(procInstId, "IsAgree", IdeaCode);
            return Content(JsonHelper.ToJson(new { appUrl = "", msg = msgback, isSubmmit = getState }));
        }

        /// <summary>
        /// Generic form of `SaveIdea` that takes the context name from the caller.
        /// </summary>
        public ActionResult SetRelativeData(string procInstId, string RelativeData, string dataValue)
        {
            string getState = "0";
            string msgback = "";
            getState = "1";
            _IWorkFlow.AssionContextByProcId(procInstId, RelativeData, dataValue);
            return Content(JsonHelper.ToJson(new { appUrl = "", msg = msgback, isSubmmit = getState }));
        }

        /// <summary>
        /// Computes inclusive leave days from the leave application's planned dates, stores the
        /// result in context "LeaveDaytime" and returns it. A null leave record or an unparseable
        /// date throws.
        /// </summary>
        public ActionResult CalcuLeaveDaytime(string procInstId, string entityId)//计算请假天数的日期差异，并赋值
        {
            int Days = 0;
            LeaveApply leave = new LeaveApply();
            leave = _ILeaveApplyBll.FindEntityByGet(new Guid(entityId));
            TimeSpan s2 = new TimeSpan(Convert.ToDateTime(leave.PlanFinishDate).Ticks);
            TimeSpan s1 = new TimeSpan(Convert.ToDateTime(leave.PlanStartDate).Ticks);
            // `.Days` truncates partial days before adding one. For example, the 3rd 00:00 to the
            // 5th 00:00 gives 2+1=3, while the 3rd 14:00 to the 5th 09:00 is 1 day 19 hours and
            // gives 1+1=2.
            Days = ((s2 - s1).Days + 1);
            _IWorkFlow.AssionContextByProcId(procInstId, "LeaveDaytime", Days.ToString());
            return Content(JsonHelper.ToJson(new { days = Days }));
        }

        public ActionResult getActMotion(string actDefId, string entityType)
        {
            // Matches permissions whose flag is "true", whose flow action is `actDefId` and whose
            // entity type is `entityType`, all with "=". Results are ordered by `OrderNo`.
            string[] fileldName = new string[] { TEntityActPermission.PropertyNameTEntityActPermission_Flag, TEntityActPermission.PropertyNameFlowActionID, TEntityActPermission.PropertyNameTEntityType_Fk };
            string[] fileldValue = new string[] { "true", actDefId, entityType };
            string[] oper = new string[] { "=", "=", "=" };

            IList<TEntityActPermission> entityActPermission = _ITEntityActPermissionBll.FindListByPropertyHql(fileldName, fileldValue, oper, TEntityActPermission.PropertyNameOrderNo);

            // `Url` comes from the linked action model's `ActMethod`. A permission without a
            // linked model throws during serialization.
            var modelEntityActPermissions = from entity in entityActPermission
                                            select new { ActionID = entity.ActionID, DName = entity.ActionName, Url = entity.TActModel_Fk.ActMethod };
            return Content(JsonHelper.ToJson(modelEntityActPermissions));
        }

        public ActionResult getLcPiceture(string procInstId, string entityId)
        {
            // A blank `procInstId` is resolved from the entity id. A null `procInstId` throws on
            // `Trim`.
            if (procInstId.Trim() == "")
            {
                procInstId = _IWorkFlow.getPorcInstIdByEntityId(entityId);
            }


            string getState = "1";
            string msgback = "";
            string infoFlowImgUrl = "";
            if (procInstId != "")
            {
                try
                {
                    // The image URL is the "inforflowImgURL" app setting plus a `procInstId`
                    // query. A missing setting throws inside the try block and sets `isSubmmit`
                    // "0".
                    infoFlowImgUrl = ConfigurationManager.AppSettings["inforflowImgURL"].ToString().Trim() + "?procInstId=" + procInstId;

                    if (_IWorkFlow.IsFlowInstanceIdEnd(procInstId))
                    {
                        // Finished instances get "&isProcessClosed=true" appended, giving
                        // "X?procInstId=P&isProcessClosed=true".
                        infoFlowImgUrl = infoFlowImgUrl + "&isProcessClosed=true";
                    }

                }
                catch (Exception ex)
                {
                    msgback = " 获取流程图片失败 " + ex.Message;
                    getState = "0";
                }
            }
            else
            {
                msgback = "没有正确的流程实例号";
                getState = "0";
            }
            return Content(JsonHelper.ToJson(new { imgurl = infoFlowImgUrl, isSubmmit = getState, msg = msgback }));
        }


        /// <summary>
        /// Lists every work item recorded for the entity and entity type, ordered by start time, as
        /// a history of where the entity has been.
        /// </summary>
        public ActionResult GetLocationListByEntityId(string entityid, string entityType)
        {
            string[] filelds = new string[] { TEntityWorkItem.PropertyNameEntity, TEntityWorkItem.PropertyNameEntityType };
            string[] fieldvales = new string[] { entityid, entityType };
            IList<TEntityWorkItem> entityWorkItems = _ITEntityWorkItemBll.FindByProperty(filelds, fieldvales, TEntityWorkItem.PropertyNameStartTime);

            var modelEntityWorkItem = from entity in entityWorkItems
                                      select new
                                      {
                                          // The projection is deferred, so `ToJson` runs it,
                                          // including one user lookup per item for `Maker`. A null
                                          // user or status name throws at that point.
                                          BeanId = entity.id,
                                          BeanCode = entity.EntityType.EntityTypeName,
                                          BeanName = entity.WorkItemCaption,
                                          Maker = _ITUserBll.LoadFromId(entity.OpePerson).UserName.Trim(),
                                          State = entity.EntityWorkItemStatusCode.EntityWorkItemStatusName.Trim(),
                                          StartTime = entity.StartTime,
                                          EndTime = entity.EndTime,
                                          ProcessInst = entity.ProcessInst
                                      };
            return Content(JsonHelper.ToJson(modelEntityWorkItem));

        }

        public ActionResult IsFieldValueExist(string dataTable, string fieldName, string recValue)
        {
            string rtValue = "0";
            // `isRepeat` is "1" exactly when `CheckFieldUnique` returns true for the table, field
            // and value.
            if (DataHelper.CheckFieldUnique(dataTable, fieldName, recValue))
            {
                rtValue = "1";
            }
            return Content(JsonHelper.ToJson(new { isRepeat = rtValue }));
        }

        /// <summary>
        /// 实体是否已经启动流程
        /// </summary>
        /// <param name="entityid"></param>
        /// <returns></returns>
        public ActionResult isEntityExistInFlow(string entityid, string EntityTypeId)
        {

            // Replies with the plain text "true" or "false", not JSON.
            if (!_IWorkFlow.isEntityExistInFlow(entityid))
            {
                return Content("false");
            }
            else
                return Content("true");
        }

        public ActionResult FinishedWorkListView(string keyWords, string orderField)
        {
            WorkItemListModel wim = new WorkItemListModel();
            // Loads the user's finished items filtered by `keyWords` and ordered by `orderField`,
            // and renders them in the named view.
            wim.finishWorkList = _ITEntityWorkItemBll.getMyFinishedWorkList(this.CurrentUserId.ToString(), keyWords, orderField).ToList();
            return View("FinishedWorkListView", wim);
        }
        public ActionResult WorkFlowProcDest()
        {
            return View();
        }
        public ActionResult WorkFlowIdeaView()
        {
            return View();
        }
        public ActionResult WorkListNeedToDo(string keyWords, string orderField)
        {
            TUser curUser = this.CurrentLoginUser;
            if (curUser != null)
            {

                WorkItemListModel wim = new WorkItemListModel();
                // Same query as the other pending-item actions, but with the caller's keyword and
                // order field.
                wim.workItemList = _ITEntityWorkItemBll.getMyWorkItemLists(this.CurrentUserId, "-", "-", "-", keyWords, orderField, "OASystemFlag").ToList();
                return View("WorkListNeedToDo", wim);

            }
            else
            {
                return RedirectToAction("ErrorInit", "Support", new ErrorViewModels("用户超时，请重新登陆!", 1));
            }
        }

        public ActionResult RetrieveWorkItemControler(string workItemId)
        {
            // Returns whatever string the service produces, with no wrapping.
            string ret = _ITEntityWorkItemBll.RetrieveWorkItem(workItemId);

            return Content(ret);

        }
        public ActionResult SetLimitTime(string entityId, string workItemId, string limitTime)
        {
            string getState = "1";
            // The service returns an empty string on success. Any other text is treated as the
            // error message and sets `isSubmmit` "0".
            string returnval = _ITEntityWorkItemBll.setLimitTime(entityId, workItemId, limitTime);
            if (returnval != "")
            {
                getState = "0";
            }

            return Content(JsonHelper.ToJson(new { isSubmmit = getState, msg = returnval }));

        }

        public ActionResult AssignContextAtoB(string ContextAName, string ContextBName, string workItemId)
        {
            // Copies the value of context A into context B for the item's flow, but only when A is
            // non-empty. Success is reported either way.
            string contextValAB = _IWorkFlow.getContextByWorkItemId(workItemId, ContextAName);
            if (contextValAB != "")
            {
                _IWorkFlow.AssionContextForFlowByWItemId(workItemId, ContextBName, contextValAB);

            }

            return Content(JsonHelper.ToJson(new { success = 1, msg = "赋值成功" }));

        }

        /// <summary>
        /// Returns a plain string, which MVC writes as the response body.
        /// </summary>
        public string GetAssignContextbyName(string workItemId, string ContextName)
        {

            return _IWorkFlow.getContextByWorkItemId(workItemId, ContextName);

        }

        public ActionResult IsEqualFormActId(string workItemId, string ContextName, string HopeName)
        {
            string oldName = _IWorkFlow.getContextByWorkItemId(workItemId, ContextName);
            // When context `ContextName` equals `HopeName` after trimming both, "nextUserLst" is
            // restored from "nextUserLstBak". A null context value throws on `Trim`.
            if (oldName.Trim() == HopeName.Trim())
            {
                string contextValAB = _IWorkFlow.getContextByWorkItemId(workItemId, "nextUserLstBak");
                _IWorkFlow.AssionContextForFlowByWItemId(workItemId, "nextUserLst", contextValAB);
            }
            return Content(JsonHelper.ToJson(new { success = 1 }));

        }
    }
}
