/*
 * Declares the TEntityWorkItemStatus service interface and class, which add nothing to the generic
 * IBaseBll/BaseBll operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITEntityWorkItemStatusBll : IBaseBll<TEntityWorkItemStatus>
    {
    }

    public class TEntityWorkItemStatusBll : BaseBll<TEntityWorkItemStatus>, ITEntityWorkItemStatusBll
    {
    }
}
