/*
 * Serves the JSON endpoints behind the organization-extension grid, dropdown, edit form, delete
 * action and file upload. The list actions preset a single equality filter on jqgridparam and then
 * ask _ITOrganizeExtBll for rows, sending paging values back through the same ref parameter. Every
 * row shape swaps creator and editor ids for user names through _ITUserBll, and writes nullable
 * dates as invariant "yyyy-MM-dd HH:mm:ss" text or as "". SubmitForm copies posted fields onto a
 * new or loaded entity and appends a change trail to EditContent, and writes go back only through
 * SaveOrUpdate and Delete.
 */
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Utility;
using ZalraRen.Data;
using ZalraRen.Service;
using System;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public class TOrganizeExtController : PublicController
    {
        /// <summary>
        /// Business service for TOrganizeExt rows; every action reads or writes entities only
        /// through it.
        /// </summary>
        public ITOrganizeExtBll _ITOrganizeExtBll { get; set; }

        /// <summary>
        /// tOrganizeExtOID is bound but not read; rows come from the keyword search alone.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string tOrganizeExtOID)
        {
            // Starts the timer whose elapsed time goes back as costtime.
            var timeStar = CommonHelper.TimerStart();
            // Overwrites any filter the grid posted with one fixed rule: field "DP00FA00F7FCF5-E"
            // equals "0". ListJsonForDdl sets the same four values.
            jqgridparam.rule = "cb";
            jqgridparam.field = "DP00FA00F7FCF5-E";
            jqgridparam.op = "eq";
            jqgridparam.data = "0";

            // jqgridparam goes in by ref, so the total, page and records read into jsondata below
            // are whatever this call leaves in it.
            var entityList = _ITOrganizeExtBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // The query is deferred, so this projection, with its user-name lookups, runs when
            // JsonHelper.ToJson enumerates rows. That is after costtime is taken. With N rows
            // there can be up to 2N calls to _ITUserBll.
            var vms = from entity in entityList
                      select new
                      {
                          // An empty id gives "" with no lookup. Any other id is looked up and its
                          // UserName read straight off the result.
                          CreateUser = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                          EditUser = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                          entity.TOrganizeExtOID,
                          entity.TOrganize_Fk,
                          entity.TOrganizeExtDESC,
                          entity.TelephoneNO,
                          entity.Fax,
                          entity.EMail,
                          entity.WEBAddress,
                          entity.Address,
                          entity.PostCode,
                          entity.Contacter,
                          entity.VorgType,
                          entity.AreaCode,
                          entity.TradeType,
                          entity.ORGStyle,
                          entity.ORGKind,
                          entity.JuridicalPerson,
                          entity.LiscenseNO,
                          entity.EnrollAddr,
                          entity.BankName,
                          entity.BankAccountNO,
                          entity.TaxNO,
                          entity.TaxRate,
                          entity.InvoiceHeader,
                          entity.MoneyType,
                          entity.ForeignName,
                          entity.SubjectNO,
                          entity.CreditClass,
                          entity.CreditMax,
                          entity.Sys_Creater,
                          Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                          EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                          CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                          entity.CreateUserId,
                          entity.EditUserId,
                          entity.EditContent,
                          entity.IsTemp,
                          entity.IsChecked,
                          entity.IsValid,
                          entity.OrderNo,
                          entity.DelFlag,
                          entity.IsFlowEnd
                      };

            // Envelope in jqGrid's total/page/records/rows form; costtime is fixed at this point,
            // before rows serialize.
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timeStar),
                rows = vms
            };
            // Serializing here enumerates vms and performs the per-row projection.
            string result = JsonHelper.ToJson(jsondata);
            return Content(result);
        }

        //供ddl数据源
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string TOrganizeExtOID)
        {
            // Same fixed filter as the grid list; only the keyword branch below takes jqgridparam.
            jqgridparam.rule = "cb";
            jqgridparam.field = "DP00FA00F7FCF5-E";
            jqgridparam.op = "eq";
            jqgridparam.data = "0";
            IList<TOrganizeExt> entityList = new List<TOrganizeExt>();
            // A non-empty id selects that record by id and ignores keywords and the filter. Null
            // or "" falls back to the keyword search. A non-GUID string makes Guid.Parse throw,
            // and nothing here catches it.
            if (TOrganizeExtOID != null && TOrganizeExtOID != "")
                entityList = _ITOrganizeExtBll.FindListById(Guid.Parse(TOrganizeExtOID));
            else
                entityList = _ITOrganizeExtBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each item carries the id and foreign key twice, once under key and value, so a
            // dropdown binder can read either pair.
            var vms = from entity in entityList
                      select new
                      {
                          entity.TOrganizeExtOID,
                          entity.TOrganize_Fk,
                          key = entity.TOrganizeExtOID,
                          value = entity.TOrganize_Fk
                      };
            return Content(JsonHelper.ToJson(vms));
        }
        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so markup in
        /// posted values is not rejected.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // KeyValue must be a GUID string; Guid.Parse throws otherwise and the exception leaves
            // the action.
            var entity = _ITOrganizeExtBll.LoadFromId(Guid.Parse(KeyValue));
            // Same field set and formatting as a grid row, for one record.
            var vm = new
            {
                CreateUser = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                EditUser = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                entity.TOrganizeExtOID,
                entity.TOrganize_Fk,
                entity.TOrganizeExtDESC,
                entity.TelephoneNO,
                entity.Fax,
                entity.EMail,
                entity.WEBAddress,
                entity.Address,
                entity.PostCode,
                entity.Contacter,
                entity.VorgType,
                entity.AreaCode,
                entity.TradeType,
                entity.ORGStyle,
                entity.ORGKind,
                entity.JuridicalPerson,
                entity.LiscenseNO,
                entity.EnrollAddr,
                entity.BankName,
                entity.BankAccountNO,
                entity.TaxNO,
                entity.TaxRate,
                entity.InvoiceHeader,
                entity.MoneyType,
                entity.ForeignName,
                entity.SubjectNO,
                entity.CreditClass,
                entity.CreditMax,
                entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                entity.EditUserId,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.OrderNo,
                entity.DelFlag,
                entity.IsFlowEnd
            };
            string json = JsonHelper.ToJson(vm);
            return Content(json);
        }

        /// <summary>
        /// Looks up the extension record by an organization value and returns one record, as
        /// EntityJson does.
        /// </summary>
        public ActionResult EntityJsonByOrganizeOID(string KeyValue)
        {
            // A fresh JqGridParam carries no filter, unlike the list actions.
            var jqgridparam = new JqGridParam();
            // KeyValue goes in as the keyword text of the search, not as a parsed id.
            var entityList = _ITOrganizeExtBll.FindListByForeignKeys(ref jqgridparam, KeyValue);

            // With several matches only the first is used. With none, a new TOrganizeExt is
            // serialized, so the caller gets an object with the type's default values rather than
            // an error.
            var entity = entityList.Count > 0 ? entityList.First() : new TOrganizeExt();
            var vm = new
            {
                CreateUser = entity.CreateUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.CreateUserId).UserName,
                EditUser = entity.EditUserId == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.EditUserId).UserName,
                entity.TOrganizeExtOID,
                entity.TOrganize_Fk,
                entity.TOrganizeExtDESC,
                entity.TelephoneNO,
                entity.Fax,
                entity.EMail,
                entity.WEBAddress,
                entity.Address,
                entity.PostCode,
                entity.Contacter,
                entity.VorgType,
                entity.AreaCode,
                entity.TradeType,
                entity.ORGStyle,
                entity.ORGKind,
                entity.JuridicalPerson,
                entity.LiscenseNO,
                entity.EnrollAddr,
                entity.BankName,
                entity.BankAccountNO,
                entity.TaxNO,
                entity.TaxRate,
                entity.InvoiceHeader,
                entity.MoneyType,
                entity.ForeignName,
                entity.SubjectNO,
                entity.CreditClass,
                entity.CreditMax,
                entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                CreateTime = entity.CreateTime == null ? "" : ((DateTime)entity.CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                entity.CreateUserId,
                entity.EditUserId,
                entity.EditContent,
                entity.IsTemp,
                entity.IsChecked,
                entity.IsValid,
                entity.OrderNo,
                entity.DelFlag,
                entity.IsFlowEnd
            };
            string json = JsonHelper.ToJson(vm);
            return Content(json);
        }


        /// <summary>
        /// Creates a record when KeyValue is null or empty and updates the record it names
        /// otherwise, returning a JsonMessage with Success and Code "1" or "-1".
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TOrganizeExt formT)
        {
            try
            {
                // Stays a fresh entity only on the create path; the edit path replaces it with the
                // loaded record.
                TOrganizeExt entity = new TOrganizeExt() { };
                // The message is chosen by KeyValue == "", while the branch below uses
                // string.IsNullOrEmpty.
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _ITOrganizeExtBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets a fresh GUID. The next lines can still replace it with a
                    // non-empty id from the form.
                    entity.TOrganizeExtOID = Guid.NewGuid();
                }
                // An empty posted id takes the entity's id, so the id comparison below finds no
                // change and the id is kept.
                if (formT.TOrganizeExtOID == Guid.Empty) formT.TOrganizeExtOID = entity.TOrganizeExtOID;
                // Each field follows this pattern: on edit, if old and new differ, append user
                // name, DateTime.Now in current-culture text, "Field:old=>new" and "<br/>". For
                // example, TelephoneNO changed from 123 to 456 appends "TelephoneNO:123=>456<br/>"
                // after the user and time. The log reads the old value, so it must run before the
                // assignment on the next line.
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TOrganizeExtOID == formT.TOrganizeExtOID ? "" : CurrentLoginUser.UserName + DateTime.Now + "TOrganizeExtOID:" + entity.TOrganizeExtOID + "=>" + formT.TOrganizeExtOID + "<br/>";
                // After this, the entity takes the posted id; on create that may differ from the
                // generated GUID.
                entity.TOrganizeExtOID = formT.TOrganizeExtOID;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TOrganize_Fk == formT.TOrganize_Fk ? "" : CurrentLoginUser.UserName + DateTime.Now + "TOrganize_Fk:" + entity.TOrganize_Fk + "=>" + formT.TOrganize_Fk + "<br/>";
                entity.TOrganize_Fk = formT.TOrganize_Fk;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TOrganizeExtDESC == formT.TOrganizeExtDESC ? "" : CurrentLoginUser.UserName + DateTime.Now + "TOrganizeExtDESC:" + entity.TOrganizeExtDESC + "=>" + formT.TOrganizeExtDESC + "<br/>";
                entity.TOrganizeExtDESC = formT.TOrganizeExtDESC;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TelephoneNO == formT.TelephoneNO ? "" : CurrentLoginUser.UserName + DateTime.Now + "TelephoneNO:" + entity.TelephoneNO + "=>" + formT.TelephoneNO + "<br/>";
                entity.TelephoneNO = formT.TelephoneNO;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Fax == formT.Fax ? "" : CurrentLoginUser.UserName + DateTime.Now + "Fax:" + entity.Fax + "=>" + formT.Fax + "<br/>";
                entity.Fax = formT.Fax;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.EMail == formT.EMail ? "" : CurrentLoginUser.UserName + DateTime.Now + "EMail:" + entity.EMail + "=>" + formT.EMail + "<br/>";
                entity.EMail = formT.EMail;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.WEBAddress == formT.WEBAddress ? "" : CurrentLoginUser.UserName + DateTime.Now + "WEBAddress:" + entity.WEBAddress + "=>" + formT.WEBAddress + "<br/>";
                entity.WEBAddress = formT.WEBAddress;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Address == formT.Address ? "" : CurrentLoginUser.UserName + DateTime.Now + "Address:" + entity.Address + "=>" + formT.Address + "<br/>";
                entity.Address = formT.Address;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.PostCode == formT.PostCode ? "" : CurrentLoginUser.UserName + DateTime.Now + "PostCode:" + entity.PostCode + "=>" + formT.PostCode + "<br/>";
                entity.PostCode = formT.PostCode;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Contacter == formT.Contacter ? "" : CurrentLoginUser.UserName + DateTime.Now + "Contacter:" + entity.Contacter + "=>" + formT.Contacter + "<br/>";
                entity.Contacter = formT.Contacter;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.VorgType == formT.VorgType ? "" : CurrentLoginUser.UserName + DateTime.Now + "VorgType:" + entity.VorgType + "=>" + formT.VorgType + "<br/>";
                entity.VorgType = formT.VorgType;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.AreaCode == formT.AreaCode ? "" : CurrentLoginUser.UserName + DateTime.Now + "AreaCode:" + entity.AreaCode + "=>" + formT.AreaCode + "<br/>";
                entity.AreaCode = formT.AreaCode;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TradeType == formT.TradeType ? "" : CurrentLoginUser.UserName + DateTime.Now + "TradeType:" + entity.TradeType + "=>" + formT.TradeType + "<br/>";
                entity.TradeType = formT.TradeType;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.ORGStyle == formT.ORGStyle ? "" : CurrentLoginUser.UserName + DateTime.Now + "ORGStyle:" + entity.ORGStyle + "=>" + formT.ORGStyle + "<br/>";
                entity.ORGStyle = formT.ORGStyle;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.ORGKind == formT.ORGKind ? "" : CurrentLoginUser.UserName + DateTime.Now + "ORGKind:" + entity.ORGKind + "=>" + formT.ORGKind + "<br/>";
                entity.ORGKind = formT.ORGKind;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.JuridicalPerson == formT.JuridicalPerson ? "" : CurrentLoginUser.UserName + DateTime.Now + "JuridicalPerson:" + entity.JuridicalPerson + "=>" + formT.JuridicalPerson + "<br/>";
                entity.JuridicalPerson = formT.JuridicalPerson;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.LiscenseNO == formT.LiscenseNO ? "" : CurrentLoginUser.UserName + DateTime.Now + "LiscenseNO:" + entity.LiscenseNO + "=>" + formT.LiscenseNO + "<br/>";
                entity.LiscenseNO = formT.LiscenseNO;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.EnrollAddr == formT.EnrollAddr ? "" : CurrentLoginUser.UserName + DateTime.Now + "EnrollAddr:" + entity.EnrollAddr + "=>" + formT.EnrollAddr + "<br/>";
                entity.EnrollAddr = formT.EnrollAddr;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.BankName == formT.BankName ? "" : CurrentLoginUser.UserName + DateTime.Now + "BankName:" + entity.BankName + "=>" + formT.BankName + "<br/>";
                entity.BankName = formT.BankName;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.BankAccountNO == formT.BankAccountNO ? "" : CurrentLoginUser.UserName + DateTime.Now + "BankAccountNO:" + entity.BankAccountNO + "=>" + formT.BankAccountNO + "<br/>";
                entity.BankAccountNO = formT.BankAccountNO;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TaxNO == formT.TaxNO ? "" : CurrentLoginUser.UserName + DateTime.Now + "TaxNO:" + entity.TaxNO + "=>" + formT.TaxNO + "<br/>";
                entity.TaxNO = formT.TaxNO;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.TaxRate == formT.TaxRate ? "" : CurrentLoginUser.UserName + DateTime.Now + "TaxRate:" + entity.TaxRate + "=>" + formT.TaxRate + "<br/>";
                entity.TaxRate = formT.TaxRate;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.InvoiceHeader == formT.InvoiceHeader ? "" : CurrentLoginUser.UserName + DateTime.Now + "InvoiceHeader:" + entity.InvoiceHeader + "=>" + formT.InvoiceHeader + "<br/>";
                entity.InvoiceHeader = formT.InvoiceHeader;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.MoneyType == formT.MoneyType ? "" : CurrentLoginUser.UserName + DateTime.Now + "MoneyType:" + entity.MoneyType + "=>" + formT.MoneyType + "<br/>";
                entity.MoneyType = formT.MoneyType;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.ForeignName == formT.ForeignName ? "" : CurrentLoginUser.UserName + DateTime.Now + "ForeignName:" + entity.ForeignName + "=>" + formT.ForeignName + "<br/>";
                entity.ForeignName = formT.ForeignName;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.SubjectNO == formT.SubjectNO ? "" : CurrentLoginUser.UserName + DateTime.Now + "SubjectNO:" + entity.SubjectNO + "=>" + formT.SubjectNO + "<br/>";
                entity.SubjectNO = formT.SubjectNO;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.CreditClass == formT.CreditClass ? "" : CurrentLoginUser.UserName + DateTime.Now + "CreditClass:" + entity.CreditClass + "=>" + formT.CreditClass + "<br/>";
                entity.CreditClass = formT.CreditClass;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.CreditMax == formT.CreditMax ? "" : CurrentLoginUser.UserName + DateTime.Now + "CreditMax:" + entity.CreditMax + "=>" + formT.CreditMax + "<br/>";
                entity.CreditMax = formT.CreditMax;
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Sys_Creater == formT.Sys_Creater ? "" : CurrentLoginUser.UserName + DateTime.Now + "Sys_Creater:" + entity.Sys_Creater + "=>" + formT.Sys_Creater + "<br/>";
                entity.Sys_Creater = formT.Sys_Creater;
                // Sys_CreateTime is the last field copied. The entity's other fields, such as
                // CreateUserId, EditDate, IsValid and DelFlag, are not set from formT here.
                entity.EditContent += string.IsNullOrEmpty(KeyValue) || entity.Sys_CreateTime == formT.Sys_CreateTime ? "" : CurrentLoginUser.UserName + DateTime.Now + "Sys_CreateTime:" + entity.Sys_CreateTime + "=>" + formT.Sys_CreateTime + "<br/>";
                entity.Sys_CreateTime = formT.Sys_CreateTime;
                // A single save; an exception from it, or from the Guid.Parse and LoadFromId
                // above, becomes the "-1" reply in the catch.
                _ITOrganizeExtBll.SaveOrUpdate(entity);

                // Code "1" marks success for the client.
                var jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = msg;

                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Failures are sent with HTTP success as JSON content, with Success false, Code
                // "-1" and the exception message appended.
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
            }
        }


        /// <summary>
        /// Deletes every record whose id is listed in the comma-separated KeyValues.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool ishave = true;
                string msg = "删除失败。";

                // "a,b" yields two ids. An empty string yields one empty id, which Guid.Parse
                // rejects.
                var values = KeyValues.Split(',');
                foreach (var id in values)
                {
                    msg = "有被引用的地方，不能删除。";
                }

                // Ids are parsed and deleted one at a time. If one is not a GUID, those before it
                // are already deleted when the catch reports failure.
                if (ishave)
                {
                    //删除
                    foreach (var id in values)
                        _ITOrganizeExtBll.Delete(Guid.Parse(id));
                    msg = "删除成功。";
                }

                // The success reply carries whatever msg holds at this point.
                var jsonMsg = new JsonMessage();
                jsonMsg.Success = true;
                jsonMsg.Code = "1";
                jsonMsg.Message = msg;

                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, including a null KeyValues or a bad id, is reported as JSON with
                // Code "-1".
                JsonMessage jsonMsg = new JsonMessage();
                jsonMsg.Success = false;
                jsonMsg.Code = "-1";
                jsonMsg.Message = "操作失败：" + ex.Message;
                return Content(jsonMsg.ToString());
            }
        }


        /// <summary>
        /// Stores one uploaded file under ~/Upload/File and returns JSON describing it; FolderId is
        /// only echoed back.
        /// </summary>
        public ActionResult SubmitUploadify(string FolderId, HttpPostedFileBase Filedata)
        {
            try
            {
                // Every upload waits one second before any check runs.
                System.Threading.Thread.Sleep(1000);
                var err = "";
                // A missing file, empty name or zero length gets 404 instead of the JSON reply.
                if (Filedata == null || string.IsNullOrEmpty(Filedata.FileName) || Filedata.ContentLength == 0)
                {
                    return HttpNotFound(); ;
                }

                // The stored file name is this new id plus the original extension, so the client's
                // file name is not used on disk.
                var UploadFileId = CommonHelper.GetGuid;
                long fileSize = Filedata.ContentLength;
                string fileEextension = System.IO.Path.GetExtension(Filedata.FileName);
                // Extensions CommonHelper.IsServerScript flags are refused with 404 before
                // anything is written.
                if (CommonHelper.IsServerScript(fileEextension)) return HttpNotFound();
                // Gives a path like ~/Upload/File/userid/yyyyMMdd/<id><ext>, grouping uploads in
                // one folder per day under the literal "userid" segment.
                string fileViewUrl = string.Format("~/Upload/File/{0}/{1}/{2}{3}", "userid", DateTime.Now.ToString("yyyyMMdd"), UploadFileId, fileEextension);
                // 归档到服务器路径
                string fileFullName = Server.MapPath(fileViewUrl);
                string fileDir = System.IO.Path.GetDirectoryName(fileFullName);
                // CreateDirectory creates missing parent folders and does nothing if the folder
                // exists.
                System.IO.Directory.CreateDirectory(fileDir);
                // If a file already sits at that path it is not overwritten, and the reply below
                // is still sent.
                if (!System.IO.File.Exists(fileFullName))
                {
                    Filedata.SaveAs(fileFullName);
                }
                // Describes the stored file for the client; the thumbnail fields are always empty
                // strings.
                var data = new
                {
                    UploadFileId,
                    FolderId,
                    filename = Filedata.FileName,
                    fileWebPath = fileViewUrl,
                    Size = fileSize.ToString(),
                    ext = fileEextension,
                    thumbnailData = "",
                    ThumbnailSize = "",
                    thumbnailExt = ""
                };
                // err stays "" on every path that reaches here.
                var result = new
                {
                    err,
                    data
                };
                return Content(JsonHelper.ToJson(result));
            }
            catch (Exception ex)
            {
                // Errors come back as the bare exception message, not as the err/data JSON shape.
                return Content(ex.Message);
            }
        }

    }
}
