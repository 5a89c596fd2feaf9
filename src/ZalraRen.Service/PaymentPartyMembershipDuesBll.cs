using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPaymentPartyMembershipDuesBll : IBaseBll<PaymentPartyMembershipDues>
    {
    }

    public class PaymentPartyMembershipDuesBll : BaseBll<PaymentPartyMembershipDues>, IPaymentPartyMembershipDuesBll
    {
    }
}
