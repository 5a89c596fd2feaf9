/*
 * Gives PFile rows the inherited BaseBll operations, declaring nothing more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPFileBll : IBaseBll<PFile>
    {
    }

    public class PFileBll : BaseBll<PFile>, IPFileBll
    {
    }
}
