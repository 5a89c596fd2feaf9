using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOADOC_SendFileBll : IBaseBll<OADOC_SendFile>
    {
        IList<OADOC_SendFile> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords);
    }

    public class OADOC_SendFileBll : BaseBll<OADOC_SendFile>, IOADOC_SendFileBll
    {
        /// <summary>The outgoing documents with the keywords that the user drafted or has a work item of.</summary>
        public IList<OADOC_SendFile> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords)
        {
            return FindRelativeTo(ref jqgridparam, "Sys_Creater", userId, entityTypeOid, keywords);
        }
    }
}
