using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDOC_ContentBll : IBaseBll<TDOC_Content>
    {
    }

    public class TDOC_ContentBll : BaseBll<TDOC_Content>, ITDOC_ContentBll
    {
    }
}
