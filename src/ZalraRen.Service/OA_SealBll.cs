using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_SealBll : IBaseBll<OA_Seal>
    {
    }

    public class OA_SealBll : BaseBll<OA_Seal>, IOA_SealBll
    {
    }
}
