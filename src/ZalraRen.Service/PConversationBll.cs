using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPConversationBll : IBaseBll<PConversation>
    {
    }

    public class PConversationBll : BaseBll<PConversation>, IPConversationBll
    {
    }
}
