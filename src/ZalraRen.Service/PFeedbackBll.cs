using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPFeedbackBll : IBaseBll<PFeedback>
    {
    }

    public class PFeedbackBll : BaseBll<PFeedback>, IPFeedbackBll
    {
    }
}
