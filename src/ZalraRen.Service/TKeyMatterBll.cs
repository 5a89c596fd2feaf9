/*
 * Declares the TKeyMatter service pair, which adds nothing to the generic base operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITKeyMatterBll : IBaseBll<TKeyMatter>
    {
    }

    public class TKeyMatterBll : BaseBll<TKeyMatter>, ITKeyMatterBll
    {
    }
}
