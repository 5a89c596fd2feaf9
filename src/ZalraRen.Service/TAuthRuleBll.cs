/*
 * Exposes the shared BaseBll data access for TAuthRule through its own interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITAuthRuleBll : IBaseBll<TAuthRule>
    {
    }

    public class TAuthRuleBll : BaseBll<TAuthRule>, ITAuthRuleBll
    {
    }
}
