using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOABorrowMoneyBll : IBaseBll<OABorrowMoney>
    {
    }

    public class OABorrowMoneyBll : BaseBll<OABorrowMoney>, IOABorrowMoneyBll
    {
    }
}
