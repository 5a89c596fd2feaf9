/*
 * Serves JSON endpoints for PSyncWebSiteArticleTemp records: a paged grid list, a grid list
 * limited to the current user's company, dropdown items, a single-record load, a save and a batch
 * delete. Read actions fetch entities through _IPSyncWebSiteArticleTempBll and project them into
 * anonymous objects. In those objects creator and editor ids become user names through _ITUserBll,
 * and dates become invariant "yyyy-MM-dd HH:mm:ss" strings. JsonHelper serializes the result into
 * a Content response. Write actions return a JsonMessage with Code "1" on success, or Code "-1"
 * and the exception message on failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Data;
using System.Diagnostics;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// The class is not partial, so _ITUserBll, CurrentLoginUser and CurrentUserId, which are used
    /// here but not declared, come from PublicController.
    /// </summary>
    public class PSyncWebSiteArticleTempController:PublicController
    {
       /// <summary>
       /// Every read and write of the records in this controller goes through this property, so it
       /// must be assigned before any action runs.
       /// </summary>
       public ZalraRen.Service.IPSyncWebSiteArticleTempBll _IPSyncWebSiteArticleTempBll { get; set; }
        /// <summary>
        /// Only EntityJson uses this, to replace a CompanyID with its organization name.
        /// </summary>
        public ZalraRen.Service.ITOrganizeBll _ITOrganizeBll  { get; set; }

        /// <summary>
        /// Returns one page of records in the jqGrid response shape.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string iD)
        {
            //开始计时
            Stopwatch baseTimer = CommonHelper.TimerStart();
            // jqgridparam is passed by ref so the query can fill in the total, page and records
            // values that are echoed back in jsonData.
            IList<PSyncWebSiteArticleTemp> list = _IPSyncWebSiteArticleTempBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var query = from entity in list
                        select new
                        {

						 // A creator of Guid.Empty gives an empty name without a lookup; every
						 // other row costs one user lookup.
						 Sys_CreaterUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
						 entity.ID,
						 entity.Entity,
						 entity.EntityType,
						 entity.ArticleCategoryID,
						 entity.Title,
						 entity.Summary,
						 entity.ArticleContent,
						 entity.CompanyID,
						 entity.StatusId,
						 entity.IsPublish,
						 entity.Publisher,
						 entity.Sys_Creater,
						 Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
						 entity.EditUserId,
						 EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
						 entity.IsConfirmed,
						 entity.IsPassed,
						 entity.IsTemp,
						 entity.IsValid,
						 entity.Backup1,
						 entity.Backup2,
						 entity.Backup3,
						 entity.Backup4,
						 entity.Backup5,

            };
            //结束计时
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(baseTimer),
                rows = query
            };
            // Besides the rows, the response carries costtime, the elapsed time measured from
            // baseTimer.
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// 已投稿记录
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="iD"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string iD,string PayFinished)
        {
            //开始计时
            Stopwatch baseTimer = CommonHelper.TimerStart();
            // Limits results to the logged-in user's company, passed as a string, and forwards
            // PayFinished unchanged as an extra filter.
            IList<PSyncWebSiteArticleTemp> list = _IPSyncWebSiteArticleTempBll.FindSelfUnstartInfo(ref jqgridparam, keywords,CurrentLoginUser.CompanyID.ToString(),PayFinished);
            // Unlike ListJsonForGrid, this turns IsConfirmed and IsPassed into display text: true
            // gives "已提交"/"已审核", while false or null gives "未提交"/"未审核". It also adds TypeRoute.
            var query = from entity in list
                        select new
                        {

                            Sys_CreaterUserName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            entity.ID,
                            entity.Entity,
                            entity.EntityType,
                            entity.ArticleCategoryID,
                            entity.Title,
                            entity.Summary,
                            entity.ArticleContent,
                            entity.CompanyID,
                            entity.StatusId,
                            entity.IsPublish,
                            entity.Publisher,
                            entity.Sys_Creater,
                            Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                            entity.EditUserId,
                            EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                            IsConfirmed = entity.IsConfirmed == true?"已提交":"未提交",
                            IsPassed = entity.IsPassed == true?"已审核":"未审核",
                            entity.IsTemp,
                            entity.IsValid,
                            entity.Backup1,
                            entity.Backup2,
                            entity.Backup3,
                            entity.Backup4,
                            entity.Backup5,
                            entity.TypeRoute,

                        };
            //结束计时
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(baseTimer),
                rows = query
            };
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// 下拉列表
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string ID)
        {
             // Starts with an empty list, so the projection below always has a collection to read.
             IList<PSyncWebSiteArticleTemp> list = new List<PSyncWebSiteArticleTemp>();
            // A non-empty ID selects by id; null or "" falls back to the paged keyword search,
            // which, as in ListJsonForGrid, updates jqgridparam.
            if (ID != null && ID != "")
            {
                list = _IPSyncWebSiteArticleTempBll.FindListById(ID);
            }
            else
            {
                   list = _IPSyncWebSiteArticleTempBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            var data = from entity in list
                       select new
                       {
                           // Each item carries the record ID as both id and value, and the Entity
                           // guid as both Entity and text.
                           id = entity.ID,
						   entity.Entity,
						   value = entity.ID,
						   text = entity.Entity
					   };
            return Content(JsonHelper.ToJson(data));
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so posted
        /// values containing markup are not rejected.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
           
            PSyncWebSiteArticleTemp entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {

                // Guid.Parse throws FormatException on a malformed key, and this action does not
                // catch it.
                entity = _IPSyncWebSiteArticleTempBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
             
                // An empty key yields a blank entity, so the response below carries defaults for a
                // new form.
                entity = new PSyncWebSiteArticleTemp();

            }

            var vuserCreater = entity.Sys_Creater;
            // Defaults for missing values: strings become "", StatusId becomes 0, IsPublish,
            // IsTemp and IsValid become true, and IsConfirmed and IsPassed become false. Missing
            // dates use DateTime.Now.ToString(), which follows the current culture rather than the
            // fixed pattern. CompanyID and EditUserId are replaced by names, and an empty id gives
            // the all-zero guid string. Sys_Creater and Sys_CreaterUserName both hold the creator
            // name; the first gives "" when there is no creator, the second the all-zero guid
            // string.
            var data = new
            {
                 Sys_Creater = ((vuserCreater != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""),
                 ID = (entity.ID == Guid.Empty) ? entity.ID : entity.ID,
                 Entity = (entity.Entity == Guid.Empty) ? entity.Entity : entity.Entity,
                 EntityType = (entity.EntityType == Guid.Empty) ? entity.EntityType : entity.EntityType,
                 ArticleCategoryID = (entity.ArticleCategoryID == Guid.Empty) ? entity.ArticleCategoryID : entity.ArticleCategoryID,
                 Title = entity.Title==null?"":entity.Title,
                 Summary = entity.Summary==null?"":entity.Summary,
                 ArticleContent = entity.ArticleContent==null?"":entity.ArticleContent,
                 CompanyID = (entity.CompanyID != Guid.Empty) ? _ITOrganizeBll.FindEntityByGet(entity.CompanyID).OrgName : Guid.Empty.ToString(),
                 StatusId = (entity.StatusId == null) ? 0 : entity.StatusId,
                 IsPublish = (entity.IsPublish == null) ? true : entity.IsPublish,
                 Publisher = entity.Publisher==null?"":entity.Publisher,
                 Sys_CreaterUserName = (entity.Sys_Creater != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : Guid.Empty.ToString(),
                 Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 EditUserId = (entity.EditUserId != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : Guid.Empty.ToString(),
                 EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                 IsConfirmed=entity.IsConfirmed.HasValue?entity.IsConfirmed.Value:false,
                 IsPassed=entity.IsPassed.HasValue?entity.IsPassed.Value:false,
                 IsTemp = (entity.IsTemp == null) ? true : entity.IsTemp,
                 IsValid = (entity.IsValid == null) ? true : entity.IsValid,
                 Backup1 = entity.Backup1==null?"":entity.Backup1,
                 Backup2 = entity.Backup2==null?"":entity.Backup2,
                 Backup3 = entity.Backup3==null?"":entity.Backup3,
                 Backup4 = entity.Backup4==null?"":entity.Backup4,
                 Backup5 = entity.Backup5==null?"":entity.Backup5,
                 TypeRoute=entity.TypeRoute,

            };
            // The serialized anonymous object is written back as the response body.
            var json = JsonHelper.ToJson(data);
            return Content(json);
        }

        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PSyncWebSiteArticleTemp formT)
        {

            try
            {
                // This blank instance is used only when creating; an edit replaces it with the
                // stored record.
                PSyncWebSiteArticleTemp entity = new PSyncWebSiteArticleTemp();
                string operateType = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {

                    // An edit loads the stored record, so fields the form does not copy keep their
                    // saved values.
                    entity = _IPSyncWebSiteArticleTempBll.LoadFromId(Guid.Parse(KeyValue));

                }
                else
                {
                    // A new record gets a fresh guid first.
                    entity.ID = Guid.NewGuid();

                }
				    // On create, a non-empty ID posted in the form replaces the generated guid; an
				    // edit never changes ID.
				    if (string.IsNullOrEmpty(KeyValue) && formT.ID != Guid.Empty) entity.ID=formT.ID;
					entity.Entity=formT.Entity;
					entity.EntityType=formT.EntityType;
					entity.ArticleCategoryID=formT.ArticleCategoryID;
					entity.Title=formT.Title;
					entity.Summary=formT.Summary;
					entity.ArticleContent=formT.ArticleContent;
					entity.CompanyID=formT.CompanyID;
					entity.StatusId=formT.StatusId;
					entity.IsPublish=formT.IsPublish;
					entity.Publisher=formT.Publisher;
					// The creator and creation time are set only on create and are kept unchanged
					// on every edit.
					if (string.IsNullOrEmpty(KeyValue))
					{
						entity.Sys_Creater=CurrentUserId;
						entity.Sys_CreateTime=DateTime.Now;
					}
					// The editor and edit time are stamped on every save, create or edit.
					entity.EditUserId=CurrentUserId;
					entity.EditDate=DateTime.Now;
					// IsTemp, IsValid and TypeRoute are not copied from the form. A new record
					// keeps the values of a freshly constructed entity, and an edited one keeps
					// its stored values.
					entity.IsConfirmed=formT.IsConfirmed;
					entity.IsPassed=formT.IsPassed;
					entity.Backup1=formT.Backup1;
					entity.Backup2=formT.Backup2;
					entity.Backup3=formT.Backup3;
					entity.Backup4=formT.Backup4;
					entity.Backup5=formT.Backup5;
                // One call handles both insert and update; the branch above only decides which
                // entity and ID it receives.
                _IPSyncWebSiteArticleTempBll.SaveOrUpdate(entity);
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = operateType };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a malformed KeyValue or a save error, is reported as Code
                // "-1" with the exception text.
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败："+ex.Message};
                return Content(jsonMsg.ToString());
            }
             
         }

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool flag = true;
                string operateType = "删除失败。";
                // KeyValues is a comma-separated list of guids; for example, "a-guid,b-guid" gives
                // two items and so two Delete calls.
                string[] strArray = KeyValues.Split(',');
                foreach (string item in strArray)
                {
                   
                        operateType = $"有被引用的地方，不能删除。";
                }
                if (flag)
                {
                    // Items are parsed and deleted in order. If an item cannot be parsed,
                    // FormatException stops the loop, and the items before it have already been
                    // passed to Delete.
                    foreach (string item in strArray)
                    {

                        _IPSyncWebSiteArticleTempBll.Delete(Guid.Parse(item));
                    }
                    operateType = "删除成功。";
                }
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = operateType };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Exceptions from Split, Guid.Parse or Delete all end here with Code "-1".
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败："+ex.Message};
               return Content(jsonMsg.ToString());

            }
        }

    }
}
