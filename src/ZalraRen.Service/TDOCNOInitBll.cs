using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDOCNOInitBll : IBaseBll<TDOCNOInit>
    {
    }

    public class TDOCNOInitBll : BaseBll<TDOCNOInit>, ITDOCNOInitBll
    {
    }
}
