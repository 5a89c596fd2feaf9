/*
 * Exposes the shared BaseBll data access for TChangeRec through its own interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITChangeRecBll : IBaseBll<TChangeRec>
    {
    }

    public class TChangeRecBll : BaseBll<TChangeRec>, ITChangeRecBll
    {
    }
}
