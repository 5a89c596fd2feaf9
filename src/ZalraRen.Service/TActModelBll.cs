/*
 * Exposes the shared BaseBll data access for TActModel through its own interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITActModelBll : IBaseBll<TActModel>
    {
    }

    public class TActModelBll : BaseBll<TActModel>, ITActModelBll
    {
    }
}
