using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ILeaveApplyBll : IBaseBll<LeaveApply>
    {
    }

    public class LeaveApplyBll : BaseBll<LeaveApply>, ILeaveApplyBll
    {
    }
}
