/*
 * Gives PAssessGroupUserMap rows the inherited BaseBll operations and declares nothing more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAssessGroupUserMapBll : IBaseBll<PAssessGroupUserMap>
    {
    }

    public class PAssessGroupUserMapBll : BaseBll<PAssessGroupUserMap>, IPAssessGroupUserMapBll
    {
    }
}
