using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAssessmentItemBll : IBaseBll<PAssessmentItem>
    {
    }

    public class PAssessmentItemBll : BaseBll<PAssessmentItem>, IPAssessmentItemBll
    {
    }
}
