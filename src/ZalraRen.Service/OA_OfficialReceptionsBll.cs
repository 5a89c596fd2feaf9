using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_OfficialReceptionsBll : IBaseBll<OA_OfficialReceptions>
    {
    }

    public class OA_OfficialReceptionsBll : BaseBll<OA_OfficialReceptions>, IOA_OfficialReceptionsBll
    {
    }
}
