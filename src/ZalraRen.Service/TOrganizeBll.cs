using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITOrganizeBll : IBaseBll<TOrganize>
    {
    }

    public class TOrganizeBll : BaseBll<TOrganize>, ITOrganizeBll
    {
    }
}
