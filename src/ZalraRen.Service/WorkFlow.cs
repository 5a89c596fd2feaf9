/*
 * Runs workflow instances over the XML process definitions. An instance is created not started,
 * gets work items for its first activity's performers when started, and then moves on as items are
 * submitted, shared, signed over, returned or terminated. State lives in three places: the
 * WfProcessInst row (its state and a JSON context of string values), the TEntityWorkItem rows
 * (grouped by ActInstId and chained by FromWorkItemId), and the business record's StartFlowFlag
 * and IsFlowEnd flags. Each operation finds the item with Item or OpenItem and the instance with
 * Inst, reads the definition file again through Def, changes rows and flushes the session. The
 * next activity is chosen from the context at the moment of routing, and when there is none the
 * instance completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NHibernate;
using ZalraRen.Data;
using ZalraRen.Models;

namespace ZalraRen.Service
{
    /// <summary>
    /// The workflow engine: processes defined in App_Data/Workflow (WfProcessDef), instances in WfProcessInst
    /// (int ids, context as JSON), work items in TEntityWorkItem (int WorkItemId, status codes of
    /// TEntityWorkItemStatus: open.running, open.running.reading / .helping / .addsigned, closed.completed,
    /// closed.terminated). Ids cross this interface as strings.
    /// </summary>
    public interface IWorkFlow
    {
        IList<TEntityTypeProcessDef> GetLcInfo(string entityTypeId);
        bool isEntityExistInFlow(string entityId);
        string CreateProcessByDesId(string procDefCode, string procDefName, string entityId, Guid entityTypeId, Guid userOid, Guid roleOid);
        void startProcess(string procId, string entityId, Guid entityTypeId, string entityTitle);
        void ChangeBusinessFlowStart(string procId, string flag);
        void AssionContextByProcId(string procId, string name, string value);
        void AssionContextForFlowByWItemId(string workItemId, string name, string value);
        string getContextByWorkItemId(string workItemId, string name);
        /// <summary>
        /// apps and operations must already be non-null lists, because the implementation appends
        /// to them and never assigns them.
        /// </summary>
        void GetWfAppList(Guid userId, string workItemId, string appId, ref IList<WfApplicationData> apps, ref IList<WfOperationData> operations);
        ArrayList findActerListForFlowActivity(string procActId);
        void SubmitWorkItem(string userId, string entityId, string entityTypeId, string procInstId, string curActId, string workItemId, string appId);
        void WF_NextItem(string userId, string workItemId, string operators, string appId);
        void WF_ReadWorkItem(string userId, string workItemId, string[] users);
        void WF_HelpWorkItem(string userId, string workItemId, string[] users);
        void WF_AddSignItem(string userId, string workItemId, string[] users);
        void WF_Help_SubmitWorkItem(string userId, string workItemId, string appId);
        void WF_ADDSIGN_SubmitWorkItem(string userId, string workItemId, string appId);
        void WF_SignToItem(string userId, string workItemId, string[] users, string appId);
        void ChangWorkItemState(string workItemId, string state);
        void backWorkItemToBackAct(string workItemId, string userId, string targetActDefId);
        void TerminalProcessByWorkItemId(string userId, string workItemId);
        bool IsFlowInstanceIdEnd(string procInstId);
        string getPorcInstIdByEntityId(string entityId);
        bool IsLcDefUsered(string procDefCode);
    }

    public class WorkFlow : BaseBll<WfProcessInst>, IWorkFlow
    {
        /// <summary>
        /// These strings are used both as instance states and as TEntityWorkItemStatus ids, so
        /// Status(code) finds the status row for any of them.
        /// </summary>
        public const string NotStarted = "open.not_running.not_started", Running = "open.running", Reading = "open.running.reading",
            Helping = "open.running.helping", AddSigned = "open.running.addsigned", Completed = "closed.completed", Terminated = "closed.terminated";

        #region 流程定义与实例

        public IList<TEntityTypeProcessDef> GetLcInfo(string entityTypeId)
        {
            // A null type id is sent as an empty string rather than a null parameter; rows whose
            // DelFlag is true are left out, and the rest are ordered by OrderNo.
            return Session.CreateQuery("from TEntityTypeProcessDef x where x.EntityType = :t and (x.DelFlag is null or x.DelFlag = false) order by x.OrderNo")
                .SetParameter("t", entityTypeId ?? "").List<TEntityTypeProcessDef>();
        }

        public bool IsLcDefUsered(string procDefCode)
        {
            // A definition counts as used once any instance of it has left the not-started state,
            // and terminated instances count too.
            return Convert.ToInt64(Session.CreateQuery("select count(*) from WfProcessInst p where p.ProcessDefCode = :c and p.State <> :ns")
                .SetParameter("c", procDefCode).SetParameter("ns", NotStarted).UniqueResult()) > 0;
        }

        /// <summary>A running or finished (not aborted) process of the record.</summary>
        public bool isEntityExistInFlow(string entityId)
        {
            return Convert.ToInt64(Session.CreateQuery("select count(*) from WfProcessInst p where p.Entity = :e and p.State in (:r, :c)")
                .SetParameter("e", entityId ?? "").SetParameter("r", Running).SetParameter("c", Completed).UniqueResult()) > 0;
        }

        /// <summary>The record's processes that were started, newest first.</summary>
        public static IList<WfProcessInst> StartedOf(ISession session, string entityId)
        {
            // Ordering by the int ProcInstId descending puts the highest id first.
            return session.CreateQuery("from WfProcessInst p where p.Entity = :e and p.State <> :ns order by p.ProcInstId desc")
                .SetParameter("e", entityId ?? "").SetParameter("ns", NotStarted).List<WfProcessInst>();
        }

        public string getPorcInstIdByEntityId(string entityId)
        {
            var p = StartedOf(Session, entityId).FirstOrDefault();
            // Gives "" when the record has no started instance.
            return p == null ? "" : p.ProcInstId.ToString();
        }

        public bool IsFlowInstanceIdEnd(string procInstId)
        {
            var p = Inst(procInstId);
            // "closed" matches both closed.completed and closed.terminated; an unknown id throws
            // inside Inst.
            return p.State.StartsWith("closed");
        }

        /// <summary>Creates the instance of a defined process for a record; "" when there is no such definition.</summary>
        public string CreateProcessByDesId(string procDefCode, string procDefName, string entityId, Guid entityTypeId, Guid userOid, Guid roleOid)
        {
            // Load gives null for a code with characters other than letters, digits or
            // underscores, and for a missing file.
            var def = WfProcessDef.Load(procDefCode);
            if (def == null) return "";
            // ProcessDefCode is filled from the file's Id attribute, not from procDefCode, and Def
            // later loads the file by this value, so a definition's Id must equal its file name.
            var p = new WfProcessInst
            {
                ProcessDefCode = def.Id,
                ProcessDefName = string.IsNullOrEmpty(procDefName) ? def.Name : procDefName,
                Entity = entityId,
                EntityType = entityTypeId.ToString(),
                Starter = userOid,
                StarterRole = roleOid,
                State = NotStarted,
                Context = "{}"
            };
            SaveOrUpdate(p);
            return p.ProcInstId.ToString();
        }

        /// <summary>Starts the instance: work items of the first activity for its performers.</summary>
        public void startProcess(string procId, string entityId, Guid entityTypeId, string entityTitle)
        {
            var p = Inst(procId);
            var def = Def(p);
            p.Title = entityTitle;
            // Performers is evaluated before CreateItems runs, so an activity with no resolvable
            // performer throws before any item is saved, and the instance keeps its not-started
            // state.
            CreateItems(p, def.Start, Performers(p, def.Start), Running, null, null);
            p.State = Running;
            p.StartTime = DateTime.Now;
            Session.Flush();
        }

        /// <summary>Sets StartFlowFlag of the business record ("1" = started).</summary>
        public void ChangeBusinessFlowStart(string procId, string flag)
        {
            var p = Inst(procId);
            // Only "1" or "true" sets the flag to true; any other value, null included, sets it to
            // false.
            SetBusinessFlag(Session, p.EntityType, p.Entity, "StartFlowFlag", flag == "1" || flag == "true");
        }

        /// <summary>
        /// Sets a bool property (StartFlowFlag, IsFlowEnd) of the business record, found through its entity type's
        /// EntitiyTable; nothing when the type names no mapped entity with that property.
        /// </summary>
        public static void SetBusinessFlag(ISession session, string entityTypeId, string entityId, string property, bool value)
        {
            Guid typeId;
            if (!Guid.TryParse(entityTypeId, out typeId)) return;
            var type = session.Get<TEntityType>(typeId);
            // TEntityType.EntitiyTable must hold the class name of a mapped entity in the
            // ZalraRen.Data namespace.
            if (type == null || string.IsNullOrWhiteSpace(type.EntitiyTable)) return;
            var meta = session.SessionFactory.GetClassMetadata("ZalraRen.Data." + type.EntitiyTable.Trim());
            // The property name is concatenated into the query below only after it has been found
            // among the mapped property names.
            if (meta == null || !meta.PropertyNames.Contains(property)) return;
            var idType = meta.IdentifierType.ReturnedClass;
            object id;
            // The string id is converted to the mapped identifier type, for example "42" to 42 for
            // an int id. An id that doesn't parse leaves the record untouched.
            try { id = idType == typeof(Guid) ? Guid.Parse(entityId) : Convert.ChangeType(entityId, idType); }
            catch (FormatException) { return; }
            // An HQL bulk update goes straight to the database, so a copy of the record already
            // loaded in this session does not see the new value.
            session.CreateQuery("update " + meta.EntityName + " set " + property + " = :v where " + meta.IdentifierPropertyName + " = :id")
                .SetParameter("v", value).SetParameter("id", id).ExecuteUpdate();
        }

        #endregion

        #region 流程上下文

        public static Dictionary<string, string> Ctx(WfProcessInst p)
        {
            // A null or empty context reads as an empty map. The JSON must be a flat object of
            // string values.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(string.IsNullOrEmpty(p.Context) ? "{}" : p.Context);
        }

        public void AssionContextByProcId(string procId, string name, string value)
        {
            var p = Inst(procId);
            var c = Ctx(p);
            // A null value is stored as "", and Holds treats that the same as a missing name.
            c[name] = value ?? "";
            // The whole map is written back, so every name set on the instance is kept together in
            // this one column.
            p.Context = JsonConvert.SerializeObject(c);
            Session.Flush();
        }

        public void AssionContextForFlowByWItemId(string workItemId, string name, string value)
        {
            AssionContextByProcId(Item(workItemId).ProcessInst, name, value);
        }

        public string getContextByWorkItemId(string workItemId, string name)
        {
            string v;
            // A missing name also gives "", which can't be told apart from a stored empty value.
            return Ctx(Inst(Item(workItemId).ProcessInst)).TryGetValue(name, out v) ? v : "";
        }

        #endregion

        #region 工作项

        /// <summary>The form of the item's activity, with the ids it needs, and the ways on from it.</summary>
        public void GetWfAppList(Guid userId, string workItemId, string appId, ref IList<WfApplicationData> apps, ref IList<WfOperationData> operations)
        {
            var w = Item(workItemId);
            var p = Inst(w.ProcessInst);
            var def = Def(p);
            var act = def.Activity(w.ActDefId);
            // With no activity or no form, neither list gets anything, not even the operations.
            if (act == null || string.IsNullOrEmpty(act.Form)) return;
            // Example: a form "~/Doc/Edit" gives "~/Doc/Edit?KeyValue=…&workItemId=…", and a form
            // that already holds "?" gets "&" instead. The last value is the item's status code.
            string url = act.Form + (act.Form.Contains("?") ? "&" : "?") + "KeyValue=" + p.Entity + "&workItemId=" + w.WorkItemId + "&procInstId=" + p.ProcInstId
                + "&entityTypeId=" + p.EntityType + "&actDefId=" + w.ActDefId + "&procActId=" + w.ActInstId + "&workItemStatus=" + w.EntityWorkItemStatusCode.EntityWorkItemStatusCode;
            // appUrl is the same URL with a leading "~" removed.
            apps.Add(new WfApplicationData { AppId = act.Id, Url = url, appUrl = url.StartsWith("~") ? url.Substring(1) : url });
            // Every transition out of the activity is listed whatever its condition, and the
            // condition is passed along for the caller to show or check.
            foreach (var t in def.Transitions.Where(t => t.From == act.Id))
            {
                var to = def.Activity(t.To);
                // A target that the definition lacks is shown by its id.
                operations.Add(new WfOperationData { ToActDefId = t.To, Name = to == null ? t.To : to.Name, Condition = t.Condition });
            }
        }

        /// <summary>The users who may perform the activity of an activity instance: [{UserId, UserName}].</summary>
        public ArrayList findActerListForFlowActivity(string procActId)
        {
            // The earliest item of the activity instance is read only to learn which activity it
            // belongs to.
            var w = Session.CreateQuery("from TEntityWorkItem w where w.ActInstId = :a order by w.StartTime").SetParameter("a", procActId ?? "")
                .SetMaxResults(1).List<TEntityWorkItem>().FirstOrDefault();
            if (w == null) throw new Exception("没有该活动实例: " + procActId);
            var p = Inst(w.ProcessInst);
            var list = new ArrayList();
            // Users come from the activity's current performer rule and the context, not from who
            // holds items now, and Performers throws when there are none.
            foreach (var u in Performers(p, Def(p).Activity(w.ActDefId)))
            {
                var user = Session.Get<TUser>(u);
                // A user id with no TUser row is still listed, with an empty name.
                list.Add(new { UserId = u, UserName = user == null ? "" : user.UserName });
            }
            return list;
        }

        /// <summary>Completes the item and routes the process on its context to the next activity's performers, or ends it.</summary>
        public void SubmitWorkItem(string userId, string entityId, string entityTypeId, string procInstId, string curActId, string workItemId, string appId)
        {
            var w = OpenItem(workItemId);
            var p = Inst(w.ProcessInst);
            // Completing with dropOthers deletes the other running items of this activity
            // instance, so the first performer to submit decides for all of them.
            Complete(w, true);
            // Open add-signed items hold the routing back, and the last add-signer's submission
            // does the routing instead.
            if (!Open(w.ActInstId, Running, AddSigned).Any()) GoOn(p, w, null);
            Session.Flush();
        }

        /// <summary>Completes the item and sends the next activity to the users chosen (comma-separated ids).</summary>
        public void WF_NextItem(string userId, string workItemId, string operators, string appId)
        {
            var w = OpenItem(workItemId);
            var p = Inst(w.ProcessInst);
            Complete(w, true);
            // The chosen users replace the performer rule of the next activity, but which activity
            // comes next still depends on the transition conditions. Open add-signed items are not
            // checked here.
            GoOn(p, w, Users(operators.Split(',')));
            Session.Flush();
        }

        /// <summary>
        /// Reading and helping items join the same activity instance. The routing check counts only
        /// running and add-signed items, and Complete drops only running ones, so these stay open
        /// after the activity moves on.
        /// </summary>
        public void WF_ReadWorkItem(string userId, string workItemId, string[] users) { Share(workItemId, users, Reading); }

        public void WF_HelpWorkItem(string userId, string workItemId, string[] users) { Share(workItemId, users, Helping); }

        /// <summary>Added signers: the activity goes on only when they and the item's performer have all submitted.</summary>
        public void WF_AddSignItem(string userId, string workItemId, string[] users) { Share(workItemId, users, AddSigned); }

        public void WF_Help_SubmitWorkItem(string userId, string workItemId, string appId)
        {
            // This only closes the helper's item and never routes the process.
            ChangWorkItemState(workItemId, Completed);
        }

        public void WF_ADDSIGN_SubmitWorkItem(string userId, string workItemId, string appId)
        {
            var w = OpenItem(workItemId);
            // Other items of the activity are kept, because dropOthers is false.
            Complete(w, false);
            // The main item is the one whose WorkItemId equals the ActInstId, which is the first
            // item created for the activity instance, and it must already be completed.
            var main = Session.CreateQuery("from TEntityWorkItem w where w.ActInstId = :a and w.WorkItemId = :a and w.EntityWorkItemStatusCode.id = :c")
                .SetParameter("a", w.ActInstId).SetParameter("c", Completed).List<TEntityWorkItem>().FirstOrDefault();
            // If the performer submits first, SubmitWorkItem skips routing while add-signers are
            // open, and the last add-signer routes from the main item here. If the add-signers
            // finish first, main is not yet completed, and the performer's later SubmitWorkItem
            // does the routing.
            if (main != null && !Open(w.ActInstId, Running, AddSigned).Any()) GoOn(Inst(w.ProcessInst), main, null);
            Session.Flush();
        }

        /// <summary>转签: the item goes to other users at the same activity.</summary>
        public void WF_SignToItem(string userId, string workItemId, string[] users, string appId)
        {
            var w = OpenItem(workItemId);
            var p = Inst(w.ProcessInst);
            // The users are parsed before the item is closed, so an empty or invalid list throws
            // with the item still open.
            var to = Users(users);
            Complete(w, false);
            // The new items keep the activity instance and point back to the item handed over. The
            // other performers' items stay open.
            CreateItems(p, Def(p).Activity(w.ActDefId), to, Running, w.WorkItemId, w.ActInstId);
            Session.Flush();
        }

        public void ChangWorkItemState(string workItemId, string state)
        {
            var w = Item(workItemId);
            // The code is not checked against the known states.
            w.EntityWorkItemStatusCode = Status(state);
            // A closed state stamps EndTime, and reopening with an open state clears it.
            w.EndTime = state.StartsWith("closed") ? (DateTime?)DateTime.Now : null;
            Session.Flush();
        }

        /// <summary>
        /// Returns the process to an earlier activity (the one the item came from when none is named): the item is
        /// completed, the others open at its activity are dropped, and the target activity gets work items for
        /// the users who did it before (or its performers).
        /// </summary>
        public void backWorkItemToBackAct(string workItemId, string userId, string targetActDefId)
        {
            var w = OpenItem(workItemId);
            var p = Inst(w.ProcessInst);
            var def = Def(p);
            var from = string.IsNullOrEmpty(w.FromWorkItemId) ? null : Item(w.FromWorkItemId);
            // BackTo throws when no target is named and the item has no previous item, and when
            // the target is missing or an end activity. That happens before anything is changed.
            var target = def.BackTo(targetActDefId, from == null ? null : from.ActDefId);
            Complete(w, true);
            // Complete has already deleted the other running items, and this also drops pending
            // add-signed items, so the activity instance being left keeps no open items of either
            // kind.
            foreach (var o in Open(w.ActInstId, AddSigned)) Session.Delete(o);
            // Completed items of the target activity, newest first, so the first one belongs to
            // its latest activity instance.
            var before = Session.CreateQuery("from TEntityWorkItem w where w.ProcessInst = :p and w.ActDefId = :a and w.EntityWorkItemStatusCode.id = :c order by w.StartTime desc")
                .SetParameter("p", w.ProcessInst).SetParameter("a", target.Id).SetParameter("c", Completed).List<TEntityWorkItem>();
            // Only the items of that latest instance are kept.
            var inst = before.Count == 0 ? new List<TEntityWorkItem>() : before.Where(b => b.ActInstId == before[0].ActInstId).ToList();
            // Items that came from another item of the same instance, such as those shared or
            // signed over inside it, are left out. Example: items 10 (from 7) and 12 (from 10)
            // leave only item 10's user.
            var users = inst.Where(b => inst.All(o => o.WorkItemId != b.FromWorkItemId)).Select(b => b.OpePerson).Distinct().ToList();
            // When the target was never completed, its performer rule decides. The new items start
            // a new activity instance that comes from the returned item.
            CreateItems(p, target, users.Count > 0 ? users : Performers(p, target), Running, w.WorkItemId, null);
            Session.Flush();
        }

        /// <summary>Aborts the whole process: it and its open items end as closed.terminated.</summary>
        public void TerminalProcessByWorkItemId(string userId, string workItemId)
        {
            // Item is used rather than OpenItem, so a closed item can also terminate its process.
            var w = Item(workItemId);
            Terminate(Session, Inst(w.ProcessInst));
        }

        public static void Terminate(ISession session, WfProcessInst p)
        {
            p.State = Terminated;
            p.EndTime = DateTime.Now;
            var terminated = session.Get<TEntityWorkItemStatus>(Terminated);
            // "open%" also catches reading, helping and add-signed items. ProcessInst holds the
            // instance's int id as a string.
            foreach (var o in session.CreateQuery("from TEntityWorkItem w where w.ProcessInst = :p and w.EntityWorkItemStatusCode.id like 'open%'")
                .SetParameter("p", p.ProcInstId.ToString()).List<TEntityWorkItem>())
            {
                o.EntityWorkItemStatusCode = terminated;
                o.EndTime = DateTime.Now;
            }
            session.Flush();
        }

        #endregion

        #region 内部

        WfProcessInst Inst(string procInstId)
        {
            int id;
            // A non-numeric id and an unknown id both end in the same exception.
            var p = int.TryParse((procInstId ?? "").Trim(), out id) ? Get(id) : null;
            if (p == null) throw new Exception("没有该流程实例: " + procInstId);
            return p;
        }

        WfProcessDef Def(WfProcessInst p)
        {
            // The file is read again on every call, so edits to a definition apply to instances
            // that are already running.
            var def = WfProcessDef.Load(p.ProcessDefCode);
            if (def == null) throw new Exception("没有流程定义: " + p.ProcessDefCode);
            return def;
        }

        TEntityWorkItem Item(string workItemId)
        {
            // WorkItemId is a string column, and the given id is trimmed before matching.
            var w = Session.CreateQuery("from TEntityWorkItem w where w.WorkItemId = :w").SetParameter("w", (workItemId ?? "").Trim())
                .List<TEntityWorkItem>().FirstOrDefault();
            if (w == null) throw new Exception("没有该工作项: " + workItemId);
            return w;
        }

        TEntityWorkItem OpenItem(string workItemId)
        {
            var w = Item(workItemId);
            // "open" covers running, reading, helping and add-signed items.
            if (!w.EntityWorkItemStatusCode.EntityWorkItemStatusCode.StartsWith("open")) throw new Exception("该工作项已经办理");
            return w;
        }

        TEntityWorkItemStatus Status(string code)
        {
            // The status code is the primary key of TEntityWorkItemStatus.
            return Session.Get<TEntityWorkItemStatus>(code);
        }

        IList<TEntityWorkItem> Open(string actInstId, params string[] states)
        {
            // SetParameterList expands the states into the in list.
            return Session.CreateQuery("from TEntityWorkItem w where w.ActInstId = :a and w.EntityWorkItemStatusCode.id in (:s)")
                .SetParameter("a", actInstId).SetParameterList("s", states).List<TEntityWorkItem>();
        }

        static List<Guid> Users(IEnumerable<string> ids)
        {
            var users = new List<Guid>();
            foreach (var s in ids ?? new string[0])
            {
                Guid g;
                // Ids that don't parse are skipped, and duplicates are kept once: ["g1", " ",
                // "g1"] gives [g1].
                if (Guid.TryParse((s ?? "").Trim(), out g) && !users.Contains(g)) users.Add(g);
            }
            // An empty result throws, so callers never create items for nobody.
            if (users.Count == 0) throw new Exception("请选择办理人");
            return users;
        }

        /// <summary>The users an activity's performer rule names for this process.</summary>
        List<Guid> Performers(WfProcessInst p, WfActivityDef act)
        {
            var ctx = Ctx(p);
            var users = new List<Guid>();
            // Example: "starter;role:<guid>" gives the starter plus that role's members, and rules
            // of any other kind are ignored.
            foreach (var rule in act.Performer.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = rule.Trim().Split(new[] { ':' }, 2);
                string kind = kv[0], arg = kv.Length > 1 ? kv[1].Trim() : "";
                Guid g;
                if (kind == "starter") users.Add(p.Starter);
                else if (kind == "user" && Guid.TryParse(arg, out g)) users.Add(g);
                else if (kind == "role" && Guid.TryParse(arg, out g))
                    users.AddRange(Session.CreateQuery("select m.TUser_Fk.id from TRoleUserMap m where m.TRole_Fk.id = :r and (m.DelFlag is null or m.DelFlag = false)")
                        .SetParameter("r", g).List<Guid>());
                else if (kind == "context")
                {
                    string v;
                    if (ctx.TryGetValue(arg, out v))
                        foreach (var s in v.Split(',')) if (Guid.TryParse(s.Trim(), out g)) users.Add(g);
                }
            }
            // Guid.Empty is removed and duplicates are merged before the empty check below.
            users = users.Where(u => u != Guid.Empty).Distinct().ToList();
            if (users.Count == 0) throw new Exception("获取不到满足该节点定义的执行人{" + act.Id + "}");
            return users;
        }

        /// <summary>Closes the item; a normal item also drops the other performers' open items of its activity.</summary>
        void Complete(TEntityWorkItem w, bool dropOthers)
        {
            w.EntityWorkItemStatusCode = Status(Completed);
            w.EndTime = DateTime.Now;
            // Only running items are deleted, and o != w keeps the item being completed.
            if (dropOthers) foreach (var o in Open(w.ActInstId, Running)) if (o != w) Session.Delete(o);
            Session.Flush();
        }

        /// <summary>Routes on from a completed item: the next activity's items (for the chosen users or its performers), or the end.</summary>
        void GoOn(WfProcessInst p, TEntityWorkItem done, List<Guid> chosen)
        {
            // Next takes the first transition whose condition holds on the current context, and
            // gives null when none holds or the target is an end activity.
            var next = Def(p).Next(done.ActDefId, Ctx(p));
            if (next == null)
            {
                p.State = Completed;
                p.EndTime = DateTime.Now;
                // Completion also sets IsFlowEnd on the business record when its type maps to a
                // class with that property.
                SetBusinessFlag(Session, p.EntityType, p.Entity, "IsFlowEnd", true);
                return;
            }
            // The new items start a new activity instance linked to the completed item.
            CreateItems(p, next, chosen ?? Performers(p, next), Running, done.WorkItemId, null);
        }

        void Share(string workItemId, string[] users, string state)
        {
            var w = OpenItem(workItemId);
            var p = Inst(w.ProcessInst);
            // Shared items get the given state, stay in the same activity instance and point back
            // to the item shared.
            CreateItems(p, Def(p).Activity(w.ActDefId), Users(users), state, w.WorkItemId, w.ActInstId);
            Session.Flush();
        }

        /// <summary>Work item ids are numbered max + 1: one request at a time.</summary>
        static readonly object ItemIds = new object();

        /// <summary>One work item per user at the activity; a new activity instance (numbered as its first item) unless one is given.</summary>
        void CreateItems(WfProcessInst p, WfActivityDef act, IList<Guid> users, string state, string fromWorkItemId, string actInstId)
        {
            lock (ItemIds)
            {
                // This is native SQL with a MySQL-style cast, so ids compare as numbers. Example:
                // a maximum of 41 gives 42, three users get 42, 43 and 44, and a new activity
                // instance is numbered "42".
                int next = Convert.ToInt32(Session.CreateSQLQuery("select coalesce(max(cast(WorkItemId as signed)), 0) + 1 from TEntityWorkItem").UniqueResult());
                // p.EntityType must hold a Guid, or Guid.Parse throws.
                var type = Session.Get<TEntityType>(Guid.Parse(p.EntityType));
                var status = Status(state);
                actInstId = actInstId ?? next.ToString();
                foreach (var u in users)
                {
                    Session.Save(new TEntityWorkItem
                    {
                        id = Guid.NewGuid(),
                        WorkItemId = (next++).ToString(),
                        ActDefId = act.Id,
                        ActInstId = actInstId,
                        FromWorkItemId = fromWorkItemId,
                        ProcessInst = p.ProcInstId.ToString(),
                        Entity = p.Entity,
                        EntityType = type,
                        EntityWorkItemStatusCode = status,
                        OpePerson = u,
                        Role = p.StarterRole.ToString(),
                        WorkItemCaption = p.Title + "-" + act.Name,
                        StartTime = DateTime.Now,
                        Version = "1",
                        IsValid = true
                    });
                }
                // The flush happens inside the lock, so the next caller's maximum already counts
                // these rows.
                Session.Flush();
            }
        }

        #endregion
    }
}
