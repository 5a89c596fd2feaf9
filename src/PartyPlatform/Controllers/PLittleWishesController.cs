/*
 * Serves the little-wishes feature as ASP.NET MVC actions that return JSON feeds for jqGrid pages
 * and dropdowns, a single-record JSON for forms, and state changes that are saved through the
 * injected _IPLittleWishesBll. The grid and home-page list actions all flatten entities into the
 * same anonymous row shape, replacing the creator Guid with a user name looked up through
 * _ITUserBll one row at a time. A wish moves through an integer PLittleWishesStatus. SubmitForm
 * creates it at 0, SetLittleWishesStatus changes it while it is unpublished, SetPublic publishes
 * only at 1, SubmitAchieve moves it to 2, and SolveLittleWishes moves it to 3 and sets IsSolved.
 * Outcomes come back as JsonMessage objects, with Code "1" for success and negative codes for
 * refusals or caught exceptions.
 */
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Mvc;
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// _ITUserBll, CurrentUserId and CurrentLoginUser are not declared in this class, so they come
    /// from PublicController. _IPLittleWishesBll is a settable property that every action
    /// dereferences, so it must be assigned before any request reaches these actions.
    /// </summary>
    public class PLittleWishesController : PublicController
    {
        // GET: /PartyPlatform/PLittleWishes/

        public IPLittleWishesBll _IPLittleWishesBll { get; set; }

        #region 1.列表
        /// <summary>
        /// Returns one jqGrid page of wishes matching keywords. FindListByForeignKeys takes
        /// jqgridparam by ref and fills in total, page and records, which are copied into the
        /// response next to the measured time.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string pLittleWishesOID)
        {
            // Because q below is a deferred LINQ query, its per-row user lookups run only while
            // JsonHelper.ToJson enumerates it, which is after TimerEnd. So costtime measures the
            // fetch, not the projection.
            Stopwatch sw = CommonHelper.TimerStart();
            IList<PLittleWishes> list = _IPLittleWishesBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var q = from u in list
                    select new
                    {
                        // Each row makes its own _ITUserBll.FindEntityByGet call, so a page of 20
                        // rows with set creators makes 20 user lookups. Rows whose creator is
                        // Guid.Empty get an empty name and skip the lookup. AddUserOID below keeps
                        // the raw creator Guid for the client.
                        Sys_Creater = (u.Sys_Creater != Guid.Empty) ? (_ITUserBll.FindEntityByGet(u.Sys_Creater)).UserName : "",
                        u.PLittleWishesOID,
                        u.Title,
                        u.PLittleWishesContent,
                        u.PLittleWishesStatus,
                        u.IsSolved,
                        u.SolveUserOID,
                        u.SolveContent,

                        u.IsPublic,
                        u.IsTop,
                        u.PV,
                        u.Status,
                        u.IDN,

                        u.StartFlowFlag,
                        u.IsFlowEnd,
                        Sys_CreateTime = u.Sys_CreateTime != null ? u.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        AddUserOID = u.Sys_Creater,
                        EditDate = u.EditDate != null ? u.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        u.EditUserId,
                        u.IsTemp,
                        u.IsChecked,
                        u.IsValid,
                        u.DelFlag,
                        u.OrderNo,
                        u.Backup1,
                        u.Backup2,
                        u.Backup3,
                        u.Backup4,
                        u.Backup5
                    };

            // total, page, records and rows are the field names read by jqGrid's default JSON
            // reader: the page count, the current page, the total record count and the row array.
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = q
            };
            return Content(JsonHelper.ToJson(jsondata));
        }

        /// <summary>
        /// Lists only the logged-in user's wishes. The three arrays are parallel and are paired by
        /// position, so index 0 means Sys_Creater = current user id and index 1 means Title like
        /// keywords. Adding a condition means appending to all three arrays in the same order.
        /// </summary>
        public ActionResult MyLitteWishesList(JqGridParam jqgridparam, string keywords, string pLittleWishesOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            string[] _searchName = new string[] { PLittleWishes.PropertyNameSys_Creater, PLittleWishes.PropertyNameTitle };
            string[] _searchValue = new string[] { CurrentUserId.ToString(), keywords };
            string[] _searchOper = new string[] { "=", "like" };
            // The ref overload applies the paging and sorting in jqgridparam and writes the
            // resulting counts back into it, which the response then reports.
            IList<PLittleWishes> list = _IPLittleWishesBll.FindListByPropertyHql(ref jqgridparam, _searchName, _searchValue, _searchOper);
            var q = from u in list
                    select new
                    {
                        Sys_Creater = (u.Sys_Creater != Guid.Empty) ? (_ITUserBll.FindEntityByGet(u.Sys_Creater)).UserName : "",
                        u.PLittleWishesOID,
                        u.Title,
                        u.PLittleWishesContent,
                        u.PLittleWishesStatus,
                        u.IsSolved,
                        u.SolveUserOID,
                        u.SolveContent,

                        u.IsPublic,
                        u.IsTop,
                        u.PV,
                        u.Status,
                        u.IDN,

                        u.StartFlowFlag,
                        u.IsFlowEnd,
                        Sys_CreateTime = u.Sys_CreateTime != null ? u.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        AddUserOID = u.Sys_Creater,
                        EditDate = u.EditDate != null ? u.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        u.EditUserId,
                        u.IsTemp,
                        u.IsChecked,
                        u.IsValid,
                        u.DelFlag,
                        u.OrderNo,
                        u.Backup1,
                        u.Backup2,
                        u.Backup3,
                        u.Backup4,
                        u.Backup5
                    };

            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = q
            };
            return Content(JsonHelper.ToJson(jsondata));
        }

        /// <summary>
        /// The reviewer grid pages through wishes matched by keywords through FindListByKeyWords,
        /// with paging taken from jqgridparam, and returns the same row shape and counts as the
        /// other grids.
        /// </summary>
        public ActionResult ReviewLittleWishesList(JqGridParam jqgridparam, string keywords, string pLittleWishesOID)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            string[] _searchName = new string[] { PLittleWishes.PropertyNameIsPublic };
            string[] _searchValue = new string[] { "0" };
            string[] _searchOper = new string[] { "=" };

            IList<PLittleWishes> list = _IPLittleWishesBll.FindListByKeyWords(ref jqgridparam, keywords);
            var q = from u in list
                    select new
                    {
                        Sys_Creater = (u.Sys_Creater != Guid.Empty) ? (_ITUserBll.FindEntityByGet(u.Sys_Creater)).UserName : "",
                        u.PLittleWishesOID,
                        u.Title,
                        u.PLittleWishesContent,
                        u.PLittleWishesStatus,
                        u.IsSolved,
                        u.SolveUserOID,
                        u.SolveContent,

                        u.IsPublic,
                        u.IsTop,
                        u.PV,
                        u.Status,
                        u.IDN,

                        u.StartFlowFlag,
                        u.IsFlowEnd,
                        Sys_CreateTime = u.Sys_CreateTime != null ? u.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        AddUserOID = u.Sys_Creater,
                        EditDate = u.EditDate != null ? u.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        u.EditUserId,
                        u.IsTemp,
                        u.IsChecked,
                        u.IsValid,
                        u.DelFlag,
                        u.OrderNo,
                        u.Backup1,
                        u.Backup2,
                        u.Backup3,
                        u.Backup4,
                        u.Backup5
                    };

            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(sw),
                rows = q
            };
            return Content(JsonHelper.ToJson(jsondata));
        }

        /// <summary>
        /// The home-page feed has no paging. It runs two unpaged queries over public wishes, first
        /// those with IsTop "1" and then those with IsTop "0", and concatenates them. For example,
        /// 2 pinned and 5 unpinned wishes give 7 rows with the pinned 2 first. Only rows is
        /// returned.
        /// </summary>
        public ActionResult LittleWishesListForHomePage()
        {
            Stopwatch sw = CommonHelper.TimerStart();
            IList<PLittleWishes> list = new List<PLittleWishes>();
            string[] SearchName_isTop = new string[] { PLittleWishes.PropertyNameIsTop, PLittleWishes.PropertyNameIsPublic };
            string[] SearchValue_isTop = new string[] { "1", "1" };
            string[] _searchOper_isTop = new string[] { "=", "=" };

            // The creation-time property name is passed as the last argument. It is the same name
            // that LittleWishesComeTrue sets as the jqGrid sort field (sidx) for its paged query.
            list = _IPLittleWishesBll.FindListByPropertyHql(SearchName_isTop, SearchValue_isTop, _searchOper_isTop, PLittleWishes.PropertyNameSys_CreateTime);//置顶信息
            string[] SearchName_NotTop = new string[] { PLittleWishes.PropertyNameIsTop, PLittleWishes.PropertyNameIsPublic };
            string[] SearchValue_NotTop = new string[] { "0", "1" };
            string[] _searchOper_NotTop = new string[] { "=", "=" };
            IList<PLittleWishes> list_1 = _IPLittleWishesBll.FindListByPropertyHql(SearchName_NotTop, SearchValue_NotTop, _searchOper_NotTop, PLittleWishes.PropertyNameSys_CreateTime);
            // Concat keeps the order of its inputs, so pinned wishes always come ahead of unpinned
            // ones whatever their creation times are.
            list = list.Concat(list_1).ToList();

            var q = from u in list
                    select new
                    {
                        Sys_Creater = (u.Sys_Creater != Guid.Empty) ? (_ITUserBll.FindEntityByGet(u.Sys_Creater)).UserName : "",
                        u.PLittleWishesOID,
                        u.Title,
                        u.PLittleWishesContent,
                        u.PLittleWishesStatus,
                        u.IsSolved,
                        u.SolveUserOID,
                        u.SolveContent,

                        u.IsPublic,
                        u.IsTop,
                        u.PV,
                        u.Status,
                        u.IDN,

                        u.StartFlowFlag,
                        u.IsFlowEnd,
                        Sys_CreateTime = u.Sys_CreateTime != null ? u.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        AddUserOID = u.Sys_Creater,
                        EditDate = u.EditDate != null ? u.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        u.EditUserId,
                        u.IsTemp,
                        u.IsChecked,
                        u.IsValid,
                        u.DelFlag,
                        u.OrderNo,
                        u.Backup1,
                        u.Backup2,
                        u.Backup3,
                        u.Backup4,
                        u.Backup5
                    };

            var jsondata = new
            {
                rows = q
            };
            return Content(JsonHelper.ToJson(jsondata));
        }

        /// <summary>
        /// Lists public, unsolved wishes with status 1 whose title matches keywords. Pinned wishes
        /// are fetched unpaged, and unpinned wishes are fetched as the requested jqGrid page.
        /// </summary>
        public ActionResult LittleWishesComeTrue(JqGridParam jqgridparam, string keywords)
        {
            Stopwatch sw = CommonHelper.TimerStart();
            IList<PLittleWishes> list = new List<PLittleWishes>();
            string[] SearchName_isTop = new string[] { PLittleWishes.PropertyNameIsTop, PLittleWishes.PropertyNameIsPublic, PLittleWishes.PropertyNameIsSolved, PLittleWishes.PropertyNamePLittleWishesStatus, PLittleWishes.PropertyNameTitle };
            string[] SearchValue_isTop = new string[] { "1", "1", "0", "1", keywords };
            string[] _searchOper_isTop = new string[] { "=", "=", "=", "=", "like" };

            list = _IPLittleWishesBll.FindListByPropertyHql(SearchName_isTop, SearchValue_isTop, _searchOper_isTop, PLittleWishes.PropertyNameSys_CreateTime);//置顶信息
            string[] SearchName_NotTop = new string[] { PLittleWishes.PropertyNameIsTop, PLittleWishes.PropertyNameIsPublic, PLittleWishes.PropertyNameIsSolved, PLittleWishes.PropertyNamePLittleWishesStatus, PLittleWishes.PropertyNameTitle };
            string[] SearchValue_NotTop = new string[] { "0", "1", "0", "1", keywords };
            string[] _searchOper_NotTop = new string[] { "=", "=", "=", "=", "like" };
            // Setting sidx before the paged call makes the unpinned page sort by creation time,
            // whatever sort column the grid asked for.
            jqgridparam.sidx = PLittleWishes.PropertyNameSys_CreateTime;
            IList<PLittleWishes> list_1 = _IPLittleWishesBll.FindListByPropertyHql(ref jqgridparam, SearchName_NotTop, SearchValue_NotTop, _searchOper_NotTop);
            // The pinned count is kept so that records in the response can include the pinned
            // rows, which the paged query did not count.
            int topCount = list.Count;
            // Pinned rows are added to page 1 only. For example, with a page size of 10, 3 pinned
            // and 25 unpinned wishes, page 1 returns 3 + 10 = 13 rows, page 2 returns unpinned
            // rows 11 to 20 only, and records reports 25 + 3 = 28.
            list = jqgridparam.page > 1 ? list_1 : list.Concat(list_1).ToList();//置顶信息只在第一页

            var q = from u in list
                    select new
                    {
                        Sys_Creater = (u.Sys_Creater != Guid.Empty) ? (_ITUserBll.FindEntityByGet(u.Sys_Creater)).UserName : "",
                        u.PLittleWishesOID,
                        u.Title,
                        u.PLittleWishesContent,
                        u.PLittleWishesStatus,
                        u.IsSolved,
                        u.SolveUserOID,
                        u.SolveContent,

                        u.IsPublic,
                        u.IsTop,
                        u.PV,
                        u.Status,
                        u.IDN,

                        u.StartFlowFlag,
                        u.IsFlowEnd,
                        Sys_CreateTime = u.Sys_CreateTime != null ? u.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        AddUserOID = u.Sys_Creater,
                        EditDate = u.EditDate != null ? u.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                        u.EditUserId,
                        u.IsTemp,
                        u.IsChecked,
                        u.IsValid,
                        u.DelFlag,
                        u.OrderNo,
                        u.Backup1,
                        u.Backup2,
                        u.Backup3,
                        u.Backup4,
                        u.Backup5
                    };

            // total comes unchanged from the paged unpinned query, while records adds topCount. No
            // costtime is sent by this action.
            var jsondata = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records + topCount,
                rows = q
            };
            return Content(JsonHelper.ToJson(jsondata));
        }
        #endregion

        #region 3.列表Json数据源(根据外键查询)
        /// <summary>
        /// /列表Json数据源(根据外键查询)
        /// </summary>
        /// <param name="jqgridparam">分页参数</param>
        /// <param name="keywords">关键字</param>
        /// <param name="PLittleWishesOID">外键</param>
        /// <returns>Json数据</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PLittleWishesOID)
        {
            IList<PLittleWishes> list = new List<PLittleWishes>();
            // A non-empty key returns the wishes found by FindListById. A null or empty key falls
            // back to a keyword search paged through jqgridparam.
            if (PLittleWishesOID != null && PLittleWishesOID != "")
            {
                list = _IPLittleWishesBll.FindListById(PLittleWishesOID);
            }
            else
            {
                list = _IPLittleWishesBll.FindListByForeignKeys(ref jqgridparam, keywords);
            }
            // Each option carries the OID as both id and value and the Title as both text and
            // name, so a client can read either pair of field names.
            var q = from entity in list
                    select new
                    {
                        id = entity.PLittleWishesOID,
                        text = entity.Title,
                        value = entity.PLittleWishesOID,
                        name = entity.Title

                    };
            return Content(JsonHelper.ToJson(q));
        }
        #endregion

        #region 4.明细
        /// <summary>
        /// 4.明细
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns>Json数据</returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PLittleWishes entity = null;
            // An empty string yields a blank entity for a new form. Any other value, including
            // null, goes to Guid.Parse, so a null or malformed key throws, and this action has no
            // try/catch around it.
            if (KeyValue != "")
            {
                entity = _IPLittleWishesBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PLittleWishes();
            }
            var entityCreater = entity.Sys_Creater;
            // Null members are replaced with form defaults: empty strings for text, 0 for numbers,
            // true for the boolean flags, the current login user's IDN, and the current time for
            // missing dates. That current time is formatted with DateTime.Now.ToString() in the
            // server culture, not with the fixed pattern. An empty PLittleWishesOID or
            // SolveUserOID becomes a fresh Guid on every call. SubmitForm generates its own id for
            // new records and does not read this one.
            var jsondata = new
            {
                Sys_Creater = (entity.Sys_Creater != Guid.Empty) ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PLittleWishesOID = entity.PLittleWishesOID == Guid.Empty ? Guid.NewGuid() : entity.PLittleWishesOID,
                Title = entity.Title == null ? "" : entity.Title,
                PLittleWishesContent = entity.PLittleWishesContent == null ? "" : entity.PLittleWishesContent,
                PLittleWishesStatus = entity.PLittleWishesStatus == null ? 0 : entity.PLittleWishesStatus,
                IsSolved = entity.IsSolved == null ? true : entity.IsSolved,
                SolveUserOID = entity.SolveUserOID == Guid.Empty ? Guid.NewGuid() : entity.SolveUserOID,
                SolveContent = entity.SolveContent == null ? "" : entity.SolveContent,

                IsPublic = entity.IsPublic == null ? true : entity.IsPublic,
                IsTop = entity.IsTop == null ? true : entity.IsTop,
                PV = entity.PV == null ? 0 : entity.PV,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? this.CurrentLoginUser.IDN : entity.IDN,

                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime != null ? entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                AddUserOID = entity.Sys_Creater != Guid.Empty ? entity.Sys_Creater : Guid.Empty,
                AddUserName = _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                EditDate = entity.EditDate != null ? entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : System.DateTime.Now.ToString(),
                EditUserOID = entity.EditUserId != Guid.Empty ? entity.EditUserId : Guid.Empty,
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
            return Content(JsonHelper.ToJson(jsondata));
        }

        /// <summary>
        /// Marks a wish as fulfilled by setting status 3 and IsSolved to true, whatever the current
        /// status is. With no try/catch here, a malformed key throws from Guid.Parse instead of
        /// returning a JsonMessage.
        /// </summary>
        public ActionResult SolveLittleWishes(string KeyValue)
        {
            PLittleWishes entity = _IPLittleWishesBll.FindEntityByGet(Guid.Parse(KeyValue));
            entity.PLittleWishesStatus = 3;
            entity.IsSolved = true;
            _IPLittleWishesBll.SaveOrUpdate(entity);
            JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = "心愿达成~" };
            return Content(JsonHelper.ToJson(jsonMsg));
        }

        #endregion

        #region 5、新增/修改
        /// <summary>
        /// 5、新增/修改
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">实体</param>
        /// <returns>Json（操作是否成功）</returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult SubmitForm(string KeyValue, PLittleWishes formT)
        {
            try
            {
                PLittleWishes entity = new PLittleWishes();
                var sucessMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // Only a non-empty key loads an existing wish. Otherwise the new entity gets a
                // fresh id and starting values: PV 0, status 0 (unreviewed), unpinned, unpublished
                // and unsolved.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPLittleWishesBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PLittleWishesOID = Guid.NewGuid();
                    entity.PV = 0;
                    entity.PLittleWishesStatus = 0;
                    entity.IsTop = false;
                    entity.IsPublic = false;
                    entity.IsSolved = false;
                }

                // These fields are taken from the form, or reset, on both create and edit. So an
                // edit also restamps IDN with the current user's and sets both flow flags back to
                // false. Fields not listed here, such as IsTop, IsPublic and PV, keep their stored
                // values on edit.
                entity.Title = formT.Title;
                entity.PLittleWishesContent = formT.PLittleWishesContent;
                entity.Status = formT.Status;
                entity.IDN = this.CurrentLoginUser.IDN;
                entity.StartFlowFlag = false;
                entity.IsFlowEnd = false;
                // The creator and creation time are stamped only on create, so an edit by another
                // user keeps the original author and date.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = this.CurrentUserId;
                }
                _IPLittleWishesBll.SaveOrUpdate(entity);
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = sucessMsg };
                return Content(jsonMsg.ToString());
            }
            catch (Exception e)
            {
                // Any exception, such as a malformed key rejected by Guid.Parse, is reported as
                // Success false with Code "-1" and the exception message appended.
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsonMsg.ToString());
            }
        }

        #endregion

        #region 6、保存成果
        /// <summary>
        /// 6.保存成果
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">实体</param>
        /// <returns>Json（操作是否成功）</returns>
        [HttpPost, ValidateInput(false)]
        public ActionResult SubmitAchieve(string KeyValue, PLittleWishes formT)
        {
            try
            {
                PLittleWishes entity = new PLittleWishes();
                // The key must name an existing wish. The current user is recorded as the solver,
                // the form's SolveContent is stored, and the status moves to 2. IsSolved is left
                // unchanged here and is set later by SolveLittleWishes.
                entity = _IPLittleWishesBll.LoadFromId(Guid.Parse(KeyValue));
                entity.SolveUserOID = this.CurrentUserId;
                entity.SolveContent = formT.SolveContent;
                entity.PLittleWishesStatus = 2;
                _IPLittleWishesBll.SaveOrUpdate(entity);
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = "保存成功" };
                return Content(jsonMsg.ToString());
            }
            catch (Exception e)
            {
                // Failures, such as a malformed key, are returned as Code "-1" with the exception
                // text instead of propagating.
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsonMsg.ToString());
            }
        }
        #endregion

        #region 7.删除
        /// <summary>
        /// 7.删除
        /// </summary>
        /// <param name="KeyValues">主键集合</param>
        /// <returns>Json（操作是否成功）</returns>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool isReferenced = true;
                string sucessMsg = "删除失败。";
                string[] strArray = KeyValues.Split(',');
                foreach (string item in strArray)
                {
                    sucessMsg = "有被引用的地方，不能删除。";
                }
                if (isReferenced)
                {
                    // Each comma-separated key is parsed and deleted in turn. A malformed key
                    // throws at that point, after the earlier keys have already been passed to
                    // Delete, and the exception comes back as Code "-1". An empty KeyValues splits
                    // into one empty string, which Guid.Parse rejects.
                    foreach (string item in strArray)
                    {
                        _IPLittleWishesBll.Delete(Guid.Parse(item));
                    }
                    sucessMsg = "删除成功。";
                }
                JsonMessage jsonMsg = new JsonMessage { Success = true, Code = "1", Message = sucessMsg };
                return Content(jsonMsg.ToString());
            }
            catch (Exception e)
            {
                // A null KeyValues fails on Split and also ends up here.
                JsonMessage jsonMsg = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + e.Message };
                return Content(jsonMsg.ToString());
            }

        }
        #endregion

        #region 8.设置PLittleWishes状态（-1、拒绝，0、未审核，1、审核通过）
        /// <summary>
        /// 8.设置PLittleWishes状态（-1、拒绝，0、未审核，1、审核通过）
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        public ActionResult SetLittleWishesStatus(string KeyValue, string LittleWishesStatus)
        {
            // The status can only change while the wish is unpublished. A published wish returns
            // Code "-2" without saving, so CancelPublic has to run first before the status can be
            // changed again.
            PLittleWishes model = _IPLittleWishesBll.FindEntityByGet(Guid.Parse(KeyValue));
            if (model.IsPublic == true)
            {
                JsonMessage jsonMessageForThumbs = new JsonMessage { Success = true, Code = "-2", Message = "已经发布微心愿，设置微心愿状态失败！" };
                return Content(JsonHelper.ToJson(jsonMessageForThumbs));
            }
            else
            {
                try
                {
                    // Whatever integer is parsed gets stored, including values outside the -1/0/1
                    // set named in the region comment. A non-numeric value throws FormatException,
                    // which the catch below turns into Code "-2".
                    model.PLittleWishesStatus = int.Parse(LittleWishesStatus);
                    _IPLittleWishesBll.SaveOrUpdate(model);

                    JsonMessage jsonMessageForThumbs = new JsonMessage { Success = true, Code = "1", Message = "设置微心愿状态成功" };
                    return Content(JsonHelper.ToJson(jsonMessageForThumbs));
                }
                catch (Exception e)
                {
                    JsonMessage jsonMessageForThumbs = new JsonMessage { Success = true, Code = "-2", Message = "设置微心愿状态失败" + e.Message };
                    return Content(JsonHelper.ToJson(jsonMessageForThumbs));
                }
            }
        }
        #endregion

        #region 9.设置置顶
        /// <summary>
        /// 9.设置置顶
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        public ActionResult SetTop(string KeyValue)
        {
            // Pinning is refused with Success false and Code "-2" when IsTop is already true.
            // Otherwise the flag is set and saved, which moves the wish into the pinned queries of
            // the home-page and open-wish lists.
            PLittleWishes model = _IPLittleWishesBll.FindEntityByGet(Guid.Parse(KeyValue));
            if (model.IsTop == true)
            {
                JsonMessage jsonMessageForThumbs = new JsonMessage { Success = false, Code = "-2", Message = "微心愿已经置顶，不能再次设置置顶！" };
                return Content(JsonHelper.ToJson(jsonMessageForThumbs));
            }
            else
            {
                model.IsTop = true;
                _IPLittleWishesBll.SaveOrUpdate(model);
                JsonMessage jsonMessageForThumbs = new JsonMessage { Success = true, Code = "1", Message = "微心愿已置顶！" };
                return Content(JsonHelper.ToJson(jsonMessageForThumbs));
            }
        }
        #endregion

        #region 10.设置取消置顶
        /// <summary>
        /// 10.设置取消置顶
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        public ActionResult CancelTop(string KeyValue)
        {
            // The mirror of SetTop: it is refused when IsTop is false, and otherwise clears the
            // flag and saves.
            PLittleWishes model = _IPLittleWishesBll.FindEntityByGet(Guid.Parse(KeyValue));
            if (model.IsTop == false)
            {
                JsonMessage jsonMessageForThumbs = new JsonMessage { Success = false, Code = "-2", Message = "微心愿未置顶，不能取消置顶" };
                return Content(JsonHelper.ToJson(jsonMessageForThumbs));
            }
            else
            {
                model.IsTop = false;
                _IPLittleWishesBll.SaveOrUpdate(model);
                JsonMessage jsonMessageForThumbs = new JsonMessage { Success = true, Code = "1", Message = "微心愿已取消置顶" };
                return Content(JsonHelper.ToJson(jsonMessageForThumbs));
            }
        }
        #endregion

        #region 11.设置发布状态
        /// <summary>
        /// 11.设置发布状态
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        public ActionResult SetPublic(string KeyValue)
        {
            PLittleWishes model = _IPLittleWishesBll.FindEntityByGet(Guid.Parse(KeyValue));
            // Publishing depends on the status. At 0 it is refused with "-3" because the wish is
            // not reviewed yet, at -1 it is refused with "-4" because the wish was rejected, and
            // at 1 it publishes unless the wish is already public ("-2"). Any other value, such as
            // 2 or 3 set by SubmitAchieve and SolveLittleWishes, falls through to Code "-5".
            switch (model.PLittleWishesStatus)
            {
                case 0:
                    JsonMessage jsonMessageForThumbs_01 = new JsonMessage { Success = false, Code = "-3", Message = "请先审核微心愿，然后进行发布操作。" };
                    return Content(JsonHelper.ToJson(jsonMessageForThumbs_01));
                case 1:
                    if (model.IsPublic == true)
                    {
                        JsonMessage jsonMessageForThumbs = new JsonMessage { Success = false, Code = "-2", Message = "微心愿已经发布，不能再次发布！" };
                        return Content(JsonHelper.ToJson(jsonMessageForThumbs));
                    }
                    model.IsPublic = true;
                    _IPLittleWishesBll.SaveOrUpdate(model);
                    JsonMessage jsonMessageForThumbs_02 = new JsonMessage { Success = true, Code = "1", Message = "微心愿已发布！" };
                    return Content(JsonHelper.ToJson(jsonMessageForThumbs_02));
                case -1:
                    JsonMessage jsonMessageForThumbs_03 = new JsonMessage { Success = false, Code = "-4", Message = "您否决了微心愿，不能进行发布操作。" };
                    return Content(JsonHelper.ToJson(jsonMessageForThumbs_03));
                default: break;
            }
            JsonMessage jsonMessageForThumbs_04 = new JsonMessage { Success = false, Code = "-5", Message = "未知错误！" };
            return Content(JsonHelper.ToJson(jsonMessageForThumbs_04));
        }
        #endregion

        #region 12.设置取消发布状态
        /// <summary>
        /// 12.设置取消发布状态
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        public ActionResult CancelPublic(string KeyValue)
        {
            // Unpublishing is refused when IsPublic is already false. Clearing it removes the wish
            // from the public list queries and lets SetLittleWishesStatus change the status again.
            PLittleWishes model = _IPLittleWishesBll.FindEntityByGet(Guid.Parse(KeyValue));
            if (model.IsPublic == false)
            {
                JsonMessage jsonMessageForThumbs = new JsonMessage { Success = false, Code = "-2", Message = "微心愿未发布，不能取消发布" };
                return Content(JsonHelper.ToJson(jsonMessageForThumbs));
            }
            else
            {
                model.IsPublic = false;
                _IPLittleWishesBll.SaveOrUpdate(model);
                JsonMessage jsonMessageForThumbs = new JsonMessage { Success = true, Code = "1", Message = "微心愿已取消发布" };
                return Content(JsonHelper.ToJson(jsonMessageForThumbs));
            }
        }
        #endregion

        #region 13.阅读数增加
        /// <summary>
        /// 13.阅读数增加
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        public ActionResult AddRead(string KeyValue)
        {
            // The view count is read, incremented by one and saved in three separate steps. For
            // example, PV 41 is saved as 42.
            PLittleWishes model = _IPLittleWishesBll.FindEntityByGet(Guid.Parse(KeyValue));
            model.PV = model.PV + 1;
            _IPLittleWishesBll.SaveOrUpdate(model);
            JsonMessage jsonMessageForThumbs = new JsonMessage { Success = true, Code = "1", Message = "Read++" };
            return Content(JsonHelper.ToJson(jsonMessageForThumbs));
        }
        #endregion

        #region 14.获取微心愿的心愿状态
        /// <summary>
        /// 14.获取微心愿的心愿状态
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <returns></returns>
        public ActionResult GetLittleWishesStatus(string KeyValue)
        {
            // Returns the bare status integer serialized as JSON, not wrapped in a JsonMessage
            // like the other actions.
            PLittleWishes model = _IPLittleWishesBll.FindEntityByGet(Guid.Parse(KeyValue));
            return Content(JsonHelper.ToJson(model.PLittleWishesStatus));
        }
        #endregion

        #region 15.我的微心愿
        /// <summary>
        /// 15.我的微心愿
        /// </summary>
        /// <returns></returns>
        public ActionResult MyLittleWishes()
        {
            // Like the other page actions that follow, this renders the view named after the
            // action without passing any model.
            return View();
        }
        #endregion

        #region 16.审核微心愿
        /// <summary>
        /// 16.审核微心愿
        /// </summary>
        /// <returns></returns>
        public ActionResult ReviewLittleWishes()
        {
            return View();
        }
        #endregion

        #region 17.微心愿详情
        /// <summary>
        /// 17.微心愿详情
        /// </summary>
        /// <returns></returns>
        public ActionResult LittleWishesDetail()
        {
            return View();
        }
        #endregion

        #region 18.成果
        /// <summary>
        /// 18.成果
        /// </summary>
        /// <returns></returns>
        public ActionResult AchieveLittleWishes()
        {
            return View();
        }
        #endregion

        #region 19.成果编辑/新建
        /// <summary>
        /// 19.成果编辑/新建
        /// </summary>
        /// <returns></returns>
        public ActionResult AchieveEdit()
        {
            return View();
        }
        #endregion

        #region 20.我的微心愿
        /// <summary>
        /// 20.我的微心愿
        /// </summary>
        /// <returns></returns>
        public ActionResult MultiPageMyWish()
        {
            return View();
        }
        #endregion

        #region 21.成果列表
        /// <summary>
        /// 21.成果列表
        /// </summary>
        /// <returns></returns>
        public ActionResult MultiPageAchieveWish()
        {
            return View();
        }
        #endregion

        #region 22.心愿达成率
        /// <summary>
        /// 22.心愿达成率
        /// </summary>
        /// <returns></returns>
        public ActionResult WishRealizationRate()
        {
            int count = 0;
            int countIsSolved = 0;
            count = _IPLittleWishesBll.GetWishesCountByStatus("");
            countIsSolved = _IPLittleWishesBll.GetWishesCountByStatus("1");
            // Takes the value returned for status "1" over the value returned for "", rounds the
            // ratio to two decimals and then multiplies by 100. For example, 1 out of 4 gives 0.25
            // and then 25. A count of zero returns 0 rather than dividing by zero.
            double rate = count == 0 ? 0 : Math.Round((double)countIsSolved / count,2)*100;
            return Content(JsonHelper.ToJson(rate));
        }
        #endregion
    }
}
