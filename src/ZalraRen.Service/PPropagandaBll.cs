using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPPropagandaBll : IBaseBll<PPropaganda>
    {
    }

    public class PPropagandaBll : BaseBll<PPropaganda>, IPPropagandaBll
    {
    }
}
