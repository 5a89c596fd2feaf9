/*
 * Gives PElection rows the inherited BaseBll operations and declares nothing more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPElectionBll : IBaseBll<PElection>
    {
    }

    public class PElectionBll : BaseBll<PElection>, IPElectionBll
    {
    }
}
