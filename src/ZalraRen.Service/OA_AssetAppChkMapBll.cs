using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_AssetAppChkMapBll : IBaseBll<OA_AssetAppChkMap>
    {
    }

    public class OA_AssetAppChkMapBll : BaseBll<OA_AssetAppChkMap>, IOA_AssetAppChkMapBll
    {
    }
}
