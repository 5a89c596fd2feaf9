using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPMeetingBll : IBaseBll<PMeeting>
    {
    }

    public class PMeetingBll : BaseBll<PMeeting>, IPMeetingBll
    {
    }
}
