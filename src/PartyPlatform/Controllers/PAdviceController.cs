/*
 * Serves JSON and views for PAdvice records: two paged grid listings, a dropdown list, one record
 * with display defaults for an edit form, a print payload, create or update, and delete. The BLL
 * properties are set from outside the class; _ITUserBll, CurrentLoginUser and CurrentUserId are
 * used but not declared here, so they come from PublicController. Listing methods pass a
 * JqGridParam by ref so the BLL can fill in paging totals before they are read. Write methods
 * catch every exception and return a JsonMessage with Code "-1" instead of throwing.
 * EntityJsonForPrint combines the advice with its participants and a workflow opinion.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Linq;
using System;

using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Linq.Expressions;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    ///PAdvice
    /// </summary>   
    public class PAdviceController:PublicController
    {
        #region 自动属性
        //操作EntityBLL：Public PAdvice对象
        public IPAdviceBll _IPAdviceBll { get; set; }
        //操作EntityBLL：Public PParticipant对象
        public IPParticipantBll _IPParticipantBll { get; set; }
        //操作EntityBLL：Public TEntityWorkItem对象
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        //操作EntityBLL：Public TEntityWorkItemOpinion对象
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }
        //操作EntityBLL：Public TOrganize对象
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        #endregion 自动属性

        //
        // GET:Areas/PartyPlatform/PAdvice/ListJsonForGrid
        /// <summary>
        /// Json(LitJson)
        ///</summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,string pAdviceOID)
        {
            // The timer starts before the BLL query, so costtime covers the database fetch.
            var st = CommonHelper.TimerStart();
            // jqgridparam goes in by ref, and total, page and records are read after this call, so
            // the object must be built after it.
            var list = _IPAdviceBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // The rows query is deferred, so costtime is taken before any row is projected; the
            // per-row user lookups run later, when ToJson enumerates rows.
            var ret =  new
                {
                    total = jqgridparam.total,
                    page = jqgridparam.page,
                    records = jqgridparam.records,
                    costtime = CommonHelper.TimerEnd(st),
                    rows = (
                        from entity in list
                        select new
                        {
                            // An empty creator id gives "" and skips the lookup; any other id
                            // costs one user lookup per row.
                            Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            PAdviceOID = entity.PAdviceOID,
                            AdviceName = entity.AdviceName,
                            AdviceContent = entity.AdviceContent,
                            Benefit = entity.Benefit,
                            Implementation = entity.Implementation,
                            Opinion = entity.Opinion,
                            IsPublic = entity.IsPublic,
                            Score = entity.Score,
                            RealScore = entity.RealScore,
                            CanComment = entity.CanComment,
                            HitRate = entity.HitRate,
                            PV = entity.PV,
                            GoodHit = entity.GoodHit,
                            BadHit = entity.BadHit,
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
                            Backup5 = entity.Backup5,
                        }
                    ),
                };
             
           // The anonymous object is serialized as text with the ToJson extension and sent as raw
           // content.
           return Content(ret.ToJson());
        }

        //
        // GET:Areas/PartyPlatform/PAdvice/ListSelfJsonForGrid
        /// <summary>
        /// Json(LitJson)
        ///</summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pAdviceOID)
        {
            // Same response shape as ListJsonForGrid; only the list source differs.
            var st = CommonHelper.TimerStart();
            // FindSelfUnstartInfo fills jqgridparam by ref in the same way as
            // FindListByForeignKeys.
            var list = _IPAdviceBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var ret = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(st),
                rows = (
                    from entity in list
                    select new
                    {
                        // Same creator rule as the other grid: "" for Guid.Empty, otherwise one
                        // user lookup per row.
                        Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                        PAdviceOID = entity.PAdviceOID,
                        AdviceName = entity.AdviceName,
                        AdviceContent = entity.AdviceContent,
                        Benefit = entity.Benefit,
                        Implementation = entity.Implementation,
                        Opinion = entity.Opinion,
                        IsPublic = entity.IsPublic,
                        Score = entity.Score,
                        RealScore = entity.RealScore,
                        CanComment = entity.CanComment,
                        HitRate = entity.HitRate,
                        PV = entity.PV,
                        GoodHit = entity.GoodHit,
                        BadHit = entity.BadHit,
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
                        Backup5 = entity.Backup5,
                    }
                ),
            };

            return Content(ret.ToJson());
        }

        //
	    // GET:Areas/PartyPlatform/PAdvice/ListJsonForDdl
        /// <summary>
        /// Json(LitJson)
        ///</summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PAdviceOID)
        {
            // This empty list is always replaced by one of the two branches below.
            IList<PAdvice> list = new List<PAdvice>();
            // Null and "" are treated alike, so a missing id falls back to the paged keyword
            // search.
            if (PAdviceOID != null && PAdviceOID != "")
                list = _IPAdviceBll.FindListById(PAdviceOID);
            else
                list = _IPAdviceBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item carries id and value for the dropdown, plus the same two values under
            // their entity names.
            var ret = from entity in list
                      select new
                      {
                          // id holds the Guid and value holds the name; the name is what the user
                          // sees.
                          id = entity.PAdviceOID,
                          value = entity.AdviceName,
                          PAdviceOID = entity.PAdviceOID,
                          AdviceName = entity.AdviceName,
                      };
            // Here JsonHelper.ToJson is called directly rather than as an extension.
            return Content(JsonHelper.ToJson(ret));
        }

        //
	    // GET:Areas/PartyPlatform/PAdvice/EntityJson
	    /// <summary>
		/// Json(LitJson)
		/// </summary>
        [HttpPost, ValidateInput(false)]
		public ActionResult EntityJson(string KeyValue)
		{
			// dic is assigned in both branches, so the projection below never sees null from this
			// method.
			PAdvice dic = null;
			if (!string.IsNullOrEmpty(KeyValue))
			{
				// Guid.Parse throws on a malformed key, and nothing in this method catches that.
				dic = _IPAdviceBll.LoadFromId(Guid.Parse(KeyValue));
			}
			else
			{
				// A blank entity lets the same projection below produce defaults for a new-record
				// form.
				dic = new PAdvice()
				{
				};
			}
            // Defaults: null strings become "", nullable flags true, numbers 0, and IDN the
            // current user's. An empty id gets a fresh Guid that changes on each call. Missing
            // times become DateTime.Now.ToString() in the server culture, while stored times use
            // the fixed invariant "yyyy-MM-dd HH:mm:ss", where 2:05 pm prints as 14:05:00.
            var entity = new
            {
                Creater = dic.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(dic.Sys_Creater).UserName,
                PAdviceOID = dic.PAdviceOID == Guid.Empty ? Guid.NewGuid() : dic.PAdviceOID, 
                AdviceName = dic.AdviceName == null ? "" : dic.AdviceName, 
                AdviceContent = dic.AdviceContent == null ? "" : dic.AdviceContent, 
                Benefit = dic.Benefit == null ? "" : dic.Benefit, 
                Implementation = dic.Implementation == null ? "" : dic.Implementation, 
                Opinion = dic.Opinion == null ? "" : dic.Opinion, 
                IsPublic = dic.IsPublic == null ? true : dic.IsPublic, 
                Score = dic.Score == null ? 0 : dic.Score, 
                RealScore = dic.RealScore == null ? 0 : dic.RealScore, 
                CanComment = dic.CanComment == null ? true : dic.CanComment, 
                HitRate = dic.HitRate == null ? 0 : dic.HitRate, 
                PV = dic.PV == null ? 0 : dic.PV, 
                GoodHit = dic.GoodHit == null ? 0 : dic.GoodHit, 
                BadHit = dic.BadHit == null ? 0 : dic.BadHit, 
                Status = dic.Status == null ? "" : dic.Status, 
                IDN = dic.IDN == null ? CurrentLoginUser.IDN : dic.IDN, 
                StartFlowFlag = dic.StartFlowFlag == null ? true : dic.StartFlowFlag, 
                IsFlowEnd = dic.IsFlowEnd == null ? true : dic.IsFlowEnd, 
                Sys_CreateTime = dic.Sys_CreateTime==null? System.DateTime.Now.ToString():dic.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), 
                Sys_Creater = dic.Sys_Creater == Guid.Empty ?  Guid.Empty : dic.Sys_Creater, 
                EditDate = dic.EditDate==null? System.DateTime.Now.ToString():dic.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo), 
                EditUserId = dic.EditUserId == Guid.Empty ?  Guid.Empty : dic.EditUserId, 
                IsTemp = dic.IsTemp == null ? true : dic.IsTemp, 
                IsChecked = dic.IsChecked == null ? true : dic.IsChecked, 
                IsValid = dic.IsValid == null ? true : dic.IsValid, 
                DelFlag = dic.DelFlag == null ? true : dic.DelFlag, 
                OrderNo = dic.OrderNo == null ? 0 : dic.OrderNo, 
                Backup1 = dic.Backup1 == null ? "" : dic.Backup1, 
                Backup2 = dic.Backup2 == null ? "" : dic.Backup2, 
                Backup3 = dic.Backup3 == null ? "" : dic.Backup3, 
                Backup4 = dic.Backup4 == null ? "" : dic.Backup4, 
                Backup5 = dic.Backup5 == null ? "" : dic.Backup5, 
            };
			// The result is returned as text content from a POST-only action.
			return Content(entity.ToJson());
		}

	    //
        // GET:Areas/PartyPlatform/PAdvice/EntityJsonForPrint
        /// <summary>
        /// Json(LitJson)
        /// </summary>
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            // dic starts null and gets a loaded record or a blank one.
            PAdvice dic = null;
            // Only the empty string selects the blank entity.
            if (KeyValue != "")
            {
                // A non-empty key must parse as a Guid, or Guid.Parse throws.
                dic = _IPAdviceBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                dic = new PAdvice()
                {
                };
            }
            //  选择参会单位
            IList<PParticipant> listparty = new List<PParticipant>();
            // One JqGridParam is passed by ref to both queries below, so whatever the participant
            // query writes into it is what the opinion query receives.
            JqGridParam param = new JqGridParam();
            // Participants are looked up by the advice key with empty keywords.
            listparty = _IPParticipantBll.FindParticipantByEntity(ref param, "", KeyValue);
            // One row per participant and five columns; three participants give a 3×5 array.
            string[,] arr = new string[listparty.Count, 5];
            // Columns in order: participant name, organization name, work age as text, post, work
            // title.
            for (int j = 0; j < listparty.Count; j++)
            {
                arr[j, 0] = listparty[j].ParticipantName;
                arr[j, 1] = listparty[j].OrgName;
                arr[j, 2] = listparty[j].WorkAge.ToString();
                arr[j, 3] = listparty[j].Post;
                arr[j, 4] = listparty[j].WorkTitle;
            }

            #region 取得审批单审批原义
            // Takes FlowInstanceId from the first row of the first table. If no process instance
            // row exists for the key, the indexing throws.
            string proceIntId = _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue).Tables[0].Rows[0]["FlowInstanceId"].ToString();
            // The three arrays line up by index into one condition: proceIntId = the instance id
            // found above.
            string[] PropNameArr1 = new[]{"proceIntId" };
            string[] PropValueArr1 = new[] { proceIntId  };
            string[] operArr1 = new[] { "=" };
            // The call returns every opinion recorded for that flow instance.
            IList<TEntityWorkItemOpinion> opinionList = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref param, PropNameArr1, PropValueArr1, operArr1);
            // It stays "" when no opinion matches the activity below.
            string opinionStr = "";
            foreach (TEntityWorkItemOpinion op in opinionList)
            {
                // break only leaves the switch, so the loop goes on; if several opinions carry
                // that activity id, the last one in list order wins.
                switch (op.ActDefId)
                {
                    case "PAdvice_Wor1_Act2":
                        opinionStr = op.Opinion;
                        break;
                }
            }
            #endregion

            // Same defaults as EntityJson, but AdviceName gets a fixed label prefix and
            // AdviceName1 keeps the bare name. Creation time is date-only in year-month-day form.
            // CompanyID is replaced by the organization's name, or "" for an empty Guid. The
            // participant array and the chosen opinion are added.
            var entity = new
            {
                Creater = dic.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(dic.Sys_Creater).UserName,
                PAdviceOID = dic.PAdviceOID == Guid.Empty ? Guid.NewGuid() : dic.PAdviceOID,
                AdviceName = dic.AdviceName == null ? "" : "合理化建议名称:"+dic.AdviceName,
                AdviceName1 = dic.AdviceName == null ? "" : dic.AdviceName,
                AdviceContent = dic.AdviceContent == null ? "" : dic.AdviceContent,
                Benefit = dic.Benefit == null ? "" : dic.Benefit,
                Implementation = dic.Implementation == null ? "" : dic.Implementation,
                Opinion = dic.Opinion == null ? "" : dic.Opinion,
                IsPublic = dic.IsPublic == null ? true : dic.IsPublic,
                Score = dic.Score == null ? 0 : dic.Score,
                RealScore = dic.RealScore == null ? 0 : dic.RealScore,
                CanComment = dic.CanComment == null ? true : dic.CanComment,
                HitRate = dic.HitRate == null ? 0 : dic.HitRate,
                PV = dic.PV == null ? 0 : dic.PV,
                GoodHit = dic.GoodHit == null ? 0 : dic.GoodHit,
                BadHit = dic.BadHit == null ? 0 : dic.BadHit,
                Status = dic.Status == null ? "" : dic.Status,
                IDN = dic.IDN == null ? CurrentLoginUser.IDN : dic.IDN,
                StartFlowFlag = dic.StartFlowFlag == null ? true : dic.StartFlowFlag,
                IsFlowEnd = dic.IsFlowEnd == null ? true : dic.IsFlowEnd,
                Sys_CreateTime = dic.Sys_CreateTime == null ? System.DateTime.Now.ToString() : dic.Sys_CreateTime.Value.ToString("yyyy年MM月dd日", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = dic.Sys_Creater == Guid.Empty ? Guid.Empty : dic.Sys_Creater,
                EditDate = dic.EditDate == null ? System.DateTime.Now.ToString() : dic.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = dic.EditUserId == Guid.Empty ? Guid.Empty : dic.EditUserId,
                IsTemp = dic.IsTemp == null ? true : dic.IsTemp,
                IsChecked = dic.IsChecked == null ? true : dic.IsChecked,
                IsValid = dic.IsValid == null ? true : dic.IsValid,
                DelFlag = dic.DelFlag == null ? true : dic.DelFlag,
                OrderNo = dic.OrderNo == null ? 0 : dic.OrderNo,
                Backup1 = dic.Backup1 == null ? "" : dic.Backup1,
                Backup2 = dic.Backup2 == null ? "" : dic.Backup2,
                Backup3 = dic.Backup3 == null ? "" : dic.Backup3,
                Backup4 = dic.Backup4 == null ? "" : dic.Backup4,
                Backup5 = dic.Backup5 == null ? "" : dic.Backup5,
                CompanyID = MyExtensions.IsEmptyGuid(dic.CompanyID) ? "" : _ITOrganizeBll.FindEntityByGet(dic.CompanyID).OrgName,
                arr = arr,
                Opinion1 = opinionStr,

            };
            // ToJson turns the two-dimensional arr into the payload along with the scalar fields.
            return Content(entity.ToJson());
        }

	    //
        // POST:Areas/PartyPlatform/PAdvice/SubmitForm
		/// <summary>
		/// 提交EntityForm
		/// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PAdvice formT)
        {
			// Any failure, including a bad key or a failed save, becomes a failure message rather
			// than an exception.
			try
			{
                // For a new record this blank entity is kept; for an edit it is replaced by the
                // loaded one.
                PAdvice dic = new PAdvice();
                // The message is chosen by comparing KeyValue with the empty string, while the
                // branch below uses IsNullOrEmpty.
                string cMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    dic = _IPAdviceBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new id is made on the server; formT's PAdviceOID is never read, so any id
                    // shown in the blank form is not the one saved.
                    dic.PAdviceOID = Guid.NewGuid();
                }
                  
                // Only these editable fields are taken from the form. IsTemp, IsChecked, IsValid,
                // DelFlag, OrderNo, EditDate and EditUserId are not assigned here, so an edit
                // keeps their loaded values.
                dic.AdviceName = formT.AdviceName;
                dic.AdviceContent = formT.AdviceContent;
                dic.Benefit = formT.Benefit;
                dic.Implementation = formT.Implementation;
                dic.Opinion = formT.Opinion;
                dic.IsPublic = formT.IsPublic;
                dic.Score = formT.Score;
                dic.RealScore = formT.RealScore;
                dic.CanComment = formT.CanComment;
                dic.HitRate = formT.HitRate;
                dic.PV = formT.PV;
                dic.GoodHit = formT.GoodHit;
                dic.BadHit = formT.BadHit;
                dic.Status = formT.Status;
                // IDN and CompanyID are set from the logged-in user on every save, so editing
                // moves a record to the editor's IDN and company.
                dic.IDN = CurrentLoginUser.IDN;
                // Every save, edits included, clears both workflow flags.
                dic.StartFlowFlag = false;
                dic.IsFlowEnd = false;
                // Creation time and creator are set only on create, so edits keep the original
                // values.
                if (string.IsNullOrEmpty(KeyValue))
                    dic.Sys_CreateTime = System.DateTime.Now;
                dic.CompanyID = CurrentLoginUser.CompanyID;
                if (string.IsNullOrEmpty(KeyValue))
                    dic.Sys_Creater = CurrentUserId;
                dic.Backup1 = formT.Backup1;
                dic.Backup2 = formT.Backup2;
                dic.Backup3 = formT.Backup3;
                dic.Backup4 = formT.Backup4;
                dic.Backup5 = formT.Backup5;
                // One call covers both insert and update, depending on the entity.
                _IPAdviceBll.SaveOrUpdate(dic);

                // Code "1" marks success; cMessage tells create from edit.
                JsonMessage json = new JsonMessage() { Success = true, Code = "1", Message = cMessage };
                return Content(json.ToString());
			  }
			catch (Exception ex)
			{
                // The exception text is added after a fixed failure prefix and returned to the
                // client.
                JsonMessage json = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
		    }
        }

        //
        // POST:Areas/PartyPlatform/PAdvice/Delete
		/// <summary>
		/// 删除EntityForm
		/// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
			try
			{
			    // bReturn starts true.
			    bool bReturn = true;
                string cMessage = "删除失败。";
                // Keys are comma-separated, so "a,b" gives two keys. A trailing comma leaves an
                // empty element, which Guid.Parse rejects; a null KeyValues throws here. Both land
                // in the catch.
                string[] aKeyValues = KeyValues.Split(',');
                foreach (var item in aKeyValues)
                {
                        cMessage = "有被引用的地方，不能删除。";
                }
                if (bReturn == true)
                {
                    foreach (var item in aKeyValues)
                    {
                        // Keys are deleted one call at a time in input order. A key that fails to
                        // parse ends the loop after the calls before it have already run.
                        _IPAdviceBll.Delete(Guid.Parse(item));
                    }
                    // This overwrites whatever message was set before the deletions.
                    cMessage = "删除成功。";
                }

                // The success flag and the message are returned as JsonMessage text.
                JsonMessage json = new JsonMessage() { Success = true, Code="1",Message =  cMessage };
                return Content(json.ToString());
		    }
			catch (Exception ex)
			{
                // Same failure shape as SubmitForm: Success false, Code "-1", and the exception
                // message.
                JsonMessage json = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
		    }
        }
        
        #region 视图功能

        //
        // GET:Areas/PartyPlatform/PAdvice/QueryListForAll
        /// <summary>
        /// 查看表格视图
        /// </summary>
        public ActionResult QueryListForAll()
        {
            // Returns the view that matches this action's name by MVC convention; the grid data
            // comes from the JSON actions.
            return View();
        }

        //
        // GET:Areas/PartyPlatform/PAdvice/AdviceTable
        /// <summary>
        /// 查看表格视图
        /// </summary>
        public ActionResult AdviceTable()
        {
            // Renders the view named after this action, with no model passed.
            return View();
        }
        #endregion 视图功能
    }
}
