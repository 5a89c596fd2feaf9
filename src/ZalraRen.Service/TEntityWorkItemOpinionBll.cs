/*
 * Declares the TEntityWorkItemOpinion service interface and class, which add nothing to the
 * generic IBaseBll/BaseBll operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityWorkItemOpinionBll : IBaseBll<TEntityWorkItemOpinion>
    {
    }

    public class TEntityWorkItemOpinionBll : BaseBll<TEntityWorkItemOpinion>, ITEntityWorkItemOpinionBll
    {
    }
}
