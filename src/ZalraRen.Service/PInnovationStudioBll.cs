/*
 * Exposes PInnovationStudio rows only through the generic BaseBll operations, with no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPInnovationStudioBll : IBaseBll<PInnovationStudio>
    {
    }

    public class PInnovationStudioBll : BaseBll<PInnovationStudio>, IPInnovationStudioBll
    {
    }
}
