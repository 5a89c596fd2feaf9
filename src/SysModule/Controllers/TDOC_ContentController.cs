/*
 * Serves JSON endpoints for TDOC_Content records: a paged grid list, a dropdown list, a
 * single-record fetch, create or update with a per-field change log, delete by comma-separated
 * ids, and a file upload. All reads and writes go through _ITDOC_ContentBll, which is assigned
 * from outside through its property, and creator and editor ids are turned into user names through
 * _ITUserBll. Every action returns a serialized string through Content rather than a JsonResult.
 * Save and delete wrap failures into a JsonMessage with Code "-1", while EntityJson has no catch.
 */
using ZalraRen.Data;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public class TDOC_ContentController : PublicController
    {

	    /// <summary>
		/// 服务对象TDOC_ContentBll
        /// </summary>
        public ITDOC_ContentBll _ITDOC_ContentBll { get; set; }

        #region 获取列表
        /// <summary>
        /// 获取查询条件的列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam
			,string keywords, string oADOC_ContentOID
			)
        {
			// The stopwatch is read when the anonymous object is built, before the lazy row
			// projection runs, so costtime covers the BLL query but not the per-row user lookups.
			Stopwatch watch = CommonHelper.TimerStart();

			#region 查询

           
			// jqgridparam is passed by ref so the BLL can fill total, page and records, which are
			// read back into the response below.
			IList<TDOC_Content> queryData = _ITDOC_ContentBll.FindListByForeignKeys(ref jqgridparam
				, keywords
				);

			// Each row makes up to two user lookups; a null or Guid.Empty creator or editor gives
			// an empty string instead of a lookup. Nullable dates become "" when null and
			// otherwise use the yyyy-MM-dd HH:mm:ss format.
			var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = queryData.Select(entity => new
                {
					Sys_CreaterInfo = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
					EditUserIdInfo = entity.EditUserId == null || entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
					OADOC_ContentOID = entity.OADOC_ContentOID,
					OADOC_ContentName = entity.OADOC_ContentName,
					Content = entity.Content,
					ContentType = entity.ContentType,
					BusinessOID = entity.BusinessOID,
					BusinessTableName = entity.BusinessTableName,
					IDN = entity.IDN,
					TDOC_FileTemplet_Flag = entity.TDOC_FileTemplet_Flag,
					TDOC_FileTemplet_ActiveFlag = entity.TDOC_FileTemplet_ActiveFlag,
					EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
					EditContent = entity.EditContent,
					EditUserId = entity.EditUserId,
					IsTemp = entity.IsTemp,
					IsChecked = entity.IsChecked,
					IsValid = entity.IsValid,
					DelFlag = entity.DelFlag,
					OrderNo = entity.OrderNo,
					StartFlowFlag = entity.StartFlowFlag,
					IsFlowEnd = entity.IsFlowEnd,
					Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
					Sys_Creater = entity.Sys_Creater,
					Sys_EditDate = entity.Sys_EditDate == null ? "" : ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
					Sys_EditUserId = entity.Sys_EditUserId,

                })
            };

            #endregion
			// ToJson enumerates the Select here, so the row mapping and its user lookups run
			// during serialization.
			return Content(jsonData.ToJson());
        }
        #endregion

        #region 获取列表用于下拉框
        /// <summary>
        /// 获取查询条件的列表
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OADOC_ContentOID)
		{
			// Both branches below replace this empty list; it only gives the variable a value.
			IList<TDOC_Content> queryData = new List<TDOC_Content>();
			// A non-empty id takes precedence, and in that case keywords and paging are ignored;
			// the id is passed to FindListById as a string.
			if (OADOC_ContentOID != null && OADOC_ContentOID != "")
				queryData = _ITDOC_ContentBll.FindListById(OADOC_ContentOID);
			else
				queryData = _ITDOC_ContentBll.FindListByForeignKeys(ref jqgridparam, keywords);

			// Each item repeats the id under id and key and the name under value and text, so a
			// widget can bind to either pair of names.
			var jsonData = queryData.Select(entity => new
            {
                id = entity.OADOC_ContentOID,
                value = entity.OADOC_ContentName,
                key = entity.OADOC_ContentOID,
                text = entity.OADOC_ContentName,

            });

            return Content(jsonData.ToJson());
        }
        #endregion 获取列表用于下拉框

        #region 添加或更新记录
        /// <summary>
        /// 获取记录信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
		[HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse throws on a KeyValue that is not a GUID, and with no catch in this action
            // the exception leaves the method.
            TDOC_Content entity = _ITDOC_ContentBll.LoadFromId(Guid.Parse(KeyValue));
			// Same rule as the grid: a null or empty Guid gives "" and skips the user lookup.
			var Sys_CreaterInfo = entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;
			var EditUserIdInfo = entity.EditUserId == null || entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName;

            var jsonData = new
            {
                Sys_CreaterInfo = Sys_CreaterInfo,
                EditUserIdInfo = EditUserIdInfo,
				OADOC_ContentOID = entity.OADOC_ContentOID,
				OADOC_ContentName = entity.OADOC_ContentName,
				Content = entity.Content,
				ContentType = entity.ContentType,
				BusinessOID = entity.BusinessOID,
				BusinessTableName = entity.BusinessTableName,
				IDN = entity.IDN,
				TDOC_FileTemplet_Flag = entity.TDOC_FileTemplet_Flag,
				TDOC_FileTemplet_ActiveFlag = entity.TDOC_FileTemplet_ActiveFlag,
				EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
				EditContent = entity.EditContent,
				EditUserId = entity.EditUserId,
				IsTemp = entity.IsTemp,
				IsChecked = entity.IsChecked,
				IsValid = entity.IsValid,
				DelFlag = entity.DelFlag,
				OrderNo = entity.OrderNo,
				StartFlowFlag = entity.StartFlowFlag,
				IsFlowEnd = entity.IsFlowEnd,
				Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
				Sys_Creater = entity.Sys_Creater,
				Sys_EditDate = entity.Sys_EditDate == null ? "" : ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
				Sys_EditUserId = entity.Sys_EditUserId,

			};

            // Field formatting matches ListJsonForGrid, so the grid and the edit form see the same
            // date text and the same user-name fields.
            var jsonStr = jsonData.ToJson();

            return Content(jsonStr);
        }

        /// <summary>
        /// 提交记录信息
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <param name="formT"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TDOC_Content formT)
        {
            // Any exception in this block, including a bad KeyValue in Guid.Parse or a failed
            // save, is returned as a failure JsonMessage with the exception text.
            try
            {
                // On add this new instance is saved; on edit it is replaced by the stored record.
                TDOC_Content m_EditEntity = new TDOC_Content();//记录修改前的实体

                // The message is chosen by comparing KeyValue with "" exactly, while the add/edit
                // branch below uses IsNullOrEmpty.
                string okMSG = KeyValue == "" ? "新增成功。" : "编辑成功。";

                #region 设置表单数据

                // Loading the stored record first means fields not copied below (IsTemp,
                // IsChecked, IsValid, DelFlag, OrderNo, IsFlowEnd, EditDate, EditUserId) keep
                // their stored values on edit.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    m_EditEntity = _ITDOC_ContentBll.LoadFromId(Guid.Parse(KeyValue));//记录修改前的实体
                }
                else
                {
                    // A fresh id is generated for an add, but the next block replaces it if the
                    // form posts a non-empty id.
                    m_EditEntity.OADOC_ContentOID = Guid.NewGuid();//业务对象ID
                }
				
                // Each field follows the same two steps: on edit only, when the stored value
                // differs from the form, append "user name + current time + field:old=>new<br/>"
                // to EditContent, then assign. Logging must come before assigning so the old value
                // is still there; for example, Content "a" changed to "b" appends
                // "…Content:a=>b<br/>".
                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.OADOC_ContentOID != formT.OADOC_ContentOID ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "OADOC_ContentOID:" + m_EditEntity.OADOC_ContentOID + "=>" + formT.OADOC_ContentOID + "<br/>" : "";
				// This is the only field with a guard: a Guid.Empty from the form keeps the
				// existing or newly generated id.
				if (formT.OADOC_ContentOID != Guid.Empty) m_EditEntity.OADOC_ContentOID = formT.OADOC_ContentOID;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.OADOC_ContentName != formT.OADOC_ContentName ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "OADOC_ContentName:" + m_EditEntity.OADOC_ContentName + "=>" + formT.OADOC_ContentName + "<br/>" : "";
				// Unlike the id, this and the following fields are copied unconditionally, so a
				// blank form value overwrites the stored one.
				m_EditEntity.OADOC_ContentName = formT.OADOC_ContentName;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.Content != formT.Content ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Content:" + m_EditEntity.Content + "=>" + formT.Content + "<br/>" : "";
				m_EditEntity.Content = formT.Content;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.ContentType != formT.ContentType ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "ContentType:" + m_EditEntity.ContentType + "=>" + formT.ContentType + "<br/>" : "";
				m_EditEntity.ContentType = formT.ContentType;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.BusinessOID != formT.BusinessOID ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "BusinessOID:" + m_EditEntity.BusinessOID + "=>" + formT.BusinessOID + "<br/>" : "";
				m_EditEntity.BusinessOID = formT.BusinessOID;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.BusinessTableName != formT.BusinessTableName ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "BusinessTableName:" + m_EditEntity.BusinessTableName + "=>" + formT.BusinessTableName + "<br/>" : "";
				m_EditEntity.BusinessTableName = formT.BusinessTableName;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.IDN != formT.IDN ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "IDN:" + m_EditEntity.IDN + "=>" + formT.IDN + "<br/>" : "";
				m_EditEntity.IDN = formT.IDN;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.TDOC_FileTemplet_Flag != formT.TDOC_FileTemplet_Flag ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TDOC_FileTemplet_Flag:" + m_EditEntity.TDOC_FileTemplet_Flag + "=>" + formT.TDOC_FileTemplet_Flag + "<br/>" : "";
				m_EditEntity.TDOC_FileTemplet_Flag = formT.TDOC_FileTemplet_Flag;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.TDOC_FileTemplet_ActiveFlag != formT.TDOC_FileTemplet_ActiveFlag ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "TDOC_FileTemplet_ActiveFlag:" + m_EditEntity.TDOC_FileTemplet_ActiveFlag + "=>" + formT.TDOC_FileTemplet_ActiveFlag + "<br/>" : "";
				m_EditEntity.TDOC_FileTemplet_ActiveFlag = formT.TDOC_FileTemplet_ActiveFlag;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.StartFlowFlag != formT.StartFlowFlag ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "StartFlowFlag:" + m_EditEntity.StartFlowFlag + "=>" + formT.StartFlowFlag + "<br/>" : "";
				m_EditEntity.StartFlowFlag = formT.StartFlowFlag;

                // The system creation and edit fields are also taken from the posted form, so the
                // client must send back their current values to leave them unchanged.
                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.Sys_CreateTime != formT.Sys_CreateTime ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_CreateTime:" + m_EditEntity.Sys_CreateTime + "=>" + formT.Sys_CreateTime + "<br/>" : "";
				m_EditEntity.Sys_CreateTime = formT.Sys_CreateTime;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.Sys_Creater != formT.Sys_Creater ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_Creater:" + m_EditEntity.Sys_Creater + "=>" + formT.Sys_Creater + "<br/>" : "";
				m_EditEntity.Sys_Creater = formT.Sys_Creater;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.Sys_EditDate != formT.Sys_EditDate ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_EditDate:" + m_EditEntity.Sys_EditDate + "=>" + formT.Sys_EditDate + "<br/>" : "";
				m_EditEntity.Sys_EditDate = formT.Sys_EditDate;

                m_EditEntity.EditContent += !string.IsNullOrEmpty(KeyValue) && m_EditEntity.Sys_EditUserId != formT.Sys_EditUserId ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "Sys_EditUserId:" + m_EditEntity.Sys_EditUserId + "=>" + formT.Sys_EditUserId + "<br/>" : "";
				m_EditEntity.Sys_EditUserId = formT.Sys_EditUserId;
				#endregion

				#region 提交数据库
		        // SaveOrUpdate receives the same entity object for both paths, with its
		        // OADOC_ContentOID set in the steps above.
		        _ITDOC_ContentBll.SaveOrUpdate(m_EditEntity);
				#endregion

				// okMSG was fixed before the save, so it reports add or edit even though the save
				// itself has no result checked here.
				JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = okMSG };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
				JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 删除记录
        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {

                // b_HasQuote starts as true and nothing below sets it to false, so the delete
                // branch always runs.
                bool b_HasQuote = true;//是否被引用
                string okMSG = "删除失败。";//成功信息
                // An empty KeyValues splits into one empty element, which makes Guid.Parse throw;
                // a null KeyValues throws on Split; both end in the catch below.
                var ids = KeyValues.Split(',');

                #region 检查是否被引用
                // This loop only assigns a message, and that message is overwritten by the success
                // text after deletion.
                foreach (var id in ids)
                {
                    okMSG = "有被引用的地方，不能删除。";
                }
                #endregion

                if (b_HasQuote)
                {
                    // Ids are deleted one at a time; if a later id fails to parse or delete, the
                    // earlier ones stay deleted and the catch reports failure.
                    foreach (var id in ids)
                    {//开始删除
                        _ITDOC_ContentBll.Delete(Guid.Parse(id));
                    }
                    okMSG = "删除成功。";
                }

                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = okMSG };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }

        }
        #endregion

      



        #region 上传文件

        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
           
            try
            {
                // Every upload waits one second before any checks run.
                System.Threading.Thread.Sleep(1000);
                string errorMSG = "";
                // A missing, unnamed or zero-length file gets a 404 result rather than a JSON
                // message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                // The stored file name is a new GUID, so the client's file name is only echoed in
                // the response and never used on disk; the extension is kept.
                var fileGuid = CommonHelper.GetGuid;
                var fileLength = Filedata.ContentLength;
                var fileEextension = Path.GetExtension(Filedata.FileName);
                // Extensions that CommonHelper.IsServerScript accepts are rejected with a
                // plain-text message rather than JSON.
                if (CommonHelper.IsServerScript(fileEextension))
                {
                    return Content("不支持的文件类型。");
                }

                // Files are grouped into one folder per upload day, named in yyyyMMdd form.
                var fileUploadDate = DateTime.Now.ToString("yyyyMMdd");

				// The literal text "userid" is the path segment, so uploads from all users share
				// the same folder; for example a PDF lands at
				// ~/Upload/File/userid/{yyyyMMdd}/{guid}.pdf.
				string userid = "userid";
				string fileVirtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}",
                    userid,
                    fileUploadDate,//用日期创建文件夹
                    fileGuid,//新的名称
                    fileEextension//扩展名不变
                    );

                // MapPath turns the app-relative path into a physical path under the site root.
                var fileFullPath = Server.MapPath(fileVirtualPath);

                //创建文件目录
                var fileDirectory = Path.GetDirectoryName(fileFullPath);
                // CreateDirectory also creates missing parent folders and does nothing when the
                // folder already exists.
                Directory.CreateDirectory(fileDirectory);

                // If a file with this GUID name already exists it is left as it is and not
                // overwritten, yet the response still describes it as the upload.
                if (!System.IO.File.Exists(fileFullPath))
                {
                    Filedata.SaveAs(fileFullPath);

                    try
                    {
                        
                    }
                    catch (Exception ex)
                    {
                        errorMSG = ex.Message;
                    }
                }

                // FileUrl is the app-relative virtual path, not a physical one; FileSize is the
                // byte count as a string; the edit fields are empty strings.
                var fileData = new
                {
                    fileinfo = new
                    {
                        FileOID = fileGuid,
                        FileFolderOID = FolderId,
                        FileName = Filedata.FileName,
                        FileUrl = fileVirtualPath,
                        FileSize = fileLength.ToString(),
                        FileExt = fileEextension,
                        FileRemark = "",
                        FileEditer = "",
                        FileEditTime = "",

                    },
                    errorMsg = errorMSG,


                };


                // errorMsg stays "" unless the inner catch assigned a message.
                return Content(fileData.ToJson());
            }
            catch (Exception ee)
            {
                // An exception anywhere in the upload returns only its message as plain text,
                // without the fileinfo structure the client gets on success.
                return Content(ee.Message);
            }

        }
        #endregion

    }
}
