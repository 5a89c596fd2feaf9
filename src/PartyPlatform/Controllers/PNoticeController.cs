/*
 * Serves JSON and views for notices and for the recipient rows (PFeedback) that link each notice
 * to the users it is sent to. Read actions load notices in one of two ways: directly through the
 * notice service, or by first fetching one user's recipient rows and then loading each referenced
 * notice. Every grid action projects notices into the same flat row, with the creator's user name,
 * a dictionary label for the urgency code, and dates as invariant "yyyy-MM-dd HH:mm:ss" strings or
 * empty. SubmitForm saves a notice and replaces its recipient rows, Delete removes recipient rows
 * before the notice, and the pin and read-count actions each update a single field. Recipient rows
 * written by SubmitForm carry a fixed entity-type GUID, and MyNoticeList and MyNoticeListOnHome
 * filter on that same GUID, so the two must stay in step.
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
    /// CurrentUserId, CurrentLoginUser and the user service _ITUserBll are used without being
    /// declared here, so they come from PublicController. Actions that accept a user OID fall back
    /// to CurrentUserId when it is empty.
    /// </summary>
    public class PNoticeController : PublicController
    {
        /// <summary>
        /// Notice service, assigned from outside through the public setter; every action that
        /// touches notices assumes it is already set.
        /// </summary>
        public IPNoticeBll _IPNoticeBll { get; set; }

        /// <summary>
        /// Service for recipient rows: each row ties one notice (Entity) to one user (UserID), and
        /// the "my notices" actions search by these rows rather than by the notices themselves.
        /// </summary>
        public IPFeedbackBll _IPFeedbackBll { get; set; }

        /// <summary>
        /// Used only to turn an urgency code into its display name, looked up under the
        /// "PNoticeUrgentLev" category.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }

        /// <summary>
        /// 函数名称:MyNoticeListJsonForGrid
        /// 函数功能:手机端通知列表
        /// 开发时间:2018.01.10
        /// <param name="jqgridparam">JqGridParam</param>
        /// <param name="keywords">关键字-标题</param>
        /// <returns>ActionResult</returns>
        /// </summary>
        public ActionResult MyNoticeListJsonForGrid(JqGridParam jqgridparam, string keywords, string startTime, string endTime, string userOID)
        {
            // Started before any query so that costTime covers the recipient and notice lookups
            // below.
            var watch = CommonHelper.TimerStart();
            IList<PFeedback> FbList = new List<PFeedback>();
            IList<PNotice> NoticeList = new List<PNotice>();
            // An empty userOID means the logged-in user. A non-empty one is passed through as a
            // string without being parsed here.
            if (string.IsNullOrEmpty(userOID))
            {
                // jqgridparam is passed by ref, so any paging counts the service writes back are
                // what the response echoes. The "3" and the empty last argument are passed as they
                // stand.
                FbList = _IPFeedbackBll.FindListByEntityTypeAndUser(ref jqgridparam, "3", CurrentUserId.ToString(), "");
            }
            else
            {
                FbList = _IPFeedbackBll.FindListByEntityTypeAndUser(ref jqgridparam, "3", userOID, "");
            }
            // Each referenced notice is loaded one at a time. A recipient row whose notice does
            // not load (null) is skipped, so the reply can hold fewer rows than the page of
            // recipient rows that was fetched.
            foreach (var item in FbList)
            {
                PNotice notice = new PNotice();
                notice = _IPNoticeBll.FindEntityByGet(item.Entity);
                if (notice != null)
                {
                    NoticeList.Add(notice);
                }
            }

            // Select is lazy. The per-row user and dictionary lookups run only when
            // JsonHelper.ToJson enumerates rows, which happens after costTime has been taken. A
            // Sys_Creater of Guid.Empty gives an empty UserName without any lookup; any other
            // value is looked up, and the user is expected to exist.
            var data = NoticeList.Select(
                entity =>
                    new
                    {
                       
                        UserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                        PNoticeOID = entity.PNoticeOID,
                        Title = entity.Title,
                        NoticeContent = entity.NoticeContent,

                        Urgency = entity.Urgency,
                        UrgencyName = !string.IsNullOrEmpty(entity.Urgency) ? _ITDicCfgBll.getDicNamebyCode("PNoticeUrgentLev", entity.Urgency) : "",

                        IsTop = entity.IsTop,
                        Thumb = entity.Thumb,
                        SendTime = entity.SendTime == null ? "" : entity.SendTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                        Status = entity.Status,
                        IDN = entity.IDN,

                        PV = entity.PV,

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
                        Backup5 = entity.Backup5
                    });

            // jqGrid reply: total, page and records come from jqgridparam, not from
            // NoticeList.Count, followed by the timing and the rows.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = data
            };

            // Serialized with JsonHelper and returned as Content, so the client receives exactly
            // the text JsonHelper produces.
            return Content(JsonHelper.ToJson(JsonData));
        }


        /// <summary>
        /// 函数名称:ListJsonForGrid
        /// 函数功能:通知表JsonForGrid
        /// 开发时间:2018.01.10
        /// <param name="jqgridparam">JqGridParam</param>
        /// <param name="keywords">关键字-标题</param>
        /// <returns>ActionResult</returns>
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pNoticeOID)
        {
            var watch = CommonHelper.TimerStart();

            // Keywords and paging both go to the service, which may fill the paging counts in
            // jqgridparam through the ref parameter.
            IList<PNotice> list = _IPNoticeBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Same row shape as the other grid actions. A field added or renamed here has to be
            // changed in each of them for the grids to stay alike.
            var data =
                list.Select(
                    entity =>
                        new
                        {
                            UserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PNoticeOID = entity.PNoticeOID,
                            Title = entity.Title,
                            NoticeContent = entity.NoticeContent,

                            Urgency = entity.Urgency,
                            UrgencyName = !string.IsNullOrEmpty(entity.Urgency) ? _ITDicCfgBll.getDicNamebyCode("PNoticeUrgentLev", entity.Urgency) : "",

                            IsTop = entity.IsTop,
                            Thumb = entity.Thumb,
                            SendTime = entity.SendTime == null ? "" : entity.SendTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                            Status = entity.Status,
                            IDN = entity.IDN,

                            PV = entity.PV,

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
                            Backup5 = entity.Backup5
                        });

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = data
            };

            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// Grid of the notices returned by FindSelfUnstartInfo, with the same paging reply and row
        /// shape as ListJsonForGrid. Which notices qualify is decided entirely inside that service
        /// call.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pNoticeOID)
        {
            var watch = CommonHelper.TimerStart();

            // jqgridparam is passed by ref here too, so the paging fields in the reply reflect
            // what this query writes back.
            IList<PNotice> list = _IPNoticeBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var data =
                list.Select(
                    entity =>
                        new
                        {
                            UserName =
                                entity.Sys_Creater != Guid.Empty
                                    ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName
                                    : "",
                            PNoticeOID = entity.PNoticeOID,
                            Title = entity.Title,
                            NoticeContent = entity.NoticeContent,

                            Urgency = entity.Urgency,
                            UrgencyName = !string.IsNullOrEmpty(entity.Urgency) ? _ITDicCfgBll.getDicNamebyCode("PNoticeUrgentLev", entity.Urgency) : "",

                            IsTop = entity.IsTop,
                            PV = entity.PV,
                            Thumb = entity.Thumb,
                            SendTime = entity.SendTime == null ? "" : entity.SendTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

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
                            Backup5 = entity.Backup5
                        });

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = data
            };

            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 函数名称:MyNoticeList
        /// 函数功能:我的通知
        /// 开发时间:2018.01.10
        /// <param name="jqgridparam">JqGridParam</param>
        /// <param name="keywords">关键字-标题</param>
        /// <returns>ActionResult</returns>
        /// </summary>
        public ActionResult MyNoticeList(JqGridParam jqgridparam, string keywords,string Urgency,string NoticeSt,string NoticeEt)
        {
            // Lists the logged-in user's notices, with optional filters for title keyword, urgency
            // code and a creation-day range.
            var watch = CommonHelper.TimerStart();

            // Exact-match filter on recipient rows: the fixed entity-type GUID that SubmitForm
            // writes, plus the current user's id, so only notices sent to the caller are found.
            string[] _filterPropertys = { "EntityType", "UserID" };
            string[] _filterValues = { "39baa4ea-231c-473a-bae4-2171f9b75462", CurrentUserId.ToString() };
            string[] _filterOps = { "=", "=" };

            // No paging is applied. All matching recipient rows are fetched, newest row first, and
            // jqgridparam is never passed to a query, so total, page and records in the reply are
            // whatever the request bound.
            IList<PFeedback> feedbacks = _IPFeedbackBll.FindListByPropertyHql(_filterPropertys, _filterValues, _filterOps, "Sys_CreateTime desc");
            IList<PNotice> list = new List<PNotice>();

            foreach (var item in feedbacks)
            {
                // One notice lookup per recipient row. If a user had two rows for the same notice,
                // that notice would appear twice.
                list.Add(_IPNoticeBll.FindEntityByGet(item.Entity));
            }
            //按条件查询
            if (keywords.IsNullOrEmpty() && Urgency.IsNullOrEmpty() && NoticeSt.IsNullOrEmpty() && NoticeEt.IsNullOrEmpty())
            {
                // With no filter set, pinned notices come first (IsTop descending puts true before
                // false), followed by the newest creation time.
                list = list.OrderByDescending(n => n.IsTop).ThenByDescending(n => n.Sys_CreateTime).ToList();
            }
            else
            {

                // A start day is extended to that day's first moment. Without a start,
                // DateTime.MinValue formatted as text serves as a lower bound that practically
                // excludes nothing.
                if (!NoticeSt.IsNullOrEmpty())
                {
                    NoticeSt = NoticeSt + " 00:00:00.000";
                }
                else
                {
                    NoticeSt = DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss");
                }
                // An end day is widened to its last millisecond so notices created late that day
                // still pass. Without an end, the current server time is the bound.
                if (!NoticeEt.IsNullOrEmpty())
                {
                    NoticeEt = NoticeEt + " 23:59:59.999";
                }
                else
                {
                    NoticeEt = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                // Both bounds are exclusive (> and <) and are re-parsed with DateTime.Parse under
                // the server culture for each notice. Urgency must match exactly when given.
                // keywords is a case-sensitive substring test on Title, and a null Title never
                // matches. A null Sys_CreateTime fails both comparisons, so such notices drop out
                // whenever any filter is set. Filtered results keep the recipient rows'
                // newest-first order, not the pinned-first sort.
                list = list.Cast<PNotice>().Where(n => n.Sys_CreateTime > DateTime.Parse(NoticeSt) && n.Sys_CreateTime < DateTime.Parse(NoticeEt) && (string.IsNullOrEmpty(Urgency) || n.Urgency == Urgency) && (string.IsNullOrEmpty(keywords) || (n.Title != null && n.Title.Contains(keywords)))).ToList();
            }
            // Same row projection as the other grids, evaluated lazily during serialization.
            var data =
                list.Select(
                    entity =>
                        new
                        {
                            UserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PNoticeOID = entity.PNoticeOID,
                            Title = entity.Title,
                            NoticeContent = entity.NoticeContent,

                            Urgency = entity.Urgency,
                            UrgencyName = !string.IsNullOrEmpty(entity.Urgency) ? _ITDicCfgBll.getDicNamebyCode("PNoticeUrgentLev", entity.Urgency) : "",

                            IsTop = entity.IsTop,
                            PV = entity.PV,
                            Thumb = entity.Thumb,
                            SendTime = entity.SendTime == null ? "" : entity.SendTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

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
                            Backup5 = entity.Backup5
                        });

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = data
            };

            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 函数名称:MyNoticeListOnHome
        /// 函数功能:我的通知
        /// 开发时间:2018.01.10
        /// <returns>ActionResult</returns>
        /// </summary>
        public ActionResult MyNoticeListOnHome()
        {

            // Same recipient filter as MyNoticeList, but with no search and no paging, for the
            // home page.
            string[] _filterPropertys = { "EntityType", "UserID" };
            string[] _filterValues = { "39baa4ea-231c-473a-bae4-2171f9b75462", CurrentUserId.ToString() };
            string[] _filterOps = { "=", "=" };

            // Every matching recipient row is fetched; the list has no length limit.
            IList<PFeedback> feedbacks = _IPFeedbackBll.FindListByPropertyHql(_filterPropertys, _filterValues, _filterOps, "Sys_CreateTime desc");
            IList<PNotice> list = new List<PNotice>();

            foreach (var item in feedbacks)
            {
                list.Add(_IPNoticeBll.FindEntityByGet(item.Entity));
            }
            // Always sorted pinned first, then by the notice's own creation time, newest first.
            list = list.OrderByDescending(n => n.IsTop).ThenByDescending(n=>n.Sys_CreateTime).ToList();
            var data =
                list.Select(
                    entity =>
                        new
                        {
                            UserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PNoticeOID = entity.PNoticeOID,
                            Title = entity.Title,
                            NoticeContent = entity.NoticeContent,

                            Urgency = entity.Urgency,
                            UrgencyName = !string.IsNullOrEmpty(entity.Urgency) ? _ITDicCfgBll.getDicNamebyCode("PNoticeUrgentLev", entity.Urgency) : "",

                            IsTop = entity.IsTop,
                            PV = entity.PV,
                            Thumb = entity.Thumb,
                            SendTime = entity.SendTime == null ? "" : entity.SendTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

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
                            Backup5 = entity.Backup5
                        });

            // The reply holds only rows, with no total, page, records or costTime, so it does not
            // have the grid reply shape.
            var JsonData = new
            {
                rows = data
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 函数名称:GetListByUserUrgency
        /// 函数功能:根据紧急程度 和 人员查询待办通知
        /// 开发时间:2015.8.30
        /// <param name="jqgridparam">JqGridParam</param>
        /// <param name="userOID">人员OID</param>
        /// <param name="urgency">紧急程度</param>
        /// <returns>ActionResult</returns>
        /// </summary>
        public ActionResult GetListByUserUrgency(JqGridParam jqgridparam, string userOID, string urgency)
        {
            // Returns the notices that the service's GetListByUserUrgency selects for one user and
            // one urgency code.
            var watch = CommonHelper.TimerStart();
            IList<PNotice> list = new List<PNotice>();
            // An empty userOID means the logged-in user. A non-empty one must be a GUID string,
            // because new Guid throws FormatException on anything else and this action does not
            // catch it.
            if (string.IsNullOrEmpty(userOID))
            {
                list = _IPNoticeBll.GetListByUserUrgency(CurrentUserId, urgency);
            }
            else
            {
                list = _IPNoticeBll.GetListByUserUrgency(new Guid(userOID), urgency);
            }

            var data =
                list.Select(
                    entity =>
                        new
                        {
                            UserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PNoticeOID = entity.PNoticeOID,
                            Title = entity.Title,
                            NoticeContent = entity.NoticeContent,

                            Urgency = entity.Urgency,
                            UrgencyName = !string.IsNullOrEmpty(entity.Urgency) ? _ITDicCfgBll.getDicNamebyCode("PNoticeUrgentLev", entity.Urgency) : "",

                            IsTop = entity.IsTop,
                            Thumb = entity.Thumb,
                            SendTime = entity.SendTime == null ? "" : entity.SendTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                            Status = entity.Status,
                            IDN = entity.IDN,

                            PV = entity.PV,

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
                            Backup5 = entity.Backup5
                        });

            // jqgridparam is not passed to the service call, so the paging fields echo the
            // request's values rather than counts taken from this list.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = data
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 函数名称:ListJsonForDdl
        /// 函数功能:通知表JsonForDdl
        /// 开发时间:2018.01.10
        /// <returns>ActionResult</returns>
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PNoticeOID)
        {
            IList<PNotice> list = new List<PNotice>();

            // A non-empty PNoticeOID narrows the options to what FindListById returns for it.
            // Otherwise the same keyword and paging query as ListJsonForGrid is used.
            if (PNoticeOID != null && PNoticeOID != "")
                list = _IPNoticeBll.FindListById(PNoticeOID);
            else
                list = _IPNoticeBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each option carries the id and title twice, as val/text and as key/value, so clients
            // that expect either naming can bind to the same array.
            var data =
                list.Select(
                    entity =>
                        new
                        {
                            val = entity.PNoticeOID,
                            text = entity.Title,

                            key = entity.PNoticeOID,
                            value = entity.Title
                        });
            // The reply is a bare array with no paging wrapper.
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 函数名称:EntityJson
        /// 函数功能:通知表EntityJson
        /// 开发时间:2018.01.10
        /// <param name="KeyValue">键值</param>
        /// <returns>ActionResult</returns>
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Returns one notice for an edit form, or a blank template with defaults when KeyValue
            // is empty.
            PNotice entity = null;
            //通知人
            List<string> NPName = new List<string>();
            // Filled in step with NPName so the joined name and id strings line up position by
            // position; for example, names "A,B" pair with ids "x,y".
            List<string> NPID = new List<string>();
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws on a malformed key, and this action has no catch.
                entity = _IPNoticeBll.LoadFromId(Guid.Parse(KeyValue));
                // Recipients are found by notice id alone, without the entity-type filter that the
                // "my notices" actions apply.
                string[] _filterPropertys = { "Entity" };
                string[] _filterValues = { KeyValue };
                string[] _filterOps = { "=" };
                IList<PFeedback> feedbacks = _IPFeedbackBll.FindListByPropertyHql(_filterPropertys, _filterValues, _filterOps, "");
                foreach (var item in feedbacks)
                {
                    NPName.Add(item.UserName);
                    NPID.Add(item.UserID.ToString());
                }
            }
            else
            {
                // A new PNotice supplies the defaults below. Its Guid.Empty id is replaced in the
                // reply by a fresh GUID, and the flag fields default to true.
                entity = new PNotice();
            }

            // Null handling here differs from the grid actions. Missing dates become
            // DateTime.Now.ToString() in the server culture instead of empty strings, missing text
            // becomes empty, PV and OrderNo become 0, and a missing IDN is taken from the
            // logged-in user. The fresh GUID given to a new notice is not reused: SubmitForm makes
            // its own id whenever KeyValue is empty.
            var jsonData = new
            {

                //---------------------外键翻译字段----------------------//
                UserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",

                //--------------------通知表字段----------------------//
                PNoticeOID = entity.PNoticeOID == Guid.Empty ? Guid.NewGuid() : entity.PNoticeOID,
                Title = entity.Title == null ? "" : entity.Title,
                NoticeContent = entity.NoticeContent == null ? "" : entity.NoticeContent,

                Urgency = entity.Urgency == null ? "" : entity.Urgency,
                UrgencyName = !string.IsNullOrEmpty(entity.Urgency) ? _ITDicCfgBll.getDicNamebyCode("PNoticeUrgentLev", entity.Urgency) : "",

                //接收人
                NoticePeople = string.Join(",", NPName),
                NoticePeopleID = string.Join(",", NPID),
                IsTop = entity.IsTop == null ? true : entity.IsTop,
                PV = entity.PV == null ? 0 : entity.PV,
                Thumb = entity.Thumb == null ? "" : entity.Thumb,
                SendTime = entity.SendTime == null ? System.DateTime.Now.ToString() : entity.SendTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? System.DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? System.DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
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

            };

            string json = JsonHelper.ToJson(jsonData);
            return Content(json);

        }

        /// <summary>
        /// 函数名称:SubmitForm
        /// 函数功能:通知表SubmitForm
        /// 开发时间:2018.01.10
        /// <param name="KeyValue">Key值</param>
        /// <param name="formT">formT</param>
        /// <returns>JsonResult(Message)</returns>
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PNotice formT, string selectedNoticePeople, string selectedNoticePeopleOID)
        {
            // The outer catch turns any exception not handled by the recipient block, such as a
            // malformed KeyValue or a failing notice save, into a JsonMessage with code "-1".
            try
            {
                PNotice entity = new PNotice();
                // An empty KeyValue selects the "added" message; any other value selects the
                // "edited" message.
                string StrMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // Collects the recipients' DomainName values separated by "|". It is returned to
                // the client as npDomainName.
                string npDomainNameStr = "";

                // Editing loads the stored notice, so fields not copied from formT keep their
                // saved values. Adding starts from a fresh entity with a new id and a read count
                // of 0.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPNoticeBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else//add
                {
                    entity.PNoticeOID = Guid.NewGuid();
                    entity.PV = 0;
                }



                // Only the fields below are copied from the posted form; the id, PV and the
                // creation and edit stamps never come from formT.
                entity.Title = formT.Title;

                entity.NoticeContent = formT.NoticeContent;


                //紧急级别
                entity.Urgency = formT.Urgency;

                entity.IsTop = formT.IsTop;
                entity.Thumb = formT.Thumb;
                entity.SendTime = formT.SendTime;
                entity.Status = formT.Status;
                // IDN always comes from the logged-in user, and both workflow flags are reset to
                // false on every save, edits included.
                entity.IDN = CurrentLoginUser.IDN;
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // The creation stamp is written only on add and the edit stamp only on edit, so an
                // edited notice keeps its original creator and creation time.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = System.DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = System.DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }

                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                // Recipients are replaced before the notice itself is saved. If anything in this
                // block throws, the action returns the "保存通知人员失败" message and the notice's
                // SaveOrUpdate below is not reached.
                try
                {
                    string[] _filterPropertys = { "Entity" };
                    string[] _filterValues = { entity.PNoticeOID.ToString() };
                    // Every OID is parsed first, so a malformed id throws before any existing
                    // recipient row is deleted. A null selectedNoticePeopleOID throws here at
                    // Split.
                    foreach (var oid in selectedNoticePeopleOID.Split(','))
                    {
                        Guid.Parse(oid);
                    }
                    string[] _filterOps = { "=" };

                    // All current recipient rows for this notice are removed and then rewritten
                    // from the selection, so the stored recipients become exactly the submitted
                    // list.
                    IList<PFeedback> feedbacks = _IPFeedbackBll.FindListByPropertyHql(_filterPropertys, _filterValues, _filterOps, "Sys_CreateTime desc");
                    if (feedbacks.ToList().Count != 0)
                    {
                        foreach (var item in feedbacks)
                        {
                            _IPFeedbackBll.Delete(item.PFeedbackOID);
                        }
                    }

                    // Names are split too, but only OIDs drive the loop. Each row's UserName is
                    // read from the user record, not from the posted names.
                    string[] name = selectedNoticePeople.Split(',');
                    string[] OID = selectedNoticePeopleOID.Split(',');
                    for (int i = 0; i < OID.Length; i++)
                    {
                        PFeedback feedback = new PFeedback();
                        // The user must exist, because its UserName, DomainName, DeptID and
                        // DeptName are copied onto the row.
                        TUser user = _ITUserBll.FindEntityByGet(Guid.Parse(OID[i]));
                        feedback.PFeedbackOID = Guid.NewGuid();
                        feedback.Entity = entity.PNoticeOID;
                        // This GUID is the value MyNoticeList and MyNoticeListOnHome filter on.
                        // Changing it in only one place hides notices from their recipients.
                        feedback.EntityType = Guid.Parse("39baa4ea-231c-473a-bae4-2171f9b75462");
                        feedback.UserID = Guid.Parse(OID[i]);
                        feedback.UserName = user.UserName;
                        feedback.DomainName = user.DomainName;
                        // Every domain name is followed by "|"; two users give "u1|u2|" before the
                        // trailing bar is cut below.
                        npDomainNameStr += user.DomainName + "|";
                        feedback.OrgID = user.DeptID;
                        feedback.OrgName = user.DeptName;
                        feedback.Sys_CreateTime = System.DateTime.Now;
                        _IPFeedbackBll.SaveOrUpdate(feedback);
                    }

                    // Removes the final "|". Split always yields at least one element, so reaching
                    // this line means at least one "|" was appended and the length stays in range.
                    npDomainNameStr = npDomainNameStr.Substring(0, npDomainNameStr.Length - 1);

                }
                catch
                {
                    JsonMessage JMMsg1 = new JsonMessage();
                    JMMsg1.Success = false;
                    JMMsg1.Code = "-1";
                    JMMsg1.Message = "保存通知人员失败。请稍后重试！";
                    return Content(JMMsg1.ToString());
                }

                // Runs only after the recipient rows were written without an exception.
                _IPNoticeBll.SaveOrUpdate(entity);

                // The reply echoes the posted NoticeContent rather than the stored entity, along
                // with the recipients' domain names and fixed values for the client.
                var jsonData = new
                {
                    npDomainName = npDomainNameStr,
                    dataType = "text",
                    entity = formT.NoticeContent,
                    isTrue = 0,
                    showImgFlag = true,
                    status = "1",
                    message = StrMessage
                };
                return Content(JsonHelper.ToJson(jsonData));
            }
            catch (Exception ex)
            {
                // Failures come back as JsonMessage text with Success false, not as an HTTP error
                // status.
                JsonMessage JMMsg = new JsonMessage();
                JMMsg.Success = false;
                JMMsg.Code = "-1";
                JMMsg.Message = "操作失败：" + ex.Message;
                return Content(JMMsg.ToString());
            }
        }

        /// <summary>
        /// 函数名称:Delete
        /// 函数功能:通知表Delete
        /// 开发时间:2018.01.10
        /// <param name="KeyValues">KeyValues</param>
        /// <returns>JsonResult(Message)</returns>
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool RelationFlag = true;
                string StrMessage = "删除失败。";

                // KeyValues is a comma-separated list of notice ids. A null value throws at Split,
                // and the catch below reports it.
                string[] Keys = KeyValues.Split(',');
                foreach (var item in Keys)
                {
                    StrMessage = "有被引用的地方，不能删除。";
                }
                if (RelationFlag)//判断是否被引用完毕
                {
                    // Each key is handled in turn: its recipient rows are deleted first and then
                    // the notice, so no recipient row is left pointing at a removed notice.
                    foreach (var item in Keys)
                    {
                        string[] _filterPropertys = { "Entity" };
                        string[] _filterValues = { item };
                        string[] _filterOps = { "=" };

                        IList<PFeedback> feedbacks = _IPFeedbackBll.FindListByPropertyHql(_filterPropertys, _filterValues, _filterOps, "Sys_CreateTime desc");
                        if (feedbacks.ToList().Count != 0)
                        {
                            foreach (var i in feedbacks)
                            {
                                _IPFeedbackBll.Delete(i.PFeedbackOID);
                            }
                        }
                        // new Guid throws on a malformed key, and the catch then reports failure.
                        // Deletions already made for earlier keys in the list remain in place.
                        _IPNoticeBll.Delete(new Guid(item));
                    }
                    StrMessage = "删除成功。";
                }

                // Code "1" is returned only after every key has been processed.
                JsonMessage JMMsg = new JsonMessage();
                JMMsg.Success = true;
                JMMsg.Code = "1";
                JMMsg.Message = StrMessage;
                return Content(JMMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage JMMsg = new JsonMessage();
                JMMsg.Success = false;
                JMMsg.Code = "-1";
                JMMsg.Message = "操作失败：" + ex.Message;
                return Content(JMMsg.ToString());
            }
        }

        /// <summary>
        /// 函数名称:SetNoticeTop
        /// 函数功能:通知置顶
        /// 开发时间:2017-06-15 08:40
        /// <returns>JsonResult(Message)</returns>
        /// </summary>
        public ActionResult SetNoticeTop(string KeyValue)
        {
            // Guid.Parse throws on a malformed key, and this action does not catch it.
            PNotice notice = _IPNoticeBll.FindEntityByGet(Guid.Parse(KeyValue));
            // A notice that is already pinned is refused with code "-2", and nothing is written.
            if (notice.IsTop == true)
            {
                JsonMessage JMMsg = new JsonMessage();
                JMMsg.Success = false;
                JMMsg.Code = "-2";
                JMMsg.Message = "通知已经置顶，不能再次设置置顶！";
                return Content(JsonHelper.ToJson(JMMsg));
            }
            // Pinning moves the notice up in MyNoticeList and MyNoticeListOnHome, which sort by
            // IsTop descending.
            notice.IsTop = true;
            _IPNoticeBll.SaveOrUpdate(notice);
            JsonMessage JMMsg1 = new JsonMessage();
            JMMsg1.Success = true;
            JMMsg1.Code = "1";
            JMMsg1.Message = "通知已置顶！";
            return Content(JsonHelper.ToJson(JMMsg1));
        }

        /// <summary>
        /// 函数名称:CancelNoticeTop
        /// 函数功能:通知取消置顶
        /// 开发时间:2017-06-15 08:40
        /// <returns>JsonResult(Message)</returns>
        /// </summary>
        public ActionResult CancelNoticeTop(string KeyValue)
        {
            PNotice notice = _IPNoticeBll.FindEntityByGet(Guid.Parse(KeyValue));
            // Only a notice whose IsTop is exactly false is refused; any other value is set to
            // false and saved.
            if (notice.IsTop == false)
            {
                JsonMessage JMMsg = new JsonMessage();
                JMMsg.Success = false;
                JMMsg.Code = "-2";
                JMMsg.Message = "通知未置顶，不能取消置顶";
                return Content(JsonHelper.ToJson(JMMsg));
            }
            notice.IsTop = false;
            _IPNoticeBll.SaveOrUpdate(notice);
            JsonMessage JMMsg1 = new JsonMessage();
            JMMsg1.Success = true;
            JMMsg1.Code = "1";
            JMMsg1.Message = "通知已取消置顶";
            return Content(JsonHelper.ToJson(JMMsg1));
        }

        /// <summary>
        /// 函数名称:AddRead
        /// 函数功能:通知阅读数++
        /// <returns>JsonResult(Message)</returns>
        /// </summary>
        public ActionResult AddRead(string KeyValue)
        {
            PNotice notice = _IPNoticeBll.FindEntityByGet(Guid.Parse(KeyValue));
            // Adds one to the stored count and saves the whole entity back. The reply does not
            // carry the new count.
            notice.PV = notice.PV + 1;
            _IPNoticeBll.SaveOrUpdate(notice);
            JsonMessage JMMsg1 = new JsonMessage();
            JMMsg1.Success = true;
            JMMsg1.Code = "1";
            JMMsg1.Message = "Read++";
            return Content(JsonHelper.ToJson(JMMsg1));
        }

        /// <summary>
        /// 函数名称:HomeNoticeList
        /// 函数功能:首页登录后通知页面
        /// 开发时间:2018.01.10
        /// <returns>ActionResult</returns>
        /// </summary>
        public ActionResult HomeNoticeList()
        {
            // Renders the view with no model, so the page has to fetch any notice data separately.
            return View();
        }
        /// <summary>
        /// 函数名称:NoticeDetail
        /// 函数功能:通知详情页面
        /// 开发时间:2018.01.10
        /// <returns>ActionResult</returns>
        /// </summary>
        public ActionResult NoticeDetail()
        {
            // No model or notice id is passed to the view; the page has to obtain both itself.
            return View();
        }

    }
}
