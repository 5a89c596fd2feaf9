using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPParticipantBll : IBaseBll<PParticipant>
    {
    }

    public class PParticipantBll : BaseBll<PParticipant>, IPParticipantBll
    {
    }
}
