/*
 * Exposes PAssessItemEntityMap rows only through the generic BaseBll operations, adding no
 * members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAssessItemEntityMapBll : IBaseBll<PAssessItemEntityMap>
    {
    }

    public class PAssessItemEntityMapBll : BaseBll<PAssessItemEntityMap>, IPAssessItemEntityMapBll
    {
    }
}
