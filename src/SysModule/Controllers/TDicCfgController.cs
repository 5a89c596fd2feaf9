/*
 * Serves JSON for a screen that maintains TDicCfg records, each pairing a table field name with an
 * optional TDataDictionary, and lets other screens turn a field name into dictionary options. The
 * BLL services are set as properties, not constructor arguments. Grid and dropdown actions read
 * through the BLLs and project entities into anonymous objects serialized with JsonHelper.
 * SubmitForm and Delete write data and answer with a JsonMessage. FindDataDictionaryList, its
 * mobile variant and GetLeaveTypeDesc first resolve a field name to its TDicCfg, then query
 * TDataDictionaryDetail rows by that dictionary's OID.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;

namespace ZalraRen.Areas.SysModule.Controllers
{
    /// <summary>
    /// TDicCfg字段配置表 Controller控制器类。
    /// </summary>
    public class TDicCfgController : PublicController
    {
        #region 属性注入

        /// <summary>
        /// These are set by property injection, so they stay null until assigned. A controller
        /// built without them throws NullReferenceException in any action that uses them.
        /// </summary>
        public ITDicCfgBll _ITDicCfgBll { get; set; }
        public ITDataDictionaryBll _ITDataDictionaryBll { get; set; }
        public ITDataDictionaryDetailBll _ITDataDictionaryDetailBll { get; set; }

        #endregion

        #region 查询ListJsonForGrid

        /// <summary>
        /// Returns one jqGrid page. FindListByForeignKeys takes jqgridparam by ref and fills total,
        /// page and records, so those fields are read back only after that call.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string TDataDictionary_Fk, string tDicCfgOID)
        {
            // costtime is computed when JsonData is built, before JsonHelper.ToJson enumerates the
            // lazy rows query. It therefore covers the BLL query but not the per-row user lookups
            // done during serialization.
            Stopwatch Timetmp = CommonHelper.TimerStart();
            // 处理外键等关系返回结果
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TDataDictionary_FkName")
            {
                // TDataDictionary_FkName is a display column, not an entity property. Sorting on
                // it is mapped to the related dictionary's CompanyId, which is the value the row
                // shows under that name.
                jqgridparam.sidx = "TDataDictionary_Fk.CompanyId";
            }

            IList<TDicCfg> listTDicCfg = _ITDicCfgBll.FindListByForeignKeys(ref jqgridparam, keywords, TDataDictionary_Fk);

            // Nullable dates become invariant-culture yyyy-MM-dd HH:mm:ss text or an empty string.
            // A missing dictionary link becomes Guid.Empty and an empty name rather than null, so
            // the grid never receives null for these columns.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(Timetmp),
                rows = from entity in listTDicCfg
                       select new
                       {
                           // This runs once per row during serialization. A row whose Sys_Creater
                           // is Guid.Empty gets an empty name without any user lookup.
                           Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           TDicCfgOID = entity.TDicCfgOID,
                           TableFieldName = entity.TableFieldName,
                           EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                           EditUserId = entity.EditUserId,
                           IsTemp = entity.IsTemp,
                           IsChecked = entity.IsChecked,
                           IsValid = entity.IsValid,
                           DelFlag = entity.DelFlag,
                           OrderNo = entity.OrderNo,
                           TDicCfg_Flag = entity.TDicCfg_Flag,
                           Sys_Creater = entity.Sys_Creater,
                           Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                           TDataDictionary_FkOID = entity.TDataDictionary_Fk == null ? Guid.Empty : entity.TDataDictionary_Fk.DataDictionaryOID,
                           TDataDictionary_FkName = entity.TDataDictionary_Fk != null ? entity.TDataDictionary_Fk.CompanyId : "",
                       }
            };
            // Content returns the text from JsonHelper as is, so the JSON shape is set by
            // JsonHelper rather than by MVC's JsonResult.
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Same row shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo, which gets
        /// only the paging data and keywords. Unlike ListJsonForGrid, sidx is passed on exactly as
        /// the grid sent it.
        /// </summary>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string TDataDictionary_Fk, string tDicCfgOID)
        {
            Stopwatch Timetmp = CommonHelper.TimerStart();
            IList<TDicCfg> listTDicCfg = _ITDicCfgBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(Timetmp),
                rows = from entity in listTDicCfg
                       select new
                       {
                           Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           TDicCfgOID = entity.TDicCfgOID,
                           TableFieldName = entity.TableFieldName,
                           EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                           EditUserId = entity.EditUserId,
                           IsTemp = entity.IsTemp,
                           IsChecked = entity.IsChecked,
                           IsValid = entity.IsValid,
                           DelFlag = entity.DelFlag,
                           OrderNo = entity.OrderNo,
                           TDicCfg_Flag = entity.TDicCfg_Flag,
                           Sys_Creater = entity.Sys_Creater,
                           Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                           TDataDictionary_FkOID = entity.TDataDictionary_Fk == null ? Guid.Empty : entity.TDataDictionary_Fk.DataDictionaryOID,
                           TDataDictionary_FkName = entity.TDataDictionary_Fk != null ? entity.TDataDictionary_Fk.CompanyId : "",
                       }
            };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Feeds a dropdown. A non-empty TDicCfgOID fetches that record by id; otherwise the
        /// keyword and foreign-key search runs. Each item carries Id and Text for the control plus
        /// the raw fields.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TDataDictionary_Fk, string TDicCfgOID)
        {
            IList<TDicCfg> listTDicCfg = new List<TDicCfg>();
            // Null and the empty string both fall through to the search branch. A whitespace-only
            // id is passed to FindListById.
            if (TDicCfgOID != null && TDicCfgOID != "")
                listTDicCfg = _ITDicCfgBll.FindListById(TDicCfgOID);
            else
                listTDicCfg = _ITDicCfgBll.FindListByForeignKeys(ref jqgridparam, keywords, TDataDictionary_Fk);

            // Only the item array is returned. The paging totals that the search writes into
            // jqgridparam are not sent.
            var JsonData = from entity in listTDicCfg
                           select new
                           {
                                Id = entity.TDicCfgOID,
                                Text = entity.TableFieldName,
                                TDicCfgOID = entity.TDicCfgOID,
                                TableFieldName = entity.TableFieldName,
                           };

            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion

        #region 提交数据

        /// <summary>
        /// Loads one TDicCfg for the edit form and returns the same fields as a grid row.
        /// Guid.Parse throws on a null or malformed key, and this action has no try/catch, so the
        /// exception leaves the action.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            var entity = _ITDicCfgBll.LoadFromId(Guid.Parse(KeyValue));
            var JsonData = new
            {
                Sys_CreaterName = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                TDicCfgOID = entity.TDicCfgOID,
                TableFieldName = entity.TableFieldName,
                EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                EditUserId = entity.EditUserId,
                IsTemp = entity.IsTemp,
                IsChecked = entity.IsChecked,
                IsValid = entity.IsValid,
                DelFlag = entity.DelFlag,
                OrderNo = entity.OrderNo,
                TDicCfg_Flag = entity.TDicCfg_Flag,
                Sys_Creater = entity.Sys_Creater,
                Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                TDataDictionary_FkOID = entity.TDataDictionary_Fk == null ? Guid.Empty : entity.TDataDictionary_Fk.DataDictionaryOID,
                TDataDictionary_FkName = entity.TDataDictionary_Fk != null ? entity.TDataDictionary_Fk.CompanyId : "",
            };
            string strJson = JsonHelper.ToJson(JsonData);
            return Content(strJson);
        }

        /// <summary>
        /// Creates a record when KeyValue is empty and edits one otherwise. Only TableFieldName is
        /// copied from the posted formT. TDicCfg_Flag is set to true on both paths, and the
        /// dictionary link comes from the separate TDataDictionary_Fk argument. Any exception,
        /// including a malformed key, becomes a JsonMessage with Code -1.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, TDicCfg formT, string TDataDictionary_Fk)
        {
            try
            {
                TDicCfg baseEntity = new TDicCfg(); //实体对象
                string resultString = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // An edit reloads the stored entity, so fields not assigned below keep their saved
                // values.
                if (!string.IsNullOrEmpty(KeyValue)) //编辑
                {
                    baseEntity = _ITDicCfgBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else //新增
                {
                    // New records get their key here, so a caller never supplies the OID of a new
                    // record.
                    baseEntity.TDicCfgOID = Guid.NewGuid();
                }

                baseEntity.TableFieldName = formT.TableFieldName;
                baseEntity.TDicCfg_Flag = true;
                if (string.IsNullOrEmpty(KeyValue))
                {
                    // Creator and creation time are written only on create, so later edits keep
                    // the original values. CurrentUserId comes from the base controller.
                    baseEntity.Sys_Creater = CurrentUserId;
                    baseEntity.Sys_CreateTime = DateTime.Now;
                }


                // An empty TDataDictionary_Fk clears the link. After that, FindDataDictionaryList
                // returns the "no options" JSON for this field name.
                if (!TDataDictionary_Fk.IsNullOrEmpty())
                {
                    baseEntity.TDataDictionary_Fk = _ITDataDictionaryBll.LoadFromId(TDataDictionary_Fk);
                }
                else baseEntity.TDataDictionary_Fk = null;

                // The same SaveOrUpdate call stores both a new entity and a reloaded one.
                _ITDicCfgBll.SaveOrUpdate(baseEntity);

                JsonMessage JsonMsg = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = resultString
                };
                return Content(JsonMsg.ToString());
            }
            catch (Exception ex)
            {
                // The client sees 操作失败： followed by the exception message, together with Success
                // false and Code -1.
                JsonMessage JsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonMsg.ToString());
            }
        }

        #endregion

        #region 删除

        /// <summary>
        /// KeyValues is a comma-separated list of OIDs, and each one is parsed and deleted in
        /// order. If a parse or delete throws, the catch returns Code -1, and deletes already done
        /// earlier in the loop are not undone here.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool result = true;
                string resultString = "删除失败。";
                // Split keeps empty entries, so an input like "a,b," yields a trailing empty
                // string, and Guid.Parse throws on it.
                string[] str = KeyValues.Split(',');
                foreach (string strOID1 in str)
                {
                    resultString = "有被引用的地方，不能删除。";
                }

                if (result == true)
                {
                    foreach (string strOID2 in str)
                    {
                        _ITDicCfgBll.Delete(Guid.Parse(strOID2));
                    }
                    resultString = "删除成功。";
                }

                JsonMessage JsonMsg = new JsonMessage { Success = true, Code = "1", Message = resultString };

                return Content(JsonMsg.ToString());

            }
            catch (Exception ex)
            {
                JsonMessage JsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonMsg.ToString());
            }
        }
        #endregion
        #region 查询FindDataDictionaryList
        /// <summary>
        /// Resolves TableFieldName to a TDicCfg with exactly that name, then returns the enabled
        /// details of its dictionary as Id/Text options. Id is the detail's Code, so forms store
        /// the code, not the detail OID. Empty input returns one object holding only Text instead
        /// of an array, so callers must handle both shapes.
        /// </summary>
        public ActionResult FindDataDictionaryList(string TableFieldName)
        {
            TDicCfg resultTDicCfg = new TDicCfg();
            if (!string.IsNullOrEmpty(TableFieldName))
            {
                string[] _filedNames = { Data.TDicCfg.PropertyNameTableFieldName };
                string[] _filedValues = { TableFieldName };
                string[] _compareOptions = { "=" };
                // When several records share the name, only listTDicCfg[0] is used, and the sort
                // argument is left empty.
                IList<TDicCfg> listTDicCfg = _ITDicCfgBll.FindListByPropertyHql(_filedNames, _filedValues, _compareOptions, "");
                if (listTDicCfg.Count > 0)
                {

                    resultTDicCfg = listTDicCfg[0];
                }

                IList<TDataDictionaryDetail> listTDataDictionaryDetail = new List<TDataDictionaryDetail>();
                string[] _filedNamesDataDictionaryDetail = { Data.TDataDictionaryDetail.PropertyNameDataDictionary_Fk, Data.TDataDictionaryDetail.PropertyNameEnabled };
                // If no TDicCfg matched TableFieldName, resultTDicCfg is still a fresh TDicCfg
                // whose TDataDictionary_Fk is not set here. The request then returns the
                // "no options" JSON.
                if (resultTDicCfg.TDataDictionary_Fk == null)
                    return Content(JsonHelper.ToJson(new { Text = "无数据字典项可用" }));
                // The second value, 1, is matched against the Enabled property, so the options are
                // limited to details with that value.
                string[] _filedValuesDataDictionaryDetail = { resultTDicCfg.TDataDictionary_Fk.DataDictionaryOID.ToString(), "1" };
                string[] _compareOptionsDataDictionaryDetail = { " = ", "=" };
                // Sorted by SortCode, so the options appear in their configured order.
                listTDataDictionaryDetail = _ITDataDictionaryDetailBll.FindListByPropertyHql(_filedNamesDataDictionaryDetail, _filedValuesDataDictionaryDetail, _compareOptionsDataDictionaryDetail, "SortCode");
                var JsonData = from entity in listTDataDictionaryDetail
                               select new
                               {
                                   Id = entity.Code,
                                   Text = entity.FullName,//显示的文字
                                   DataDictionaryDetailOID = entity.DataDictionaryDetailOID,
                                   FullName = entity.FullName
                               };
                return Content(JsonHelper.ToJson(JsonData));
            }
            else
                return Content(JsonHelper.ToJson(new { Text = "无数据字典项可用" }));
        }
        public ActionResult FindDataDictionaryListMobile(string TableFieldName)
        {
            TDicCfg resultTDicCfg = new TDicCfg();
            if (!string.IsNullOrEmpty(TableFieldName))
            {
                string[] _filedNames = { Data.TDicCfg.PropertyNameTableFieldName };
                string[] _filedValues = { TableFieldName };
                string[] _compareOptions = { "=" };
                IList<TDicCfg> listTDicCfg = _ITDicCfgBll.FindListByPropertyHql(_filedNames, _filedValues, _compareOptions, "");
                if (listTDicCfg.Count > 0)
                {

                    resultTDicCfg = listTDicCfg[0];
                }

                IList<TDataDictionaryDetail> listTDataDictionaryDetail = new List<TDataDictionaryDetail>();
                string[] _filedNamesDataDictionaryDetail = { Data.TDataDictionaryDetail.PropertyNameDataDictionary_Fk, Data.TDataDictionaryDetail.PropertyNameEnabled };
                // Same lookup as FindDataDictionaryList, with the same "no options" JSON when no entry
                // matches. Only Id and Text are sent, to keep the mobile payload small.
                if (resultTDicCfg.TDataDictionary_Fk == null)
                    return Content(JsonHelper.ToJson(new { Text = "无数据字典项可用" }));
                string[] _filedValuesDataDictionaryDetail = { resultTDicCfg.TDataDictionary_Fk.DataDictionaryOID.ToString(), "1" };
                string[] _compareOptionsDataDictionaryDetail = { " = ", "=" };
                listTDataDictionaryDetail = _ITDataDictionaryDetailBll.FindListByPropertyHql(_filedNamesDataDictionaryDetail, _filedValuesDataDictionaryDetail, _compareOptionsDataDictionaryDetail, "SortCode");
                var JsonData = from entity in listTDataDictionaryDetail
                               select new
                               {
                                   // Id is again the detail's Code, so values chosen on mobile
                                   // match those chosen through FindDataDictionaryList.
                                   Id = entity.Code,
                                   Text = entity.FullName,//显示的文字
                               };
                return Content(JsonHelper.ToJson(JsonData));
            }
            else
                return Content(JsonHelper.ToJson(new { Text = "无数据字典项可用" }));
        }

        #endregion

        #region 外键

        /// <summary>
        /// Source for the dictionary picker used with SubmitForm. Id is the DataDictionaryOID, the
        /// value SubmitForm passes to LoadFromId. Text is CompanyId, the same text the grid shows
        /// as TDataDictionary_FkName.
        /// </summary>
        public ActionResult TDataDictionary_FkListJsonForDdl(JqGridParam jqgridparam, string keywords, string DataDictionaryOID)
        {
            IList<TDataDictionary> listTDataDictionary = new List<TDataDictionary>();
            if (DataDictionaryOID != null && DataDictionaryOID != "")
                listTDataDictionary = _ITDataDictionaryBll.FindListById(DataDictionaryOID);
            else
                listTDataDictionary = _ITDataDictionaryBll.FindListByKeyWords(ref jqgridparam, keywords);

            var JsonData = from entity in listTDataDictionary
                           select new
                           {
                               Id = entity.DataDictionaryOID,
                               Text = entity.CompanyId,
                               DataDictionaryOID = entity.DataDictionaryOID,
                               CompanyId = entity.CompanyId
                           };
            return Content(JsonHelper.ToJson(JsonData));
        }

        #endregion

        /// <summary>
        /// Returns {desc} holding the Remark of the detail whose Code equals leaveType, within the
        /// dictionary linked to the TDicCfg found for TableFieldName. Here the TDicCfg comes from
        /// FindListByKeyWords, with TableFieldName used as a search keyword, and the first result
        /// is taken. The detail query has no Enabled filter.
        /// </summary>
        public ActionResult GetLeaveTypeDesc(string TableFieldName, string leaveType)
        {
            IList<TDicCfg> listTDicCfg = null;
            // One default JqGridParam is passed by ref to both BLL calls, so any paging state the
            // first call writes is what the second call receives.
            JqGridParam jqgridparam = new JqGridParam();
            if (!string.IsNullOrEmpty(TableFieldName))
            {
                listTDicCfg = _ITDicCfgBll.FindListByKeyWords(ref jqgridparam, TableFieldName);
            }

            string[] _filedNames = { Data.TDataDictionaryDetail.PropertyNameDataDictionary_Fk, Data.TDataDictionaryDetail.PropertyNameCode };
            // listTDicCfg stays null when TableFieldName is empty, and it is empty when nothing
            // matches. Either way an empty desc is returned.
            if (listTDicCfg == null || listTDicCfg.Count == 0 || listTDicCfg[0].TDataDictionary_Fk == null)
                return Content(JsonHelper.ToJson(new { desc = "" }));
            string[] _filedValues = { listTDicCfg[0].TDataDictionary_Fk.DataDictionaryOID.ToString(), leaveType };
            string[] _compareOptions = { "=", "=" };
            IList<TDataDictionaryDetail> listTDataDictionaryDetail = new List<TDataDictionaryDetail>();
            // Uses the paged overload that takes jqgridparam by ref. Only the first match's Remark
            // is read, and no match gives an empty desc.
            listTDataDictionaryDetail = _ITDataDictionaryDetailBll.FindListByPropertyHql(ref jqgridparam, _filedNames, _filedValues, _compareOptions);
            var testData = new
            {
                desc = listTDataDictionaryDetail.Count > 0 ? listTDataDictionaryDetail[0].Remark : "",
            };
            string ss = JsonHelper.ToJson(testData);
            return Content(ss);
        }
    }

}
