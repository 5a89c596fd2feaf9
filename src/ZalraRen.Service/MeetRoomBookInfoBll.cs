/*
 * Queries room bookings in two ways: a paged list narrowed by keywords, room and host department,
 * and an overlap check that finds other bookings of one room clashing with a time span. Each
 * optional id is applied only when non-empty and is parsed as a Guid, so a malformed id throws
 * before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IMeetRoomBookInfoBll : IBaseBll<MeetRoomBookInfo>
    {
        IList<MeetRoomBookInfo> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string MeetRoomInfo_FK, string HostDepartment);
        IList<MeetRoomBookInfo> GetSameTimeMeeting(string MeetRoomBookInfoOid, string MeetRoomInfo_FK, string sTime, string eTime);
    }

    public class MeetRoomBookInfoBll : BaseBll<MeetRoomBookInfo>, IMeetRoomBookInfoBll
    {
        /// <summary>The bookings with the keywords, of the room and of the host department when given.</summary>
        public IList<MeetRoomBookInfo> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string MeetRoomInfo_FK, string HostDepartment)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(MeetRoomInfo_FK)) f.And("x.MeetRoomInfo_FK.id = :room", "room", Guid.Parse(MeetRoomInfo_FK));
            if (!string.IsNullOrEmpty(HostDepartment)) f.And("x.HostDepartment.id = :dept", "dept", Guid.Parse(HostDepartment));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>
        /// The other bookings of the same room (not MeetRoomBookInfoOid itself) whose time overlaps sTime..eTime.
        /// </summary>
        public IList<MeetRoomBookInfo> GetSameTimeMeeting(string MeetRoomBookInfoOid, string MeetRoomInfo_FK, string sTime, string eTime)
        {
            // Two intervals overlap when each starts before the other ends. For example, an
            // existing 9:00–10:00 booking against 9:30–10:30 matches (9:00 < 10:30 and 10:00 >
            // 9:30). Against 10:00–11:00 it does not match, because back-to-back bookings share
            // only an end point.
            var f = new Filter()
                .And("x.MeetRoomInfo_FK.id = :room", "room", Guid.Parse(MeetRoomInfo_FK))
                .And("x.MeetingSTime < :eTime", "eTime", DateTime.Parse(eTime))
                .And("x.MeetingETime > :sTime", "sTime", DateTime.Parse(sTime));
            // Leaving out the booking's own id keeps an edited booking from clashing with itself;
            // an empty id, as for a new booking, checks against every booking of the room.
            if (!string.IsNullOrEmpty(MeetRoomBookInfoOid)) f.And("x.MeetRoomBookInfoOid <> :self", "self", Guid.Parse(MeetRoomBookInfoOid));
            var jq = new JqGridParam();
            return Find(ref jq, false, f);
        }
    }
}
