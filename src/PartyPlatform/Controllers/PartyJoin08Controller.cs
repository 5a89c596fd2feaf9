/*
 * Serves PartyJoin08 records to grid and dropdown pages as JSON, and saves and deletes them
 * through the injected _IPartyJoin08Bll. The three grid actions build the same row shape and
 * differ only in which BLL query fills the list; each passes jqgridparam by ref and reads its
 * paging figures afterwards. EntityJson fills an edit form, with defaults when no key is given,
 * and SubmitForm writes the posted form back. Every action returns its JSON as plain text through
 * Content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen;
using ZalraRen.Data;
using ZalraRen.Utility;
using ZalraRen.Service;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Uses _ITUserBll, CurrentLoginUser and CurrentUserId through this; they are inherited from
    /// PublicController, since this class does not declare them.
    /// </summary>
    public class PartyJoin08Controller : PublicController
    {
        
		/// <summary>
		/// 后台依赖注入,不能删除
		///</summary>
        public IPartyJoin08Bll _IPartyJoin08Bll { get; set; }

        /// <summary>
        /// 列表Json数据 (用于Grid,不限条件查询)
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin08OID)
        {
            // TimerEnd runs when JsonData is built, before the deferred Select below is
            // enumerated, so costtime covers this query but not the per-row user lookups that run
            // during serialization.
            var watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref, and total, page and records are read from it only
            // after this call, so any paging figures the query sets reach the response.
            IList<PartyJoin08> listEntity = this._IPartyJoin08Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            // For each row, a non-empty Sys_Creater costs one _ITUserBll lookup to fill
            // Sys_CreateUserName, and an empty one gives "". Each nullable date becomes "" when
            // null and otherwise fixed "yyyy-MM-dd HH:mm:ss" text, so the grid never gets a raw
            // DateTime.
            var temp = listEntity.Select(entity => new
                {
                    Sys_CreateUserName = entity.Sys_Creater == Guid.Empty ? "" : this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    entity.PartyJoin08OID,
                entity.Title,
                InvestigateTime = entity.InvestigateTime == null ? "" : ((DateTime)entity.InvestigateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                entity.UserID,
                entity.UserName,
                entity.DeveloperID,
                entity.DeveloperName,
                entity.InvesContent,
                entity.IsFinished,
                FinishTime = entity.FinishTime == null ? "" : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss"),
                entity.Status,
                entity.IDN,
                    entity.StartFlowFlag,
                    entity.IsFlowEnd,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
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
                    entity.Backup5,
				
                });
            // Wraps the rows in the total, page and records fields the grid reads, beside the
            // measured costtime.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = temp
            };
            // Serializing here enumerates the Select, which is where the user lookups actually
            // run.
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 列表Json数据 (用于Grid,只能访问自己)
        /// </summary>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin08OID)
        {
            var watch = CommonHelper.TimerStart();
            // The same projection as ListJsonForGrid; only this BLL call differs, and it fills the
            // same ref paging fields.
            IList<PartyJoin08> listEntity = this._IPartyJoin08Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var temp = listEntity.Select(entity => new
                {
                    Sys_CreateUserName = entity.Sys_Creater == Guid.Empty ? "" : this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    entity.PartyJoin08OID,
                entity.Title,
                InvestigateTime = entity.InvestigateTime == null ? "" : ((DateTime)entity.InvestigateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                entity.UserID,
                entity.UserName,
                entity.DeveloperID,
                entity.DeveloperName,
                entity.InvesContent,
                entity.IsFinished,
                FinishTime = entity.FinishTime == null ? "" : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss"),
                entity.Status,
                entity.IDN,
                    entity.StartFlowFlag,
                    entity.IsFlowEnd,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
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
                    entity.Backup5,
				
                });
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = temp
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 党员党委数据  
        /// </summary>
        /// <returns></returns>
        public ActionResult ListPartyUserData(JqGridParam jqgridparam, string partyUserId, string keywords)
        {
            var watch = CommonHelper.TimerStart();
            // Narrows by partyUserId as well as keywords, and again fills the paging fields read
            // in JsonData.
            IList<PartyJoin08> listEntity = this._IPartyJoin08Bll.FindListByPartyUser(ref jqgridparam, partyUserId,keywords);

            var temp = listEntity.Select(entity => new
                {
                    Sys_CreateUserName = entity.Sys_Creater == Guid.Empty ? "" : this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    entity.PartyJoin08OID,
                entity.Title,
                InvestigateTime = entity.InvestigateTime == null ? "" : ((DateTime)entity.InvestigateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                entity.UserID,
                entity.UserName,
                entity.DeveloperID,
                entity.DeveloperName,
                entity.InvesContent,
                entity.IsFinished,
                FinishTime = entity.FinishTime == null ? "" : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss"),
                entity.Status,
                entity.IDN,
                    entity.StartFlowFlag,
                    entity.IsFlowEnd,
                    Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    entity.Sys_Creater,
                    EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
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
                    entity.Backup5,
				
                });
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = temp
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 列表Json数据 (用于Grid,不限条件查询)
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin08OID)
        {
            // Always replaced by one of the two branches below, so the empty list is never
            // returned as is.
            IList<PartyJoin08> listEntity = new List<PartyJoin08>();
            // A non-empty id fetches matching records by FindListById without paging or keywords;
            // null or "" falls back to the keyword search. Any paging figures that search writes
            // into jqgridparam are dropped, because only rows are returned.
            if (PartyJoin08OID != null && PartyJoin08OID != "")
                listEntity = this._IPartyJoin08Bll.FindListById(PartyJoin08OID);
            else
                listEntity = this._IPartyJoin08Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // id and value both carry the key, and text and name both carry Title, so a dropdown
            // reading either pair of names works.
            var temp = listEntity.Select(entity => new
            {
                id = entity.PartyJoin08OID,
                text = entity.Title,
                value = entity.PartyJoin08OID,
                name = entity.Title});
            // Returns a bare JSON array with no paging wrapper, unlike the grid actions.
            return Content(JsonHelper.ToJson(temp));
        }

        /// <summary>
        /// 实体Json数据
        /// </summary>
        /// <returns></returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Stays null only until one of the two branches assigns it.
            PartyJoin08 entity = null;
            if (!String.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws on text that is not a GUID, and this action has no try block,
                // so the exception leaves the action.
                entity = this._IPartyJoin08Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A blank entity makes every field below take its default, which is how the add
                // form is prefilled.
                entity = new PartyJoin08();
            }
            // An empty key becomes a new Guid on each call, and that Guid is not saved here, so
            // two calls give different keys. Null dates become DateTime.Now.ToString() in the
            // current culture's format, not the fixed pattern used for stored dates. Null flags
            // default to true, OrderNo to 0 and IDN to the logged-in user's IDN.
            var tempEntity = new
            {
                Sys_CreateUserName = entity.Sys_Creater == Guid.Empty ? "" : this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                
                PartyJoin08OID=entity.PartyJoin08OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin08OID,
                Title = entity.Title == null ? "" : entity.Title,
                InvestigateTime = entity.InvestigateTime == null ? DateTime.Now.ToString() : ((DateTime)entity.InvestigateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                UserID=entity.UserID == Guid.Empty ? Guid.Empty : entity.UserID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                DeveloperID=entity.DeveloperID == Guid.Empty ? Guid.Empty : entity.DeveloperID,
                DeveloperName = entity.DeveloperName == null ? "" : entity.DeveloperName,
                InvesContent = entity.InvesContent == null ? "" : entity.InvesContent,
                IsFinished = entity.IsFinished == null ? true : entity.IsFinished,
                FinishTime = entity.FinishTime == null ? DateTime.Now.ToString() : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss"),
                Status = entity.Status == null ? "" : entity.Status,
                IDN= entity.IDN == null ? this.CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag= entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd= entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime= entity.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                Sys_Creater=entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate= entity.EditDate == null ? DateTime.Now.ToString() : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
                EditUserId=entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
                IsTemp= entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked= entity.IsChecked == null ? true : entity.IsChecked,
                IsValid= entity.IsValid == null ? true : entity.IsValid,
                DelFlag= entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo= entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
				
            };
            // The defaulted object is serialized directly, so the client sees no nulls for the
            // fields handled above.
            String json = JsonHelper.ToJson(tempEntity);
            return Content(json);
        }
        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary>
        /// <param name="KeyValue">主鍵</param>
        /// <returns></returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue,PartyJoin08 formT)
        {
            // Kept only on the add path; the edit path replaces it with the stored record or a
            // fresh one.
            PartyJoin08 entity = new PartyJoin08();
            // Only an exact "" picks the add message, so a null KeyValue, which takes the add path
            // below, gets the edit message.
            String Message = KeyValue == "" ? "新增成功。" : "编辑成功。";
            try
            {
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    // A KeyValue that is not a GUID throws here and is reported by the catch.
                    entity = this._IPartyJoin08Bll.FindEntityByGet(Guid.Parse(KeyValue));
                    // An unknown key does not fail: a new entity is created under that key, so the
                    // save below inserts it.
                    if (entity == null)
                    {
                        entity = new PartyJoin08();
                        entity.PartyJoin08OID =  Guid.Parse(KeyValue) ;
                    }
                }
                else
                {
                    // New records always get a server-generated key, whatever PartyJoin08OID the
                    // form posted.
                    entity.PartyJoin08OID =  Guid.NewGuid() ;
                }
				
                // Only the fields assigned below come from the form. IsTemp, IsChecked, IsValid,
                // DelFlag and OrderNo keep the loaded values on edit and the entity's own values
                // on add.
                entity.Title= formT.Title;
                entity.InvestigateTime= formT.InvestigateTime;
                    entity.UserID = formT.UserID;
                    // Names are looked up from the user table by ID instead of taken from the
                    // form; Guid.Empty gives "".
                    entity.UserName = formT.UserID == Guid.Empty ? "" : this._ITUserBll.FindEntityByGet(formT.UserID).UserName;
                    entity.DeveloperID = formT.DeveloperID;
                    entity.DeveloperName = formT.DeveloperID == Guid.Empty ? "" : this._ITUserBll.FindEntityByGet(formT.DeveloperID).UserName;
                entity.InvesContent= formT.InvesContent;
                // Every save, edits included, marks the record finished and resets FinishTime to
                // now, whatever the form sent.
                entity.IsFinished= true;
                entity.FinishTime=DateTime.Now;
                entity.Status= formT.Status;
                // IDN is overwritten with the saving user's IDN on edits too.
                entity.IDN = this.CurrentLoginUser.IDN;
                // Both flow flags are reset to false on every save.
                entity.StartFlowFlag= false;
                entity.IsFlowEnd= false;
				
                // The creation stamp is set for a new key and also for a stored or fresh record
                // lacking Sys_CreateTime, including one built for an unknown key; otherwise only
                // the edit stamp changes, so creation data is kept.
                if (String.IsNullOrEmpty(KeyValue) || entity.Sys_CreateTime == null)
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = this.CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = this.CurrentUserId;
                }
				
                // Backup1 to Backup5 are copied as posted, nulls included.
                entity.Backup1= formT.Backup1;
                entity.Backup2= formT.Backup2;
                entity.Backup3= formT.Backup3;
                entity.Backup4= formT.Backup4;
                entity.Backup5= formT.Backup5;
				
                // One call covers insert and update, so both paths above end here.
                this._IPartyJoin08Bll.SaveOrUpdate(entity); 
				
                var JsonData = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a bad GUID or a user lookup error, is returned as Code
                // "-1" with the exception text, not as an HTTP error.
                var JsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonData.ToString());
            }
            
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                //这里是预先判断这条记录是否允许删除，若不允许则程序中止，并给出相应的提示
                bool IsOk = true;
                string Message = "删除失败。";
				// A null KeyValues throws here and is reported by the catch; an empty string gives
				// one empty item, which fails in Guid.Parse below.
				string[] arrary = KeyValues.Split(',');
				foreach (string item in arrary)
				{
						Message = "有被引用的地方，不能删除。";
				}
				// IsOk is not changed above, so this branch runs, and its message replaces the one
				// set in the loop.
				if (IsOk)
				{
					foreach (string item in arrary)
					{
						// Keys are parsed and deleted one at a time. For "k1,bad", k1 is already
						// deleted when "bad" throws, and the response still reports failure.
						this._IPartyJoin08Bll.Delete(Guid.Parse(item));
					}
					Message = "删除成功。";

				}

                // Reached only when every key was deleted, so Success true goes with "删除成功。".
                var JsonData = new JsonMessage { Success = true, Code = "1", Message = Message };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // Code "-1" here does not undo deletions already made earlier in the loop.
                var JsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonData.ToString());
            }
            
        }

    }
}
