using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDOCNOInitResBll : IBaseBll<TDOCNOInitRes>
    {
    }

    public class TDOCNOInitResBll : BaseBll<TDOCNOInitRes>, ITDOCNOInitResBll
    {
    }
}
