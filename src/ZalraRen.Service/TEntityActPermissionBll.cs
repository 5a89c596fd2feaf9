/*
 * Manages activity permissions: a grid query that ANDs up to three foreign-key filters onto the
 * keyword filter, and a bulk delete of every permission tied to one workflow action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityActPermissionBll : IBaseBll<TEntityActPermission>
    {
        IList<TEntityActPermission> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tEntityType_Fk, string tActModel_Fk, string tEntityActivity_Fk);
        void ClearDataByFlowAction(string flowActionID);
    }

    public class TEntityActPermissionBll : BaseBll<TEntityActPermission>, ITEntityActPermissionBll
    {
        /// <summary>The permissions of an entity type, an action model and/or an activity (each when given), with the keywords.</summary>
        public IList<TEntityActPermission> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tEntityType_Fk, string tActModel_Fk, string tEntityActivity_Fk)
        {
            var f = KeyWords(keywords);
            // Each key given adds one more AND condition, each parsed as a GUID; with none given
            // only the keyword filter applies.
            if (!string.IsNullOrEmpty(tEntityType_Fk)) f.And("x.TEntityType_Fk.id = :type", "type", Guid.Parse(tEntityType_Fk));
            if (!string.IsNullOrEmpty(tActModel_Fk)) f.And("x.TActModel_Fk.id = :model", "model", Guid.Parse(tActModel_Fk));
            if (!string.IsNullOrEmpty(tEntityActivity_Fk)) f.And("x.TEntityActivity_Fk.id = :act", "act", Guid.Parse(tEntityActivity_Fk));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>Deletes the permissions given to a workflow action.</summary>
        public void ClearDataByFlowAction(string flowActionID)
        {
            // The empty order string leaves the rows in no particular order; each matching row is
            // deleted through the session.
            foreach (var e in FindListByPropertyHql(new[] { "FlowActionID" }, new[] { flowActionID }, new[] { "=" }, ""))
                Session.Delete(e);
            // Flush writes the deletes now; with no matching rows nothing is deleted.
            Session.Flush();
        }
    }
}
