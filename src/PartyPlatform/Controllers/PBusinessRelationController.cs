/*
 * Serves JSON for a relation table in which each row links a business-side entity (BusiEntity,
 * with its type Guid BusiEntityType) to a meeting/activity-side entity (MeetActiEntity, with
 * MeetActiEntityType). It also returns two plain views. The grid and dropdown actions read rows
 * through the injected IPBusinessRelationBll, flatten each row into an anonymous object and
 * serialize it with JsonHelper, while EntityJson and SubmitForm form a load-then-save pair for one
 * row. BuildTheRelationship creates several rows at once after checking both link directions, and
 * RelationDetail walks both directions to collect the names of linked meetings, news and
 * activities. The BLL properties are assigned from outside and are dereferenced without checks, so
 * each must be set before these actions run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 类，PBusinessRelation控制器，继承与PublicController
    /// </summary>
    public class PBusinessRelationController : PublicController
    {
        #region 依赖注入接口对象
        /// <summary>
        /// 属性，IPBusinessRelationBll实例
        /// </summary>
        public IPBusinessRelationBll _IPBusinessRelationBll { get; set; }

        /// <summary>
        /// 属性，IPMeetingBll实例
        /// </summary>
        public IPMeetingBll _IPMeetingBll { get; set; }

        /// <summary>
        /// 属性，IPNewsBll实例
        /// </summary>
        public IPNewsBll _IPNewsBll { get; set; }

        /// <summary>
        /// 属性，IPActivityBll实例
        /// </summary>
        public IPActivityBll _IPActivityBll { get; set; }
        #endregion

        #region 页面初始化
        /// <summary>
        /// ACTION,视图方法，/PBusinessRelation/BuildRelationship
        /// <returns></returns>
        /// </summary>
        public ActionResult BuildRelationship()
        {
            // Returns the view of the same name with no model, so any data the page shows must
            // come from the JSON actions below.
            return View();
        }

        /// <summary>
        /// ACTION,视图方法，/PBusinessRelation/RelationshipDetail
        /// <returns></returns>
        /// </summary>
        public ActionResult RelationshipDetail()
        {
            // Same as BuildRelationship: no model is passed, and the page loads its data
            // separately.
            return View();
        }
        #endregion

        #region 获取数据
        /// <summary>
        /// 获取表PBusinessRelation
        /// </summary>
        /// <param name="jqgridparam">jqgrid实体</param>
        /// <param name="keywords">关键词</param>
        /// <param name="pBusinessRelationOID">值，外键</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pBusinessRelationOID)
        {
            // Only the BLL query is timed by costtime, because the Select below is deferred and
            // runs later, during ToJson, after TimerEnd has already been called.
            var startTime = CommonHelper.TimerStart();
            // jqgridparam goes by ref so the BLL can write back total, page and records, which the
            // JSON envelope below then reads.
            IList<PBusinessRelation> list = _IPBusinessRelationBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Per row, the creator's user name is fetched with one extra BLL call when Sys_Creater
            // is a non-empty Guid, and an empty Guid yields "". Dates use invariant 24-hour
            // yyyy-MM-dd HH:mm:ss, so the server culture does not change the text, and a null date
            // becomes "".
            var retList = list.Select(entity => new
            {
                f_CreatorRealName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                entity.PBusinessRelationOID,
                entity.BusiEntityType,
                entity.BusiEntity,
                entity.MeetActiEntityType,
                entity.MeetActiEntity,
                entity.Score,
                entity.RealScore,
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            // Uses total/page/records/rows, the property names jqGrid's default JSON reader looks
            // for; costtime is added alongside them.
            var JsonData = new
                {
                    total = jqgridparam.total,
                    page = jqgridparam.page,
                    records = jqgridparam.records,
                    costtime = CommonHelper.TimerEnd(startTime),
                    rows = retList
                };
            // retList is enumerated here, so the per-row user lookups happen during serialization.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        /// <summary>
        /// 获取表自己的关系
        /// </summary>
        /// <param name="jqgridparam">jqgrid实体</param>
        /// <param name="keywords">关键词</param>
        /// <param name="pBusinessRelationOID">值，外键</param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pBusinessRelationOID)
        {
            var startTime = CommonHelper.TimerStart();
            // Identical to ListJsonForGrid except that the rows come from FindSelfUnstartInfo;
            // paging counts are again written back into jqgridparam by ref.
            IList<PBusinessRelation> list = _IPBusinessRelationBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Uses the same projection as ListJsonForGrid, so both endpoints return rows with
            // identical property names and date formats.
            var retList = list.Select(entity => new
            {
                f_CreatorRealName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                entity.PBusinessRelationOID,
                entity.BusiEntityType,
                entity.BusiEntity,
                entity.MeetActiEntityType,
                entity.MeetActiEntity,
                entity.Score,
                entity.RealScore,
                entity.Status,
                entity.IDN,
                entity.StartFlowFlag,
                entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            // The envelope matches ListJsonForGrid, and costtime again excludes the deferred
            // projection.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(startTime),
                rows = retList
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        #region 下拉框
        /// <summary>
        /// 获取表PBusinessRelation,并转成JSON
        /// </summary>
        /// <param name="jqgridparam">jqgrid实体</param>
        /// <param name="keywords">关键词</param>
        /// <param name="PBusinessRelationOID">值，唯一标示</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PBusinessRelationOID)
        {
            IList<PBusinessRelation> list = new List<PBusinessRelation>();
            // A non-empty PBusinessRelationOID selects FindListById. Both null and "" fall through
            // to the paged keyword query, which fills jqgridparam by ref.
            if (PBusinessRelationOID != null && PBusinessRelationOID != "")
                list = _IPBusinessRelationBll.FindListById(PBusinessRelationOID);
            else
                list = _IPBusinessRelationBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each item carries an id/text pair plus the original two fields, and text is the
            // BusiEntityType Guid itself, not a display name.
            var retList = list.Select(entity => new
            {
                id = entity.PBusinessRelationOID,
                text = entity.BusiEntityType,
                entity.PBusinessRelationOID,
                entity.BusiEntityType
            });
            return Content(JsonHelper.ToJson(retList));
        }
        #endregion

        #region 表单处理
        /// <summary>
        /// 获取表PBusinessRelation,并转成JSON
        /// </summary>
        /// <param name="KeyValue">值，唯一标识，修改哪一条数据</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PBusinessRelation entity = null;
            // An empty KeyValue returns a blank entity filled with defaults. A non-empty one goes
            // through Guid.Parse, which throws FormatException on malformed text, and this action
            // has no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPBusinessRelationBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PBusinessRelation();
            }
            // Nulls are replaced for the client: numbers with 0, strings with "", flags with true,
            // and IDN with the current login user's. A missing OID gets Guid.NewGuid(), but that
            // key exists only in this response, since SubmitForm makes its own key for a new row.
            var retdata = new
            {
                f_CreatorRealName = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PBusinessRelationOID = entity.PBusinessRelationOID == default(Guid) ? Guid.NewGuid() : entity.PBusinessRelationOID,
                BusiEntityType = entity.BusiEntityType == default(Guid) ? default(Guid) : entity.BusiEntityType,
                BusiEntity = entity.BusiEntity == default(Guid) ? default(Guid) : entity.BusiEntity,
                MeetActiEntityType = entity.MeetActiEntityType == default(Guid) ? default(Guid) : entity.MeetActiEntityType,
                MeetActiEntity = entity.MeetActiEntity == default(Guid) ? default(Guid) : entity.MeetActiEntity,
                Score = entity.Score == null ? 0 : entity.Score,
                RealScore = entity.RealScore == null ? 0 : entity.RealScore,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == default(Guid) ? default(Guid) : entity.EditUserId,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5
            };
            var strJson = JsonHelper.ToJson(retdata);
            return Content(strJson);
        }

        /// <summary>
        /// 添加、修改表单（含验证）
        /// </summary>
        /// <param name="KeyValue">值，唯一标识，修改哪一条数据</param>
        /// <param name="formT">实体，表单体</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PBusinessRelation formT)
        {
            try
            {
                PBusinessRelation entity = new PBusinessRelation();
                // The message is chosen from KeyValue: "" gives the "added" text, and any other
                // value gives the "edited" text.
                string strOperate = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // Editing loads the stored row and overwrites selected fields, so fields not
                // copied below keep their stored values. Creating starts from a new object with a
                // fresh Guid key.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPBusinessRelationBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PBusinessRelationOID = Guid.NewGuid();
                }
                entity.BusiEntityType = formT.BusiEntityType;
                entity.BusiEntity = formT.BusiEntity;
                entity.MeetActiEntityType = formT.MeetActiEntityType;
                entity.MeetActiEntity = formT.MeetActiEntity;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.Status = formT.Status;
                // IDN is always replaced with the current login user's value on both create and
                // edit, whatever the form posted.
                entity.IDN = CurrentLoginUser.IDN;
                // Only a new row gets StartFlowFlag and IsFlowEnd set to false and the creator
                // stamp. An edit sets only EditDate/EditUserId and leaves the flow flags as
                // loaded.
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
                // One call serves both insert and update; the entity's key decides which row is
                // affected.
                _IPBusinessRelationBll.SaveOrUpdate(entity);
                var jsonMsg = new JsonMessage() { Success = true, Code = "1", Message = strOperate };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, including a malformed KeyValue in Guid.Parse or a failed save, is
                // returned as Success=false, Code "-1", with the exception text appended.
                var jsonMsg = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 删除数据
        /// <summary>
        /// 根据唯一标示，删除表PBusinessRelation的数据
        /// </summary>
        /// <param name="KeyValues">值，唯一标识，删除哪条数据</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool blDelete = true;
                string strMessage = "删除失败。";
                // KeyValues is a comma-separated list of Guid keys; for example, "k1,k2" yields
                // two deletions. A null KeyValues throws here and is reported as Code "-1".
                string[] strKeyValueSplit = KeyValues.Split(',');
                foreach (string item in strKeyValueSplit)
                {
                    strMessage = "有被引用的地方，不能删除。";
                }
                if (blDelete)
                {
                    foreach (var item in strKeyValueSplit)
                    {
                        // Keys are deleted one at a time. If a later key is malformed, new Guid
                        // throws, and the keys before it have already been passed to Delete.
                        _IPBusinessRelationBll.Delete(new Guid(item.ToString()));
                    }
                    strMessage = "删除成功。";
                }
                var jsonMsg = new JsonMessage() { Success = true, Code = "1", Message = strMessage };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Failure of any step ends up here with Code "-1" and the exception message.
                var jsonMsg = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        /// <summary>
        /// 根据EntityOID建立关系
        /// </summary>
        /// <param name="EntityOID"></param>
        /// <param name="EntityType"></param>
        /// <param name="Entities"></param>
        /// <returns></returns>
        public ActionResult BuildTheRelationship(string EntityOID, string EntityType, string Entities)
        {
            try
            {
                // First lookup: rows where EntityOID is on the business side. Each query gets its
                // own JqGridParam, because the BLL writes paging results back through ref.
                var propertyNames = new[] { "BusiEntity" };
                var values = new[] { EntityOID };
                var conditions = new[] { "=" };
                var jqgridparam = new JqGridParam();
                var entitys = _IPBusinessRelationBll.FindListByPropertyHql(ref jqgridparam, propertyNames, values, conditions);
                // Second lookup: rows where EntityOID is on the meeting/activity side, used for
                // the reverse-direction check below.
                var propertyNameS = new[] { "MeetActiEntity" };
                var valueS = new[] { EntityOID };
                var conditionS = new[] { "=" };
                var jqgridparamS = new JqGridParam();
                var entityS = _IPBusinessRelationBll.FindListByPropertyHql(ref jqgridparamS, propertyNameS, valueS, conditionS);
                // Entities holds "targetGuid:typeGuid" pairs separated by commas; for example,
                // "A:T1,B:T2" gives target A of type T1 and target B of type T2. Without a colon,
                // First and Last return the same text.
                var checkedMeetS = Entities.Split(',');
                foreach (var checkedMeet in checkedMeetS)
                {
                    var meetDetail = checkedMeet.Split(':').First();
                    var meetDetailType = checkedMeet.Split(':').Last();
                    // Code "-3", with the target id as the message, means EntityOID already links
                    // to this target as business → meeting/activity.
                    foreach (var entity in entitys)
                    {
                        if (entity.MeetActiEntity == Guid.Parse(meetDetail))
                        {
                            var jsonMessge = new JsonMessage
                            {
                                Success = false,
                                Code = "-3",
                                Message = meetDetail
                            };
                            return Content(JsonHelper.ToJson(jsonMessge));
                        }
                    }
                    // Code "-4" means the reverse link already exists: the target is the business
                    // side and EntityOID the meeting/activity side.
                    foreach (var entity in entityS)
                    {
                        if (entity.BusiEntity == Guid.Parse(meetDetail))
                        {
                            var jsonMessge = new JsonMessage
                            {
                                Success = false,
                                Code = "-4",
                                Message = meetDetail
                            };
                            return Content(JsonHelper.ToJson(jsonMessge));
                        }
                    }
                    // The two lookup lists are read only once before the loop, so rows saved for
                    // earlier pairs in this call are not in them. An early return at a later pair
                    // therefore leaves those earlier rows saved.
                    var pBusinessRelation = new PBusinessRelation
                    {
                        PBusinessRelationOID = Guid.NewGuid(),
                        BusiEntity = Guid.Parse(EntityOID),
                        BusiEntityType = Guid.Parse(EntityType),
                        MeetActiEntity = Guid.Parse(meetDetail),
                        MeetActiEntityType = Guid.Parse(meetDetailType),
                        IDN = CurrentLoginUser.IDN
                    };
                    // Only the key, both ends, both types and IDN are set, so flow flags, creator
                    // and timestamps keep the entity's defaults.
                    _IPBusinessRelationBll.SaveOrUpdate(pBusinessRelation);
                }
                var jsonMsg = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = "Success"
                };
                return Content(JsonHelper.ToJson(jsonMsg));
            }
            catch (Exception)
            {
                // Any exception, such as a malformed Guid in EntityOID, EntityType or a pair,
                // gives Code "-2" and "fail", with no exception text.
                var jsonMessge = new JsonMessage
                {
                    Success = false,
                    Code = "-2",
                    Message = "fail"
                };
                return Content(JsonHelper.ToJson(jsonMessge));
            }
        }

        /// <summary>
        /// 根据EntityOID用关系详情
        /// </summary>
        /// <param name="EntityOID"></param>
        /// <returns></returns>
        public ActionResult RelationDetail(string EntityOID)
        {
            //获取活动的关系（自己是活动的情况）
            var propertyNames = new[] { "BusiEntity" };
            var values = new[] { EntityOID };
            var conditions = new[] { "=" };
            var jqg = new JqGridParam();
            var entitys = _IPBusinessRelationBll.FindListByPropertyHql(ref jqg, propertyNames, values, conditions);
            //获取被选中的关系（自己是参与者的情况）
            var propertyNameS = new[] { "MeetActiEntity" };
            var valueS = new[] { EntityOID };
            var conditionS = new[] { "=" };
            var jqgS = new JqGridParam();
            var entityS = _IPBusinessRelationBll.FindListByPropertyHql(ref jqgS, propertyNameS, valueS, conditionS);
            //注册一个空的活动list
            IList<PMeeting> meetings = new List<PMeeting>();
            IList<PNews> news = new List<PNews>();
            IList<PActivity> activities = new List<PActivity>();
            // EntityOID is on the business side here, so the linked record is the MeetActiEntity
            // end, and its type decides which BLL loads it.
            foreach (var entity  in entitys)
            {
                // Guid.ToString() yields lowercase hyphenated text, which is why it can be
                // compared directly to the lowercase case labels. A type matching none of the
                // three labels is skipped.
                switch (entity.MeetActiEntityType.ToString()) 
                {
                    case "58976d1e-54f5-44dd-819d-f08f1c524192":
                        {
                            meetings.Add(_IPMeetingBll.FindEntityByGet(entity.MeetActiEntity));
                            break;
                        }
                    case "71539dd8-5fa3-4543-84c8-5e46c23dda4e":
                        {
                            news.Add(_IPNewsBll.FindEntityByGet(entity.MeetActiEntity));
                            break;
                        }
                    case "439dd8bf-a9d3-4bd4-93d4-69ae5e759a9c":
                        {
                            activities.Add(_IPActivityBll.FindEntityByGet(entity.MeetActiEntity));
                            break;
                        }
                }
            }
            // For reverse links, the other end is BusiEntity, so the switch reads BusiEntityType
            // instead. A record linked in both directions is added twice.
            foreach (var entity in entityS)
            {
                switch (entity.BusiEntityType.ToString()) 
                {
                    case "58976d1e-54f5-44dd-819d-f08f1c524192":
                        {
                            meetings.Add(_IPMeetingBll.FindEntityByGet(entity.BusiEntity));
                            break;
                        } 
                    case "71539dd8-5fa3-4543-84c8-5e46c23dda4e":
                        {
                            news.Add(_IPNewsBll.FindEntityByGet(entity.BusiEntity));
                            break;
                        }
                    case "439dd8bf-a9d3-4bd4-93d4-69ae5e759a9c":
                        {
                            activities.Add(_IPActivityBll.FindEntityByGet(entity.BusiEntity));
                            break;
                        }
                }
            }
            // Only names are returned, grouped as meetingName, newsName and actName, and each
            // element is an object with a single property.
            var meetingName = meetings.Select(m => new { m.MeetingName });
            var newsName = news.Select(n => new { n.Title });
            var actName = activities.Select(a => new { a.ActivityName });
            var meetingS = new { meetingName,newsName,actName};
            // The result is serialized as one object with three arrays, and an empty relation set
            // yields three empty arrays.
            return Content(JsonHelper.ToJson(meetingS));
        }
    }
}
