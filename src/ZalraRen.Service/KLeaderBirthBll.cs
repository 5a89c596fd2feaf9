/*
 * Declares the interface and class for KLeaderBirth records, adding no members beyond what
 * IBaseBll and BaseBll supply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKLeaderBirthBll : IBaseBll<KLeaderBirth>
    {
    }

    public class KLeaderBirthBll : BaseBll<KLeaderBirth>, IKLeaderBirthBll
    {
    }
}
