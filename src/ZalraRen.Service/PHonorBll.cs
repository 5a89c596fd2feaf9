/*
 * Exposes PHonor rows only through the generic BaseBll operations, adding no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPHonorBll : IBaseBll<PHonor>
    {
    }

    public class PHonorBll : BaseBll<PHonor>, IPHonorBll
    {
    }
}
