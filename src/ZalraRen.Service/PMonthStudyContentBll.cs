/*
 * Gives PMonthStudyContent rows the inherited BaseBll operations and declares nothing more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPMonthStudyContentBll : IBaseBll<PMonthStudyContent>
    {
    }

    public class PMonthStudyContentBll : BaseBll<PMonthStudyContent>, IPMonthStudyContentBll
    {
    }
}
