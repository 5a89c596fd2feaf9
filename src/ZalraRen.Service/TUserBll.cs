using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITUserBll : IBaseBll<TUser>
    {
        TUser GetUserByLoginId(string loginId);
        IList<TUser> FindListByDomainName(ref JqGridParam jqgridparam, string domainName);
        IList<TUser> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords, string companyId);
    }

    public class TUserBll : BaseBll<TUser>, ITUserBll
    {
        /// <summary>The user who signs in with this login name (DomainName).</summary>
        public TUser GetUserByLoginId(string loginId)
        {
            return FindListByPropertyHql(new[] { "DomainName" }, new[] { loginId }, new[] { "=" }, "").FirstOrDefault();
        }

        public IList<TUser> FindListByDomainName(ref JqGridParam jqgridparam, string domainName)
        {
            return FindListByPropertyHql(ref jqgridparam, new[] { "DomainName" }, new[] { domainName }, new[] { "=" });
        }

        /// <summary>The users with the keywords, of the company when given.</summary>
        public IList<TUser> FindListByKeyWords(ref JqGridParam jqgridparam, string keywords, string companyId)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(companyId)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyId));
            return Find(ref jqgridparam, true, f);
        }
    }
}
