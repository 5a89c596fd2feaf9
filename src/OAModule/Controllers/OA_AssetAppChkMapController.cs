/*
 * Serves JSON to grids, dropdowns and edit forms for records that link an asset application detail
 * to an asset check, and saves and deletes those records. Each action calls one of the service
 * properties, shapes the entities into anonymous objects and returns them as a JSON string through
 * Content. A creator's user name is looked up through _ITUserBll, and CurrentLoginUser and
 * CurrentUserId fill the IDN and creator; none of the three is declared in this class, so they
 * come from PublicController. Save and delete catch exceptions and return a JsonMessage with code
 * "1" for success or "-1" for failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;

namespace ZalraRen.Areas.OAModule.Controllers
{
    public class OA_AssetAppChkMapController : PublicController
    {
        /// <summary>
        /// Each action calls these service properties directly, so they must be assigned before any
        /// action runs, or the call throws NullReferenceException.
        /// </summary>
        public Service.IOA_AssetAppChkMapBll _IOA_AssetAppChkMapBll { get; set; }
		public Service.IOA_AssetApplyBll _IOA_AssetApplyBll { get; set; }
		public Service.ITOrganizeBll _ITOrganizeBll { get; set; }
		public Service.IOA_AssetApplyDetailBll _IOA_AssetApplyDetailBll { get; set; }
		public Service.IOA_AssetCheckBll _IOA_AssetCheckBll { get; set; }
        public ActionResult ListJsonForGrid(Utility.JqGridParam jqgridparam, string keywords, string OA_AssetApplyDetail_FK, string OA_AssetCheck_FK, string oA_AssetAppChkMapOID)
        {
            // Select below is deferred and only runs when ToJson enumerates it, which happens
            // after TimerEnd, so costtime covers the query but not the row projection or the
            // per-row user lookups.
            var watch = Utility.CommonHelper.TimerStart();
			//前台jqGrid列名与数据表不一致处理
			if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "OA_AssetApply_FKName")
			{
				// A grid sort on OA_AssetApply_FKName becomes a sort on ApplyUserName of the
				// related application. Because of Trim, " OA_AssetApply_FKName " also matches.
				jqgridparam.sidx = "OA_AssetApply_FK.ApplyUserName";
			}
			if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "OA_AssetCheck_FKName")
			{
				// In the same way, a sort on OA_AssetCheck_FKName becomes a sort on the check's
				// CheckTheme.
				jqgridparam.sidx = "OA_AssetCheck_FK.CheckTheme";
			}

            //获取数据
			IList<Data.OA_AssetAppChkMap> searchResult = _IOA_AssetAppChkMapBll.FindListByForeignKeys(ref jqgridparam, keywords, OA_AssetApplyDetail_FK, OA_AssetCheck_FK);
            //实体数据整理
			var jsonData = searchResult.Select(entity => new
			{

				Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName ,
				OA_AssetAppChkMapOID = entity.OA_AssetAppChkMapOID,
				IsInspected = entity.IsInspected,
				IDN = entity.IDN,
				Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				Sys_Creater_FK = entity.Sys_Creater,
				IsFlowEnd = entity.IsFlowEnd,
				OA_AssetAppChkMap_Flag = entity.OA_AssetAppChkMap_Flag,
				OA_AssetAppChkMap_ActiveFlag = entity.OA_AssetAppChkMap_ActiveFlag,
				OA_AssetApplyDetail_FK = entity.OA_AssetApplyDetail_FK == null ? Guid.Empty : entity.OA_AssetApplyDetail_FK.OA_AssetApplyDetailOID,
				OA_AssetCheck_FK = entity.OA_AssetCheck_FK == null ? Guid.Empty : entity.OA_AssetCheck_FK.OA_AssetCheckOID,
				OA_AssetCheck_FKName = entity.OA_AssetCheck_FK == null ? "" : entity.OA_AssetCheck_FK.CheckTheme
			});
            // total, page and records are read after the query because FindListByForeignKeys
            // receives jqgridparam by ref and can set them there.
            var jsondata2 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = Utility.CommonHelper.TimerEnd(watch),
                rows = jsonData
            };

            return Content(Utility.JsonHelper.ToJson(jsondata2));
        }

		/// <summary>
		/// Has the same row shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo,
		/// filtered by keywords only. The sort column is not remapped, and the foreign-key
		/// arguments are not used.
		/// </summary>
		public ActionResult ListSelfJsonForGrid(Utility.JqGridParam jqgridparam, string keywords, string OA_AssetApplyDetail_FK, string OA_AssetCheck_FK, string oA_AssetAppChkMapOID)
        {
            var watch = Utility.CommonHelper.TimerStart();

            //获取数据
			IList<Data.OA_AssetAppChkMap> searchResult = _IOA_AssetAppChkMapBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            //实体数据整理
			var jsonData = searchResult.Select(entity => new
			{

				Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName ,
				OA_AssetAppChkMapOID = entity.OA_AssetAppChkMapOID,
				IsInspected = entity.IsInspected,
				IDN = entity.IDN,
				Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				Sys_Creater_FK = entity.Sys_Creater,
				IsFlowEnd = entity.IsFlowEnd,
				OA_AssetAppChkMap_Flag = entity.OA_AssetAppChkMap_Flag,
				OA_AssetAppChkMap_ActiveFlag = entity.OA_AssetAppChkMap_ActiveFlag,
				OA_AssetApplyDetail_FK = entity.OA_AssetApplyDetail_FK == null ? Guid.Empty : entity.OA_AssetApplyDetail_FK.OA_AssetApplyDetailOID,
				OA_AssetCheck_FK = entity.OA_AssetCheck_FK == null ? Guid.Empty : entity.OA_AssetCheck_FK.OA_AssetCheckOID,
				OA_AssetCheck_FKName = entity.OA_AssetCheck_FK == null ? "" : entity.OA_AssetCheck_FK.CheckTheme
			});
            var jsondata2 = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = Utility.CommonHelper.TimerEnd(watch),
                rows = jsonData
            };

            return Content(Utility.JsonHelper.ToJson(jsondata2));
        }

        public ActionResult ListJsonForDdl(Utility.JqGridParam jqgridparam, string keywords, string OA_AssetApplyDetail_FK, string OA_AssetCheck_FK, string OA_AssetAppChkMapOID)
        {
			
			IList<Data.OA_AssetAppChkMap> selectvalue = new List<Data.OA_AssetAppChkMap>();
			// A non-empty key returns the matching record through FindListById and ignores
			// keywords and foreign keys. Null or "" falls back to the foreign-key search.
			if (OA_AssetAppChkMapOID != null && OA_AssetAppChkMapOID != "") 
			selectvalue = _IOA_AssetAppChkMapBll.FindListById(OA_AssetAppChkMapOID);
			else
            selectvalue = _IOA_AssetAppChkMapBll.FindListByForeignKeys(ref jqgridparam, keywords, OA_AssetApplyDetail_FK, OA_AssetCheck_FK);
			// value is the related detail object itself rather than its key, so what the client
			// receives for it depends on how ToJson serializes that object.
			var jsonData = selectvalue.Select(entity => new 
			{
				id = entity.OA_AssetAppChkMapOID,
				value = entity.OA_AssetApplyDetail_FK,
				OA_AssetAppChkMapOID = entity.OA_AssetAppChkMapOID,
				OA_AssetApplyDetail_FK = entity.OA_AssetApplyDetail_FK
			});
            return Content(Utility.JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Turns off ASP.NET request validation for this POST, so input containing markup reaches
        /// the action.
        /// </summary>
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            Data.OA_AssetAppChkMap data = null;
            // With no key, a blank entity is used, so the form receives the defaults chosen below.
            if (!string.IsNullOrEmpty(KeyValue))
            {
				//根据主键获取数据。
				data = _IOA_AssetAppChkMapBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
				data = new Data.OA_AssetAppChkMap();
            }
            // For a blank entity, a new key is generated on every call, IDN comes from the
            // logged-in user, and each null flag shows as true. The time uses the current
            // culture's format, while a stored time uses the invariant "yyyy-MM-dd HH:mm:ss".
            var jsonData = new
            {
				Sys_Creater = data.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(data.Sys_Creater).UserName ,
				OA_AssetAppChkMapOID = data.OA_AssetAppChkMapOID == Guid.Empty ? Guid.NewGuid() : data.OA_AssetAppChkMapOID,
				IsInspected = !data.IsInspected.HasValue ? true : data.IsInspected,
				IDN = !data.IDN.HasValue ? CurrentLoginUser.IDN : data.IDN,
				Sys_CreateTime = data.Sys_CreateTime == null ? DateTime.Now.ToString() : data.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
				Sys_Creater_FK = data.Sys_Creater == Guid.Empty ? Guid.Empty : data.Sys_Creater,
				IsFlowEnd = !data.IsFlowEnd.HasValue ? true : data.IsFlowEnd,
				OA_AssetAppChkMap_Flag = !data.OA_AssetAppChkMap_Flag.HasValue ? true : data.OA_AssetAppChkMap_Flag,
				OA_AssetAppChkMap_ActiveFlag = !data.OA_AssetAppChkMap_ActiveFlag.HasValue ? true : data.OA_AssetAppChkMap_ActiveFlag,
				OA_AssetApplyDetail_FK = data.OA_AssetApplyDetail_FK == null ? Guid.Empty : data.OA_AssetApplyDetail_FK.OA_AssetApplyDetailOID,
				OA_AssetCheck_FK = data.OA_AssetCheck_FK == null ? Guid.Empty : data.OA_AssetCheck_FK.OA_AssetCheckOID,
				OA_AssetCheck_FKName = data.OA_AssetCheck_FK == null ? "" : data.OA_AssetCheck_FK.CheckTheme
            };
            return Content(Utility.JsonHelper.ToJson(jsonData));
        }


        [HttpPost]
		public ActionResult SubmitForm(string KeyValue, Data.OA_AssetAppChkMap formT, string OA_AssetApplyDetail_FK, string OA_AssetCheck_FK)
        {
            try
            {
                //获取(新增|编辑)实体
                Data.OA_AssetAppChkMap data = new Data.OA_AssetAppChkMap();
                string logMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue)) //编辑实体
                {
                    // When editing, the stored entity is loaded, so fields not assigned below keep
                    // their saved values. A malformed key makes Guid.Parse throw, and the catch
                    // turns that into a failure message.
                    data = _IOA_AssetAppChkMapBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key here on the server; any key shown earlier by
                    // EntityJson is not used.
                    data.OA_AssetAppChkMapOID = Guid.NewGuid();
                }

                //表单字段设定
				data.IsInspected = formT.IsInspected;
				// IDN is replaced with the current user's on every save, both when creating and
				// when editing.
				data.IDN = CurrentLoginUser.IDN;
				// Creation time, creator and IsFlowEnd = false are set only for new records, so an
				// edit keeps the original creator and time.
				if (string.IsNullOrEmpty(KeyValue))
				{
					data.Sys_CreateTime = DateTime.Now;
					data.Sys_Creater = CurrentUserId;
					data.IsFlowEnd = false;
				}
				// Both flags are set to true on every save, whatever formT holds.
				data.OA_AssetAppChkMap_Flag = true;
				data.OA_AssetAppChkMap_ActiveFlag = true;
				// An empty foreign-key string clears the link. Otherwise the related entity is
				// loaded by the given id, and the same applies to the check below.
				if (!OA_AssetApplyDetail_FK.IsNullOrEmpty())
				{
					data.OA_AssetApplyDetail_FK = _IOA_AssetApplyDetailBll.LoadFromId(OA_AssetApplyDetail_FK);
				}
				else
					data.OA_AssetApplyDetail_FK = null;
				if (!OA_AssetCheck_FK.IsNullOrEmpty())
				{
					data.OA_AssetCheck_FK = _IOA_AssetCheckBll.LoadFromId(OA_AssetCheck_FK);
				}
				else
					data.OA_AssetCheck_FK = null;


                //业务逻辑：入库
                _IOA_AssetAppChkMapBll.SaveOrUpdate(data);

                var msgSuccess = new Utility.JsonMessage() { Success = true, Code = "1", Message = logMessage };
                return Content(msgSuccess.ToString());
            }
            catch (Exception ex)
            {
                // Any exception from loading, parsing or saving is reported as a failure message
                // with its text instead of being rethrown.
                var msgFail = new Utility.JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(msgFail.ToString());
            }
        }
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool deleteable = true;
                string message = "删除失败。";
                // KeyValues is a comma-separated list of keys. A null value throws inside the try
                // block. An empty or malformed entry, such as the one a trailing comma produces,
                // makes Guid.Parse throw at that point, after the earlier ids have already been
                // passed to Delete.
                string[] ids = KeyValues.Split(',');

                // deleteable is never set to false, so the delete branch runs for every call that
                // gets this far, and on success this message is replaced by 删除成功.
                foreach (string item in ids)
                {
                    message = "有被引用的地方，不能删除。";
                }

                if (deleteable)
                {
                    foreach (string id in ids)
                    {
                        _IOA_AssetAppChkMapBll.Delete(Guid.Parse(id));
                    }

                    message = "删除成功。";
                }
                var msgSuccess = new Utility.JsonMessage() { Success = true, Code = "1", Message = message };
                return Content(msgSuccess.ToString());
            }
            catch (Exception ex)
            {
                var msgFail = new Utility.JsonMessage() { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(msgFail.ToString());

            }
        }

		/// <summary>
        /// 获取资产检查申报识别详细表，详细明细表获取。
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        public ActionResult GetDetailsOIDbyApplyCheckOid(string KeyValue)
        {
            IList<Data.OA_AssetAppChkMap> selectvalue = new List<Data.OA_AssetAppChkMap>();
            Utility.JqGridParam jqgridparam = new Utility.JqGridParam();
            // A fresh JqGridParam is passed, and records are selected by the asset check key in
            // KeyValue.
            selectvalue = _IOA_AssetAppChkMapBll.FindListByFKOA_AssetCheck_FKKeys(ref jqgridparam, KeyValue);
            
            string detailOID = "";
            string detailsUser = "";
            foreach (var entity in selectvalue)
            {
                // Every record must have a detail; a null OA_AssetApplyDetail_FK throws
                // NullReferenceException, which this action does not catch.
                detailOID += entity.OA_AssetApplyDetail_FK.OA_AssetApplyDetailOID + ",";
                detailsUser += entity.OA_AssetApplyDetail_FK.Sys_Creater + ",";
            }
            // Removes the trailing comma, so two details a and b give "a,b". With no rows, both
            // values stay "". Creators are not deduplicated, so two details by one user list that
            // user twice.
            if (detailOID.Length > 0) { detailOID = detailOID.Substring(0, detailOID.LastIndexOf(',')); }
            if (detailsUser.Length > 0) { detailsUser = detailsUser.Substring(0, detailsUser.LastIndexOf(',')); }
            var jsonData = new
            {
                OA_AssetApplyDetailKeys = detailOID,
                Creater_FK = detailsUser
            };
            return Content(Utility.JsonHelper.ToJson(jsonData));
        }


        /// <summary>
        /// Uses the same key-or-keywords choice as ListJsonForDdl, with the applicant name as the
        /// display value.
        /// </summary>
        public ActionResult OA_AssetApply_FKListJsonForDdl(Utility.JqGridParam jqgridparam, string keywords, string OA_AssetApplyOID)
        {
			
			IList<Data.OA_AssetApply> selectvalue = new List<Data.OA_AssetApply>();
			if (OA_AssetApplyOID != null && OA_AssetApplyOID != "") 
			selectvalue = _IOA_AssetApplyBll.FindListById(OA_AssetApplyOID);
			else
            selectvalue = _IOA_AssetApplyBll.FindListByKeyWords(ref jqgridparam, keywords);
            
			var jsonData = selectvalue.Select(entity => new {
				id = entity.OA_AssetApplyOID,
				value = entity.ApplyUserName,
				OA_AssetApplyOID = entity.OA_AssetApplyOID,
				ApplyUserName = entity.ApplyUserName
			});
            return Content(Utility.JsonHelper.ToJson(jsonData));
        }

		/// <summary>
		/// Uses the same pattern for asset checks, with CheckTheme as the display value.
		/// </summary>
		public ActionResult OA_AssetCheck_FKListJsonForDdl(Utility.JqGridParam jqgridparam, string keywords, string OA_AssetCheckOID)
        {
			
			IList<Data.OA_AssetCheck> selectvalue = new List<Data.OA_AssetCheck>();
			if (OA_AssetCheckOID != null && OA_AssetCheckOID != "") 
			selectvalue = _IOA_AssetCheckBll.FindListById(OA_AssetCheckOID);
			else
            selectvalue = _IOA_AssetCheckBll.FindListByKeyWords(ref jqgridparam, keywords);
            
			var jsonData = selectvalue.Select(entity => new {
				id = entity.OA_AssetCheckOID,
				value = entity.CheckTheme,
				OA_AssetCheckOID = entity.OA_AssetCheckOID,
				CheckTheme = entity.CheckTheme
			});
            return Content(Utility.JsonHelper.ToJson(jsonData));
        }
    }
}
