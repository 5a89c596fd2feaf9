/*
 * An MVC controller that serves party-join records as JSON strings through Content: paged grid
 * rows, dropdown value/text pairs, a single record for a form, save and delete results, and two
 * checks on a user's existing records before an upload. All record access goes through the
 * injected _IPartyJoin01Bll. Creator names come from the inherited _ITUserBll, and the current
 * user's IDN, CompanyID and id come from the base controller. A form is usually filled from
 * EntityJson and posted back to SubmitForm with the same KeyValue. An empty KeyValue means a new
 * record in both actions, and each of them makes its own new GUID.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Inherits PublicController, which supplies _ITUserBll, CurrentLoginUser and CurrentUserId.
    /// Every action replies with Content rather than Json, so clients receive the serialized text
    /// exactly as JsonHelper or JsonMessage.ToString produce it.
    /// </summary>
    public class PartyJoin01Controller : PublicController
    {

        #region ** Spring自动属性注入 **
        /// <summary>
        /// Public with a setter so the container can assign it after construction. Every action
        /// below reads and writes records only through this property.
        /// </summary>
        public IPartyJoin01Bll _IPartyJoin01Bll { get; set; }
        #endregion ** Spring自动属性注入 **

        #region 列表数据的JSON格式

        /// <summary>
        /// Builds one page of grid rows in the jqGrid reply shape. The partyJoin01OID argument is
        /// not read here.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin01OID)
        {

            var timerStart = CommonHelper.TimerStart();

            // jqgridparam is passed by ref so the lookup can update it; total, page and records
            // are read from it after this call and sent back with the rows.
            var data = _IPartyJoin01Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            // The projection is deferred and only runs when JsonHelper.ToJson enumerates rows
            // below. So the per-row user lookups happen after TimerEnd, and costtime covers only
            // the fetch above.
            var jsondata = from entity in data
                           select new
                           {
                               // Creates one user lookup for each row whose creator is not
                               // Guid.Empty; an empty creator gives an empty name with no lookup.
                               CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                               PartyJoin01OID = entity.PartyJoin01OID,
                               UserOID = entity.UserOID,
                               UserName = entity.UserName,
                               OrgOID = entity.OrgOID,
                               OrgName = entity.OrgName,
                               ApplyDate = (!entity.ApplyDate.HasValue) ? "" : ((DateTime)entity.ApplyDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               PartyID = entity.PartyID,
                               PartyName = entity.PartyName,
                               IsFinished = entity.IsFinished,
                               FinishTime = (!entity.FinishTime.HasValue) ? "" : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               ApplyForm_FK = entity.ApplyForm_FK,
                               PersonalIntro_FK = entity.PersonalIntro_FK,
                               Status = entity.Status,
                               IDN = entity.IDN,
                               StartFlowFlag = entity.StartFlowFlag,
                               IsFlowEnd = entity.IsFlowEnd,
                               Sys_CreateTime = (!entity.Sys_CreateTime.HasValue) ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               Sys_Creater = entity.Sys_Creater,
                               EditDate = (!entity.EditDate.HasValue) ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                               Backup5 = entity.Backup5,
                               CompanyID = entity.CompanyID


                           };

            // Stops the timer before the rows are materialized; see the projection note above.
            var timerEnd = CommonHelper.TimerEnd(timerStart);
            var JsonData = new
            {
                total = jqgridparam.total,       // ** 总页数
                page = jqgridparam.page,     // ** 当前页码
                records = jqgridparam.records,    // ** 总记录数
                costtime = timerEnd,
                rows = jsondata
            };

            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// Same output shape as ListJsonForGrid, but the rows come from FindSelfUnstartInfo instead
        /// of FindListByForeignKeys. Keep the two projections in step when fields change, because
        /// the grid reads the same column names from both.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin01OID)
        {

            var timerStart = CommonHelper.TimerStart();

            // Also takes jqgridparam by ref; the paging totals below are read from it after this
            // call.
            var data = _IPartyJoin01Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var jsondata = from entity in data
                           select new
                           {
                               // As in the grid list, this runs one lookup per row with a
                               // non-empty creator, during serialization.
                               CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                               PartyJoin01OID = entity.PartyJoin01OID,
                               UserOID = entity.UserOID,
                               UserName = entity.UserName,
                               OrgOID = entity.OrgOID,
                               OrgName = entity.OrgName,
                               ApplyDate = (!entity.ApplyDate.HasValue) ? "" : ((DateTime)entity.ApplyDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               PartyID = entity.PartyID,
                               PartyName = entity.PartyName,
                               IsFinished = entity.IsFinished,
                               FinishTime = (!entity.FinishTime.HasValue) ? "" : ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               ApplyForm_FK = entity.ApplyForm_FK,
                               PersonalIntro_FK = entity.PersonalIntro_FK,
                               Status = entity.Status,
                               IDN = entity.IDN,
                               StartFlowFlag = entity.StartFlowFlag,
                               IsFlowEnd = entity.IsFlowEnd,
                               Sys_CreateTime = (!entity.Sys_CreateTime.HasValue) ? "" : ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                               Sys_Creater = entity.Sys_Creater,
                               EditDate = (!entity.EditDate.HasValue) ? "" : ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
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
                               Backup5 = entity.Backup5,
                               CompanyID = entity.CompanyID


                           };

            var timerEnd = CommonHelper.TimerEnd(timerStart);
            var JsonData = new
            {
                total = jqgridparam.total,       // ** 总页数
                page = jqgridparam.page,     // ** 当前页码
                records = jqgridparam.records,    // ** 总记录数
                costtime = timerEnd,
                rows = jsondata
            };

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Returns a bare JSON array with no paging wrapper. Each item carries value = the record
        /// id and text = UserOID for a dropdown.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PartyJoin01OID)
        {
            IList<PartyJoin01> data = new List<PartyJoin01>();
            // A non-empty id narrows the result to FindListById. A null or empty id falls back to
            // the same paged query the grid uses, and that query still updates jqgridparam.
            if (PartyJoin01OID != null && PartyJoin01OID != "")
                data = _IPartyJoin01Bll.FindListById(PartyJoin01OID);
            else
                data = _IPartyJoin01Bll.FindListByForeignKeys(ref jqgridparam, keywords);

            var jsondata = from entity in data
                           select new
                           {
                               PartyJoin01OID = entity.PartyJoin01OID,

                               UserOID = entity.UserOID,

                               value = entity.PartyJoin01OID,
                               text = entity.UserOID
                           };

            return Content(JsonHelper.ToJson(jsondata));
        }
        #endregion

        #region 数据实体的Json格式

        /// <summary>
        /// ValidateInput(false) turns off request validation for this action, so KeyValue is not
        /// screened for markup.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {

            PartyJoin01 entity = null;

            // A non-empty KeyValue must parse as a GUID; if it does not, Guid.Parse throws
            // FormatException, which this action does not catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPartyJoin01Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // A blank entity supplies the defaults below, so a new form still gets every
                // field.
                entity = new PartyJoin01();
            }

            // Defaults for a blank or partly filled entity are: a fresh GUID when the id is empty,
            // "" for null strings, true for null flags, 0 for OrderNo, and the login user's IDN
            // when IDN is null. A null date becomes DateTime.Now.ToString(), which follows the
            // server's current culture, not the fixed invariant pattern used for stored dates.
            var item = new
            {
                CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PartyJoin01OID = entity.PartyJoin01OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin01OID,
                UserOID = (entity.UserOID == null) ? "" : entity.UserOID,
                UserName = (entity.UserName == null) ? "" : entity.UserName,
                OrgOID = entity.OrgOID == Guid.Empty ? Guid.Empty : entity.OrgOID,
                OrgName = (entity.OrgName == null) ? "" : entity.OrgName,
                ApplyDate = (entity.ApplyDate != null) ? ((DateTime)entity.ApplyDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                PartyID = entity.PartyID == Guid.Empty ? Guid.Empty : entity.PartyID,
                PartyName = (entity.PartyName == null) ? "" : entity.PartyName,
                IsFinished = (entity.IsFinished == null) ? true : entity.IsFinished,
                FinishTime = (entity.FinishTime != null) ? ((DateTime)entity.FinishTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                ApplyForm_FK = entity.ApplyForm_FK == Guid.Empty ? Guid.Empty : entity.ApplyForm_FK,
                PersonalIntro_FK = entity.PersonalIntro_FK == Guid.Empty ? Guid.Empty : entity.PersonalIntro_FK,
                Status = (entity.Status == null) ? "" : entity.Status,
                IDN = (entity.IDN == null) ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = (entity.StartFlowFlag == null) ? true : entity.StartFlowFlag,
                IsFlowEnd = (entity.IsFlowEnd == null) ? true : entity.IsFlowEnd,
                Sys_CreateTime = (entity.Sys_CreateTime != null) ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater,
                EditDate = (entity.EditDate != null) ? ((DateTime)entity.EditDate).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserId = entity.EditUserId == Guid.Empty ? Guid.Empty : entity.EditUserId,
                IsTemp = (entity.IsTemp == null) ? true : entity.IsTemp,
                IsChecked = (entity.IsChecked == null) ? true : entity.IsChecked,
                IsValid = (entity.IsValid == null) ? true : entity.IsValid,
                DelFlag = (entity.DelFlag == null) ? true : entity.DelFlag,
                OrderNo = (entity.OrderNo == null) ? 0 : entity.OrderNo,
                Backup1 = (entity.Backup1 == null) ? "" : entity.Backup1,
                Backup2 = (entity.Backup2 == null) ? "" : entity.Backup2,
                Backup3 = (entity.Backup3 == null) ? "" : entity.Backup3,
                Backup4 = (entity.Backup4 == null) ? "" : entity.Backup4,
                Backup5 = (entity.Backup5 == null) ? "" : entity.Backup5,
                CompanyID = entity.CompanyID == Guid.Empty ? Guid.Empty : entity.CompanyID

            };

            // The output is a single object, not an array, so the form binds to its properties
            // directly.
            var jsonData = JsonHelper.ToJson(item);

            return Content(jsonData);
        }
        #endregion

        #region 提交表单
        /// <summary>
        /// Creates a record when KeyValue is empty and updates the loaded record otherwise. It
        /// always answers with a JsonMessage: Code "1" on success and "-1" with the exception text
        /// on any failure.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PartyJoin01 formT)
        {
            try
            {
                // 主键非空，编辑
                PartyJoin01 entity = new PartyJoin01();
                // The reply text is chosen from KeyValue before any load, so it says "edit" even
                // if loading the record then fails.
                var isEditOrAdd = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored record, so fields not copied below keep their
                    // stored values.
                    entity = _IPartyJoin01Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // 主键赋值 uniqueidentifier
                    entity.PartyJoin01OID = Guid.NewGuid();
                }

                #region ListItemT

                // Only these form fields are taken from formT. EditDate, EditUserId, IsTemp,
                // IsChecked, IsValid, DelFlag and OrderNo are never copied, so a new record keeps
                // its constructor defaults and an edited one keeps its stored values.
                entity.UserOID = formT.UserOID;
                entity.UserName = formT.UserName;
                entity.OrgOID = formT.OrgOID;
                entity.OrgName = formT.OrgName;
                entity.ApplyDate = formT.ApplyDate;
                entity.PartyID = formT.PartyID;
                entity.PartyName = formT.PartyName;
                entity.IsFinished = formT.IsFinished;
                entity.FinishTime = formT.FinishTime;
                entity.ApplyForm_FK = formT.ApplyForm_FK;
                entity.PersonalIntro_FK = formT.PersonalIntro_FK;
                entity.Status = formT.Status;
                entity.IDN = CurrentLoginUser.IDN;  //按照当前登录用户的身份编号存储
                // Flow flags, creation time and creator are set only on create, so an edit cannot
                // reset a started flow or change who created the record.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                entity.Backup1 = formT.Backup1;
                entity.Backup2 = formT.Backup2;
                entity.Backup3 = formT.Backup3;
                entity.Backup4 = formT.Backup4;
                entity.Backup5 = formT.Backup5;
                // CompanyID, like IDN, always comes from the login user and replaces anything
                // posted in formT.
                entity.CompanyID = CurrentLoginUser.CompanyID;

                #endregion ListItemT

                _IPartyJoin01Bll.SaveOrUpdate(entity);
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = isEditOrAdd };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // Any exception from parsing, loading or saving, including a malformed KeyValue,
                // comes back as Code "-1" instead of an error page.
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }

        #endregion

        #region 删除功能
        /// <summary>
        /// KeyValues is a comma-separated list of record GUIDs. Each one is passed to the business
        /// layer's Delete in list order.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool isYincang = true;//若有引用，就不删除标识
                string msg = "删除失败。";
                // Splitting "a,b," yields a trailing empty entry, and Guid.Parse on it throws,
                // which moves control to the catch below.
                string[] arrIDs = KeyValues.Split(',');
                foreach (string idTmp in arrIDs)
                {
                       msg = "有被引用的地方，不能删除。";
                }
                if (isYincang)
                {   //遍历键值删除
                    foreach (string idTmp in arrIDs)
                    {
                        // Any id that is not a valid GUID throws here and ends the loop, so ids
                        // after it are not passed to Delete.
                        _IPartyJoin01Bll.Delete(Guid.Parse(idTmp));
                    }
                    msg = "删除成功。";
                }
                var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(jsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // A failure is reported with Success false and Code "-1", carrying the exception
                // message.
                var jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        /// <summary>
        /// KeyValue is passed as the user id to FindPartyApplyByUserID. The reply depends only on
        /// how many records come back: 0 gives Success true, Code "1" and a newly generated GUID as
        /// Message; 1 gives Code "-2" with that record's id; 2 or more gives Code "-3"; an
        /// exception gives Code "-4".
        /// </summary>
        public ActionResult CanUploadPartyApply(string KeyValue)
        {
            //检索当前用户有没有上传过入党申请书，如果有给出提示，如果没有则允许上传
            try
            {
                IList<PartyJoin01> data = new List<PartyJoin01>();
                data = _IPartyJoin01Bll.FindPartyApplyByUserID(KeyValue);
                if(data.Count == 0)
                {
                    // Message carries a GUID made here, not one taken from a stored record.
                    var jsonMsg = new JsonMessage { Success = true, Code = "1", Message = Guid.NewGuid().ToString()};
                    return Content(jsonMsg.ToString());
                }
                if (data.Count == 1)
                {
                    //说明是异常情况，以前上传过入党申请书
                    var noteError = data[0].PartyJoin01OID.ToString();
                    
                    // Message holds the existing record's id, so the client can tell which record
                    // the user already has.
                    var jsonMsg = new JsonMessage { Success = false, Code = "-2", Message = noteError };
                    return Content(jsonMsg.ToString());
                }

                var jsonMsg1 = new JsonMessage { Success = false, Code = "-3", Message = "已上传多份入党申请书，请联系管理员" };
                return Content(jsonMsg1.ToString());
            }
            catch (Exception ex)
            {
                var jsonMsg = new JsonMessage { Success = false, Code = "-4", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }

        /// <summary>
        /// Uses the same lookup as CanUploadPartyApply but gives the codes different meanings, so
        /// clients must read Code per action. With 0 records the reply is Success true with Code
        /// "-2". With 1 record the reply is Success false, and Code "1" or "-3" depending on
        /// whether PersonalIntro_FK is set. With 2 or more records the Code is "-4", and an
        /// exception gives "-5".
        /// </summary>
        public ActionResult CanUploadPersonalIntro(string KeyValue)
        {
            //检索当前用户有没有上传入党申请书，如果上传入党申请书了，而且也上传了个人入党申请书则禁止上传，如果以前上传了入党申请书而且还没有上传个人入党自传则继续允许上传
            try
            {
                IList<PartyJoin01> data = new List<PartyJoin01>();
                data = _IPartyJoin01Bll.FindPartyApplyByUserID(KeyValue);

                if (data.Count == 0)
                {
                    // Success is true here although Code is negative, so a caller that checks only
                    // Success would treat "no application yet" as allowed.
                    var jsonMsg = new JsonMessage { Success = true, Code = "-2", Message = "请先上传个人入党申请书" };
                    return Content(jsonMsg.ToString());
                }
                if (data.Count == 1)
                {
                    var noteError = data[0].PersonalIntro_FK;
                    // Guid.Empty in PersonalIntro_FK means no intro is linked yet. In that case
                    // Code "1" is returned along with the record id, even though Success stays
                    // false.
                    if (noteError == Guid.Empty)
                    {
                        var jsonMsg = new JsonMessage { Success = false, Code = "1", Message = data[0].PartyJoin01OID.ToString() };
                        return Content(jsonMsg.ToString());
                    }
                    else
                    {
                        // When an intro is already linked, Code "-3" is returned with the same
                        // record id as Message.
                        var jsonMsg = new JsonMessage { Success = false, Code = "-3", Message = data[0].PartyJoin01OID.ToString() };
                        return Content(jsonMsg.ToString());
                    }
                    
                }

                // Reached only when the lookup returns two or more records.
                var jsonMsg1 = new JsonMessage { Success = false, Code = "-4", Message = "已上传多份入党申请书，请联系管理员" };
                return Content(jsonMsg1.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the lookup, is reported as Code "-5" with
                // the exception message.
                var jsonMsg = new JsonMessage { Success = false, Code = "-5", Message = "操作失败：" + ex.Message };
                return Content(jsonMsg.ToString());
            }
        }

    }
}
