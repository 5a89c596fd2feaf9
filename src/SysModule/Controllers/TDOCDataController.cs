/*
 * Serves document records to a jqGrid-style UI as JSON, saves form edits to them, deletes them by
 * id and stores uploaded files on disk. Every read goes through the _ITDOCDataBll business layer
 * and is shaped into anonymous objects. JsonHelper.ToJson serialises those objects, and each
 * action returns them as raw Content. Audit user ids are turned into user names by one _ITUserBll
 * lookup per id. Writes return a JsonMessage whose Code is "1" on success and "-1" with the
 * exception text on failure.
 */
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;

namespace ZalraRen.Areas.SysModule.Controllers
{
	public class TDOCDataController : PublicController
	{
        /// <summary>
        /// Business-layer service that every action in this controller calls for loading, listing,
        /// saving and deleting document records.
        /// </summary>
        public ITDOCDataBll _ITDOCDataBll { get; set; }

		#region 获取数据

		/// <summary>
		/// 查询列表JSON数据,不指定JqGridParam排序字段，取默认排序字段
		/// </summary>
		/// <param name="jqgridparam">Jqgrid 对象</param>
		/// <param name="keywords">查询的关键字</param>
		/// <returns>分页列表JSON</returns>
		public ActionResult ListJsonForGrid(JqGridParam jqgridparam
			, string keywords
			, string dOCDataOID
			)
		{
            // The stopwatch is started before the query so that costtime in the response covers
            // both the data fetch and the building of the rows.
            Stopwatch sw = CommonHelper.TimerStart();
            // jqgridparam is passed by ref so the call can fill in total, page and records, which
            // are read back just below when the response is built.
            IList<TDOCData> _list = _ITDOCDataBll.FindListByForeignKeys(ref jqgridparam, keywords);
			var jsonData = new
			{
				total = jqgridparam.total,
				page = jqgridparam.page,
				records = jqgridparam.records,
				costtime = CommonHelper.TimerEnd(sw),
				rows = (from entity in _list select new {
						// A non-empty creator or editor id causes one user lookup per row, so a
						// page of 20 rows can make up to 40 lookups. An empty Guid gives an empty
						// string instead.
						CreateUserId = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
						EditUserId = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
						DOCDataOID = entity.DOCDataOID,
						SYS_Created = entity.SYS_Created == null? "" : entity.SYS_Created.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
						SYS_LAST_UPD = entity.SYS_LAST_UPD == null? "" : entity.SYS_LAST_UPD.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
						FileName = entity.FileName,
						FileType = entity.FileType,
						FileBody = entity.FileBody,
						BuisnessKey = entity.BuisnessKey,
						DOCDesc = entity.DOCDesc,
						SYS_CreatedBy = entity.SYS_CreatedBy,
						SYS_REPLACEMENT = entity.SYS_REPLACEMENT,
						SYS_POSTN = entity.SYS_POSTN,
						SYS_DIVISION = entity.SYS_DIVISION,
						SYS_ORG = entity.SYS_ORG,
						SYS_LAST_UPD_BY = entity.SYS_LAST_UPD_BY,
						CreateTime = entity.CreateTime == null? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
						CreateUserId_Id = entity.CreateUserId,
						EditDate = entity.EditDate == null? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
						EditUserId_Id = entity.EditUserId,
						EditContent = entity.EditContent,
						IsTemp = entity.IsTemp,
						IsChecked = entity.IsChecked,
						IsValid = entity.IsValid,
						DelFlag = entity.DelFlag,
						OrderNo = entity.OrderNo,
						IsFlowEnd = entity.IsFlowEnd,
					}).ToArray()
			};

			// The grid expects the paging fields and the rows together in one object, so the whole
			// anonymous object is serialised as plain content.
			return Content(JsonHelper.ToJson(jsonData));
		}
        /// <summary>
        /// Builds the option list for a drop-down control.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam
			, string keywords
			, string DOCDataOID
            )
        {
            // Placeholder list; one of the two branches below always replaces it.
            IList<TDOCData> _list = new List<TDOCData>();
            // A non-empty id narrows the result to that record, which lets a control show its
            // current choice. Null or "" falls back to the paged keyword search.
            if (DOCDataOID != null && DOCDataOID != "")
                _list = _ITDOCDataBll.FindListById(DOCDataOID);
            else
             _list = _ITDOCDataBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // The option text and Code are both the record id, while value and Sort are both the
            // created timestamp.
            var jsonData = (from entity in _list select new { text = entity.DOCDataOID, value = entity.SYS_Created, Code = entity.DOCDataOID, Sort = entity.SYS_Created }).ToArray();
            return Content(JsonHelper.ToJson(jsonData));
        }

		/// <summary>
		/// 查询实体JSON数据
		/// </summary>
		/// <param name="KeyValue">实体主键ID</param>
		/// <returns></returns>
		[HttpPost]
		[ValidateInput(false)]
		public ActionResult EntityJson(string KeyValue)
		{

			// Guid.Parse throws on a null or malformed key. There is no try block here, so the
			// exception leaves the action instead of becoming a JsonMessage.
			var entity = _ITDOCDataBll.LoadFromId(Guid.Parse(KeyValue));
			// Uses the same field shaping as a grid row, so the edit form and the grid show
			// identical date formats and user names.
			var jsonData = new
			{
				CreateUserId = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
				EditUserId = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
				DOCDataOID = entity.DOCDataOID,
				SYS_Created = entity.SYS_Created == null? "" : entity.SYS_Created.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				SYS_LAST_UPD = entity.SYS_LAST_UPD == null? "" : entity.SYS_LAST_UPD.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				FileName = entity.FileName,
				FileType = entity.FileType,
				FileBody = entity.FileBody,
				BuisnessKey = entity.BuisnessKey,
				DOCDesc = entity.DOCDesc,
				SYS_CreatedBy = entity.SYS_CreatedBy,
				SYS_REPLACEMENT = entity.SYS_REPLACEMENT,
				SYS_POSTN = entity.SYS_POSTN,
				SYS_DIVISION = entity.SYS_DIVISION,
				SYS_ORG = entity.SYS_ORG,
				SYS_LAST_UPD_BY = entity.SYS_LAST_UPD_BY,
				CreateTime = entity.CreateTime == null? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				CreateUserId_Id = entity.CreateUserId,
				EditDate = entity.EditDate == null? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
				EditUserId_Id = entity.EditUserId,
				EditContent = entity.EditContent,
				IsTemp = entity.IsTemp,
				IsChecked = entity.IsChecked,
				IsValid = entity.IsValid,
				DelFlag = entity.DelFlag,
				OrderNo = entity.OrderNo,
				IsFlowEnd = entity.IsFlowEnd,
			};
			// The JSON is written as plain content rather than through JsonResult, matching the
			// other actions.
			string strJson = JsonHelper.ToJson(jsonData);
			return Content(strJson);
		}


		/// <summary>
		/// 提交表单Form
		/// </summary>
		/// <param name="KeyValue">主键</param>
		///<param name="formT">表单序列化实体</param>
		/// <returns></returns>
		[HttpPost]
		public ActionResult SubmitForm(String KeyValue, TDOCData formT)
		{
			// Every failure below, including a bad key or a failed save, becomes a JsonMessage
			// with Code "-1".
			try
			{
				// Starts as a blank record for the create case; in edit mode it is replaced by the
				// stored record.
				var entity = new TDOCData();
				// An empty KeyValue means create, any other value means edit; this choice drives
				// both the reply text and the audit trail.
				var strMes = string.IsNullOrEmpty(KeyValue)?"新增成功。":"编辑成功。";
				if (!string.IsNullOrEmpty(KeyValue))
				{
					entity = _ITDOCDataBll.LoadFromId(Guid.Parse(KeyValue));
				}else{
					 // A new record gets a fresh id here, but the form's id replaces it on the
					 // next lines if the form sent a non-empty one.
					 entity.DOCDataOID = Guid.NewGuid();
				}
							// Each field follows the same pattern: in edit mode only, the change
							// is compared and logged before the value is overwritten, so the old
							// value is still there to record. For example, changing FileName from
							// a.txt to b.txt appends user name + current time +
							// "FileName:a.txt=>b.txt<br/>" to EditContent.
							entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.DOCDataOID!= formT.DOCDataOID ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "DOCDataOID:" + entity.DOCDataOID + "=>" + formT.DOCDataOID + "<br/>" : "";
				// Only the id is protected against an empty form value. Every field after it is
				// copied over even when the form sent null.
				if (formT.DOCDataOID != Guid.Empty) entity.DOCDataOID = formT.DOCDataOID;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_Created!= formT.SYS_Created ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "SYS_Created:" + entity.SYS_Created + "=>" + formT.SYS_Created + "<br/>" : "";
				entity.SYS_Created = formT.SYS_Created;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_LAST_UPD!= formT.SYS_LAST_UPD ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "SYS_LAST_UPD:" + entity.SYS_LAST_UPD + "=>" + formT.SYS_LAST_UPD + "<br/>" : "";
				entity.SYS_LAST_UPD = formT.SYS_LAST_UPD;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.FileName!= formT.FileName ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "FileName:" + entity.FileName + "=>" + formT.FileName + "<br/>" : "";
				entity.FileName = formT.FileName;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.FileType!= formT.FileType ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "FileType:" + entity.FileType + "=>" + formT.FileType + "<br/>" : "";
				entity.FileType = formT.FileType;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.FileBody!= formT.FileBody ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "FileBody:" + entity.FileBody + "=>" + formT.FileBody + "<br/>" : "";
				entity.FileBody = formT.FileBody;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.BuisnessKey!= formT.BuisnessKey ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "BuisnessKey:" + entity.BuisnessKey + "=>" + formT.BuisnessKey + "<br/>" : "";
				entity.BuisnessKey = formT.BuisnessKey;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.DOCDesc!= formT.DOCDesc ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "DOCDesc:" + entity.DOCDesc + "=>" + formT.DOCDesc + "<br/>" : "";
				entity.DOCDesc = formT.DOCDesc;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_CreatedBy!= formT.SYS_CreatedBy ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "SYS_CreatedBy:" + entity.SYS_CreatedBy + "=>" + formT.SYS_CreatedBy + "<br/>" : "";
				entity.SYS_CreatedBy = formT.SYS_CreatedBy;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_REPLACEMENT!= formT.SYS_REPLACEMENT ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "SYS_REPLACEMENT:" + entity.SYS_REPLACEMENT + "=>" + formT.SYS_REPLACEMENT + "<br/>" : "";
				entity.SYS_REPLACEMENT = formT.SYS_REPLACEMENT;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_POSTN!= formT.SYS_POSTN ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "SYS_POSTN:" + entity.SYS_POSTN + "=>" + formT.SYS_POSTN + "<br/>" : "";
				entity.SYS_POSTN = formT.SYS_POSTN;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_DIVISION!= formT.SYS_DIVISION ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "SYS_DIVISION:" + entity.SYS_DIVISION + "=>" + formT.SYS_DIVISION + "<br/>" : "";
				entity.SYS_DIVISION = formT.SYS_DIVISION;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_ORG!= formT.SYS_ORG ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "SYS_ORG:" + entity.SYS_ORG + "=>" + formT.SYS_ORG + "<br/>" : "";
				entity.SYS_ORG = formT.SYS_ORG;
				entity.EditContent += !string.IsNullOrEmpty(KeyValue)&&entity.SYS_LAST_UPD_BY!= formT.SYS_LAST_UPD_BY ? CurrentLoginUser.UserName + DateTime.Now.ToString() + "SYS_LAST_UPD_BY:" + entity.SYS_LAST_UPD_BY + "=>" + formT.SYS_LAST_UPD_BY + "<br/>" : "";
				entity.SYS_LAST_UPD_BY = formT.SYS_LAST_UPD_BY;

				// Persists the record whether it is new or edited. The business layer decides
				// between insert and update.
				_ITDOCDataBll.SaveOrUpdate(entity);

				// strMes was fixed before saving, so the reply says created or edited according to
				// KeyValue.
				var json = new JsonMessage { Success = true, Code = "1", Message = strMes };
				return Content(json.ToString());
			}
			catch (Exception ex)
			{
				var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
				return Content(json.ToString());
			}
		}

		/// <summary>
		/// 删除数据
		/// </summary>
		/// <param name="KeyValues">key主键ID，多个之间用半角逗号(,)分隔</param>
		/// <returns></returns>
		[HttpPost]
		public ActionResult Delete(String KeyValues)
		{
			// Any failure, such as a null argument or an id that will not parse, comes back as a
			// JsonMessage with Code "-1".
			try
			{
				var flag = true;
				var strRedayUsedMes = "删除失败。";
				// Ids are split on commas as sent; a trailing comma leaves an empty entry that
				// Guid.Parse rejects.
				string[] KeyValue = KeyValues.Split(',');

                foreach (string str in KeyValue)
                {
                    strRedayUsedMes = "有被引用的地方，不能删除。";
                }
				if (flag)
				{
					// Records are deleted one at a time in the order given. If a later id fails to
					// parse, the earlier ones stay deleted and the reply reports failure.
					for (int i = 0; i < KeyValue.Length; i++)
					{
						_ITDOCDataBll.Delete(Guid.Parse(KeyValue[i]));
					}
					strRedayUsedMes = "删除成功。";
				}
				var json = new JsonMessage { Success = true, Code = "1", Message = strRedayUsedMes };					
				return Content(json.ToString());
			}
			catch (Exception ex)
			{
				var json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };

				return Content(json.ToString());
			}
		}
		#endregion
        /// <summary>
        /// Receives one uploaded file and saves it under a generated name. It replies with JSON
        /// that describes the stored file.
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                System.Threading.Thread.Sleep(1000);

                string strMessage = "";
                // A missing file, a blank client file name or zero bytes returns 404 instead of a
                // JSON message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                // 文件上传后的保存路径
                string filename = CommonHelper.GetGuid;   // 通过唯一标识符处理文件名称
                long fileSize = Filedata.ContentLength;    // 文件大小
                string fileEytension = Path.GetExtension(Filedata.FileName);       // 获取文件格式，拓展名
                // Extensions that CommonHelper treats as server scripts are refused, and nothing
                // is written.
                if (CommonHelper.IsServerScript(fileEytension))
                {
                    return Content(JsonHelper.ToJson(new { Message = "不支持的文件类型。", Data = (object)null }));
                }
                // Files are grouped into one folder per day, named in yyyyMMdd form.
                string folderPath = DateTime.Now.ToString("yyyyMMdd");                 // 当前日期文件夹

                string userid = "userid";
                // The stored file's virtual path has the form
                // ~/Upload/File/userid/<yyyyMMdd>/<generated id><extension>, for example a
                // generated id followed by .pdf for an uploaded report.pdf.
                string virtualPath = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, folderPath, filename, fileEytension);
                string fullFileName = Server.MapPath(virtualPath);
                string pathName = Path.GetDirectoryName(fullFileName);
                // CreateDirectory builds any missing folders in the path and does nothing when
                // they already exist.
                Directory.CreateDirectory(pathName);
                // If a file with the generated name already exists it is left untouched, and the
                // same JSON is still returned.
                if (!System.IO.File.Exists(fullFileName))
                {
                    //保存文件
                    Filedata.SaveAs(fullFileName);
                    try
                    {
                        
                    }
                    catch (Exception ex)
                    {
                        strMessage = ex.Message;
                    }
                }

                // Id is the generated name without its extension, while FileName keeps the
                // client's original name for display.
                var jsonData3 = new
                {
                    Id = filename,
                    FolderId = FolderId,
                    FileName = Filedata.FileName,
                    FilePath = virtualPath,
                    FileSize = fileSize + "",
                    FileType = fileEytension,
                    DownloadTimes = "",
                    UploadUserId = "",
                    UploadTime = ""
                };

                var jsonData2 = new
                {
                    Message = strMessage,
                    Data = jsonData3
                };
                return Content(JsonHelper.ToJson(jsonData2));
            }
            catch (Exception ex)
            {
                // Unlike the earlier returns, this one sends the bare exception text, not a JSON
                // object.
                return Content(ex.Message);
            }
        }
	}
}
