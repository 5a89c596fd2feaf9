/*
 * Serves the HTTP endpoints for electoral change report records (换届选举上报): two paged JSON lists for
 * a jqGrid, a short id/title list for dropdowns, a single record for the edit form, a save action
 * and a batch delete. Reads and writes go through the injected _IPElectoralChangeBll service, and
 * every reply is a JSON string written through Content. Grid and form payloads flatten each record
 * into anonymous objects, format stored dates as invariant "yyyy-MM-dd HH:mm:ss" strings, and
 * resolve the creator's user name through _ITUserBll, which is not declared in this class and so
 * comes from PublicController. Save and delete catch every exception and report it as a
 * JsonMessage with Code "-1", so clients must check Success rather than the HTTP status.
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
    /// 换届选举上报控制器
    /// </summary>
    public class PElectoralChangeController : PublicController
    {
        #region 初始化
        /// <summary>
        /// 换届选举上报服务接口
        /// </summary>
        public IPElectoralChangeBll _IPElectoralChangeBll { get; set; }
        #endregion

        #region 获取列表,用于表格或树
        /// <summary>
        /// 分页列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid表格模型</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string electionOID)
        {
            // The timer starts before the query. costtime is read while the outer anonymous object
            // is built, but the rows Select is lazy and only runs inside JsonHelper.ToJson. So the
            // measured span covers the service query and not the per-row user lookups.
            Stopwatch timer = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, and total, page and records are read from it only
            // after this call. Whatever paging totals the service writes back are therefore what
            // the grid receives.
            IList<PElectoralChange> queryList = _IPElectoralChangeBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each row triggers its own _ITUserBll lookup for the creator's name unless
            // Sys_Creater is Guid.Empty, in which case the name is "". Null dates become "" and
            // set dates become invariant strings, so a ReportDate of 5 March 2021 14:07 is sent as
            // "2021-03-05 14:07:00".
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = queryList.Select(entity => new
                {
                        sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                        entity.ElectionOID,
                        entity.ElectionTitle,
                        entity.ElectionContent,
                        entity.ElectionType,
                        entity.OrgName,
                        entity.OrgID,
                        entity.PMeeting_FK,
                        entity.MeetingName,
                        entity.PartyMber,
                        entity.PartyMberArrive,
                        entity.PartyMberRight,
                        entity.PartyMberLeave,
                        entity.SendVote,
                        entity.BackVote,
                        entity.ValidVote,
                        entity.InvalidVote,
                        entity.Candidate,
                        entity.OtherCandidate,
                        entity.VoteCounter,
                        entity.VoteCounterName,
                        entity.Scrutineers,
                        entity.ScrutineersName,
                        ReportDate=entity.ReportDate == null ? "" : entity.ReportDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        entity.RequestInstructions,
                        entity.ReplyInstructions,
                        entity.ElectionReturns,
                        entity.IsPublic,
                        entity.Status,
                        entity.IDN,
                        entity.StartFlowFlag,
                        entity.IsFlowEnd,
                        Sys_CreateTime=entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        entity.Sys_Creater,
                        EditDate=entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        entity.EditUserId,
                        entity.IsTemp,
                        entity.IsChecked,
                        entity.IsValid,
                        entity.DelFlag,
                        entity.OrderNo,
                        entity.Backup1,
                        entity.Backup2,
                        entity.Backup3,
                        entity.Backup4,
                        entity.Backup5,
                })
            };

            // The reply is the serialized string itself, carrying total, page, records, costtime
            // and rows at the top level as jqGrid reads them.
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// This has the same paging flow and row shape as ListJsonForGrid. Only the service query
        /// differs, so a change to the row fields must be made in both methods to keep the two
        /// grids consistent.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string electionOID)
        {
            Stopwatch timer = CommonHelper.TimerStart();
            // jqgridparam is again passed by ref, and its paging totals are read afterwards for
            // the reply.
            IList<PElectoralChange> queryList = _IPElectoralChangeBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = queryList.Select(entity => new
                {
                        sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                        entity.ElectionOID,
                        entity.ElectionTitle,
                        entity.ElectionContent,
                        entity.ElectionType,
                        entity.OrgName,
                        entity.OrgID,
                        entity.PMeeting_FK,
                        entity.MeetingName,
                        entity.PartyMber,
                        entity.PartyMberArrive,
                        entity.PartyMberRight,
                        entity.PartyMberLeave,
                        entity.SendVote,
                        entity.BackVote,
                        entity.ValidVote,
                        entity.InvalidVote,
                        entity.Candidate,
                        entity.OtherCandidate,
                        entity.VoteCounter,
                        entity.VoteCounterName,
                        entity.Scrutineers,
                        entity.ScrutineersName,
                        ReportDate=entity.ReportDate == null ? "" : entity.ReportDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        entity.RequestInstructions,
                        entity.ReplyInstructions,
                        entity.ElectionReturns,
                        entity.IsPublic,
                        entity.Status,
                        entity.IDN,
                        entity.StartFlowFlag,
                        entity.IsFlowEnd,
                        Sys_CreateTime=entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        entity.Sys_Creater,
                        EditDate=entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                        entity.EditUserId,
                        entity.IsTemp,
                        entity.IsChecked,
                        entity.IsValid,
                        entity.DelFlag,
                        entity.OrderNo,
                        entity.Backup1,
                        entity.Backup2,
                        entity.Backup3,
                        entity.Backup4,
                        entity.Backup5,
                })
            };

            return Content(JsonHelper.ToJson(jsonData));
        }
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string ElectionOID)
        {
            // The list starts empty but is replaced in both branches below, so the reply is never
            // built from this initial instance.
            IList<PElectoralChange> queryList = new List<PElectoralChange>();
            // A non-empty ElectionOID selects records by that id through FindListById. A null or
            // empty one falls back to the same paged keyword query that the main grid uses.
            if (ElectionOID != null && ElectionOID != "")
                queryList = _IPElectoralChangeBll.FindListById(ElectionOID);
            else
                queryList = _IPElectoralChangeBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item carries the same two values under two sets of keys, Id/Text and
            // ElectionOID/ElectionTitle, so callers binding either naming find them.
            var jsonData = queryList.Select(entity => new { Id = entity.ElectionOID, Text = entity.ElectionTitle, ElectionOID = entity.ElectionOID, ElectionTitle = entity.ElectionTitle });
            return Content(JsonHelper.ToJson(jsonData));
        }
        #endregion

        #region 提交数据
        /// <summary>
        /// 通过主键获取实体对象
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // With no key, this blank entity is serialized as-is, so the form receives the default
            // values chosen below.
            var entity = new PElectoralChange();

            // Guid.Parse throws FormatException on a malformed key. Nothing in this method catches
            // it, unlike SubmitForm and Delete.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // The loaded entity replaces the blank one. Its null fields are still filled with
                // the defaults in the projection below.
                entity = _IPElectoralChangeBll.LoadFromId(Guid.Parse(KeyValue));
            }

            // Null fields get form defaults: numbers 0, text "", ids Guid.Empty, and most flags
            // true. IDN defaults to the current user's IDN. Null dates become
            // DateTime.Now.ToString(), which uses the server's current culture format, not the
            // invariant pattern used for stored dates. A new record therefore shows the current
            // time in ReportDate, Sys_CreateTime and EditDate.
            var jsonData = new { 
                    sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    ElectionOID=entity.ElectionOID == null ? Guid.Empty : entity.ElectionOID,
                    ElectionTitle=entity.ElectionTitle == null ? "" : entity.ElectionTitle,
                    ElectionContent=entity.ElectionContent == null ? "" : entity.ElectionContent,
                    ElectionType=entity.ElectionType == null ? "" : entity.ElectionType,
                    OrgName=entity.OrgName == null ? "" : entity.OrgName,
                    OrgID=entity.OrgID == null ? Guid.Empty : entity.OrgID,
                    PMeeting_FK=entity.PMeeting_FK == null ? Guid.Empty : entity.PMeeting_FK,
                    MeetingName=entity.MeetingName == null ? "" : entity.MeetingName,
                    PartyMber=entity.PartyMber == null ? 0 : entity.PartyMber,
                    PartyMberArrive=entity.PartyMberArrive == null ? 0 : entity.PartyMberArrive,
                    PartyMberRight=entity.PartyMberRight == null ? 0 : entity.PartyMberRight,
                    PartyMberLeave=entity.PartyMberLeave == null ? 0 : entity.PartyMberLeave,
                    SendVote=entity.SendVote == null ? 0 : entity.SendVote,
                    BackVote=entity.BackVote == null ? 0 : entity.BackVote,
                    ValidVote=entity.ValidVote == null ? 0 : entity.ValidVote,
                    InvalidVote=entity.InvalidVote == null ? 0 : entity.InvalidVote,
                    Candidate=entity.Candidate == null ? "" : entity.Candidate.ToString(),
                    OtherCandidate=entity.OtherCandidate == null ? "" : entity.OtherCandidate.ToString(),
                    VoteCounter=entity.VoteCounter == null ? Guid.Empty : entity.VoteCounter,
                    VoteCounterName=entity.VoteCounterName == null ? "" : entity.VoteCounterName,
                    Scrutineers=entity.Scrutineers == null ? Guid.Empty : entity.Scrutineers,
                    ScrutineersName=entity.ScrutineersName == null ? "" : entity.ScrutineersName,
                    ReportDate=entity.ReportDate== null ? System.DateTime.Now.ToString() : entity.ReportDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    IsPublic=entity.IsPublic == null ? true : entity.IsPublic.Value,
                    Status=entity.Status == null ? "" : entity.Status.ToString(),
                    IDN=entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                    StartFlowFlag=entity.StartFlowFlag == null ? true : entity.StartFlowFlag.Value,
                    IsFlowEnd=entity.IsFlowEnd == null ? true : entity.IsFlowEnd.Value,
                    Sys_CreateTime=entity.Sys_CreateTime== null ? System.DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    Sys_Creater=entity.Sys_Creater == null ? Guid.Empty : entity.Sys_Creater,
                    EditDate=entity.EditDate== null ? System.DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    EditUserId=entity.EditUserId == null ? Guid.Empty : entity.EditUserId,
                    IsTemp=entity.IsTemp == null ? true : entity.IsTemp.Value,
                    IsChecked=entity.IsChecked == null ? true : entity.IsChecked.Value,
                    IsValid=entity.IsValid == null ? true : entity.IsValid.Value,
                    DelFlag=entity.DelFlag == null ? true : entity.DelFlag.Value,
                    OrderNo=entity.OrderNo == null ? 0 : entity.OrderNo.Value,
                    Backup1=entity.Backup1 == null ? "" : entity.Backup1.ToString(),
                    Backup2=entity.Backup2 == null ? "" : entity.Backup2.ToString(),
                    Backup3=entity.Backup3 == null ? "" : entity.Backup3.ToString(),
                    Backup4=entity.Backup4 == null ? "" : entity.Backup4.ToString(),
                    Backup5=entity.Backup5 == null ? "" : entity.Backup5.ToString(),
            };

            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">模型</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PElectoralChange formT)
        {
            // Any failure in loading, parsing the key or saving ends in the catch, which returns a
            // failure message instead of throwing.
            try
            {
                var entity = new PElectoralChange();
                // The tip is chosen by comparing KeyValue with "", while the create/edit branches
                // below use string.IsNullOrEmpty.
                var tip = KeyValue == "" ? "新增成功。" : "编辑成功。";
                
                // A non-empty key edits the stored record in place. Fields not assigned below keep
                // their stored values: IsTemp, IsChecked, IsValid, DelFlag and OrderNo are never
                // copied from formT.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPElectoralChangeBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its primary key here, before saving, because SaveOrUpdate
                    // receives the entity with ElectionOID already set.
                    entity.ElectionOID = Guid.NewGuid();
                }
                // Business fields are copied from the posted model one by one. A field added to
                // PElectoralChange must also be added to this list, or edits to it are silently
                // dropped.
                entity.ElectionTitle = formT.ElectionTitle;
                entity.ElectionContent = formT.ElectionContent;
                entity.ElectionType = formT.ElectionType;
                entity.OrgName = formT.OrgName;
                entity.OrgID = formT.OrgID;
                entity.PMeeting_FK = formT.PMeeting_FK;
                entity.MeetingName = formT.MeetingName;
                entity.PartyMber = formT.PartyMber;
                entity.PartyMberArrive = formT.PartyMberArrive;
                entity.PartyMberRight = formT.PartyMberRight;
                entity.PartyMberLeave = formT.PartyMberLeave;
                entity.SendVote = formT.SendVote;
                entity.BackVote = formT.BackVote;
                entity.ValidVote = formT.ValidVote;
                entity.InvalidVote = formT.InvalidVote;
                entity.Candidate = formT.Candidate;
                entity.OtherCandidate = formT.OtherCandidate;
                entity.VoteCounter = formT.VoteCounter;
                entity.VoteCounterName = formT.VoteCounterName;
                entity.Scrutineers = formT.Scrutineers;
                entity.ScrutineersName = formT.ScrutineersName;
                entity.ReportDate = formT.ReportDate;
                entity.RequestInstructions = formT.RequestInstructions;
                entity.ReplyInstructions = formT.ReplyInstructions;
                entity.ElectionReturns = formT.ElectionReturns;
                entity.IsPublic = formT.IsPublic;
                entity.Status = formT.Status;
                // Ownership and workflow fields are set only on creation. On an edit they keep
                // their stored values whatever the form posts, because they are not copied from
                // formT.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.IDN = CurrentLoginUser.IDN;
                    // New records start with both workflow flags false, although EntityJson shows
                    // true for them when they are null.
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = System.DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    // Edits stamp the time and user of the change; Sys_CreateTime and Sys_Creater
                    // stay as created.
                    entity.EditDate = System.DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                // The five backup fields are copied on both create and edit.
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                // A single call covers both cases; whether it inserts or updates is decided by the
                // service for the entity passed in.
                _IPElectoralChangeBll.SaveOrUpdate(entity);

                var msgBox = new JsonMessage { Success = true, Code = "1", Message = tip };
                return Content(msgBox.ToString());
            }
            catch (Exception ex)
            {
                // The exception message is appended to the failure text and returned to the client
                // with Success false.
                var msgBox = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(msgBox.ToString());
            }
        }
        #endregion

        #region 删除数据
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="KeyValues">主键集</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Any exception, including a FormatException from an id that is not a GUID, is turned
            // into a failure JsonMessage by the catch below.
            try
            {
                var success = true;
                string tip = "删除失败。";
                // Ids arrive as one comma-separated string. For example, "a1...,b2..." yields two
                // ids, each parsed as a Guid before deletion.
                string[] ids = KeyValues.Split(',');
                foreach (string Id in ids)
                {
                    tip = "有被引用的地方，不能删除。";
                }

                if (success == true)
                {
                    // Ids are deleted one at a time in the posted order. If one fails to parse or
                    // delete, the ids before it have already been passed to Delete, and the
                    // exception skips the rest.
                    foreach (string Id in ids)
                    {
                        // Deletion is delegated to the service per id.
                        _IPElectoralChangeBll.Delete(Guid.Parse(Id));
                    }

                    tip = "删除成功。";
                }

                // A run that reaches this point reports Success true with the tip set above.
                var msgBox = new JsonMessage { Success = true, Code = "1", Message = tip };
                return Content(msgBox.ToString());

            }
            catch (Exception ex)
            {
                // The failure reply mirrors SubmitForm: Code "-1" plus the exception text, with no
                // indication of how many ids were processed first.
                var msgBox = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(msgBox.ToString());
            }
        }
        #endregion
    }
}
