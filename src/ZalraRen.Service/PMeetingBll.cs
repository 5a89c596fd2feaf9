using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPMeetingBll : IBaseBll<PMeeting>
    {
        IList<PMeeting> FindMeetingByType(ref JqGridParam jqgridparam, string keywords, string meetingType);
    }

    public class PMeetingBll : BaseBll<PMeeting>, IPMeetingBll
    {
        /// <summary>The meetings of the type with the keywords.</summary>
        public IList<PMeeting> FindMeetingByType(ref JqGridParam jqgridparam, string keywords, string meetingType)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(meetingType)) f.And("x.MeetingType = :type", "type", meetingType);
            return Find(ref jqgridparam, true, f);
        }
    }
}
