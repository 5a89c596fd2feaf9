/*
 * Serves the pages and JSON endpoints for outgoing documents (发文): it loads one record for the
 * edit form, saves new or edited records, deletes them, lists them for grids and dropdowns, stores
 * and serves the Word body, and builds approval-sheet data from workflow opinions. Stored data is
 * read and written through the Bll properties declared here plus _ITUserBll, which comes from the
 * base controller. A record links to its body through TDOC_Content.BusinessOID, and to document
 * numbering through OADOC_NOInit_FK and OADOC_NOInitResOID, all set by SubmitForm. SubmitForm's
 * create path must run before SaveDoc, CheckContent, OpenContent, IsTempContent and
 * DownLoadContent, because each of them reads the content row that path creates. IsTempContent
 * reports success only after SaveDoc has cleared IsTemp, and SendFileWorkFlowEnd sets the
 * IsFlowEnd flag that GetSendfilesForHome filters on.
 */
using ZalraRen;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web;
using System.Net.Http;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// 发文管理控制器类
    /// </summary>
    public class OADOC_SendFileController : PublicController
    {
        /// <summary>
        /// Store for the outgoing-document records themselves. Every load, save, delete and list
        /// query in this controller goes through it. The property is public and settable, so it is
        /// assigned from outside the controller rather than constructed here.
        /// </summary>
        public IOADOC_SendFileBll _IOADOC_SendFileBll { get; set; }
        public ITEntityTypeBll _ITEntityTypeBll { get; set; }
        //附件
        public ITAppendixFileBll _ITAppendixFileBll { get; set; }
        //工作流接口
        public IWorkFlow _IWorkFlow { get; set; }
        //业务表―用户
        public ITOrgUserMapBll _ITOrgUserMapBll { get; set; }
        //公司架构模块
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        //文号设置的接口
        public ITDOCNOInitBll _ITDOCNOInitBll { get; set; }
        //文号管理的接口
        public ITDOCNOInitResBll _ITDOCNOInitResBll { get; set; }
        //公文管理的接口
        public ITDOC_ContentBll _ITDOC_ContentBll { get; set; }

        /// <summary>
        /// Maps a record id (as a string) to workflow data held in DataSet rows. GetEntityIdAndType
        /// reads the Entity, EntityType and ProcessInst columns from it, and SetApprovalForm reads
        /// FlowInstanceId.
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }
        /// <summary>
        /// Holds per-step workflow opinions. SetApprovalForm filters them by process instance id
        /// and sorts them into approval-sheet slots by ActDefId.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }
        /// <summary>
        /// Turns a stored code into its display name within a named dictionary. For example,
        /// DocType's code is looked up under "OADOC_SendfileDocType", and urgency under
        /// "OADOC_RecFileUrgentLev".
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }


        #region 视图功能
        /// <summary>
        /// 详细页
        /// </summary>
        /// <returns></returns>
        public ActionResult DocDetail()
        {
            // These view actions pass no model, so each one renders the view that matches the
            // action name with no data attached.
            return View();
        }

        /// <summary>
        /// 发文呈批单页面
        /// </summary>
        /// <returns></returns>
        public ActionResult ApprovalForm(){
            return View();
        }

        /// <summary>
        /// 我的发文列表页面
        /// </summary>
        /// <returns></returns>
        public ActionResult MySendFiles() {
            return View();
        }

        /// <summary>
        /// 流程办结情况统计
        /// </summary>
        /// <returns></returns>
        public ActionResult SummaryFlowinfo(){
            return View();
        }

        /// <summary>
        /// 所有发文页面,局领导，档案管理员，系统管理员用
        /// </summary>
        /// <returns></returns>
        public ActionResult AllSendFiles() {
            // Same pattern as the other view actions: no data or access check is applied here
            // before the view is returned.
            return View();
        }

        /// <summary>
        /// 相关于我的单据，既是我发起，我处理，我知会的,我查看过的单据
        /// </summary>
        /// <returns></returns>
        public ActionResult AllSendFilesRelativeMe() {
            return View();
        }
        #endregion

        #region 获取数据

        /// <summary>
        /// 获取实体Json显示表单
        /// </summary>
        /// <param name="KeyValue">实体主键Id</param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Starts from a blank entity, so an empty or null KeyValue yields a form filled with
            // the defaults chosen below. The else branch produces the same blank state again.
            OADOC_SendFile OADOC_SendFileEntity = new OADOC_SendFile();
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws on a value that is not a GUID. There is no try block in this
                // action, so that exception leaves the action unhandled instead of returning a
                // JSON error.
                OADOC_SendFileEntity = _IOADOC_SendFileBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                OADOC_SendFileEntity = new OADOC_SendFile();
            }
            // Resolves the creator's user name for display. It is empty when Sys_Creater is null
            // or Guid.Empty, so a new form shows no creator.
            var operateUser =
              OADOC_SendFileEntity.Sys_Creater!=null && OADOC_SendFileEntity.Sys_Creater != Guid.Empty
              ? _ITUserBll.FindEntityByGet(OADOC_SendFileEntity.Sys_Creater).UserName: "";
            #region 分段拆分表达式
            //拆分线1
            var dto = OADOC_SendFileEntity;
            // A blank form gets a fresh GUID so the client has an id to show. SubmitForm's create
            // path generates its own new GUID, so this value is not the one that ends up stored
            // for a new record.
            var OADOC_SendFileOID = OADOC_SendFileEntity.OADOC_SendFileOID == Guid.Empty ? Guid.NewGuid() : OADOC_SendFileEntity.OADOC_SendFileOID;
            // Text fields are mapped from null to "" throughout, so the JSON carries empty strings
            // instead of nulls.
            var Title = OADOC_SendFileEntity.Title == null ? "" : OADOC_SendFileEntity.Title;
            // Each coded field is sent twice: the raw code under the underscore-prefixed name and
            // the dictionary display name under the plain name. For example, a DocType code c
            // appears as _DocType = c and as DocType = the name found for c under
            // "OADOC_SendfileDocType".
            var _DocType = OADOC_SendFileEntity.DocType == null ? "" : OADOC_SendFileEntity.DocType;
            var DocType = !string.IsNullOrEmpty(OADOC_SendFileEntity.DocType) ? _ITDicCfgBll.getDicNamebyCode("OADOC_SendfileDocType", OADOC_SendFileEntity.DocType) : "";
            var _SendType = OADOC_SendFileEntity.SendType == null ? "" : OADOC_SendFileEntity.SendType;
            var SendType = !string.IsNullOrEmpty(OADOC_SendFileEntity.SendType) ? _ITDicCfgBll.getDicNamebyCode("OADOC_SendfileGWZL", OADOC_SendFileEntity.SendType) : "";
            var Year = OADOC_SendFileEntity.Year == null ? "" : OADOC_SendFileEntity.Year;
            // Numeric fields that are null default to 0. PrintNum below follows the same rule.
            var SerialNum = OADOC_SendFileEntity.SerialNum == null ? 0 : OADOC_SendFileEntity.SerialNum;
            var DocNO = OADOC_SendFileEntity.DocNO == null ? "" : OADOC_SendFileEntity.DocNO;
            var Sendto = OADOC_SendFileEntity.Sendto == null ? "" : OADOC_SendFileEntity.Sendto;
            var Copyto = OADOC_SendFileEntity.Copyto == null ? "" : OADOC_SendFileEntity.Copyto;
            var KeyWords = OADOC_SendFileEntity.KeyWords == null ? "" : OADOC_SendFileEntity.KeyWords;
            var _UrgentLev = OADOC_SendFileEntity.UrgentLev == null ? "" : OADOC_SendFileEntity.UrgentLev;
            var UrgentLev = !string.IsNullOrEmpty(OADOC_SendFileEntity.UrgentLev) ? _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", OADOC_SendFileEntity.UrgentLev) : "";
            var _SecretLev = OADOC_SendFileEntity.SecretLev == null ? "" : OADOC_SendFileEntity.SecretLev;
            var SecretLev = !string.IsNullOrEmpty(OADOC_SendFileEntity.SecretLev) ? _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", OADOC_SendFileEntity.SecretLev) : "";
            var PrintNum = OADOC_SendFileEntity.PrintNum == null ? 0 : OADOC_SendFileEntity.PrintNum;
           
           

            //拆分线2
            var DraftMan = OADOC_SendFileEntity.DraftMan == null ? "" : OADOC_SendFileEntity.DraftMan;
            var DraftDept = OADOC_SendFileEntity.DraftDept == null ? "" : OADOC_SendFileEntity.DraftDept;
            var DraftDeptName = OADOC_SendFileEntity.DraftDeptName == null ? "" : OADOC_SendFileEntity.DraftDeptName;
            var DraftManPhone = OADOC_SendFileEntity.DraftManPhone == null ? "" : OADOC_SendFileEntity.DraftManPhone;
            var DraftManLeaderPhone = OADOC_SendFileEntity.DraftManLeaderPhone == null ? "" : OADOC_SendFileEntity.DraftManLeaderPhone;
            // When the record has no IDN, the current login user's IDN is used, so a blank form
            // carries the caller's value.
            var IDN = OADOC_SendFileEntity.IDN == null ? CurrentLoginUser.IDN : OADOC_SendFileEntity.IDN;
            var SYS_DIVISION = OADOC_SendFileEntity.SYS_DIVISION == null ? Guid.Empty : OADOC_SendFileEntity.SYS_DIVISION;
            var SYS_ORG = OADOC_SendFileEntity.SYS_ORG == null ? Guid.Empty : OADOC_SendFileEntity.SYS_ORG;
            // Present dates are formatted with the invariant pattern "yyyy-MM-dd HH:mm:ss". A
            // missing date becomes DateTime.Now.ToString(), which uses the server's current
            // culture format instead of that pattern.
            var SigDT = OADOC_SendFileEntity.SigDT.HasValue ? OADOC_SendFileEntity.SigDT.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString();
            var Signature = OADOC_SendFileEntity.Signature == null ? "" : OADOC_SendFileEntity.Signature;
            var SignatureOID = OADOC_SendFileEntity.SignatureOID == null ? Guid.Empty : OADOC_SendFileEntity.SignatureOID;
            // Missing booleans default to true here. IsTemp, IsChecked, IsValid, DelFlag and
            // IsFlowEnd further down follow the same rule, so a blank form reports all of them as
            // true.
            var IsIssued = OADOC_SendFileEntity.IsIssued == null ? true : OADOC_SendFileEntity.IsIssued;
            var AttachName = OADOC_SendFileEntity.AttachName == null ? "" : OADOC_SendFileEntity.AttachName;

            //拆分线3
            var Memo = OADOC_SendFileEntity.Memo == null ? "" : OADOC_SendFileEntity.Memo;
            // StartFlowFlag shows true when null. SubmitForm's create path stores false, so only
            // records saved by other means would display this default.
            var StartFlowFlag = OADOC_SendFileEntity.StartFlowFlag == null ? true : OADOC_SendFileEntity.StartFlowFlag;
            var InstanceID = OADOC_SendFileEntity.InstanceID == null ? Guid.Empty : OADOC_SendFileEntity.InstanceID;
            var Status = OADOC_SendFileEntity.Status == null ? "" : OADOC_SendFileEntity.Status;
            var OADOC_NOInit_FK = OADOC_SendFileEntity.OADOC_NOInit_FK == null ? Guid.Empty : OADOC_SendFileEntity.OADOC_NOInit_FK;
            var Contentype = OADOC_SendFileEntity.Contentype == null ? "" : OADOC_SendFileEntity.Contentype;
            var CheckPersonOID = OADOC_SendFileEntity.CheckPersonOID == null ? "" : OADOC_SendFileEntity.CheckPersonOID;
            var CheckPerson = OADOC_SendFileEntity.CheckPerson == null ? "" : OADOC_SendFileEntity.CheckPerson;
            var ReCheckPersonOID = OADOC_SendFileEntity.ReCheckPersonOID == null ? "" : OADOC_SendFileEntity.ReCheckPersonOID;
            var ReCheckPerson = OADOC_SendFileEntity.ReCheckPerson == null ? "" : OADOC_SendFileEntity.ReCheckPerson;
            var FileCharger = OADOC_SendFileEntity.FileCharger == null ? "" : OADOC_SendFileEntity.FileCharger;
            var GeneralChecker = OADOC_SendFileEntity.GeneralChecker == null ? "" : OADOC_SendFileEntity.GeneralChecker;
            var OADOC_NOInitResOID = OADOC_SendFileEntity.OADOC_NOInitResOID == null ? "" : OADOC_SendFileEntity.OADOC_NOInitResOID;
            var CopySend = OADOC_SendFileEntity.CopySend == null ? "" : OADOC_SendFileEntity.CopySend;
            
            //拆分线4
            var CreateTime = OADOC_SendFileEntity.CreateTime.HasValue ? OADOC_SendFileEntity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString();
            var CreateUserId = OADOC_SendFileEntity.CreateUserId == null ? Guid.Empty : OADOC_SendFileEntity.CreateUserId;
            var EditDate = OADOC_SendFileEntity.EditDate.HasValue ? OADOC_SendFileEntity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString();
            var EditUserId = OADOC_SendFileEntity.EditUserId == null ? Guid.Empty : OADOC_SendFileEntity.EditUserId;
            var IsTemp = OADOC_SendFileEntity.IsTemp == null ? true : OADOC_SendFileEntity.IsTemp;
            var IsChecked = OADOC_SendFileEntity.IsChecked == null ? true : OADOC_SendFileEntity.IsChecked;
            var IsValid = OADOC_SendFileEntity.IsValid == null ? true : OADOC_SendFileEntity.IsValid;
            var DelFlag = OADOC_SendFileEntity.DelFlag == null ? true : OADOC_SendFileEntity.DelFlag;
            var IsFlowEnd = OADOC_SendFileEntity.IsFlowEnd == null ? true : OADOC_SendFileEntity.IsFlowEnd;
            var Sys_CreateTime = OADOC_SendFileEntity.Sys_CreateTime.HasValue ? OADOC_SendFileEntity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString();
            var Sys_Creater = OADOC_SendFileEntity.Sys_Creater == null ? Guid.Empty : OADOC_SendFileEntity.Sys_Creater;
            #endregion
            // An anonymous object whose property names become the JSON keys. Renaming a local
            // variable above therefore changes the key the client receives.
            var Sheets = new
            {
                operateUser,
                OADOC_SendFileOID,
                Title,
                _DocType,
                DocType,
                _SendType,
                SendType,
                Year,
                SerialNum,
                DocNO,
                Sendto,
                Copyto,
                KeyWords,
                _UrgentLev,
                UrgentLev,
                _SecretLev,
                SecretLev,
                PrintNum,
                DraftMan,
                DraftDept,
                DraftDeptName,
                DraftManPhone,
                DraftManLeaderPhone,
                IDN,
                SYS_DIVISION,
                SYS_ORG,
                SigDT,
                Signature,
                SignatureOID,
                IsIssued,
                AttachName,
                Memo,
                StartFlowFlag,
                InstanceID,
                Status,
                OADOC_NOInit_FK,
                Contentype,
                CheckPersonOID,
                CheckPerson,
                ReCheckPersonOID,
                ReCheckPerson,
                FileCharger,
                GeneralChecker,
                OADOC_NOInitResOID,
                CopySend,

                CreateTime,
                CreateUserId,
                EditDate,
                EditUserId,
                IsTemp,
                IsChecked,
                IsValid,
                DelFlag,
                IsFlowEnd,
                Sys_CreateTime,
                Sys_Creater
            };
            // The JSON is returned as plain string content through Content, not through a
            // JsonResult.
            string strJson = JsonHelper.ToJson(Sheets);
            return Content(strJson);
        }

        //做页面跳转的时候需要获取从业务模块传过来的发文id和关联文档
        public ActionResult GetEntityIdAndType(string SendfileOid){
            // Expects a DataSet and reads only the first row of its first table. When the id
            // matches nothing, Rows[0] throws and the exception is not caught here.
            var pro= _ITEntityWorkItemBll.GetFlowEntityIdAndTypeByObjInstance(SendfileOid);
            // Every column is converted with ToString, so a DBNull value arrives at the client as
            // an empty string.
            var pro1 = new {
                Entity=pro.Tables[0].Rows[0]["Entity"].ToString(),
                EntityType = pro.Tables[0].Rows[0]["EntityType"].ToString(),
                ProcessInst = pro.Tables[0].Rows[0]["ProcessInst"].ToString()
            };
            return Content(JsonHelper.ToJson(pro1));
        }

        #endregion

        #region 提交数据

        /// <summary>
        /// 系统功能_界面功能_保存表单(新增修改)
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OADOC_SendFile formT)
        {
            // Any exception in the body, including a Guid.Parse failure, is turned into JSON with
            // Success false, Code "-1" and the exception message after "操作失败：".
            try
            {
                OADOC_SendFile OADOC_SendFileEntity = new OADOC_SendFile();
                string OperateType = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Edit path: the stored record is loaded and stamped with the edit time and
                    // editor, and the posted values are copied onto it further down.
                    OADOC_SendFileEntity = _IOADOC_SendFileBll.LoadFromId(Guid.Parse(KeyValue));
                    OADOC_SendFileEntity.EditDate = DateTime.Now;
                    OADOC_SendFileEntity.EditUserId = CurrentUserId;
                    // A new number reservation is made only when the numbering setting
                    // (OADOC_NOInit_FK) has changed. Posting the same setting again keeps the
                    // record's existing OADOC_NOInitResOID.
                    if (OADOC_SendFileEntity.OADOC_NOInit_FK == formT.OADOC_NOInit_FK)
                    {
                        OADOC_SendFileEntity.OADOC_NOInitResOID = OADOC_SendFileEntity.OADOC_NOInitResOID;
                    }
                    else
                    {
                        // Reserves the next number under the chosen setting. NUMM is the current
                        // highest NUMM plus one, so if the highest is 7 the new row gets 8. The
                        // row also records Status "0" and today's year and month.
                        TDOCNOInitRes tDOCNOInitRes = new TDOCNOInitRes();
                        //系统id
                        tDOCNOInitRes.DOCNOInitResOID = Guid.NewGuid();
                        //编号
                        tDOCNOInitRes.NUMM = _ITDOCNOInitResBll.GetMaxNUMM(formT.OADOC_NOInit_FK) + 1;
                        //"0"表示未使用，"1"表示使用
                        tDOCNOInitRes.Status = "0";
                        //年份
                        tDOCNOInitRes.Year = DateTime.Today.Year;
                        //月份
                        tDOCNOInitRes.Mon = DateTime.Today.Month;
                        //外键设置id
                        tDOCNOInitRes.OADOCNOInit_FK = formT.OADOC_NOInit_FK;
                        //保存
                        _ITDOCNOInitResBll.SaveOrUpdate(tDOCNOInitRes);
                        //系统id
                        OADOC_SendFileEntity.OADOC_NOInitResOID = tDOCNOInitRes.DOCNOInitResOID.ToString();

                        TDOCNOInit cacheObj = _ITDOCNOInitBll.FindEntityByGet(Guid.Parse(formT.OADOC_NOInit_FK.ToString()));
                        cacheObj.CurrentNum = _ITDOCNOInitResBll.GetMaxNUMM(formT.OADOC_NOInit_FK) + 1;
                    }
                }
                else
                {
                    // Create path: a fresh id, the creator and creation stamps, and StartFlowFlag
                    // and IsFlowEnd both false. These are the only places those fields are set on
                    // creation, because the copy block below never touches them.
                    OADOC_SendFileEntity.OADOC_SendFileOID = Guid.NewGuid();
                    OADOC_SendFileEntity.Sys_CreateTime = DateTime.Now;
                    OADOC_SendFileEntity.Sys_Creater = CurrentUserId;
                    OADOC_SendFileEntity.CreateTime = DateTime.Now;
                    OADOC_SendFileEntity.CreateUserId = CurrentUserId;
                    OADOC_SendFileEntity.StartFlowFlag = false;
                    OADOC_SendFileEntity.IsFlowEnd = false;

                    // The same number reservation as in the edit path: highest NUMM for the posted
                    // setting plus one, saved before its id is written onto the record.
                    TDOCNOInitRes tDOCNOInitRes = new TDOCNOInitRes();
                    //系统id
                    tDOCNOInitRes.DOCNOInitResOID = Guid.NewGuid();
                    //编号
                    tDOCNOInitRes.NUMM = _ITDOCNOInitResBll.GetMaxNUMM(formT.OADOC_NOInit_FK) + 1;
                    //"0"表示未使用，"1"表示使用
                    tDOCNOInitRes.Status = "0";
                    //年份
                    tDOCNOInitRes.Year = DateTime.Today.Year;
                    //月份
                    tDOCNOInitRes.Mon = DateTime.Today.Month;
                    //外键设置id
                    tDOCNOInitRes.OADOCNOInit_FK = formT.OADOC_NOInit_FK;
                    //保存
                    _ITDOCNOInitResBll.SaveOrUpdate(tDOCNOInitRes);
                    //系统id
                    OADOC_SendFileEntity.OADOC_NOInitResOID = tDOCNOInitRes.DOCNOInitResOID.ToString();

                    TDOCNOInit cacheObj = _ITDOCNOInitBll.FindEntityByGet(Guid.Parse(formT.OADOC_NOInit_FK.ToString()));
                    cacheObj.CurrentNum = _ITDOCNOInitResBll.GetMaxNUMM(formT.OADOC_NOInit_FK) + 1;

                    // Every new record gets one body row, linked by BusinessOID with
                    // BusinessTableName "OADOC_Sendfile", ContentType "WORD", IsTemp true and no
                    // bytes. While Content is null, CheckContent reports code "1"; while IsTemp is
                    // true, IsTempContent returns "-2".
                    TDOC_Content tDOC_Content = new TDOC_Content();
                    tDOC_Content.OADOC_ContentOID = Guid.NewGuid();
                    tDOC_Content.OADOC_ContentName = "SendContent";
                    tDOC_Content.ContentType = "WORD";
                    tDOC_Content.BusinessOID = OADOC_SendFileEntity.OADOC_SendFileOID;
                    tDOC_Content.BusinessTableName = "OADOC_Sendfile";
                    tDOC_Content.IDN = CurrentLoginUser.IDN;
                    tDOC_Content.TDOC_FileTemplet_Flag = false;
                    tDOC_Content.TDOC_FileTemplet_ActiveFlag = true;
                    tDOC_Content.Sys_Creater = CurrentLoginUser.TUserOID;
                    tDOC_Content.Sys_CreateTime = DateTime.Now;
                    tDOC_Content.IsTemp = true;

                    // The body row is saved before the record's own SaveOrUpdate further down.
                    _ITDOC_ContentBll.Save(tDOC_Content);
                }
                // Copies the posted fields onto the loaded or new entity. Fields not listed, such
                // as creator, StartFlowFlag and IsFlowEnd, keep their stored values when editing.
                OADOC_SendFileEntity.DocType = formT.DocType;
                OADOC_SendFileEntity.SendType = formT.SendType;

                OADOC_SendFileEntity.Title = formT.Title;
                // Year is set from the server clock on every save, not taken from the form, so
                // editing a record in a later year changes its Year.
                OADOC_SendFileEntity.Year = DateTime.Now.Year.ToString();
                OADOC_SendFileEntity.SerialNum = formT.SerialNum;
                OADOC_SendFileEntity.DocNO = formT.DocNO;
                OADOC_SendFileEntity.Sendto = formT.Sendto;
                OADOC_SendFileEntity.Copyto = formT.Copyto;
                OADOC_SendFileEntity.KeyWords = formT.KeyWords;
                OADOC_SendFileEntity.UrgentLev = formT.UrgentLev;
                OADOC_SendFileEntity.SecretLev = formT.SecretLev;
                OADOC_SendFileEntity.PrintNum = formT.PrintNum;

                // DraftMan is always the saving user's name, so an edit by another user replaces
                // the drafter's name.
                OADOC_SendFileEntity.DraftMan = CurrentLoginUser.UserName;
                OADOC_SendFileEntity.DraftDept = formT.DraftDept;
                //根据ID反查公司名
                OADOC_SendFileEntity.DraftDeptName = _ITOrganizeBll.FindEntityByGet(Guid.Parse(formT.DraftDept)).OrgName;

                OADOC_SendFileEntity.DraftManPhone = formT.DraftManPhone;
                OADOC_SendFileEntity.DraftManLeaderPhone = formT.DraftManLeaderPhone;

                // IDN is taken from the login user, which overwrites the stored value on edit.
                OADOC_SendFileEntity.IDN = CurrentLoginUser.IDN;
                OADOC_SendFileEntity.SYS_DIVISION = formT.SYS_DIVISION;
                OADOC_SendFileEntity.SYS_ORG = formT.SYS_ORG;
                OADOC_SendFileEntity.SigDT = formT.SigDT;
                OADOC_SendFileEntity.Signature = formT.Signature;
                OADOC_SendFileEntity.SignatureOID = formT.SignatureOID;
                OADOC_SendFileEntity.IsIssued = formT.IsIssued;
                OADOC_SendFileEntity.AttachName = formT.AttachName;

                OADOC_SendFileEntity.Memo = formT.Memo;
                OADOC_SendFileEntity.InstanceID = formT.InstanceID;
                OADOC_SendFileEntity.Status = formT.Status;
                OADOC_SendFileEntity.OADOC_NOInit_FK = formT.OADOC_NOInit_FK;//必须分开操作如果把外键的引用直接赋给我创建的对象会报错
                OADOC_SendFileEntity.Contentype = formT.Contentype;
                OADOC_SendFileEntity.CheckPersonOID = formT.CheckPersonOID;
                OADOC_SendFileEntity.CheckPerson = formT.CheckPerson;
                OADOC_SendFileEntity.ReCheckPersonOID = formT.ReCheckPersonOID;
                OADOC_SendFileEntity.ReCheckPerson = formT.ReCheckPerson;
                OADOC_SendFileEntity.FileCharger = formT.FileCharger;
                OADOC_SendFileEntity.GeneralChecker = formT.GeneralChecker;
                OADOC_SendFileEntity.CopySend = formT.CopySend;
                // A single call stores both new and edited records.
                _IOADOC_SendFileBll.SaveOrUpdate(OADOC_SendFileEntity);
                var jsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = OperateType,
                };
                // The response body is the JsonMessage's ToString text.
                return Content(jsonData.ToString());

            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message,
                };
                return Content(jsonData.ToString());
            }
        }

        /// <summary>
        /// 系统功能_界面功能_删除表单
        /// </summary>
        /// <param name="KeyValues">主键</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool status = true;
                string OperateType = "删除失败。";
                // KeyValues is a comma-separated list of ids. A null value makes Split throw,
                // which the catch block reports as a failure.
                string[] values = KeyValues.Split(',');
                foreach (var item in values)
                {
                    OperateType = "有被引用的地方，不能删除。";
                }
                if (status == true)
                {
                    // Deletes the ids one at a time in list order. If a later id fails to parse,
                    // the earlier deletions have already run and the response still reports
                    // failure.
                    foreach (var item in values)
                    {
                        _IOADOC_SendFileBll.Delete(Guid.Parse(item));
                    }
                    OperateType = "删除成功。";
                }
                var jsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = OperateType,
                };
                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message,
                };
                return Content(jsonData.ToString());
            }
        }

        #endregion

        #region 分页数据列表
        /// <summary>
        /// 相关于我的单据，既是我发起，我处理，我知会的,我查看过的单据
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">查询参数实体</param>
        /// <returns></returns>
        public ActionResult ListRelativeSelfJsonForGrid(JqGridParam jqgridparam, string keywords)
        {
            // Starts a timer whose elapsed time is returned as costtime.
            var watch = CommonHelper.TimerStart();
            // jqgridparam is passed by ref so the query can set total, page and records, which the
            // JSON below reads back. The filter uses the current user's id, a fixed id string and
            // the keywords.
            IList<OADOC_SendFile> Entities = _IOADOC_SendFileBll.FindListRelativeMySelf(ref jqgridparam, CurrentUserId.ToString(), "afefe460-d1d7-47b0-bb32-d28edaff881b", keywords);
            var jsonData = new
            {

                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in Entities
                        select new
                        {
                            #region 分段拆分表达式
                            #region 分段1
                            // Each row triggers a user lookup for its creator and a dictionary
                            // lookup for each non-empty coded field, so a page of n rows makes up
                            // to 5n extra calls. Empty codes map to "".
                            operateUser = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            OADOC_SendFileOID = entity.OADOC_SendFileOID,
                            Title = entity.Title,
                            DocType = !string.IsNullOrEmpty(entity.DocType) ? _ITDicCfgBll.getDicNamebyCode("OADOC_SendfileDocType", entity.DocType) : "",
                            SendType = !string.IsNullOrEmpty(entity.SendType) ? _ITDicCfgBll.getDicNamebyCode("OADOC_SendfileGWZL", entity.SendType) : "",
                            Year = entity.Year,
                            SerialNum = entity.SerialNum,
                            DocNO = entity.DocNO,
                            Sendto = entity.Sendto,
                            Copyto = entity.Copyto,
                            KeyWords = entity.KeyWords,
                            UrgentLev = !string.IsNullOrEmpty(entity.UrgentLev) ? _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", entity.UrgentLev) : "",
                            SecretLev = !string.IsNullOrEmpty(entity.SecretLev) ? _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", entity.SecretLev) : "",
                            PrintNum = entity.PrintNum,

                            #endregion

                            #region 分段2
                            DraftMan = entity.DraftMan,
                            DraftDept = entity.DraftDept,

                            IDN = entity.IDN,
                            SYS_DIVISION = entity.SYS_DIVISION,
                            SYS_ORG = entity.SYS_ORG,
                            SigDT = entity.SigDT.HasValue ? entity.SigDT.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Signature = entity.Signature,
                            SignatureOID = entity.SignatureOID,
                            IsIssued = entity.IsIssued,
                            AttachName = entity.AttachName,
                            #endregion

                            #region 分段3
                            Memo = entity.Memo,
                            StartFlowFlag = entity.StartFlowFlag,
                            InstanceID = entity.InstanceID,
                            Status = entity.Status,
                            OADOC_NOInit_FK = entity.OADOC_NOInit_FK,
                            Contentype = entity.Contentype,
                            CheckPersonOID = entity.CheckPersonOID,
                            CheckPerson = entity.CheckPerson,
                            ReCheckPersonOID = entity.ReCheckPersonOID,
                            ReCheckPerson = entity.ReCheckPerson,
                            FileCharger = entity.FileCharger,
                            GeneralChecker = entity.GeneralChecker,
                            OADOC_NOInitResOID = entity.OADOC_NOInitResOID,
                            CopySend = entity.CopySend,
                            #endregion

                            #region 分段4
                            CreateTime = entity.CreateTime.HasValue ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            CreateUserId = entity.CreateUserId,
                            EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Sys_Creater = entity.Sys_Creater,
                            #endregion
                            #endregion
                        }).ToArray()

            };
            // The rows array is built by ToArray before serialization, so every lookup above runs
            // inside this request.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 根据关联键加载数据列表
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">查询参数实体</param>
        /// <param name="oADOC_SendFileOID">Key的字符串形式</param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string oADOC_SendFileOID)
        {
            var watch = CommonHelper.TimerStart();
            // Rows from this list carry raw codes for DocType, SendType, UrgentLev and SecretLev,
            // not dictionary names.
            IList<OADOC_SendFile> Entities = _IOADOC_SendFileBll.FindListByForeignKeys(ref jqgridparam, keywords);

            var jsonData = new
            {

                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in Entities
                        select new
                        {
                            #region 分段拆分表达式
                            #region 分段1
                            // Resolves the creator's name per row; rows whose creator is
                            // Guid.Empty show "".
                            operateUser = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            OADOC_SendFileOID = entity.OADOC_SendFileOID,
                            Title = entity.Title,
                            DocType = entity.DocType,
                            SendType = entity.SendType,
                            Year = entity.Year,
                            SerialNum = entity.SerialNum,
                            DocNO = entity.DocNO,
                            Sendto = entity.Sendto,
                            Copyto = entity.Copyto,
                            KeyWords = entity.KeyWords,
                            UrgentLev = entity.UrgentLev,
                            SecretLev = entity.SecretLev,
                            PrintNum = entity.PrintNum,

                            #endregion

                            #region 分段2
                            DraftMan = entity.DraftMan,
                            DraftDept = entity.DraftDept,

                            IDN = entity.IDN,
                            SYS_DIVISION = entity.SYS_DIVISION,
                            SYS_ORG = entity.SYS_ORG,
                            SigDT = entity.SigDT.HasValue ? entity.SigDT.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Signature = entity.Signature,
                            SignatureOID = entity.SignatureOID,
                            IsIssued = entity.IsIssued,
                            AttachName = entity.AttachName,
                            #endregion

                            #region 分段3
                            Memo = entity.Memo,
                            StartFlowFlag = entity.StartFlowFlag,
                            InstanceID = entity.InstanceID,
                            Status = entity.Status,
                            OADOC_NOInit_FK = entity.OADOC_NOInit_FK,
                            Contentype = entity.Contentype,
                            CheckPersonOID = entity.CheckPersonOID,
                            CheckPerson = entity.CheckPerson,
                            ReCheckPersonOID = entity.ReCheckPersonOID,
                            ReCheckPerson = entity.ReCheckPerson,
                            FileCharger = entity.FileCharger,
                            GeneralChecker = entity.GeneralChecker,
                            OADOC_NOInitResOID = entity.OADOC_NOInitResOID,
                            CopySend = entity.CopySend,
                            #endregion

                            #region 分段4
                            CreateTime = entity.CreateTime.HasValue ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            CreateUserId = entity.CreateUserId,
                            EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Sys_Creater = entity.Sys_Creater,
                            #endregion
                            #endregion
                        }).ToArray()

            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 加载未启动的数据列表(如发文自己的个人草稿箱)
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="oADOC_SendFileOID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string oADOC_SendFileOID)
        {
            // Lists records from the Bll's unstarted-records query, filtered by keywords, with
            // paging totals written back into jqgridparam.
            var watch = CommonHelper.TimerStart();
            //调用DAL
            IList<OADOC_SendFile> Entities = _IOADOC_SendFileBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in Entities
                        select new
                        {
                            #region 分段拆分表达式
                            #region 分段1
                            // In this list only urgency and secrecy are mapped to display names;
                            // DocType and SendType stay as raw codes.
                            operateUser = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            OADOC_SendFileOID = entity.OADOC_SendFileOID,
                            Title = entity.Title,
                            DocType = entity.DocType,
                            SendType = entity.SendType,
                            Year = entity.Year,
                            SerialNum = entity.SerialNum,
                            DocNO = entity.DocNO,
                            Sendto = entity.Sendto,
                            Copyto = entity.Copyto,
                            KeyWords = entity.KeyWords,
                            UrgentLev = !string.IsNullOrEmpty(entity.UrgentLev) ? _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", entity.UrgentLev) : "",
                            SecretLev = !string.IsNullOrEmpty(entity.SecretLev) ? _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", entity.SecretLev) : "",
                            PrintNum = entity.PrintNum,

                            #endregion

                            #region 分段2
                            DraftMan = entity.DraftMan,
                            DraftDept = entity.DraftDept,

                            IDN = entity.IDN,
                            SYS_DIVISION = entity.SYS_DIVISION,
                            SYS_ORG = entity.SYS_ORG,
                            SigDT = entity.SigDT.HasValue ? entity.SigDT.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Signature = entity.Signature,
                            SignatureOID = entity.SignatureOID,
                            IsIssued = entity.IsIssued,
                            AttachName = entity.AttachName,
                            #endregion

                            #region 分段3
                            Memo = entity.Memo,
                            StartFlowFlag = entity.StartFlowFlag,
                            InstanceID = entity.InstanceID,
                            Status = entity.Status,
                            OADOC_NOInit_FK = entity.OADOC_NOInit_FK,
                            Contentype = entity.Contentype,
                            CheckPersonOID = entity.CheckPersonOID,
                            CheckPerson = entity.CheckPerson,
                            ReCheckPersonOID = entity.ReCheckPersonOID,
                            ReCheckPerson = entity.ReCheckPerson,
                            FileCharger = entity.FileCharger,
                            GeneralChecker = entity.GeneralChecker,
                            OADOC_NOInitResOID = entity.OADOC_NOInitResOID,
                            CopySend = entity.CopySend,
                            #endregion

                            #region 分段4
                            CreateTime = entity.CreateTime.HasValue ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            CreateUserId = entity.CreateUserId,
                            EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Sys_Creater = entity.Sys_Creater,
                            #endregion
                            #endregion
                        }).ToArray()

            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 获取发文的个人草稿箱(个人发文)
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="oADOC_SendFileOID"></param>
        /// <returns></returns>
        public ActionResult GetMySendFilesJsonForGrid(JqGridParam jqgridparam, string keywords, string oADOC_SendFileOID) {
            var watch = CommonHelper.TimerStart();
            // The three arrays form conditions by index: i = 0 gives Sys_Creater = current user
            // id, and i = 1 gives Title like keywords. Their lengths and order must stay aligned.
            string[] _filterField = { "Sys_Creater", "Title" };
            string[] _filtervalue = { CurrentLoginUser.TUserOID.ToString(), keywords };
            string[] _compareOpera = { "=", "like" };
            IList<OADOC_SendFile> Entities = _IOADOC_SendFileBll.FindListByPropertyHql(
                ref jqgridparam,
                _filterField,
                _filtervalue,
                _compareOpera);
           
            var jsonData = new
            {

                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = (from entity in Entities
                        select new
                        {
                            #region 分段拆分表达式
                            #region 分段1
                            // Same row shape as ListSelfJsonForGrid: urgency and secrecy are
                            // mapped to names, and the other codes are left raw.
                            operateUser = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                            OADOC_SendFileOID = entity.OADOC_SendFileOID,
                            Title = entity.Title,
                            DocType = entity.DocType,
                            SendType = entity.SendType,
                            Year = entity.Year,
                            SerialNum = entity.SerialNum,
                            DocNO = entity.DocNO,
                            Sendto = entity.Sendto,
                            Copyto = entity.Copyto,
                            KeyWords = entity.KeyWords,
                            UrgentLev = !string.IsNullOrEmpty(entity.UrgentLev) ? _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", entity.UrgentLev) : "",
                            SecretLev = !string.IsNullOrEmpty(entity.SecretLev) ? _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", entity.SecretLev) : "",
                            PrintNum = entity.PrintNum,

                            #endregion

                            #region 分段2
                            DraftMan = entity.DraftMan,
                            DraftDept = entity.DraftDept,
                            IDN = entity.IDN,
                            SYS_DIVISION = entity.SYS_DIVISION,
                            SYS_ORG = entity.SYS_ORG,
                            SigDT = entity.SigDT.HasValue ? entity.SigDT.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Signature = entity.Signature,
                            SignatureOID = entity.SignatureOID,
                            IsIssued = entity.IsIssued,
                            AttachName = entity.AttachName,
                            #endregion

                            #region 分段3
                            Memo = entity.Memo,
                            StartFlowFlag = entity.StartFlowFlag,
                            InstanceID = entity.InstanceID,
                            Status = entity.Status,
                            OADOC_NOInit_FK = entity.OADOC_NOInit_FK,
                            Contentype = entity.Contentype,
                            CheckPersonOID = entity.CheckPersonOID,
                            CheckPerson = entity.CheckPerson,
                            ReCheckPersonOID = entity.ReCheckPersonOID,
                            ReCheckPerson = entity.ReCheckPerson,
                            FileCharger = entity.FileCharger,
                            GeneralChecker = entity.GeneralChecker,
                            OADOC_NOInitResOID = entity.OADOC_NOInitResOID,
                            CopySend = entity.CopySend,
                            #endregion

                            #region 分段4
                            CreateTime = entity.CreateTime.HasValue ? entity.CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            CreateUserId = entity.CreateUserId,
                            EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            EditUserId = entity.EditUserId,
                            IsTemp = entity.IsTemp,
                            IsChecked = entity.IsChecked,
                            IsValid = entity.IsValid,
                            DelFlag = entity.DelFlag,
                            IsFlowEnd = entity.IsFlowEnd,
                            Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : "",
                            Sys_Creater = entity.Sys_Creater,
                            #endregion
                            #endregion
                        }).ToArray()

            };
            return Content(JsonHelper.ToJson(jsonData));
            
        }
        
        /// <summary>
        /// 列表数据下拉
        /// </summary>
        /// <param name="jqgridparam">jqgrid参数</param>
        /// <param name="keywords">查询参数实体</param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OADOC_SendFileOID)
        {
            //调用DAL
            IList<OADOC_SendFile> Entities = new List<OADOC_SendFile>();
            // With an id given, the list is looked up by that id. Otherwise it comes from the same
            // foreign-key query the grid uses, with keywords as the filter.
            if (OADOC_SendFileOID != null && OADOC_SendFileOID != "")
                Entities = _IOADOC_SendFileBll.FindListById(OADOC_SendFileOID);
            else
                Entities = _IOADOC_SendFileBll.FindListByForeignKeys(ref jqgridparam,  keywords);

            // Each item exposes the id and title twice, as id/text and as value/label. The query
            // is deferred and runs when ToJson enumerates it.
            var jsonData = (from entity in Entities
                            select new
                            {
                                #region 分段拆分表达式
                                id = entity.OADOC_SendFileOID,
                                text = entity.Title,
                                value = entity.OADOC_SendFileOID,
                                label = entity.Title,

                                #endregion
                            });
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 查找个人拥有相关权限的文号设置
        /// </summary>
        /// <returns></returns>
        public ActionResult ListforDocGetOrg(){
            // A fresh JqGridParam is needed only as the ref argument; its paging values are not
            // read afterwards.
            JqGridParam jqgridpa = new JqGridParam();
            //根据userId拿到自己拥有的文号
            IList<TOrgUserMap> comList = _ITOrgUserMapBll.FindListByFKTUser_FkKeys(ref jqgridpa,CurrentLoginUser.TUserOID.ToString());

            //结果集
            List<TDOCNOInit> result = new List<TDOCNOInit>();
            // Collects numbering settings from every organisation the user is mapped to. An
            // organisation reached through two mappings contributes its settings twice, because
            // the results are not deduplicated.
            foreach (TOrgUserMap item in comList){
                // The organisation id is turned into a string and parsed back into a Guid before
                // the lookup.
                List<TDOCNOInit> dicList = _ITDOCNOInitBll.GetDocListByOrgAndUserId(Guid.Parse(item.TOrganize_Fk.TOrganizeOID.ToString())).ToList();
                result.AddRange(dicList);
            }


            // Each setting becomes an id/text pair of DOCNOInitOID and Title.
            var jsonData = (from entity in result
                            select new
                            {
                                #region 分段拆分表达式
                                id = entity.DOCNOInitOID,
                                text = entity.Title,
                                #endregion

                            });

            
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// 获取预览文号
        /// </summary>
        /// <param name="SendfileOid"></param>
        /// <param name="NOInit"></param>
        /// <returns></returns>
        public ActionResult GetDocInfo(string SendfileOid,string NOInit) {
            // Only an exact empty string gets the "must choose" reply. A null NOInit goes on to
            // Guid.Parse, which throws.
            if(NOInit == "")
            {
                var jsonDataHis = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "必须选择相关文号",
                };
                return Content(jsonDataHis.ToString());
            }
            else
            {
                TDOCNOInit docNOInit =_ITDOCNOInitBll.FindEntityByGet(Guid.Parse(NOInit));
                // The preview uses the current highest NUMM, with 0 raised to 1. After SubmitForm
                // has reserved max+1 for a record, the highest NUMM is that record's own number.
                int num = _ITDOCNOInitResBll.GetMaxNUMM(Guid.Parse(NOInit));
                if(num == 0)
                {
                    num = 1;
                }
                // Placeholders are replaced in order with unpadded values. For example, a Prefix
                // of "A-#MONTH#-#NUMBER#" in March with a highest NUMM of 5 gives "A-3-5".
                string result =  docNOInit.Prefix.ToString().Replace("#YEAR#", DateTime.Now.Year.ToString()).Replace("#MONTH#", DateTime.Now.Month.ToString()).Replace("#NUMBER#", num.ToString());
                var jsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = result,
                };
                return Content(jsonData.ToString());
            }

        }
        #endregion

        #region 保存编辑部分
        /// <summary>
        /// 保存发文正文
        /// </summary>
        /// <param name="SendfileOID">发文主键</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SaveDoc(string SendfileOID){
            // Reads the posted file field named "EDITFILE".
            var pFile = this.Request.Files["EDITFILE"];
            Stream ts = pFile.InputStream;
            BinaryReader br = new BinaryReader(ts);
            // Reads the whole upload into memory in one call. The length is cast to int, so the
            // bytes read are bounded by the stream's reported length.
            byte[] fileData = br.ReadBytes((int)ts.Length);
            //替换内容
            IList<TDOC_Content> CommonDocEntities = _ITDOC_ContentBll.GetEntityByBusinessOID(Guid.Parse(SendfileOID));
            //一对多-替换新的
            TDOC_Content content = new TDOC_Content();
            // Only the first body row for the record is replaced. With no row, this index throws.
            content = CommonDocEntities[0];
            content.Content = fileData;
            // Clearing IsTemp is what lets IsTempContent report success afterwards.
            content.IsTemp = false;
            _ITDOC_ContentBll.Save(content);

            // Returns JSON true once the save call has returned.
            return Content(JsonHelper.ToJson(true));
        }
        #endregion

        #region 编辑部分
        /// <summary>
        /// 打开正文判断是否是新建还是编辑
        /// </summary>
        /// <param name="SendfileOID"></param>
        /// <returns></returns>
        public ActionResult CheckContent(string SendfileOID) {
            IList<TDOC_Content> docEntities = _ITDOC_ContentBll.GetEntityByBusinessOID(Guid.Parse(SendfileOID));
            TDOC_Content o = new TDOC_Content();
            // Codes tell the caller which state the body is in: "1" for a row with no bytes yet,
            // "2" for a row with bytes, and "-1" with Success false when no row exists.
            if (docEntities.Count > 0){
                o = docEntities.First();
                if(o.Content == null){
                    var jsonDataHis = new JsonMessage
                    {
                        Success = true,
                        Code = "1",
                       
                        Message = "成功了，新建",
                    };
                    return Content(jsonDataHis.ToString());
                }
                else{
                    var jsonDataHis = new JsonMessage
                    {
                        Success = true,
                        Code = "2",
                        Message = "成功了，编辑",
                    };
                    return Content(jsonDataHis.ToString());
                }
            }
            else{
                var jsonDataHis = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "失败了，数据库中没有对应的数据",
                };
                return Content(jsonDataHis.ToString());
            }
        }

        /// <summary>
        /// 打开正文
        /// </summary>
        /// <param name="SendfileOID"></param>
        /// <returns></returns>
        public ActionResult OpenContent(string SendfileOID) {
            // Loads the body rows linked to this record through BusinessOID.
            IList<TDOC_Content> docEntities = _ITDOC_ContentBll.GetEntityByBusinessOID(Guid.Parse(SendfileOID));
            TDOC_Content o = new TDOC_Content();
            if (docEntities.Count > 0){
                o = docEntities[0];
            }
            // Serves the first row's bytes with the application/msword type under the fixed name
            // "tempfile.docx". With no row, o stays a fresh object whose Content is passed as is.
            return File(o.Content, "application/msword", "tempfile.docx");
        }

        /// <summary>
        /// 判断发文正文是否为编辑完语法，否则不允许启动工作流
        /// </summary>
        /// <param name="SendfileOID"></param>
        /// <returns></returns>
        public ActionResult IsTempContent(string SendfileOID) {
            // Looks up the body row through a property query on BusinessOID, matching the same
            // link the other body actions use.
            string[] _filterField = { "BusinessOID" };
            string[] _filtervalue = { SendfileOID };
            string[] _compareOpera = { "=" };
            JqGridParam jqgridpa = new JqGridParam();
            IList<TDOC_Content> docEntities = _ITDOC_ContentBll.FindListByPropertyHql( ref jqgridpa,_filterField,_filtervalue,_compareOpera);
            TDOC_Content o = docEntities.FirstOrDefault();
            // IsTemp true gives success false with code "-2" and a prompt to edit the body before
            // starting the flow. The keys here are lower-case, from an anonymous object.
            if (bool.Parse(o.IsTemp.ToString())){
                return Content(JsonHelper.ToJson(new { success = false, code = "-2", message = "请编辑正文后启动流程！" }));
            }else{
                return Content(JsonHelper.ToJson(new { success = true, code = "1", message = "成功了" }));
            }
        }

        /// <summary>
        /// 获取发文基本信息自动填充正文模板
        /// </summary>
        /// <returns></returns>
        public ActionResult GetAutoFillTemp(string SendfileOid) {
            // Loads the record whose values are mapped into the body template's fill fields.
            OADOC_SendFile entity = _IOADOC_SendFileBll.FindEntityByGet(Guid.Parse(SendfileOid));
            // The keys are the template's fill-field codes. wh is always empty, and the three date
            // fields all take Sys_CreateTime formatted as "yyyy年M月d日", so month and day are not
            // zero-padded.
            var result = new {
                 nbh= entity.DocNO,
                 wh= "",
                 WZ= entity.Title,
                 CJRQ =entity.Sys_CreateTime.DateFormat("yyyy年M月d日"),
                 ZSBM=entity.Sendto,
                 CSBM= entity.Copyto,
                 FJWCRQ = entity.Sys_CreateTime.DateFormat("yyyy年M月d日"),
                 YDWCR = entity.Sys_CreateTime.DateFormat("yyyy年M月d日")
            };
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// Builds the approval-sheet JSON. The record supplies the header fields, and the workflow
        /// opinions of the record's process instance supply the step signatures, sorted by
        /// ActDefId.
        /// </summary>
        public ActionResult SetApprovalForm(string SendFileOid){
            OADOC_SendFile entity = _IOADOC_SendFileBll.FindEntityByGet(Guid.Parse(SendFileOid));

            // The process instance id comes from the first row of the first table. When the record
            // has no workflow rows, Rows[0] throws.
            string processInstId = _ITEntityWorkItemBll.GetProcessInstByObjInstance(SendFileOid).Tables[0].Rows[0]["FlowInstanceId"].ToString();
            // A single condition, proceIntId equal to the process instance id, selects every
            // opinion of that process.
            string[] _filterField = { "proceIntId" };
            string[] _filtervalue = { processInstId};
            string[] _compareOpera = { "=" };
            JqGridParam jqgridpa = new JqGridParam();
            IList<TEntityWorkItemOpinion> entities = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridpa, _filterField, _filtervalue, _compareOpera);

            ApprovalFormInfo result = new ApprovalFormInfo();
            string AdministrationIssue = "";
            string AdministrationDomainName = "";
            string AdministrationIssueTime = "";
            // Each opinion fills the slot for its step. A repeated step overwrites the earlier
            // value, so the order of the query results decides which one wins. Act3 is the
            // exception: it appends, and steps not listed are ignored.
            foreach (var item in entities){
                switch(item.ActDefId) {
                    case "OA_SendFile_Proc1_Act1":
                        result.DraftManLeader = item.DomainName.ToString();
                        break;
                    case "OA_SendFile_Proc1_Act2":
                        result.AdministrationIssue = item.DomainName.ToString();
                        break;
                    case "OA_SendFile_Proc1_Act3":
                        // WillSign collects the DomainName of every Act3 opinion, in query order.
                        result.WillSign.Add(item.DomainName.ToString());
                        break;
                    case "OA_SendFile_Proc1_Act4":
                        result.LeaderSign = item.OpePersonName.ToString();
                        result.LeaderIssue = item.Opinion.ToString();
                        result.LeaderDomainName = item.DomainName.ToString();
                        result.LeaderSignTime = item.CreateTime.ToString();
                        break;
                    // Act10 values go into locals rather than into result. They are sent below as
                    // AdministrationIssue, while Act2's DomainName goes out as
                    // AdministrationIssuea.
                    case "OA_SendFile_Proc1_Act10":
                        AdministrationIssue = item.Opinion.ToString();
                        AdministrationDomainName = item.DomainName.ToString();
                        AdministrationIssueTime = item.CreateTime.ToString();
                        break;
                    case "OA_SendFile_Proc1_Act5":
                        result.ChairSign = item.OpePersonName.ToString();
                        result.ChairDomainName = item.DomainName.ToString();
                        result.ChairIssue = item.Opinion.ToString();
                        result.ChairSignTime = item.CreateTime.ToString();
                        break;
                    case "OA_SendFile_Proc1_Act7":
                        result.PrintPeople = item.OpePersonName;
                        break;
                    case "OA_SendFile_Proc1_Act8":
                        result.CheckDocPeople = item.OpePersonName;
                        break;
                }
            }
            // DocYear is the two-digit year of CreateTime.
            result.DocYear = entity.CreateTime.DateFormat("yy");
            result.DocNum = entity.DocNO;
            // Codes are passed to the dictionary lookup without the empty check that EntityJson
            // applies first.
            result.SecretLev = _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", entity.SecretLev);
            result.UrgentLev = _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", entity.UrgentLev);
            result.SendFileCompany = entity.DraftDeptName;

            result.DraftMan = entity.DraftMan;
            result.DraftManPhone = entity.DraftManPhone;
            result.DraftManLeaderPhone = entity.DraftManLeaderPhone;
            result.Sendto = entity.Sendto;
            // The sheet's CopySend slot is filled from the record's Copyto field.
            result.CopySend = entity.Copyto;
            result.KeyWords = entity.KeyWords;
            result.SendFileTitle = entity.Title;
            result.PrintNum = entity.PrintNum.ToString();
            result.DraftDeptName = entity.DraftDeptName;
            // Copies result into an anonymous object so the JSON keys match the sheet fields,
            // adding the three Act10 values.
            var resultL = new
            {
                ChairSign = result.ChairSign,
                ChairDomainName = result.ChairDomainName,
                ChairSignTime = result.ChairSignTime,
                ChairIssue = result.ChairIssue,
                LeaderSign = result.LeaderSign,
                LeaderSignTime = result.LeaderSignTime,
                LeaderIssue = result.LeaderIssue,
                LeaderDomainName = result.LeaderDomainName,
                AdministrationIssue = AdministrationIssue,
                AdministrationDomainName = AdministrationDomainName,
                AdministrationIssueTime = AdministrationIssueTime,
                DocYear = result.DocYear,
                DocNum = result.DocNum,
                SecretLev = result.SecretLev,
                UrgentLev = result.UrgentLev,
                AdministrationIssuea = result.AdministrationIssue,
                SendFileCompany = result.SendFileCompany,
                DraftDeptName=result.DraftDeptName,
                DraftMan = result.DraftMan,
                DraftManPhone = result.DraftManPhone,
                DraftManLeader = result.DraftManLeader,
                DraftManLeaderPhone = result.DraftManLeaderPhone,
                Sendto = result.Sendto,
                CopySend = result.CopySend,
                KeyWords = result.KeyWords,
                SendFileTitle = result.SendFileTitle,
                PrintNum = result.PrintNum,
                WillSign = result.WillSign,
                PrintPeople = result.PrintPeople,
                CheckDocPeople = result.CheckDocPeople
            };
            return Content(JsonHelper.ToJson(resultL));
        }


        /// <summary>
        /// 获取首页最新发文
        /// </summary>
        /// <returns></returns>
        public ActionResult GetSendfilesForHome() {
             // Filters on IsFlowEnd = "True" and sorts newest first by Sys_CreateTime, then keeps
             // the first seven. The result is the seven most recently created records whose flow
             // has ended.
             string[] _filterField = { "IsFlowEnd" };
             string[] _filtervalue = { "True"};
             string[] _compareOpera = { "=" };
            string _orderType = "Sys_CreateTime desc";
            var pro = _IOADOC_SendFileBll.FindListByPropertyHql(_filterField,_filtervalue,_compareOpera,_orderType);
            var pro1 = pro.Take(7);
            var pro2 =pro1.ToList();
            // Sends only the id, title and creation time of each record.
            var result = pro2.Select(i=>new {
                SendfileId= i.OADOC_SendFileOID,
                SendFileTitle =i.Title,
                SendTime=i.Sys_CreateTime
            });
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 将列表里的发文状态改成工作流走完的状态
        /// </summary>
        /// <param name="SendFileOid"></param>
        /// <returns></returns>
        public ActionResult SendFileWorkFlowEnd(string SendFileOid) {
            OADOC_SendFile entity = _IOADOC_SendFileBll.FindEntityByGet(Guid.Parse(SendFileOid));
            // Only IsFlowEnd changes. Setting it is what makes the record eligible for
            // GetSendfilesForHome.
            entity.IsFlowEnd = true;
            _IOADOC_SendFileBll.SaveOrUpdate(entity);
            var result = new JsonMessage {
                Success =true,
                Code ="1",
                Message = "成功了"
            };
            // This reply is serialized with JsonHelper.ToJson rather than with
            // JsonMessage.ToString as most other replies are.
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 下载附件
        /// </summary>
        /// <param name="SendfileOid"></param>
        /// <returns></returns>
        public ActionResult DownLoadContent(string SendfileOid) {
            OADOC_SendFile entitys = _IOADOC_SendFileBll.FindEntityByGet(Guid.Parse(SendfileOid));
            // Takes the first body row for the record.
            TDOC_Content entity = _ITDOC_ContentBll.GetEntityByBusinessOID(Guid.Parse(SendfileOid)).FirstOrDefault();
            // The download name is the record's title plus ".docx". A null title yields just
            // ".docx".
            return File(entity.Content, "application/octet-stream",entitys.Title+".docx");
        }

        /// <summary>
        /// 压力测试
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public ActionResult StressTest(string title)
        {
            try
            {
                // Saves a minimal record with only an id, a title and StartFlowFlag false. No
                // number reservation or body row is created, unlike SubmitForm. Any exception
                // returns JSON false.
                OADOC_SendFile OADOC_SendFileEntity = new OADOC_SendFile();
                OADOC_SendFileEntity.OADOC_SendFileOID = Guid.NewGuid();
                OADOC_SendFileEntity.Title = title;
                OADOC_SendFileEntity.StartFlowFlag= false;
                _IOADOC_SendFileBll.SaveOrUpdate(OADOC_SendFileEntity);
                var result = new
                {
                    id = OADOC_SendFileEntity.OADOC_SendFileOID,
                    name = OADOC_SendFileEntity.Title
                };
                return Content(JsonHelper.ToJson(result));
            }
            catch(Exception)
            {
                return Content(JsonHelper.ToJson(false));
            }
        }
        #endregion

    }
}
