/*
 * Serves JSON for a jqGrid-style page of mobilization records, each of which moves a user from a
 * call-out organization to a call-in organization. The list actions pass a JqGridParam by
 * reference so the business layer can write the paging totals back, then flatten each entity into
 * an anonymous row with formatted dates and the creator's user name. EntityJson fills a form with
 * defaults, SubmitForm saves it back as an add or an edit depending on KeyValue, and Delete
 * removes records by a comma-separated id list. Every action writes its JSON through Content, so
 * the response is serialized text rather than a JsonResult.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class POrgMobilizeController : PublicController
    {
        #region 依赖注入
        /// <summary>
        /// Set by property injection. The actions use it without a null check, so it has to be
        /// assigned before any request reaches them.
        /// </summary>
        public IPOrgMobilizeBll _IPOrgMobilizeBll { get; set; }
        #endregion

        #region Grid列表
        /// <summary>
        /// Paged grid list. The keywords value works as an exact UserID filter, not a text search.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pOrgMobilizeOID)
        {
            // The timer covers only the query and the building of the row projection. The
            // projection is deferred, so its per-row user lookups run during serialization, after
            // costtime has been read.
            var timerStart = CommonHelper.TimerStart();
            // The three arrays run in parallel, giving property name, value and operator, so this
            // asks for rows whose UserID equals keywords.
            IList<POrgMobilize> ilistpOrgMobilize = this._IPOrgMobilizeBll.FindListByPropertyHql(ref jqgridparam, new string[] { POrgMobilize.PropertyNameUserID }, new string[] { keywords }, new string[] { " = " });

            // This query is deferred and runs when JsonHelper.ToJson enumerates it. By then ref
            // jqgridparam already holds the counts set by the query above.
            var filterd = from entity in ilistpOrgMobilize
                          select new
                          {
                              // An empty Guid means no creator is recorded and yields "". Any
                              // other value costs one user lookup per row, and its UserName is
                              // read directly from the result.
                              SysCreater = entity.Sys_Creater != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                              POrgMobilizeOID = entity.POrgMobilizeOID,
                              UserName = entity.UserName,
                              UserID = entity.UserID,
                              CallInOrg_FK = entity.CallInOrg_FK,
                              CallInOrgName = entity.CallInOrgName,
                              CallOutOrg_FK = entity.CallOutOrg_FK,
                              CallOutOrgName = entity.CallOutOrgName,
                              CallInTime = !entity.CallInTime.HasValue ? "" : entity.CallInTime.Value.ToString("yyyy-MM-dd"),
                              Approver = entity.Approver,
                              Status = entity.Status,
                              IDN = entity.IDN,
                              StartFlowFlag = entity.StartFlowFlag,
                              IsFlowEnd = entity.IsFlowEnd,
                              Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd"),
                              Sys_Creater = entity.Sys_Creater,
                              EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd"),
                              EditUserId = entity.EditUserId,
                              IsTemp = entity.IsTemp,
                              IsChecked = entity.IsChecked,
                              IsValid = entity.IsValid,
                              DelFlag = entity.DelFlag,
                              OrderNo = entity.OrderNo,
                              Backup1 = entity.Backup1,
                              Backup2 = entity.Backup2,
                              Backup3 = entity.Backup3,
                              Backup4 = entity.Backup4,
                              Backup5 = entity.Backup5
                          };

            // This is the jqGrid paging envelope: total pages, current page and record count come
            // from the ref parameter, and costtime is in milliseconds.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerStart),//毫秒
                rows = filterd
            };

            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 列表Json(self)
        /// <summary>
        /// This is the same row shape as ListJsonForGrid. The business layer's FindSelfUnstartInfo
        /// picks the rows instead of a UserID filter, and the dates here keep the time of day.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pOrgMobilizeOID)
        {
            var timerStart = CommonHelper.TimerStart();
            IList<POrgMobilize> ilistpOrgMobilize = this._IPOrgMobilizeBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var filterd = from entity in ilistpOrgMobilize
                          select new
                          {
                              SysCreater = entity.Sys_Creater != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                              POrgMobilizeOID = entity.POrgMobilizeOID,
                              UserName = entity.UserName,
                              UserID = entity.UserID,
                              CallInOrg_FK = entity.CallInOrg_FK,
                              CallInOrgName = entity.CallInOrgName,
                              CallOutOrg_FK = entity.CallOutOrg_FK,
                              CallOutOrgName = entity.CallOutOrgName,
                              CallInTime = !entity.CallInTime.HasValue ? "" : entity.CallInTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                              Approver = entity.Approver,
                              Status = entity.Status,
                              IDN = entity.IDN,
                              StartFlowFlag = entity.StartFlowFlag,
                              IsFlowEnd = entity.IsFlowEnd,
                              Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                              Sys_Creater = entity.Sys_Creater,
                              EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss"),
                              EditUserId = entity.EditUserId,
                              IsTemp = entity.IsTemp,
                              IsChecked = entity.IsChecked,
                              IsValid = entity.IsValid,
                              DelFlag = entity.DelFlag,
                              OrderNo = entity.OrderNo,
                              Backup1 = entity.Backup1,
                              Backup2 = entity.Backup2,
                              Backup3 = entity.Backup3,
                              Backup4 = entity.Backup4,
                              Backup5 = entity.Backup5
                          };

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timerStart),//毫秒
                rows = filterd
            };

            return Content(JsonHelper.ToJson(JsonData));
        }
        #endregion

        #region 列表Json(ddl)
        /// <summary>
        /// This feeds a drop-down list as a bare array of Value/Text pairs, with no paging
        /// envelope. A non-empty POrgMobilizeOID restricts the result to that id, and otherwise
        /// keywords goes to FindListByForeignKeys.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string POrgMobilizeOID)
        {
            // This empty list is replaced on both branches, so it only gives the variable its
            // type.
            IList<POrgMobilize> ilistpOrgMobilize = new List<POrgMobilize>();
            if (POrgMobilizeOID != null && POrgMobilizeOID != "")
                ilistpOrgMobilize = this._IPOrgMobilizeBll.FindListById(POrgMobilizeOID);
            else
                ilistpOrgMobilize = this._IPOrgMobilizeBll.FindListByForeignKeys(ref jqgridparam, keywords);

            var filterd = from entity in ilistpOrgMobilize
                          select new
                          {
                              // The record id is the option value and the user name the visible
                              // text. Both are also repeated under their own names.
                              Value = entity.POrgMobilizeOID,
                              Text = entity.UserName,
                              POrgMobilizeOID = entity.POrgMobilizeOID,
                              UserName = entity.UserName
                          };

            return Content(JsonHelper.ToJson(filterd));
        }
        #endregion

        #region 实体Json
        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so posted
        /// values containing markup are not rejected before the action runs.
        /// </summary>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            POrgMobilize entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException for a non-GUID key. Nothing here catches it,
                // unlike SubmitForm and Delete.
                entity = this._IPOrgMobilizeBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty key gives a blank entity, so the defaults in the projection below fill
                // the whole "add" form.
                entity = new POrgMobilize();
            }
            // Every null field gets a form default. A missing id becomes a fresh GUID, and a
            // missing IDN becomes the current user's. Missing flags become true, for example
            // IsTemp null → true. Missing dates become DateTime.Now.ToString() in the current
            // culture, while present dates use the invariant "yyyy-MM-dd HH:mm:ss" pattern.
            var filterd = new
            {
                SysCreater = entity.Sys_Creater != Guid.Empty ? this._ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                POrgMobilizeOID = entity.POrgMobilizeOID == Guid.Empty ? Guid.NewGuid() : entity.POrgMobilizeOID,
                UserName = entity.UserName == null ? "" : entity.UserName,
                UserID = (entity.UserID == null || entity.UserID == Guid.Empty) ? Guid.Empty : entity.UserID,
                CallInOrg_FK = (entity.CallInOrg_FK == null || entity.CallInOrg_FK == Guid.Empty) ? Guid.Empty : entity.CallInOrg_FK,
                CallInOrgName = entity.CallInOrgName == null ? "" : entity.CallInOrgName,
                CallOutOrg_FK = (entity.CallOutOrg_FK == null || entity.CallOutOrg_FK == Guid.Empty) ? Guid.Empty : entity.CallOutOrg_FK,
                CallOutOrgName = entity.CallOutOrgName == null ? "" : entity.CallOutOrgName,
                CallInTime = entity.CallInTime.HasValue ? entity.CallInTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Approver = entity.Approver == null ? "" : entity.Approver,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag,
                IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = (entity.Sys_Creater == null || entity.Sys_Creater == Guid.Empty) ? Guid.Empty : entity.Sys_Creater,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = (entity.EditUserId == null || entity.EditUserId == Guid.Empty) ? Guid.Empty : entity.EditUserId,
                IsTemp = !entity.IsTemp.HasValue ? true : entity.IsTemp,
                IsChecked = !entity.IsChecked.HasValue ? true : entity.IsChecked,
                IsValid = !entity.IsValid.HasValue ? true : entity.IsValid,
                DelFlag = !entity.DelFlag.HasValue ? true : entity.DelFlag,
                OrderNo = !entity.OrderNo.HasValue ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5
            };

            string jsonData = JsonHelper.ToJson(filterd);
            return Content(jsonData);
        }
        #endregion

        #region 提交表单
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, POrgMobilize formT)
        {
            try
            {
                POrgMobilize entity = new POrgMobilize();
                // The same request is an add when KeyValue is empty and an edit otherwise. That
                // one test picks the message, the id source and the stamp fields below.
                string retmessage = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // On edit the stored entity is loaded and then changed, so fields not copied
                    // from formT keep their saved values.
                    entity = this._IPOrgMobilizeBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new id is generated here. Any id the client got from EntityJson for a
                    // blank form is not used.
                    entity.POrgMobilizeOID = Guid.NewGuid();
                }
                // Only these form fields and Backup1–Backup5 are copied. IsTemp, IsChecked,
                // IsValid, DelFlag and OrderNo are never taken from the post.
                entity.UserName = formT.UserName;
                entity.UserID = formT.UserID;
                entity.CallInOrg_FK = formT.CallInOrg_FK;
                entity.CallInOrgName = formT.CallInOrgName;
                entity.CallOutOrg_FK = formT.CallOutOrg_FK;
                entity.CallOutOrgName = formT.CallOutOrgName;
                entity.CallInTime = formT.CallInTime;
                entity.Approver = formT.Approver;
                entity.Status = formT.Status;
                // Creation stamps are set only on add. An edit therefore keeps the original IDN,
                // creator, creation time and flow flags, and records only the editor and edit
                // time.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.IDN = CurrentLoginUser.IDN;
                    // A new record starts with both flow flags false, which differs from the true
                    // defaults EntityJson shows for a blank form.
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;

                this._IPOrgMobilizeBll.SaveOrUpdate(entity);

                // Code "1" with Success true marks success. The catch below uses Code "-1" and
                // appends the exception message after the "操作失败：" prefix.
                var JsonData = new JsonMessage { Success = true, Code = "1", Message = retmessage };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // Parse errors, load failures and save failures all end here, so the client gets a
                // JSON message instead of an error page.
                var JsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonData.ToString());
            }
        }
        #endregion

        #region 删除
        /// <summary>
        /// KeyValues is a comma-separated list of GUIDs, for example "a,b" deletes two records in
        /// order.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool DelFlag = true;
                string retmessage = "删除失败。";
                // A null KeyValues throws here, and a malformed id throws at Guid.Parse below.
                // Either way the catch turns it into a Code "-1" response.
                String[] Ids = KeyValues.Split(',');
                foreach (string Id in Ids)
                {
                    retmessage = "有被引用的地方，不能删除。";
                }
                if (DelFlag)
                {
                    foreach (string Id in Ids)
                    {
                        // Each id is a separate business-layer Delete call, made in list order.
                        this._IPOrgMobilizeBll.Delete(Guid.Parse(Id));
                    }
                    retmessage = "删除成功。";
                }
                // The message sent is whichever retmessage was last set. Success stays true with
                // Code "1".
                var JsonData = new JsonMessage { Success = true, Code = "1", Message = retmessage };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                // This returns the same failure shape as SubmitForm, with the exception text after
                // "操作失败：".
                var JsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonData.ToString());
            }
        }
        #endregion

    }
}
