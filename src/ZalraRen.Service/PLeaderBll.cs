using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPLeaderBll : IBaseBll<PLeader>
    {
        IList<PLeader> FindListByType(ref JqGridParam jqgridparam, string keywords, string leaderType, string companyId);
        int FindLeaderNumberByType(string companyId, string leaderType);
    }

    public class PLeaderBll : BaseBll<PLeader>, IPLeaderBll
    {
        /// <summary>The leaders of the company with the keywords, of the leader type when one is given.</summary>
        public IList<PLeader> FindListByType(ref JqGridParam jqgridparam, string keywords, string leaderType, string companyId)
        {
            var f = KeyWords(keywords).And("x.CompanyID = :company", "company", Guid.Parse(companyId));
            if (!string.IsNullOrEmpty(leaderType)) f.And("x.LeaderType = :type", "type", leaderType);
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The number of leaders of the organization with the leader type.</summary>
        public int FindLeaderNumberByType(string companyId, string leaderType)
        {
            return FindListByPropertyHql(new[] { PLeader.PropertyNameCompanyID, "LeaderType" }, new[] { companyId, leaderType }, new[] { "=", "=" }).Count;
        }
    }
}
