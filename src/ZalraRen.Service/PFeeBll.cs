/*
 * Gives PFee rows the inherited BaseBll operations, declaring nothing more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPFeeBll : IBaseBll<PFee>
    {
    }

    public class PFeeBll : BaseBll<PFee>, IPFeeBll
    {
    }
}
