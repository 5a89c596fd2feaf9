using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_AssetCheckBll : IBaseBll<OA_AssetCheck>
    {
    }

    public class OA_AssetCheckBll : BaseBll<OA_AssetCheck>, IOA_AssetCheckBll
    {
    }
}
