/*
 * Serves JSON for talk-content records (PConnectPeopleContent) tied to a parent PConnectPeople
 * record: grid lists, a dropdown list, loading one record, saving and deleting. Every action reads
 * and writes through the two business-layer properties below and resolves user names through
 * _ITUserBll. Each response is a string built by JsonHelper or JsonMessage and returned through
 * Content. Saving links a content record to its parent by copying the parent's OID and theme. Save
 * and delete catch failures and answer with Code "-1", while the read actions let exceptions
 * propagate.
 */
#region 引用以下命名空间
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using System.Web;
using System.Web.Mvc;

using ZalraRen.Data;
using ZalraRen.Utility;
using ZalraRen.Service;
#endregion
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
	///<summary>
	///交谈内容
	///</summary>
    public class PConnectPeopleContentController : PublicController
    {
        #region 属性

        /// <summary>
        /// Public settable property that must be assigned before any action runs, since every
        /// action dereferences it without a null check.
        /// </summary>
        public IPConnectPeopleContentBll _IPConnectPeopleContentBll { get; set; }
        /// <summary>
        /// Used only by SubmitForm, to load the parent record whose OID and theme are copied onto
        /// the content.
        /// </summary>
        public IPConnectPeopleBll _IPConnectPeopleBll { get; set; }
 
        #endregion
        #region 方法

        /// <summary>
        /// Lists the contents of one parent record, newest first; with no ConnectOID the grid gets
        /// an empty row set.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string ConnectOID)
        {
            var iStart = CommonHelper.TimerStart();

            IList<PConnectPeopleContent> list = new List<PConnectPeopleContent>();

            // Filters on the foreign-key column with an equality constraint; the constraint string
            // is passed as written to the HQL query helper.
            if (!string.IsNullOrEmpty(ConnectOID))
            {
                string[] _filterProperty = { PConnectPeopleContent.PropertyNamePConnectPeople_FK };
                string[] _filterPropertyValue = { ConnectOID };

                string[] _filterPropertyConstraint = { "= " };
                list = _IPConnectPeopleContentBll.FindListByPropertyHql(_filterProperty, _filterPropertyValue, _filterPropertyConstraint, "Sys_CreateTime desc");
            }
         
            // Select is deferred, so the per-row user lookup for CreateUserName runs only when
            // JsonHelper enumerates the rows during serialization. Nullable dates become "" or a
            // culture-independent "yyyy-MM-dd HH:mm:ss" string.
            var JsonData = list.Select(entity => new
            {
                CreateUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PConnectPeopleOID = entity.PConnectPeopleOID,
                PConnectPeople_FK = entity.PConnectPeople_FK,
                PConnectPeopleTheme = entity.PConnectPeopleTheme,
                UserName = entity.UserName,
                UserID = entity.UserID,
                OrgID = entity.OrgID,
                OrgName = entity.OrgName,
                TalkedUserType = entity.TalkedUserType,
                Opinion = entity.Opinion,
                Score = entity.Score,
                RealScore = entity.RealScore,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            });
            // The paging fields are echoed from jqgridparam as received, because this query does
            // not take jqgridparam. costtime is measured here, before the deferred rows are
            // serialized, so it leaves out the user lookups.
            var JsonData1 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime=CommonHelper.TimerEnd(iStart),
                rows = JsonData,
            };
            return Content(JsonHelper.ToJson(JsonData1));
        }

        /// <summary>
        /// 查询个人待办交谈内容信息
        /// </summary>
        /// <param name="jqgridparam">更新查询状态对象</param>
        /// <param name="keywords">查询关键词</param>
        /// <param name="pConnectPeopleOID">备选集OID</param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pConnectPeopleOID)
        {
            var iStart = CommonHelper.TimerStart();

            // Unlike ListJsonForGrid, the business layer fills jqgridparam by ref, so total, page
            // and records below reflect the query. pConnectPeopleOID is not passed on.
            IList<PConnectPeopleContent> list = _IPConnectPeopleContentBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Same row shape as ListJsonForGrid. Take(100) caps the rows sent at 100 whatever the
            // paging says, and it also limits how many user lookups run.
            var JsonData = list.Select(entity => new
            {
                CreateUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PConnectPeopleOID = entity.PConnectPeopleOID,
                PConnectPeople_FK = entity.PConnectPeople_FK,
                PConnectPeopleTheme = entity.PConnectPeopleTheme,
                UserName = entity.UserName,
                UserID = entity.UserID,
                OrgID = entity.OrgID,
                OrgName = entity.OrgName,
                TalkedUserType = entity.TalkedUserType,
                Opinion = entity.Opinion,
                Score = entity.Score,
                RealScore = entity.RealScore,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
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
            }).Take(100);
            var JsonData1 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(iStart),
                rows = JsonData,
            };
            return Content(JsonHelper.ToJson(JsonData1));
        }
        /// <summary>
        /// Feeds a dropdown. A non-empty id loads that record's contents by id, otherwise a keyword
        /// search fills jqgridparam by ref. The result is a bare JSON array without paging fields.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string PConnectPeopleOID)
        {
            IList<PConnectPeopleContent> list = new List<PConnectPeopleContent>();

            if (PConnectPeopleOID != null && PConnectPeopleOID != "")
                list = _IPConnectPeopleContentBll.FindListById(PConnectPeopleOID);
            else
                list = _IPConnectPeopleContentBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // value and desc are the pair the dropdown consumes: the record's OID and its parent
            // foreign key. Both are repeated under their own names.
            var JsonData = list.Select(entity => new
            {
                value = entity.PConnectPeopleOID,
                desc = entity.PConnectPeople_FK,
                PConnectPeopleOID = entity.PConnectPeopleOID,
                PConnectPeople_FK = entity.PConnectPeople_FK
            });
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Request validation is switched off for this action, so posted values holding markup are
        /// not rejected.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // A non-empty KeyValue loads the stored record, and a malformed Guid throws
            // FormatException uncaught here. An empty KeyValue yields a blank entity whose fields
            // all take the defaults below.
            PConnectPeopleContent entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPConnectPeopleContentBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PConnectPeopleContent();
            }
            // Every null is replaced so the client always gets a filled object. Guids become
            // Guid.Empty, strings "", numbers 0, and flags true. IDN defaults to the logged-in
            // user's IDN. Missing dates become the current time in the server culture's default
            // format, not the fixed format used for stored dates.
            var JsonData = new
            {
                CreateUserName = entity.Sys_Creater.HasValue && entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PConnectPeopleOID = (entity.PConnectPeopleOID == null)? new Guid() : entity.PConnectPeopleOID,
                PConnectPeople_FK = (entity.PConnectPeople_FK == null) ? new Guid() : entity.PConnectPeople_FK,
                PConnectPeopleTheme = (entity.PConnectPeopleTheme == null) ? "" : entity.PConnectPeopleTheme,
                UserName = (entity.UserName == null) ? "" : entity.UserName,
                UserID = (entity.UserID == null) ? new Guid() : entity.UserID,
                OrgID = (entity.OrgID == null) ? new Guid() : entity.OrgID,
                OrgName = (entity.OrgName == null) ? "" : entity.OrgName,
                TalkedUserType = (entity.TalkedUserType == null) ? "" : entity.TalkedUserType,
                Opinion = (entity.Opinion == null) ? "" : entity.Opinion,
                Score = (entity.Score == null) ? 0.0 : entity.Score,
                RealScore = (entity.RealScore == null) ? 0.0 : entity.RealScore,
                Status = (entity.Status == null) ? "" : entity.Status,
                IDN = (entity.IDN == null) ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = (entity.StartFlowFlag == null) ? true : entity.StartFlowFlag,
                IsFlowEnd = (entity.IsFlowEnd == null) ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? System.DateTime.Now.ToString() : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = (entity.Sys_Creater == null) ? new Guid() : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? System.DateTime.Now.ToString() : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = (entity.EditUserId == null) ? new Guid() : entity.EditUserId,
                IsTemp = (entity.IsTemp == null) ? true : entity.IsTemp,
                IsChecked = (entity.IsChecked == null) ? true : entity.IsChecked,
                IsValid = (entity.IsValid == null) ? true : entity.IsValid,
                DelFlag = (entity.DelFlag == null) ? true : entity.DelFlag,
                OrderNo = (entity.OrderNo == null) ? 0 : entity.OrderNo,
                Backup1 = (entity.Backup1 == null) ? "" : entity.Backup1,
                Backup2 = (entity.Backup2 == null) ? "" : entity.Backup2,
                Backup3 = (entity.Backup3 == null) ? "" : entity.Backup3,
                Backup4 = (entity.Backup4 == null) ? "" : entity.Backup4,
                Backup5 = (entity.Backup5 == null) ? "" : entity.Backup5,
            };
            string jsontemp = JsonHelper.ToJson(JsonData);
            return Content(jsontemp);
        }

        /// <summary>
        /// Creates or updates one content record. A non-empty KeyValue edits the stored record,
        /// otherwise a new record with a fresh Guid is built. ConnectPeopleOID names the parent
        /// record.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PConnectPeopleContent formT, string ConnectPeopleOID)
        {
            try
            {
                PConnectPeopleContent entity = new PConnectPeopleContent();

                 // The message is chosen by comparing with "" only, while the branch below tests
                 // IsNullOrEmpty.
                 string _message = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPConnectPeopleContentBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PConnectPeopleOID = Guid.NewGuid();
                }


                // With no ConnectPeopleOID, a blank PConnectPeople is used, and its default OID
                // and theme are what get copied onto the content.
                PConnectPeople entityPeople = new PConnectPeople();

                if (!string.IsNullOrEmpty(ConnectPeopleOID))
                {
                    entityPeople = _IPConnectPeopleBll.FindEntityByGet(Guid.Parse(ConnectPeopleOID));
                }

                entity.PConnectPeople_FK = entityPeople.PConnectPeopleOID;
                entity.PConnectPeopleTheme = entityPeople.PConnectPeopleTheme;


                // UserName is not taken from the form. It is looked up from UserID, and an empty
                // UserID gives "".
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserID != Guid.Empty ? _ITUserBll.FindEntityByGet(formT.UserID).UserName : "";
                entity.OrgID = formT.OrgID;
                entity.OrgName = formT.OrgName;
                entity.TalkedUserType = formT.TalkedUserType;
                entity.Opinion = formT.Opinion;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.Status = formT.Status;
                // These values come from the server, not the form. Every save, edits included,
                // resets both flow flags to false and sets the creator and create time to the
                // current user and now.
                entity.IDN = CurrentLoginUser.IDN;
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                entity.Sys_CreateTime = DateTime.Now;
                entity.Sys_Creater = CurrentUserId;
                // EditDate, EditUserId, IsTemp, IsChecked, IsValid, DelFlag and OrderNo are not
                // copied from formT. An edit keeps their stored values, and a new record keeps the
                // entity's defaults.
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                // Any exception from loading, parsing a Guid, the user lookup or this save falls
                // to the catch, which reports "操作失败：" followed by the exception message.
                _IPConnectPeopleContentBll.SaveOrUpdate(entity);

                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = _message;
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
            }
        }
        /// <summary>
        /// Deletes every record whose id appears in the comma-separated KeyValues and reports
        /// success with Code "1".
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool _isDel = true;
                string _message = "删除失败。";
                // A null KeyValues throws here and is reported by the catch as a failure.
                string[] _itemIds = KeyValues.Split(',');
                foreach (string _itemId in _itemIds)
                {

                    _message = "有被引用的地方，不能删除。";
                }
                if (_isDel)
                {
                    foreach (string _itemId in _itemIds)
                    {
                        // Records are deleted one at a time. If an id fails to parse or a delete
                        // throws, the records already deleted stay deleted and the catch reports
                        // the failure.
                        _IPConnectPeopleContentBll.Delete(Guid.Parse(_itemId));
                    }
                    _message = "删除成功。";
                }

                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = _message;
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

    }
}
