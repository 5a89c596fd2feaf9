using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_DailyAffairsBll : IBaseBll<OA_DailyAffairs>
    {
    }

    public class OA_DailyAffairsBll : BaseBll<OA_DailyAffairs>, IOA_DailyAffairsBll
    {
    }
}
