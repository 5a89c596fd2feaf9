/*
 * Exposes POrgMobilize rows only through the generic BaseBll operations, adding no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPOrgMobilizeBll : IBaseBll<POrgMobilize>
    {
    }

    public class POrgMobilizeBll : BaseBll<POrgMobilize>, IPOrgMobilizeBll
    {
    }
}
