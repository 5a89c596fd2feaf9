/*
 * Serves JSON for an MVC page that manages records linking a user, an organization, a role and an
 * entity type, covering grid lists, a dropdown list, loading one record into a form, saving it and
 * deleting it. The grid actions pass the paging object by reference to the business layer, which
 * fills in the totals before they are read back out. Saving copies the four foreign keys and looks
 * up each display name, so the stored names always match the chosen keys. Delete takes a
 * comma-separated list of keys, and every action returns its result as JSON text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Utility;
using ZalraRen.Data;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web;

namespace ZalraRen.Areas.OAModule.Controllers
{
    public class OA_OrgUserMapController : PublicController
    {
		/// <summary>
		/// Service objects are assigned through public setters rather than created here, so they
		/// must be set before any action runs or the calls on them fail with a null reference.
		/// </summary>
		public Service.IOA_OrgUserMapBll _IOA_OrgUserMapBll { get; set; }
		public Service.ITOrganizeBll _ITOrganizeBll { get; set; }
		public Service.ITRoleBll _ITRoleBll { get; set; }
		public Service.ITEntityTypeBll _ITEntityTypeBll { get; set; }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
		public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string oA_OrgUserMapOID)
        {
            // The timer is read when the result object is built, before the deferred row
            // projection runs, so costtime covers the business-layer query but not the per-row
            // creator lookups.
            var watch = CommonHelper.TimerStart();
            // The paging object is passed by ref because the query writes total, page and records
            // into it, and those values are read back in the next statement.
            IList<OA_OrgUserMap> queryData = _IOA_OrgUserMapBll.FindListByKeyWords(ref jqgridparam, keywords);

			// Rows are projected lazily and only enumerated inside JsonHelper.ToJson, so each row
			// whose creator is not Guid.Empty makes one user lookup at that point. Null dates
			// become "" and other dates use the yyyy-MM-dd HH:mm:ss pattern.
			var jsonData = new {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
				rows = queryData.Select(entity=> new { 
					Sys_CreaterTitle = entity.Sys_Creater != Guid.Empty ?  _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
					OA_OrgUserMapOID = entity.OA_OrgUserMapOID,
					TUser_FK = entity.TUser_FK,
					UserName = entity.UserName,
					TOrganize_FK = entity.TOrganize_FK,
					OrgName = entity.OrgName,
					TRole_FK = entity.TRole_FK,
					RoleName = entity.RoleName,
					TEntityType_FK = entity.TEntityType_FK,
					EntityTypeName = entity.EntityTypeName,
					Sys_CreateTime=entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : "",
					Sys_Creater=entity.Sys_Creater,
					IDN=entity.IDN,
					IsValid=entity.IsValid,
					Sys_EditDate=entity.Sys_EditDate.HasValue ? entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : "",
					Sys_EditUserId=entity.Sys_EditUserId,
					OA_OrgUserMap_Flag=entity.OA_OrgUserMap_Flag,
					OA_OrgUserMap_ActiverFlag=entity.OA_OrgUserMap_ActiverFlag
				})//end
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Returns the same row shape and paging fields as ListJsonForGrid, but the rows come from
        /// FindSelfUnstartInfo instead of a keyword search.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string oA_OrgUserMapOID)
        {
            var watch = CommonHelper.TimerStart();
			IList<OA_OrgUserMap> queryData = _IOA_OrgUserMapBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

			var jsonData = new {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
				rows = queryData.Select(entity=> new { 
					Sys_CreaterTitle = entity.Sys_Creater != Guid.Empty ?  _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
					OA_OrgUserMapOID = entity.OA_OrgUserMapOID,
					TUser_FK = entity.TUser_FK,
					UserName = entity.UserName,
					TOrganize_FK = entity.TOrganize_FK,
					OrgName = entity.OrgName,
					TRole_FK = entity.TRole_FK,
					RoleName = entity.RoleName,
					TEntityType_FK = entity.TEntityType_FK,
					EntityTypeName = entity.EntityTypeName,
					Sys_CreateTime=entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : "",
					Sys_Creater=entity.Sys_Creater,
					IDN=entity.IDN,
					IsValid=entity.IsValid,
					Sys_EditDate=entity.Sys_EditDate.HasValue ? entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : "",
					Sys_EditUserId=entity.Sys_EditUserId,
					OA_OrgUserMap_Flag=entity.OA_OrgUserMap_Flag,
					OA_OrgUserMap_ActiverFlag=entity.OA_OrgUserMap_ActiverFlag
				})//end
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 列表 数据下拉框
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OA_OrgUserMapOID)
        {
            // Starts as an empty list, so if either query yields nothing the response is an empty
            // JSON array.
            IList<OA_OrgUserMap> queryData = new List<OA_OrgUserMap>();

            // A non-empty id selects lookup by id, which leaves the paging object untouched, while
            // a null or empty id falls back to the paged foreign-key search.
            if (OA_OrgUserMapOID != null && OA_OrgUserMapOID != "")
                queryData = _IOA_OrgUserMapBll.FindListById(OA_OrgUserMapOID);
            else
            queryData = _IOA_OrgUserMapBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each option carries the record key as its value and the raw user key, not a user
            // name, as its text.
            var jsonData = queryData.Select(entity => new
            {
				Value = entity.OA_OrgUserMapOID,//pk
				Key = entity.TUser_FK//text
            });
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 获取实体的JSON信息
        /// </summary>
        /// <param name="KeyValue">实体主键</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
		public ActionResult EntityJson(string KeyValue)
        {
			OA_OrgUserMap entity = null;
            // A non-empty KeyValue must parse as a Guid, because a malformed string makes the Guid
            // constructor throw and this action has no catch. An empty value builds a blank record
            // so the form receives defaults.
            if (!string.IsNullOrEmpty(KeyValue))
            { entity = _IOA_OrgUserMapBll.LoadFromId(new Guid(KeyValue)); }
			else
			{ entity = new OA_OrgUserMap(); }


            // For a blank record the defaults are a freshly generated key, true for IsValid and
            // both flags, and IDN taken from the logged-in user. Null dates fall back to
            // DateTime.Now.ToString() in the current culture, unlike stored dates, which use the
            // invariant pattern.
            var jsonData = new
            {
				Sys_CreaterTitle = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
				OA_OrgUserMapOID = entity.OA_OrgUserMapOID == Guid.Empty ? System.Guid.NewGuid() : entity.OA_OrgUserMapOID,
				TUser_FK = entity.TUser_FK == Guid.Empty ? Guid.Empty : entity.TUser_FK,
				UserName = entity.UserName == null ? "" : entity.UserName,
				TOrganize_FK = entity.TOrganize_FK == Guid.Empty ? Guid.Empty : entity.TOrganize_FK,
				OrgName = entity.OrgName == null ? "" : entity.OrgName,
				TRole_FK = entity.TRole_FK == Guid.Empty ? Guid.Empty : entity.TRole_FK,
				RoleName = entity.RoleName == null ? "" : entity.RoleName,
				TEntityType_FK = entity.TEntityType_FK == Guid.Empty ? Guid.Empty : entity.TEntityType_FK,
				EntityTypeName = entity.EntityTypeName == null ? "" : entity.EntityTypeName,
				Sys_CreateTime= entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
				Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
				IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN,
				IsValid = !entity.IsValid.HasValue ? true : entity.IsValid,
				Sys_EditDate= entity.Sys_EditDate.HasValue ? entity.Sys_EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
				Sys_EditUserId = entity.Sys_EditUserId == Guid.Empty ? Guid.Empty : entity.Sys_EditUserId,
				OA_OrgUserMap_Flag=!entity.OA_OrgUserMap_Flag.HasValue ? true : entity.OA_OrgUserMap_Flag,
				OA_OrgUserMap_ActiverFlag=!entity.OA_OrgUserMap_ActiverFlag.HasValue ? true : entity.OA_OrgUserMap_ActiverFlag
			};
			var json= JsonHelper.ToJson(jsonData);
            return Content(json);
        }

        /// <summary>
        /// 添加修改(提交内容)
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue,OA_OrgUserMap formT)
        {
            OA_OrgUserMap entity = new OA_OrgUserMap();
            string message ="";
            message = KeyValue == "" ? "新增成功。" : "编辑成功。";
            try
            {
                // An existing record is reloaded so that fields not on the form keep their stored
                // values, and only the edit stamps are refreshed.
                if (!string.IsNullOrEmpty(KeyValue))
                {
	                entity=_IOA_OrgUserMapBll.LoadFromId(new Guid(KeyValue));
                    entity.Sys_EditDate = DateTime.Now;
	                entity.Sys_EditUserId = CurrentUserId;
	            }else
                {
                    // A new record gets its key and creator stamps here, and SaveOrUpdate later
                    // decides between insert and update.
                    entity.OA_OrgUserMapOID = System.Guid.NewGuid();
	                entity.Sys_CreateTime = DateTime.Now;
	                entity.Sys_Creater = CurrentUserId;
                }

				// Each non-empty key triggers a lookup to copy its display name, for example a
				// role key of Guid.Empty gives RoleName "" with no lookup. A lookup returning null
				// would throw inside the try and be reported as a failure.
				entity.TUser_FK = formT.TUser_FK;
				entity.UserName = formT.TUser_FK==Guid.Empty ? "" : _ITUserBll.FindEntityByGet(formT.TUser_FK).UserName; 
				entity.TOrganize_FK = formT.TOrganize_FK;
				entity.OrgName = formT.TOrganize_FK==Guid.Empty ? "" : _ITOrganizeBll.FindEntityByGet(formT.TOrganize_FK).OrgName; 
				entity.TRole_FK = formT.TRole_FK;
				entity.RoleName = formT.TRole_FK == Guid.Empty ? "" : _ITRoleBll.FindEntityByGet(formT.TRole_FK).TRoleName; 
				entity.TEntityType_FK = formT.TEntityType_FK;
				entity.EntityTypeName = formT.TEntityType_FK == Guid.Empty ? "" : _ITEntityTypeBll.FindEntityByGet(formT.TEntityType_FK).EntityTypeName; 

                // These four values are overwritten on every save whatever the form sent, so a
                // record saved here always ends up valid with both flags true.
                entity.IDN = CurrentLoginUser.IDN; 
                entity.IsValid = true; 
				entity.OA_OrgUserMap_ActiverFlag = true;
				entity.OA_OrgUserMap_Flag = true;
                _IOA_OrgUserMapBll.SaveOrUpdate(entity);

                var json = new JsonMessage { Success = true, Code = "1", Message = message }.ToString();
                return Content(json);
            }
            catch (Exception ex)
            {
                // Any exception, including a malformed KeyValue or a failed name lookup, becomes a
                // JSON reply with Success false, Code "-1" and the exception message.
                var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString();
                return Content(json);
            }          
        }

        /// <summary>
        /// 删除实体
        /// </summary>
        /// <param name="KeyValues">实体主键</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {		
            try
            {
                bool canDelete = true;
                var noDels = "删除失败。";

				// KeyValues is split on commas, so "a,b" yields two ids handled in order. A null
				// KeyValues throws here and is reported through the catch.
				var strTempIds = KeyValues.Split(',');
                // This loop only changes the message text and does not test each id.
                foreach (var item in strTempIds)
                {
					noDels = "有被引用的地方，不能删除。";
				}//end for
                // canDelete is never set to false in this method, so this branch always runs.
                if (canDelete) {
                    foreach (var item in strTempIds)
                    {
                        // A malformed id throws here, after every earlier id in the list has
                        // already been passed to Delete.
                        _IOA_OrgUserMapBll.Delete(new Guid(item));
                    }
                    noDels = "删除成功。";
                }

                // Reports success with whatever message the branch above left in noDels.
                var json = new JsonMessage{ Success = true, Code = "1", Message = noDels }.ToString();
                return Content(json);
            }
            catch (Exception ex)
            {
                var json = new JsonMessage {Success=false, Code="-1", Message="操作失败：" + ex.Message}.ToString();
                return Content(json);
            }   
        }
    }
}
