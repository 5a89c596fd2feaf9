/*
 * Serves JSON data and saves for PartyJoin22 records behind jqGrid tables, dropdowns and edit
 * forms. The grid and dropdown actions ask _IPartyJoin22Bll for a list and flatten each entity
 * into an anonymous object, with dates as fixed-pattern strings, and return it through ToJson. The
 * entity actions turn one loaded or new record into form JSON, filling defaults for empty fields.
 * The submit actions copy posted fields onto an entity, add creator or editor data from the
 * logged-in user (CurrentLoginUser, CurrentUserId) and return a JsonMessage. One read action also
 * reads workflow approval opinions for the record and groups them by activity id into the form
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.UI.WebControls;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using System.Data;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Actions return raw JSON text through Content rather than JsonResult, so clients get a string
    /// body built by the ToJson and JsonMessage.ToString helpers. _ITUserBll, CurrentLoginUser and
    /// CurrentUserId are not declared here and come from the PublicController base class.
    /// </summary>
    public class PartyJoin22Controller : PublicController
    {
        /// <summary>
		///表示层接口
		/// </summary>
        public IPartyJoin22Bll _IPartyJoin22Bll { get; set; }
        /// <summary>
        ///工作项目控制接口
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        /// <summary>
        ///工作审批控制接口
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }

        #region Json数据绑定
        /// <summary>
        /// 列表Json格式数据绑定，用于jqGrid表格数据绑定
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数信息集.总记录数、每页的记录数、页码、排序的列名、排序类型(asc、desc)</param>
        /// <param name="keywords">查询的关键词</param>
        /// <param name="partyJoin22OID">由上一层表ID，绑定本层数据</param>
        /// <returns>Json格式数据</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin22OID)
        {
            // Timing starts before the query, so costtime covers the data fetch and is reported to
            // the grid next to the paging values.
            var watch = CommonHelper.TimerStart();

            // jqgridparam is passed by ref so the business layer can write total, page and records
            // back into it; those values are read below, so the JSON must be built after this
            // call.
            IList<PartyJoin22> list = _IPartyJoin22Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Select is deferred, so the rows, including each creator-name lookup, are only built
            // when ToJson enumerates them, after costtime has already been taken.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = list.Select(entity => new
                {
                    cid = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                    PartyJoin22OID = entity.PartyJoin22OID,
                    UserID = entity.UserID,
                    UserName = entity.UserName,
                    Gender = entity.Gender,
                    Peoples = entity.Peoples,
                    CalendarBirth = entity.CalendarBirth == null ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    QdJrPartyBranchTime = entity.QdJrPartyBranchTime == null ? "" : entity.QdJrPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    QdJrPartyBranch_FK = entity.QdJrPartyBranch_FK,
                    QdJrPartyBranchName = entity.QdJrPartyBranchName,
                    QdFzPartyBranchTime = entity.QdFzPartyBranchTime == null ? "" : entity.QdFzPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    QdFzPartyBranch_FK = entity.QdFzPartyBranch_FK,
                    QdFzPartyBranchName = entity.QdFzPartyBranchName,
                    JsPartyBranchTime = entity.JsPartyBranchTime == null ? "" : entity.JsPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    JsPartyBranch_FK = entity.JsPartyBranch_FK,
                    JsPartyBranchName = entity.JsPartyBranchName,
                    Opinion = entity.Opinion,
                    IsFinished = entity.IsFinished,
                    FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    IDN = entity.IDN,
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
                })

            };
            // Each row whose Sys_Creater is not the empty Guid causes one _ITUserBll lookup while
            // serializing: a page of 20 rows from 20 creators means up to 20 lookups. Nullable
            // dates become "" when empty, or else the invariant "yyyy-MM-dd HH:mm:ss" text, so the
            // output does not depend on server culture.
            return Content(jsonData.ToJson());
        }

        /// <summary>
        /// 列表Json格式数据绑定，用于jqGrid表格数据绑定
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数信息集.总记录数、每页的记录数、页码、排序的列名、排序类型(asc、desc)</param>
        /// <param name="keywords">查询的关键词</param>
        /// <param name="partyJoin22OID">由上一层表ID，绑定本层数据</param>
        /// <returns>Json格式数据</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin22OID)
        {
            // Same timing and grid envelope as ListJsonForGrid; only the business-layer query
            // differs.
            var watch = CommonHelper.TimerStart();
            // FindSelfUnstartInfo also takes jqgridparam by ref and fills the paging totals that
            // the envelope below reads.
            IList<PartyJoin22> list = _IPartyJoin22Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // The row projection matches ListJsonForGrid field for field, so the same grid column
            // model can bind to either action; a field added to one should be added to the other.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = list.Select(entity => new
                {
                    cid = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                    PartyJoin22OID = entity.PartyJoin22OID,
                    UserID = entity.UserID,
                    UserName = entity.UserName,
                    Gender = entity.Gender,
                    Peoples = entity.Peoples,
                    CalendarBirth = entity.CalendarBirth == null ? "" : entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    QdJrPartyBranchTime = entity.QdJrPartyBranchTime == null ? "" : entity.QdJrPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    QdJrPartyBranch_FK = entity.QdJrPartyBranch_FK,
                    QdJrPartyBranchName = entity.QdJrPartyBranchName,
                    QdFzPartyBranchTime = entity.QdFzPartyBranchTime == null ? "" : entity.QdFzPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    QdFzPartyBranch_FK = entity.QdFzPartyBranch_FK,
                    QdFzPartyBranchName = entity.QdFzPartyBranchName,
                    JsPartyBranchTime = entity.JsPartyBranchTime == null ? "" : entity.JsPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    JsPartyBranch_FK = entity.JsPartyBranch_FK,
                    JsPartyBranchName = entity.JsPartyBranchName,
                    Opinion = entity.Opinion,
                    IsFinished = entity.IsFinished,
                    FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                    IDN = entity.IDN,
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
                })
            };
            // As in the main grid action, creator names are looked up lazily, one per row with a
            // non-empty Sys_Creater, while ToJson writes the rows.
            return Content(jsonData.ToJson());
        }

        /// <summary>
        /// 返回绑定PartyJoin22下拉框的Json数据
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数信息集.总记录数、每页的记录数、页码、排序的列名、排序类型(asc、desc)</param>
        /// <param name="keywords">查询的关键词</param>
        /// <param name="PartyJoin22OID">由上一层表ID，绑定本层数据</param>
        /// <returns>Json格式数据</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin22OID)
        {
            // The empty list is only a starting value; one of the two branches below always
            // replaces it.
            IList<PartyJoin22> results = new List<PartyJoin22>();
            // A non-empty PartyJoin22OID selects the by-id lookup and ignores keywords and paging;
            // null or "" falls back to the keyword list with grid paging.
            if (PartyJoin22OID != null && PartyJoin22OID != "")
                results = _IPartyJoin22Bll.FindListById(PartyJoin22OID);
            else
                results = _IPartyJoin22Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each record becomes a dropdown option: id and value carry PartyJoin22OID and text
            // and name carry UserID, so the option shows the user Guid and submits the record key.
            var jsonData = results.Select(entity => new
            {
                id = entity.PartyJoin22OID,
                text = entity.UserID,
                value = entity.PartyJoin22OID,
                name = entity.UserID
            });
            // An empty result serializes to an empty JSON array, not an error.
            return Content(jsonData.ToJson());
        }
        #endregion

        /// <summary>
        /// 返回Json格式实体数据
        /// </summary>
        /// <param name="KeyValue">主键，此处为PartyJoin22OID</param>
        /// <returns>Json格式实体数据</returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A non-empty key loads the stored record for editing; an empty key gives a blank
            // entity so the same action feeds the "new" form.
            PartyJoin22 entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException for a key that is not a Guid, and nothing here
                // catches it, so the request fails instead of returning JSON.
                entity = _IPartyJoin22Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // The blank entity's empty fields are replaced by the defaults in the projection
                // below.
                entity = new PartyJoin22();
            }
            // Defaults for a blank or partly filled record: an empty PartyJoin22OID gets a fresh
            // Guid, missing strings become "", nullable flags become true, OrderNo becomes 0, IDN
            // comes from the logged-in user, and missing dates become the current time. Those
            // current-time strings use DateTime.Now.ToString(), which follows server culture,
            // while stored dates use the fixed invariant pattern, so the two text forms can
            // differ.
            var jsonData = new
            {
                cid = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PartyJoin22OID = entity.PartyJoin22OID == default(Guid) ? Guid.NewGuid() : entity.PartyJoin22OID,
                UserID = entity.UserID == default(Guid) ? default(Guid) : entity.UserID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                Gender = entity.Gender == null ? true : entity.Gender,
                Peoples = entity.Peoples == null ? "" : entity.Peoples,
                CalendarBirth = entity.CalendarBirth == null ? DateTime.Now.ToString() : entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                QdJrPartyBranchTime = entity.QdJrPartyBranchTime == null ? DateTime.Now.ToString() : entity.QdJrPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                QdJrPartyBranch_FK = entity.QdJrPartyBranch_FK == default(Guid) ? default(Guid) : entity.QdJrPartyBranch_FK,
                QdFzPartyBranchTime = entity.QdFzPartyBranchTime == null ? DateTime.Now.ToString() : entity.QdFzPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                QdFzPartyBranch_FK = entity.QdFzPartyBranch_FK == default(Guid) ? default(Guid) : entity.QdFzPartyBranch_FK,
                JsPartyBranchTime = entity.JsPartyBranchTime == null ? DateTime.Now.ToString() : entity.JsPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JsPartyBranch_FK = entity.JsPartyBranch_FK == default(Guid) ? default(Guid) : entity.JsPartyBranch_FK,
                QdJrPartyBranchName = entity.QdJrPartyBranchName == null ? "" : entity.QdJrPartyBranchName,
                QdFzPartyBranchName = entity.QdFzPartyBranchName == null ? "" : entity.QdFzPartyBranchName,
                JsPartyBranchName = entity.JsPartyBranchName == null ? "" : entity.JsPartyBranchName,
                Opinion = entity.Opinion == null ? "" : entity.Opinion,
                IsFinished = entity.IsFinished == null ? true : entity.IsFinished,
                FinishTime = entity.FinishTime == null ? DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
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
            // The whole anonymous object is serialized as one JSON object, which the form binds by
            // property name.
            string resu = jsonData.ToJson();
            return Content(resu);
        }
        /// <summary>
        /// 新增或修改PartyJoin22信息
        /// </summary>
        /// <param name="KeyValue">主键,由上一层表ID，绑定本层数据</param>
        /// <param name="formT">实例实体</param>
        /// <returns>返回成果标记，格式：成功/失败｜新PartyJoin22OID值</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin22 formT)
        {
            // Any exception in loading, parsing or saving is turned into a failure JsonMessage
            // below, so the client always gets a JSON reply.
            try
            {
                // This instance is used as is only when creating; on edit it is replaced by the
                // record loaded from the store.
                PartyJoin22 entity = new PartyJoin22();
                string reStr = "";
                // A non-empty KeyValue means edit and an empty one means create; the same test
                // decides the audit fields below.
                if (KeyValue == "")
                {
                    reStr = "新增成功。";
                }
                else
                {
                    reStr = "编辑成功。";
                }
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // A malformed key makes Guid.Parse throw, which lands in the catch and comes
                    // back as "操作失败：" plus the exception message.
                    entity = _IPartyJoin22Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record always gets a server-made Guid; any PartyJoin22OID posted in
                    // formT, such as the one EntityJson made up for a blank form, is not used.
                    entity.PartyJoin22OID = Guid.NewGuid();
                }

                // Posted fields are copied one by one onto the entity. IsTemp, IsChecked, IsValid,
                // DelFlag and OrderNo are not copied, so on edit they keep their stored values
                // whatever the form sends.
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.Gender = formT.Gender;
                entity.Peoples = formT.Peoples;
                entity.CalendarBirth = formT.CalendarBirth;
                entity.QdJrPartyBranchTime = formT.QdJrPartyBranchTime;
                entity.QdJrPartyBranch_FK = formT.QdJrPartyBranch_FK;
                entity.QdFzPartyBranchTime = formT.QdFzPartyBranchTime;
                entity.QdFzPartyBranch_FK = formT.QdFzPartyBranch_FK;
                entity.JsPartyBranchTime = formT.JsPartyBranchTime;
                entity.JsPartyBranch_FK = formT.JsPartyBranch_FK;
                entity.QdJrPartyBranchName = formT.QdJrPartyBranchName;
                entity.QdFzPartyBranchName = formT.QdFzPartyBranchName;
                entity.JsPartyBranchName = formT.JsPartyBranchName;
                entity.Opinion = formT.Opinion;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                // IDN always comes from the logged-in user, not from the form, so saving an
                // existing record sets it to the editor's IDN.
                entity.IDN = CurrentLoginUser.IDN;
                // Creation stamps Sys_CreateTime and Sys_Creater; editing stamps only EditDate and
                // EditUserId, so the creator fields of a loaded record stay as stored.
                if (string.IsNullOrEmpty(KeyValue))
                {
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
                ;
                // SaveOrUpdate receives either the new entity or the loaded one.
                _IPartyJoin22Bll.SaveOrUpdate(entity);
                // On success Code is "1" and Message holds the record's Guid, so the client can
                // take the key of a newly created record from the reply.
                JsonMessage json_ = new JsonMessage();
                json_.Success = true;
                json_.Code = "1";
                json_.Message = entity.PartyJoin22OID.ToString();

                return this.Content(json_.ToString());
            }
            catch (Exception ex)
            {
                // On failure Success is false, Code is "-1" and Message carries the exception text
                // after a fixed prefix.
                JsonMessage json_ = new JsonMessage();
                json_.Success = false;
                json_.Code = "-1";
                json_.Message = "操作失败：" + ex.Message;
                return this.Content(json_.ToString());
            }

        }
        /// <summary>
        /// 删除实例
        /// </summary>
        /// <param name="KeyValues">主键数组，此处为PartyJoin22OID</param>
        /// <returns>返回成功标记，格式：成功/失败</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Deletion runs inside one try, so any parse or delete error becomes a failure
            // JsonMessage instead of an unhandled exception.
            try
            {
                bool rs = true;
                string reStr = "删除失败。";
                // KeyValues is a comma-separated list of PartyJoin22OID Guids; an empty string
                // still splits into one empty element, which Guid.Parse then rejects.
                string[] keys = KeyValues.Split(',');
                foreach (string KeyValue in keys)
                {
                    reStr = "有被引用的地方，不能删除。";
                }
                if (rs == true)
                {
                    // Keys are deleted one at a time in list order with no rollback here: for two
                    // comma-separated ids where the second is malformed, the first is already
                    // deleted before the exception goes to the catch.
                    foreach (string KeyValue in keys)
                    {
                        _IPartyJoin22Bll.Delete(Guid.Parse(KeyValue));
                    }
                    reStr = "删除成功。";
                }

                // Success returns Code "1" with the message text that reStr holds at this point.
                JsonMessage json_ = new JsonMessage();
                json_.Success = true;
                json_.Code = "1";
                json_.Message = reStr;
                return this.Content(json_.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage json_ = new JsonMessage();
                json_.Success = false;
                json_.Code = "-1";
                json_.Message = "操作失败：" + ex.Message;
                return this.Content(json_.ToString());
            }
        }


        /// <summary>
        /// Renders the action's default view without a model.
        /// </summary>
        public ActionResult YuBeiPartyRecordForm()
        {
            return View();
        }

        /// <summary>
        /// Renders the action's default view without a model.
        /// </summary>
        public ActionResult EditView(string KeyValues)
        {
            return View();
        }

        //入党转正
        [HttpPost]
        public ActionResult SubmitFormPartyJoin22(string KeyValue, PartyJoin22 formT)
        {
            // Errors from building the entity or from PartyJoin22_Finish become a JsonMessage with
            // Code "-1", as in SubmitForm.
            try
            {
                PartyJoin22 entity = new PartyJoin22();
                string reStr = "";
                reStr = "新增成功。";
                // This action always builds a new record with a server-made Guid; it never loads
                // an existing one, whatever KeyValue holds.
                entity.PartyJoin22OID = Guid.NewGuid();
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.Gender = formT.Gender;
                entity.Peoples = formT.Peoples;
                entity.CalendarBirth = formT.CalendarBirth;
                entity.QdJrPartyBranchTime = formT.QdJrPartyBranchTime;
                entity.QdJrPartyBranch_FK = formT.QdJrPartyBranch_FK;
                entity.QdFzPartyBranchTime = formT.QdFzPartyBranchTime;
                entity.QdFzPartyBranch_FK = formT.QdFzPartyBranch_FK;
                entity.JsPartyBranchTime = formT.JsPartyBranchTime;
                entity.JsPartyBranch_FK = formT.JsPartyBranch_FK;
                entity.QdJrPartyBranchName = formT.QdJrPartyBranchName;
                entity.QdFzPartyBranchName = formT.QdFzPartyBranchName;
                entity.JsPartyBranchName = formT.JsPartyBranchName;
                entity.Opinion = formT.Opinion;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                // As in SubmitForm, IDN and the creator audit fields come from the logged-in user,
                // not from the posted form.
                entity.IDN = CurrentLoginUser.IDN;
                entity.Sys_CreateTime = DateTime.Now;
                entity.Sys_Creater = CurrentUserId;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // Instead of SaveOrUpdate, the new entity goes to PartyJoin22_Finish together with
                // the applicant's UserID and the acting user's id, both as Guid strings.
                _IPartyJoin22Bll.PartyJoin22_Finish(entity, formT.UserID.ToString(), CurrentUserId.ToString());
                // Success returns the new record's Guid in Message, matching the SubmitForm reply
                // format.
                JsonMessage json_ = new JsonMessage();
                json_.Success = true;
                json_.Code = "1";
                json_.Message = entity.PartyJoin22OID.ToString();

                return this.Content(json_.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage json_ = new JsonMessage();

                json_.Success = false;
                json_.Code = "-1";
                json_.Message = "操作失败：" + ex.Message;
                return this.Content(json_.ToString());
            }

        }
        /// <summary>
        /// 返回Json格式实体数据
        /// </summary>
        /// <param name="KeyValue">主键，此处为PartyJoin22OID</param>
        /// <returns>Json格式实体数据</returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJsonYuBeiPartyRecordForm(string KeyValue)
        {
            // KeyValue must be a valid record Guid; there is no empty-key branch here, and a
            // malformed value throws before any JSON is built.
            PartyJoin22 entity = _IPartyJoin22Bll.LoadFromId(Guid.Parse(KeyValue));
            //这里  KeyValue 为对象实例编号
            string flowInt = _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue).Tables[0].Rows[0]["FlowInstanceId"].ToString();
            // One-element arrays passed together to the opinion query: the property name, the flow
            // instance id, and an equals operator.
            string[] blcs = { "proceIntId" }; string[] blms = { flowInt }; string[] blgs = { "=" };

            // A fresh JqGridParam is passed because the query method needs one by ref; no paging
            // or sort values from the request go into it.
            JqGridParam jqgridparam = new JqGridParam();
            IList<TEntityWorkItemOpinion> jcGzLists = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridparam, blcs, blms, blgs);

            // Each approval stage has three strings (opinion, DomainName, creation time) that stay
            // "" unless a matching opinion is found, so stages not yet reached come out as empty
            // fields.
            string unit_Opinion = "";
            string unit_Unit = "";
            string unit_CreaTime = "";

            string partys_Opinion = "";
            string partys_Partys = "";
            string partys_CreaTime = "";

            string part_Opinion = "";
            string part_Part = "";
            string part_CreaTime = "";

            string region_Opinion = "";
            string region_Region = "";
            string region_CreaTime = "";

            string busDepart_Opinion = "";
            string busDepart_BusDepart = "";
            string busDepart_CreaTime = "";

            string familyDepRsrcSta_Opinion = "";
            string familyDepRsrcSta_FamilyDepRsrcSta = "";
            string familyDepRsrcSta_CreaTime = "";

            string depCommitPartyBranch_Opinion = "";
            string depCommitPartyBranch_DepCommitPartyBranch = "";
            string depCommitPartyBranch_CreaTime = "";
            // Opinions are sorted into stages by ActDefId. If several opinions share one ActDefId,
            // the last one in list order overwrites the earlier ones.
            foreach (TEntityWorkItemOpinion jcGzModel in jcGzLists)
            {
                // The case labels must match the activity ids the workflow stores; an ActDefId
                // that matches none of them falls to default and is dropped.
                switch (jcGzModel.ActDefId)
                {
                    //团组织
                    case "PartyJoin_Wor7_Act2":
                        unit_Opinion = jcGzModel.Opinion;
                        unit_Unit = jcGzModel.DomainName;
                        // CreateTime.ToString() uses server culture, unlike the fixed invariant
                        // pattern used for the entity's own dates.
                        unit_CreaTime = jcGzModel.CreateTime.ToString();
                        break;
                    //党支部
                    case "PartyJoin_Wor7_Act3":
                        partys_Opinion = jcGzModel.Opinion;
                        partys_Partys = jcGzModel.DomainName;
                        partys_CreaTime = jcGzModel.CreateTime.ToString();
                        break;
                    //党小组
                    case "PartyJoin_Wor7_Act4":
                        part_Opinion = jcGzModel.Opinion;
                        part_Part = jcGzModel.DomainName;
                        part_CreaTime = jcGzModel.CreateTime.ToString();
                        break;
                    //分公司机关党委
                    case "PartyJoin_Wor7_Act5":
                        region_Opinion = jcGzModel.Opinion;
                        region_Region = jcGzModel.DomainName;
                        region_CreaTime = jcGzModel.CreateTime.ToString();
                        break;
                    //常务工作部
                    case "PartyJoin_Wor7_Act6":
                        busDepart_Opinion = jcGzModel.Opinion;
                        busDepart_BusDepart = jcGzModel.DomainName;
                        busDepart_CreaTime = jcGzModel.CreateTime.ToString();
                        break;
                    //家属资源部
                    case "PartyJoin_Wor7_Act7":
                        familyDepRsrcSta_Opinion = jcGzModel.Opinion;
                        familyDepRsrcSta_FamilyDepRsrcSta = jcGzModel.DomainName;
                        familyDepRsrcSta_CreaTime = jcGzModel.CreateTime.ToString();
                        break;
                    //分党委
                    case "PartyJoin_Wor7_Act8":
                        depCommitPartyBranch_Opinion = jcGzModel.Opinion;
                        depCommitPartyBranch_DepCommitPartyBranch = jcGzModel.DomainName;
                        depCommitPartyBranch_CreaTime = jcGzModel.CreateTime.ToString();
                        break;
                    // Opinions from other activities are ignored.
                    default:
                        break;
                }
            }
            // The entity part repeats the defaults of EntityJson, so the shared fields bind the
            // same way; the seven stage groups follow as flat fields.
            var jsonData = new
            {
                cid = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",//用实体里最后一次修改的人
                PartyJoin22OID = entity.PartyJoin22OID == default(Guid) ? Guid.NewGuid() : entity.PartyJoin22OID,
                UserID = entity.UserID == default(Guid) ? default(Guid) : entity.UserID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                Gender = entity.Gender == null ? true : entity.Gender,
                Peoples = entity.Peoples == null ? "" : entity.Peoples,
                CalendarBirth = entity.CalendarBirth == null ? DateTime.Now.ToString() : entity.CalendarBirth.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                QdJrPartyBranchTime = entity.QdJrPartyBranchTime == null ? DateTime.Now.ToString() : entity.QdJrPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                QdJrPartyBranch_FK = entity.QdJrPartyBranch_FK == default(Guid) ? default(Guid) : entity.QdJrPartyBranch_FK,
                QdFzPartyBranchTime = entity.QdFzPartyBranchTime == null ? DateTime.Now.ToString() : entity.QdFzPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                QdFzPartyBranch_FK = entity.QdFzPartyBranch_FK == default(Guid) ? default(Guid) : entity.QdFzPartyBranch_FK,
                JsPartyBranchTime = entity.JsPartyBranchTime == null ? DateTime.Now.ToString() : entity.JsPartyBranchTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                JsPartyBranch_FK = entity.JsPartyBranch_FK == default(Guid) ? default(Guid) : entity.JsPartyBranch_FK,
                QdJrPartyBranchName = entity.QdJrPartyBranchName == null ? "" : entity.QdJrPartyBranchName,
                QdFzPartyBranchName = entity.QdFzPartyBranchName == null ? "" : entity.QdFzPartyBranchName,
                JsPartyBranchName = entity.JsPartyBranchName == null ? "" : entity.JsPartyBranchName,
                Opinion = entity.Opinion == null ? "" : entity.Opinion,
                IsFinished = entity.IsFinished == null ? true : entity.IsFinished,
                FinishTime = entity.FinishTime == null ? DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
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
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
                unit_Opinion = unit_Opinion,
                unit_Unit = unit_Unit,
                unit_CreaTime = unit_CreaTime,
                partys_Opinion = partys_Opinion,
                partys_Partys = partys_Partys,
                partys_CreaTime = partys_CreaTime,
                part_Opinion = part_Opinion,
                part_Part = part_Part,
                part_CreaTime = part_CreaTime,
                region_Opinion = region_Opinion,
                region_Region = region_Region,
                region_CreaTime = region_CreaTime,
                busDepart_Opinion = busDepart_Opinion,
                busDepart_BusDepart = busDepart_BusDepart,
                busDepart_CreaTime = busDepart_CreaTime,
                familyDepRsrcSta_Opinion = familyDepRsrcSta_Opinion,
                familyDepRsrcSta_FamilyDepRsrcSta = familyDepRsrcSta_FamilyDepRsrcSta,
                familyDepRsrcSta_CreaTime = familyDepRsrcSta_CreaTime,
                depCommitPartyBranch_Opinion = depCommitPartyBranch_Opinion,
                depCommitPartyBranch_DepCommitPartyBranch = depCommitPartyBranch_DepCommitPartyBranch,
                depCommitPartyBranch_CreaTime = depCommitPartyBranch_CreaTime
            };
            // The combined record and approval fields are returned as one JSON object for the form
            // to fill by property name.
            string resu = jsonData.ToJson();
            return Content(resu);
        }
    }
}
