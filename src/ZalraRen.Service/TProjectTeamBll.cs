/*
 * Declares the TProjectTeam service pair, which adds nothing to the generic IBaseBll/BaseBll
 * operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITProjectTeamBll : IBaseBll<TProjectTeam>
    {
    }

    public class TProjectTeamBll : BaseBll<TProjectTeam>, ITProjectTeamBll
    {
    }
}
