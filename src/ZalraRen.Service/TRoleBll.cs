using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITRoleBll : IBaseBll<TRole>
    {
    }

    public class TRoleBll : BaseBll<TRole>, ITRoleBll
    {
    }
}
