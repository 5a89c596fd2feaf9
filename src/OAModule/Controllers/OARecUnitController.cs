/*
 * Serves OARecUnit records, each a name and an address plus flags and creator data, to a
 * grid-based page as JSON text. The available actions list them, turn them into dropdown options,
 * load one into a form, save and delete them, and check whether a field value already exists. Each
 * action passes its data work to _IOARecUnitBll and turns creator ids into user names through
 * _ITUserBll. Failures in saving or deleting come back as a JsonMessage with Code "-1" rather than
 * as an HTTP error. ApprovalFormInfo, declared alongside, is a plain holder of approval-form
 * strings and a list of signers.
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
using System.Web.UI;
using NPOI.HSSF.UserModel;

namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// Holds the text fields of an approval form as public strings, with WillSign as a list of
    /// names. Nothing in this controller reads or fills it.
    /// </summary>
    public class ApprovalFormInfo
    {
        public string ChairSign;
        public string ChairDomainName;
        public string ChairSignTime;
        public string ChairIssue;
        public string LeaderSign;
        public string LeaderDomainName;
        public string LeaderSignTime;
        public string LeaderIssue;
        public string DocYear;
        public string DocNum;
        public string SecretLev;
        public string UrgentLev;
        public string AdministrationIssue;
        public string SendFileCompany;
        public string DraftMan;
        public string DraftManPhone;
        public string DraftManLeader;
        public string DraftManLeaderPhone;
        public string Sendto;
        public string CopySend;
        public string KeyWords;
        public string SendFileTitle;
        public string PrintNum;
        public string DraftDeptName;
        public string PrintPeople;
        public string CheckDocPeople;
        public List<string> WillSign;

        /// <summary>
        /// Starts the fields listed below at "" and WillSign as an empty list, so callers can
        /// append to them or concatenate them without first checking for null.
        /// </summary>
        public ApprovalFormInfo()
        {
            ChairSign = "";
            ChairDomainName = "";
            ChairSignTime = "";
            ChairIssue = "";
            LeaderSign = "";
            LeaderSignTime = "";
            LeaderIssue = "";
            DocYear = "";
            DocNum = "";
            SecretLev = "";
            UrgentLev = "";
            AdministrationIssue = "";
            SendFileCompany = "";
            DraftMan = "";
            DraftManPhone = "";
            DraftManLeader = "";
            DraftManLeaderPhone = "";
            Sendto = "";
            CopySend = "";
            KeyWords = "";
            SendFileTitle = "";
            PrintNum = "";
            PrintPeople = "";
            CheckDocPeople = "";
            DraftDeptName = "";
            WillSign = new List<string>();
        }
    }

    
    public class OARecUnitController : PublicController
    {
	/// <summary>
	/// The data service behind every action here. It must be set before a request arrives, because
	/// each action calls it directly.
	/// </summary>
	public IOARecUnitBll _IOARecUnitBll { get; set; }

        #region 实现父类抽象方法

        /// <summary>
        /// 获取列表Json
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <returns></returns>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string oARecUnitOID)
        {
            #region 跟踪计时开始
            // The timer starts before the query, but rows below is a deferred LINQ query. It only
            // runs inside JsonHelper.ToJson, so costtime covers the BLL query and not the per-row
            // user-name lookups.
            Stopwatch timer = CommonHelper.TimerStart();
            #endregion

            // jqgridparam is passed by ref so the BLL can fill in total, page and records. Those
            // values are read in the object below, so they must be read after this call.
            IList<OARecUnit> pageData = _IOARecUnitBll.FindListByForeignKeys(ref jqgridparam, keywords);
            #region 返回Json
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = from entity in pageData
                       select new
                       {
                           // Each row with a creator makes its own _ITUserBll lookup, so a page of
                           // 20 rows can cost up to 20 extra lookups. A Guid.Empty creator yields
                           // "" without a lookup.
                           Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           OARecUnitOID = entity.OARecUnitOID,

                           RecUnitName = entity.RecUnitName,
                           RecUnitAddr = entity.RecUnitAddr,

                           IDN = entity.IDN,
                           OARecUnit_Flag = entity.OARecUnit_Flag,
                           OARecUnit_ActiveFlag = entity.OARecUnit_ActiveFlag,
                           Sys_CreaterOID = entity.Sys_Creater,
                           Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                           OrderNo = entity.OrderNo

                       }
            };

            return Content(JsonHelper.ToJson(data));
            #endregion
        }


        /// <summary>
        /// 列表绑定成下拉框选项 key(编号为值)+value
        /// </summary>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OARecUnitOID)
        {
            IList<OARecUnit> oaRecSatisfactionDic = new List<OARecUnit>();
            // A non-empty id takes priority: FindListById is used and keywords and paging are
            // ignored. Only a null or "" id falls through to the paged keyword search.
            if (OARecUnitOID != null && OARecUnitOID != "")
                oaRecSatisfactionDic = _IOARecUnitBll.FindListById(OARecUnitOID);
            else
                oaRecSatisfactionDic = _IOARecUnitBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var data =
                from entity in oaRecSatisfactionDic
                select new
                {
                    // text, desc and title all carry the name, and value carries the Guid key.
                    // This suits dropdown widgets that read different property names.
                    text = entity.RecUnitName,
                    desc = entity.RecUnitName,
                    value = entity.OARecUnitOID,
                    title = entity.RecUnitName
                };
            return Content(JsonHelper.ToJson(data));

        }


        #region 提交表单Json
        /// <summary>
        /// 获取表单Json
        /// </summary>
        /// <param name="KeyValue"></param>
        /// <returns></returns>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            OARecUnit model = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // Guid.Parse throws a FormatException on a malformed key. No catch surrounds this
                // call, so that error leaves the action.
                model = _IOARecUnitBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty key gives a blank entity, so the defaults below fill the form for a new
                // record.
                model = new OARecUnit();
            }

            // For a blank entity a new Guid is made on every call, and it is not saved here.
            // SubmitForm with an empty key makes its own Guid and does not read
            // formT.OARecUnitOID. Missing IDN takes the login user's IDN, flags default to true
            // and OrderNo to 0. A missing create time uses DateTime.Now.ToString(), which follows
            // the server culture, unlike the fixed "yyyy-MM-dd HH:mm:ss" used for stored times.
            var jsonData = new
            {
                Sys_CreaterName = model.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(model.Sys_Creater).UserName,
                OARecUnitOID = model.OARecUnitOID == Guid.Empty ? Guid.NewGuid() : model.OARecUnitOID,

                RecUnitName = model.RecUnitName == null ? "" : model.RecUnitName,
                RecUnitAddr = model.RecUnitAddr == null ? "" : model.RecUnitAddr,

                IDN = model.IDN == null ? CurrentLoginUser.IDN : model.IDN,
                OARecUnit_Flag = model.OARecUnit_Flag == null ? true : model.OARecUnit_Flag,
                OARecUnit_ActiveFlag = model.OARecUnit_ActiveFlag == null ? true : model.OARecUnit_ActiveFlag,
                Sys_CreaterOID = model.Sys_Creater == Guid.Empty ? Guid.Empty : model.Sys_Creater,
                Sys_CreateTime = !model.Sys_CreateTime.HasValue ? DateTime.Now.ToString() : model.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                OrderNo = model.OrderNo == null ? 0 : model.OrderNo

            };
            var json = JsonHelper.ToJson(jsonData);
            return Content(json);
        }
        #endregion

        /// <summary>
        /// 保存表单（新增、修改）
        /// </summary>
        /// <param name="KeyValue">主键</param>
        /// <param name="formT">表单对象</param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OARecUnit formT)
        {
            try
            {
                #region 获取实体

                var model = new OARecUnit();
                // The message is picked from the same test as the load-or-create branch. An empty
                // key gives the "added" text and any other key gives the "edited" text.
                string retMsg = string.IsNullOrEmpty(KeyValue) ? "新增成功。" : "编辑成功。";
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    model = _IOARecUnitBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    model.OARecUnitOID = Guid.NewGuid();
                }


                // Only the name and address are taken from the posted form. Other posted fields,
                // such as OrderNo or the flags, are not copied onto the entity.
                model.RecUnitName = formT.RecUnitName;
                model.RecUnitAddr = formT.RecUnitAddr;



                // Both flags are set to true on every save, whether the record is new or edited.
                model.OARecUnit_Flag = true;
                model.OARecUnit_ActiveFlag = true;
                // Owner IDN, creator and create time are set only on creation. An edit keeps the
                // values already stored.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    model.IDN = CurrentLoginUser.IDN;
                    model.Sys_Creater = CurrentUserId;
                    model.Sys_CreateTime = DateTime.Now;
                }


                _IOARecUnitBll.SaveOrUpdate(model);

                #endregion
                var jsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = retMsg
                };
                // The success reply uses Code "1". The catch below returns Code "-1" with the
                // exception message added after the failure prefix.
                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };
                return Content(jsonData.ToString());
            }
        }

        #endregion

        #region 删除使用中的数据
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool ret = true;
                string retMsg = "删除失败。";

                // KeyValues is a comma-separated list of Guids. A null KeyValues throws at Split
                // and ends up in the catch.
                string[] arrkeyValue = KeyValues.Split(',');

                foreach (string keyvalue in arrkeyValue)
                {
                    retMsg = "有被引用的地方，不能删除。";
                }
                if (ret)
                {
                    foreach (string keyvalue in arrkeyValue)
                    {

                        // Keys are parsed one at a time. If a later key is malformed, this method
                        // does not undo the deletes already made for earlier keys, and the reply
                        // carries the parse error.
                        _IOARecUnitBll.Delete(Guid.Parse(keyvalue));
                    }
                    retMsg = "删除成功。";
                }

                var jsonData = new JsonMessage
                {
                    Success = true,
                    Code = "1",
                    Message = retMsg
                };

                return Content(jsonData.ToString());
            }
            catch (Exception ex)
            {
                var jsonData = new JsonMessage
                {
                    Success = false,
                    Code = "-1",
                    Message = "操作失败：" + ex.Message
                };

                return Content(jsonData.ToString());
            }

        }
        #endregion

        #region 校验值是否存在供ajax使用
        /// <summary>
        /// Replies with Code "1" when the BLL finds recValue in the column named fieldName, and "0"
        /// otherwise. Success and Message are left at their JsonMessage defaults.
        /// </summary>
        public ActionResult IsFieldValueExist(string fieldName, string recValue)
        {
            string rightFlag = "0";
            if (_IOARecUnitBll.CheckFieldValueExist<OARecUnit>(fieldName, recValue))
            {
                rightFlag = "1";
            }
            JsonMessage jsonData = new JsonMessage();
            jsonData.Code = rightFlag;
            return Content(jsonData.ToString());
        }

        /// <summary>
        /// 同一个字段值在限定列中是否唯一
        /// </summary>
        /// <param name="fieldName">字段名称</param>
        /// <param name="recValue">记录值</param>
        /// <param name="ScropFieldName">范围字段名称</param>
        /// <param name="ScropFieldVal">范围字段值</param>
        /// <param name="filterWhere">过滤条件</param>
        /// <returns></returns>
        public ActionResult IsFieldValueExistInScrop(string fieldName, string recValue, string ScropFieldName, string ScropFieldVal, string filterWhere)
        {
            string rightFlag = "0";
            // The scope field, scope value and filterWhere go to the BLL unchanged. Code "1" means
            // the value exists within that scope.
            if (_IOARecUnitBll.CheckFieldValueExistInScrop<OARecUnit>(fieldName, recValue, ScropFieldName, ScropFieldVal, filterWhere))
            {
                rightFlag = "1";
            }
            JsonMessage jsonData = new JsonMessage();
            jsonData.Code = rightFlag;
            return Content(jsonData.ToString());
        }
        #endregion

        /// <summary>
        /// Builds the same row shape as the grid listing for one entity, including the creator-name
        /// lookup and the fixed-format create time. The return type is dynamic, so callers read the
        /// members by name without compile-time checks.
        /// </summary>
        private dynamic oup(OARecUnit entity)
        {
            var result =
                new {
                    Sys_Creater = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                    OARecUnitOID = entity.OARecUnitOID,
                           
                    RecUnitName = entity.RecUnitName,
                    RecUnitAddr = entity.RecUnitAddr,
                           
                    IDN = entity.IDN,
                    OARecUnit_Flag = entity.OARecUnit_Flag,
                    OARecUnit_ActiveFlag = entity.OARecUnit_ActiveFlag,
                    Sys_CreaterOID = entity.Sys_Creater,
                    Sys_CreateTime = !entity.Sys_CreateTime.HasValue ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo),
                    OrderNo = entity.OrderNo
                
                };
            return result;
        }

    }
}
