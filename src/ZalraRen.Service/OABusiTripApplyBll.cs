/*
 * Declares the interface and class for OABusiTripApply records, adding nothing beyond the IBaseBll
 * and BaseBll members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOABusiTripApplyBll : IBaseBll<OABusiTripApply>
    {
    }

    public class OABusiTripApplyBll : BaseBll<OABusiTripApply>, IOABusiTripApplyBll
    {
    }
}
