using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPSyncWebSiteArticleTempBll : IBaseBll<PSyncWebSiteArticleTemp>
    {
    }

    public class PSyncWebSiteArticleTempBll : BaseBll<PSyncWebSiteArticleTemp>, IPSyncWebSiteArticleTempBll
    {
    }
}
