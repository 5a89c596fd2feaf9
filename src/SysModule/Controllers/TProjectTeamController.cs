/*
 * Serves project-team records to a browser as JSON: a paged grid, dropdown options, save, delete
 * and field-value existence checks. All of them go through _ITProjectTeamBll. Grid answers combine
 * the rows with the paging totals that the service writes back into the JqGridParam passed by ref,
 * and with the time measured from the start of the action. Save and delete catch every exception
 * and return a JsonMessage with Success, Code and Message instead of an HTTP error status.
 */
using Npoi.Mapper;
using NPOI.XSSF.UserModel;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using ZalraRen.Data;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public class TProjectTeamController : PublicController
    {
        /// <summary>
        /// Every action calls through this property, so it must be assigned before any action runs.
        /// </summary>
        public ITProjectTeamBll _ITProjectTeamBll { get; set; }

        /// <summary>
        /// FindListByForeignKeys fills in the paging totals of jqgridparam by ref. Most fields are
        /// copied as they are, while the two nullable dates become invariant-culture strings in the
        /// yyyy-MM-dd HH:mm:ss pattern, or empty strings when null.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pTId)
        {
            System.Diagnostics.Stopwatch TimerStart = CommonHelper.TimerStart();
            IList<TProjectTeam> query = null;
            query = _ITProjectTeamBll.FindListByForeignKeys(ref jqgridparam, keywords);

            var JsonData = query.Select(entity => new
            {
                PTId = entity.PTId,
                Entity = entity.Entity,
                EntityType = entity.EntityType,
                Role = entity.Role,
                Person = entity.Person,
                Version = entity.Version,
                IsValid = entity.IsValid,
                PSureDate = entity.PSureDate == null ? "" : entity.PSureDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                FinishedTime = entity.FinishedTime == null ? "" : entity.FinishedTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                FEntity = entity.FEntity,
                FEntityType = entity.FEntityType,
            });

            var JsonChange = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(TimerStart),
                rows = JsonData
            };
            return Content(JsonHelper.ToJson(JsonChange));
        }
        /// <summary>
        /// A non-empty PTId returns the records from FindListById; otherwise the keyword search
        /// runs. Each option shows the Entity field, and Sys_PTId and Sys_Entity repeat value and
        /// text.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PTId)
        {
            IList<TProjectTeam> query = new List<TProjectTeam>();
            if (PTId != null && PTId != "") query = _ITProjectTeamBll.FindListById(PTId);
            else query = _ITProjectTeamBll.FindListByForeignKeys(ref jqgridparam, keywords);

            var JsonData = query.Select(entity => new
            {
                value = entity.PTId,
                text = entity.Entity,
                Sys_PTId = entity.PTId,
                Sys_Entity = entity.Entity,
            });

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Copies every other editable field from the posted form onto either a new record or the
        /// one loaded by KeyValue. IsValid is never assigned here, so a new record keeps whatever a
        /// new TProjectTeam holds, and an edited one keeps its loaded value.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TProjectTeam formT)
        {
            try
            {
                TProjectTeam model = new TProjectTeam();
                // 标记是否为修改，如果是修改返回消息调不一样。
                string MsgCode = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    model = _ITProjectTeamBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    model.PTId = Guid.NewGuid();
                }
                // A posted PTId that is not Guid.Empty wins over both the id generated for a new
                // record and the id of a loaded record. An edit that posts a different PTId
                // therefore changes the key handed to SaveOrUpdate.
                if (formT.PTId != Guid.Empty) model.PTId = formT.PTId;
                model.Entity = formT.Entity;
                model.EntityType = formT.EntityType;
                model.Role = formT.Role;
                model.Person = formT.Person;
                model.Version = formT.Version;
                model.PSureDate = formT.PSureDate;
                model.FinishedTime = formT.FinishedTime;
                model.FEntity = formT.FEntity;
                model.FEntityType = formT.FEntityType;
                _ITProjectTeamBll.SaveOrUpdate(model);

                JsonMessage settings = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = MsgCode
                };
                return Content(settings.ToString());
            }
            catch (Exception ex)
            {
                // A KeyValue that is not a Guid, or any failure in loading or saving, ends here as
                // Code -1 with the exception message appended.
                JsonMessage settings = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(settings.ToString());
            }
        }

        /// <summary>
        /// Takes comma-separated Guids and deletes them one at a time. A blank entry, such as one
        /// left by a trailing comma, makes Guid.Parse throw, so the catch reports failure after any
        /// earlier entries have already been passed to Delete.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool CanDelete = true;
                // 标记是否可以删除，如果可以删除返回消息调不一样。
                string MsgCode = "删除失败。";
                string[] KeyValue = KeyValues.Split(',');
                foreach (string item in KeyValue)
                {
                    // This per-item message is overwritten by the success message below, because
                    // CanDelete keeps its initial true.
                    MsgCode = "有被引用的地方，不能删除。";
                }

                if (CanDelete)
                {
                    foreach (string item in KeyValue)
                    {
                        _ITProjectTeamBll.Delete(Guid.Parse(item));
                    }
                    MsgCode = "删除成功。";
                }
                JsonMessage settings = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = MsgCode
                };
                return Content(settings.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage settings = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(settings.ToString());
            }
        }

        /// <summary>
        /// Code is "1" when any TProjectTeam already holds recValue in fieldName, and "0"
        /// otherwise. Success and Message keep their JsonMessage defaults.
        /// </summary>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {

            string Code = "0";
            if (_ITProjectTeamBll.CheckFieldValueExist<TProjectTeam>(fieldName, recValue))
            {
                Code = "1";
            }
            JsonMessage settings = new JsonMessage
            {
                Code = Code
            };
            return Content(settings.ToString());
        }

        /// <summary>
        /// Passes the scope field, its value and the filterWhere text through to
        /// CheckFieldValueExistInScrop, and answers with the same 0/1 code as IsFieldValueExist.
        /// </summary>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
        {
            string Code = "0";
            if (_ITProjectTeamBll.CheckFieldValueExistInScrop<TProjectTeam>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere))
            {
                Code = "1";
            }
            JsonMessage settings = new JsonMessage
            {
                Code = Code
            };
            return Content(settings.ToString());
        }
    }
}
