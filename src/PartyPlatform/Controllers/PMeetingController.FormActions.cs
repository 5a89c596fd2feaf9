/*
 * Serves the meeting screens: it builds a print-ready JSON view of one meeting with attendance
 * lists and a record QR image, saves new or edited meetings from desktop and mobile forms, deletes
 * meetings with their issues and feedback, toggles flags, and generates a check-in QR code. Each
 * action loads and saves PMeeting entities through _IPMeetingBll. It uses _ITUserBll and
 * _ITOrganizeBll to turn stored ids into display names. The three form-save actions share one
 * pattern: a null or empty KeyValue creates a record with a fresh Guid, while any other value
 * loads the record by parsing it as a Guid. Selected fields are then copied from the bound form
 * and SaveOrUpdate persists the entity. Every action except the print view catches exceptions and
 * replies with code "-1" and the exception text; success replies carry code "1".
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;
using System.Web.Mvc;
using System.Data.SqlClient;
using System.Collections;
using System.Net.Http;
using System.Globalization;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public partial class PMeetingController : PublicController
    {
        //
        // GET: /PMeeting/
        //实体类名称默认与属性名一致。
        //数据实体打印字典json格式
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            // The print view still works for an unsaved meeting: an empty KeyValue yields a blank
            // entity whose null fields are all replaced with defaults below. A null KeyValue
            // passes the inequality test and reaches Guid.Parse, and this method has no catch.
            Data.PMeeting pMeeting = null;
            if (KeyValue != "")
            {
                pMeeting = _IPMeetingBll.FindEntityByGet(Guid.Parse(KeyValue));
            }
            else
            {
                pMeeting = new Data.PMeeting();
            }

            //打印参加会议人员清单统计，主持人，外出人员，参加会议人员
            string joinUserStr = "";
            string noJoinUserStr = "";
            string leaveUserStr = "";
            int joinUserNo = 0;
            int noJoinUserNo = 0;
            int leaveUserNo = 0;

            IList<PFeedback> pFeedbackList = new List<PFeedback>();
            JqGridParam jqgridparam = new JqGridParam();
            // Feedback rows are looked up by the meeting key. The same lookup runs with an empty
            // string when KeyValue is empty.
            pFeedbackList = _IPFeedbackBll.FindListByKeyWords(ref jqgridparam, KeyValue);
            // Each feedback lands in exactly one list, checked in order. Early leave wins first,
            // then a null or false IsJoined counts as not joined, and only an explicit true counts
            // as joined. For example, rows (IsLeave=true), (IsJoined=null) and (IsJoined=true) put
            // one name in each of the three strings.
            foreach (PFeedback item in pFeedbackList)
            {
                //是否早退
                if (item.IsLeave == true)
                {
                    leaveUserStr += item.UserName + " ";
                    leaveUserNo++;
                }
                else
                {
                    if ((item.IsJoined != null && item.IsJoined == false) || (item.IsJoined == null))
                    {
                        //不参加
                        noJoinUserStr += item.UserName + " ";
                        noJoinUserNo++;
                    }
                    else
                    {
                        //是
                        joinUserStr += item.UserName + " ";
                        joinUserNo++;
                    }
                }
            }

            //会议记录
            string MeetingRecordImg = "";

            //生成二维码位图生成路径（网址+会议编号）
            string genQRCodeUrl = "";
            // The QR code encodes a link to the meeting record table for this key, built by
            // prefixing the relative route with _redirect.
            genQRCodeUrl = _redirect + "PartyPlatform/PMeeting/MeetingRecordTable?KeyValue=" + KeyValue;
            QRCodeImage qrcode = new QRCodeImage();
            // KeyValue is also passed to the generator as its second argument. Only a non-empty
            // return value is used as MeetingRecordImg; otherwise the field stays "".
            string genStatus = qrcode.genQRCodeImage(genQRCodeUrl, KeyValue);
            if (!string.IsNullOrEmpty(genStatus))
            {
                MeetingRecordImg = genStatus;
            }

            // Every field is normalised so the printed JSON never carries nulls. Strings fall back
            // to "", numbers to 0, nullable flags to true, and empty Guids to an empty Guid,
            // except PMeetingOID, which gets a fresh random Guid.
            var obj = new
            {
                //制表人姓名
                Sys_CreaterName = pMeeting.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(pMeeting.Sys_Creater).UserName,
                PMeetingOID = pMeeting.PMeetingOID == default(Guid) ? Guid.NewGuid() : pMeeting.PMeetingOID,
                MeetingName = pMeeting.MeetingName == null ? "" : pMeeting.MeetingName,
                MeetingTheme = pMeeting.MeetingTheme == null ? "" : pMeeting.MeetingTheme,
                PlanStartTime = pMeeting.PlanStartTime == null ? DateTime.Now.ToString() : pMeeting.PlanStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                PlanFinishTime = pMeeting.PlanFinishTime == null ? DateTime.Now.ToString() : pMeeting.PlanFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                RealStartTime = pMeeting.RealStartTime == null ? DateTime.Now.ToString() : pMeeting.RealStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                RealFinishTime = pMeeting.RealFinishTime == null ? DateTime.Now.ToString() : pMeeting.RealFinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                MeetingAddr = pMeeting.MeetingAddr == null ? "" : pMeeting.MeetingAddr,
                Presenter = pMeeting.Presenter == null ? "" : pMeeting.Presenter,
                PresenterID = pMeeting.PresenterID == default(Guid) ? new Guid() : pMeeting.PresenterID,
                Recorder = pMeeting.Recorder == null ? "" : pMeeting.Recorder,
                RecorderID = pMeeting.RecorderID == default(Guid) ? new Guid() : pMeeting.RecorderID,
                MeetingType = pMeeting.MeetingType == null ? "" : pMeeting.MeetingType,
                MeetingContent = pMeeting.MeetingContent == null ? "" : pMeeting.MeetingContent,
                MeetingConclusion = pMeeting.MeetingConclusion == null ? "" : pMeeting.MeetingConclusion,
                OrgName = pMeeting.OrgName == null ? "" : pMeeting.OrgName,
                OrgID = pMeeting.OrgID == default(Guid) ? new Guid() : pMeeting.OrgID,
                QRcode = pMeeting.QRcode == null ? "" : pMeeting.QRcode,
                IsPublic = pMeeting.IsPublic == null ? true : pMeeting.IsPublic,
                Score = pMeeting.Score == null ? 0 : pMeeting.Score,
                RealScore = pMeeting.RealScore == null ? 0 : pMeeting.RealScore,
                EntityType = pMeeting.EntityType == default(Guid) ? new Guid() : pMeeting.EntityType,
                Status = pMeeting.Status == null ? "" : pMeeting.Status,
                IDN = pMeeting.IDN == null ? CurrentLoginUser.IDN : pMeeting.IDN,
                StartFlowFlag = pMeeting.StartFlowFlag == null ? true : pMeeting.StartFlowFlag,
                IsFlowEnd = pMeeting.IsFlowEnd == null ? true : pMeeting.IsFlowEnd,
                Sys_CreateTime = pMeeting.Sys_CreateTime == null ? DateTime.Now.ToString() : pMeeting.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = pMeeting.Sys_Creater == default(Guid) ? new Guid() : pMeeting.Sys_Creater,
                EditDate = pMeeting.EditDate == null ? DateTime.Now.ToString() : pMeeting.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId = pMeeting.EditUserId == default(Guid) ? new Guid() : pMeeting.EditUserId,
                IsTemp = pMeeting.IsTemp == null ? true : pMeeting.IsTemp,
                IsChecked = pMeeting.IsChecked == null ? true : pMeeting.IsChecked,
                IsValid = pMeeting.IsValid == null ? true : pMeeting.IsValid,
                DelFlag = pMeeting.DelFlag == null ? true : pMeeting.DelFlag,
                OrderNo = pMeeting.OrderNo == null ? 0 : pMeeting.OrderNo,
                Backup1 = pMeeting.Backup1 == null ? "" : pMeeting.Backup1,
                Backup2 = pMeeting.Backup2 == null ? "" : pMeeting.Backup2,
                Backup3 = pMeeting.Backup3 == null ? "" : pMeeting.Backup3,
                Backup4 = pMeeting.Backup4 == null ? "" : pMeeting.Backup4,
                Backup5 = pMeeting.Backup5 == null ? "" : pMeeting.Backup5,
                CompanyName = pMeeting.CompanyID.IsEmptyGuid() ? "" : _ITOrganizeBll.FindEntityByGet(pMeeting.CompanyID).OrgName,
                joinUserStr = joinUserStr,
                noJoinUserStr = noJoinUserStr,
                leaveUserStr = leaveUserStr,
                MeetingRecordImg = MeetingRecordImg
            };
            // The result goes out as raw content, not as a JsonResult, using the ToJson extension
            // on the anonymous object.
            string jsonStr = obj.ToJson();
            return Content(jsonStr);
        }
        //手机端提交会议记录
        [ValidateInput(false)]
        public ActionResult SubmitFormForMobile(string KeyValue, string MeetingContent, string MeetingContentImg)
        {
            // Mobile clients send content and image markup as separate strings, and this action
            // joins them into the stored MeetingContent.
            try
            {
                Data.PMeeting pMeeting = new PMeeting();
                //编辑
                pMeeting = _IPMeetingBll.LoadFromId(Guid.Parse(KeyValue));
                // The image part is appended after a newline and replaces the whole previous
                // content. For example, "Minutes" plus an img tag is stored as "Minutes\n"
                // followed by that tag.
                pMeeting.MeetingContent = MeetingContent + "\n" + MeetingContentImg;
                _IPMeetingBll.SaveOrUpdate(pMeeting);
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = "操作成功";
                // The success reply here is serialised with JsonHelper.ToJson, while the failure
                // path below uses jm.ToString().
                return Content(JsonHelper.ToJson(jm));
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }

        }
        /// <summary>
        /// ValidateInput(false) stops ASP.NET request validation from rejecting markup posted in
        /// the meeting text fields. It appears on this action and on the two form-save actions and
        /// the mobile-content action.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult SubmitFormForEditMeetingContent(string KeyValue, PMeeting formT)
        {
            try
            {
                //新增
                Data.PMeeting pMeeting = new PMeeting();
                string result = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A null key is treated like an empty one here, so it creates a new record instead
                // of failing in Guid.Parse.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    pMeeting = _IPMeetingBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    pMeeting.PMeetingOID = Guid.NewGuid();
                }
                // Only the theme, real start and finish times, content and conclusion are copied
                // from the form. All other fields of a loaded meeting keep their stored values.
                pMeeting.MeetingTheme = formT.MeetingTheme;
                pMeeting.RealStartTime = formT.RealStartTime;
                pMeeting.RealFinishTime = formT.RealFinishTime;
                pMeeting.MeetingContent = formT.MeetingContent;
                pMeeting.MeetingConclusion = formT.MeetingConclusion;
                _IPMeetingBll.SaveOrUpdate(pMeeting);
                // KeyValue in the reply is the entity's id, so the client learns the Guid assigned
                // to a newly created meeting.
                return Content(new { success = true, code = "1", KeyValue = pMeeting.PMeetingOID, info = "操作成功" }.ToJson());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// This is the full desktop save. It rewrites nearly every field from the form and derives
        /// names and ownership fields on the server.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PMeeting formT)
        {
            try
            {
                //新增
                Data.PMeeting pMeeting = new PMeeting();
                string result = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    pMeeting = _IPMeetingBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    pMeeting.PMeetingOID = Guid.NewGuid();
                }
                pMeeting.MeetingName = formT.MeetingName;
                pMeeting.MeetingTheme = formT.MeetingTheme;
                pMeeting.PlanStartTime = formT.PlanStartTime;
                pMeeting.PlanFinishTime = formT.PlanFinishTime;
                pMeeting.RealStartTime = formT.RealStartTime;
                pMeeting.RealFinishTime = formT.RealFinishTime;
                pMeeting.MeetingAddr = formT.MeetingAddr;
                pMeeting.PresenterID = formT.PresenterID;
                // The presenter's display name is re-read from the user service whenever
                // PresenterID is set, so a stale name sent by the client is ignored. An empty Guid
                // clears the name.
                pMeeting.Presenter = formT.PresenterID == new Guid() ? "" : _ITUserBll.FindEntityByGet(formT.PresenterID).UserName;
                // The recorder is always the user making this request, not any value in the form,
                // so editing a meeting makes the editor its recorder.
                pMeeting.RecorderID = CurrentUserId;
                pMeeting.Recorder = CurrentUserId == new Guid() ? "" : _ITUserBll.FindEntityByGet(CurrentUserId).UserName;
                pMeeting.MeetingType = formT.MeetingType;
                pMeeting.MeetingContent = formT.MeetingContent;
                pMeeting.MeetingConclusion = formT.MeetingConclusion;
                // OrgName is resolved from OrgID in the same way, which keeps the stored name in
                // step with the id.
                pMeeting.OrgName = formT.OrgID == new Guid() ? "" : _ITOrganizeBll.FindEntityByGet(formT.OrgID).OrgName;
                pMeeting.OrgID = formT.OrgID;//参会对象
                pMeeting.IsPublic = formT.IsPublic;
                // Company and IDN come from the logged-in user on every save, so they follow
                // whoever last edited the record.
                pMeeting.CompanyID = CurrentLoginUser.CompanyID;
                pMeeting.Score = formT.Score;
                pMeeting.RealScore = formT.RealScore;
                pMeeting.EntityType = formT.EntityType;
                pMeeting.Status = formT.Status;
                pMeeting.IDN = CurrentLoginUser.IDN;
                // Both flow flags are reset to false on every save, including edits of an existing
                // meeting.
                pMeeting.StartFlowFlag = false;
                pMeeting.IsFlowEnd = false;
                // Creation time and creator are written only for new records, so edits keep the
                // original values.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    pMeeting.Sys_CreateTime = DateTime.Now;
                    pMeeting.Sys_Creater = CurrentUserId;
                }
                // This second assignment overrides the earlier one, so IsPublic is saved as the
                // form value or as true when the form leaves it null.
                pMeeting.IsPublic = formT.IsPublic ?? true;
                // IsTemp, IsChecked and IsValid are forced to fixed values on every save, whatever
                // the form sends.
                pMeeting.IsTemp = false;
                pMeeting.IsChecked = false;
                pMeeting.IsValid = true;
                pMeeting.DelFlag = formT.DelFlag;
                pMeeting.OrderNo = formT.OrderNo;
                pMeeting.Backup1 = formT.Backup1;
                pMeeting.Backup2 = formT.Backup2;
                pMeeting.Backup3 = formT.Backup3;
                pMeeting.Backup4 = formT.Backup4;
                pMeeting.Backup5 = formT.Backup5;
                _IPMeetingBll.SaveOrUpdate(pMeeting);
                return Content(new { success = true, code = "1", KeyValue = pMeeting.PMeetingOID, info = "操作成功" }.ToJson());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// This mirrors SubmitForm step for step, except that the recorder comes from the posted
        /// RecorderID instead of the current user. Despite its name it also edits when KeyValue is
        /// given.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitNewMeetingFromMobile(string KeyValue, PMeeting formT)
        {
            try
            {
                //新增
                Data.PMeeting pMeeting = new PMeeting();
                string result = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    pMeeting = _IPMeetingBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    pMeeting.PMeetingOID = Guid.NewGuid();
                }
                pMeeting.MeetingName = formT.MeetingName;
                pMeeting.MeetingTheme = formT.MeetingTheme;
                pMeeting.PlanStartTime = formT.PlanStartTime;
                pMeeting.PlanFinishTime = formT.PlanFinishTime;
                pMeeting.RealStartTime = formT.RealStartTime;
                pMeeting.RealFinishTime = formT.RealFinishTime;
                pMeeting.MeetingAddr = formT.MeetingAddr;
                pMeeting.PresenterID = formT.PresenterID;
                pMeeting.Presenter = formT.PresenterID == new Guid() ? "" : _ITUserBll.FindEntityByGet(formT.PresenterID).UserName;
                pMeeting.RecorderID = formT.RecorderID;
                // An empty RecorderID stores an empty recorder name, and no fallback to the
                // current user is applied.
                pMeeting.Recorder = formT.RecorderID == new Guid() ? "" : _ITUserBll.FindEntityByGet(formT.RecorderID).UserName;
                pMeeting.MeetingType = formT.MeetingType;
                pMeeting.MeetingContent = formT.MeetingContent;
                pMeeting.MeetingConclusion = formT.MeetingConclusion;
                pMeeting.OrgName = formT.OrgID == new Guid() ? "" : _ITOrganizeBll.FindEntityByGet(formT.OrgID).OrgName;
                pMeeting.OrgID = formT.OrgID;//参会对象
                pMeeting.IsPublic = formT.IsPublic;
                pMeeting.CompanyID = CurrentLoginUser.CompanyID;
                pMeeting.Score = formT.Score;
                pMeeting.RealScore = formT.RealScore;
                pMeeting.EntityType = formT.EntityType;
                pMeeting.Status = formT.Status;
                pMeeting.IDN = CurrentLoginUser.IDN;
                pMeeting.StartFlowFlag = false;
                pMeeting.IsFlowEnd = false;
                if (string.IsNullOrEmpty(KeyValue))
                {
                    pMeeting.Sys_CreateTime = DateTime.Now;
                    pMeeting.Sys_Creater = CurrentUserId;
                }
                // As in SubmitForm, this later assignment decides the stored IsPublic value,
                // defaulting to true.
                pMeeting.IsPublic = formT.IsPublic ?? true;
                pMeeting.IsTemp = false;
                pMeeting.IsChecked = false;
                pMeeting.IsValid = true;
                pMeeting.DelFlag = formT.DelFlag;
                pMeeting.OrderNo = formT.OrderNo;
                pMeeting.Backup1 = formT.Backup1;
                pMeeting.Backup2 = formT.Backup2;
                pMeeting.Backup3 = formT.Backup3;
                pMeeting.Backup4 = formT.Backup4;
                pMeeting.Backup5 = formT.Backup5;
                _IPMeetingBll.SaveOrUpdate(pMeeting);
                return Content(new { success = true, code = "1", KeyValue = pMeeting.PMeetingOID, info = "操作成功" }.ToJson());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// KeyValues is a comma-separated id list. Empty entries are skipped, so "a,,b," processes
        /// only "a" and "b". A null list throws inside the try and yields a "-1" reply.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool delResult = true;
                string result = "删除失败。";
                string[] ArrKeyValue = KeyValues.Split(',');
                // The first pass removes child records for every id before any meeting is deleted,
                // so no issue or feedback row is left pointing at a removed meeting.
                foreach (string item in ArrKeyValue)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        //删除相关议题
                        IList<PMeetingIssue> pMeetingIssue = new List<PMeetingIssue>();
                        JqGridParam jqgridparam = new JqGridParam();
                        // Issues are found by the meeting id given as a foreign key, and each one
                        // is deleted on its own.
                        pMeetingIssue = _IPMeetingIssueBll.FindListByForeignKeys(ref jqgridparam, item);
                        foreach (PMeetingIssue it in pMeetingIssue)
                        {
                            _IPMeetingIssueBll.Delete(it);
                        }
                        //相关反馈也删掉
                        IList<PFeedback> pFeedbacks = new List<PFeedback>();
                        // Feedback rows are matched where the property named by
                        // PFeedback.PropertyNameEntity equals the id. The three parallel arrays
                        // give the property, the value and the operator for the query. The sort
                        // order does not change which rows are deleted.
                        string[] PFeedbacksame = new string[1] { PFeedback.PropertyNameEntity };
                        string[] PFeedbackword = new string[1] { item };
                        string[] PFeedbacklogic = new string[1] { "=" };
                        pFeedbacks = _IPFeedbackBll.FindListByPropertyHql(PFeedbacksame, PFeedbackword, PFeedbacklogic, "Sys_CreateTime desc");
                        foreach (PFeedback i in pFeedbacks)
                        {
                            _IPFeedbackBll.Delete(i);
                        }
                    }
                }

                //删除会议
                if (delResult)
                {
                    // Meeting ids are parsed only in this second pass, so a malformed id fails
                    // here after its child lookups have already run with the raw string.
                    foreach (string tr in ArrKeyValue)
                    {
                        if (!string.IsNullOrEmpty(tr))
                        {
                            _IPMeetingBll.Delete(Guid.Parse(tr));
                        }
                    }
                    // The reply reports success only after every listed meeting has been deleted
                    // without an exception.
                    result = "删除成功。";
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = result;
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// An empty key is answered with success and nothing is changed. Otherwise the meeting is
        /// loaded, its IsPublic flag is set, and it is saved.
        /// </summary>
        public ActionResult SetIsPublic(string KeyValue, bool IsPublic)
        {
            try
            {
                if (!KeyValue.IsNullOrEmpty())
                {
                    Data.PMeeting pMeeting = new PMeeting();
                    pMeeting = _IPMeetingBll.FindEntityByGet(Guid.Parse(KeyValue));
                    pMeeting.IsPublic = IsPublic;
                    _IPMeetingBll.SaveOrUpdate(pMeeting);
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = "操作成功";
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }
        /// <summary>
        /// This works the same way as SetIsPublic but writes the IsReport flag. An empty key is
        /// again answered with success and no change.
        /// </summary>
        public ActionResult SetIsReport(string KeyValue, bool IsReport)
        {
            try
            {
                if (!KeyValue.IsNullOrEmpty())
                {
                    Data.PMeeting pMeeting = new PMeeting();
                    pMeeting = _IPMeetingBll.FindEntityByGet(Guid.Parse(KeyValue));
                    pMeeting.IsReport = IsReport;
                    _IPMeetingBll.SaveOrUpdate(pMeeting);
                }
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = "操作成功";
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        /// <summary>
        /// The code stored here leads to the check-in validation page rather than the record table
        /// used by the print view. It is persisted in the meeting's QRcode field.
        /// </summary>
        public ActionResult GenQRCodeImage(string KeyValue)
        {
            try
            {
                if (!KeyValue.IsNullOrEmpty())
                {
                    Data.PMeeting pMeeting = new PMeeting();
                    pMeeting = _IPMeetingBll.FindEntityByGet(Guid.Parse(KeyValue));
                    //生成二维码位图生成路径（扫描二维码后进入会议签到验证页面）

                    string genQRCodeUrl = "";
                    // The meeting id in the link comes from the loaded entity, not from KeyValue.
                    // DomainName is sent as an empty query parameter.
                    genQRCodeUrl = _redirect + "PartyPlatform/PMeeting/ValidateCheckInMeeting?MeetingID=" + pMeeting.PMeetingOID + "&DomainName=";
                    QRCodeImage qrcode = new QRCodeImage();
                    string genStatus = qrcode.genQRCodeImage(genQRCodeUrl, KeyValue);
                    // A non-empty generator result is treated as success. It is saved on the
                    // meeting and echoed back as KeyValue in the reply.
                    if (!string.IsNullOrEmpty(genStatus))
                    {
                        pMeeting.QRcode = genStatus;
                        _IPMeetingBll.SaveOrUpdate(pMeeting);
                        return Content(new { success = true, code = "1", msg = "生成二维码成功", KeyValue = genStatus }.ToJson());
                    }
                    else
                    {
                        JsonMessage jm = new JsonMessage();
                        jm.Success = false;
                        // Code "0" marks a generation that returned nothing, or a missing key, as
                        // distinct from the "-1" used when an exception is caught.
                        jm.Code = "0";
                        jm.Message = "生成二维码失败，请检查参数";
                        return Content(jm.ToString()); ;
                    }
                }
                else {
                    // Without a key no lookup or generation is tried, and the reply is the same
                    // code "0" failure as an empty generator result.
                    JsonMessage jm = new JsonMessage();
                    jm.Success = false;
                    jm.Code = "0";
                    jm.Message = "生成二维码失败，请检查参数";
                    return Content(jm.ToString()); ;
                }
                
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "生成二维码失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

    }
}
