/*
 * Serves participant records as JSON for grid and form screens: two grid listings, a dropdown
 * list, a single-record form, a save action and a delete action. Each read action fetches
 * PParticipant entities through _IPParticipantBll, projects them into anonymous objects and
 * returns the JsonHelper.ToJson string through Content. Grid actions pass jqgridparam by ref, and
 * its total, page and records are read back only after the query has run. Creator names are looked
 * up per row through _ITUserBll. Write actions report their outcome as a JsonMessage with Code "1"
 * on success or "-1" on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System.Collections;
using System.Globalization;
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// Controller for PParticipant records; _ITUserBll, CurrentLoginUser and CurrentUserId are not
    /// declared here, so they come from PublicController.
    /// </summary>
    public class PParticipantController : PublicController
    {
        /// <summary>
        /// Public settable service used by every action without a null check; nothing in this class
        /// assigns it, so it must be set before any action runs.
        /// </summary>
        public IPParticipantBll _IPParticipantBll { get; set; }

        /// <summary>
        /// Returns one grid page of participants whose Entity property is compared with the given
        /// Entity value using the "=" operator.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string Entity)
        {
            // The LINQ projection below is deferred and only runs during ToJson, so costTime
            // covers the BLL query but not the per-row user lookups.
            var watch = CommonHelper.TimerStart();

            IList<PParticipant> deptList = new List<PParticipant>();


            // With no Entity value, deptList stays empty, the response has zero rows, and
            // jqgridparam goes back exactly as the client sent it.
            if (!Entity.IsNullOrEmpty())
            {
                // jqgridparam is passed by ref, so the total, page and records copied into the
                // payload are whatever this call leaves in it.
                deptList = _IPParticipantBll.FindListByPropertyHql(ref jqgridparam, new[] { PParticipant.PropertyNameEntity }, new[] { Entity }, new[] { "=" });
            }


            var pOFlowNodes = from entity in deptList
                              select
                              new
                              {
                                  // A non-zero creator Guid costs one FindEntityByGet call per
                                  // row, so a 20-row page can make up to 20 extra lookups; a zero
                                  // Guid gives an empty name.
                                  创建人名 = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                                  PParticipantOID = entity.PParticipantOID,
                                  EntityType = entity.EntityType,
                                  Entity = entity.Entity,
                                  ParticipantName = entity.ParticipantName,
                                  ParticipantID = entity.ParticipantID,
                                  OrgName = entity.OrgName,
                                  OrgID = entity.OrgID,
                                  Age = entity.Age,
                                  WorkAge = entity.WorkAge,
                                  Post = entity.Post,
                                  WorkTitle = entity.WorkTitle,
                                  Education = entity.Education,
                                  Labor = entity.Labor,
                                  Score = entity.Score,
                                  RealScore = entity.RealScore,
                                  Status = entity.Status,
                                  IDN = entity.IDN,
                                  StartFlowFlag = entity.StartFlowFlag,
                                  IsFlowEnd = entity.IsFlowEnd,
                                  Sys_CreateTime = entity.Sys_CreateTime == null ? "" : (entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                                  Sys_Creater = entity.Sys_Creater,
                                  EditDate = entity.EditDate == null ? "" : (entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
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
                              };
            // total, page and records drive jqGrid paging, and rows holds the projected
            // participants.
            var gridData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = pOFlowNodes
            };
            // The payload is serialised to a string first and returned as plain Content rather
            // than through a JsonResult.
            return Content(JsonHelper.ToJson(gridData));
        }

        /// <summary>
        /// Has the same grid response shape as ListJsonForGrid, but the rows come from
        /// FindSelfUnstartInfo driven by keywords.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string pParticipantOID)
        {
            var watch = CommonHelper.TimerStart();

            // Which records qualify is decided entirely by the business layer; paging totals come
            // back through the ref jqgridparam.
            IList<PParticipant> deptList = _IPParticipantBll.FindSelfUnstartInfo(ref jqgridparam, keywords);


            var pOFlowNodes = from entity in deptList
                              select
                              new
                              {
                                  // This row shape matches ListJsonForGrid field for field, so the
                                  // same grid columns can bind to either action; a change to one
                                  // projection should be mirrored in the other.
                                  创建人名 = entity.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                                  PParticipantOID = entity.PParticipantOID,
                                  EntityType = entity.EntityType,
                                  Entity = entity.Entity,
                                  ParticipantName = entity.ParticipantName,
                                  ParticipantID = entity.ParticipantID,
                                  OrgName = entity.OrgName,
                                  OrgID = entity.OrgID,
                                  Age = entity.Age,
                                  WorkAge = entity.WorkAge,
                                  Post = entity.Post,
                                  WorkTitle = entity.WorkTitle,
                                  Education = entity.Education,
                                  Labor = entity.Labor,
                                  Score = entity.Score,
                                  RealScore = entity.RealScore,
                                  Status = entity.Status,
                                  IDN = entity.IDN,
                                  StartFlowFlag = entity.StartFlowFlag,
                                  IsFlowEnd = entity.IsFlowEnd,
                                  Sys_CreateTime = entity.Sys_CreateTime == null ? "" : (entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                                  Sys_Creater = entity.Sys_Creater,
                                  EditDate = entity.EditDate == null ? "" : (entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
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
                              };
            var gridData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows = pOFlowNodes
            };
            return Content(JsonHelper.ToJson(gridData));
        }
        /// <summary>
        /// 得到下拉列表
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="PParticipantOID"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PParticipantOID)
        {
            // A non-empty PParticipantOID returns whatever FindListById gives for that id;
            // otherwise keywords drives FindListByForeignKeys. The paging data it writes into
            // jqgridparam is dropped, because only the list is serialised.
            IList<PParticipant> allParentDept = new List<PParticipant>();
            if (PParticipantOID != null && PParticipantOID != "")
                allParentDept = _IPParticipantBll.FindListById(PParticipantOID);
            else
                allParentDept = _IPParticipantBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var comboxTree = from entity in allParentDept
                             select new
                             {
                                 // id and text are the pair a combo-tree style widget binds to;
                                 // text holds the EntityType value, so the label is that Guid
                                 // rather than a name.
                                 id = entity.PParticipantOID,
                                 text = entity.EntityType,
                                 PParticipantOID = entity.PParticipantOID,
                                 EntityType = entity.EntityType,
                             };
            return Content(JsonHelper.ToJson(comboxTree));
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so a KeyValue
        /// containing markup-like characters does not raise a validation exception.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PParticipant pParticipant = null;
            // A non-empty KeyValue must parse as a Guid; otherwise Guid.Parse throws, and this
            // action does not catch it.
            if (!String.IsNullOrEmpty(KeyValue))
            {
                pParticipant = _IPParticipantBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty KeyValue gives a blank entity, so the form opens with the defaults
                // chosen below.
                pParticipant = new PParticipant();
            }

            // Nulls become form-friendly defaults: empty strings, 0 for numbers, true for every
            // boolean flag, the current user's IDN, and a fresh Guid for a zero PParticipantOID.
            // The Guid fields yield default(Guid) in both branches, so they pass through
            // unchanged. Missing timestamps use DateTime.Now.ToString() in the server's current
            // culture, unlike the invariant yyyy-MM-dd HH:mm:ss format used for stored values.
            var formT = new
            {
                创建人名 = pParticipant.Sys_Creater != default(Guid) ? _ITUserBll.FindEntityByGet(pParticipant.Sys_Creater).UserName : "",
                PParticipantOID = pParticipant.PParticipantOID == default(Guid) ? Guid.NewGuid() : pParticipant.PParticipantOID,
                EntityType = pParticipant.EntityType != default(Guid) ? pParticipant.EntityType : default(Guid),
                Entity = pParticipant.Entity != default(Guid) ? pParticipant.Entity : default(Guid),
                ParticipantName = pParticipant.ParticipantName == null ? "" : pParticipant.ParticipantName,
                ParticipantID = pParticipant.ParticipantID != default(Guid) ? pParticipant.ParticipantID : default(Guid),
                OrgName = pParticipant.OrgName == null ? "" : pParticipant.OrgName,
                OrgID = pParticipant.OrgID != default(Guid) ? pParticipant.OrgID : default(Guid),
                Age = pParticipant.Age == null ? 0 : (pParticipant.Age),
                WorkAge = pParticipant.WorkAge == null ? 0 : (pParticipant.WorkAge),
                Post = pParticipant.Post == null ? "" : pParticipant.Post,
                WorkTitle = pParticipant.WorkTitle == null ? "" : pParticipant.WorkTitle,
                Education = pParticipant.Education == null ? "" : pParticipant.Education,
                Labor = pParticipant.Labor == null ? "" : pParticipant.Labor,
                Score = pParticipant.Score == null ? 0 : (pParticipant.Score),
                RealScore = pParticipant.RealScore == null ? 0 : (pParticipant.RealScore),
                Status = pParticipant.Status == null ? "" : pParticipant.Status,
                IDN = (pParticipant.IDN == null ? CurrentLoginUser.IDN : pParticipant.IDN),
                StartFlowFlag = (pParticipant.StartFlowFlag == null ? true : pParticipant.StartFlowFlag),
                IsFlowEnd = (pParticipant.IsFlowEnd == null ? true : pParticipant.IsFlowEnd),
                Sys_CreateTime = pParticipant.Sys_CreateTime == null ? DateTime.Now.ToString() : (pParticipant.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                Sys_Creater = pParticipant.Sys_Creater != default(Guid) ? pParticipant.Sys_Creater : default(Guid),
                EditDate = pParticipant.EditDate == null ? DateTime.Now.ToString() : (pParticipant.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)),
                EditUserId = pParticipant.EditUserId != default(Guid) ? pParticipant.EditUserId : default(Guid),
                IsTemp = (pParticipant.IsTemp == null ? true : pParticipant.IsTemp),
                IsChecked = (pParticipant.IsChecked == null ? true : pParticipant.IsChecked),
                IsValid = (pParticipant.IsValid == null ? true : pParticipant.IsValid),
                DelFlag = (pParticipant.DelFlag == null ? true : pParticipant.DelFlag),
                OrderNo = pParticipant.OrderNo == null ? 0 : (pParticipant.OrderNo),
                Backup1 = pParticipant.Backup1 == null ? "" : pParticipant.Backup1,
                Backup2 = pParticipant.Backup2 == null ? "" : pParticipant.Backup2,
                Backup3 = pParticipant.Backup3 == null ? "" : pParticipant.Backup3,
                Backup4 = pParticipant.Backup4 == null ? "" : pParticipant.Backup4,
                Backup5 = pParticipant.Backup5 == null ? "" : pParticipant.Backup5,
            };
            // A PParticipantOID generated above is new on every call and is never stored.
            // SubmitForm ignores formT's key and makes its own Guid when KeyValue is empty.
            string str = JsonHelper.ToJson(formT);
            return Content(str);
        }


        /// <summary>
        /// Inserts a new participant when KeyValue is empty; otherwise loads the stored record and
        /// overwrites it field by field from formT. EntityType and Entity arrive as separate
        /// strings and are parsed here.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PParticipant formT, string EntityType, string Entity)
        {
            // Any exception, such as a Guid parse failure or a failed save, is turned into a Code
            // "-1" message carrying ex.Message instead of an HTTP error.
            try
            {
                PParticipant entity = new PParticipant();

                // The message is chosen before loading: exactly "" gives the add text, and any
                // other value gives the edit text.
                string message = KeyValue == "" ? "新增成功。" : "编辑成功。";

                if (!String.IsNullOrEmpty(KeyValue))
                {
                    // An update starts from the loaded record, so fields not assigned below (IDN,
                    // flow flags, creator, EditDate, EditUserId, IsTemp, IsChecked, DelFlag,
                    // OrderNo, Backup1 to Backup5) keep their stored values.
                    entity = _IPParticipantBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PParticipantOID = Guid.NewGuid();
                }

                //对象属性赋值

                entity.EntityType = String.IsNullOrEmpty(EntityType) ? default(Guid) : Guid.Parse(EntityType);
                // An empty string maps to the zero Guid; any other value must parse as a Guid.
                entity.Entity = Entity == "" ? default(Guid) : Guid.Parse(Entity);
                entity.ParticipantID = formT.ParticipantID;
                // ParticipantName is never taken from the form. It is rebuilt from the user record
                // for ParticipantID, so a zero ParticipantID sets it to an empty string.
                entity.ParticipantName = formT.ParticipantID != default(Guid) ? _ITUserBll.FindEntityByGet(formT.ParticipantID).UserName : "";
                entity.OrgName = formT.OrgName;
                entity.OrgID = formT.OrgID;
                entity.Age = formT.Age;
                entity.WorkAge = formT.WorkAge;
                entity.Post = formT.Post;
                entity.WorkTitle = formT.WorkTitle;
                entity.Education = formT.Education;
                entity.Labor = formT.Labor;
                entity.Score = formT.Score;
                entity.RealScore = formT.RealScore;
                entity.Status = formT.Status;
                // Creation data is set only on insert: the current user's IDN, creator id and
                // local time. Both flow flags start false, although EntityJson shows true for them
                // on a blank form.
                if (String.IsNullOrEmpty(KeyValue))
                {
                    entity.IDN = CurrentLoginUser.IDN;
                    entity.StartFlowFlag = false;
                    entity.IsFlowEnd = false;
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                // IsValid is forced to true on every save, whether insert or update.
                entity.IsValid = true;

                //调用BLL添加方法
                _IPParticipantBll.SaveOrUpdate(entity);
                //返回成功消息
                JsonMessage json = new JsonMessage();
                // Success true with Code "1" is the success shape; the catch block returns the
                // same JsonMessage shape with "-1".
                json.Success = true;
                json.Code = "1";
                json.Message = message;
                return Content(json.ToString());
            }
            catch (Exception ex)  //拦截异常返回错误
            {
                JsonMessage json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }

        /// <summary>
        /// Deletes each id in the comma-separated KeyValues one at a time.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {

            try
            {
                bool isDelete = true;
                string message = "删除失败。";
                // Split(',') keeps empty entries, so "a,,b" or a trailing comma yields an empty
                // string that Guid.Parse rejects. By then, any earlier ids in the list have
                // already been passed to Delete.
                string[] pParticipantOIDs = KeyValues.Split(',');


                foreach (string oid in pParticipantOIDs)
                {
                    message = "有被引用的地方，不能删除。";
                }
                if (isDelete)
                {
                    //循环删除id
                    foreach (string id in pParticipantOIDs)
                    {
                        // Each entry must parse as a Guid; the first one that fails sends control
                        // to the catch block with a "-1" result.
                        _IPParticipantBll.Delete(Guid.Parse(id));
                    }
                    // The success text is set only after every id has gone through Delete without
                    // an exception.
                    message = "删除成功。";
                }
                JsonMessage json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = message;
                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // A null KeyValues, a bad Guid or a failing Delete all end here and are reported
                // as Code "-1" with the exception message.
                JsonMessage json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }
    }
}
