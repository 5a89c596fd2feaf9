using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityTypeBll : IBaseBll<TEntityType>
    {
    }

    /// <summary>
    /// Only the inherited BaseBll operations; this class adds no queries.
    /// </summary>
    public class TEntityTypeBll : BaseBll<TEntityType>, ITEntityTypeBll
    {
    }
}
