/*
 * Gives PaymentProduct the shared BaseBll data access through its own interface, adding no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPaymentProductBll : IBaseBll<PaymentProduct>
    {
    }

    public class PaymentProductBll : BaseBll<PaymentProduct>, IPaymentProductBll
    {
    }
}
