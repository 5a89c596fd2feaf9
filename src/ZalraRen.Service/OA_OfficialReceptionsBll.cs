using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_OfficialReceptionsBll : IBaseBll<OA_OfficialReceptions>
    {
        IList<OA_OfficialReceptions> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords);
    }

    public class OA_OfficialReceptionsBll : BaseBll<OA_OfficialReceptions>, IOA_OfficialReceptionsBll
    {
        /// <summary>The reception requests with the keywords that the user made or has a work item of.</summary>
        public IList<OA_OfficialReceptions> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords)
        {
            return FindRelativeTo(ref jqgridparam, "Sys_Creater", userId, entityTypeOid, keywords);
        }
    }
}
