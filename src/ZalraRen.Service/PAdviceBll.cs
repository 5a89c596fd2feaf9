/*
 * Exposes PAdvice rows through the generic BaseBll operations alone, adding no members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPAdviceBll : IBaseBll<PAdvice>
    {
    }

    public class PAdviceBll : BaseBll<PAdvice>, IPAdviceBll
    {
    }
}
