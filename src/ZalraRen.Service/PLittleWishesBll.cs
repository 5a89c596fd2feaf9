using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPLittleWishesBll : IBaseBll<PLittleWishes>
    {
    }

    public class PLittleWishesBll : BaseBll<PLittleWishes>, IPLittleWishesBll
    {
    }
}
