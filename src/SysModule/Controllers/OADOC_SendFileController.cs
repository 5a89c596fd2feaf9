/*
 * Serves the outgoing-document (send file) screens of an MVC area: paged JSON lists for grids and
 * dropdowns, a one-record JSON view, save and delete, attachment upload, document-number
 * generation, and storage of the Word body. SubmitForm is where records are born. A new send file
 * also gets a reserved number row (TDOCNOInitRes) and an empty TDOC_Content row keyed by the send
 * file's id. SaveDoc, CheckContent and OpenContent later find that content row through
 * GetEntityByBusinessOID, so they depend on SubmitForm having run first. Most actions answer with
 * serialized text through Content; failures in SubmitForm, SubmitFormForCheck and Delete become a
 * JsonMessage with Code "-1".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Data;
using System.Web.Routing;


using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;


namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// Controller for send-file records; _ITUserBll, CurrentUserId and CurrentLoginUser are not
    /// declared here, so they come from the PublicController base class.
    /// </summary>
    public class OADOC_SendFileController : PublicController
    {
        //
        // GET: /SysModule/OADOC_SendFile/
		
		public IOADOC_SendFileBll _IOADOC_SendFileBll { get; set; }
		/// <summary>
		/// The service properties are public and settable, and nothing in this class assigns them,
		/// so each must be set from outside before an action that calls it runs.
		/// </summary>
		public ITEntityTypeBll _ITEntityTypeBll { get; set; }
		public ITAppendixFileBll _ITAppendixFileBll { get; set; }
		public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }
		public ITOrganizeBll _ITOrganizeBll { get; set; }
		public ITDOCNOInitBll _ITDOCNOInitBll { get; set; }
		public ITDOCNOInitResBll _ITDOCNOInitResBll { get; set; }
        public ITDOC_ContentBll _ITDOC_ContentBll { get; set; }

        #region 获取数据

        /// <summary>
        /// Returns one grid page of send files; FindListByForeignKeys receives jqgridparam by ref
        /// and fills in total, page and records, which are read back after the call.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string oADOC_SendFileOID)
        {
            // Timing starts before the query, so costtime covers the lookup but not the per-row
            // projection below.
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();

            // The returned list holds only the current page, while jqgridparam now carries the
            // paging totals for the whole result.
            IList<OADOC_SendFile> list = _IOADOC_SendFileBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // The anonymous object's property names are the keys the grid reads from the JSON, so
            // renaming one changes the client contract.
            var result = new
            {
                total = jqgridparam.total, //总页数
                page = jqgridparam.page, //当前页码
                records = jqgridparam.records, //总记录数
                costtime = CommonHelper.TimerEnd(watch), //耗费时间
                rows = list.Select(entity => new
                {
                    CreateUserName = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",
                    EditUserName = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                    OADOC_SendFileOID = entity.OADOC_SendFileOID,
                    DocType = entity.DocType,
                    SendType = entity.SendType,
                    Title = entity.Title,
                    Year = entity.Year,
                    DocNO = entity.DocNO,
                    UrgentLev = entity.UrgentLev,
                    SecretLev = entity.SecretLev,
                    DraftMan = entity.DraftMan,
                    DraftDept = entity.DraftDept,
                    Status = entity.Status,
                })
            };
            // Serialization enumerates the Select, so the per-row user lookups run here; a page of
            // 20 rows with both user ids set makes 40 FindEntityByGet calls, and Guid.Empty ids
            // yield "" without a lookup.
            return Content(JsonHelper.ToJson(result));
        }

        //自己起草（待办）
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string oADOC_SendFileOID)
        {
            // Same shape as ListJsonForGrid, but the rows come from FindSelfUnstartInfo and each
            // row adds a CreateTime field.
            System.Diagnostics.Stopwatch watch = CommonHelper.TimerStart();

            // jqgridparam is passed by ref so the service can write back the total, page and
            // records used below.
            IList<OADOC_SendFile> list = _IOADOC_SendFileBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var result = new
            {
                total = jqgridparam.total, //总页数
                page = jqgridparam.page, //当前页码
                records = jqgridparam.records, //总记录数
                costtime = CommonHelper.TimerEnd(watch), //耗费时间
                rows = list.Select(entity => new
                {
                    CreateUserName = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "",//创建人
                    EditUserName = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                    OADOC_SendFileOID = entity.OADOC_SendFileOID,
                    DocType = entity.DocType,
                    SendType = entity.SendType,
                    Title = entity.Title,
                    Year = entity.Year,
                    DocNO = entity.DocNO,
                    UrgentLev = entity.UrgentLev,
                    SecretLev = entity.SecretLev,
                    DraftMan = entity.DraftMan,
                    DraftDept = entity.DraftDept,
                    Status = entity.Status,

                    CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo),

                  })
            };

            // CreateTime is formatted as yyyy-MM-dd with the invariant culture, so the output does
            // not change with the server's locale; a null CreateTime becomes "".
            return Content(JsonHelper.ToJson(result));
        }


        //查看界面文号的DLL
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OADOC_SendFileOID)
        {

            // Feeds a dropdown of document types; the empty list is replaced by whichever branch
            // below runs.
            IList<OADOC_SendFile> list = new List<OADOC_SendFile>();

            // A non-empty id limits the result to that record; otherwise the paged keyword search
            // runs, and its paging totals are not sent back.
            if (OADOC_SendFileOID != null && OADOC_SendFileOID != "")
                list = _IOADOC_SendFileBll.FindListById(OADOC_SendFileOID);
            else
                list = _IOADOC_SendFileBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Id repeats the record's OID and Status carries DocType, so the client receives
            // DocType under both names.
            var data = list.Select(entity => new { OADOC_SendFileOID = entity.OADOC_SendFileOID, DocType = entity.DocType, Id = entity.OADOC_SendFileOID, Status = entity.DocType });//对传过去的值赋值
            // The client gets a bare JSON array with no paging wrapper.
            return Content(JsonHelper.ToJson(data));
        }
        #endregion  

        #region  提交数据

        //编辑传值页面
        [ValidateInput(false)]
        [HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            // Guid.Parse sits outside any try, so an empty or malformed KeyValue raises a
            // FormatException from the action itself.
            OADOC_SendFile entity = _IOADOC_SendFileBll.LoadFromId(Guid.Parse(KeyValue));

            // Creator and editor ids become names; Guid.Empty stands for no user and gives ""
            // without a lookup.
            var createUserName = entity.CreateUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName : "";//创建人
            var editUserName = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "";//编辑人
            var OADOC_SendFileOID = entity.OADOC_SendFileOID;
            var DocType = entity.DocType;
            var SendType = entity.SendType;
            var Title = entity.Title;
            var Year = entity.Year;
            var SerialNum = entity.SerialNum;
            var DocNO = entity.DocNO;
            var Sendto = entity.Sendto;
            var Copyto = entity.Copyto;
            var KeyWords = entity.KeyWords;
            var UrgentLev = entity.UrgentLev;
            var SecretLev = entity.SecretLev;
            var PrintNum = entity.PrintNum;
            var DraftMan = entity.DraftMan;
            var DraftDept = entity.DraftDept;
            var IDN = entity.IDN;
            var SYS_DIVISION = entity.SYS_DIVISION;
            var SYS_ORG = entity.SYS_ORG;
            // Nullable dates are turned into "yyyy-MM-dd HH:mm:ss" strings with the invariant
            // culture, or "" when unset, so the form always receives a string.
            var SigDT = !entity.SigDT.HasValue ? "" : entity.SigDT.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            var Signature = entity.Signature;
            var SignatureOID = entity.SignatureOID;
            var IsIssued = entity.IsIssued;
            var AttachName = entity.AttachName;
            var Memo = entity.Memo;
            var StartFlowFlag = entity.StartFlowFlag;
            var InstanceID = entity.InstanceID;
            var Status = entity.Status;
            var OADOC_NOInit_FK = entity.OADOC_NOInit_FK;
            var Contentype = entity.Contentype;
            var CheckPersonOID = entity.CheckPersonOID;
            var CheckPerson = entity.CheckPerson;
            var ReCheckPersonOID = entity.ReCheckPersonOID;
            var ReCheckPerson = entity.ReCheckPerson;
            var FileCharger = entity.FileCharger;
            var GeneralChecker = entity.GeneralChecker;
            var OADOC_NOInitResOID = entity.OADOC_NOInitResOID;
            var CopySend = entity.CopySend;

            // EditDate, CreateTime and Sys_CreateTime follow the same null-to-empty and
            // invariant-format rule as SigDT.
            var EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            var CreateTime = !entity.CreateTime.HasValue ? "" : entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            var CreateUserId = entity.CreateUserId;
            var EditUserId = entity.EditUserId;
            var IsTemp = entity.IsTemp;
            var IsChecked = entity.IsChecked;
            var IsValid = entity.IsValid;
            var DelFlag = entity.DelFlag;
            var IsFlowEnd = entity.IsFlowEnd;
            var Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            var Sys_Creater = entity.Sys_Creater;

            // Property names here are the field names the edit form binds to; createUserName and
            // editUserName start lowercase while the rest keep the entity's casing.
            var data = new
            {
                createUserName = createUserName,
                editUserName = editUserName,
                OADOC_SendFileOID = OADOC_SendFileOID,
                DocType = DocType,
                SendType = SendType,
                Title = Title,
                Year = Year,
                SerialNum = SerialNum,
                DocNO = DocNO,
                Sendto = Sendto,
                Copyto = Copyto,
                KeyWords = KeyWords,
                UrgentLev = UrgentLev,
                SecretLev = SecretLev,
                PrintNum = PrintNum,
                DraftMan = DraftMan,
                DraftDept = DraftDept,
                IDN = IDN,
                SYS_DIVISION = SYS_DIVISION,
                SYS_ORG = SYS_ORG,
                SigDT = SigDT,
                Signature = Signature,
                SignatureOID = SignatureOID,
                IsIssued = IsIssued,
                AttachName = AttachName,
                Memo = Memo,
                StartFlowFlag = StartFlowFlag,
                InstanceID = InstanceID,
                Status = Status,
                OADOC_NOInit_FK = OADOC_NOInit_FK,
                Contentype = Contentype,
                CheckPersonOID = CheckPersonOID,
                CheckPerson = CheckPerson,
                ReCheckPersonOID = ReCheckPersonOID,
                ReCheckPerson = ReCheckPerson,
                FileCharger = FileCharger,
                GeneralChecker = GeneralChecker,
                OADOC_NOInitResOID = OADOC_NOInitResOID,
                CopySend = CopySend,
                EditDate = EditDate,
                CreateTime = CreateTime,
                CreateUserId = CreateUserId,
                EditUserId = EditUserId,
                IsTemp = IsTemp,
                IsChecked = IsChecked,
                IsValid = IsValid,
                DelFlag = DelFlag,
                IsFlowEnd = IsFlowEnd,
                Sys_CreateTime = Sys_CreateTime,
                Sys_Creater = Sys_Creater,
            };

            // The JSON is written as plain content, not through Json(), so JsonHelper decides how
            // the remaining values are serialized.
            string strJson = JsonHelper.ToJson(data);
            return Content(strJson);
        }

        //保存发文
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OADOC_SendFile formT)
        {
            // Creates or updates a send file from the posted form; any exception in the steps
            // below is turned into a failure JsonMessage.
            try
            {
                // This blank entity is kept only on the new-record path; the edit path replaces it
                // with the stored record.
                OADOC_SendFile entity = new OADOC_SendFile();
                // The success text is picked by comparing with "": an empty key gives the
                // added-record message and any other key the edited-record message.
                string strMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // A non-empty KeyValue means edit: the stored record is loaded and only edit
                // stamps change, so the creation fields set below for new records are kept.
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    entity = _IOADOC_SendFileBll.LoadFromId(Guid.Parse(KeyValue));
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;

                    if (entity.OADOC_NOInit_FK == formT.OADOC_NOInit_FK) //未更换模板，沿用原文号
                    {
                        entity.OADOC_NOInitResOID = entity.OADOC_NOInitResOID;
                    }
                    else //更换了模板，重新生成文号
                    {
                        TDOCNOInitRes TDocRes = new TDOCNOInitRes();
                        TDocRes.DOCNOInitResOID = Guid.NewGuid();
                        // The next number is one past the current maximum for the new template; if
                        // GetMaxNUMM returns 7, the reserved row gets NUMM 8.
                        TDocRes.NUMM = (_ITDOCNOInitResBll.GetMaxNUMM(formT.OADOC_NOInit_FK) + 1);//NUMM+=1
                        TDocRes.Status = "0";
                        TDocRes.Year = DateTime.Today.Year;
                        TDocRes.Mon = DateTime.Today.Month;
                        TDocRes.OADOCNOInit_FK = formT.OADOC_NOInit_FK;
                        // The number row is saved before the send file, so a later failure still
                        // leaves this reserved row stored.
                        _ITDOCNOInitResBll.SaveOrUpdate(TDocRes);
                        entity.OADOC_NOInitResOID = TDocRes.DOCNOInitResOID.ToString();
                    }
                }
                else
                {
                    // A new record gets a fresh id here, and the content row below uses it as
                    // BusinessOID, so the id must be set before that row is built.
                    entity.OADOC_SendFileOID = Guid.NewGuid();
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurrentUserId;
                    // New records start with StartFlowFlag false; the copy from formT below never
                    // touches this field, so the form cannot set it.
                    entity.StartFlowFlag = false;

                    TDOCNOInitRes TDocRes = new TDOCNOInitRes();
                    TDocRes.DOCNOInitResOID = Guid.NewGuid();
                    // Same numbering rule as the edit path: one past the template's current
                    // maximum NUMM.
                    TDocRes.NUMM = (_ITDOCNOInitResBll.GetMaxNUMM(formT.OADOC_NOInit_FK) + 1);//NUMM+=1
                    TDocRes.Status = "0";
                    TDocRes.Year = DateTime.Today.Year;
                    TDocRes.Mon = DateTime.Today.Month;
                    TDocRes.OADOCNOInit_FK = formT.OADOC_NOInit_FK;
                    _ITDOCNOInitResBll.SaveOrUpdate(TDocRes);
                    entity.OADOC_NOInitResOID = TDocRes.DOCNOInitResOID.ToString();


                    // An empty Word content row is created only for new send files; SaveDoc later
                    // fills its bytes, and CheckContent reports Code "1" while Content is still
                    // null.
                    TDOC_Content TDoc = new TDOC_Content();
                    TDoc.OADOC_ContentOID = Guid.NewGuid();
                    TDoc.OADOC_ContentName = "SendContent";
                    TDoc.ContentType = "WORD";
                    TDoc.BusinessOID = entity.OADOC_SendFileOID;
                    // BusinessOID together with this table name tie the content row to the send
                    // file; the lookups below search by BusinessOID alone.
                    TDoc.BusinessTableName = "OADOC_Sendfile";
                    TDoc.IDN = CurrentLoginUser.IDN;
                    TDoc.TDOC_FileTemplet_Flag = false;
                    TDoc.TDOC_FileTemplet_ActiveFlag = true;
                    TDoc.Sys_Creater = CurrentLoginUser.TUserOID;
                    TDoc.Sys_CreateTime = DateTime.Now;
                    _ITDOC_ContentBll.Save(TDoc);

                }
                // From here both paths copy the form's fields onto the entity; fields not listed,
                // such as StartFlowFlag and the creation stamps, keep their stored or newly set
                // values.
                entity.DocType = formT.DocType;
                entity.SendType = formT.SendType;
                entity.Title = formT.Title;
                // Year always takes the server's current year, not the posted value.
                entity.Year = DateTime.Now.Year.ToString();
                entity.SerialNum = formT.SerialNum;
                entity.DocNO = formT.DocNO;
                entity.Sendto = formT.Sendto;
                entity.Copyto = formT.Copyto;
                entity.KeyWords = formT.KeyWords;
                entity.UrgentLev = formT.UrgentLev;
                entity.SecretLev = formT.SecretLev;
                entity.PrintNum = formT.PrintNum;
                // DraftMan and IDN come from the logged-in user, not from the form.
                entity.DraftMan = CurrentLoginUser.UserName;
                entity.DraftDept = formT.DraftDept;
                entity.IDN = CurrentLoginUser.IDN;
                entity.SYS_DIVISION = formT.SYS_DIVISION;
                entity.SYS_ORG = formT.SYS_ORG;
                entity.SigDT = formT.SigDT;
                entity.Signature = formT.Signature;
                entity.SignatureOID = formT.SignatureOID;
                entity.IsIssued = formT.IsIssued;
                entity.AttachName = formT.AttachName;
                entity.Memo = formT.Memo;
                entity.InstanceID = formT.InstanceID;
                entity.Status = formT.Status;
                entity.OADOC_NOInit_FK = formT.OADOC_NOInit_FK;
                entity.Contentype = formT.Contentype;
                entity.CheckPersonOID = formT.CheckPersonOID;
                entity.CheckPerson = formT.CheckPerson;
                entity.ReCheckPersonOID = formT.ReCheckPersonOID;
                entity.ReCheckPerson = formT.ReCheckPerson;
                entity.FileCharger = formT.FileCharger;
                entity.GeneralChecker = formT.GeneralChecker;
                entity.CopySend = formT.CopySend;

                // A single SaveOrUpdate covers both paths, since the entity is either loaded or
                // freshly built with its new id.
                _IOADOC_SendFileBll.SaveOrUpdate(entity);

                JsonMessage _jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strMessage };
                return Content(_jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                // The exception text is appended to the failure message sent to the client, with
                // Code "-1" and Success false.
                JsonMessage _jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(_jsonMessage.ToString());
            }
        }

        //审批结束后回退到拟稿人
        public ActionResult SubmitFormForCheck(string EntityId, OADOC_SendFile formT, string WorkItemId, string tempFileStr)
        {
            // Builds a blank entity and returns a success JsonMessage; none of the parameters is
            // read, and nothing is loaded or saved.
            try
            {

                OADOC_SendFile entity = new OADOC_SendFile();
                // The message depends only on whether EntityId equals "".
                string strMessage = EntityId == "" ? "新增成功。" : "编辑成功。";


                JsonMessage _jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strMessage };
                return Content(_jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage _jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(_jsonMessage.ToString());
            }

        }
        /// <summary>
        /// Deletes the comma-separated ids in KeyValues and reports success with Code "1".
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                // isSuccess stays true, so the delete loop below always runs.
                bool isSuccess = true;
                string strMessage = "删除失败。";
                // A null KeyValues throws on Split and ends in the catch with Code "-1".
                string[] idArr = KeyValues.Split(',');

                foreach (string id in idArr)
                {
                    // Each pass sets the same message, and the delete branch below replaces it.
                    strMessage = "有被引用的地方，不能删除。";
                }

                if (isSuccess)
                {
                    foreach (string id in idArr)
                    {
                        // Ids are parsed and deleted one by one, so a malformed id throws after
                        // earlier ids are already deleted, and the catch reports failure.
                        _IOADOC_SendFileBll.Delete(Guid.Parse(id));
                    }
                    strMessage = "删除成功。";
                }

                JsonMessage _jsonMessage = new JsonMessage { Success = true, Code = "1", Message = strMessage };

                return Content(_jsonMessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage _jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(_jsonMessage.ToString());
            }
        }
        #endregion


        #region  附件
        /// <summary>
        /// 附件上传
        /// </summary>
        /// <param name="FolderId">文件夹号</param>
        /// <param name="Filedata">上传的文件</param>
        /// <returns></returns>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            // Saves an uploaded file under the site's Upload folder and returns JSON that
            // describes it.
            try
            {
                // Every upload waits one second on the request thread before any check is made.
                Thread.Sleep(1000);//延迟1秒钟
                var ErrorInfo = "";
                // A missing file, an empty file name or a zero-length body gets a 404 instead of a
                // JSON error.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound();
                }
                else
                {
                    string uid = CommonHelper.GetGuid;
                    long size = Filedata.ContentLength;
                    string ex = Path.GetExtension(Filedata.FileName);//获取文件后缀名
                    // An extension that CommonHelper.IsServerScript flags also gets a 404, and the
                    // file is not written.
                    if (CommonHelper.IsServerScript(ex)) return HttpNotFound();
                    string date = DateTime.Now.ToString("yyyyMMdd");//年月日为文件夹名
                    string userid = "userid";//userid
                    // The path is ~/Upload/File/userid/yyyyMMdd/<guid><ext>, with the literal
                    // folder "userid"; an upload of a.pdf on the first of the month is stored
                    // under that day's folder as <guid>.pdf.
                    string fileNameS = String.Format("~/Upload/File/{0}/{1}/{2}{3}", userid, date, uid, ex);
                    string filepath = Server.MapPath(fileNameS);
                    string dir = Path.GetDirectoryName(filepath);
                    // CreateDirectory does nothing if the folder already exists, so it can run on
                    // every upload.
                    Directory.CreateDirectory(dir);//如果文件夹不存在则自动生成文件夹
                    //如果文件不存在则保存
                    if (!System.IO.File.Exists(filepath))
                    {
                        Filedata.SaveAs(filepath);//本地保存
                    }
                    // Filepath keeps the app-relative "~/" form, not the mapped disk path, and
                    // Contid equals the GUID in the file name.
                    var file = new { Contid = uid, Groupid = FolderId, FileName = Filedata.FileName, Filepath = fileNameS, Thumpath = "", filesize = size.ToString(), ext = ex, UserFlag = "", InstanceID = "", WorkItemID = "" };//写入数据库
                    var totaldata = new { ErrorInfo = ErrorInfo, file = file };
                    return Content(JsonHelper.ToJson(totaldata));
                }
            }
            catch (Exception ex)
            {
                // Errors come back as the bare exception message, not as JSON.
                return Content(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 公文流程中获取拟文单位，并系统分配文号
        /// </summary>
        /// <returns></returns>
        public ActionResult ListforDocGetOrg()
        {
            // A fresh JqGridParam is passed only to satisfy the by-ref signature; its paging
            // results are not used.
            JqGridParam jq = new JqGridParam();
            //通过当前用户查询所属机构
            IList<TOrgUserMap> map = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jq, CurrentLoginUser.TUserOID.ToString());
            //通过机构ＩＤ查询机构所有的文号
            List<TDOCNOInit> ListInit = new List<TDOCNOInit>();
            // Number templates are gathered from every organization the current user belongs to; a
            // template returned for two organizations appears twice.
            foreach (TOrgUserMap MapList in map)
            {
                // TOrganizeOID is turned into a string and parsed back into a Guid before the
                // lookup.
                List<TDOCNOInit> initList = _ITDOCNOInitBll.GetDocListByOrgAndUserId(Guid.Parse(MapList.TOrganize_Fk.TOrganizeOID.ToString())).ToList();
                ListInit.AddRange(initList);
            }

            // Each template is sent as its id and Title, with Title exposed as Orgname.
            var data = ListInit.Select(entity => new { DOCNOInitOID = entity.DOCNOInitOID, Orgname = entity.Title });
            return Content(JsonHelper.ToJson(data));
        }
        

        /// <summary>
        /// 公文流程中根据文号生成具体文号界面
        /// </summary>
        /// <returns></returns>
        public ActionResult GetDocInfo(string SendfileOid,string NOInit)
        {
            // Only "" is caught here; a null NOInit falls to Guid.Parse below and throws.
            if(NOInit=="")
            {
                JsonMessage _msg=new JsonMessage();
                _msg.Success = false;
                _msg.Code = "-1";
                _msg.Message = "必须选择相关文号";
                return Content(_msg.ToString());
            }
            else
            {
                TDOCNOInit DocInit = _ITDOCNOInitBll.FindEntityByGet(Guid.Parse(NOInit));
                // This previews the number from the current maximum NUMM rather than maximum plus
                // one, and a maximum of 0 is shown as 1.
                int NUM = _ITDOCNOInitResBll.GetMaxNUMM(Guid.Parse(NOInit));
                if (NUM == 0)
                {
                    NUM = 1;
                }
                // The template's Prefix has #YEAR#, #MONTH# and #NUMBER# replaced; the month is
                // not zero-padded, so March gives "3", and a maximum of 5 turns #NUMBER# into "5".
                string message = DocInit.Prefix.ToString().Replace("#YEAR#", DateTime.Now.Year.ToString()).Replace("#MONTH#", DateTime.Now.Month.ToString()).Replace("#NUMBER#", NUM.ToString());
                JsonMessage _jsonMessage = new JsonMessage();
                _jsonMessage.Success = true;
                _jsonMessage.Code = "1";
                _jsonMessage.Message = message;
                return Content(_jsonMessage.ToString());
            }
        }

        /// <summary>
        /// Returns the view for the document detail page.
        /// </summary>
        public ActionResult DocDetail()
        {
            return View();
        }

        /// <summary>
        /// Stores the posted Word file as the body of the send file's content row.
        /// </summary>
        [HttpPost]
        public ActionResult SaveDoc(string SendfileOID)
        {
            // The upload must arrive in the form field "EDITFILE"; a missing field leaves file
            // null and the next line throws.
            HttpPostedFileBase file = Request.Files["EDITFILE"];
            Stream st = file.InputStream;
            BinaryReader br = new BinaryReader(st);
            // The whole stream is read into memory at once, and the length is cast to int.
            byte[] data = br.ReadBytes((int)st.Length);
            IList<TDOC_Content> Content = _ITDOC_ContentBll.GetEntityByBusinessOID(Guid.Parse(SendfileOID));
            TDOC_Content Content1 = new TDOC_Content();
            // The first content row for this send file is used; if none exists, indexing throws
            // and the action fails.
            Content1 = Content[0];
            Content1.Content = data;
            // Save is called on the row that was loaded, so its Content bytes are replaced.
            _ITDOC_ContentBll.Save(Content1);
            // Success is returned as the JSON literal true, not as a JsonMessage.
            return this.Content(JsonHelper.ToJson(true));
        }
        /// <summary>
        /// Tells the editor whether to open a new or an existing document: Code "1" means the
        /// content row has no bytes yet, "2" means it has bytes, and "-1" means no row exists.
        /// </summary>
        public ActionResult CheckContent(string SendfileOID)
        {
            IList<TDOC_Content> Content = _ITDOC_ContentBll.GetEntityByBusinessOID(Guid.Parse(SendfileOID));
            TDOC_Content Content1 = new TDOC_Content();
            if (Content.Count > 0)
            {
                // Only the first content row is checked when more than one shares the BusinessOID.
                Content1 = Content.First();
                if (Content1.Content == null)
                {
                    JsonMessage _jsonMessage = new JsonMessage { Success = true, Code = "1", Message = "成功了，新建" };
                    return this.Content(_jsonMessage.ToString());

                }
                else
                {
                    JsonMessage _jsonMessage = new JsonMessage { Success = true, Code = "2", Message = "成功了，编辑" };
                    return this.Content(_jsonMessage.ToString());

                }
            }
            else
            {
                JsonMessage _jsonMessage = new JsonMessage { Success = false, Code = "-1", Message = "失败了，数据库中没有对应的数据" };
                return this.Content(_jsonMessage.ToString());
            }
        }
        /// <summary>
        /// Streams the stored bytes of the first content row as a download.
        /// </summary>
        public ActionResult OpenContent(string SendfileOID)
        {
            IList<TDOC_Content> Content = _ITDOC_ContentBll.GetEntityByBusinessOID(Guid.Parse(SendfileOID));
            TDOC_Content Content1 = new TDOC_Content();
            if (Content.Count > 0)
            {
                Content1 = Content[0];
            }
            // The file always goes out as "tempfile.docx" with the application/msword type,
            // whatever was uploaded.
            return File(Content1.Content, "application/msword", "tempfile.docx");
        }

    }
}
