/*
 * Serves PartyJoin14 records to a browser page over JSON. Two list actions feed a jqGrid with
 * paged rows, one feeds dropdowns, EntityJson fills the edit form, SubmitForm creates or updates a
 * record, and Delete removes one or more records. Paging state travels in a JqGridParam that the
 * business layer receives by reference, so the totals read afterwards describe the query just run.
 * Each response is an anonymous object or message serialized to text and returned through Content.
 * Creator and organization names are looked up separately for each record through the user and
 * organization services.
 */
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    using ZalraRen.Data;
    using ZalraRen.Service;
    using ZalraRen.Utility;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Web;
    using System.Web.Mvc;

    /// <summary>
    /// The services are public settable properties and are not assigned anywhere in this class, so
    /// they must be filled before any action runs.
    /// </summary>
    public class PartyJoin14Controller : PublicController
    {
        public IPartyJoin14Bll _IPartyJoin14Bll { get; set; }

        /// <summary>
        /// Read only by EntityJson, where it turns the company ID of a record's user into an
        /// organization name.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        /// <summary>
        /// Returns one page of records, optionally filtered by keywords, as total pages, current
        /// page, record count, elapsed time and rows.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin14OID)
        {
            // The timer starts before the query, so costtime includes the data fetch.
            Stopwatch StartTimer = CommonHelper.TimerStart();
            try
            {
                // Passing jqgridparam by ref lets the business layer write total, page and records
                // back, and JsonData reads them below.
                IList<PartyJoin14> listEntities = _IPartyJoin14Bll.FindListByForeignKeys(ref jqgridparam, keywords);
                // The projection is deferred LINQ to Objects. It runs, together with its per-row
                // user lookups, only when ToJson enumerates it at the return, after costtime has
                // already been taken. Null dates become an empty string, and other dates become a
                // yyyy-MM-dd HH:mm:ss string with invariant culture, so the text does not depend
                // on the server's culture.
                var listData = from entity in listEntities

                               select new
                               {
					
					// An empty Guid means the record has no creator, so it yields an empty name
					// and skips the lookup. Any other value costs one user query per row.
					creatpeople = entity.Sys_Creater==Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
					PartyJoin14OID = entity.PartyJoin14OID,
					Title = entity.Title ,
					UserID = entity.UserID ,
					UserName = entity.UserName ,
					UserSex = entity.UserSex ,
					UserBirthDate = entity.UserBirthDate == null ? "" : entity.UserBirthDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
					Education = entity.Education ,
					JoinJobTime = entity.JoinJobTime == null ? "" : entity.JoinJobTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
					JoinYouthTime = entity.JoinYouthTime == null ? "" : entity.JoinYouthTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
					BePositiveTIme = entity.BePositiveTIme == null ? "" : entity.BePositiveTIme.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
					CompanyAndJob = entity.CompanyAndJob ,
					DevelopTime = entity.DevelopTime == null ? "" : entity.DevelopTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
					TrainTime = entity.TrainTime == null ? "" : entity.TrainTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
					TrainLocation = entity.TrainLocation ,
					TrainForm = entity.TrainForm ,
					TrainCompany = entity.TrainCompany ,
					TrainContent = entity.TrainContent ,
					TrainResult = entity.TrainResult ,
					UserSubmit = entity.UserSubmit ,
					OrgContent = entity.OrgContent ,
					IsFinished = entity.IsFinished ,
					FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
					Status = entity.Status ,
					IDN = entity.IDN ,
					StartFlowFlag = entity.StartFlowFlag ,
					IsFlowEnd = entity.IsFlowEnd ,
					Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
					Sys_Creater = entity.Sys_Creater ,
					EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
					EditUserId = entity.EditUserId ,
					IsTemp = entity.IsTemp ,
					IsChecked = entity.IsChecked ,
					IsValid = entity.IsValid ,
					DelFlag = entity.DelFlag ,
					OrderNo = entity.OrderNo ,
					Backup1 = entity.Backup1 ,
					Backup2 = entity.Backup2 ,
					Backup3 = entity.Backup3 ,
					Backup4 = entity.Backup4 ,
					Backup5 = entity.Backup5 

                               };
                // The names total, page, records and rows are the ones jqGrid's default JSON
                // reader looks for. costtime is an extra field next to them.
                var JsonData = new
                {
                    total = jqgridparam.total,
                    page = jqgridparam.page,
                    records = jqgridparam.records,
                    costtime = CommonHelper.TimerEnd(StartTimer),
                    rows = listData
                };
                // Serialization enumerates listData, so an exception thrown in the projection
                // surfaces here and is caught below.
                return Content(JsonHelper.ToJson(JsonData));
            }
            catch (Exception ex)
            {
                // Failures are only logged. The action returns null, which MVC turns into an empty
                // response.
                Log4NetHelper.Error("读取数据错误", ex);
                return null;
            }
        }

        /// <summary>
        /// Produces the same row shape and envelope as ListJsonForGrid, but the rows come from
        /// FindSelfUnstartInfo. If a field changes, both projections must be edited the same way.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin14OID)
        {
             Stopwatch StartTimer = CommonHelper.TimerStart();
            try
            {
                // jqgridparam is again filled by reference, so the paging fields in JsonData
                // describe this query.
                IList<PartyJoin14> listEntities =  _IPartyJoin14Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
                var listData = from entity in listEntities

                               select new
                               {

                                   // This lookup works as in the main grid: an empty creator gives
                                   // an empty name, and any other creator costs one user query per
                                   // row.
                                   creatpeople = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                                   PartyJoin14OID = entity.PartyJoin14OID,
                                   Title = entity.Title,
                                   UserID = entity.UserID,
                                   UserName = entity.UserName,
                                   UserSex = entity.UserSex,
                                   UserBirthDate = entity.UserBirthDate == null ? "" : entity.UserBirthDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                                   Education = entity.Education,
                                   JoinJobTime = entity.JoinJobTime == null ? "" : entity.JoinJobTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                                   JoinYouthTime = entity.JoinYouthTime == null ? "" : entity.JoinYouthTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                                   BePositiveTIme = entity.BePositiveTIme == null ? "" : entity.BePositiveTIme.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                                   CompanyAndJob = entity.CompanyAndJob,
                                   DevelopTime = entity.DevelopTime == null ? "" : entity.DevelopTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                                   TrainTime = entity.TrainTime == null ? "" : entity.TrainTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                                   TrainLocation = entity.TrainLocation,
                                   TrainForm = entity.TrainForm,
                                   TrainCompany = entity.TrainCompany,
                                   TrainContent = entity.TrainContent,
                                   TrainResult = entity.TrainResult,
                                   UserSubmit = entity.UserSubmit,
                                   OrgContent = entity.OrgContent,
                                   IsFinished = entity.IsFinished,
                                   FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                // The envelope matches ListJsonForGrid, so the same grid configuration can read
                // either action.
                var JsonData = new
                {
                    total = jqgridparam.total,
                    page = jqgridparam.page,
                    records = jqgridparam.records,
                    costtime = CommonHelper.TimerEnd(StartTimer),
                    rows = listData
                };
                return Content(JsonHelper.ToJson(JsonData));
            }
            catch (Exception ex)
            {
                // As in the main grid, the error is logged and a null result gives an empty
                // response.
                Log4NetHelper.Error("读取数据错误", ex);
                return null;
            }
        }


        /// <summary>
        /// Feeds dropdowns. Given an ID, it returns what FindListById finds. Otherwise it returns
        /// the same keyword-filtered page as the grid.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin14OID)
        {
            // Both branches below replace this empty list.
            IList<PartyJoin14> listEntities = new List<PartyJoin14>();
            // Null and empty IDs both fall through to the keyword query.
            if (PartyJoin14OID != null && PartyJoin14OID != "")

                listEntities = _IPartyJoin14Bll.FindListById(PartyJoin14OID);
            else
                listEntities = _IPartyJoin14Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Each item carries the key as both id and value and the title as both text and name,
            // which covers both the id/text and the value/name naming.
            var query = from entity in listEntities
                        select new
                        {
                            id = entity.PartyJoin14OID,
                            text = entity.Title,
                            value = entity.PartyJoin14OID,
                            name = entity.Title 
                        };
            // Serialized as a JSON array. There is no paging envelope here, and any paging values
            // written to jqgridparam are not returned.
            return Content(JsonHelper.ToJson(query));
        }

        /// <summary>
        /// 载入实体
        /// </summary>
        /// <param name="KeyValue">实体标识</param>
        /// <returns>json</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A missing or empty KeyValue produces a blank entity, so the form opens with
            // defaults. A non-empty value that is not a Guid makes Guid.Parse throw, and this
            // action has no catch.
            PartyJoin14 entity;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // LoadFromId supplies the stored record whose values are shown in the form.
                entity = _IPartyJoin14Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else { entity = new PartyJoin14(); }
            // Missing values get defaults. A blank key gets a fresh Guid, text becomes empty,
            // flags become true, numbers become 0, and IDN falls back to the logged-in user's.
            // Missing dates use DateTime.Now.ToString(), which follows the server culture rather
            // than the fixed format of stored dates. The fresh key is only a suggestion, because
            // SubmitForm makes its own Guid on create and never reads the posted one. UserID_Text
            // chains two lookups, from user to company ID to organization name.
            var JsonData = new
            {
				creatpeople = entity.Sys_Creater==Guid.Empty ? "":_ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
				PartyJoin14OID = entity.PartyJoin14OID==Guid.Empty ? Guid.NewGuid(): entity.PartyJoin14OID,
				Title = entity.Title == null ? "" : entity.Title ,
				UserID = entity.UserID==Guid.Empty ? Guid.Empty: entity.UserID,
				UserName = entity.UserName == null ? "" : entity.UserName ,
				UserSex = entity.UserSex == null ? true : entity.UserSex ,
				UserBirthDate = entity.UserBirthDate == null ? DateTime.Now.ToString() : entity.UserBirthDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				Education = entity.Education == null ? "" : entity.Education ,
				JoinJobTime = entity.JoinJobTime == null ? DateTime.Now.ToString() : entity.JoinJobTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				JoinYouthTime = entity.JoinYouthTime == null ? DateTime.Now.ToString() : entity.JoinYouthTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				BePositiveTIme = entity.BePositiveTIme == null ? DateTime.Now.ToString() : entity.BePositiveTIme.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				CompanyAndJob = entity.CompanyAndJob == null ? "" : entity.CompanyAndJob ,
				DevelopTime = entity.DevelopTime == null ? DateTime.Now.ToString() : entity.DevelopTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				TrainTime = entity.TrainTime == null ? DateTime.Now.ToString() : entity.TrainTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				TrainLocation = entity.TrainLocation == null ? "" : entity.TrainLocation ,
				TrainForm = entity.TrainForm == null ? 0 : entity.TrainForm ,
				TrainCompany = entity.TrainCompany == null ? "" : entity.TrainCompany ,
				TrainContent = entity.TrainContent == null ? "" : entity.TrainContent ,
				TrainResult = entity.TrainResult == null ? "" : entity.TrainResult ,
				UserSubmit = entity.UserSubmit == null ? "" : entity.UserSubmit ,
				OrgContent = entity.OrgContent == null ? "" : entity.OrgContent ,
				IsFinished = entity.IsFinished == null ? true : entity.IsFinished ,
				FinishTime = entity.FinishTime == null ? DateTime.Now.ToString() : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				Status = entity.Status == null ? "" : entity.Status ,
				IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN ,
				StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag ,
				IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd ,
				Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				Sys_Creater = entity.Sys_Creater==Guid.Empty ? Guid.Empty: entity.Sys_Creater,
				EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				EditUserId = entity.EditUserId==Guid.Empty ? Guid.Empty: entity.EditUserId,
				IsTemp = entity.IsTemp == null ? true : entity.IsTemp ,
				IsChecked = entity.IsChecked == null ? true : entity.IsChecked ,
				IsValid = entity.IsValid == null ? true : entity.IsValid ,
				DelFlag = entity.DelFlag == null ? true : entity.DelFlag ,
				OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo ,
				Backup1 = entity.Backup1 == null ? "" : entity.Backup1 ,
				Backup2 = entity.Backup2 == null ? "" : entity.Backup2 ,
				Backup3 = entity.Backup3 == null ? "" : entity.Backup3 ,
				Backup4 = entity.Backup4 == null ? "" : entity.Backup4 ,
				Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
                UserID_Text = entity.UserID == Guid.Empty ? ""  : _ITOrganizeBll.FindEntityByGet(_ITUserBll.FindEntityByGet(entity.UserID).CompanyID).OrgName,


            };
            // Returns one JSON object, not an array, unlike the list actions.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 保存实体
        /// </summary>
        /// <param name="KeyValue">实体标识</param>
        /// <param name="formT">实体数据</param>
        /// <returns>json</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin14 formT)
        {
            // Every failure in the block, including a bad KeyValue, becomes a JSON message with
            // Success false and Code -1 instead of an exception.
            try
            {
                // Starts blank for a create. For an edit it is replaced by the stored record, so
                // any field not copied below keeps its stored value. This applies to EditDate,
                // EditUserId, IsTemp, IsChecked, IsValid, DelFlag and OrderNo in every case, and
                // to the workflow and creator fields on an edit.
                PartyJoin14 entity = new PartyJoin14();
                // An empty KeyValue means a create and gives the create message. Any other value
                // gives the edit message.
                string optMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Loading the stored entity first means the save below updates that record
                    // rather than inserting a copy.
                    entity = _IPartyJoin14Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
					// The key is generated here on the server. Any PartyJoin14OID posted in formT
					// is not read.
					entity.PartyJoin14OID = Guid.NewGuid();
				}
				// Form values overwrite the entity field by field, so a value the binder left null
				// replaces what was stored.
				entity.Title  = formT.Title;
				entity.UserID  = formT.UserID;
				entity.UserName  = formT.UserName;
				entity.UserSex  = formT.UserSex;
				entity.UserBirthDate  = formT.UserBirthDate;
				entity.Education  = formT.Education;
				entity.JoinJobTime  = formT.JoinJobTime;
				entity.JoinYouthTime  = formT.JoinYouthTime;
				entity.BePositiveTIme  = formT.BePositiveTIme;
				entity.CompanyAndJob  = formT.CompanyAndJob;
				entity.DevelopTime  = formT.DevelopTime;
				entity.TrainTime  = formT.TrainTime;
				entity.TrainLocation  = formT.TrainLocation;
				entity.TrainForm  = formT.TrainForm;
				entity.TrainCompany  = formT.TrainCompany;
				entity.TrainContent  = formT.TrainContent;
				entity.TrainResult  = formT.TrainResult;
				entity.UserSubmit  = formT.UserSubmit;
				entity.OrgContent  = formT.OrgContent;
				entity.IsFinished  = formT.IsFinished;
				entity.FinishTime  = formT.FinishTime;
				entity.Status  = formT.Status;
				// IDN always comes from the logged-in user, on edits as well, whatever the form
				// posted.
				entity.IDN = CurrentLoginUser.IDN;
				// The workflow flags start false, and the creation time and creator are stamped,
				// only on a create. Later edits therefore leave these fields unchanged.
				if (string.IsNullOrEmpty(KeyValue))
				{
					entity.StartFlowFlag = false;
					entity.IsFlowEnd = false;
					entity.Sys_CreateTime  = DateTime.Now;
					entity.Sys_Creater = CurrentUserId;
				}
				// The backup fields are copied on both create and edit, like the fields above.
				entity.Backup1  = formT.Backup1;
				entity.Backup2  = formT.Backup2;
				entity.Backup3  = formT.Backup3;
				entity.Backup4  = formT.Backup4;
				entity.Backup5  = formT.Backup5;

				// A single call persists both new and loaded entities. Whether it inserts or
				// updates is decided by the business layer.
				_IPartyJoin14Bll.SaveOrUpdate(entity);

                // The message goes back as JsonMessage text with Code 1 and the create or edit
                // wording.
                var jsonobj = new JsonMessage { Success = true, Code = "1", Message = optMessage };
                return Content(jsonobj.ToString());
            }
            catch (Exception ex)
            {
                Log4NetHelper.Error("保存实体错误", ex);
                // The exception's own message is added after the failure text and sent to the
                // client.
                var jsonobj = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonobj.ToString());
            }
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        /// <param name="KeyValues">实体标识</param>
        /// <returns>json</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                var flag = true;
                string msg = "删除失败。";
                // Splitting a string with no comma gives one element, so a single ID works without
                // a trailing comma.
                var entityIds = KeyValues.Split(',');

                if (flag)
                {
                    foreach (var id in entityIds)
                    {
                        // Each ID is parsed and deleted on its own. If the second ID of two fails
                        // to parse, the first is already deleted and the response still reports
                        // failure.
                        _IPartyJoin14Bll.Delete(Guid.Parse(id));
                    }
                    msg = "删除成功。";
                }

                // Reaching this point means every ID was deleted without an exception.
                var jsonobj = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(jsonobj.ToString());
            }
            catch (Exception ex)
            {
                // Errors are logged and returned as a failure message, so the caller always gets a
                // JsonMessage back.
                Log4NetHelper.Error("删除实体错误", ex);
                var jsonobj = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonobj.ToString());
            }
        }

         /// <summary>
         /// Returns the default view without a model.
         /// </summary>
         public ActionResult PartyJoin14Table()
         {
             return View();
         }
    }
}
