using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface IKStudyPreferenceBll : IBaseBll<KStudyPreference>
    {
        IList<KStudyPreference> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string studyId);
        IList<KStudyPreference> FindListByFKStudy_FKKeys(ref JqGridParam jqgridparam, string studyId);
        IList<KStudyPreference> FindValidPreferenceList(ref JqGridParam jqgridparam, string keywords, string userId, string preferType);
    }

    public class KStudyPreferenceBll : BaseBll<KStudyPreference>, IKStudyPreferenceBll
    {
        /// <summary>The favourites and views with the keywords, of the study material when given.</summary>
        public IList<KStudyPreference> FindListByForeignKeys(ref JqGridParam jqgridparam, string keywords, string studyId)
        {
            var f = KeyWords(keywords);
            if (!string.IsNullOrEmpty(studyId)) f.And("x.Study_FK.id = :study", "study", Guid.Parse(studyId));
            return Find(ref jqgridparam, true, f);
        }

        /// <summary>The favourites and views of one study material.</summary>
        public IList<KStudyPreference> FindListByFKStudy_FKKeys(ref JqGridParam jqgridparam, string studyId)
        {
            return FindListByFK(ref jqgridparam, "Study_FK", studyId);
        }

        /// <summary>
        /// The user's valid favourites (PreferType 1) and views (2), only those of preferType when given,
        /// whose study name contains the keywords.
        /// </summary>
        public IList<KStudyPreference> FindValidPreferenceList(ref JqGridParam jqgridparam, string keywords, string userId, string preferType)
        {
            var f = new Filter().And("x.UserID = :user", "user", Guid.Parse(userId)).And("x.IsValid = true", null, null);
            if (!string.IsNullOrEmpty(preferType)) f.And("x.PreferType = :type", "type", int.Parse(preferType));
            if (!string.IsNullOrEmpty(keywords)) f.And("x.StudyName like :kw", "kw", "%" + keywords + "%");
            return Find(ref jqgridparam, true, f);
        }
    }
}
