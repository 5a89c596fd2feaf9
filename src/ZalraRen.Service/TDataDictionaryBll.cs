using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDataDictionaryBll : IBaseBll<TDataDictionary>
    {
    }

    public class TDataDictionaryBll : BaseBll<TDataDictionary>, ITDataDictionaryBll
    {
    }
}
