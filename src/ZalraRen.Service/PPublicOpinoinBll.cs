/*
 * Exposes the inherited BaseBll data operations for PPublicOpinoin through an interface and adds
 * nothing else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPPublicOpinoinBll : IBaseBll<PPublicOpinoin>
    {
    }

    public class PPublicOpinoinBll : BaseBll<PPublicOpinoin>, IPPublicOpinoinBll
    {
    }
}
