/*
 * Serves news records of the party platform as JSON lists, dropdown items and per-branch
 * statistics, and also saves, pins, counts views of and deletes them. Most list actions follow the
 * same path: build parallel filter arrays or call a paged service query, project each PNews into
 * an anonymous row that adds the creator's user name and a dictionary label for the news type,
 * then serialize it with the grid's paging fields. An organization with an empty ParentId sees
 * records of all companies, while any other login is narrowed to its own CompanyID. The two
 * analysis actions loop over branch organizations and ask several services for counts, returning
 * arrays aligned by branch index.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Diagnostics;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class PNewsController : PublicController
    {
        /// <summary>
        /// Set by property injection; every news query, save and delete in this controller goes
        /// through this service, and none of the actions checks it for null before use.
        /// </summary>
        public IPNewsBll _IPNewsBll { get; set; }//自动注入bll
        /// <summary>
        /// Used only to turn a NewsType code into its display name from the "PartyPlatformNewsType"
        /// dictionary, once per projected row.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        /// <summary>
        /// Looked up with the login's CompanyID so that ParentId decides whether results span all
        /// companies or only this one.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        /// <summary>
        /// Read only by GetSyncStates, which finds the sync record whose Entity equals a news id.
        /// </summary>
        public IPSyncWebSiteArticleTempBll _IPSyncWebSiteArticleTempBll { get; set; }

        /// <summary>
        /// Queried only by AnalysisAllEntityNumber, for per-branch activity counts in each month.
        /// </summary>
        public IPActivityBll _IPActivityBll { get; set; }
        /// <summary>
        /// Queried only by AnalysisAllEntityNumber, once with "笔记" and once with "心得" as the kind,
        /// for per-branch monthly counts.
        /// </summary>
        public IPSudyNoteBll _IPSudyNoteBll { get; set; }

        #region 列表加载

        /// <summary>
        /// Paged grid source whose rows also carry a SyncStates label from GetSyncStates. The
        /// service writes total, page and records into jqgridparam through the ref argument, and
        /// those values are echoed back beside the rows.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pNewsOID)
        {
            Stopwatch stopwatch = CommonHelper.TimerStart();

            // ref lets the service write the paging totals back into jqgridparam before jsonData
            // copies them below.
            IList<PNews> list = _IPNewsBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Select is deferred, so the user lookup, dictionary lookup and GetSyncStates run per
            // row only when JsonHelper.ToJson enumerates ListMW; with 20 rows that means up to 20
            // user lookups, 20 dictionary lookups and 20 sync lookups during serialization. A
            // Sys_Creater of Guid.Empty gives an empty CreatorName without a lookup, and a null or
            // empty NewsType gives an empty NewsTypeName. Dates use the invariant "yyyy-MM-dd
            // HH:mm:ss" pattern, and a null date becomes "".
            var ListMW = list.Select(entity => new
            {
                CreatorName = @entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(@entity.Sys_Creater).UserName : "",
                pNewsOID = entity.PNewsOID,
                Title = entity.Title,
                SubTitle = entity.SubTitle,
                NewsType = entity.NewsType,
                NewsTypeName = string.IsNullOrEmpty(entity.NewsType) ? "" : _ITDicCfgBll.getDicNamebyCode("PartyPlatformNewsType", entity.NewsType),
                EntityType = entity.EntityType,
                Entity = entity.Entity,
                NewsContent = entity.NewsContent,
                Address = entity.Address,
                Thumb = entity.Thumb,
                Participants = entity.Participants,
                IsPublic = entity.IsPublic,
                IsTop = entity.IsTop,
                NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CanComment = entity.CanComment,
                Score = entity.Score,
                RealScore = entity.RealScore,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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

                SyncStates = GetSyncStates(entity.PNewsOID)

            });
            // Because the row lambdas have not run yet, costtime covers the service query but not
            // the per-row lookups made during serialization.
            string stime = CommonHelper.TimerEnd(stopwatch);
            // rows, total, page and records are the field names jqGrid's default JSON reader looks
            // for; costtime is an extra field carrying the timer text.
            var jsonData = new
            {
                rows = ListMW,
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = stime,
            };
            // This serialization is the point where each row's lookups actually run.
            return Content(JsonHelper.ToJson(jsonData));
        }


        /// <summary>
        /// Maps a news id to a text label of its sync review state, read from the first matching
        /// sync record. IsConfirmed true with IsPassed not true gives the pending-review label,
        /// both true gives the reviewed label, any other flag mix (IsConfirmed false or null) gives
        /// the unknown-state label, and no record at all gives the not-submitted label.
        /// </summary>
        public string GetSyncStates(Guid id)
        {
            // The three one-element arrays make one condition by index: property Entity, value id,
            // operator "=".
            string[] _filterContent4 = new string[1];
            _filterContent4[0] = PSyncWebSiteArticleTemp.PropertyNameEntity;

            string[] _filterEqual4 = new string[1];
            _filterEqual4[0] = id.ToString();

            string[] _filterCompare4 = new string[1];
            _filterCompare4[0] = "=";

            // No order is requested, so when several records match, First takes whichever the
            // service returns first.
            IList<PSyncWebSiteArticleTemp> listTemp = _IPSyncWebSiteArticleTempBll.FindListByPropertyHql(_filterContent4, _filterEqual4, _filterCompare4, "");
            if (listTemp.Count > 0)
            {
                PSyncWebSiteArticleTemp lp = listTemp.First();
                // Both flags are compared with == true, so a null counts the same as false in
                // every test.
                if (lp.IsConfirmed == true && lp.IsPassed != true)
                {
                    return "提交待审核";
                }
                else if (lp.IsConfirmed == true && lp.IsPassed == true)
                {
                    return "提交已审核";
                }
                else
                {
                    return "未知状态";
                }
            }
            else
            {
                return "未提交";
            }
        }

        /// <summary>
        /// Unpaged list of public news (IsPublic "1") filtered by title keyword, type and a
        /// NewsTime window, newest first. jqgridparam is not passed to the query, so the total,
        /// page and records sent back are whatever the request supplied.
        /// </summary>
        public ActionResult ListPublicNewsByType(JqGridParam jqgridparam, string keywords, string newsType, string NewsSt, string NewsEt)
        {
            Stopwatch stopwatch = CommonHelper.TimerStart();

            IList<PNews> list = new List<PNews>();
            // A top-level organization (empty ParentId) gets no company condition; any other gets
            // CompanyID added as the first condition.
            var org = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
            if (org.ParentId.IsEmptyGuid())
            {
                // Index i of _filterContent, _filterEqual and _filterCompare together form one
                // condition. NewsTime appears twice so that index 3 is NewsTime > NewsSt and index
                // 4 is NewsTime < NewsEt, an open window between the two bounds.
                string[] _filterContent = new string[5];
                _filterContent[0] = PNews.PropertyNameTitle;
                _filterContent[1] = PNews.PropertyNameNewsType;
                _filterContent[2] = PNews.PropertyNameIsPublic;
                _filterContent[3] = PNews.PropertyNameNewsTime;
                _filterContent[4] = PNews.PropertyNameNewsTime;

                string[] _filterEqual = new string[5];
                _filterEqual[0] = keywords;
                _filterEqual[1] = newsType;
                _filterEqual[2] = "1";
                _filterEqual[3] = NewsSt;
                _filterEqual[4] = NewsEt;

                string[] _filterCompare = new string[5];
                // The spaces around like are part of the operator string handed to
                // FindListByPropertyHql.
                _filterCompare[0] = " like ";
                _filterCompare[1] = "=";
                _filterCompare[2] = "=";
                _filterCompare[3] = ">";
                _filterCompare[4] = "<";

                // "NewsTime DESC" is passed as the order clause, so the newest news comes first.
                list = _IPNewsBll.FindListByPropertyHql(_filterContent, _filterEqual, _filterCompare, "NewsTime DESC");
            }
            else
            {
                // The same conditions as above shifted up one index, with CompanyID equal to the
                // login's company at index 0.
                string[] _filterContent = new string[6];
                _filterContent[0] = PNews.PropertyNameCompanyID;
                _filterContent[1] = PNews.PropertyNameTitle;
                _filterContent[2] = PNews.PropertyNameNewsType;
                _filterContent[3] = PNews.PropertyNameIsPublic;
                _filterContent[4] = PNews.PropertyNameNewsTime;
                _filterContent[5] = PNews.PropertyNameNewsTime;

                string[] _filterEqual = new string[6];
                _filterEqual[0] = CurrentLoginUser.CompanyID.ToString();
                _filterEqual[1] = keywords;
                _filterEqual[2] = newsType;
                _filterEqual[3] = "1";
                _filterEqual[4] = NewsSt;
                _filterEqual[5] = NewsEt;

                string[] _filterCompare = new string[6];
                _filterCompare[0] = "=";
                _filterCompare[1] = " like ";
                _filterCompare[2] = "=";
                _filterCompare[3] = "=";
                _filterCompare[4] = ">";
                _filterCompare[5] = "<";

                list = _IPNewsBll.FindListByPropertyHql(_filterContent, _filterEqual, _filterCompare, "NewsTime DESC");
            }

            // Same row shape as ListJsonForGrid without SyncStates; the lookups again run lazily
            // while JsonHelper.ToJson serializes.
            var ListMW = list.Select(entity => new
            {
                CreatorName = @entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(@entity.Sys_Creater).UserName : "",
                pNewsOID = entity.PNewsOID,
                Title = entity.Title,
                SubTitle = entity.SubTitle,
                NewsType = entity.NewsType,
                EntityType = entity.EntityType,
                NewsTypeName = string.IsNullOrEmpty(entity.NewsType) ? "" : _ITDicCfgBll.getDicNamebyCode("PartyPlatformNewsType", entity.NewsType),
                Entity = entity.Entity,
                NewsContent = entity.NewsContent,
                Address = entity.Address,
                Thumb = entity.Thumb,
                Participants = entity.Participants,
                IsPublic = entity.IsPublic,
                IsTop = entity.IsTop,
                NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CanComment = entity.CanComment,
                Score = entity.Score,
                RealScore = entity.RealScore,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            string stime = CommonHelper.TimerEnd(stopwatch);
            var jsonData = new
            {
                rows = ListMW,
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = stime,
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Returns the result of GetTopNews as a bare JSON array, without the paging wrapper or
        /// costtime the grid actions add.
        /// </summary>
        public ActionResult ListJsonForGridByMobileTop()
        {
            Stopwatch stopwatch = CommonHelper.TimerStart();

            // Which records count as top news, and how many come back, is decided inside
            // GetTopNews.
            IList<PNews> list = _IPNewsBll.GetTopNews();

            var ListMW = list.Select(entity => new
            {
                CreatorName = @entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(@entity.Sys_Creater).UserName : "",
                pNewsOID = entity.PNewsOID,
                Title = entity.Title,
                SubTitle = entity.SubTitle,
                NewsType = entity.NewsType,
                NewsTypeName = string.IsNullOrEmpty(entity.NewsType) ? "" : _ITDicCfgBll.getDicNamebyCode("PartyPlatformNewsType", entity.NewsType),
                EntityType = entity.EntityType,
                Entity = entity.Entity,
                NewsContent = entity.NewsContent,
                Address = entity.Address,
                Thumb = entity.Thumb,
                Participants = entity.Participants,
                IsPublic = entity.IsPublic,
                IsTop = entity.IsTop,
                NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CanComment = entity.CanComment,
                Score = entity.Score,
                RealScore = entity.RealScore,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            return Content(JsonHelper.ToJson(ListMW));
        }

        /// <summary>
        /// Paged grid of what FindSelfUnstartInfo returns for a keyword and news type; paging
        /// totals come back through ref jqgridparam.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string newsType)
        {
            Stopwatch stopwatch = CommonHelper.TimerStart();

            IList<PNews> list = _IPNewsBll.FindSelfUnstartInfo(ref jqgridparam, keywords, newsType);

            var ListMW = list.Select(entity => new
            {
                CreatorName = @entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(@entity.Sys_Creater).UserName : "",
                pNewsOID = entity.PNewsOID,
                Title = entity.Title,
                SubTitle = entity.SubTitle,
                NewsType = entity.NewsType,
                EntityType = entity.EntityType,
                NewsTypeName = string.IsNullOrEmpty(entity.NewsType) ? "" : _ITDicCfgBll.getDicNamebyCode("PartyPlatformNewsType", entity.NewsType),
                Entity = entity.Entity,
                NewsContent = entity.NewsContent,
                Address = entity.Address,
                Thumb = entity.Thumb,
                Participants = entity.Participants,
                IsPublic = entity.IsPublic,
                IsTop = entity.IsTop,
                NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CanComment = entity.CanComment,
                Score = entity.Score,
                RealScore = entity.RealScore,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            // As in the other grids, the timer stops before serialization runs the row lookups.
            string stime = CommonHelper.TimerEnd(stopwatch);
            var jsonData = new
            {
                rows = ListMW,
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = stime,
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        //党支部网站方法
        public ActionResult NewsListforGrid(JqGridParam jqgridparam, string keywords, string NewsType, string NewsSt, string NewsEt, string NewsLocation)
        {
            // With every filter empty, the result is all IsTop = 1 news followed by all IsTop = 0
            // news, each newest first and unpaged. With any filter present, it is one paged query
            // over title, type, a NewsTime window and address.
            Stopwatch stopwatch = CommonHelper.TimerStart();

            IList<PNews> list = new List<PNews>();
            // All five filters must be empty to take the two-query path; a single non-empty filter
            // switches to the paged branch.
            if (keywords.IsNullOrEmpty() && NewsType.IsNullOrEmpty() && NewsSt.IsNullOrEmpty() && NewsEt.IsNullOrEmpty() && NewsLocation.IsNullOrEmpty())
            {
                string[] _filterContent = new string[1];
                _filterContent[0] = "IsTop";

                string[] _filterEqual = new string[1];
                _filterEqual[0] = "1";

                string[] _filterCompare = new string[1];
                _filterCompare[0] = "=";

                // First query: pinned news only, newest first.
                list = _IPNewsBll.FindListByPropertyHql(_filterContent, _filterEqual, _filterCompare, "NewsTime desc");

                string[] _filterContent1 = new string[1];
                _filterContent1[0] = "IsTop";

                string[] _filterEqual1 = new string[1];
                _filterEqual1[0] = "0";

                string[] _filterCompare1 = new string[1];
                _filterCompare1[0] = "=";

                // Second query: unpinned news. Concat below appends it after the pinned list, so
                // pinned items always lead; a record whose IsTop matches neither "1" nor "0"
                // appears in neither list.
                IList<PNews> list1 = _IPNewsBll.FindListByPropertyHql(_filterContent1, _filterEqual1, _filterCompare1, "NewsTime desc");

                // jqgridparam is untouched on this path, so the paging fields in the response echo
                // the request.
                list = list.Concat(list1).ToList();
            }
            else
            {
                // Widens day-only bounds to whole days: a start day d becomes "d 00:00:00.000" and
                // an end day e becomes "e 23:59:59.999", so with the > and < operators below the
                // window runs from just after midnight of d to just before the end of e. A bound
                // that already has a time part gets a second time part appended.
                if (!NewsSt.IsNullOrEmpty())
                {
                    NewsSt += " 00:00:00.000";
                }
                if (!NewsEt.IsNullOrEmpty())
                {
                    NewsEt += " 23:59:59.999";
                }
                string[] _filterContent = new string[5];
                _filterContent[0] = "Title";
                _filterContent[1] = "NewsType";
                _filterContent[2] = "NewsTime";
                _filterContent[3] = "NewsTime";
                _filterContent[4] = "Address";

                string[] _filterEqual = new string[5];
                _filterEqual[0] = keywords;
                _filterEqual[1] = NewsType;
                _filterEqual[2] = NewsSt;
                _filterEqual[3] = NewsEt;
                _filterEqual[4] = NewsLocation;

                string[] _filterCompare = new string[5];
                // like is used for Title and Address; how the value is wrapped with wildcards is
                // left to FindListByPropertyHql.
                _filterCompare[0] = "like";
                _filterCompare[1] = "=";
                _filterCompare[2] = ">";
                _filterCompare[3] = "<";
                _filterCompare[4] = "like";

                // This overload takes jqgridparam by ref and pages the result, so total, page and
                // records in the response come from this query.
                list = _IPNewsBll.FindListByPropertyHql(ref jqgridparam, _filterContent, _filterEqual, _filterCompare);
            }

          
            


            var ListMW = list.Select(entity => new
            {
                CreatorName = @entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(@entity.Sys_Creater).UserName : "",
                pNewsOID = entity.PNewsOID,
                Title = entity.Title,
                SubTitle = entity.SubTitle,
                NewsType = entity.NewsType,
                NewsTypeName = string.IsNullOrEmpty(entity.NewsType) ? "" : _ITDicCfgBll.getDicNamebyCode("PartyPlatformNewsType", entity.NewsType),
                EntityType = entity.EntityType,
                Entity = entity.Entity,
                NewsContent = entity.NewsContent,
                Address = entity.Address,
                Thumb = entity.Thumb,
                Participants = entity.Participants,
                IsPublic = entity.IsPublic,
                IsTop = entity.IsTop,
                NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CanComment = entity.CanComment,
                Score = entity.Score,
                RealScore = entity.RealScore,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            string stime = CommonHelper.TimerEnd(stopwatch);
            var jsonData = new
            {
                rows = ListMW,
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = stime,
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        //省局网站方法
        public ActionResult NewsListGridForHome()
        {
            // News that is both pinned and public, newest first and unpaged, returned as an object
            // holding only rows.
            IList<PNews> list = new List<PNews>();
            var org = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
            // Same top-level rule as ListPublicNewsByType: an empty ParentId means all companies,
            // otherwise CompanyID is added as a third condition.
            if (org.ParentId.IsEmptyGuid())
            {
                string[] _filterContent = new string[2];
                _filterContent[0] = "IsTop";
                _filterContent[1] = "IsPublic";

                string[] _filterEqual = new string[2];
                _filterEqual[0] = "1";
                _filterEqual[1] = "1";

                string[] _filterCompare = new string[2];
                _filterCompare[0] = "=";
                _filterCompare[1] = "=";

                list = _IPNewsBll.FindListByPropertyHql(_filterContent, _filterEqual, _filterCompare, "NewsTime desc");
            }
            else
            {
                string[] _filterContent = new string[3];
                _filterContent[0] = "IsTop";
                _filterContent[1] = "IsPublic";
                _filterContent[2] = PNews.PropertyNameCompanyID;

                string[] _filterEqual = new string[3];
                _filterEqual[0] = "1";
                _filterEqual[1] = "1";
                _filterEqual[2] = CurrentLoginUser.CompanyID.ToString();

                string[] _filterCompare = new string[3];
                _filterCompare[0] = "=";
                _filterCompare[1] = "=";
                _filterCompare[2] = "=";


                list = _IPNewsBll.FindListByPropertyHql(_filterContent, _filterEqual, _filterCompare, "NewsTime desc");
            }

            var ListMW = list.Select(entity => new
            {
                CreatorName = @entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(@entity.Sys_Creater).UserName : "",
                pNewsOID = entity.PNewsOID,
                Title = entity.Title,
                SubTitle = entity.SubTitle,
                NewsType = entity.NewsType,
                NewsTypeName = string.IsNullOrEmpty(entity.NewsType) ? "" : _ITDicCfgBll.getDicNamebyCode("PartyPlatformNewsType", entity.NewsType),
                EntityType = entity.EntityType,
                Entity = entity.Entity,
                NewsContent = entity.NewsContent,
                Address = entity.Address,
                Thumb = entity.Thumb,
                Participants = entity.Participants,
                IsPublic = entity.IsPublic,
                IsTop = entity.IsTop,
                NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CanComment = entity.CanComment,
                Score = entity.Score,
                RealScore = entity.RealScore,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            // Only rows is sent; there are no paging or timing fields in this response.
            var jsonData = new
            {
                rows = ListMW,
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        //加载待关联的新闻
        public ActionResult ListGridForRelation(JqGridParam jqgridparam, string keywords, string NewsSt, string NewsEt)
        {
            // News to offer for linking, filtered by title keyword and a Sys_CreateTime window and
            // ordered by creation time, newest first. It is unpaged, so the paging fields echo the
            // request.
            Stopwatch stopwatch = CommonHelper.TimerStart();

            string[] _filterContent = new string[3];
            _filterContent[0] = "Title";
            // This window uses Sys_CreateTime, not NewsTime, and the bounds are passed as given,
            // without the whole-day widening done in NewsListforGrid.
            _filterContent[1] = "Sys_CreateTime";
            _filterContent[2] = "Sys_CreateTime";

            string[] _filterEqual = new string[3];
            _filterEqual[0] = keywords;
            _filterEqual[1] = NewsSt;
            _filterEqual[2] = NewsEt;

            string[] _filterCompare = new string[3];
            _filterCompare[0] = "like";
            _filterCompare[1] = ">";
            _filterCompare[2] = "<";
            var list = _IPNewsBll.FindListByPropertyHql(_filterContent, _filterEqual, _filterCompare, "Sys_CreateTime Desc");

            var ListMW = list.Select(entity => new
            {
                CreatorName = @entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(@entity.Sys_Creater).UserName : "",
                pNewsOID = entity.PNewsOID,
                Title = entity.Title,
                SubTitle = entity.SubTitle,
                NewsType = entity.NewsType,
                NewsTypeName = string.IsNullOrEmpty(entity.NewsType) ? "" : _ITDicCfgBll.getDicNamebyCode("PartyPlatformNewsType", entity.NewsType),
                EntityType = entity.EntityType,
                Entity = entity.Entity,
                NewsContent = entity.NewsContent,
                Address = entity.Address,
                Thumb = entity.Thumb,
                Participants = entity.Participants,
                IsPublic = entity.IsPublic,
                IsTop = entity.IsTop,
                NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CanComment = entity.CanComment,
                Score = entity.Score,
                RealScore = entity.RealScore,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            string stime = CommonHelper.TimerEnd(stopwatch);
            var jsonData = new
            {
                rows = ListMW,
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = stime,
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PNewsOID)
        {
            // A non-empty PNewsOID loads the list for that id; otherwise a paged keyword search
            // runs, with totals written back into jqgridparam.
            IList<PNews> list = new List<PNews>();
            if (PNewsOID != null && PNewsOID != "")
                list = _IPNewsBll.FindListById(PNewsOID);
            else
                list = _IPNewsBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // id and name both carry the key, and text and value both carry the title, so a
            // consumer reading either pair gets the same key and title.
            var ListMW = list.Select(entity => new
            {
                id = entity.PNewsOID,
                text = entity.Title,
                name = entity.PNewsOID,
                value = entity.Title
            });
            return Content(JsonHelper.ToJson(ListMW));
        }

        /// <summary>
        /// Pins one news record. KeyValue must parse as a Guid; Guid.Parse throws otherwise, and
        /// there is no try block here. Only an IsTop of true is refused, with Code "-2"; false or
        /// null both reach the save path, which stores true and returns Code "1".
        /// </summary>
        public ActionResult SetNewsTop(string KeyValue)
        {
            PNews pn = _IPNewsBll.FindEntityByGet(Guid.Parse(KeyValue));
            // IsTop is nullable, so comparing with true treats null as not pinned.
            if (true == pn.IsTop)
            {
                JsonMessage jsonErrMessage = new JsonMessage();
                jsonErrMessage.Success = false;
                jsonErrMessage.Code = "-2";
                jsonErrMessage.Message = "新闻已经置顶，不能再次设置置顶！";
                return Content(JsonHelper.ToJson(jsonErrMessage));
            }
            else
            {
                pn.IsTop = true;
                _IPNewsBll.SaveOrUpdate(pn);
                JsonMessage jsonErrMessage = new JsonMessage();
                jsonErrMessage.Success = true;
                jsonErrMessage.Code = "1";
                jsonErrMessage.Message = "新闻已置顶！";
                return Content(JsonHelper.ToJson(jsonErrMessage));
            }
        }

        /// <summary>
        /// Unpins one news record. Only an IsTop of false is refused, with Code "-2"; true and null
        /// both reach the else branch, which saves false and reports success.
        /// </summary>
        public ActionResult CancelNewsTop(string KeyValue)
        {
            PNews pn = _IPNewsBll.FindEntityByGet(Guid.Parse(KeyValue));
            // null is not equal to false, so an unset IsTop is treated as pinned and gets cleared.
            if (false == pn.IsTop)
            {
                JsonMessage jsonErrMessage = new JsonMessage();
                jsonErrMessage.Success = false;
                jsonErrMessage.Code = "-2";
                jsonErrMessage.Message = "新闻未置顶，不能取消置顶";
                return Content(JsonHelper.ToJson(jsonErrMessage));
            }
            else
            {
                pn.IsTop = false;
                _IPNewsBll.SaveOrUpdate(pn);
                JsonMessage jsonErrMessage = new JsonMessage();
                jsonErrMessage.Success = true;
                jsonErrMessage.Code = "1";
                jsonErrMessage.Message = "新闻已取消置顶";
                return Content(JsonHelper.ToJson(jsonErrMessage));
            }

        }

        /// <summary>
        /// Adds one to the view count and saves at once, returning Code "1" with no data; a
        /// KeyValue that is not a Guid throws from Guid.Parse.
        /// </summary>
        public ActionResult AddRead(string KeyValue)
        {
            PNews pn = _IPNewsBll.FindEntityByGet(Guid.Parse(KeyValue));
            // PV is nullable, and lifted addition makes null + 1 null, so a record whose PV was
            // never set stays null. SubmitForm sets PV to 0 on creation, so records it creates
            // start counting from 0.
            pn.PV = pn.PV + 1;
            _IPNewsBll.SaveOrUpdate(pn);
            JsonMessage jsonErrMessage = new JsonMessage();
            jsonErrMessage.Success = true;
            jsonErrMessage.Code = "1";
            jsonErrMessage.Message = "Read++";
            return Content(JsonHelper.ToJson(jsonErrMessage));
        }

        /// <summary>
        /// 获取数据模型
        /// </summary>
        /// <param name="KeyValue">模型主键</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            #region 查询逻辑对象
            // An empty KeyValue yields a blank PNews, so the same action feeds both the edit form
            // and the new-record form.
            PNews entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // A KeyValue that is not a Guid throws FormatException from Guid.Parse; there is
                // no try block here.
                entity = _IPNewsBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PNews();
            }
            // When Sys_Creater is Guid.Empty no user lookup is done and CreatorName is "".
            var CreatorName = @entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(@entity.Sys_Creater).UserName : "";
            #endregion

            #region 返回数据JSON格式
            // Fills defaults for missing values: null strings become "", missing numbers become 0
            // or 0.0, and missing flags become true, including IsTop, IsTemp and DelFlag. An empty
            // key gets a new Guid on every call; SubmitForm ignores the posted PNewsOID and makes
            // its own key when KeyValue is empty. Missing dates become DateTime.Now.ToString(),
            // which follows the server's current culture, not the fixed pattern used for stored
            // dates, and a missing IDN falls back to the login's IDN.
            var JsonData = new
            {
                CreatorName = CreatorName,
                pNewsOID = entity.PNewsOID == Guid.Empty ? Guid.NewGuid() : entity.PNewsOID,
                Title = (entity.Title == null) ? "" : entity.Title,
                SubTitle = (entity.SubTitle == null) ? "" : entity.SubTitle,
                NewsType = (entity.NewsType == null) ? "" : entity.NewsType,
                EntityType = (entity.EntityType == Guid.Empty) ? Guid.Empty : entity.EntityType,
                Entity = (entity.Entity == Guid.Empty) ? Guid.Empty : entity.Entity,
                NewsContent = (entity.NewsContent == null) ? "" : entity.NewsContent,
                Address = (entity.Address == null) ? "" : entity.Address,
                Thumb = (entity.Thumb == null) ? "" : entity.Thumb,
                Participants = (entity.Participants == null) ? "" : entity.Participants,
                IsPublic = (!entity.IsPublic.HasValue) ? true:entity.IsPublic,
                IsTop = (!entity.IsTop.HasValue) ? true : entity.IsTop,
                NewsTime = (entity.NewsTime.HasValue) ? entity.NewsTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                CanComment = (!entity.CanComment.HasValue) ? true : entity.CanComment,
                Score = (!entity.Score.HasValue) ? 0.0 : entity.Score,
                RealScore = (!entity.RealScore.HasValue) ? 0.0 : entity.RealScore,
                HitRate = (!entity.HitRate.HasValue) ? 0 : entity.HitRate,
                PV = (!entity.PV.HasValue) ? 0 : entity.PV,
                GoodHit = (!entity.GoodHit.HasValue) ? 0 : entity.GoodHit,
                BadHit = (!entity.BadHit.HasValue) ? 0 : entity.BadHit,
                Status = (entity.Status == null) ? "" : entity.Status,
                IDN = (!entity.IDN.HasValue) ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = (!entity.StartFlowFlag.HasValue) ? true : entity.StartFlowFlag,
                IsFlowEnd = (!entity.IsFlowEnd.HasValue) ? true : entity.IsFlowEnd,
                Sys_CreateTime = (entity.Sys_CreateTime.HasValue) ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                Sys_Creater = (entity.Sys_Creater == Guid.Empty) ? Guid.Empty : entity.Sys_Creater,
                EditDate = (entity.EditDate.HasValue) ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                EditUserId = (entity.EditUserId == Guid.Empty) ? Guid.Empty : entity.EditUserId,
                IsTemp = (!entity.IsTemp.HasValue) ? true : entity.IsTemp,
                IsChecked = (!entity.IsChecked.HasValue) ? true : entity.IsChecked,
                IsValid = (!entity.IsValid.HasValue) ? true : entity.IsValid,
                DelFlag = (!entity.DelFlag.HasValue) ? true : entity.DelFlag,
                OrderNo = (!entity.OrderNo.HasValue) ? 0 : entity.OrderNo,
                Backup1 = (entity.Backup1 == null) ? "" : entity.Backup1,
                Backup2 = (entity.Backup2 == null) ? "" : entity.Backup2,
                Backup3 = (entity.Backup3 == null) ? "" : entity.Backup3,
                Backup4 = (entity.Backup4 == null) ? "" : entity.Backup4,
                Backup5 = (entity.Backup5 == null) ? "" : entity.Backup5
            };
            return Content(JsonHelper.ToJson(JsonData));
            #endregion
        }

        #endregion

        #region 提交数据

        /// <summary>
        /// 提交模型
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PNews formT)
        {
            // Creates or updates a news record from the posted form. Any exception, such as a
            // KeyValue that is not a Guid or a failing save, is returned as Code "-1" with the
            // exception message.
            try
            {
                PNews dd = new PNews();
                string strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored record, so fields the form does not copy (PV,
                    // Sys_CreateTime, Sys_Creater and the rest) keep their stored values.
                    dd = _IPNewsBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its own key here, and its view count starts at 0.
                    dd.PNewsOID = Guid.NewGuid();
                    dd.PV = 0;//新闻被阅读次数
                }

                // Thumb arrives as HTML, and counting "</a>" tells how many links were sent. Zero
                // or one passes; two or more are rejected with Code "-2" before anything is saved.
                int count = Regex.Matches(formT.Thumb ?? "", "</a>").Count;
                List<string> list = new List<string>();

                // Allowed extensions; the extension taken from the link is lower-cased before the
                // Contains check.
                list.Add("png");
                list.Add("gif");
                list.Add("jpg");

                if (count > 1)
                {
                    JsonMessage jsonErrMessage = new JsonMessage();
                    jsonErrMessage.Success = false;
                    jsonErrMessage.Code = "-2";
                    jsonErrMessage.Message = "上传失败，只能上传一张手机轮播图！";
                    return Content(JsonHelper.ToJson(jsonErrMessage));
                }
                else
                {
                    // Takes the first href="..." value; the non-greedy group stops at the first
                    // closing quote. Example: <a href="/up/pic.JPG">pic</a> gives /up/pic.JPG,
                    // splitting on '.' and lower-casing the last part gives "jpg", which is in the
                    // list, so Thumb becomes /up/pic.JPG. A name like a.jpeg gives "jpeg" and is
                    // rejected.
                    Regex r = new Regex("href=\"(.+?)\"");
                    Match m_Image = r.Match(formT.Thumb ?? "");

                    // With no href match (empty Thumb or text without a link), dd.Thumb is left as
                    // it was: the stored value on edit, unset on create.
                    if (m_Image.Success)
                    {
                        if (list.Contains(m_Image.Groups[1].Value.Split('.').Last().ToLower()))
                        {
                            dd.Thumb = m_Image.Groups[1].Value;
                        }
                        else
                        {
                            JsonMessage jsonErrMessage = new JsonMessage();
                            jsonErrMessage.Success = false;
                            jsonErrMessage.Code = "-2";
                            jsonErrMessage.Message = "上传失败，上传的文件格式只能是：png gif jpg！";
                            return Content(JsonHelper.ToJson(jsonErrMessage));
                        }
                    }
                }


                #region 
                // Copied straight from the posted form, so on edit a null in the form replaces the
                // stored value.
                dd.Title = formT.Title;
                dd.SubTitle = formT.SubTitle;
                dd.NewsType = formT.NewsType;
                dd.EntityType = formT.EntityType;
                dd.Entity = formT.Entity;
                dd.NewsContent = formT.NewsContent;
                dd.Address = formT.Address;
                dd.Participants = formT.Participants;
                dd.IsPublic = formT.IsPublic;
                dd.IsTop = formT.IsTop;
                dd.NewsTime = formT.NewsTime;
                dd.IsTemp = formT.IsTemp;

                dd.CanComment = formT.CanComment;
                dd.Score = formT.Score;
                dd.RealScore = formT.RealScore;
                dd.HitRate = formT.HitRate;
                dd.GoodHit = formT.GoodHit;
                dd.BadHit = formT.BadHit;
                dd.Status = formT.Status;
                // IDN comes from the login, not the form, on both create and edit.
                dd.IDN = CurrentLoginUser.IDN;
                // Every save resets both flow flags to false, edits included.
                dd.StartFlowFlag = false;
                dd.IsFlowEnd = false;

                // Create stamps Sys_CreateTime and Sys_Creater; edit stamps EditDate and
                // EditUserId and leaves the creation stamps untouched.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    dd.Sys_CreateTime = System.DateTime.Now;
                    dd.Sys_Creater = CurrentUserId;
                }
                else
                {
                    dd.EditDate = System.DateTime.Now;
                    dd.EditUserId = CurrentUserId;
                }
                // Ownership fields come from the login on every save, so editing a record sets it
                // to the editor's company and party branch.
                dd.CompanyID = CurrentLoginUser.CompanyID;
                dd.OrgID = CurrentLoginUser.PartyBranch_FK;
                dd.OrgName = CurrentLoginUser.PartyBranchName;

                dd.IsValid = formT.IsValid;
                dd.Backup1 = formT.Backup1;
                dd.Backup2 = formT.Backup2;
                dd.Backup3 = formT.Backup3;
                dd.Backup4 = formT.Backup4;
                dd.Backup5 = formT.Backup5;
                #endregion

                // Reached only after the Thumb checks pass; each rejection above returns before
                // any save.
                _IPNewsBll.SaveOrUpdate(dd);


                //try中成功返回
                var jsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = strMsg
                };

                // Serialized with JsonMessage.ToString, not with JsonHelper.ToJson as in the list
                // actions.
                return Content(jsonData.ToString());
            }
            catch (Exception e)
            {
                var jsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message,
                };
                return Content(jsonData.ToString());
            }

        }

        /// <summary>
        /// 删除模型
        /// </summary>
        /// <param name="KeyValues">主键</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Deletes every id in a comma-separated list and reports Code "1". A malformed id or a
            // failing delete jumps to the catch and reports Code "-1", and by then the ids before
            // it have already been passed to Delete.
            try
            {
                bool isDeleteOK = true;//判断是否有主从关系的外键引用，若引用不能删除

                string strMsg = "删除失败。";

                // An empty string splits into one empty element, which Guid.Parse rejects, so an
                // empty request ends in the catch.
                string[] arr = KeyValues.Split(',');
                foreach (string _Delid in arr)
                {
                    strMsg = "有被引用的地方，不能删除。";
                }
                if (isDeleteOK)
                {
                    foreach (string _Delid in arr)
                    {
                        _IPNewsBll.Delete(Guid.Parse(_Delid));
                    }
                    // This message replaces the ones set earlier, so a request that reaches here
                    // reports success.
                    strMsg = "删除成功。";
                }

                //try中成功返回
                var jsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = strMsg
                };
                return Content(jsonData.ToString());
            }
            catch (Exception e)
            {
                //捕获异常返回
                var jsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + e.Message,
                };
                return Content(jsonData.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Each of these page actions returns the view named after the action, with no model.
        /// </summary>
        public ActionResult NewsList()
        {
            return View();
        }

        public ActionResult NewsDetail()
        {
            return View();
        }


        #region 应用改进

        /// <summary>
        /// 分析页面-首页
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisNews()
        {
            // Plain page action, like NewsList: the default view, no model.
            return View();
        }

        /// <summary>
        /// 分析页面-活动动态页面
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisNewsAndActivity()
        {
            return View();
        }

        /// <summary>
        /// 查询列表页面
        /// </summary>
        /// <returns></returns>
        public ActionResult PublicQueryList()
        {
            return View();
        }

        /// <summary>
        /// 三项内容汇总列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListAll()
        {
            return View();
        }

        //新闻列表
        public ActionResult NewListTestByBootstrap()
        {
            return View();
        }

        #endregion

        #region 分析统计
        /// <summary>
        /// 支部 新闻数 活动数 笔记数 心得数 整合在一个方法中传出
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisAllEntityNumber()
        {
            // Builds a twelve-month table of counts for each branch: news, activities and two
            // kinds of study note. Each List* output is indexed [month][branch], with months
            // newest first and branches in the order of ListBranch.
            IList<TOrganize> listOrg = new List<TOrganize>();
            var org = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
            // A top-level login counts every matching organization; otherwise the organizations
            // are limited to the login's CompanyID.
            if (org.ParentId.IsEmptyGuid())
            {
                listOrg = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "","");
            }
            else
            {
                listOrg = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", CurrentLoginUser.CompanyID.ToString());
            }
            // BranchName[i] lines up with index i of each per-month count array built below.
            var BranchName = new string[listOrg.Count];
            for (var i = 0; i < listOrg.Count; i++)
            {
                BranchName[i] = listOrg[i].OrgName;
            }

            var ListTime = new string[12];
            // ListTime[i] is the first day of the month i months back, so index 0 is the current
            // month and index 11 is eleven months earlier; running the loop downward does not
            // change that order. Each value is a ToShortDateString string, so its format follows
            // the server culture and it is parsed back with ToDateTime below.
            for (var i = 11; i >= 0; i--)
            {
                ListTime[i] = new DateTime(DateTime.Now.AddMonths(-i).Year, DateTime.Now.AddMonths(-i).Month, 1).ToShortDateString();
            }

            #region 三项内容的数据构建
            var jsonData = new JObject();
            var BranchNews = new JArray();
            var BranchActivity = new JArray();
            var BranchNotes = new JArray();
            var BranchHearts = new JArray();

            // These four arrays are reused for every month; JArray.FromObject copies their current
            // values into a new JArray, so each month's row keeps its own counts.
            var renewsnums = new Int32[listOrg.Count];
            var reactivitynums = new Int32[listOrg.Count];
            var renotesnums = new Int32[listOrg.Count];
            var reheartsnums = new Int32[listOrg.Count];
            foreach (var item in ListTime)
            {
                // Four service queries run per branch per month: with 10 branches that is 12 × 10
                // × 4 = 480 queries per request.
                for (int i = 0; i < listOrg.Count; i++)
                {
                    // The end bound is the first day of the next month minus one day, which is the
                    // month's last day: for February of a leap year this gives the 29th. The type
                    // argument is empty here, so news of every type is counted.
                    renewsnums[i] = _IPNewsBll.FindNewByTypeForBranch("", listOrg[i].TOrganizeOID.ToString(), item.ToString(), new DateTime(item.ToDateTime().AddMonths(1).Year, item.ToDateTime().AddMonths(1).Month, 1).AddDays(-1).ToString()).Count;

                    reactivitynums[i] = _IPActivityBll.FindActivityByTypeForBranch("", listOrg[i].TOrganizeOID.ToString(), item.ToString(), new DateTime(item.ToDateTime().AddMonths(1).Year, item.ToDateTime().AddMonths(1).Month, 1).AddDays(-1).ToString(), "").Count;

                    renotesnums[i] = _IPSudyNoteBll.FindListByBranchID(listOrg[i].TOrganizeOID.ToString(), "笔记", item.ToString(), new DateTime(item.ToDateTime().AddMonths(1).Year, item.ToDateTime().AddMonths(1).Month, 1).AddDays(-1).ToString()).Count;

                    reheartsnums[i] = _IPSudyNoteBll.FindListByBranchID(listOrg[i].TOrganizeOID.ToString(), "心得", item.ToString(), new DateTime(item.ToDateTime().AddMonths(1).Year, item.ToDateTime().AddMonths(1).Month, 1).AddDays(-1).ToString()).Count;
                }
                BranchNews.Add(JArray.FromObject(renewsnums));

                BranchActivity.Add(JArray.FromObject(reactivitynums));

                BranchNotes.Add(JArray.FromObject(renotesnums));

                BranchHearts.Add(JArray.FromObject(reheartsnums));
            }
            #endregion

            // After counting, each entry is rewritten as year + "-" + month with no zero padding,
            // so the first of March in year Y becomes "Y-3".
            for (int j = 0; j < ListTime.Length; j++)
            {
                ListTime[j] = ListTime[j].ToDateTime().Year + "-" + ListTime[j].ToDateTime().Month;
            }

            // ListBranch holds the branch names and ListTimes the month labels; the other four are
            // [month][branch] count tables.
            var cclistByIDN = new
            {
                ListNews = BranchNews,
                ListBranch = BranchName,
                ListTimes = ListTime,
                ListActivity = BranchActivity,
                ListNotes = BranchNotes,
                ListHearts = BranchHearts
            };
            var json = JsonHelper.ToJson(cclistByIDN);
            return Content(json);
        }

        /// <summary>
        /// 新闻统计
        /// </summary>
        /// <returns></returns>
        public ActionResult AnalysisNewsNumber()
        {
            // Counts each branch's news for types "1" through "7" with no date bounds, using the
            // same top-level rule for choosing organizations.
            IList<TOrganize> listOrg = new List<TOrganize>();
            var org = _ITOrganizeBll.FindEntityByGet(CurrentLoginUser.CompanyID);
            if (org.ParentId.IsEmptyGuid())
            {
                listOrg = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", "");
            }
            else
            {
                listOrg = _ITOrganizeBll.FindOrgsByOrganizeType("2", "3", "", CurrentLoginUser.CompanyID.ToString());
            }
            var BranchName = new string[listOrg.Count];
            var BranchNews1 = new Int32[listOrg.Count];
            var BranchNews2 = new Int32[listOrg.Count];
            var BranchNews3 = new Int32[listOrg.Count];
            var BranchNews4 = new Int32[listOrg.Count];
            var BranchNews5 = new Int32[listOrg.Count];
            var BranchNews6 = new Int32[listOrg.Count];
            // Seven arrays, one per news type, each indexed by branch like BranchName.
            var BranchNews7 = new Int32[listOrg.Count];//每间隔接受七类新闻的数据
            for (var i = 0; i < listOrg.Count; i++)
            {
                BranchName[i] = listOrg[i].OrgName;

                // Seven queries per branch; empty start and end strings are passed for the date
                // range.
                BranchNews1[i] = _IPNewsBll.FindNewByTypeForBranch("1", listOrg[i].TOrganizeOID.ToString(), "", "").Count;
                BranchNews2[i] = _IPNewsBll.FindNewByTypeForBranch("2", listOrg[i].TOrganizeOID.ToString(), "", "").Count;
                BranchNews3[i] = _IPNewsBll.FindNewByTypeForBranch("3", listOrg[i].TOrganizeOID.ToString(), "", "").Count;
                BranchNews4[i] = _IPNewsBll.FindNewByTypeForBranch("4", listOrg[i].TOrganizeOID.ToString(), "", "").Count;
                BranchNews5[i] = _IPNewsBll.FindNewByTypeForBranch("5", listOrg[i].TOrganizeOID.ToString(), "", "").Count;
                BranchNews6[i] = _IPNewsBll.FindNewByTypeForBranch("6", listOrg[i].TOrganizeOID.ToString(), "", "").Count;
                BranchNews7[i] = _IPNewsBll.FindNewByTypeForBranch("7", listOrg[i].TOrganizeOID.ToString(), "", "").Count;

            }
            // Keys are shifted by one against the arrays: BranchNews1 carries the branch names and
            // BranchNewsN for N from 2 to 8 carries the counts for type N−1. A branch at index 2
            // with 5 news of type "3" therefore shows 5 at BranchNews4[2].
            var jsonData = new
            {
                BranchNews1 = BranchName,
                BranchNews2 = BranchNews1,
                BranchNews3 = BranchNews2,
                BranchNews4 = BranchNews3,
                BranchNews5 = BranchNews4,
                BranchNews6 = BranchNews5,
                BranchNews7 = BranchNews6,
                BranchNews8 = BranchNews7,            
            };
            var json = JsonHelper.ToJson(jsonData);
            return Content(json);
        }

        /// <summary>
        /// Paged grid from GetListByType filtered by keyword, news type and isPublic, with paging
        /// totals written back through ref jqgridparam. Unlike the other grids, NewsTime here is
        /// formatted as a date only ("yyyy-MM-dd"), while the other dates keep the time part.
        /// </summary>
        public ActionResult GetListByType(JqGridParam jqgridparam, string keywords, string newsType, string isPublic)
        {
            Stopwatch stopwatch = CommonHelper.TimerStart();

            IList<PNews> list = _IPNewsBll.GetListByType(ref jqgridparam, keywords, newsType, isPublic);

            var ListMW = list.Select(entity => new
            {
                CreatorName = @entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(@entity.Sys_Creater).UserName : "",
                pNewsOID = entity.PNewsOID,
                Title = entity.Title,
                SubTitle = entity.SubTitle,
                NewsType = entity.NewsType,
                NewsTypeName = string.IsNullOrEmpty(entity.NewsType) ? "" : _ITDicCfgBll.getDicNamebyCode("PartyPlatformNewsType", entity.NewsType),
                EntityType = entity.EntityType,
                Entity = entity.Entity,
                NewsContent = entity.NewsContent,
                Address = entity.Address,
                Thumb = entity.Thumb,
                Participants = entity.Participants,
                IsPublic = entity.IsPublic,
                IsTop = entity.IsTop,
                NewsTime = !entity.NewsTime.HasValue ? "" : entity.NewsTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CanComment = entity.CanComment,
                Score = entity.Score,
                RealScore = entity.RealScore,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            // As in the other grids, the timer stops before serialization runs the per-row user
            // and dictionary lookups.
            string stime = CommonHelper.TimerEnd(stopwatch);
            var jsonData = new
            {
                rows = ListMW,
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = stime,
            };

            return Content(JsonHelper.ToJson(jsonData));
        }

        #endregion
    }
}
