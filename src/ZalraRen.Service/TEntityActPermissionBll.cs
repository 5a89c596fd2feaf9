using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityActPermissionBll : IBaseBll<TEntityActPermission>
    {
        void ClearDataByFlowAction(string flowActionId);
    }

    public class TEntityActPermissionBll : BaseBll<TEntityActPermission>, ITEntityActPermissionBll
    {
        /// <summary>Deletes the actions bound to a flow activity (FlowActionID) before they are bound anew.</summary>
        public void ClearDataByFlowAction(string flowActionId)
        {
            foreach (var e in Session.CreateQuery("from TEntityActPermission x where x.FlowActionID = :f").SetParameter("f", flowActionId ?? "").List<TEntityActPermission>())
                Session.Delete(e);
            Session.Flush();
        }
    }
}
