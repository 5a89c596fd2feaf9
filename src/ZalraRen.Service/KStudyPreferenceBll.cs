using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKStudyPreferenceBll : IBaseBll<KStudyPreference>
    {
    }

    public class KStudyPreferenceBll : BaseBll<KStudyPreference>, IKStudyPreferenceBll
    {
    }
}
