/*
 * Serves incoming documents in two ways: a paged list tied to the user through the Sys_Creater
 * column and the entity type, and a lookup by key that hands the id straight to the inherited Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOADOC_RecFileBll : IBaseBll<OADOC_RecFile>
    {
        IList<OADOC_RecFile> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords);
        OADOC_RecFile FindEntityByLoad(Guid id);
    }

    public class OADOC_RecFileBll : BaseBll<OADOC_RecFile>, IOADOC_RecFileBll
    {
        /// <summary>The incoming documents with the keywords that the user registered or has a work item of.</summary>
        public IList<OADOC_RecFile> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords)
        {
            return FindRelativeTo(ref jqgridparam, "Sys_Creater", userId, entityTypeOid, keywords);
        }

        /// <summary>
        /// Adds no logic of its own; the result, including what happens for an unknown id, is
        /// whatever Get returns.
        /// </summary>
        public OADOC_RecFile FindEntityByLoad(Guid id)
        {
            return Get(id);
        }
    }
}
