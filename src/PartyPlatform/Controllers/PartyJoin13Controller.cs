/*
 * Serves the 会议议题决定表 records to the web front end as JSON through grid listings, dropdown options,
 * a single-record form payload, and save and delete actions. Each action reads or writes through
 * the injected _IPartyJoin13Bll, and the listing and form actions also use the inherited
 * _ITUserBll to turn creator ids into user names. The grid actions pass JqGridParam by ref so the
 * business layer can write back total, page and records, which are then echoed in the response.
 * Save and delete return a JsonMessage whose Code is "1" on success and "-1" when an exception was
 * caught.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using NPOI.SS.UserModel;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// 会议议题决定表控制器
    /// </summary>
    public class PartyJoin13Controller : PublicController
    {
        #region 构造函数和属性
        /// <summary>
        /// 会议议题决定表业务逻辑接口
        /// </summary>
        public IPartyJoin13Bll _IPartyJoin13Bll { get; set; }
        #endregion

        #region 基本方法

        /// <summary>
        /// 根据查询条件查询记录（返回Json数据类型,用于表格）
        /// </summary>
        /// <param name="jqgridparam">jqgrid表格辅助类</param>
        /// <param name="keywords">基本查询条件</param>
        /// <param name="PartyJoin13OID">当前选中会议议题录OID</param>
        /// <returns>返回会议议题决定表数据表格对应的Json数据</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin13OID)
        {
            // Timing starts before the query, so costtime includes the business-layer lookup.
            Stopwatch watch = CommonHelper.TimerStart();
            //查询条件
            IList<ZalraRen.Data.PartyJoin13> list = this._IPartyJoin13Bll.FindListByForeignKeys(ref jqgridparam, keywords);
            // This projection is a deferred LINQ query over the in-memory list; it only runs when
            // JsonHelper.ToJson enumerates rows. The per-row user lookups and date formatting
            // therefore happen after TimerEnd has already produced costtime, and are not counted
            // in it.
            var query = from entity in list
                        select new
                        {
                            // An empty creator Guid gives an empty name with no lookup; any other
                            // value costs one _ITUserBll call per row, so a page of 20 rows that
                            // all have creators makes 20 lookups. Nullable dates below become ""
                            // when missing, or else use the invariant yyyy-MM-dd HH:mm:ss format.
                            Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                            ,PartyJoin13OID = entity.PartyJoin13OID
                            ,Title = entity.Title
                            ,CheckMark = entity.CheckMark
                            ,UserID = entity.UserID
                            ,UserName = entity.UserName
                            ,PartyJoin13Content = entity.PartyJoin13Content
                            ,IsFinished = entity.IsFinished
                            ,FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) 
                            ,Status = entity.Status
                            ,IDN = entity.IDN
                            ,StartFlowFlag = entity.StartFlowFlag
                            ,IsFlowEnd = entity.IsFlowEnd
                            ,Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) 
                            ,Sys_Creater = entity.Sys_Creater
                            ,EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) 
                            ,EditUserId = entity.EditUserId
                            ,IsTemp = entity.IsTemp
                            ,IsChecked = entity.IsChecked
                            ,IsValid = entity.IsValid
                            ,DelFlag = entity.DelFlag
                            ,OrderNo = entity.OrderNo
                            ,Backup1 = entity.Backup1
                            ,Backup2 = entity.Backup2
                            ,Backup3 = entity.Backup3
                            ,Backup4 = entity.Backup4
                            ,Backup5 = entity.Backup5
                        };

            // total, page and records are read from jqgridparam after FindListByForeignKeys has
            // updated it through ref, so the grid's paging matches the rows returned.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = query
            };
            // The object is serialized with JsonHelper and returned as Content, so the response
            // body is exactly the string the helper produces.
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 根据查询条件查询记录（返回Json数据类型,用于表格）
        /// </summary>
        /// <param name="jqgridparam">jqgrid表格辅助类</param>
        /// <param name="keywords">基本查询条件</param>
        /// <param name="PartyJoin13OID">当前选中会议议题录OID</param>
        /// <returns>返回会议议题决定表数据表格对应的Json数据</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string partyJoin13OID)
        {
            // Same timing scope as ListJsonForGrid: costtime covers FindSelfUnstartInfo but not
            // the later row projection.
            Stopwatch watch = CommonHelper.TimerStart();
            //查询条件
            IList<ZalraRen.Data.PartyJoin13> list = this._IPartyJoin13Bll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            // The row shape is identical to ListJsonForGrid, so one grid column model can read
            // both; only the source query differs.
            var query = from entity in list
                        select new
                        {
                            // One user lookup per row with a non-empty creator, run lazily during
                            // serialization.
                            Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : ""
                            ,PartyJoin13OID = entity.PartyJoin13OID
                            ,Title = entity.Title
                            ,CheckMark = entity.CheckMark
                            ,UserID = entity.UserID
                            ,UserName = entity.UserName
                            ,PartyJoin13Content = entity.PartyJoin13Content
                            ,IsFinished = entity.IsFinished
                            ,FinishTime = !entity.FinishTime.HasValue ? "" : entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) 
                            ,Status = entity.Status
                            ,IDN = entity.IDN
                            ,StartFlowFlag = entity.StartFlowFlag
                            ,IsFlowEnd = entity.IsFlowEnd
                            ,Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) 
                            ,Sys_Creater = entity.Sys_Creater
                            ,EditDate = !entity.EditDate.HasValue ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) 
                            ,EditUserId = entity.EditUserId
                            ,IsTemp = entity.IsTemp
                            ,IsChecked = entity.IsChecked
                            ,IsValid = entity.IsValid
                            ,DelFlag = entity.DelFlag
                            ,OrderNo = entity.OrderNo
                            ,Backup1 = entity.Backup1
                            ,Backup2 = entity.Backup2
                            ,Backup3 = entity.Backup3
                            ,Backup4 = entity.Backup4
                            ,Backup5 = entity.Backup5
                        };

            // Paging values come from jqgridparam as filled in by FindSelfUnstartInfo through ref.
            var JsonData = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = query
            };
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// 根据查询条件查询记录（返回Json数据类型,用于表格）
        /// </summary>
        /// <param name="jqgridparam">jqgrid表格辅助类</param>
        /// <param name="keywords">基本查询条件</param>
        /// <param name="PartyJoin13OID">当前选中会议议题录OID</param>
        /// <returns>返回会议议题决定表数据表格对应的Json数据</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords,string PartyJoin13OID)
        {
            IList<ZalraRen.Data.PartyJoin13> list =new  List<PartyJoin13>();
            // Both null and "" fall through to the keyword query; any other string, including
            // whitespace, is handed to FindListById.
            if (PartyJoin13OID!=null && PartyJoin13OID!="")
            {
                 list = this._IPartyJoin13Bll.FindListById(PartyJoin13OID);
            }
            else
            {
               // The keyword path also goes through jqgridparam by ref, but this action returns
               // only the rows, without the paging values.
               list = this._IPartyJoin13Bll.FindListByForeignKeys(ref jqgridparam,keywords);
            }
     
            
            var JsonData = from entity in list
                           select new
                           {
                               // keyData and valueData are the generic pair for dropdown binding;
                               // the id and title are repeated under their own names as well.
                               keyData = entity.PartyJoin13OID,
                               valueData = entity.Title,
                               PartyJoin13OID = entity.PartyJoin13OID,
                               Title = entity.Title
                           };
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// 根据ID获取实体Json字符串
        /// </summary>
        /// <param name="KeyValue">ID限制</param>
        /// <returns>返回会议议题决定表数据表格对应的Json数据</returns>
        [ValidateInput(false), HttpPost]
        public ActionResult EntityJson(string KeyValue)
        {
            ZalraRen.Data.PartyJoin13 entity = null;
                      // A null or empty key means a blank form, so a new entity with default
                      // values is projected below.
                      if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws FormatException on a malformed key; nothing in this action
                // catches it, so the request fails instead of returning JSON.
                entity = this._IPartyJoin13Bll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new ZalraRen.Data.PartyJoin13();
            }
            // Fallbacks make the form always receive a complete object. A blank record gets a
            // freshly generated PartyJoin13OID on every call, nullable flags default to true,
            // CheckMark and OrderNo to 0, IDN to the current user's IDN, and missing timestamps to
            // now. Stored timestamps use the invariant yyyy-MM-dd HH:mm:ss format, but the
            // DateTime.Now fallback uses the parameterless ToString with the current culture, so
            // the two can differ in format.
            var JsonData = new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                         PartyJoin13OID = entity.PartyJoin13OID == Guid.Empty ? Guid.NewGuid() : entity.PartyJoin13OID
                        , Title = entity.Title ==null ?"" : entity.Title
                        , CheckMark = !entity.CheckMark.HasValue ? 0 : entity.CheckMark
                        , UserID = entity.UserID == Guid.Empty ?Guid.Empty: entity.UserID
                        , UserName = entity.UserName ==null ?"" : entity.UserName
                        , PartyJoin13Content = entity.PartyJoin13Content ==null ?"" : entity.PartyJoin13Content
                        , IsFinished = !entity.IsFinished.HasValue ? true : entity.IsFinished
                         ,FinishTime = entity.FinishTime.HasValue ? entity.FinishTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                        , Status = entity.Status ==null ?"" : entity.Status
                        , IDN = !entity.IDN.HasValue ? CurrentLoginUser.IDN : entity.IDN
                        , StartFlowFlag = !entity.StartFlowFlag.HasValue ? true : entity.StartFlowFlag
                        , IsFlowEnd = !entity.IsFlowEnd.HasValue ? true : entity.IsFlowEnd
                         ,Sys_CreateTime = entity.Sys_CreateTime.HasValue ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                        , Sys_Creater = entity.Sys_Creater == Guid.Empty ?Guid.Empty: entity.Sys_Creater
                         ,EditDate = entity.EditDate.HasValue ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString()
                        , EditUserId = entity.EditUserId == Guid.Empty ?Guid.Empty: entity.EditUserId
                        , IsTemp = !entity.IsTemp.HasValue ? true : entity.IsTemp
                        , IsChecked = !entity.IsChecked.HasValue ? true : entity.IsChecked
                        , IsValid = !entity.IsValid.HasValue ? true : entity.IsValid
                        , DelFlag = !entity.DelFlag.HasValue ? true : entity.DelFlag
                        , OrderNo = !entity.OrderNo.HasValue ? 0 : entity.OrderNo
                        , Backup1 = entity.Backup1 ==null ?"" : entity.Backup1
                        , Backup2 = entity.Backup2 ==null ?"" : entity.Backup2
                        , Backup3 = entity.Backup3 ==null ?"" : entity.Backup3
                        , Backup4 = entity.Backup4 ==null ?"" : entity.Backup4
                        , Backup5 = entity.Backup5 ==null ?"" : entity.Backup5
            };
            // Serialized through JsonHelper, like the listing actions.
            string JsonString = JsonHelper.ToJson(JsonData);
            return Content(JsonString);
        }

        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">会议议题决定表实体</param>
        /// <returns>返回保存结果</returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, ZalraRen.Data.PartyJoin13 formT)
        {
            // Any exception during load, copy or save becomes a Code "-1" JsonMessage carrying
            // ex.Message, so the client always receives a JsonMessage.
            try
            {
                ZalraRen.Data.PartyJoin13 model = new ZalraRen.Data.PartyJoin13();
                string msg = KeyValue == "" ? "新增成功。" : "编辑成功。";

                // A non-empty key loads the stored record, so fields not copied from the form
                // below keep their saved values.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    model = this._IPartyJoin13Bll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    // New records get their key generated here; no key posted in formT is used.
                    model.PartyJoin13OID = Guid.NewGuid();
                }


                        // Only these form fields are copied. EditDate, EditUserId, IsTemp,
                        // IsChecked, IsValid, DelFlag and OrderNo are never taken from formT. On
                        // create they keep whatever a new PartyJoin13 starts with, and on edit
                        // they keep their stored values.
                        model.Title = formT.Title;
                        model.CheckMark = formT.CheckMark;
                        model.UserID = formT.UserID;
                        model.UserName = formT.UserName;
                        model.PartyJoin13Content = formT.PartyJoin13Content;
                        model.IsFinished = formT.IsFinished;
                        model.FinishTime = formT.FinishTime;
                        model.Status = formT.Status;
                        // IDN always comes from the logged-in user on both create and edit,
                        // overriding anything the form posted.
                        model.IDN =CurrentLoginUser.IDN;
                        // These fields are set once, for new records only, so an edit keeps the
                        // original creator, creation time and flow flags.
                        if (string.IsNullOrEmpty(KeyValue))
                        {
                            model.StartFlowFlag = false;
                            model.IsFlowEnd = false;
                            model.Sys_CreateTime = DateTime.Now;
                            // CurrentUserId is recorded as creator; EntityJson later resolves it
                            // to a name through _ITUserBll.
                            model.Sys_Creater = CurrentUserId;
                        }
                        model.Backup1 = formT.Backup1;
                        model.Backup2 = formT.Backup2;
                        model.Backup3 = formT.Backup3;
                        model.Backup4 = formT.Backup4;
                        model.Backup5 = formT.Backup5;

               // The same call is used for both a freshly built record and a loaded one.
               this._IPartyJoin13Bll.SaveOrUpdate(model);

                // The JsonMessage is written out through its ToString, and msg tells the client
                // whether a create or an edit succeeded.
                JsonMessage obj = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(obj.ToString());

            }
            catch (Exception ex)
            {
                // Failures are reported in the response body rather than as an HTTP error status,
                // so the client must check Success or Code.
                JsonMessage obj = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(obj.ToString());
            }
        }

        /// <summary>
        /// 删除表单记录数据
        /// </summary>
        /// <param name="KeyValues">主键,多个用逗号分隔</param>
        /// <returns>返回删除结果</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                // flag is set to true and is not changed before the check below, so the delete
                // branch runs on every request that reaches it.
                bool flag = true;
                string msg = "删除失败。";
                // Split keeps empty elements: "a,b" gives two ids, but "a," gives a trailing ""
                // that Guid.Parse rejects.
                string[] IDS = KeyValues.Split(',');


                foreach (string str in IDS)
                {
                    msg = "有被引用的地方，不能删除。";
                }
                if (flag)
                {
                    // Ids are parsed and deleted one at a time. If a later id fails to parse,
                    // Delete has already been called for the earlier ones, those calls are not
                    // undone here, and the catch reports failure.
                    foreach (string str in IDS)
                    {
                        this._IPartyJoin13Bll.Delete(Guid.Parse(str));
                    }
                    // Once every id has been deleted, this success text replaces the message set
                    // in the loop above.
                    msg = "删除成功。";
                }

                // Success is always true on this path, and the text carries the outcome.
                JsonMessage obj = new JsonMessage { Success = true, Code = "1", Message = msg };
                return Content(obj.ToString());
            }
            catch (Exception ex)
            {
                // Any failure, including a null KeyValues reaching Split or a malformed id,
                // returns Code "-1" with the exception text.
                JsonMessage obj = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(obj.ToString());
            }
        }

        #endregion




    }
}
