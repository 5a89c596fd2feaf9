using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOADOC_RecFileBll : IBaseBll<OADOC_RecFile>
    {
    }

    public class OADOC_RecFileBll : BaseBll<OADOC_RecFile>, IOADOC_RecFileBll
    {
    }
}
