/*
 * Gives PReward the inherited BaseBll data operations through an interface and adds no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPRewardBll : IBaseBll<PReward>
    {
    }

    public class PRewardBll : BaseBll<PReward>, IPRewardBll
    {
    }
}
