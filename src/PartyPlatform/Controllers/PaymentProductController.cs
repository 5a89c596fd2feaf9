/*
 * Serves the payment product screens as MVC actions that return JSON text: two paged grid
 * listings, a dropdown feed, a single-record loader for the edit form, a create-or-update submit
 * and a comma-separated delete. Every action reads or writes through _IPaymentProductBll, and
 * creator names come from _ITUserBll on the base controller. The edit flow is EntityJson filling
 * the form, then SubmitForm saving it, where an empty KeyValue means a new record. Write actions
 * report their outcome in a JsonMessage with Code "1" or "-1" instead of through the HTTP status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Diagnostics;
using ZalraRen.Data;
using ZalraRen.Service;
using ZalraRen.Utility;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;

namespace ZalraRen.Areas.PartyPlatform.Controllers
{
    public class PaymentProductController : PublicController
    {
        #region Main Action

        /// <summary>
        /// Nothing in this class assigns it, yet every action except Delete's catch path
        /// dereferences it, so it has to be set before any action runs.
        /// </summary>
        public IPaymentProductBll _IPaymentProductBll
        {
            get;
            set;
        }

        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string paymentProductOID)
        {
            // The LINQ projection below is deferred and runs only when the result is serialized,
            // so costtime covers the query call but not the per-row user lookups or formatting.
            Stopwatch timer = CommonHelper.TimerStart();
            // jqgridparam goes in by ref, and the total, page and records values read back into
            // the response come from that same object after the call.
            var page = _IPaymentProductBll.FindListByForeignKeys(ref jqgridparam, keywords);

            var list = from entity in page
                       select new
                       {
                           // Rows whose creator is Guid.Empty get an empty name; every other row
                           // costs one user lookup, so a page of 20 such rows makes 20 calls.
                           CreateUser = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           PaymentProductOID = entity.PaymentProductOID,
                           ProductName = entity.ProductName,
                           ProductRemark = entity.ProductRemark,
                           ProductAbbr = entity.ProductAbbr,
                           IDN = entity.IDN,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           EditUserId = entity.EditUserId,
                           IsValid = entity.IsValid,
                           DelFlag = entity.DelFlag,
                           OrderNo = entity.OrderNo

                       };
            // The grid reads these paging fields and the rows array from this object, which is
            // serialized as-is.
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = list
            };

            return Content(data.ToJson());
        }

        /// <summary>
        /// 自己单位的缴费产品数据
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <param name="paymentProductOID"></param>
        /// <returns></returns>
        public ActionResult ListSelfJsonForGrid(JqGridParam jqgridparam, string keywords, string paymentProductOID)
        {
            Stopwatch timer = CommonHelper.TimerStart();
            // Same projection and response shape as ListJsonForGrid; only the query differs, and
            // its summary describes it as the current unit's own products.
            var page = _IPaymentProductBll.FindSelfUnstartInfo(ref jqgridparam, keywords);

            var list = from entity in page
                       select new
                       {
                           CreateUser = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName,
                           PaymentProductOID = entity.PaymentProductOID,
                           ProductName = entity.ProductName,
                           ProductRemark = entity.ProductRemark,
                           ProductAbbr = entity.ProductAbbr,
                           IDN = entity.IDN,
                           Sys_CreateTime = entity.Sys_CreateTime == null ? "" : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           Sys_Creater = entity.Sys_Creater,
                           EditDate = entity.EditDate == null ? "" : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                           EditUserId = entity.EditUserId,
                           IsValid = entity.IsValid,
                           DelFlag = entity.DelFlag,
                           OrderNo = entity.OrderNo
                       };
            var data = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(timer),
                rows = list
            };

            return Content(data.ToJson());
        }


        /// <summary>
        /// 获取Json 模式的数据
        /// </summary>
        /// <param name="jqgridparam"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string PaymentProductOID)
        {
            IList<PaymentProduct> page = new List<PaymentProduct>();

            // A non-empty id selects by id and skips keyword paging; null and "" are both treated
            // as absent and fall back to the keyword search.
            if (PaymentProductOID != null && PaymentProductOID != "")
                page = _IPaymentProductBll.FindListById(PaymentProductOID);
            else
                page = _IPaymentProductBll.FindListByForeignKeys(ref jqgridparam, keywords);
            var list = from entity in page
                       select new
                       {
                           // The name and key are emitted twice, once as id and text, so both the
                           // named fields and an id/text style dropdown can read the same list.
                           PaymentProductOID = entity.PaymentProductOID,
                           ProductName = entity.ProductName,
                           id = entity.PaymentProductOID,
                           text = entity.ProductName,
                       };
            return Content(list.ToJson());
        }

        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            PaymentProduct entity = null;
            // An empty key yields a blank entity for the create form; a malformed key makes
            // Guid.Parse throw here, and this action has no catch.
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IPaymentProductBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                entity = new PaymentProduct();
            }

            //拼装操作者
            var user = entity.Sys_Creater == Guid.Empty ? "" : _ITUserBll.FindEntityByGet(entity.Sys_Creater).UserName;

            var data = new
            {
                CreateUser = user,

                PaymentProductOID = entity.PaymentProductOID == Guid.Empty ? Guid.NewGuid() : entity.PaymentProductOID,
                ProductName = entity.ProductName == null ? "" : entity.ProductName,
                ProductRemark = entity.ProductRemark == null ? "" : entity.ProductRemark,
                ProductAbbr = entity.ProductAbbr == null ? "" : entity.ProductAbbr,
                IDN = entity.IDN == null ? CurrentLoginUser.IDN : entity.IDN,
                Sys_CreateTime = entity.Sys_CreateTime == null ? DateTime.Now.ToString() : entity.Sys_CreateTime.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                Sys_Creater = entity.Sys_Creater == Guid.Empty ? new Guid() : entity.Sys_Creater,
                EditDate = entity.EditDate == null ? DateTime.Now.ToString() : entity.EditDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo),
                EditUserId = entity.EditUserId == Guid.Empty ? new Guid() : entity.EditUserId,
                IsValid = entity.IsValid == null ? true : entity.IsValid,
                DelFlag = entity.DelFlag == null ? true : entity.DelFlag,
                OrderNo = entity.OrderNo == null ? 0 : entity.OrderNo
            };
            string strJson = data.ToJson();
            return Content(strJson);
        }

        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, PaymentProduct formT)
        {
            try
            {
                PaymentProduct entity = new PaymentProduct();
                String strOpeMsg = KeyValue == "" ? "新增成功。" : "编辑成功。";
                // A non-empty key loads the stored entity so fields not copied from the form keep
                // their saved values.
                if (!string.IsNullOrEmpty(KeyValue))
                {
                    entity = _IPaymentProductBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.PaymentProductOID = Guid.NewGuid();
                }
                entity.ProductName = formT.ProductName;
                entity.ProductRemark = formT.ProductRemark;
                entity.ProductAbbr = formT.ProductAbbr;
                // Only the name, remark and abbreviation come from the posted form; IDN is always
                // overwritten with the current user's, so saving moves the record to that unit.
                entity.IDN = CurrentLoginUser.IDN;

                // Creation stamps only the creator fields and editing only the edit fields, so
                // each save leaves the other pair as it was.
                if (string.IsNullOrEmpty(KeyValue))
                {
                    entity.Sys_CreateTime = DateTime.Now;
                    entity.Sys_Creater = CurrentUserId;
                }
                else
                {
                    entity.EditDate = DateTime.Now;
                    entity.EditUserId = CurrentUserId;
                }

                _IPaymentProductBll.SaveOrUpdate(entity);
                return Content(new JsonMessage { Success = true, Code = "1", Message = strOpeMsg }.ToString());
            }
            catch (Exception ex)
            {
                // Any exception is reported as a failed JsonMessage carrying its message, so the
                // client sees the error text instead of an error page.
                return Content(new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
            }
        }

        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {

                Boolean CanDel = true;
                String strOpeMsg = "删除失败。";
                // An empty KeyValues splits into one empty string, which Guid.Parse rejects, so
                // the request ends in the catch branch.
                String[] primaryKeys = KeyValues.Split(',');


                foreach (String primaryKey in primaryKeys)
                {
                    strOpeMsg = "有被引用的地方，不能删除。";
                }
                if (CanDel)
                {
                    foreach (string primaryKey in primaryKeys)
                    {
                        // Keys are parsed and deleted one at a time in order; a malformed key
                        // throws and the keys after it are never reached.
                        _IPaymentProductBll.Delete(Guid.Parse(primaryKey));
                    }
                    strOpeMsg = "删除成功。";
                }

                return Content(new JsonMessage { Success = true, Code = "1", Message = strOpeMsg }.ToString());
            }
            catch (Exception ex)
            {
                return Content(new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message }.ToString());
            }
        }
        #endregion
    }
}
