using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_DailyAffairs_subBll : IBaseBll<OA_DailyAffairs_sub>
    {
    }

    public class OA_DailyAffairs_subBll : BaseBll<OA_DailyAffairs_sub>, IOA_DailyAffairs_subBll
    {
    }
}
