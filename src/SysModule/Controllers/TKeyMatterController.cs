/*
 * Serves key-matter records to a browser as JSON: paged grid rows, dropdown options, a single
 * record for an edit form, save, delete, field-value existence checks and a short list of the
 * current user's items for a home page. Every read and write goes through _ITKeyMatterBll. Creator
 * names are resolved through _ITUserBll, and the current user comes from CurrentUserId. Grid-style
 * answers combine the rows with the paging totals that the service writes back into the
 * JqGridParam passed by ref, plus the time measured from a stopwatch started at the top of the
 * action. Save and delete catch every exception and answer with a JsonMessage whose Success, Code
 * and Message report the outcome instead of an HTTP error status.
 */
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
    public class TKeyMatterController : PublicController
    {
        /// <summary>
        /// Every action calls through this property, so it must be assigned before any action runs.
        /// </summary>
        public ITKeyMatterBll _ITKeyMatterBll { get; set; }

        /// <summary>
        /// FindListByForeignKeys takes jqgridparam by ref and fills in its total, page and records,
        /// which are read back after the query to build the paging header.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string tKeyMatterOID)
        {
            System.Diagnostics.Stopwatch TimerStart = CommonHelper.TimerStart();
            IList<TKeyMatter> query = null;
            query = _ITKeyMatterBll.FindListByForeignKeys(ref jqgridparam, keywords);

            // Each row makes its own FindEntityByGet call to turn the creator Guid into a user
            // name, and an empty Guid gives an empty string without a lookup. Sys_CreaterEntity
            // keeps the raw Guid next to that name. Times use the invariant culture, so the text
            // does not change with the server's culture.
            var JsonData = query.Select(entity => new
            {
                Sys_Creater = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                TKeyMatterOID = entity.TKeyMatterOID,
                MatterContent = entity.MatterContent,
                Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                Sys_CreaterEntity = entity.Sys_Creater,
                TKeyMatter_Flag = entity.TKeyMatter_Flag,
                TKeyMatter_ActiveFlag = entity.TKeyMatter_ActiveFlag,
                MatterType = entity.MatterType,
                FromID = entity.FromID,
            });

            // The property names total, page, records and rows form the paging envelope the grid
            // client reads. costtime is whatever TimerEnd reports for the stopwatch started at
            // entry.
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
        /// A non-empty TKeyMatterOID switches from the keyword search to FindListById. The Sys_
        /// properties repeat value and text under second names.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TKeyMatterOID)
        {
            IList<TKeyMatter> query = new List<TKeyMatter>();
            if (TKeyMatterOID != null && TKeyMatterOID != "") query = _ITKeyMatterBll.FindListById(TKeyMatterOID);
            else query = _ITKeyMatterBll.FindListByForeignKeys(ref jqgridparam, keywords);

            var JsonData = query.Select(entity => new
            {
                value = entity.TKeyMatterOID,
                text = entity.MatterContent,
                Sys_TKeyMatterOID = entity.TKeyMatterOID,
                Sys_MatterContent = entity.MatterContent,
            });

            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// ValidateInput(false) turns off ASP.NET request validation for this action, so a posted
        /// value containing markup-like characters reaches the code instead of being rejected.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            TKeyMatter jsonTKeyMatter = null;
            // A null or empty KeyValue gives a blank TKeyMatter whose defaults are filled in
            // below. A non-empty value must parse as a Guid, otherwise Guid.Parse throws, and this
            // action has no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                jsonTKeyMatter = _ITKeyMatterBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                jsonTKeyMatter = new TKeyMatter();
            }
            // Defaults for a blank record are a freshly generated TKeyMatterOID,
            // DateTime.Now.ToString() in the server's culture format rather than the invariant
            // pattern used for stored times, both flags true, and empty strings for text. This
            // generated id is not saved; SubmitForm makes its own when KeyValue is empty.
            var JsonDataTKeyMatter = new
            {
                Sys_Creater = (jsonTKeyMatter.Sys_Creater != Guid.Empty) ? _ITUserBll.FindEntityByGet(jsonTKeyMatter.Sys_Creater).UserName : "",
                TKeyMatterOID = jsonTKeyMatter.TKeyMatterOID == Guid.Empty ? Guid.NewGuid() : jsonTKeyMatter.TKeyMatterOID,
                MatterContent = (jsonTKeyMatter.MatterContent == null) ? "" : jsonTKeyMatter.MatterContent,
                Sys_CreateTime = (jsonTKeyMatter.Sys_CreateTime != null) ? jsonTKeyMatter.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_CreaterEntity = (jsonTKeyMatter.Sys_Creater != Guid.Empty) ? jsonTKeyMatter.Sys_Creater : Guid.Empty,
                TKeyMatter_Flag = jsonTKeyMatter.TKeyMatter_Flag == null ? true : jsonTKeyMatter.TKeyMatter_Flag,
                TKeyMatter_ActiveFlag = jsonTKeyMatter.TKeyMatter_ActiveFlag == null ? true : jsonTKeyMatter.TKeyMatter_ActiveFlag,
                MatterType = (jsonTKeyMatter.MatterType == null) ? "" : jsonTKeyMatter.MatterType,
                FromID = (jsonTKeyMatter.FromID == null) ? "" : jsonTKeyMatter.FromID,
            };
            string str = JsonHelper.ToJson(JsonDataTKeyMatter);

            return Content(str);
        }
        /// <summary>
        /// Copies only MatterContent, MatterType and FromID from the posted form. Creation time and
        /// creator are set only when adding and keep their loaded values when editing, and both
        /// flags are forced to true on every save, whatever the form sent.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TKeyMatter formT)
        {
            try
            {
                TKeyMatter model = new TKeyMatter();
                // 标记是否为修改，如果是修改返回消息调不一样。
                string MsgCode = KeyValue == "" ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    model = _ITKeyMatterBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // New records get their id here, so any TKeyMatterOID posted in formT is never
                    // read.
                    model.TKeyMatterOID = Guid.NewGuid();
                }
                model.MatterContent = formT.MatterContent;
                model.Sys_CreateTime = string.IsNullOrEmpty(KeyValue) ? DateTime.Now : model.Sys_CreateTime;
                model.Sys_Creater = string.IsNullOrEmpty(KeyValue) ? CurrentUserId : model.Sys_Creater;
                model.TKeyMatter_Flag = true;
                model.TKeyMatter_ActiveFlag = true;
                model.MatterType = formT.MatterType;
                model.FromID = formT.FromID;
                // One SaveOrUpdate call covers both the add path and the edit path.
                _ITKeyMatterBll.SaveOrUpdate(model);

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
                // Any failure, including a KeyValue that is not a Guid, comes back as Code -1 with
                // the exception text appended.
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
        /// KeyValues is a comma-separated list of ids; for example "a,b" splits into two entries,
        /// and each is passed to its own Delete call. A blank entry, such as the one a trailing
        /// comma leaves, makes Guid.Parse throw into the catch.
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
                    // The message set in this loop is replaced by the success message once every
                    // delete below has returned, because CanDelete keeps its initial true.
                    MsgCode = "有被引用的地方，不能删除。";
                }

                if (CanDelete)
                {
                    foreach (string item in KeyValue)
                    {
                        _ITKeyMatterBll.Delete(Guid.Parse(item));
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
        /// Answers Code "1" when some TKeyMatter already holds recValue in the field named by
        /// fieldName, and "0" otherwise. The JsonMessage sets only Code.
        /// </summary>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {

            string Code = "0";
            if (_ITKeyMatterBll.CheckFieldValueExist<TKeyMatter>(fieldName, recValue))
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
        /// Passes the scope field name, its value and the filterWhere text unchanged to
        /// CheckFieldValueExistInScrop, and answers with the same 0/1 code as IsFieldValueExist.
        /// </summary>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
        {
            string Code = "0";
            if (_ITKeyMatterBll.CheckFieldValueExistInScrop<TKeyMatter>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere))
            {
                Code = "1";
            }
            JsonMessage settings = new JsonMessage
            {
                Code = Code
            };
            return Content(settings.ToString());
        }

        public ActionResult GetKeyMatterInfoForHome(JqGridParam jqgridparam)
        {
            System.Diagnostics.Stopwatch TimerStart = CommonHelper.TimerStart();

            // The three arrays describe one condition, Sys_Creater = current user, and are matched
            // by position: field name, value, operator.
            string[] arrWhere = new string[] { "Sys_Creater" };
            string[] arrParam = new string[] { CurrentUserId.ToString() };
            string[] arrOp = new string[] { "=" };

            // Take(7) trims after the service call, so at most seven rows are returned, while
            // total and records in the header still hold what the service wrote into jqgridparam.
            var queryFK = _ITKeyMatterBll.FindListByPropertyHql(ref jqgridparam, arrWhere, arrParam, arrOp).Take(7).ToList();

            // Sys_CreateTime is passed as the raw nullable DateTime, so its text depends on
            // JsonHelper, unlike the formatted strings in ListJsonForGrid.
            var JsonData = queryFK.Select(i => new
            {
                MatterContent = i.MatterContent,
                Sys_CreateTime = i.Sys_CreateTime,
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
    }
}
