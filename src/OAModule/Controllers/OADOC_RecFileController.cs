/*
 * Serves the MVC actions behind the incoming-document (收文) screens: paged JSON grids, a dropdown
 * source, single-record JSON for the edit, view and print forms, and save, sign, delete and
 * field-existence checks. Each read action queries a business-layer service, flattens every entity
 * into an anonymous object (dictionary codes turned into names, nullable dates into strings, user
 * ids into user names) and returns it as JSON text through Content. Grid actions pass the
 * JqGridParam by ref and read total, page and records back from it afterwards, so the query call
 * must come before the result object is built. The form actions share one key: EntityJson hands a
 * new record a fresh Guid, attachments are looked up under that key, and SubmitForm refuses to
 * save until an attachment exists for it and then saves under the same Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ZalraRen.Service;
using ZalraRen.Data;
using ZalraRen.Utility;
using Common;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// The current user's id (CurrentUserId), login data (CurrentLoginUser) and the user service
    /// _ITUserBll are not declared in this class and are reached through PublicController.
    /// </summary>
    public class OADOC_RecFileController : PublicController
    {
        /// <summary>
        /// Main service for the document entity: list queries, loading by id, save, delete, the
        /// FindMax serial default and the field-existence checks all go through it. None of the
        /// service properties below is assigned in this class; they have public setters and must be
        /// set before an action runs.
        /// </summary>
        public IOADOC_RecFileBll _IOADOC_RecFileBll { get; set; }

        /// <summary>
        /// Turns stored dictionary codes into display names; the first argument picks the
        /// dictionary group, for example "OADOC_RecFileSecretLev" for the secret-level code.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }

        /// <summary>
        /// Used only by SubmitForm, to add a sender-unit row when a new OrgFrom value is saved.
        /// </summary>
        public IOARecUnitBll _IOARecUnitBll { get; set; }

        /// <summary>
        /// Attachment lookups keyed by the document id: the attachment check in SubmitForm and
        /// IsHasFile, and the first-file path in the form JSON.
        /// </summary>
        public ITAppendixFileBll _ITAppendixFileBll { get; set; }

        /// <summary>
        /// Used only by EntityJsonForPrint, to find the workflow instance that belongs to a
        /// document.
        /// </summary>
        public ITEntityWorkItemBll _ITEntityWorkItemBll { get; set; }

        /// <summary>
        /// Supplies the per-step approval opinions that EntityJsonForPrint places into the print
        /// layout.
        /// </summary>
        public ITEntityWorkItemOpinionBll _ITEntityWorkItemOpinionBll { get; set; }

        #region 正常具体查询业务逻辑方法
        /// <summary>
        /// 列表
        /// </summary>
        /// <returns>返回分页列表</returns>
        public ActionResult ListJsonForGrid(Utility.JqGridParam jqgridparam, string keywords, string oADOC_RecFileOID)
        {
            // The stopwatch begins before the query so that costtime in the reply covers the
            // database call and the row mapping.
            var watch = CommonHelper.TimerStart();

            //根据起草流程标志查询
            string[] _filterAttribute = { OADOC_RecFile.PropertyNameStartFlowFlag, OADOC_RecFile.PropertyNameTitle };
            // The three filter arrays line up by position, so this query asks for StartFlowFlag =
            // "1" and Title like keywords; adding a condition means adding one entry to each array
            // at the same index.
            string[] _filterValue = { "1", keywords };
            // The spaces around like are part of the operator string that is handed on unchanged
            // to the HQL query.
            string[] _filerOp = { "=", " like " };
            // jqgridparam goes by ref because the paging totals read back into the result object
            // are filled in by this call.
            IList<OADOC_RecFile> data = _IOADOC_RecFileBll.FindListByPropertyHql(ref jqgridparam, _filterAttribute, _filterValue, _filerOp);

            // Each row costs up to four extra lookups: one user load for the creator name and one
            // dictionary lookup each for RecType, SecretLev and UrgentLev. A default Guid creator
            // or a null or empty code gives "" without any lookup. Dates in this grid are
            // day-only, "yyyy-MM-dd".
            var JsonData = data.Select(entity =>
                new
                {
                    Sys_Creater_Name = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    OADOC_RecFileOID = entity.OADOC_RecFileOID,
                    Title = entity.Title,
                    RecType = string.IsNullOrEmpty(entity.RecType) ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileRecType", entity.RecType),
                    SerialNum = entity.SerialNum,
                    SecretLev = string.IsNullOrEmpty(entity.SecretLev) ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", entity.SecretLev),
                    UrgentLev = string.IsNullOrEmpty(entity.UrgentLev) ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", entity.UrgentLev),
                    OunterNO = entity.OunterNO,
                    OrgFrom = entity.OrgFrom,
                    KeyWords = entity.KeyWords,
                    SigDT = !entity.SigDT.HasValue ? "" : ((DateTime)entity.SigDT).ToString("yyyy-MM-dd"),
                    Signature = entity.Signature,
                    SignatureOID = entity.SignatureOID,
                    AttachName = entity.AttachName,
                    Memo = entity.Memo,
                    StartFlowFlag = entity.StartFlowFlag,
                    InstanceID = entity.InstanceID,
                    Status = entity.Status,
                    ReceiveDT = !entity.ReceiveDT.HasValue ? "" : ((DateTime)entity.ReceiveDT).ToString("yyyy-MM-dd"),
                    RecvNum = entity.RecvNum,
                    Sys_Creater = entity.Sys_Creater,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd"),
                    IDN = entity.IDN,
                    Contentype = entity.Contentype,
                    RecFileSerialNo = entity.RecFileSerialNo,
                    RecFileDealPerson = entity.RecFileDealPerson,
                    OADOC_RecFile_Flag = entity.OADOC_RecFile_Flag,
                    OADOC_RecFile_ActiveFlag = entity.OADOC_RecFile_ActiveFlag,
                    Sys_EditDate = !entity.Sys_EditDate.HasValue ? "" : ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd"),
                    Sys_EditUserId = entity.Sys_EditUserId,
                    IsFlowEnd = entity.IsFlowEnd,
                    Year = entity.Year,
                    SenderName = entity.SenderName
                });


            // The shape total, page, records, rows is the one the jqGrid client reads; costtime is
            // an extra field carrying the elapsed time of this action.
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData
            };

            // The rows projection is lazy, so the per-row user and dictionary lookups actually run
            // here while the serializer walks the sequence.
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 查询关联自己的OA收文
        /// </summary>
        /// <returns>返回分页列表</returns>
        public ActionResult ListRelativeSelfJsonForGrid(Utility.JqGridParam jqgridparam, string keywords)
        {
            // Same timing, paging and reply shape as ListJsonForGrid, but the rows come from a
            // service query built around the current user.
            var watch = CommonHelper.TimerStart();
            // This fixed id is passed unchanged as the second key to FindListRelativeMySelf; its
            // meaning is set by that service, not here.
            string doid = "3a2a82d6-9e13-4348-b1ec-1b9f5b101129";
            // The current user id is sent as a string, together with the keyword filter and the
            // paging parameters that are filled in by ref.
            var data = _IOADOC_RecFileBll.FindListRelativeMySelf(ref jqgridparam,CurrentUserId.ToString(), doid, keywords);

            // Unlike ListJsonForGrid, the codes here are tested only for null, so an empty code
            // string still goes to the dictionary lookup; ReceiveDT, Sys_CreateTime and
            // Sys_EditDate keep the time of day ("yyyy-MM-dd HH:mm:ss").
            var JsonData = data.Select(entity =>
                new
                {
                    Sys_Creater_Name = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    OADOC_RecFileOID = entity.OADOC_RecFileOID,
                    Title = entity.Title,
                    RecType = entity.RecType == null ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileRecType", entity.RecType),
                    SerialNum = entity.SerialNum,
                    SecretLev = entity.SecretLev == null ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", entity.SecretLev),
                    UrgentLev = entity.UrgentLev == null ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", entity.UrgentLev),
                    OunterNO = entity.OunterNO,
                    OrgFrom = entity.OrgFrom,
                    KeyWords = entity.KeyWords,
                    SigDT = !entity.SigDT.HasValue ? "" : ((DateTime)entity.SigDT).ToString("yyyy-MM-dd"),
                    Signature = entity.Signature,
                    SignatureOID = entity.SignatureOID,
                    AttachName = entity.AttachName,
                    Memo = entity.Memo,
                    StartFlowFlag = entity.StartFlowFlag,
                    InstanceID = entity.InstanceID,
                    Status = entity.Status,
                    ReceiveDT = entity.ReceiveDT == null ? "" :  ((DateTime)entity.ReceiveDT).ToString("yyyy-MM-dd HH:mm:ss"),
                    RecvNum = entity.RecvNum,
                    Sys_Creater = entity.Sys_Creater,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    IDN = entity.IDN,
                    Contentype = entity.Contentype,
                    RecFileSerialNo = entity.RecFileSerialNo,
                    RecFileDealPerson = entity.RecFileDealPerson,
                    OADOC_RecFile_Flag = entity.OADOC_RecFile_Flag,
                    OADOC_RecFile_ActiveFlag = entity.OADOC_RecFile_ActiveFlag,
                    Sys_EditDate = !entity.Sys_EditDate.HasValue ? "" : ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
                    Sys_EditUserId = entity.Sys_EditUserId,
                    IsFlowEnd = entity.IsFlowEnd,
                    Year = entity.Year,
                    SenderName = entity.SenderName
                });


            // Built only after the query so that the paging fields hold what
            // FindListRelativeMySelf set.
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData
            };

            // As in the other grids, the lookups in the lazy rows run during serialization.
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 我的列表
        /// </summary>
        /// <returns>返回分页列表</returns>
        public ActionResult MyListForGrid(Utility.JqGridParam jqgridparam, string keywords, string oADOC_RecFileOID)
        {
            // Same as ListJsonForGrid with one extra condition that keeps only records created by
            // the current user.
            var watch = CommonHelper.TimerStart();

            //根据起草流程标志查询
            string[] _filterAttribute = { OADOC_RecFile.PropertyNameStartFlowFlag, OADOC_RecFile.PropertyNameSys_Creater, OADOC_RecFile.PropertyNameTitle };
            // The values line up with the attributes above: StartFlowFlag = "1", Sys_Creater =
            // current user id as text, Title like keywords.
            string[] _filterValue = { "1", CurrentUserId.ToString(), keywords };
            string[] _filerOp = { "=", "=", " like " };
            // The paging totals used below are filled in by this call through the ref parameter.
            IList<OADOC_RecFile> data = _IOADOC_RecFileBll.FindListByPropertyHql(ref jqgridparam, _filterAttribute, _filterValue, _filerOp);

            // Same row mapping as ListJsonForGrid: IsNullOrEmpty guards on the codes and day-only
            // dates.
            var JsonData = data.Select(entity =>
                new
                {
                    Sys_Creater_Name = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    OADOC_RecFileOID = entity.OADOC_RecFileOID,
                    Title = entity.Title,
                    RecType = string.IsNullOrEmpty(entity.RecType) ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileRecType", entity.RecType),
                    SerialNum = entity.SerialNum,
                    SecretLev = string.IsNullOrEmpty(entity.SecretLev) ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", entity.SecretLev),
                    UrgentLev = string.IsNullOrEmpty(entity.UrgentLev) ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", entity.UrgentLev),
                    OunterNO = entity.OunterNO,
                    OrgFrom = entity.OrgFrom,
                    KeyWords = entity.KeyWords,
                    SigDT = !entity.SigDT.HasValue ? "" : ((DateTime)entity.SigDT).ToString("yyyy-MM-dd"),
                    Signature = entity.Signature,
                    SignatureOID = entity.SignatureOID,
                    AttachName = entity.AttachName,
                    Memo = entity.Memo,
                    StartFlowFlag = entity.StartFlowFlag,
                    InstanceID = entity.InstanceID,
                    Status = entity.Status,
                    ReceiveDT = !entity.ReceiveDT.HasValue ? "" : ((DateTime)entity.ReceiveDT).ToString("yyyy-MM-dd"),
                    RecvNum = entity.RecvNum,
                    Sys_Creater = entity.Sys_Creater,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd"),
                    IDN = entity.IDN,
                    Contentype = entity.Contentype,
                    RecFileSerialNo = entity.RecFileSerialNo,
                    RecFileDealPerson = entity.RecFileDealPerson,
                    OADOC_RecFile_Flag = entity.OADOC_RecFile_Flag,
                    OADOC_RecFile_ActiveFlag = entity.OADOC_RecFile_ActiveFlag,
                    Sys_EditDate = !entity.Sys_EditDate.HasValue ? "" : ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd"),
                    Sys_EditUserId = entity.Sys_EditUserId,
                    IsFlowEnd = entity.IsFlowEnd,
                    Year = entity.Year,
                    SenderName = entity.SenderName
                });


            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData
            };

            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 查询自己原创，未发布的收文
        /// </summary>
        /// <returns>返回分页列表</returns>
        public ActionResult ListSelfJsonForGrid(Utility.JqGridParam jqgridparam, string keywords, string oADOC_RecFileOID)
        {
            // Rows come from FindSelfUnstartInfo, which takes only the paging and the keywords;
            // the oADOC_RecFileOID argument is not read here.
            var watch = CommonHelper.TimerStart();

            // Paging totals come back through the ref parameter, as in the other grids.
            IList<OADOC_RecFile> data = _IOADOC_RecFileBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            // Row mapping matches ListRelativeSelfJsonForGrid: null-only code guards and dates
            // with hours, minutes and seconds.
            var JsonData = data.Select(entity =>
                new
                {
                    Sys_Creater_Name = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    OADOC_RecFileOID = entity.OADOC_RecFileOID,
                    Title = entity.Title,
                    RecType = entity.RecType == null ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileRecType", entity.RecType),
                    SerialNum = entity.SerialNum,
                    SecretLev = entity.SecretLev == null ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", entity.SecretLev),
                    UrgentLev = entity.UrgentLev == null ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", entity.UrgentLev),
                    OunterNO = entity.OunterNO,
                    OrgFrom = entity.OrgFrom,
                    KeyWords = entity.KeyWords,
                    SigDT = !entity.SigDT.HasValue ? "" : ((DateTime)entity.SigDT).ToString("yyyy-MM-dd"),
                    Signature = entity.Signature,
                    SignatureOID = entity.SignatureOID,
                    AttachName = entity.AttachName,
                    Memo = entity.Memo,
                    StartFlowFlag = entity.StartFlowFlag,
                    InstanceID = entity.InstanceID,
                    Status = entity.Status,
                    ReceiveDT = !entity.ReceiveDT.HasValue ? "" : ((DateTime)entity.ReceiveDT).ToString("yyyy-MM-dd HH:mm:ss"),
                    RecvNum = entity.RecvNum,
                    Sys_Creater = entity.Sys_Creater,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss"),
                    IDN = entity.IDN,
                    Contentype = entity.Contentype,
                    RecFileSerialNo = entity.RecFileSerialNo,
                    RecFileDealPerson = entity.RecFileDealPerson,
                    OADOC_RecFile_Flag = entity.OADOC_RecFile_Flag,
                    OADOC_RecFile_ActiveFlag = entity.OADOC_RecFile_ActiveFlag,
                    Sys_EditDate = !entity.Sys_EditDate.HasValue ? "" : ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH:mm:ss"),
                    Sys_EditUserId = entity.Sys_EditUserId,
                    IsFlowEnd = entity.IsFlowEnd,
                    Year = entity.Year,
                    SenderName = entity.SenderName
                });


            // Reply shape is the same jqGrid object as the other grid actions.
            var result = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData
            };

            // Serialization enumerates the lazy rows and so runs the per-row lookups.
            return Content(JsonHelper.ToJson(result));
        }

        /// <summary>
        /// 下拉列表模型
        /// </summary>
        /// <returns>返回下拉列表模型</returns>
        public ActionResult ListJsonForDdl(Utility.JqGridParam jqgridparam, string keywords, string OADOC_RecFileOID)
        {
            // Starts as an empty list so the variable has a value before one of the two queries
            // replaces it.
            IList<OADOC_RecFile> data = new List<OADOC_RecFile>();
            // A non-empty id selects by id, which lets a saved choice be shown again; otherwise
            // the keyword search runs with paging. Null and "" are treated the same way.
            if (OADOC_RecFileOID != null && OADOC_RecFileOID != "")
                data = _IOADOC_RecFileBll.FindListById(OADOC_RecFileOID);
            else
                data = _IOADOC_RecFileBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each item carries the id and the title twice, as id/text and as keyfield/valuefield,
            // so either naming can be bound by the dropdown on the client.
            var JsonData = data.Select(entity => new { id = entity.OADOC_RecFileOID, text = entity.Title, keyfield = entity.OADOC_RecFileOID, valuefield = entity.Title });

            // Only the array of items is returned; no paging totals are included, even though
            // jqgridparam was passed into the search.
            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        /// <summary>
        /// Builds the print-view JSON: the document fields with the same defaults as EntityJson,
        /// plus the workflow opinions grouped by process step and the creator's DomainName.
        /// </summary>
        public ActionResult EntityJsonForPrint(string KeyValue)
        {
            OADOC_RecFile entity = null;
            // A present key loads the stored record; an empty key gives a blank entity whose
            // fields fall to the defaults below.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IOADOC_RecFileBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new OADOC_RecFile();
            }

            // The process instance id is taken from the FlowInstanceId column of the first row of
            // the first table returned for this document key.
            string instanceid = _ITEntityWorkItemBll.GetProcessInstByObjInstance(KeyValue).Tables[0].Rows[0]["FlowInstanceId"].ToString();
            string[] _filterAttribute = { "proceIntId" };
            string[] _filterValue = { instanceid };
            string[] _filerOp = { "=" };
            JqGridParam jqgridparam = new JqGridParam();
            // Gets every opinion whose proceIntId equals that instance id, through the same
            // parallel-array filter used by the grids; the new JqGridParam is passed only because
            // the method needs one.
            IList<TEntityWorkItemOpinion> _TEntityWorkItemOpinionList = _ITEntityWorkItemOpinionBll.FindListByPropertyHql(ref jqgridparam, _filterAttribute, _filterValue, _filerOp);

            // Holders for the step-2 opinion text, DomainName and time; they stay "" when no
            // opinion for that step exists.
            string root1 = "";
            string root1name = "";
            string root1time = "";

            // The same three holders for the step-4 opinion.
            string check2 = "";
            string check2name = "";
            string check2time = "";

            // Step 7 may have several opinions: their DomainNames are collected here and their
            // texts joined in check3.
            List<string> check3name = new List<string>();
            string check3 = "";
            // Rows are taken in the order the service returns them, which decides which one wins
            // for steps 2 and 4.
            foreach (TEntityWorkItemOpinion _TEntityWorkItemOpinion in _TEntityWorkItemOpinionList)
            {
                // Steps are matched by the exact ActDefId text; an opinion with any other id is
                // ignored.
                switch (_TEntityWorkItemOpinion.ActDefId)
                {
                    // Each matching opinion overwrites the earlier one, so with two step-2
                    // opinions only the last in list order is printed.
                    case "OA_RecFileJt_Wor1_Act2":
                        root1 = _TEntityWorkItemOpinion.Opinion;
                        root1name = _TEntityWorkItemOpinion.DomainName;
                        root1time = _TEntityWorkItemOpinion.CreateTime.ToString();
                        break;
                    // Same overwrite rule as step 2: the last step-4 opinion in the list is kept.
                    case "OA_RecFileJt_Wor1_Act4":
                        check2 = _TEntityWorkItemOpinion.Opinion;
                        check2name = _TEntityWorkItemOpinion.DomainName;
                        check2time = _TEntityWorkItemOpinion.CreateTime.ToString();
                        break;
                    // Step 7 adds up rather than overwrites, so every opinion of that step is
                    // kept.
                    case "OA_RecFileJt_Wor1_Act7":
                        check3name.Add(_TEntityWorkItemOpinion.DomainName);
                        // Each opinion adds a space, its text, a space and the person's name, so
                        // two entries give " agree Li  noted Wang" with a leading space.
                        check3 = check3 + " " + _TEntityWorkItemOpinion.Opinion + " " + _TEntityWorkItemOpinion.OpePersonName;
                        break;

                    default:
                        break;
                }
            }

            // Joins the step-7 DomainNames with "-": ["A","B"] becomes "A-B-" in the loop and then
            // "A-B" after the trim.
            string depname = "";
            foreach (string str in check3name)
            {
                depname = depname + str + "-";
            }
            // The guard stops Substring from being called on "" when no step-7 opinion exists.
            if (depname.Length > 0)
                depname = depname.Substring(0, depname.Length - 1);



            // The field defaults are the same as in EntityJson; the Opinion fields add the
            // collected step data, and Opinion4Name loads the creator again by Sys_Creater to read
            // the DomainName.
            var JsonData = new
            {
                Sys_Creater_Name = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                OADOC_RecFileOID = entity.OADOC_RecFileOID == default(Guid) ? Guid.NewGuid() : entity.OADOC_RecFileOID,
                Title = entity.Title == null ? "" : entity.Title,
                RecType = !string.IsNullOrEmpty(entity.RecType) ? entity.RecType : "",
                SerialNum = entity.SerialNum == null ? "" : entity.SerialNum,
                SecretLev = !string.IsNullOrEmpty(entity.SecretLev) ? entity.SecretLev : "",
                UrgentLev = !string.IsNullOrEmpty(entity.UrgentLev) ? entity.UrgentLev : "",
                OunterNO = entity.OunterNO == null ? "" : entity.OunterNO,
                OrgFrom = entity.OrgFrom == null ? "" : entity.OrgFrom,
                KeyWords = entity.KeyWords == null ? "" : entity.KeyWords,
                SigDT = entity.SigDT.HasValue ? ((DateTime)entity.SigDT).ToString("yyyy-MM-dd") : DateTime.Now.ToString(),
                Signature = entity.Signature == null ? "" : entity.Signature,
                SignatureOID = entity.SignatureOID == default(Guid) ? default(Guid) : entity.SignatureOID,
                AttachName = entity.AttachName == null ? "" : entity.AttachName,
                Memo = entity.Memo == null ? "" : entity.Memo,
                StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                InstanceID = entity.InstanceID == default(Guid) ? default(Guid) : entity.InstanceID,
                Status = entity.Status == null ? "" : entity.Status,
                ReceiveDT = entity.ReceiveDT.HasValue ? ((DateTime)entity.ReceiveDT).ToString("yyyy-MM-dd") : DateTime.Now.ToString(),
                RecvNum = !entity.RecvNum.HasValue ? 1 : entity.RecvNum,
                Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd") : DateTime.Now.ToString(),
                IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN,
                Contentype = entity.Contentype == null ? "" : entity.Contentype,
                RecFileSerialNo = entity.RecFileSerialNo == null ? Convert.ToString(_IOADOC_RecFileBll.FindMax<OADOC_RecFile>("RecFileSerialNo")) : entity.RecFileSerialNo,
                RecFileDealPerson = entity.RecFileDealPerson == null ? "" : entity.RecFileDealPerson,
                OADOC_RecFile_Flag = !entity.OADOC_RecFile_Flag.HasValue ? true : entity.OADOC_RecFile_Flag,
                OADOC_RecFile_ActiveFlag = !entity.OADOC_RecFile_ActiveFlag.HasValue ? true : entity.OADOC_RecFile_ActiveFlag,
                Sys_EditDate = entity.Sys_EditDate.HasValue ? ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd") : DateTime.Now.ToString(),
                Sys_EditUserId = entity.Sys_EditUserId == default(Guid) ? default(Guid) : entity.Sys_EditUserId,
                IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
                Year = entity.Year == null ? "" : entity.Year,
                SenderName = entity.SenderName == null ? "" : entity.SenderName,

                Opinion1 = root1,
                Opinion1Name = root1name,
                Opinion1Time = root1time,

                Opinion2Name = check2name,
                Opinion2Time = check2time,
                Opinion2 = check2,

                Opinion3Name = depname,
                Opinion3 = check3,
                Opinion4Name = _ITUserBll.LoadFromId(entity.Sys_Creater).DomainName
            };

            // Returned as raw JSON text through Content, like every other action here.
            string json1 = JsonHelper.ToJson(JsonData);
            return Content(json1);
        }


        /// <summary>
        /// 异步加载表单信息
        /// </summary>
        /// <param name="KeyValue">收文主键</param>
        /// <returns>返回表单信息</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // A blank key gives a new entity so that the form opens with defaults instead of
            // stored values.
            OADOC_RecFile entity = null;
            // A non-empty key must be a valid Guid; Guid.Parse throws on anything else.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IOADOC_RecFileBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // With a blank key, OADOC_RecFileOID comes out below as a freshly made Guid, and
                // the client keeps it as the key for uploading the attachment and for SubmitForm.
                entity = new OADOC_RecFile();
            }
            // Attachments are found by the raw KeyValue string, the same key that SubmitForm
            // checks with IsEntityHasAppdixFile.
            IList<TAppendixFile> af = new List<TAppendixFile>();
            string[] _filterAttribute = { TAppendixFile.PropertyNameEntity };
            string[] _filterValue = { KeyValue };
            string[] _filerOp = { "=" };
            JqGridParam jqgridparam = new JqGridParam();
            // The filter is Entity = KeyValue; only the first file found is used in the reply.
            af = _ITAppendixFileBll.FindListByPropertyHql(ref jqgridparam, _filterAttribute, _filterValue, _filerOp);

            // For a new record the defaults are: a new Guid, "" for text, true for the three flags
            // and IsFlowEnd, 1 for RecvNum, the user's IDN, and the current time for dates,
            // written with the culture's default DateTime format rather than "yyyy-MM-dd".
            // RecFileSerialNo falls back to the FindMax result for that column, turned into a
            // string. Codes are returned as stored for the dropdowns to select; AppendixOID
            // changes "~" to "../..", so "~/Upload/a.doc" becomes "../../Upload/a.doc", and
            // AppendixName falls back to "文件".
            var JsonData = new
            {
                Sys_Creater_Name = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                OADOC_RecFileOID = entity.OADOC_RecFileOID == default(Guid) ? Guid.NewGuid() : entity.OADOC_RecFileOID,
                Title = entity.Title == null ? "" : entity.Title,
                RecType = !string.IsNullOrEmpty(entity.RecType) ? entity.RecType : "",
                SerialNum = entity.SerialNum == null ? "" : entity.SerialNum,
                SecretLev = !string.IsNullOrEmpty(entity.SecretLev) ? entity.SecretLev : "",
                UrgentLev = !string.IsNullOrEmpty(entity.UrgentLev) ? entity.UrgentLev : "",
                OunterNO = entity.OunterNO == null ? "" : entity.OunterNO,
                OrgFrom = entity.OrgFrom == null ? "" : entity.OrgFrom,
                KeyWords = entity.KeyWords == null ? "" : entity.KeyWords,
                SigDT = entity.SigDT.HasValue ? ((DateTime)entity.SigDT).ToString("yyyy-MM-dd") : DateTime.Now.ToString(),
                Signature = entity.Signature == null ? "" : entity.Signature,
                SignatureOID = entity.SignatureOID == default(Guid) ? default(Guid) : entity.SignatureOID,
                AttachName = entity.AttachName == null ? "" : entity.AttachName,
                Memo = entity.Memo == null ? "" : entity.Memo,
                StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                InstanceID = entity.InstanceID == default(Guid) ? default(Guid) : entity.InstanceID,
                Status = entity.Status == null ? "" : entity.Status,
                ReceiveDT = entity.ReceiveDT.HasValue ? ((DateTime)entity.ReceiveDT).ToString("yyyy-MM-dd") : DateTime.Now.ToString(),
                RecvNum = !entity.RecvNum.HasValue ? 1 : entity.RecvNum,
                Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd") : DateTime.Now.ToString(),
                IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN,
                Contentype = entity.Contentype == null ? "" : entity.Contentype,
                RecFileSerialNo = entity.RecFileSerialNo == null ? Convert.ToString(_IOADOC_RecFileBll.FindMax<OADOC_RecFile>("RecFileSerialNo")) : entity.RecFileSerialNo,
                RecFileDealPerson = entity.RecFileDealPerson == null ? "" : entity.RecFileDealPerson,
                OADOC_RecFile_Flag = !entity.OADOC_RecFile_Flag.HasValue ? true : entity.OADOC_RecFile_Flag,
                OADOC_RecFile_ActiveFlag = !entity.OADOC_RecFile_ActiveFlag.HasValue ? true : entity.OADOC_RecFile_ActiveFlag,
                Sys_EditDate = entity.Sys_EditDate.HasValue ? ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd") : DateTime.Now.ToString(),
                Sys_EditUserId = entity.Sys_EditUserId == default(Guid) ? default(Guid) : entity.Sys_EditUserId,
                IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
                Year = entity.Year == null ? "" : entity.Year,
                SenderName = entity.SenderName == null ? "" : entity.SenderName,
                AppendixOID = af.Count > 0 ? af[0].FilePath.Replace("~", "../..") : "",
                AppendixName = af.Count > 0 ? af[0].AppendixFileName.Trim() : "文件"
            };

            // The anonymous object is turned into JSON text and sent back as plain content.
            string json1 = JsonHelper.ToJson(JsonData);
            return Content(json1);
        }

        /// <summary>
        /// 异步加载表单信息
        /// </summary>
        /// <param name="KeyValue">收文主键</param>
        /// <returns>返回表单信息</returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJsonCheckOnly(string KeyValue)
        {
            // Read-only version of EntityJson: same loading and defaults, but built for display
            // rather than editing.
            OADOC_RecFile entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IOADOC_RecFileBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new OADOC_RecFile();
            }
            IList<TAppendixFile> af = new List<TAppendixFile>();
            string[] _filterAttribute = { TAppendixFile.PropertyNameEntity };
            string[] _filterValue = { KeyValue };
            string[] _filerOp = { "=" };
            JqGridParam jqgridparam = new JqGridParam();
            af = _ITAppendixFileBll.FindListByPropertyHql(ref jqgridparam, _filterAttribute, _filterValue, _filerOp);

            // Differences from EntityJson: RecType, SecretLev and UrgentLev are turned into
            // dictionary names (only null is skipped); SigDT, Sys_CreateTime and Sys_EditDate
            // include the time of day; ReceiveDT is "yyyy-MM-dd " with a trailing space, and its
            // missing-value default uses the same format; no AppendixName is sent.
            var JsonData = new
            {
                Sys_Creater_Name = entity.Sys_Creater == default(Guid) ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                OADOC_RecFileOID = entity.OADOC_RecFileOID == default(Guid) ? Guid.NewGuid() : entity.OADOC_RecFileOID,
                Title = entity.Title == null ? "" : entity.Title,
                RecType = entity.RecType == null ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileRecType", entity.RecType),
                SerialNum = entity.SerialNum == null ? "" : entity.SerialNum,
                SecretLev = entity.SecretLev == null ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileSecretLev", entity.SecretLev),
                UrgentLev = entity.UrgentLev == null ? "" : _ITDicCfgBll.getDicNamebyCode("OADOC_RecFileUrgentLev", entity.UrgentLev),
                OunterNO = entity.OunterNO == null ? "" : entity.OunterNO,
                OrgFrom = entity.OrgFrom == null ? "" : entity.OrgFrom,
                KeyWords = entity.KeyWords == null ? "" : entity.KeyWords,
                SigDT = entity.SigDT.HasValue ? ((DateTime)entity.SigDT).ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                Signature = entity.Signature == null ? "" : entity.Signature,
                SignatureOID = entity.SignatureOID == default(Guid) ? default(Guid) : entity.SignatureOID,
                AttachName = entity.AttachName == null ? "" : entity.AttachName,
                Memo = entity.Memo == null ? "" : entity.Memo,
                StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                InstanceID = entity.InstanceID == default(Guid) ? default(Guid) : entity.InstanceID,
                Status = entity.Status == null ? "" : entity.Status,
                ReceiveDT = entity.ReceiveDT.HasValue ? ((DateTime)entity.ReceiveDT).ToString("yyyy-MM-dd ") : DateTime.Now.ToString("yyyy-MM-dd "),
                RecvNum = !entity.RecvNum.HasValue ? 1 : entity.RecvNum,
                Sys_Creater = entity.Sys_Creater == default(Guid) ? default(Guid) : entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN,
                Contentype = entity.Contentype == null ? "" : entity.Contentype,
                RecFileSerialNo = entity.RecFileSerialNo == null ? Convert.ToString(_IOADOC_RecFileBll.FindMax<OADOC_RecFile>("RecFileSerialNo")) : entity.RecFileSerialNo,
                RecFileDealPerson = entity.RecFileDealPerson == null ? "" : entity.RecFileDealPerson,
                OADOC_RecFile_Flag = !entity.OADOC_RecFile_Flag.HasValue ? true : entity.OADOC_RecFile_Flag,
                OADOC_RecFile_ActiveFlag = !entity.OADOC_RecFile_ActiveFlag.HasValue ? true : entity.OADOC_RecFile_ActiveFlag,
                Sys_EditDate = entity.Sys_EditDate.HasValue ? ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH:mm:ss") : DateTime.Now.ToString(),
                Sys_EditUserId = entity.Sys_EditUserId == default(Guid) ? default(Guid) : entity.Sys_EditUserId,
                IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
                Year = entity.Year == null ? "" : entity.Year,
                SenderName = entity.SenderName == null ? "" : entity.SenderName,
                AppendixOID = af.Count > 0 ? af[0].FilePath.Replace("~", "../..") : ""
            };

            // Serialized and returned as in EntityJson.
            string json1 = JsonHelper.ToJson(JsonData);
            return Content(json1);
        }


        /// <summary>
        /// 提交表单
        /// </summary>
        /// <param name="KeyValue">收文主键</param>
        /// <param name="formT">收文表单实体</param>
        /// <returns>返回添加或编辑结果</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OADOC_RecFile formT)
        {
            //判断是否上传附件
            if (_ITAppendixFileBll.IsEntityHasAppdixFile(KeyValue) == false)
            {
                // Nothing is read or written when the key has no attachment; the client gets
                // Success false, Code "-1".
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "没有上传附件";
                return Content(jsonMessage.ToString());
            }

            // Everything after the attachment check is wrapped so that any exception, including a
            // bad key in Guid.Parse, is returned as a "操作失败：" message instead of an error page.
            try
            {
                // An existing record is updated in place; if none is found, a new entity is filled
                // and saved under the given key.
                OADOC_RecFile _OADOC_RecFile = _IOADOC_RecFileBll.FindListById(KeyValue.Trim()).FirstOrDefault() ?? new OADOC_RecFile();
                // The message is picked only by whether KeyValue equals "", not by whether a
                // stored record was found.
                string successMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";


                // The primary key always comes from KeyValue, never from formT, so the client must
                // send the Guid it got from EntityJson.
                _OADOC_RecFile.OADOC_RecFileOID = Guid.Parse(KeyValue.Trim());
                _OADOC_RecFile.Title = formT.Title;
                _OADOC_RecFile.RecType = formT.RecType;
                _OADOC_RecFile.SerialNum = formT.SerialNum;
                _OADOC_RecFile.SecretLev = formT.SecretLev;
                _OADOC_RecFile.UrgentLev = formT.UrgentLev;
                _OADOC_RecFile.OunterNO = formT.OunterNO;
                _OADOC_RecFile.OrgFrom = formT.OrgFrom;
                _OADOC_RecFile.KeyWords = formT.KeyWords;
                _OADOC_RecFile.SigDT = formT.SigDT;
                _OADOC_RecFile.Signature = formT.Signature;
                _OADOC_RecFile.SignatureOID = formT.SignatureOID;
                _OADOC_RecFile.AttachName = formT.AttachName;
                _OADOC_RecFile.Memo = formT.Memo;
                // Every save resets StartFlowFlag to false, whatever the form sent.
                _OADOC_RecFile.StartFlowFlag = false;
                _OADOC_RecFile.InstanceID = formT.InstanceID;
                _OADOC_RecFile.Status = formT.Status;
                _OADOC_RecFile.ReceiveDT = formT.ReceiveDT;
                _OADOC_RecFile.RecvNum = formT.RecvNum;
                // The creator and creation time are kept on edit and set only when the record has
                // none, so they show who first saved it.
                _OADOC_RecFile.Sys_Creater = _OADOC_RecFile.Sys_Creater == default(Guid) ? CurrentUserId : _OADOC_RecFile.Sys_Creater;
                _OADOC_RecFile.Sys_CreateTime = _OADOC_RecFile.Sys_CreateTime ?? DateTime.Now;
                // IDN, the edit user and the edit time are overwritten with the current user's
                // values on every save.
                _OADOC_RecFile.IDN = CurrentLoginUser.IDN;
                _OADOC_RecFile.Contentype = formT.Contentype;
                _OADOC_RecFile.RecFileSerialNo = formT.RecFileSerialNo;
                _OADOC_RecFile.RecFileDealPerson = formT.RecFileDealPerson;
                // Both flags are forced to true, IsFlowEnd to false and Year to the current
                // calendar year on every save, ignoring the form.
                _OADOC_RecFile.OADOC_RecFile_Flag = true;
                _OADOC_RecFile.OADOC_RecFile_ActiveFlag = true;
                _OADOC_RecFile.Sys_EditDate =  DateTime.Now;
                _OADOC_RecFile.Sys_EditUserId = CurrentUserId;
                _OADOC_RecFile.IsFlowEnd = false;
                _OADOC_RecFile.Year = DateTime.Now.Year.ToString();
                _OADOC_RecFile.SenderName = formT.SenderName;

                // The document is saved before the sender-unit step, so a failure there still
                // reports failure even though this save was already issued.
                _IOADOC_RecFileBll.SaveOrUpdate(_OADOC_RecFile);

                //向OA_RecUnit 插入一条OA_RecFileOrgFrom
                if (!string.IsNullOrEmpty(_OADOC_RecFile.OrgFrom) && _IOADOC_RecFileBll.CheckFieldValueExistInScrop<OARecUnit>(OARecUnit.PropertyNameRecUnitName, _OADOC_RecFile.OrgFrom.Trim(), OARecUnit.PropertyNameIDN, CurrentLoginUser.IDN.ToString(), "") == false)
                {
                    // Runs only when OrgFrom is non-empty and no OARecUnit with that trimmed name
                    // exists in the current user's IDN scope, so a repeated sender name adds no
                    // second row.
                    OARecUnit _OARecUnit = new OARecUnit();
                    _OARecUnit.RecUnitName = _OADOC_RecFile.OrgFrom.Trim();
                    // A new unit gets OrderNo 100, active flags set, a new Guid and the current
                    // user and time as creator.
                    _OARecUnit.OrderNo = 100;
                    _OARecUnit.OARecUnit_ActiveFlag = true;
                    _OARecUnit.OARecUnit_Flag = true;
                    _OARecUnit.IDN = CurrentLoginUser.IDN;
                    _OARecUnit.OARecUnitOID = Guid.NewGuid();
                    _OARecUnit.Sys_Creater = CurrentUserId;
                    _OARecUnit.Sys_CreateTime = DateTime.Now;
                    _IOARecUnitBll.Save(_OARecUnit);
                }

                // Success reply: Code "1" with the new-or-edit message chosen above.
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = true;
                jsonMessage.Code = "1";
                jsonMessage.Message = successMsg;
                return Content(jsonMessage.ToString());
            }
            catch (System.Exception ex)
            {
                // Failure reply includes the exception text after "操作失败：".
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Success = false;
                jsonMessage.Code = "-1";
                jsonMessage.Message = "操作失败：" + ex.Message;
                return Content(jsonMessage.ToString());
            }
        }

        /// <summary>
        /// Stamps the document as signed by the current user: sign time, the user's UserName and
        /// the user's id.
        /// </summary>
        public ActionResult SubmitSignDate(string KeyValue)
        {
            string result = "0";
            // The key must parse as a Guid; there is no try here, so a parse or load failure
            // leaves the action as an exception, not as a result value.
            OADOC_RecFile _OADOC_RecFile = _IOADOC_RecFileBll.FindEntityByLoad(Guid.Parse(KeyValue));
            // Round-tripping Now through its default string form drops fractional seconds, so the
            // stored time has whole seconds.
            _OADOC_RecFile.SigDT = DateTime.Parse(DateTime.Now.ToString());
            // The display name is copied into the document at signing time, next to SignatureOID,
            // which keeps the id.
            _OADOC_RecFile.Signature = _ITUserBll.LoadFromId(CurrentUserId).UserName;
            _OADOC_RecFile.SignatureOID = CurrentUserId;
            _IOADOC_RecFileBll.SaveOrUpdate(_OADOC_RecFile);
            result = "1";
            // Replies {result: "1"} once SaveOrUpdate returns.
            return Content(JsonHelper.ToJson(new { result = result }));
        }

        /// <summary>
        /// 删除表单
        /// </summary>
        /// <param name="KeyValues">实体主键</param>
        /// <returns>返回删除结果</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            // Any exception during parsing or deleting becomes a Code "-1" reply with the
            // exception text.
            try
            {
                bool isDel = true;
                string message = "删除失败。";
                // KeyValues is a comma-separated list of Guids, such as "id1,id2"; an empty entry
                // or a stray space makes Guid.Parse throw.
                string[] ids = KeyValues.Split(',');

                if (isDel)
                {
                    // Deletes one id at a time; if one throws, the ids before it have already been
                    // passed to Delete.
                    foreach (var item in ids)
                    {
                        _IOADOC_RecFileBll.Delete(Guid.Parse(item));
                    }

                    message = "删除成功。";
                }
                // Success reply with Code "1" and the "删除成功。" message.
                JsonMessage _JsonMessage = new JsonMessage();
                _JsonMessage.Success = true;
                _JsonMessage.Code = "1";
                _JsonMessage.Message = message;
                return Content(_JsonMessage.ToString());
            }
            catch (System.Exception ex)
            {
                // Failure reply with the exception message appended.
                JsonMessage _JsonMessage = new JsonMessage();
                _JsonMessage.Success = false;
                _JsonMessage.Code = "-1";
                _JsonMessage.Message = "操作失败：" + ex.Message;
                return Content(_JsonMessage.ToString());
            }
        }

        /// <summary>
        /// 通过传过来的属性，判断表中是否存在
        /// </summary>
        /// <param name="fieldName">属性名称</param>
        /// <param name="recValue">值</param>
        /// <returns></returns>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {
            // Code "0" means not found, "1" means some OADOC_RecFile already has recValue in
            // fieldName; Success and Message are not set.
            string result = "0";
            // fieldName is passed to the service as given by the request.
            if (_IOADOC_RecFileBll.CheckFieldValueExist<OADOC_RecFile>(fieldName, recValue))
            {
                result = "1";
            }
            // Only Code is set on the reply.
            JsonMessage jsonMsg = new JsonMessage();
            jsonMsg.Code = result;
            return Content(jsonMsg.ToString());
        }

        /// <summary>
        /// 判断字段在某个列表内是否存在
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="recValue"></param>
        /// <param name="ScropFieldName"></param>
        /// <param name="ScropFieldVal"></param>
        /// <returns></returns>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
        {
            string result = "0";
            // When both scope arguments are blank, the check is limited to the current user's IDN,
            // for example ScropFieldName "IDN" and the user's IDN as text.
            if (ScropFieldName.Trim() == "" && ScropFieldVal.Trim() == "")
            {
                ScropFieldName = "IDN";
                ScropFieldVal = CurrentLoginUser.IDN.ToString();
            }

            // Same "1"/"0" Code meaning as IsFieldValueExist, within the scope and with the extra
            // filterWhere text passed through.
            if (_IOADOC_RecFileBll.CheckFieldValueExistInScrop<OADOC_RecFile>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere))
            {
                result = "1";
            }
            JsonMessage jsonMsg = new JsonMessage();
            jsonMsg.Code = result;
            return Content(jsonMsg.ToString());
        }

        /// <summary>
        /// Lets the client check for an attachment before submitting; it uses the same test
        /// SubmitForm applies.
        /// </summary>
        public ActionResult IsHasFile(string entityId)
        {

            // Code "-1" with a prompt to upload when no attachment is stored under entityId.
            if (_ITAppendixFileBll.IsEntityHasAppdixFile(entityId) == false)
            {
                JsonMessage jsonMessage = new JsonMessage();
                jsonMessage.Code = "-1";
                jsonMessage.Message = "没有附件，请上传附件";
                return Content(jsonMessage.ToString());
            }

            // Code "1" with an empty message when at least one attachment exists; Success is not
            // set in either reply.
            JsonMessage jsonMessage1 = new JsonMessage();
            jsonMessage1.Code = "1";
            jsonMessage1.Message = "";
            return Content(jsonMessage1.ToString());
        }

        /// <summary>
        /// Returns the view named after this action; it takes no data.
        /// </summary>
        public ActionResult Query()
        {
            return View();
        }


        /// <summary>
        /// Returns the view for the current user's list, whose rows come from MyListForGrid.
        /// </summary>
        public ActionResult MyList()
        {
            return View();
        }

        /// <summary>
        /// 查询关联个人的收文页面
        /// </summary>
        /// <returns></returns>
        public ActionResult MyRelativeList()
        {
            // Returns the view with no model; its grid is filled by a separate JSON request.
            return View();
        }
        public ActionResult RecFilePage()
        {
            // Returns the view with no model.
            return View();
        }

        /// <summary>
        /// Feeds the home page with the newest documents whose workflow has ended.
        /// </summary>
        public ActionResult GetRecfilesForHome()
        {

            // The arrays line up by position: IsFlowEnd = "True".
            string[] _filterAttribute = { "IsFlowEnd" };
            string[] _filterValue = { "True" };
            string[] _filerOp = { "=" };

            // This JqGridParam is not passed to the query below; that overload takes an order
            // string and has no paging argument.
            JqGridParam jqgridparam = new JqGridParam();
            // Ordered by Sys_CreateTime descending; Take(7) runs on the returned list, so the
            // newest seven are kept after the full list has been loaded.
            IList<OADOC_RecFile> recfileList = _IOADOC_RecFileBll.FindListByPropertyHql(_filterAttribute, _filterValue, _filerOp, "Sys_CreateTime desc").Take(7).ToList();
            // Only the id, title and creation time are sent; Sys_CreateTime is the raw nullable
            // DateTime, so its format is left to the JSON serializer.
            var json = recfileList.Select(i => new { OADOC_RecFileOID = i.OADOC_RecFileOID, Title = i.Title, Sys_CreateTime = i.Sys_CreateTime });

            // Returns the array without paging data.
            return Content(Utility.JsonHelper.ToJson(json));
        }
    }
}
