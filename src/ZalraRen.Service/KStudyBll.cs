using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKStudyBll : IBaseBll<KStudy>
    {
        IList<KStudy> FindStudyMaterialByType(string busiType, string studyType, string fileType, string keywords);
    }

    public class KStudyBll : BaseBll<KStudy>, IKStudyBll
    {
        /// <summary>
        /// The study materials of a business type (1 study, 2 integrity education), of the study type and
        /// file type when given, whose name contains the keywords; newest first.
        /// </summary>
        public IList<KStudy> FindStudyMaterialByType(string busiType, string studyType, string fileType, string keywords)
        {
            var f = new Filter();
            if (!string.IsNullOrEmpty(busiType)) f.And("x.BusiniessType = :busi", "busi", int.Parse(busiType));
            if (!string.IsNullOrEmpty(studyType)) f.And("x.StudyType = :study", "study", int.Parse(studyType));
            if (!string.IsNullOrEmpty(fileType)) f.And("x.FileType = :file", "file", int.Parse(fileType));
            if (!string.IsNullOrEmpty(keywords)) f.And("x.StudyName like :kw", "kw", "%" + keywords + "%");
            var jq = new JqGridParam { sidx = "Sys_CreateTime", sord = "desc" };
            return Find(ref jq, false, f);
        }
    }
}
