using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_AssetApplyDetailBll : IBaseBll<OA_AssetApplyDetail>
    {
    }

    public class OA_AssetApplyDetailBll : BaseBll<OA_AssetApplyDetail>, IOA_AssetApplyDetailBll
    {
    }
}
