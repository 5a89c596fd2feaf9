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
        /// <summary>The agenda items whose text contains the keywords, or of the meeting whose id the keywords are.</summary>
        public override IList<PMeetingIssue> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords)
        {
            Guid meeting;
            if (Guid.TryParse(keywords, out meeting))
                return FindListByFK(ref jqgridparam, PMeetingIssue.PropertyNamePMeeting_FK, keywords);
            return base.FindListByForeignKeys(ref jqgridparam, keywords);
        }
    }
}
