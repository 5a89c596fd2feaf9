/*
 * Handles two kinds of meeting requests: scan-to-check-in from a phone, and JSON counts for the
 * meeting charts, alongside actions that only render views. Check-in loads the meeting and the
 * caller's feedback record, then stamps the check-in time, lateness and location on that record
 * and saves it. Every check-in outcome, including thrown exceptions, is returned as a JsonMessage
 * with Code "1" or "-1". The statistics actions count meetings by type codes "1" to "4" through
 * _IPMeetingBll, per calendar month, company or both, and shape the numbers into small objects for
 * the client charts.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Linq;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public partial class PMeetingController : PublicController
    {
        /// <summary>
        /// Read from the Redirect app setting each time a controller instance is created; it is
        /// null when the key is absent.
        /// </summary>
        private string _redirect = System.Configuration.ConfigurationManager.AppSettings["Redirect"];

        #region 页面
        #region 手机端
        /// <summary>
        /// 扫码签到校验
        /// </summary>
        /// <param name="MeetingID">会议ID</param>
        /// <param name="DomainName">扫码人域名账户</param>
        /// <param name="latitude">当前位置纬度</param>
        /// <param name="longitude">当前位置经度</param>
        /// <param name="name">当前位置名称</param>
        /// <param name="address">当前位置地址</param>
        /// <returns></returns>
        public ActionResult ValidateCheckInMeeting(string MeetingID, string DomainName, string latitude, string longitude, string name, string address)
        {
            // Any exception below, such as a malformed MeetingID failing Guid.Parse, a meeting
            // that is not found, or a meeting without PlanStartTime, lands in the catch and
            // becomes a failure message carrying the exception text.
            try
            {
                if (!string.IsNullOrEmpty(MeetingID) && !string.IsNullOrEmpty(DomainName))
                {
                    // Only the logged-in user can check in, and only for themselves. A missing
                    // login, or a DomainName that differs from the session's own, ignoring case,
                    // is refused before any data is read.
                    if (CurrentLoginUser == null || !string.Equals(CurrentLoginUser.DomainName, DomainName, StringComparison.OrdinalIgnoreCase))
                    {
                        JsonMessage JM = new JsonMessage();
                        JM.Success = false;
                        JM.Code = "-1";
                        JM.Message = "只能为本人签到";
                        return Content(JsonHelper.ToJson(JM));
                    }
                    PMeeting meetingEntity = new PMeeting();
                    meetingEntity = _IPMeetingBll.FindEntityByGet(Guid.Parse(MeetingID));

                    DateTime NowTime = DateTime.Now;
                    // Check-in opens 10 minutes before the planned start. For a meeting planned at
                    // 14:00, a scan at 13:49 is refused and one at 13:50 is accepted. There is no
                    // upper limit, so a scan long after the meeting still passes this test.
                    if (NowTime.CompareTo(meetingEntity.PlanStartTime.Value.AddMinutes(-10)) < 0)
                    {
                        JsonMessage JM = new JsonMessage();
                        JM.Success = false;
                        JM.Code = "-1";
                        JM.Message = "会议还未开始";
                        return Content(JsonHelper.ToJson(JM));
                    }
                    // The caller must already have a feedback row for this meeting, matched by
                    // meeting id and domain name. That row is what gets updated, so check-in never
                    // creates a new row.
                    IList<PFeedback> feedbackList = new List<PFeedback>();
                    string[] proName = { PFeedback.PropertyNameEntity, PFeedback.PropertyNameDomainName };
                    string[] proType = { "=", "=" };
                    string[] proValue = { MeetingID, DomainName };
                    JqGridParam jqGridParam = new JqGridParam();
                    // A fresh JqGridParam is passed only because the query needs one by ref; the
                    // paging values it comes back with are not used.
                    feedbackList = _IPFeedbackBll.FindListByPropertyHql(ref jqGridParam, proName, proValue, proType);
                    if (feedbackList.Count > 0)
                    {
                        // A set CheckInTime means the user has already checked in. Only the first
                        // matching row is examined, so later duplicates for the same meeting and
                        // user are never touched.
                        if (!feedbackList[0].CheckInTime.HasValue)
                        {
                            feedbackList[0].IsJoined = true;
                            feedbackList[0].CheckInTime = DateTime.Now;
                            // Lateness is measured from the planned start, not from when check-in
                            // opened. It must exceed 30 whole minutes: with a 14:00 start,
                            // 14:30:00 is on time and 14:30:01 is late.
                            if ((DateTime.Now - meetingEntity.PlanStartTime.Value).TotalMinutes > 30)
                            {
                                feedbackList[0].IsLate = true;
                            }
                            else
                            {
                                feedbackList[0].IsLate = false;
                            }
                            // Stored as "latitude,longitude" exactly as received, for example
                            // "31.23,121.47", with no parsing or range check.
                            feedbackList[0].LatLon = latitude + "," + longitude;
                            feedbackList[0].AddName = name;
                            feedbackList[0].Address = address;
                            _IPFeedbackBll.SaveOrUpdate(feedbackList[0]);
                            JsonMessage JM = new JsonMessage();
                            JM.Success = true;
                            JM.Code = "1";
                            JM.Message = "扫描签到成功";
                            // Success and the later failure paths return JM.ToString(), while the
                            // two earlier refusals use JsonHelper.ToJson(JM), so clients receive
                            // both serialisations.
                            return Content(JM.ToString());
                        }
                        else
                        {
                            JsonMessage JM = new JsonMessage();
                            JM.Success = false;
                            JM.Code = "-1";
                            JM.Message = "你已签到，请勿重复签到";
                            return Content(JM.ToString());
                        }
                    }
                    else
                    {
                        JsonMessage JM = new JsonMessage();
                        JM.Success = false;
                        JM.Code = "-1";
                        JM.Message = "该会议未将您列入参会人员";
                        return Content(JM.ToString());
                    }
                }
                else
                {
                    JsonMessage JM = new JsonMessage();
                    JM.Success = false;
                    JM.Code = "-1";
                    JM.Message = "操作失败：会议编号或扫码人域名有误";
                    return Content(JM.ToString());
                }
            }
            catch (Exception ex)
            {
                JsonMessage JM = new JsonMessage();
                JM.Success = false;
                JM.Code = "-1";
                JM.Message = "操作失败：" + ex.Message;
                return Content(JM.ToString());
            }
        }
        #endregion
        #region 系统pc端
        /// <summary>
        /// 显示二维码页面
        /// </summary>
        /// <returns></returns>
        public ActionResult ShowQRCodeImage()
        {
            return View();
        }
        /// <summary>
        /// 获取会议签到列表
        /// </summary>
        /// <returns></returns>
        public ActionResult SignInTable()
        {
            return View();
        }
        /// <summary>
        /// 获取会议记录列表
        /// </summary>
        /// <returns></returns>
        public ActionResult MeetingRecordTable()
        {
            return View();
        }
        /// <summary>
        /// 发会议通知
        /// </summary>
        /// <returns></returns>
        public ActionResult SendNotice()
        {
            return View();
        }
        /// <summary>
        /// 我的会议
        /// </summary>
        /// <returns></returns>
        public ActionResult MyMeetingList()
        {
            return View();
        }
        /// <summary>
        /// 请假页面
        /// </summary>
        /// <returns></returns>
        public ActionResult AskForLeave()
        {
            return View();
        }
        /// <summary>
        /// 编辑会议内容
        /// </summary>
        /// <returns></returns>
        public ActionResult EditMeetingContent()
        {
            return View();
        }
        /// <summary>
        /// 我主持的会议列表
        /// </summary>
        /// <returns></returns>
        public ActionResult MyHostMeetingList()
        {
            return View();
        }
        /// <summary>
        /// 公司级会议列表
        /// </summary>
        /// <returns></returns>
        public ActionResult CompanyMeetingList()
        {
            return View();
        }
        /// <summary>
        /// 支部级会议列表
        /// </summary>
        /// <returns></returns>
        public ActionResult BranchMeetingList()
        {
            return View();
        }
        /// <summary>
        /// 支部级会议列表：支部委员
        /// </summary>
        /// <returns></returns>
        public ActionResult BranchMeetingListForAss()
        {
            return View();
        }

        #endregion
        #endregion
        #region 统计
        public ActionResult AnalysisMeeting()
        {
            return View();
        }
        public ActionResult PublicQueryList()
        {
            return View();
        }
        //三会一课饼图统计
        public ActionResult AnalysisMeetingNumber()
        {
            List<Tuple<int, string>> result = new List<Tuple<int, string>>();
            JqGridParam jqGridParam = new JqGridParam();

            IList<PMeeting> meetinglist1 = new List<PMeeting>();
            // All four calls share one JqGridParam and pass an empty first filter, and each chart
            // slice is just the length of the returned list.
            meetinglist1 = _IPMeetingBll.FindMeetingByType(ref jqGridParam, "", "1");
            IList<PMeeting> meetinglist2 = new List<PMeeting>();
            meetinglist2 = _IPMeetingBll.FindMeetingByType(ref jqGridParam, "", "2");
            IList<PMeeting> meetinglist3 = new List<PMeeting>();
            meetinglist3 = _IPMeetingBll.FindMeetingByType(ref jqGridParam, "", "3");
            IList<PMeeting> meetinglist4 = new List<PMeeting>();
            meetinglist4 = _IPMeetingBll.FindMeetingByType(ref jqGridParam, "", "4");

            // Type codes map to slices in this order: 1 branch member meeting, 2 branch committee,
            // 3 party group, 4 party lecture. The same codes are used by every counting action in
            // this file.
            result.Add(new Tuple<int, string>(meetinglist1.Count, "支部党员大会"));
            result.Add(new Tuple<int, string>(meetinglist2.Count, "支部委员会"));
            result.Add(new Tuple<int, string>(meetinglist3.Count, "党小组会"));
            result.Add(new Tuple<int, string>(meetinglist4.Count, "党课"));

            // Serialised as an array of {y, label} objects, for example [{"y":5,"label":"支部党员大会"},
            // …], one per type in code order.
            var c = result.Select(i => new { y = i.Item1, label = i.Item2 });
            return Content(JsonConvert.SerializeObject(c));
        }
        /// <summary>
        /// 获取本月三会一课数量
        /// </summary>
        /// <returns></returns>
        public ActionResult GetMonthlySHYKCount()
        {
            int ShCount = 0, EhCount = 0, YhCount = 0, YkCount = 0;

            DateTime dt = DateTime.Now;
            // Truncates to the first day of the current month. The range end adds one month and
            // steps back one day, so the range is the 1st to the last day of the month, for
            // example 1 February to 29 February in a leap year. Both ends are passed as
            // culture-formatted strings.
            dt = new DateTime(dt.Year, dt.Month, 1);
            ShCount = _IPMeetingBll.GetMonthlyMeetingNumber(dt.ToString(), dt.AddMonths(1).AddDays(-1).ToString(), "", "1");
            EhCount = _IPMeetingBll.GetMonthlyMeetingNumber(dt.ToString(), dt.AddMonths(1).AddDays(-1).ToString(), "", "2");
            YhCount = _IPMeetingBll.GetMonthlyMeetingNumber(dt.ToString(), dt.AddMonths(1).AddDays(-1).ToString(), "", "3");
            YkCount = _IPMeetingBll.GetMonthlyMeetingNumber(dt.ToString(), dt.AddMonths(1).AddDays(-1).ToString(), "", "4");

            // The four per-type counts are added, so the client receives a single number rather
            // than a breakdown.
            return Content(JsonHelper.ToJson(ShCount + EhCount + YhCount + YkCount));
        }
        /// <summary>
        /// 获取本月会议数量
        /// </summary>
        /// <param name="meetingType">1:支部党员大会；2：支部委员会；3：党小组会；4:党课</param>
        /// <returns></returns>
        public ActionResult GetMonthlyMeetingCount(string meetingType)
        {
            int Count = 0;

            DateTime dt = DateTime.Now;
            dt = new DateTime(dt.Year, dt.Month, 1);
            // The meetingType string is handed straight to the query, so any code outside 1 to 4
            // is counted however that query treats it.
            Count = _IPMeetingBll.GetMonthlyMeetingNumber(dt.ToString(), dt.AddMonths(1).AddDays(-1).ToString(), "", meetingType);

            return Content(JsonHelper.ToJson(Count));
        }
        /// <summary>
        /// 每月三会一课数量统计折线图
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisMonthlyMeetingNumber()
        {
            string[] month = new string[12];
            int[] shClass = new int[12];
            int[] ehClass = new int[12];
            int[] yhClass = new int[12];
            int[] ykClass = new int[12];
            int[] allClass = new int[12];

            // Index i holds the month i months back, so index 0 is the current month and index 11
            // is eleven months ago. Every returned array therefore runs from newest to oldest,
            // even though the loop counts down.
            for (int i = 11; i >= 0; i--)
            {
                // Stored as a culture-dependent short date string, then parsed back with
                // ToDateTime to build the month's last day. Both the formatting and the parsing
                // rely on the same culture.
                month[i] = new DateTime(DateTime.Now.AddMonths(-i).Year, DateTime.Now.AddMonths(-i).Month, 1).ToShortDateString();
                // The user's company organisation is looked up again on each of the 12 iterations;
                // the result does not change between them.
                TOrganize _org = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
                // A company with an empty ParentId is treated as the top level and gets counts
                // across all companies, using an empty company filter. Any other company is
                // limited to its own CompanyID.
                if (_org.ParentId.IsEmptyGuid())
                {
                    shClass[i] = _IPMeetingBll.GetMonthlyMeetingNumber(month[i].ToString(), month[i].ToDateTime()
                        .AddMonths(1).AddDays(-1).ToString(), "", "1");
                    ehClass[i] = _IPMeetingBll.GetMonthlyMeetingNumber(month[i].ToString(), month[i].ToDateTime()
                        .AddMonths(1).AddDays(-1).ToString(), "", "2");
                    yhClass[i] = _IPMeetingBll.GetMonthlyMeetingNumber(month[i].ToString(), month[i].ToDateTime()
                        .AddMonths(1).AddDays(-1).ToString(), "", "3");
                    ykClass[i] = _IPMeetingBll.GetMonthlyMeetingNumber(month[i].ToString(), month[i].ToDateTime()
                        .AddMonths(1).AddDays(-1).ToString(), "", "4");
                }
                else
                {
                    shClass[i] = _IPMeetingBll.GetMonthlyMeetingNumber(month[i].ToString(), month[i].ToDateTime()
                        .AddMonths(1).AddDays(-1).ToString(), CurrentLoginUser.CompanyID.ToString(), "1");
                    ehClass[i] = _IPMeetingBll.GetMonthlyMeetingNumber(month[i].ToString(), month[i].ToDateTime()
                        .AddMonths(1).AddDays(-1).ToString(), CurrentLoginUser.CompanyID.ToString(), "2");
                    yhClass[i] = _IPMeetingBll.GetMonthlyMeetingNumber(month[i].ToString(), month[i].ToDateTime()
                        .AddMonths(1).AddDays(-1).ToString(), CurrentLoginUser.CompanyID.ToString(), "3");
                    ykClass[i] = _IPMeetingBll.GetMonthlyMeetingNumber(month[i].ToString(), month[i].ToDateTime()
                        .AddMonths(1).AddDays(-1).ToString(), CurrentLoginUser.CompanyID.ToString(), "4");
                }

                // The per-month total is the sum of the four type counts, so f[i] =
                // b[i]+c[i]+d[i]+e[i] for every index.
                allClass[i] = shClass[i] + ehClass[i] + yhClass[i] + ykClass[i];
            }

            // The single-letter keys are the wire format the chart reads: a holds month labels, b
            // to e hold the four types in code order, and f holds totals.
            var c = new
            {
                a = month,
                b = shClass,
                c = ehClass,
                d = yhClass,
                e = ykClass,
                f = allClass
            };

            string json = JsonHelper.ToJson(c);

            return Content(json);
        }
        /// <summary>
        /// 各党支部三会一课数量统计柱状图
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisCompanyMeetingNumber()
        {
            IList<TOrganize> companyList = new List<TOrganize>();
            // This list defines the column order. companyNames, and each inner array of counts,
            // follow the same index, so company j's counts sit at position j.
            companyList = _ITOrganizeBll.FindOrgsByOrganizeType("1", "", "1", "");
            string[] companyNames = new string[companyList.Count];
            for (int j = 0; j < companyList.Count; j++)
            {
                companyNames[j] = companyList[j].OrgName;
            }

            string[] month = new string[12];
            // Same newest-first ordering as the monthly chart: month[0] is the current month.
            for (int k = 11; k >= 0; k--)
            {
                month[k] = new DateTime(DateTime.Now.AddMonths(-k).Year, DateTime.Now.AddMonths(-k).Month, 1).ToShortDateString();
            }

            JObject obj = new JObject();
            JArray array1 = new JArray(), array2 = new JArray(), array3 = new JArray(), array4 = new JArray();
            // These arrays are reused for every month. JArray.FromObject copies their current
            // values into new tokens, so each month keeps its own row even after the arrays are
            // overwritten.
            int[] sh = new int[companyList.Count], eh = new int[companyList.Count], yh = new int[companyList.Count], yk = new int[companyList.Count];
            foreach (var item in month)
            {
                // Each month makes 4 queries per company. With 10 companies the action runs 12 ×
                // 10 × 4 = 480 count queries.
                for (int i = 0; i < companyList.Count; i++)
                {
                    sh[i] = _IPMeetingBll.GetMonthlyMeetingNumber(item.ToString(), item.ToDateTime()
                            .AddMonths(1).AddDays(-1).ToString(),
                            companyList[i].CompanyID.ToString(), "1");
                    eh[i] = _IPMeetingBll.GetMonthlyMeetingNumber(item.ToString(), item.ToDateTime()
                            .AddMonths(1).AddDays(-1).ToString(),
                            companyList[i].CompanyID.ToString(), "2");
                    yh[i] = _IPMeetingBll.GetMonthlyMeetingNumber(item.ToString(), item.ToDateTime()
                            .AddMonths(1).AddDays(-1).ToString(),
                            companyList[i].CompanyID.ToString(), "3");
                    yk[i] = _IPMeetingBll.GetMonthlyMeetingNumber(item.ToString(), item.ToDateTime()
                            .AddMonths(1).AddDays(-1).ToString(),
                            companyList[i].CompanyID.ToString(), "4");
                }

                array1.Add(JArray.FromObject(sh));
                array2.Add(JArray.FromObject(eh));
                array3.Add(JArray.FromObject(yh));
                array4.Add(JArray.FromObject(yk));
            }

            // Labels are rewritten only after all queries, because the loop above still parses the
            // original date strings. The new form has no zero padding, for example "2024-5".
            for (int i = 0; i < month.Length; i++)
            {
                month[i] = month[i].ToDateTime().Year + "-" + month[i].ToDateTime().Month;
            }
            // sh, eh, yh and yk are each 12 rows, one per month in yText order, and each row holds
            // one count per company in xText order.
            var c = new
            {
                xText = companyNames,
                yText = month,
                sh = array1,
                eh = array2,
                yh = array3,
                yk = array4
            };

            string json = JsonHelper.ToJson(c);
            return Content(json);
        }
        /// <summary>
        /// 获取会议出席率
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisMeetingAttendanceRate()
        {
            int CountAll = 0, CountCheckIn = 0;
            JqGridParam jqGridParam = new JqGridParam();
            CountAll = _IPFeedbackBll.FindListByEntityTypeAndUser(ref jqGridParam, "1", "", "").Count;
            // Both counts come from the same query, with and without the final "1" filter. The
            // rate is their ratio, rounded to two decimals, then scaled to a percentage.
            CountCheckIn = _IPFeedbackBll.FindListByEntityTypeAndUser(ref jqGridParam, "1", "", "1").Count;

            // Rounding happens before scaling, so the result has whole-percent resolution. For 7
            // of 9, 0.777… becomes 0.78 and then 78. Zero feedback rows give 0 rather than a
            // division by zero.
            double result = CountAll == 0 ? 0 : Math.Round((double)CountCheckIn / (double)CountAll, 2) * 100;

            return Content(JsonHelper.ToJson(result));
        }
        #endregion
    }
}
