/*
 * Declares the interface and class for OATripSheet records, adding nothing to the IBaseBll and
 * BaseBll members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOATripSheetBll : IBaseBll<OATripSheet>
    {
    }

    public class OATripSheetBll : BaseBll<OATripSheet>, IOATripSheetBll
    {
    }
}
