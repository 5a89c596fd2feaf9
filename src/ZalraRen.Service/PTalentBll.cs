using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPTalentBll : IBaseBll<PTalent>
    {
    }

    public class PTalentBll : BaseBll<PTalent>, IPTalentBll
    {
    }
}
