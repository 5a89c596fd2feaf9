/*
 * MVC controller that serves the records behind TDOCNOInit as JSON: a paged grid list, a dropdown
 * list, a single record by key, save, delete, a file upload and a shared-department update. Every
 * data action goes through the _ITDOCNOInitBll property. The grid and single-record actions also
 * use the inherited _ITUserBll to turn creator and editor ids into user names. Save and delete
 * report their outcome as a JsonMessage with Code "1" on success or "-1" with the exception text
 * on failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ZalraRen.Utility;
using ZalraRen.Service;
using ZalraRen.Data;
using System.Web.UI;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// 描述：TDOCNOInit控制器
    /// </summary>
    public class TDOCNOInitController : PublicController
    {

        #region 属性
        /// <summary>
        /// Business-logic object used by every data action here, so it must be assigned before any
        /// action runs.
        /// </summary>
        public ITDOCNOInitBll _ITDOCNOInitBll { get; set; }
        #endregion


        #region 方法

        #region 加载JqGrid列表Json
        /// <summary>
        /// 加载JqGrid列表Json
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,string dOCNOInitOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // jqgridparam is passed by ref so the call can fill in total, page and records, which
            // are read back when building the response.
            var queryData = _ITDOCNOInitBll.FindListByForeignKeys(ref jqgridparam, keywords);
                        
            // Select is deferred, so these rows, including the user-name lookups, are built only
            // when ToJson enumerates them. That happens after TimerEnd, so costtime leaves out
            // that work.
            var data = from entity in queryData
                   select new {
                       
						// Each row can cost up to two user lookups. An empty Guid gives an empty
						// name instead of a lookup, and null dates below become empty strings.
						CreateUserName=entity.CreateUserId==Guid.Empty?"":_ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
						EditUserName=entity.EditUserId==Guid.Empty?"":_ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                        entity.DOCNOInitOID,entity.Title,entity.ADFileType,entity.CurrentNum,entity.NoRound,entity.Prefix,entity.Middle,entity.Suffix,entity.Length,entity.ShareDept,entity.ShareDeptID,entity.SYS_ORG,entity.MaxNum,entity.MinNum,CreateTime=!entity.CreateTime.HasValue?"":entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),entity.CreateUserId,EditDate=!entity.EditDate.HasValue?"":entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),entity.EditUserId,entity.EditContent,entity.IsTemp,entity.IsChecked,entity.IsValid,entity.DelFlag,entity.OrderNo,entity.IsFlowEnd

			};//new {} 匿名类 属性为你想要绑定的列属性
		       
            var jsonData = new
			{
				total = jqgridparam.total,
				page = jqgridparam.page,
				records = jqgridparam.records,
				costtime = CommonHelper.TimerEnd(sw),
				rows = data

			};
			// Serialized with the jqGrid paging fields alongside the rows.
			return Content(jsonData.ToJson());
		}
		#endregion
        #region 加载下拉Json
        /// <summary>
        /// 加载下拉Json
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string DOCNOInitOID="")
        {
            IList<TDOCNOInit> DOCNOInitEntitys = new List<TDOCNOInit>();
            // A non-empty id returns only the matching records, to preselect a default. Null or
            // empty falls back to the keyword search used by the grid.
            if (DOCNOInitOID != null && DOCNOInitOID != "")//增加，带出默认值
                DOCNOInitEntitys = _ITDOCNOInitBll.FindListById(DOCNOInitOID);
            else
                DOCNOInitEntitys = _ITDOCNOInitBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // Both id and selectvalue carry the record key, and both text and selecttext carry the
            // Title.
            var ddlData = DOCNOInitEntitys.Select(entity => new { id = entity.DOCNOInitOID, text = entity.Title, selectvalue = entity.DOCNOInitOID,selecttext=entity.Title});
			return Content(ddlData.ToJson());
		}
		#endregion

        #region 加载指定 KeyValue 的Json
		/// <summary>
		/// 加载指定 KeyValue 的Json
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		[ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
			// Guid.Parse throws on a missing or malformed key. It is not caught here, so the
			// failure reaches the framework.
			TDOCNOInit entity = _ITDOCNOInitBll.LoadFromId(Guid.Parse(KeyValue));

		    // Same projection as a grid row, so the form and the grid see the same field names and
		    // date format.
		    var data = new
			{     
                CreateUserName=entity.CreateUserId==Guid.Empty?"":_ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
		        EditUserName=entity.EditUserId==Guid.Empty?"":_ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                entity.DOCNOInitOID,entity.Title,entity.ADFileType,entity.CurrentNum,entity.NoRound,entity.Prefix,entity.Middle,entity.Suffix,entity.Length,entity.ShareDept,entity.ShareDeptID,entity.SYS_ORG,entity.MaxNum,entity.MinNum,CreateTime=!entity.CreateTime.HasValue?"":entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),entity.CreateUserId,EditDate=!entity.EditDate.HasValue?"":entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo),entity.EditUserId,entity.EditContent,entity.IsTemp,entity.IsChecked,entity.IsValid,entity.DelFlag,entity.OrderNo,entity.IsFlowEnd
			};
			return Content(data.ToJson());
		}
		#endregion

		#region 提交表单
		/// <summary>
		/// 提交表单
		/// </summary>
		/// <returns></returns>
		[HttpPost]
		public ActionResult SubmitForm(string KeyValue, TDOCNOInit formT )
        {
            try
            {
                TDOCNOInit entity = new TDOCNOInit();
                // The message is picked from KeyValue alone, before any load: an empty key means
                // insert.
                string msg = String.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";

                if (!String.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored record, so fields not copied below keep their
                    // saved values.
                    entity = _ITDOCNOInitBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key here, before SaveOrUpdate.
                    entity.DOCNOInitOID = Guid.NewGuid();
                }
                #region 页面属性赋值
								// Only these thirteen fields come from the form. Audit, flag and
								// ordering fields are never taken from the posted data.
								entity.Title = formT.Title;entity.ADFileType = formT.ADFileType;entity.CurrentNum = formT.CurrentNum;entity.NoRound = formT.NoRound;entity.Prefix = formT.Prefix;entity.Middle = formT.Middle;entity.Suffix = formT.Suffix;entity.Length = formT.Length;entity.ShareDept = formT.ShareDept;entity.ShareDeptID = formT.ShareDeptID;entity.SYS_ORG = formT.SYS_ORG;entity.MaxNum = formT.MaxNum;entity.MinNum = formT.MinNum;	
								#endregion
				_ITDOCNOInitBll.SaveOrUpdate(entity);
                return Content(new JsonMessage { Success = true, Code = "1", Message = msg }.ToString());
            }
            catch (Exception ex)
            {
                // Any failure in parsing, loading or saving ends up here, and the client gets the
                // exception message.
                return Content(new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
            }
        }
		#endregion

		#region 删除数据
		public   ActionResult Delete(string KeyValues)
        {
            try
                {
                  Boolean bcanDel = true;
                    string msg = "删除失败。";
                    // Ids are comma-separated. An empty string yields one empty id, which
                    // Guid.Parse rejects, so the catch reports a failure.
                    string[] arrId = KeyValues.Split(',');
                    
                        foreach (string id in arrId)
                        {
                            #region 判断关联，设置标识
                            msg = "有被引用的地方，不能删除。";
                            #endregion
                        }
                        if (bcanDel)
                        {
                            // Each id is parsed and deleted in turn. A bad id stops the loop at
                            // that point.
                            foreach (string id in arrId)
                            {
                                _ITDOCNOInitBll.Delete(Guid.Parse(id));

                            }
                            msg = "删除成功。";
                        }
                        
                    return Content(new JsonMessage { Success = true, Code = "1", Message = msg }.ToString());

                }
                catch (Exception ex)
                {
                    // A null KeyValues also lands here, because Split throws first.
                    return Content(new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
                }
        }
        #endregion

        #region  上传文件
        /// <summary>
        /// 上传文件
        /// </summary>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                System.Threading.Thread.Sleep(1000);
                string err = "";
                // The file is handled only when one was sent with a name and non-zero length.
                // Otherwise the action returns 404.
                if (Filedata != null && !string.IsNullOrEmpty(Filedata.FileName) && Filedata.ContentLength > 0)
                {
                    //获取重命名的文件名，重命名规则（GUID）
                    string newFileName = CommonHelper.GetGuid;
                    long fileSize = Filedata.ContentLength;
                    string fileEextension = Path.GetExtension(Filedata.FileName);
                    // Checks the extension only, before anything is written to disk.
                    if (CommonHelper.IsServerScript(fileEextension))
                    {
                        return Content(new { err = "不允许上传该类型的文件。" }.ToJson());
                    }
                    string newVirtualPath = DateTime.Now.ToString("yyyyMMdd");
                    string userid = "userid";
                    // Builds a virtual path of the form
                    // ~/Upload/File/userid/{yyyyMMdd}/{newFileName}{ext}, e.g. a .pdf upload gets
                    // a path ending in newFileName + ".pdf" under that day's folder.
                    string uploadExtension = string.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, newVirtualPath, newFileName, fileEextension);
                    string uploadServerPath = Server.MapPath(uploadExtension);
                    string directotyName = Path.GetDirectoryName(uploadServerPath);
                    // Creates the day folder if needed. CreateDirectory does nothing when it
                    // already exists.
                    Directory.CreateDirectory(directotyName);
                    //文件上传
                  
                        if (!System.IO.File.Exists(uploadServerPath))
                        {
                            // An existing file at this path is left as it is, and the success
                            // response below is still sent.
                            Filedata.SaveAs(uploadServerPath);
                        }
                        return Content(new
                        {
                                err = err,
                                file = new
                                {
                                    fileid = newFileName,                                  //自己的主键ID
                                    folderid = FolderId,                                   //文件上传按钮ID
                                    title = Filedata.FileName,                             //文件名含扩展名
                                    filepath = uploadExtension,                            //文件路径
                                    filesize = fileSize.ToString(),                        //文件大小
                                    fileextension = fileEextension,                        //文件扩展名
                                    filenewname = "",                                      //文件新名字
                                    what = "",                                             //记录动作CRUD(暂没有用到)
                                    who = "",                                              //记录创建人
                                }
                        }.ToJson());
                }
                return HttpNotFound();
            }
            catch (Exception ex)
            {
                // The error is returned as plain text, not in the err JSON shape used above.
                return Content(ex.Message);
            }
        }
        #endregion
        #region 修改使用单位
        public ActionResult SubmitShareDept(string KeyValue, string ShareDept, string ShareDeptID)
        {
            // Loaded by string key with no try/catch, so any failure here or in Save propagates to
            // the framework.
            TDOCNOInit t = _ITDOCNOInitBll.FindEntityByGet(KeyValue);
            t.ShareDept = ShareDept;
            t.ShareDeptID = ShareDeptID;
            _ITDOCNOInitBll.Save(t);

            // Returns JSON true whenever Save returns without throwing.
            return Content(true.ToJson());
        }
        #endregion
        #endregion
    }
}
