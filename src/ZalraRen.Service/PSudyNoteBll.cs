using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPSudyNoteBll : IBaseBll<PSudyNote>
    {
    }

    public class PSudyNoteBll : BaseBll<PSudyNote>, IPSudyNoteBll
    {
    }
}
