/*
 * Exposes PFeeUsage rows only through the generic BaseBll operations, with no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPFeeUsageBll : IBaseBll<PFeeUsage>
    {
    }

    public class PFeeUsageBll : BaseBll<PFeeUsage>, IPFeeUsageBll
    {
    }
}
