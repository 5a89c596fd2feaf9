/*
 * Pages through the signed-in user's rules records whose process has not been started, matching
 * keywords and optionally narrowed to one rules type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPRulesBll : IBaseBll<PRules>
    {
        IList<PRules> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords, string rulesType);
    }

    public class PRulesBll : BaseBll<PRules>, IPRulesBll
    {
        /// <summary>The signed-in user's rules whose process has not been started, of the type when given.</summary>
        public IList<PRules> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords, string rulesType)
        {
            // A null StartFlowFlag counts as not started, so rows whose flag was never set still
            // appear.
            var f = KeyWords(keywords).And("x.Sys_Creater = :me", "me", PublicController.LoginUserId)
                .And("(x.StartFlowFlag is null or x.StartFlowFlag = false)", null, null);
            // rulesType must be an integer string when given, because int.Parse throws on anything
            // else, such as "abc".
            if (!string.IsNullOrEmpty(rulesType)) f.And("x.RulesType = :type", "type", int.Parse(rulesType));
            return Find(ref jqgridparam, true, f);
        }
    }
}
