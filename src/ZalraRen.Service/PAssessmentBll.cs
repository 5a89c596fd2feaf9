/*
 * Gives PAssessment rows the inherited BaseBll operations, adding no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAssessmentBll : IBaseBll<PAssessment>
    {
    }

    public class PAssessmentBll : BaseBll<PAssessment>, IPAssessmentBll
    {
    }
}
