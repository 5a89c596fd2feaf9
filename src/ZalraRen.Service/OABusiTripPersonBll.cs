/*
 * Lists the persons of business trips for a paged grid, using the keyword filter and, optionally,
 * one trip application's Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOABusiTripPersonBll : IBaseBll<OABusiTripPerson>
    {
        IList<OABusiTripPerson> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaBusiTripApplyFk);
    }

    public class OABusiTripPersonBll : BaseBll<OABusiTripPerson>, IOABusiTripPersonBll
    {
        /// <summary>The persons of trips with the keywords, of the trip application when given.</summary>
        public IList<OABusiTripPerson> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string oaBusiTripApplyFk)
        {
            var f = KeyWords(keywords);
            // An empty oaBusiTripApplyFk leaves the list spanning all trip applications; a value
            // that is not a Guid makes Guid.Parse throw.
            if (!string.IsNullOrEmpty(oaBusiTripApplyFk)) f.And("x.OABusiTripApply_FK.id = :trip", "trip", Guid.Parse(oaBusiTripApplyFk));
            return Find(ref jqgridparam, true, f);
        }
    }
}
