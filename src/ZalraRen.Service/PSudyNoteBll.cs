/*
 * Fetches the study notes of one branch in a single unpaged query, optionally filtered by a type
 * substring and by a submission-time range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IPSudyNoteBll : IBaseBll<PSudyNote>
    {
        IList<PSudyNote> FindListByBranchID(string branchID, string studyType, string startTime, string endTime);
    }

    public class PSudyNoteBll : BaseBll<PSudyNote>, IPSudyNoteBll
    {
        /// <summary>The notes of the branch whose StudyType contains studyType (笔记 / 心得), submitted in startTime..endTime when given.</summary>
        public IList<PSudyNote> FindListByBranchID(string branchID, string studyType, string startTime, string endTime)
        {
            var f = new Filter().And("x.OrgID = :org", "org", Guid.Parse(branchID));
            // The % on both sides lets the type match anywhere in StudyType.
            if (!string.IsNullOrEmpty(studyType)) f.And("x.StudyType like :type", "type", "%" + studyType + "%");
            if (!string.IsNullOrEmpty(startTime)) f.And("x.SubmitTime >= :st", "st", DateTime.Parse(startTime));
            // The end bound is cut to its date and moved one day later, and the comparison is
            // strict, so the whole end day is included even when endTime has a time of day.
            if (!string.IsNullOrEmpty(endTime)) f.And("x.SubmitTime < :et", "et", DateTime.Parse(endTime).Date.AddDays(1));
            var jq = new JqGridParam();
            return Find(ref jq, false, f);
        }
    }
}
