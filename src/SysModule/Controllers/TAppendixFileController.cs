/*
 * Handles file attachments: it lists them as jqGrid JSON, returns a single record, saves form
 * edits, deletes records the current user uploaded, and accepts uploads. Most upload actions write
 * the posted file under ~/Resource with a new GUID name, read the bytes back from disk, and save
 * both the bytes and the virtual path in a TAppendixFile. That record is tied to its owner through
 * the Entity GUID. Some upload actions then update a study-note or party-join record that depends
 * on the new attachment. Downloads map the stored path, confine it to the upload folders with
 * IsInAppendixFolder, rebuild the disk file from the stored bytes if it is missing, and then
 * stream it. The business objects are supplied through public properties, and _ITUserBll,
 * CurrentUserId and CurrentLoginUser are inherited members that are not declared here.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// Most actions return text built with Content, either serialized JSON, a JsonMessage string or
    /// a plain message, rather than a JsonResult, so clients parse the response body themselves.
    /// </summary>
    public class TAppendixFileController : PublicController
    {
        /// <summary>
        /// This and the other business-object properties are set from outside the class, and the
        /// actions use them with no null check, so each must be assigned before a request reaches
        /// them.
        /// </summary>
        public ITAppendixFileBll _ITAppendixFileBll { get; set; }
        /// <summary>
        /// Used to look up study notes: ListLearningMaterials reads a note's MonthStudyContent_FK,
        /// and FileUploadAndCallBack stamps the note's submission time.
        /// </summary>
        public IPSudyNoteBll _IPSudyNoteBll { get; set; }
        /// <summary>
        /// Holds the step-one records that FileUploadForStep01 checks, creates and completes.
        /// </summary>
        public IPartyJoin01Bll _IPartyJoin01Bll { get; set; }
        /// <summary>
        /// Used only by FileUploadForStep17, which creates a record before it stores the
        /// attachment.
        /// </summary>
        public IPartyJoin17Bll _IPartyJoin17Bll { get; set; }

        /// <summary>
        /// Called once, after the type "2" step-one upload finishes, to update the user's map
        /// status.
        /// </summary>
        public IPartyJoin_UserMapBll _IPartyJoin_UserMapBll { get; set; }
        #region 查询
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <returns>json</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string tAppendixFileOID, string Entity, string EntityType)
        {
            // The elapsed time from this stopwatch is sent to the client as costtime.
            Stopwatch watch = CommonHelper.TimerStart();

            // The three arrays are read in parallel: position i gives the property, the value and
            // the operator of one condition. Here there is one condition, Entity = the Entity
            // argument.
            string[] _filterPropertyNameList = { TAppendixFile.PropertyNameEntity };
            string[] _filterPropertyVauleList = { Entity };
            string[] _filterOperList = { "=" };
            // jqgridparam is passed by ref, and its total, page and records are read back into the
            // response below.
            IList<TAppendixFile> list = _ITAppendixFileBll.FindListByPropertyHql(ref jqgridparam, _filterPropertyNameList, _filterPropertyVauleList, _filterOperList);

            // Select is lazy, so these lambdas run when JsonHelper serializes the rows. Each row
            // with a non-empty UploadUser triggers its own user lookup. FilePath must not be null
            // because Replace is called on it. FilePath1 turns the app-relative path into a
            // relative URL, for example "~/Resource/a.pdf" becomes "../../Resource/a.pdf".
            var JsonData = list.Select(entity => new
            {
                UploadUserName = entity.UploadUser != default(Guid) ? _ITUserBll.FindEntityByGet(entity.UploadUser).UserName : "",
                TAppendixFileOID = entity.TAppendixFileOID,
                AppendixFileName = entity.AppendixFileName,
                Entity = entity.Entity,
                EntityType = entity.EntityType,
                FilePath = entity.FilePath,
                FilePath1 = entity.FilePath.Replace("~", "../.."),
                FileType = entity.FileType,
                FileVersion = entity.FileVersion,
                IsValid = entity.IsValid,
                UploadDate = !entity.UploadDate.HasValue ? "" : entity.UploadDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                TAppendixFile_Flag = entity.TAppendixFile_Flag,
                TAppendixFile_ActiveFlag = entity.TAppendixFile_ActiveFlag,
            });

            // Field names follow the jqGrid JSON reader: total pages, current page, total records
            // and the rows.
            var JsonModel = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData,
            };

            return Content(JsonHelper.ToJson(JsonModel));
        }
        /// <summary>
        /// Entity here is a study-note id. The attachments returned are not linked to the note
        /// itself but to the note's MonthStudyContent_FK.
        /// </summary>
        public ActionResult ListLearningMaterials(JqGridParam jqgridparam, string Entity)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            PSudyNote ps = new PSudyNote();
            // Guid.Parse throws FormatException on a null or malformed Entity, and this action
            // does not catch it.
            ps = _IPSudyNoteBll.FindEntityByGet(Guid.Parse(Entity));
            string[] _filterPropertyNameList = { TAppendixFile.PropertyNameEntity };
            // This is the value the query filters on, so a note with an empty MonthStudyContent_FK
            // matches only attachments whose Entity is the empty GUID.
            string[] _filterPropertyVauleList = { ps.MonthStudyContent_FK.ToString() };
            string[] _filterOperList = { "=" };
            IList<TAppendixFile> list = _ITAppendixFileBll.FindListByPropertyHql(ref jqgridparam, _filterPropertyNameList, _filterPropertyVauleList, _filterOperList);

            // The projection is the same as in ListJsonForGrid, but UploadDate is left out.
            var JsonData = list.Select(entity => new
            {
                UploadUserName = entity.UploadUser != default(Guid) ? _ITUserBll.FindEntityByGet(entity.UploadUser).UserName : "",
                TAppendixFileOID = entity.TAppendixFileOID,
                AppendixFileName = entity.AppendixFileName,
                Entity = entity.Entity,
                EntityType = entity.EntityType,
                FilePath = entity.FilePath,
                FilePath1 = entity.FilePath.Replace("~", "../.."),
                FileType = entity.FileType,
                FileVersion = entity.FileVersion,
                IsValid = entity.IsValid,
                TAppendixFile_Flag = entity.TAppendixFile_Flag,
                TAppendixFile_ActiveFlag = entity.TAppendixFile_ActiveFlag,
            });

            var JsonModel = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData,
            };

            return Content(JsonHelper.ToJson(JsonModel));
        }
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">查询条件</param>
        /// <returns>json</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TAppendixFileOID)
        {
            IList<TAppendixFile> list = new List<TAppendixFile>();
            // A given id takes priority: the keyword search with paging runs only when
            // TAppendixFileOID is null or empty.
            if (TAppendixFileOID != null && TAppendixFileOID != "")
                list = _ITAppendixFileBll.FindListById(TAppendixFileOID);
            else
                list = _ITAppendixFileBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // text carries the id and value carries the file name, and id and name repeat the same
            // two values for clients that read those keys.
            var JsonData = list.Select(entity => new
            {
                text = entity.TAppendixFileOID,
                value = entity.AppendixFileName,
                id = entity.TAppendixFileOID,
                name = entity.AppendixFileName,
            });

            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so posted
        /// values that contain markup are not rejected.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]//取消表单的字符限制
        public ActionResult EntityJson(string KeyValue)
        {
            // new Guid throws on a null or malformed KeyValue. No try block wraps this call, so
            // the exception reaches the MVC pipeline.
            TAppendixFile entity = _ITAppendixFileBll.LoadFromId(new Guid(KeyValue));

            // FileContent is included, so the response size grows with the stored file's byte
            // size.
            var JsonData = new
            {
                UploadUserName = entity.UploadUser != default(Guid) ? _ITUserBll.FindEntityByGet(entity.UploadUser).UserName : "",
                TAppendixFileOID = entity.TAppendixFileOID,
                AppendixFileName = entity.AppendixFileName,
                Entity = entity.Entity,
                EntityType = entity.EntityType,
                FilePath = entity.FilePath,
                FileContent = entity.FileContent,
                FileType = entity.FileType,
                FileVersion = entity.FileVersion,
                SubFileVersion = entity.SubFileVersion,
                IsValid = entity.IsValid,
                IsMain = entity.IsMain,
                IsTemp = entity.IsTemp,
                SubPjtId = entity.SubPjtId,
                UploadUser = entity.UploadUser,
                UploadDate = !entity.UploadDate.HasValue ? "" : entity.UploadDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                DestDilePath = entity.DestDilePath,
                SubFjType = entity.SubFjType,
                SignSignCoordate = entity.SignSignCoordate,
                DrawingArea = entity.DrawingArea,
                DrawingAreaAddNum = entity.DrawingAreaAddNum,
                DrawingScale = entity.DrawingScale,
                TAppendixFile_Flag = entity.TAppendixFile_Flag,
                TAppendixFile_ActiveFlag = entity.TAppendixFile_ActiveFlag,
            };

            string jsonResult = JsonHelper.ToJson(JsonData);
            return Content(jsonResult);
        }
        #endregion

        #region 提交 保存和更新
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TAppendixFile formT)
        {
            try
            {
                TAppendixFile entity = new TAppendixFile();

                // The message depends only on whether KeyValue is exactly empty.
                string op = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // A non-empty KeyValue loads the existing record. A malformed key makes new Guid
                // throw, and the catch below reports it.
                if (!string.IsNullOrEmpty(KeyValue))//修改
                {
                    entity = _ITAppendixFileBll.LoadFromId(new Guid(KeyValue));
                }
                else//添加
                {
                    // A new record gets a fresh key here, but a non-empty OID posted with the form
                    // replaces it on the next line.
                    entity.TAppendixFileOID = Guid.NewGuid();
                }
                // The posted OID, when set, wins over both the loaded key and the generated one.
                if (formT.TAppendixFileOID != Guid.Empty) entity.TAppendixFileOID = formT.TAppendixFileOID;
                // Every listed field is copied from the form as it is, so a field missing from the
                // post overwrites the stored value with null or its default. IsValid and IsTemp
                // are not copied, so on an edit they keep their loaded values, and on an add they
                // keep the type's defaults.
                entity.AppendixFileName = formT.AppendixFileName;
                entity.Entity = formT.Entity;
                entity.EntityType = formT.EntityType;
                entity.FilePath = formT.FilePath;
                entity.FileContent = formT.FileContent;
                entity.FileType = formT.FileType;
                entity.FileVersion = formT.FileVersion;
                entity.SubFileVersion = formT.SubFileVersion;
                entity.IsMain = formT.IsMain;
                entity.SubPjtId = formT.SubPjtId;
                entity.UploadUser = formT.UploadUser;
                entity.UploadDate = formT.UploadDate;
                entity.DestDilePath = formT.DestDilePath;
                entity.SubFjType = formT.SubFjType;
                entity.SignSignCoordate = formT.SignSignCoordate;
                entity.DrawingArea = formT.DrawingArea;
                entity.DrawingAreaAddNum = formT.DrawingAreaAddNum;
                entity.DrawingScale = formT.DrawingScale;
                entity.TAppendixFile_Flag = formT.TAppendixFile_Flag;
                entity.TAppendixFile_ActiveFlag = formT.TAppendixFile_ActiveFlag;
                _ITAppendixFileBll.SaveOrUpdate(entity);

                JsonMessage JsonMsg = new JsonMessage { Success = true, Code = "1", Message = op };
                return Content(JsonMsg.ToString());
            }
            catch (Exception e)
            {
                JsonMessage JsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(JsonMsg.ToString());
            }
        }
        #endregion

        #region 删除
        /// <summary>
        /// Deletion takes two passes: the first checks ownership of every id, and the second
        /// deletes only if all of them passed. For "a,b" where b was uploaded by someone else, flag
        /// becomes false and nothing is deleted. In both cases the reply has Success true and Code
        /// "1", so only Message tells the outcomes apart.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool flag = true;
                string op = "删除失败。";
                // An empty KeyValues gives one empty element, and Guid.Parse then throws, which
                // the catch reports. A null KeyValues throws here as well.
                string[] idList = KeyValues.Split(',');
                TAppendixFile tAppendixFile = new TAppendixFile();
                foreach (string id in idList)
                {
                    // The message is set on every pass, so after the loop it is the permission
                    // message unless the delete branch replaces it.
                    op = "删除失败!上传人才有权限删除附件。";
                    tAppendixFile = _ITAppendixFileBll.FindEntityByGet(Guid.Parse(id));
                    // Ownership means the stored UploadUser equals the current user, which is the
                    // value the upload actions write.
                    if (tAppendixFile.UploadUser != CurrentUserId)
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    foreach (string id in idList)
                    {
                        _ITAppendixFileBll.Delete(Guid.Parse(id));
                    }
                    op = "删除成功。";
                }
                JsonMessage JsonMsg = new JsonMessage { Success = true, Code = "1", Message = op };
                return Content(JsonMsg.ToString());
            }
            catch (Exception e)
            {
                JsonMessage JsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(JsonMsg.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Removes every record whose Entity and file name both match, but only the ones the
        /// current user uploaded. Other matches are skipped silently, and the reply text is the
        /// same whether anything was removed or not.
        /// </summary>
        public ActionResult DeleteFile(string FileName, string EntityId)
        {
            var _filterPropertyNameList = new[] { TAppendixFile.PropertyNameEntity, TAppendixFile.PropertyNameAppendixFileName };
            var _filterPropertyVauleList = new[] { EntityId, FileName };
            var _filterOperList = new[] { "=", "=" };
            IList<TAppendixFile> list = _ITAppendixFileBll.FindListByPropertyHql(_filterPropertyNameList, _filterPropertyVauleList, _filterOperList, "");
            foreach (TAppendixFile t in list)
            {
                if (t.UploadUser == CurrentUserId)
                {
                    _ITAppendixFileBll.Delete(t);
                }
            }
            return Content("成功删除");
        }

        /// <summary>
        /// Saves the file under ~/Upload/File and returns its location as JSON, but creates no
        /// database record, so the caller must keep the returned path.
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Blocks the request thread for one second before it does anything else.
                System.Threading.Thread.Sleep(1000);
                string Msg = "";
                // A missing upload, an empty file name or a zero-length body all return 404
                // instead of a message.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0) return HttpNotFound();

                // 路径
                string guid = CommonHelper.GetGuid;
                long len = Filedata.ContentLength;
                string fileExtension = Path.GetExtension(Filedata.FileName); //后缀名
                // The upload is refused with 404 when CommonHelper.IsServerScript reports that the
                // extension is a server script.
                if (CommonHelper.IsServerScript(fileExtension)) return HttpNotFound();

                // The path is built as ~/Upload/File/userid/<yyyyMMdd>/<guid><ext>, for example a
                // .pdf goes into that day's folder as <guid>.pdf. The middle segment is the
                // literal text "userid", not the user's id.
                string now = DateTime.Now.ToString("yyyyMMdd");
                string y = "userid";//根据模块分类存储
                //日期，可选文件夹归档
                string filePathName = string.Format("~/Upload/File/{0}/{1}/{2}{3}", y, now, guid, fileExtension);
                string serverFilePathName = Server.MapPath(filePathName);

                string serverFileDirName = Path.GetDirectoryName(serverFilePathName);
                // CreateDirectory also creates any missing parent folders and returns without
                // error when the folder already exists.
                Directory.CreateDirectory(serverFileDirName);
                // An existing file with the same name is never overwritten, and because the name
                // comes from a new GUID, a clash happens only if GetGuid repeats a value.
                if (!System.IO.File.Exists(serverFilePathName))
                {
                    Filedata.SaveAs(serverFilePathName);
                }

                // The original file name is returned together with the stored path. The PDF paging
                // fields are always empty strings here.
                var J = new
                {
                    guid,//编号
                    FolderId,
                    FileName = Filedata.FileName, // "原文件.pdf",
                    FilePath = filePathName, //"/Upload/File/loginid/20160509/sdfsdf.jpg",
                    FileSize = len.ToString(),//12345
                    FileType = fileExtension,//".jpg"
                    //以下仅pdf用来分页
                    PageIndex = "",//1
                    PageSize = "",//108 
                };

                var Json = new
                {
                    Msg,//消息
                    Data = J,//数据
                };

                return Content(JsonHelper.ToJson(Json));
            }
            catch (Exception exp)
            {
                // On failure the reply is the bare exception text, not JSON, so clients must
                // handle both shapes.
                return Content(exp.Message);
            }
        }
        #region fileupload上传文件
        public ActionResult UploadFile()
        {
            return View();
        }
        public ActionResult UploadFileViewer()
        {
            return View();
        }
        public ActionResult SimpleUploadFile()
        {
            return View();
        }
        public ActionResult UploadFileForNote()
        {
            return View();
        }
        public ActionResult UploadFileForStep01()
        {
            return View();
        }
        public ActionResult UploadFileForStep01Viewer()
        {
            return View();
        }
        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="Filedata"></param>
        /// <returns></returns>
        public ActionResult FileUpload(HttpPostedFileBase Filedata, string Entity, string EntityType)
        {
            try
            {
                string Msg = "";
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0) return HttpNotFound();

                // GetFileName removes any directory part the browser sent, so a full client path
                // is reduced to its last segment.
                string FileName = System.IO.Path.GetFileName(Filedata.FileName);//原始文件名称
                string fileExtension = Path.GetExtension(FileName); //文件扩展名
                if (CommonHelper.IsServerScript(fileExtension)) return HttpNotFound();
                // The stored name is a new GUID plus the original extension, so uploads that share
                // a name never collide. The original name is kept only in AppendixFileName.
                string FileRealName = string.Format(@"~/Resource/{0}", Guid.NewGuid().ToString() + fileExtension);//保存文件名称
                string str = Server.MapPath(FileRealName);

                if (!Directory.Exists(@"~/Resource"))
                {
                    // CreateDirectory returns without error when the mapped folder already exists.
                    Directory.CreateDirectory(Server.MapPath(@"~/Resource"));
                }
                if (!System.IO.File.Exists(str))
                {
                    Filedata.SaveAs(str);
                }


                // The saved file is read back from disk, so FileContent holds the same bytes as
                // the file on disk.
                System.IO.FileStream inputStream = new System.IO.FileStream(str, System.IO.FileMode.Open);
                //数据流转换
                byte[] image = new byte[inputStream.Length];
                inputStream.Read(image, 0, image.Length);

                // The file is already on disk at this point, so if Guid.Parse throws on a
                // malformed Entity or EntityType, the catch returns the message and the written
                // file stays.
                TAppendixFile TAppendixFile = new TAppendixFile();
                TAppendixFile.TAppendixFileOID = Guid.NewGuid();
                TAppendixFile.AppendixFileName = FileName;
                TAppendixFile.FileType = fileExtension;
                TAppendixFile.Entity = Guid.Parse(Entity);
                TAppendixFile.EntityType = Guid.Parse(EntityType);
                TAppendixFile.FileContent = image;
                TAppendixFile.FilePath = FileRealName;
                TAppendixFile.IsValid = true;
                // Per the existing comment, 0 marks the record as usable rather than temporary.
                TAppendixFile.IsTemp = 0;//0为可用，1为临时
                // Delete and DeleteFile compare against this value, so only this user can remove
                // the record later.
                TAppendixFile.UploadUser = CurrentUserId;
                TAppendixFile.UploadDate = DateTime.Now;
                TAppendixFile.TAppendixFile_ActiveFlag = true;
                TAppendixFile.TAppendixFile_Flag = true;
                _ITAppendixFileBll.SaveOrUpdate(TAppendixFile);

                inputStream.Close();
                Msg = "上传成功";
                return Content(Msg);
            }
            catch (Exception exp)
            {
                return Content(exp.Message);
            }
        }

        /// <summary>
        /// Does the same as FileUpload and then marks the study note whose id is Entity as
        /// submitted.
        /// </summary>
        public ActionResult FileUploadAndCallBack(HttpPostedFileBase Filedata, string Entity, string EntityType)
        {
            try
            {
                string Msg = "";
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0) return HttpNotFound();

                string FileName = System.IO.Path.GetFileName(Filedata.FileName);//原始文件名称
                string fileExtension = Path.GetExtension(FileName); //文件扩展名
                if (CommonHelper.IsServerScript(fileExtension)) return HttpNotFound();
                string FileRealName = string.Format(@"~/Resource/{0}", Guid.NewGuid().ToString() + fileExtension);//保存文件名称
                string str = Server.MapPath(FileRealName);

                if (!Directory.Exists(@"~/Resource"))
                {
                    Directory.CreateDirectory(Server.MapPath(@"~/Resource"));
                }
                if (!System.IO.File.Exists(str))
                {
                    Filedata.SaveAs(str);
                }


                System.IO.FileStream inputStream = new System.IO.FileStream(str, System.IO.FileMode.Open);
                //数据流转换
                byte[] image = new byte[inputStream.Length];
                inputStream.Read(image, 0, image.Length);

                TAppendixFile TAppendixFile = new TAppendixFile();
                TAppendixFile.TAppendixFileOID = Guid.NewGuid();
                TAppendixFile.AppendixFileName = FileName;
                TAppendixFile.FileType = fileExtension;
                TAppendixFile.Entity = Guid.Parse(Entity);
                TAppendixFile.EntityType = Guid.Parse(EntityType);
                TAppendixFile.FileContent = image;
                TAppendixFile.FilePath = FileRealName;
                TAppendixFile.IsValid = true;
                TAppendixFile.IsTemp = 0;//0为可用，1为临时
                TAppendixFile.UploadUser = CurrentUserId;
                TAppendixFile.UploadDate = DateTime.Now;
                TAppendixFile.TAppendixFile_ActiveFlag = true;
                TAppendixFile.TAppendixFile_Flag = true;
                _ITAppendixFileBll.SaveOrUpdate(TAppendixFile);

                inputStream.Close();
                Msg = "上传成功";

                PSudyNote P = new PSudyNote();
                // The attachment is saved before this lookup, so a failure while updating the note
                // still leaves the attachment record and the file in place.
                P = _IPSudyNoteBll.FindEntityByGet(Guid.Parse(Entity));
                P.SubmitTime = DateTime.Now;
                // The note is overdue when now is later than ValidFinishTime. A null
                // ValidFinishTime converts to DateTime.MinValue, so a note with no deadline is
                // always marked overdue.
                P.IsOverdue = DateTime.Compare(DateTime.Now, Convert.ToDateTime(P.ValidFinishTime)) > 0 ? true : false;
                _IPSudyNoteBll.SaveOrUpdate(P);

                return Content(Msg);
            }
            catch (Exception exp)
            {
                return Content(exp.Message);
            }
        }

        /// <summary>
        /// Type "1" stores the application form and creates the step-one record. Type "2" stores
        /// the personal introduction and completes that record. Every branch returns, so the final
        /// else is reached only when Type is neither "1" nor "2", and it answers with Code "-2".
        /// </summary>
        public ActionResult FileUploadForStep01(HttpPostedFileBase Filedata, string Entity, string EntityType, string Type)
        {
            try
            {
                if (Type == "1")
                {
                    IList<PartyJoin01> PartyJoin01 = new List<PartyJoin01>();
                    JqGridParam jqgridparam = new JqGridParam();
                    // The current user's step-one records are looked up by the user's id, using a
                    // new empty grid parameter.
                    PartyJoin01 = _IPartyJoin01Bll.FindListByForeignKeys(ref jqgridparam, CurrentUserId.ToString());

                    // The form can be uploaded only while the user has no step-one record.
                    // Otherwise the reply is Code "-1", "already uploaded", with Success still
                    // true.
                    if (PartyJoin01.Count == 0)
                    {
                        string Msg = "";
                        if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0) return HttpNotFound();

                        string FileName = System.IO.Path.GetFileName(Filedata.FileName);//原始文件名称
                        string fileExtension = Path.GetExtension(FileName); //文件扩展名
                        if (CommonHelper.IsServerScript(fileExtension)) return HttpNotFound();
                        string FileRealName = string.Format(@"~/Resource/{0}", Guid.NewGuid().ToString() + fileExtension);//保存文件名称
                        string str = Server.MapPath(FileRealName);

                        if (!Directory.Exists(@"~/Resource"))
                        {
                            Directory.CreateDirectory(Server.MapPath(@"~/Resource"));
                        }
                        if (!System.IO.File.Exists(str))
                        {
                            Filedata.SaveAs(str);
                        }


                        System.IO.FileStream inputStream = new System.IO.FileStream(str, System.IO.FileMode.Open);
                        //数据流转换
                        byte[] image = new byte[inputStream.Length];
                        inputStream.Read(image, 0, image.Length);

                        TAppendixFile TAppendixFile = new TAppendixFile();
                        TAppendixFile.TAppendixFileOID = Guid.NewGuid();
                        TAppendixFile.AppendixFileName = FileName;
                        TAppendixFile.FileType = fileExtension;
                        TAppendixFile.Entity = Guid.Parse(Entity);
                        TAppendixFile.EntityType = Guid.Parse(EntityType);
                        TAppendixFile.FileContent = image;
                        TAppendixFile.FilePath = FileRealName;
                        TAppendixFile.IsValid = true;
                        TAppendixFile.IsTemp = 0;//0为可用，1为临时
                        TAppendixFile.UploadUser = CurrentUserId;
                        TAppendixFile.UploadDate = DateTime.Now;
                        TAppendixFile.TAppendixFile_ActiveFlag = true;
                        TAppendixFile.TAppendixFile_Flag = true;
                        _ITAppendixFileBll.SaveOrUpdate(TAppendixFile);

                        inputStream.Close();
                        Msg = "上传成功";

                        PartyJoin01 p = new PartyJoin01();
                        // The new record's key is the Entity GUID that the attachment was just
                        // filed under, so both share the same id.
                        p.PartyJoin01OID = Guid.Parse(Entity);
                        p.UserOID = CurrentUserId.ToString();
                        p.UserName = CurrentLoginUser.UserName;

                        p.OrgOID = CurrentLoginUser.DeptID;
                        p.OrgName = CurrentLoginUser.DeptName;

                        p.ApplyDate = DateTime.Now;
                        // This links the record to the uploaded application form through the new
                        // attachment's key.
                        p.ApplyForm_FK = TAppendixFile.TAppendixFileOID;
                        p.IDN = CurrentLoginUser.IDN;
                        p.CompanyID = CurrentLoginUser.CompanyID;
                        p.Sys_CreateTime = DateTime.Now;
                        p.Sys_Creater = CurrentUserId;
                        _IPartyJoin01Bll.SaveOrUpdate(p);

                        JsonMessage JsonMsg = new JsonMessage { Success = true, Code = "1", Message = "上传成功!" };
                        return Content(JsonMsg.ToString());
                    }
                    else
                    {
                        JsonMessage JsonMsg = new JsonMessage { Success = true, Code = "-1", Message = "已经上传过了!" };
                        return Content(JsonMsg.ToString());
                    }
                }
                if (Type == "2")
                {
                    IList<PartyJoin01> PartyJoin01 = new List<PartyJoin01>();
                    JqGridParam jqgridparam = new JqGridParam();
                    PartyJoin01 = _IPartyJoin01Bll.FindListByForeignKeys(ref jqgridparam, CurrentUserId.ToString());

                    // The introduction is accepted only after exactly one step-one record exists
                    // and its PersonalIntro_FK is still empty. For example, with a zero count,
                    // with two records or with an intro already set, the reply is "already
                    // uploaded".
                    if (PartyJoin01.Count == 1 && PartyJoin01[0].PersonalIntro_FK == default(Guid))
                    {
                        string Msg = "";
                        if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0) return HttpNotFound();

                        string FileName = System.IO.Path.GetFileName(Filedata.FileName);//原始文件名称
                        string fileExtension = Path.GetExtension(FileName); //文件扩展名
                        if (CommonHelper.IsServerScript(fileExtension)) return HttpNotFound();
                        string FileRealName = string.Format(@"~/Resource/{0}", Guid.NewGuid().ToString() + fileExtension);//保存文件名称
                        string str = Server.MapPath(FileRealName);

                        if (!Directory.Exists(@"~/Resource"))
                        {
                            Directory.CreateDirectory(Server.MapPath(@"~/Resource"));
                        }
                        if (!System.IO.File.Exists(str))
                        {
                            Filedata.SaveAs(str);
                        }


                        System.IO.FileStream inputStream = new System.IO.FileStream(str, System.IO.FileMode.Open);
                        //数据流转换
                        byte[] image = new byte[inputStream.Length];
                        inputStream.Read(image, 0, image.Length);

                        TAppendixFile TAppendixFile = new TAppendixFile();
                        TAppendixFile.TAppendixFileOID = Guid.NewGuid();
                        TAppendixFile.AppendixFileName = FileName;
                        TAppendixFile.FileType = fileExtension;
                        TAppendixFile.Entity = Guid.Parse(Entity);
                        TAppendixFile.EntityType = Guid.Parse(EntityType);
                        TAppendixFile.FileContent = image;
                        TAppendixFile.FilePath = FileRealName;
                        TAppendixFile.IsValid = true;
                        TAppendixFile.IsTemp = 0;//0为可用，1为临时
                        TAppendixFile.UploadUser = CurrentUserId;
                        TAppendixFile.UploadDate = DateTime.Now;
                        TAppendixFile.TAppendixFile_ActiveFlag = true;
                        TAppendixFile.TAppendixFile_Flag = true;
                        _ITAppendixFileBll.SaveOrUpdate(TAppendixFile);

                        inputStream.Close();
                        Msg = "上传成功";

                        PartyJoin01 P = new PartyJoin01();
                        // The record is loaded by the Entity argument, not by the one found above,
                        // so Entity must be that record's id for the update to hit the right row.
                        P = _IPartyJoin01Bll.FindEntityByGet(Guid.Parse(Entity));
                        P.PersonalIntro_FK = TAppendixFile.TAppendixFileOID;
                        P.IsFinished = true;
                        P.FinishTime = DateTime.Now;
                        _IPartyJoin01Bll.SaveOrUpdate(P);

                        // This runs only after the record is saved as finished, and it passes
                        // status 1 for the current user.
                        _IPartyJoin_UserMapBll.SetPartyJoinUserMapStatus(CurrentUserId.ToString(), 1, "");

                        JsonMessage JsonMsg = new JsonMessage { Success = true, Code = "1", Message = "上传成功!" };
                        return Content(JsonMsg.ToString());
                    }
                    else
                    {
                        JsonMessage JsonMsg = new JsonMessage { Success = true, Code = "-1", Message = "已经上传过了!" };
                        return Content(JsonMsg.ToString());
                    }
                }
                else
                {
                    JsonMessage JsonMsg = new JsonMessage { Success = true, Code = "-2", Message = "出错了!" };
                    return Content(JsonMsg.ToString());
                }
            }
            catch (Exception exp)
            {
                return Content(exp.Message);
            }
        }
        /// <summary>
        /// 通过附件表ID下载单个文件
        /// </summary>
        /// <param name="KeyValue">附件表主键</param>
        /// <returns></returns>
        public ActionResult DownloadFile(string KeyValue)
        {
            try
            {
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    TAppendixFile tAppendixFile = new TAppendixFile();
                    tAppendixFile = _ITAppendixFileBll.FindEntityByGet(new Guid(KeyValue));
                    string AppendixFileName = tAppendixFile.AppendixFileName;
                    // The stored path is app-relative, for example "~/Resource/<guid>.pdf", and
                    // MapPath turns it into a physical path.
                    string filePath = Server.MapPath(tAppendixFile.FilePath);
                    // Paths that resolve outside the two upload folders are refused before
                    // anything touches the disk.
                    if (!IsInAppendixFolder(filePath)) return Content("请选择有效的附件！");

                    // If the file is missing from disk, it is rebuilt from the stored bytes. A
                    // null FileContent throws here, and the catch reports it.
                    if (!System.IO.File.Exists(filePath))
                    {
                        System.IO.FileStream files = System.IO.File.Create(filePath);
                        System.IO.BinaryWriter bw = new System.IO.BinaryWriter(files);
                        bw.Write(tAppendixFile.FileContent, 0, tAppendixFile.FileContent.Length);
                        files.Close();
                        bw.Close();
                    }
                    // The whole file is read into memory. Convert.ToInt32 throws OverflowException
                    // for files larger than int.MaxValue bytes.
                    using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
                    {
                        byte[] array = new byte[fs.Length];
                        fs.Read(array, 0, Convert.ToInt32(fs.Length));
                        // The generic binary content type, together with the stored original name,
                        // makes the browser download the file under that name.
                        return File(array, "application/octet-stream", tAppendixFile.AppendixFileName);
                    }
                }
                else
                {
                    return Content("请选择有效的附件！");
                }
            }
            catch (Exception exp)
            {
                return Content(exp.Message);
            }
        }

        /// <summary>
        /// Returns the JSON value true whatever the arguments are.
        /// </summary>
        public ActionResult GetAppendixFileList(string entitid, string entitytype)
        {
            return Content(JsonHelper.ToJson(true));
        }

        /// <summary>
        /// 附件只存放在上传目录下
        /// </summary>
        private bool IsInAppendixFolder(string filePath)
        {
            // GetFullPath collapses ".." segments first, so a stored path such as
            // "~/Resource/../Web.config" resolves to the site root and fails the prefix test.
            string fullPath = Path.GetFullPath(filePath);
            foreach (string root in new[] { "~/Resource", "~/Upload" })
            {
                // Each root gets exactly one trailing separator. For example, if ~/Resource maps
                // to D:\site\Resource, the prefix becomes "D:\site\Resource\", so
                // "D:\site\ResourceOld\x.pdf" does not match. The comparison ignores case.
                string baseDir = Path.GetFullPath(Server.MapPath(root)).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        public ActionResult DownloadFileByEntity(string entity)
        {
            try
            {
                if (!string.IsNullOrEmpty(entity))
                {
                    // FirstOrDefault takes whichever record the query returns first, so when an
                    // entity has several attachments, this code does not fix which one is
                    // downloaded.
                    TAppendixFile tAppendixFile = _ITAppendixFileBll.FindListByPropertyHql(new[] { TAppendixFile.PropertyNameEntity }, new[] { entity }, new[] { "=" }, "").ToList().FirstOrDefault();
                    // With no attachment for the entity, the reply is a plain message, not a file.
                    if (tAppendixFile == null) return Content("没有附件！");

                    string AppendixFileName = tAppendixFile.AppendixFileName;
                    string filePath = Server.MapPath(tAppendixFile.FilePath);
                    if (!IsInAppendixFolder(filePath)) return Content("请选择有效的附件！");

                    if (!System.IO.File.Exists(filePath))
                    {
                        System.IO.FileStream files = System.IO.File.Create(filePath);
                        System.IO.BinaryWriter bw = new System.IO.BinaryWriter(files);
                        bw.Write(tAppendixFile.FileContent, 0, tAppendixFile.FileContent.Length);
                        files.Close();
                        bw.Close();
                    }
                    using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
                    {
                        byte[] array = new byte[fs.Length];
                        fs.Read(array, 0, Convert.ToInt32(fs.Length));
                        return File(array, "application/octet-stream", tAppendixFile.AppendixFileName);
                    }
                }
                else
                {
                    return Content("请选择有效的附件！");
                }
            }
            catch (Exception exp)
            {
                return Content(exp.Message);
            }
        }
        #endregion

        /// <summary>
        /// Attaches the upload to a PartyJoin17 record that is created for the given user and page.
        /// </summary>
        public ActionResult FileUploadForStep17(HttpPostedFileBase Filedata, string UserId, string Page)
        {
            try
            {
                // The record is created before the upload is checked, so an empty or refused file
                // still leaves a new PartyJoin17. A non-numeric Page or a malformed UserId throws
                // here, and the catch returns the message.
                PartyJoin17 PartyJoin17 = _IPartyJoin17Bll.AddPartyJoin17(new Guid(UserId), int.Parse(Page), CurrentUserId);

                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0) return HttpNotFound();

                string FileName = System.IO.Path.GetFileName(Filedata.FileName);//原始文件名称
                string fileExtension = Path.GetExtension(FileName); //文件扩展名
                if (CommonHelper.IsServerScript(fileExtension)) return HttpNotFound();
                string FileRealName = string.Format(@"~/Resource/{0}", Guid.NewGuid().ToString() + fileExtension);//保存文件名称
                string str = Server.MapPath(FileRealName);

                if (!Directory.Exists(@"~/Resource"))
                {
                    Directory.CreateDirectory(Server.MapPath(@"~/Resource"));
                }
                if (!System.IO.File.Exists(str))
                {
                    Filedata.SaveAs(str);
                }


                System.IO.FileStream inputStream = new System.IO.FileStream(str, System.IO.FileMode.Open);
                //数据流转换
                byte[] image = new byte[inputStream.Length];
                inputStream.Read(image, 0, image.Length);

                TAppendixFile TAppendixFile = new TAppendixFile();
                TAppendixFile.TAppendixFileOID = Guid.NewGuid();
                TAppendixFile.AppendixFileName = FileName;
                TAppendixFile.FileType = fileExtension;
                // The attachment is filed under the new PartyJoin17's key, and its EntityType is
                // left as the empty GUID.
                TAppendixFile.Entity = PartyJoin17.PartyJoin17OID;
                TAppendixFile.EntityType = Guid.Empty;
                TAppendixFile.FileContent = image;
                TAppendixFile.FilePath = FileRealName;
                TAppendixFile.IsValid = true;
                TAppendixFile.IsTemp = 0;//0为可用，1为临时
                TAppendixFile.UploadUser = CurrentUserId;
                TAppendixFile.UploadDate = DateTime.Now;
                TAppendixFile.TAppendixFile_ActiveFlag = true;
                TAppendixFile.TAppendixFile_Flag = true;
                _ITAppendixFileBll.SaveOrUpdate(TAppendixFile);

                inputStream.Close();

                JsonMessage JsonMsg = new JsonMessage { Success = true, Code = "1", Message = "上传成功!" };
                return Content(JsonMsg.ToString());
            }
            catch (Exception exp)
            {
                return Content(exp.Message);
            }
        }
    }
}
