/*
 * Serves the JSON endpoints behind a grid of trip-sheet expense rows (OATripSheet_Sub), each
 * linked to a parent OATripSheet. List actions load rows through the BLL properties and project
 * them into anonymous objects, turning codes and user id lists into display names. EntityJson and
 * SubmitForm form a load/edit/save round trip for one row, and Delete removes rows by id.
 * CalcuTotalTripFee adds up a trip sheet's row fees and writes the sum into the first linked
 * OA_BillSheet, so it should run after rows change for that bill's totals to stay current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;


using ZalraRen.Data;
using ZalraRen.Utility;
using ZalraRen.Service;
using System.ComponentModel.Design;
using System.Web.UI;

using System.Diagnostics;
namespace ZalraRen.Areas.OAModule.Controllers
{
    /// <summary>
    /// All actions return JSON text through Content rather than a JsonResult, so the client
    /// receives a string body built by JsonHelper.ToJson or JsonMessage.ToString.
    /// </summary>
    public class OATripSheet_SubController : PublicController
    {
        /// <summary>
        /// Nothing in this class assigns these public BLL properties, so they must be set from
        /// outside before any action runs.
        /// </summary>
        public IOATripSheet_SubBll _IOATripSheet_SubBll { get; set; }
        public IOATripSheetBll _IOATripSheetBll { get; set; }


        public IOA_BillSheetBll _IOA_BillSheetBll { get; set; }
        public ITDicCfgBll _ITDicCfgBll { get; set; }


        /// <summary>
        /// Returns one page of rows for a given parent trip sheet in jqGrid's
        /// total/page/records/rows shape, plus the elapsed time as costtime.
        /// </summary>
        public ActionResult ListJsonForGrid(JqGridParam jqgridparam, string keywords, string OATripSheet_FK)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            //取出绑定的外键名称
            if (jqgridparam.sidx != null && jqgridparam.sidx.Trim() == "OATripSheet_FKName")
            {
                // The grid sorts by its display column name, but the query sorts by the parent's
                // DeptName property, so that column name is rewritten to the navigation path
                // before the query runs.
                jqgridparam.sidx = "OATripSheet_FK.DeptName";
            }
            // jqgridparam is passed by ref, and its total, page and records are only read after
            // this call, so the paging figures reported below are whatever the call leaves in it.
            IList<OATripSheet_Sub> list = _IOATripSheet_SubBll.FindListByFKOATripSheet_FKKeys(ref jqgridparam, OATripSheet_FK);
            // Dates use the invariant culture, so output does not change with server locale;
            // BeginDate shows only the day while EndDate keeps the hour, e.g. "yyyy-MM-dd HH".
            // TrafficTool is stored as a code and shown as its name from the "OABusiTripApplyTrac"
            // dictionary, and backup1 holds user ids that _ITUserBll turns into names.
            var JsonData = list.Select(entity => new
            {
              
                OATripSheet_SubOID = entity.OATripSheet_SubOID,

                BeginDate = (entity.BeginDate.HasValue ? entity.BeginDate.Value.ToString("yyyy-MM-dd",System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""),

                EndDate = (entity.EndDate.HasValue ? entity.EndDate.Value.ToString("yyyy-MM-dd HH",System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""),

                FromAddress = entity.FromAddress,

                ToAddr = entity.ToAddr,

                TrafficTool = (string.IsNullOrEmpty(entity.TrafficTool) ? "" : _ITDicCfgBll.getDicNamebyCode("OABusiTripApplyTrac", entity.TrafficTool)),

                TrifficFee = entity.TrifficFee,

                StayPerDay = entity.StayPerDay,

                RoadFee = entity.RoadFee,

                StayPerNum = entity.StayPerNum,

                OfficeFee = entity.OfficeFee,

                OilFee = entity.OilFee,

                OtherFee = entity.OtherFee,

                StayFee = entity.StayFee,

                TipPerDay = entity.TipPerDay,

                TipPerNum = entity.TipPerNum,

                FoodSubside = entity.FoodSubside,

                TrafficSubside = entity.TrafficSubside,

                SubsideMoney = entity.SubsideMoney,

                backup1 = (entity.backup1 == null ? "" : _ITUserBll.getUserNamesBysOIDList(entity.backup1)),

                DeptName = entity.DeptName,

                IsPlan = entity.IsPlan,

                OATripSheet_FKOID = (entity.OATripSheet_FK == null ? Guid.Empty : entity.OATripSheet_FK.OATripSheetOID),//关联的该对象表的外键ID,不写值时，表格列表中该列为空
                OATripSheet_FKName = (entity.OATripSheet_FK != null ? entity.OATripSheet_FK.DeptName : ""),//取首要属性的值//关联的该对象表的外键,不写值时，表格列表中该列为空

            });// JsonData转为json对象list

            // ToList forces the deferred Select to run before TimerEnd is read inside the same
            // initializer order, so the rows are built as part of this object.
            var JsonResult = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData.ToList()
            };//将json对象list转为json 就是我们要的结果了
            return Content(JsonHelper.ToJson(JsonResult));
        }


        /// <summary>
        /// Feeds a dropdown, using each row's OID as both id and value and its BeginDate as the
        /// label.
        /// </summary>
        public ActionResult ListJsonForDdl(JqGridParam jqgridparam, string keywords, string OATripSheet_FK, string OATripSheet_SubOID)
        {
            IList<OATripSheet_Sub> list = new List<OATripSheet_Sub>();
            // A non-empty row id wins and the keyword/parent filter is skipped; both null and ""
            // count as empty here.
            if (OATripSheet_SubOID != null && OATripSheet_SubOID != "") list = _IOATripSheet_SubBll.FindListById(OATripSheet_SubOID);
            else list = _IOATripSheet_SubBll.FindListByForeignKeys(ref jqgridparam, keywords, OATripSheet_FK);

            // BeginDate is passed as the raw nullable DateTime, so its text form is left to
            // JsonHelper's date handling, not the fixed formats used elsewhere.
            var JsonData = list.Select(entity => new
            {
                id = entity.OATripSheet_SubOID,
                text = entity.BeginDate,
                value = entity.OATripSheet_SubOID,
                name = entity.BeginDate,
            });// JsonData转为json对象list
            return Content(JsonHelper.ToJson(JsonData));
        }
        /// <summary>
        /// Input validation is turned off for this action, so request values are not screened for
        /// markup before binding.
        /// </summary>
        [HttpPost]
        [ValidateInput(false)]
        public ActionResult EntityJson(string KeyValue)
        {
            OATripSheet_Sub entity = null;
            if (!string.IsNullOrEmpty(KeyValue))
            {
                // KeyValue must be a GUID string; Guid.Parse throws FormatException otherwise, and
                // this action has no catch.
                entity = _IOATripSheet_SubBll.LoadFromId(Guid.Parse(KeyValue));
            }
            else
            {
                // An empty KeyValue yields a blank row, so the same endpoint fills both the edit
                // form and the new-record form.
                entity = new OATripSheet_Sub();
            }
            var JsonData = new
            {

                OATripSheet_SubOID = entity.OATripSheet_SubOID == default(Guid) ? Guid.NewGuid() : entity.OATripSheet_SubOID,

                BeginDate = entity.BeginDate.HasValue ? entity.BeginDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),

                EndDate = entity.EndDate.HasValue ? entity.EndDate.Value.ToString("yyyy-MM-dd HH:mm:ss",System.Globalization.DateTimeFormatInfo.InvariantInfo) : DateTime.Now.ToString(),

                FromAddress = entity.FromAddress == null ? "" : entity.FromAddress,

                ToAddr = entity.ToAddr == null ? "" : entity.ToAddr,

                TrafficTool = entity.TrafficTool == null ? "" : entity.TrafficTool,

                TrifficFee = entity.TrifficFee == 0 ? 0 : entity.TrifficFee,

                StayPerNum = !entity.StayPerNum.HasValue ? 0 : entity.StayPerNum,

                StayPerDay = !entity.StayPerDay.HasValue ? 0 : entity.StayPerDay,

                OfficeFee = entity.OfficeFee == 0 ? 0 : entity.OfficeFee,

                OilFee = entity.OilFee == 0 ? 0 : entity.OilFee,

                OtherFee = entity.OtherFee == 0 ? 0 : entity.OtherFee,

                RoadFee = entity.RoadFee == 0 ? 0 : entity.RoadFee,

                StayFee = entity.StayFee == 0 ? 0 : entity.StayFee,

                TipPerNum = !entity.TipPerNum.HasValue ? 0 : entity.TipPerNum,

                TipPerDay = !entity.TipPerDay.HasValue ? 0 : entity.TipPerDay,
                FoodSubside = entity.FoodSubside == 0 ? 0 : entity.FoodSubside,

                TrafficSubside = entity.TrafficSubside == 0 ? 0 : entity.TrafficSubside,

                SubsideMoney = entity.SubsideMoney == 0 ? 0 : entity.SubsideMoney,

                backup1 = entity.backup1 == null ? "" : entity.backup1,

                DeptName = entity.DeptName == null ? "" : entity.DeptName,

                IsPlan = !entity.IsPlan.HasValue ? 0 : entity.IsPlan,
                OATripSheet_FKOID = (entity.OATripSheet_FK == null ? Guid.Empty : entity.OATripSheet_FK.OATripSheetOID),//关联的该对象表的外键ID,不写值时，表格列表中该列为空
                OATripSheet_FKName = (entity.OATripSheet_FK != null ? entity.OATripSheet_FK.DeptName : ""),//取首要属性的值//关联的该对象表的外键,不写值时，表格列表中该列为空
            };
            var str = JsonHelper.ToJson(JsonData);
            return Content(str);
        }


        /// <summary>
        /// Creates or updates one row from the posted form and returns a JsonMessage with Code "1"
        /// on success or "-1" with the exception text on failure.
        /// </summary>
        [HttpPost]
        public ActionResult SubmitForm(string KeyValue, OATripSheet_Sub formT,string OATripSheet_FK)
        {
            try
            {
                OATripSheet_Sub entity = new OATripSheet_Sub();

                // The message picks "新增成功。" only when KeyValue is exactly "", and the edit text
                // for any other value.
                string strResult = (KeyValue == "" ? "新增成功。" : "编辑成功。");

                if (!string.IsNullOrEmpty(KeyValue))
                {
                    // Editing starts from the stored row so that fields not copied below keep
                    // their saved values.
                    entity = _IOATripSheet_SubBll.LoadFromId(Guid.Parse(KeyValue));
                }
                else
                {
                    entity.OATripSheet_SubOID = Guid.NewGuid();
                }

                // Each field below is overwritten with the posted value, including nulls, so a
                // blank form field clears the stored value.
                entity.BeginDate = formT.BeginDate;


                entity.EndDate = formT.EndDate;




                entity.FromAddress = formT.FromAddress;

                entity.ToAddr = formT.ToAddr;

                entity.TrafficTool = formT.TrafficTool;

                entity.TrifficFee = formT.TrifficFee;

                entity.StayPerDay = formT.StayPerDay;

                entity.StayPerNum = formT.StayPerNum;

                entity.OfficeFee = formT.OfficeFee;

                entity.OilFee = formT.OilFee;

                entity.OtherFee = formT.OtherFee;

                entity.RoadFee = formT.RoadFee;

                entity.StayFee = formT.StayFee;

                entity.TipPerDay = formT.TipPerDay;

                entity.TipPerNum = formT.TipPerNum;

                entity.FoodSubside = formT.FoodSubside;

                entity.TrafficSubside = formT.TrafficSubside;

                entity.SubsideMoney = formT.SubsideMoney;

                entity.backup1 = formT.backup1;

                entity.DeptName = formT.DeptName;

                entity.IsPlan = formT.IsPlan;

                //绑定关联的对象的外键 该对象表的外键OATripSheetOID
                if (!MyExtensions.IsNullOrEmpty(OATripSheet_FK))
                {
                    // A non-empty OATripSheet_FK must be a GUID naming a parent sheet; an empty
                    // one unlinks the row from any parent.
                    entity.OATripSheet_FK = _IOATripSheetBll.LoadFromId(Guid.Parse(OATripSheet_FK));
                }
                else entity.OATripSheet_FK = null;

                // Any exception from parsing, loading or saving lands in the catch below, and its
                // message is returned to the client.
                _IOATripSheet_SubBll.SaveOrUpdate(entity);
                var JsonData = new JsonMessage { Success = true, Code = "1", Message = strResult };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                var JsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonData.ToString());
            }
        }


        /// <summary>
        /// Takes a comma-separated list of row GUIDs and deletes each one, returning a JsonMessage.
        /// </summary>
        [HttpPost]
        public ActionResult Delete(string KeyValues)
        {
            try
            {
                bool HasRef = true;
                String StrResult = "删除失败。";
                // This pass only sets the message text; the check below decides whether deletion
                // goes ahead.
                foreach (String strOID in KeyValues.Split(','))
                {
                    StrResult = "有被引用的地方，不能删除。";
                }

                //执行下一步删除。
                if (HasRef)
                {
                    // Rows are deleted one at a time in list order; a bad GUID throws mid-loop, so
                    // rows before it have already been passed to Delete when the failure message
                    // is returned.
                    foreach (String strOID in KeyValues.Split(','))
                    {
                        _IOATripSheet_SubBll.Delete(Guid.Parse(strOID));
                    }
                    StrResult = "删除成功。";
                }

                var JsonData = new JsonMessage { Success = true, Code = "1", Message = StrResult };
                return Content(JsonData.ToString());
            }
            catch (Exception ex)
            {
                var JsonData = new JsonMessage { Success = false, Code = "-1", Message = "操作失败：" + ex.Message };
                return Content(JsonData.ToString()); ;
            }
        }

        //外键 OATripSheet_FK 
        public ActionResult OATripSheet_FKListJsonForDdl(JqGridParam jqgridparam, string keywords, string OATripSheetOID)
        {

            // Lists parent trip sheets for the foreign-key dropdown, by id when OATripSheetOID is
            // given or by keyword otherwise, labelled by DeptName.
            IList<OATripSheet> list = new List<OATripSheet>();

            if (OATripSheetOID != null && OATripSheetOID != "") list = _IOATripSheetBll.FindListById(OATripSheetOID);
            else list = _IOATripSheetBll.FindListByKeyWords(ref jqgridparam, keywords);

            var JsonData = list.Select(entity => new
            {
                id = entity.OATripSheetOID,
                text = entity.DeptName,
                value = entity.OATripSheetOID,
                name = entity.DeptName,
            });// JsonData转为json对象list
            return Content(JsonHelper.ToJson(JsonData));
        }

        /// <summary>
        /// Sums the fees of every row under one trip sheet, writes the sum into the first bill
        /// sheet linked to that trip sheet, and returns it as TripFee.
        /// </summary>
        public ActionResult CalcuTotalTripFee(JqGridParam jq,string OATripSheetOID)
        {

            IList<OATripSheet_Sub> list = new List<OATripSheet_Sub>();
            // The same jq object is passed by ref to both queries, so any paging it holds applies
            // to the row lookup as well as the bill lookup.
            list = _IOATripSheet_SubBll.FindListByFKOATripSheet_FKKeys(ref jq, OATripSheetOID);
            decimal TolTotalFee = 0;
            // Only SubsideMoney carries subsidy into the total; FoodSubside, TrafficSubside and
            // the per-day or per-person fields are not added. For example, one row with TrifficFee
            // 100, StayFee 200 and SubsideMoney 50 plus another with OilFee 80 and RoadFee 20
            // gives 350 + 100 = 450.
            foreach(var T in list)
            {
                //差旅总额 = 交通费+办公费+油费+过路费+其他费+住宿费+补贴费
                TolTotalFee += T.TrifficFee + T.OfficeFee + T.OilFee + T.RoadFee + T.OtherFee + T.StayFee + T.SubsideMoney;
            }
            IList<OA_BillSheet> listT = new List<OA_BillSheet>();
            listT = _IOA_BillSheetBll.FindListByOATripSheet_FK(ref jq,OATripSheetOID);
            // With no linked bill sheet nothing is saved, but the sum is still returned.
            if (listT.Count> 0)
            {
                // Slot 1 of the bill is treated as the trip fee: both its requested and approved
                // amounts are set to the new sum, replacing earlier values.
                listT[0].NeedAmount1 = TolTotalFee;
                listT[0].AgreeAmount1 = TolTotalFee; 
                // The totals are rebuilt from all five slots, so with slot 1 = 450 and NeedAmount2
                // = 30 and the rest 0, TolNeedAmount becomes 480.
                listT[0].TolNeedAmount = listT[0].NeedAmount1 + listT[0].NeedAmount2 + listT[0].NeedAmount3 + listT[0].NeedAmount4 + listT[0].NeedAmount5 ;
                listT[0].TolAgreeAmount = listT[0].AgreeAmount1 + listT[0].AgreeAmount2 + listT[0].AgreeAmount3 + listT[0].AgreeAmount4 + listT[0].AgreeAmount5;
                _IOA_BillSheetBll.SaveOrUpdate(listT[0]);
            }
                var JsonData = new { TripFee = TolTotalFee};
            return Content(JsonHelper.ToJson(JsonData));
        }


        //计算采购单单据明细条数
        public ActionResult CalcuDetailCount(JqGridParam jqGridParam, string KeyValue)
        {

            // Reports whether the trip sheet linked to a bill sheet has any detail rows: Code "1"
            // when at least one exists, Code "0" otherwise.
            IList<OATripSheet_Sub> list = new List<OATripSheet_Sub>();
            OA_BillSheet entity = new OA_BillSheet();
            if (!string.IsNullOrEmpty(KeyValue))
            {
                entity = _IOA_BillSheetBll.FindEntityByGet(Guid.Parse(KeyValue));
            }
           
            // The bill's OATripSheet_FK is turned into a string with ToString() and used as the
            // parent key for the row query.
            list = _IOATripSheet_SubBll.FindListByFKOATripSheet_FKKeys(ref jqGridParam, entity.OATripSheet_FK.ToString());
            if (list.Count > 0)
            {
                var JsonData = new JsonMessage { Success = true, Code = "1", Message = "该采购单有明细信息" };               
                return Content(JsonData.ToString());
            }
            else
            {
                var JsonData = new JsonMessage { Success = false, Code = "0", Message = "该采购单没有明细信息" };
                return Content(JsonData.ToString());
            }                       
        }

        /// <summary>
        /// Returns the same grid rows and envelope as ListJsonForGrid, but finds the parent trip
        /// sheet through a bill sheet id instead of being given it.
        /// </summary>
        public ActionResult GetTripSheet_SubByBillSheetOID(string BillSheetOID)
        {
            Stopwatch watch = CommonHelper.TimerStart();
            OA_BillSheet entityT = null;
            // An empty BillSheetOID falls back to a blank bill sheet; a null result from the
            // lookup leads to an empty row list below.
            if (!string.IsNullOrEmpty(BillSheetOID))
            {
                entityT = _IOA_BillSheetBll.FindEntityByGet(Guid.Parse(BillSheetOID));
            }
            else
            {
                entityT = new OA_BillSheet();
            }
            //取出绑定的外键名称
            IList<OATripSheet_Sub> list = null;
            // A new JqGridParam is used, so paging and sorting start from its defaults, and the
            // totals reported later are what the query leaves in it.
            JqGridParam jqgridparam = new JqGridParam();
            if (entityT!=null)
            {
                list = _IOATripSheet_SubBll.FindListByFKOATripSheet_FKKeys(ref jqgridparam, entityT.OATripSheet_FK.ToString());
            }
            else
            {
                list = new List<OATripSheet_Sub>();
            }
   
            // The projection matches ListJsonForGrid field for field, so both endpoints can feed
            // the same grid columns.
            var JsonData = list.Select(entity => new
            {

                OATripSheet_SubOID = entity.OATripSheet_SubOID,

                BeginDate = (entity.BeginDate.HasValue ? entity.BeginDate.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""),

                EndDate = (entity.EndDate.HasValue ? entity.EndDate.Value.ToString("yyyy-MM-dd HH", System.Globalization.DateTimeFormatInfo.InvariantInfo) : ""),

                FromAddress = entity.FromAddress,

                ToAddr = entity.ToAddr,

                TrafficTool = (string.IsNullOrEmpty(entity.TrafficTool) ? "" : _ITDicCfgBll.getDicNamebyCode("OABusiTripApplyTrac", entity.TrafficTool)),

                TrifficFee = entity.TrifficFee,

                StayPerDay = entity.StayPerDay,

                StayPerNum = entity.StayPerNum,

                OfficeFee = entity.OfficeFee,

                OilFee = entity.OilFee,

                OtherFee = entity.OtherFee,

                StayFee = entity.StayFee,

                TipPerDay = entity.TipPerDay,

                RoadFee = entity.RoadFee,

                TipPerNum = entity.TipPerNum,

                FoodSubside = entity.FoodSubside,

                TrafficSubside = entity.TrafficSubside,

                SubsideMoney = entity.SubsideMoney,

                backup1 = (entity.backup1 == null ? "" : _ITUserBll.getUserNamesBysOIDList(entity.backup1)),

                DeptName = entity.DeptName,

                IsPlan = entity.IsPlan,

                OATripSheet_FKOID = (entity.OATripSheet_FK == null ? Guid.Empty : entity.OATripSheet_FK.OATripSheetOID),//关联的该对象表的外键ID,不写值时，表格列表中该列为空
                OATripSheet_FKName = (entity.OATripSheet_FK != null ? entity.OATripSheet_FK.DeptName : ""),//取首要属性的值//关联的该对象表的外键,不写值时，表格列表中该列为空

            });// JsonData转为json对象list

            // As in ListJsonForGrid, ToList runs the projection, and with it the dictionary and
            // user-name lookups, inside the timed span.
            var JsonResult = new
            {
                total = jqgridparam.total,
                page = jqgridparam.page,
                records = jqgridparam.records,
                costtime = CommonHelper.TimerEnd(watch),
                rows = JsonData.ToList()
            };//将json对象list转为json 就是我们要的结果了
            return Content(JsonHelper.ToJson(JsonResult));
        }
    }
}
