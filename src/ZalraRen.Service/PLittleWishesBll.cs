/*
 * Counts PLittleWishes rows, either all of them or by solved state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPLittleWishesBll : IBaseBll<PLittleWishes>
    {
        int GetWishesCountByStatus(string isSolved);
    }

    public class PLittleWishesBll : BaseBll<PLittleWishes>, IPLittleWishesBll
    {
        /// <summary>The number of wishes: all of them for "", else those solved ("1") or not.</summary>
        public int GetWishesCountByStatus(string isSolved)
        {
            // Null or empty counts every row through FindCount, with no filter.
            if (string.IsNullOrEmpty(isSolved)) return FindCount();
            var jq = new JqGridParam();
            // Only "1" selects solved rows, and any other value, "0" included, counts rows whose
            // IsSolved is null or false.
            return Find(ref jq, false, new Filter().And(isSolved == "1" ? "x.IsSolved = true" : "(x.IsSolved is null or x.IsSolved = false)", null, null)).Count;
        }
    }
}
