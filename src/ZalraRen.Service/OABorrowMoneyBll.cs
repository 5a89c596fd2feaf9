using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOABorrowMoneyBll : IBaseBll<OABorrowMoney>
    {
        IList<OABorrowMoney> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords);
    }

    public class OABorrowMoneyBll : BaseBll<OABorrowMoney>, IOABorrowMoneyBll
    {
        /// <summary>The loan applications with the keywords that the user made or has a work item of.</summary>
        public IList<OABorrowMoney> FindListRelativeMySelf(ref JqGridParam jqgridparam, string userId, string entityTypeOid, string keywords)
        {
            return FindRelativeTo(ref jqgridparam, "SYS_Creater", userId, entityTypeOid, keywords);
        }
    }
}
