/*
 * Serves payment records, the order rows of dues paid through the WeChat Pay API, to jqGrid tables
 * and forms as JSON text, and creates new unpaid orders. The grid actions ask the injected
 * payment-records service for a page of rows, then project each row into an anonymous object with
 * formatted dates. Most projections also look up user names and the linked dues plan, so each row
 * can cost several extra service calls. SaveOrder writes OutTradeNoSN as
 * "frequency-month-sequence", and GetPlanFee and GetSeasonFinished read the quarter back from the
 * character after its first dash. The service properties are set by property injection and must be
 * assigned before any action runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Globalization;
using System.Diagnostics;
using System.Configuration;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 缴费流水账（微信支付）
    /// </summary>
    public class PaymentRecordsController : PublicController
    {
        /// <summary>
        /// Read from appSettings when the controller is constructed and used only as the prefix of
        /// an order's Body in SaveOrder; if the key is absent the value is null, and the
        /// concatenation there then yields "-" followed by the project.
        /// </summary>
        private string _payAccountAbbr = ConfigurationManager.AppSettings["PayAccountAbbr"];

        #region 属性依赖注入
        /// <summary>
        /// 缴费流水账（微信支付）业务逻辑接口 注入
        /// </summary>
        public IPaymentRecordsBll _IPaymentRecordsBll { get; set; }

        /// <summary>
        /// 缴费计划表 注入
        /// </summary>
        public IPaymentPartyMembershipDuesBll _IPaymentPartyMembershipDuesBll { get; set; }

        /// <summary>
        /// Organization service, used only by ListSelfJsonForGrid to find the company-level
        /// organization or load the organization a caller picked.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        #endregion

        #region 表格绑定数据应用

        /// <summary>
        /// 界面JqGrid绑定
        /// </summary>
        /// <param name="pagination"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string paymentRecordsOID)
        {
            // The stopwatch covers the query and the projection up to the costtime member below,
            // so costtime reports the time spent building the response.
            Stopwatch st = CommonHelper.TimerStart();
            // Any sort the grid asked for is overridden: this list is always ordered newest first
            // by creation time.
            jqgridparam.sidx = "Sys_CreateTime";
            jqgridparam.sord = "desc";

            // jqgridparam goes by ref so the service can write total, page and records back into
            // it; the anonymous object below reads those members after this call.
            var ExpList = _IPaymentRecordsBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(st),
                rows = (from entity in ExpList
                        select new
                        {
                            // Rows with an empty creator GUID get an empty user name and skip the
                            // user lookup; every other row costs one user query, so a 20-row page
                            // can cost up to 20 extra queries.
                            username = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            #region
                            PaymentRecordsOID = entity.PaymentRecordsOID,
                            Money = entity.Money,
                            OutTradeNo = entity.OutTradeNo,
                            TimeStart = entity.TimeStart == null ? "" : entity.TimeStart.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            TimeExpire = entity.TimeExpire == null ? "" : entity.TimeExpire.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            TradeType = entity.TradeType,
                            LimitPay = entity.LimitPay,
                            ProductID = entity.ProductID,
                            Payer = entity.Payer,
                            TransactionID = entity.TransactionID,
                            TimeEndPay = entity.TimeEndPay == null ? "" : entity.TimeEndPay.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Attach = entity.Attach,
                            FeeType = entity.FeeType,
                            IsFinish = entity.IsFinish,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            OrderNo = entity.OrderNo,
                            Backup1 = entity.Backup1,
                            Backup2 = entity.Backup2,
                            Backup3 = entity.Backup3,
                            Backup4 = entity.Backup4,
                            Backup5 = entity.Backup5,
                            ToBusiness = entity.ToBusiness,
                            ToBusiness2 = entity.ToBusiness2,
                            ToBusiness3 = entity.ToBusiness3
                            #endregion
                        })
            };
            // JsonHelper serializes the whole anonymous object, so the grid gets its paging fields
            // and a rows array in one response.
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 界面JqGrid绑定，
        /// 仅限当前用户
        /// </summary>
        /// <param name="pagination"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGridOnlyUser(JqGridParam jqgridparam, string BeginDate, string EndDate)
        {
            // Unlike the other two grid actions, this one leaves sidx and sord as the grid sent
            // them, so the sort order is whatever the service applies for those values.
            Stopwatch st = CommonHelper.TimerStart();
            // The search keyword is always the logged-in user's name, never taken from the
            // request, which limits the list to that user's records as far as the service filters
            // by it.
            string keywords = CurrentLoginUser.UserName.ToString();
            // jqgridparam is passed by value here, not by ref; the paging fields read below
            // reflect only what the service sets on the shared object.
            var ExpList = _IPaymentRecordsBll.FindListSelfJsonForGrid(jqgridparam, BeginDate, EndDate, keywords);
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(st),

                rows = (from entity in ExpList
                        select new
                        {
                            // Payer is also turned into a user name, and Attach is cut to the text
                            // after its last dash: for "user1(guid)-Dues" it returns "Dues".
                            // BranchName, PlanFee and SeasonFinished each fetch the dues plan
                            // named by ToBusiness again, so one row can cost up to four plan
                            // lookups.
                            username = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            #region

                            PaymentRecordsOID = entity.PaymentRecordsOID,
                            Money = entity.Money,
                            OutTradeNo = entity.OutTradeNo,
                            TimeStart = entity.TimeStart == null ? "" : entity.TimeStart.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            TimeExpire = entity.TimeExpire == null ? "" : entity.TimeExpire.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            TradeType = entity.TradeType,
                            LimitPay = entity.LimitPay,
                            ProductID = entity.ProductID,
                            Payer = entity.Payer != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Payer).UserName : "",
                            TransactionID = entity.TransactionID,
                            TimeEndPay = entity.TimeEndPay == null ? "" : entity.TimeEndPay.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Attach = string.IsNullOrEmpty(entity.Attach) ? "" : entity.Attach.Substring(entity.Attach.LastIndexOf("-") + 1, entity.Attach.Length - entity.Attach.LastIndexOf("-") - 1),
                            FeeType = entity.FeeType,
                            IsFinish = entity.IsFinish,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            OrderNo = entity.OrderNo,
                            Backup1 = entity.Backup1,
                            Backup2 = entity.Backup2,
                            Backup3 = entity.Backup3,
                            Backup4 = entity.Backup4,
                            Backup5 = entity.Backup5,
                            ToBusiness = entity.ToBusiness,
                            ToBusiness2 = entity.ToBusiness2,
                            ToBusiness3 = entity.ToBusiness3,
                            BranchName = _IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness) == null ? "" : _IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness).PartyBranchName,
                            PlanFee = GetPlanFee(_IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness), entity.OutTradeNoSN),
                            SeasonFinished = GetSeasonFinished(_IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness), entity.OutTradeNoSN)
                            #endregion
                        })
            };
            // Returns the same grid envelope shape as ListJsonForGrid, with the extra plan columns
            // in each row.
            return Content(JsonHelper.ToJson(data));
        }
        /// <summary>
        /// 根据订单类型计算缴费费用
        /// </summary>
        /// <param name="ppmd">缴费计划</param>
        /// <param name="OutTradeNoSN">缴费类型</param>
        /// <returns></returns>
        public string GetPlanFee(PaymentPartyMembershipDues ppmd, string OutTradeNoSN)
        {
            // A missing plan or an empty serial number gives an empty string, so grid cells and
            // form fields show blank instead of failing.
            if (ppmd != null && !string.IsNullOrEmpty(OutTradeNoSN))
            {
                // Takes the one character after the first dash. A SaveOrder serial such as
                // "S-2-0003" gives "2", the second quarter. A value with no dash, such as "3",
                // gives IndexOf -1, so the start is 0 and the character is "3" itself; EntityJson
                // relies on that to ask for a quarter directly.
                switch (OutTradeNoSN.Substring(OutTradeNoSN.IndexOf("-") + 1, 1))
                {
                    // Each quarter's fee is the sum of its three monthly amounts on the plan; for
                    // example 10 + 10 + 15 returns "35", formatted by the amount type's ToString.
                    case "1":
                        return (ppmd.Jan + ppmd.Feb + ppmd.Mar).ToString();
                    case "2":
                        return (ppmd.Apr + ppmd.May + ppmd.Jun).ToString();
                    case "3":
                        return (ppmd.Jul + ppmd.Aug + ppmd.Sep).ToString();
                    case "4":
                        return (ppmd.Oct + ppmd.Nov + ppmd.Dec).ToString();
                    // Any character other than 1 to 4, for example a letter or a 5, gives an empty
                    // fee rather than an error.
                    default:
                        return "";
                }
            }
            else
                return "";
        }
        /// <summary>
        /// 根据订单类型
        /// 判断哪个季度是否完成
        /// </summary>
        /// <param name="ppmd">缴费计划</param>
        /// <param name="OutTradeNoSN">缴费类型</param>
        /// <returns></returns>
        public string GetSeasonFinished(PaymentPartyMembershipDues ppmd, string OutTradeNoSN)
        {
            // This default is returned only when a plan and serial exist but the quarter character
            // is not 1 to 4.
            string returnStr = "未完成";
            // Uses the same guard as GetPlanFee, but reports "plan not found" text instead of an
            // empty string when the plan or serial is missing.
            if (ppmd != null && !string.IsNullOrEmpty(OutTradeNoSN))
            {
                // The quarter is read by the same rule as GetPlanFee, so both columns of a row
                // always describe the same quarter.
                switch (OutTradeNoSN.Substring(OutTradeNoSN.IndexOf("-") + 1, 1))
                {
                    case "1":
                        // A quarter counts as complete only when all three month flags are exactly
                        // true; a null flag counts the same as false.
                        if (ppmd.JanPay == true && ppmd.FebPay == true && ppmd.MarPay == true)
                            returnStr = "一季度完成";
                        else
                            returnStr = "一季度未完成";
                        break;
                    case "2":
                        if (ppmd.AprPay == true && ppmd.MayPay == true && ppmd.JunPay == true)
                            returnStr = "二季度完成";
                        else
                            returnStr = "二季度未完成";
                        break;
                    case "3":
                        if (ppmd.JulPay == true && ppmd.AugPay == true && ppmd.SepPay == true)
                            returnStr = "三季度完成";
                        else
                            returnStr = "三季度未完成";
                        break;
                    case "4":
                        if (ppmd.OctPay == true && ppmd.NovPay == true && ppmd.DecPay == true)
                            returnStr = "四季度完成";
                        else
                            returnStr = "四季度未完成";
                        break;
                    // An unknown quarter character leaves the default not-complete text.
                    default:
                        break;
                }
            }
            else
                returnStr = "计划未找到";
            // The single return point hands back one of the four quarter texts, the default, or
            // the plan-not-found text.
            return returnStr;
        }
        /// <summary>
        /// 界面JqGrid绑定，
        /// 本组织 OrganizeID
        /// </summary>
        /// <param name="pagination"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string BeginDate, string EndDate, string OrgID, string Type, string org)
        {
            // Grid action for organization-wide lists; the org argument picks which service query
            // runs.
            Stopwatch st = CommonHelper.TimerStart();
            // As in ListJsonForGrid, the grid's requested sort is replaced by newest creation time
            // first.
            jqgridparam.sidx = "Sys_CreateTime";
            jqgridparam.sord = "desc";
            // Starts empty, so an org value other than "com" or "party" returns a grid with no
            // rows.
            IList<PaymentRecords> ExpList = new List<PaymentRecords>();
            // The "com" branch lists records at company scope and passes an organization code to
            // the service as the last argument.
            if (org == "com")
            {
                // When no organization was picked, the company's top organization is looked up and
                // used instead.
                if (string.IsNullOrEmpty(OrgID))
                {
                    JqGridParam jq = new JqGridParam();
                    IList<TOrganize> ListOrg = new List<TOrganize>();
                    // The four property names, operators and values are matched by position:
                    // company ID, organization type, organization code and organization level.
                    string[] propertyName = new string[] { TOrganize.PropertyNameCompanyID, TOrganize.PropertyNameOrganizeType, TOrganize.PropertyNameOrganizeCode, TOrganize.PropertyNameOrganizeLevel };
                    // Some operators carry spaces around "="; they are passed as they stand, and
                    // the service decides how the spacing is treated.
                    string[] opers = { "=", " = ", "=", " = " };
                    // Matches the current user's company, type "2" and code "1"; the level value
                    // is an empty string.
                    string[] propertyValue = { CurrentLoginUser.CompanyID.ToString(), "2", "1", "" };
                    ListOrg = _ITOrganizeBll.FindListByPropertyHql(ref jq, propertyName, propertyValue, opers);
                    // The first matching organization becomes OrgID; the code takes no further
                    // notice of any other match.
                    OrgID = ListOrg.First().TOrganizeOID.ToString();
                    // In this branch the organization code passed is the literal "1", the same
                    // code used in the lookup above.
                    ExpList = _IPaymentRecordsBll.FindListCompanyForGrid(jqgridparam, BeginDate, EndDate, keywords, OrgID, Type, "1");
                }
                else
                {
                    // OrgID must be a GUID string here; Guid.Parse throws a FormatException
                    // otherwise, and nothing in this action catches it.
                    TOrganize tor = _ITOrganizeBll.FindEntityByGet(Guid.Parse(OrgID));
                    // Passes the picked organization's own code, so the service receives the code
                    // that matches the chosen OrgID.
                    ExpList = _IPaymentRecordsBll.FindListCompanyForGrid(jqgridparam, BeginDate, EndDate, keywords, OrgID, Type, tor.OrganizeCode);
                }

            }
            else if (org == "party")
            {
                // The "party" branch uses the branch-level query, which takes OrgID and Type but
                // no organization code, and uses OrgID as sent, even if empty.
                ExpList = _IPaymentRecordsBll.FindListSelfJsonForGrid(jqgridparam, BeginDate, EndDate, keywords, OrgID, Type);
            }

            // The projection matches ListSelfJsonForGridOnlyUser, so both screens get the same row
            // columns.
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(st),

                rows = (from entity in ExpList
                        select new
                        {
                            // Each row may cost a creator lookup, a payer lookup and up to four
                            // plan lookups. Attach is cut to the text after its last dash, as in
                            // the personal list.
                            username = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            #region
                            PaymentRecordsOID = entity.PaymentRecordsOID,
                            Money = entity.Money,
                            OutTradeNo = entity.OutTradeNo,
                            TimeStart = entity.TimeStart == null ? "" : entity.TimeStart.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            TimeExpire = entity.TimeExpire == null ? "" : entity.TimeExpire.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            TradeType = entity.TradeType,
                            LimitPay = entity.LimitPay,
                            ProductID = entity.ProductID,
                            Payer = entity.Payer != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Payer).UserName : "",
                            TransactionID = entity.TransactionID,
                            TimeEndPay = entity.TimeEndPay == null ? "" : entity.TimeEndPay.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Attach = string.IsNullOrEmpty(entity.Attach) ? "" : entity.Attach.Substring(entity.Attach.LastIndexOf("-") + 1, entity.Attach.Length - entity.Attach.LastIndexOf("-") - 1),
                            FeeType = entity.FeeType,
                            IsFinish = entity.IsFinish,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            OrderNo = entity.OrderNo,
                            Backup1 = entity.Backup1,
                            Backup2 = entity.Backup2,
                            Backup3 = entity.Backup3,
                            Backup4 = entity.Backup4,
                            Backup5 = entity.Backup5,
                            ToBusiness = entity.ToBusiness,
                            ToBusiness2 = entity.ToBusiness2,
                            ToBusiness3 = entity.ToBusiness3,
                            BranchName = _IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness) == null ? "" : _IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness).PartyBranchName,
                            PlanFee = GetPlanFee(_IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness), entity.OutTradeNoSN),
                            SeasonFinished = GetSeasonFinished(_IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness), entity.OutTradeNoSN)
                            #endregion
                        })
            };
            // The response has the same paging fields as the other grid actions, with the rows
            // from whichever branch ran.
            return Content(JsonHelper.ToJson(data));
        }
        #endregion

        #region 表单操作应用
        /// <summary>
        /// 通过Get方式获得表单数据
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPostAttribute]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // ppmd stays null when no plan is found, and every plan-based field below then falls
            // back to an empty or zero value.
            PaymentRecords entity = null;
            PaymentPartyMembershipDues ppmd = null;
            // An empty key means a new blank form; any other value must parse as a GUID, and the
            // record it names is loaded.
            if (KeyValue != "")
            {
                // The loaded record's ToBusiness value is used at once as the key of its dues
                // plan.
                entity = _IPaymentRecordsBll.LoadFromId(Guid.Parse(KeyValue));
                // The plan is found by matching its OID to ToBusiness; only the first match is
                // used.
                IList<PaymentPartyMembershipDues> ppmds = _IPaymentPartyMembershipDuesBll.FindListByPropertyHql(new string[] { PaymentPartyMembershipDues.PropertyNamePPmdOID }, new string[] { entity.ToBusiness.ToString() }, new string[] { "=" }, "");
                if (ppmds.Count > 0)
                {
                    ppmd = ppmds[0];
                }
            }
            else
            {
                // A new entity has a default GUID, so the form below is given a freshly generated
                // PaymentRecordsOID.
                entity = new PaymentRecords();
            }
            #region 序列化表单数据
            // Null strings become "", null dates stay null, and most null flags default to true.
            // IDN falls back to the current user's value. Payer, creator and editor GUIDs are
            // turned into user names; PayerBranch reads the payer's branch name. IsSubscribe is
            // true whenever any value is stored, whatever that value is. The four "SeasonFinished"
            // fields hold the fees for quarters 1 to 4, because a serial with no dash makes
            // GetPlanFee read that digit directly.
            var jsonData = new
            {
                PaymentRecordsOID = entity.PaymentRecordsOID == default(Guid) ? Guid.NewGuid() : entity.PaymentRecordsOID,
                Money = entity.Money = entity.Money,
                OutTradeNo = entity.OutTradeNo == null ? "" : entity.OutTradeNo,
                TimeStart = entity.TimeStart == null ? null : entity.TimeStart.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TimeExpire = entity.TimeExpire == null ? null : entity.TimeExpire.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TradeType = entity.TradeType == null ? "" : entity.TradeType,
                LimitPay = entity.LimitPay == null ? "" : entity.LimitPay,
                ProductID = entity.ProductID != Guid.Empty ? entity.ProductID : Guid.Empty,
                Payer = entity.Payer != Guid.Empty ? _ITUserBll.Get(entity.Payer).UserName : "",
                PayerBranch = entity.Payer != Guid.Empty ? _ITUserBll.Get(entity.Payer).PartyBranchName : "",
                TransactionID = entity.TransactionID == null ? "" : entity.TransactionID,
                TimeEndPay = entity.TimeEndPay == null ? null : entity.TimeEndPay.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Attach = string.IsNullOrEmpty(entity.Attach) ? "" : entity.Attach.Substring(entity.Attach.LastIndexOf("-") + 1, entity.Attach.Length - entity.Attach.LastIndexOf("-") - 1),
                FeeType = entity.FeeType == null ? "" : entity.FeeType,
                IsFinish = entity.IsFinish == null ? true : entity.IsFinish,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? null : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.Get(entity.Sys_Creater).UserName : "",
                EditDate = entity.EditDate == null ? null : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId != Guid.Empty ? _ITUserBll.Get(entity.EditUserId).UserName : "",
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
                ToBusiness = entity.ToBusiness != Guid.Empty ? entity.ToBusiness : Guid.Empty,
                ToBusiness2 = entity.ToBusiness2 != Guid.Empty ? entity.ToBusiness2 : Guid.Empty,
                ToBusiness3 = entity.ToBusiness3 != Guid.Empty ? entity.ToBusiness3 : Guid.Empty,
                //微信支付用
                SpbillCreateIp = entity.SpbillCreateIp == null ? "" : entity.SpbillCreateIp,
                PrepayId = entity.PrepayId == null ? "" : entity.PrepayId,
                Body = entity.Body == null ? "" : entity.Body,
                CreateIp = entity.CreateIp == null ? "" : entity.CreateIp,
                PhoneModel = entity.PhoneModel == null ? "" : entity.PhoneModel,
                ResultCode = entity.ResultCode == null ? "" : entity.ResultCode,
                ErrCodeDes = entity.ErrCodeDes == null ? "" : entity.ErrCodeDes,
                Openid = entity.Openid == null ? "" : entity.Openid,
                IsSubscribe = entity.IsSubscribe != null,
                BankType = entity.BankType == null ? "" : entity.BankType,
                //缴费计划相关
                BranchName = _IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness) == null ? "" : _IPaymentPartyMembershipDuesBll.FindEntityByGet(entity.ToBusiness).PartyBranchName,
                PlanFee = GetPlanFee(ppmd, entity.OutTradeNoSN),//总额
                SeasonFinished = GetSeasonFinished(ppmd, entity.OutTradeNoSN),//一 二 三 四季度完成
                YearPay = ppmd == null ? null : ppmd.YearPay,//全年一次性支付？
                JanPay = GetMonthPay(ppmd, "Jan"),
                FebPay = GetMonthPay(ppmd, "Feb"),
                MarPay = GetMonthPay(ppmd, "Mar"),
                AprPay = GetMonthPay(ppmd, "Apr"),
                MayPay = GetMonthPay(ppmd, "May"),
                JunPay = GetMonthPay(ppmd, "Jun"),
                JulPay = GetMonthPay(ppmd, "Jul"),
                AugPay = GetMonthPay(ppmd, "Aug"),
                SepPay = GetMonthPay(ppmd, "Sep"),
                OctPay = GetMonthPay(ppmd, "Oct"),
                NovPay = GetMonthPay(ppmd, "Nov"),
                DecPay = GetMonthPay(ppmd, "Dec"),
                //季度费
                JanSeasonFinished = GetPlanFee(ppmd, "1"),
                FebSeasonFinished = GetPlanFee(ppmd, "2"),
                MarSeasonFinished = GetPlanFee(ppmd, "3"),
                AprSeasonFinished = GetPlanFee(ppmd, "4"),

                Total = ppmd == null ? 0 : ppmd.Total

                #endregion
            };
            // The anonymous object is serialized by JsonHelper and returned as plain content, not
            // through JsonResult.
            string strJson = JsonHelper.ToJson(jsonData);
            return Content(strJson);
        }
        /// <summary>
        /// 获取月费
        /// </summary>
        /// <param name="ppmd"></param>
        /// <param name="Month"></param>
        /// <returns></returns>
        public string GetMonthPay(PaymentPartyMembershipDues ppmd, string Month)
        {
            // A missing plan gives an empty string for every month.
            if (ppmd != null)
            {
                // Keys are the case-sensitive three-letter English month names that EntityJson
                // passes; any other key returns "".
                switch (Month)
                {
                    case "Jan":
                        return ppmd.Jan.ToString();
                    case "Feb":
                        return ppmd.Feb.ToString();
                    case "Mar":
                        return ppmd.Mar.ToString();
                    case "Apr":
                        return ppmd.Apr.ToString();
                    case "May":
                        return ppmd.May.ToString();
                    case "Jun":
                        return ppmd.Jun.ToString();
                    case "Jul":
                        return ppmd.Jul.ToString();
                    case "Aug":
                        return ppmd.Aug.ToString();
                    case "Sep":
                        return ppmd.Sep.ToString();
                    case "Oct":
                        return ppmd.Oct.ToString();
                    case "Nov":
                        return ppmd.Nov.ToString();
                    case "Dec":
                        return ppmd.Dec.ToString();
                    // An unmatched key, such as "jan" in lower case, falls through to an empty
                    // amount.
                    default:
                        return "";
                }
            }
            else
                return "";
        }
        /// <summary>
        /// 保存缴费订单
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="project"></param>
        /// <param name="money"></param>
        /// <param name="phoneModel"></param>
        /// <param name="frequency"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        [HttpPostAttribute]
        public ActionResult SaveOrder(string entityId, string project, string money, string phoneModel, string frequency, string month)
        {
            // Every failure in this block, such as a money string that does not parse or an
            // entityId that is not a GUID, becomes a JSON message with Code "-1" instead of an
            // exception.
            try
            {
                // Counts this user's earlier orders for the same frequency and month against the
                // same plan (ToBusiness), matching the serial with "like"; the count becomes the
                // next sequence number.
                List<PaymentRecords> PaymentRecordss = _IPaymentRecordsBll.FindListByPropertyHql(new string[] { PaymentRecords.PropertyNamePayer, PaymentRecords.PropertyNameOutTradeNoSN, PaymentRecords.PropertyNameToBusiness }, new string[] { CurrentUser.TUserOID.ToString(), frequency + "-" + month, entityId }, new string[] { "=", "like", "=" }).ToList();
                // The count stays 0 when the query returns null or an empty list.
                int i = 0;
                if (PaymentRecordss != null && PaymentRecordss.Count > 0)
                {
                    i = PaymentRecordss.Count;
                }
                else
                {
                    i = 0;
                }
                // Each call builds a new record with a new GUID, so repeated calls add orders and
                // never update one.
                PaymentRecords entity = new PaymentRecords();
                entity.PaymentRecordsOID = Guid.NewGuid();
                // Decimal.Parse uses the server's current culture, so the accepted decimal
                // separator depends on that setting.
                entity.Money = Decimal.Parse(money);
                // Body is the configured account prefix, a dash and the project text.
                entity.Body = _payAccountAbbr + "-" + project;
                // The merchant trade number comes from the payment API helper and is separate from
                // the OutTradeNoSN serial built below.
                entity.OutTradeNo = Support.WxPayApi.GenerateOutTradeNo();
                entity.TradeType = "MWEB";
                entity.LimitPay = "WeChatPay";
                // Every order made here carries this fixed product GUID.
                entity.ProductID = new Guid("E883DE14-02E3-477E-918D-1C0946FD5743");
                entity.Payer = CurrentUser.TUserOID;
                // With 2 earlier matches the serial is frequency + "-" + month + "-0003";
                // GetPlanFee and GetSeasonFinished later read the first character of month from it
                // as the quarter.
                entity.OutTradeNoSN = frequency + "-" + month + "-" + (i + 1).ToString().PadLeft(4, '0');
                // The project is placed after the last dash, which the grid and form projections
                // rely on to show only the project; a dash inside the project itself would shorten
                // that text.
                entity.Attach = CurrentUser.UserName + "(" + CurrentUser.TUserOID + ")" + "-" + project;
                entity.FeeType = "CNY";
                entity.IsFinish = false;
                // The plan GUID links the order to its dues plan, which the lists and forms use
                // for branch name and fees.
                entity.ToBusiness = new Guid(entityId);
                entity.Sys_CreateTime = DateTime.Now;
                entity.Sys_Creater = CurrentUser.TUserOID;
                // Stores the client address as the request reports it.
                entity.CreateIp = this.HttpContext.Request.UserHostAddress;
                entity.PhoneModel = phoneModel;

                // The order is saved with IsFinish false; nothing in this action marks it as paid.
                _IPaymentRecordsBll.SaveOrUpdate(entity);
                //返回信息
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                // On success the new record's GUID is returned in Message, so the caller can use
                // it as the key for later requests.
                jsonMessage.Message = entity.PaymentRecordsOID.ToString();
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                //返回信息
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                // The exception text is appended to the failure message that the client receives.
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }
        /// <summary>
        /// 获取call_back调用表单数据
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpGetAttribute]
        [ValidateInput(false)]
        public ActionResult GetEntityJsonBy(string entityId, string keyValue)
        {
            // Returns the first record that matches the plan, the serial pattern and a ResultCode
            // of "SUCCESS", so only orders with a successful result are found.
            PaymentRecords entity = null;
            // keyValue is matched with "like" against OutTradeNoSN; which records match depends on
            // the pattern the caller sends and how the service applies it.
            entity = _IPaymentRecordsBll.FindListByPropertyHql(new string[] { PaymentRecords.PropertyNameToBusiness, PaymentRecords.PropertyNameOutTradeNoSN, PaymentRecords.PropertyNameResultCode }, new string[] { entityId, keyValue, "SUCCESS" }, new string[] { "=", "like", "=" }).FirstOrDefault();
            // With no successful match the action returns an empty JSON object instead of an
            // error.
            if (entity == null)
            {
                return Content("{}");
            }
            #region 序列化表单数据
            // Unlike EntityJson, null dates become the current time in the server culture's
            // default format, not the fixed "yyyy-MM-dd HH:mm:ss" form. Payer, creator and editor
            // stay GUIDs, Attach is returned in full, and no plan fields are added.
            var jsonData = new
            {
                username = entity.Sys_Creater != Guid.Empty ? _ITUserBll.Get(entity.Sys_Creater).UserName : "",
                PaymentRecordsOID = entity.PaymentRecordsOID == default(Guid) ? Guid.NewGuid() : entity.PaymentRecordsOID,
                Money = entity.Money = entity.Money,
                OutTradeNo = entity.OutTradeNo == null ? "" : entity.OutTradeNo,
                TimeStart = entity.TimeStart == null ? DateTime.Now.ToString() : entity.TimeStart.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TimeExpire = entity.TimeExpire == null ? DateTime.Now.ToString() : entity.TimeExpire.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                TradeType = entity.TradeType == null ? "" : entity.TradeType,
                LimitPay = entity.LimitPay == null ? "" : entity.LimitPay,
                ProductID = entity.ProductID != Guid.Empty ? entity.ProductID : Guid.Empty,
                Payer = entity.Payer != Guid.Empty ? entity.Payer : Guid.Empty,
                TransactionID = entity.TransactionID == null ? "" : entity.TransactionID,
                TimeEndPay = entity.TimeEndPay == null ? DateTime.Now.ToString() : entity.TimeEndPay.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Attach = entity.Attach == null ? "" : entity.Attach,
                FeeType = entity.FeeType == null ? "" : entity.FeeType,
                IsFinish = entity.IsFinish == null ? true : entity.IsFinish,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? entity.Sys_Creater : Guid.Empty,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId != Guid.Empty ? entity.EditUserId : Guid.Empty,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
                ToBusiness = entity.ToBusiness != Guid.Empty ? entity.ToBusiness : Guid.Empty,
                ToBusiness2 = entity.ToBusiness2 != Guid.Empty ? entity.ToBusiness2 : Guid.Empty,
                ToBusiness3 = entity.ToBusiness3 != Guid.Empty ? entity.ToBusiness3 : Guid.Empty,
                //微信支付用
                SpbillCreateIp = entity.SpbillCreateIp == null ? "" : entity.SpbillCreateIp,
                PrepayId = entity.PrepayId == null ? "" : entity.PrepayId,
                Body = entity.Body == null ? "" : entity.Body,
                CreateIp = entity.CreateIp == null ? "" : entity.CreateIp,
                PhoneModel = entity.PhoneModel == null ? "" : entity.PhoneModel,
                ResultCode = entity.ResultCode == null ? "" : entity.ResultCode,
                ErrCodeDes = entity.ErrCodeDes == null ? "" : entity.ErrCodeDes,
                Openid = entity.Openid == null ? "" : entity.Openid,
                IsSubscribe = entity.IsSubscribe != null,
                BankType = entity.BankType == null ? "" : entity.BankType

                #endregion
            };
            // Serialized the same way as EntityJson and returned as plain content.
            string strJson = JsonHelper.ToJson(jsonData);
            return Content(strJson);
        }
        #endregion

        #region 视图功能
        /// <summary>
        /// 显示页面
        /// </summary>
        /// <returns></returns>
        public ActionResult CompanyPaymentRecordsList()
        {
            // Returns the company-level list page; its grid data comes from ListSelfJsonForGrid.
            return View();
        }
        /// <summary>
        /// 显示页面
        /// </summary>
        /// <returns></returns>
        public ActionResult PartyPaymentRecordsList()
        {
            // Returns the branch-level list page, which can call ListSelfJsonForGrid with org set
            // to "party".
            return View();
        }
        /// <summary>
        /// 显示页面
        /// </summary>
        /// <returns></returns>
        public ActionResult PersonalPaymentRecordsList()
        {
            // Returns the personal list page; its grid can use ListSelfJsonForGridOnlyUser to show
            // only the current user's records.
            return View();
        }
        #endregion
    }
}
