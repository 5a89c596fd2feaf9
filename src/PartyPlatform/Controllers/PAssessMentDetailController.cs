/*
 * Serves JSON for grids, dropdowns and edit forms over assessment detail records. Each record ties
 * a department to a score and comments, with optional links to an assessment group, an assessment
 * and an assessment item. Read actions query the detail business service and flatten each entity
 * into an anonymous object, turning every link into an Oid plus a display name before serializing
 * it. SubmitForm and SubmitComment load or create an entity, copy form fields, stamp the user and
 * time, resolve the three links through their own services and save. Delete removes records by
 * Oid. Write replies are a JsonMessage whose Code is 1 on success and negative on failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using Newtonsoft.Json.Linq;
using System.Data.OleDb;
using Newtonsoft.Json;
using System.Diagnostics;
using ZalraRen;
using ZalraRen.Data;
using ZalraRen.Service;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// CurrentLoginUser, CurrentUserId and _ITUserBll are used throughout but are not declared in
    /// this class; they come from PublicController.
    /// </summary>
    public class PAssessMentDetailController : PublicController
    {
        /// <summary>
        /// Business services for the detail records and for the three linked entity types. All are
        /// public settable properties and none is assigned inside this class.
        /// </summary>
        public IPAssessMentDetailBll _IPAssessMentDetailBll { get; set; }
		public IPAssessGroupBll _IPAssessGroupBll { get; set; }
		public IPAssessmentBll _IPAssessmentBll { get; set; }
		public IPAssessmentItemBll _IPAssessmentItemBll { get; set; }

		public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,string AssItem_FK ,string AssGroup_FK ,string AssessMent_FK ,string assessMentDetailOid)
        {
            Stopwatch timer = CommonHelper.TimerStart();
            // jqGrid sends the flattened column name as sidx, so three display columns are
            // rewritten to entity property paths before querying. For example AssGroup_FKName
            // becomes AssGroup_FK.Name, letting the sort use the linked group's name; any other
            // sidx passes through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "AssGroup_FKName")
            {
                jqgridparam.sidx = "AssGroup_FK.Name";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "AssessMent_FKName")
            {
                jqgridparam.sidx = "AssessMent_FK.Title";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "AssItem_FKName")
            {
                jqgridparam.sidx = "AssItem_FK.Title";
            }

            // jqgridparam is passed by ref, so total, page and records read below are the values
            // it holds after this call.
            IList<PAssessMentDetail> list = _IPAssessMentDetailBll.FindListByForeignKeys(ref jqgridparam, keywords ,AssItem_FK ,AssGroup_FK ,AssessMent_FK);
			// Anonymous-object initializers run in order, so costtime is taken before rows is
			// built. It therefore excludes the per-row creator lookups, which call _ITUserBll once
			// per row with a non-empty creator. Dates are formatted invariantly as yyyy-MM-dd
			// HH:mm:ss, and null dates become empty strings.
			var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = list.Select(entity => new
                {
					Sys_CreaterName = entity.Sys_Creater!=null&&entity.Sys_Creater!=Guid.Empty?_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName:"",
					AssessMentDetailOid=entity.AssessMentDetailOid,DepartmentOid=entity.DepartmentOid,IsPartyOrDepart=entity.IsPartyOrDepart,AssScore=entity.AssScore,AssComment=entity.AssComment,RequireComment=entity.RequireComment,Status=entity.Status,IDN=entity.IDN,StartFlowFlag=entity.StartFlowFlag,IsFlowEnd=entity.IsFlowEnd,Sys_CreateTime=entity.Sys_CreateTime != null ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", Sys_Creater=entity.Sys_Creater,EditDate=entity.EditDate != null ? ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", EditUserId=entity.EditUserId,IsTemp=entity.IsTemp,IsChecked=entity.IsChecked,IsValid=entity.IsValid,DelFlag=entity.DelFlag,OrderNo=entity.OrderNo,AssGroup_FKAssessGroupOid=entity.AssGroup_FK!=null?entity.AssGroup_FK.AssessGroupOid:Guid.Empty,AssGroup_FKName=entity.AssGroup_FK!=null?entity.AssGroup_FK.Name:"",AssessMent_FKAssessmentOid=entity.AssessMent_FK!=null?entity.AssessMent_FK.AssessmentOid:Guid.Empty,AssessMent_FKName=entity.AssessMent_FK!=null?entity.AssessMent_FK.Title:"",AssItem_FKAssessmentItemOid=entity.AssItem_FK!=null?entity.AssItem_FK.AssessmentItemOid:Guid.Empty,AssItem_FKName=entity.AssItem_FK!=null?entity.AssItem_FK.Title:""
                }
                ).ToArray()
            };
            return Content(JsonHelper.ToJson(jsonData));
        }
		
		/// <summary>
		/// Returns the same row shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo
		/// filtered by keywords alone. sidx is handed over without the display-column rewrite done
		/// in ListJsonForGrid.
		/// </summary>
		public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords,string AssItem_FK ,string AssGroup_FK ,string AssessMent_FK ,string assessMentDetailOid)
        {
            Stopwatch timer = CommonHelper.TimerStart();
            IList<PAssessMentDetail> list = _IPAssessMentDetailBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
			var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = list.Select(entity => new
                {
					Sys_CreaterName = entity.Sys_Creater!=null&&entity.Sys_Creater!=Guid.Empty?_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName:"",
					AssessMentDetailOid=entity.AssessMentDetailOid,DepartmentOid=entity.DepartmentOid,IsPartyOrDepart=entity.IsPartyOrDepart,AssScore=entity.AssScore,AssComment=entity.AssComment,RequireComment=entity.RequireComment,Status=entity.Status,IDN=entity.IDN,StartFlowFlag=entity.StartFlowFlag,IsFlowEnd=entity.IsFlowEnd,Sys_CreateTime=entity.Sys_CreateTime != null ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", Sys_Creater=entity.Sys_Creater,EditDate=entity.EditDate != null ? ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "", EditUserId=entity.EditUserId,IsTemp=entity.IsTemp,IsChecked=entity.IsChecked,IsValid=entity.IsValid,DelFlag=entity.DelFlag,OrderNo=entity.OrderNo,AssGroup_FKAssessGroupOid=entity.AssGroup_FK!=null?entity.AssGroup_FK.AssessGroupOid:Guid.Empty,AssGroup_FKName=entity.AssGroup_FK!=null?entity.AssGroup_FK.Name:"",AssessMent_FKAssessmentOid=entity.AssessMent_FK!=null?entity.AssessMent_FK.AssessmentOid:Guid.Empty,AssessMent_FKName=entity.AssessMent_FK!=null?entity.AssessMent_FK.Title:"",AssItem_FKAssessmentItemOid=entity.AssItem_FK!=null?entity.AssItem_FK.AssessmentItemOid:Guid.Empty,AssItem_FKName=entity.AssItem_FK!=null?entity.AssItem_FK.Title:""
                }
                ).ToArray()
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

		public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string AssItem_FK ,string AssGroup_FK ,string AssessMent_FK ,string AssessMentDetailOid)
        {
            IList<PAssessMentDetail> list = new List<PAssessMentDetail>();
            // A non-empty AssessMentDetailOid takes precedence and is looked up with FindListById,
            // ignoring keywords and links. Otherwise the foreign-key search runs as in the grid
            // action.
            if (AssessMentDetailOid != null && AssessMentDetailOid != "")
                list = _IPAssessMentDetailBll.FindListById(AssessMentDetailOid);
            else
                list = _IPAssessMentDetailBll.FindListByForeignKeys(ref jqgridparam, keywords ,AssItem_FK ,AssGroup_FK ,AssessMent_FK);
            // Each option uses the record Oid as id and value and DepartmentOid as both text and
            // title.
            var jsonData =
                list.Select(entity => new
                {
                    id = entity.AssessMentDetailOid, text = entity.DepartmentOid, value = entity.AssessMentDetailOid, title = entity.DepartmentOid
                }
                ).ToArray();
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// ValidateInput(false) switches off ASP.NET request validation for this action, so posted
        /// values containing markup are not rejected before the action runs.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
		public ActionResult EntityJson(string KeyValue)
        {
            PAssessMentDetail entity = null;
            // An empty KeyValue yields a fresh entity, so the reply carries form defaults for a
            // new record.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException on a malformed key, and this action has no
                // try/catch, so that error is not turned into a JsonMessage.
                entity = _IPAssessMentDetailBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PAssessMentDetail();
            }
            // Defaults when a value is missing: IDN of the logged-in user, every boolean flag
            // true, numbers 0, strings and link names empty, link Oids Guid.Empty. Missing dates
            // become DateTime.Now.ToString() in the server culture, not the fixed format used for
            // stored dates. SubmitForm saves a new record with StartFlowFlag and IsFlowEnd false,
            // not these true defaults.
            var linqentity = new
            {
					Sys_CreaterName = entity.Sys_Creater!=null&&entity.Sys_Creater!=Guid.Empty?_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName:"",
					AssessMentDetailOid=entity.AssessMentDetailOid != Guid.Empty ?entity.AssessMentDetailOid:Guid.Empty,DepartmentOid=entity.DepartmentOid != Guid.Empty ?entity.DepartmentOid:Guid.Empty,IsPartyOrDepart=entity.IsPartyOrDepart!=null?entity.IsPartyOrDepart:0,AssItem_FK=entity.AssItem_FK != null && entity.AssItem_FK.AssessmentItemOid != Guid.Empty?entity.AssItem_FK.AssessmentItemOid:Guid.Empty,AssGroup_FK=entity.AssGroup_FK != null && entity.AssGroup_FK.AssessGroupOid != Guid.Empty?entity.AssGroup_FK.AssessGroupOid:Guid.Empty,AssessMent_FK=entity.AssessMent_FK != null && entity.AssessMent_FK.AssessmentOid != Guid.Empty?entity.AssessMent_FK.AssessmentOid:Guid.Empty,AssScore=entity.AssScore!=null?entity.AssScore:0,AssComment=entity.AssComment==null?"":entity.AssComment,RequireComment=entity.RequireComment==null?"":entity.RequireComment,Status=entity.Status==null?"":entity.Status,IDN=entity.IDN!=null?entity.IDN:CurrentLoginUser.IDN,StartFlowFlag=entity.StartFlowFlag!=null?entity.StartFlowFlag:true,IsFlowEnd=entity.IsFlowEnd!=null?entity.IsFlowEnd:true,Sys_CreateTime=entity.Sys_CreateTime != null ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(), Sys_Creater=entity.Sys_Creater != Guid.Empty ?entity.Sys_Creater:Guid.Empty,EditDate=entity.EditDate != null ? ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(), EditUserId=entity.EditUserId != Guid.Empty ?entity.EditUserId:Guid.Empty,IsTemp=entity.IsTemp!=null?entity.IsTemp:true,IsChecked=entity.IsChecked!=null?entity.IsChecked:true,IsValid=entity.IsValid!=null?entity.IsValid:true,DelFlag=entity.DelFlag!=null?entity.DelFlag:true,OrderNo=entity.OrderNo!=null?entity.OrderNo:0,AssGroup_FKName=entity.AssGroup_FK == null ? "" : entity.AssGroup_FK.Name,AssessMent_FKName=entity.AssessMent_FK == null ? "" : entity.AssessMent_FK.Title,AssItem_FKName=entity.AssItem_FK == null ? "" : entity.AssItem_FK.Title}; 
            string strJson = linqentity.ToJson();
            return Content(strJson);
        }

        /// <summary>
        /// 获取评估明的分值和评语
        /// </summary>
        /// <param name="AssessmentItemOid"></param>
        /// <param name="OrgOid"></param>
        /// <returns></returns>
        public ActionResult GetEntityByOrgAssItem(string AssessmentItemOid, string OrgOid)

        {
            // The three arrays are matched by position: DepartmentOid must equal OrgOid and
            // AssItem_FK must equal AssessmentItemOid.
            string[] propertyNames ={ PAssessMentDetail.PropertyNameDepartmentOid, PAssessMentDetail.PropertyNameAssItem_FK};
            string[] propertyValues ={ OrgOid, AssessmentItemOid};
            string[] operations ={ "=", "=" };

            IList<PAssessMentDetail> IEntity = _IPAssessMentDetailBll.FindListByPropertyHql(propertyNames, propertyValues, operations, "");
            try
            {
                // Exactly one match is required. Zero rows, or two details for the same department
                // and item, both give Code -3.
                if (IEntity.Count>1 || IEntity.Count<1)
                {
                    JsonMessage jm = new JsonMessage();
                    jm.Success = false;
                    jm.Code = "-3";
                    jm.Message = "数据异常！";
                    return Content(jm.ToJson());
                }
                else
                {
                    // Only AssScore and AssComment are returned, serialized directly rather than
                    // wrapped in a JsonMessage, so callers tell this reply from an error by its
                    // shape.
                    PAssessMentDetail assessMentDetail = IEntity.First();
                    var linqChartDetail = new
                    {
                        AssScore = assessMentDetail.AssScore,
                        AssComment = assessMentDetail.AssComment
                    };
                    string result = linqChartDetail.ToJson();
                    return Content(result);
                }
            }
            catch (Exception)
            {
                // An exception while building the reply gives Code -2.
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-2";
                jm.Message = "失败";
                return Content(jm.ToJson());
            }           
        }
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PAssessMentDetail formT, string AssItem_FK, string AssGroup_FK, string AssessMent_FK)
        {
            try {
				PAssessMentDetail entity = new PAssessMentDetail();
                string MsgLog = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // An empty KeyValue creates a record with a new Oid; otherwise the stored record
                // is loaded and overwritten.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPAssessMentDetailBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.AssessMentDetailOid =  Guid.NewGuid();
                }
                // Only these six scalar fields come from the bound form. Fields such as OrderNo
                // and IsValid keep their loaded values on edit, or the entity's initial values on
                // create.
                entity.DepartmentOid = formT.DepartmentOid;
                entity.IsPartyOrDepart = formT.IsPartyOrDepart;
                entity.AssScore = formT.AssScore;
                entity.AssComment = formT.AssComment;
                entity.RequireComment = formT.RequireComment;
                entity.Status = formT.Status;
                // Creation stamps IDN, creator and time and starts both flow flags at false. An
                // edit stamps only EditDate and EditUserId, leaving creation fields and flow flags
                // as loaded.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.IDN =CurrentLoginUser.IDN;
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime =DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                // An empty link Oid sets the link to null, so omitting a picker value detaches
                // that link on save. Here the Oid strings go to LoadFromId unparsed, whereas
                // SubmitComment parses them with Guid.Parse first.
                if (!AssGroup_FK.IsNullOrEmpty())
                {
                    entity.AssGroup_FK = _IPAssessGroupBll.LoadFromId(AssGroup_FK);
                }else  entity.AssGroup_FK = null;
                if (!AssessMent_FK.IsNullOrEmpty())
                {
                    entity.AssessMent_FK = _IPAssessmentBll.LoadFromId(AssessMent_FK);
                }else  entity.AssessMent_FK = null;
                if (!AssItem_FK.IsNullOrEmpty())
                {
                    entity.AssItem_FK = _IPAssessmentItemBll.LoadFromId(AssItem_FK);
                }else  entity.AssItem_FK = null;
                _IPAssessMentDetailBll.SaveOrUpdate(entity);
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = MsgLog;
                return Content(jm.ToString());
			}catch(Exception ex){
                // Any failure, including a malformed KeyValue, becomes Code -1 with the exception
                // message appended.
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
			}
        }

        [HttpPost]
		public ActionResult SubmitComment(PAssessMentDetail formT, string AssItem_FK, string AssGroup_FK, string AssessMent_FK)
        {
            try
            {
                // The pair DepartmentOid and AssItem_FK acts as the record's key here instead of a
                // record Oid, making this an upsert per department and item.
                string[] propertyNames ={ PAssessMentDetail.PropertyNameDepartmentOid, PAssessMentDetail.PropertyNameAssItem_FK };
                string[] propertyValues = { formT.DepartmentOid.ToString(), AssItem_FK };
                string[] operations = { "=", "=" };
                IList<PAssessMentDetail> IEntity = _IPAssessMentDetailBll.FindListByPropertyHql(propertyNames, propertyValues, operations, "");
                PAssessMentDetail entity = new PAssessMentDetail();
                // If several records match, only the first one returned is updated; the others are
                // left as they are.
                if (IEntity.Count > 0)
                {
                    entity = IEntity.First();//获取存在的对象
                }
                else
                {
                    PAssessMentDetail newEntity = new PAssessMentDetail();
                    newEntity.AssessMentDetailOid = Guid.NewGuid();
                    entity = newEntity;
                }
                // Status is not copied, unlike in SubmitForm, so scoring leaves an existing status
                // unchanged.
                entity.DepartmentOid = formT.DepartmentOid;
                entity.IsPartyOrDepart = formT.IsPartyOrDepart;
                entity.AssScore = formT.AssScore;
                entity.AssComment = formT.AssComment;
                entity.RequireComment = formT.RequireComment;
                // Count == 0 marks the create path. Unlike SubmitForm, StartFlowFlag and IsFlowEnd
                // are not set on create.
                if (IEntity.Count == 0)
                {
                    entity.IDN = CurrentLoginUser.IDN;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                // Link Oids are parsed with Guid.Parse. A malformed value throws before
                // SaveOrUpdate and ends in the Code -1 reply.
                if (!AssGroup_FK.IsNullOrEmpty())
                {
                    entity.AssGroup_FK = _IPAssessGroupBll.LoadFromId(Guid.Parse(AssGroup_FK));
                }
                else entity.AssGroup_FK = null;
                if (!AssessMent_FK.IsNullOrEmpty())
                {
                    entity.AssessMent_FK = _IPAssessmentBll.LoadFromId(Guid.Parse(AssessMent_FK));
                }
                else entity.AssessMent_FK = null;
                // AssItem_FK is both the lookup value above and the link stored here, so a record
                // found by it stays linked to the same item.
                if (!AssItem_FK.IsNullOrEmpty())
                {
                    entity.AssItem_FK = _IPAssessmentItemBll.LoadFromId(Guid.Parse(AssItem_FK));
                }
                else entity.AssItem_FK = null;
                _IPAssessMentDetailBll.SaveOrUpdate(entity);
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = "添加成功！";
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a missing AssItem_FK that breaks the lookup or a bad Oid,
                // becomes Code -1 with the exception text.
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try {
                   bool ExistNoBeRelease = true;
                   string Msg = "删除失败。";
                   // Keys are comma separated, so "a,b" gives two keys. An empty string yields one
                   // empty key whose Guid.Parse throws, and a null KeyValues throws on Split; both
                   // end in Code -1.
                   string[] KeyValueArray = KeyValues.Split(',');
		           foreach( string KeyValue in  KeyValueArray)
        		   {
                       Msg = "有被引用的地方，不能删除。";
                   }
		           if (ExistNoBeRelease)
                   {
					   // Keys are parsed and deleted one at a time. If a later key fails to parse,
					   // the Delete calls for the earlier keys have already been made before the
					   // Code -1 reply.
					   foreach(string KeyValue in KeyValueArray )
					   {  
						   _IPAssessMentDetailBll.Delete(Guid.Parse(KeyValue));
					   }
					   Msg = "删除成功。";
		           }
                   // Every reply that reaches this point has Code 1; Msg carries the text shown to
                   // the user.
                   JsonMessage jm = new JsonMessage();
                   jm.Success = true;
                   jm.Code = "1";
                   jm.Message = Msg;
                   return Content(jm.ToString());
            }catch(Exception ex){
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }



		public ActionResult AssGroup_FKListJsonForDdl(JqGridParam jqgridparam, string keywords,string AssessGroupOid)
        {
            IList<PAssessGroup> list = new List<PAssessGroup>();
            // A non-empty AssessGroupOid returns just that group through FindListById; otherwise a
            // keyword search fills the list. Options show the group Name and carry its Oid as id
            // and value.
            if (AssessGroupOid != null && AssessGroupOid != "")
                list = _IPAssessGroupBll.FindListById(AssessGroupOid);
            else
                list = _IPAssessGroupBll.FindListByKeyWords(ref jqgridparam, keywords);
            var jsonData =
                list.Select(entity => new
                {
                    id = entity.AssessGroupOid, text = entity.Name, value = entity.AssessGroupOid, title = entity.Name
                }
                ).ToArray();
            return Content(JsonHelper.ToJson(jsonData));
        }
		public ActionResult AssessMent_FKListJsonForDdl(JqGridParam jqgridparam, string keywords,string AssessmentOid)
        {
            IList<PAssessment> list = new List<PAssessment>();
            // Same pattern for assessments: a non-empty AssessmentOid is looked up directly,
            // otherwise by keywords. Title is the text, and the Oid is the id and value.
            if (AssessmentOid != null && AssessmentOid != "")
                list = _IPAssessmentBll.FindListById(AssessmentOid);
            else
                list = _IPAssessmentBll.FindListByKeyWords(ref jqgridparam, keywords);
            var jsonData =
                list.Select(entity => new
                {
                    id = entity.AssessmentOid, text = entity.Title, value = entity.AssessmentOid, title = entity.Title
                }
                ).ToArray();
            return Content(JsonHelper.ToJson(jsonData));
        }
		public ActionResult AssItem_FKListJsonForDdl(JqGridParam jqgridparam, string keywords,string AssessmentItemOid)
        {
            IList<PAssessmentItem> list = new List<PAssessmentItem>();
            // Same pattern for assessment items: a non-empty AssessmentItemOid is looked up
            // directly, otherwise by keywords. Title is the text, and the Oid is the id and value.
            if (AssessmentItemOid != null && AssessmentItemOid != "")
                list = _IPAssessmentItemBll.FindListById(AssessmentItemOid);
            else
                list = _IPAssessmentItemBll.FindListByKeyWords(ref jqgridparam, keywords);
            var jsonData =
                list.Select(entity => new
                {
                    id = entity.AssessmentItemOid, text = entity.Title, value = entity.AssessmentItemOid, title = entity.Title
                }
                ).ToArray();
            return Content(JsonHelper.ToJson(jsonData));
        }


 
 
    
        /// <summary>
        /// 党委自己的提交评估计划
        /// </summary>
        /// <returns></returns>
        public ActionResult SubmitAssessment()
        {
            // Renders the view matching this action's name with no model passed.
            return View();
        }
	}
}
