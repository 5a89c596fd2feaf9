/*
 * Serves JSON endpoints for meeting issue records: three paged grid listings, a dropdown listing,
 * a single-record load, a save and a batch delete. The grid actions fetch entities through the
 * issue service, which can write paging totals back into the JqGridParam it receives by ref. They
 * then project each entity into a flat row with formatted timestamps and a creator name looked up
 * per row, and wrap the rows with the page totals and an elapsed time. SubmitForm copies form
 * fields onto a new or loaded entity, links it to a meeting found through the meeting service, and
 * stamps creation or edit metadata. The save and delete actions catch any exception and report it
 * as a JSON message with code -1 in place of the success code 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Nothing in this class assigns the two service properties, so they must be set before any
    /// action runs.
    /// </summary>
    public class PMeetingIssueController : PublicController
    {
        #region 对象实例
        /// <summary>
        /// Issue service. Every action reads or writes meeting issues through it.
        /// </summary>
        public IPMeetingIssueBll _IPMeetingIssueBll { get; set; }

        /// <summary>
        /// Meeting service. Only SubmitForm uses it, to turn a MeetingOID into the meeting's key
        /// and name.
        /// </summary>
        public IPMeetingBll _IPMeetingBll { get; set; }
        #endregion

        #region 调用函数
        /// <summary>
        /// 事项列表
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <returns></returns>
        public ActionResult ListMeetIssueByMeetingID(JqGridParam jqgridparam, string MeetingOID)
        {
            // The timer starts before the query. Its end is read when vdata is built, and the lazy
            // projection has not run yet at that point, so the reported time covers only the
            // fetch.
            Stopwatch sw = CommonHelper.TimerStart();
            IList<PMeetingIssue> list = new List<PMeetingIssue>();
            // A null or empty MeetingOID skips the query. The response then has no rows, and the
            // paging fields are whatever the model binder put into jqgridparam.
            if (!string.IsNullOrEmpty(MeetingOID))
            {
                // The property names, values and operators are parallel arrays matched by index,
                // so this call means PMeeting_FK = MeetingOID. Passing by ref lets the service
                // fill total, page and records.
                list = _IPMeetingIssueBll.FindListByPropertyHql(ref jqgridparam, new []{PMeetingIssue.PropertyNamePMeeting_FK}, new []{MeetingOID},
                    new string[] { "=" });

            }
            // The query is deferred. The per-row user lookups and date formatting run only when
            // JsonHelper.ToJson enumerates rows.
            var v = from entity in list
                    let creater = entity.Sys_Creater
                    select new
                    {
                        // Each row with a non-empty creator triggers its own user lookup, so a
                        // page of n rows can cost up to n extra calls. Guid.Empty maps to an empty
                        // name without a lookup.
                        Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                        pMeetingIssueOID = entity.PMeetingIssueOID,
                        meetingIssueName = entity.MeetingIssueName,
                        meetingIssueContent = entity.MeetingIssueContent,
                        meetingIssueConclusion = entity.MeetingIssueConclusion,
                        pMeeting_FK = entity.PMeeting_FK,
                        pMeetingName = entity.PMeetingName,
                        orgName = entity.OrgName,
                        orgID = entity.OrgID,
                        status = entity.Status,
                        idn = entity.IDN,
                        startFlowFlag = entity.StartFlowFlag,
                        isFlowEnd = entity.IsFlowEnd,
                        Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = entity.Sys_Creater,
                        EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
            // TimerEnd is evaluated while this object is built, before v is enumerated, so time
            // excludes the projection and the user lookups.
            var vdata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                time = CommonHelper.TimerEnd(sw),
                rows = v
            };
            // Serializing forces v to enumerate, and this is where any failure in a user lookup
            // would surface. Nothing here catches it.
            return Content(JsonHelper.ToJson(vdata));
        }

        /// <summary>
        /// get list by json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // Keyword filtering and paging are left to the service, which also updates jqgridparam
            // through the ref.
            IList<PMeetingIssue> list = _IPMeetingIssueBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var v = from entity in list
                    let creater = entity.Sys_Creater
                    select new
                    {
                        // The row shape matches ListMeetIssueByMeetingID field for field, so one
                        // grid definition on the client can read both responses.
                        Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                        pMeetingIssueOID = entity.PMeetingIssueOID,
                        meetingIssueName = entity.MeetingIssueName,
                        meetingIssueContent = entity.MeetingIssueContent,
                        meetingIssueConclusion = entity.MeetingIssueConclusion,
                        pMeeting_FK = entity.PMeeting_FK,
                        pMeetingName = entity.PMeetingName,
                        orgName = entity.OrgName,
                        orgID = entity.OrgID,
                        status = entity.Status,
                        idn = entity.IDN,
                        startFlowFlag = entity.StartFlowFlag,
                        isFlowEnd = entity.IsFlowEnd,
                        Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = entity.Sys_Creater,
                        EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
            // As in the other grids, time is read before rows are enumerated.
            var vdata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                time = CommonHelper.TimerEnd(sw),
                rows = v
            };
            return Content(JsonHelper.ToJson(vdata));
        }

        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pMeetingIssueOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // Rows come from FindSelfUnstartInfo with the same keyword and paging handling. The
            // projection below is the same as in the other grid actions.
            IList<PMeetingIssue> list = _IPMeetingIssueBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var v = from entity in list
                    let creater = entity.Sys_Creater
                    select new
                    {
                        // This is the same one-lookup-per-row creator resolution as the other
                        // grids.
                        Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                        pMeetingIssueOID = entity.PMeetingIssueOID,
                        meetingIssueName = entity.MeetingIssueName,
                        meetingIssueContent = entity.MeetingIssueContent,
                        meetingIssueConclusion = entity.MeetingIssueConclusion,
                        pMeeting_FK = entity.PMeeting_FK,
                        pMeetingName = entity.PMeetingName,
                        orgName = entity.OrgName,
                        orgID = entity.OrgID,
                        status = entity.Status,
                        idn = entity.IDN,
                        startFlowFlag = entity.StartFlowFlag,
                        isFlowEnd = entity.IsFlowEnd,
                        Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        Sys_Creater = entity.Sys_Creater,
                        EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
            // The response has the same envelope as the other grid actions.
            var vdata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                time = CommonHelper.TimerEnd(sw),
                rows = v
            };
            return Content(JsonHelper.ToJson(vdata));
        }

        /// <summary>
        /// get list by json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="PMeetingIssueOID"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PMeetingIssueOID)
        {
            // A non-empty PMeetingIssueOID fetches by id without passing jqgridparam, so no paging
            // applies. Otherwise the action runs the paged keyword search.
            IList<PMeetingIssue> list = new List<PMeetingIssue>();
            if (PMeetingIssueOID != null && PMeetingIssueOID != "")
                list = _IPMeetingIssueBll.FindListById(PMeetingIssueOID);
            else
                list = _IPMeetingIssueBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item carries id/text for a select widget, plus the same two values under the
            // entity's field names.
            var v = from entity in list
                    select new
                    {
                        id = entity.PMeetingIssueOID,
                        text = entity.MeetingIssueName,
                        PMeetingIssueOID = entity.PMeetingIssueOID,
                        MeetingIssueName = entity.MeetingIssueName
                    };
            // A bare array is returned with no paging envelope, unlike the grid actions.
            return Content(JsonHelper.ToJson(v));
        }
        /// <summary>
        /// 获取实体
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PMeetingIssue iPMeetingIssue = null;

            // An empty KeyValue builds a blank entity, so the form receives the defaults below for
            // a new record.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException on a non-GUID KeyValue. There is no try block
                // here, so the exception leaves the action.
                iPMeetingIssue = _IPMeetingIssueBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                iPMeetingIssue = new PMeetingIssue();
            }
            var creater = iPMeetingIssue.Sys_Creater;
            // The creator name uses the same empty-GUID rule as the grids: Guid.Empty gives an
            // empty string.
            var Creater = iPMeetingIssue.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(iPMeetingIssue.Sys_Creater).UserName : "";
            // A blank entity gets a freshly generated id for display only. SubmitForm does not
            // copy formT's id and assigns its own on create, so this value is never the stored
            // key.
            var pMeetingIssueOID = iPMeetingIssue.PMeetingIssueOID == Guid.Empty ? Guid.NewGuid() : iPMeetingIssue.PMeetingIssueOID;
            // Null strings become empty strings so the form fields bind to text instead of null.
            var meetingIssueName = iPMeetingIssue.MeetingIssueName == null ? "" : iPMeetingIssue.MeetingIssueName;
            var meetingIssueContent = iPMeetingIssue.MeetingIssueContent == null ? "" : iPMeetingIssue.MeetingIssueContent;
            var meetingIssueConclusion = iPMeetingIssue.MeetingIssueConclusion == null ? "" : iPMeetingIssue.MeetingIssueConclusion;
            var pMeeting_FK = iPMeetingIssue.PMeeting_FK != Guid.Empty ? iPMeetingIssue.PMeeting_FK : Guid.Empty;
            var pMeetingName = iPMeetingIssue.PMeetingName == null ? "" : iPMeetingIssue.PMeetingName;
            var orgName = iPMeetingIssue.OrgName == null ? "" : iPMeetingIssue.OrgName;
            var orgID = iPMeetingIssue.OrgID != Guid.Empty ? iPMeetingIssue.OrgID : Guid.Empty;
            var status = iPMeetingIssue.Status == null ? "" : iPMeetingIssue.Status;
            // A missing IDN falls back to the current login user's value, the same one SubmitForm
            // writes on every save.
            var idn = !iPMeetingIssue.IDN.HasValue ? CurrentLoginUser.IDN : iPMeetingIssue.IDN;
            // Unset nullable flags default to true for the form. On create, however, SubmitForm
            // forces StartFlowFlag and IsFlowEnd to false.
            var startFlowFlag = !iPMeetingIssue.StartFlowFlag.HasValue ? true : iPMeetingIssue.StartFlowFlag;
            var isFlowEnd = !iPMeetingIssue.IsFlowEnd.HasValue ? true : iPMeetingIssue.IsFlowEnd;
            // Stored times use the invariant yyyy-MM-dd HH:mm:ss pattern. A missing time falls
            // back to DateTime.Now.ToString(), which follows the server's current culture, so the
            // two cases can differ in format.
            var Sys_CreateTime = iPMeetingIssue.Sys_CreateTime.HasValue ? iPMeetingIssue.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString();
            var Sys_Creater = iPMeetingIssue.Sys_Creater != Guid.Empty ? iPMeetingIssue.Sys_Creater : Guid.Empty;
            var EditDate = iPMeetingIssue.EditDate.HasValue ? iPMeetingIssue.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString();
            var EditUserId = iPMeetingIssue.EditUserId != Guid.Empty ? iPMeetingIssue.EditUserId : Guid.Empty;
            var isTemp = !iPMeetingIssue.IsTemp.HasValue ? true : iPMeetingIssue.IsTemp;
            var isChecked = !iPMeetingIssue.IsChecked.HasValue ? true : iPMeetingIssue.IsChecked;
            var isValid = !iPMeetingIssue.IsValid.HasValue ? true : iPMeetingIssue.IsValid;
            var delFlag = !iPMeetingIssue.DelFlag.HasValue ? true : iPMeetingIssue.DelFlag;
            // A missing OrderNo defaults to 0.
            var orderNo = !iPMeetingIssue.OrderNo.HasValue ? 0 : iPMeetingIssue.OrderNo;
            var backup1 = iPMeetingIssue.Backup1 == null ? "" : iPMeetingIssue.Backup1;
            var backup2 = iPMeetingIssue.Backup2 == null ? "" : iPMeetingIssue.Backup2;
            var backup3 = iPMeetingIssue.Backup3 == null ? "" : iPMeetingIssue.Backup3;
            var backup4 = iPMeetingIssue.Backup4 == null ? "" : iPMeetingIssue.Backup4;
            var backup5 = iPMeetingIssue.Backup5 == null ? "" : iPMeetingIssue.Backup5;
            // The field names match the grid rows, so the same client-side mapping fits both.
            var vdata = new
            {
                Creater = Creater,
                pMeetingIssueOID = pMeetingIssueOID,
                meetingIssueName = meetingIssueName,
                meetingIssueContent = meetingIssueContent,
                meetingIssueConclusion = meetingIssueConclusion,
                pMeeting_FK = pMeeting_FK,
                pMeetingName = pMeetingName,
                orgName = orgName,
                orgID = orgID,
                status = status,
                idn = idn,
                startFlowFlag = startFlowFlag,
                isFlowEnd = isFlowEnd,
                Sys_CreateTime = Sys_CreateTime,
                Sys_Creater = Sys_Creater,
                EditDate = EditDate,
                EditUserId = EditUserId,
                IsTemp = isTemp,
                IsChecked = isChecked,
                IsValid = isValid,
                DelFlag = delFlag,
                OrderNo = orderNo,
                Backup1 = backup1,
                Backup2 = backup2,
                Backup3 = backup3,
                Backup4 = backup4,
                Backup5 = backup5
            };
            var aa = JsonHelper.ToJson(vdata);
            return Content(aa);
        }
        /// <summary>
        /// 保存表单
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PMeetingIssue formT, string MeetingOID)
        {
            try
            {
                #region 正式

                PMeetingIssue entity = new PMeetingIssue();
                // The success message is chosen up front from whether a key was supplied: create
                // or edit.
                string editFlag = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // On edit, the loaded entity keeps every field not assigned below, such as
                    // IsTemp, IsChecked, IsValid, DelFlag and OrderNo. On create, those stay at
                    // the new entity's defaults.
                    entity = _IPMeetingIssueBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PMeetingIssueOID = Guid.NewGuid();
                }

                // A non-empty MeetingOID links the issue to that meeting. Its name is copied onto
                // the issue so listings can show it without a join.
                if (!MeetingOID.IsNullOrEmpty())
                {
                    PMeeting _PMeeting = new PMeeting();
                    // The lookup result replaces the placeholder PMeeting. A bad GUID or a failed
                    // lookup ends in the catch block below.
                    _PMeeting = _IPMeetingBll.FindEntityByGet(Guid.Parse(MeetingOID));
                    entity.PMeeting_FK = _PMeeting.PMeetingOID;
                    entity.PMeetingName = _PMeeting.MeetingName;
                }
                else
                {
                    // An empty MeetingOID clears the link, including on edit, so saving without it
                    // detaches an existing issue from its meeting.
                    entity.PMeeting_FK = Guid.Empty;
                    entity.PMeetingName = "";
                }

                // These form values overwrite the entity as they are, nulls included. A field left
                // empty on the form clears the stored value.
                entity.MeetingIssueName = formT.MeetingIssueName;
                entity.MeetingIssueContent = formT.MeetingIssueContent;
                entity.MeetingIssueConclusion = formT.MeetingIssueConclusion;
                entity.OrgName = formT.OrgName;
                entity.OrgID = formT.OrgID;
                entity.Status = formT.Status;
                // IDN is reset to the current user's value on every save, whoever created the
                // record.
                entity.IDN = CurrentLoginUser.IDN;
                // Create stamps the creation time and user and starts both flow flags at false.
                // Edit stamps only the edit time and user, so the original creation stamp is kept.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                // One call covers both cases: the new GUID from create or the loaded key from edit
                // decides which record is written.
                _IPMeetingIssueBll.SaveOrUpdate(entity);
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = editFlag;
                return Content(jsonMessage.ToString());

                #endregion
            }
            catch (Exception ex)
            {
                #region 错误处理

                // Any exception from parsing, lookup or saving becomes a code -1 message that
                // carries the exception text.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());

                #endregion
            }
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                #region 正式
                bool datajudge = true;
                var data = "删除失败。";
                // KeyValues is a comma-separated list of GUIDs; for example "a,b" leads to two
                // Delete calls. A null KeyValues, or an empty segment such as one left by a
                // trailing comma, throws and is reported by the catch below.
                string[] valuses = KeyValues.Split(',');
                if (datajudge)
                {
                    // Deletes run one by one. If the third of five fails, this method does not
                    // undo the first two, and the response still reports failure.
                    foreach (string v in valuses)
                    {
                        _IPMeetingIssueBll.Delete(Guid.Parse(v));
                    }
                    data = "删除成功。";
                }
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = data;
                return Content(jsonMessage.ToString());
                #endregion
            }
            catch (Exception ex)
            {
                #region 错误处理

                // A failed delete returns code -1 with the exception text, the same shape as
                // SubmitForm's error reply.
                JsonMessage jsonMessage = new JsonMessage();

                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());

                #endregion
            }

        }
        #endregion
    }
}
