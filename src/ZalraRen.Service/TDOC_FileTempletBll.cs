/*
 * Exposes the shared BaseBll data access for TDOC_FileTemplet through its own interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITDOC_FileTempletBll : IBaseBll<TDOC_FileTemplet>
    {
    }

    public class TDOC_FileTempletBll : BaseBll<TDOC_FileTemplet>, ITDOC_FileTempletBll
    {
    }
}
