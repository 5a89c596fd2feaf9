/*
 * Declares the interface and class for OA_AssetApply records, adding nothing beyond IBaseBll and
 * BaseBll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_AssetApplyBll : IBaseBll<OA_AssetApply>
    {
    }

    public class OA_AssetApplyBll : BaseBll<OA_AssetApply>, IOA_AssetApplyBll
    {
    }
}
