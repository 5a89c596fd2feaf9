/*
 * Lists meeting rooms for a paged grid, narrowed by keywords and, when MRCName is non-empty, by
 * that related record's Guid id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IMeetRoomInfoBll : IBaseBll<MeetRoomInfo>
    {
        IList<MeetRoomInfo> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string MRCName);
    }

    public class MeetRoomInfoBll : BaseBll<MeetRoomInfo>, IMeetRoomInfoBll
    {
        /// <summary>The rooms with the keywords, of the room manager MRCName when given.</summary>
        public IList<MeetRoomInfo> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string MRCName)
        {
            var f = KeyWords(keywords);
            // MRCName is matched against the association's id, not a name: it goes through
            // Guid.Parse, so text that is not a Guid throws.
            if (!string.IsNullOrEmpty(MRCName)) f.And("x.MRCName.id = :mrc", "mrc", Guid.Parse(MRCName));
            return Find(ref jqgridparam, true, f);
        }
    }
}
