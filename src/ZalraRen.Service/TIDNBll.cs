/*
 * Declares the TIDN service pair, which adds nothing to the generic base operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITIDNBll : IBaseBll<TIDN>
    {
    }

    public class TIDNBll : BaseBll<TIDN>, ITIDNBll
    {
    }
}
