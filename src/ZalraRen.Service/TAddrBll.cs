/*
 * Exposes the shared BaseBll data access for TAddr, adding nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITAddrBll : IBaseBll<TAddr>
    {
    }

    public class TAddrBll : BaseBll<TAddr>, ITAddrBll
    {
    }
}
