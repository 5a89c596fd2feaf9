/*
 * Serves grid, dropdown, form and delete endpoints for meeting-regime records (PRegime), returning
 * JSON strings through Content. The three list actions follow the same path: they fetch records
 * through _IPRegimeBll with jqgridparam passed by ref, so the service can write paging totals
 * back. Each row then gets its creator's user name and its nullable dates turned into strings, and
 * the rows are wrapped with total, page, records and elapsed time. EntityJson fills empty fields
 * with defaults for a form, and SubmitForm copies posted fields onto a new or loaded record before
 * saving it. The service properties are set from outside and must be assigned before any action
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Web;
using System.Web.Mvc;
using ZalraRen.Data; 

using ZalraRen.Utility;
using ZalraRen.Service;
using System.Dynamic;


namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 支部三会一课会议、制度记录
    /// </summary>
    public class PRegimeController : PublicController
    {
        /// <summary>
        /// 注入服务
        /// </summary>
        public IPRegimeBll _IPRegimeBll { get; set; }
        /// <summary>
        /// Used only by SubmitForm, which looks up the meeting name from the chosen meeting key
        /// instead of trusting a posted name.
        /// </summary>
        public IPMeetingBll _IPMeetingBll { get; set; }
        public ITAppendixFileBll _ITAppendixFileBll { get; set; }

        #region 视图功能
        /// <summary>
        ///  获取会议制度记录表
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">关键字</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pRegimeOID)
        {
            // Starts the stopwatch whose reading becomes costtime in the response.
            var watch = CommonHelper.TimerStart();

            // jqgridparam goes in by ref because the service updates its paging fields. The
            // JsonData object below reads total, page and records from it, so it must be built
            // after this call.
            IList<PRegime> list = _IPRegimeBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // This query is deferred, so nothing here runs until the rows are enumerated. That
            // happens when JsonHelper serializes them, after costtime has already been read.
            var listModel = from entity in list
                            select new
                            {
                                // Makes one user-service call per row that has a creator. A row
                                // whose Sys_Creater is the empty Guid skips the lookup and gets an
                                // empty name. The lookup runs during serialization, so its time is
                                // not counted in costtime.
                                CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                                entity.PRegimeOID,
                                entity.RegimeName,
                                entity.RegimeContent,
                                entity.PublicTime,
                                entity.OrgName,
                                entity.OrgID,
                                entity.IsPublic,
                                entity.PMeeting_FK,
                                entity.MeetingName,
                                entity.HitRate,
                                entity.PV,
                                entity.GoodHit,
                                entity.BadHit,
                                entity.Status,
                                entity.IDN,
                                entity.StartFlowFlag,
                                entity.IsFlowEnd,

                                entity.Sys_CreateTime,
                                entity.Sys_Creater,
                                entity.EditDate,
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
                                entity.Backup5
                            };
            // A second projection keeps the fields but turns nullable dates into strings. A
            // missing date becomes "" and a present one becomes a full date and time, so the grid
            // never receives a null date.
            var modelList = listModel.Select(entity => new
            {
                CreaterName = entity.CreaterName,
                PRegimeOID = entity.PRegimeOID,
                RegimeName = entity.RegimeName,
                RegimeContent = entity.RegimeContent,
                PublicTime = !entity.PublicTime.HasValue ? "" : entity.PublicTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                OrgName = entity.OrgName,
                OrgID = entity.OrgID,
                IsPublic = entity.IsPublic,
                PMeeting_FK = entity.PMeeting_FK,
                MeetingName = entity.MeetingName,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,

                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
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

            // jqGrid reads total, page and records for its pager and rows for the data. costtime
            // is taken now, before rows is enumerated, so it covers the fetch but not the per-row
            // user lookups.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = modelList
            };

            // Serializing here enumerates both deferred projections, and that is when each creator
            // lookup actually happens.
            return Content(JsonHelper.ToJson(JsonData));

        }


        /// <summary>
        ///  获取会议制度记录表
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">关键字</param>
        /// <returns></returns>
        public ActionResult ListJsonForBranch(JqGridParam jqgridparam, string keywords,string branchID, string isPublic)
        {
            // Starts the stopwatch whose reading becomes costtime in this response.
            var watch = CommonHelper.TimerStart();

            // These three arrays are passed side by side, so entry i of each belongs to one
            // filter: branch id, regime name and public flag. Adding a filter means adding to all
            // three at the same position.
            var propertyName = new[] { PRegime.PropertyNameOrgID, PRegime.PropertyNameRegimeName, PRegime.PropertyNameIsPublic };
            // An empty or null branchID falls back to the logged-in user's party branch, so the
            // default list is the caller's own branch. keywords and isPublic are passed through as
            // given.
            var propertyValue = new[] { string.IsNullOrEmpty(branchID)? CurrentLoginUser.PartyBranch_FK.ToString(): branchID , keywords , isPublic};
            // The name filter uses like while the branch and public flag need an exact match. The
            // padding spaces around like are kept exactly as they stand.
            var oper = new[] { "=", " like ", "=" };

            // jqgridparam is passed by ref, so its paging fields hold this query's totals when
            // JsonData reads them below.
            var list = _IPRegimeBll.FindListByPropertyHql(ref jqgridparam, propertyName, propertyValue, oper);

            var listModel = from entity in list
                            select new //生成实体类
                            {
                                // One user lookup per row with a non-empty creator. It runs lazily
                                // during serialization, like the other list actions.
                                CreaterName = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                                entity.PRegimeOID,
                                entity.RegimeName,
                                entity.RegimeContent,
                                entity.PublicTime,
                                entity.OrgName,
                                entity.OrgID,
                                entity.IsPublic,
                                entity.PMeeting_FK,
                                entity.MeetingName,
                                entity.HitRate,
                                entity.PV,
                                entity.GoodHit,
                                entity.BadHit,
                                entity.Status,
                                entity.IDN,
                                entity.StartFlowFlag,
                                entity.IsFlowEnd,

                                entity.Sys_CreateTime,
                                entity.Sys_Creater,
                                entity.EditDate,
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
                                entity.Backup5
                            };
            // Unlike ListJsonForGrid, PublicTime here is formatted as date only, so any time of
            // day is dropped. The create and edit times still keep hours, minutes and seconds.
            var modelList = listModel.Select(entity => new
            {
                CreaterName = entity.CreaterName,
                PRegimeOID = entity.PRegimeOID,
                RegimeName = entity.RegimeName,
                RegimeContent = entity.RegimeContent,
                PublicTime = !entity.PublicTime.HasValue ? "" : entity.PublicTime.Value.ToString("yyyy-MM-dd"),
                OrgName = entity.OrgName,
                OrgID = entity.OrgID,
                IsPublic = entity.IsPublic,
                PMeeting_FK = entity.PMeeting_FK,
                MeetingName = entity.MeetingName,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,

                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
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

            // The paging values come from the jqgridparam the service updated. costtime is read
            // before the deferred rows are serialized.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = modelList
            };

            return Content(JsonHelper.ToJson(JsonData));

        }

        /// <summary>
        /// 获取我发起的未开展会议
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="pRegimeOID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pRegimeOID)
        {
            // Starts the stopwatch whose reading becomes costtime in this response.
            var watch = CommonHelper.TimerStart();

            // The service picks the records itself from keywords and paging. Unlike the branch
            // list, this action passes no branch or user value, so any narrowing to the caller's
            // own records happens inside FindSelfUnstartInfo.
            IList<PRegime> list = _IPRegimeBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var listModel = from entity in list
                            select new //生成实体类
                            {
                                // The creator name is looked up per row, and an empty creator Guid
                                // yields "" without a service call.
                                CreaterName=entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName:"",
                                entity.PRegimeOID,
                entity.RegimeName,
                entity.RegimeContent,
                entity.PublicTime,
                entity.OrgName,
                entity.OrgID,
                entity.IsPublic,
                entity.PMeeting_FK,
                entity.MeetingName,
                entity.HitRate,
                entity.PV,
                entity.GoodHit,
                entity.BadHit,
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                
                entity.Sys_CreateTime,
                entity.Sys_Creater,
                entity.EditDate,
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
                entity.Backup5
                            }; 
            // PublicTime is date-only here, matching the branch list. The system dates keep the
            // full time.
            var modelList = listModel.Select(entity => new   //列表查询的字段
            {
                CreaterName= entity.CreaterName,
                PRegimeOID = entity.PRegimeOID,
                RegimeName = entity.RegimeName,
                RegimeContent = entity.RegimeContent,
                PublicTime = !entity.PublicTime.HasValue ? "" : entity.PublicTime.Value.ToString("yyyy-MM-dd"),
                OrgName = entity.OrgName,
                OrgID = entity.OrgID,
                IsPublic = entity.IsPublic,
                PMeeting_FK = entity.PMeeting_FK,
                MeetingName = entity.MeetingName,
                HitRate = entity.HitRate,
                PV = entity.PV,
                GoodHit = entity.GoodHit,
                BadHit = entity.BadHit,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                
                Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_Creater = entity.Sys_Creater,
                EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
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



            // Same envelope as the other list actions, so one grid setup can read all three.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = modelList
            };

            return Content(JsonHelper.ToJson(JsonData));

        }
        #endregion

        #region 应用功能
        /// <summary>
        /// 获取会议制度记录表
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">关键字</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PRegimeOID)
        {
            // This starting list is replaced in both branches below.
            IList<PRegime> list = new List<PRegime>();
            // A non-empty id loads just the matching records, so a dropdown can show its current
            // choice. Otherwise the keyword search is used.
            if (PRegimeOID != null && PRegimeOID != "")
                list = _IPRegimeBll.FindListById(PRegimeOID);
            else
                list = _IPRegimeBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each record appears twice under different keys, id/text and selectid/selecttext,
            // with the same values. The output is a bare array with no paging envelope, even when
            // the keyword branch filled jqgridparam.
            var modelList = list.Select(entity => new
            {
                id = entity.PRegimeOID,
                text = entity.RegimeName,
                selectid = entity.PRegimeOID,
                selecttext = entity.RegimeName
            });

            return Content(JsonHelper.ToJson(modelList));
        }

        /// <summary>
        /// 根据ID获取视图 
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // With no key the form gets a fresh, unsaved PRegime, so every field below takes its
            // default.
            PRegime objModel = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws on a malformed key, and this action does not catch the
                // exception.
                objModel = _IPRegimeBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // Only the defaults below give this blank record its values; nothing is saved
                // here.
                objModel = new PRegime();
            }

            // Replaces nulls with form defaults. Strings become "", counters become 0, and flags
            // such as IsPublic, StartFlowFlag, IsTemp and DelFlag become true. A missing date
            // becomes DateTime.Now in the current culture's format rather than the fixed pattern
            // used for stored dates. For a new record, PRegimeOID is a new Guid on every call, and
            // IDN comes from the logged-in user.
            var jsonData = new
            {
                CreaterName = objModel.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(objModel.Sys_Creater).UserName : "",
                PRegimeOID = (objModel.PRegimeOID == default(Guid) ? Guid.NewGuid() : objModel.PRegimeOID),
                RegimeName = objModel.RegimeName == null ? "" : objModel.RegimeName,
                RegimeContent = objModel.RegimeContent == null ? "" : objModel.RegimeContent,
                PublicTime = objModel.PublicTime != null ? objModel.PublicTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                OrgName = objModel.OrgName == null ? "" : objModel.OrgName,
                OrgID = (objModel.OrgID != default(Guid) ? objModel.OrgID : default(Guid)),
                IsPublic = objModel.IsPublic == null ? true : objModel.IsPublic,
                PMeeting_FK = (objModel.PMeeting_FK != default(Guid) ? objModel.PMeeting_FK : default(Guid)),
                MeetingName = objModel.MeetingName == null ? "" : objModel.MeetingName,
                HitRate = objModel.HitRate == null ? 0 : objModel.HitRate,
                PV = objModel.PV == null ? 0 : objModel.PV,
                GoodHit = objModel.GoodHit == null ? 0 : objModel.GoodHit,
                BadHit = objModel.BadHit == null ? 0 : objModel.BadHit,
                Status = objModel.Status == null ? "" : objModel.Status,
                IDN = objModel.IDN == null ? CurrentLoginUser.IDN : objModel.IDN,
                StartFlowFlag = objModel.StartFlowFlag == null ? true : objModel.StartFlowFlag,
                IsFlowEnd = objModel.IsFlowEnd == null ? true : objModel.IsFlowEnd,

                Sys_CreateTime = objModel.Sys_CreateTime != null ? objModel.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                Sys_Creater = (objModel.Sys_Creater != default(Guid) ? objModel.Sys_Creater : default(Guid)),
                EditDate = objModel.EditDate != null ? objModel.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                EditUserId = (objModel.EditUserId != default(Guid) ? objModel.EditUserId : default(Guid)),
                IsTemp = objModel.IsTemp == null ? true : objModel.IsTemp,
                IsChecked = objModel.IsChecked == null ? true : objModel.IsChecked,
                IsValid = objModel.IsValid == null ? true : objModel.IsValid,
                DelFlag = objModel.DelFlag == null ? true : objModel.DelFlag,
                OrderNo = objModel.OrderNo == null ? 0 : objModel.OrderNo,
                Backup1 = objModel.Backup1 == null ? "" : objModel.Backup1,
                Backup2 = objModel.Backup2 == null ? "" : objModel.Backup2,
                Backup3 = objModel.Backup3 == null ? "" : objModel.Backup3,
                Backup4 = objModel.Backup4 == null ? "" : objModel.Backup4,
                Backup5 = objModel.Backup5 == null ? "" : objModel.Backup5
            };
            // The whole anonymous object is serialized, including the user-name lookup done above
            // for a record that has a creator.
            string strJson = JsonHelper.ToJson(jsonData);
            return Content(strJson);

        }

        /// <summary>
        /// 提交会议制度记录表表单
        /// </summary>
        /// <param name="KeyValue">主键值</param>
        /// <param name="formT">接收客户端多行表单的变量</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PRegime formT)
        {
            // Any exception, from parsing, loading, the meeting lookup or saving, is turned into a
            // failure message rather than an error page.
            try
            {
                // Kept only for a new record; an edit replaces it with the loaded entity.
                PRegime objModel = new PRegime();
                // The success text is chosen from KeyValue alone before any work is done, so an
                // edit that later throws reports the catch message instead.
                string strResult = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Loading the stored entity means fields not copied below, such as OrgName,
                    // OrgID and Sys_Creater, keep their saved values on edit.
                    objModel = _IPRegimeBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key here, on the server; the posted PRegimeOID is not
                    // used.
                    objModel.PRegimeOID = Guid.NewGuid();
                    
                }

                // Only these posted fields are copied; the others are set by the server or left as
                // loaded.
                objModel.RegimeName = formT.RegimeName;
                objModel.RegimeContent = formT.RegimeContent;
                objModel.PublicTime = formT.PublicTime;
                objModel.IsPublic = formT.IsPublic;
                objModel.PMeeting_FK = formT.PMeeting_FK;
                // The meeting name is taken from the meeting service by key, so it always matches
                // PMeeting_FK. The empty Guid means no meeting and gives an empty name without a
                // lookup.
                objModel.MeetingName = objModel.PMeeting_FK != default(Guid) ? _IPMeetingBll.FindEntityByGet(objModel.PMeeting_FK).MeetingName : "";
                objModel.HitRate = formT.HitRate;
                objModel.PV = formT.PV;
                objModel.GoodHit = formT.GoodHit;
                objModel.BadHit = formT.BadHit;
                objModel.Status = formT.Status;
                // IDN is always overwritten with the current user's value, even on edit.
                objModel.IDN = CurrentLoginUser.IDN;
                // Both flow flags are reset to false on every save, including edits of records
                // whose flags were set before.
                objModel.StartFlowFlag = false;
                objModel.IsFlowEnd = false;

                // Creation fields and the owning branch are set only for a new record. An edit
                // records only who changed it and when, so a record never moves to the editor's
                // branch.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    objModel.Sys_CreateTime = DateTime.Now;
                    objModel.OrgName = CurrentLoginUser.PartyBranchName;
                    // The new record belongs to the creator's party branch. ListJsonForBranch
                    // filters on this OrgID by default.
                    objModel.OrgID = CurrentLoginUser.PartyBranch_FK;
                    objModel.Sys_Creater = CurrentUserId;
                }
                else
                {
                    // Edit stamps leave Sys_CreateTime and Sys_Creater untouched.
                    objModel.EditDate = DateTime.Now;
                    objModel.EditUserId = CurrentUserId;
                }
                // CompanyID is set from the current user on both create and edit.
                objModel.CompanyID = CurrentLoginUser.CompanyID;
                objModel.Backup1 = formT.Backup1;
                objModel.Backup2 = formT.Backup2;
                objModel.Backup3 = formT.Backup3;
                objModel.Backup4 = formT.Backup4;
                objModel.Backup5 = formT.Backup5;


                // One call covers both cases: the new Guid makes it an insert, and the loaded
                // entity makes it an update.
                _IPRegimeBll.SaveOrUpdate(objModel);
                var jsonData = new JsonMessage { Success = true, Code = "1", Message = strResult };
                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                // The exception text is appended to the user-facing failure message with Code
                // "-1".
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }

        /// <summary>
        /// 删除会议制度记录表 
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Any failure, including a null KeyValues or a bad id, returns a JSON failure message
            // instead of throwing.
            try
            {
                bool bCanDelete = true;
                string strResult = "删除失败。";
                // Ids arrive as one comma-separated string. An empty piece, for example from a
                // trailing comma, fails Guid.Parse and goes to the catch.
                string[] strids = KeyValues.Split(',');
                foreach (string strOID in strids)
                {
                    strResult = "有被引用的地方，不能删除。";

                }

                if (bCanDelete)
                {
                    foreach (string strOID in strids)
                    {

                        // Each id is parsed and deleted in order. If a later id fails to parse,
                        // the earlier ones have already been passed to Delete before the catch
                        // runs.
                        _IPRegimeBll.Delete(Guid.Parse(strOID));
                    }
                    // Reached only after every id in the list was parsed and passed to Delete.
                    strResult = "删除成功。";
                }

                // The reply reports Success true with whatever message strResult holds at this
                // point.
                var jsonData = new JsonMessage { Success = true, Code = "1", Message = strResult };
                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                // Failure reply with the exception text, in the same shape as SubmitForm's.
                var jsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonData.ToString());
            }
        }

        /// <summary>
        /// Returns the view named after this action, with no model.
        /// </summary>
        public ActionResult ViewRegime()
        {
            return View();
        }

        /// <summary>
        /// Returns the view named after this action, with no model; its data comes from the JSON
        /// actions above.
        /// </summary>
        public ActionResult QueryList()
        {
            return View();
        }

        #endregion
    }
}
