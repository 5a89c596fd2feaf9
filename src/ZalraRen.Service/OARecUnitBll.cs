/*
 * Declares the interface and class for OARecUnit records, with no members beyond IBaseBll and
 * BaseBll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOARecUnitBll : IBaseBll<OARecUnit>
    {
    }

    public class OARecUnitBll : BaseBll<OARecUnit>, IOARecUnitBll
    {
    }
}
