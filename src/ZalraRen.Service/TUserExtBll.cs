/*
 * Exposes BaseBll's data operations for TUserExt records and adds no members of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITUserExtBll : IBaseBll<TUserExt>
    {
    }

    public class TUserExtBll : BaseBll<TUserExt>, ITUserExtBll
    {
    }
}
