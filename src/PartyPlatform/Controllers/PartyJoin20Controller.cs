/*
 * Serves grid, dropdown and single-record JSON over PartyJoin17 records and handles saving,
 * finishing and deleting them. Every action works through the injected _IPartyJoin17Bll property,
 * and user names come from the base controller's _ITUserBll. List actions fetch entities, project
 * them into anonymous rows with dates formatted as invariant "yyyy-MM-dd HH:mm:ss" strings, and
 * serialize the rows with JsonHelper. Several actions find the single record for a user by
 * matching UserID against PartyUserID and take the first hit. Write actions return a JsonMessage,
 * with a code of "1" on success and a negative code carrying the exception message on failure.
 */
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Diagnostics;
	using System.Globalization;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Web;
	using System.Web.Mvc;
	using ZalraRen;
	using ZalraRen.Data;
	using ZalraRen.Utility;
	using ZalraRen.Service;
	using Microsoft.SqlServer.Server;

	public class PartyJoin20Controller : PublicController
	{
		//
		// GET: /Sys/PartyJoin20/
		public IPartyJoin17Bll _IPartyJoin17Bll{get;set;}

		#region   获取分页信息
        /// <summary>
        /// 获取分页信息
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin17OID)
        {
            //搜索
            Stopwatch watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref and its total, page and records are read afterwards, so
            // the response carries whatever paging values this call leaves in it.
            IList<PartyJoin17> list = _IPartyJoin17Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Select is deferred, so this projection, including one FindEntityByGet per row with a
            // non-empty creator, runs only when ToJson enumerates it.
            var query = list.Select(entity => new
            {                                   
				Sys_CreaterName = (entity.Sys_Creater == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PartyJoin17OID= entity.PartyJoin17OID,
                InvestigateTime = entity.InvestigateTime == null ? "" : entity.InvestigateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                UserID= entity.UserID,
                UserName= entity.UserName,
                Page= entity.Page,
                Versions= entity.Versions,
                IsFinished= entity.IsFinished,
                FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                IDN= entity.IDN,
                //创建时间
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater= entity.Sys_Creater,
                EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId= entity.EditUserId,
                IsTemp= entity.IsTemp,
                IsChecked= entity.IsChecked,
                IsValid= entity.IsValid,
                DelFlag= entity.DelFlag,
                OrderNo= entity.OrderNo,
                 Backup1 = entity.Backup1,
                 Backup2 = entity.Backup2,
                 Backup3 = entity.Backup3,
                 Backup4 = entity.Backup4,
                 Backup5 = entity.Backup5,Imageurl = entity.PartyJoin17Content,
            });
            //要显示的数据，根据条件(EntityExpression)筛选
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = query
            };
            // costtime was captured when data was built, before serialization enumerates the rows,
            // so it covers the list fetch but not the per-row creator lookups.
            return Content(JsonHelper.ToJson(data));
        }
        #endregion
        
        /// <summary>
        /// 获取分页信息
        /// </summary>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin17OID)
        {
            //搜索
            Stopwatch watch = CommonHelper.TimerStart();
            // Same projection and response shape as ListJsonForGrid; only the source list differs.
            IList<PartyJoin17> list = _IPartyJoin17Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var query = list.Select(entity => new
            {
                Sys_CreaterName = (entity.Sys_Creater == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PartyJoin17OID = entity.PartyJoin17OID,
                InvestigateTime = entity.InvestigateTime == null ? "" : entity.InvestigateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                UserID = entity.UserID,
                UserName = entity.UserName,
                Page = entity.Page,
                Versions = entity.Versions,
                IsFinished = entity.IsFinished,
                FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                IDN = entity.IDN,
                //创建时间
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
                Backup5 = entity.Backup5,
                Imageurl = entity.PartyJoin17Content,
            });
            //要显示的数据，根据条件(EntityExpression)筛选
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = query
            };
            // As in ListJsonForGrid, the rows are projected during serialization, after costtime
            // was taken.
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// 获取下拉框分页信息
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin17OID)
        {
            // The empty list is always replaced by one of the two branches below.
            IList<PartyJoin17> list = new List<PartyJoin17>();
            // A non-empty id selects FindListById; null or "" falls back to the keyword search,
            // whose paging values are filled in but not returned.
            if (PartyJoin17OID != null && PartyJoin17OID != "")
                list = _IPartyJoin17Bll.FindListById(PartyJoin17OID);
            else
                list = _IPartyJoin17Bll.FindListByForeignKeys(ref jqgridparam,keywords);

            // Dropdown items pair the record id as value with InvestigateTime as text. Here the
            // time is left as a raw DateTime?, so the serializer decides its format rather than
            // the invariant pattern used by the grids.
            var query = list.Select(entity => new
            {
                value = entity.PartyJoin17OID,
                text = entity.InvestigateTime,
                PartyJoin17OID = entity.PartyJoin17OID,
                InvestigateTime = entity.InvestigateTime,
            });
            // Returns a bare JSON array with no paging wrapper.
            return Content(JsonHelper.ToJson(query));
        }

        #region   根据Id获取对象
        /// <summary>
        /// 根据Id获取对象
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue,string PartyUserID)
        {
            // Resolved one of two ways: by user when PartyUserID is given, otherwise by primary
            // key.
            PartyJoin17 entity = null;
            if (!string.IsNullOrEmpty(PartyUserID))
            {
                 // Takes the first record whose UserID equals PartyUserID; with no match the
                 // result is null and a blank entity is used below.
                 entity = _IPartyJoin17Bll.FindListByPropertyHql(new string[] { "UserID" }, new string[] { PartyUserID }, new string[] { "=" }, "").ToList().FirstOrDefault();
            }
            else
            {
                // KeyValue must be a valid Guid string. There is no try/catch here, so a null or
                // malformed value raises an exception out of the action.
                entity = _IPartyJoin17Bll.LoadFromId(new Guid(KeyValue));
            }
            if (entity == null)
            {
                // A blank entity lets the projection below produce default form values for a
                // record that does not exist yet.
                entity = new PartyJoin17();
            }
            // For a blank entity, every field falls back to a default. The id is a fresh Guid on
            // each call and is not saved. Missing times become DateTime.Now.ToString() in the
            // current culture, not the invariant pattern. The flags default to true and the
            // numbers to 0. UserID and UserName are taken from PartyUserID when it was supplied,
            // and IDN from the logged-in user.
            var  data = new
            {                
                Sys_CreaterName = (entity.Sys_Creater == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PartyJoin17OID= (entity.PartyJoin17OID== Guid.Empty)? Guid.NewGuid(): entity.PartyJoin17OID,
                InvestigateTime= (entity.InvestigateTime==null)? System.DateTime.Now.ToString(): entity.InvestigateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                UserID= (entity.UserID == Guid.Empty && !string.IsNullOrEmpty(PartyUserID)) ? new Guid(PartyUserID) : entity.UserID,
                UserName = (entity.UserName == null) ? (string.IsNullOrEmpty(PartyUserID) ? "" : _ITUserBll.Get(new Guid(PartyUserID)).UserName): entity.UserName,
                Page= (entity.Page==null)? 0: entity.Page,
                Versions= (entity.Versions==null)? 0: entity.Versions,
                IsFinished= (entity.IsFinished==null)? true: entity.IsFinished,
                FinishTime = (entity.FinishTime==null)? System.DateTime.Now.ToString(): entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                IDN= (entity.IDN==null)? CurrentLoginUser.IDN: entity.IDN,
                Sys_CreateTime = (entity.Sys_CreateTime==null)? System.DateTime.Now.ToString(): entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_Creater= (entity.Sys_Creater == Guid.Empty) ? Guid.Empty : entity.Sys_Creater,
                EditDate = (entity.EditDate==null)? System.DateTime.Now.ToString(): entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                EditUserId= (entity.EditUserId == Guid.Empty) ? Guid.Empty : entity.EditUserId,
                IsTemp = (entity.IsTemp==null)? true: entity.IsTemp,
                IsChecked= (entity.IsChecked==null)? true: entity.IsChecked,
                IsValid= (entity.IsValid==null)? true: entity.IsValid,
                DelFlag= (entity.DelFlag==null)? true: entity.DelFlag,
                OrderNo= (entity.OrderNo==null)? 0: entity.OrderNo,
                 Backup1 = (entity.Backup1 == null) ? "" : entity.Backup1,
                 Backup2 = (entity.Backup2 == null) ? "" : entity.Backup2,
                 Backup3 = (entity.Backup3 == null) ? "" : entity.Backup3,
                 Backup4 = (entity.Backup4 == null) ? "" : entity.Backup4,
                 Backup5 = (entity.Backup5 == null) ? "" : entity.Backup5,
                Imageurl= entity.PartyJoin17Content,
            };
            
            // Serialized the same way as the grid rows, but as a single object.
            return Content(JsonHelper.ToJson(data));
        }
        #endregion

        #region   添加或修改
        /// <summary>
        /// 添加或修改
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult SubmitForm(string PartyUserID, PartyJoin17 formT)
        {  try
           { 
                // New entity by default; replaced below when an existing record for the user is
                // found.
                PartyJoin17 entity = new PartyJoin17();
                // Chosen only by comparing with "": a null PartyUserID also yields the second
                // message even though the else branch creates a new record.
                string infomationmsg = PartyUserID == "" ? "新增成功。" : "编辑成功。";
                // With a user id, the existing record for that user is updated, or a new one with
                // a fresh id is created. Without one, a new record is always created.
                if (!string.IsNullOrEmpty(PartyUserID))
                {
                    // The ?? fallback gives the new record its own Guid so SaveOrUpdate receives a
                    // non-empty key.
                    entity = _IPartyJoin17Bll.FindListByPropertyHql(new string[] { "UserID" }, new string[] { PartyUserID }, new string[] { "=" }, "").ToList().FirstOrDefault() ?? new PartyJoin17() { PartyJoin17OID = Guid.NewGuid() };
                }
                else
                {
                    entity.PartyJoin17OID = Guid.NewGuid();
                }
                       
                       // Only these form fields are copied. IsTemp, IsChecked, IsValid, DelFlag
                       // and OrderNo keep their stored values, or the entity defaults for a new
                       // record.
                       entity.PartyJoin17Content=formT.PartyJoin17Content;
                       entity.InvestigateTime=formT.InvestigateTime;
                       entity.UserID=formT.UserID;
                       entity.UserName=formT.UserName;
                       entity.Page=formT.Page;
                       entity.Versions=formT.Versions;
                       entity.IsFinished=formT.IsFinished;
                       entity.FinishTime=formT.FinishTime;
                       // IDN always comes from the logged-in user, whatever the form posted.
                       entity.IDN = CurrentLoginUser.IDN;
                       // A null creation time marks a record that has never been saved, so it
                       // receives creator stamps. A record already saved receives edit stamps
                       // instead and keeps its original creator.
                       if (entity.Sys_CreateTime == null)
                       {
                           entity.Sys_CreateTime=System.DateTime.Now;
                           entity.Sys_Creater=CurrentUserId;
                       }
                       else
                       {
                           entity.EditDate=System.DateTime.Now;
                           entity.EditUserId=CurrentUserId;
                       }
                       entity.Backup1=formT.Backup1;
                       entity.Backup2=formT.Backup2;
                       entity.Backup3=formT.Backup3;
                       entity.Backup4=formT.Backup4;
                       entity.Backup5=formT.Backup5;
                // One call covers both insert and update; the entity's state decides which.
                _IPartyJoin17Bll.SaveOrUpdate(entity);
                JsonMessage jsonMessage = new JsonMessage() { Success = true, Code = "1", Message = infomationmsg };
                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including one from SaveOrUpdate, is reported as Code "-1" with the
                // exception text appended.
                JsonMessage jsonMessage = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }

        }
        #endregion

        #region   删除对象
        /// <summary>
        /// 删除对象
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Inside the try, a null KeyValues or an unparsable key becomes a Code "-1" JSON reply
            // instead of an unhandled error.
            try
            {
                Boolean IsOk = true;//这里是判断外键
                string infomation = "删除失败。";
                // Keys are comma-separated Guid strings, for example "g1,g2" splits into two keys
                // that are deleted one after the other. An empty string splits into one empty key,
                // which Guid.Parse rejects.
                string[] theKeyValue = KeyValues.Split(',');
                foreach (string aKeyValue in theKeyValue)
                {
                        infomation = "有被引用的地方，不能删除。";
                }
                if (IsOk)
                {
                    foreach (string aKeyValue in theKeyValue)
                    {
                        // Deletes run one by one. If a later key fails to parse or delete, the
                        // keys before it have already been deleted and the reply still reports
                        // failure.
                        _IPartyJoin17Bll.Delete(Guid.Parse(aKeyValue));
                    }
                    infomation = "删除成功。";
                }
                JsonMessage jsonMessage = new JsonMessage() { Success = true, Code = "1", Message = infomation };
                return Content(jsonMessage.ToString());
            }
            catch(Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
        #endregion


        /// <summary>
        /// Returns the default view for this action, with no model.
        /// </summary>
        public ActionResult EditView()
        {
            return View();
        }

       #region
        /// <summary>
        /// Wrapped in try/catch with its own failure code, "-4".
        /// </summary>
        public ActionResult GetLatestVersion(string UserID)
        {
            try
            {
                // ToList runs the repository query here, inside the try. The deferred projection
                // below is enumerated by ToJson, which is also inside the try.
                var list = _IPartyJoin17Bll.GetLatestVersion(UserID).ToList();
                var query = list.Select(entity => new
                {
                    Sys_CreaterName = (entity.Sys_Creater == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    PartyJoin17OID = entity.PartyJoin17OID,
                    InvestigateTime = entity.InvestigateTime == null ? "" : entity.InvestigateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    UserID = entity.UserID,
                    UserName = entity.UserName,
                    Page = entity.Page,
                    Versions = entity.Versions,
                    IsFinished = entity.IsFinished,
                    FinishTime = entity.FinishTime == null ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    IDN = entity.IDN,
                    //创建时间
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
                    Backup5 = entity.Backup5,
                    Imageurl = entity.PartyJoin17Content,
                });

                // Returns a bare JSON array of rows shaped like the grid rows, without the paging
                // wrapper.
                return Content(JsonHelper.ToJson(query));
            }
            catch (Exception ex)
            {
                JsonMessage jsonMessage = new JsonMessage() { Success = false, Code = "-4", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }
        }
        #endregion

        #region   入党志愿书完成 PartyJoin20Finish
        /// <summary>
        /// 添加或修改
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult PartyJoin20Finish(string PartyUserID, PartyJoin17 formT)
        {
            try
            {
                // The uploaded content is required. A null or empty value returns early without
                // touching storage.
                if (string.IsNullOrEmpty(formT.PartyJoin17Content))
                {
                    JsonMessage jsonMessage1 = new JsonMessage() { Success = true, Code = "-1", Message = "保存失败请上传入党志愿书"};
                    return Content(jsonMessage1.ToString());
                }

                // Looks up the user's existing record. A new record gets its id and creator stamps
                // here at construction, because this path has no later creation-time check.
                PartyJoin17 entity = _IPartyJoin17Bll.FindListByPropertyHql(new string[] { "UserID" }, new string[] { PartyUserID } , new string[] { "="}, "").ToList().FirstOrDefault()
                    ?? new PartyJoin17 { PartyJoin17OID = Guid.NewGuid(), Sys_CreateTime = DateTime.Now, Sys_Creater = CurrentUserId };
                // The same message is used whether an existing record was updated or a new one was
                // created.
                string infomationmsg =  "新增成功。" ;

                entity.PartyJoin17Content = formT.PartyJoin17Content;
                entity.InvestigateTime = formT.InvestigateTime;
                entity.UserID = formT.UserID;
                entity.UserName = formT.UserName;
                entity.Page = formT.Page;
                entity.Versions = formT.Versions;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                entity.IDN = CurrentLoginUser.IDN;
                // Edit stamps are set unconditionally, so even a newly created record carries an
                // edit date and editor.
                entity.EditDate = System.DateTime.Now;
                entity.EditUserId = CurrentUserId;
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // The save goes through PartyJoin20_Finish rather than SaveOrUpdate. It also
                // receives PartyUserID and the current user id as a string.
                _IPartyJoin17Bll.PartyJoin20_Finish(entity, PartyUserID, CurrentUserId.ToString());
                JsonMessage jsonMessage = new JsonMessage() { Success = true, Code = "1", Message = infomationmsg };

                return Content(jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // Failures from the lookup or the finish call are reported with Code "-1" and the
                // exception text.
                JsonMessage jsonMessage = new JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMessage.ToString());
            }

        }
        #endregion
    }
}
