/*
 * Serves intranet search results and meeting statistics as JSON text for a client grid and charts.
 * Each action starts a stopwatch and hands the query to the injected IIntranetBll. It wraps the
 * result in an anonymous object with a costtime field from CommonHelper.TimerEnd and serializes it
 * with ToJson. The actions share no state except that service.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{

           public class IntranetController : PublicController
    {

        /// <summary>
        /// Every action calls this property, so it must be set before any request reaches the
        /// controller.
        /// </summary>
        public IIntranetBll _IIntranetBll { get; set; }

        /// <summary>
        /// 内网检索列表数据Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="content"></param>
        /// <param name="orgId"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string content, string orgId)
        {
            Stopwatch sw = CommonHelper.TimerStart();

            // jqgridparam is passed by ref, and total, page and records are read back from it
            // after the call to fill the paging fields of the response.
            IList<Intranet> listData = _IIntranetBll.GlobalSearch(ref jqgridparam, content, orgId);
            // Only these six fields are sent per row, so other Intranet columns never reach the
            // client.
            var listDataMetadata = listData.Select(entity => new
            {
                entity.Id,
                entity.Title,
                entity.CreateTime,
                entity.Type,
                entity.Abstract,
                entity.FileType
            });
            var myresult = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = listDataMetadata
            };
            return Content(myresult.ToJson());
        }

        /// <summary>
        /// 会议统计
        /// </summary>
        /// <returns></returns>
        public ActionResult MeetingStatistics()
        {
            Stopwatch sw = CommonHelper.TimerStart();
            var meetingStatistics = _IIntranetBll.MeetingStatistics();

            var result = new
            {
                costtime = CommonHelper.TimerEnd(sw),
                meetingStatistics = meetingStatistics
            };
            return Content(result.ToJson());
        }

        /// <summary>
        /// 会议统计
        /// </summary>
        /// <returns></returns>
        public ActionResult MeetingStatisticsByTime(string companyID,int year)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // new Guid(companyID) throws ArgumentNullException for a missing companyID and
            // FormatException for a malformed one. Neither is caught, so the request fails instead
            // of returning JSON.
            var meetingStatistics = _IIntranetBll.MeetingStatisticsByTime(new Guid(companyID), year);
            var result = new
            {
                costtime = CommonHelper.TimerEnd(sw),
                meetingStatistics = meetingStatistics
            };
            return Content(result.ToJson());
        }

        /// <summary>
        /// 会议统计
        /// </summary>
        /// <returns></returns>
        public ActionResult MeetingStatisticsByOrgTime(int meetingType,int year)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            var meetingStatistics = _IIntranetBll.MeetingStatisticsByOrgTime(meetingType, year);
            var result = new
            {
                costtime = CommonHelper.TimerEnd(sw),
                meetingStatistics = meetingStatistics
            };
            return Content(result.ToJson());
        }
    }


}
