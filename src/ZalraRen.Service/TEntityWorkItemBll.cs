/*
 * Serves a user's workflow work-item lists and the housekeeping on process instances. The open and
 * finished lists both come from MyWorkItems, differing only in the status prefix, and are shaped
 * into display rows. Process lookups go through WorkFlow.StartedOf; ProcessOf picks a process by
 * numeric id or else the record's first started one, and the rollback and clear operations finish
 * in ResetBusiness, which sets the record's StartFlowFlag and IsFlowEnd to false. The operations
 * that return a string report their outcome as a message instead of throwing for the expected
 * failures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityWorkItemBll : IBaseBll<TEntityWorkItem>
    {
        IList<TWorkItemList> getMyWorkItemLists(Guid userOID, string project, string subProject, string speciality, string keyWords, string orderField, string systemFlag);
        IList<FinishWorkList> getMyFinishedWorkList(string userOID, string keyWords, string orderField);
        IList<TEntityWorkItem> FindByProperty(string[] propertyNames, string[] values, string orderBy);
        IList<TEntityWorkItem> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string entityType, string activity, string entityWorkItemStatusCode);
        IList<TEntityWorkItem> getEntityWorkItemList(ref JqGridParam jqgridparam, string keywords, string entityType);
        DataSet GetProcessInstByObjInstance(string entityId);
        DataSet GetFlowEntityIdAndTypeByObjInstance(string entityId);
        string RetrieveWorkItem(string workItemId);
        string setLimitTime(string entityId, string workItemId, string limitTime);
        string RollBackBusinessData(string userId, string procInstId, string entityId);
        string ClearBusiData(string userId, string procInstId, string entityId);
    }

    public class TEntityWorkItemBll : BaseBll<TEntityWorkItem>, ITEntityWorkItemBll
    {
        /// <summary>The user's open work items (status open.*), newest first.</summary>
        public IList<TWorkItemList> getMyWorkItemLists(Guid userOID, string project, string subProject, string speciality, string keyWords, string orderField, string systemFlag)
        {
            // The open.% pattern matches every status id starting with open.; each row costs one
            // user lookup for OpeName.
            return MyWorkItems(userOID, "open.%", keyWords).Select(w => new TWorkItemList
            {
                workItemId = w.WorkItemId,
                ObjName = w.WorkItemCaption,
                OpeName = UserName(w.OpePerson),
                EntityTypeName = w.EntityType == null ? "" : w.EntityType.EntityTypeName,
                CTime = w.StartTime.ToString()
            }).ToList();
        }

        /// <summary>The user's finished work items (status closed.*), newest first.</summary>
        public IList<FinishWorkList> getMyFinishedWorkList(string userOID, string keyWords, string orderField)
        {
            // userOID arrives as text here and is parsed, so a non-GUID throws; closed.% selects
            // finished items, and ETime is taken from EndTime.
            return MyWorkItems(Guid.Parse(userOID), "closed.%", keyWords).Select(w => new FinishWorkList
            {
                workItemId = w.WorkItemId,
                ObjName = w.WorkItemCaption,
                OpeName = UserName(w.OpePerson),
                EntityTypeName = w.EntityType == null ? "" : w.EntityType.EntityTypeName,
                CTime = w.StartTime.ToString(),
                ETime = w.EndTime.ToString()
            }).ToList();
        }

        /// <summary>The items whose properties equal the values (a reference by its id).</summary>
        public IList<TEntityWorkItem> FindByProperty(string[] propertyNames, string[] values, string orderBy)
        {
            // Builds one "=" per property name so the three arrays stay aligned; two names with
            // two values compare both for equality.
            return FindListByPropertyHql(propertyNames, values, propertyNames.Select(n => "=").ToArray(), orderBy);
        }

        /// <summary>
        /// Each non-empty key adds an AND condition; entity type and activity are parsed as GUIDs,
        /// while the status key is compared as a string.
        /// </summary>
        public IList<TEntityWorkItem> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string entityType, string activity, string entityWorkItemStatusCode)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(entityType)) f.And("x.EntityType.id = :et", "et", Guid.Parse(entityType));
            if (!string.IsNullOrEmpty(activity)) f.And("x.Activity.id = :act", "act", Guid.Parse(activity));
            if (!string.IsNullOrEmpty(entityWorkItemStatusCode)) f.And("x.EntityWorkItemStatusCode.id = :st", "st", entityWorkItemStatusCode);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>All work items of an entity type (all when none is given), paged.</summary>
        public IList<TEntityWorkItem> getEntityWorkItemList(ref JqGridParam jqgridparam, string keywords, string entityType)
        {
            // Passes no activity and no status, leaving only the entity type and keyword filters.
            return FindListByForeignKeys(ref jqgridparam, keywords, entityType, null, null);
        }

        /// <summary>The record's started processes, newest first: column FlowInstanceId (no row: not started).</summary>
        public DataSet GetProcessInstByObjInstance(string entityId)
        {
            // A one-table DataSet; FlowInstanceId is typed int, the other two columns are strings.
            var t = new DataTable();
            t.Columns.Add("FlowInstanceId", typeof(int));
            t.Columns.Add("ProcessDefCode");
            t.Columns.Add("State");
            // One row per started process in the order StartedOf yields them; an empty table means
            // the record has no started process.
            foreach (var p in WorkFlow.StartedOf(Session, entityId)) t.Rows.Add(p.ProcInstId, p.ProcessDefCode, p.State);
            var ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        /// <summary>The record, its entity type and its newest process: columns Entity, EntityType, ProcessInst.</summary>
        public DataSet GetFlowEntityIdAndTypeByObjInstance(string entityId)
        {
            var t = new DataTable();
            t.Columns.Add("Entity");
            t.Columns.Add("EntityType");
            t.Columns.Add("ProcessInst");
            // ProcInstId is written as text here, unlike the int column of
            // GetProcessInstByObjInstance.
            foreach (var p in WorkFlow.StartedOf(Session, entityId)) t.Rows.Add(p.Entity, p.EntityType, p.ProcInstId.ToString());
            var ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        /// <summary>取回: takes back a submitted item while the items it was sent on to are all still untouched; "" or why not.</summary>
        public string RetrieveWorkItem(string workItemId)
        {
            // Looks the item up by WorkItemId rather than primary key; null becomes "" so the
            // query still binds and simply finds nothing.
            var w = Session.CreateQuery("from TEntityWorkItem w where w.WorkItemId = :w").SetParameter("w", workItemId ?? "").List<TEntityWorkItem>().FirstOrDefault();
            if (w == null) return "没有该工作项";
            // Only an item whose status is completed can be taken back.
            if (w.EntityWorkItemStatusCode.EntityWorkItemStatusCode != WorkFlow.Completed) return "该工作项尚未办理，无需取回";
            // Follow-on items are those created from this one in a different activity instance;
            // items of the same instance are left out.
            var sent = Session.CreateQuery("from TEntityWorkItem w where w.FromWorkItemId = :w and w.ActInstId <> :a")
                .SetParameter("w", w.WorkItemId).SetParameter("a", w.ActInstId).List<TEntityWorkItem>();
            if (sent.Count == 0) return "没有可取回的后续工作项";
            // If any follow-on item has left the running state, taking back is refused and nothing
            // is changed.
            if (sent.Any(s => s.EntityWorkItemStatusCode.EntityWorkItemStatusCode != WorkFlow.Running)) return "后续环节已经办理，不能取回";
            var insts = sent.Select(s => s.ActInstId).Distinct().ToList();
            // Deletes every item of the follow-on activity instances, so items in those instances
            // not sent from this one are removed as well.
            foreach (var s in Session.CreateQuery("from TEntityWorkItem w where w.ActInstId in (:a)").SetParameterList("a", insts).List<TEntityWorkItem>()) Session.Delete(s);
            // The item reopens as running and loses its end time; the Flush below writes these
            // changes together with the deletes.
            w.EntityWorkItemStatusCode = Session.Get<TEntityWorkItemStatus>(WorkFlow.Running);
            w.EndTime = null;
            Session.Flush();
            return "";
        }

        /// <summary>Sets the deadline of a work item (of that record when one is given); "" or why not.</summary>
        public string setLimitTime(string entityId, string workItemId, string limitTime)
        {
            DateTime limit;
            // An unparsable limit is refused before any lookup takes place.
            if (!DateTime.TryParse(limitTime, out limit)) return "时限格式不正确";
            // A null workItemId becomes "" and so matches nothing; a given entityId must equal the
            // item's Entity exactly, and every match gets the new deadline.
            var items = FindByProperty(new[] { TEntityWorkItem.PropertyNameWorkItemId }, new[] { workItemId ?? "" }, "")
                .Where(w => string.IsNullOrEmpty(entityId) || w.Entity == entityId).ToList();
            if (items.Count == 0) return "没有该工作项";
            foreach (var w in items) w.LimitDate = limit;
            Session.Flush();
            return "";
        }

        /// <summary>Resets the record to not started: its process is aborted (history kept) and StartFlowFlag / IsFlowEnd cleared.</summary>
        public string RollBackBusinessData(string userId, string procInstId, string entityId)
        {
            // A numeric procInstId takes precedence over entityId when resolving the process.
            var p = ProcessOf(procInstId, entityId);
            if (p == null) return "没有该流程实例";
            // The process is terminated but its row stays, unlike ClearBusiData, which deletes it.
            WorkFlow.Terminate(Session, p);
            ResetBusiness(p);
            return "业务数据已重置";
        }

        /// <summary>Deletes the process, its work items and opinions, and resets the record to not started.</summary>
        public string ClearBusiData(string userId, string procInstId, string entityId)
        {
            var p = ProcessOf(procInstId, entityId);
            if (p == null) return "没有该流程实例";
            // Work items store the process id as text, so it is converted here, while opinions are
            // matched on the number itself.
            string id = p.ProcInstId.ToString();
            foreach (var w in Session.CreateQuery("from TEntityWorkItem w where w.ProcessInst = :p").SetParameter("p", id).List<TEntityWorkItem>()) Session.Delete(w);
            foreach (var o in Session.CreateQuery("from TEntityWorkItemOpinion o where o.proceIntId = :p").SetParameter("p", p.ProcInstId).List<TEntityWorkItemOpinion>()) Session.Delete(o);
            Session.Delete(p);
            // Items and opinions are deleted before the process itself, and Flush writes all the
            // deletes before the flags are reset.
            Session.Flush();
            // p is already deleted, but its EntityType and Entity are still readable in memory,
            // which is all ResetBusiness uses.
            ResetBusiness(p);
            return "流程数据已清除";
        }

        /// <summary>
        /// A procInstId that parses as an int after trimming (" 12 " gives 12) is loaded by id,
        /// null if absent; otherwise the record's first started process is used, null when it has
        /// none.
        /// </summary>
        WfProcessInst ProcessOf(string procInstId, string entityId)
        {
            int id;
            if (int.TryParse((procInstId ?? "").Trim(), out id)) return Session.Get<WfProcessInst>(id);
            return WorkFlow.StartedOf(Session, entityId).FirstOrDefault();
        }

        void ResetBusiness(WfProcessInst p)
        {
            // Both flags of the business record are set to false through WorkFlow, addressed by
            // the process's entity type and entity id.
            WorkFlow.SetBusinessFlag(Session, p.EntityType, p.Entity, "StartFlowFlag", false);
            WorkFlow.SetBusinessFlag(Session, p.EntityType, p.Entity, "IsFlowEnd", false);
        }

        IList<TEntityWorkItem> MyWorkItems(Guid userOID, string status, string keyWords)
        {
            // The like on status makes "open.%" a prefix match; :kw = '' lets a null or empty
            // keyword skip the caption test, otherwise the caption must contain it.
            return Session.CreateQuery("from TEntityWorkItem w where w.OpePerson = :user and w.EntityWorkItemStatusCode.id like :status " +
                "and (:kw = '' or w.WorkItemCaption like :kwlike) order by w.StartTime desc")
                .SetParameter("user", userOID).SetParameter("status", status)
                .SetParameter("kw", keyWords ?? "").SetParameter("kwlike", "%" + keyWords + "%").List<TEntityWorkItem>();
        }

        string UserName(Guid user)
        {
            // A missing user gives an empty name rather than an error.
            var u = Session.Get<TUser>(user);
            return u == null ? "" : u.UserName;
        }
    }
}
