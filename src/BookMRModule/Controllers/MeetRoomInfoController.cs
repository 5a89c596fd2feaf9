/****************************************************
文件：MeetRoomInfoController.cs
创建时间：2015/12/5 17:03:13
功能：MeetRoomInfo管理控制器类
******************************************************/

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;
using Newtonsoft.Json;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.BookMRModule.Controllers
{
    /// <summary>
    /// Serves meeting-room records to a jqGrid-style front end as JSON text, and saves or deletes
    /// them from form posts. The list actions pass the grid's paging and sort state (JqGridParam)
    /// by ref to the business layer. They then project each MeetRoomInfo into a flat anonymous row,
    /// resolving the creator and contact-user names through the inherited _ITUserBll. EntityJson
    /// gives an edit form one record, with defaults filled in for missing values, and SubmitForm
    /// writes that form back. Write actions and field-existence checks reply with a JsonMessage
    /// whose Code carries the outcome.
    /// </summary>
    public class MeetRoomInfoController : PublicController
    {
        // GET: /MeetRoomInfo/
        public IMeetRoomInfoBll _IMeetRoomInfoBll { get; set; }

        /// <summary>
        /// Returns one grid page of meeting rooms filtered by keywords and the contact user
        /// MRCName, plus a costtime measured from this stopwatch until TimerEnd is called while
        /// JsonData is built.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string MRCName, string meetRoomInfo_OID)
        {
            Stopwatch a = CommonHelper.TimerStart();
            //注意：这里的字段名不正确；应修改为实体类里的属性名
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "MRCNameName")
            {
                // The grid posts the display column name, which is remapped to the path through
                // the related user so the sort can be applied: sidx "MRCNameName" becomes
                // "MRCName.UserName", and any other sort name passes through unchanged.
                jqgridparam.sidx = "MRCName.UserName";
            }

            //调用带关联外键的查询方法
            IList<MeetRoomInfo> entities = _IMeetRoomInfoBll.FindListByForeignKeys(ref jqgridparam, keywords, MRCName);
            // This is a deferred LINQ projection, so the rows are built only when ToJson
            // enumerates pageData; each row's user lookup therefore runs during serialization,
            // after costtime has already been taken. Null dates become empty strings, and other
            // dates use the invariant yyyy-MM-dd HH:mm:ss form, with escaped colons kept literal
            // in every culture.
            var pageData = from entity in entities
                           select new
                           {
                               // An empty creator id gives an empty name without a lookup; a
                               // non-empty id must resolve to a user, because UserName is read
                               // with no null check.
                               firstMkrName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                               MeetRoomInfo_OID = entity.MeetRoomInfo_OID
                               , MRName = entity.MRName
                               , MRMemCount = entity.MRMemCount
                               , MRAddr = entity.MRAddr
                               , IsScreen = entity.IsScreen
                               , IsVoicetube = entity.IsVoicetube
                               , IsSigningSeat = entity.IsSigningSeat
                               , MRCPhone = entity.MRCPhone
                               , Delfag = entity.Delfag
                               , Sys_Creater = entity.Sys_Creater
                               , Sys_CreateTime = entity.Sys_CreateTime != null ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH\\:mm\\:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""
                               , MeetRoomInfo_Flag = entity.MeetRoomInfo_Flag
                               , MeetRoomInfo_ActiveFlag = entity.MeetRoomInfo_ActiveFlag
                               , StartFlowFlag = entity.StartFlowFlag
                               , IsFlowEnd = entity.IsFlowEnd
                               , Sys_EditDate = entity.Sys_EditDate != null ? ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH\\:mm\\:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""
                               , Sys_EditUserId = entity.Sys_EditUserId
                               , Status = entity.Status
                               , MRCNameID = entity.MRCName == null ? Guid.Empty : entity.MRCName.TUserOID
                               , MRCNameName = entity.MRCName == null ? "" : entity.MRCName.UserName

                           };

            // total, page and records are read from jqgridparam after the ref call, so they
            // reflect whatever the business layer set there.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(a),
                rows = pageData
            };
            // JsonHelper does the serialization, and this is the point where pageData is actually
            // enumerated.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Same row shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo filtered by
        /// keywords alone, and sidx is passed on without the MRCNameName remapping.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string MRCName, string meetRoomInfo_OID)
        {
            Stopwatch a = CommonHelper.TimerStart();
           
            //调用带关联外键的查询方法
            IList<MeetRoomInfo> entities = _IMeetRoomInfoBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // Deferred like the grid list: per-row creator lookups happen during serialization,
            // not before costtime is taken.
            var pageData = from entity in entities
                           select new
                           {
                               firstMkrName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                               MeetRoomInfo_OID = entity.MeetRoomInfo_OID
                               , MRName = entity.MRName
                               , MRMemCount = entity.MRMemCount
                               , MRAddr = entity.MRAddr
                               , IsScreen = entity.IsScreen
                               , IsVoicetube = entity.IsVoicetube
                               , IsSigningSeat = entity.IsSigningSeat
                               , MRCPhone = entity.MRCPhone
                               , Delfag = entity.Delfag
                               , Sys_Creater = entity.Sys_Creater
                               , Sys_CreateTime = entity.Sys_CreateTime != null ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH\\:mm\\:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""
                               , MeetRoomInfo_Flag = entity.MeetRoomInfo_Flag
                               , MeetRoomInfo_ActiveFlag = entity.MeetRoomInfo_ActiveFlag
                               , StartFlowFlag = entity.StartFlowFlag
                               , IsFlowEnd = entity.IsFlowEnd
                               , Sys_EditDate = entity.Sys_EditDate != null ? ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH\\:mm\\:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""
                               , Sys_EditUserId = entity.Sys_EditUserId
                               , Status = entity.Status
                               , MRCNameID = entity.MRCName == null ? Guid.Empty : entity.MRCName.TUserOID
                               , MRCNameName = entity.MRCName == null ? "" : entity.MRCName.UserName

                           };

            // Paging values are taken after the ref call returns.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(a),
                rows = pageData
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Feeds a dropdown: a non-empty MeetRoomInfo_OID returns what FindListById yields for that
        /// id, and otherwise the same keyword and contact-user search used by the grid runs.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string MRCName, string MeetRoomInfo_OID)
        {
            // This empty list is always replaced by one of the two calls below.
            IList<MeetRoomInfo> data = new List<MeetRoomInfo>();
            // Null and "" both fall through to the search; a whitespace-only id goes to
            // FindListById.
            if (MeetRoomInfo_OID != null && MeetRoomInfo_OID != "")
                data = _IMeetRoomInfoBll.FindListById(MeetRoomInfo_OID);
            else
                data = _IMeetRoomInfoBll.FindListByForeignKeys(ref jqgridparam, keywords, MRCName);

            var pageData = from entity in data
                           select new
                           {
                               // id and name repeat MeetRoomInfo_OID and MRName, so a reader may
                               // use either pair of keys.
                               id = entity.MeetRoomInfo_OID,
                               name = entity.MRName,
                               MeetRoomInfo_OID = entity.MeetRoomInfo_OID,
                               MRName = entity.MRName

                           };
            // Returns a bare JSON array, without the paging envelope of the grid actions.
            return Content(JsonHelper.ToJson(pageData));
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so KeyValue
        /// is not screened for markup before it is parsed as a Guid.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            MeetRoomInfo entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException on a non-Guid key, and this action has no
                // try/catch, unlike SubmitForm.
                entity = _IMeetRoomInfoBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // With no key, a blank entity is used, so the response carries the form defaults
                // chosen below.
                entity = new MeetRoomInfo();
            }
            //FirstMkr
            Guid FirstMkrID = entity.Sys_Creater;
            // default(Guid) equals Guid.Empty; a new entity has an empty creator, so no lookup is
            // made and the name stays blank.
            string FirstMkrName = FirstMkrID != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "";
            // Nulls are replaced by form defaults: empty strings, 0 for MRMemCount and Delfag,
            // true for every boolean flag, and Guid.Empty for ids. Missing dates become
            // DateTime.Now.ToString(), whose format follows the server culture. For example, a new
            // room comes back with MRMemCount 0 and IsScreen true.
            var JsonData = new
            {
                firstMkrName = FirstMkrName,
                MeetRoomInfo_OID = entity.MeetRoomInfo_OID == default(Guid) ? Guid.Empty : entity.MeetRoomInfo_OID
                                , MRName = entity.MRName == null ? "" : entity.MRName
                                , MRMemCount = entity.MRMemCount == null ? 0 : entity.MRMemCount
                                , MRAddr = entity.MRAddr == null ? "" : entity.MRAddr
                                , IsScreen = entity.IsScreen == null ? true : entity.IsScreen
                                , IsVoicetube = entity.IsVoicetube == null ? true : entity.IsVoicetube
                                , IsSigningSeat = entity.IsSigningSeat == null ? true : entity.IsSigningSeat
                                , MRCNameID = entity.MRCName == null ? Guid.Empty : entity.MRCName.TUserOID
                                , MRCPhone = entity.MRCPhone == null ? "" : entity.MRCPhone
                                , Delfag = entity.Delfag == null ? 0 : entity.Delfag
                                , Sys_Creater = entity.Sys_Creater == Guid.Empty ? Guid.Empty : entity.Sys_Creater
                                , Sys_CreateTime = entity.Sys_CreateTime != null ? ((DateTime)entity.Sys_CreateTime).ToString("yyyy-MM-dd HH\\:mm\\:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                                , MeetRoomInfo_Flag = entity.MeetRoomInfo_Flag == null ? true : entity.MeetRoomInfo_Flag
                                , MeetRoomInfo_ActiveFlag = entity.MeetRoomInfo_ActiveFlag == null ? true : entity.MeetRoomInfo_ActiveFlag
                                , StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag
                                , IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd
                                , Sys_EditDate = entity.Sys_EditDate != null ? ((DateTime)entity.Sys_EditDate).ToString("yyyy-MM-dd HH\\:mm\\:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                                , Sys_EditUserId = entity.Sys_EditUserId == Guid.Empty ? Guid.Empty : entity.Sys_EditUserId
                                , Status = entity.Status == null ? "" : entity.Status
                                , MRCNameName = entity.MRCName == null ? "" : entity.MRCName.UserName

            };
            string strJson = JsonHelper.ToJson(JsonData);
            return Content(strJson);
        }


        /// <summary>
        /// Creates or edits one room from posted fields: an empty KeyValue creates a record with a
        /// fresh id, and otherwise the stored record is loaded and overwritten field by field. Any
        /// exception, including a bad Guid or a save failure, becomes a JsonMessage with Success
        /// false and Code -1.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, MeetRoomInfo formT, string MRCName)
        {
            try
            {
                //针对实体中Guid类型的枚举绑定，前台需要传入Guid.Empty，不能为空字符
                MeetRoomInfo entity = new MeetRoomInfo();
                // Picks the create message for a "" key and the edit message otherwise.
                String strMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";


                //数据库中有这条记录；为编辑操作
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored entity, so fields not copied below, such as
                    // Delfag, Status and the creator stamp, keep their saved values.
                    entity = _IMeetRoomInfoBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key here, not from the form.
                    entity.MeetRoomInfo_OID = Guid.NewGuid();
                }
                // Only these fields are taken from formT; any other posted property of the bound
                // entity is ignored.
                entity.MRName = formT.MRName;
                entity.MRMemCount = formT.MRMemCount;
                entity.MRAddr = formT.MRAddr;
                entity.IsScreen = formT.IsScreen;
                entity.IsVoicetube = formT.IsVoicetube;
                entity.IsSigningSeat = formT.IsSigningSeat;
                entity.MRCPhone = formT.MRCPhone;
                // Creator and creation time are set only on create, so edits keep the original
                // stamp.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_Creater = CurrentUserId;
                    entity.Sys_CreateTime = DateTime.Now;
                }
                entity.MeetRoomInfo_Flag = formT.MeetRoomInfo_Flag;
                entity.MeetRoomInfo_ActiveFlag = formT.MeetRoomInfo_ActiveFlag;
                // Every save resets StartFlowFlag and IsFlowEnd to false, whatever the stored or
                // posted values are.
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // Edit date and editor are stamped on both create and edit.
                entity.Sys_EditDate = DateTime.Now;
                entity.Sys_EditUserId = CurrentUserId;
                // MRCName carries the contact user's id as text: an empty value clears the link,
                // otherwise the user is loaded by Guid, and a malformed id throws into the catch
                // below.
                if (MRCName.IsNullOrEmpty())
                {
                    entity.MRCName = null;
                }
                else
                {
                    entity.MRCName = _ITUserBll.LoadFromId(Guid.Parse(MRCName));
                }
                // The same call handles both create and edit; which one happens is left to the
                // business layer.
                _IMeetRoomInfoBll.SaveOrUpdate(entity);

                // Success is reported as Code "1" with the create or edit message.
                JsonMessage jmessage = new JsonMessage();
                jmessage.Success = true;
                jmessage.Code = "1";
                jmessage.Message = strMsg;
                return Content(jmessage.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jmessage = new JsonMessage();
                jmessage.Success = false;
                jmessage.Code = "-1";
                jmessage.Message = "操作失败：" + ex.Message;
                return Content(jmessage.ToString());
            }
        }

        /// <summary>
        /// Deletes the rooms whose ids arrive comma-separated in KeyValues, in order. For "a,b", a
        /// is parsed and deleted before b is parsed. A bad id therefore throws after the earlier
        /// Delete calls have already run, and the catch then reports failure.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool CanDel = true;
                string strMsg = "删除失败。";
                string[] keyArr = KeyValues.Split(',');

                //遍历每个KeyValue
                foreach (var item in keyArr)
                {
                    strMsg = "有被引用的地方，不能删除。";
                }
                if (CanDel)
                {
                    foreach (var item in keyArr)
                    {
                        _IMeetRoomInfoBll.Delete(Guid.Parse(item));
                    }
                    // Replaces the earlier message once every Delete call has returned.
                    strMsg = "删除成功。";
                }

                JsonMessage jmessage = new JsonMessage();
                jmessage.Success = true;
                jmessage.Code = "1";
                jmessage.Message = strMsg;
                return Content(jmessage.ToString());
            }
            catch (Exception ex)
            {
                // Failure reply mirrors SubmitForm: Success false, Code "-1" and the exception
                // text.
                JsonMessage jmessage = new JsonMessage();
                jmessage.Success = false;
                jmessage.Code = "-1";
                jmessage.Message = "操作失败：" + ex.Message;
                return Content(jmessage.ToString());
            }
        }

        /// <summary>
        /// 检查某个对象的某个字段值是否已经存在
        /// </summary>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {
            // Code "1" means the value already exists for the field and "0" means it does not;
            // Success and Message keep their JsonMessage defaults.
            var retult = "0";

            // fieldName and recValue go straight to the generic check for MeetRoomInfo; resolving
            // the field name is left to the business layer.
            if (_IMeetRoomInfoBll.CheckFieldValueExist<MeetRoomInfo>(fieldName, recValue))
            {
                retult = "1";
            }
            JsonMessage jmessage = new JsonMessage();
            jmessage.Code = retult;
            return Content(jmessage.ToString());
        }

        /// <summary>
        /// 检查某个对象的某个字段值在指定范围字段值中是否已经存在
        /// </summary>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
        {
            var retult = "0";

            // Same 0/1 reply as IsFieldValueExist, with the scope field, its value and filterWhere
            // passed along to the check.
            if (_IMeetRoomInfoBll.CheckFieldValueExistInScrop<MeetRoomInfo>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere))
            {
                retult = "1";
            }
            JsonMessage jmessage = new JsonMessage();
            jmessage.Code = retult;
            return Content(jmessage.ToString());
        }

        /// <summary>
        /// 用户列表下拉列表
        /// </summary>
        public ActionResult MRCNameListJsonForDdl(JqGridParam jqgridparam, string keywords, string TUserOID)
        {
            // Lists users for the MRCName dropdown: a non-empty TUserOID returns that id's
            // matches, and otherwise a keyword search runs limited to the current login user's
            // CompanyID.
            IList<TUser> data = new List<TUser>();
            if (TUserOID != null && TUserOID != "")
                data = _ITUserBll.FindListById(TUserOID);
            else
                data = _ITUserBll.FindListByKeyWords(ref jqgridparam, keywords, CurrentLoginUser.CompanyID.ToString());

            var pageData = from entity in data
                           select new
                           {
                               // id and name use the same keys as ListJsonForDdl, alongside the
                               // user's own TUserOID and UserName.
                               id = entity.TUserOID,
                               name = entity.UserName,
                               TUserOID = entity.TUserOID,
                               UserName = entity.UserName

                           };
            // Like ListJsonForDdl, this returns a bare JSON array with no paging envelope.
            return Content(JsonHelper.ToJson(pageData));
        }
    }
}
