using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IMeetRoomInfoBll : IBaseBll<MeetRoomInfo>
    {
    }

    public class MeetRoomInfoBll : BaseBll<MeetRoomInfo>, IMeetRoomInfoBll
    {
    }
}
