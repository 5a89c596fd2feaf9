/*
 * Finds the document numbering schemes an organization may use, whether it owns them or they are
 * shared with it, ordered by Title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDOCNOInitBll : IBaseBll<TDOCNOInit>
    {
        IList<TDOCNOInit> GetDocListByOrgAndUserId(Guid orgId);
    }

    public class TDOCNOInitBll : BaseBll<TDOCNOInit>, ITDOCNOInitBll
    {
        /// <summary>The numbering schemes of an organization (SYS_ORG) or shared with it (ShareDeptID lists it).</summary>
        public IList<TDOCNOInit> GetDocListByOrgAndUserId(Guid orgId)
        {
            // SYS_ORG is compared with the id's string form, while ShareDeptID is searched as text
            // containing the id, so a scheme listing several ids there matches any of them.
            return Session.CreateQuery("from TDOCNOInit x where x.SYS_ORG = :org or x.ShareDeptID like :shared order by x.Title")
                .SetParameter("org", orgId.ToString()).SetParameter("shared", "%" + orgId + "%").List<TDOCNOInit>();
        }
    }
}
