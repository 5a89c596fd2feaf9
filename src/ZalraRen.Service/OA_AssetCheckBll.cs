using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_AssetCheckBll : IBaseBll<OA_AssetCheck>
    {
        IList<OA_AssetCheck> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords);
    }

    public class OA_AssetCheckBll : BaseBll<OA_AssetCheck>, IOA_AssetCheckBll
    {
        /// <summary>The asset acceptances with the keywords that the user made or has a work item of.</summary>
        public IList<OA_AssetCheck> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords)
        {
            return FindRelativeTo(ref jqgridparam, "Sys_Creater", userId, entityTypeOid, keywords);
        }
    }
}
