/*
 * Serves an MVC area controller for PFee records and yearly dues plans
 * (PaymentPartyMembershipDues): JSON grid and dropdown listings, loading one record, saving,
 * deleting, and an Excel import. The import runs GetExcel, then CheckFile, then builds a workbook,
 * then ExcelCorrect, which checks every data row and paints faulty cells red. Only when all rows
 * pass does ExcelToDB run, saving one dues plan per row. The checks lean on IsPersonExist,
 * IsPersonInPartyBranch, HasPersonPlanedThisYear and IsNumeric, while the plan grid uses
 * GetPayedTotal to split each plan into paid and remaining amounts. Services sit in public
 * properties, and user lookup and login context come from the base controller.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Actions here return JSON text built from anonymous objects, or JsonMessage strings for
    /// writes, rather than views; ManageFeePlan and one fallback in GetExcel are the only view
    /// results.
    /// </summary>
    public class PFeeController : PublicController
    {
        /// <summary>
        /// Business service for PFee rows; grid, dropdown, load, save and delete all go through it
        /// without a null check, so it must be set before any action runs.
        /// </summary>
        public IPFeeBll _IPFeeBll { get; set; }
        /// <summary>
        /// Business service for yearly dues plans; the import saves through it, the duplicate-plan
        /// check queries it, and the plan grid lists from it.
        /// </summary>
        public IPaymentPartyMembershipDuesBll _IPaymentPartyMembershipDuesBll { get; set; }
        /// <summary>
        /// Organization service; the import resolves a branch name to an organization key with it,
        /// and the plan grid maps a stored key back to a name.
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }
        /// <summary>
        /// jqgridparam is passed by ref into the service, which fills total, page and records, so
        /// those are read only after the query returns. Each row costs one extra user lookup to
        /// turn the creator Guid into a user name; an empty Guid yields "" and no lookup. Nullable
        /// dates become "yyyy-MM-dd HH:mm:ss" with invariant culture, or "" when null, so the
        /// client always gets a string.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pFeeOID)
        {
            // Timing starts before the query so costtime in the reply covers the database work and
            // the row mapping.
            Stopwatch sw = CommonHelper.TimerStart();
            // Keywords filter and paging both happen inside the service; this action only reshapes
            // what comes back.
            IList<PFee> dataList = _IPFeeBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = from entity in dataList
                       select new
                       {
                           // One user lookup per row with a non-empty creator, run while the JSON
                           // is built, since the query is enumerated there.
                           Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           entity.PFeeOID,
                           entity.PayUserName,
                           entity.PayUserID,
                           entity.OrgName,
                           entity.OrgID,
                           entity.NeedToPay,
                           entity.RealToPay,
                           entity.PayType,
                           ValidStartTime = entity.ValidStartTime == null ? "" : ((DateTime)entity.ValidStartTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           ValidFinishTime = entity.ValidFinishTime == null ? "" : ((DateTime)entity.ValidFinishTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PayedTime = entity.PayedTime == null ? "" : ((DateTime)entity.PayedTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           entity.IsOverDue,
                           entity.PayTerminal,
                           entity.Qrcode,
                           entity.Status,
                           entity.IDN,
                           entity.StartFlowFlag,
                           entity.IsFlowEnd,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater1 = entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           entity.EditUserId,
                           entity.IsTemp,
                           entity.IsChecked,
                           entity.IsValid,
                           entity.DelFlag,
                           entity.OrderNo,
                           entity.Backup1,
                           entity.Backup2,
                           entity.Backup3,
                           entity.Backup4,
                           entity.Backup5
                       }
            };
            // Serialized by JsonHelper and sent as plain content, so the grid parses the text
            // itself.
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Same row shape and paging contract as ListJsonForGrid; only the service query differs
        /// (FindSelfUnstartInfo), so both projections must be changed together to keep the grid
        /// columns in step.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pFeeOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            // The ref parameter again carries back the paging totals that the object below reads.
            IList<PFee> dataList = _IPFeeBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = from entity in dataList
                       select new
                       {
                           // Creator names are resolved per row here as well; Guid.Empty
                           // short-circuits to "".
                           Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           entity.PFeeOID,
                           entity.PayUserName,
                           entity.PayUserID,
                           entity.OrgName,
                           entity.OrgID,
                           entity.NeedToPay,
                           entity.RealToPay,
                           entity.PayType,
                           ValidStartTime = entity.ValidStartTime == null ? "" : ((DateTime)entity.ValidStartTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           ValidFinishTime = entity.ValidFinishTime == null ? "" : ((DateTime)entity.ValidFinishTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           PayedTime = entity.PayedTime == null ? "" : ((DateTime)entity.PayedTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           entity.IsOverDue,
                           entity.PayTerminal,
                           entity.Qrcode,
                           entity.Status,
                           entity.IDN,
                           entity.StartFlowFlag,
                           entity.IsFlowEnd,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater1 = entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           entity.EditUserId,
                           entity.IsTemp,
                           entity.IsChecked,
                           entity.IsValid,
                           entity.DelFlag,
                           entity.OrderNo,
                           entity.Backup1,
                           entity.Backup2,
                           entity.Backup3,
                           entity.Backup4,
                           entity.Backup5
                       }
            };
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// Feeds a dropdown with id/text pairs. A non-empty PFeeOID asks for that record by id,
        /// which lets a saved value show in the control; otherwise the same keyword-and-paging
        /// search as the grid is used.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PFeeOID)
        {
            // The empty list is replaced on both branches; it only gives dataList a value before
            // the choice.
            IList<PFee> dataList = new List<PFee>();
            // Both null and "" count as no id, so either falls through to the paged search.
            if (PFeeOID != null && PFeeOID != "")
                dataList = _IPFeeBll.FindListById(PFeeOID);
            else
                dataList = _IPFeeBll.FindListByForeignKeys(ref jqgridparam, keywords);
            // id and text are the field names the dropdown reads; PFeeOID and PayUserName are
            // repeated under their own names for callers that use those.
            var jsonData = from entity in dataList
                           select new
                           {
                               id = entity.PFeeOID,
                               text = entity.PayUserName,
                               entity.PFeeOID,
                               entity.PayUserName
                           };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Returns one PFee as form data. With no KeyValue it returns defaults for a blank form. A
        /// KeyValue that is not a Guid makes the Guid constructor throw, which this action does not
        /// catch. ValidateInput(false) turns off ASP.NET request validation for this action.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            // Starts null; each branch below assigns it before the projection reads it.
            PFee entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Loads the stored row; the projection reads it at once, so the service must
                // return an entity for any key passed here.
                entity = _IPFeeBll.LoadFromId(new Guid(KeyValue));
            }
            else
            {
                // A new PFee gives the defaults below: empty strings, zeros, now-stamped dates and
                // true flags.
                entity = new PFee();
            }
            // Null dates fall back to DateTime.Now.ToString(), which uses the server's current
            // culture and not the invariant format used for stored dates. A new record is handed a
            // fresh PFeeOID, IDN defaults to the logged-in user's IDN, and null boolean flags
            // default to true.
            var jsonData = new
            {
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                PFeeOID = entity.PFeeOID == Guid.Empty ? Guid.NewGuid() : entity.PFeeOID,
                PayUserName = entity.PayUserName == null ? "" : entity.PayUserName,
                PayUserID = entity.PayUserID != Guid.Empty ? entity.PayUserID : Guid.Empty,
                OrgName = entity.OrgName == null ? "" : entity.OrgName,
                OrgID = entity.OrgID != Guid.Empty ? entity.OrgID : Guid.Empty,
                NeedToPay = entity.NeedToPay == 0 ? 0 : entity.NeedToPay,
                RealToPay = entity.RealToPay == 0 ? 0 : entity.RealToPay,
                PayType = entity.PayType == null ? "" : entity.PayType,
                ValidStartTime = entity.ValidStartTime == null ? DateTime.Now.ToString() : ((DateTime)entity.ValidStartTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                ValidFinishTime = entity.ValidFinishTime == null ? DateTime.Now.ToString() : ((DateTime)entity.ValidFinishTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                PayedTime = entity.PayedTime == null ? DateTime.Now.ToString() : ((DateTime)entity.PayedTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                IsOverDue = entity.IsOverDue == null ? true : entity.IsOverDue,
                PayTerminal = entity.PayTerminal == null ? "" : entity.PayTerminal,
                Qrcode = entity.Qrcode == null ? "" : entity.Qrcode,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater1 = entity.Sys_Creater != Guid.Empty ? entity.Sys_Creater : Guid.Empty,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId != Guid.Empty ? entity.EditUserId : Guid.Empty,
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5

            };
            // The reply carries plain field names so the client can fill form inputs by name.
            return Content(JsonHelper.ToJson(jsonData));
        }
        /// <summary>
        /// Creates a PFee when KeyValue is empty, otherwise updates the row it names. Form values
        /// overwrite the entity field by field, so fields not copied here (EditDate, EditUserId,
        /// IsTemp and the like) keep their loaded values on edit or their defaults on create.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PFee formT)
        {
            PFee entity;
            // The success text is fixed up front from the mode: "新增成功。" for create, "编辑成功。" for
            // edit.
            string strMsg = string.IsNullOrEmpty(KeyValue) == true ? "新增成功。" : "编辑成功。";
            try
            {
                // The blank entity is used only for create; on edit it is replaced by the loaded
                // row.
                entity = new PFee();
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    // A malformed KeyValue throws here and lands in the catch, giving a Code "-1"
                    // reply.
                    entity = _IPFeeBll.LoadFromId(new Guid(KeyValue));
                }
                else
                {
                    // A new key is made on the server, so any PFeeOID sent with the form is
                    // ignored on create.
                    entity.PFeeOID = Guid.NewGuid();
                }
                entity.PayUserName = formT.PayUserName;
                entity.PayUserID = formT.PayUserID;
                entity.OrgName = formT.OrgName;
                entity.OrgID = formT.OrgID;
                entity.NeedToPay = formT.NeedToPay;
                entity.RealToPay = formT.RealToPay;
                entity.PayType = formT.PayType;
                entity.ValidStartTime = formT.ValidStartTime;
                entity.ValidFinishTime = formT.ValidFinishTime;
                entity.PayedTime = formT.PayedTime;
                entity.IsOverDue = formT.IsOverDue;
                entity.PayTerminal = formT.PayTerminal;
                entity.Qrcode = formT.Qrcode;
                entity.Status = formT.Status;
                // IDN is always taken from the current login, not from the form, so saving moves
                // the record to the saving user's IDN.
                entity.IDN = CurrentLoginUser.IDN;
                // Every save, create or edit, puts the flow flags back to not-started and
                // not-ended.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // Creation time and creator are stamped only on create; an edit keeps the stored
                // values.
                if (String.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // One call covers insert and update; the service tells them apart.
                _IPFeeBll.SaveOrUpdate(entity);
                // Code "1" with Success true is the success form the client expects; the catch
                // below answers Code "-1".
                JsonMessage json = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // The exception text is appended to "操作失败：" and returned to the caller.
                JsonMessage json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }
        /// <summary>
        /// Deletes PFee rows whose Guids arrive as one comma-separated string, such as "a,b,c".
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool HaveRef = true;
                string strMsg = "删除失败。";
                // Split keeps empty pieces, so a trailing comma yields an empty id that new Guid
                // rejects, which ends in the catch.
                string[] strIds = KeyValues.Split(',');
                foreach (string strId in strIds)
                {
                    strMsg = "有被引用的地方，不能删除。";
                }
                // HaveRef is set to true above and not changed, so this branch runs for every
                // request that reaches it.
                if (HaveRef == true)
                {
                    // Ids are deleted one by one in list order; if the third id is malformed, the
                    // first two are already deleted when the catch replies with failure.
                    foreach (string strId in strIds)
                    {
                        _IPFeeBll.Delete(new Guid(strId));
                    }
                    // Overwrites whatever message the loop above set.
                    strMsg = "删除成功。";
                }
                // Success is reported with the current strMsg once every id has been processed
                // without an exception.
                JsonMessage json = new JsonMessage { Success = true, Code = "1", Message = strMsg };
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage json = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(json.ToString());
            }
        }

        /// <summary>
        /// Handles an Excel upload field named "fileExcel". It validates the file, opens it as a
        /// workbook, runs ExcelCorrect over all rows, and either saves the rows through ExcelToDB
        /// or sends back the marked-up workbook bytes with status "failed". Every JSON reply uses
        /// DenyGet, matching the HttpPost attribute.
        /// </summary>
        [HttpPost]
        public ActionResult GetExcel()
        {
            // A missing form field goes to the final else and the "未读取到文件" reply.
            if (Request.Files["fileExcel"] != null)
            {
                // Holds the error text that ExcelToDB reports through its ref parameter.
                string LogExcel = "";
                HttpPostedFileBase fileImport = Request.Files["fileExcel"];
                string Mes = "";
                // CheckFile adds its reason to Mes and returns false at the first failed check.
                if (CheckFile(fileImport, ref Mes) == false)
                {
                    return Json(new { status = "failed", msg = "错误信息：" + Mes }, JsonRequestBehavior.DenyGet);
                }
                // The using block disposes the upload stream when the action leaves by any return
                // inside it.
                using (Stream stream = fileImport.InputStream)
                {
                    using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.Default))
                    {
                        IWorkbook Workbook = null;
                        // Lower-casing makes the extension test match ".XLSX" as well as ".xlsx".
                        string FN = fileImport.FileName.ToLower();
                        try
                        {
                            // ".xlsx" must be tested first because ".xls" is a substring of it:
                            // "plan.xlsx" would also pass the .xls test and be opened with the
                            // wrong reader.
                            if (FN.IndexOf(".xlsx") > 0)
                            {
                                // XSSF reads the Office Open XML format behind .xlsx.
                                Workbook = new XSSFWorkbook(stream);
                            }
                            else if (FN.IndexOf(".xls") > 0)
                            {
                                // HSSF reads the older binary format behind .xls.
                                Workbook = new HSSFWorkbook(stream);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A corrupt or mislabeled file fails when the workbook is built; the
                            // library message goes to the client.
                            LogExcel = ex.Message;
                            return Json(new { status = "failed", msg = "错误信息：" + LogExcel }, JsonRequestBehavior.DenyGet);
                        }

                        // Every data row is checked before anything is saved, so a single bad row
                        // blocks the whole import and no partial save starts from this path.
                        if (ExcelCorrect(Workbook) == false)
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                // The workbook now holds ExcelCorrect's red marks and reason
                                // cells; writing it out lets the client offer the marked file for
                                // download.
                                Workbook.Write(ms);
                                // Rewinds the stream after writing; ToArray copies the whole
                                // buffer either way.
                                ms.Seek(0, SeekOrigin.Begin);
                                if (FN.IndexOf(".xlsx") > 0)
                                {
                                    // The marked .xlsx bytes go back in the id field with the
                                    // matching content type so the client can rebuild the file.
                                    return Json(new { status = "failed", msg = "xlsx文件内容有问题！", type = "xlsx", contenttype = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", id = ms.ToArray() }, JsonRequestBehavior.DenyGet);
                                }
                                else if (FN.IndexOf(".xls") > 0)
                                {
                                    // Same reply for .xls with the legacy Excel content type.
                                    return Json(new { status = "failed", msg = "xls文件内容有问题！", type = "xls", contenttype = "application/vnd.ms-excel", id = ms.ToArray() }, JsonRequestBehavior.DenyGet);
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                // ExcelToDB stops at the first row that throws and hands back that
                                // message; rows saved before it stay saved.
                                if (ExcelToDB(Workbook, ref LogExcel) == false)
                                {
                                    return Json(new { status = "failed", msg = "错误信息：" + LogExcel }, JsonRequestBehavior.DenyGet);
                                }
                                // Reached only when every data row was processed without an
                                // exception.
                                return Json(new { status = "success", msg = "上传成功！" }, JsonRequestBehavior.DenyGet);
                            }
                            catch (Exception ex)
                            {
                                // Catches exceptions that escape ExcelToDB's own per-row handling,
                                // such as one thrown while it reads the header row.
                                return Json(new { status = "failed", msg = "错误信息：" + ex.Message }, JsonRequestBehavior.DenyGet);
                            }
                        }
                        // Closes the workbook on the one path that leaves the inner blocks without
                        // returning.
                        Workbook.Close();
                    }
                }
                // Returns the PreviewOnline view only when control falls out of the using blocks
                // without an earlier return.
                return View("PreviewOnline");
            }
            else
            {
                // No file field at all gets this fixed message, not a validation reason.
                return Json(new { status = "failed", msg = "未读取到文件，请联系管理员！" }, JsonRequestBehavior.DenyGet);
            }
        }
        /// <summary>
        /// Checks run in order and return false at the first failure, so Mes holds one reason,
        /// appended to whatever it held before. Passing requires a file name, a non-zero
        /// ContentLength, an extension of .xlsx or .xls in any letter case, and a non-empty stream.
        /// </summary>
        private bool CheckFile(HttpPostedFileBase fileImport, ref string Mes)
        {
            if (string.IsNullOrEmpty(fileImport.FileName))
            {
                Mes += "请选择导入文件!";
                return false;
            }

            if (fileImport == null || fileImport.ContentLength == 0)
            {
                Mes += "文件为空!";
                return false;
            }

            // GetExtension takes the text from the last dot, so "dues.final.XLSX" gives ".xlsx"
            // after ToLower.
            string fileType = Path.GetExtension(fileImport.FileName).ToString().ToLower();

            // Only these two extensions pass, which is what lets GetExcel assume one of its two
            // workbook readers applies.
            if (!fileType.Equals(".xlsx") && !fileType.Equals(".xls"))
            {
                Mes += "文件类型不对,导入文件只能是Excel文件!";
                return false;
            }

            // A second emptiness check on the stream itself, after the ContentLength check above.
            if (fileImport.InputStream.Length == 0)
            {
                Mes += "文件无内容!";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Saves one PaymentPartyMembershipDues per data row of the first sheet. Columns are found
        /// by header text, not by position. The first exception stops the loop, sets Mes, and
        /// returns false, and rows already saved are kept. It is meant to run only after
        /// ExcelCorrect accepted the same workbook.
        /// </summary>
        public bool ExcelToDB(IWorkbook Workbook, ref string Mes)
        {

            bool b = true;
            // Only the first sheet is read; any other sheets are ignored.
            ISheet sheet = Workbook.GetSheetAt(0);
            IRow row;
            Dictionary<string, int> List_Str_Int = new Dictionary<string, int>();
            // The header row is the one after the first stored row; with FirstRowNum 0 the headers
            // are read from row 1.
            int FirstRow = sheet.FirstRowNum + 1;  //计算首行
            int LastRow = sheet.LastRowNum;
            // This header read is outside the row try below, so a missing header row throws
            // straight out of this method.
            row = sheet.GetRow(FirstRow);
            int FirstCell = row.FirstCellNum;
            int LastCell = row.LastCellNum;
            // Maps header text to column index; a repeated header keeps its last column, since the
            // indexer overwrites. Headers "姓名" at 2 and "姓名" again at 5 leave 5.
            for (int j = FirstCell; j < LastCell; j++)
            {
                List_Str_Int[row.GetCell(j).ToString().Trim()] = j;
            }
            // Data starts at row index 2 whatever FirstRow is, so with FirstRowNum 0 the rows are
            // 0 (skipped), 1 (headers), then 2 onward as data.
            for (int i = 2; i <= LastRow; i++)
            {
                try
                {
                    // GetRow returns null for a row never written, and such rows are skipped.
                    row = sheet.GetRow(i);
                    if (row != null)
                    {
                        // A missing header name throws KeyNotFoundException, which the catch turns
                        // into a failed import with that message.
                        int cell1 = List_Str_Int["人员标识"];
                        string personid = row.GetCell(cell1) != null ? row.GetCell(cell1).ToString() : "";
                        // Rows with no person id are skipped without an error, which lets trailing
                        // blank rows pass.
                        if (string.IsNullOrEmpty(personid)) { continue; }
                        int cell2 = List_Str_Int["财务编码"];
                        string FinancialNo = row.GetCell(cell2) != null ? row.GetCell(cell2).ToString() : "";
                        // Rows without a financial number are skipped the same way.
                        if (string.IsNullOrEmpty(FinancialNo)) { continue; }
                        // cell3 looks up the same "人员标识" header as cell1, so the user below is
                        // found from the person id column.
                        int cell3 = List_Str_Int["人员标识"];
                        int cell4 = List_Str_Int["支部名称"];
                        int cell5 = List_Str_Int["年份"];
                        int cell6 = List_Str_Int["1月"];
                        int cell7 = List_Str_Int["2月"];
                        int cell8 = List_Str_Int["3月"];
                        int cell9 = List_Str_Int["4月"];
                        int cell10 = List_Str_Int["5月"];
                        int cell11 = List_Str_Int["6月"];
                        int cell12 = List_Str_Int["7月"];
                        int cell13 = List_Str_Int["8月"];
                        int cell14 = List_Str_Int["9月"];
                        int cell15 = List_Str_Int["10月"];
                        int cell16 = List_Str_Int["11月"];
                        int cell17 = List_Str_Int["12月"];
                        int cell18 = List_Str_Int["合计"];
                        int cell19 = List_Str_Int["备注"];

                        // Each row makes a new plan with its own Guid; nothing here checks for an
                        // existing plan, since ExcelCorrect's HasPersonPlanedThisYear check covers
                        // that.
                        PaymentPartyMembershipDues PaymentPM = new PaymentPartyMembershipDues();
                        PaymentPM.PPmdOID = Guid.NewGuid();
                        PaymentPM.FinancialNo = row.GetCell(cell2).ToString();
                        // The person id text must parse as a Guid; otherwise the constructor
                        // throws and the import stops at this row.
                        PaymentPM.TUserOID = _ITUserBll.FindEntityByGet(new Guid(row.GetCell(cell3).ToString()));
                        PaymentPM.PartyBranchName = row.GetCell(cell4).ToString();
                        // Finds organizations whose OrgName equals the branch cell text exactly;
                        // the first match supplies the branch key.
                        IList<TOrganize> Orglist = _ITOrganizeBll.FindListByPropertyHql(new string[] { TOrganize.PropertyNameOrgName }, new string[] { row.GetCell(cell4).ToString() }, new string[] { "=" }, "");
                        // With no matching organization the branch key is left as an empty Guid,
                        // and the plan grid then shows "" for the branch.
                        PaymentPM.PartyBranch_FK = Orglist.Count != 0 ? (Orglist.First().TOrganizeOID) : new Guid();
                        PaymentPM.Sys_CreateTime = DateTime.Now;
                        // The creator is the logged-in user, not the person in the row.
                        PaymentPM.Sys_Creater = CurrentLoginUser.TUserOID;
                        // Year and monthly amounts go through the cells' text; text that is not a
                        // number makes Parse throw and stops the import at this row.
                        PaymentPM.YearPay = Int32.Parse(row.GetCell(cell5).ToString());
                        PaymentPM.Jan = decimal.Parse(row.GetCell(cell6).ToString());
                        PaymentPM.Feb = decimal.Parse(row.GetCell(cell7).ToString());
                        PaymentPM.Mar = decimal.Parse(row.GetCell(cell8).ToString());
                        PaymentPM.Apr = decimal.Parse(row.GetCell(cell9).ToString());
                        PaymentPM.May = decimal.Parse(row.GetCell(cell10).ToString());
                        PaymentPM.Jun = decimal.Parse(row.GetCell(cell11).ToString());
                        PaymentPM.Jul = decimal.Parse(row.GetCell(cell12).ToString());
                        PaymentPM.Aug = decimal.Parse(row.GetCell(cell13).ToString());
                        PaymentPM.Sep = decimal.Parse(row.GetCell(cell14).ToString());
                        PaymentPM.Oct = decimal.Parse(row.GetCell(cell15).ToString());
                        PaymentPM.Nov = decimal.Parse(row.GetCell(cell16).ToString());
                        PaymentPM.Dec = decimal.Parse(row.GetCell(cell17).ToString());
                        // Total is read through NumericCellValue rather than the cell text,
                        // matching how ExcelCorrect reads it for the sum check.
                        PaymentPM.Total = decimal.Parse(row.GetCell(cell18).NumericCellValue.ToString());
                        PaymentPM.Remark = row.GetCell(cell19).ToString();
                        // Every month and the whole year start unpaid; GetPayedTotal later sums
                        // only months whose flag has been set.
                        PaymentPM.JanPay = false;
                        PaymentPM.FebPay = false;
                        PaymentPM.MarPay = false;
                        PaymentPM.AprPay = false;
                        PaymentPM.MayPay = false;
                        PaymentPM.JunPay = false;
                        PaymentPM.JulPay = false;
                        PaymentPM.AugPay = false;
                        PaymentPM.SepPay = false;
                        PaymentPM.OctPay = false;
                        PaymentPM.NovPay = false;
                        PaymentPM.DecPay = false;
                        PaymentPM.FinishPay = false;
                        // Saved at once per row, so the import is not one transaction: a failure
                        // on row 10 leaves rows 2 to 9 stored.
                        _IPaymentPartyMembershipDuesBll.Save(PaymentPM);
                    }

                }
                catch (Exception ex)
                {
                    // The first failing row ends the loop; Mes holds only that row's exception
                    // text.
                    b = false;
                    Mes = ex.Message;
                    break;
                }
            }
            return b;
        }

        /// <summary>
        /// Checks every data row of the first sheet and returns false if any row fails, without
        /// stopping at the first. Faulty cells get a red solid fill, and each failing row gets
        /// "导出失败" and a reason in the two cells after column LastCell, so the caller can return the
        /// marked workbook. It writes to the workbook and saves nothing.
        /// </summary>
        public bool ExcelCorrect(IWorkbook Workbook)
        {
            bool b = true;
            ISheet sheet = Workbook.GetSheetAt(0);
            IRow row;

            Dictionary<string, int> List_Str_Int = new Dictionary<string, int>();
            // Header and data rows are located exactly as in ExcelToDB (headers at FirstRowNum +
            // 1, data from index 2), so both methods see the same rows.
            int FirstRow = sheet.FirstRowNum + 1;  //首行
            int LastRow = sheet.LastRowNum;
            row = sheet.GetRow(FirstRow);
            int FirstCell = row.FirstCellNum;
            // LastCellNum is one past the last header cell index; headers in columns 0 to 18 give
            // 19.
            int LastCell = row.LastCellNum;

            ICellStyle ics;
            string nmess, mpns;
            // ErrList remembers the column being checked, so the catch can paint the cell that was
            // being read when an exception hit.
            int ErrList;
            decimal Jan, Feb, Mar, Apr, May, Jun, Jul, Aug, Sep, Oct, Nov, Dec, Total;
            for (int j = FirstCell; j < LastCell; j++)
            {
                List_Str_Int[row.GetCell(j).ToString().Trim()] = j;
            }
            // One shared red style serves every marked cell, rather than a new style per cell.
            ics = Workbook.CreateCellStyle();
            ics.FillForegroundColor = NPOI.HSSF.Util.HSSFColor.Red.Index;
            ics.FillPattern = FillPattern.SolidForeground;
            nmess = ""; mpns = "";
            Jan = 0; Feb = 0; Mar = 0; Apr = 0;
            May = 0; Jun = 0; Jul = 0; Aug = 0;
            Sep = 0; Oct = 0; Nov = 0; Dec = 0;
            Total = 0; ErrList = 0;
            for (int i = 2; i <= LastRow; i++)
            {
                try
                {
                    row = sheet.GetRow(i);

                    if (row != null)
                    {
                        // The reason text and the looked-up user name are cleared for each row so
                        // messages do not spill between rows.
                        nmess = ""; mpns = "";
                        int cell1 = List_Str_Int["人员标识"];
                        ErrList = cell1;
                        string persionGUID = row.GetCell(cell1) != null ? row.GetCell(cell1).ToString() : "";
                        // Rows with no person id are skipped, matching ExcelToDB, so blank rows
                        // neither fail nor count.
                        if (string.IsNullOrEmpty(persionGUID)) { continue; }
                        // On success mpns gets the user's name, which the name check below
                        // compares against.
                        if (IsPersonExist(persionGUID, ref mpns) == false)
                        {
                            nmess += "人员未找到！";
                            row.Cells[cell1].CellStyle = ics; //标红
                        }
                        int cell2 = List_Str_Int["财务编码"];
                        ErrList = cell2;
                        string FinancialNo = row.GetCell(cell2) != null ? row.GetCell(cell2).ToString() : "";
                        if (string.IsNullOrEmpty(FinancialNo))
                        {
                            nmess += "财务编码未找到！";
                            row.Cells[cell2].CellStyle = ics; //标红
                        }

                        int cell3 = List_Str_Int["姓名"];
                        ErrList = cell3;
                        string personname = row.GetCell(cell3) != null ? row.GetCell(cell3).ToString() : "";
                        // Exact string match: when the person is not found mpns stays "", so any
                        // non-empty name is flagged as well.
                        if (personname != mpns)
                        {
                            nmess += "人员名称与GUID不匹配！";
                            row.Cells[cell3].CellStyle = ics; //标红
                        }

                        int cell4 = List_Str_Int["支部名称"];
                        ErrList = cell4;
                        string partybranchname = row.GetCell(cell4) != null ? row.GetCell(cell4).ToString() : "";
                        // Compares the branch cell to the user's own PartyBranchName; a failed
                        // lookup also counts as a mismatch.
                        if (IsPersonInPartyBranch(persionGUID, partybranchname) == false)
                        {
                            nmess += "GUID与党支部不匹配！";
                            row.Cells[cell4].CellStyle = ics; //标红
                        }

                        int cell5 = List_Str_Int["年份"];
                        ErrList = cell5;
                        string YearPay = row.GetCell(cell5) != null ? row.GetCell(cell5).ToString() : "";
                        // IsNumeric parses as a double, so a year such as "2019.5" passes here
                        // even though ExcelToDB later parses the year as an Int32.
                        if (IsNumeric(YearPay) == false)
                        {
                            nmess += "年份信息错误！";
                            row.Cells[cell5].CellStyle = ics; //标红
                        }
                        // A lookup error inside HasPersonPlanedThisYear counts as an existing
                        // plan, so it also fails the row; this case adds a message but paints no
                        // cell.
                        if (HasPersonPlanedThisYear(persionGUID, YearPay) == true)
                        {
                            nmess += mpns + "同志" + YearPay + "年度党费计划已存在，不能重复添加！";
                        }
                        int cell6 = List_Str_Int["1月"];
                        ErrList = cell6;
                        // A blank cell gives "", which IsNumeric rejects; otherwise the numeric
                        // value is read, and a cell whose numeric value cannot be read throws into
                        // the catch below with this column in ErrList.
                        string Jan_S = string.IsNullOrEmpty(row.GetCell(cell6).ToString()) == true ? "" : row.Cells[cell6].NumericCellValue.ToString();
                        if (IsNumeric(Jan_S) == false)
                        {
                            nmess += "1月党费有问题,不是数字！";
                            row.Cells[cell6].CellStyle = ics; //标红
                        }
                        else
                        {
                            // Only a value that passed IsNumeric is stored for the sum check
                            // below.
                            Jan = decimal.Parse(row.GetCell(cell6).NumericCellValue.ToString());
                        }
                        int cell7 = List_Str_Int["2月"];
                        ErrList = cell7;
                        string Feb_S = string.IsNullOrEmpty(row.GetCell(cell7).ToString()) == true ? "" : row.Cells[cell7].NumericCellValue.ToString();
                        if (IsNumeric(Feb_S) == false)
                        {
                            nmess += "2月党费有问题,不是数字！";
                            row.Cells[cell7].CellStyle = ics; //标红
                        }
                        else
                        {
                            Feb = decimal.Parse(row.GetCell(cell7).NumericCellValue.ToString());
                        }
                        int cell8 = List_Str_Int["3月"];
                        ErrList = cell8;
                        string Mar_S = string.IsNullOrEmpty(row.GetCell(cell8).ToString()) == true ? "" : row.Cells[cell8].NumericCellValue.ToString();
                        if (IsNumeric(Mar_S) == false)
                        {
                            nmess += "3月党费有问题,不是数字！";
                            row.Cells[cell8].CellStyle = ics; //标红
                        }
                        else
                        {
                            Mar = decimal.Parse(row.GetCell(cell8).NumericCellValue.ToString());
                        }
                        int cell9 = List_Str_Int["4月"];
                        ErrList = cell9;
                        string Apr_S = string.IsNullOrEmpty(row.GetCell(cell9).ToString()) == true ? "" : row.Cells[cell9].NumericCellValue.ToString();
                        if (IsNumeric(Apr_S) == false)
                        {
                            nmess += "4月党费有问题,不是数字！";
                            row.Cells[cell9].CellStyle = ics; //标红
                        }
                        else
                        {
                            Apr = decimal.Parse(row.GetCell(cell9).NumericCellValue.ToString());
                        }
                        int cell10 = List_Str_Int["5月"];
                        ErrList = cell10;
                        string May_S = string.IsNullOrEmpty(row.GetCell(cell10).ToString()) == true ? "" : row.Cells[cell10].NumericCellValue.ToString();
                        if (IsNumeric(May_S) == false)
                        {
                            nmess += "5月党费有问题,不是数字！";
                            row.Cells[cell10].CellStyle = ics; //标红
                        }
                        else
                        {
                            May = decimal.Parse(row.GetCell(cell10).NumericCellValue.ToString());
                        }
                        int cell11 = List_Str_Int["6月"];
                        ErrList = cell11;
                        string Jun_S = string.IsNullOrEmpty(row.GetCell(cell11).ToString()) == true ? "" : row.Cells[cell11].NumericCellValue.ToString();
                        if (IsNumeric(Jun_S) == false)
                        {
                            nmess += "6月党费有问题,不是数字！";
                            row.Cells[cell11].CellStyle = ics; //标红
                        }
                        else
                        {
                            Jun = decimal.Parse(row.GetCell(cell11).NumericCellValue.ToString());
                        }
                        int cell12 = List_Str_Int["7月"];
                        ErrList = cell12;
                        string Jul_S = string.IsNullOrEmpty(row.GetCell(cell12).ToString()) == true ? "" : row.Cells[cell12].NumericCellValue.ToString();
                        if (IsNumeric(Jul_S) == false)
                        {
                            nmess += "7月党费有问题,不是数字！";
                            row.Cells[cell12].CellStyle = ics; //标红
                        }
                        else
                        {
                            Jul = decimal.Parse(row.GetCell(cell12).NumericCellValue.ToString());
                        }
                        int cell13 = List_Str_Int["8月"];
                        ErrList = cell13;
                        string Aug_S = string.IsNullOrEmpty(row.GetCell(cell13).ToString()) == true ? "" : row.Cells[cell13].NumericCellValue.ToString();
                        if (IsNumeric(Aug_S) == false)
                        {
                            nmess += "8月党费有问题,不是数字！";
                            row.Cells[cell13].CellStyle = ics; //标红
                        }
                        else
                        {
                            Aug = decimal.Parse(row.GetCell(cell13).NumericCellValue.ToString());
                        }
                        int cell14 = List_Str_Int["9月"];
                        ErrList = cell14;
                        string Sep_S = string.IsNullOrEmpty(row.GetCell(cell14).ToString()) == true ? "" : row.Cells[cell14].NumericCellValue.ToString();
                        if (IsNumeric(Sep_S) == false)
                        {
                            nmess += "9月党费有问题,不是数字！";
                            row.Cells[cell14].CellStyle = ics; //标红
                        }
                        else
                        {
                            Sep = decimal.Parse(row.GetCell(cell14).NumericCellValue.ToString());
                        }
                        int cell15 = List_Str_Int["10月"];
                        ErrList = cell15;
                        string Oct_S = string.IsNullOrEmpty(row.GetCell(cell15).ToString()) == true ? "" : row.Cells[cell15].NumericCellValue.ToString();
                        if (IsNumeric(Oct_S) == false)
                        {
                            nmess += "10月党费有问题,不是数字！";
                            row.Cells[cell15].CellStyle = ics; //标红
                        }
                        else
                        {
                            Oct = decimal.Parse(row.GetCell(cell15).NumericCellValue.ToString());
                        }
                        int cell16 = List_Str_Int["11月"];
                        ErrList = cell16;
                        string Nov_S = string.IsNullOrEmpty(row.GetCell(cell16).ToString()) == true ? "" : row.Cells[cell16].NumericCellValue.ToString();
                        if (IsNumeric(Nov_S) == false)
                        {
                            nmess += "11月党费有问题,不是数字！";
                            row.Cells[cell16].CellStyle = ics; //标红
                        }
                        else
                        {
                            Nov = decimal.Parse(row.GetCell(cell16).NumericCellValue.ToString());
                        }
                        int cell17 = List_Str_Int["12月"];
                        ErrList = cell17;
                        string Dec_S = string.IsNullOrEmpty(row.GetCell(cell17).ToString()) == true ? "" : row.Cells[cell17].NumericCellValue.ToString();
                        if (IsNumeric(Dec_S) == false)
                        {
                            nmess += "12月党费有问题,不是数字！";
                            row.Cells[cell17].CellStyle = ics; //标红
                        }
                        else
                        {
                            Dec = decimal.Parse(row.GetCell(cell17).NumericCellValue.ToString());
                        }
                        int cell18 = List_Str_Int["合计"];
                        ErrList = cell18;
                        // The total column goes through the same checks as the months and is
                        // flagged on its own if not numeric.
                        string Total_S = string.IsNullOrEmpty(row.GetCell(cell18).ToString()) == true ? "" : row.Cells[cell18].NumericCellValue.ToString();
                        if (IsNumeric(Total_S) == false)
                        {
                            nmess += "合计党费有问题,不是数字！";
                            row.Cells[cell18].CellStyle = ics; //标红
                        }
                        else
                        {
                            Total = decimal.Parse(row.GetCell(cell18).NumericCellValue.ToString());
                        }
                        // Exact decimal comparison: twelve months of 10 against a Total of 120
                        // passes, while a Total of 100 fails and paints the total cell.
                        if ((Jan + Feb + Mar + Apr + May + Jun + Jul + Aug + Sep + Oct + Nov + Dec) != Total)
                        {
                            nmess += "12个月的党费与总数不符！";
                            row.Cells[cell18].CellStyle = ics;
                        }
                        // Any reason collected in nmess fails the row and the whole file, and its
                        // reasons are written beside the row.
                        if (nmess != "")
                        {
                            // Status goes to columns LastCell + 1 and LastCell + 2; with headers
                            // ending at column 18, LastCell is 19, so column 19 stays blank and
                            // columns 20 and 21 get the status and reason.
                            ICell Ic_Que = row.CreateCell(LastCell + 1);
                            Ic_Que.SetCellValue("导出失败");
                            Ic_Que.CellStyle = ics;
                            ICell Ic_QueRen = row.CreateCell(LastCell + 2);
                            Ic_QueRen.SetCellValue("原因：" + nmess);
                            Ic_QueRen.CellStyle = ics;
                            b = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception still lets the loop go on to later rows, so every row is
                    // checked; the cell at ErrList is painted, created first if missing.
                    b = false;
                    (row.GetCell(ErrList) ?? row.CreateCell(ErrList)).CellStyle = ics;
                    ICell Ic_Que1 = row.CreateCell(LastCell + 1);
                    Ic_Que1.SetCellValue("导出失败");
                    Ic_Que1.CellStyle = ics;
                    ICell Ic_QueRen1 = row.CreateCell(LastCell + 2);
                    Ic_QueRen1.CellStyle = ics;
                    // The reason combines the exception text with any messages gathered for the
                    // row before the throw.
                    Ic_QueRen1.SetCellValue("原因：" + ex.Message + "！" + nmess);
                }
            }
            return b;
        }

        /// <summary>
        /// Finds the user by Guid text and returns the name through the ref parameter. Any
        /// exception, such as one thrown for a malformed Guid string, gives false and leaves the
        /// name as it was.
        /// </summary>
        public bool IsPersonExist(string personGUID, ref string personGUIDName)
        {
            try
            {
                TUser tc = _ITUserBll.FindEntityByGet(new Guid(personGUID));
                personGUIDName = tc.UserName;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// True when the dues service finds at least one plan for this person and year. An
        /// exception also returns true, so a failed check blocks the row as if a plan existed.
        /// </summary>
        public bool HasPersonPlanedThisYear(string personGUID, string YearPay)
        {
            try
            {
                IList<PaymentPartyMembershipDues> list = new List<PaymentPartyMembershipDues>();
                // The empty list made above is replaced by the service result, which the count
                // test reads.
                list = _IPaymentPartyMembershipDuesBll.FindListByYearPay(personGUID, YearPay);
                if (list.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }
        /// <summary>
        /// True only when the user's stored branch name equals the given text exactly; a failed
        /// lookup or malformed Guid gives false.
        /// </summary>
        public bool IsPersonInPartyBranch(string personGUID, string PartyBranchName)
        {
            try
            {
                TUser tc = _ITUserBll.FindEntityByGet(new Guid(personGUID));
                return tc.PartyBranchName == PartyBranchName;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Null or empty gives false; otherwise true only if double.Parse succeeds under the
        /// current culture. "12.5" passes and "12元" fails.
        /// </summary>
        public bool IsNumeric(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value)) return false;
                double.Parse(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region 缴费管理
        /// <summary>
        /// Returns the view that hosts the dues-plan grid fed by ListMembershipDuesPlan.
        /// </summary>
        public ActionResult ManageFeePlan()
        {
            return View();
        }

        /// <summary>
        /// Filters are passed as strings to the service along with the current user's CompanyID, so
        /// the listing is limited by the service to that company. As in the other grids, the ref
        /// jqgridparam returns the paging totals read below.
        /// </summary>
        public ActionResult ListMembershipDuesPlan(JqGridParam jqgridparam, string nameKeywords, string Years, string OrgID, string BeginDate, string EndDate, string PayFinished)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            IList<PaymentPartyMembershipDues> dataList = _IPaymentPartyMembershipDuesBll.FindListMembershipDuesPlan(ref jqgridparam, nameKeywords, Years, OrgID, BeginDate, EndDate, PayFinished, CurrentLoginUser.CompanyID.ToString());
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = from entity in dataList
                       select new
                       {
                           // Both branches of the condition give PPmdOID, so id is always the plan
                           // key.
                           id = entity.PPmdOID == Guid.Empty ? entity.PPmdOID : entity.PPmdOID,
                           entity.FinancialNo,
                           PersonName = entity.TUserOID == null || entity.TUserOID.TUserOID == Guid.Empty ? "" : entity.TUserOID.UserName,
                           PartyBranchName = entity.PartyBranch_FK != Guid.Empty ? _ITOrganizeBll.FindEntityByGet(entity.PartyBranch_FK).OrgName : "",
                           entity.Jan,
                           entity.Feb,
                           entity.Mar,
                           entity.Apr,
                           entity.May,
                           entity.Jun,
                           entity.Jul,
                           entity.Aug,
                           entity.Sep,
                           entity.Oct,
                           entity.Nov,
                           entity.Dec,
                           entity.Total,

                           entity.Remark,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           entity.Sys_Creater,
                           PayedTotal = GetPayedTotal(entity),
                           HasPayTotal = entity.Total - GetPayedTotal(entity),
                           entity.JanPay,
                           entity.FebPay,
                           entity.MarPay,
                           entity.AprPay,
                           entity.MayPay,
                           entity.JunPay,
                           entity.JulPay,
                           entity.AugPay,
                           entity.SepPay,
                           entity.OctPay,
                           entity.NovPay,
                           entity.DecPay,
                           entity.YearPay,
                           entity.FinishPay

                       }
            };
            return Content(JsonHelper.ToJson(jsonData));
        }

        /// <summary>
        /// Sums the monthly amounts whose paid flag is true. When FinishPay is true, the whole
        /// Total counts as paid whatever the monthly flags say. Jan 10 and Feb 10 with only JanPay
        /// set give 10, while FinishPay set with Total 120 gives 120.
        /// </summary>
        public decimal GetPayedTotal(PaymentPartyMembershipDues pay)
        {
            decimal total = 0;
            // Any value other than true for FinishPay takes the month-by-month sum.
            if (pay.FinishPay != true)
            {
                if (pay.JanPay == true) total += pay.Jan;
                if (pay.FebPay == true) total += pay.Feb;
                if (pay.MarPay == true) total += pay.Mar;
                if (pay.AprPay == true) total += pay.Apr;
                if (pay.MayPay == true) total += pay.May;
                if (pay.JunPay == true) total += pay.Jun;
                if (pay.JulPay == true) total += pay.Jul;
                if (pay.AugPay == true) total += pay.Aug;
                if (pay.SepPay == true) total += pay.Sep;
                if (pay.OctPay == true) total += pay.Oct;
                if (pay.NovPay == true) total += pay.Nov;
                if (pay.DecPay == true) total += pay.Dec;
            }
            else
                total = pay.Total;
            // A plan with no paid months and FinishPay not set returns 0.
            return total;
        }
        #endregion



    }
}
