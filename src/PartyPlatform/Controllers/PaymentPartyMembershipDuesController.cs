/*
 * Serves yearly party-membership dues plans, where each record holds twelve monthly amounts,
 * twelve paid flags, a total, a fully-paid flag and an optional link to a member. The list actions
 * query through the dues business object and flatten each record into an anonymous object that is
 * serialized to JSON; the creator's name is looked up per row through the user business object
 * inherited from PublicController. EntityJson returns one record, or defaults for a new one, with
 * paid and remaining amounts worked out by GetPayedTotal. SubmitForm checks year uniqueness and
 * branch membership, recomputes Total and FinishPay, and saves. Delete, the member spreadsheet
 * import through Npoi.Mapper, the blank .xls export and the dropdown feeds make up the rest.
 */
using Npoi.Mapper;
using WelraroCloudPlus.Utility;

using ZalraRen.Data;
using ZalraRen.Utility;
using ZalraRen.Service;

using System;
using System.IO;
using System.Data;
using System.Web;
using System.Linq;
using System.Web.Mvc;
using System.Collections;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Linq.Expressions;

using ZalraRen.Areas.PartyPlatform.Models;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.POIFS.FileSystem;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    /// <summary>
    /// MVC controller for dues plans. _ITUserBll, CurrentUser, CurrentUserId and CurrentLoginUser
    /// are not declared here and come from PublicController. The two business-object properties
    /// must be set before any action runs, because every action dereferences them without a null
    /// check.
    /// </summary>
    public class PaymentPartyMembershipDuesController : PublicController
    {
        #region 属性
        /// <summary>
        /// 服务对象_PaymentPartyMembershipDues业务类（用于数据查询）
        /// </summary>
        public IPaymentPartyMembershipDuesBll _IPaymentPartyMembershipDuesBll { get; set; }

        /// <summary>
        /// 服务对象_TOrganize业务类（用于数据查询）
        /// </summary>
        public ITOrganizeBll _ITOrganizeBll { get; set; }

        #endregion

        #region PaymentPartyMembershipDues列表

        /// <summary>
        /// 功能：根据条件，获取_PaymentPartyMembershipDues的Json数据；
        /// </summary>
        /// <param name="jqgridparam">_PaymentPartyMembershipDues实体中部分属性的封装对象</param>
        /// <returns>_PaymentPartyMembershipDues实体的Json数据</returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string TUserOID, string pPmdOID)
        {
            // Starts a timer so the elapsed time can be logged with the row count once the rows
            // are built.
            System.Diagnostics.Stopwatch sw = CommonHelper.TimerStart();


            // The grid sorts by its column name, but TUserOIDName exists only in the projection
            // below, so it is rewritten to the entity path TUserOID.UserName, which the query can
            // order by. Other sort names are passed through unchanged.
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "TUserOIDName")
            {
                jqgridparam.sidx = "TUserOID.UserName";
            }



            //执行查询
            IList<PaymentPartyMembershipDues> query = _IPaymentPartyMembershipDuesBll.FindListByForeignKeys(ref jqgridparam, keywords, TUserOID);
            //构造返回对象
            jqGridHelper<PaymentPartyMembershipDues> jqGridHelper = new jqGridHelper<PaymentPartyMembershipDues>();
            // The projection flattens each entity for the grid. Dates become invariant "yyyy-MM-dd
            // HH:mm:ss" strings, or "" when null. A missing member becomes Guid.Empty and an empty
            // name. A non-empty Sys_Creater costs one user lookup per row.
            var v = query.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PPmdOID = entity.PPmdOID,
                FinancialNo = entity.FinancialNo,
                PartyBranch_FK = entity.PartyBranch_FK,
                PartyBranchName = entity.PartyBranchName,
                Jan = entity.Jan,
                Feb = entity.Feb,
                Mar = entity.Mar,
                Apr = entity.Apr,
                May = entity.May,
                Jun = entity.Jun,
                Jul = entity.Jul,
                Aug = entity.Aug,
                Sep = entity.Sep,
                Oct = entity.Oct,
                Nov = entity.Nov,
                Dec = entity.Dec,
                Total = entity.Total,
                Remark = entity.Remark,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime != null ? (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate != null ? (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
                JanPay = entity.JanPay,
                FebPay = entity.FebPay,
                MarPay = entity.MarPay,
                AprPay = entity.AprPay,
                MayPay = entity.MayPay,
                JunPay = entity.JunPay,
                JulPay = entity.JulPay,
                AugPay = entity.AugPay,
                SepPay = entity.SepPay,
                OctPay = entity.OctPay,
                NovPay = entity.NovPay,
                DecPay = entity.DecPay,
                YearPay = entity.YearPay,
                FinishPay = entity.FinishPay,
                TUserOID = entity.TUserOID != null ? entity.TUserOID.TUserOID : Guid.Empty,
                TUserOIDName = entity.TUserOID != null ? entity.TUserOID.UserName : ""

            });

            // Select is deferred, so v is only a query. The Count below and the JSON serialization
            // each enumerate it, and each pass repeats the per-row creator lookups.
            jqGridHelper.rows = v;
            // Logs the elapsed time together with the number of rows returned, for example
            // "25行记录".
            CommonHelper.WritenTimeInfo(sw, v.Count().ToString() + "行记录");
            // jqGridData wraps the rows with the paging values carried in jqgridparam, which the
            // business call received by ref and may have updated.
            return Content(jqGridHelper.jqGridData().ToJson());
        }
        #endregion

        #region 个人缴费计划列表

        /// <summary>
        /// 功能：根据条件，获取_PaymentPartyMembershipDues的Json数据；
        /// </summary>
        /// <param name="jqgridparam">_PaymentPartyMembershipDues实体中部分属性的封装对象</param>
        /// <returns>_PaymentPartyMembershipDues实体的Json数据</returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string TUserOID, string pPmdOID)
        {
            // Same output shape as ListJsonForGrid, but rows come from FindSelfUnstartInfo, which
            // is given only the paging values and keywords. The TUserOID and pPmdOID arguments
            // play no part in the query.
            System.Diagnostics.Stopwatch sw = CommonHelper.TimerStart();
            //执行查询
            IList<PaymentPartyMembershipDues> query = _IPaymentPartyMembershipDuesBll.FindSelfUnstartInfo(ref jqgridparam, keywords);
            //构造返回对象
            jqGridHelper<PaymentPartyMembershipDues> jqGridHelper = new jqGridHelper<PaymentPartyMembershipDues>();
            // Projection identical to the one in ListJsonForGrid. A field added to one must be
            // added to all three list projections to keep the JSON shapes in step.
            var v = query.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PPmdOID = entity.PPmdOID,
                FinancialNo = entity.FinancialNo,
                PartyBranch_FK = entity.PartyBranch_FK,
                PartyBranchName = entity.PartyBranchName,
                Jan = entity.Jan,
                Feb = entity.Feb,
                Mar = entity.Mar,
                Apr = entity.Apr,
                May = entity.May,
                Jun = entity.Jun,
                Jul = entity.Jul,
                Aug = entity.Aug,
                Sep = entity.Sep,
                Oct = entity.Oct,
                Nov = entity.Nov,
                Dec = entity.Dec,
                Total = entity.Total,
                Remark = entity.Remark,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime != null ? (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate != null ? (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
                JanPay = entity.JanPay,
                FebPay = entity.FebPay,
                MarPay = entity.MarPay,
                AprPay = entity.AprPay,
                MayPay = entity.MayPay,
                JunPay = entity.JunPay,
                JulPay = entity.JulPay,
                AugPay = entity.AugPay,
                SepPay = entity.SepPay,
                OctPay = entity.OctPay,
                NovPay = entity.NovPay,
                DecPay = entity.DecPay,
                YearPay = entity.YearPay,
                FinishPay = entity.FinishPay,
                TUserOID = entity.TUserOID != null ? entity.TUserOID.TUserOID : Guid.Empty,
                TUserOIDName = entity.TUserOID != null ? entity.TUserOID.UserName : ""

            });

            jqGridHelper.rows = v;
            CommonHelper.WritenTimeInfo(sw, v.Count().ToString() + "行记录");
            return Content(jqGridHelper.jqGridData().ToJson());
        }
        #endregion

        #region 根据年度获取缴费计划列表

        /// <summary>
        /// 功能：根据年度，获取当前用户_PaymentPartyMembershipDues的Json数据；
        /// </summary>
        /// <param name="yearPay">缴费年度</param>
        /// <returns>_PaymentPartyMembershipDues实体的Json数据</returns>
        public ActionResult ListJsonForYearPay(string yearPay)
        {
            // Filters on the logged-in user's id and the given year, both passed as strings. The
            // timer is started, but no time is logged in this action.
            System.Diagnostics.Stopwatch sw = CommonHelper.TimerStart();
            //执行查询
            IList<PaymentPartyMembershipDues> query = _IPaymentPartyMembershipDuesBll.FindListByYearPay(CurrentUser.TUserOID.ToString(), yearPay) ;
            //构造返回对象
            var v = query.Select(entity => new
            {
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : "",
                PPmdOID = entity.PPmdOID,
                FinancialNo = entity.FinancialNo,
                PartyBranch_FK = entity.PartyBranch_FK,
                PartyBranchName = entity.PartyBranchName,
                Jan = entity.Jan,
                Feb = entity.Feb,
                Mar = entity.Mar,
                Apr = entity.Apr,
                May = entity.May,
                Jun = entity.Jun,
                Jul = entity.Jul,
                Aug = entity.Aug,
                Sep = entity.Sep,
                Oct = entity.Oct,
                Nov = entity.Nov,
                Dec = entity.Dec,
                Total = entity.Total,
                Remark = entity.Remark,
                Status = entity.Status,
                IDN = entity.IDN,
                StartFlowFlag = entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime != null ? (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
                Sys_Creater = entity.Sys_Creater,
                EditDate = entity.EditDate != null ? (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : "",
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
                JanPay = entity.JanPay,
                FebPay = entity.FebPay,
                MarPay = entity.MarPay,
                AprPay = entity.AprPay,
                MayPay = entity.MayPay,
                JunPay = entity.JunPay,
                JulPay = entity.JulPay,
                AugPay = entity.AugPay,
                SepPay = entity.SepPay,
                OctPay = entity.OctPay,
                NovPay = entity.NovPay,
                DecPay = entity.DecPay,
                YearPay = entity.YearPay,
                FinishPay = entity.FinishPay,
                TUserOID = entity.TUserOID != null ? entity.TUserOID.TUserOID : Guid.Empty,
                TUserOIDName = entity.TUserOID != null ? entity.TUserOID.UserName : ""

            });

            // Returns a bare JSON array, not the grid wrapper, so callers read the records
            // directly, not from a rows property.
            return Content(v.ToJson());
        }
        #endregion

        #region 根据年份排序

        /// <summary>
        /// 功能：获取当前用户按年份排序的_PaymentPartyMembershipDues的Json数据；
        /// </summary>
        /// <returns>_PaymentPartyMembershipDues实体的Json数据</returns>
        public ActionResult ListJsonOrderYear()
        {
            // The three parallel arrays form one condition: TUserOID "=" the current user's id.
            // The last argument is the ordering property, so the records come back ordered by
            // YearPay.
            System.Diagnostics.Stopwatch sw = CommonHelper.TimerStart();
            //执行查询
            IList<PaymentPartyMembershipDues> query = _IPaymentPartyMembershipDuesBll.FindListByPropertyHql(new string[] { PaymentPartyMembershipDues.PropertyNameTUserOID }, new string[] { CurrentUser.TUserOID.ToString() }, new string[] { "=" }, PaymentPartyMembershipDues.PropertyNameYearPay);
            //构造返回对象
            var v = query.Select(entity => new
            {
                YearPay = entity.YearPay,
                FinishPay = entity.FinishPay

            });

            // Only YearPay and FinishPay are sent, which is enough to list each year with its
            // settled state.
            return Content(v.ToJson());
        }
        #endregion

        #region PaymentPartyMembershipDues列表  DropDownList组件接口
        /// <summary>
        /// 功能：根据条件，获取_PaymentPartyMembershipDues的Json数据；
        /// </summary>
        /// <param name="jqgridparam">_PaymentPartyMembershipDues实体中部分属性的封装对象</param>
        /// <returns>_PaymentPartyMembershipDues实体的Json数据</returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string TUserOID, string PPmdOID)
        {
            //获取原始对象
            IList<PaymentPartyMembershipDues> queryOriginal = new List<PaymentPartyMembershipDues>();
            // A non-empty PPmdOID means the caller wants the entry for a known id, for example to
            // show the current choice. Otherwise the same keyword and member search as the grid is
            // used.
            if (PPmdOID != null && PPmdOID != "")
                queryOriginal = _IPaymentPartyMembershipDuesBll.FindListById(PPmdOID);
            else
                queryOriginal = _IPaymentPartyMembershipDuesBll.FindListByForeignKeys(ref jqgridparam, keywords, TUserOID);
            //构造返回对象
            var v = queryOriginal.Select(entity => new
            {
                value = entity.PPmdOID,
                text = entity.FinancialNo,
                id = entity.PPmdOID,
                name = entity.FinancialNo
            });
            // value/text and id/name carry the same two fields, the record key and FinancialNo, so
            // dropdown components using either naming can read this list.
            return Content(v.ToJson());
        }

        #endregion

        #region 明细导入
        /// <summary>
        /// ajax调用导入方法
        /// </summary>
        /// <param name="file">上传文件</param>
        /// <returns>返回导入结果</returns>
        [HttpPost()]
        public ActionResult ImportXlsx(HttpPostedFileBase file)
        {
            // MapTUser registers the Chinese header names and value handling on a mapper over the
            // uploaded stream. A null file, with no upload, throws here before anything is read.
            var mapper = MapTUser<TUser>(new Mapper(file.InputStream));

            // Reads the first sheet, index 0, into TUser rows. Each result carries the mapped
            // Value, its RowNumber and an ErrorColumnIndex.
            var tulist = mapper.Take<TUser>(0, 10);  //excel的内容信息
            ViewBag.Count = tulist.Count();
            // Success means no row reports an error column. An ErrorColumnIndex of -1 or less
            // counts as clean.
            ViewBag.Succeed = !tulist.Any(i => i.ErrorColumnIndex > -1);
            // Each failed row is reported to the ImportConfirm view as a pair of row number and
            // error column index.
            ViewBag.ErrorMessages = tulist.Where(i => i.ErrorColumnIndex > -1).Select(i => new Tuple<int, int>(i.RowNumber, i.ErrorColumnIndex));
            // Import is all or nothing at the validation stage: a single bad row means no row is
            // written.
            if (ViewBag.Succeed)//导入数据没有问题的话，写到数据库里
            {
                // Rows are saved one at a time. If a save throws, the loop stops, but rows already
                // passed to SaveOrUpdate are not undone here, and Succeed stays true, so the view
                // has to check Exception as well.
                try
                {
                    foreach (var item in tulist.Select(i => i.Value))
                    {

                        // Always assigns a fresh key, so any value from the sheet's 用户主键 column is
                        // replaced and each imported row is saved as a new user.
                        item.TUserOID = Guid.NewGuid();

                        item.Password = "20AEDA82E248A72FFAFF210CC1F9430D";
                        // The audit and status fields set here are the ones MapTUser tells the
                        // mapper to ignore, so they come only from this code and never from the
                        // sheet.
                        item.Sys_CreaterId = CurrentUserId;
                        item.Sys_CreateTime = DateTime.Now;

                        item.TUser_Flag = true;
                        item.TUser_ActiveFlag = true;

                        item.EditDate = DateTime.Now;
                        item.CreateTime = DateTime.Now;
                        item.CreateUserId = CurrentUserId;
                        item.EditUserId = CurrentUserId;
                        item.IsTemp = false;
                        item.IsChecked = false;
                        item.IsValid = true;
                        item.DelFlag = false;

                        //流程
                        item.IsFlowEnd = false;
                        // IDN is set to this fixed value for every imported user, unlike
                        // SubmitForm, which copies the logged-in user's IDN.
                        item.IDN = 2012;
                        // Saves through the inherited user business object, one call per row.
                        _ITUserBll.SaveOrUpdate(item);
                    }

                }
                catch (Exception e)
                {
                    // Only the message reaches the view. The stack trace and the row that failed
                    // are not kept.
                    ViewBag.Exception = e.Message;
                }
            }
            // The confirmation view is rendered on both success and failure and reads Count,
            // Succeed, ErrorMessages and Exception from ViewBag.
            return View("ImportConfirm");
        }
        /// <summary>
        /// Configures the mapper and returns it. T selects the mapping target, but the resolver
        /// always reflects over TUser, so this is only correct when T is TUser, as in ImportXlsx.
        /// </summary>
        private Mapper MapTUser<T>(Mapper mapper)
        {
            // A custom resolver called per mapped cell. It writes the cell value into the property
            // named by the column's mapping and returns whether that worked. Any exception, such
            // as an unknown property name or a value the setter rejects, yields false.
            Func<IColumnInfo, object, bool> func = (col, obj) =>
            {
                try
                {
                    // Looks the property up on TUser by the mapped name. An unknown name gives
                    // null, and the next line's dereference is caught as a failure.
                    PropertyInfo propety = typeof(TUser).GetProperty(col.Attribute.PropertyName);
                    // The Guid check comes before the null check, so an empty cell in a Guid
                    // column throws on ToString, and text that is not a Guid fails Guid.Parse.
                    // Both return false. Strings are stored via ToString, and other types get the
                    // raw cell value, which must already match the property type.
                    if (propety.PropertyType == typeof(Guid))
                        propety.GetSetMethod().Invoke(obj, new object[] { Guid.Parse(col.CurrentValue.ToString()) });
                    else if (col.CurrentValue == null)
                        propety.GetSetMethod().Invoke(obj, new object[] { null });
                    else if (propety.PropertyType == typeof(string))
                        propety.GetSetMethod().Invoke(obj, new object[] { col.CurrentValue.ToString() });
                    else
                        propety.GetSetMethod().Invoke(obj, new object[] { col.CurrentValue });
                    // Reached only after the setter succeeded.
                    return true;
                }
                catch { return false; }
            };

            // Maps TUser property names (keys) to the Chinese column headers expected in the sheet
            // (values). A header that is missing from the sheet simply leaves that property unset.
            Dictionary<string, string> colMap = new Dictionary<string, string> { 
                {"TUserOID","用户主键"}, 
                {"UserName","用户名"}, 
                {"UserCode","机构用户代码"}, 
                {"DomainName","域名"}, 
                {"Account","账号"}, 
                {"Password","登录密码"}, 
                {"PartyBranch_FK","所属党支部编号"}, 
                {"PartyBranchName","所属党支部"}, 
                {"FinancialNo","财务编号"},
                {"DeptID","所属主部门ID"}, 
                {"DeptName","所属部门"}, 
                {"Specialism","科室"}, 
                {"IdentificationNo","身份证号"}, 
                {"Gender","性别"}, 
                {"Peoples","民族"}, 
                {"NativePlace","籍贯"}, 
                {"CalendarBirth","生日"}, 
                {"GraduateSchool","毕业院校"}, 
                {"EduBackground","学历"}, 
                {"Major","专业"}, 
                {"PoliticalStatus","政治面貌"}, 
                {"JoinPartyTime","入党日期"}, 
                {"FormalPartyMemberTime","转为正式党员日期"}, 
                {"JoinWorkTime","参工时间"}, 
                {"JoinCompanyTime","入院时间"}, 
                {"PeopleType","人员类别"}, 
                {"WorkTitle","职称"}, 
                {"WorkStatus","从业状态"}, 
                {"Telephone","手机号"}, 
                {"Phone","固定电话"}, 
                {"Address","家庭住址"}, 
                {"PartyType","党派类型"}, 
                {"IsRPCPartyMem","是否是共产党员"}, 
                {"PartyStage","所处入党阶段"}, 
                {"IsYouthLeague","是否是共青团员"}, 
                {"IsUnionMem","是否工会会员"}, 
                {"IsYouthCommandos","是否是青年突击队"}, 
                {"IsReserve","是否是预备役"},
            };
            // Registers each header-to-property pair with the same resolver. Map returns the
            // mapper, which is reassigned so the chained registrations build up.
            foreach (var key in colMap.Keys)
                mapper = mapper.Map<T>(colMap[key], key, func);
            // These properties are left out of the mapping so they are not read from the sheet.
            // ImportXlsx fills several of them after reading, and the rest keep their TUser
            // defaults.
            mapper.Ignore<T>("Sys_CreaterId");
            mapper.Ignore<T>("Sys_CreateTime");
            mapper.Ignore<T>("TUser_Flag");
            mapper.Ignore<T>("TUser_ActiveFlag");
            mapper.Ignore<T>("CompanyID");
            mapper.Ignore<T>("EditDate");
            mapper.Ignore<T>("CreateTime");
            mapper.Ignore<T>("CreateUserId");
            mapper.Ignore<T>("EditUserId");
            mapper.Ignore<T>("EditContent");
            mapper.Ignore<T>("IsTemp");
            mapper.Ignore<T>("IsChecked");
            mapper.Ignore<T>("IsValid");
            mapper.Ignore<T>("OrderNo");
            mapper.Ignore<T>("DelFlag");
            //流程
            mapper.Ignore<T>("IsFlowEnd");
            mapper.Ignore<T>("IDN");
            mapper.Ignore<T>("IsChanged");
            mapper.Ignore<T>("IsDeleted");
            return mapper;
        }
        #endregion

        #region 获取表单JSON数据
        /// <summary>
        /// 功能：根据PaymentPartyMembershipDues的键值，获取PaymentPartyMembershipDues的Json数据；
        /// </summary>
        /// <param name="KeyValue">_PaymentPartyMembershipDues的键值</param>
        /// <returns>完整的_PaymentPartyMembershipDues实体的Json数据</returns>
        [HttpPost()]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            #region
            // A null or empty KeyValue yields a new, unsaved entity, so the form gets default
            // values for a new plan.
            PaymentPartyMembershipDues entity = null;
            if (!String.IsNullOrEmpty(KeyValue))
            {
                // KeyValue must be a Guid string; anything else makes the Guid constructor throw.
                // There is no catch in this action.
                entity = _IPaymentPartyMembershipDuesBll.LoadFromId(new Guid(KeyValue));
            }
            else
            {
                // A fresh entity has empty ids and null optional fields, so the defaults in the
                // projection below are the values a new form starts with.
                entity = new PaymentPartyMembershipDues();
            }
            // Null strings become "", and null flags become true. A null IDN takes the logged-in
            // user's IDN, and a missing creator shows the current user's name. Missing dates fall
            // back to DateTime.Now.ToString(), which uses the current culture, not the fixed
            // format used for stored dates.
            var v = new
            {
                PPmdOID = entity.PPmdOID == Guid.Empty ? Guid.Empty : entity.PPmdOID,
                FinancialNo = entity.FinancialNo == null ? "" : entity.FinancialNo,
                PartyBranch_FK = entity.PartyBranch_FK == Guid.Empty ? Guid.Empty : entity.PartyBranch_FK,
                PartyBranchName = entity.PartyBranchName == null ? "" : entity.PartyBranchName,
                Jan = entity.Jan,
                Feb = entity.Feb,
                Mar = entity.Mar,
                Apr = entity.Apr,
                May = entity.May,
                Jun = entity.Jun,
                Jul = entity.Jul,
                Aug = entity.Aug,
                Sep = entity.Sep,
                Oct = entity.Oct,
                Nov = entity.Nov,
                Dec = entity.Dec,
                Total = entity.Total = entity.Total,
                Remark = entity.Remark == null ? "" : entity.Remark,
                Status = entity.Status == null ? "" : entity.Status,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                StartFlowFlag = entity.StartFlowFlag == null ? true : entity.StartFlowFlag,
                IsFlowEnd = entity.IsFlowEnd == null ? true : entity.IsFlowEnd,
                Sys_CreateTime = entity.Sys_CreateTime != null ? (entity.Sys_CreateTime).Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                Sys_CreaterName = entity.Sys_Creater != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName : _ITUserBll.FindEntityByGet(CurrentUserId).UserName,
                EditDate = entity.EditDate != null ? (entity.EditDate).Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),
                EditUserIdName = entity.EditUserId != Guid.Empty ? _ITUserBll.FindEntityByGet(entity.EditUserId).UserName : "",
                IsTemp = entity.IsTemp == null ? true : entity.IsTemp,
                IsChecked = entity.IsChecked == null ? true : entity.IsChecked,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo,
                Backup1 = entity.Backup1 == null ? "" : entity.Backup1,
                Backup2 = entity.Backup2 == null ? "" : entity.Backup2,
                Backup3 = entity.Backup3 == null ? "" : entity.Backup3,
                Backup4 = entity.Backup4 == null ? "" : entity.Backup4,
                Backup5 = entity.Backup5 == null ? "" : entity.Backup5,
                JanPay = entity.JanPay == null ? true : entity.JanPay,
                FebPay = entity.FebPay == null ? true : entity.FebPay,
                MarPay = entity.MarPay == null ? true : entity.MarPay,
                AprPay = entity.AprPay == null ? true : entity.AprPay,
                MayPay = entity.MayPay == null ? true : entity.MayPay,
                JunPay = entity.JunPay == null ? true : entity.JunPay,
                JulPay = entity.JulPay == null ? true : entity.JulPay,
                AugPay = entity.AugPay == null ? true : entity.AugPay,
                SepPay = entity.SepPay == null ? true : entity.SepPay,
                OctPay = entity.OctPay == null ? true : entity.OctPay,
                NovPay = entity.NovPay == null ? true : entity.NovPay,
                DecPay = entity.DecPay == null ? true : entity.DecPay,
                YearPay = entity.YearPay,
                FinishPay = entity.FinishPay == null ? true : entity.FinishPay,
                PayedTime = GetPayedTotal(entity),
                RestPayTotal = entity.Total - GetPayedTotal(entity),
                TUserOID = entity.TUserOID != null ? entity.TUserOID.TUserOID : Guid.Empty,
                TUserOIDName = entity.TUserOID != null ? entity.TUserOID.UserName : ""
            };
            #endregion
            // Serializes the anonymous object. PayedTime holds the amount already paid, and
            // RestPayTotal holds Total minus that amount.
            string jsonData = v.ToJson();
            return Content(jsonData);
        }

        /// <summary>
        /// Returns how much of a plan has been paid: the whole Total when FinishPay is true,
        /// otherwise the sum of the months whose paid flag is true.
        /// </summary>
        public decimal GetPayedTotal(PaymentPartyMembershipDues pay)
        {
            decimal payedTotal = 0;
            // A null FinishPay counts as not finished, so the monthly sum is used. A null month
            // flag likewise counts as unpaid, even though EntityJson shows null flags as true.
            if (pay.FinishPay != true)
            {
                // Example: Total 120 with 10 each month, JanPay to MarPay true and the rest false,
                // gives 30 paid, so EntityJson reports 90 remaining. With FinishPay true, the
                // result is 120 and 0 remains.
                if (pay.JanPay == true) payedTotal = payedTotal + pay.Jan;
                if (pay.FebPay == true) payedTotal = payedTotal + pay.Feb;
                if (pay.MarPay == true) payedTotal = payedTotal + pay.Mar;
                if (pay.AprPay == true) payedTotal = payedTotal + pay.Apr;
                if (pay.MayPay == true) payedTotal = payedTotal + pay.May;
                if (pay.JunPay == true) payedTotal = payedTotal + pay.Jun;
                if (pay.JulPay == true) payedTotal = payedTotal + pay.Jul;
                if (pay.AugPay == true) payedTotal = payedTotal + pay.Aug;
                if (pay.SepPay == true) payedTotal = payedTotal + pay.Sep;
                if (pay.OctPay == true) payedTotal = payedTotal + pay.Oct;
                if (pay.NovPay == true) payedTotal = payedTotal + pay.Nov;
                if (pay.DecPay == true) payedTotal = payedTotal + pay.Dec;
            }
            else payedTotal = pay.Total;

            // Zero when no month is flagged and FinishPay is not true.
            return payedTotal;
        }
        #endregion

        #region 提交数据
        /// <summary>
        /// 功能：添加或更新PaymentPartyMembershipDues的Json数据，键值为空则添加，不为空则更新；
        /// </summary>
        /// <param name="KeyValue">_PaymentPartyMembershipDues的键值</param>
        /// <param name="formT">_PaymentPartyMembershipDues的实体对象</param>
        /// <returns>更新后_PaymentPartyMembershipDues的实体的Json数据</returns>
        [HttpPost()]
        public ActionResult SubmitForm(string KeyValue, PaymentPartyMembershipDues formT,string TUserOID)
        {
            // Any exception below, including a bad Guid string, a missing branch or a null month
            // flag, is turned into a failure JsonMessage with code "-1" and is never rethrown.
            try
            {
                #region 一、实体赋值阶段
                // On the add path this new entity is what gets saved. On the edit path it is
                // replaced by the loaded record.
                PaymentPartyMembershipDues entityT = new PaymentPartyMembershipDues();
                // Only an exact empty string selects the add message. The branch test below uses
                // IsNullOrEmpty.
                string success_Message = KeyValue == "" ? ("新增成功。") : ("编辑成功。");
                // A non-empty KeyValue loads the existing record and stamps the editor and edit
                // time. Creation fields are left as stored.
                if (!String.IsNullOrEmpty(KeyValue))
                {
                    //更新数据
                    entityT = _IPaymentPartyMembershipDuesBll.LoadFromId(new Guid(KeyValue));
                    // Edit time and editor are set before validation, but nothing is saved if a
                    // later check returns early.
                    entityT.EditDate = DateTime.Now;
                    entityT.EditUserId = CurrentUserId;
                }
                else
                {
                    //添加数据
                    entityT.PPmdOID = Guid.NewGuid();
                    // New records get a fresh key and creation stamp from the current user.
                    entityT.Sys_Creater = CurrentUserId;
                    entityT.Sys_CreateTime = DateTime.Now;
                    IList<PaymentPartyMembershipDues> pay = new List<PaymentPartyMembershipDues>();
                    // Only one plan per member and year may exist. The year is compared as a
                    // string. The check runs only when adding, so an edit that changes YearPay is
                    // not checked.
                    pay = _IPaymentPartyMembershipDuesBll.FindListByYearPay(TUserOID, formT.YearPay.ToString()); ;
                    // Any existing record for that member and year rejects the add with code "-1"
                    // and a message naming the year.
                    if (pay.Count > 0)
                    {
                        JsonMessage jm = new JsonMessage();
                        jm.Success = false;
                        jm.Code = "-1";
                        jm.Message = "该名同志" + formT.YearPay.ToString() + "年度党费计划已存在，不能重复添加！";
                        return Content(jm.ToString());
                    }
                }
                // The posted branch id is resolved to an organization. If none is found, branch is
                // null, and reading OrgName below throws, which the catch reports as a failure.
                TOrganize branch = _ITOrganizeBll.FindEntityByGet(formT.PartyBranch_FK);
                // With a member id, the plan is linked to that member and the posted branch must
                // match the member's own branch. Without one, the plan is saved with no member.
                if(TUserOID.IsNullOrEmpty()==false)
                { 
                    entityT.TUserOID = _ITUserBll.LoadFromId(Guid.Parse(TUserOID));
                    // Example: a plan posted for branch A for a member whose profile says branch B
                    // is rejected with a message naming A and B. If B cannot be found, a message
                    // says the member's branch could not be found.
                    if (entityT.TUserOID.PartyBranch_FK != formT.PartyBranch_FK)
                    {
                        // Looks up the member's recorded branch only to name it in the message. No
                        // data is changed when rejecting.
                        TOrganize realBranch = _ITOrganizeBll.FindEntityByGet(entityT.TUserOID.PartyBranch_FK);
                        if (realBranch != null)
                        {
                            JsonMessage jm = new JsonMessage();
                            jm.Success = false;
                            jm.Code = "-1";
                            jm.Message = "该名同志不在" + branch.OrgName + "，实际在" + realBranch.OrgName + "！";
                            return Content(jm.ToString());
                        }
                        else 
                        {
                            JsonMessage jm = new JsonMessage();
                            jm.Success = false;
                            jm.Code = "-1";
                            jm.Message = "该名同志个人信息中所在党组织无法找到！";
                            return Content(jm.ToString());
                        }
                    }
                }
                else
                    entityT.TUserOID = null;
                entityT.FinancialNo = formT.FinancialNo;
                entityT.PartyBranch_FK = formT.PartyBranch_FK;
                // The branch name is taken from the organization record, not from the form, so a
                // posted PartyBranchName is ignored.
                entityT.PartyBranchName = branch.OrgName;
                entityT.Jan = formT.Jan;
                entityT.Feb = formT.Feb;
                entityT.Mar = formT.Mar;
                entityT.Apr = formT.Apr;
                entityT.May = formT.May;
                entityT.Jun = formT.Jun;
                entityT.Jul = formT.Jul;
                entityT.Aug = formT.Aug;
                entityT.Sep = formT.Sep;
                entityT.Oct = formT.Oct;
                entityT.Nov = formT.Nov;
                entityT.Dec = formT.Dec;
                // The posted Total is ignored. The total is always the sum of the twelve posted
                // amounts, for example 12 months of 25 give 300.
                entityT.Total = formT.Jan + formT.Feb + formT.Mar + formT.Apr + formT.May + formT.Jun + formT.Jul + formT.Aug + formT.Sep + formT.Oct + formT.Nov + formT.Dec;
                entityT.Remark = formT.Remark;
                // IDN comes from the logged-in user on every save, so an edit overwrites whatever
                // IDN was stored.
                entityT.IDN = CurrentLoginUser.IDN;
                entityT.JanPay = formT.JanPay;
                entityT.FebPay = formT.FebPay;
                entityT.MarPay = formT.MarPay;
                entityT.AprPay = formT.AprPay;
                entityT.MayPay = formT.MayPay;
                entityT.JunPay = formT.JunPay;
                entityT.JulPay = formT.JulPay;
                entityT.AugPay = formT.AugPay;
                entityT.SepPay = formT.SepPay;
                entityT.OctPay = formT.OctPay;
                entityT.NovPay = formT.NovPay;
                entityT.DecPay = formT.DecPay;
                entityT.YearPay = formT.YearPay;
                // FinishPay is true only when all twelve months are flagged paid. .Value throws on
                // any null flag, so the form must post all twelve flags or the save fails in the
                // catch.
                entityT.FinishPay = formT.JanPay.Value&&formT.FebPay.Value&&formT.MarPay.Value&&formT.AprPay.Value&&formT.MayPay.Value&&formT.JunPay.Value&&formT.JulPay.Value&&formT.AugPay.Value&&formT.SepPay.Value&&formT.OctPay.Value&&formT.NovPay.Value&&formT.DecPay.Value;
                #endregion
                // Saving happens only after every check passed and every field was copied.
                _IPaymentPartyMembershipDuesBll.SaveOrUpdate(entityT);
                JsonMessage sucessjm = new JsonMessage();
                sucessjm.Success = true;
                sucessjm.Code = "1";
                sucessjm.Message = success_Message;
                return Content(sucessjm.ToString());
            }
            catch (Exception ex)
            {
                // The exception text is appended to the message shown to the user.
                JsonMessage errjm = new JsonMessage();
                errjm.Success = false;
                errjm.Code = "-1";
                errjm.Message = "操作失败：" + ex.Message;
                return Content(errjm.ToString());
            }
        }
        #endregion

        #region 删除数据
        /// <summary>
        /// 功能：删除PaymentPartyMembershipDues数据；
        /// </summary>
        /// <param name="KeyValues">_PaymentPartyMembershipDues的键值</param>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                #region 判断是否能删除
                //判断是否能删除
                bool CanDelete = true;
                string Error_Message = "删除失败。";
                // KeyValues is a comma-separated list of record Guids. An empty string splits into
                // one empty key, whose Guid parse throws, and a null value throws on Split. Both
                // end in the catch.
                string[] Arraykeys = KeyValues.Split(',');   //多行删除的字符串
                foreach (var key in Arraykeys)
                {
                    Error_Message = "有被引用的地方，不能删除。";
                }
                #endregion
                // Each key is deleted in order. If a later key fails to parse or delete, the keys
                // before it have already been passed to Delete, and the response reports failure.
                if (CanDelete)
                {
                    foreach (var key in Arraykeys)
                    {
                        _IPaymentPartyMembershipDuesBll.Delete(new Guid(key));
                    }
                    Error_Message = "删除成功。";
                }

                // Reached only when every key was deleted, so Success is true with the message
                // 删除成功。.
                JsonMessage jm = new JsonMessage();
                jm.Success = true;
                jm.Code = "1";
                jm.Message = Error_Message;
                return Content(jm.ToString());
            }
            catch (Exception ex)
            {
                JsonMessage jm = new JsonMessage();
                jm.Success = false;
                jm.Code = "-1";
                jm.Message = "操作失败：" + ex.Message;
                return Content(jm.ToString());
            }
        }
        #endregion

        #region TUserOID列表  DropDownList组件接口
        /// <summary>
        /// 功能：根据条件，获取_TUserOID的Json数据；
        /// </summary>
        /// <param name="jqgridparam">_TUserOID实体中部分属性的封装对象</param>
        /// <returns>_TUserOID实体的Json数据</returns>
        public ActionResult TUserOIDListJsonForDdl(JqGridParam jqgridparam, string keywords, string TUserOID)
        {
            //获取原始对象
            IList<TUser> queryOriginal = new List<TUser>();
            // A non-empty TUserOID fetches that user, for example to show the current choice.
            // Otherwise users are searched by keywords within the logged-in user's company.
            if (TUserOID != null && TUserOID != "")
                queryOriginal = _ITUserBll.FindListById(TUserOID);
            else
                queryOriginal = _ITUserBll.FindListByKeyWords(ref jqgridparam, keywords, CurrentLoginUser.CompanyID.ToString());
            //构造返回对象
            var v = queryOriginal.Select(entity => new
            {
                value = entity.TUserOID,
                text = entity.UserName,
                id = entity.TUserOID,
                name = entity.UserName
            });
            // Same value/text/id/name shape as ListJsonForDdl, keyed by user id with the user name
            // as label.
            return Content(v.ToJson());
        }

        #endregion

        #region 导出
        public ActionResult PaymentPartyExportXlsx()
        {
            // The workbook is written into this memory stream, and its bytes are copied out before
            // the stream is disposed.
            using (MemoryStream ms = new MemoryStream())
            {
                // HSSF produces the older binary .xls format, which matches the users.xls file
                // name even though the action is named Xlsx.
                HSSFWorkbook hssfworkbook = new HSSFWorkbook();
                HSSFSheet sheet1 = (HSSFSheet)hssfworkbook.CreateSheet("党费收缴明细");
                HSSFRow rowHead = (HSSFRow)sheet1.CreateRow(0);
                HSSFRow row = (HSSFRow)sheet1.CreateRow(1);

                HSSFCellStyle style = (HSSFCellStyle)hssfworkbook.CreateCellStyle();
                style.Alignment = HorizontalAlignment.Center;
                style.VerticalAlignment = VerticalAlignment.Center;

                HSSFFont f = (HSSFFont)hssfworkbook.CreateFont();
                f.IsBold = true;
                f.FontHeightInPoints = 20;
                style.SetFont(f);
                // Merges columns 0 to 18 of the title row, which is the same 19 columns as the
                // header row below. The bold 20-point centered style is applied only to the title
                // cell.
                sheet1.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, 18));
                HSSFCell h = (HSSFCell)rowHead.CreateCell(0);
                h.CellStyle = style;
                h.SetCellValue("党费收缴明细");
                // Header row at index 1. Column 0 holds the member key, 1–3 the financial number,
                // name and branch, 4 the year, 5–16 the months January to December, 17 the total
                // and 18 the remark.
                row.CreateCell(0).SetCellValue("人员标识");
                row.CreateCell(1).SetCellValue("财务编码");
                row.CreateCell(2).SetCellValue("姓名");
                row.CreateCell(3).SetCellValue("支部名称");
                row.CreateCell(4).SetCellValue("年份");
                row.CreateCell(5).SetCellValue("1月");
                row.CreateCell(6).SetCellValue("2月");
                row.CreateCell(7).SetCellValue("3月");
                row.CreateCell(8).SetCellValue("4月");
                row.CreateCell(9).SetCellValue("5月");
                row.CreateCell(10).SetCellValue("6月");
                row.CreateCell(11).SetCellValue("7月");
                row.CreateCell(12).SetCellValue("8月");
                row.CreateCell(13).SetCellValue("9月");
                row.CreateCell(14).SetCellValue("10月");
                row.CreateCell(15).SetCellValue("11月");
                row.CreateCell(16).SetCellValue("12月");
                row.CreateCell(17).SetCellValue("合计");
                row.CreateCell(18).SetCellValue("备注");
                // Selects users whose PartyType equals "1", ordered by PartyBranch_FK, so members
                // of the same branch are listed together.
                List<TUser> listEntity = _ITUserBll.FindListByPropertyHql(new string[] { TUser.PropertyNamePartyType }, new string[] {"1" }, new string[] { "=" }, TUser.PropertyNamePartyBranch_FK).ToList();
                for (int i = 0; i < listEntity.Count(); i++)
                {
                    // Data starts at row index 2, after the title and header rows, so user i lands
                    // on row i + 2; the first user is on row 2.
                    HSSFRow row1 = sheet1.CreateRow(i + 2) as HSSFRow;
                    row1.CreateCell(0).SetCellValue(listEntity[i].TUserOID.ToString());
                    row1.CreateCell(1).SetCellValue(listEntity[i].FinancialNo);
                    row1.CreateCell(2).SetCellValue(listEntity[i].UserName);
                    row1.CreateCell(3).SetCellValue(listEntity[i].PartyBranchName);
                    // The year, month, total and remark cells are written as empty strings, so the
                    // sheet is a blank form with only the member columns filled.
                    row1.CreateCell(4).SetCellValue("");
                    row1.CreateCell(5).SetCellValue("");
                    row1.CreateCell(6).SetCellValue("");
                    row1.CreateCell(7).SetCellValue("");
                    row1.CreateCell(8).SetCellValue("");
                    row1.CreateCell(9).SetCellValue("");
                    row1.CreateCell(10).SetCellValue("");
                    row1.CreateCell(11).SetCellValue("");
                    row1.CreateCell(12).SetCellValue("");
                    row1.CreateCell(13).SetCellValue("");
                    row1.CreateCell(14).SetCellValue("");
                    row1.CreateCell(15).SetCellValue("");
                    row1.CreateCell(16).SetCellValue("");
                    row1.CreateCell(17).SetCellValue("");
                    row1.CreateCell(18).SetCellValue("");
                }
                hssfworkbook.Write(ms);
                byte[] bt = ms.ToArray();
                // Sent as a generic binary download named users.xls, so browsers save the file
                // rather than display it.
                return File(bt, "application/octet-stream", "users.xls");
            }
        }
        #endregion

        #region 结清状态列表
        /// <summary>
        /// 获取结清状态下拉数据
        /// </summary>
        /// <param name="jqgridparam">查询参数</param>
        /// <returns>结清状态的Json数据</returns>
        public ActionResult TrueOrFalse(JqGridParam jqgridparam)
        {
            // Fixed settled/unsettled options. The ids 'True' and 'False' match how .NET renders
            // bool values as text. Newtonsoft's parser accepts the single-quoted JSON used here.
            string json = "[{'id':'True','text':'已结清'},{'id':'False','text':'未结清'}]";
            // Parsing yields a JArray, which is serialized again, so the response is standard
            // double-quoted JSON.
            JArray data = (JArray)JsonConvert.DeserializeObject(json);
            return Content(data.ToJson());
        }
        #endregion
    }
}
