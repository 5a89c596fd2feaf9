/*
 * Serves HTTP actions for TAddr records. They return grid and dropdown lists, load one record for
 * a form, save, delete and check whether a field value is unique. Each action hands data access to
 * _ITAddrBll and returns its JSON text through Content. Save and delete reply with a JsonMessage
 * whose Code is "1" on success and "-1" when an exception is caught, and the uniqueness checks
 * reply with Code "1" when a match exists and "0" when none does. An edit form gets its key from
 * EntityJson, which creates a new Guid for unsaved records, and then posts to SubmitForm.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ZalraRen.Areas.SysModule.Controllers
{
    public class TAddrController : PublicController
    {
        /// <summary>
        /// Assigned from outside the controller; every action uses it without a null check, so it
        /// must be set before a request arrives.
        /// </summary>
        public  ITAddrBll _ITAddrBll { get; set; }

        /// <summary>
        /// datagrid列表json
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords,
            string tAddrOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();

            // jqgridparam is passed by ref so the business layer can fill in total, page and
            // records, which are read back into the response below.
            var queryData = _ITAddrBll.FindListByForeignKeys(ref jqgridparam, keywords);

             // Each row carries only these four fields.
             var rows =
                queryData.Select(
                    entity =>
                        new
                        {
                            entity.TAddrOID,
                            entity.AddrCode,
                            entity.AddrName,
                            entity.ParentId
                        });

            // costTime is read from the stopwatch started at the top of this action.
            var jsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costTime = CommonHelper.TimerEnd(watch),
                rows
            };

            return Content(jsonData.ToJson());
        }

        /// <summary>
        /// datagrid列表json
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,
            string TAddrOID)
        {
            IList<TAddr> queryData = new List<TAddr>();

            // A non-empty TAddrOID loads that record by id; null or "" falls back to the keyword
            // search with paging.
            if (TAddrOID != null && TAddrOID != "")
            {
                queryData = _ITAddrBll.FindListById(TAddrOID);
            }
            else
            {
                queryData = _ITAddrBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }

            // id and value both hold the Guid, and text and name both hold AddrCode, so a dropdown
            // can bind whichever pair it expects.
            var rows =
                queryData.Select(
                    entity =>
                        new
                        {
                            id = entity.TAddrOID,
                            text = entity.AddrCode,
                            value = entity.TAddrOID,
                            name = entity.AddrCode                           
                        });

            return Content(rows.ToJson());
        }

        /// <summary>
        /// 取得实体的json数据
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            TAddr formT = null;
            // A null or empty key gives a blank TAddr; any other key must parse as a Guid, or
            // Guid.Parse throws and nothing here catches it.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                formT = _ITAddrBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                formT = new TAddr();
            }

            // A blank entity gets a fresh Guid here, so a new form already carries its key. Null
            // strings become "", so for a new record the JSON holds a new Guid, two empty strings
            // and an empty ParentId.
            var jsondata = new
            {
                TAddrOID = formT.TAddrOID == default(Guid) ? Guid.NewGuid() : formT.TAddrOID,
                AddrCode = formT.AddrCode == null ? "" : formT.AddrCode,
                AddrName = formT.AddrName == null ? "" : formT.AddrName,
                ParentId = formT.ParentId != default(Guid) ? formT.ParentId : default(Guid)
            };

            string strJson = jsondata.ToJson();
            return Content(strJson);
        }

        /// <summary>
        /// 保存实体数据
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TAddr formT)
        {
            TAddr TAddrInDB;

            try
            {
                TAddrInDB = new TAddr();

                string returnMessage = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // An empty KeyValue means create; otherwise the stored record is loaded, so fields
                // not copied below keep their saved values.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    TAddrInDB = _ITAddrBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // A new record gets its key here; any key posted in formT is ignored.
                    TAddrInDB.TAddrOID = Guid.NewGuid();
                }

                // Only these three fields are copied from the posted form.
                TAddrInDB.AddrCode = formT.AddrCode;
                TAddrInDB.AddrName = formT.AddrName;
                TAddrInDB.ParentId = formT.ParentId;
                

				_ITAddrBll.SaveOrUpdate(TAddrInDB);

				JsonMessage json = new JsonMessage();

                json.Success = true;
                json.Code = "1";
                json.Message = returnMessage;

                return Content(json.ToString());
            }
            catch (Exception ex)
            {
                // Any exception, such as a malformed Guid or a failed save, is returned as Code
                // "-1" with the exception text appended.
                var json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="KeyValues"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool hasGuidRefrence = true;
                string returnMessage = "删除失败。";
                // KeyValues is a comma-separated list of Guids, so "a,b" yields two ids.
                string[] arr = KeyValues.Split(',');

                foreach (var s in arr)
                {
                    returnMessage = "有被引用的地方，不能删除。";
                }

                if (hasGuidRefrence)
                {
                    foreach (var s in arr)
                    {
                        // Ids are deleted one by one. If one fails to parse or delete, the loop
                        // stops there, the ids already deleted stay deleted, and the catch reports
                        // the failure.
                        _ITAddrBll.Delete(Guid.Parse(s));
                    }
                    returnMessage = "删除成功。";
                }

                var json = new JsonMessage();
                json.Success = true;
                json.Code = "1";
                json.Message = returnMessage;
                return Content(json.ToString());

            }
            catch (Exception ex)
            {
                var json = new JsonMessage();
                json.Success = false;
                json.Code = "-1";
                json.Message = "操作失败：" + ex.Message;
                return Content(json.ToString());
            }

        }

        /// <summary>
        /// 判断某字段是否已存在相同的值记录。true：存在相同的值；false：不存在相同的值。
        /// </summary>
        /// <param name="fieldName">字段名</param>
        /// <param name="recValue">字段值。判断是否为空为流程固定传递参数“empty”。不需编辑者可以不传此参数</param>
        /// <returns></returns>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {
            var returnValue = "0";
            // Code becomes "1" when the business layer finds a TAddr whose fieldName holds
            // recValue, otherwise it stays "0"; Success keeps the JsonMessage default.
            if (_ITAddrBll.CheckFieldValueExist<TAddr>(fieldName, recValue))
            {
                returnValue = "1";
            }

            var json = new JsonMessage();
            json.Code = returnValue;

            return Content(json.ToString());
        }

        /// <summary>
        /// 限制在某范围内，判断某字段是否已存在相同的值记录。true：存在相同的值；false：不存在相同的值。
        /// </summary>
        /// <param name="fieldName">需要在某范围内做字段唯一性判断的字段</param>
        /// <param name="recValue">字段值，不需编辑者可以不传此参数</param>
        /// <param name="ScropFieldName">限制在某范围内的字段名</param>
        /// <param name="ScropFieldVal">限制范围字段的值，不能为空</param>
        /// <param name="filterWhere">过滤条件，用分号隔开，不需编辑者可以不传此参数</param>
        /// <returns></returns>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue
            , string ScropFieldName, string ScropFieldVal, string filterWhere)
        {
            var returnValue = "0";
            // The match is limited to records whose ScropFieldName equals ScropFieldVal, with
            // filterWhere passed through as extra conditions; the result is encoded as "1" or "0"
            // in the same way.
            if (_ITAddrBll.CheckFieldValueExistInScrop<TAddr>(fieldName, recValue
                , ScropFieldName, ScropFieldVal, filterWhere))
            {
                returnValue = "1";
            }

            var json = new JsonMessage();
            json.Code = returnValue;

            return Content(json.ToString());
        }

    }
}
