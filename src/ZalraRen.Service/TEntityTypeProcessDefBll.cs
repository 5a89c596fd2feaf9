using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityTypeProcessDefBll : IBaseBll<TEntityTypeProcessDef>
    {
    }

    /// <summary>
    /// Only the inherited BaseBll operations; this class adds no queries.
    /// </summary>
    public class TEntityTypeProcessDefBll : BaseBll<TEntityTypeProcessDef>, ITEntityTypeProcessDefBll
    {
    }
}
