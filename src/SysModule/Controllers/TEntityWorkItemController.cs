/*
 * Serves JSON for the grid and edit screens of entity work items, the records that tie a business
 * entity to a process step with an operator, a time span and a deadline. The list, dropdown and
 * single-record actions all call the work item business layer and flatten each record, with its
 * linked activity, entity type and status, into anonymous objects that JsonHelper turns into text.
 * The save, deadline and delete actions wrap their work in try/catch and answer with a JsonMessage
 * whose Code is "1" on success and "-1" on failure. Further actions return dropdown data for the
 * three linked tables, store uploaded files under a dated folder, and pass rollback and clear
 * requests for a process instance on to the business layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;
using System.Threading;
using ZalraRen.Utility;
using ZalraRen.Service;
using ZalraRen.Data;
using System.IO;
namespace ZalraRen.Areas.SysModule.Controllers
{ 
    /// <summary>
    /// 控制器 
    /// </summary>
    public class TEntityWorkItemController : PublicController
    {
        #region 增删改查

        /// <summary>
        /// Business layer for work items, used by nearly every action here; like the three
        /// properties below it is a public settable property that is dereferenced without a null
        /// check.
        /// </summary>
        public ZalraRen.Service.ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }

		/// <summary>
		/// Activity lookups, used to resolve the Activity key in SubmitForm and to fill the
		/// activity dropdown.
		/// </summary>
		public ZalraRen.Service.ITEntityActivityBll _ITEntityActivityBll { get; set; }
		/// <summary>
		/// Status lookups, keyed by a status code string rather than a Guid.
		/// </summary>
		public ZalraRen.Service.ITEntityWorkItemStatusBll _ITEntityWorkItemStatusBll { get; set; }
		/// <summary>
		/// Entity type lookups, used for the EntityType link in SubmitForm and for its dropdown.
		/// </summary>
		public ZalraRen.Service.ITEntityTypeBll _ITEntityTypeBll { get; set; }
        /// <summary>
        /// 获取列表 分页
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string EntityType, string Activity, string EntityWorkItemStatusCode, string id)
        {
           
            // The timer is read when the response object is built, before the row query runs, so
            // costtime covers the paged fetch but not the per-row user name lookups.
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();



            // The grid sorts by the flattened column names it was sent, so these three checks
            // rewrite them to association paths the business layer can order by, for example
            // "EntityTypeName" becomes "EntityType.EntityTypeName"; any other sidx value passes
            // through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "ActivityName")
            {
                jqgridparam.sidx = "Activity.Name";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "EntityTypeName")
            {
                jqgridparam.sidx = "EntityType.EntityTypeName";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "EntityWorkItemStatusCodeName")
            {
                jqgridparam.sidx = "EntityWorkItemStatusCode.EntityWorkItemStatusName";
            }
            // jqgridparam is passed by ref, and the total, page and records values read below come
            // back from this call after the query.
            var list = _ITEntityWorkItemBll.FindListByForeignKeys(ref jqgridparam, keywords, EntityType, Activity, EntityWorkItemStatusCode);
            // rows is a deferred LINQ query, so it only runs while JsonHelper serializes the
            // object, and that is when the user lookups happen.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in list

                       select new
                       {
                           // Each row with a non-empty operator Guid costs one user lookup to
                           // fetch the display name; an empty Guid yields an empty string without
                           // a lookup.
                           OpPersonName = entity.OpePerson != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.OpePerson).UserName : "",
                           id = entity.id,
                           WorkItemCaption = entity.WorkItemCaption,
                           Entity=entity.Entity,
                           Role=entity.Role,
                           OpePerson=entity.OpePerson,
                           StartTime = entity.StartTime.HasValue ? entity.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                           EndTime = entity.EndTime.HasValue ? entity.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                           Version=entity.Version,
                           IsValid=entity.IsValid,
                           WorkItemId=entity.WorkItemId,
                           ProcessInst=entity.ProcessInst,
               			
						ActivityOID= entity.Activity!=null? entity.Activity.TEntityActivityOID:new Guid(),
              			ActivityName=(entity.Activity!=null ? entity.Activity.Name:""),
               			
						EntityTypeOID= entity.EntityType!=null? entity.EntityType.TEntityTypeOID:new Guid(),
              			EntityTypeName=(entity.EntityType!=null ? entity.EntityType.EntityTypeName:""),
               			
               			EntityWorkItemStatusCodeOID= entity.EntityWorkItemStatusCode!=null? entity.EntityWorkItemStatusCode.EntityWorkItemStatusCode:"",
              			EntityWorkItemStatusCodeName=(entity.EntityWorkItemStatusCode!=null ? entity.EntityWorkItemStatusCode.EntityWorkItemStatusName:""),
                       }
            };
            // The JSON is written with Content rather than Json, so the response is plain
            // serialized text in whatever shape JsonHelper produces.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);

        }


        /// <summary>
        /// 获取列表 调用存储过程分页
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGridBySP(JqGridParam jqgridparam, string keywords, string EntityType)
        {

            // Same response shape as ListJsonForGrid, but the rows come from
            // getEntityWorkItemList, which takes only keywords and entity type and no activity or
            // status filter.
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();



            // Same column-to-path rewrite as in ListJsonForGrid, so both grid endpoints accept the
            // same sort names.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "ActivityName")
            {
                jqgridparam.sidx = "Activity.Name";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "EntityTypeName")
            {
                jqgridparam.sidx = "EntityType.EntityTypeName";
            }
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "EntityWorkItemStatusCodeName")
            {
                jqgridparam.sidx = "EntityWorkItemStatusCode.EntityWorkItemStatusName";
            }
            // The paging fields read back below come from this call through the ref parameter.
            var list = _ITEntityWorkItemBll.getEntityWorkItemList(ref jqgridparam, keywords, EntityType);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = from entity in list

                       select new
                       {
                           // Each row with a non-empty operator Guid triggers its own user lookup
                           // during serialization, just as in ListJsonForGrid.
                           OpPersonName = entity.OpePerson != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.OpePerson).UserName : "",
                           id = entity.id,
                           WorkItemCaption = entity.WorkItemCaption,
                           Entity = entity.Entity,
                           Role = entity.Role,
                           OpePerson = entity.OpePerson,
                           StartTime = entity.StartTime.HasValue ? entity.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                           EndTime = entity.EndTime.HasValue ? entity.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                           Version = entity.Version,
                           IsValid = entity.IsValid,
                           WorkItemId = entity.WorkItemId,
                           ProcessInst = entity.ProcessInst,

                           ActivityOID = entity.Activity != null ? entity.Activity.TEntityActivityOID : new Guid(),
                           ActivityName = (entity.Activity != null ? entity.Activity.Name : ""),

                           EntityTypeOID = entity.EntityType != null ? entity.EntityType.TEntityTypeOID : new Guid(),
                           EntityTypeName = (entity.EntityType != null ? entity.EntityType.EntityTypeName : ""),

                           EntityWorkItemStatusCodeOID = entity.EntityWorkItemStatusCode != null ? entity.EntityWorkItemStatusCode.EntityWorkItemStatusCode : "",
                           EntityWorkItemStatusCodeName = (entity.EntityWorkItemStatusCode != null ? entity.EntityWorkItemStatusCode.EntityWorkItemStatusName : ""),
                       }
            };
            // Serialized with JsonHelper and returned through Content, as in the other grid
            // endpoint.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);

        }
 
        /// <summary>
        /// 获取下拉列表 不分页
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string EntityType, string Activity, string EntityWorkItemStatusCode, string id)
        {
            // The empty list is replaced by one of the two branches below; both return the
            // business layer's list as is.
            IList<TEntityWorkItem> list = new List<TEntityWorkItem>();
            // A non-empty id asks for that record alone, for example to show a saved value; a null
            // or empty id falls back to the foreign key and keyword search.
            if (id != null && id != "")
                list = _ITEntityWorkItemBll.FindListById(id);
            else
                list = _ITEntityWorkItemBll.FindListByForeignKeys(ref jqgridparam, keywords, EntityType, Activity, EntityWorkItemStatusCode);


            // Each item carries an id and text pair for the dropdown, plus WorkItemCaption again
            // under its own name.
            var jsonData = from entity in list

                           select new
                           {
                               // id is the work item's own key, and text and WorkItemCaption both
                               // hold the caption.
                               id = entity.id,
                               text = entity.WorkItemCaption,
                               WorkItemCaption = entity.WorkItemCaption
                           };
            // The LINQ query is only evaluated while it is being serialized here.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }
        /// <summary>
        /// 编辑或查看时获取一个对应实体
        /// </summary>
        /// <returns></returns>
        /// 
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws a FormatException on a missing or malformed KeyValue, and since
            // this action has no try/catch the exception leaves the action.
            TEntityWorkItem entity = _ITEntityWorkItemBll.LoadFromId(System.Guid.Parse(KeyValue));
            // Missing associations map to an empty Guid or an empty string, so the client gets
            // every field even when a link is not set.
            var jsonData = new
            {
                   OpPersonName=entity.OpePerson!=Guid.Empty?_ITUserBll.FindEntityByGet(entity.OpePerson).UserName:"",
                   id = entity.id,
                   WorkItemCaption = entity.WorkItemCaption,
                   Entity=entity.Entity,
                   Role=entity.Role,
                   OpePerson=entity.OpePerson,
                   StartTime = entity.StartTime.HasValue ? entity.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                   EndTime = entity.EndTime.HasValue ? entity.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                   Version=entity.Version,
                   IsValid=entity.IsValid,
                   WorkItemId=entity.WorkItemId,
                   ProcessInst=entity.ProcessInst,
               		
					ActivityOID= entity.Activity!=null? entity.Activity.TEntityActivityOID:new Guid(),
              ActivityName=(entity.Activity!=null ? entity.Activity.Name:""),
               		
					EntityTypeOID= entity.EntityType!=null? entity.EntityType.TEntityTypeOID:new Guid(),
              EntityTypeName=(entity.EntityType!=null ? entity.EntityType.EntityTypeName:""),
               		
               		EntityWorkItemStatusCodeOID= entity.EntityWorkItemStatusCode!=null? entity.EntityWorkItemStatusCode.EntityWorkItemStatusCode:"",
              EntityWorkItemStatusCodeName=(entity.EntityWorkItemStatusCode!=null ? entity.EntityWorkItemStatusCode.EntityWorkItemStatusName:""),
            };
            // The single record is sent with the same field names as a grid row, so one form can
            // load either.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }

        /// <summary>
        /// 根据流程步骤和业务实体查询流程步骤的剩余时限
        /// </summary>
        /// <param name="workItemId"></param>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public ActionResult EntityJsonForLimited(string workItemId,string entityId)
        {

            // If nothing matches, this empty string is the whole response body.
            string jsonStr = "";

            // The three arrays line up by position: WorkItemId = workItemId and Entity = entityId,
            // so a record must match both values.
            string[] propertyNames = { TEntityWorkItem.PropertyNameWorkItemId, TEntityWorkItem.PropertyNameEntity };
            string[] propertyValues = { workItemId,entityId };
            string[] operations = { "=", "="};


            // The last argument is passed as an empty string; only the first match below is used,
            // even if more than one record fits.
            IList<TEntityWorkItem> entityWorkList = _ITEntityWorkItemBll.FindListByPropertyHql(propertyNames, propertyValues, operations, "");

            if (entityWorkList.Count > 0)
            {
                // Only the first match is used; any further matches are ignored.
                TEntityWorkItem entity = entityWorkList[0];
                // Only the fields a deadline screen needs are sent, with LimitDate instead of
                // start and end times.
                var jsonData = new
                {
                    OpPersonName = entity.OpePerson != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.OpePerson).UserName : "",
                    id = entity.id,
                    WorkItemCaption = entity.WorkItemCaption,
                    Entity = entity.Entity,
                    Role = entity.Role,
                    OpePerson = entity.OpePerson,
                    LimitDate = entity.LimitDate ==null ? DateTime.Parse(DateTime.Now.ToString()) : DateTime.Parse(entity.LimitDate.ToString()), 
                    WorkItemId = entity.WorkItemId,
                    ProcessInst = entity.ProcessInst,

                };
                // jsonStr is only filled when a record matched.
                jsonStr = JsonHelper.ToJson(jsonData);

            }


            // The body is either the serialized record or an empty string, with no JsonMessage
            // wrapper in either case.
            return Content(jsonStr);
        
        
        }

        /// <summary>
        /// 流程管理中设定步骤时限，存储到 entityworkitem
        /// </summary>
        /// <returns></returns>
        public ActionResult SubmitFormLimitTime(TEntityWorkItem formT)
        {
            // Any failure, such as an unknown id, is caught below and reported as a failed
            // JsonMessage.
            try
            {
                // The stored record is loaded first so that only LimitDate changes and all its
                // other fields keep their saved values.
                TEntityWorkItem entity = _ITEntityWorkItemBll.LoadFromId(formT.id);
                // The posted LimitDate is copied as is, so a null from the form clears the
                // deadline.
                entity.LimitDate = formT.LimitDate;

                //存储时限
                _ITEntityWorkItemBll.SaveOrUpdate(entity);


                // On success the reply carries Code "1" and a fixed confirmation message.
                JsonMessage reJsonMessage = new JsonMessage();
                reJsonMessage.Success = true;
                reJsonMessage.Code = "1";
                reJsonMessage.Message = "成功设定";
                return Content(reJsonMessage.ToString());
            }
            catch (Exception e)
            {
                // Failures reply with Code "-1" and the exception message appended to a fixed
                // prefix.
                JsonMessage reJsonMessage = new JsonMessage();
                reJsonMessage.Success = false;
                reJsonMessage.Code = "-1";
                reJsonMessage.Message = "操作失败：" + e.Message;
                return Content(reJsonMessage.ToString());
            }
        }

        /// <summary>
        /// 保存数据，前段输入
        /// </summary>
        /// <param name="workItemID"></param>
        /// <param name="entityId"></param>
        /// <param name="limitedDate"></param>
        /// <returns></returns>
        public ActionResult MobleSubmitLimitTime(string workItemID, string entityId, string limitedDate)
        {
            // Unlike SubmitFormLimitTime, this action finds the record by work item id and entity
            // id instead of by its own key.
            try
            {
                // The arrays line up by position, so both WorkItemId and Entity must equal the
                // given values.
                string[] propertyNames = { TEntityWorkItem.PropertyNameWorkItemId, TEntityWorkItem.PropertyNameEntity };
                string[] propertyValues = { workItemID, entityId };
                string[] operations = { "=", "=" };

                // The last argument is passed as an empty string, as in EntityJsonForLimited.
                IList<TEntityWorkItem> entityWorkList = _ITEntityWorkItemBll.FindListByPropertyHql(propertyNames, propertyValues, operations, "");

                // When no record matches, nothing is saved and the success message below is still
                // returned.
                if (entityWorkList.Count > 0)
                {
                    // Only the first match gets the new deadline.
                    TEntityWorkItem entity = entityWorkList[0];
                    // DateTime.Parse uses the server's current culture and throws on text it
                    // cannot read, which the catch below turns into a failure reply.
                    entity.LimitDate = DateTime.Parse(limitedDate);

                    _ITEntityWorkItemBll.SaveOrUpdate(entity);
                }

                // Success reply, Code "1".
                JsonMessage reJsonMessage = new JsonMessage();
                reJsonMessage.Success = true;
                reJsonMessage.Code = "1";
                reJsonMessage.Message = "成功设定";
                return Content(reJsonMessage.ToString());
            }
            catch (Exception e)
            {
                // Failure reply, Code "-1" with the exception text.
                JsonMessage reJsonMessage = new JsonMessage();
                reJsonMessage.Success = false;
                reJsonMessage.Code = "-1";
                reJsonMessage.Message = "操作失败：" + e.Message;
                return Content(reJsonMessage.ToString());
            }
        
        }
        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TEntityWorkItem formT, string  EntityType, string  Activity, string  EntityWorkItemStatusCode)
        {
            // Parse, load and save errors all end in the catch below as a failed JsonMessage.
            try
            {
                // A blank entity is made first and is replaced below when an existing record is
                // being edited.
                TEntityWorkItem entity = new TEntityWorkItem();
                // The message only tests for an empty string, while the branch below also treats
                // null as new.
                string logStr = (KeyValue == "" ? "新增成功。" : "编辑成功。");

                // A non-empty KeyValue means edit: the stored record is loaded, so fields not
                // copied below, such as IsValid and LimitDate, keep their saved values.
                if (!string.IsNullOrEmpty(KeyValue))
                {

                    entity = _ITEntityWorkItemBll.LoadFromId(System.Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets a fresh Guid here, which a non-empty formT.id then
                    // overrides.
                    entity.id = System.Guid.NewGuid();
                }
		// A non-empty id posted in the form wins over both the loaded key and the new Guid.
		if (formT.id != Guid.Empty) entity.id= formT.id ;
// The scalar fields are overwritten with whatever the form carries, so a field left empty in the
// form is stored empty or with its default.
entity.WorkItemCaption= formT.WorkItemCaption ;
entity.Entity= formT.Entity ;
entity.Role= formT.Role ;
entity.OpePerson= formT.OpePerson ;
entity.StartTime = formT.StartTime ;
entity.EndTime= formT.EndTime ;
entity.Version= formT.Version ;
entity.WorkItemId= formT.WorkItemId ;
entity.ProcessInst= formT.ProcessInst ;

      // Each link is resolved by key from its own business layer; an empty or null key clears the
      // link instead of keeping the old one.
      if(!String.IsNullOrEmpty(Activity))
        {
          entity.Activity =   _ITEntityActivityBll.LoadFromId(Activity); 
        }
        else entity.Activity = null;
      // The entity type works the same way: resolved from its key, or cleared when the key is
      // empty.
      if(!String.IsNullOrEmpty(EntityType))
        {
          entity.EntityType =   _ITEntityTypeBll.LoadFromId(EntityType); 
        }
        else entity.EntityType = null;
      // The status link is keyed by its code string and is cleared when the code is empty.
      if(!String.IsNullOrEmpty(EntityWorkItemStatusCode))
        {
          entity.EntityWorkItemStatusCode =   _ITEntityWorkItemStatusBll.LoadFromId(EntityWorkItemStatusCode); 
        }
        else entity.EntityWorkItemStatusCode = null;
       

                // SaveOrUpdate handles both a new record and an edit, so the caller does not
                // choose between insert and update.
                _ITEntityWorkItemBll.SaveOrUpdate(entity);


                // The success message says whether the record was added or edited.
                JsonMessage reJsonMessage = new JsonMessage();
                reJsonMessage.Success = true;
                reJsonMessage.Code = "1";
                reJsonMessage.Message = logStr;
                return Content(reJsonMessage.ToString());
            }
            catch (Exception e)
            {
                // Failure reply, Code "-1" with the exception text.
                JsonMessage reJsonMessage = new JsonMessage();
                reJsonMessage.Success = false;
                reJsonMessage.Code = "-1";
                reJsonMessage.Message = "操作失败：" + e.Message;
                return Content(reJsonMessage.ToString());
            }
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Any parse or delete failure ends in the catch below.
            try
            {
                // result starts as true and is not changed before it is tested, so the delete loop
                // always runs.
                bool result = true;
                string msg = "删除失败。";

                // Keys arrive comma-separated; for example "a,b" gives two keys, and an empty
                // string gives one empty key that Guid.Parse rejects.
                string[] arrKeyValues = KeyValues.Split(',');

                if (result)
                {
                    // Records are deleted one at a time in the order given; if a later key fails,
                    // the earlier ones are already gone and the reply reports failure.
                    foreach (string strKeyValue in arrKeyValues)
                    {
                        // Each key must be a valid Guid, or Guid.Parse throws and stops the loop.
                        _ITEntityWorkItemBll.Delete(System.Guid.Parse(strKeyValue));
                    }
                    msg = "删除成功。";
                }
                // Success reply, with the message set in the loop block above.
                JsonMessage reJsonMessage = new JsonMessage();
                reJsonMessage.Success = true;
                reJsonMessage.Code = "1";
                reJsonMessage.Message = msg;
                return Content(reJsonMessage.ToString());
            }
            catch (Exception e)
            {
                // Failure reply, Code "-1" with the exception text.
                JsonMessage reJsonMessage = new JsonMessage();
                reJsonMessage.Success = false;
                reJsonMessage.Code = "-1";
                reJsonMessage.Message = "操作失败：" + e.Message;
                return Content(reJsonMessage.ToString());
            }
        }

        #endregion

        /// <summary>
        /// 编辑时限界面
        /// </summary>
        /// <returns></returns>
        public ActionResult LimitDateEdit()
        {

            // Returns the view for the deadline edit screen; its data comes later from
            // EntityJsonForLimited and goes back through the limit-time actions.
            return View();
        }

        #region 附件Uploadify
        /// <summary>
        /// Stores one uploaded file and answers with its saved name and size; the file is written
        /// to disk only, and no database record is made here.
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            // Errors are caught and returned as the bare exception message rather than as JSON.
            try
            {
                // Every request blocks its thread for one second before any check is made.
                System.Threading.Thread.Sleep(1000);
                string msg = "";
                // A missing file, a missing name or zero bytes gets a 404 rather than an error
                // message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                // A new Guid per upload gives the stored file a name that does not depend on the
                // user's file name.
                string fileGuid = CommonHelper.GetGuid;
                long fileSize = Filedata.ContentLength;
                // The extension keeps its leading dot, for example ".pdf", which is why it is
                // appended right after the Guid below.
                string fileExtension = Path.GetExtension(Filedata.FileName);
                // Extensions that IsServerScript flags also get a 404, so such files are never
                // written.
                if (CommonHelper.IsServerScript(fileExtension)) return HttpNotFound();
                // Files are grouped by day in a folder named yyyyMMdd.
                string datetime = DateTime.Now.ToString("yyyyMMdd");
                string userId = "userid";

                // The app-relative path is built as ~/Upload/File/{user}/{day}/{guid}{extension}
                // and is also sent back to the client as SaveName.
                string saveFileName = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userId, datetime, fileGuid, fileExtension);
                string serverFileName = Server.MapPath(saveFileName);
                string dir = Path.GetDirectoryName(serverFileName);
                // CreateDirectory also creates any missing parent folders and does nothing if the
                // folder already exists.
                Directory.CreateDirectory(dir);

                //判断文件是否已经存在
                if (!System.IO.File.Exists(serverFileName))
                {
                    // An existing file at this path is left as it is; with a fresh Guid per upload
                    // a clash is not expected.
                    Filedata.SaveAs(serverFileName);
                }


                // success holds the empty msg string; the client gets the original file name
                // together with the saved path, size and extension.
                var jsonData = new
                {
                    success = msg,
                    body = new
                    {
                        FileGuid = fileGuid,
                        FolderId = FolderId,
                        FileName = Filedata.FileName,
                        SaveName = saveFileName,
                        FileSize = fileSize.ToString(),
                        ExpName = fileExtension,
                        DocumentId = "",
                        ClassId = "",
                        LevelCode = ""
                    }
                };
                // The reply is serialized with JsonHelper and sent as plain content.
                return Content(JsonHelper.ToJson(jsonData));
            }
            catch (Exception ex)
            {
                return Content(ex.Message);
            }
        }
        #endregion



        #region FK

        /// <summary>
        /// 获取下拉列表 不分页
        /// </summary>
        /// <returns></returns>
        public ActionResult ActivityListJsonForDdl(JqGridParam jqgridparam, string keywords, string TEntityActivityOID)
        {
            // Same pattern as ListJsonForDdl: a non-empty key loads that one activity, otherwise
            // the activities are searched by keyword.
            IList<TEntityActivity> list = new List<TEntityActivity>();
            if (TEntityActivityOID != null && TEntityActivityOID != "")
                list = _ITEntityActivityBll.FindListById(TEntityActivityOID);
            else
                list = _ITEntityActivityBll.FindListByKeyWords(ref jqgridparam, keywords);


            // Each item holds id and text for the dropdown and repeats them under the activity's
            // own field names.
            var jsonData = from entity in list
                           select new
                           {
                               // The activity Guid becomes id, so it is the value later posted
                               // back as the Activity argument of SubmitForm.
                               id = entity.TEntityActivityOID,
                               text = entity.Name,
                               TEntityActivityOID = entity.TEntityActivityOID,
                               Name = entity.Name
                           };
            // Serialized with JsonHelper and returned as plain content.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }

        /// <summary>
        /// 获取下拉列表 不分页
        /// </summary>
        /// <returns></returns>
        public ActionResult EntityTypeListJsonForDdl(JqGridParam jqgridparam, string keywords, string TEntityTypeOID)
        {
            // A non-empty TEntityTypeOID loads that single entity type; otherwise the types are
            // searched by keyword.
            IList<TEntityType> list = new List<TEntityType>();
            if (TEntityTypeOID != null && TEntityTypeOID != "")
                list = _ITEntityTypeBll.FindListById(TEntityTypeOID);
            else
                list = _ITEntityTypeBll.FindListByKeyWords(ref jqgridparam, keywords);


            // Items pair the type Guid as id with its name as text, plus the same values under
            // their own field names.
            var jsonData = from entity in list
                           select new
                           {
                               // This id is the value SubmitForm receives as EntityType.
                               id = entity.TEntityTypeOID,
                               text = entity.EntityTypeName,
                               TEntityTypeOID = entity.TEntityTypeOID,
                               EntityTypeName = entity.EntityTypeName
                           };
            // Serialized with JsonHelper and returned as plain content.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }

        /// <summary>
        /// 获取下拉列表 不分页
        /// </summary>
        /// <returns></returns>
        public ActionResult EntityWorkItemStatusCodeListJsonForDdl(JqGridParam jqgridparam, string keywords, string EntityWorkItemStatusCode)
        {
            // Statuses are keyed by a code string, so a non-empty code loads that status and an
            // empty one falls back to keyword search.
            IList<TEntityWorkItemStatus> list = new List<TEntityWorkItemStatus>();
            if (EntityWorkItemStatusCode != null && EntityWorkItemStatusCode != "")
                list = _ITEntityWorkItemStatusBll.FindListById(EntityWorkItemStatusCode);
            else
                list = _ITEntityWorkItemStatusBll.FindListByKeyWords(ref jqgridparam, keywords);


            // The code string itself serves as the dropdown id, matching the
            // EntityWorkItemStatusCodeOID field in the grid rows.
            var jsonData = from entity in list
                           select new
                           {
                               // This id is what SubmitForm receives as EntityWorkItemStatusCode.
                               id = entity.EntityWorkItemStatusCode,
                               text = entity.EntityWorkItemStatusName,
                               EntityWorkItemStatusCode = entity.EntityWorkItemStatusCode,
                               EntityWorkItemStatusName = entity.EntityWorkItemStatusName
                           };
            // Serialized with JsonHelper and returned as plain content.
            string str = JsonHelper.ToJson(jsonData);
            return Content(str);
        }

        #endregion

        /// <summary>
        /// 反向重置业务数据：在当时待办的控制中用到了
        /// </summary>
        /// <returns></returns>
        public ActionResult RollBackBusinessData(string procInstId,string entityId)
        {
            // Holds the text the business layer returns, which is passed to the client as the
            // message.
            string resutl = "";
           
            // The current user's id is sent to the business layer as a trimmed string together
            // with the process instance and entity ids.
            string strCurrentUserId = CurrentUserId.ToString().Trim();

            // There is no try/catch here, so an exception from the business layer leaves the
            // action instead of becoming a failed JsonMessage.
            resutl = _ITEntityWorkItemBll.RollBackBusinessData(strCurrentUserId, procInstId, entityId);

            // The reply always has Success true and Code "1"; any outcome has to be read from the
            // returned message text.
            JsonMessage reJsonMessage = new JsonMessage();
            reJsonMessage.Success = true;
            reJsonMessage.Code = "1";
            reJsonMessage.Message = resutl;
            return Content(reJsonMessage.ToString());

        }
        /// <summary>
        /// 清除业务数据，根据流程实例id
        /// </summary>
        /// <returns></returns>
        public ActionResult ClearBusinessData(string procInstId,string entityId)
        {

            // Holds the business layer's reply text, which becomes the message.
            string resutl  = "";

            // Same trimmed current user id as in RollBackBusinessData.
            string strCurrentUserId = CurrentUserId.ToString().Trim();

            // Exceptions from ClearBusiData are not caught here.
            resutl =  _ITEntityWorkItemBll.ClearBusiData(strCurrentUserId, procInstId, entityId);

            // Success and Code "1" are fixed; only the message comes from the business layer.
            JsonMessage reJsonMessage = new JsonMessage();
            reJsonMessage.Success = true;
            reJsonMessage.Code = "1";
            reJsonMessage.Message = resutl;
            return Content(reJsonMessage.ToString());
        }

        
        /// <summary>
        ///流程实例的管理页面
        /// </summary>
        /// <returns></returns>
        public ActionResult FlowAdminOperation()
        {
            
            // Returns the default view for the process instance admin page.
            return View();
        }

    }
}
