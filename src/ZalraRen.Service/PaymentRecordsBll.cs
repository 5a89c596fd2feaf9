/*
 * Builds paged grid queries over payment orders. Each query starts from the Orders filter
 * (keywords, creation date range, finished flag) and may narrow it by the dues plans the orders
 * pay, matching an order's ToBusiness against a plan's PPmdOID. The plan scope can be one party
 * branch, every branch of a company, or the branches of an organization's node tree looked up
 * through _ITOrganizeBll. Find then runs the filter with the grid's paging and sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPaymentRecordsBll : IBaseBll<PaymentRecords>
    {
        IList<PaymentRecords> FindListSelfJsonForGrid(JqGridParam jqgridparam, string beginDate, string endDate, string keywords);
        IList<PaymentRecords> FindListSelfJsonForGrid(JqGridParam jqgridparam, string beginDate, string endDate, string keywords, string orgID, string type);
        IList<PaymentRecords> FindListCompanyForGrid(JqGridParam jqgridparam, string beginDate, string endDate, string keywords, string orgID, string type, string organizeCode);
    }

    public class PaymentRecordsBll : BaseBll<PaymentRecords>, IPaymentRecordsBll
    {
        /// <summary>
        /// Must be assigned before FindListCompanyForGrid is called, since that method reads
        /// organizations through it.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary>The orders with the keywords, created between two dates, finished ("1") or not ("0") (each when given).</summary>
        Filter Orders(string beginDate, string endDate, string keywords, string type)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(beginDate)) f.And("x.Sys_CreateTime >= :begin", "begin", DateTime.Parse(beginDate));
            // The end day is inclusive: an endDate on day D becomes the bound "before midnight
            // starting D+1", so any time on D still matches, and any time part given in endDate is
            // dropped by Date.
            if (!string.IsNullOrEmpty(endDate)) f.And("x.Sys_CreateTime < :end", "end", DateTime.Parse(endDate).Date.AddDays(1));
            // Any other type, including null or empty, leaves the finished flag unfiltered; the
            // four-argument overload passes null, so it never filters on it.
            if (type == "1" || type == "0") f.And("x.IsFinish = :finished", "finished", type == "1");
            return f;
        }

        /// <summary>
        /// Orders filtered only by keywords and the creation date range, with no finished flag and
        /// no branch scope.
        /// </summary>
        public IList<PaymentRecords> FindListSelfJsonForGrid(JqGridParam jqgridparam, string beginDate, string endDate, string keywords)
        {
            return Find(ref jqgridparam, true, Orders(beginDate, endDate, keywords, null));
        }

        /// <summary>The orders paying the dues plans of one party branch (OrgID, when given).</summary>
        public IList<PaymentRecords> FindListSelfJsonForGrid(JqGridParam jqgridparam, string beginDate, string endDate, string keywords, string orgID, string type)
        {
            var f = Orders(beginDate, endDate, keywords, type);
            // ToBusiness holds the paid plan's PPmdOID, so this keeps orders whose plan belongs to
            // the branch; a non-GUID orgID throws from Guid.Parse.
            if (!string.IsNullOrEmpty(orgID)) f.And("x.ToBusiness in (select d.PPmdOID from PaymentPartyMembershipDues d where d.PartyBranch_FK = :org)", "org", Guid.Parse(orgID));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>
        /// The orders paying the dues plans of the branches of an organization: the whole company for the top party
        /// committee (code 1), else the organization and those below it.
        /// </summary>
        public IList<PaymentRecords> FindListCompanyForGrid(JqGridParam jqgridparam, string beginDate, string endDate, string keywords, string orgID, string type, string organizeCode)
        {
            var f = Orders(beginDate, endDate, keywords, type);
            // orgID must name an existing organization: both branches below read org's members.
            var org = _ITOrganizeBll.Get(orgID);
            // Code "1" widens the scope to every organization of the company; any other code,
            // including null, takes the node-tree branch.
            if (organizeCode == "1")
                f.And("x.ToBusiness in (select d.PPmdOID from PaymentPartyMembershipDues d where d.PartyBranch_FK in (select o.TOrganizeOID from TOrganize o where o.CompanyID = :company))", "company", org.CompanyID);
            else
            {
                var orgs = _ITOrganizeBll.GetTOrganizeChildNodeTree(org.TOrganizeOID).Select(o => o.TOrganizeOID).ToList();
                // One named placeholder per id is written into the IN list, so three ids give in
                // (:o0, :o1, :o2); And adds no parameter, and the values are bound on the next
                // line.
                f.And("x.ToBusiness in (select d.PPmdOID from PaymentPartyMembershipDues d where d.PartyBranch_FK in (" + string.Join(", ", orgs.Select((o, i) => ":o" + i)) + "))", null, null);
                // Binds each placeholder to its id directly in the filter's parameter map, using
                // the same names written into the clause.
                for (int i = 0; i < orgs.Count; i++) f.Params["o" + i] = orgs[i];
            }
            return Find(ref jqgridparam, true, f);
        }
    }
}
