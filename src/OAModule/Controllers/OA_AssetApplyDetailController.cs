/*
 * Serves the line items of asset applications as JSON for jqGrid tables, dropdowns and an edit
 * form, and saves and deletes them. Reads go through the two BLL properties. Each entity is
 * flattened into an anonymous object in which the parent application becomes its OID and applicant
 * name, and the result is serialized with JsonHelper. Writes load or create an entity, copy a few
 * form fields, reset the workflow and active flags, and return a JsonMessage with Code "1" on
 * success or "-1" on failure. Creator names come from _ITUserBll, and the current user's IDN and
 * id come from the base PublicController.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;

namespace ZalraRen.Areas.OAModule.Controllers
{
    public class OA_AssetApplyDetailController : PublicController
    {
		#region 实例对象

		/// <summary>
		/// Public settable service for detail rows; every action except EditForModifyApply
		/// dereferences it, so it must be assigned before a request runs.
		/// </summary>
		public IOA_AssetApplyDetailBll _IOA_AssetApplyDetailBll { get; set; }
		
		/// <summary>
		/// Service for the parent applications, used to attach a parent on save and to fill the
		/// parent dropdown.
		/// </summary>
		public IOA_AssetApplyBll _IOA_AssetApplyBll { get; set; }

        #endregion

        #region JqGrid数据

		#region OA_AssetApplyDetail
		/// <summary>
		/// Grid feed for detail rows filtered by keywords and parent key. The
		/// oA_AssetApplyDetailOID argument is not read here.
		/// </summary>
		public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string OA_AssetApply_FK, string oA_AssetApplyDetailOID)
        {
            var watch = CommonHelper.TimerStart();

			// The grid sorts by its display column OA_AssetApply_FKName, which has no matching
			// entity property. This remaps it to a path through the parent entity so the BLL can
			// order by the applicant name.
			if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "OA_AssetApply_FKName")
            {
                jqgridparam.sidx = "OA_AssetApply_FK.ApplyUserName";
            }
            // jqgridparam is passed by ref, and the total, page and records values read below are
            // taken from it after this call returns.
            IList<OA_AssetApplyDetail> queryData = _IOA_AssetApplyDetailBll.FindListByForeignKeys(ref jqgridparam, keywords, OA_AssetApply_FK);

			// rows is a deferred LINQ query, so costtime is computed when this object is built,
			// before any row is projected. The per-row user lookups run later during serialization
			// and are not counted in costtime.
			var JsonData = new
			{
				total = jqgridparam.total,
				page = jqgridparam.page,
				records = jqgridparam.records,
				costtime = CommonHelper.TimerEnd(watch),
				rows = (from entity in queryData
						select new
						{
								// An empty creator id gives an empty name. Any other id costs one
								// user lookup per row, so a page of 20 rows can mean up to 20
								// lookups.
								m_Creater = (entity.Sys_Creater == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
								OA_AssetApplyDetailOID = entity.OA_AssetApplyDetailOID,
								GoodName = entity.GoodName,
								GoodCode = entity.GoodCode,
								Brand = entity.Brand,
								GoodSpecification = entity.GoodSpecification,
								GoodNum = entity.GoodNum,
								InspectedNum = entity.InspectedNum,
								IDN = entity.IDN,
								Status = entity.Status,
								StartFlowFlag = entity.StartFlowFlag,
								Sys_CreateTime = entity.Sys_CreateTime.HasValue ?entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"):"",
								Sys_Creater = entity.Sys_Creater,
								IsFlowEnd = entity.IsFlowEnd,
								OA_AssetApplyDetail_Flag = entity.OA_AssetApplyDetail_Flag,
								OA_AssetApplyDetail_ActiveFlag = entity.OA_AssetApplyDetail_ActiveFlag,
								OA_AssetApply_FK = (entity.OA_AssetApply_FK == null) ?  Guid.Empty:entity.OA_AssetApply_FK.OA_AssetApplyOID,
									OA_AssetApply_FKName =entity.OA_AssetApply_FK!= null?entity.OA_AssetApply_FK.ApplyUserName:"",
						})
			};

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Lists the unstarted rows that match keywords. With null or empty keywords, no query runs
        /// and rows is empty, while the paging fields keep the values bound from the request.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string OA_AssetApply_FK, string oA_AssetApplyDetailOID)
        {
            var watch = CommonHelper.TimerStart();

            // Starts empty so the projection below still works when the keyword branch is skipped.
            IList<OA_AssetApplyDetail> queryData = new List<OA_AssetApplyDetail>();

            if (!string.IsNullOrEmpty(keywords))
            {
                queryData = _IOA_AssetApplyDetailBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            }

          

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in queryData
                        select new
                        {
                            m_Creater = (entity.Sys_Creater == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            OA_AssetApplyDetailOID = entity.OA_AssetApplyDetailOID,
                            GoodName = entity.GoodName,
                            GoodCode = entity.GoodCode,
                            Brand = entity.Brand,
                            GoodSpecification = entity.GoodSpecification,
                            GoodNum = entity.GoodNum,
                           IDN = entity.IDN,
                            Status = entity.Status,
                            InspectedNum = entity.InspectedNum,
                            StartFlowFlag = entity.StartFlowFlag,
                            Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : "",
                            Sys_Creater = entity.Sys_Creater,
                            IsFlowEnd = entity.IsFlowEnd,
                            OA_AssetApplyDetail_Flag = entity.OA_AssetApplyDetail_Flag,
                            OA_AssetApplyDetail_ActiveFlag = entity.OA_AssetApplyDetail_ActiveFlag,
                            OA_AssetApply_FK = (entity.OA_AssetApply_FK == null) ? Guid.Empty : entity.OA_AssetApply_FK.OA_AssetApplyOID,
                            OA_AssetApply_FKName = entity.OA_AssetApply_FK != null ? entity.OA_AssetApply_FK.ApplyUserName : "",
                        })
            };

            return Content(JsonHelper.ToJson(JsonData));

        }

        /// <summary>
        /// Builds grid rows from an explicit comma-separated list of detail OIDs instead of a
        /// query. Paging values are not computed here and simply echo the request.
        /// </summary>
        public ActionResult ListBorrowMoneyJsonForGird(JqGridParam jqgridparam, string keywords, string detailoids)
        {
            var watch = CommonHelper.TimerStart();

            IList<OA_AssetApplyDetail> queryData = new List<OA_AssetApplyDetail>();
           
            // Only one trailing comma is removed, so "a,b," becomes "a,b" and splits into two ids.
            // detailoids must not be null, because EndsWith is called on it directly.
            if (detailoids.EndsWith(","))
            {
                detailoids = detailoids.Substring(0, detailoids.Length-1);
            }

            string[] detailoidArray = detailoids.Split(',');

            // Rows keep the order of the ids as given. Guid.Parse throws on an empty or malformed
            // item, such as the empty piece produced by "a,,b", and this action has no catch.
            foreach (string item in detailoidArray)
            {
                queryData.Add(_IOA_AssetApplyDetailBll.FindEntityByGet(Guid.Parse(item)));
            }

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in queryData
                        select new
                        {
                            m_Creater = (entity.Sys_Creater == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                            OA_AssetApplyDetailOID = entity.OA_AssetApplyDetailOID,
                            GoodName = entity.GoodName,
                            GoodCode = entity.GoodCode,
                            Brand = entity.Brand,
                            GoodSpecification = entity.GoodSpecification,
                            GoodNum = entity.GoodNum,
                            IDN = entity.IDN,
                            Status = entity.Status,
                            InspectedNum = entity.InspectedNum,
                            StartFlowFlag = entity.StartFlowFlag,
                            Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : "",
                            Sys_Creater = entity.Sys_Creater,
                            IsFlowEnd = entity.IsFlowEnd,
                            OA_AssetApplyDetail_Flag = entity.OA_AssetApplyDetail_Flag,
                            OA_AssetApplyDetail_ActiveFlag = entity.OA_AssetApplyDetail_ActiveFlag,
                            OA_AssetApply_FK = (entity.OA_AssetApply_FK == null) ? Guid.Empty : entity.OA_AssetApply_FK.OA_AssetApplyOID,
                            OA_AssetApply_FKName = entity.OA_AssetApply_FK != null ? entity.OA_AssetApply_FK.ApplyUserName : "",
                        })
            };

            return Content(JsonHelper.ToJson(JsonData));

        }

        #endregion

        #endregion

        #region JqGridDdl数据

        /// <summary>
        /// Dropdown source for detail rows. A non-empty OA_AssetApplyDetailOID selects a lookup by
        /// id; otherwise the same keyword and parent search as the grid is used.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OA_AssetApply_FK, string OA_AssetApplyDetailOID)
        {
            IList<OA_AssetApplyDetail> queryData = new List<OA_AssetApplyDetail>();
            if (OA_AssetApplyDetailOID != null && OA_AssetApplyDetailOID != "")
                queryData = _IOA_AssetApplyDetailBll.FindListById(OA_AssetApplyDetailOID);
          else
                queryData = _IOA_AssetApplyDetailBll.FindListByForeignKeys(ref jqgridparam, keywords, OA_AssetApply_FK);
            var jsonData = (from entity in queryData
                            select new
                            {
                                // Key is the row OID. Value carries the parent entity reference
                                // itself, unlike the parent dropdown below, which uses the
                                // applicant name.
                                @Key = entity.OA_AssetApplyDetailOID,
                                @Value = entity.OA_AssetApply_FK,
                                OA_AssetApplyDetailOID = entity.OA_AssetApplyDetailOID,
                                OA_AssetApply_FK = entity.OA_AssetApply_FK,
                            });
            return Content(JsonHelper.ToJson(jsonData));
        }

        #endregion

        #region Form表单

        #region JSON实体转换

        /// <summary>
        /// 返回JSON数据
        /// </summary>
        /// <param name="KeyValue">表单编号</param>
        /// <returns>返回JSON序列化数据</returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // An empty KeyValue yields a fresh entity, so the form receives defaults instead of
            // stored values.
            OA_AssetApplyDetail entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // new Guid throws on a malformed KeyValue, and this action has no catch.
                entity = _IOA_AssetApplyDetailBll.LoadFromId(new Guid(KeyValue));
            }
            else
            {
                entity = new OA_AssetApplyDetail();
            }

            // Null fields are replaced with form defaults: empty strings, 0 for GoodNum, the
            // current user's IDN, and true for the flow and active flags. A missing OID gets a new
            // Guid so an unsaved form still carries an id.
            var jsonData = new
            {
                m_Creater = (entity.Sys_Creater == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                OA_AssetApplyDetailOID = entity.OA_AssetApplyDetailOID == Guid.Empty ? Guid.NewGuid() : entity.OA_AssetApplyDetailOID,
                GoodName = entity.GoodName == null ? "" : entity.GoodName,
                GoodCode = entity.GoodCode == null ? "" : entity.GoodCode,
                Brand = entity.Brand == null ? "" : entity.Brand,
                GoodSpecification = entity.GoodSpecification == null ? "" : entity.GoodSpecification,
                GoodNum = entity.GoodNum == null ? 0 : entity.GoodNum,
                IDN = (entity.IDN == null) ? CurrentLoginUser.IDN : entity.IDN,
                Status = entity.Status == null ? "" : entity.Status,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                Sys_Creater = (entity.Sys_Creater == Guid.Empty) ? Guid.Empty : entity.Sys_Creater,
                IsFlowEnd = (entity.IsFlowEnd == null) ? true : entity.IsFlowEnd,
                OA_AssetApplyDetail_Flag = (entity.OA_AssetApplyDetail_Flag == null) ? true : entity.OA_AssetApplyDetail_Flag,
                OA_AssetApplyDetail_ActiveFlag = (entity.OA_AssetApplyDetail_ActiveFlag == null) ? true : entity.OA_AssetApplyDetail_ActiveFlag,
                OA_AssetApply_FK = (entity.OA_AssetApply_FK == null) ?Guid.Empty : entity.OA_AssetApply_FK.OA_AssetApplyOID,
                OA_AssetApply_FKName = entity.OA_AssetApply_FK != null ? entity.OA_AssetApply_FK.ApplyUserName : "",
            };

            // A missing creation time defaults to DateTime.Now.ToString(), which uses the current
            // culture's format and not the fixed yyyy-MM-dd HH:mm:ss used for stored times.
            string Json = JsonHelper.ToJson(jsonData);

            return Content(Json);

        }

        #endregion

        #region 提交数据

        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">实体类</param>
        /// <returns>返回操作结果</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, string OID, OA_AssetApplyDetail formT, string OA_AssetApply_FK)
        {
            // Every failure, including a malformed Guid in KeyValue or OA_AssetApply_FK, is caught
            // and returned as a JsonMessage with Code "-1" and the exception text.
            try
            {
                OA_AssetApplyDetail entity = new OA_AssetApplyDetail();
                // Only an exact empty string selects the "added" message; any other value, null
                // included, selects the "edited" message.
                string status = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing loads the stored entity, so fields that are not copied below
                    // (GoodCode, Brand, Status, InspectedNum) keep their saved values.
                    entity = _IOA_AssetApplyDetailBll.LoadFromId(new Guid(KeyValue));                 
                }
                else
                {
                    // A new row gets its key here, before SaveOrUpdate, instead of taking the id
                    // EntityJson sent to the form.
                    entity.OA_AssetApplyDetailOID = Guid.NewGuid();
                }

                // Only name, specification and quantity are taken from the posted form; the fields
                // below are set by the server.
                entity.GoodName = formT.GoodName;
                entity.GoodSpecification = formT.GoodSpecification;
                entity.GoodNum = formT.GoodNum;
                // IDN is overwritten with the current user's value on every save, edits included.
                entity.IDN = (CurrentLoginUser.IDN);
                // StartFlowFlag and IsFlowEnd are reset to false on every save, so an edited row
                // reads as not started and not finished.
                entity.StartFlowFlag =  false;
                // Creation time and creator are set only when creating, so an edit keeps the
                // original values.
                if (string.IsNullOrEmpty(KeyValue)) { entity.Sys_CreateTime =DateTime.Now; }
                if (string.IsNullOrEmpty(KeyValue)) { entity.Sys_Creater = CurrentUserId; }
                entity.IsFlowEnd = false;
                entity.OA_AssetApplyDetail_Flag = (true);
                entity.OA_AssetApplyDetail_ActiveFlag = (true);
                // A non-empty parent key loads and attaches that application. An empty or null key
                // clears the parent link.
                if (!OA_AssetApply_FK.IsNullOrEmpty()) { entity.OA_AssetApply_FK = _IOA_AssetApplyBll.LoadFromId(new Guid(OA_AssetApply_FK)); }
                else entity.OA_AssetApply_FK = null;
               
            
                // The same call handles inserts and updates; which one happens depends on the
                // entity state prepared above.
                _IOA_AssetApplyDetailBll.SaveOrUpdate(entity);
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message =status };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }

        }

        #endregion

        #region 删除数据

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues">主键</param>
        /// <returns>返回操作结果</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // success is set once and not changed afterwards, so the deletion branch below always
            // runs.
            bool success = true;
            var status = "删除失败。";
            try
            {
                // KeyValues must be a comma-separated list of Guids. A null value or an empty item
                // throws, and the catch turns that into Code "-1".
                string[] keyvalueArray = KeyValues.Split(',');

                foreach (string q in keyvalueArray)
                { 
                    status = "有被引用的地方，不能删除。";
                }
                if (success)
                {
                    // Each id is deleted by its own call. If one throws, the Delete calls for ids
                    // earlier in the list have already run and the response reports failure.
                    foreach (string s in keyvalueArray)
                    {
                        _IOA_AssetApplyDetailBll.Delete(Guid.Parse(s));
                    }
                    status = "删除成功。";
                }
                // This response is sent with Success true and Code "1"; failures reach the client
                // only through the catch branch.
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = status };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }

        #endregion

        #endregion

        #region Ddl数据

        /// <summary>
        /// Dropdown source for parent applications. A non-empty OA_AssetApplyOID selects a lookup
        /// by id; otherwise a keyword search runs with paging passed by ref.
        /// </summary>
        public ActionResult OA_AssetApply_FKListJsonForDdl(JqGridParam jqgridparam, string keywords, string OA_AssetApplyOID)
        {
            IList<OA_AssetApply> queryData = new List<OA_AssetApply>();
            if (OA_AssetApplyOID != null && OA_AssetApplyOID != "")
                queryData = _IOA_AssetApplyBll.FindListById(OA_AssetApplyOID);
          else
                queryData = _IOA_AssetApplyBll.FindListByKeyWords(ref jqgridparam, keywords);
            var jsonData = (from entity in queryData
                            select new
                            {
                                // Key is the application OID and Value is the applicant name shown
                                // in the dropdown.
                                @Key = entity.OA_AssetApplyOID,
                                @Value = entity.ApplyUserName,
                                OA_AssetApplyOID = entity.OA_AssetApplyOID,
                                ApplyUserName = entity.ApplyUserName,
                            });
            return Content(JsonHelper.ToJson(jsonData));
        }

        #endregion        
		#region 获取选中的资产
        /// <summary>
        /// Grid rows for a comma-separated list of selected detail OIDs. Unlike
        /// ListBorrowMoneyJsonForGird, a trailing comma is not trimmed, so "a,b," yields an empty
        /// third item that makes new Guid throw.
        /// </summary>
        public ActionResult ListSelectedAssetDetails(JqGridParam jqgridparam, string DetailsOIDs)
        {
            var watch = CommonHelper.TimerStart();
            // The try block also covers serialization, so exceptions raised while the deferred
            // rows query is enumerated are caught as well.
            try
            {
                List<OA_AssetApplyDetail> queryData = new List<OA_AssetApplyDetail>();


                string[] detailoidArray = DetailsOIDs.Split(',');

                foreach (string item in detailoidArray)
                {
                    OA_AssetApplyDetail entity = new OA_AssetApplyDetail();
                    // The empty entity created on the line above is replaced by this lookup
                    // result.
                    entity = _IOA_AssetApplyDetailBll.FindEntityByGet(new Guid(item));
                    queryData.Add(entity);
                }



                var JsonData = new
                {
                    total = jqgridparam.total,
                    page = jqgridparam.page,
                    records = jqgridparam.records,
                    costtime = CommonHelper.TimerEnd(watch),
                    rows = (from entity in queryData
                            select new
                            {
                                // Unlike the other grids, this projection has no
                                // OA_AssetApply_FKName column.
                                m_Creater = (entity.Sys_Creater == Guid.Empty) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                                OA_AssetApplyDetailOID = entity.OA_AssetApplyDetailOID,
                                ApplyUserName = _IOA_AssetApplyDetailBll.FindEntityByGet(entity.OA_AssetApplyDetailOID).OA_AssetApply_FK.ApplyOrgName,
                                GoodName = entity.GoodName,
                                GoodCode = entity.GoodCode,
                                Brand = entity.Brand,
                                GoodSpecification = entity.GoodSpecification,
                                GoodNum = entity.GoodNum,
                                InspectedNum = entity.InspectedNum,
                                IDN = entity.IDN,
                                Status = entity.Status,
                                StartFlowFlag = entity.StartFlowFlag,
                                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") : "",
                                Sys_Creater = entity.Sys_Creater,
                                IsFlowEnd = entity.IsFlowEnd,
                                OA_AssetApplyDetail_Flag = entity.OA_AssetApplyDetail_Flag,
                                OA_AssetApplyDetail_ActiveFlag = entity.OA_AssetApplyDetail_ActiveFlag,
                                OA_AssetApply_FK = (entity.OA_AssetApply_FK == null) ? Guid.Empty : entity.OA_AssetApply_FK.OA_AssetApplyOID,
                                
                            })
                };

                return Content(JsonHelper.ToJson(JsonData));
            }
            catch (Exception ex)
            {
                // Errors come back as a JsonMessage instead of grid JSON, so the caller must
                // handle both shapes.
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "错误：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
		#endregion
        #region 编辑后数据
       
        /// <summary>
        /// Returns the view whose name matches this action, with no model.
        /// </summary>
        public ActionResult EditForModifyApply()
        {
            return View();
        }
        #endregion
    }
}
