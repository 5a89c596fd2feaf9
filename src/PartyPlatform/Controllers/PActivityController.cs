/*
 * Serves activity records and their sign-up feedback to browser pages, either as JSON text or as
 * plain views. The list actions build index-aligned arrays of property names, values and operators
 * and pass them to the activity or feedback BLL. Each entity is then projected into an anonymous
 * row with formatted dates, a creator name and a type label, and serialized with JsonHelper. The
 * editing actions load or create a PActivity, copy form values plus identity fields taken from the
 * logged-in user, and save through SaveOrUpdate; the toggle actions flip IsTop or IsPublic and
 * report the outcome as a JsonMessage. Member assignment writes PFeedback rows tagged with one
 * fixed entity-type GUID, and the participation queries read those rows back by the same GUID,
 * while the statistic actions count query results per dictionary type, organization or month and
 * return parallel arrays.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Actions read the current user through CurrentUserId, CurrentLoginUser and _ITUserBll, which
    /// are inherited from PublicController rather than declared here. Most actions return Content
    /// carrying an already-serialized JSON string rather than a JsonResult, so the response body is
    /// exactly the text JsonHelper.ToJson or JsonMessage.ToString produced.
    /// </summary>
    public class PActivityController : PublicController
    {
        /// <summary>
        /// Activity data access used by the grid, detail, save, toggle and statistic actions alike.
        /// The public setter lets it be assigned from outside, and no action checks it for null
        /// before calling it.
        /// </summary>
        public IPActivityBll _IPActivityBll { get; set; }

        /// <summary>
        /// Turns an activity-type code into its display name through getDicNamebyCode with the
        /// fixed key PActivityType; every list projection calls it once per row whose ActivityType
        /// is not null or empty.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }

        /// <summary>
        /// Feedback rows tie a user to an activity through Entity and UserID and carry the IsJoined
        /// and IsLeave flags; assignment, sign-up and the participation lists all read or write
        /// them through this property.
        /// </summary>
        public IPFeedbackBll _IPFeedbackBll { get; set; }

        /// <summary>
        /// Used only by AnalysisActivityType, to read the dictionary entries whose codes are
        /// counted there.
        /// </summary>
        public ITDataDictionaryDetailBll _ITDataDictionaryDetailBll { get; set; }

        /// <summary>
        /// Organization lookups; whether the current user's company has an empty ParentId decides
        /// if the home-page list and branch statistics are limited to that company or cover all of
        /// them.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        #region 展示活动信息

        /// <summary>
        /// 分页查询展示活动的信息（根据活动主题查询）
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">查询关键字</param>
        /// <param name="pActivityOID">主键</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pActivityOID,string ActivityType)
        {
            // costtime is taken when the anonymous object below is built, but rows is a deferred
            // LINQ query, so the per-row user and dictionary lookups run later inside
            // JsonHelper.ToJson and are not part of the measured time.
            var watch = CommonHelper.TimerStart();
            // The three arrays are matched by index: ActivityType is compared with = and keywords
            // with like against ActivityName. Adding a condition means appending to all three
            // arrays at the same position, or the operators will pair with the wrong property.
            string[] properties = new string[2] { PActivity.PropertyNameActivityType, PActivity.PropertyNameActivityName };
            string[] values = new string[2] { ActivityType, keywords, };
            string[] strOperations = new string[2] { "=", "like" };
            // jqgridparam is passed by ref, which lets the paged query write total, page and
            // records back into it; the response reads those fields only after this call returns,
            // so this call must stay before the anonymous object is built.
            var pactivity = _IPActivityBll.FindListByPropertyHql(ref jqgridparam, properties, values, strOperations);
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in pactivity
                       
                       select new
                       {
                           // CreaterName costs one user lookup per row and is blank when
                           // Sys_Creater equals the empty Guid. Date fields use the fixed
                           // invariant pattern yyyy-MM-dd HH:mm:ss and become an empty string when
                           // null, so clients never receive a culture-formatted or default date
                           // from this grid.
                           CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName,
                           Thumb = entity.Thumb,
                           ActivityTheme = entity.ActivityTheme,
                           PlanStartTime = (entity.PlanStartTime) == null ? "" : (entity.PlanStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PlanFinishTime = (entity.PlanFinishTime) == null ? "" : (entity.PlanFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealStartTime = (entity.RealStartTime) == null ? "" : (entity.RealStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealFinishTime = (entity.RealFinishTime) == null ? "" : (entity.RealFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           StartSignUpTime = (entity.StartSignUpTime) == null ? "" : (entity.StartSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           FinishSignUpTime = (entity.FinishSignUpTime) == null ? "" : (entity.FinishSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Presenter = entity.Presenter,
                           PresenterID = entity.PresenterID,
                           Recorder = entity.Recorder,
                           RecorderID = entity.RecorderID,
                           ActivityType = entity.ActivityType,
                           ActivityTypeText = string.IsNullOrEmpty(entity.ActivityType) ? "" : _ITDicCfgBll.getDicNamebyCode("PActivityType", entity.ActivityType),
                           OrgName = entity.OrgName,
                           OrgID = entity.OrgID,
                           ActivityAdd = entity.ActivityAdd,
                           IsTop = entity.IsTop,
                           IsPublic = entity.IsPublic,
                           CanComment = entity.CanComment,
                           PNews_FK = entity.PNews_FK,
                           NewsName = entity.NewsName,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           LimitCount = entity.LimitCount,
                           HitRate = entity.HitRate,
                           PV = entity.PV,
                           GoodHit = entity.GoodHit,
                           BadHit = entity.BadHit,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = (entity.Sys_CreateTime) == null ? "" : (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = (entity.EditDate) == null ? "" : (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                           Backup5 = entity.Backup5


                       }


            };
            // Serializing enumerates rows, which is the moment the lazy user and dictionary
            // lookups in the projection actually run; an exception from any of them surfaces here.
            return Content(JsonHelper.ToJson(data));
        }


        /// <summary>
        /// 查询参与活动信息
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="pActivityOID"></param>
        /// <param name="ActivityType"></param>
        /// <returns></returns>
        public ActionResult ParticipateActivitiesList(JqGridParam jqgridparam, string keywords, string pActivityOID, string ActivityType,string IsSubmit)
        {
            // Participation list that starts from the current user's feedback rows rather than
            // from the activity table, then loads each referenced activity.
            var watch = CommonHelper.TimerStart();
            // Matched by index with the next two arrays: EntityType, UserID and IsJoined, all
            // compared with =.
            string[] pro = new string[3] { PFeedback.PropertyNameEntityType, PFeedback.PropertyNameUserID, PFeedback.PropertyNameIsJoined};
            // EntityType must equal the same fixed GUID that AddPeopleWithActivity writes into new
            // feedback rows, UserID is the current user, and IsJoined is the raw IsSubmit string
            // from the request, passed through without conversion.
            string[] ope = new string[3] { "439dd8bf-a9d3-4bd4-93d4-69ae5e759a9c", CurrentUserId.ToString(), IsSubmit };
            string[] prototype = new string[3] { "=", "=", "=" };
            // Non-paged overload: nothing writes to jqgridparam, so total, page and records in the
            // response are whatever the request bound into it, while rows holds every match.
            var Feedbacks = _IPFeedbackBll.FindListByPropertyHql(pro, ope, prototype);

            IList<PActivity> pActivitys = new List<PActivity>();

            // One activity lookup per feedback row; a user with two feedback rows for the same
            // activity gets that activity twice in the list.
            foreach (var pFeedback in Feedbacks)
            {
                var pActivity = _IPActivityBll.FindEntityByGet(pFeedback.Entity);

                // Feedback pointing at an activity that no longer loads is dropped from the result
                // without any message.
                if (pActivity == null)
                {
                    continue;
                }
                else
                {
                    if (!string.IsNullOrEmpty(keywords))
                    {
                        // Keyword filtering happens in memory with string.Contains, which is
                        // ordinal and case-sensitive, unlike the like operator sent to the
                        // database by the other grids; an activity whose ActivityName is null
                        // throws NullReferenceException here when keywords is set.
                        if (pActivity.ActivityName.Contains(keywords))
                        {
                            pActivitys.Add(pActivity);
                        }
                        else
                        { continue; }
                    }
                    else
                    {
                        pActivitys.Add(pActivity);

                    }


                }
            }


            // pro2 and ope2 serve the per-row IsJoined lookup in the projection: Entity and
            // UserID, both compared with =.
            var pro2 = new string[] { PFeedback.PropertyNameEntity, PFeedback.PropertyNameUserID };
            var ope2 = new string[] { "=", "=" };
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in pActivitys
                       select new
                       {
                           // Besides the creator lookup, each row runs a second feedback query for
                           // this activity and the current user and takes First().IsJoined; First
                           // throws if that query returns nothing, and with several matches the
                           // first row the BLL returns decides the flag. These rows leave out
                           // Backup1 to Backup5, unlike the other grids.
                           CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           IsJoined= _IPFeedbackBll.FindListByPropertyHql(pro2, new string[] { entity.PActivityOID.ToString(), CurrentUserId.ToString() }, ope2).First().IsJoined,
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName,
                           Thumb = entity.Thumb,
                           ActivityTheme = entity.ActivityTheme,
                           PlanStartTime = (entity.PlanStartTime) == null ? "" : (entity.PlanStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PlanFinishTime = (entity.PlanFinishTime) == null ? "" : (entity.PlanFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealStartTime = (entity.RealStartTime) == null ? "" : (entity.RealStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealFinishTime = (entity.RealFinishTime) == null ? "" : (entity.RealFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           StartSignUpTime = (entity.StartSignUpTime) == null ? "" : (entity.StartSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           FinishSignUpTime = (entity.FinishSignUpTime) == null ? "" : (entity.FinishSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Presenter = entity.Presenter,
                           PresenterID = entity.PresenterID,
                           Recorder = entity.Recorder,
                           RecorderID = entity.RecorderID,
                           ActivityType = entity.ActivityType,
                           ActivityTypeText = string.IsNullOrEmpty(entity.ActivityType) ? "" : _ITDicCfgBll.getDicNamebyCode("PActivityType", entity.ActivityType),
                           OrgName = entity.OrgName,
                           OrgID = entity.OrgID,
                           ActivityAdd = entity.ActivityAdd,
                           IsTop = entity.IsTop,
                           IsPublic = entity.IsPublic,
                           CanComment = entity.CanComment,
                           PNews_FK = entity.PNews_FK,
                           NewsName = entity.NewsName,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           LimitCount = entity.LimitCount,
                           HitRate = entity.HitRate,
                           PV = entity.PV,
                           GoodHit = entity.GoodHit,
                           BadHit = entity.BadHit,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = (entity.Sys_CreateTime) == null ? "" : (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = (entity.EditDate) == null ? "" : (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           EditUserId = entity.EditUserId,
                           IsTemp = entity.IsTemp,
                           IsChecked = entity.IsChecked,
                           IsValid = entity.IsValid,
                           DelFlag = entity.DelFlag,
                           OrderNo = entity.OrderNo,
                          


                       }


            };
            // The per-row feedback, user and dictionary queries all run during this serialization,
            // so any failure among them is raised here rather than where the rows are declared.
            var data2 = Content(JsonHelper.ToJson(data));

            return data2;
        }

        /// <summary>
        /// 用户查看自己发布的活动
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="pActivityOID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pActivityOID)
        {
            var watch = CommonHelper.TimerStart();

            // FindSelfUnstartInfo receives only keywords and jqgridparam by ref; it decides which
            // activities qualify and fills the paging fields read below.
            var pactivity = _IPActivityBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in pactivity

                       select new
                       {
                           // Same row shape as ListJsonForGrid, including Backup1 to Backup5, so a
                           // client grid built for one response can read the other.
                           CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName,
                           Thumb = entity.Thumb,
                           ActivityTheme = entity.ActivityTheme,
                           PlanStartTime = (entity.PlanStartTime) == null ? "" : (entity.PlanStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PlanFinishTime = (entity.PlanFinishTime) == null ? "" : (entity.PlanFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealStartTime = (entity.RealStartTime) == null ? "" : (entity.RealStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealFinishTime = (entity.RealFinishTime) == null ? "" : (entity.RealFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           StartSignUpTime = (entity.StartSignUpTime) == null ? "" : (entity.StartSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           FinishSignUpTime = (entity.FinishSignUpTime) == null ? "" : (entity.FinishSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Presenter = entity.Presenter,
                           PresenterID = entity.PresenterID,
                           Recorder = entity.Recorder,
                           RecorderID = entity.RecorderID,
                           ActivityType = entity.ActivityType,
                           ActivityTypeText = string.IsNullOrEmpty(entity.ActivityType) ? "" : _ITDicCfgBll.getDicNamebyCode("PActivityType", entity.ActivityType),
                           OrgName = entity.OrgName,
                           OrgID = entity.OrgID,
                           ActivityAdd = entity.ActivityAdd,
                           IsTop = entity.IsTop,
                           IsPublic = entity.IsPublic,
                           CanComment = entity.CanComment,
                           PNews_FK = entity.PNews_FK,
                           NewsName = entity.NewsName,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           LimitCount = entity.LimitCount,
                           HitRate = entity.HitRate,
                           PV = entity.PV,
                           GoodHit = entity.GoodHit,
                           BadHit = entity.BadHit,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = (entity.Sys_CreateTime) == null ? "" : (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = (entity.EditDate) == null ? "" : (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                           Backup5 = entity.Backup5


                       }


            };
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 通过活动账户和主题查询活动内容加载grid表格（用于活动关联使用）
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="ActivitySt"></param>
        /// <param name="ActivityEt"></param>
        /// <returns></returns>
        public ActionResult ListGridForRelation(JqGridParam jqgridparam, string keywords,string ActivitySt,string ActivityEt)
        {
            // Picker list for linking activities: unpaged and sorted newest first.
            var watch = CommonHelper.TimerStart();
            // Index-aligned with the next two arrays: ActivityName like keywords, Sys_CreateTime >
            // ActivitySt and Sys_CreateTime < ActivityEt. Both bounds are exclusive and apply to
            // the creation time, not to the planned start.
            string[] propName = { PActivity.PropertyNameActivityName, PActivity.PropertyNameSys_CreateTime ,PActivity.PropertyNameSys_CreateTime};
            string[] propVal = { keywords, ActivitySt,ActivityEt };
            string[] strOperations = { "like", ">","<" };
            // The sort is a property name followed by a direction word, handed to the non-paged
            // overload as its fourth argument.
            string sort= PActivity.PropertyNameSys_CreateTime + " Desc";//按创建时间降序
            // Not paged: jqgridparam is never written, so total, page and records echo the request
            // while rows carries every match in descending creation order.
            var pactivity = _IPActivityBll.FindListByPropertyHql(propName, propVal, strOperations, sort);
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in pactivity

                       select new
                       {
                           CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName,
                           Thumb = entity.Thumb,
                           ActivityTheme = entity.ActivityTheme,
                           PlanStartTime = (entity.PlanStartTime) == null ? "" : (entity.PlanStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PlanFinishTime = (entity.PlanFinishTime) == null ? "" : (entity.PlanFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealStartTime = (entity.RealStartTime) == null ? "" : (entity.RealStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealFinishTime = (entity.RealFinishTime) == null ? "" : (entity.RealFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           StartSignUpTime = (entity.StartSignUpTime) == null ? "" : (entity.StartSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           FinishSignUpTime = (entity.FinishSignUpTime) == null ? "" : (entity.FinishSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Presenter = entity.Presenter,
                           PresenterID = entity.PresenterID,
                           Recorder = entity.Recorder,
                           RecorderID = entity.RecorderID,
                           ActivityType = entity.ActivityType,
                           ActivityTypeText = string.IsNullOrEmpty(entity.ActivityType) ? "" : _ITDicCfgBll.getDicNamebyCode("PActivityType", entity.ActivityType),
                           OrgName = entity.OrgName,
                           OrgID = entity.OrgID,
                           ActivityAdd = entity.ActivityAdd,
                           IsTop = entity.IsTop,
                           IsPublic = entity.IsPublic,
                           CanComment = entity.CanComment,
                           PNews_FK = entity.PNews_FK,
                           NewsName = entity.NewsName,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           LimitCount = entity.LimitCount,
                           HitRate = entity.HitRate,
                           PV = entity.PV,
                           GoodHit = entity.GoodHit,
                           BadHit = entity.BadHit,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = (entity.Sys_CreateTime) == null ? "" : (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = (entity.EditDate) == null ? "" : (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                           Backup5 = entity.Backup5


                       }


            };
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 分页查询活动公告信息(根据类型)
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="activityType"></param>
        /// <param name="isPublic"></param>
        /// <returns></returns>
        public ActionResult GetListByType(JqGridParam jqgridparam, string keywords, string activityType, string isPublic)
        {
            var watch = CommonHelper.TimerStart();

            // GetListByType does all filtering; keywords, activityType and isPublic pass through
            // as raw request strings, and the ref argument lets it fill the paging fields read
            // below.
            var pactivity = _IPActivityBll.GetListByType(ref jqgridparam, keywords, activityType, isPublic);
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in pactivity

                       select new
                       {
                           // Same projection and serialization as ListJsonForGrid, with the same
                           // deferred per-row lookups.
                           CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName,
                           Thumb = entity.Thumb,
                           ActivityTheme = entity.ActivityTheme,
                           PlanStartTime = (entity.PlanStartTime) == null ? "" : (entity.PlanStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PlanFinishTime = (entity.PlanFinishTime) == null ? "" : (entity.PlanFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealStartTime = (entity.RealStartTime) == null ? "" : (entity.RealStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealFinishTime = (entity.RealFinishTime) == null ? "" : (entity.RealFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           StartSignUpTime = (entity.StartSignUpTime) == null ? "" : (entity.StartSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           FinishSignUpTime = (entity.FinishSignUpTime) == null ? "" : (entity.FinishSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Presenter = entity.Presenter,
                           PresenterID = entity.PresenterID,
                           Recorder = entity.Recorder,
                           RecorderID = entity.RecorderID,
                           ActivityType = entity.ActivityType,
                           ActivityTypeText = string.IsNullOrEmpty(entity.ActivityType) ? "" : _ITDicCfgBll.getDicNamebyCode("PActivityType", entity.ActivityType),
                           OrgName = entity.OrgName,
                           OrgID = entity.OrgID,
                           ActivityAdd = entity.ActivityAdd,
                           IsTop = entity.IsTop,
                           IsPublic = entity.IsPublic,
                           CanComment = entity.CanComment,
                           PNews_FK = entity.PNews_FK,
                           NewsName = entity.NewsName,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           LimitCount = entity.LimitCount,
                           HitRate = entity.HitRate,
                           PV = entity.PV,
                           GoodHit = entity.GoodHit,
                           BadHit = entity.BadHit,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = (entity.Sys_CreateTime) == null ? "" : (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = (entity.EditDate) == null ? "" : (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                           Backup5 = entity.Backup5


                       }


            };
            return Content(JsonHelper.ToJson(data));
        }


        /// <summary>
        /// 首页活动查询
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords">活动主题</param>
        /// <param name="ActivityType">活动类型</param>
        /// <param name="ActivitySt">活动开始时间</param>
        /// <param name="ActivityEt">活动结束时间</param>
        /// <param name="ActivityAdd"></param>
        /// <returns></returns>
        public ActionResult ActivityListForHome(JqGridParam jqgridparam, string keywords, string ActivityType, string ActivitySt, string ActivityEt, string ActivityAdd)
        {

            var watch = CommonHelper.TimerStart();
            IList<PActivity> pactivity = new List<PActivity>();
            // The default view applies only when all five filters are exactly the empty string; a
            // null parameter does not equal "" and therefore takes the filtered branch with that
            // null value.
            if (keywords == "" && ActivityType == "" && ActivitySt == "" && ActivityEt == "" && ActivityAdd == "")
            {
                var pro1 = new string[2] {PActivity.PropertyNameIsTop, PActivity.PropertyNameIsPublic};
                var ope1 = new string[2] { "1", "1" };
                var strope = new string[2] {"=","="};
                // Pinned public activities first, ordered by PlanStartTime descending; the strings
                // 1 and 0 are the values compared against IsTop and IsPublic.
                pactivity = _IPActivityBll.FindListByPropertyHql(pro1, ope1, strope, "PlanStartTime desc");

                var pro = new string[2] {PActivity.PropertyNameIsTop, PActivity.PropertyNameIsPublic};
                var ope = new string[2] { "0", "1" };
                var strope2 = new string[2] { "=","=" };
                // Unpinned public activities with the same ordering, loaded separately so the
                // pinned block can be placed ahead of them.
                var pactivity_notop= _IPActivityBll.FindListByPropertyHql(pro, ope, strope2, "PlanStartTime desc");

                // Concat keeps the pinned list ahead of the unpinned one, so the combined list is
                // pinned first, then newest planned start within each block. This branch uses the
                // non-paged overload, so every public activity is returned and the paging fields
                // are echoed from the request.
                pactivity = pactivity.Concat(pactivity_notop).ToList();
            }
            else
            {
                // Widens bare day values to whole-day bounds: a start day d becomes "d
                // 00:00:00.000" and an end day e becomes "e 23:59:59.999". With the strict > and <
                // operators below, an activity planned anywhere within those days matches except
                // at exactly those two instants.
                if (!ActivitySt.IsNullOrEmpty()) ActivitySt = ActivitySt + " 00:00:00.000";
                if (!ActivityEt.IsNullOrEmpty()) ActivityEt = ActivityEt + " 23:59:59.999";
                // Six index-aligned conditions: name like keywords, type = ActivityType,
                // PlanStartTime > start, PlanStartTime < end, address like ActivityAdd, and
                // IsPublic = 1, so only published activities can ever appear in a home search.
                var properties = new string[6] { PActivity.PropertyNameActivityName, PActivity.PropertyNameActivityType, PActivity.PropertyNamePlanStartTime, PActivity.PropertyNamePlanStartTime, PActivity.PropertyNameActivityAdd, PActivity.PropertyNameIsPublic };
                var values = new string[6] { keywords, ActivityType, ActivitySt, ActivityEt, ActivityAdd, "1" };
                var strOperations = new string[6] { "like", "=", ">", "<", "like", "=" };
                // Paged overload, so only this branch fills total, page and records; the
                // unfiltered branch leaves them as the request bound them.
                pactivity = _IPActivityBll.FindListByPropertyHql(ref jqgridparam, properties, values, strOperations);
            }

            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in pactivity

                       select new
                       {
                           CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName,
                           Thumb = entity.Thumb,
                           ActivityTheme = entity.ActivityTheme,
                           PlanStartTime = (entity.PlanStartTime) == null ? "" : (entity.PlanStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PlanFinishTime = (entity.PlanFinishTime) == null ? "" : (entity.PlanFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealStartTime = (entity.RealStartTime) == null ? "" : (entity.RealStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealFinishTime = (entity.RealFinishTime) == null ? "" : (entity.RealFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           StartSignUpTime = (entity.StartSignUpTime) == null ? "" : (entity.StartSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           FinishSignUpTime = (entity.FinishSignUpTime) == null ? "" : (entity.FinishSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Presenter = entity.Presenter,
                           PresenterID = entity.PresenterID,
                           Recorder = entity.Recorder,
                           RecorderID = entity.RecorderID,
                           ActivityType = entity.ActivityType,
                           ActivityTypeText = string.IsNullOrEmpty(entity.ActivityType) ? "" : _ITDicCfgBll.getDicNamebyCode("PActivityType", entity.ActivityType),
                           OrgName = entity.OrgName,
                           OrgID = entity.OrgID,
                           ActivityAdd = entity.ActivityAdd,
                           IsTop = entity.IsTop,
                           IsPublic = entity.IsPublic,
                           CanComment = entity.CanComment,
                           PNews_FK = entity.PNews_FK,
                           NewsName = entity.NewsName,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           LimitCount = entity.LimitCount,
                           HitRate = entity.HitRate,
                           PV = entity.PV,
                           GoodHit = entity.GoodHit,
                           BadHit = entity.BadHit,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = (entity.Sys_CreateTime) == null ? "" : (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = (entity.EditDate) == null ? "" : (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                           Backup5 = entity.Backup5


                       }


            };
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 根据监督机构查询本堂口的活动
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords">活动主题</param>
        /// <param name="ActivityType">活动类型</param>
        /// <param name="ActivitySt">活动开始时间</param>
        /// <param name="ActivityEt">活动结束时间</param>
        /// <param name="ActivityAdd"></param>
        /// <returns></returns>
        public ActionResult ActivityListForAss(JqGridParam jqgridparam, string keywords, string ActivityType, string ActivitySt, string ActivityEt, string ActivityAdd, string orgid)
        {

            var watch = CommonHelper.TimerStart();
            IList<PActivity> pactivity = new List<PActivity>();
            // Same two-branch logic as ActivityListForHome, with one more condition, OrgID =
            // orgid, appended to each query so only that organization's activities appear.
            if (keywords == "" && ActivityType == "" && ActivitySt == "" && ActivityEt == "" && ActivityAdd == "")
            {
                var pro1 = new string[3] { PActivity.PropertyNameIsTop, PActivity.PropertyNameIsPublic, PActivity.PropertyNameOrgID };
                var ope1 = new string[3] { "1", "1", orgid };
                var strope = new string[3] { "=", "=", "=" };
                // Pinned public activities of the given organization, newest planned start first;
                // the unpinned ones follow after Concat below.
                pactivity = _IPActivityBll.FindListByPropertyHql(pro1, ope1, strope, "PlanStartTime desc");

                var pro = new string[3] { PActivity.PropertyNameIsTop, PActivity.PropertyNameIsPublic, PActivity.PropertyNameOrgID };
                var ope = new string[3] { "0", "1", orgid };
                var strope2 = new string[3] { "=", "=", "=" };
                var pactivity_notop = _IPActivityBll.FindListByPropertyHql(pro, ope, strope2, "PlanStartTime desc");

                pactivity = pactivity.Concat(pactivity_notop).ToList();
            }
            else
            {
                // Same whole-day widening as in ActivityListForHome: the start value gets midnight
                // appended and the end value gets the last millisecond of the day.
                if (!ActivitySt.IsNullOrEmpty()) ActivitySt = ActivitySt + " 00:00:00.000";
                if (!ActivityEt.IsNullOrEmpty()) ActivityEt = ActivityEt + " 23:59:59.999";
                // Seven conditions: the six used by ActivityListForHome plus OrgID = orgid as the
                // last entry of each array, kept at the same index in all three.
                var properties = new string[7] { PActivity.PropertyNameActivityName, PActivity.PropertyNameActivityType, PActivity.PropertyNamePlanStartTime, PActivity.PropertyNamePlanStartTime, PActivity.PropertyNameActivityAdd, PActivity.PropertyNameIsPublic, PActivity.PropertyNameOrgID };
                var values = new string[7] { keywords, ActivityType, ActivitySt, ActivityEt, ActivityAdd, "1", orgid };
                var strOperations = new string[7] { "like", "=", ">", "<", "like", "=", "=" };
                pactivity = _IPActivityBll.FindListByPropertyHql(ref jqgridparam, properties, values, strOperations);
            }

            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in pactivity

                       select new
                       {
                           CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName,
                           Thumb = entity.Thumb,
                           ActivityTheme = entity.ActivityTheme,
                           PlanStartTime = (entity.PlanStartTime) == null ? "" : (entity.PlanStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PlanFinishTime = (entity.PlanFinishTime) == null ? "" : (entity.PlanFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealStartTime = (entity.RealStartTime) == null ? "" : (entity.RealStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealFinishTime = (entity.RealFinishTime) == null ? "" : (entity.RealFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           StartSignUpTime = (entity.StartSignUpTime) == null ? "" : (entity.StartSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           FinishSignUpTime = (entity.FinishSignUpTime) == null ? "" : (entity.FinishSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Presenter = entity.Presenter,
                           PresenterID = entity.PresenterID,
                           Recorder = entity.Recorder,
                           RecorderID = entity.RecorderID,
                           ActivityType = entity.ActivityType,
                           ActivityTypeText = string.IsNullOrEmpty(entity.ActivityType) ? "" : _ITDicCfgBll.getDicNamebyCode("PActivityType", entity.ActivityType),
                           OrgName = entity.OrgName,
                           OrgID = entity.OrgID,
                           ActivityAdd = entity.ActivityAdd,
                           IsTop = entity.IsTop,
                           IsPublic = entity.IsPublic,
                           CanComment = entity.CanComment,
                           PNews_FK = entity.PNews_FK,
                           NewsName = entity.NewsName,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           LimitCount = entity.LimitCount,
                           HitRate = entity.HitRate,
                           PV = entity.PV,
                           GoodHit = entity.GoodHit,
                           BadHit = entity.BadHit,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = (entity.Sys_CreateTime) == null ? "" : (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = (entity.EditDate) == null ? "" : (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                           Backup5 = entity.Backup5


                       }


            };
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 主页活动展示
        /// </summary>
        /// <returns></returns>
        public ActionResult ActivityListForHomePage()
        {
           
                // Home-page widget data: only pinned, published activities, with no paging.
                IList<PActivity> pactivity = new List<PActivity>();
            // Loads the organization of the current user's company; if its ParentId is the empty
            // Guid, the user sees every pinned public activity, otherwise only those whose
            // CompanyID matches the user's company. A missing organization makes this line throw
            // NullReferenceException.
            if (_ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID).ParentId.IsEmptyGuid())
            {
                var pro1 = new string[2] { PActivity.PropertyNameIsTop, PActivity.PropertyNameIsPublic };
                var ope1 = new string[2] { "1", "1" };
                var strope = new string[2] { "=", "=" };
                pactivity = _IPActivityBll.FindListByPropertyHql(pro1, ope1, strope, "PlanStartTime desc");

            }
            else
            { 
                // CompanyID is what SubmitForm stamps from the saving user's
                // CurrentLoginUser.CompanyID on every save, so this filter follows the company of
                // whoever saved the activity last.
                var pro1 = new string[3] { PActivity.PropertyNameIsTop, PActivity.PropertyNameIsPublic, PActivity.PropertyNameCompanyID };
                var ope1 = new string[3] { "1", "1", CurrentLoginUser.CompanyID.ToString() };
                var strope = new string[3] { "=", "=", "=" };
                pactivity = _IPActivityBll.FindListByPropertyHql(pro1, ope1, strope, "PlanStartTime desc");

            }
                // No paging fields or timing here: the projected rows are wrapped under a single
                // data key, a different response shape from the grid actions.
                var data2 = from entity in pactivity

                       select new
                       {
                           CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName,
                           Thumb = entity.Thumb,
                           ActivityTheme = entity.ActivityTheme,
                           PlanStartTime = (entity.PlanStartTime) == null ? "" : (entity.PlanStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PlanFinishTime = (entity.PlanFinishTime) == null ? "" : (entity.PlanFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealStartTime = (entity.RealStartTime) == null ? "" : (entity.RealStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealFinishTime = (entity.RealFinishTime) == null ? "" : (entity.RealFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           StartSignUpTime = (entity.StartSignUpTime) == null ? "" : (entity.StartSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           FinishSignUpTime = (entity.FinishSignUpTime) == null ? "" : (entity.FinishSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Presenter = entity.Presenter,
                           PresenterID = entity.PresenterID,
                           Recorder = entity.Recorder,
                           RecorderID = entity.RecorderID,
                           ActivityType = entity.ActivityType,
                           ActivityTypeText = string.IsNullOrEmpty(entity.ActivityType) ? "" : _ITDicCfgBll.getDicNamebyCode("PActivityType", entity.ActivityType),
                           OrgName = entity.OrgName,
                           OrgID = entity.OrgID,
                           ActivityAdd = entity.ActivityAdd,
                           IsTop = entity.IsTop,
                           IsPublic = entity.IsPublic,
                           CanComment = entity.CanComment,
                           PNews_FK = entity.PNews_FK,
                           NewsName = entity.NewsName,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           LimitCount = entity.LimitCount,
                           HitRate = entity.HitRate,
                           PV = entity.PV,
                           GoodHit = entity.GoodHit,
                           BadHit = entity.BadHit,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = (entity.Sys_CreateTime) == null ? "" : (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = (entity.EditDate) == null ? "" : (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
                           Backup5 = entity.Backup5


                       };
            var data = new
            {
                data = data2
            };
            return Content(JsonHelper.ToJson(data));
        }

        #endregion 展示活动信息

        /// <summary>
        /// 下拉框查询
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string PActivityOID)
        {
            IList<PActivity> pactivity = new List<PActivity>();
            // A null or empty PActivityOID selects the keyword search; FindListByForeignKeys
            // receives jqgridparam by ref, but the response below carries only the rows and no
            // paging fields.
            if (PActivityOID != null && PActivityOID != "")
                pactivity = _IPActivityBll.FindListById(PActivityOID);
            else
                pactivity = _IPActivityBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Deferred projection; it runs during JsonHelper.ToJson below.
            var data = from entity in pactivity

                       select new
                       {
                           // id and text repeat the key and name under generic names beside the
                           // entity's own property names, so a caller can read either pair and get
                           // the same values.
                           id = entity.PActivityOID,
                           text = entity.ActivityName,
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName
                       };
            return Content(JsonHelper.ToJson(data));
        }

        #region 提交表单

        /// <summary>
        /// 显示单个实体的数据
        /// </summary>
        /// <param name="KeyValue">数据实体的ID</param>
        /// <returns>以Json格式返回一个数据对象</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PActivity entity = null;

            // A non-empty KeyValue must be a Guid string: Guid.Parse throws FormatException
            // otherwise, and nothing in this action catches it. A null or empty key gives a blank
            // PActivity, which is how a new form gets its initial values.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPActivityBll.LoadFromId(Guid.Parse(KeyValue));

            }
            else
            {
                entity = new PActivity();

            }
            // Unlike the list projections, this checks HasValue first, so a null creator yields an
            // empty name without a user lookup.
            var UserName = entity.Sys_Creater.HasValue && entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "";

            // Defaults for a blank or sparse entity: strings become empty, Guids Guid.Empty,
            // numbers 0, flags true and IDN the current user's value. An empty key gets a fresh
            // Guid, but SubmitForm makes its own key for new records and never reads PActivityOID
            // from the form. Missing dates become DateTime.Now.ToString(), which follows the
            // server culture instead of the fixed pattern used when a date exists.
            var result = new
            {
                CreaterName = UserName,
                PActivityOID = (entity.PActivityOID == Guid.Empty ? Guid.NewGuid() : entity.PActivityOID),
                ActivityName = (entity.ActivityName == null ? "" : entity.ActivityName),
                Thumb = (entity.Thumb == null ? "" : entity.Thumb),
                ActivityTheme = (entity.ActivityTheme == null ? "" : entity.ActivityTheme),
                 PlanStartTime = entity.PlanStartTime.HasValue ? entity.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 PlanFinishTime = entity.PlanFinishTime.HasValue ? entity.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 RealStartTime = entity.RealStartTime.HasValue ? entity.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 RealFinishTime = entity.RealFinishTime.HasValue ? entity.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 StartSignUpTime = entity.StartSignUpTime.HasValue ? entity.StartSignUpTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 FinishSignUpTime = entity.FinishSignUpTime.HasValue ? entity.FinishSignUpTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 Presenter = (entity.Presenter == null ? "" : entity.Presenter),
                 PresenterID = (entity.PresenterID == null ? Guid.Empty : entity.PresenterID),
                 Recorder = (entity.Recorder == null ? "" : entity.Recorder),
                 RecorderID = (entity.RecorderID == null ? Guid.Empty : entity.RecorderID),
                 ActivityType = (entity.ActivityType == null ? "" : entity.ActivityType),
                 OrgName = (entity.OrgName == null ? "" : entity.OrgName),
                 OrgID = (entity.OrgID == null ? Guid.Empty : entity.OrgID),
                 ActivityAdd = (entity.ActivityAdd == null ? "" : entity.ActivityAdd),
                 IsTop = (entity.IsTop == null ? true : entity.IsTop),
                 IsPublic = (entity.IsPublic == null ? true : entity.IsPublic),
                 CanComment = (entity.CanComment == null ? true : entity.CanComment),
                 PNews_FK = (entity.PNews_FK == null ? Guid.Empty : entity.PNews_FK),
                 NewsName = (entity.NewsName == null ? "" : entity.NewsName),
                 Score = (entity.Score == null ? 0 : entity.Score),
                 RealScore = (entity.RealScore == null ? 0 : entity.RealScore),
                 LimitCount = (entity.LimitCount == null ? 0 : entity.LimitCount),
                 HitRate = (entity.HitRate == null ? 0 : entity.HitRate),
                 PV = (entity.PV == null ? 0 : entity.PV),
                 GoodHit = (entity.GoodHit == null ? 0 : entity.GoodHit),
                 BadHit = (entity.BadHit == null ? 0 : entity.BadHit),
                 Status = (entity.Status == null ? "" : entity.Status),
                 IDN = (entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN),
                 StartFlowFlag = (entity.StartFlowFlag == null ? true : entity.StartFlowFlag),
                 IsFlowEnd = (entity.IsFlowEnd == null ? true : entity.IsFlowEnd),
                 Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 Sys_Creater = (entity.Sys_Creater == null ? Guid.Empty : entity.Sys_Creater),
                 EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 EditUserId = (entity.EditUserId == null ? Guid.Empty : entity.EditUserId),
                 IsTemp = (entity.IsTemp == null ? true : entity.IsTemp),
                 IsChecked = (entity.IsChecked == null ? true : entity.IsChecked),
                 IsValid = (entity.IsValid == null ? true : entity.IsValid),
                 DelFlag = (entity.DelFlag == null ? true : entity.DelFlag),
                 OrderNo = (entity.OrderNo == null ? 0 : entity.OrderNo),
                 Backup1 = (entity.Backup1 == null ? "" : entity.Backup1),
                 Backup2 = (entity.Backup2 == null ? "" : entity.Backup2),
                 Backup3 = (entity.Backup3 == null ? "" : entity.Backup3),
                 Backup4 = (entity.Backup4 == null ? "" : entity.Backup4),
                 Backup5 = (entity.Backup5 == null ? "" : entity.Backup5),


            };

            // Serialized once and returned as content; the anonymous object includes
            // ActivityTheme, so the edit page can show the value SubmitMein maintains.
            var result2 = JsonHelper.ToJson(result);
            return Content(result2);
        }

        /// <summary>
        /// 编辑活动内容
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PActivity formT)
        {
            try
            {
                PActivity pActivity = new PActivity();

                // The success text differs for adding and editing, and is sent only if every step
                // through the save below completes.
                string strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // Existing record: Guid.Parse throws on a malformed key, landing in the catch. The
                // loaded PV and IsPublic are kept because nothing below copies them from the form.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    pActivity = _IPActivityBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // New record: its own key, zero page views and unpublished, so it stays out of
                    // every IsPublic = 1 list until SetActivityPublic runs.
                    pActivity.PActivityOID = Guid.NewGuid();
                    pActivity.PV = 0;
                    pActivity.IsPublic = false;
                }
                // Form values are copied field by field; ActivityTheme is not among them, so this
                // action leaves it unchanged and only SubmitMein sets it.
                pActivity.ActivityName = formT.ActivityName;
                pActivity.Thumb = formT.Thumb;
                pActivity.PlanStartTime = formT.PlanStartTime;
                pActivity.PlanFinishTime = formT.PlanFinishTime;
                pActivity.RealStartTime = formT.RealStartTime;
                pActivity.RealFinishTime = formT.RealFinishTime;
                pActivity.StartSignUpTime = formT.StartSignUpTime;
                pActivity.FinishSignUpTime = formT.FinishSignUpTime;
                // An empty PresenterID clears both presenter fields; otherwise the stored name
                // comes from the user record at save time, not from any name the form posted. An
                // unknown PresenterID makes the lookup fail and the catch reports it.
                pActivity.PresenterID = formT.PresenterID.IsEmptyGuid() ? Guid.Empty : formT.PresenterID;
                pActivity.Presenter = formT.PresenterID.IsEmptyGuid() ? "" : _ITUserBll.FindEntityByGet(formT.PresenterID).UserName;
                // Recorder, organization and IDN are taken from the logged-in user on every save,
                // including edits, so whoever saves last becomes the recorder and the activity
                // moves to that user's party branch.
                pActivity.Recorder = CurrentLoginUser.UserName;
                pActivity.RecorderID = CurrentUserId;
                pActivity.ActivityType = formT.ActivityType;
                pActivity.OrgName = CurrentLoginUser.PartyBranchName;
                pActivity.OrgID = CurrentLoginUser.PartyBranch_FK;
                pActivity.ActivityAdd = formT.ActivityAdd;
                pActivity.IsTop = formT.IsTop;
                pActivity.CanComment = formT.CanComment;
                pActivity.PNews_FK = formT.PNews_FK;
                pActivity.NewsName = formT.NewsName;
                pActivity.Score = formT.Score;
                pActivity.RealScore = formT.RealScore;
                pActivity.LimitCount = formT.LimitCount;
                pActivity.HitRate = formT.HitRate;
                pActivity.GoodHit = formT.GoodHit;
                pActivity.BadHit = formT.BadHit;
                pActivity.Status = formT.Status;
                pActivity.IDN = CurrentLoginUser.IDN;
                // Both flow flags are set to false on every save, so editing an existing activity
                // also clears them.
                pActivity.StartFlowFlag = false;
                pActivity.IsFlowEnd = false;
                // Creation stamps are written only for new records and edit stamps only for
                // existing ones, so an edit never changes Sys_Creater or Sys_CreateTime.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    pActivity.Sys_CreateTime = DateTime.Now;
                    pActivity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    pActivity.EditDate = DateTime.Now;
                    pActivity.EditUserId = CurrentUserId;
                }
                // CompanyID also follows the saving user; ActivityListForHomePage filters on it
                // for users outside the top-level company.
                pActivity.CompanyID = CurrentLoginUser.CompanyID;
                //增加表单外内容
                pActivity.Backup1 = formT.Backup1;
                pActivity.Backup2 = formT.Backup2;
                pActivity.Backup3 = formT.Backup3;
                pActivity.Backup4 = formT.Backup4;
                pActivity.Backup5 = formT.Backup5;
                // Any exception from parsing, lookups or this save is turned by the catch into
                // Success = false, code -1 and the exception text prefixed with the failure label.
                _IPActivityBll.SaveOrUpdate(pActivity);
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// 编辑会议内容【目前只开发了会议内容的编辑】
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitMein(string KeyValue, PActivity formT)
        {
            try
            {
                PActivity pActivity = new PActivity();

                string strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
               
                    // Always loads an existing record, replacing the blank PActivity created
                    // above; an empty or malformed KeyValue makes Guid.Parse throw, which the
                    // catch reports, so this action cannot create activities.
                    pActivity = _IPActivityBll.LoadFromId(Guid.Parse(KeyValue));
                    
               
                // Only ActivityTheme is taken from the form; every other stored field, including
                // the edit stamps, keeps its current value when saved.
                pActivity.ActivityTheme = formT.ActivityTheme;
                _IPActivityBll.SaveOrUpdate(pActivity);
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
        #endregion 提交表单

        #region 删除记录

        /// <summary>
        /// 删除数据实体
        /// </summary>
        /// <param name="KeyValues">实体的Id</param>
        /// <returns>返回操作影响的行数</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                var flag = true;
                string strMsg = "删除失败。";
                // KeyValues is a comma-separated list of Guid strings; a null value throws at
                // Split and is reported through the catch as a failure.
                var rows = KeyValues.Split(new char[] { ',' });
                foreach (var KeyValue in rows)
                {

                    {

                        strMsg = "有被引用的地方，不能删除。";
                    }
                }
                if (flag == true)
                {
                    foreach (var KeyValue in rows)
                    {
                        // Rows are deleted one at a time; if a later id fails to parse or delete,
                        // the earlier deletions remain and the catch returns code -1 with the
                        // exception text.
                        _IPActivityBll.Delete(Guid.Parse(KeyValue));
                    }
                    strMsg = "删除成功。";
                }
                // Success is true with code 1 whenever no exception occurred; strMsg carries the
                // outcome text.
                JsonMessage jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }

        #endregion 删除记录

        /// <summary>
        /// 将活动设为置顶（首页）
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult SetActivityTop(string KeyValue)
        {
            // There is no try/catch: a malformed KeyValue, or an id with no activity, raises an
            // exception to the MVC pipeline instead of returning a JsonMessage. An already pinned
            // activity gets code -2 and is not saved again.
            var activity = _IPActivityBll.FindEntityByGet(Guid.Parse(KeyValue));
            if (activity.IsTop == true)
            {
                var jsonmessage = new JsonMessage { Success = false, Code = "-2", Message = "活动已经置顶，不能再次设置置顶！" };
                return Content(JsonHelper.ToJson(jsonmessage));
            }
            else
            {
                // Setting IsTop moves the activity into the pinned block of ActivityListForHome
                // and, if it is also public, into ActivityListForHomePage.
                activity.IsTop = true;
                _IPActivityBll.SaveOrUpdate(activity);
                var jsonmessage = new JsonMessage { Success = true, Code = "1", Message = "活动已置顶！" };
                return Content(JsonHelper.ToJson(jsonmessage));
            }
          
        }

        /// <summary>
        /// 将活动置顶取消（首页）
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult CancelActivityTop(string KeyValue)
        {
            
                // Mirror of SetActivityTop: code -2 when IsTop is already false; otherwise the
                // flag is cleared and saved, which drops the activity to the unpinned block of the
                // home list and out of ActivityListForHomePage.
                var activity = _IPActivityBll.FindEntityByGet(Guid.Parse(KeyValue));
                if (activity.IsTop == false)
                {
                    var jsonmessage = new JsonMessage { Success = false, Code = "-2", Message = "活动未置顶，不能取消置顶" };
                    return Content(JsonHelper.ToJson(jsonmessage));
                }
                else
                {
                    activity.IsTop =false;
                    _IPActivityBll.SaveOrUpdate(activity);
                    var jsonmessage = new JsonMessage { Success = true, Code = "1", Message = "活动已取消置顶" };
                    return Content(JsonHelper.ToJson(jsonmessage));
                }
           
        }


        /// <summary>
        /// 发布活动
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult SetActivityPublic(string KeyValue)
        {
            // Publishing sets IsPublic, which the home and supervision listings require through
            // IsPublic = 1; a second call returns code -2 without saving.
            var activity = _IPActivityBll.FindEntityByGet(Guid.Parse(KeyValue));
            if (activity.IsPublic == true)
            {
                var jsonmessage = new JsonMessage { Success = false, Code = "-2", Message = "活动已经发布，不能再次发布！" };
                return Content(JsonHelper.ToJson(jsonmessage));
            }
            else
            {
                activity.IsPublic = true;
                _IPActivityBll.SaveOrUpdate(activity);
                var jsonmessage = new JsonMessage { Success = true, Code = "1", Message = "活动已发布！" };
                return Content(JsonHelper.ToJson(jsonmessage));
            }
            
        }
        /// <summary>
        /// 活动发布取消
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult CancelActivityPublic(string KeyValue)
        {
            
                // Unpublishing removes the activity from those IsPublic = 1 listings; code -2
                // means it was already unpublished, and nothing is saved in that case.
                var activity = _IPActivityBll.FindEntityByGet(Guid.Parse(KeyValue));
                if (activity.IsPublic == false)
                {
                    var jsonmessage = new JsonMessage { Success = false, Code = "-2", Message = "活动未发布，不能取消发布" };
                    return Content(JsonHelper.ToJson(jsonmessage));
                }
                else
                {
                    activity.IsPublic =false;
                    _IPActivityBll.SaveOrUpdate(activity);
                    var jsonmessage = new JsonMessage { Success = true, Code = "1", Message = "活动已取消发布" };
                    return Content(JsonHelper.ToJson(jsonmessage));
                }
            
        }

        /// <summary>
        /// 增加阅读次数
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult AddRead(string KeyValue)
        {
            // The loaded entity is saved whole after PV is raised by one, so its other fields are
            // written back exactly as they were read.
            var activity= _IPActivityBll.FindEntityByGet(Guid.Parse(KeyValue));
            activity.PV = activity.PV + 1;
            _IPActivityBll.SaveOrUpdate(activity);
            var jsonmessage = new JsonMessage { Success = true, Code = "1", Message = "Read++" };
            return Content(JsonHelper.ToJson(jsonmessage));
        }


        /// <summary>
        /// 通过活动主键查询当前活动已经报名的人员
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult GetJoinActivityPeopleList(string KeyValue)
        {
            // Returns only the names of users whose feedback for this activity has IsJoined = 1;
            // KeyValue is passed as a string and not parsed here, so a malformed key just finds
            // nothing or fails inside the BLL.
            var pro = new string[2] { PFeedback.PropertyNameEntity, PFeedback.PropertyNameIsJoined };
            var ope = new string[2] { KeyValue, "1" };
            var strope = new string[2] { "=", "=" };
            var feedbacks = _IPFeedbackBll.FindListByPropertyHql(pro, ope, strope);
            // Rows carry UserName alone, copied from the feedback row rather than looked up again,
            // so it shows the name stored when the row was created.
            var data = from entity in feedbacks

                       select new
                       {
                           UserName=entity.UserName
                       };
            return Content(JsonHelper.ToJson(data));
        }


        /// <summary>
        /// 查询当前用户已报名的会议或活动（可用于统计已参与的会议和活动）
        /// </summary>
        /// <returns></returns>
        public ActionResult GetJoinPeopleByCurrentUser()
        {
            var pro = new string[3] {PFeedback.PropertyNameUserID,PFeedback.PropertyNameEntityType,PFeedback.PropertyNameIsJoined };
            // Uses the same fixed entity-type GUID as ParticipateActivitiesList, but IsJoined is
            // compared with the text True instead of 1 or a request value; how that text matches
            // the column is decided by the feedback BLL.
            var ope = new string[3] { CurrentUserId.ToString(), "439dd8bf-a9d3-4bd4-93d4-69ae5e759a9c","True" };
            var strope = new string[3] { "=", "=", "=" };
            var pFeedbacks =_IPFeedbackBll.FindListByPropertyHql(pro, ope, strope);
            var list = new List<PActivity>();
            // Feedback rows whose activity no longer loads are skipped, while duplicate feedback
            // for one activity adds it once per row.
            foreach (var item in pFeedbacks)
            {
                var activity = _IPActivityBll.FindEntityByGet(item.Entity);
                if (activity != null)
                {
                    list.Add(activity);
                }
            }
            var data = from entity in list

                       select new
                       {
                           CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                           PActivityOID = entity.PActivityOID,
                           ActivityName = entity.ActivityName,
                           Thumb = entity.Thumb,
                           ActivityTheme = entity.ActivityTheme,
                           PlanStartTime = (entity.PlanStartTime) == null ? "" : (entity.PlanStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PlanFinishTime = (entity.PlanFinishTime) == null ? "" : (entity.PlanFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealStartTime = (entity.RealStartTime) == null ? "" : (entity.RealStartTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           RealFinishTime = (entity.RealFinishTime) == null ? "" : (entity.RealFinishTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           StartSignUpTime = (entity.StartSignUpTime) == null ? "" : (entity.StartSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           FinishSignUpTime = (entity.FinishSignUpTime) == null ? "" : (entity.FinishSignUpTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Presenter = entity.Presenter,
                           PresenterID = entity.PresenterID,
                           Recorder = entity.Recorder,
                           RecorderID = entity.RecorderID,
                           ActivityType = entity.ActivityType,
                           ActivityTypeText = string.IsNullOrEmpty(entity.ActivityType) ? "" : _ITDicCfgBll.getDicNamebyCode("PActivityType", entity.ActivityType),
                           OrgName = entity.OrgName,
                           OrgID = entity.OrgID,
                           ActivityAdd = entity.ActivityAdd,
                           IsTop = entity.IsTop,
                           IsPublic = entity.IsPublic,
                           CanComment = entity.CanComment,
                           PNews_FK = entity.PNews_FK,
                           NewsName = entity.NewsName,
                           Score = entity.Score,
                           RealScore = entity.RealScore,
                           LimitCount = entity.LimitCount,
                           HitRate = entity.HitRate,
                           PV = entity.PV,
                           GoodHit = entity.GoodHit,
                           BadHit = entity.BadHit,
                           Status = entity.Status,
                           IDN = entity.IDN,
                           StartFlowFlag = entity.StartFlowFlag,
                           IsFlowEnd = entity.IsFlowEnd,
                           Sys_CreateTime = (entity.Sys_CreateTime) == null ? "" : (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = (entity.EditDate) == null ? "" : (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           EditUserId = entity.EditUserId,
                           IsTemp = entity.IsTemp,
                           IsChecked = entity.IsChecked,
                           IsValid = entity.IsValid,
                           DelFlag = entity.DelFlag,
                           OrderNo = entity.OrderNo,
                       };
            // Wrapped under a data key like ActivityListForHomePage, without paging or timing
            // fields.
            var data2 = new
            {
                data = data
            };
            return Content(JsonHelper.ToJson(data2));
        }


        /// <summary>
        /// 添加人员（多选）
        /// </summary>
        /// <param name="KeyValue">活动id</param>
        /// <param name="selectedPeople">已经选择的人员的字符串拼接</param>
        /// <returns></returns>
        public ActionResult AddPeopleWithActivity(string KeyValue, string selectedPeople,string selectedPeopleOID)
        {
            try
            {
                // All feedback rows of this activity are loaded once, using the literal property
                // name Entity; the later loops update these same objects and compare against this
                // snapshot.
                var pro = new string[1] { "Entity" };
                var ope = new string[1] { KeyValue};
                var strope = new string[1] { "=" };
                var pFeedbacks = _IPFeedbackBll.FindListByPropertyHql(pro, ope, strope);

                // Existing member ids as Guid.ToString() text, which is lowercase with hyphens;
                // selected ids must arrive in exactly that form to be recognized as existing, or
                // they count as new and get a second row.
                List<string> userIDintable = new List<string>();
                foreach (var item in pFeedbacks)
                {
                    userIDintable.Add(item.UserID.ToString());
                }

                // An empty selectedPeopleOID splits into a single empty string, which reaches
                // Guid.Parse in the insert loop and fails the whole call before any row is
                // written.
                var useridList = new List<string>(selectedPeopleOID.Split(','));//分割字符串，为list
                // Example: existing users A and B with selection "B,C" give start = [C], new rows,
                // and finish = [A], marked as leaving. Except also removes duplicates, so a user
                // selected twice gets one row.
                var start =useridList.Except(userIDintable).ToList();//差集
                var finish = userIDintable.Except(useridList).ToList();
               
                //将新增的人员插入数据库
                foreach (var item in start)
                {
                    
                    // Each new row uses the fixed entity-type GUID the participation queries
                    // filter on and starts with IsJoined, IsLate and IsLeave all false. UserName
                    // and DomainName come from two lookups of the same user; an unknown id throws,
                    // and rows saved before it remain.
                    var feedBack = new PFeedback();
                    feedBack.PFeedbackOID = Guid.NewGuid();
                    feedBack.EntityType = Guid.Parse("439dd8bf-a9d3-4bd4-93d4-69ae5e759a9c");
                    feedBack.Entity = Guid.Parse(KeyValue);
                    feedBack.UserName = _ITUserBll.FindEntityByGet(Guid.Parse(item)).UserName;
                    feedBack.UserID = Guid.Parse(item);
                    feedBack.DomainName = _ITUserBll.FindEntityByGet(Guid.Parse(item)).DomainName;
                    feedBack.IsJoined = false;
                    feedBack.IsLate = false;
                    feedBack.IsLeave = false;
                    feedBack.CheckInTime = DateTime.Now;
                    feedBack.IDN = CurrentLoginUser.IDN;
                    feedBack.Sys_CreateTime = DateTime.Now;
                    feedBack.Sys_Creater = CurrentUserId;
                    feedBack.IsTemp = false;
                    feedBack.IsValid = true;
                    feedBack.DelFlag = false;
                    _IPFeedbackBll.Save(feedBack);
                }

                //将不存在的人员修改为IsLeave
                foreach (var item in finish)
                {
                    // Users no longer selected keep their feedback row with IsLeave = true rather
                    // than having it deleted.
                    foreach (var feedback in pFeedbacks)
                    {
                       if (feedback.UserID.ToString() == item)
                        {
                            feedback.IsLeave = true;
                            _IPFeedbackBll.Save(feedback);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                // Every selected user who already had a row gets IsLeave = false again, which
                // restores someone removed earlier. New rows from the first loop are not in
                // pFeedbacks and are untouched here, and rows are saved even when the flag was
                // already false.
                foreach (var item in useridList)
                {
                    foreach (var feedback in pFeedbacks)
                    {
                        if (feedback.UserID.ToString() == item)
                        {
                            feedback.IsLeave = false;
                            _IPFeedbackBll.Save(feedback);
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                var jsonmessage = new JsonMessage { Success = true, Code = "1", Message = "已经成功分配人员" };
                return Content(JsonHelper.ToJson(jsonmessage));
            }
            catch (Exception ex)
            {
                // Any failure, including a parse error or a missing user, returns Success = false,
                // code -1 and the bare exception text.
                var jsonmessage = new JsonMessage { Success = false, Code = "-1", Message =ex.Message };
                return Content(JsonHelper.ToJson(jsonmessage));
            }

        }

        /// <summary>
        /// 各个模块的报名（个人）
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult ParticipateActivityPersonal(string KeyValue)
        {
            // Loads the activity; a malformed KeyValue throws here, and nothing in this action
            // catches exceptions.
            var activity = _IPActivityBll.FindEntityByGet(Guid.Parse(KeyValue));
            var pro = new string[2] { PFeedback.PropertyNameEntity,PFeedback.PropertyNameUserID };
            var ope = new string[2] { KeyValue, CurrentUserId.ToString() };
            var strope = new string[2] { "=", "=" };
            // A fresh JqGridParam is created only because the chosen overload takes one by ref;
            // its paging values are not returned.
            var jqgridparam = new JqGridParam();
            var feedback = _IPFeedbackBll.FindListByPropertyHql(ref jqgridparam,pro, ope, strope);
            // Sign-up needs an existing feedback row for this activity and user, which
            // AddPeopleWithActivity creates; with no such row, First throws
            // InvalidOperationException. Repeating the call just sets IsJoined to true again and
            // saves.
            var feed = feedback.First();
            feed.IsJoined = true;
            _IPFeedbackBll.SaveOrUpdate(feed);
            var jsonmessage = new JsonMessage { Success = true, Code = "1", Message = "已经成功报名" };
            return Content(JsonHelper.ToJson(jsonmessage));
        }


        //页面跳转==================================
        public ActionResult HomeActivityList()
        {
            // These page actions return the view named after the action, with no model, so they
            // need no data access.
            return View();
        }

        public ActionResult ActivityDetail()
        {
            return View();
        }
        public ActionResult EditMein()
        {
            return View();
        }

        public ActionResult ParticipateActivities()
        {
            return View();
        }

        public ActionResult JoinPeopleList()
        {
            return View();
        }

        /// <summary>
        /// 【讨论，测试界面跳转】
        /// </summary>
        /// <returns></returns>
        public ActionResult FZDY()
        {
            // Returns its view with no model, like the other page actions.
            return View();
        }

        /// <summary>
        /// 活动统计（市公司）
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisActivity()
        {
            return View();
        }

        /// <summary>
        /// 活动统计（监督机构）
        /// </summary>
        /// <returns></returns>
        public ActionResult ActivityAssList()
        {
            return View();
        }

        /// <summary>
        /// 根据不同活动类型统计
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisActivityType()
        {
            // Counts activities per type: the dictionary entries under one fixed dictionary key
            // are read sorted by FullName descending, and names[i] and numbers[i] always describe
            // the same entry.
            IList<TDataDictionaryDetail> tDataDictionaryDetails = new List<TDataDictionaryDetail>();
            var pro = new string[1] { TDataDictionaryDetail.PropertyNameDataDictionary_Fk };
            var ope = new string[1] { "e4309311-99f0-46ba-976e-3149efd02491" };
            var strope = new string[1] { "=" };
            tDataDictionaryDetails = _ITDataDictionaryDetailBll.FindListByPropertyHql(pro, ope, strope, "FullName Desc");
            var names = new string[tDataDictionaryDetails.Count];
            var numbers = new int[tDataDictionaryDetails.Count];
            for (int i = 0; i < tDataDictionaryDetails.Count; i++)
            {
                names[i] = tDataDictionaryDetails[i].FullName;
                // FindActivityByType returns a full list of which only Count is used, so each
                // dictionary entry costs one complete query; the code, not the display name, is
                // what is matched.
                numbers[i] = _IPActivityBll.FindActivityByType(tDataDictionaryDetails[i].Code, "", "").Count;
            }
            // The arrays have the same length and order as the dictionary query result; an empty
            // dictionary yields two empty arrays.
            var data = new
            {
                names = names,
                numbers = numbers,
            };
            var result = JsonHelper.ToJson(data);
            return Content(result);
        }

        /// <summary>
        /// 统计机构活动数目
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisActivityNumberInBranch()
        {
            IList<TOrganize> orgs = new List<TOrganize>();

            // If the user's company has an empty ParentId, counts cover every organization that
            // FindOrgsByOrganizeType returns for the arguments 2 and 3; otherwise the same call is
            // limited to the user's company. A missing company throws NullReferenceException.
            var company = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);//登陆用户的公司
            if (company.ParentId.IsEmptyGuid())
            {
                orgs = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3");
            }
            else
            {
                orgs = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", CurrentLoginUser.CompanyID.ToString());
            }

            var branchnames = new string[orgs.Count];
            var numbers = new int[orgs.Count];
            var total = 0;
            for (int i = 0; i < orgs.Count; i++)
            {
                branchnames[i] = orgs[i].OrgName;
                // Each organization is counted by its TOrganizeOID as the third argument, and
                // total sums the counts; for example counts of 3, 5 and 0 give a total of 8.
                numbers[i] = _IPActivityBll.FindActivityByType("", "", orgs[i].TOrganizeOID.ToString()).Count;
                total = total + numbers[i];
            }
            var data = new
            {
                names = branchnames,
                numbers = numbers,
                total=total,
            };
            var result = JsonHelper.ToJson(data);
            return Content(result);
        }

        /// <summary>
        /// 统计分公司近12个月活动数目
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisCompanyActivityNumber()
        {
            IList<TOrganize> orgs = new List<TOrganize>();
            // Organizations returned for the arguments "1", "" and "1"; their CompanyID, not
            // TOrganizeOID, is what the monthly counts below are keyed on.
            orgs = _ITOrganizeBll.FindOrgsByOrganizeType("1","","1");
            var branchnames = new string[orgs.Count];
            for (int i = 0; i < orgs.Count; i++)
            {
                branchnames[i] = orgs[i].OrgName;
            }
            var monthNames = new string[12];
            // monthNames[i] becomes the first day of the month i months back, so index 0 is the
            // current month and index 11 the oldest; the descending loop does not change that
            // order. ToShortDateString follows the server culture, and ToDateTime must parse that
            // text back below.
            for (int i = 11; i >=0; i--)
            {
                monthNames[i] = (new DateTime(DateTime.Now.AddMonths(-i).Year, DateTime.Now.AddMonths(-i).Month,1)).ToShortDateString();
            }
            
            var jArray = new Newtonsoft.Json.Linq.JArray();
            // itemnum is reused for every month; this works because JArray.FromObject copies the
            // current values into new tokens when called, so later months do not overwrite rows
            // already added.
            var itemnum = new int[orgs.Count];
            foreach (var item in monthNames)
            {
                for (int i = 0; i < orgs.Count; i++)
                {
                    // The range runs from the month's first day to the day before the next month's
                    // first day, both at midnight and passed as strings; for a 30-day month the
                    // end is day 30 at 00:00. Whether activities later on that last day count
                    // depends on how FindActivityByTypeForBranch compares.
                    itemnum[i]= _IPActivityBll.FindActivityByTypeForBranch("", "", item.ToString(), item.ToDateTime().AddMonths(1).AddDays(-1).ToString(),orgs[i].CompanyID.ToString()).Count;
                }
                // After the loop, times[m][o] is the count for monthNames[m] and organization o,
                // matching names[o].
                jArray.Add(Newtonsoft.Json.Linq.JArray.FromObject(itemnum));
            }

            for (int i = 0; i < monthNames.Length; i++)
            {
                // Labels become the year, a hyphen and the month number without zero padding, so
                // month three ends in -3; this runs after the queries, which still needed the full
                // date strings.
                monthNames[i] = monthNames[i].ToDateTime().Year+ "-" +monthNames[i].ToDateTime().Month;
            }
            // names, months and times are returned together; months is ordered from the current
            // month backwards, and each inner array of times follows the order of names.
            var data = new
            {
                names = branchnames,
                months = monthNames,
                times = jArray
            };
            var result = JsonHelper.ToJson(data);
            return Content(result);
        }

        /// <summary>
        /// 本月参与情况（简要分析）
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisActivityRatio()
        {
            IList<PActivity> pactivity = new List<PActivity>();
            // Counts activities across all organizations, the empty last argument, from the first
            // to the last day of the current month, using the same range rule as
            // AnalysisCompanyActivityNumber.
            var DateSt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);//本月第一天
            pactivity = _IPActivityBll.FindActivityByTypeForBranch("", "", DateSt.ToString(), DateSt.AddMonths(1).AddDays(-1).ToString(), "");
            // Returns the bare count serialized as a JSON number, not wrapped in an object.
            return Content(JsonHelper.ToJson(pactivity.Count));
        }
    }
}
