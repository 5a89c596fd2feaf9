using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IOABusiTripPersonBll : IBaseBll<OABusiTripPerson>
    {
    }

    public class OABusiTripPersonBll : BaseBll<OABusiTripPerson>, IOABusiTripPersonBll
    {
    }
}
