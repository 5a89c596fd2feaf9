using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDataDictionaryDetailBll : IBaseBll<TDataDictionaryDetail>
    {
    }

    public class TDataDictionaryDetailBll : BaseBll<TDataDictionaryDetail>, ITDataDictionaryDetailBll
    {
    }
}
