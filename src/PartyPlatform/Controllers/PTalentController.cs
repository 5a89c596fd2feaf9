/*
 * Serves the PTalent records as JSON to a grid-and-form page: grid lists, a dropdown list, one
 * record for the edit form, form submission, and deletion by comma-separated IDs. Every read goes
 * through _IPTalentBll, the rows are projected into anonymous objects, and JsonHelper.ToJson turns
 * them into a Content result. Each projection looks up the creator's user name through _ITUserBll
 * and formats nullable dates with the invariant "yyyy-MM-dd HH:mm:ss" pattern. Writes also go
 * through _IPTalentBll, and failures come back as a JsonMessage with Code "-1" rather than as an
 * HTTP error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Utility;
using ZalraRen.Service;
using System.Diagnostics;
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
	/// <summary>
	/// Controller for PTalent records; besides _IPTalentBll it uses _ITUserBll, CurrentLoginUser
	/// and CurrentUserId, none of which are declared here.
	/// </summary>
	public class PTalentController : PublicController
	{
		// GET: /PartyPlatform/PTalent/

		#region Facade接口变量
		public IPTalentBll _IPTalentBll { get; set; }
		#endregion
		
		//创建实体对象供值跟踪使用
		private Object CreateTrackObject(PTalent entity)
        {
		    // Builds a flat snapshot of the entity in which a missing date becomes "" and a
		    // Guid.Empty creator gives CreaterName "", so no field needs a null check by its
		    // reader.
		    return new 
		    {
				CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
				PTalentOID = entity.PTalentOID, 
				UserName = entity.UserName, 
				UserID = entity.UserID, 
				OrgName = entity.OrgName, 
				OrgID = entity.OrgID, 
				RegistrationUnit = entity.RegistrationUnit, 
				RegisteredEngineerName = entity.RegisteredEngineerName, 
				PracticesSealNum = entity.PracticesSealNum, 
				RegistrationValidTime = !entity.RegistrationValidTime.HasValue ? "" : entity.RegistrationValidTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				RegistrationStatus = entity.RegistrationStatus, 
				CertificateNumber = entity.CertificateNumber, 
				RegistrationYear = entity.RegistrationYear, 
				RegistrationDate = !entity.RegistrationDate.HasValue ? "" : entity.RegistrationDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				RegistrationNo = entity.RegistrationNo, 
				OpeningDate = !entity.OpeningDate.HasValue ? "" : entity.OpeningDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				JobStatus = entity.JobStatus, 
				CompanyID = entity.CompanyID,
				Status = entity.Status,
				IDN = entity.IDN, 
				StartFlowFlag = entity.StartFlowFlag, 
				IsFlowEnd = entity.IsFlowEnd, 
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
				Backup5 = entity.Backup5, 
			};
		}  

		/// <summary>
		/// Builds the same snapshot as CreateTrackObject, field for field, with its own call to
		/// _ITUserBll for the creator name.
		/// </summary>
		private Object CreateTrackObjectCopy(PTalent entity)
        {
		    return new 
		    {
				CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
				PTalentOID = entity.PTalentOID, 
				UserName = entity.UserName, 
				UserID = entity.UserID, 
				OrgName = entity.OrgName, 
				OrgID = entity.OrgID, 
				RegistrationUnit = entity.RegistrationUnit, 
				RegisteredEngineerName = entity.RegisteredEngineerName, 
				PracticesSealNum = entity.PracticesSealNum, 
				RegistrationValidTime = !entity.RegistrationValidTime.HasValue ? "" : entity.RegistrationValidTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				RegistrationStatus = entity.RegistrationStatus, 
				CertificateNumber = entity.CertificateNumber, 
				RegistrationYear = entity.RegistrationYear, 
				RegistrationDate = !entity.RegistrationDate.HasValue ? "" : entity.RegistrationDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				RegistrationNo = entity.RegistrationNo, 
				OpeningDate = !entity.OpeningDate.HasValue ? "" : entity.OpeningDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				JobStatus = entity.JobStatus, 
				CompanyID = entity.CompanyID,
				Status = entity.Status,
				IDN = entity.IDN, 
				StartFlowFlag = entity.StartFlowFlag, 
				IsFlowEnd = entity.IsFlowEnd, 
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
				Backup5 = entity.Backup5, 
			};
		}  
        /// <summary>
        /// 列表（加载表格数据）
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam,string keywords, string pTalentOID)
        {
            // The timer feeds the "costtime" field of the response envelope.
            Stopwatch s = CommonHelper.TimerStart();
			// jqgridparam is passed by ref so the BLL can fill in total, page and records for the
			// envelope below; results are limited to the current login user's company, passed as a
			// string.
			IList<PTalent> list =_IPTalentBll.FindListByForeignKeys(ref jqgridparam,keywords,CurrentLoginUser.CompanyID.ToString());

			// Select is deferred, so these projections, with their per-row user lookups, run only
			// when ToJson enumerates rows; costtime is taken before that and leaves that work out.
			var rows = list.Select(entity =>{
				// Each row with a non-empty Sys_Creater costs one _ITUserBll lookup, so a page of
				// 20 such rows makes 20 lookups; missing dates serialize as "".
				return new{
		    					CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
								PTalentOID = entity.PTalentOID, 
								UserName = entity.UserName, 
								UserID = entity.UserID, 
								OrgName = entity.OrgName, 
								OrgID = entity.OrgID, 
								RegistrationUnit = entity.RegistrationUnit, 
								RegisteredEngineerName = entity.RegisteredEngineerName, 
								PracticesSealNum = entity.PracticesSealNum, 
								RegistrationValidTime = !entity.RegistrationValidTime.HasValue ? "" : entity.RegistrationValidTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
								RegistrationStatus = entity.RegistrationStatus, 
								CertificateNumber = entity.CertificateNumber, 
								RegistrationYear = entity.RegistrationYear, 
								RegistrationDate = !entity.RegistrationDate.HasValue ? "" : entity.RegistrationDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
								RegistrationNo = entity.RegistrationNo, 
								OpeningDate = !entity.OpeningDate.HasValue ? "" : entity.OpeningDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
								JobStatus = entity.JobStatus, 
								CompanyID = entity.CompanyID,
								Status = entity.Status,
								IDN = entity.IDN, 
								StartFlowFlag = entity.StartFlowFlag, 
								IsFlowEnd = entity.IsFlowEnd, 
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
								Backup5 = entity.Backup5, 
	 	    				};
	    			}
        	);
            // Envelope in the jqGrid shape: total pages, current page, record count, elapsed time
            // and the rows.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(s),
                rows = rows,
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        
        /// <summary>
        /// Same row shape and envelope as ListJsonForGrid, but rows come from FindSelfUnstartInfo,
        /// which is given no company ID here.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pTalentOID)
        {
            Stopwatch s = CommonHelper.TimerStart();
            // jqgridparam is again passed by ref so the paging totals in the envelope come from
            // this query.
            IList<PTalent> list = _IPTalentBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // The same deferred projection as in ListJsonForGrid, so the creator lookups again
            // happen during serialization, after costtime is measured.
            var rows = list.Select(entity =>
            {
                return new
                {
                    CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                    PTalentOID = entity.PTalentOID,
                    UserName = entity.UserName,
                    UserID = entity.UserID,
                    OrgName = entity.OrgName,
                    OrgID = entity.OrgID,
                    RegistrationUnit = entity.RegistrationUnit,
                    RegisteredEngineerName = entity.RegisteredEngineerName,
                    PracticesSealNum = entity.PracticesSealNum,
                    RegistrationValidTime = !entity.RegistrationValidTime.HasValue ? "" : entity.RegistrationValidTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    RegistrationStatus = entity.RegistrationStatus,
                    CertificateNumber = entity.CertificateNumber,
                    RegistrationYear = entity.RegistrationYear,
                    RegistrationDate = !entity.RegistrationDate.HasValue ? "" : entity.RegistrationDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    RegistrationNo = entity.RegistrationNo,
                    OpeningDate = !entity.OpeningDate.HasValue ? "" : entity.OpeningDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    JobStatus = entity.JobStatus,
                    CompanyID = entity.CompanyID,
                    Status = entity.Status,
                    IDN = entity.IDN,
                    StartFlowFlag = entity.StartFlowFlag,
                    IsFlowEnd = entity.IsFlowEnd,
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
                    Backup5 = entity.Backup5,
                };
            }
        	);
            // Same envelope fields as ListJsonForGrid.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(s),
                rows = rows,
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
		 
		/// <summary>
        /// 列表（加载DropDownList数据）
        /// </summary>
		public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PTalentOID) 
		{ 
		    // Two sources: a given PTalentOID selects by ID, which ignores keywords and paging;
		    // otherwise the company-filtered keyword query is used.
		    IList<PTalent> list = new List<PTalent>();
		    // A null or "" PTalentOID both take the keyword branch.
		    if (PTalentOID != "" && PTalentOID!=null)
		        list = _IPTalentBll.FindListById(PTalentOID);
		    else
		        list = _IPTalentBll.FindListByForeignKeys(ref jqgridparam, keywords, CurrentLoginUser.CompanyID.ToString());
		   
		    // Each item carries id/text pairs for the dropdown, plus the same values under their
		    // entity names, with the display text taken from UserName.
		    var data= list.Select(entity =>new{id=entity.PTalentOID,text=entity.UserName,PTalentOID=entity.PTalentOID,UserName=entity.UserName});
		    return Content(JsonHelper.ToJson(data));
		}
  
        /// <summary>
        /// 编辑修改（加载实体表编辑页面）
        /// </summary> 
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue) 
        {
           
            // Returns the record in the shape the edit form expects; an empty KeyValue yields a
            // blank entity filled with defaults below.
            PTalent entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // A KeyValue that is not a valid GUID makes Guid.Parse throw here, and this action
                // has no catch.
                entity = _IPTalentBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // The blank entity drives every default in the object below.
                entity = new PTalent();
            }
        
            // Defaults for a blank form: a fresh GUID for PTalentOID, "" for strings, 0 for
            // numbers, true for the nullable booleans, the login user's IDN, and the current time
            // for missing dates; that time comes from DateTime.Now.ToString(), so it uses the
            // server culture, not the invariant pattern used for stored dates.
            var data = new
            {
				CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
		        PTalentOID = entity.PTalentOID == Guid.Empty ? Guid.NewGuid() : entity.PTalentOID, 
				UserName = entity.UserName == null ? "" : entity.UserName, 
				UserID = entity.UserID == Guid.Empty ? Guid.Empty : entity.UserID, 
				OrgName = entity.OrgName == null ? "" : entity.OrgName, 
				OrgID = entity.OrgID == Guid.Empty ? Guid.Empty : entity.OrgID, 
				RegistrationUnit = entity.RegistrationUnit == null ? "" : entity.RegistrationUnit, 
				RegisteredEngineerName = entity.RegisteredEngineerName == null ? "" : entity.RegisteredEngineerName, 
				PracticesSealNum = entity.PracticesSealNum == null ? "" : entity.PracticesSealNum, 
				RegistrationValidTime = !entity.RegistrationValidTime.HasValue ? DateTime.Now.ToString() : entity.RegistrationValidTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				RegistrationStatus = entity.RegistrationStatus == null ? "" : entity.RegistrationStatus, 
				CertificateNumber = entity.CertificateNumber == null ? "" : entity.CertificateNumber, 
				RegistrationYear = !entity.RegistrationYear.HasValue ? 0 : entity.RegistrationYear, 
				RegistrationDate = !entity.RegistrationDate.HasValue ? DateTime.Now.ToString() : entity.RegistrationDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				RegistrationNo = entity.RegistrationNo == null ? "" : entity.RegistrationNo, 
				OpeningDate = !entity.OpeningDate.HasValue ? DateTime.Now.ToString() : entity.OpeningDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				JobStatus = entity.JobStatus == null ? "" : entity.JobStatus, 
				CompanyID = entity.CompanyID == Guid.Empty ? Guid.Empty : entity.CompanyID,
				Status= entity.Status == null ? "" : entity.Status,
				IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN, 
				StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag, 
				IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd, 
				Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater, 
				EditDate = !entity.EditDate.HasValue ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), 
				EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId, 
				IsTemp = !entity.IsTemp.HasValue ? true : entity.IsTemp, 
				IsChecked = !entity.IsChecked.HasValue ? true : entity.IsChecked, 
				IsValid = !entity.IsValid.HasValue ? true : entity.IsValid, 
				DelFlag = !entity.DelFlag.HasValue ? true : entity.DelFlag, 
				OrderNo = !entity.OrderNo.HasValue ? 0 : entity.OrderNo, 
				Backup1 = entity.Backup1 == null ? "" : entity.Backup1, 
				Backup2 = entity.Backup2 == null ? "" : entity.Backup2, 
				Backup3 = entity.Backup3 == null ? "" : entity.Backup3, 
				Backup4 = entity.Backup4 == null ? "" : entity.Backup4, 
				Backup5 = entity.Backup5 == null ? "" : entity.Backup5, 
			};
            // Serialized directly; there is no envelope, unlike the grid actions.
            string JsonData = JsonHelper.ToJson(data);
            return Content(JsonData);
        }
        
        
		
		#region 表单提交
        /// <summary>
        /// 表单提交
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PTalent formT)
        {
            // Any exception in load, parse or save is turned into a failure JsonMessage carrying
            // the exception text.
            try
            { 
		        // For an edit this instance is replaced by the stored one, so fields not copied
		        // below keep their saved values.
		        PTalent entity = new PTalent();
		        // The success message is picked only by whether KeyValue equals "".
		        string strMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
					// Editing loads the stored row; a malformed KeyValue throws and lands in the
					// catch.
					entity = _IPTalentBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
					// A new record's key is generated here, so the form's posted PTalentOID,
					// including the one EntityJson generated, is not used.
					entity.PTalentOID = Guid.NewGuid(); 
                }
				
				// Form values are copied as given, so a field posted as null overwrites the stored
				// value with null.
				entity.UserName = formT.UserName; 
				entity.UserID = formT.UserID; 
				entity.OrgName = formT.OrgName; 
				entity.OrgID = formT.OrgID; 
				entity.RegistrationUnit = formT.RegistrationUnit; 
				entity.RegisteredEngineerName = formT.RegisteredEngineerName; 
				entity.PracticesSealNum = formT.PracticesSealNum; 
				entity.RegistrationValidTime = formT.RegistrationValidTime; 
				entity.RegistrationStatus = formT.RegistrationStatus; 
				entity.CertificateNumber = formT.CertificateNumber; 
				entity.RegistrationYear = formT.RegistrationYear;
				entity.RegistrationDate = formT.RegistrationDate; 
				entity.RegistrationNo = formT.RegistrationNo; 
				entity.OpeningDate = formT.OpeningDate; 
				entity.JobStatus = formT.JobStatus; 
				entity.CompanyID = formT.CompanyID;
				entity.Status = formT.Status;
				// Creation sets the owner and audit fields once, with both flow flags false; an
				// edit only stamps EditDate and EditUserId, so creator, create time, IDN and the
				// flow flags survive edits.
				if (string.IsNullOrEmpty(KeyValue))
				{
					entity.IDN = CurrentLoginUser.IDN ;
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
				// IsTemp, IsChecked, IsValid, DelFlag and OrderNo are never taken from the form,
				// so they keep their stored or constructed values.
				entity.Backup1 = formT.Backup1; 
				entity.Backup2 = formT.Backup2; 
				entity.Backup3 = formT.Backup3; 
				entity.Backup4 = formT.Backup4; 
				entity.Backup5 = formT.Backup5; 
				// One call covers both insert and update; a duplicate or failing save throws into
				// the catch.
				_IPTalentBll.SaveOrUpdate(entity);
                
                // Code "1" with Success true marks success for the page's script.
                var JsonData = new JsonMessage{Success = true, Code = "1", Message = strMessage};
                return Content(JsonData.ToString());
            }
            catch(Exception ex)
            {
                // The exception message is appended to the failure text and returned to the
                // client.
                var JsonData = new JsonMessage{Success = false, Code = "-1", Message = "操作失败：" + ex.Message};
                return Content(JsonData.ToString());
            }
        }
        #endregion
        #region 删除记录1
        /// <summary>
        /// Deletes every ID in a comma-separated list, for example "a,b" calls Delete twice.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                // Nothing in this action sets isCanDelete to false, so the delete branch below
                // always runs.
                bool isCanDelete = true;
                string strMessage = "删除失败。";
                // Splitting "" gives one empty element, which Guid.Parse rejects, so an empty
                // request ends in the catch.
                string[] arrKeyValue = KeyValues.Split(',');
                foreach (string strTId in arrKeyValue)
                {
                    // This message is replaced by the success text at the end of the delete
                    // branch.
                    strMessage = "有被引用的地方，不能删除。";
                }
                if (isCanDelete)
                {
                    foreach (string strTId in arrKeyValue)
                    {
                        // IDs are deleted one at a time; if a later ID fails to parse or delete,
                        // the earlier Delete calls have already been made before the catch returns
                        // a failure.
                        _IPTalentBll.Delete(Guid.Parse(strTId));
                    }
                    strMessage = "删除成功。";
                }
                
                // Reached only when every delete call returned, and reported with Code "1".
                var JsonData = new JsonMessage{Success = true, Code = "1", Message = strMessage};
                return Content(JsonData.ToString());
             }
	    	 catch(Exception ex)
             {
                // Parse and delete errors from any ID in the list end up here with the exception
                // text.
                var JsonData = new JsonMessage{Success = false, Code = "-1", Message = "操作失败：" + ex.Message};
                return Content(JsonData.ToString());
             }
         }
        #endregion
	}
}
