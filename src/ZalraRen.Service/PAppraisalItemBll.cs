using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAppraisalItemBll : IBaseBll<PAppraisalItem>
    {
    }

    public class PAppraisalItemBll : BaseBll<PAppraisalItem>, IPAppraisalItemBll
    {
    }
}
