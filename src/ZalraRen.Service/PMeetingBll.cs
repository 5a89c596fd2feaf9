using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPMeetingBll : IBaseBll<PMeeting>
    {
        IList<PMeeting> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords, string meetingType);
        IList<PMeeting> GetListByUserPlanTime(ref JqGridParam jqgridparam, Guid userId, string isStarted, string keywords);
        IList<PMeeting> FindHostMeeting(ref JqGridParam jqgridparam, string keywords, string meetingType, string startTime, string endTime, string userOID);
        IList<PMeeting> FindMeetingByCreater(ref JqGridParam jqgridparam, string userOID, string keywords);
        IList<PMeeting> FindMeetingByType(ref JqGridParam jqgridparam, string keywords, string meetingType);
        int GetMonthlyMeetingNumber(string startTime, string endTime, string companyID, string meetingType);
    }

    public class PMeetingBll : BaseBll<PMeeting>, IPMeetingBll
    {
        /// <summary>The signed-in user's meetings whose process has not been started, of the type when given.</summary>
        public IList<PMeeting> FindSelfUnstartInfo(ref JqGridParam jqgridparam, string keywords, string meetingType)
        {
            var f = KeyWords(keywords).And("x.Sys_Creater = :me", "me", PublicController.LoginUserId)
                .And("(x.StartFlowFlag is null or x.StartFlowFlag = false)", null, null);
            return Find(ref jqgridparam, true, OfType(f, meetingType));
        }

        /// <summary>
        /// The meetings the user attends (a PFeedback row) or hosts: isStarted "1" those whose planned start
        /// has come, "0" those still to come, else all.
        /// </summary>
        public IList<PMeeting> GetListByUserPlanTime(ref JqGridParam jqgridparam, Guid userId, string isStarted, string keywords)
        {
            var f = KeyWords(keywords).And("(x.PresenterID = :user or x.PMeetingOID in (select fb.Entity from PFeedback fb where fb.UserID = :user))", "user", userId);
            if (isStarted == "1") f.And("x.PlanStartTime <= :now", "now", DateTime.Now);
            else if (isStarted == "0") f.And("x.PlanStartTime > :now", "now", DateTime.Now);
            if (string.IsNullOrEmpty(jqgridparam.sidx)) jqgridparam.sidx = "PlanStartTime desc";
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The meetings the user presides over, of the type and planned between the times when given.</summary>
        public IList<PMeeting> FindHostMeeting(ref JqGridParam jqgridparam, string keywords, string meetingType, string startTime, string endTime, string userOID)
        {
            var f = OfType(KeyWords(keywords), meetingType).And("x.PresenterID = :user", "user", Guid.Parse(userOID));
            return Find(ref jqgridparam, true, Between(f, startTime, endTime));
        }

        public IList<PMeeting> FindMeetingByCreater(ref JqGridParam jqgridparam, string userOID, string keywords)
        {
            var f = KeyWords(keywords).And("x.Sys_Creater = :user", "user", Guid.Parse(userOID));
            return Find(ref jqgridparam, true, f);
        }

        public IList<PMeeting> FindMeetingByType(ref JqGridParam jqgridparam, string keywords, string meetingType)
        {
            return Find(ref jqgridparam, true, OfType(KeyWords(keywords), meetingType));
        }

        /// <summary>The number of meetings of the type planned from startTime to the day endTime, of the company when given.</summary>
        public int GetMonthlyMeetingNumber(string startTime, string endTime, string companyID, string meetingType)
        {
            var f = Between(OfType(new Filter(), meetingType), startTime, endTime);
            if (!string.IsNullOrEmpty(companyID)) f.And("x.CompanyID = :company", "company", Guid.Parse(companyID));
            var jq = new JqGridParam();
            Find(ref jq, true, f);
            return jq.records;
        }

        Filter OfType(Filter f, string meetingType)
        {
            return string.IsNullOrEmpty(meetingType) ? f : f.And("x.MeetingType = :type", "type", meetingType);
        }

        /// <summary>Planned to start from the day startTime to the end of the day endTime.</summary>
        Filter Between(Filter f, string startTime, string endTime)
        {
            if (!string.IsNullOrEmpty(startTime)) f.And("x.PlanStartTime >= :st", "st", DateTime.Parse(startTime).Date);
            if (!string.IsNullOrEmpty(endTime)) f.And("x.PlanStartTime < :et", "et", DateTime.Parse(endTime).Date.AddDays(1));
            return f;
        }
    }
}
