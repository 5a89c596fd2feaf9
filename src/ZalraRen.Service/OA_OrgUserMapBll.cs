/*
 * Declares the interface and class for OA_OrgUserMap records, adding nothing beyond IBaseBll and
 * BaseBll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_OrgUserMapBll : IBaseBll<OA_OrgUserMap>
    {
    }

    public class OA_OrgUserMapBll : BaseBll<OA_OrgUserMap>, IOA_OrgUserMapBll
    {
    }
}
