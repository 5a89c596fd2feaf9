using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityWorkItemBll : IBaseBll<TEntityWorkItem>
    {
        IList<TWorkItemList> getMyWorkItemLists(Guid userOID, string project, string subProject, string speciality, string keyWords, string orderField, string systemFlag);
        IList<FinishWorkList> getMyFinishedWorkList(string userOID, string keyWords, string orderField);
    }

    public class TEntityWorkItemBll : BaseBll<TEntityWorkItem>, ITEntityWorkItemBll
    {
        /// <summary>The user's open work items (status open.*), newest first.</summary>
        public IList<TWorkItemList> getMyWorkItemLists(Guid userOID, string project, string subProject, string speciality, string keyWords, string orderField, string systemFlag)
        {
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

        IList<TEntityWorkItem> MyWorkItems(Guid userOID, string status, string keyWords)
        {
            return Session.CreateQuery("from TEntityWorkItem w where w.OpePerson = :user and w.EntityWorkItemStatusCode.id like :status " +
                "and (:kw = '' or w.WorkItemCaption like :kwlike) order by w.StartTime desc")
                .SetParameter("user", userOID).SetParameter("status", status)
                .SetParameter("kw", keyWords ?? "").SetParameter("kwlike", "%" + keyWords + "%").List<TEntityWorkItem>();
        }

        string UserName(Guid user)
        {
            var u = Session.Get<TUser>(user);
            return u == null ? "" : u.UserName;
        }
    }
}
