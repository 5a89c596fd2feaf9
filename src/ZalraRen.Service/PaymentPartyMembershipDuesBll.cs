using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPaymentPartyMembershipDuesBll : IBaseBll<PaymentPartyMembershipDues>
    {
        IList<PaymentPartyMembershipDues> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tUserOID);
        IList<PaymentPartyMembershipDues> FindListByYearPay(string tUserOID, string yearPay);
        IList<PaymentPartyMembershipDues> FindListMembershipDuesPlan(ref JqGridParam jqgridparam, string nameKeywords, string years, string orgID, string beginDate, string endDate, string payFinished, string companyID);
        void PayUpd(Guid toBusiness, string resultCode, Guid payer, string outTradeNoSN);
    }

    public class PaymentPartyMembershipDuesBll : BaseBll<PaymentPartyMembershipDues>, IPaymentPartyMembershipDuesBll
    {
        /// <summary>The plans with the keywords, of one member when given.</summary>
        public IList<PaymentPartyMembershipDues> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string tUserOID)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(tUserOID)) f.And("x.TUserOID.id = :user", "user", Guid.Parse(tUserOID));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The plans of a member (no member: the plans without one) for a year.</summary>
        public IList<PaymentPartyMembershipDues> FindListByYearPay(string tUserOID, string yearPay)
        {
            var f = new Filter();
            if (string.IsNullOrEmpty(tUserOID)) f.And("x.TUserOID is null", null, null);
            else f.And("x.TUserOID.id = :user", "user", Guid.Parse(tUserOID));
            f.And("x.YearPay = :year", "year", int.Parse(yearPay));
            var jq = new JqGridParam();
            return Find(ref jq, false, f);
        }

        /// <summary>
        /// The dues plans of a company's members: name contains nameKeywords, of a year, of a party branch, created
        /// between two dates, all paid or not (each when given).
        /// </summary>
        public IList<PaymentPartyMembershipDues> FindListMembershipDuesPlan(ref JqGridParam jqgridparam, string nameKeywords, string years, string orgID, string beginDate, string endDate, string payFinished, string companyID)
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(companyID)) f.And("x.TUserOID.id in (select u.TUserOID from TUser u where u.CompanyID = :company)", "company", Guid.Parse(companyID));
            if (!string.IsNullOrEmpty(nameKeywords)) f.And("x.TUserOID.id in (select u.TUserOID from TUser u where u.UserName like :name)", "name", "%" + nameKeywords + "%");
            if (!string.IsNullOrEmpty(years)) f.And("x.YearPay = :year", "year", int.Parse(years));
            if (!string.IsNullOrEmpty(orgID)) f.And("x.PartyBranch_FK = :org", "org", Guid.Parse(orgID));
            if (!string.IsNullOrEmpty(beginDate)) f.And("x.Sys_CreateTime >= :begin", "begin", DateTime.Parse(beginDate));
            if (!string.IsNullOrEmpty(endDate)) f.And("x.Sys_CreateTime < :end", "end", DateTime.Parse(endDate).Date.AddDays(1));
            if (!string.IsNullOrEmpty(payFinished)) f.And("x.FinishPay = :finished", "finished", bool.Parse(payFinished));
            return Find(ref jqgridparam, true, f);
        }

        static readonly string[] Months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        /// <summary>
        /// A payment of the plan toBusiness has come back (resultCode SUCCESS): marks its months paid. The order's
        /// OutTradeNoSN is frequency-period-NNNN: "year-..." pays the twelve months, otherwise the period 1 to 4 is
        /// the quarter whose three months it pays. The plan is finished when all twelve are paid.
        /// </summary>
        public void PayUpd(Guid toBusiness, string resultCode, Guid payer, string outTradeNoSN)
        {
            var plan = Get(toBusiness);
            if (plan == null || resultCode != "SUCCESS" || string.IsNullOrEmpty(outTradeNoSN)) return;
            var parts = outTradeNoSN.Split('-');
            int quarter;
            IEnumerable<int> months = parts[0].Equals("year", StringComparison.OrdinalIgnoreCase) ? Enumerable.Range(0, 12)
                : parts.Length > 1 && int.TryParse(parts[1].Substring(0, 1), out quarter) && quarter >= 1 && quarter <= 4 ? Enumerable.Range((quarter - 1) * 3, 3)
                : Enumerable.Empty<int>();
            foreach (int m in months) typeof(PaymentPartyMembershipDues).GetProperty(Months[m] + "Pay").SetValue(plan, (bool?)true);
            plan.FinishPay = Months.All(m => (bool?)typeof(PaymentPartyMembershipDues).GetProperty(m + "Pay").GetValue(plan) == true);
            plan.EditDate = DateTime.Now;
            plan.EditUserId = payer;
            SaveOrUpdate(plan);
        }
    }
}
