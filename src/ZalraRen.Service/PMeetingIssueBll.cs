using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPMeetingIssueBll : IBaseBll<PMeetingIssue>
    {
    }

    public class PMeetingIssueBll : BaseBll<PMeetingIssue>, IPMeetingIssueBll
    {
    }
}
