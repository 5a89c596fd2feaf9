using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPRulesBll : IBaseBll<PRules>
    {
    }

    public class PRulesBll : BaseBll<PRules>, IPRulesBll
    {
    }
}
