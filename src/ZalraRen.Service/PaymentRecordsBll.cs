using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPaymentRecordsBll : IBaseBll<PaymentRecords>
    {
    }

    public class PaymentRecordsBll : BaseBll<PaymentRecords>, IPaymentRecordsBll
    {
    }
}
