using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOATripSheet_SubBll : IBaseBll<OATripSheet_Sub>
    {
    }

    public class OATripSheet_SubBll : BaseBll<OATripSheet_Sub>, IOATripSheet_SubBll
    {
    }
}
