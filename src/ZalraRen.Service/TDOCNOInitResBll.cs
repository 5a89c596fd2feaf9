/*
 * Reports the highest NUMM recorded under a numbering scheme, or 0 when the scheme has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDOCNOInitResBll : IBaseBll<TDOCNOInitRes>
    {
        int GetMaxNUMM(Guid OADOCNOInit_FK);
    }

    public class TDOCNOInitResBll : BaseBll<TDOCNOInitRes>, ITDOCNOInitResBll
    {
        /// <summary>The highest number handed out under a numbering scheme, 0 when none.</summary>
        public int GetMaxNUMM(Guid OADOCNOInit_FK)
        {
            var max = Session.CreateQuery("select max(x.NUMM) from TDOCNOInitRes x where x.OADOCNOInit_FK = :fk")
                .SetParameter("fk", OADOCNOInit_FK).UniqueResult();
            // max over no rows comes back null and becomes 0; otherwise the aggregate is converted
            // whatever its numeric type, so a top NUMM of 41 returns 41.
            return max == null ? 0 : Convert.ToInt32(max);
        }
    }
}
