using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOADOC_SendFileBll : IBaseBll<OADOC_SendFile>
    {
    }

    public class OADOC_SendFileBll : BaseBll<OADOC_SendFile>, IOADOC_SendFileBll
    {
    }
}
