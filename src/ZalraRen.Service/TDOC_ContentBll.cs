/*
 * Fetches the document bodies that belong to one business record, ordered by creation time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDOC_ContentBll : IBaseBll<TDOC_Content>
    {
        IList<TDOC_Content> GetEntityByBusinessOID(Guid BusinessOID);
    }

    public class TDOC_ContentBll : BaseBll<TDOC_Content>, ITDOC_ContentBll
    {
        /// <summary>The document bodies of a business record.</summary>
        public IList<TDOC_Content> GetEntityByBusinessOID(Guid BusinessOID)
        {
            // The Guid is compared in its string form and the rows are ordered by Sys_CreateTime.
            return FindListByPropertyHql(new[] { "BusinessOID" }, new[] { BusinessOID.ToString() }, new[] { "=" }, "Sys_CreateTime");
        }
    }
}
