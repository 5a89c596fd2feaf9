using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOA_BillSheetBll : IBaseBll<OA_BillSheet>
    {
    }

    public class OA_BillSheetBll : BaseBll<OA_BillSheet>, IOA_BillSheetBll
    {
    }
}
