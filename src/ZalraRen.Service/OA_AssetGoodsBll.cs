/*
 * Declares the interface and class for OA_AssetGoods records, adding nothing beyond IBaseBll and
 * BaseBll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_AssetGoodsBll : IBaseBll<OA_AssetGoods>
    {
    }

    public class OA_AssetGoodsBll : BaseBll<OA_AssetGoods>, IOA_AssetGoodsBll
    {
    }
}
