using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IMeetRoomBookInfoBll : IBaseBll<MeetRoomBookInfo>
    {
    }

    public class MeetRoomBookInfoBll : BaseBll<MeetRoomBookInfo>, IMeetRoomBookInfoBll
    {
    }
}
