/*
 * Exposes PConnectPeopleContent rows only through the generic BaseBll operations, with no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPConnectPeopleContentBll : IBaseBll<PConnectPeopleContent>
    {
    }

    public class PConnectPeopleContentBll : BaseBll<PConnectPeopleContent>, IPConnectPeopleContentBll
    {
    }
}
