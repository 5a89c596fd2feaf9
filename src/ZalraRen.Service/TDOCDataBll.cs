/*
 * Exposes the shared BaseBll data access for TDOCData through its own interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDOCDataBll : IBaseBll<TDOCData>
    {
    }

    public class TDOCDataBll : BaseBll<TDOCData>, ITDOCDataBll
    {
    }
}
