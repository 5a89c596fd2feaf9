/*
 * Exposes PAssessGroup rows only through the generic BaseBll operations, with no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAssessGroupBll : IBaseBll<PAssessGroup>
    {
    }

    public class PAssessGroupBll : BaseBll<PAssessGroup>, IPAssessGroupBll
    {
    }
}
