using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPNoticeBll : IBaseBll<PNotice>
    {
    }

    public class PNoticeBll : BaseBll<PNotice>, IPNoticeBll
    {
    }
}
