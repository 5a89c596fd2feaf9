/*
 * Serves JSON for per-person attendance records tied to a meeting: paged grid lists, dropdown
 * options, a printable sign-in summary with a QR code, loading, saving and deleting one record,
 * replacing a meeting's attendee list, and leave requests. Every action returns a serialized
 * string through Content, built by JsonHelper or by JsonMessage.ToString, rather than a
 * JsonResult. Record reads and writes go through _IPFeedbackBll, and user, meeting and
 * organization lookups go through the other BLL references. QueryAttendee is the shared filter on
 * EntityType and Entity; the print, name-list and attendee-replacement actions all use it.
 * Attendance state lives in IsLeave, IsJoined and IsLate, and EntityJsonForPrint fixes the order
 * in which they are read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using Newtonsoft.Json;
using System.Configuration;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Keys arrive as strings and are parsed with Guid.Parse or new Guid, so a malformed key throws
    /// FormatException. Actions with a try/catch turn that into a Code "-1" JsonMessage; EntityJson
    /// and EntityJsonForPrint have no catch, so the exception leaves the action.
    /// </summary>
    public class PFeedbackController : PublicController
    {
        #region 属性
       
        
        /// <summary>
        /// These are public and settable, and every action dereferences them without a null check,
        /// so all three must be assigned before a request reaches this controller.
        /// </summary>
        public IPFeedbackBll _IPFeedbackBll { get; set; }
        /// <summary>
        /// Used for meeting lookups in the print summary and in the leave check.
        /// </summary>
        public IPMeetingBll _IPMeetingBll { get; set; }
        /// <summary>
        /// Only used to resolve the company name in the print summary.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        // GET: PartyPlatform/PFeedback
        #endregion


        #region Grid
        /// <summary>
        /// 根据分页、查询条件查询
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pFeedbackOID)
        {
            // The fetch passes jqgridparam by ref, and total, page and records are read from it
            // only afterwards, so the paging figures come back through that parameter. Because the
            // query below is a deferred projection, costtime is taken before the rows are
            // enumerated during serialization. It therefore covers the fetch but not the per-row
            // creator-name lookups.
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();
            //获取数据
            IList<PFeedback> list = _IPFeedbackBll.FindListByForeignKeys(ref jqgridparam, keywords);
            //数据转换成Grid要求的格式，要求返回id，json
            var query = from entity in list
                        select new
                        {
                            // Each row with a non-empty creator Guid costs one user lookup; an
                            // empty Guid yields "" and skips the lookup. Timestamps use an
                            // invariant 24-hour pattern, so 3:07:09 PM renders its time part as
                            // 15:07:09, and a null timestamp becomes "".
                            Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PFeedbackOID = entity.PFeedbackOID,
                            EntityType = entity.EntityType,
                            Entity = entity.Entity,
                            UserName = entity.UserName,
                            UserID = entity.UserID,
                            DomainName = entity.DomainName,
                            OrgName = entity.OrgName,
                            OrgID = entity.OrgID,
                            IsJoined = entity.IsJoined,
                            IsLate = entity.IsLate,
                            IsLeave = entity.IsLeave,
                            LeaveReason = entity.LeaveReason,
                            CheckInTime = entity.CheckInTime == null ? "" : entity.CheckInTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Score = entity.Score,
                            RealScore = entity.RealScore,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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

            // The rows carry the projected records, while total, page and records echo the paging
            // state that the fetch left in jqgridparam.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),                
                rows = query
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 当前登录人待评议
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="pFeedbackOID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pFeedbackOID)
        {
            // Uses the same timing and ref-paging pattern as ListJsonForGrid, but reads its
            // records from FindSelfUnstartInfo. The row shape is identical, so one set of grid
            // columns fits both actions.
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();
            //获取数据
            IList<PFeedback> list = _IPFeedbackBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            //数据转换成Grid要求的格式，要求返回id，json
            var query = from entity in list
                        select new
                        {
                            Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PFeedbackOID = entity.PFeedbackOID,
                            EntityType = entity.EntityType,
                            Entity = entity.Entity,
                            UserName = entity.UserName,
                            UserID = entity.UserID,
                            DomainName = entity.DomainName,
                            OrgName = entity.OrgName,
                            OrgID = entity.OrgID,
                            IsJoined = entity.IsJoined,
                            IsLate = entity.IsLate,
                            IsLeave = entity.IsLeave,
                            LeaveReason = entity.LeaveReason,
                            CheckInTime = entity.CheckInTime == null ? "" : entity.CheckInTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Score = entity.Score,
                            RealScore = entity.RealScore,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = query
            };

            return Content(JsonHelper.ToJson(JsonData));
        }


        #endregion

        #region 下拉数据绑定
        /// <summary>
        /// 根据查询条件查询出
        /// If PFeedbackOID 为空，返回所有数据
        /// If PFeedbackOID 不为空 返回详细数据
        /// </summary>
        /// <returns>返回id,text的Dictionary集合</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PFeedbackOID)
        {
            
            // This empty list is replaced on both branches below.
            IList<PFeedback> list = new List<PFeedback>();
            // Null and "" both take the paged-search branch; any other value, even whitespace,
            // goes to FindListById unchanged.
            if (PFeedbackOID != null && PFeedbackOID != "")
                list = _IPFeedbackBll.FindListById(PFeedbackOID);
            else
                list = _IPFeedbackBll.FindListByForeignKeys(ref jqgridparam, keywords); //获取数据
            // Each option uses the record id as both id and value, and the EntityType Guid as both
            // text and desc, so the visible label is an identifier rather than a name.
            var query = from entity in list
                            select new
                            {
                                id = entity.PFeedbackOID,
                                text = entity.EntityType,
                                value = entity.PFeedbackOID,
                                desc = entity.EntityType
                            };

            // Serializes the bare option array with no paging fields, unlike the grid actions.
            return Content(JsonHelper.ToJson(query));
        }
        #endregion


        #region 导出
        /// <summary>
        /// 返回简要表
        /// </summary>
        /// <param name="EntityType"></param>
        /// <param name="Entity"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public ActionResult EntityJsonForPrint(string EntityType,string Entity, string Type)
        {
            // With an empty Entity the meeting stays a blank PMeeting. A non-empty Entity must
            // parse as a Guid, because this action has no catch.
            PMeeting item = new PMeeting();
            if (!string.IsNullOrEmpty(Entity))
            {
                item = _IPMeetingBll.FindEntityByGet(Guid.Parse(Entity));
            }
            IList<PFeedback> list = new List<PFeedback>();
            // QueryAttendee returns an empty list for an empty Entity and swallows query errors,
            // so the table can come out empty without this action failing here.
            list = QueryAttendee(EntityType, Entity);

            // One row per attendee: column 0 holds the user name, column 1 the organization name
            // and column 2 the status label.
            string[,] sourceData = new string[list.Count, 3];
            // The counter names do not match what they count: aCount counts leave, joinedCount
            // counts absences, leaveCount counts normal sign-ins and lateCount counts late
            // arrivals. The output keys below follow what is counted, not the variable names.
            int aCount = 0;
            int leaveCount = 0;
            int lateCount = 0;
            int joinedCount = 0;
            for (int i = 0; i < list.Count; i++)
            {
                
                sourceData[i, 0] =list[i].UserName;
                sourceData[i, 1] = list[i].OrgName;

                // Statuses are tested in a fixed order: leave first, then not joined (false or
                // null) as absent, then late, and anything else is normal. For example, IsLeave
                // true with IsJoined true counts as leave, and IsLeave null with IsJoined null
                // counts as absent. IsJoined true with IsLate true counts as late, and IsJoined
                // true with IsLate false or null counts as normal.
                if (list[i].IsLeave == true)
                {
                    sourceData[i, 2] = "请假";
                    aCount++;
                }
                else
                {
                    if (list[i].IsJoined == false || list[i].IsJoined == null)
                    {
                        sourceData[i, 2] = "缺席";
                        joinedCount++;
                    }
                    else
                    {
                        if (list[i].IsLate == true)
                        {
                            sourceData[i, 2] = "迟到出席";
                            lateCount++;
                        }
                        else
                        {
                            sourceData[i, 2] = "正常签到";
                            leaveCount++;
                        }
                    }
                }

            }

            // With one attendee in each status this reads 正常签到 ：1人； 迟到：1人； 缺席：1人；请假:1人. The leave
            // total appears only in this text, not as a separate field.
            string t = "正常签到 ："+ leaveCount + "人； 迟到：" + lateCount + "人； 缺席："+ joinedCount + "人；请假:"+ aCount + "人";

            // Stays empty when the QR helper returns null or an empty string.
            string codeUrl="";

            //添加二维码生成
            string url = "";
            // The QR code points to the sign-in page for this meeting. _redirect is prefixed with
            // no separator, so the configured value must end with a slash; a missing setting
            // leaves the URL starting at PartyPlatform/.
            url = _redirect + "PartyPlatform/PMeeting/SignInTable?KeyValue=" + Entity;
            QRCodeImage qrcode = new QRCodeImage();
            // Entity is passed alongside the URL, and a non-empty return value is sent as CodeUrl
            // without change.
            string sQRCode = qrcode.genQRCodeImage(url, Entity);
            if (!string.IsNullOrEmpty(sQRCode))
            {
                codeUrl = sQRCode;
            }

            // PlanStartTime.Value requires the meeting to have a planned start time, and "f"
            // formats it in the current culture as a full date with a short time. CompanyName
            // needs one more organization lookup by the meeting's CompanyID. NormalCount,
            // AnormalCount and NoCount carry the normal, late and absent totals.
            var JsonData = new
            {
                OrgName = item.OrgName,
                StartTime = item.PlanStartTime.Value.ToString("f"),
                MeetingName = item.MeetingName,
                Table = sourceData,
                NormalCount = leaveCount,
                AnormalCount = lateCount,
                NoCount = joinedCount,
                Count = t.ToString(),
                CodeUrl = codeUrl,
                CompanyName = _ITOrganizeBll.FindEntityByGet(item.CompanyID).OrgName
            };
            var temp = JsonHelper.ToJson(JsonData);
            return Content(temp);

        }
        #endregion

        #region 表单操作
        /// <summary>
        /// 根据主键返回PFeedback类型对象的Json格式数据
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns>返回PFeedback类型对象的Json（id,value,text）格式数据</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {

            PFeedback item = null;
            // An empty KeyValue yields a blank PFeedback, so the form receives default values. A
            // non-empty KeyValue must parse as a Guid, because this action has no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                item = _IPFeedbackBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // For a blank record, nullable flags become true, Score, RealScore and OrderNo
                // become 0, strings become "", and IDN falls back to the logged-in user's IDN. A
                // missing id is replaced by a fresh Guid on each call, and that Guid is never
                // stored; SubmitForm generates its own for a new record. Null timestamps use
                // DateTime.Now.ToString() in the current culture, while stored ones use the
                // invariant yyyy-MM-dd HH:mm:ss pattern, so the two formats can differ.
                item = new PFeedback();
            }
            //把PFeedback转换为JSON格式
            var JsonData = new
            {
                Sys_CreaterName = item.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(item.Sys_Creater).UserName : "",
                PFeedbackOID = item.PFeedbackOID == Guid.Empty ? Guid.NewGuid() : item.PFeedbackOID,

                EntityType = item.EntityType == Guid.Empty ? Guid.Empty : item.EntityType,
                Entity = item.Entity == Guid.Empty ? Guid.Empty : item.Entity,
                UserName = item.UserName == null ? "" : item.UserName,
                UserID = item.UserID == Guid.Empty ? Guid.Empty : item.UserID,
                DomainName = item.DomainName == null ? "" : item.DomainName,
                OrgName = item.OrgName == null ? "" : item.OrgName,
                OrgID = item.OrgID == Guid.Empty ? Guid.Empty : item.OrgID,
                IsJoined = item.IsJoined == null ? true : item.IsJoined,
                IsLate = item.IsLate == null ? true : item.IsLate,
                IsLeave = item.IsLeave == null ? true : item.IsLeave,
                LeaveReason = item.LeaveReason == null ? "" : item.LeaveReason,
                CheckInTime = item.CheckInTime == null ? DateTime.Now.ToString() : item.CheckInTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Score = item.Score == null ? 0 : item.Score,
                RealScore = item.RealScore == null ? 0 : item.RealScore,
                Status = item.Status == null ? "" : item.Status,
                IDN = item.IDN == null ? CurrentLoginUser.IDN : item.IDN,
                StartFlowFlag = item.StartFlowFlag == null ? true : item.StartFlowFlag,
                IsFlowEnd = item.IsFlowEnd == null ? true : item.IsFlowEnd,
                Sys_CreateTime = item.Sys_CreateTime == null ? DateTime.Now.ToString() : item.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = item.Sys_Creater == Guid.Empty ? Guid.Empty : item.Sys_Creater,
                EditDate = item.EditDate == null ? DateTime.Now.ToString() : item.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId = item.EditUserId == Guid.Empty ? Guid.Empty : item.EditUserId,
                IsTemp = item.IsTemp == null ? true : item.IsTemp,
                IsChecked = item.IsChecked == null ? true : item.IsChecked,
                IsValid = item.IsValid == null ? true : item.IsValid,
                DelFlag = item.DelFlag == null ? true : item.DelFlag,
                OrderNo = item.OrderNo == null ? 0 : item.OrderNo,
                Backup1 = item.Backup1 == null ? "" : item.Backup1,
                Backup2 = item.Backup2 == null ? "" : item.Backup2,
                Backup3 = item.Backup3 == null ? "" : item.Backup3,
                Backup4 = item.Backup4 == null ? "" : item.Backup4,
                Backup5 = item.Backup5 == null ? "" : item.Backup5

            };
            string Json = JsonHelper.ToJson(JsonData);
            return Content(Json);

        }
        /// <summary>
        /// 根据传进来的ID存在与否创建或更新PFeedback实体，成功返回 1,失败返回 0
        /// 这个方法只供更新或新增使用
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">实体</param>
        /// <returns>Json成功 或 失败</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PFeedback formT)
        {
            // Any exception, including a malformed KeyValue or a failing save, is returned as Code
            // "-1" with the exception message appended.
            try
            {
                PFeedback item = new PFeedback();
                string messageContext = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A non-empty KeyValue edits the loaded record. Otherwise a new record is given a
                // fresh id here, unrelated to any id that EntityJson displayed.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    item = _IPFeedbackBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    item.PFeedbackOID = Guid.NewGuid();

                }


                #region 获取实体的值

                // Only the fields assigned below come from the posted form. IsTemp, IsChecked,
                // IsValid, DelFlag and OrderNo keep their loaded values on an edit, or the new
                // object's values on a create, whatever the form sends.
                item.EntityType = formT.EntityType;
                item.Entity = formT.Entity;
                item.UserName = formT.UserName;
                item.UserID = formT.UserID;
                item.DomainName = formT.DomainName;
                item.OrgName = formT.OrgName;
                item.OrgID = formT.OrgID;
                item.IsJoined = formT.IsJoined;
                item.IsLate = formT.IsLate;
                item.IsLeave = formT.IsLeave;
                item.LeaveReason = formT.LeaveReason;
                item.CheckInTime = formT.CheckInTime;
                item.Score = formT.Score;
                item.RealScore = formT.RealScore;
                item.Status = formT.Status;
                // IDN always comes from the logged-in user, never from the form.
                item.IDN = CurrentLoginUser.IDN;
                // Both flow flags are reset to false on every save, including edits of existing
                // records.
                item.StartFlowFlag = false;
                item.IsFlowEnd = false;
                // A create stamps the creator and creation time; an edit stamps the editor and
                // edit time and leaves the original creator unchanged.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    item.Sys_CreateTime = DateTime.Now;
                    item.Sys_Creater = CurrentUserId;
                }
                else
                {
                    item.EditDate = DateTime.Now;
                    item.EditUserId = CurrentUserId;
                }
                item.Backup1 = formT.Backup1;
                item.Backup2 = formT.Backup2;
                item.Backup3 = formT.Backup3;
                item.Backup4 = formT.Backup4;
                item.Backup5 = formT.Backup5;
                #endregion


                // SaveOrUpdate handles both the new-record and the edit case.
                _IPFeedbackBll.SaveOrUpdate(item);
                JsonMessage res = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = messageContext
                };



                return Content(res.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage res = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(res.ToString());
            }

        }
        /// <summary>
        /// 根据传过来的主键删除PFeedback实体
        /// 成功返回 1,失败返回 0
        /// </summary>
        /// <param name="KeyValues">主键</param>
        /// <returns>Json成功 或失败</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // A null KeyValues throws at Split and is reported through the catch.
            try
            {
                bool flag = true;
                string messageContext = "删除失败。";
                // KeyValues is comma-separated, so "a,b" deletes two records in order.
                string[] keyArray = KeyValues.Split(',');
                foreach (var k in keyArray)
                {
                    messageContext = "有被引用的地方，不能删除。";
                }
                if (flag)
                {
                    foreach (var key in keyArray)
                    {
                        // Each key must parse as a Guid. A bad key, such as the empty one left by
                        // a trailing comma, or a failed delete jumps to the catch after the
                        // earlier keys have already been deleted.
                        _IPFeedbackBll.Delete(Guid.Parse(key));
                    }
                    messageContext = "删除成功。";
                }


                JsonMessage res = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = messageContext
                };


                return Content(res.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage res = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(res.ToString());
            }
        }
        #endregion

        #region 自定义方法

        #region 签到
        /// <summary>
        /// 获取签到人员列表
        /// </summary>
        /// <param name="EntityType"></param>
        /// <param name="Entity"></param>
        /// <returns></returns>
        public IList<PFeedback> QueryAttendee(string EntityType, string Entity)
        {
            // Returns the records whose EntityType and Entity both equal the given strings.
            IList <PFeedback> pfeedbacks = new List<PFeedback>();
            // A default JqGridParam is passed by ref; how it limits the result is decided by
            // FindListByPropertyHql.
            JqGridParam jqgridparam = new JqGridParam();
            try
            {
                // An empty Entity skips the query entirely, even when EntityType is set.
                if(!string.IsNullOrEmpty(Entity))
                {
                    // The three arrays are parallel: index 0 pairs EntityType with "=", and index
                    // 1 pairs Entity with "=".
                    string[] PropertyNames = { PFeedback.PropertyNameEntityType, PFeedback.PropertyNameEntity };
                    string[] Values = { EntityType, Entity };
                    string[] Compares = { "=", "=" };
                    pfeedbacks= _IPFeedbackBll.FindListByPropertyHql(ref jqgridparam, PropertyNames, Values, Compares);
                }
                return pfeedbacks;
            }
            catch (Exception)
            {
                // Errors are swallowed, so a caller cannot tell a failed query from a meeting with
                // no attendees.
                return  pfeedbacks;
            }
        }

        /// <summary>
        /// Lists the records for one Entity whose IsJoined matches "1". Unlike QueryAttendee, it
        /// does not filter on EntityType, has no empty-Entity guard and has no catch.
        /// </summary>
        public ActionResult QueryAttendeeLocation(string Entity)
        {
            IList<PFeedback> pfeedbacks = new List<PFeedback>();
            string[] PropertyNames = { PFeedback.PropertyNameEntity, PFeedback.PropertyNameIsJoined };
            string[] Values = { Entity, "1" };
            string[] Compares = { "=", "=" };
            JqGridParam jqgridparam = new JqGridParam();
            pfeedbacks = _IPFeedbackBll.FindListByPropertyHql(ref jqgridparam, PropertyNames, Values, Compares);
            // The row shape matches the grid actions, plus LatLon, Address and AddName.
            var query = from entity in pfeedbacks
                        select new
                        {
                            Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            PFeedbackOID = entity.PFeedbackOID,
                            EntityType = entity.EntityType,
                            Entity = entity.Entity,
                            UserName = entity.UserName,
                            UserID = entity.UserID,
                            DomainName = entity.DomainName,
                            OrgName = entity.OrgName,
                            OrgID = entity.OrgID,
                            IsJoined = entity.IsJoined,
                            IsLate = entity.IsLate,
                            IsLeave = entity.IsLeave,
                            LeaveReason = entity.LeaveReason,
                            CheckInTime = entity.CheckInTime == null ? "" : entity.CheckInTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            LatLon = entity.LatLon,
                            Address = entity.Address,
                            AddName = entity.AddName,
                            Score = entity.Score,
                            RealScore = entity.RealScore,
                            Status = entity.Status,
                            IDN = entity.IDN,
                            StartFlowFlag = entity.StartFlowFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                            Sys_Creater = entity.Sys_Creater,
                            EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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

            // Only rows are returned, with no paging or timing fields.
            var JsonData = new
            {                
                rows = query
            };
            return Content(JsonHelper.ToJson(JsonData));

        }

        /// <summary>
        /// 根据条件查出人员
        /// </summary>
        /// <param name="EntityType"></param>
        /// <param name="Entity"></param>
        /// <returns></returns>
        public ActionResult GetAddendeeNameAndID(string EntityType, string Entity)
        {
            IList<PFeedback> pfeedbacks = new List<PFeedback>();
            pfeedbacks = QueryAttendee(EntityType, Entity);
            string attName = "";
            string attID = "";
            // Names and ids are joined with commas, so rows for users A and B give "A,B" and their
            // two Guids joined the same way. The Count check stops the trim from running on an
            // empty string, where a length of 0 minus 1 would make Substring throw; with no rows
            // both values stay "".
            if (pfeedbacks.Count > 0)
            {
                foreach (PFeedback p in pfeedbacks)
                {
                    attName = attName + p.UserName + ",";
                    attID = attID + p.UserID.ToString() + ",";
                }
                // Drops the trailing comma left by the loop.
                attName = attName.Substring(0, attName.Length - 1);
                attID = attID.Substring(0, attID.Length - 1);
            }
            var JsonData = new
            {
                AttName = attName,
                AttID = attID
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Replaces the attendee set of one Entity with the users whose ids are listed,
        /// comma-separated, in AttendeeList.
        /// </summary>
        public ActionResult CreateAttendeeList(string EntityType, string Entity, string AttendeeList)
        {
            try
            {                
                // All three arguments must be non-empty; otherwise nothing is deleted and Code
                // "-1" is returned.
                if(!string.IsNullOrEmpty(EntityType) && !string.IsNullOrEmpty(Entity) && !string.IsNullOrEmpty(AttendeeList))
                {

                    //先删除所有的人
                    IList<PFeedback> pfeedbacks = new List<PFeedback>();
                    // Existing rows are deleted before new ones are written, so any sign-in,
                    // lateness or leave recorded on them is discarded, and running again with the
                    // same list gives fresh rows.
                    pfeedbacks = QueryAttendee(EntityType, Entity);
                    if (pfeedbacks.Count > 0)
                    {
                        foreach (PFeedback p in pfeedbacks)
                        {
                            _IPFeedbackBll.Delete(p);
                        }
                    }

                    //再新做相关操作
                    string[] attendees = AttendeeList.Split(',');                  
                    // Each item must parse as a Guid, so "a,,b" or a trailing comma throws into
                    // the catch. A repeated id produces two rows, because each row gets its own
                    // new id.
                    foreach(string i in attendees)
                    {
                        TUser user = new TUser();
                        // User details are copied into the record at this moment: DeptID becomes
                        // OrgID and DeptName becomes OrgName, so later user changes do not reach
                        // existing rows.
                        user = _ITUserBll.FindEntityByGet(Guid.Parse(i));
                        PFeedback pfeedback = new PFeedback();

                        pfeedback.PFeedbackOID = Guid.NewGuid();
                        pfeedback.EntityType = Guid.Parse(EntityType);
                        pfeedback.Entity = Guid.Parse(Entity);
                        pfeedback.UserName = user.UserName;
                        pfeedback.UserID = user.TUserOID;
                        pfeedback.DomainName = user.DomainName;
                        pfeedback.OrgID = user.DeptID;
                        pfeedback.OrgName = user.DeptName;
                        pfeedback.IDN = user.IDN;

                        pfeedback.Sys_Creater = CurrentUserId;
                        pfeedback.Sys_CreateTime = DateTime.Now;
                        // Attendance flags are not assigned here; only IsTemp and IsValid are set
                        // on the new row.
                        pfeedback.IsTemp = false;
                        pfeedback.IsValid = true;

                        _IPFeedbackBll.SaveOrUpdate(pfeedback);

                    }

                    // Completion returns Code "1" while Success stays false, so the outcome is
                    // carried by Code.
                    JsonMessage res = new JsonMessage
                    {
                        Success = false,
                        Code = "1",
                        Message = "参会人保存完成"
                    };
                    return Content(res.ToString());

                }
                else
                {
                    JsonMessage res = new JsonMessage
                    {
                        Success = false,
                        Code = "-1",
                        Message = "参会人保存失败，参数有误"
                    };
                    return Content(res.ToString());
                }
            }
            catch(Exception ex)
            {
                JsonMessage res = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败" + ex.Message
                };
                return Content(res.ToString());
            }
        }

        #endregion

        #region 请假

        /// <summary>
        /// Reports whether the logged-in user may ask for leave from meeting Entity. It tests in
        /// order: the user is on the attendee list, is not already on leave, has not already
        /// joined, and the meeting has not started. The first failing test decides the message.
        /// </summary>
        public ActionResult CanAskForLeave(string Entity)
        {
            try
            {
                IList<PFeedback> pfeedbacks = new List<PFeedback>();
                PMeeting pmeeting = new PMeeting();

                if (!string.IsNullOrEmpty(Entity))
                {
                    // Loads the meeting first; a malformed Entity goes to the catch.
                    pmeeting = _IPMeetingBll.FindEntityByGet(Guid.Parse(Entity));

                    #region 判断能否请假

                    string[] propertyNames = { PFeedback.PropertyNameUserID, PFeedback.PropertyNameEntity };
                    string[] values = { CurrentUserId.ToString(), Entity};
                    string[] compares = { "=", "=" };

                    // Results are sorted by Sys_CreateTime descending, so index 0 is this user's
                    // newest record for the meeting and is the only one tested.
                    pfeedbacks = _IPFeedbackBll.FindListByPropertyHql(propertyNames, values, compares, "  Sys_CreateTime desc");

                    //是否参会人员列表
                    if(pfeedbacks.Count()<1)
                    {
                        JsonMessage res2 = new JsonMessage
                        {
                            Success = false,
                            Code = "-1",
                            Message = "您不在参会人员列表中！"
                        };
                        return Content(res2.ToString());
                        
                    }

                    // Leave is tested before joined, so a record with both flags set returns the
                    // already-on-leave message.
                    if (pfeedbacks[0].IsLeave == true)
                    {
                        JsonMessage res2 = new JsonMessage
                        {
                            Success = false,
                            Code = "-1",
                            Message = "您已请假，无需重复请假！"
                        };
                        return Content(res2.ToString());
                    }

                    if (pfeedbacks[0].IsJoined == true)
                    {
                        JsonMessage res2 = new JsonMessage
                        {
                            Success = false,
                            Code = "-1",
                            Message = "您已参会，无需请假！"
                        };
                        return Content(res2.ToString());
                    }

                    // Convert.ToDateTime turns a null PlanStartTime into DateTime.MinValue, so a
                    // meeting without a planned start counts as already started. With a start of
                    // 09:00, a time of 08:59, or exactly 09:00, compares at or below zero and
                    // passes, while 09:00:01 is refused.
                    if (DateTime.Compare(DateTime.Now, Convert.ToDateTime(pmeeting.PlanStartTime)) > 0)
                    {
                        JsonMessage res2 = new JsonMessage
                        {
                            Success = false,
                            Code = "-1",
                            Message = "会议已经开始，不能请假了！"
                        };
                        return Content(res2.ToString());
                    }

                    JsonMessage res = new JsonMessage
                    {
                        Success = true,
                        Code = "1",
                        Message = "可以请假"
                    };
                    return Content(res.ToString());
                    #endregion
                }
                else
                {
                    // An empty Entity returns Success true but Code "-1", so the outcome is read
                    // from Code.
                    JsonMessage res = new JsonMessage
                    {
                        Success = true,
                        Code = "-1",
                        Message = "该会议无效！请联系管理员"
                    };
                    return Content(res.ToString());
                }
            }
            catch(Exception ex)
            {
                JsonMessage result = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(result.ToString());
            }
        }

        /// <summary>
        /// Marks the caller's newest record for meeting Entity as on leave and stores the given
        /// reason.
        /// </summary>
        public ActionResult AskForMeetingLeave(string Entity, string UserId, string Reason)
        {
            try
            { 
                IList<PFeedback> pfeedbacks = new List<PFeedback>();
                
                #region 进行请假操作

                // A non-empty UserId must equal the logged-in user, and a malformed value throws
                // in new Guid and is handled by the catch. An empty UserId falls back to the
                // current user in the query values.
                if (!string.IsNullOrEmpty(UserId) && new Guid(UserId) != CurrentUserId)
                {
                    JsonMessage res3 = new JsonMessage { Success = false, Code = "-1", Message = "只能为本人请假！" };
                    return Content(res3.ToString());
                }

                string[] propertyNames = { PFeedback.PropertyNameUserID, PFeedback.PropertyNameEntity };
                string[] values = {string.IsNullOrEmpty(UserId)? CurrentUserId.ToString():UserId, Entity };
                string[] compares = { "=", "=" };

                // Uses the same newest-first query as CanAskForLeave, but only membership is
                // tested here, not the leave, joined or start-time rules.
                pfeedbacks = _IPFeedbackBll.FindListByPropertyHql(propertyNames, values, compares, "  Sys_CreateTime desc");

                //是否参会人员列表
                if (pfeedbacks.Count()<1)
                {
                    JsonMessage res2 = new JsonMessage
                    {
                        Success = false,
                        Code = "-1",
                        Message = "您不在参会人员列表中，无需请假！"
                    };
                    return Content(res2.ToString());

                }

                pfeedbacks[0].IsLeave = true;
                // IsJoined is cleared together with setting IsLeave, so the record drops out of
                // QueryAttendeeLocation's IsJoined filter and no longer reads as attended.
                pfeedbacks[0].IsJoined = false;
                // Reason is stored exactly as given, including null or empty.
                pfeedbacks[0].LeaveReason = Reason;

                _IPFeedbackBll.SaveOrUpdate(pfeedbacks[0]);

                // As in CreateAttendeeList, success is signalled by Code "1" while Success stays
                // false.
                JsonMessage res = new JsonMessage
                {
                    Success = false,
                    Code = "1",
                    Message = "成功请假！"
                };
                return Content(res.ToString());
                #endregion
            }
            catch(Exception ex)
            {
                JsonMessage result = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(result.ToString());
            }

        }

        #endregion

        #region 扫描生成二维码测试
        /// <summary>
        /// Read from the Redirect app setting each time a controller instance is created; it is
        /// null when the setting is absent.
        /// </summary>
        private string _redirect = ConfigurationManager.AppSettings["Redirect"];
        #endregion
        #endregion
    }
}
